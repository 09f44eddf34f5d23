/*
 * Draws a checkbox from images described in checkbox.xml, then draws its label to the right of the
 * box. The image region (zone) drawn is picked by the Enabled and Checked state. Each Click
 * toggles Checked through the property. The property calls SetCheck, which repaints only when the
 * value actually changes, and then always raises CheckChanged; calling SetCheck directly changes
 * the state without raising the event. The mouse, keyboard and focus handlers keep the holding,
 * down, inside and space flags, and GetState turns those flags into a number.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using Grouper.CustomControls.Geometry;

namespace Grouper.CustomControls {
	public class GCheckBox : ButtonBase {
		System.ComponentModel.IContainer components = null;

		private const int kUP = 0;
		private const int kDISABLED = 1;
		private const int kHOVER = 2;
		private const int kDOWN = 3;

		#region Properties

		protected ArrayList checkboxZones;
		protected Bitmap checkboxImage;
		protected int kCHECKBOX_W, kCHECKBOX_H;

		protected bool _checked = false;

		/// <summary>
		/// Sets the Checked property and fires the CheckChanged event
		/// </summary>
		[Category("Grouper"), Description("Check state. Setting via property fires event. Setting via SetCheck does not.")]
		public bool Checked {
			// Assigning the property raises CheckChanged on every assignment, even when the value
			// is unchanged.
			get { return _checked; }
			set {
				SetCheck(value);
				if (fz != null)
					fz(this, EventArgs.Empty);
			}
		}

		protected Zone uncheckedZone, checkedZone, uncheckedDisabledZone, checkedDisabledZone;

		/// <summary>
		/// Delegate behind the CheckChanged event; the custom add/remove accessors below store
		/// handlers here.
		/// </summary>
		EventHandler fz;

		/// <summary>
		/// Text Color
		/// </summary>
		protected Color textColor = Color.FromArgb(28, 49, 92);

		[Category("Grouper"), Description("Text Color when enabled")]
		public Color TextColor {
			get { return textColor; }
			set { textColor = value; Invalidate(); }
		}

		/// <summary>
		/// Text Color When Disabled
		/// </summary>
		protected Color textColorDisabled = Color.FromArgb(255, 124, 136, 162);

		[Category("Grouper"), Description("Text Color when disabled")]
		public Color TextColorDisabled {
			get { return textColorDisabled; }
			set { textColorDisabled = value; Invalidate(); }
		}

		protected StringFormat sf;

		#endregion

		#region Construction and Destruction

		public GCheckBox() {
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			InitializeComponent();

			// Every Click event the base button raises flips the check state through the Checked
			// property, so CheckChanged fires.
			Click += new EventHandler(SystemClick);

			// ReadZones fills checkboxZones and checkboxImage, which FindZone then searches by
			// name.
			bool b = Zone.ReadZones("checkbox.xml", ref checkboxZones, ref checkboxImage);
			checkedZone = Zone.FindZone(checkboxZones, "Checked");
			uncheckedZone = Zone.FindZone(checkboxZones, "Unchecked");
			checkedDisabledZone = Zone.FindZone(checkboxZones, "CheckedDisabled");
			uncheckedDisabledZone = Zone.FindZone(checkboxZones, "UncheckedDisabled");

			// The box size used for layout comes from the Checked zone, so every state is
			// positioned as if it had that size.
			kCHECKBOX_W = checkedZone.Bounds.Width;
			kCHECKBOX_H = checkedZone.Bounds.Height;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		public void SetCheck(bool b) {
			if (_checked != b) {
				_checked = b; Invalidate();
			}
		}

		#region Event Handling

		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			// Clears the press flags so the control does not stay pressed after focus leaves
			// mid-click or mid-keypress.
			down = space = holding = false;
			//Turn off the corresponding flags
		}

		/// <summary>
		/// Left empty because OnPaint calls base.OnPaintBackground itself, inside the
		/// double-buffered paint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
			//do nothing
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left) {
				holding = true; down = true; inside = true;

			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (holding) {
				//Update the inside flag if it changes.
				bool hold = ClientRectangle.Contains(e.X, e.Y);
				if (inside != hold) {
					inside = hold;
					down = inside;
				}
			}
		}

		public bool Inside {
			set { inside = value; }
		}

		public bool Pressed {
			set {
				holding = value;
				down = value;
				inside = value;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			if (holding && e.Button == MouseButtons.Left) {
				holding = down = inside = false;

				Invalidate();
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
			inside = true;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			inside = false;
			Invalidate();
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Space) {
				space = down = true;
			}
		}

		protected override void OnKeyUp(KeyEventArgs e) {
			// A bare Enter key-up is not passed to the base class; every other key is.
			if (e.KeyData != Keys.Enter)
				base.OnKeyUp(e);
			if (space && e.KeyCode == Keys.Space) {
				down = space = false;

				Invalidate();
				// Update forces the repaint at once instead of waiting for the next idle paint.
				Update();
			}
		}
		#endregion

		#region Drawing
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaintBackground(e);

			Zone macZone = Enabled ? (Checked ? checkedZone : uncheckedZone) : (Checked ? checkedDisabledZone : uncheckedDisabledZone);


			if (macZone != null) {
				// Centres the box vertically; for example, a height of 20 and a box height of 13
				// give top = 10 - 6 = 4.
				int top = ClientRectangle.Height / 2 - kCHECKBOX_H / 2;
				// SourceCopy copies the zone pixels as they are; compositing is switched back to
				// SourceOver before the text is drawn, so the text blends with the background.
				e.Graphics.CompositingMode = CompositingMode.SourceCopy;
				e.Graphics.SmoothingMode = SmoothingMode.None;
				e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
				e.Graphics.PixelOffsetMode = PixelOffsetMode.None;
				Zone.DrawZone(e.Graphics, checkboxImage, macZone, 0, top);


				// The label starts one and two-thirds box widths from the left; a box width of 13
				// gives 13 + 26 / 3 = 13 + 8 = 21.
				int left_offset = kCHECKBOX_W + kCHECKBOX_W * 2 / 3;
				if (Text != null && Text.Length > 0) {
					using (SolidBrush sb = new SolidBrush(Enabled ? TextColor : TextColorDisabled)) {
						// The shared format's hotkey prefix is updated on each paint, so '&'
						// mnemonics show or hide with the keyboard-cue setting.
						SFormat().HotkeyPrefix = ShowKeyboardCues ? HotkeyPrefix.Show : HotkeyPrefix.Hide;
						e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
						e.Graphics.CompositingMode = CompositingMode.SourceOver;
						e.Graphics.DrawString(Text,
						Font,
						sb,
						new Rectangle(left_offset, 0,
						ClientRectangle.Width - left_offset, ClientRectangle.Height),
						SFormat());
					}
				}
			}

			if (ContainsFocus) {
				bool paintFocus = false, paintKeyboardCues = false;
				// The focus rectangle is drawn only when the window's UI state asks for focus
				// cues.
				UIUtility.Singleton.GetUIState(Handle, ref paintFocus, ref paintKeyboardCues);
				if (paintFocus)
					UIUtility.Singleton.DrawFocusRectangle(e.Graphics, ClientRectangle);
			}
		}

		/// <summary>
		/// Clones the typographic format once and caches it in sf; later calls return the same
		/// instance.
		/// </summary>
		protected StringFormat SFormat() {
			if (sf == null) {
				sf = StringFormat.GenericTypographic.Clone() as StringFormat;
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.None;
				sf.FormatFlags |= StringFormatFlags.FitBlackBox;
			}

			return sf;
		}

		/// <summary>
		/// Returns 1 when disabled, 3 when pressed, 2 when hovered or held, and 0 otherwise; these
		/// values match the kDISABLED, kDOWN, kHOVER and kUP constants.
		/// </summary>
		protected int GetState() {
			if (!Enabled)
				return 1;
			if (down)
				return 3;
			if (inside || (holding && !inside))
				return 2;
			return 0;
		}

		#endregion

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		private void SystemClick(object sender, EventArgs e) {
			Checked = !Checked;
		}

		#region Events

		[Description("Check state was changed")]
		[Category("Grouper")]
		[DefaultValue(null)]
		public event System.EventHandler CheckChanged {
			add { fz += value; }
			remove { fz -= value; }
		}


		#endregion

		bool holding = false, down = false, inside = false, space = false;

		/// <summary>
		/// Re-exposes the base TextChanged event with Browsable(true), forwarding add and remove to
		/// the base event.
		/// </summary>
		[Browsable(true)]
		public event System.EventHandler TextChanged {
			add {
				base.TextChanged += value;
			}
			remove {
				base.TextChanged -= value;
			}
		}

	}
}
