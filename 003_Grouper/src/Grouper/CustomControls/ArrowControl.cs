/*
 * Draws a triangular arrow button that fills its client area and points the way ArrowStyle says.
 * It raises ArrowClicked when the left button is released, and repeatedly while the button is
 * held. GetOutline supplies the triangle to both painting and hit testing, so the hover state and
 * clicks follow the drawn shape rather than the rectangle. A left press inside the triangle starts
 * repeatTimer and captures the mouse. Each tick raises ArrowClicked while the pointer is still
 * inside. Releasing the button, leaving the control or losing focus stops the timer and clears the
 * press.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	public partial class ArrowControl : UIBaseControl
	{
		/// <summary>
		/// Slow repeats every kSLOW ms and Fast every kFAST ms; Accelerating starts at kSLOW and
		/// speeds up on each tick.
		/// </summary>
		public enum ArrowResponsiveness
		{
			Slow,
			Fast,
			Accelerating
		}

		public enum ArrowStyles
		{
			North,
			East,
			South,
			West,
		}

		protected ArrowResponsiveness responsiveness = ArrowResponsiveness.Accelerating;

		[DefaultValue(ArrowResponsiveness.Accelerating), Category("Grouper"), Description("responsiveness of arrow")]
		public ArrowResponsiveness Responsiveness
		{
			get { return responsiveness; }
			set
			{
				responsiveness = value;
				Invalidate();
			}
		}

		protected ArrowStyles arrowStyle = ArrowStyles.North;

		[DefaultValue(ArrowStyles.North), Category("Grouper"), Description("Orientation of arrow")]
		public ArrowStyles ArrowStyle
		{
			get { return arrowStyle; }
			set
			{
				arrowStyle = value;
				Invalidate();
			}
		}

		protected Color arrowColor = Color.FromArgb(8, 21, 74);

		[Category("Grouper"), Description("Arrow color")]
		public Color ArrowColor
		{
			get { return arrowColor; }
			set
			{
				arrowColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The hover default is read from the shared palette when the control is constructed.
		/// </summary>
		protected Color arrowColorHover = UIPalette.Singleton.kSELECTION_COLOR;

		[Category("Grouper"), Description("Arrow color when mouse over")]
		public Color ArrowColorHover
		{
			get { return arrowColorHover; }
			set
			{
				arrowColorHover = value;
				Invalidate();
			}
		}

		protected Color arrowColorDisabled = Color.Gray;

		[Category("Grouper"), Description("Arrow color when control is disabled")]
		public Color ArrowColorDisabled
		{
			get { return arrowColorDisabled; }
			set
			{
				arrowColorDisabled = value;
				Invalidate();
			}
		}

		/// <summary>
		/// mouseIn is true only while the pointer is inside the triangle, not merely inside the
		/// rectangle; leftDown records that a left press began inside it.
		/// </summary>
		protected bool mouseIn = false;
		private bool leftDown = false;

		/// <summary>
		/// kSLOW is the first delay for Slow and Accelerating. kFAST is the Fast delay and also the
		/// floor for Accelerating, which drops by kINTERVAL per tick: 250, 230, 210 and so on,
		/// reaching 10 after twelve ticks.
		/// </summary>
		private int kSLOW = 250; // 250 milliseconds
		private int kFAST = 10; // ten milliseconds
		// so we end up with 1000/10, about 100 ticks per second
		private int kINTERVAL = 20;

		private System.Windows.Forms.Timer repeatTimer;

		protected System.ComponentModel.IContainer components;

		[Category("Grouper"), Description("User Clicked the arrow")]
		public event OnArrowClicked ArrowClicked;

		public delegate void OnArrowClicked(object sender, EventArgs e);

		/// <summary>
		/// These double-buffered user-paint flags, with the empty OnPaintBackground, let OnPaint
		/// draw every pixel in one pass without flicker; ResizeRedraw rebuilds the triangle at the
		/// new size.
		/// </summary>
		public ArrowControl()
		{
			SetStyle(ControlStyles.CacheText, false);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.EnableNotifyMessage, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();
		}

		/// <summary>
		/// Disposing components also disposes repeatTimer, because InitializeComponent creates the
		/// timer inside that container.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Left empty so the background is drawn only once, inside OnPaint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// A transparent BackColor goes to the base background painting so the parent shows
			// through; any other color is filled directly.
			if (BackColor == Color.Transparent)
			{
				base.OnPaintBackground(e);
			}
			else
			{
				Brush backBrush = new SolidBrush(this.BackColor);
				e.Graphics.FillRectangle(backBrush, this.ClientRectangle);
				backBrush.Dispose();
			}

			Point[] arrow = GetOutline();

			// The fill color follows this priority: disabled first, then hover, then normal.
			Brush fillBrush = new SolidBrush(
				Enabled ? (mouseIn ? arrowColorHover : arrowColor) : arrowColorDisabled);

			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.CompositingMode = CompositingMode.SourceOver;

			e.Graphics.FillPolygon(fillBrush, arrow);
			fillBrush.Dispose();

			// The outline stays arrowColor while hovered, so only the fill changes on hover.
			Pen arrowPen = new Pen(Enabled ? arrowColor : ArrowColorDisabled, 1);
			e.Graphics.DrawPolygon(arrowPen, arrow);
			arrowPen.Dispose();
		}

		/// <summary>
		/// The arrow as a triangle filling the client area, pointing the way ArrowStyle says
		/// (tip first).
		/// </summary>
		protected virtual Point[] GetOutline()
		{
			// One is subtracted so the edges land on the last visible pixel. For a 21×21 client
			// area, w = h = 20, and North gives the tip (10,0) with the base at (0,20) and
			// (20,20).
			int w = ClientRectangle.Width - 1, h = ClientRectangle.Height - 1;
			switch (arrowStyle)
			{
				case ArrowStyles.East:
					return new Point[] { new Point(w, h / 2), new Point(0, 0), new Point(0, h) };
				case ArrowStyles.South:
					return new Point[] { new Point(w / 2, h), new Point(w, 0), new Point(0, 0) };
				case ArrowStyles.West:
					return new Point[] { new Point(0, h / 2), new Point(w, h), new Point(w, 0) };
				default:
					return new Point[] { new Point(w / 2, 0), new Point(0, h), new Point(w, h) };
			}
		}

		/// <summary>
		/// Uses the same outline as painting, so a click counts only where the arrow is drawn.
		/// </summary>
		protected bool InsideArrow(int x, int y)
		{
			Point[] points = GetOutline();

            return CustomControls.Geometry.G2D.PointInTriangle(new Point(x,y),points[0],
                points[1],points[2]);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			bool inside = InsideArrow(e.X, e.Y);

			// Repaints only when the state flips, not on every move.
			if (mouseIn != inside)
			{
				mouseIn = inside;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (mouseIn)
			{
				mouseIn = false;
			}

			repeatTimer.Enabled = false;
			leftDown = false;
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Left)
			{
				// A press inside the rectangle but outside the triangle is ignored.
				if (mouseIn)
				{
					leftDown = true;
					if (responsiveness == ArrowResponsiveness.Fast)
					{
						repeatTimer.Interval = kFAST;
					}
					else
					{
						repeatTimer.Interval = kSLOW;
					}

					repeatTimer.Enabled = true;
					// Capturing the mouse keeps MouseUp coming here even if the pointer leaves
					// during the hold.
					this.Capture = true;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (e.Button == MouseButtons.Left)
			{
				// A click fires only when the press began here and the release is inside the
				// triangle; ticks during the hold have already fired separately.
				if (mouseIn && leftDown)
				{
					repeatTimer.Enabled = false;
					this.Capture = false;
					if (ArrowClicked != null)
					{
						ArrowClicked(this, EventArgs.Empty);
					}
				}
				// Stopped and cleared even when the release lands outside the arrow.
				repeatTimer.Enabled = false;
				leftDown = false;
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			repeatTimer.Enabled = false;
			leftDown = false;
			mouseIn = false;
			base.OnLostFocus (e);
		}

		private void OnRepeatTimer(object sender, EventArgs e)
		{
			if (responsiveness == ArrowResponsiveness.Accelerating)
			{
				// The interval shrinks before firing, so the next wait is already shorter.
				repeatTimer.Interval = Math.Max(kFAST, repeatTimer.Interval - kINTERVAL);
			}

			// Dragging outside the triangle pauses repeats without stopping the timer; moving back
			// in resumes them.
			if (mouseIn && ArrowClicked != null)
			{
				ArrowClicked(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The 10 ms Interval set here is always replaced in OnMouseDown before the timer is
		/// enabled.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.repeatTimer = new System.Windows.Forms.Timer(components);
			this.repeatTimer.Interval = 10;
			this.repeatTimer.Tick += new System.EventHandler(this.OnRepeatTimer);
			// 
			// ArrowControl
			// 
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Name = "ArrowControl";
		}

		/// <summary>
		/// Stops the repeat and releases the capture when focus moves to another control.
		/// </summary>
		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave (e);
			repeatTimer.Enabled = false;
			this.Capture = false;
		}
	}
}
