/*
 * Draws and runs a custom caption strip across the top of the form's client area. The owning form
 * must call Paint while painting and pass its mouse events to MouseDown, MouseMove, MouseUp and
 * MouseLeave; a true result means the caption handled the event. ButtonRect is the single source
 * of button geometry, and hit testing, the drag area and painting all derive from it. The fields
 * hot, pressed and dragging carry the mouse state between calls, and each change to the look
 * repaints only the caption band.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The caption of a GDialog (the forms have no system frame): icon, second icon, title text
	/// and the minimize, maximize and close buttons. It paints them, tracks the mouse over the
	/// buttons, runs their actions and moves the form when the caption is dragged.
	/// </summary>
	public class NonClientManager
	{
		public const int kCAPTION_HEIGHT = 26;
		public const int kBORDER = 4;
		protected const int kBUTTON = 18;

		protected enum CaptionButton
		{
			None,
			Minimize,
			Maximize,
			Close
		}

		protected Form form;
		protected Image iconImage;
		protected Image iconImage2;
		protected bool showMinMax = false;
		protected bool showClose = true;
		protected CaptionButton hot = CaptionButton.None;
		protected CaptionButton pressed = CaptionButton.None;
		protected bool dragging = false;
		protected Point dragStart;
		protected Point formStart;

		public NonClientManager(Form form)
		{
			this.form = form;
		}

		public Image IconImage
		{
			get { return iconImage; }
			set { iconImage = value; Invalidate(); }
		}

		/// <summary>
		/// A second picture drawn after the title (a brand mark).
		/// </summary>
		public Image IconImage2
		{
			get { return iconImage2; }
			set { iconImage2 = value; Invalidate(); }
		}

		public bool ShowMinMax
		{
			get { return showMinMax; }
			set { showMinMax = value; Invalidate(); }
		}

		public bool ShowClose
		{
			get { return showClose; }
			set { showClose = value; Invalidate(); }
		}

		public Rectangle CaptionRect
		{
			get { return new Rectangle(0, 0, form.ClientSize.Width, kCAPTION_HEIGHT); }
		}

		protected Rectangle ButtonRect(CaptionButton b)
		{
			// Buttons sit right to left in 20-pixel slots that end six pixels inside the right
			// edge. At width 400, Close starts at 374, Maximize at 354 and Minimize at 334, all at
			// y 4. A hidden button gets an empty rectangle, which contains no point and is skipped
			// when painting. With Close hidden, n drops by one so the other buttons shift into its
			// slot.
			int right = form.ClientSize.Width - kBORDER - 2;
			int y = (kCAPTION_HEIGHT - kBUTTON) / 2;
			int n;
			switch (b)
			{
				case CaptionButton.Close: n = 1; break;
				case CaptionButton.Maximize: n = 2; break;
				case CaptionButton.Minimize: n = 3; break;
				default: return Rectangle.Empty;
			}
			if (b != CaptionButton.Close && !showMinMax)
				return Rectangle.Empty;
			if (b == CaptionButton.Close && !showClose)
				return Rectangle.Empty;
			if (!showClose)
				n--;
			return new Rectangle(right - n * (kBUTTON + 2), y, kBUTTON, kBUTTON);
		}

		protected CaptionButton ButtonAt(Point p)
		{
			foreach (CaptionButton b in new CaptionButton[] { CaptionButton.Close, CaptionButton.Maximize, CaptionButton.Minimize })
				if (ButtonRect(b).Contains(p))
					return b;
			return CaptionButton.None;
		}

		/// <summary>
		/// The part of the caption that drags the form (the caption less its buttons).
		/// </summary>
		public Rectangle DragRect
		{
			get
			{
				Rectangle r = CaptionRect;
				// Taking the leftmost visible button's left edge gives, at width 400 with all
				// buttons shown, a drag area from 0 to 334; with no buttons shown it is the whole
				// caption.
				int left = r.Right;
				foreach (CaptionButton b in new CaptionButton[] { CaptionButton.Close, CaptionButton.Maximize, CaptionButton.Minimize })
				{
					Rectangle br = ButtonRect(b);
					if (!br.IsEmpty)
						left = Math.Min(left, br.Left);
				}
				return new Rectangle(r.X, r.Y, left - r.X, r.Height);
			}
		}

		protected void Invalidate()
		{
			if (form != null && !form.IsDisposed)
				form.Invalidate(CaptionRect);
		}

		public void Paint(Graphics g)
		{
			int x = kBORDER + 4;
			if (iconImage != null)
			{
				// The icon is shrunk to at most 22 pixels high with its aspect ratio kept, so a
				// 32x32 icon draws at 22x22. Max(1, ...) keeps a zero-height image from dividing
				// by zero.
				int h = Math.Min(iconImage.Height, kCAPTION_HEIGHT - 4);
				int w = iconImage.Width * h / Math.Max(1, iconImage.Height);
				g.DrawImage(iconImage, new Rectangle(x, (kCAPTION_HEIGHT - h) / 2, w, h));
				x += w + 4;
			}
			string title = form.Text;
			if (title != null && title.Length > 0)
			{
				Font f = SystemFonts.CaptionFont;
				using (SolidBrush b = new SolidBrush(form.ForeColor))
				using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
				{
					sf.LineAlignment = StringAlignment.Center;
					sf.Trimming = StringTrimming.EllipsisCharacter;
					g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
					// The title is clipped with an ellipsis before the buttons, yet x advances by
					// its full measured width. A long title therefore pushes the second icon past
					// the test below, and that icon is not drawn.
					Rectangle tr = new Rectangle(x, 0, Math.Max(0, DragRect.Right - x), kCAPTION_HEIGHT);
					g.DrawString(title, f, b, tr, sf);
					x += (int)Math.Ceiling(g.MeasureString(title, f).Width) + 4;
				}
			}
			if (iconImage2 != null && x + iconImage2.Width < DragRect.Right)
				g.DrawImage(iconImage2, x, (kCAPTION_HEIGHT - iconImage2.Height) / 2, iconImage2.Width, iconImage2.Height);

			foreach (CaptionButton cb in new CaptionButton[] { CaptionButton.Close, CaptionButton.Maximize, CaptionButton.Minimize })
			{
				Rectangle r = ButtonRect(cb);
				if (r.IsEmpty)
					continue;
				PaintButton(g, cb, r);
			}
		}

		protected void PaintButton(Graphics g, CaptionButton cb, Rectangle r)
		{
			// A pressed button shows darker than a hovered one, even while it is hovered.
			Color face = cb == pressed ? SystemColors.ControlDark
				: cb == hot ? SystemColors.ControlLight : SystemColors.Control;
			using (SolidBrush b = new SolidBrush(face))
			{
				g.FillRectangle(b, r);
			}
			using (Pen p = new Pen(SystemColors.ControlDarkDark))
			{
				g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
			}
			using (Pen p = new Pen(SystemColors.ControlText, 2))
			{
				Rectangle i = Rectangle.Inflate(r, -5, -5);
				switch (cb)
				{
					case CaptionButton.Close:
						g.DrawLine(p, i.Left, i.Top, i.Right, i.Bottom);
						g.DrawLine(p, i.Left, i.Bottom, i.Right, i.Top);
						break;
					case CaptionButton.Maximize:
						g.DrawRectangle(p, i);
						break;
					case CaptionButton.Minimize:
						g.DrawLine(p, i.Left, i.Bottom, i.Right, i.Bottom);
						break;
				}
			}
		}

		#region Mouse
		/// <summary>
		/// Returns true when the caption took the press (a button or a drag start).
		/// </summary>
		public bool MouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return false;
			Point p = new Point(e.X, e.Y);
			CaptionButton b = ButtonAt(p);
			if (b != CaptionButton.None)
			{
				pressed = b;
				Invalidate();
				return true;
			}
			// Dragging starts only in the Normal window state. Positions are taken in screen
			// coordinates because the client coordinates in e move with the form during the drag.
			if (DragRect.Contains(p) && form.WindowState == FormWindowState.Normal)
			{
				dragging = true;
				dragStart = Control.MousePosition;
				formStart = form.Location;
				return true;
			}
			return false;
		}

		public bool MouseMove(MouseEventArgs e)
		{
			if (dragging)
			{
				Point now = Control.MousePosition;
				// The form follows the screen delta: a form started at (100,100) with the mouse at
				// (150,110) moves to (120,120) when the mouse reaches (170,130).
				form.Location = new Point(formStart.X + now.X - dragStart.X, formStart.Y + now.Y - dragStart.Y);
				return true;
			}
			CaptionButton b = ButtonAt(new Point(e.X, e.Y));
			if (b != hot)
			{
				hot = b;
				Invalidate();
			}
			return b != CaptionButton.None;
		}

		public bool MouseUp(MouseEventArgs e)
		{
			if (dragging)
			{
				dragging = false;
				return true;
			}
			CaptionButton was = pressed;
			pressed = CaptionButton.None;
			if (was == CaptionButton.None)
				return false;
			Invalidate();
			// Releasing away from the pressed button skips its action but still reports the event
			// as handled.
			if (ButtonAt(new Point(e.X, e.Y)) != was)
				return true;
			switch (was)
			{
				case CaptionButton.Close:
					form.Close();
					break;
				case CaptionButton.Minimize:
					form.WindowState = FormWindowState.Minimized;
					break;
				// Maximize needs the form to be a GDialog; with any other Form this cast throws
				// InvalidCastException.
				case CaptionButton.Maximize:
					((GDialog)form).ToggleMaximized();
					break;
			}
			return true;
		}

		public void MouseLeave()
		{
			if (hot != CaptionButton.None)
			{
				hot = CaptionButton.None;
				Invalidate();
			}
		}
		#endregion
	}
}
