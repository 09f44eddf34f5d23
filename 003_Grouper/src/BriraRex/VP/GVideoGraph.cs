/*
 * Plots a series of values against times and lets the user drag two markers: a playback position
 * along the horizontal axis and a cutoff level from 0 to 1 along the vertical axis. SetData copies
 * the arrays and takes the duration from the last time, then runs UpdateGraph; the path field,
 * when set, is painted in red. Mouse down in the bottom gutter starts a position drag, and mouse
 * down in the left gutter starts a cutoff drag. Mouse moves convert the pixel to a value, clamp it
 * through the property setters and raise OnPositionChanged or OnCutoffChanged, and mouse up ends
 * the drag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BriraRex.VP
{
	public partial class GVideoGraph : Grouper.CustomControls.UIBaseControl
	{
		public delegate void PositionChangedDelegate(float p);
		public delegate void CutoffChangedDelegate(float p);

		public event PositionChangedDelegate OnPositionChanged;
		public event CutoffChangedDelegate OnCutoffChanged;

		protected const int kNOTHING = 0;
		protected const int kDRAG_POSITION = 1;
		protected const int kDRAG_CUTOFF = 2;

		protected float[] values;
		protected float[] times;
		protected float cutoff = 0.5f;
		protected float duration;
		protected float position;

		/// <summary>
		/// Width in pixels of the left and bottom margins, which hold the axes, labels and drag
		/// handles.
		/// </summary>
		protected int kGUTTER = 20;
		/// <summary>
		/// Current drag mode: kNOTHING, kDRAG_POSITION or kDRAG_CUTOFF.
		/// </summary>
		protected int state = kNOTHING;

		protected GraphicsPath path;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GVideoGraph()
		{
			// This call is required by the Windows.Forms Designer.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// A null for either array clears the graph and sets the duration to 0, which hides the
		/// position marker and blocks dragging. Otherwise times must be non-empty, since its last
		/// element is read as the duration.
		/// </summary>
		public void SetData(float[] _values, float[] _times)
		{
			values = times = null;
			duration = 0;

			if(_values == null || _times == null)
			{
				path = null;
				Invalidate();
				return;
			}

			values = _values.Clone() as float[];
			times = _times.Clone() as float[];

			duration = times[times.Length-1];

			// Reassigning the position clamps it into the new duration, so a position of 12 with a
			// new duration of 10 becomes 10.
			Position = position;

			UpdateGraph();
			Refresh();
		}

		public float Position
		{
			get
			{
				return position;
			}
			set
			{
				// Clamped to the range 0 through duration: with a duration of 10, 12 becomes 10
				// and -1 becomes 0.
				position = Math.Max(0, Math.Min(duration, value));
				Invalidate();
			}
		}
		public float Cutoff
		{
			get
			{
				return cutoff;
			}
			set
			{
				cutoff = Math.Max(0, Math.Min(1, value));
				Invalidate();
			}
		}
		/// <summary>
		/// Left empty because OnPaint fills the background itself, which together with double
		/// buffering skips a separate erase pass.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			using(SolidBrush b = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(b, e.Graphics.ClipBounds);

			if(path != null)
				using(Pen p = new Pen(Color.Red, 1))
				{
					p.EndCap = LineCap.Round;
					p.LineJoin = LineJoin.Round;

					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
					e.Graphics.CompositingMode = CompositingMode.SourceOver;
					e.Graphics.DrawPath(p, path);
				}

			e.Graphics.SmoothingMode = SmoothingMode.None;
			e.Graphics.DrawLine(Pens.Black, kGUTTER, 0, kGUTTER, ClientRectangle.Height);
			e.Graphics.DrawLine(Pens.Black, 0, ClientRectangle.Height - kGUTTER, ClientRectangle.Width, ClientRectangle.Height - kGUTTER);

			int width = ClientRectangle.Width - kGUTTER;
			int height = ClientRectangle.Height - kGUTTER;

			if(duration > 0)
			{
				// Pixels per time unit: a 400 px wide control leaves 380 px, so a duration of 10
				// gives 38.
				float scalex = width/duration;

				int posx = kGUTTER + (int)(scalex*position);

				using(Pen greenPen = new Pen(Color.Green, 3))
					e.Graphics.DrawLine(greenPen, posx, ClientRectangle.Bottom - kGUTTER, posx, 0);

				Rectangle rect = Rectangle.Empty;

				StringFormat f = StringFormat.GenericTypographic.Clone() as StringFormat;
				f.LineAlignment = StringAlignment.Center;

				// The label sits right of the marker in the left half and ends at the marker in
				// the right half, inside a 1024 px wide box.
				if(posx < ClientRectangle.Width/2)
				{
					rect = new Rectangle(posx, ClientRectangle.Bottom - kGUTTER, 1024, kGUTTER);
					f.Alignment = StringAlignment.Near;
				}
				else
				{
					rect = new Rectangle(posx - 1024, ClientRectangle.Bottom - kGUTTER, 1024, kGUTTER);
					f.Alignment = StringAlignment.Far;
				}

				e.Graphics.DrawString(position.ToString(), Font, Brushes.Black, rect, f);
			}

			int posy = ClientRectangle.Bottom - kGUTTER - (int)(height*cutoff);

			using(Pen greenPen = new Pen(Color.Green, 3))
				e.Graphics.DrawLine(greenPen, kGUTTER, posy, ClientRectangle.Right, posy);

			Rectangle rect2 = Rectangle.Empty;

			StringFormat f2 = StringFormat.GenericTypographic.Clone() as StringFormat;
			f2.Alignment = StringAlignment.Near;

			// The label sits above the line in the lower half and below it in the upper half.
			if(posy > ClientRectangle.Height/2)
			{
				rect2 = new Rectangle(0, posy - 64, kGUTTER, 64);
				f2.LineAlignment = StringAlignment.Far;
			}
			else 
			{
				rect2 = new Rectangle(0, posy, kGUTTER, posy + 64);
				f2.LineAlignment = StringAlignment.Near;
			}

			e.Graphics.DrawString(cutoff.ToString(), Font, Brushes.Black, rect2, f2);
		}


		protected override void OnSizeChanged(EventArgs e)
		{
			UpdateGraph();
			Invalidate();

			base.OnSizeChanged (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Dragging needs data; the bottom gutter right of the axis grabs the position, and the
			// left gutter above the axis grabs the cutoff.
			if(state == kNOTHING && duration > 0)
			{
				if(e.X >= kGUTTER && e.Y > this.ClientRectangle.Height - kGUTTER)
					state = kDRAG_POSITION;
				if(e.X < kGUTTER && e.Y < this.ClientRectangle.Height - kGUTTER)
					state = kDRAG_CUTOFF;
			}

			base.OnMouseDown (e);
		}
	
		protected override void OnMouseMove(MouseEventArgs e)
		{
			switch(state)
			{
				case kDRAG_POSITION:
				{
					int width = ClientRectangle.Width - kGUTTER;
					// Inverse of the paint mapping: with a scale of 38, a mouse at x 210 gives
					// (210-20)/38 = 5.0, rounded to two decimals.
					float scalex = width/duration;
					float posx = (e.X - kGUTTER)/scalex;
					this.Position = (float)Math.Round(posx, 2);
					if(OnPositionChanged != null)
						OnPositionChanged(position);
					break;
				}
				case kDRAG_CUTOFF:
				{
					int height = ClientRectangle.Height - kGUTTER;
					// Measured from the top: with a height of 200, y 50 gives 1 - 0.25 = 0.75,
					// which matches where OnPaint draws that cutoff.
					float posy = 1 - ((float)e.Y / (float)height);
					this.Cutoff = (float)Math.Round(posy, 2);
					if(OnCutoffChanged != null)
						OnCutoffChanged(cutoff);
					break;
				}
			}

			base.OnMouseMove (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing the button ends either drag; each value was already applied during the
			// mouse moves.
			switch(state)
			{
				case kDRAG_POSITION:
					state = kNOTHING;
					break;
				case kDRAG_CUTOFF:
					state = kNOTHING;
					break;
			}

			base.OnMouseUp (e);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
