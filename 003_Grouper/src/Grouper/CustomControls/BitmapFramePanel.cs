/*
 * Draws a resizable frame from one image split into a three-by-three grid. Corners are drawn at
 * their own size, while the edges and the centre are tiled to fill the space between them. Setting
 * FrameID loads a bitmap and passes it to SetFrame, which disposes the old frame and its cells and
 * then calls SegmentFrame to cut the nine cells and set frameValid. OnPaint uses GetSubImageBounds
 * to place each cell against the current control size. While frameValid is false it falls back to
 * a plain BackColor fill.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Design;

namespace Grouper.CustomControls
{
    public class BitmapFramePanel : UIBaseControl
    {
		protected Image				    frame = null;					// our 9 grid container frame
		protected string			    frameID = null;					// resource ID of frame image
        
		/// <summary>
		/// Values index the cells array, so this declaration order (corners, then edges, then
		/// centre) fixes each cell's slot; reordering changes which sub-image lands in which slot.
		/// </summary>
		public enum	CellIndex
		{
			TopLeftCorner,
			TopRightCorner,
			BottomLeftCorner,
			BottomRightCorner,
			TopEdge,
			RightEdge,
			BottomEdge,
			LeftEdge,
			Center
		}

        /// <summary>
        /// When true, OnPaint stops after the centre, the top edge and the two top corners, leaving
        /// the sides and bottom unpainted.
        /// </summary>
        public bool topOnly = false;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Nine sub-images indexed by CellIndex, built by SegmentFrame and released by
		/// DisposeSubImages; null while no usable frame is set.
		/// </summary>
		private Image[]			cells = null;
		private bool			frameValid = false;				// we only paint the frame if this is true
		protected bool			fillCenter = true;				// if true fill with frame, or color if fillColor not transparent
		protected Color				fillColor = Color.Transparent;	// if fill center false paint with this color

		#region Properties
		[Category("Grouper"),DefaultValue(null),Description("The image used to construct the panels frame")]
		public Image Frame
		{
			get { return (this.frame); }
		}
		[Category("Grouper"),DefaultValue(true),
			Description("If true the interior of the control is painted with the frame image")]
		public bool FillCenter
		{
			get { return (this.fillCenter); }
			set { this.fillCenter = value; Invalidate(); }
		}
		[Category("Grouper"),
			Description("Alternate fill color for center of control")]
		public Color FillColor
		{
			get { return (this.fillColor); }
			set { this.fillColor = value; Invalidate(); }
		}
		[Category("Grouper"),DefaultValue(null),
		Description("The resource ID of the frame bitmap")]
		public string FrameID
		{
			get { return (this.frameID); }
			// The loaded bitmap becomes owned by this control: SetFrame disposes it when the ID
			// changes again, and Dispose releases it at the end.
			set { this.frameID = value; SetFrame(Resources.Manager.GetBitmap(this.frameID)); }
		}
		#endregion

		public BitmapFramePanel()
		{
			// set up control style
			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw , false);
			SetStyle(ControlStyles.DoubleBuffer, true);

			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing) 
			{
				DisposeSubImages(); // dispose subregions of control frame image

				if (this.frame != null)
				{
					this.frame.Dispose();
					this.frame = null;
				}

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected void DisposeSubImages()
		{
			if (cells != null) 
			{
				for (int i=0; i<cells.Length; i++) 
				{
					cells[i].Dispose();
				}
			}
			cells = null;
		}

		/// <summary>
		/// Takes ownership of i. The old cells and frame are disposed before the field is
		/// overwritten, because after the swap they could no longer be reached to release.
		/// </summary>
		protected void SetFrame(Image i)
		{
			// release last time first
			DisposeSubImages();
			if (this.frame != null) 
			{
				this.frame.Dispose();
				this.frame = null;
			}
			
			this.frame = i;
			// Regenerate
			SegmentFrame (this.frame);
			Invalidate();
		}

        /// <summary>
        /// Left empty so no separate background pass runs; OnPaint decides whether to paint what
        /// lies behind the control or to fill with BackColor.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent) {
        }
 
		protected override void OnPaint (PaintEventArgs e)
		{
            // With a transparent BackColor the base background painting is requested here, so the
            // parent shows through behind the frame.
            if (this.BackColor == Color.Transparent)
                base.OnPaintBackground(e);

			if (frameValid) 
			{
                // SourceOver blends the cells' alpha over that background; with an opaque
                // BackColor, SourceCopy writes cell pixels straight in, replacing whatever was
                // there.
                if (this.BackColor == Color.Transparent) {
                    e.Graphics.CompositingMode = CompositingMode.SourceOver;
                } else {
				    e.Graphics.CompositingMode = CompositingMode.SourceCopy;
                }

				// Example: a 30x24 frame gives w=10 and h=8, so on a 100x50 control the right
				// corners go at x=90 and the bottom corners at y=42.
				int w = frame.Width  / 3;
				int h = frame.Height / 3;
				int W = Width;
				int H = Height;

				// The centre is painted first so the edges and corners drawn afterwards sit on top
				// of it.
				Rectangle IB = GetSubImageBounds(CellIndex.Center);
				if (fillCenter) 
				{
					UIUtility.Singleton.TileImage (e.Graphics, cells[(int)CellIndex.Center], IB);
				}
				else if (fillColor != Color.Transparent) 
				{
					using(SolidBrush mybrush = new SolidBrush(fillColor)) 
					{
						e.Graphics.FillRectangle(mybrush, IB);
					}
				}
				UIUtility.Singleton.TileImage (e.Graphics, cells[(int)CellIndex.TopEdge], GetSubImageBounds(CellIndex.TopEdge));
				e.Graphics.DrawImageUnscaled(cells[(int)CellIndex.TopLeftCorner], 0, 0);
				e.Graphics.DrawImageUnscaled(cells[(int)CellIndex.TopRightCorner], W - w, 0);
                if (this.topOnly)
                    return;

				UIUtility.Singleton.TileImage (e.Graphics, cells[(int)CellIndex.RightEdge], GetSubImageBounds(CellIndex.RightEdge));
				UIUtility.Singleton.TileImage (e.Graphics, cells[(int)CellIndex.BottomEdge], GetSubImageBounds(CellIndex.BottomEdge));
				UIUtility.Singleton.TileImage (e.Graphics, cells[(int)CellIndex.LeftEdge], GetSubImageBounds(CellIndex.LeftEdge));
				e.Graphics.DrawImageUnscaled(cells[(int)CellIndex.BottomRightCorner], W - w, H - h);
				e.Graphics.DrawImageUnscaled(cells[(int)CellIndex.BottomLeftCorner], 0, H - h);
			}
			else 
			{
				// Reached for a null image, a size not divisible by three or a failed cut; the
				// whole client area takes BackColor.
				using(SolidBrush mybrush = new SolidBrush(this.BackColor)) 
				{
					e.Graphics.FillRectangle(mybrush, ClientRectangle);
				}
			}
		}

		/// <summary>
		/// Maps a cell to its place on the control: corners keep the w-by-h cell size, and edges
		/// and centre stretch to cover the rest. Needs frame to be non-null. With a 30x24 frame on
		/// a 100x50 control, TopEdge is (10,0,80,8) and Center is (10,8,80,34); a control narrower
		/// than 2w gives a negative width.
		/// </summary>
		protected System.Drawing.Rectangle GetSubImageBounds(CellIndex i)
		{
			int w	= frame.Width  / 3;
			int h	= frame.Height / 3;
			int W	= this.Width;
			int H	= this.Height;

			switch (i)
			{
				case CellIndex.TopLeftCorner:
					return (new Rectangle(0, 0, w, h));
				case CellIndex.TopRightCorner:
					return (new Rectangle(W - w, 0, w, h));
				case CellIndex.BottomRightCorner:
					return (new Rectangle(W - w, H - h, w, h));
				case CellIndex.BottomLeftCorner:
					return (new Rectangle(0, H - h, w, h));
				case CellIndex.TopEdge:
					return (new Rectangle(w, 0, W - w*2, h));
				case CellIndex.RightEdge:
					return (new Rectangle(W - w, h, w, H - h*2));
				case CellIndex.BottomEdge:
					return (new Rectangle(w, H - h, W - w*2, h));
				case CellIndex.LeftEdge:
					return (new Rectangle(0, h, w, H - h*2));
				case CellIndex.Center:
					return (new Rectangle(w, h, W - w*2, H - h*2));
				default:
					return (Rectangle.Empty);
			}
		}

		/// <summary>
		/// Cuts nine equal w-by-h cells at the grid positions. frameValid becomes true only after
		/// all nine are created, so any early return or caught exception leaves painting on the
		/// BackColor path.
		/// </summary>
		protected void SegmentFrame (Image i)
		{
			this.frameValid = false;
			try 
			{
				if (i == null) 
				{
					return;
				}
				else 
				{
					// Both sides must be exact multiples of three; for example, a 31-pixel-wide
					// image is rejected rather than cut unevenly.
					if ((i.Width % 3 != 0) || (i.Height % 3 != 0))
					{
						return;
					}
					else 
					{
						int w	=  i.Width / 3;
						int h	=  i.Height / 3;
						int W	=  i.Width;
						int H	=  i.Height;
				
						cells = new Image[9];
				
						cells[(int)CellIndex.TopLeftCorner]		= UIUtility.Singleton.CreateImage (i, new Rectangle(0,		0,	w,			h));
						cells[(int)CellIndex.TopRightCorner]	= UIUtility.Singleton.CreateImage (i, new Rectangle(W-w,	0,	w,			h));
						cells[(int)CellIndex.BottomRightCorner] = UIUtility.Singleton.CreateImage (i, new Rectangle(W-w,	H-h, w,			h));
						cells[(int)CellIndex.BottomLeftCorner]	= UIUtility.Singleton.CreateImage (i, new Rectangle(0,		H-h, w,			h));
						cells[(int)CellIndex.TopEdge]			= UIUtility.Singleton.CreateImage (i, new Rectangle(w,		0,	w,			h));
						cells[(int)CellIndex.RightEdge]			= UIUtility.Singleton.CreateImage (i, new Rectangle(W-w,	h,	w,			h));
						cells[(int)CellIndex.BottomEdge]		= UIUtility.Singleton.CreateImage (i, new Rectangle(w,		H-h, w,			h));
						cells[(int)CellIndex.LeftEdge]			= UIUtility.Singleton.CreateImage (i, new Rectangle(0,		h,	w,			h));
						cells[(int)CellIndex.Center]			= UIUtility.Singleton.CreateImage (i, new Rectangle(w,		h,	w,			h));

						this.frameValid = true;
					}
				}
			}
			catch (Exception) 
			{
				// we can safely ignore these and leave the image null
			}
		}

		/// <summary>
		/// ResizeRedraw is turned off in the constructor, so this invalidation is what repaints the
		/// frame at the new size.
		/// </summary>
		protected override void OnResize (System.EventArgs e)
		{
			base.OnResize (e);
			Invalidate();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
    }
}
