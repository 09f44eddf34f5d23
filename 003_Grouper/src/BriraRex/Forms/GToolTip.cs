/*
 * Shows one borderless, topmost, non-activating tooltip window per UI thread, after a short delay.
 * ShowToolTip hides any current tip, stores the ToolTipInfo as pending with a deadline 400 ms
 * ahead, and starts a shared 100 ms schedule timer if none exists yet. On each tick, that timer
 * closes an instance that is no longer visible; once the deadline has passed, it creates a
 * GToolTip and calls ShowToolTipInternal with the pending info. Hiding either fades the window out
 * (when IsXP) or closes it at once, and the 15 second kill timer also leads to hiding. The pending
 * info, the instance and the schedule timer are thread-static, so each thread keeps its own
 * tooltip state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using BriraRex.Core;


using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;

using System.Runtime.InteropServices;

namespace BriraRex.Forms
{
	/// <summary>
	/// ToolTipInfo holds the required info to display a tool tip.
	/// </summary>
	public class ToolTipInfo : System.IDisposable
	{
		protected string text=null;
		protected string footer=null;
		protected System.Drawing.Rectangle screenRect = System.Drawing.Rectangle.Empty;

		protected string imageFileName = null;
		private bool imageCreatedByThis = false;
		protected System.Drawing.Image previewImage = null;

		protected System.Windows.Forms.Control smartTipControl=null;

		protected bool flexible = true;

		public string Text {get{return text;} set{text=value;}}
		public string Footer {get{return footer;} set{footer=value;}}
		public System.Drawing.Rectangle ScreenRect{get{return screenRect;}set{screenRect=value;}}

		/// <summary>
		/// A preview is made only when ThumbnailCreator accepts the path as an image file, and it
		/// is requested at kPS by kPS. imageCreatedByThis is set either way.
		/// </summary>
		public string ImageFileName {get{return imageFileName;}set{imageFileName=value;
			if (Grouper.Sharing.Utils.ThumbnailCreator.IsImageFile(imageFileName)) 
				previewImage = Grouper.Sharing.Utils.ThumbnailCreator.GetThumbnailFromShell(imageFileName, kPS, kPS);
			imageCreatedByThis = true;}}
		public System.Drawing.Image PreviewImage {get{return previewImage;} set{previewImage=value;}}

		public System.Windows.Forms.Control SmartTipControl{get{return smartTipControl;}set{smartTipControl=value;}}

		public bool Flexible {get{return flexible;} set{flexible=value;}}

		const int kPS=150;
	
		public ToolTipInfo ()
		{
		}

		/// <summary>
		/// Destroy all image content.
		/// </summary>
		public void Dispose()
		{
			previewImage = null;
			imageFileName = null;
			text = null;

			System.GC.SuppressFinalize (this);
		}
	}



	/// <summary>
	/// Summary description for GTooldTip interface. 
	/// </summary>
	public partial class GToolTip : System.Windows.Forms.Form
	{
		/// <summary>
		/// When IsXP is false this is 0, so OR-ing it into ClassStyle adds no drop shadow.
		/// </summary>
		private int CS_DROPSHADOW = UIUtility.Singleton.IsXP()? 0x00020000 : 0;
		private int WS_EX_NOACTIVATE = 0x08000000;
		private int WS_EX_TOPMOST = 0x00000008;
		/// <summary>
		/// A ThreadStatic initializer runs only on the thread that initializes the type. On other
		/// threads these fields start at DateTime.MinValue and null, which is harmless because
		/// ShowToolTip sets pendingTime before the timer reads it.
		/// </summary>
		[ThreadStatic] private static DateTime pendingTime = DateTime.Now;
		[ThreadStatic] private static ToolTipInfo pendingInfo = null;
		[ThreadStatic] private static GToolTip instance = null;
		private System.Windows.Forms.Timer killTimer;
		protected System.Drawing.Font footerFont;
		private System.Windows.Forms.Timer fadeTimer;
		private System.ComponentModel.IContainer components;
		private ToolTipInfo info = null;
		[ThreadStatic] private static Timer scheduleTimer = null;

		private Rectangle imageBounds;
		private Rectangle textBounds;
		private const int kSPACE=8;

		/// <summary>
		/// The footer's top edge is kSPACE plus this height. At 0, the footer starts at the same
		/// 8-pixel top as the main text.
		/// </summary>
		protected int mainTextHeight=0;

		protected override CreateParams CreateParams
		{
			get
			{
				// The no-activate and topmost extended styles keep the tip above other windows
				// without taking activation when it appears.
				CreateParams cp = base.CreateParams;
				cp.ClassStyle |= this.CS_DROPSHADOW;
				cp.ExStyle |= this.WS_EX_NOACTIVATE|this.WS_EX_TOPMOST;
				return cp;
			}
		}

		public GToolTip()
		{
			this.SetStyle(System.Windows.Forms.ControlStyles.Opaque, false);
			this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, false);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			App.FixFPU();

			InitializeComponent();
			try
			{
				App.FixFPU();
				// If the bold variant cannot be created, the footer falls back to the regular form
				// font.
				footerFont = new Font(this.Font, FontStyle.Bold);
			}
			catch
			{
				footerFont=this.Font;
			}
			// Overrides the SystemColors.Info set by InitializeComponent, so it must run after
			// that call.
			BackColor = UIPalette.Singleton.kLIGHT_STRIPE;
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
			// The info is disposed whether or not disposing is true.
			if (info != null)
			{
				info.Dispose();
				info = null;
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.fadeTimer = new System.Windows.Forms.Timer(this.components);
			this.killTimer = new System.Windows.Forms.Timer(this.components);
			this.fadeTimer.Interval=10;
			this.killTimer.Interval=15000;
			this.killTimer.Tick+=new System.EventHandler(OnKillTimer);
			//
			// GToolTip
			//
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Info;
			this.ClientSize = new System.Drawing.Size(173, 217);
			this.ControlBox = false;
			this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GToolTip";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;

		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			using(SolidBrush sb = new SolidBrush(UIPalette.Singleton.kLIGHT_STRIPE))
			{
				e.Graphics.SmoothingMode = SmoothingMode.None;
				e.Graphics.FillRectangle(sb, e.Graphics.VisibleClipBounds);
			}

			// Draw the text tooltip text.
			{
				int top=kSPACE;
				if (info.Text != null)
				{
					e.Graphics.CompositingMode = CompositingMode.SourceOver;
					e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
					// Width-16 leaves kSPACE on both sides. For the designer size of 173 by 217,
					// the text box is 8,8,157,201.
					Rectangle textbounds = new Rectangle(kSPACE, top, this.ClientRectangle.Width-16, this.ClientRectangle.Height-top-kSPACE);
					e.Graphics.DrawString(info.Text, this.Font, UIPalette.Singleton.kTEXT_BRUSH, textbounds, StringFormat.GenericTypographic);
				}
			}

			// Draw the tooltip footer [if it has one]
			{
				int top = kSPACE+mainTextHeight;
				if (info.Footer != null)
				{
					Rectangle textbounds = new Rectangle(kSPACE, top, this.ClientRectangle.Width-16, this.ClientRectangle.Height-top-kSPACE);
					e.Graphics.CompositingMode = CompositingMode.SourceOver;
					e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
					e.Graphics.DrawString(info.Footer, footerFont, UIPalette.Singleton.kTEXT_BRUSH, textbounds, StringFormat.GenericTypographic);
				}
			}
	

			using(Pen p = new Pen(UIPalette.Singleton.kTEXT_COLOR, 1.0F))
			{
				e.Graphics.SmoothingMode =  System.Drawing.Drawing2D.SmoothingMode.None;
				// Width-1 and Height-1 keep the right and bottom edges of the 1-pixel border
				// inside the window.
				e.Graphics.DrawRectangle (p,0,0,this.Width-1,this.Height-1);
			}
		}

		/// <summary>
		/// Asks Windows to post a hover message to c after it has hovered for 1 ms. The result is
		/// TrackMouseEvent's success flag.
		/// </summary>
		public static bool IssueTrackMouseEvent(Control c)
		{
			TRACKMOUSEEVENT t;
			// The native call requires size to hold the marshalled struct size.
			t.size=Marshal.SizeOf(typeof(TRACKMOUSEEVENT));
			t.flags=TME_HOVER;
			t.handle=c.Handle;
			t.hoverTime=1;
			return TrackMouseEvent(ref t);
		}
		

		////
		//
		// ShowToolTip
		//
		////

		public static void ShowToolTip(ToolTipInfo tti)
		{
			// First, hide the current tooltip
			GToolTip.HideToolTip();

			// Set the tooltip to delay for a bit before it is displayed
			pendingTime = System.DateTime.Now.AddMilliseconds (400);
			// A pending request that was never shown is replaced, so its info is disposed here.
			if (pendingInfo != null)
			{
				pendingInfo.Dispose();
				pendingInfo = null;
			}
			pendingInfo = tti;

			// Every 100 ms, un-thread-safe check-n-spawn the tooltip.
			if (scheduleTimer == null)
			{
				// The schedule timer is created once per thread and keeps ticking. Being a Forms
				// timer, it ticks on this thread's message loop.
				scheduleTimer = new Timer();
				scheduleTimer.Tick += new EventHandler(scheduleTimer_Tick);
				scheduleTimer.Interval = 100;
				scheduleTimer.Enabled = true;
			}
		}

		public static void ShowToolTip(string s)
		{
			ToolTipInfo info = new ToolTipInfo();
			info.Text = s;
			ShowToolTip (info);
		}

		/// <summary>
		/// Hides the visible tip and discards any request still waiting for its deadline.
		/// </summary>
		public static void HideToolTip()
		{
			if (instance != null) 
				instance.HideToolTipInternal();

			if (pendingInfo != null)
			{
				pendingInfo.Dispose();
				pendingInfo = null;
			}
		}

		private static void scheduleTimer_Tick (object sender, EventArgs e)
		{
			// Re-requisition the tooltip if needed.
			if (instance != null && !instance.Visible)
			{
				// Catches an instance that was hidden without being closed. On the XP path,
				// HideToolTipInternal starts no fade for an invisible window, so this tick is what
				// closes it.
				instance.Close();
				instance=null;
			}

			// Spawn a new tooltip if one is waiting and if it's time.
			if (pendingInfo != null && pendingTime < DateTime.Now && instance == null)
			{
				// The instance == null test above ensures at most one tip per thread exists at a
				// time.
				instance = new GToolTip();
				instance.ShowToolTipInternal (pendingInfo);
				// The pending info is handed to the new instance, so the reference is cleared
				// rather than disposed.
				pendingInfo = null;
			}
		}

		#region instancesHandling
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
			// Frees the slot so scheduleTimer_Tick can spawn the next tip.
			instance = null;
		}

		protected void HideToolTipInternal()
		{
			// If a fade is already running, this returns early so repeated hides do not attach
			// more OnFade handlers.
			if (fadeTimer.Enabled) return;
			// No kill timer.
			killTimer.Enabled = false;

			// Only fade on XP.
			if (UIUtility.Singleton.IsXP())
			{
				if (Visible)
				{
					fadeTimer.Enabled=true;
					// The handler is attached each time a fade starts. The early return above
					// prevents a second attachment during one fade.
					fadeTimer.Tick+=new EventHandler(this.OnFade);
				}
			}
			else
			{
				Visible = false;
				this.Close();
			}
		}

		private void OnFade(object sender, EventArgs e)
		{
			try
			{
				double kDELTA=0.01;

				// Each 10 ms tick removes 0.05, so from full opacity it takes 20 ticks before the
				// value falls below kDELTA and the window closes.
				Opacity = Math.Max (0.0,Opacity-0.05);
				if (this.Opacity < kDELTA)
				{
					Visible=false;
					this.Close();
					fadeTimer.Enabled=false;
					killTimer.Enabled=false;
				}
			}
			catch
			{
				// something went wrong. don't fade, but hide and close.
				Opacity=0f;
				// Any failure while fading ends in the same hidden, closed state as a finished
				// fade.
				Visible=false;
				this.Close();
				fadeTimer.Enabled=false;
				killTimer.Enabled=false;
			}
		}

		private void OnKillTimer(object sender, EventArgs e)
		{
			// Fires 15 seconds after killTimer is enabled and hides the tip like any other hide
			// request.
			HideToolTipInternal();
		}

		#endregion

		#region ImportedFunctionsAndDLLs
		[DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		[DllImport("user32.dll", SetLastError=true)] private static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT tme);   
		[DllImport("user32.dll")] private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);   
		
		/// <summary>
		/// Sequential layout keeps the fields in the order the native TRACKMOUSEEVENT expects.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] private struct TRACKMOUSEEVENT {public int size;public uint flags;public IntPtr handle;public uint hoverTime;}


		const uint TME_HOVER     = 0x00000001;
        const uint TME_LEAVE     = 0x00000002;
        const uint TME_QUERY     = 0x40000000;
        const uint TME_CANCEL    = 0x80000000;   
   
		const int SW_SHOWNOACTIVATE = 4;
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_NOREDRAW = 0x0008;
        const int SWP_NOACTIVATE = 0x0010;
        const int SWP_FRAMECHANGED = 0x0020;  /* The frame changed: send WM_NCCALCSIZE */
        const int SWP_SHOWWINDOW = 0x0040;
        const int SWP_HIDEWINDOW = 0x0080;
        const int SWP_NOCOPYBITS = 0x0100;
        const int SWP_NOOWNERZORDER = 0x0200;  /* Don't do owner Z ordering */
        const int SWP_NOSENDCHANGING = 0x0400;  /* Don't send WM_WINDOWPOSCHANGING */
        const int SWP_DRAWFRAME = SWP_FRAMECHANGED;
        const int SWP_NOREPOSITION = SWP_NOOWNERZORDER;
        const int SWP_DEFERERASE = 0x2000;
        const int SWP_ASYNCWINDOWPOS = 0x4000;
        const int HWND_TOP = 0;
        const int HWND_BOTTOM = 1;
        const int HWND_TOPMOST = -1;
        const int HWND_NOTOPMOST = -2;
		const int WM_NCHITTEST = 0x0084;
		const int HTTRANSPARENT = (-1);
		const int WM_SETFOCUS = 0x0007;

		protected override void DefWndProc (ref Message m)
		{
			if (m.Msg == WM_SETFOCUS)
			{
				// WParam names the window that lost focus. Zero means there was none, so the
				// message is simply dropped.
				if ((int)m.WParam == 0) return;
				Control c = Control.FromHandle (m.WParam);
				if (c != null)
				{
					// Focus is handed straight back to the previous window, so the tooltip never
					// keeps the keyboard focus.
					c.Focus();
				}
				return;
			}

			if (m.Msg == WM_NCHITTEST)
			{
				// Tooltips are transparent to the mouse.
				m.Result = (IntPtr)HTTRANSPARENT;
				// HTTRANSPARENT makes hit-testing pass over the tip, so clicks and hovers reach
				// the window beneath.
				return;
			}

			base.DefWndProc (ref m);
		}

		protected override void WndProc (ref Message m)
		{
			// Swallow WM_CONTEXTMENU.
			if (m.Msg==0x7B)
			{
				// WM_CONTEXTMENU is answered with zero and never reaches base.WndProc, so no
				// context menu appears on the tip.
				m.Result = IntPtr.Zero;
			}
			else
			{
				base.WndProc (ref m);
			}
		}
		#endregion
	}
}
