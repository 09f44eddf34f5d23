/*
 * Draws a horizontally stretchable panel from one image cut into three vertical strips. The near
 * and far strips keep their width, and the centre strip is tiled across whatever width remains.
 * Setting PanelID loads a bitmap into SetPanel, which disposes the old image and strips and calls
 * SegmentPanel with the current WidthNear and WidthFar. Changing either width re-cuts the already
 * loaded image. Painting places the strips by their own widths, at the image's height, against the
 * current control width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Design;
using System.Drawing.Design;

namespace Grouper.CustomControls
{
    public class BitmapStretchPanel : UIBaseControl
    {
		/// <summary>
		/// Values index the cells array: Near is slot 0, Center 1 and Far 2.
		/// </summary>
		public	enum CellIndex
		{
			Near,
			Center,
			Far
		}

		protected Image				panelImage = null;		// our 3 section image
		protected string			panelID = null;			// resource ID of panel image
		protected int				widthNear;				// width of left fixed portion
		protected int				widthFar;				// width of our right fixed portion
		private bool				panelValid = false;		// we only react to paint if this is true
        
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Three strips indexed by CellIndex. A slot may stay null if cutting stops part way, so
		/// painting checks each slot before use.
		/// </summary>
		private Image[]				cells = null;

		#region Properties
		[Category("Grouper"),DefaultValue(null),Description("The image used to construct the panels")]
		public Image PanelImage
		{
			get { return (this.panelImage); }
		}

		[Category("Grouper"), DefaultValue(null),
		Description("The resource ID of the frame bitmap")]
		public string PanelID
		{
			get { return (this.panelID); }
			set 
			{ 
				panelID = value; 
				// The loaded image becomes owned here and is disposed on the next SetPanel or on
				// Dispose.
				SetPanel(Resources.Manager.GetBitmap(panelID)); 
			}
		}

		[Category("Grouper"),DefaultValue(0),
		Description("The width of the left hand image subdivision")]
		public int WidthNear
		{
			get { return (this.widthNear); }
			set 
			{
				// Re-cuts immediately using the current WidthFar. With no image loaded, only the
				// value is stored, and the next SetPanel applies it.
				this.widthNear = value;
				if (cells != null)
				{
					DisposeSubImages();
				}
				if (panelImage != null)
				{
					SegmentPanel(panelImage, widthNear, widthFar);
				}
			}
		}
		[Category("Grouper"),DefaultValue(0),
		Description("The width of the right hand image subdivision")]
		public int WidthFar
		{
			get { return (this.widthFar); }
			set 
			{
				this.widthFar = value; 
				if (cells != null)
				{
					DisposeSubImages();
				}
				if (panelImage != null)
				{
					SegmentPanel(panelImage, widthNear, widthFar);
				}
			}
		}
		#endregion

		public BitmapStretchPanel()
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

				if (panelImage != null)
				{
					panelImage.Dispose();
					panelImage = null;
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
				for (int i = 0; i < cells.Length; i++)
				{
					if (cells[i] != null)
					{
						cells[i].Dispose();
					}
				}
			}
			cells = null;
		}

        protected override void OnClick(EventArgs e)
        {
            base.OnClick (e);
            PerformUserClick();
        }

		/// <summary>
		/// The old strips and image are released before the new image is stored, since after the
		/// swap they would be unreachable.
		/// </summary>
		protected void SetPanel(Image i)
		{
			// release last time first
			DisposeSubImages();
			if (panelImage != null)
			{
				this.panelImage.Dispose();
				panelImage = null;
			}
			
			panelImage = i;
			// Regenerate
			SegmentPanel (this.panelImage, widthNear, widthFar);
			Invalidate();
		}

        protected override void OnPaintBackground (PaintEventArgs pevent) {
        }
        		
		protected override void OnPaint (PaintEventArgs e)
		{
            if (this.BackColor == Color.Transparent)
                base.OnPaintBackground(e);

			// panelValid is true after any SegmentPanel call, so the null checks below decide what
			// is actually drawn.
			if (panelValid) 
			{
                if (this.BackColor == Color.Transparent)
                    e.Graphics.CompositingMode = CompositingMode.SourceOver;
                else
                    e.Graphics.CompositingMode = CompositingMode.SourceCopy;

				if (cells == null)
				{
					return;
				}
				if (cells[(int)CellIndex.Near] != null) 
				{
					e.Graphics.DrawImageUnscaled(cells[(int)CellIndex.Near], 0, 0);
				}
				Rectangle IB = GetSubImageBounds(CellIndex.Center);
				if (cells[(int)CellIndex.Center] != null) 
				{
					UIUtility.Singleton.TileImage (e.Graphics, cells[(int)CellIndex.Center], IB);
				}
				IB = GetSubImageBounds(CellIndex.Far);
				if (cells[(int)CellIndex.Far] != null) 
				{
					e.Graphics.DrawImageUnscaled(cells[(int)CellIndex.Far], IB.X, IB.Y);
				}
			}
		}

		/// <summary>
		/// Places strips by their actual widths, counting a missing strip as 0. Example: a 50-wide
		/// image cut with widthNear 10 and widthFar 12, on a 200-wide control, gives Near
		/// (0,0,10,h), Center (10,0,178,h) and Far (188,0,12,h). Needs panelImage and cells to be
		/// non-null.
		/// </summary>
		protected System.Drawing.Rectangle GetSubImageBounds(CellIndex i)
		{
			int h	=  panelImage.Height;
			int w1	=  (cells[(int)CellIndex.Near] != null) ? cells[(int)CellIndex.Near].Width : 0;
			int w2	=  (cells[(int)CellIndex.Center] != null) ? cells[(int)CellIndex.Center].Width : 0;
			int w3	=  (cells[(int)CellIndex.Far] != null) ? cells[(int)CellIndex.Far].Width : 0;

			switch (i)
			{
				case CellIndex.Near:
					return (new Rectangle(0, 0, w1, h));
				case CellIndex.Center:
					return (new Rectangle(w1, 0, this.Width - w1 - w3, h));
				case CellIndex.Far:
					return (new Rectangle(this.Width - w3, 0, w3, h));
				default:
					return (Rectangle.Empty);
			}
		}

		/// <summary>
		/// Strips are cut at full image height. With a 50-wide image, widthNear 10 and widthFar 12,
		/// the source rectangles start at x 0, 10 and 38 with widths 10, 28 and 12. Exceptions are
		/// swallowed after any partial assignment, and the finally block sets panelValid true in
		/// every case, including a null image.
		/// </summary>
		protected void SegmentPanel (Image i, int widthNear, int widthFar)
		{
			this.panelValid = false;
			try 
			{
				try 
				{
					if (i == null) 
					{
						return;
					}

					cells = new Image[3];

					cells[(int)CellIndex.Near]		= UIUtility.Singleton.CreateImage (i, new Rectangle(0,				0,	widthNear,				i.Height));
					cells[(int)CellIndex.Center]	= UIUtility.Singleton.CreateImage (i, new Rectangle(widthNear,		0,	i.Width - widthNear - widthFar,		i.Height));
					cells[(int)CellIndex.Far]		= UIUtility.Singleton.CreateImage (i, new Rectangle(i.Width - widthFar,	0,	widthFar,			i.Height));
				}
				catch (Exception) 
				{
					// we can safely ignore these and leave the image null
				}
			}
			finally
			{
				panelValid = true;
			}
		}

		/// <summary>
		/// ResizeRedraw is off, so this invalidation is what re-tiles the centre at the new width.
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
