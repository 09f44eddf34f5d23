/*
 * Draws a horizontal slider from skin images and reports a value from 0 to 1. The constructor
 * loads two zone lists and their bitmaps through Zone.ReadZones. DoLayout then finds the named
 * zones and turns them into rectangles, and it runs again on every resize or SmallSlider change.
 * OnPaint draws the minus image, the plus image, the stretched track and a ball whose image
 * depends on GetState. A left press on the track, dragging, or keys in the Up state change the
 * value, and each change is reported through ValueChanged.
 */
namespace Grouper.CustomControls {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Collections;
	using System.Drawing.Text;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	[DefaultEvent("ValueChanged")]
	public partial class SliderControl : UIBaseControl {
		/// <summary>
		/// Receives the new value, already clamped to 0 through 1 on every path that raises the
		/// event.
		/// </summary>
		public delegate void OnValueChanged(float v);
		/// <summary>
		/// Handler list behind ValueChanged; it is null when nobody is subscribed, so every raise
		/// checks it first.
		/// </summary>
		private OnValueChanged gh = null;
		[DefaultValue(null), Description("user moved the slider"), Category("Grouper")]
		public event OnValueChanged ValueChanged {
			add { gh += value; }
			remove { gh -= value; }
		}

		/// <summary>
		/// Zone lists and bitmaps filled from slider.xml (track and buttons) and sliderball.xml
		/// (ball states).
		/// </summary>
		protected ArrayList sliderZones;
		protected Bitmap sliderImage;
		protected ArrayList sliderBallZones;
		protected Bitmap sliderBallImage;
		
		/// <summary>
		/// Named zones and their client-area rectangles, recomputed together by DoLayout.
		/// </summary>
		protected Zone mZone;
		protected Rectangle minusRect;
		protected Zone pZone;
		protected Rectangle plusRect;
		protected Zone sZone;
		protected Rectangle sliderRect;

		protected enum SliderState {
			Up, Disabled, Hover, Down
		}

		/// <summary>
		/// Ball images per state. Only upZone is required for layout, and its width is the ball
		/// width used to map between value and position.
		/// </summary>
		protected Zone upZone;
		protected Zone downZone;
		protected Zone disabledZone;
		protected Zone hoverZone;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Setting the value here neither clamps it nor raises ValueChanged; it only repaints.
		/// </summary>
		public float SliderValue {
			get { return slideValue; } 
			set { slideValue = value; Invalidate(true); }
		}
		protected float slideValue = 0.5f;
		/// <summary>
		/// holding is true from a left press on the track until release or focus loss; inside
		/// tracks whether the pointer is over the track.
		/// </summary>
		bool holding = false, down = false, inside = false;
		
		/// <summary>
		/// The zone files must be read before DoLayout, which looks zones up by name.
		/// </summary>
		public SliderControl() {
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			InitializeComponent();
			
			BackColor = Color.Transparent;
			Zone.ReadZones("slider.xml", ref this.sliderZones, ref this.sliderImage);
			Zone.ReadZones("sliderball.xml", ref this.sliderBallZones, ref this.sliderBallImage);
			DoLayout();
		}

		protected bool smallSlider = true;

		/// <summary>
		/// The compact layout: the track joins the minus and plus buttons; otherwise they are
		/// kept apart by a gap.
		/// </summary>
		[Category("Grouper"), DefaultValue(true)]
		public bool SmallSlider {
			get { return smallSlider; }
			set { smallSlider = value; DoLayout(); }
		}

