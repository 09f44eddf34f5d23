using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The busy sign: balls turning on a circle while work runs. BeginBalls and EndBalls nest;
	/// the balls turn until every BeginBalls has had its EndBalls.
	/// </summary>
	public class GBalls : UIBaseControl
	{
		protected const int kBALLS = 8;

		/// <summary>
		/// Radius in pixels of the circle the balls run on; 0 takes 60% of half the smaller side.
		/// </summary>
		public int prad = 0;

		protected Timer timer;
		protected int busy = 0;
		protected int phase = 0;

		public GBalls()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			timer = new Timer();
			timer.Interval = 100;
			timer.Tick += new EventHandler(OnTick);
			Size = new Size(32, 32);
		}

		public bool Busy
		{
			get { return busy > 0; }
		}

		public void BeginBalls()
		{
			busy++;
			if (busy == 1)
			{
				phase = 0;
				timer.Start();
				Invalidate();
			}
		}

		public void EndBalls()
		{
			if (busy == 0)
				return;
			busy--;
			if (busy == 0)
			{
				timer.Stop();
				Invalidate();
			}
		}

		private void OnTick(object sender, EventArgs e)
		{
			phase = (phase + 1) % kBALLS;
			Invalidate();
		}

		protected float Radius
		{
			get
			{
				float half = Math.Min(Width, Height) / 2f;
				if (prad <= 0)
					return half * 0.6f;
				return Math.Min(prad, half);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			if (picture != null)
				g.DrawImage(picture, ClientRectangle);
			if (busy == 0)
				return;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			float r = Radius;
			float ball = Math.Max(2f, r / 3f);
			PointF c = new PointF(Width / 2f, Height / 2f);
			for (int i = 0; i < kBALLS; i++)
			{
				double a = 2 * Math.PI * i / kBALLS;
				int age = (phase - i + kBALLS) % kBALLS;
				int alpha = 255 - age * (200 / kBALLS);
				using (SolidBrush b = new SolidBrush(Color.FromArgb(alpha, ForeColor)))
				{
					g.FillEllipse(b, c.X + (float)Math.Cos(a) * r - ball / 2, c.Y + (float)Math.Sin(a) * r - ball / 2, ball, ball);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
