/*
 * Draws a borderless window from a single frame image cut into a 3x3 grid, and gives the window
 * its move and resize behaviour by answering hit-test messages itself. Setting FrameID loads a
 * bitmap, SetFrame keeps a private copy and SegmentFrame slices it into nine cells; OnPaint then
 * tiles the centre and edges across the current size and draws the corners on top. Subclasses
 * shape the window by overriding GetClipRegion, which is applied on every resize, and define the
 * grab zones by overriding GetNonClient. RenderForm captures the form and its children into a
 * bitmap by routing WM_PRINTCLIENT through DefWndProc to DoPrintClient.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Grouper;
using System.Runtime.InteropServices;
using BriraRex.Core;

namespace BriraRex.Forms
{

	#region class GForm

	public class GForm : Form
	{

		protected Image frame;
		protected string frameID;
		/// <summary>
		/// Nine slices of the frame, indexed in CellIndex order (corners 0-3, edges 4-7, centre 8);
		/// null until SegmentFrame succeeds, and disposed whenever a new frame is set.
		/// </summary>
		private Image[] cells;

		[Category("Grouper")]
		[Description("The image used to construct the panels frame")]
		[DefaultValue(null)]
		public Image Frame
		{
			get
			{
				return frame;
			}
		}

		protected bool paintSimple = false;
		[Category("Grouper")]
		[Description("if true image is just painted at top/left of control")]
		[DefaultValue(null)]
		public bool PaintSimple
		{
			get
			{
				return paintSimple;
			}
			set
			{
				paintSimple = value;
				Invalidate();
			}
		}

		protected bool fillCenter = true;
		[Category("Grouper")]
		[Description("If true the interior of the control is painted with the frame image")]
		[DefaultValue(true)]
		public bool FillCenter
		{
			get
			{
				return fillCenter;
			}
			set
			{
				fillCenter = value;
				Invalidate();
			}
		}

		protected Color fillColor = Color.Transparent;
		[Category("Grouper")]
		[Description("Alternate fill color for center of control")]
		public Color FillColor
		{
			get
			{
				return fillColor;
			}
			set
			{
				fillColor = value;
				Invalidate();
			}
		}

		[Category("Grouper")]
		[Description("The resource ID of the frame bitmap")]
		[DefaultValue(null)]
		public string FrameID
		{
			get
			{
				return frameID;
			}
			set
			{
				frameID = value;
				// The loaded bitmap goes through SetFrame, which stores a clone, so the form owns
				// its own copy and disposes it in Dispose.
				SetFrame(Resources.Manager.GetBitmap(frameID));
			}
		}

		protected bool resizable = true;
		[Category("Grouper")]
		[Description("If true form is resizable")]
		public bool Resizable
		{
			get
			{
				return this.resizable;
			}
			// Only read by DefWndProc: it decides whether border hit tests and caption
			// double-clicks are honoured. It does not repaint.
			set 
			{
				this.resizable = value;
			}
		}

		/// <summary>
		/// Set only after all nine cells exist; OnPaint relies on it before reading frame.Width and
		/// indexing cells.
		/// </summary>
		private bool frameValid = false;

		private System.ComponentModel.Container components = null;

		#region Construction

		/// <summary>
		/// UserPaint with AllPaintingInWmPaint and DoubleBuffer routes all drawing through OnPaint
		/// into an off-screen buffer. SupportsTransparentBackColor allows a Transparent BackColor,
		/// which OnPaint checks to choose blending.
		/// </summary>
		public GForm()
		{
			App.FixFPU();

			SetStyle(ControlStyles.Opaque, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			InitializeComponent();
		}

		public bool DesignMode
		{
			get
			{
				// Reports true whenever there is no managed entry assembly, regardless of any
				// site.
				return (Assembly.GetEntryAssembly() == null);
			}
		}

		private void InitializeComponent()
		{
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(365, 223);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "GForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GForm";
		}
		#endregion

		#region Image Structure Handling
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// Cells go first, then the cloned frame, so every image created by SetFrame and
				// SegmentFrame is released.
				DisposeSubImages();

				if (frame != null) 
				{
					frame.Dispose();
					frame = null;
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
			if(cells != null)
				foreach(Image i in cells)
					if(i != null)
						i.Dispose();
			cells = null;
		}

		protected void SetFrame(Image i)
		{
			// Old cells are released before SegmentFrame allocates new ones. If the new image
			// cannot be segmented, frameValid stays false and OnPaint falls back to a BackColor
			// fill.
			DisposeSubImages();
			
			if(i != null)
				frame = (Image)i.Clone();
			SegmentFrame(frame);
			
			Invalidate();
		}
		#endregion

		#region Basic Painting
		// Avoid flicker in drawing
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Simple mode draws the whole frame once at its natural size and ignores frameValid,
			// so it works even with a frame that is not divisible by 3.
			if(paintSimple)
			{
				if(frame != null)
					e.Graphics.DrawImageUnscaled(frame, 0, 0);
				return;
			}
			else if(frameValid)
			{
				// With a Transparent BackColor, cells blend over what is already drawn. Otherwise
				// SourceCopy overwrites the pixels, alpha included.
				if(BackColor == Color.Transparent)
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				else
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;

				// Corner positions come from one third of the frame, e.g. a 30x24 frame on a
				// 200x100 form puts the bottom-right corner at (190, 92).
				int edgeW = frame.Width / 3;
				int edgeH = frame.Height / 3;
				int w = Width;
				int h = Height;

				// The centre is drawn first, so the edges and corners drawn afterwards cover any
				// overlap.
				if(fillCenter)
					Grouper.CustomControls.UIUtility.Singleton.TileImage(e.Graphics, cells[8], GetSubImageBounds(CellIndex.Center));
				else if(fillColor != Color.Transparent)
				{
					using(SolidBrush brush = new SolidBrush(fillColor))
					{
						e.Graphics.FillRectangle(brush, GetSubImageBounds(CellIndex.Center));
					}
				}

				// paint in order to cover overlaps properly
				Grouper.CustomControls.UIUtility.Singleton.TileImage(e.Graphics, cells[4], GetSubImageBounds(CellIndex.TopEdge)); 
				Grouper.CustomControls.UIUtility.Singleton.TileImage(e.Graphics, cells[5], GetSubImageBounds(CellIndex.RightEdge)); 
				Grouper.CustomControls.UIUtility.Singleton.TileImage(e.Graphics, cells[6], GetSubImageBounds(CellIndex.BottomEdge)); 
				Grouper.CustomControls.UIUtility.Singleton.TileImage(e.Graphics, cells[7], GetSubImageBounds(CellIndex.LeftEdge)); 

				// Corners are drawn last and unscaled, so they sit on top of the tiled edges.
				// cells[3] is the bottom-right slice and cells[2] the bottom-left, matching the
				// CellIndex order.
				e.Graphics.DrawImageUnscaled(cells[0], 0, 0);
				e.Graphics.DrawImageUnscaled(cells[1], w - edgeW, 0);
				e.Graphics.DrawImageUnscaled(cells[3], w - edgeW, h - edgeH);
				e.Graphics.DrawImageUnscaled(cells[2], 0, h - edgeH);

			}
			else
			{
				using(SolidBrush brush = new SolidBrush(BackColor))
				{
					e.Graphics.FillRectangle(brush, ClientRectangle);
				}
			}
		}

		private DialogResult ShowDialog(IWin32Window owner)
		{					
			return DialogResult.OK;
		}

		private DialogResult ShowDialog()
		{
			return DialogResult.OK;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
		}

		#region SubImage Management
		
		public enum CellIndex
		{
			TopLeftCorner, TopRightCorner, BottomLeftCorner, BottomRightCorner,
			TopEdge, RightEdge, BottomEdge, LeftEdge, Center
		}
		
		/// <summary>
		/// Maps a cell to its rectangle on the form, not in the image. Corners keep the slice size;
		/// edges and centre stretch to fill the rest. Example: a 30x24 frame on a 200x100 form
		/// gives TopEdge (10,0,180,8) and Center (10,8,180,84). A form narrower than twice edgeW
		/// gives negative widths.
		/// </summary>
		protected Rectangle GetSubImageBounds(CellIndex i)
		{
			int edgeW = frame.Width / 3;
			int edgeH = frame.Height / 3;
			int w = Width;
			int h = Height;

			switch(i)
			{
				case CellIndex.TopLeftCorner: return new Rectangle(0, 0, edgeW, edgeH);
				case CellIndex.TopRightCorner: return new Rectangle(w - edgeW, 0, edgeW, edgeH);
				case CellIndex.BottomRightCorner: return new Rectangle(w - edgeW, h - edgeH, edgeW, edgeH);
				case CellIndex.BottomLeftCorner: return new Rectangle(0, h - edgeH, edgeW, edgeH);

				case CellIndex.TopEdge: return new Rectangle(edgeW, 0, w - edgeW*2, edgeH);
				case CellIndex.RightEdge: return new Rectangle(w - edgeW, edgeH, edgeW, h - edgeH*2);
				case CellIndex.BottomEdge: return new Rectangle(edgeW, h - edgeH, w - edgeW*2, edgeH);
				case CellIndex.LeftEdge: return new Rectangle(0, edgeH, edgeW, h - edgeH*2);

				case CellIndex.Center: return new Rectangle(edgeW, edgeH, w - edgeW*2, h - edgeH*2);

				default: return Rectangle.Empty;
			}
		}

		/// <summary>
		/// The image must divide exactly into thirds; otherwise, with a null image, or if any slice
		/// throws, frameValid stays false. Each edge and the centre is sampled as one third-sized
		/// block and later tiled, so those parts of the frame should repeat seamlessly.
		/// </summary>
		protected void SegmentFrame(Image i)
		{
			frameValid = false;
		
			try
			{
				if(i == null)
					return;
				if(i.Width % 3 != 0 || i.Height % 3 != 0)
					return;

				int edgeW = i.Width / 3;
				int edgeH = i.Height / 3;

				int w = i.Width;
				int h = i.Height;

				cells = new Image[9];
				cells[0] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(0, 0, edgeW, edgeH));
				cells[1] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(w - edgeW, 0, edgeW, edgeH));
				cells[3] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(w - edgeW, h - edgeH, edgeW, edgeH));
				cells[2] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(0, h - edgeH, edgeW, edgeH));
				cells[4] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(edgeW, 0, edgeW, edgeH));
				cells[5] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(w - edgeW, edgeH, edgeW, edgeH));
				cells[6] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(edgeW, h - edgeH, edgeW, edgeH));
				cells[7] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(0, edgeH, edgeW, edgeH));
				cells[8] = Grouper.CustomControls.UIUtility.Singleton.CreateImage(i, new Rectangle(edgeW, edgeH, edgeW, edgeH));

				frameValid = true;
			}
			catch(Exception)
			{
			}
		}
		
		#endregion

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// A null Region leaves the whole window rectangle visible; overrides can return a
			// shape that is rebuilt for each new size.
			Region = GetClipRegion();
			Invalidate();
		}

		protected virtual Region GetClipRegion()
		{
			return null;
		}
		#endregion

		#region Non Client Painting/Interaction

		/// <summary>
		/// Message and hit-test codes compared with m.Msg or returned in m.Result by DefWndProc.
		/// </summary>
		private const int WM_NCLBUTTONDBLCLK = 163;
		private const int WM_NCHITTEST = 132;

		private const int WM_PAINT = 15;
		const int WM_ERASEBKGND = 20;

		private const int HTERROR = -2;
		private const int HTTRANSPARENT = -1;
		private const int HTNOWHERE = 0;
		private const int HTCLIENT = 1;
		private const int HTCAPTION = 2;
		private const int HTSYSMENU = 3;
		private const int HTSIZE = 4;
		private const int HTGROWBOX = 4;
		private const int HTMENU = 5;
		private const int HTHSCROLL = 6;
		private const int HTVSCROLL = 7;
		private const int HTMINBUTTON = 8;
		private const int HTMAXBUTTON = 9;
		private const int HTLEFT = 10;
		private const int HTRIGHT = 11;
		private const int HTTOP = 12;
		private const int HTTOPLEFT = 13;
		private const int HTTOPRIGHT = 14;
		private const int HTBOTTOM = 15;
		private const int HTBOTTOMLEFT = 16;
		private const int HTBOTTOMRIGHT = 17;
		private const int HTBORDER = 18;
		private const int HTREDUCE = HTMINBUTTON;
		private const int HTZOOM = HTMAXBUTTON;
		private const int HTSIZEFIRST = HTLEFT;
		private const int HTSIZELAST = HTBOTTOMRIGHT;
		private const int HTOBJECT = 19;
		private const int HTCLOSE = 20;
		private const int HTHELP = 21;

		private const int kLEFT_WIDTH = 10;
		private const int kRIGHT_WIDTH = 10;
		private const int kTOP_CAPTION = 43;
		private const int kTOP_RESIZE = 10;
		private const int kBOTTOM_HEIGHT = 9;

		private const int WM_PRINTCLIENT = 792;
		private const long PRF_CLIENT = 4L;
		private const long PRF_CHILDREN = 16L;
		private const int WM_QUERYENDSESSION = 17;

		protected virtual NonClient GetNonClient()
		{
			return null;
		}

		protected override void DefWndProc(ref Message m)
		{
			switch(m.Msg)
			{
				// Caption double-clicks are swallowed when the form is not resizable or has a full
				// MaximumSize set. Default handling only happens when a MaximumSize dimension is
				// 0.
				case WM_NCLBUTTONDBLCLK:
					{
						if(resizable == false)
						{
							m.Result = (IntPtr)0;
							return;
						}

						if(MaximumSize.Width == 0 || MaximumSize.Height == 0)
						{
							base.DefWndProc(ref m);
							return;
						}

						m.Result = (IntPtr)0;
						return;
					}
				// RenderForm sends this message here, so the form paints itself through
				// DoPrintClient instead of the default handler.
				case WM_PRINTCLIENT:
					DoPrintClient(m);
					return;
				case WM_NCHITTEST:
					{
						NonClient n = GetNonClient();
						if(n != null)
						{
							// handle nonclient hittests
							short x = (short)(m.LParam.ToInt64() & 0xFFFF);
							short y = (short)((m.LParam.ToInt64() >> 16) & 0xFFFF);
							Point p = new Point(x, y);
							p = PointToClient(p);

							// Corners are tested before the straight borders, so a point inside
							// both a corner and a border region gets the diagonal resize. The
							// caption is tested last, and any point in no region counts as client
							// area.
							if(resizable)
							{
								if(n.topLeft.Contains(p))
								{
									m.Result = (IntPtr)HTTOPLEFT;
								}
								else if(n.topRight.Contains(p))
								{
									m.Result = (IntPtr)HTTOPRIGHT;
								}
								else if(n.bottomLeft.Contains(p))
								{
									m.Result = (IntPtr)HTBOTTOMLEFT;
								}
								else if(n.bottomRight.Contains(p))
								{
									m.Result = (IntPtr)HTBOTTOMRIGHT;
								}
								else if(n.leftBorder.Contains(p))
								{
									m.Result = (IntPtr)HTLEFT;
								}
								else if(n.rightBorder.Contains(p))
								{
									m.Result = (IntPtr)HTRIGHT;
								}
								else if(n.topBorder.Contains(p))
								{
									m.Result = (IntPtr)HTTOP;
								}
								else if(n.bottomBorder.Contains(p))
								{
									m.Result = (IntPtr)HTBOTTOM;
								}
								else if(n.caption.Contains(p))
								{
									m.Result = (IntPtr)HTCAPTION;
								}
								else
								{
									m.Result = (IntPtr)HTCLIENT;
								}
							}
							else
							{
								// When the form is not resizable, only the caption is reported, so
								// the window can still be dragged but not sized.
								if(n.caption.Contains(p))
								{
									m.Result = (IntPtr)HTCAPTION;
								}
								else
								{
									m.Result = (IntPtr)HTCLIENT;
								}
							}
						}
						else
						{
							m.Result = (IntPtr)HTCLIENT;
						}
						// break skips base.DefWndProc, so the hit-test code set above is the final
						// answer.
						break;
					}
				default:
					base.DefWndProc(ref m);
					return;
			}
		}

		public Bitmap RenderForm()
		{
			// The bitmap is returned to the caller, who must dispose it. Clearing to Transparent
			// keeps undrawn pixels clear when BackColor is Transparent.
			Bitmap bmp = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);

			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.Transparent);


				IntPtr hDC = g.GetHdc();
				// PRF_CLIENT | PRF_CHILDREN travels in LParam and is passed unchanged to each
				// child by DoPrintClient. The HDC is released before the Graphics is disposed, as
				// GetHdc requires.
				Message msg = Message.Create(Handle, WM_PRINTCLIENT, hDC, (IntPtr)(PRF_CLIENT | PRF_CHILDREN));
				DefWndProc(ref msg);
				g.ReleaseHdc(hDC);
			}

			return bmp;
		}

		public void DoPrintClient(Message m)
		{
			try
			{
				// WParam carries the target device context. The form is painted over its full
				// bounds, then each child is rendered into its own transparent bitmap and copied
				// to its Left/Top offset. Children are copied in Controls order, so later ones
				// cover earlier ones. Any exception ends the capture silently.
				Graphics gg = Graphics.FromHdc(m.WParam);
				PaintEventArgs pea = new PaintEventArgs(gg, new Rectangle(0, 0, Width, Height));
				OnPaintBackground(pea);
				OnPaint(pea);

				foreach(Control c in Controls)
				{
					using(Bitmap bmp = new Bitmap(c.Width, c.Height, PixelFormat.Format32bppArgb))
					{
						using(Graphics g = Graphics.FromImage(bmp))
						{
							g.Clear(Color.Transparent);

							IntPtr hDC = g.GetHdc();
							// m.LParam is an IntPtr, so this call binds to the private IntPtr
							// overload rather than the public object one.
							SendMessage(c.Handle, WM_PRINTCLIENT, hDC, m.LParam);
							g.ReleaseHdc(hDC);
						}
	
						gg.DrawImage(bmp, c.Left, c.Top);
					}
				}

			}
			catch {}
		}

		[DllImport("user32.dll", EntryPoint = "SendMessageA")]
		public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, object lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessageA")]
		private static extern IntPtr SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
		#endregion

		#region Logoff/Shutdown Handling
		protected bool endSession = false;
		protected override void WndProc(ref Message m)
		{
			// initiate shutdown
			if(m.Msg == 17)
			{
				endSession = true;
				m.Result = (IntPtr)1;
				return;
			}
			else if(m.Msg == 0x7b)
			{
				// This message reaches the base handler only when the window exists and is
				// visible; otherwise it is dropped.
				if(IsHandleCreated && Visible)
				{
					base.WndProc(ref m);
				}
			}
			else
				base.WndProc (ref m);
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
		}
	}
	#endregion
}
