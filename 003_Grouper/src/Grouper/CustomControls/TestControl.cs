/*
 * Draws a boxed panel with a diagonal gradient frame in caption colours around a white inner area,
 * plus a small close button pinned to the top-right corner. The constructor turns on
 * double-buffered painting drawn entirely by the control, and OnPaint draws the frame.
 * OnSizeChanged keeps the button in its corner. Outside the designer, DefWndProc makes the control
 * transparent to mouse hit tests.
 */
using System;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	public class TestControl : UIBaseControl
	{
		/// <summary>
		/// The setter stores the flag and shows or hides the close button in one assignment; `new`
		/// hides the base member of the same name.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("Grouper"), System.ComponentModel.BrowsableAttribute(true), System.ComponentModel.DescriptionAttribute("Visiblity of hide button")]
		public new bool ShowHide { get{ return showHide; } set{showHide = closeButton.Visible = value;} }

		public BitmapButton closeButton;
		private System.ComponentModel.IContainer components = null;
		protected bool showHide = true;

		public TestControl()
		{
			App.FixFPU();
			// With Opaque, AllPaintingInWmPaint and UserPaint, no background erase happens and
			// OnPaint must cover the whole client area; ResizeRedraw repaints it after every
			// resize.
			SetStyle(System.Windows.Forms.ControlStyles.Opaque, true);
			SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, false);
			SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
			SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Message loop intercepts
		//
		// WindowsMessage constants
		//
		private const int WM_NCLBUTTONDBLCLK	=	0xA3;
		private const int WM_NCHITTEST			=	0x84;
		private const int WM_PAINT				=	0xF;
		private const int WM_ERASEBKGND			=	0x14;
		private const int WM_PRINTCLIENT		=	0x318;
		private const long PRF_CLIENT			=	0x4L;
		private const long PRF_CHILDREN			=	0x10L;
		//	 Hit test values
		private const int HTERROR				=	(-2);
		private const int HTTRANSPARENT			=	(-1);
		private const int HTNOWHERE				=	0;
		private const int HTCLIENT				=	1;
		private const int HTCAPTION				=	2;
		private const int HTSYSMENU				=	3;
		private const int HTGROWBOX				=	4;
		private const int HTSIZE				=	4;
		private const int HTMENU				=	5;
		private const int HTHSCROLL				=	6;
		private const int HTVSCROLL				=	7;
		private const int HTMINBUTTON			=	8;
		private const int HTMAXBUTTON			=	9;
		private const int HTLEFT				=	10;
		private const int HTRIGHT				=	11;
		private const int HTTOP					=	12;
		private const int HTTOPLEFT				=	13;
		private const int HTTOPRIGHT			=	14;
		private const int HTBOTTOM				=	15;
		private const int HTBOTTOMLEFT			=	16;
		private const int HTBOTTOMRIGHT			=	17;
		private const int HTBORDER				=	18;
		private const int HTREDUCE				=	HTMINBUTTON;
		private const int HTZOOM				=	HTMAXBUTTON;
		private const int HTSIZEFIRST			=	HTLEFT;
		private const int HTSIZELAST			=	HTBOTTOMRIGHT;
		private const int HTOBJECT				=	(19);
		private const int HTCLOSE				=	(20);
		private const int HTHELP				=	(21);

		/// <summary>
		/// Only kLEFT_WIDTH and kBOTTOM_HEIGHT feed OnPaint, each reduced there to set the white
		/// inset's margins.
		/// </summary>
		private const int kLEFT_WIDTH			=	10;
		private const int kRIGHT_WIDTH			=	10;
		private const int kTOP_CAPTION			=	43;
		private const int kTOP_RESIZE			=	10;
		private const int kBOTTOM_HEIGHT		=	9;

		/// <summary>
		/// Empty override: a BackColor change skips the base handler, so it neither raises
		/// BackColorChanged nor repaints.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e)
		{
		}

		protected override void OnPaint (System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.FillRectangle(System.Drawing.Brushes.White,this.ClientRectangle);

			// At the designer size of 228x211, the inset starts at (6,18) and measures 228-12=216
			// wide by 211-18-6=187 high.
			int adjLeft = kLEFT_WIDTH - 4;
			int adjTop = 18;

			int adjBottom = kBOTTOM_HEIGHT - 3;

			int width = this.ClientRectangle.Width;
			int height = this.ClientRectangle.Height;

			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			// Draw our background box
			using( System.Drawing.Drawing2D.LinearGradientBrush bgBrush = new System.Drawing.Drawing2D.LinearGradientBrush( this.ClientRectangle, System.Drawing.SystemColors.ActiveCaption, System.Drawing.SystemColors.InactiveCaption, 45, true) )
			{
				e.Graphics.FillRectangle(bgBrush, this.ClientRectangle);
			}
			
			e.Graphics.FillRectangle(System.Drawing.Brushes.White, adjLeft, adjTop, width - 2 * adjLeft, height - adjTop - adjBottom );
		}

		protected override void DefWndProc(ref System.Windows.Forms.Message m)
		{
			// The designer keeps default hit testing so the control can still be selected and
			// moved there.
			if( this.DesignMode )
			{
				base.DefWndProc( ref m);
				return;
			}
			switch(m.Msg)
			{
				case WM_NCHITTEST:
					// HTTRANSPARENT makes Windows send the mouse message to the window beneath in
					// the same thread.
					m.Result = (IntPtr) HTTRANSPARENT;
					return;
			}
			base.DefWndProc (ref m);
			return;
		}


		#endregion

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// Keeps the button 6 pixels from the right edge; at width 228 with a 13-pixel button,
			// x = 209. This runs when InitializeComponent sets Size, so it replaces the designer's
			// 215.
			this.closeButton.Location = new System.Drawing.Point( this.ClientRectangle.Width - this.closeButton.Width - 6, 2);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.closeButton = new BitmapButton();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.BackColor = System.Drawing.Color.Transparent;
			this.closeButton.Location = new System.Drawing.Point(215, 2);
			this.closeButton.Name = "closeButton";
			this.closeButton.PictureID = "smallclose.png";
			this.closeButton.Size = new System.Drawing.Size(13, 13);
			this.closeButton.TabIndex = 3;
			this.closeButton.Text = "X";
			this.closeButton.Text = "X";
			this.closeButton.UserClicked += new System.EventHandler(this.OnHideClicked);
			// 
			// TestControl
			// 
			this.Controls.Add(this.closeButton);
			this.Name = "TestControl";
			this.Size = new System.Drawing.Size(228, 211);
			this.ResumeLayout(false);

		}
		#endregion

		private	void	OnHideClicked(object sender, EventArgs e)
		{
			// The button sits inside this control, so after hiding, only outside code can show the
			// control again.
			this.Visible = !this.Visible;
		}



	}
}
