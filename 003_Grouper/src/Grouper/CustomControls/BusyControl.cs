/*
 * Shows an animated busy indicator made of diagonal stripes drawn with a wide pen, shifted one
 * pixel per timer tick, under a vertical gradient overlay. Setting Busy calls SetBusy, which moves
 * to the UI thread and starts or stops a thread-pool timer. Each tick is marshalled back in
 * OnTimerTick, which advances offset and repaints at once. The busy flag and offset updates run
 * inside lock(this).
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	public class BusyControl : UIBaseControl
	{
        private const int kPEN_WIDTH = 16;  // scrolling pen width
        private const int kPEN_OFFSET = 1;  // scroll step per tick

		protected bool					busy = false;		// track state
		protected int					offset = 0;			// used in scrolling name
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created stopped, with an infinite due time and a 20 ms period; SetBusy starts and stops
		/// it, and it fires OnTimerTick off the UI thread.
		/// </summary>
		private System.Threading.Timer	timer;				// our slider
		private System.Drawing.Pen      pen;
        /// <summary>
        /// Gradient overlay rebuilt on each resize to match ClientRectangle; while null, OnPaint
        /// skips the overlay.
        /// </summary>
        private LinearGradientBrush     lgb;

		[DefaultValue(false)] 
        public bool Busy {
			get {return busy;}
			set
			{
				if (busy != value)
				{
					// we're changing it..
					SetBusy(value);
				}
			}
		}

		public BusyControl()
		{
			SetStyle (ControlStyles.Selectable, false);
			SetStyle (ControlStyles.Opaque, true);
			SetStyle (ControlStyles.AllPaintingInWmPaint, true);
			SetStyle (ControlStyles.UserPaint, true);
			SetStyle (ControlStyles.UserMouse, true);
			SetStyle (ControlStyles.ResizeRedraw, true);
			SetStyle (ControlStyles.DoubleBuffer, true);
            SetStyle (ControlStyles.ContainerControl, false);
			
			InitializeComponent();

			// set up a timer for our scroll effect
			timer = new System.Threading.Timer (new TimerCallback(this.OnTimerTick), this, Timeout.Infinite, 20);

            try {
                pen = new Pen(Color.FromArgb(0xff, 0x5d, 0x79, 0xe1), kPEN_WIDTH);
                pen.StartCap = pen.EndCap = LineCap.Square;
            }
            catch {
                // A null pen makes OnPaint skip the stripes and draw only the white fill and the
                // overlay.
                pen = null;
            }
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			
            if (ClientRectangle.Width > 0 && ClientRectangle.Height > 0) {
                e.Graphics.FillRectangle(Brushes.White, ClientRectangle);

                // draw scrolling LHS.
                if (pen != null) {
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    e.Graphics.CompositingMode = CompositingMode.SourceOver;
                    // Lines run at 45 degrees from (i,0) to (i+Height,Height), starting far enough
                    // left to cover the lower-left corner, and stop once a stripe starts beyond
                    // the right edge plus the pen width. Example: Height 20 and offset 5 give
                    // stripes at -35, -3, 29 and so on.
                    for (int i = -Height * 2 + offset; i < Width + kPEN_WIDTH; i += kPEN_WIDTH * 2) {
                        e.Graphics.DrawLine(pen, i, 0, i + Height, Height);
                    }
                }

                if (lgb != null) {
                    e.Graphics.SmoothingMode = SmoothingMode.None;
                    e.Graphics.CompositingMode = CompositingMode.SourceOver;
                    e.Graphics.FillRectangle(lgb, ClientRectangle);
                }
            }
		}

		/// <summary>
		/// Off the UI thread, the call re-posts itself with BeginInvoke and returns before the
		/// change takes effect. In design mode only the flag changes and the timer never starts.
		/// </summary>
		protected void SetBusy (bool fBusy)
		{
			if (InvokeRequired)
			{
				this.BeginInvoke(new SetBusyDelegate(SetBusy), fBusy);
				return;
			}

			lock(this)
			{
				if (fBusy == busy)
					return;

				busy = fBusy;
				if (DesignMode == false)
				{
					if (fBusy == false)
					{
						// Stop timer.
						timer.Change(Timeout.Infinite, 20);
					}
					else
					{
						// Start timer.
						timer.Change(0, 20);
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
            if (disposing) {
                if (timer != null) {
                    timer.Dispose();
                }

                if (pen != null) {
                    pen.Dispose();
                    pen = null;
                }

                if (lgb != null) {
                    lgb.Dispose();
                    lgb = null;
                }

                if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			Name = "BusyControl";
		}

		private void OnTimerTick (object state)
		{
			// Ticks arriving before the handle exists or after it is gone are dropped, since
			// BeginInvoke needs a handle.
			if (!Created)
				return;

			if (InvokeRequired)
			{
				BeginInvoke(new TimerCallback(OnTimerTick), state);
				return;
			}

			lock (this)
			{
                offset += kPEN_OFFSET;
                // Stripes repeat every 2 * kPEN_WIDTH = 32 pixels, so wrapping offset at 32 loops
                // the animation without a visible jump.
                if (offset >= kPEN_WIDTH * 2) // roughly for offset to to repeat
                    offset = 0;

                Invalidate();
                // Update paints now instead of waiting for the message queue, so each tick's frame
                // is shown.
                Update();
            }
		}

		protected override void OnResize (EventArgs e)
		{
			base.OnResize (e);

            try { 
                if (lgb != null) {
                    lgb.Dispose();
                    lgb = null;
                }
                // Angle 90 runs the gradient top to bottom: partly opaque white at the top, fully
                // transparent at the middle and partly opaque gray at the bottom. If construction
                // throws, for example on an empty client rectangle, the catch leaves lgb null.
                lgb = new LinearGradientBrush(ClientRectangle, Color.White, Color.White, 90f, true);
                ColorBlend cb = new ColorBlend(3);
                cb.Colors = new Color[] { Color.FromArgb(0xc0, Color.White), Color.FromArgb(0, Color.Black), Color.FromArgb(0xc0, Color.Gray) };
                cb.Positions = new float[]{0f, 0.5f, 1.0f};
                lgb.InterpolationColors = cb;
            }
            catch {
                    lgb = null;
            }
        }

		private delegate void SetBusyDelegate (bool fBusy);
	}
}
