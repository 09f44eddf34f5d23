using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The rest of GTimeLine: its construction, the layout of the strip and its scroll bar, and the
	/// mouse: a press on an item holds it (a move then drags the selection), a press elsewhere
	/// starts a rubber-band selection.
	/// </summary>
	public partial class GTimeLine
	{
		public GTimeLine()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);

			InitializeComponent();

			imageIcon = Resources.Manager.GetBitmap("AiconPhoto.png");
			videoIcon = Resources.Manager.GetBitmap("AiconVideo.png");
			titleIcon = Resources.Manager.GetBitmap("IMtitleicon.png");
			arrowImage = MakeArrowImage();

			lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(this.lfip_OnImageReady);
			UpdateLayout();
		}

		/// <summary>
		/// The small arrow drawn in the gap between two items.
		/// </summary>
		private Image MakeArrowImage()
		{
			Bitmap b = new Bitmap(kTRAN_WIDTH, kTRAN_WIDTH * 2);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.FillPolygon(Brushes.DimGray, new Point[] { new Point(0, 0), new Point(kTRAN_WIDTH, kTRAN_WIDTH), new Point(0, kTRAN_WIDTH * 2) });
			}
			return b;
		}

		/// <summary>
		/// The working area is the whole client area; the scroll bar covers the part of the strip
		/// that does not fit (its value is the strip's offset in pixels) and is disabled when all
		/// items fit.
		/// </summary>
		protected void UpdateLayout()
		{
			workingArea = this.ClientRectangle;

			if (hscrollbar == null)
				return;

			int contentWidth = kTRAN_WIDTH + items.Count * (itemWidth + kTRAN_WIDTH);
			int overflow = contentWidth - workingArea.Width;
			if (overflow > 0)
			{
				hscrollbar.Minimum = 0;
				hscrollbar.Maximum = overflow;
				hscrollbar.VisibleRange = Math.Max(1, workingArea.Width);
				hscrollbar.SmallChange = itemWidth + kTRAN_WIDTH;
				hscrollbar.LargeChange = Math.Max(1, workingArea.Width);
				hscrollbar.Enabled = true;
			}
			else
			{
				hscrollbar.SetValue(0);
				hscrollbar.Maximum = 0;
				hscrollbar.Enabled = false;
			}
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			OnEndMouse();

			if (e.Button == MouseButtons.Left && state == States.None)
			{
				WhereResults ww = this.Where(e.X, e.Y);
				if ((ww.flags & WhereFlags.Item) != 0)
				{
					holdItem = items[ww.itemIndex] as GTimeLineItem;
					holdKeys = Control.ModifierKeys;
					itemHoldPoint = new Point(e.X, e.Y);

					// Shift adds the run from the nearest selected item, Control toggles the
					// item; a plain press selects it (the others go on mouse up, in EndHold).
					if ((holdKeys & Keys.Shift) != 0)
					{
						int partner = FindShiftPartner(ww.itemIndex);
						for (int i = Math.Min(partner, ww.itemIndex); i <= Math.Max(partner, ww.itemIndex); i++)
							(items[i] as GTimeLineItem).Selected = true;
					}
					else if ((holdKeys & Keys.Control) != 0)
						holdItem.Selected = !holdItem.Selected;
					else if (!holdItem.Selected)
					{
						ClearSelections();
						holdItem.Selected = true;
					}

					state = States.Holding;
					Invalidate();
				}
				else if (this.ClientRectangle.Contains(e.X, e.Y))
				{
					// The rubber band is kept in content coordinates (scroll offset added).
					dragStart = dragEnd = new Point(e.X + this.ScrollValue, e.Y);
					dragRect = new Rectangle(dragStart, Size.Empty);
					foreach (GTimeLineItem item in items)
						item.DragSelected = false;
					state = States.DragSelecting;
					dragSelectTimer.Enabled = true;
					Invalidate();
				}
			}
			base.OnMouseDown(e);
		}

		protected void MouseMoveInternal(MouseEventArgs e)
		{
			switch (state)
			{
				case States.Holding:
					// A hold lasts while the button is down; moving kDRAG_SIZE / 2 away from the
					// press drags the selection (with the held item in it).
					if (Control.MouseButtons == MouseButtons.None || holdItem == null)
					{
						state = States.None;
						break;
					}
					if (Math.Abs(e.X - itemHoldPoint.X) > kDRAG_SIZE / 2 || Math.Abs(e.Y - itemHoldPoint.Y) > kDRAG_SIZE / 2)
					{
						holdItem.Selected = true;
						EndHold(false);
						StartDragDrop();
					}
					break;

				case States.DragSelecting:
					dragEnd = new Point(e.X + this.ScrollValue, e.Y);
					dragRect = Rectangle.FromLTRB(Math.Min(dragStart.X, dragEnd.X), Math.Min(dragStart.Y, dragEnd.Y),
						Math.Max(dragStart.X, dragEnd.X), Math.Max(dragStart.Y, dragEnd.Y));
					for (int i = 0; i < items.Count; i++)
						(items[i] as GTimeLineItem).DragSelected = GetItemRectVirtual(i).IntersectsWith(dragRect);
					Invalidate();
					break;

				default:
					// Once the mouse leaves the point of the last hover, a new hover is asked for.
					Point p = Control.MousePosition;
					if (Math.Abs(p.X - restartHover.X) > SystemInformation.MouseHoverSize.Width ||
						Math.Abs(p.Y - restartHover.Y) > SystemInformation.MouseHoverSize.Height)
					{
						restartHover = p;
						SetHoverTime();
					}
					break;
			}
		}
	}
}