		/// <summary>
		/// Places the minus button at the left, the plus button at the right and the track between
		/// them, all centred vertically; finds the ball's zones.
		/// </summary>
		protected void DoLayout() {
			mZone = Zone.FindZone(sliderZones, "Minus");
			pZone = Zone.FindZone(sliderZones, "Plus");
			sZone = Zone.FindZone(sliderZones, "Slider");
			upZone = Zone.FindZone(sliderBallZones, "Up");
			downZone = Zone.FindZone(sliderBallZones, "Down");
			hoverZone = Zone.FindZone(sliderBallZones, "Hover");
			disabledZone = Zone.FindZone(sliderBallZones, "Disabled");
			// If any required zone is absent, all three rectangles are emptied and nothing is laid
			// out.
			if (mZone == null || pZone == null || sZone == null || upZone == null) {
				minusRect = plusRect = sliderRect = Rectangle.Empty;
				return;
			}
			// Example: width 200, minus and plus zones 16 wide, gap 4. plusRect.Left is 184, the
			// track starts at 20, and its width is 184 - 4 - 16 - 4 = 160. Max keeps the track at
			// least one ball wide.
			int gap = smallSlider ? 0 : 4;
			int cy = ClientRectangle.Height / 2;
			minusRect = new Rectangle(0, cy - mZone.Bounds.Height / 2, mZone.Bounds.Width, mZone.Bounds.Height);
			plusRect = new Rectangle(ClientRectangle.Width - pZone.Bounds.Width, cy - pZone.Bounds.Height / 2, pZone.Bounds.Width, pZone.Bounds.Height);
			sliderRect = new Rectangle(minusRect.Right + gap, cy - sZone.Bounds.Height / 2,
				Math.Max(upZone.Bounds.Width, plusRect.Left - gap - minusRect.Right - gap), sZone.Bounds.Height);
			Invalidate();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout comes first so that SizeChanged handlers already see the new rectangles.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e) {
			DoLayout();
			base.OnSizeChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e) {
			// OnPaintBackground is overridden to do nothing, so the background is painted only
			// here, inside the double-buffered paint.
			base.OnPaintBackground(e);
			if (sliderImage != null && sliderBallImage != null) {
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

				Zone.DrawZone(e.Graphics, sliderImage, mZone, minusRect.X, minusRect.Y);
				Zone.DrawZone(e.Graphics, sliderImage, pZone, plusRect.X, plusRect.Y);
				Zone.StretchZone(e.Graphics, sliderImage, sZone, sliderRect);

				int width = upZone.Bounds.Width;
				// The ball's centre runs from half a ball width inside the left end to half a ball
				// width inside the right end. Example: track X 20, width 160, ball 12, value 0.5
				// gives 20 + 6 + (int)(0.5 * 148) = 100.
				int ballCenter = sliderRect.X + width / 2 + (int)(SliderValue * (sliderRect.Width - width));
				Zone ballZone = null;

				// If the zone for the current state is missing, no ball is drawn.
				switch (GetState()) {
					case SliderState.Up: ballZone = upZone; break;
					case SliderState.Down: ballZone = downZone; break;
					case SliderState.Hover: ballZone = hoverZone; break;
					case SliderState.Disabled: ballZone = disabledZone; break;
				}

				if (ballZone != null) {
					Zone.DrawZone(e.Graphics, sliderBallImage, ballZone, ballCenter - width / 2, ClientRectangle.Height / 2 - ballZone.Bounds.Height / 2 + 1);
				}

				bool showFocus = false;
				bool showKbCues = false;
				// The focus rectangle appears only while the window's UI state asks for focus
				// cues.
				UIUtility.Singleton.GetUIState(Handle, ref showFocus, ref showKbCues);			
				
				if (showFocus && Focused) {
					UIUtility.Singleton.DrawFocusRectangle(e.Graphics, ClientRectangle);
				}
			}			
		}

		/// <summary>
		/// Priority is disabled, then dragging, then hover, then idle.
		/// </summary>
		protected SliderState GetState() {
			if (!Enabled)
				return SliderState.Disabled;
			else if (this.holding)
				return SliderState.Down;
			else if (this.inside)
				return SliderState.Hover;
			else
				return SliderState.Up;
		}

