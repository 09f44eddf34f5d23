/*
 * A double-buffered, custom-painted container that keeps an ordered list of panels, gives them all
 * the same rectangle and shows only the one at the current index. When it holds more than one
 * panel, it paints triangles at the left and right edges and insets the panels to leave room for
 * them. Mouse moves track the hovered arrow, and a left-button release over an arrow steps to the
 * neighbouring panel. Adding the first panel shows it; removing one shifts the index so a
 * neighbour stays shown.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Holds several panels and shows one at a time between a left and a right arrow; the arrows
	/// page through the panels.
	/// </summary>
	public class ActivityPanelHolder : UIBaseControl
	{
		protected ArrayList managedControls = new ArrayList();
		/// <summary>
		/// -1 means no panel is shown; otherwise it indexes managedControls.
		/// </summary>
		protected int current = -1;
		protected int arrowLength = 24;
		protected int margin = 4;
		protected Color arrowsColor = Color.FromArgb(8, 21, 74);
		protected Color arrowsColorHover = Color.FromArgb(94, 121, 226);
		/// <summary>
		/// -1 when the mouse is over the left arrow, 1 over the right, 0 elsewhere.
		/// </summary>
		protected int hoverArrow = 0;

		public ActivityPanelHolder()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		[Category("Grouper")]
		public int ArrowLength
		{
			get { return arrowLength; }
			set { arrowLength = value; LayoutPanels(); }
		}

		[Category("Grouper")]
		public Color ArrowsColor
		{
			get { return arrowsColor; }
			set { arrowsColor = value; Invalidate(); }
		}

		[Category("Grouper")]
		public Color ArrowsColorHover
		{
			get { return arrowsColorHover; }
			set { arrowsColorHover = value; Invalidate(); }
		}

		/// <summary>
		/// Space between the arrows and the panel.
		/// </summary>
		[Category("Grouper")]
		public new int Margin
		{
			get { return margin; }
			set { margin = value; LayoutPanels(); }
		}

		[Browsable(false)]
		public ArrayList ManagedControls
		{
			get { return managedControls; }
		}

		[Browsable(false)]
		public int ManagedControlsCount
		{
			get { return managedControls.Count; }
		}

		[Browsable(false)]
		public int CurrentPanel
		{
			get { return current; }
		}

		public void AddControl(Control c)
		{
			// Null and already held controls are ignored.
			if (c == null || managedControls.Contains(c))
				return;
			managedControls.Add(c);
			c.Visible = false;
			Controls.Add(c);
			// Only the first add changes the shown panel; later panels join hidden at the end.
			if (current < 0)
				ShowPanel(0);
			else
				LayoutPanels();
		}

		public void RemoveControl(Control c)
		{
			int i = managedControls.IndexOf(c);
			if (i < 0)
				return;
			managedControls.RemoveAt(i);
			Controls.Remove(c);
			// Trace with three panels and current 1: removing index 0 gives current 0, the same
			// panel; removing index 1 gives 0, its left neighbour; removing index 2 leaves current
			// at 1.
			if (managedControls.Count == 0)
				current = -1;
			else if (i <= current)
				current = Math.Max(0, current - 1);
			// With current -1, ShowPanel only repaints.
			ShowPanel(current);
		}

		/// <summary>
		/// Shows the panel at index and hides the others.
		/// </summary>
		public void ShowPanel(int index)
		{
			// An out-of-range index, including -1, leaves the current index and all visibility
			// unchanged.
			if (index < 0 || index >= managedControls.Count)
			{
				Invalidate();
				return;
			}
			current = index;
			for (int i = 0; i < managedControls.Count; i++)
				((Control)managedControls[i]).Visible = i == current;
			LayoutPanels();
		}

		protected Rectangle LeftArrowRect
		{
			// Half the arrow length wide and full height: 12 pixels with the default length of 24.
			get { return new Rectangle(0, 0, arrowLength / 2, Height); }
		}

		protected Rectangle RightArrowRect
		{
			get { return new Rectangle(Width - arrowLength / 2, 0, arrowLength / 2, Height); }
		}

		protected bool ShowArrows
		{
			get { return managedControls.Count > 1; }
		}

		protected void LayoutPanels()
		{
			// Example: with arrowLength 24 and margin 4, side is 16, so a 200-pixel-wide holder
			// gives panels x 16 and width 168; with one panel they fill the width.
			int side = ShowArrows ? arrowLength / 2 + margin : 0;
			Rectangle r = new Rectangle(side, 0, Math.Max(0, Width - side * 2), Height);
			foreach (Control c in managedControls)
				c.Bounds = r;
			Invalidate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			LayoutPanels();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!ShowArrows)
				return;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// The left arrow is enabled only past the first panel and the right arrow only before
			// the last; hover colouring also requires the arrow to be enabled.
			PaintArrow(e.Graphics, LeftArrowRect, true, hoverArrow < 0 && current > 0, current > 0);
			PaintArrow(e.Graphics, RightArrowRect, false, hoverArrow > 0 && current < managedControls.Count - 1, current < managedControls.Count - 1);
		}

		protected void PaintArrow(Graphics g, Rectangle r, bool left, bool hover, bool enabled)
		{
			int cy = r.Y + r.Height / 2;
			// The triangle is half the arrow length tall on each side of the centre, capped at
			// half the height.
			int h = Math.Min(arrowLength / 2, r.Height / 2);
			Point[] pts = left
				? new Point[] { new Point(r.Right, cy - h), new Point(r.Left, cy), new Point(r.Right, cy + h) }
				: new Point[] { new Point(r.Left, cy - h), new Point(r.Right, cy), new Point(r.Left, cy + h) };
			// Disabled arrows use the arrow colour at alpha 80.
			Color c = !enabled ? Color.FromArgb(80, arrowsColor) : hover ? arrowsColorHover : arrowsColor;
			using (SolidBrush b = new SolidBrush(c))
			{
				g.FillPolygon(b, pts);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Hover is tracked even when the arrows are hidden; OnPaint just draws nothing then.
			int h = LeftArrowRect.Contains(e.X, e.Y) ? -1 : RightArrowRect.Contains(e.X, e.Y) ? 1 : 0;
			if (h != hoverArrow)
			{
				hoverArrow = h;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hoverArrow = 0;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!ShowArrows || e.Button != MouseButtons.Left)
				return;
			// A click on an arrow at the first or last panel does nothing.
			if (LeftArrowRect.Contains(e.X, e.Y) && current > 0)
				ShowPanel(current - 1);
			else if (RightArrowRect.Contains(e.X, e.Y) && current < managedControls.Count - 1)
				ShowPanel(current + 1);
		}
	}
}
