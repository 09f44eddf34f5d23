/*
 * Paints one picture held by the base class in one of six placements chosen by ImageMode, over
 * either the parent's background or a BackColor fill. The panel repaints when the picture or its
 * size changes, and it can tint itself with a colour while disabled. When no picture ID is set,
 * changing Text or Font renders the text into an outlined bitmap through MakeCaptionImage. That
 * bitmap is then installed as the picture with SetPicture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;
using System.Design;
using BriraRex.Picture;

namespace Grouper.CustomControls
{
	public class BitmapPanel : UIBaseControl
	{
		/// <summary>
		/// Tiled repeats the picture over the client area. Centered, TopLeft and TopRight draw it
		/// at natural size, Stretched fills the client area ignoring proportions, and Scaled draws
		/// it centred at the size returned by ImageUtility.GetThumbSizeAR.
		/// </summary>
		public enum ImageModes : int
		{
			Tiled,
			Centered,
			Stretched,
			TopLeft,
			TopRight,
			Scaled
		}

		#region Properties
		[Browsable(true),Category("Grouper"),
		Description("Draw Mode for Image")]
		public ImageModes ImageMode
		{	
			get { return (imageMode); }
			set { imageMode = value; Invalidate(); }
		}

		/// <summary>
		/// When false, the picture is left alive on dispose, so an image shared with other owners
		/// stays usable.
		/// </summary>
		[Browsable(true),Category("Grouper"),
		Description("Disposes Image during Control Dispose is true ( default )")]
		public bool DisposeImage
		{	
			get { return (disposeImage); }
			set { this.disposeImage = value; }
		}


		[Browsable(true),
		Description("Overlay when disabled"),Category("Grouper"), DefaultValue(typeof(System.Drawing.Color),"Transparent")]
		public Color DisabledOverlay
		{	
			get { return (disabledOverlay); }
			set  { disabledOverlay = value; Invalidate(true); }
		}
		private System.ComponentModel.Container components = null;

		#endregion
		#region var
		protected ImageModes imageMode = ImageModes.Centered;
		protected bool disposeImage = true;
		protected Color disabledOverlay = Color.Transparent;
		#endregion

		public BitmapPanel()
		{
			// set up control style
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer , true);
			SetStyle(ControlStyles.Selectable, true);

			InitializeComponent();
			RedrawOnFocusChange = false;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing) 
			{
				// The DisposeImage flag decides whether the picture is released; picture is then
				// cleared so it is not disposed twice.
				if ((disposeImage)&&(picture != null)) 
				{
					picture.Dispose();
					picture = null;
				}
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        protected override void OnPaintBackground(PaintEventArgs pevent) {
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			// if in design mode and no picture, then paint up a temp image for user to find
			if ((DesignMode) && (picture == null)) 
			{
				e.Graphics.Clear(Color.White);
				e.Graphics.DrawRectangle(Pens.Gray, 0,0,Width - 1, Height - 1);
				return;
			}

            // The background is painted here rather than in OnPaintBackground: transparent asks
            // the base to paint what is behind, otherwise BackColor fills the client area.
            if (BackColor == Color.Transparent)
                base.OnPaintBackground(e);
            else
                using (SolidBrush myb = new SolidBrush(BackColor)) {
                    e.Graphics.FillRectangle(myb, ClientRectangle);
                }

			// if image valid we render it
			if (picture != null) 
			{
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

				switch (imageMode)
				{
					case ImageModes.Centered:
					{
						// Integer halves: a 100-wide client and a 30-wide picture give x = 50 - 15
						// = 35. A picture larger than the client gets a negative offset and is
						// clipped on both sides.
						Rectangle r = new Rectangle(Convert.ToInt32(ClientRectangle.Width/2) - Convert.ToInt32(picture.Width/2), Convert.ToInt32(ClientRectangle.Height/2) - Convert.ToInt32(picture.Height/2),  picture.Width, picture.Height);
						Rectangle r2 = new Rectangle(0, 0, picture.Width, picture.Height);

						e.Graphics.DrawImage(picture, r, r2, GraphicsUnit.Pixel);
						break;
					}
					case ImageModes.Scaled:
					{
						// p holds the target width and height. It is centred the same way as in
						// Centered, and the whole source rectangle is scaled into it.
						Point p = ImageUtility.GetThumbSizeAR(picture.Width, picture.Height, ClientRectangle.Width, ClientRectangle.Height, false);
						Rectangle r1 = new Rectangle(Convert.ToInt32(ClientRectangle.Width/2) - Convert.ToInt32(p.X/2), Convert.ToInt32(ClientRectangle.Height/2) - Convert.ToInt32(p.Y/2),  p.X, p.Y);
						Rectangle r2 = new Rectangle(0, 0, picture.Width, picture.Height);

						e.Graphics.DrawImage(picture, r1, r2, GraphicsUnit.Pixel);
						break;
					}
					case ImageModes.Stretched:
					{
						Rectangle r2 = new Rectangle(0, 0, picture.Width, picture.Height);

						e.Graphics.DrawImage(picture, ClientRectangle, r2, GraphicsUnit.Pixel);
						break;
					}
					case ImageModes.Tiled:
					{
						UIUtility.Singleton.TileImage(e.Graphics, picture, ClientRectangle);
						break;
					}
					case ImageModes.TopLeft:
					{	// top left
						Rectangle r1 = new Rectangle(0, 0,  picture.Width, picture.Height);
						Rectangle r2 = new Rectangle(0, 0, picture.Width, picture.Height);

						e.Graphics.DrawImage(picture, r1, r2, GraphicsUnit.Pixel);
						break;
					}
					case ImageModes.TopRight:
					{
						// A picture wider than the client gets a negative x and is clipped on the
						// left.
						Rectangle r1 = new Rectangle(ClientRectangle.Width - picture.Width, 0,  picture.Width, picture.Height);
						Rectangle r2 = new Rectangle(0, 0, picture.Width, picture.Height);

						e.Graphics.DrawImage(picture, r1, r2, GraphicsUnit.Pixel);
						break;
					}
				}

				// The overlay is drawn only when a picture exists and covers the whole client
				// area, so a partly transparent colour tints both picture and background.
				if (( !Enabled ) && ( disabledOverlay != Color.Transparent ))
				{
					e.Graphics.CompositingMode = CompositingMode.SourceOver;
					SolidBrush brush = new SolidBrush( disabledOverlay );
					try 
					{
						e.Graphics.FillRectangle( brush, ClientRectangle  );
					}
					finally
					{
						if (brush!=null) ((IDisposable)brush).Dispose();
					}
				}
					
			}
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.Name = "BitmapPanel";
		}
		#endregion

		/// <summary>
		/// Both handlers invalidate so the chosen mode is redrawn against the new picture or client
		/// size.
		/// </summary>
		protected override void OnPictureChanged(System.EventArgs e)
		{
			base.OnPictureChanged (e);
			Invalidate();
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged (e);
			Invalidate();
		}

		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick (e);
			PerformUserClick();
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// Setting the same text again returns early, so no caption bitmap is rebuilt.
				if (base.Text == value)
					return;

				base.Text = value;
				UpdateCaptionImage();
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				if (base.Font == value)
					return;

				base.Font = value;
				UpdateCaptionImage();
			}
		}
		

		/// <summary>
		/// Only a panel with no picture ID gets a caption image; a null result from
		/// MakeCaptionImage keeps the current picture.
		/// </summary>
		private void UpdateCaptionImage()
		{
			// we ignore this call if ID non-empty, that means we are using an image
			if (pictureID != null && pictureID != "")
				return;

			Bitmap image = MakeCaptionImage(this.Font, this.Text);
			if (image == null)
				return;

			SetPicture(image); 
		}

		/// <summary>
		/// Renders t as a white-filled, outlined path on a transparent 32-bit bitmap sized to the
		/// text bounds plus padding. Returns null for a null font, empty text or empty bounds; the
		/// caller owns the returned bitmap.
		/// </summary>
		public static Bitmap MakeCaptionImage(Font f, string t)
		{
			if (f == null)
				return null;
			
			if (t == null || t.Length == 0)
				return null;


			Bitmap result = null;

			using (GraphicsPath gp = new GraphicsPath())
			{
				// Example: a 12-point font gives 100 * 12 / 72, about 16.7, as the em size passed
				// to AddString.
				float emSize = 100 * f.SizeInPoints / 72; // in pixels.
				gp.AddString(t, f.FontFamily, (int)f.Style, emSize, new Point(0,0), StringFormat.GenericTypographic);

				// get some dimension info
				RectangleF r = gp.GetBounds();
				float pad = 3;

				if (!r.IsEmpty)
				{
					// the outline is drawn with a pen as wide as the pad, so we need to pad for this.
					result = new Bitmap( (int)Math.Ceiling(r.Width + pad*2), (int)Math.Ceiling(r.Height + pad*2), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					
					using (Graphics g = Graphics.FromImage(result))
					{
						g.SmoothingMode = SmoothingMode.AntiAlias;
						g.PixelOffsetMode = PixelOffsetMode.HighQuality;
						g.CompositingQuality = CompositingQuality.HighQuality;

						g.Clear(Color.Transparent);

						// move to account for pad
						Matrix m = new Matrix();
						// Shifts the path so its bounds start at pad/2 = 1.5, where the outer edge
						// of the 3-wide pen reaches 0; the remaining pad on the right and bottom
						// stays transparent.
						m.Translate(pad/2 - r.X, pad/2 - r.Y);
						gp.Transform(m);

						// standard link colors
						using (Pen outliner = new Pen(Color.FromArgb(0x35, 0x36, 0x9f), pad))
						{
							outliner.LineJoin = LineJoin.Round;
							g.DrawPath (outliner, gp);
						}
						// Filling after stroking covers the inner half of the outline, so only the
						// outer ring keeps the pen colour.
						g.FillPath (Brushes.White, gp);
					}
				}
			}

			return result;
		}
	}
}
