/*
 * Shows a borderless startup splash on its own thread with its own message loop, so it keeps
 * painting while the caller goes on working. Start launches that thread and blocks until the form
 * and its window handle exist, then hands the form back. The caller updates the form through
 * StatusText and ends it with ReallyClose, and both marshal onto the splash thread. OnPaint draws
 * a background bitmap and three caption bitmaps, and status updates swap the status bitmap under a
 * lock shared with OnPaint. Any close that does not come through ReallyClose is cancelled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using Grouper.CustomControls;

using Win32NameSpace;

namespace BriraRex.Forms
{
	public class GSplash : System.Windows.Forms.Form
	{
		protected Bitmap b;
		protected Bitmap versionBitmap;
		protected Bitmap copyrightBitmap;
		protected Bitmap statusBitmap;
		private static GSplash _splash;
		/// <summary>
		/// Set only by ReallyClose; while it is false, OnClosing cancels every close request.
		/// </summary>
		protected bool canClose;

		/// <summary>
		/// ThreadProc signals this once the form and its handle exist; Start waits on it.
		/// </summary>
		static AutoResetEvent _evtStart = new AutoResetEvent(false);

		public GSplash()
		{
			this.canClose = false;
			BriraRex.Core.App.FixFPU();
			InitializeComponent();

			// Centers the form on the primary work area using integer division. For example, a
			// 1280x1024 work area and a 412x113 form give a location of (434, 456).
			this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);
			this.b = Resources.Manager.GetBitmap("SplashBox.png");

			if(DesignMode)
			{
				return;
			}
			this.versionBitmap = UIUtility.Singleton.MakeCaptionImage(this.Font, Core.App.AppInstance.ShortVersion, Color.FromArgb(83, 96, 128), Color.White, 3f);
			this.copyrightBitmap = UIUtility.Singleton.MakeCaptionImage(this.Font, "Copyright (c) 2006 Sample Software Corp", Color.FromArgb(83, 96, 128), Color.White, 3f);
			this.Icon = Core.App.AppInstance.Icon;
		}
		protected override void OnLoad(EventArgs e)
		{
			this.Activate();
			this.BringToFront();
			base.OnLoad(e);
		}

		public string StatusText
		{
			set
			{
				this.SetStatusText(value);
			}
		}
		protected delegate void StatusTextDelegate(string v);
		protected void SetStatusText(string v)
		{
			if(this.IsDisposed)
			{
				return;
			}
			if(this.InvokeRequired)
			{
				try
				{
					this.Invoke(new StatusTextDelegate(SetStatusText), new object[]{v});
				}
				catch
				{
					//eh, whatever, it's just status text
				}
				return;
			}
			try
			{
				lock(this)
				{
					// The old image is disposed before it is replaced. OnPaint takes the same
					// lock, so it never draws a bitmap that is halfway through being swapped.
					if(this.statusBitmap != null)
					{
						this.statusBitmap.Dispose();
						this.statusBitmap = null;
					}
					this.statusBitmap = UIUtility.Singleton.MakeCaptionImage(this.Font, v, Color.FromArgb(83, 96, 128), Color.White, 3f);
				}
				this.Invalidate();
				// Update paints straight away instead of waiting for the queued paint message.
				this.Update();
			}
			catch
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && this.b != null)
			{
				this.b.Dispose();
			}
			
			base.Dispose (disposing);
		}

		/// <summary>
		/// Left empty because OnPaint copies the background bitmap over the whole client area, so
		/// erasing first would only add flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}
		

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if(this.b != null)
			{
				e.Graphics.SmoothingMode = SmoothingMode.None;
				e.Graphics.CompositingMode = CompositingMode.SourceCopy;
				e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
				e.Graphics.DrawImage(this.b, this.ClientRectangle, new Rectangle(0, 0, this.b.Width, this.b.Height), GraphicsUnit.Pixel);
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				lock(this)
				{
					if(this.statusBitmap != null)
					{
						e.Graphics.DrawImage(this.statusBitmap, 110,  25);
					}
				}
				if(this.versionBitmap != null)
				{
					e.Graphics.DrawImage(this.versionBitmap, 110,  45);
				}
				if(this.copyrightBitmap != null)
				{
					e.Graphics.DrawImage(this.copyrightBitmap, 110,  65);
				}
			}
			
		}

		protected override void WndProc(ref Message m)
		{
			//if we spew an WM_NCLBUTTONDOWN
			//we hang forever that's bad
			//so we refuse to let winforms see it
			//ever. simple enough
			if(m.Msg == (int)W32.Msgs.WM_NCHITTEST)
			{
				// Reporting every point as caption lets the user drag the borderless window from
				// anywhere on it.
				m.Result = (IntPtr)W32.HitTest.HTCAPTION;
				return;
			}
			else if(m.Msg == (int)W32.Msgs.WM_NCLBUTTONDOWN)
			{
				//intercept it, so we never send it	
				return;
			}
			else if(m.Msg == (int)W32.Msgs.WM_GETMINMAXINFO)
			{
				// Pins the maximized size and position, and the minimum track size, to the current
				// bounds, so maximizing neither resizes nor moves the window.
				W32.MINMAXINFO mm = (W32.MINMAXINFO)
					Marshal.PtrToStructure(m.LParam, typeof(W32.MINMAXINFO));
				mm.ptMaxSize = new W32.POINT();
				mm.ptMaxSize.x = this.Width;
				mm.ptMaxSize.y = this.Height;
				mm.ptMaxPosition = new W32.POINT();
				mm.ptMaxPosition.x = this.Left;
				mm.ptMaxPosition.y = this.Top;
				mm.ptMinTrackSize.x = this.Width;
				mm.ptMinTrackSize.y = this.Height;
				Marshal.StructureToPtr(mm, m.LParam, true);
				m.Result = IntPtr.Zero;
				return;
			}
			base.WndProc(ref m);
		}

		private void InitializeComponent()
		{
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(412, 113);
			this.ControlBox = false;
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(412, 113);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(412, 113);
			this.Name = "GSplash";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Starting Grouper";
		}

		public static GSplash Start()
		{
			// A background thread, so a splash that is still open never keeps the process alive.
			Thread t = new Thread(new ThreadStart(GSplash.ThreadProc));
			t.IsBackground = true;
			t.Priority = ThreadPriority.Highest;
			t.Start();
			_evtStart.WaitOne();

			return _splash;
		}
		private static void ThreadProc()
		{
			_splash = new GSplash();
			// Creates the window handle on this thread before Start returns.
			IntPtr handle = _splash.Handle;

			_evtStart.Set();
			try
			{
				// ShowDialog gives this thread its own message loop, which runs until ReallyClose
				// allows the form to close.
				_splash.ShowDialog();
			}
			catch(System.Exception)
			{
			}
		}
		public delegate void ReallyCloseDelegate();

		public void ReallyClose()
		{
			try
			{
				if(this.IsDisposed)
				{
					return;
				}
				if(this.InvokeRequired)
				{
					this.Invoke(new ReallyCloseDelegate(this.ReallyClose));
					return;
				}
				// Checked again after the thread switch, because by then the form may be disposed
				// or may have no handle yet.
				if(this.IsDisposed || !this.IsHandleCreated)
				{
					return;
				}
				this.canClose = true;
				this.Close();
			}
			catch
			{
				//really...don't care what the error is
				//we're a splash
			}
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			if(!this.canClose)
			{
				e.Cancel = true;
			}
		}
	}
}
