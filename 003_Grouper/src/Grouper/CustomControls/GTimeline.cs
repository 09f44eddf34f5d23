/*
 * Shows the clips of a video project as a horizontal strip of fixed-size tiles with arrows between
 * them. The control also handles selection, hover tips, a context menu, and drag-and-drop
 * reordering or insertion. Tile positions come from GetItemRect, and Where turns a point back into
 * an item or a gap. Mouse, paint and drop handlers all share those two methods. Drops are stored
 * in fields and then carried out through a posted window message. The actual list changes are
 * passed to subscribers through the drag remove and insert events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Grouper.Sharing.Utils;
using BriraRex.Forms;
using Win32NameSpace;


namespace Grouper.CustomControls
{
	public partial class GTimeLine : UIBaseControl
	{
		#region Construction
		/// <summary>
		/// The autoscroll timer interval in milliseconds, applied to dragTimer each time a drag
		/// enters the control.
		/// </summary>
		protected const int kDRAG_INTERVAL = 100;
		/// <summary>
		/// Distance in pixels from either edge of the working area within which a drag-over scrolls
		/// the strip.
		/// </summary>
		protected const int kAUTO_SCROLL_THRESHOLD = 64;
		/// <summary>
		/// Hover delay in milliseconds passed to TrackMouseEvent by SetHoverTime.
		/// </summary>
		protected const int kHOVER = 400;

        private Timer dragSelectTimer;
		private System.ComponentModel.IContainer components;

		protected int itemWidth = 64;
		protected int itemHeight = 64;
		/// <summary>
		/// Width of the gap between tiles. It also serves as the hit strip that Where treats as a
		/// pure insert position left of each tile.
		/// </summary>
		protected int kTRAN_WIDTH = 4;
		/// <summary>
		/// Inset applied on every side of a tile before drawing its thumbnail or icon, so the
		/// rounded background shows as a border.
		/// </summary>
		protected int kIMAGE_INSET = 4;
		protected int kDRAG_SIZE = 16;
		/// <summary>
		/// Holds GTimeLineItem objects in display order; the index here is also the tile position
		/// used by GetItemRect.
		/// </summary>
		protected ArrayList items = new ArrayList();
		protected Rectangle workingArea;

		protected enum States
		{
			None,
			Holding,
			DragSelecting
		}
		protected States state = States.None;

		[Flags]
		protected enum WhereFlags
		{
			NoWhere = 0,
			Item = 1,
			Insert = 2
		}

		protected class WhereResults
		{
			public int itemIndex;
			public WhereFlags flags = WhereFlags.NoWhere;
			/// <summary>
			/// Target gap index for an insert; it stays -1 only when the point is outside the
			/// client rectangle.
			/// </summary>
			public int insertIndex = -1;
		}

		#region Locals

		protected GScroll hscrollbar = null;
		public GVideoEditor editor;

		protected System.Drawing.Brush dragSelectionBrush = null;
		protected System.Drawing.Pen dragSelectionPen = null;

		protected System.Drawing.Image imageIcon;
		protected System.Drawing.Image videoIcon;
		protected System.Drawing.Image titleIcon;

		/// <summary>
		/// Item under the mouse when a hold began; EndHold selects it, so it must be set before
		/// EndHold runs with clearSelections true.
		/// </summary>
		protected GTimeLineItem holdItem;
		protected bool holdState;
		/// <summary>
		/// Modifier keys captured at hold time; Shift or Control suppresses clearing other
		/// selections in EndHold.
		/// </summary>
		protected Keys holdKeys;
		protected Point itemHoldPoint;
		protected Point dragStart;
		protected Point dragEnd;
		/// <summary>
		/// Rubber-band rectangle in unscrolled content coordinates; OnPaint subtracts ScrollValue
		/// to draw it.
		/// </summary>
		protected Rectangle dragRect;

		/// <summary>
		/// Maps each item to an ArrayList of the video tip controls created for it, so
		/// CloseSmartTip can close them all when the item leaves.
		/// </summary>
		protected Hashtable videoTips = new Hashtable();
		private ContextMenu cm;
		protected Point restartHover;
		#endregion

        protected SysImageListProvider lilp = new SysImageListProvider(SysImageListSize.extraLargeIcons);
		protected LocalFileImageProvider lfip = new LocalFileImageProvider();

		#region Drag/Drop handling

		protected System.Drawing.Image arrowImage;
		private System.Windows.Forms.Timer dragTimer;
		/// <summary>
		/// Gap index where a drop will land; -1 means no drag is over the control and no red insert
		/// line is drawn.
		/// </summary>
		protected int insertIndex = -1;

		public delegate void DragRemoveRangeDelegate(int start, int count);
		private event DragRemoveRangeDelegate dragRemove;
		public event DragRemoveRangeDelegate OnDragRemove
		{
			// Event accessors combine delegates by hand, so subscribers get the same add/remove
			// behaviour as a field-like event.
			add { dragRemove = (DragRemoveRangeDelegate)Delegate.Combine(dragRemove, value); }
			remove { dragRemove = (DragRemoveRangeDelegate)Delegate.Remove(dragRemove, value); }
		}

		public delegate void DragInsertRangeDelegate(int pos, string[] files);
		private event DragInsertRangeDelegate dragInsert;
		public event DragInsertRangeDelegate OnDragInsert
		{
			add { dragInsert = (DragInsertRangeDelegate)Delegate.Combine(dragInsert, value); }
			remove { dragInsert = (DragInsertRangeDelegate)Delegate.Remove(dragInsert, value); }
		}
		
		public delegate void DragInsertExistingRangeDelegate(int pos, GTimeLineItem[] droppedItems);
		private event DragInsertExistingRangeDelegate dragInsertExisting;
		public event DragInsertExistingRangeDelegate OnDragInsertExistingItems
		{
			add { dragInsertExisting = (DragInsertExistingRangeDelegate)Delegate.Combine(dragInsertExisting, value); }
			remove { dragInsertExisting = (DragInsertExistingRangeDelegate)Delegate.Remove(dragInsertExisting, value); }
		}

		public delegate void PreviewShouldSeekToDelegate(int pos, GTimeLineItem item);
		public event PreviewShouldSeekToDelegate OnPreviewShouldSeekTo;

        public delegate void NewTitleCloneRequested(int pos, Grouper.GroovieLib.GroovieMediaTitleClip cloneMySettings);
        public event NewTitleCloneRequested OnNewTitleCloneRequested;

        /// <summary>
        /// Raises the clone request only when someone is subscribed, so calling it with no handlers
        /// does nothing.
        /// </summary>
        public void RaiseNewTitleCloneRequested(int pos, Grouper.GroovieLib.GroovieMediaTitleClip cloneMySettings)
        {
            if (OnNewTitleCloneRequested != null)
                OnNewTitleCloneRequested(pos, cloneMySettings);
        }

		#endregion
        
        protected override void OnDoubleClick(EventArgs e)
        {
            // A double-click carries no coordinates, so the current screen position is converted
            // to client space instead.
            Point pos = Control.MousePosition;
            Point pt = this.PointToClient(pos);
            if (workingArea.Contains(pt))
            {
                // determine where this click landed
                WhereResults ww = this.Where(pt.X, pt.Y);
                if ((ww.flags & WhereFlags.Item) != 0)
                {
                    // Only title clips react to a double-click; double-clicking other clip types
                    // or empty space does nothing.
                    GTimeLineItem gtei = (items[ww.itemIndex] as GTimeLineItem);
                    if (gtei.Clip is Grouper.GroovieLib.GroovieMediaTitleClip)
                    {
                        gtei.EditTitle();
                    }
                }
            }
        }

		protected override void Dispose(bool disposing)
		{
			// components owns the two timers created in InitializeComponent, so disposing it stops
			// and frees them.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public void AddItem(GTimeLineItem item)
		{
			// Each added item is wired to item_OnItemChanged and given icon and thumbnail indexes
			// before it joins the list. Remove and RemoveAllFireNoEvents undo the wiring.
			item.OnItemChanged += new GTimeLineItem.OnItemChangedDelegate(item_OnItemChanged);

			item.IconIndex = lilp.IconIndex(item.LocalFile);
			// The thumbnail may be produced later; lfip_OnImageReady updates ThumbnailIndex when
			// it arrives.
			item.ThumbnailIndex = lfip.Add(item.LocalFile, item);
			item.Timeline = this;
			items.Add(item);

            Invalidate();
			UpdateLayout();
		}

		public void InsertItem(int pos, GTimeLineItem item)
		{
			item.OnItemChanged += new GTimeLineItem.OnItemChangedDelegate(item_OnItemChanged);

			item.IconIndex = lilp.IconIndex(item.LocalFile);
			item.ThumbnailIndex = lfip.Add(item.LocalFile, item);
			item.Timeline = this;
			items.Insert(pos, item);

			Invalidate();
			UpdateLayout();
		}

		/// <summary>
		/// Prepares every item as AddItem does, then inserts the whole batch at pos with one list
		/// operation and one layout pass.
		/// </summary>
		public void InsertRange(int pos, GTimeLineItem[] items)
		{
    		ArrayList newItems = new ArrayList();
			foreach (GTimeLineItem gtlc in items)
			{
				gtlc.OnItemChanged += new GTimeLineItem.OnItemChangedDelegate(item_OnItemChanged);

				gtlc.IconIndex = lilp.IconIndex(gtlc.LocalFile);
				gtlc.ThumbnailIndex = lfip.Add(gtlc.LocalFile, gtlc);
				gtlc.Timeline = this;
				newItems.Add(gtlc);
			}
			this.items.InsertRange(pos, newItems);

			UpdateLayout();
		}

		public void SelectAll()
		{
			foreach (GTimeLineItem item in items)
				item.Selected = true;
			Invalidate();
		}

		public void ClearSelections()
		{
			foreach (GTimeLineItem item in items)
				item.Selected = false;
			Invalidate();
		}

		private void lfip_OnImageReady(int index, object key)
		{
			// Image-ready callbacks can arrive on another thread. They are re-posted to the UI
			// thread with BeginInvoke before touching items or painting.
			if (InvokeRequired)
			{
				LocalFileImageProvider.ImageReadyDelegate iid = new LocalFileImageProvider.ImageReadyDelegate(this.lfip_OnImageReady);
				this.BeginInvoke(iid, new object[] { index, key });
				return;
			}

			GTimeLineItem gtei = key as GTimeLineItem;
			// An item removed while its thumbnail was loading is ignored; otherwise only that tile
			// is repainted.
			if (items.Contains(gtei))
			{
				gtei.ThumbnailIndex = index;
				Invalidate(GetItemRect(items.IndexOf(gtei)));
			}
		}

		#region Property Accessors
		public GScroll HScrollBar
		{
			get { return hscrollbar; }
			set
			{
				hscrollbar = value;
				if (hscrollbar != null)
				{
					hscrollbar.valueChanged += new GScroll.OnValueChanged(OnScrollBarValueChanged);
					UpdateLayout();
				}
			}
		}

		public ArrayList Items { get { return this.items; } }

		protected int ScrollValue
		{
			get
			{
				// Returns 0 when the scrollbar is missing, disabled or hidden, so tiles are laid
				// out from the left edge.
				return (hscrollbar != null && hscrollbar.Enabled && hscrollbar.Visible) ? hscrollbar.Value : 0;
			}
		}

		public System.Drawing.Brush DragSelectionBrush
		{
			get
			{
				if (dragSelectionBrush == null)
					dragSelectionBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(64, UIPalette.Singleton.kSELECTION_COLOR));
				return dragSelectionBrush;
			}
		}

		public System.Drawing.Pen DragSelectionPen
		{
			get
			{
				if (dragSelectionPen == null)
					dragSelectionPen = new System.Drawing.Pen(UIPalette.Singleton.kSELECTION_COLOR, 1);
				return dragSelectionPen;
			}
		}

		#endregion
		#endregion

		#region Events
		protected override void OnSizeChanged(EventArgs e)
		{
			// Layout is skipped until the window handle exists, avoiding work during designer or
			// constructor sizing.
			if (this.Created)
			{
				UpdateLayout();
				Invalidate();
			}
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Left empty because OnPaint fills the clip rectangle itself; painting the background here
		/// as well would paint it twice.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// do nothing.
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Paint requests with an empty clip area are ignored.
			if (e.ClipRectangle.Width <= 0 || e.ClipRectangle.Height <= 0)
				return;

			using (SolidBrush fb = new SolidBrush(BackColor))
			{
				e.Graphics.SmoothingMode = SmoothingMode.None;
				e.Graphics.CompositingMode = CompositingMode.SourceCopy;
				e.Graphics.PixelOffsetMode = PixelOffsetMode.None;
				e.Graphics.FillRectangle(fb, e.ClipRectangle);
			}

			// Only tiles whose rectangle meets the clip are drawn, so partial invalidations such
			// as one thumbnail update stay cheap.
			for (int i = 0; i < items.Count; i++)
			{
				Rectangle r = GetItemRect(i);
				if (r.IsEmpty || !UIUtility.Singleton.Intersects(r, e.ClipRectangle))
					continue;

				GTimeLineItem gtlc = items[i] as GTimeLineItem;
				RenderItem(gtlc, e.Graphics, r);

				// Every tile except the last gets an arrow drawn from its right edge, vertically
				// centred, pointing into the gap toward the next tile.
				if (i < items.Count - 1)
				{
					e.Graphics.CompositingMode = CompositingMode.SourceOver;
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
					e.Graphics.DrawImage(arrowImage, r.Right, r.Top + r.Height / 2 - arrowImage.Height / 2);
				}
			}

			if (insertIndex != -1)
			{
				// The insert marker is a 2-pixel red vertical line at the middle of the gap chosen
				// during drag-over.
				int x = GetInsertX(insertIndex);

				e.Graphics.SmoothingMode = SmoothingMode.None;
				e.Graphics.CompositingMode = CompositingMode.SourceCopy;
				e.Graphics.PixelOffsetMode = PixelOffsetMode.None;
				using (System.Drawing.Pen tx = new System.Drawing.Pen(Color.Red, 2))
				{
					e.Graphics.DrawLine(tx, x, workingArea.Top, x, workingArea.Height);
				}
			}
			// Render the dragSelect
			if (state == States.DragSelecting && !dragRect.IsEmpty)
			{
				// dragRect is kept in content coordinates so the selection stays attached to the
				// tiles while the strip scrolls during a drag-select.
				Rectangle r = new Rectangle(dragRect.X - this.ScrollValue, dragRect.Y, dragRect.Width, dragRect.Height);

				// A band one pixel thin or less would vanish if filled, so it is drawn as a single
				// guide line instead. A 1x1 band is drawn horizontally.
				if (r.Width <= 1 || r.Height <= 1)
				{
					e.Graphics.SmoothingMode = SmoothingMode.None;
					e.Graphics.CompositingMode = CompositingMode.SourceOver;
					// vertical line, straight guide
					if (r.Width <= 1)
					{
						e.Graphics.DrawLine(DragSelectionPen, r.X, r.Y, r.X, r.Bottom);
						return;
					}
					// horizontal line, straight guide
					// NOTE: Because else we'll never render a degenerate width=1,height=1 rect
					e.Graphics.DrawLine(DragSelectionPen, r.X, r.Y, r.Right, r.Y);
					return;
				}
				e.Graphics.SmoothingMode = SmoothingMode.None;
				e.Graphics.CompositingMode = CompositingMode.SourceOver;
				// Fill and outline are sized Width-1 and Height-1 so the outline's right and
				// bottom pixels stay inside r.
				e.Graphics.FillRectangle(this.DragSelectionBrush, r.X, r.Y, r.Width - 1, r.Height - 1);
				if (r.Width >= 2 && r.Height >= 2)
				{
					e.Graphics.CompositingMode = CompositingMode.SourceCopy;
					e.Graphics.DrawRectangle(this.DragSelectionPen, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
			}
		}

		public void RenderItem(GTimeLineItem item, Graphics g, Rectangle r)
		{
			using (GraphicsPath path = UIUtility.Singleton.GetRoundedRect(r, 6))
			{
				// DragSelected shows tiles that a rubber band in progress would select, before
				// PromoteDragSelections makes them real.
				bool sel = item.Selected || item.DragSelected;
				using (SolidBrush fb = new SolidBrush(sel ? UIPalette.Singleton.kSELECTION_COLOR : Color.White))
				{
					g.SmoothingMode = SmoothingMode.HighQuality;
					g.CompositingMode = CompositingMode.SourceOver;
					g.FillPath(fb, path);
				}
			}
			
			Rectangle ri = Rectangle.Inflate(r, -kIMAGE_INSET, -kIMAGE_INSET);
			// A loaded thumbnail is preferred; the system file icon is used only when no thumbnail
			// index exists, and neither is drawn when both are -1.
			if (item.ThumbnailIndex != -1)
				lfip.DrawImage(ri, item.ThumbnailIndex, g, StringAlignment.Center, false, item.Clip.RotationsApplied, (uint)0);
			else  if (item.IconIndex != -1)
				lilp.DrawImage(ri, item.IconIndex, g, StringAlignment.Center, false, item.Clip.RotationsApplied, (uint)0);

			
			{ // Render the little media type symbol:
				Image typeIcon = null;
				// The badge depends on clip type first: a title clip gets the title badge even if
				// its file would also match the image or video test.
				if (item.Clip.IsTitleClip)
					typeIcon = titleIcon;
				else if (Grouper.Sharing.Utils.ThumbnailCreator.IsImageFile(item.LocalFile))
					typeIcon = imageIcon;
				else if (Grouper.Sharing.Utils.ThumbnailCreator.IsVideoFile(item.LocalFile))
					typeIcon = videoIcon;
                
				if (typeIcon != null)
				{
					g.CompositingMode = CompositingMode.SourceOver;
					g.SmoothingMode = SmoothingMode.HighQuality;
					// The badge sits in the bottom-left corner of the inset image area.
					g.DrawImage(typeIcon, ri.X, ri.Bottom - typeIcon.Height);
				}
			}
		}

		/// <summary>
		/// Maps a client point to an item or a gap. Take itemWidth 64, gap 4 and no scroll: tile 1
		/// spans x 72..135 and its gap strip spans 68..71. x=70 gives Insert with insertIndex 1.
		/// x=100 hits tile 1 left of its midpoint 104, so insertIndex is 1. x=110 gives insertIndex
		/// 2. A point right of every tile returns insertIndex Count.
		/// </summary>
		protected WhereResults Where(int x, int y)
		{
			WhereResults ww = new WhereResults();
			if (!this.ClientRectangle.Contains(x, y))
				return ww;

			for (int i = 0; i < items.Count; i++)
			{
				Rectangle r = GetItemRect(i);
				// The strip just left of each tile counts as a gap, so dropping there inserts
				// before the tile.
				Rectangle tr = new Rectangle(r.X - kTRAN_WIDTH, r.Y, kTRAN_WIDTH, r.Height);
				if (tr.Contains(x, y))
				{
					ww.flags = WhereFlags.Insert;
					ww.insertIndex = i;
					return ww;
				}
				if (r.Contains(x, y))
				{
					ww.flags = WhereFlags.Item | WhereFlags.Insert;
					ww.insertIndex = ww.itemIndex = i;
					// The right half of a tile inserts after it, the left half before it.
					if (x > r.X + r.Width / 2)
						ww.insertIndex++;
					return ww;
				}
			}

			ww.insertIndex = items.Count;
			ww.flags = WhereFlags.Insert;
			return ww;
		}

		protected Rectangle GetItemRect(int index)
		{
			if (index < 0 || index >= items.Count)
				return Rectangle.Empty;

			// Tile i starts at gap + i*(width+gap) minus the scroll offset, e.g. 4 + 2*68 - 0 =
			// 140 for index 2.
			int x = kTRAN_WIDTH + index * (itemWidth + kTRAN_WIDTH) - ScrollValue;
			return new Rectangle(x, 0, itemWidth, itemHeight);
		}

		protected int GetInsertX(int index)
		{
			// Centre of the gap before tile index, e.g. 2 + 1*68 = 70 for index 1. index Count
			// yields the gap after the last tile.
			int x = kTRAN_WIDTH / 2 + index * (itemWidth + kTRAN_WIDTH) - ScrollValue;
			return x;
		}

		/// <summary>
		/// Same geometry as GetItemRect without the scroll offset, i.e. in the content coordinates
		/// used by dragRect.
		/// </summary>
		protected Rectangle GetItemRectVirtual(int index)
		{
			if (index < 0 || index >= items.Count)
				return Rectangle.Empty;

			int x = kTRAN_WIDTH + index * (itemWidth + kTRAN_WIDTH);
			return new Rectangle(x, 0, itemWidth, itemHeight);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Searches outward from index, testing one step below and then one step above at each
		/// distance, for the nearest selected item. Ties go to the lower index. It returns 0 when
		/// nothing else is selected, e.g. with item 3 selected and index 5, lo=4 and hi=6 fail and
		/// then lo=3 matches.
		/// </summary>
		protected int FindShiftPartner(int index)
		{
			int partner = -1;
			for (int lo = index - 1, hi = index + 1; (lo >= 0 || hi < items.Count) && partner == -1; lo--, hi++)
			{
				if (lo >= 0 && (items[lo] as GTimeLineItem).Selected)
					partner = lo;
				else if (hi < items.Count && (items[hi] as GTimeLineItem).Selected)
					partner = hi;
			}

			if (partner == -1)
				partner = 0;
			return partner;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			MouseMoveInternal(e);
			base.OnMouseMove(e);
		}

		protected void EndHold(bool clearSelections)
		{
            // Holding Shift or Control keeps an existing multi-selection; a plain click collapses
            // the selection to holdItem.
            const Keys kCLEAR_SELECTIONS = Keys.Shift | Keys.Control;
			if (clearSelections && (holdKeys & kCLEAR_SELECTIONS) == Keys.None)
			{
				ClearSelections();
				holdItem.Selected = true;
				Invalidate();
			}

			// Ending a hold also stops the drag-select autoscroll timer and returns to the idle
			// state.
			dragSelectTimer.Enabled = false;
			state = GTimeLine.States.None;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// A left release during a hold is a click; EndHold sets state to None, so the
			// right-click check below can then apply to other buttons.
			if (state == States.Holding && e.Button == MouseButtons.Left) EndHold(true);

			if (state == States.DragSelecting && e.Button == MouseButtons.Left)
			{
				// The timer is stopped before promoting, so no further autoscroll tick can change
				// DragSelected flags after the selection is committed.
				dragSelectTimer.Enabled = false;
				PromoteDragSelections();
				
				state = GTimeLine.States.None;
				Invalidate();
			}


			// The context menu opens only from the idle state; other releases pass to the base
			// handler.
			if (state == States.None && e.Button == MouseButtons.Right)
			{
				RunMainContextMenu(this, new Point(e.X, e.Y));
			}
			else
				base.OnMouseUp(e);
		}

		protected override void OnMouseHover(EventArgs e)
		{
			Point p = Control.MousePosition;

			// A tip is offered only when idle, no other smart tip is open and the mouse is not
			// captured, e.g. not mid-drag.
			if (state == States.None && !GSmartTip.SmartTipShown && !this.Capture)
			{
				Point curPt = this.PointToClient(p);

				if (workingArea.Contains(curPt))
				{
					WhereResults ww = this.Where(curPt.X, curPt.Y);
					if ((ww.flags & WhereFlags.Item) != 0)
					{
						Control c = null;

						GTimeLineItem gtlc = items[ww.itemIndex] as GTimeLineItem;
						if (gtlc.Clip.IsTitleClip)
							c = new GTimeLineSmartTip(gtlc);
						else if (Grouper.Sharing.Utils.ThumbnailCreator.IsImageFile(gtlc.LocalFile))
							c = new GTimeLineImageStartTip(gtlc);
						else if (Grouper.Sharing.Utils.ThumbnailCreator.IsVideoFile(gtlc.LocalFile))
						{
							// Video tips are recorded per item in videoTips so they can be closed
							// when the item is dropped or removed.
							c = new GTimeLineVideoTip(gtlc);
							(c as GTimeLineVideoTip).GSV.ShowInOut = true;
							ArrayList tipCollection = null;
							if (videoTips.ContainsKey(gtlc))
							{
								tipCollection = videoTips[gtlc] as ArrayList;
							}
							else
							{
								tipCollection = new ArrayList();
								videoTips.Add(gtlc, tipCollection);
							}
							tipCollection.Add(c);
						}
						ShowSmartTip(p, gtlc, c);
					}
				}
			}

			// The hover position is stored each time, whether or not a tip was shown.
			restartHover = p;
			base.OnMouseHover(e);
		}

        /// <summary>
        /// Builds a fresh menu in the shared cm instance on each call. It returns early unless both
        /// controls are shown and the timeline is idle. The point p is in this control's client
        /// coordinates and is checked against workingArea.
        /// </summary>
        public void RunMainContextMenu(Control c, Point p)
        {
            if (!this.Created || !this.Visible)
                return;

            if (!c.Created || !c.Visible)
                return;

            if (state != States.None)
                return;

            if (cm == null)
            {
                cm = new ContextMenu();
            }

            cm.MenuItems.Clear();
            
            if (workingArea.Contains(p))
            {
                WhereResults ww = this.Where(p.X, p.Y);
                // Clicking a tile shows the item's own commands; clicking empty space shows the
                // add-content commands.
                if ((ww.flags & WhereFlags.Item) != 0)
                {
                    GTimeLineItem gtlc = items[ww.itemIndex] as GTimeLineItem;
                    gtlc.AddContextMenuItems(cm);
                }
                else
                {
                    cm.MenuItems.Add(new GUIElement("New Title", new GUIElement.ClickDelegate(this.NewTitle)).GetMenuItem());
                    cm.MenuItems.Add(new GUIElement("Add Photo", new GUIElement.ClickDelegate(this.AddPhoto)).GetMenuItem());
                    cm.MenuItems.Add(new GUIElement("Add Video", new GUIElement.ClickDelegate(this.AddVideo)).GetMenuItem());
                }
                ArrayList selItems = this.GetSelectedItems();
                // Reordering commands appear only when two or more items are selected, since
                // reordering one item changes nothing.
                if (selItems.Count > 1)
                {
                    cm.MenuItems.Add("-");
                    cm.MenuItems.Add(new GUIElement("Shuffle", new GUIElement.ClickDelegate(this.Shuffle)).GetMenuItem());
                    cm.MenuItems.Add(new GUIElement("Arrange by date", new GUIElement.ClickDelegate(this.ArrangeByDate)).GetMenuItem());
                }

                // Any exception from showing the menu is swallowed and the menu is simply not
                // shown.
                try
                {
                    cm.Show(c, p);
                }
                catch
                {
                }
            }
        }

        public void AddPhoto(object sender, EventArgs e)
        {
            editor.addPhotoButton_Click(this, EventArgs.Empty);
        }

        public void AddVideo(object sender, EventArgs e)
        {
            editor.addVideoButton_Click(this, EventArgs.Empty);
        }

        public void NewTitle(object sender, EventArgs e)
        {
            this.editor.AddNewTitle();
        }

        protected void ShowSmartTip(Point p, GTimeLineItem item, Control c)
        {
            Form sheet = null;
            // The smart tip is attached to the top-level form when there is one, otherwise to no
            // form.
            if (this.TopLevelControl is System.Windows.Forms.Form)
                sheet = this.TopLevelControl as Form;
            GSmartTip.ShowSmartTip(p, c, true, sheet, null);
        }

        protected void PromoteDragSelections()
        {
            // Every item's Selected flag is overwritten by its DragSelected flag, so items outside
            // the final band become unselected.
            for (int i = 0; i < items.Count; i++)
            {
                GTimeLineItem gtlc = items[i] as GTimeLineItem;
                gtlc.Selected = gtlc.DragSelected;
                gtlc.DragSelected = false;
            }
        }

		#endregion

		#region Control Initialization
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.dragSelectTimer = new System.Windows.Forms.Timer(this.components);
            this.dragTimer = new System.Windows.Forms.Timer(this.components);
            // 
            // dragSelectTimer
            // 
            this.dragSelectTimer.Interval = 50;
            this.dragSelectTimer.Tick += new System.EventHandler(this.OnDragSelectTimerTick);
            // 
            // dragTimer
            // 
            this.dragTimer.Tick += new System.EventHandler(this.OnDragTimerTick);
            // 
            // GTimeLine
            // 
            this.Name = "GTimeLine";
            this.Size = new System.Drawing.Size(368, 80);

        }
        #endregion

        #region Scroll Bar Implementation

        private void OnScrollBarValueChanged(object sender, int newValue)
		{
			Invalidate();
			// Update paints right away so the tiles follow the scrollbar thumb while it is being
			// dragged.
			Update();
		}

		#endregion
			
		#region Helpers
		private void OnEndMouse()
		{
			Focus();
			return;
		}
		#endregion

		#region Auto-Select
		/// <summary>
		/// While rubber-band selecting with the mouse outside the control, each 50 ms tick scrolls
		/// by the overshoot distance. It then replays a mouse move so the band and DragSelected
		/// flags follow the new view.
		/// </summary>
		private void OnDragSelectTimerTick(object sender, EventArgs e)
		{
			if (state != States.DragSelecting)
				return;

			if (hscrollbar == null || !hscrollbar.Enabled)
				return;

			Point pt = this.PointToClient(Control.MousePosition);
			
			if (pt.X < 0)
			{
				// With the cursor 20 px left of the control (pt.X = -20) and value 100, the new
				// value is 80.
				hscrollbar.SetValue(hscrollbar.Value + pt.X);				
                Invalidate(true);
                MouseMoveInternal(new MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, pt.X, pt.Y, 0));
			}

			if (pt.X > this.ClientRectangle.Width)
			{
				// With a client width of 368 and pt.X 400, the value grows by 32.
				hscrollbar.SetValue(hscrollbar.Value + pt.X - this.ClientRectangle.Width);
				Invalidate(true);
                MouseMoveInternal(new MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, pt.X, pt.Y, 0));
			}
		}

		#endregion

		/// <summary>
		/// Asks Windows for one hover notification after kHOVER ms. TrackMouseEvent hover tracking
		/// ends after it fires, so it must be requested again for the next hover.
		/// </summary>
		protected void SetHoverTime()
		{
			W32.TRACKMOUSEEVENT tme = new W32.TRACKMOUSEEVENT();
			tme.size = Marshal.SizeOf(tme);
			tme.flags = W32.TME_HOVER;
			tme.handle = this.Handle;
			tme.hoverTime = kHOVER;
			W32.TrackMouseEvent(ref tme);
		}

		#region Drag/Drop Support

		protected override void OnDragEnter(DragEventArgs e)
		{
			// Restarting the autoscroll timer and clearing the old marker on each enter keeps one
			// drag from inheriting the last one's insert position.
			dragTimer.Interval = kDRAG_INTERVAL;
			dragTimer.Enabled = true;
			insertIndex = -1;
			this.Invalidate();
			// Only file drops are accepted on entry, and with the Link effect that StartDragDrop
			// also uses.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Link;
			else
				e.Effect = DragDropEffects.None;
			base.OnDragEnter(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			dragTimer.Enabled = false;
			insertIndex = -1;
			this.Invalidate();
			base.OnDragLeave(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			// Internal drags carry a string[] of paths, so they are accepted here as well as
			// Explorer file drops.
			if ((e.Data.GetDataPresent(DataFormats.FileDrop)) || (e.Data.GetDataPresent(typeof(string[]))))
			{
				Point pos = this.PointToClient(new Point(e.X, e.Y));
				// ok, let's find out which item we're over:
				WhereResults ww = Where(pos.X, pos.Y);

				// store it.
				if (ww.insertIndex != this.insertIndex)
				{
					this.insertIndex = ww.insertIndex;

					// if delegate set on preview, call it
					int seekIndex = (ww.flags & WhereFlags.Item) != 0 ? ww.itemIndex : Math.Min(ww.insertIndex, items.Count - 1);
					if (OnPreviewShouldSeekTo != null && seekIndex >= 0)
						OnPreviewShouldSeekTo(seekIndex, items[seekIndex] as GTimeLineItem);

					// repaint
					this.Invalidate();
				}
				e.Effect = DragDropEffects.Link;
			}
			else
				e.Effect = DragDropEffects.None;
			base.OnDragOver(e);
		}

		private void DropNewFiles(string[] files)
		{
			// The count before filtering is kept so the user is warned when any file was dropped
			// as unsupported, including when none survive.
			int preFilteredCount = files.Length;

			files = GetFilteredList(files);
			if (files == null || files.Length < preFilteredCount)
				EWM.MessageBox("Only picture and video files can be added to a Groovie.\n\nInvalid files will be ignored.", "File Type Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);

			// Files are inserted at the current insertIndex, which WndProc resets only after this
			// call returns.
			if (files != null && files.Length > 0 && dragInsert != null)
			{
				using (new GWaitContext(this, "Recreating Groovie, please wait."))
				{
					dragInsert(insertIndex, files);
				}
			}
		}

		private void DropExistingItems(int theInsertIndex, GTimeLineItem[] theDroppedItems)
		{
			// An insert is skipped when no target gap is known; the index is clamped to at least 0
			// before subscribers see it.
			if (theInsertIndex != -1 && theDroppedItems != null && dragInsertExisting != null)
			{
				using (new GWaitContext(this, "Recreating groovie, please wait."))
				{
					dragInsertExisting(Math.Max(0, theInsertIndex), theDroppedItems);
				}
			}
		}

		internal void InsertExistingItem(GTimeLineItem[] items, int insertIndex)
		{
			if (dragInsertExisting != null)
			{
				using(new GWaitContext(this, "Recreating groovie, please wait."))
				{
					dragInsertExisting(insertIndex, items);
				}
			}
		}

		internal ArrayList GetSelectedItems()
		{
			ArrayList ai = new ArrayList();
			foreach (GTimeLineItem gi in items)
			{
				if (gi.Selected)
				{
					ai.Add(gi);
				}
			}
			return ai;
		}

		internal ArrayList GetSelectedIndexes()
		{
			ArrayList ai = new ArrayList();
			for(int i=0; i<items.Count; i++)
			{
				if(((GTimeLineItem)items[i]).Selected)
				{
					ai.Add(i);
				}
			}
			return ai;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			// Fields from a previous drop are cleared so WndProc acts only on this drop's data.
			droppedItems = null;
			droppedFiles = null;

			dragTimer.Enabled = false;
			// Internal drags are tested first: StartDragDrop supplies both an item array and a
			// path array, and the item array means a move, not a new-file insert.
			if (e.Data.GetDataPresent(typeof(GTimeLineItem[])))
			{
				droppedItems = (GTimeLineItem[])e.Data.GetData(typeof(GTimeLineItem[]));
				foreach(GTimeLineItem gtlc in droppedItems)
				{
					CloseSmartTip(gtlc);
				}

				// Removing the dragged items shifts later positions, so each removed item that
				// stood before the target moves the target one left. Take items A B C D with A and
				// B dragged to gap 4: both count, insertIndex becomes 2, the end of the remaining
				// C D.
				int hits = 0;
				foreach(GTimeLineItem gtlc in droppedItems)
				{
					{
						int idx = items.IndexOf(gtlc);
                        
						items.Remove(gtlc);
                        
						if (dragRemove != null)
							dragRemove(idx, 1);
                        
						if (idx < insertIndex)
							hits++;
					}
				}
				insertIndex -= hits;
			}
			else if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
			}
			else if (e.Data.GetDataPresent(typeof(string[])))
			{
				droppedFiles = (string[])e.Data.GetData(typeof(string[]));
			}


			// The message id is registered once, on the first drop; uint.MaxValue marks it as not
			// yet registered.
			if (kDO_DROP == uint.MaxValue)
			{
				kDO_DROP = W32.RegisterWindowMessage(kDoDropMessage);
			}
			// The insertion is deferred by posting a message, so the work and any dialogs run
			// after the drag-drop call has returned.
			W32.PostMessage(this.Handle, (int)kDO_DROP, 0, 0);
		}

		private const string kDoDropMessage = "70460FBA-C60F-46f4-BA12-5775E3DF4832";
		private uint kDO_DROP = uint.MaxValue;
		protected GTimeLineItem[] droppedItems = null;
		protected string[] droppedFiles = null;

		protected override void WndProc(ref Message m)
		{
			// The posted drop message runs the stored drop, then clears insertIndex to -1 so the
			// red marker disappears.
			if (kDO_DROP != uint.MaxValue && m.Msg == kDO_DROP)
			{
				editor.Activate();

				if (droppedFiles != null)
					DropNewFiles(droppedFiles);

				if (droppedItems != null)
					DropExistingItems(insertIndex, droppedItems);

				insertIndex = -1;
				Invalidate();
				return;
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// Keeps only paths recognised as image or video files and returns null, not an empty
		/// array, when none qualify. Callers test for null.
		/// </summary>
		public static string[] GetFilteredList(string[] files)
		{
			ArrayList l = new ArrayList();
			foreach(string s in files)
			{
				if (ThumbnailCreator.IsImageFile(s) || ThumbnailCreator.IsVideoFile(s))
					l.Add(s);
			}

			if (l.Count == 0)
				return null;

			string[] result = new string[l.Count];
			l.CopyTo(result);
			return result;
		}

		protected void StartDragDrop()
		{
			// Selected items are sent both as an item array for internal moves and as their file
			// paths.
			ArrayList sak = this.GetSelectedItems();

			ArrayList sami = new ArrayList();
			foreach (GTimeLineItem gtlc in sak)
				sami.Add(gtlc.LocalFile);

			DataObject dao = new DataObject();
			dao.SetData(sak.ToArray(typeof(GTimeLineItem)) as GTimeLineItem[]);
			dao.SetData(sami.ToArray(typeof(string)) as string[]);

			this.DoDragDrop(dao, DragDropEffects.Link);
		}
		#endregion
				
		protected void CloseSmartTip(GTimeLineItem i)
		{
			// Removal notice is fired on the item, then every video tip recorded for it is closed
			// and its entry dropped.
			i.FireRemoved();
			if (videoTips[i] != null)
			{
				ArrayList tipCollection = videoTips[i] as ArrayList;
				foreach (Control c in tipCollection)
				{
					GSmartTip.CloseSmartTip(c);
				}
				videoTips.Remove(i);
			}
		}

		public void Remove(GTimeLineItem item)
		{
			// The index is read before removal so dragRemove reports where the item used to be.
			int i = items.IndexOf(item);
			items.Remove(item);
			CloseSmartTip(item);
			item.Timeline = null;
			item.OnItemChanged -= new GTimeLineItem.OnItemChangedDelegate(item_OnItemChanged);

			Invalidate();
			UpdateLayout();

			if (dragRemove != null)
				dragRemove(i, 1);
		}

		public void Replace(ArrayList replaceThese, ArrayList withThese)
		{
			int idx = 0;
			if(replaceThese.Count>0)
			{
				// The new items go where the first listed old item stood. GetSelectedItems lists
				// in display order, so for Shuffle and ArrangeByDate that is the lowest selected
				// index.
				idx = items.IndexOf(replaceThese[0]);
				foreach(GTimeLineItem gi in replaceThese)
				{
					int i = items.IndexOf(gi);
					items.Remove(gi);

					// A dragRemove is raised for each removed item with its index at that moment,
					// after earlier removals.
					if(dragRemove != null)
						dragRemove(i, 1);
				}
			}
			GTimeLineItem[] gis = withThese.ToArray(typeof(GTimeLineItem)) as GTimeLineItem[];
			DropExistingItems(idx, gis);
		}
		private void SelectIndexes(ArrayList indexesToSelect, bool deselectOthers)
		{
			// Items whose index is in the list are selected; the others are cleared only when
			// deselectOthers is true.
			for(int i = 0;i<items.Count; i++)
			{
				GTimeLineItem gi = (GTimeLineItem)items[i];
				if(indexesToSelect.Contains(i)) gi.Selected = true;
				else if (deselectOthers) gi.Selected = false;
			}
			Invalidate();
			this.state = States.Holding;
		}

		/// <summary>
		/// Unlike Remove, this detaches and clears every item without raising dragRemove.
		/// </summary>
		public void RemoveAllFireNoEvents()
		{
			foreach(GTimeLineItem i in items)
			{
				CloseSmartTip(i);
				i.Timeline = null;
				i.OnItemChanged -= new GTimeLineItem.OnItemChangedDelegate(item_OnItemChanged);
			}
			items.Clear();
			this.Invalidate();
			this.UpdateLayout();

		}

		// autoscroll
		private void OnDragTimerTick(object sender, EventArgs e)
		{
			// While a drag is over the working area, each tick within the threshold of an edge
			// scrolls by SmallChange toward that edge.
			Point pos = this.PointToClient(Control.MousePosition);
			if (this.hscrollbar != null && this.hscrollbar.Enabled)
			{
				if (this.workingArea.Contains(pos))
				{
					if (pos.X < kAUTO_SCROLL_THRESHOLD)
					{
						this.hscrollbar.Value -= this.hscrollbar.SmallChange;
					}
					else if (pos.X > this.workingArea.Right - kAUTO_SCROLL_THRESHOLD)
					{
						this.hscrollbar.Value += this.hscrollbar.SmallChange;
					}
				}
			}
		}
		public void Shuffle(object sender, EventArgs e)
		{
			// Indexes are captured before reordering so the same positions can be reselected after
			// Replace puts the new order back.
			ArrayList selected = GetSelectedIndexes();

			ArrayList items = GetSelectedItems();
			ArrayList shuffledItems = (ArrayList)items.Clone();
			
			ShuffleArrayList(shuffledItems);

			Replace(items, shuffledItems);

			SelectIndexes(selected, true);

		}
		public void ArrangeByDate(object sender, EventArgs e)
		{
			
			ArrayList selected = GetSelectedIndexes();
			ArrayList items    = GetSelectedItems();
			ArrayList sorted   = (ArrayList)items.Clone();

			// Order comes from CreationDateComparer, applied only to the selected items.
			sorted.Sort(new CreationDateComparer());


			Replace(items, sorted);

			SelectIndexes(selected, true);

		}
		/// <summary>
		/// Orders items by the last-write time of their clip files. Equal times fall back to a
		/// case-insensitive comparison of the file names.
		/// </summary>
		public class CreationDateComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				GTimeLineItem l = x as GTimeLineItem;
				GTimeLineItem r = y as GTimeLineItem;
                DateTime lt = System.IO.File.GetLastWriteTime(l.Clip.Filename);
                DateTime rt = System.IO.File.GetLastWriteTime(r.Clip.Filename);
				if (lt > rt)
					return 1;
				else if (lt == rt)
                    return string.Compare(System.IO.Path.GetFileName(l.Clip.Filename), System.IO.Path.GetFileName(r.Clip.Filename), true);
				else return -1;
			}
		}
		/// <summary>
		/// Reorders the list in place using a new Random instance for each call.
		/// </summary>
		private static void ShuffleArrayList(ArrayList arrayToShuffle)
		{
			Random random = new Random();
			for(int i=0;i<arrayToShuffle.Count;i++)
			{
				int index = random.Next(0, arrayToShuffle.Count-i);
				object swap;
				swap = arrayToShuffle[i];
				arrayToShuffle[i] = arrayToShuffle[index];
				arrayToShuffle[index] = swap;
			}
		}

		private void item_OnItemChanged(GTimeLineItem item)
		{
			// The icon is looked up again with the extra argument true, and the thumbnail provider
			// is asked to update for the item's current file.
			item.IconIndex = lilp.IconIndex(item.LocalFile, true);
			this.lfip.Update(item.LocalFile, item);
			
			Invalidate();
			UpdateLayout();
		}

	}
}