		/// <summary>
		/// Losing focus ends any drag, so the ball stops showing the Down image.
		/// </summary>
		protected override void OnLostFocus(EventArgs e) {
			down = holding = false;

			base.OnLostFocus (e);
		}

		/// <summary>
		/// Arrow keys must count as input keys, or they would move focus instead of reaching
		/// OnKeyDown.
		/// </summary>
		protected override bool IsInputKey(Keys k) {
			switch(k) {
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					return true;
				default:
					return base.IsInputKey (k);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			// Keys act only in the Up state, so nothing happens while the pointer hovers over the
			// track, during a drag, or when disabled.
			if (GetState() == SliderState.Up) {
				// Arrows step by 0.02 and PageUp/PageDown by 0.04, clamped to 0 through 1.
				// Example: 0.99 plus Right gives 1.
				float increment = 2.0f / 100;
				float value = slideValue;

				switch(e.KeyCode) {
					case Keys.Left:
					case Keys.Up:
						value = Math.Max(0, slideValue - increment);				
						break;

					case Keys.PageUp:
						value = Math.Max(0, slideValue - increment * 2);				
						break;

					case Keys.Right:
					case Keys.Down:					
						value = Math.Min(1, slideValue + increment);								
						break;

					case Keys.PageDown:
						value = Math.Min(1, slideValue + increment * 2);								
						break;

					case Keys.Home:
						value = 0;
						break;

					case Keys.End:
						value = 1;
						break;
				}

				// At a limit the value is unchanged, so no repaint or event happens.
				if(value != slideValue) {
					slideValue = value;
					Invalidate();
					// Update paints at once, before handlers run.
					Update();

					if(gh != null)
						gh(slideValue);
				}
			}

			base.OnKeyDown (e);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent) {}
		/// <summary>
		/// Only a left press inside the track starts a drag. Unlike keys and mouse moves, this path
		/// raises ValueChanged even when the value stays the same.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if(e.Button == MouseButtons.Left && sliderRect.Contains(e.X, e.Y)) {
				this.holding = true;
				this.down = true;
				this.inside = true;

				int width = this.upZone.Bounds.Width;
				// This is the inverse of the paint formula. With track X 20, width 160 and ball
				// 12, x = 100 gives (100 - 26) / 148 = 0.5; points beyond either end clamp to 0 or
				// 1.
				slideValue = Math.Max(0, Math.Min(1, (float)(e.X - (sliderRect.X + width / 2.0f)) / (float)(sliderRect.Width - width)));

				// Taking focus lets the keys and the focus cue follow the drag.
				Select();
				Focus();
				Invalidate();
				Update();

				// value changed
				if(gh != null)
					gh(slideValue);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			float oldValue = this.slideValue;

			// While dragging, only e.X is used and the result is clamped, so moving above or below
			// the track still moves the ball.
			if (this.holding) { // dragging operation
				int width = this.upZone.Bounds.Width;
				slideValue = Math.Max(0, Math.Min(1, (float)(e.X - (sliderRect.X + width / 2.0f)) / (float)(sliderRect.Width - width)));
				Invalidate();
				Update();
			}

			bool isIn = sliderRect.Contains(e.X, e.Y);
			
			// Repaints only when the pointer crosses the track edge, to switch between the hover
			// and idle images.
			if(inside != isIn) { // mouse goes in or out
				inside = isIn;
				Invalidate();
			}

			// value changed
			if(slideValue != oldValue && gh != null)
				gh(slideValue);
		}

		/// <summary>
		/// A release ends the drag, and hover is recomputed from the release point.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			if(this.holding && e.Button == MouseButtons.Left) {
				this.holding = false;
				this.down = false;
				this.inside = sliderRect.Contains(e.X, e.Y);

				Invalidate(true);
			}
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			// Clears hover so the idle image returns.
			inside = false;
			Invalidate(true);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Name = "SliderControl";
		}
		#endregion

		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged (e);
			// Repaints so the disabled ball image replaces or restores the others.
			Invalidate(true);
		}
	}
}
