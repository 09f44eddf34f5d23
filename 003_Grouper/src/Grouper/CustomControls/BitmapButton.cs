using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A push button drawn from a picture that holds its four states stacked top to bottom:
	/// normal, hover, pressed and disabled. The picture is stretched to the button's width with
	/// CapInset pixels at each end kept as they are. Text is drawn over it, an overlay picture
	/// may sit on top. A click raises UserClicked; as a Button it hands its DialogResult to the
	/// form.
	/// </summary>
	public class BitmapButton : Button
	{
		private const int kSTATES = 4;
		private const int kMIN_STATE = 8;
		private static ToolTip sharedToolTip;

		protected Image picture;
		protected string pictureID;
		// the picture was made by code in one state, not loaded as four stacked states
		protected bool oneState = false;
		protected string tooltipText = "";

		public event EventHandler UserClicked;
		public event EventHandler PictureChanged;

		protected int capInset = 0;
		protected bool forceDown = false;
		protected bool inside = false;
		protected bool pressed = false;
		protected bool isDefault = false;
		protected Color textColorDisabled = Color.FromArgb(105, 105, 105);
		protected string overlayID;
		protected Image overlay;

		public BitmapButton()
		{
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, true);
			this.BackColor = Color.Transparent;
			this.Size = new Size(81, 29);
			this.ImageAlign = ContentAlignment.MiddleCenter;
		}

		#region Picture, tooltip, user click
		[Category("Grouper"), DefaultValue(null), Description("Resource name of the picture")]
		public string PictureID
		{
			get { return pictureID; }
			set
			{
				pictureID = value;
				oneState = false;
				Image i = null;
				if (value != null && value.Length > 0)
				{
					try
					{
						i = global::Resources.Manager.GetBitmap(value);
					}
					catch (Exception)
					{
						i = null;
					}
				}
				SetPictureInternal(i);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Image Picture
		{
			get { return picture; }
			set { SetPicture(value); }
		}

		public void SetPicture(Image i)
		{
			pictureID = null;
			oneState = true;
			SetPictureInternal(i);
		}

		public void ClearPicture()
		{
			SetPictureInternal(null);
		}

		private void SetPictureInternal(Image i)
		{
			if (picture == i)
				return;
			picture = i;
			OnPictureChanged(EventArgs.Empty);
		}

		protected virtual void OnPictureChanged(EventArgs e)
		{
			if (PictureChanged != null)
				PictureChanged(this, e);
			Invalidate();
		}

		[Category("Grouper"), DefaultValue("")]
		public string TooltipText
		{
			get { return tooltipText; }
			set
			{
				tooltipText = value == null ? "" : value;
				if (sharedToolTip == null)
					sharedToolTip = new ToolTip();
				sharedToolTip.SetToolTip(this, tooltipText);
			}
		}

		/// <summary>
		/// Raises UserClicked when the button is enabled.
		/// </summary>
		public void PerformUserClick()
		{
			if (Enabled && UserClicked != null)
				UserClicked(this, EventArgs.Empty);
		}
		#endregion

		#region Properties
		[Category("Grouper"), DefaultValue(0), Description("Pixels at each end of the picture that are not stretched")]
		public int CapInset
		{
			get { return capInset; }
			set { capInset = Math.Max(0, value); Invalidate(); }
		}

		[Category("Grouper"), DefaultValue(false), Description("Draw the pressed state whatever the mouse does")]
		public bool ForceDown
		{
			get { return forceDown; }
			set { forceDown = value; Invalidate(); }
		}

		[Browsable(false)]
		public bool Inside
		{
			get { return inside; }
			set { inside = value; Invalidate(); }
		}

		[Browsable(false)]
		public bool Pressed
		{
			get { return pressed; }
			set { pressed = value; Invalidate(); }
		}

		[Category("Grouper")]
		public Color TextColorDisabled
		{
			get { return textColorDisabled; }
			set { textColorDisabled = value; Invalidate(); }
		}

		[Category("Grouper"), DefaultValue(null)]
		public string OverlayID
		{
			get { return overlayID; }
			set
			{
				overlayID = value;
				overlay = null;
				if (value != null && value.Length > 0)
				{
					try
					{
						overlay = global::Resources.Manager.GetBitmap(value);
					}
					catch (Exception)
					{
						overlay = null;
					}
				}
				Invalidate();
			}
		}

		[Browsable(false)]
		public Image Overlay
		{
			get { return overlay; }
			set { overlay = value; overlayID = null; Invalidate(); }
		}

		#endregion

		/// <summary>
		/// Sizes the button to one state of its picture, widened to fit its text.
		/// </summary>
		public new void AutoSize()
		{
			int w = 0, h = 0;
			if (picture != null)
			{
				w = picture.Width;
				h = StateHeight();
			}
			if (Text != null && Text.Length > 0)
			{
				Size t = TextRenderer.MeasureText(Text, Font);
				w = Math.Max(w, t.Width + capInset * 2 + 8);
				h = Math.Max(h, t.Height + 4);
			}
			if (overlay != null)
			{
				w = Math.Max(w, overlay.Width + 4);
				h = Math.Max(h, overlay.Height + 4);
			}
			if (w > 0 && h > 0)
				Size = new Size(w, h);
		}

		#region Painting
		/// <summary>
		/// The height of one state of the picture: a picture made in one state (SetPicture), or one
		/// too short to hold four states of at least kMIN_STATE pixels, is one state.
		/// </summary>
		protected int StateHeight()
		{
			return !oneState && picture.Height >= kSTATES * kMIN_STATE ? picture.Height / kSTATES : picture.Height;
		}

		/// <summary>
		/// The state row of the picture that stands for the current state.
		/// </summary>
		protected int StateIndex()
		{
			if (!Enabled)
				return 3;
			if (forceDown || pressed)
				return 2;
			if (inside)
				return 1;
			return 0;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (BackColor == Color.Transparent || BackColor.A < 255)
				InvokePaintBackground(this, e);
			else
				using (SolidBrush b = new SolidBrush(BackColor))
				{
					e.Graphics.FillRectangle(b, ClientRectangle);
				}
			Draw(e);
		}

		/// <summary>
		/// Paints the button on e.Graphics at the origin; panels that draw the button themselves
		/// translate the graphics first.
		/// </summary>
		public void Draw(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle client = new Rectangle(0, 0, Width, Height);
			g.CompositingMode = CompositingMode.SourceOver;
			if (picture != null)
			{
				int stateHeight = StateHeight();
				int state = Math.Min(StateIndex(), picture.Height / stateHeight - 1);
				Rectangle src = new Rectangle(0, state * stateHeight, picture.Width, stateHeight);
				DrawStretched(g, picture, src, client, capInset);
			}
			if (overlay != null)
			{
				Rectangle o = Align(ImageAlign, overlay.Size, client);
				if (!Enabled)
					ControlPaint.DrawImageDisabled(g, overlay, o.X, o.Y, Color.Transparent);
				else
					g.DrawImage(overlay, o);
			}
			if (Text != null && Text.Length > 0)
			{
				using (StringFormat sf = new StringFormat())
				{
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					sf.HotkeyPrefix = HotkeyPrefix.Show;
					sf.Trimming = StringTrimming.EllipsisCharacter;
					Rectangle tr = client;
					if (forceDown || pressed)
						tr.Offset(1, 1);
					g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
					using (SolidBrush b = new SolidBrush(Enabled ? ForeColor : textColorDisabled))
					{
						g.DrawString(Text, Font, b, tr, sf);
					}
				}
			}
			if (Focused && ShowFocusCues)
			{
				Rectangle f = client;
				f.Inflate(-3, -3);
				ControlPaint.DrawFocusRectangle(g, f);
			}
		}

		/// <summary>
		/// Draws src into dst keeping cap pixels at both ends and stretching the middle.
		/// </summary>
		protected static void DrawStretched(Graphics g, Image image, Rectangle src, Rectangle dst, int cap)
		{
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			g.PixelOffsetMode = PixelOffsetMode.Half;
			if (cap <= 0 || src.Width <= cap * 2 || dst.Width <= cap * 2)
			{
				g.DrawImage(image, dst, src, GraphicsUnit.Pixel);
				return;
			}
			g.DrawImage(image, new Rectangle(dst.X, dst.Y, cap, dst.Height),
				new Rectangle(src.X, src.Y, cap, src.Height), GraphicsUnit.Pixel);
			g.DrawImage(image, new Rectangle(dst.X + cap, dst.Y, dst.Width - cap * 2, dst.Height),
				new Rectangle(src.X + cap, src.Y, src.Width - cap * 2, src.Height), GraphicsUnit.Pixel);
			g.DrawImage(image, new Rectangle(dst.Right - cap, dst.Y, cap, dst.Height),
				new Rectangle(src.Right - cap, src.Y, cap, src.Height), GraphicsUnit.Pixel);
		}

		private static Rectangle Align(ContentAlignment a, Size s, Rectangle r)
		{
			int x = r.X + (r.Width - s.Width) / 2;
			int y = r.Y + (r.Height - s.Height) / 2;
			switch (a)
			{
				case ContentAlignment.TopLeft: case ContentAlignment.MiddleLeft: case ContentAlignment.BottomLeft:
					x = r.X + 4;
					break;
				case ContentAlignment.TopRight: case ContentAlignment.MiddleRight: case ContentAlignment.BottomRight:
					x = r.Right - s.Width - 4;
					break;
			}
			switch (a)
			{
				case ContentAlignment.TopLeft: case ContentAlignment.TopCenter: case ContentAlignment.TopRight:
					y = r.Y + 2;
					break;
				case ContentAlignment.BottomLeft: case ContentAlignment.BottomCenter: case ContentAlignment.BottomRight:
					y = r.Bottom - s.Height - 2;
					break;
			}
			return new Rectangle(x, y, s.Width, s.Height);
		}
		#endregion

		#region Mouse and keys
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			Inside = true;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			inside = false;
			Pressed = false;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left && Enabled)
				Pressed = true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Pressed = false;
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			Invalidate();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		/// <summary>
		/// A click raises UserClicked; Button then hands the DialogResult to the form.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if (!Enabled)
				return;
			PerformUserClick();
			base.OnClick(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && sharedToolTip != null && tooltipText.Length > 0)
				sharedToolTip.SetToolTip(this, null);
			base.Dispose(disposing);
		}
		#endregion
	}
}
