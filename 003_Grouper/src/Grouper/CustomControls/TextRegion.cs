/*
 * A label-like control that draws an optional picture on its left and formatted text beside it.
 * The text changes colour for disabled and hover states, can carry a drop shadow, and uses
 * underlined fonts while hovered. Text is kept as a UIUtility.FormattedString, rebuilt on each
 * change and drawn with two parallel font lists whose slot 0 follows the control's Font.
 * ForeColor's alpha acts as an opacity: it fades the text, hides the picture unless fully opaque,
 * and at zero blocks hover and clicks. Space, mnemonics and mouse clicks all lead through OnClick.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using BriraRex.Controls.UI2;
using BriraRex.Core;
using BriraRex.Picture;

namespace Grouper.CustomControls {
	[DescriptionAttribute("A Rectangular text region")]
	public class TextRegion : UIBaseControl {
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// A zero width or height in imageSize means the picture is drawn at its own size;
		/// imageBorder is extra space between picture and text.
		/// </summary>
		protected Size imageSize;
		protected int imageBorder;
		protected StringAlignment hAlign;

		protected StringTrimming _stringTreaming;
		

		protected StringAlignment vAlign;
		protected bool drawOnlyIcon;
		protected Color textColor, textColorDisabled, textColorHover;
		/// <summary>
		/// True only while RollOver is set and the pointer is over a visible control. It selects
		/// the hover colour, the underlined fonts, the hover shadow and the hand cursor.
		/// </summary>
		private bool mouseIn;
		private Font hoverFont;

		/// <summary>
		/// Parsed form of Text; it starts empty so drawing works before any text is set.
		/// </summary>
		private UIUtility.FormattedString formattedText;
		/// <summary>
		/// Parallel to formattedFonts: entry i is the underlined version of formattedFonts[i].
		/// AddFont and SetFont keep the two lists aligned.
		/// </summary>
		private ArrayList underlineFonts;
		private ArrayList formattedFonts;
		protected Color textColorShadow = Color.Transparent, textColorShadowHover = Color.Transparent;
		protected bool isTextBitmapped;

		/// <summary>
		/// The lists are created before InitializeComponent because setting Font there goes through
		/// OnFontChanged, which adds to them.
		/// </summary>
		public TextRegion() {
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			formattedFonts = new ArrayList();
			underlineFonts = new ArrayList();
			textColor = Color.FromArgb(28, 49, 92);
			textColorDisabled = Color.FromArgb(124, 136, 162);
			textColorHover = Color.FromArgb(0, 84, 255);
			hAlign = StringAlignment.Near;
			vAlign = StringAlignment.Center;
			_stringTreaming = StringTrimming.EllipsisCharacter;
			formattedText = new UIUtility.FormattedString("");
			InitializeComponent();
		}

		/// <summary>
		/// Colour of the text's drop shadow (one pixel down and right); transparent draws none.
		/// </summary>
		[Category("Grouper")]
		public Color TextColorShadow {
			get { return textColorShadow; }
			set { textColorShadow = value; Invalidate(); }
		}

		[Category("Grouper")]
		public Color TextColorShadowHover {
			get { return textColorShadowHover; }
			set { textColorShadowHover = value; Invalidate(); }
		}

		/// <summary>
		/// Kept for the elements that set it; the text is always drawn as text.
		/// </summary>
		[Category("Grouper")]
		public bool IsTextBitmapped {
			get { return isTextBitmapped; }
			set { isTextBitmapped = value; }
		}

		
		public override bool ForwardFocus {
			set {
				base.ForwardFocus = value;
				if(this.forwardFocus)
					this.TabStop = false;
			}
		}
		protected override void OnTabStopChanged(EventArgs e) {
			base.OnTabStopChanged (e);
			if(this.forwardFocus)
				this.TabStop = false;
		}

		#region Properties

		[BrowsableAttribute(true),
		DescriptionAttribute("Size for Image"),
		CategoryAttribute("Grouper")]		 
		public Size ImageSize {
			get {
				return this.imageSize;
			} set {
				imageSize = value;
				Invalidate();
			}
		}

		[BrowsableAttribute(true),
		DescriptionAttribute("Border for Image"),
		CategoryAttribute("Grouper")]		 
		public int ImageBorder {
			get {
				return this.imageBorder;
			} set {
				imageBorder = value;
				Invalidate();
			}
		}

		[BrowsableAttribute(true),
		DefaultValue(StringAlignment.Center),
		CategoryAttribute("Grouper"),
		DescriptionAttribute("Horizontal Alignment")]		 
		public StringAlignment HAlign {
			get {
				return this.hAlign;
			} set {
				this.hAlign = value;
				Invalidate();
			}
		}

		[DefaultValue(StringTrimming.Word),
		Description("String Trimming"),
		Category("Grouper")]		 
		public StringTrimming StringTrimming {
			get {
				return _stringTreaming;
			} set {
				_stringTreaming = value;
				Invalidate();
			}
		}


		[DefaultValue(StringAlignment.Center),
		Description("Vertical Alignment"),
		Category("Grouper")]		 
		public StringAlignment VAlign {
			get {
				return this.vAlign;
			} set {
				this.vAlign = value;
				Invalidate();
			}
		}

		[Category("Grouper"),
		Description("Draw only the icon"),
		DefaultValue(false)]
		public bool DrawOnlyIcon {
			get {
				return this.drawOnlyIcon;
			} 
			set {
				drawOnlyIcon = value;
				Invalidate();
			}
		}

		[Description("Color of text"),
		Category("Grouper"),
		 DefaultValue(typeof(Color), "28,49,92")		 
			 ]
		public Color TextColor {
			get {
				return this.textColor;
			} 
			// Update repaints immediately rather than waiting for the next paint message.
			set {
				textColor= value;
				Invalidate();
				Update();
			}
		}

		[DefaultValue( typeof(Color), "124,136,162"),
		Category("Grouper"),
		Description("Color of text when control is disabled") ]
		public Color TextColorDisabled {
			get {
				return this.textColorDisabled;
			}
			set {
				textColorDisabled = value;
				Invalidate();
			}
		}

		[Description("Color of text when mouse hovers"),
		Category("Grouper"),
		DefaultValue( typeof(Color), "0,84,255") 
			]
		public Color TextColorHover {
			get {
				return this.textColorHover;
			}
			set {
				textColorHover = value;
				Invalidate();
			}
		}
		
		public Font HoverFont {
			get {
				return this.hoverFont;
			} 
			set {
				this.hoverFont = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Measures Text at the origin with no width limit, using the drawing format, and adds 4
		/// pixels each way, rounded up. Example: a measured 50.2 x 14.6 gives 55 x 19. The
		/// picture's width is not included.
		/// </summary>
		public void AutoSize() {
			using(Graphics g = Graphics.FromHwnd(this.Handle)) {
				using(StringFormat format = GetFormat()) {
					System.Drawing.SizeF sz = g.MeasureString(this.Text, this.Font, Point.Empty, format);
					this.Size = new Size((int)Math.Ceiling(sz.Width + 4), (int)Math.Ceiling(sz.Height + 4));
				}
			}
		}

		#endregion

		protected override void OnResize(EventArgs e) {
			base.OnResize (e);
			Invalidate();
		}



		/// <summary>
		/// Paints the background only when BackColor isn't transparent, then the picture, then the
		/// text to its right.
		/// </summary>
		public void Draw(PaintEventArgs e) {
			Rectangle rect = new Rectangle(this.ClientRectangle.Left, this.ClientRectangle.Top, this.ClientRectangle.Width , this.ClientRectangle.Height );

			if(this.BackColor != Color.Transparent) {
				using(SolidBrush backBrush = new SolidBrush(this.BackColor)) {
					e.Graphics.FillRectangle(backBrush, rect);
				}
			}

			// Horizontal space taken by the picture plus imageBorder; it stays 0 without a
			// picture, and the text rectangle starts after it.
			int iconWidth = 0;

			if (this.picture != null) {

				Size imgRegion = this.imageSize;
				bool transformImage = true;
				if (imgRegion.Height == 0 || imgRegion.Width == 0) {
					imgRegion = new Size(this.Picture.Width, this.Picture.Height);
					transformImage = false;
				}

				iconWidth = imgRegion.Width + imageBorder;

				// The picture is drawn only at full alpha 255. The text below still draws at
				// partial alpha.
				if (this.ForeColor.A == 255) {	// do not draw the image if the oppacity is 0
					// With an opaque background, SourceCopy overwrites pixels; with a transparent
					// one, SourceOver blends the picture's alpha.
					e.Graphics.CompositingMode = this.BackColor == Color.Transparent ?
						CompositingMode.SourceOver : CompositingMode.SourceCopy;
					e.Graphics.SmoothingMode = SmoothingMode.None;
					e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;					

					if(transformImage) {
						// tsz is the size returned for the picture within imgRegion. It is centred
						// horizontally in imgRegion and placed vertically by VAlign. Example:
						// region 32x32, tsz 32x20, client height 40 gives y 10 for Center, 6 for
						// Near and 20 for Far.
						Point tsz = ImageUtility.GetThumbSizeAR(picture.Width, picture.Height, imgRegion.Width, imgRegion.Height, true);						
						Rectangle iconRect;
						
						switch(this.VAlign) {
							case StringAlignment.Center:
								iconRect = new Rectangle(imgRegion.Width/2 - tsz.X/2, this.ClientRectangle.Height/2 - tsz.Y/2, tsz.X, tsz.Y);
								break;

							case StringAlignment.Near:
							default:
								iconRect = new Rectangle(imgRegion.Width/2 - tsz.X/2, imgRegion.Height/2 - tsz.Y/2, tsz.X, tsz.Y);
								break;

							case StringAlignment.Far:
								iconRect = new Rectangle(imgRegion.Width/2 - tsz.X/2, this.ClientRectangle.Height - tsz.Y, tsz.X, tsz.Y);
								break;
						}
						e.Graphics.DrawImage(picture, iconRect,
							0, 0, picture.Width, picture.Height, GraphicsUnit.Pixel);
					} else {
						// Unscaled case: the picture sits at x 0 at its own size, placed
						// vertically by VAlign.
						Rectangle iconRect;
						switch(this.VAlign) {
							case StringAlignment.Center:
								iconRect = new Rectangle(0, this.ClientRectangle.Height/2 - picture.Height/2, imgRegion.Width, picture.Height);
								break;

							case StringAlignment.Far:
								iconRect = new Rectangle(0, this.ClientRectangle.Height - picture.Height, picture.Width, picture.Height);
								break;

							case StringAlignment.Near:
							default:
								iconRect = new Rectangle(0, 0, picture.Width, picture.Height);
								break;
						}
						e.Graphics.DrawImage(picture, iconRect, 0, 0, picture.Width, picture.Height, GraphicsUnit.Pixel);	
					}
				}
			}
			
			if (!DrawOnlyIcon && this.Text != null && this.Text.Length > 0) {
				using(StringFormat format = GetFormat()) {
					bool showFocus = true;
					bool showKbCues = true;
					// Both flags start true in case GetUIState leaves them unchanged. The hotkey
					// prefix letter is underlined only while keyboard cues are shown.
					UIUtility.Singleton.GetUIState(Handle, ref showFocus, ref showKbCues);
					format.HotkeyPrefix = showKbCues ? System.Drawing.Text.HotkeyPrefix.Show : System.Drawing.Text.HotkeyPrefix.Hide;

					e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
					e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					e.Graphics.PixelOffsetMode = PixelOffsetMode.None;

					// The disabled colour wins over hover. The chosen colour then takes
					// ForeColor's alpha, so a ForeColor with alpha 128 draws the text half
					// transparent.
					Color textColor = this.textColorDisabled;
					if (this.Enabled) {
						textColor = this.mouseIn? this.textColorHover : this.textColor;
					}
					textColor = Color.FromArgb(this.ForeColor.A, textColor);

					Rectangle r = new Rectangle(rect.Left + iconWidth, rect.Top, this.ClientRectangle.Width
						- iconWidth, this.ClientRectangle.Height);
					DrawText(e.Graphics, format, textColor, r);

				}
			}
		}		

		/// <summary>
		/// Returns a fresh copy of GenericTypographic, so callers can change it and must dispose it
		/// (both callers use using). FitBlackBox lets glyphs overhang the layout rectangle.
		/// </summary>
		public StringFormat GetFormat() {
			StringFormat sf = StringFormat.GenericTypographic.Clone() as StringFormat;
			sf.Alignment = this.HAlign;
			sf.LineAlignment = this.VAlign;
			sf.Trimming = this.StringTrimming;
			sf.FormatFlags |= StringFormatFlags.FitBlackBox;
			return sf;
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged (e);
			formattedText = new UIUtility.FormattedString(Text);
			Invalidate();
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged (e);
			// Slot 0 always holds the control's Font: the first font change adds it, and later
			// ones replace it.
			if(formattedFonts.Count == 0)
				AddFont(Font);
			else
				SetFont(0, Font);
			return;
		}

		/// <summary>
		/// Both lists grow together, so the returned index is valid in each.
		/// </summary>
		public int AddFont(Font f) {
			int index = formattedFonts.Add(f);
			underlineFonts.Add(GetUnderlineFont(f));
			return index;
		}

		/// <summary>
		/// id must be an existing index, or the ArrayList indexer throws.
		/// </summary>
		public void SetFont(int id, Font f) {
			formattedFonts[id] = f;
			underlineFonts[id] = GetUnderlineFont(f);
		}

		private Font GetUnderlineFont(Font f) {
			
			BriraRex.Core.App.FixFPU();

			try {
				// If creating the underlined font throws, the control's own Font is used instead
				// of f.
				return new Font(f.FontFamily, f.Size, f.Style | FontStyle.Underline, f.Unit, 0); 
			} catch {
				return Font;
			}
		}

		private void DrawText(Graphics g, StringFormat format, Color tc, Rectangle r) {
			// Trimming is reapplied from the property.
			format.Trimming = StringTrimming;
			Color shadow = mouseIn ? textColorShadowHover : textColorShadow;
			// The shadow is drawn first, one pixel down and right, with the same font set as the
			// text, so the text covers it. It is skipped when its alpha is 0 or the control is
			// disabled.
			if(shadow.A > 0 && Enabled) {
				Rectangle sr = new Rectangle(r.X + 1, r.Y + 1, r.Width, r.Height);
				formattedText.Draw(g, mouseIn ? underlineFonts : formattedFonts, shadow, format, sr);
			}
			if(mouseIn)
				formattedText.Draw(g, underlineFonts, tc, format, r);
			else
				formattedText.Draw(g, formattedFonts, tc, format, r);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			// Fills the background through the base class first, because Draw fills only
			// non-transparent BackColors.
			base.OnPaintBackground (e);
			Draw(e);

			bool showFocus = false;
			bool showKbCues = false;
			UIUtility.Singleton.GetUIState(Handle, ref showFocus, ref showKbCues);
			
			// ContainsFocus lets the cue show when a child holds focus too.
			if(showFocus && this.ContainsFocus) {
				UIUtility.Singleton.DrawFocusRectangle(e.Graphics, this.ClientRectangle);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			// Space acts as a click through the same path as the mouse.
			if(e.KeyCode == Keys.Space)
				FireClick();
			base.OnKeyDown (e);
		}

		protected override bool ProcessMnemonic(char charCode) {
			// Ignored unless the control can be selected and charCode matches the prefixed letter
			// in Text. Forwarding focus takes the place of a click.
			if(!CanSelect || !Control.IsMnemonic(charCode, this.Text))
				return false;

			if(this.forwardFocus) {
				DoForwardFocus();
				return true;
			}
			
			FireClick();
			return true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			// 
			// TextRegion
			// 
			this.Name = "TextRegion";
			this.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10F);
			this.Size = new System.Drawing.Size(152, 144);
		}
		#endregion

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter (e);
			// Hover applies only when RollOver is set, and never while ForeColor's alpha is 0.
			if(!RollOver)
				return;

			if(ForeColor.A != 0) { // do nothing when we're invisible
				mouseIn = true;
				Invalidate();
			}
		}

		/// <summary>
		/// Sets the hover flag without repainting; the change shows on the next paint.
		/// </summary>
		public bool MouseIn {
			set { mouseIn = value; }
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave (e);
			if(!RollOver)
				return;

			// Hover is cleared regardless of alpha, so a control faded out while hovered still
			// resets.
			mouseIn = false;
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove (e);
			// The hand cursor follows the hover flag.
			this.Cursor = mouseIn ? Cursors.Hand : Cursors.Default;
		}

		protected override void OnClick(EventArgs e) {
			base.OnClick (e);
			// The user click action runs only when ForeColor's alpha isn't 0.
			if(ForeColor.A != 0)  // don't fire click if we're invisible
				PerformUserClick();
		}

		/// <summary>
		/// Goes through OnClick so the same alpha check applies.
		/// </summary>
		public void FireClick() {
			OnClick(EventArgs.Empty);
		}
	}
}
