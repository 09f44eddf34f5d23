/*
 * Draws and drives the whole list by itself. Items come from GItemCollection, and
 * UpdateLayoutAndScroll rebuilds displayList, the items with Visible set in collection order, and
 * also decides the scroll bars. Painting, hit testing, keyboard moves and range selection all work
 * on positions in displayList, which GetItemRectAt maps to rows or tiles. Changes from items and
 * columns come back through ItemsChanged, ItemChanged, ItemSelectionChanged and ColumnsChanged.
 * While an update context is open, layout, sorting, item painting and selection events wait, and
 * run when the last context is disposed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The list of the program: items with sub items shown as rows under column headers
	/// (Details) or as tiles of pictures (Thumbnail, Tile). It sorts by a column, selects (one,
	/// several, by range), checks, scrolls, edits a cell through a control the caller gives, shows
	/// tooltips and a context menu the caller fills, and starts drags.
	/// </summary>
	public class GList : UIBaseControl
	{
		#region Types
		public enum ViewModes
		{
			Details,
			Thumbnail,
			Tile
		}

		public enum GridStyles
		{
			None,
			Vertical,
			Horizontal,
			Both
		}

		public enum ScrollBarFlags
		{
			None,
			VerticalScroll,
			HorizontalScroll,
			Both
		}

		public enum SortDirections
		{
			None,
			Up,
			Down
		}

		public delegate void GList_SelectionChangedDelegate();
		public delegate void GList_ActivationDelegate();
		public delegate void GList_CheckChangedDelegate();
		public delegate void GList_AddContextMenuItems(ContextMenu m);
		public delegate void GList_ViewModeChanged(ViewModes m);
		public delegate BriraRex.Forms.ToolTipInfo GList_ToolTipDelegate(int item, int column);
		public delegate void GList_AfterPaintThumbnail(GList list, int itemIndex, PaintEventArgs e, Rectangle r);
		public delegate void GList_ItemFirstPaint(GItem gitem, ViewModes mode);
		public delegate void GList_ThumbnailSubImageClicked(int item, int subImageIndex);
		public delegate object GList_DragDropStart();
		public delegate void GList_ColumnClicked(int itemIndex, int columnIndex, int subItemIndex);
		public delegate void GList_AbortEdit(Control c);

		/// <summary>
		/// Returned by GetUpdateContext and GetSortContext. Dispose clears list after its first
		/// run, so disposing twice ends the update or sort pause only once.
		/// </summary>
		private class UpdateContext : IDisposable
		{
			private GList list;
			private bool sortOnly;
			public UpdateContext(GList list, bool sortOnly)
			{
				this.list = list;
				this.sortOnly = sortOnly;
			}
			public void Dispose()
			{
				if (list == null)
					return;
				if (sortOnly)
					list.EndSortPause();
				else
					list.EndUpdate();
				list = null;
			}
		}

		/// <summary>
		/// Wraps CompareItems for GItemCollection.Sort and negates the result for Down; equal items
		/// still compare as 0, so they keep their order in both directions.
		/// </summary>
		private class ItemComparer : IComparer
		{
			private GList list;
			public ItemComparer(GList list)
			{
				this.list = list;
			}
			public int Compare(object x, object y)
			{
				int r = list.CompareItems((GItem)x, (GItem)y);
				return list.sortDirection == SortDirections.Down ? -r : r;
			}
		}
		#endregion

		#region Events
		public event GList_SelectionChangedDelegate SelectionChanged;
		public event GList_ActivationDelegate ActivateItems;
		public event GList_CheckChangedDelegate CheckChanged;
		public event GList_AddContextMenuItems OnAddContextMenuItems;
		public event GList_ViewModeChanged OnViewModeChanged;
		public event GList_ToolTipDelegate ToolTipEvent;
		public event GList_AfterPaintThumbnail OnAfterPaintThumbnail;
		public event GList_ItemFirstPaint OnItemFirstPaint;
		public event GList_ThumbnailSubImageClicked OnThumbnailSubImageClicked;
		public event GList_DragDropStart OnDragDropStart;
		public event GList_ColumnClicked OnColumnClicked;
		public event GList_AbortEdit OnAbortEdit;
		#endregion

		#region Fields
		/// <summary>
		/// Left and right inset of a thumbnail tile.
		/// </summary>
		public int kTINSET_LR = 6;
		protected const int kTINSET_TB = 4;
		/// <summary>
		/// Side of a drawn check box; HitCheckBox accepts clicks up to 2 pixels outside it on each
		/// side, in rows and in tiles.
		/// </summary>
		protected const int kCHECK = 13;
		/// <summary>
		/// Side of the small images along the bottom of a thumbnail picture; image n (1 and up)
		/// starts (n-1)*18 pixels right of the picture's left edge.
		/// </summary>
		protected const int kSUBIMAGE = 16;
		/// <summary>
		/// Distance in pixels from a column's right edge within which the header shows the split
		/// cursor and a press starts a resize.
		/// </summary>
		protected const int kRESIZE_GRIP = 4;

		protected GItemCollection items;
		protected GColumnCollection columns;
		protected GImageProviderCollection thumbnailModeImageProviders = new GImageProviderCollection();
		protected GImageProviderCollection detailsModeImageProviders = new GImageProviderCollection();
		protected GListAppearance appearance = new GListAppearance();

		protected ViewModes viewMode = ViewModes.Details;
		protected GridStyles gridStyle = GridStyles.None;
		protected ScrollBarFlags scrollBarFlag = ScrollBarFlags.VerticalScroll;
		protected SortDirections sortDirection = SortDirections.None;
		/// <summary>
		/// -1 means no column; CompareItems then reads column 0, but Sort only sorts when a column
		/// or a custom comparer is set.
		/// </summary>
		protected int sortColumn = -1;
		protected int imageSize = 75;
		protected int itemHeight = 18;
		protected int headerHeight = 18;
		protected bool multiSelect = true;
		protected bool keepOne = false;
		protected bool showColumnHeaders = true;
		protected bool allowColumnReorder = false;
		protected bool gallery = false;
		protected bool largeDetails = false;
		protected bool enableInsertCursor = false;
		protected int insertCursorId = -1;
		protected bool showSelection = true;
		protected bool drawSubItemImageMoreDetails = true;
		protected bool comboSelect = false;
		protected bool allowContextMenu = true;
		protected bool allowViewMenu = true;
		protected GICompare customComparer;
		protected GIDrawSubItems subItemRenderer;

		protected VScrollBar vScroll;
		protected HScrollBar hScroll;
		/// <summary>
		/// The shown items in collection order, rebuilt only by UpdateLayoutAndScroll, so it can
		/// lag behind items while an update context is open.
		/// </summary>
		protected ArrayList displayList = new ArrayList();
		/// <summary>
		/// Item that gets the focus rectangle and the starting point for arrow keys.
		/// </summary>
		protected GItem focusItem;
		/// <summary>
		/// Start of a Shift range: plain and Ctrl clicks set it, Shift clicks leave it, so
		/// successive Shift clicks pivot on the same item.
		/// </summary>
		protected GItem anchorItem;
		/// <summary>
		/// updateCount counts open update contexts and sortPause counts open sort pauses; needSort
		/// and selectionDirty remember a sort or a selection event held back meanwhile.
		/// </summary>
		protected int updateCount = 0;
		protected int sortPause = 0;
		protected bool needSort = false;
		protected bool selectionDirty = false;

		/// <summary>
		/// The control given to BeginEdit and the cell it covers; editItem indexes items and is -1
		/// when no edit is running.
		/// </summary>
		protected Control editControl;
		protected int editItem = -1;
		protected int editSubItem = -1;

		/// <summary>
		/// Per-gesture mouse state: press point and item for drag and click checks, the header
		/// column being resized or pressed (-1 for none), and the cell whose tooltip is pending or
		/// shown.
		/// </summary>
		private Point mouseDownPoint = Point.Empty;
		private GItem mouseDownItem;
		private int resizingColumn = -1;
		private int draggingColumn = -1;
		private int tipItem = -1;
		private int tipColumn = -1;
		#endregion

		public GList()
		{
			// UserPaint with double buffering and AllPaintingInWmPaint lets OnPaint draw
			// everything, background included, in one pass; Selectable lets the list take focus
			// for its key handling.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.StandardDoubleClick, true);

			items = new GItemCollection(this);
			columns = new GColumnCollection(this);
			thumbnailModeImageProviders.Owner = this;
			detailsModeImageProviders.Owner = this;

			// Both bars are docked child controls that start hidden; UpdateLayoutAndScroll shows
			// them and sets their ranges, and any value change aborts an edit and repaints.
			vScroll = new VScrollBar();
			vScroll.Dock = DockStyle.Right;
			vScroll.Visible = false;
			vScroll.ValueChanged += new EventHandler(OnScrolled);
			hScroll = new HScrollBar();
			hScroll.Dock = DockStyle.Bottom;
			hScroll.Visible = false;
			hScroll.ValueChanged += new EventHandler(OnScrolled);
			Controls.Add(vScroll);
			Controls.Add(hScroll);
			BackColor = Color.White;
		}

		#region Properties
		[Browsable(false)]
		public GItemCollection Items
		{
			get { return items; }
		}

		[Browsable(false)]
		public GColumnCollection Columns
		{
			get { return columns; }
		}

		[Browsable(false)]
		public GImageProviderCollection ThumbnailModeImageProviders
		{
			get { return thumbnailModeImageProviders; }
		}

		[Browsable(false)]
		public GImageProviderCollection DetailsModeImageProviders
		{
			get { return detailsModeImageProviders; }
		}

		[Browsable(false)]
		public GListAppearance Appearance
		{
			get { return appearance; }
		}

		[Category("Grouper")]
		public ViewModes ViewMode
		{
			get { return viewMode; }
			set
			{
				if (viewMode == value)
					return;
				// An open editor would sit over the wrong spot once the layout changes, so it is
				// aborted first.
				AbortEdit();
				viewMode = value;
				UpdateLayoutAndScroll();
				if (OnViewModeChanged != null)
					OnViewModeChanged(value);
			}
		}

		[Category("Grouper")]
		public GridStyles GridStyle
		{
			get { return gridStyle; }
			set { gridStyle = value; Invalidate(); }
		}

		[Category("Grouper")]
		public ScrollBarFlags ScrollBarFlag
		{
			get { return scrollBarFlag; }
			set { scrollBarFlag = value; UpdateLayoutAndScroll(); }
		}

		[Category("Grouper")]
		public SortDirections SortDirection
		{
			get { return sortDirection; }
			// Setting the direction or the column sorts at once unless an update context or sort
			// pause holds the sort back.
			set { sortDirection = value; RequestSort(); }
		}

		[Category("Grouper")]
		public int SortColumn
		{
			get { return sortColumn; }
			set { sortColumn = value; RequestSort(); }
		}

		/// <summary>
		/// Side of the picture of a thumbnail tile.
		/// </summary>
		[Category("Grouper")]
		public int ImageSize
		{
			get { return imageSize; }
			// Values below 8 become 8; tile sizes and scroll ranges follow at once.
			set { imageSize = Math.Max(8, value); UpdateLayoutAndScroll(); }
		}

		[Category("Grouper")]
		public int ItemHeight
		{
			get { return itemHeight; }
			set { itemHeight = Math.Max(4, value); UpdateLayoutAndScroll(); }
		}

		[Category("Grouper")]
		public int HeaderHeight
		{
			get { return headerHeight; }
			set { headerHeight = Math.Max(0, value); UpdateLayoutAndScroll(); }
		}

		[Category("Grouper")]
		public bool MultiSelect
		{
			get { return multiSelect; }
			set { multiSelect = value; }
		}

		/// <summary>
		/// A click on empty space does not clear the selection, so one item stays selected.
		/// </summary>
		[Category("Grouper")]
		public bool KeepOne
		{
			get { return keepOne; }
			set { keepOne = value; }
		}

		[Category("Grouper")]
		public bool ShowColumnHeaders
		{
			get { return showColumnHeaders; }
			set { showColumnHeaders = value; UpdateLayoutAndScroll(); }
		}

		[Category("Grouper")]
		public bool AllowColumnReorder
		{
			get { return allowColumnReorder; }
			set { allowColumnReorder = value; }
		}

		/// <summary>
		/// Thumbnails without captions.
		/// </summary>
		[Category("Grouper")]
		public bool Gallery
		{
			get { return gallery; }
			set { gallery = value; UpdateLayoutAndScroll(); }
		}

		/// <summary>
		/// Details rows draw the large (thumbnail-mode) images.
		/// </summary>
		[Category("Grouper")]
		public bool LargeDetails
		{
			get { return largeDetails; }
			set { largeDetails = value; Invalidate(); }
		}

		[Category("Grouper")]
		public bool EnableInsertCursor
		{
			get { return enableInsertCursor; }
			set { enableInsertCursor = value; Invalidate(); }
		}

		/// <summary>
		/// The item before which the insert cursor (a line) is drawn; -1 for none.
		/// </summary>
		[Category("Grouper")]
		public int InsertCursorId
		{
			get { return insertCursorId; }
			set { insertCursorId = value; Invalidate(); }
		}

		[Category("Grouper")]
		public bool ShowSelection
		{
			get { return showSelection; }
			set { showSelection = value; Invalidate(); }
		}

		/// <summary>
		/// Details cells draw all their images; otherwise only the first.
		/// </summary>
		[Category("Grouper")]
		public bool DrawSubItemImageMoreDetails
		{
			get { return drawSubItemImageMoreDetails; }
			set { drawSubItemImageMoreDetails = value; Invalidate(); }
		}

		/// <summary>
		/// Drop-down behaviour: the item under the mouse is selected as the mouse moves, and a
		/// click on an item activates it.
		/// </summary>
		[Category("Grouper")]
		public bool ComboSelect
		{
			get { return comboSelect; }
			set { comboSelect = value; }
		}

		[Category("Grouper")]
		public bool AllowContextMenu
		{
			get { return allowContextMenu; }
			set { allowContextMenu = value; }
		}

		[Category("Grouper")]
		public bool AllowViewMenu
		{
			get { return allowViewMenu; }
			set { allowViewMenu = value; }
		}

		[Browsable(false)]
		public GICompare CustomComparer
		{
			get { return customComparer; }
			set { customComparer = value; RequestSort(); }
		}

		[Browsable(false)]
		public GIDrawSubItems SubItemRenderer
		{
			get { return subItemRenderer; }
			set { subItemRenderer = value; Invalidate(); }
		}

		[Browsable(false)]
		public GItem FocusItem
		{
			get { return focusItem; }
		}

		/// <summary>
		/// The selected items, in list order.
		/// </summary>
		[Browsable(false)]
		public ArrayList SelectedItems
		{
			get
			{
				// Builds a new list by walking all items on each call, so even reading Count costs
				// a full pass.
				ArrayList a = new ArrayList();
				foreach (GItem i in items)
					if (i.Selected)
						a.Add(i);
				return a;
			}
		}

		[Browsable(false)]
		public ArrayList SelectedTags
		{
			get
			{
				ArrayList a = new ArrayList();
				foreach (GItem i in items)
					if (i.Selected)
						a.Add(i.Tag);
				return a;
			}
		}

		/// <summary>
		/// The tag of the first selected item, or null.
		/// </summary>
		[Browsable(false)]
		public object SelectedTag
		{
			get
			{
				foreach (GItem i in items)
					if (i.Selected)
						return i.Tag;
				return null;
			}
		}

		[Browsable(false)]
		public ArrayList Tags
		{
			get
			{
				ArrayList a = new ArrayList();
				foreach (GItem i in items)
					a.Add(i.Tag);
				return a;
			}
		}

		[Browsable(false)]
		public ArrayList CheckedItems
		{
			get
			{
				ArrayList a = new ArrayList();
				foreach (GItem i in items)
					if (i.Checked)
						a.Add(i);
				return a;
			}
		}

		[Browsable(false)]
		public ArrayList CheckedTags
		{
			get
			{
				ArrayList a = new ArrayList();
				foreach (GItem i in items)
					if (i.Checked)
						a.Add(i.Tag);
				return a;
			}
		}
		#endregion

		#region Items and tags
		public void Clear()
		{
			AbortEdit();
			focusItem = anchorItem = null;
			// Read before clearing, because the collection unselects items quietly; the event
			// fires only if something was selected.
			bool hadSelection = SelectedItems.Count > 0;
			items.Clear();
			if (hadSelection)
				FireSelectionChanged();
		}

		public GItem FindTag(object tag)
		{
			// Matches by reference or Equals, so of two equal tags (e.g. equal strings) the first
			// item in list order is found.
			foreach (GItem i in items)
				if (i.Tag == tag || (i.Tag != null && i.Tag.Equals(tag)))
					return i;
			return null;
		}

		public bool ContainsTag(object tag)
		{
			return FindTag(tag) != null;
		}

		public void RemoveTag(object tag)
		{
			GItem i = FindTag(tag);
			if (i == null)
				return;
			// Captured before removal, since the collection unselects removed items.
			bool wasSelected = i.Selected;
			// Focus and anchor are dropped so they never point at a detached item.
			if (i == focusItem)
				focusItem = null;
			if (i == anchorItem)
				anchorItem = null;
			items.Remove(i);
			if (wasSelected)
				FireSelectionChanged();
		}
		#endregion

		#region Selection
		/// <summary>
		/// Selects only the item at index and shows it.
		/// </summary>
		public void SelectItem(int index)
		{
			if (index < 0 || index >= items.Count)
				return;
			SelectItem(items[index]);
		}

		public void SelectItem(GItem item)
		{
			// Items of another list, or already removed (Owner not this list), are ignored.
			if (item == null || item.Owner != this)
				return;
			SetSelection(item);
			focusItem = anchorItem = item;
			MakeVisible(item);
			FireSelectionChanged();
		}

		/// <summary>
		/// When nothing is selected, selects the first shown item. Returns true only when it
		/// changed the selection (the selection handlers then run).
		/// </summary>
		public bool SelectOne()
		{
			// Uses displayList, so a hidden item is never picked; with nothing shown it returns
			// false.
			if (SelectedItems.Count > 0 || displayList.Count == 0)
				return false;
			SelectItem((GItem)displayList[0]);
			return true;
		}

		/// <summary>
		/// Selects only item; returns true when that changed the selection.
		/// </summary>
		public bool SelectOne(GItem item)
		{
			if (item == null || !items.Contains(item))
				return false;
			// Already the only selected item: nothing changes and no event is raised.
			if (item.Selected && SelectedItems.Count == 1)
				return false;
			SelectItem(item);
			return true;
		}

		/// <summary>
		/// The selected item when exactly one is selected, otherwise null.
		/// </summary>
		public GItem SingleSelectedItem()
		{
			GItem found = null;
			foreach (GItem i in items)
			{
				if (!i.Selected)
					continue;
				// A second selected item ends the search early with null.
				if (found != null)
					return null;
				found = i;
			}
			return found;
		}

		public void SelectAll()
		{
			// Only shown items are selected, and hidden items keep their state; in single-select
			// mode nothing happens.
			if (!multiSelect)
				return;
			bool changed = false;
			foreach (GItem i in displayList)
				if (!i.Selected)
				{
					i.SetSelected(true);
					changed = true;
				}
			Invalidate();
			if (changed)
				FireSelectionChanged();
		}

		public void ClearSelections()
		{
			bool changed = false;
			foreach (GItem i in items)
				if (i.Selected)
				{
					i.SetSelected(false);
					changed = true;
				}
			Invalidate();
			if (changed)
				FireSelectionChanged();
		}

		/// <summary>
		/// Selects exactly the items whose tags are in tags.
		/// </summary>
		public void SelectTags(ICollection tags)
		{
			// Tags are matched with ArrayList.Contains (Equals); SelectionChanged is raised
			// whether or not anything changed.
			ArrayList a = new ArrayList(tags);
			foreach (GItem i in items)
				i.SetSelected(a.Contains(i.Tag));
			Invalidate();
			FireSelectionChanged();
		}

		/// <summary>
		/// Moves the focus and the Shift anchor without touching the selection or raising an event.
		/// </summary>
		public void SetFocusedItem(GItem item)
		{
			focusItem = item;
			anchorItem = item;
			if (item != null)
				MakeVisible(item);
			Invalidate();
		}

		public void CheckAll()
		{
			// Checks are set quietly, so one CheckChanged is raised for the whole batch instead of
			// one per item.
			foreach (GItem i in items)
				i.SetCheckedQuiet(true);
			Invalidate();
			FireCheckChanged();
		}

		public void ClearChecks()
		{
			foreach (GItem i in items)
				i.SetCheckedQuiet(false);
			Invalidate();
			FireCheckChanged();
		}

		/// <summary>
		/// Quiet: callers raise SelectionChanged themselves.
		/// </summary>
		protected void SetSelection(GItem only)
		{
			foreach (GItem i in items)
				i.SetSelected(i == only);
			Invalidate();
		}

		protected void FireSelectionChanged()
		{
			// While updates are held the event is only noted; EndUpdate raises it once when the
			// last context closes.
			if (updateCount > 0)
			{
				selectionDirty = true;
				return;
			}
			if (SelectionChanged != null)
				SelectionChanged();
		}

		protected void FireCheckChanged()
		{
			if (CheckChanged != null)
				CheckChanged();
		}

		protected void FireActivate()
		{
			// Activation needs at least one selected item.
			if (ActivateItems != null && SelectedItems.Count > 0)
				ActivateItems();
		}

		/// <summary>
		/// Called by an item whose Selected was set by a caller.
		/// </summary>
		internal void ItemSelectionChanged(GItem item)
		{
			// In single-select mode, selecting one item through its Selected property unselects
			// all the others.
			if (item.Selected && !multiSelect)
				foreach (GItem i in items)
					if (i != item)
						i.SetSelected(false);
			Invalidate();
			FireSelectionChanged();
		}

		internal void ItemCheckChanged(GItem item)
		{
			Invalidate();
			FireCheckChanged();
		}
		#endregion

		#region Update, sort
		/// <summary>
		/// Holds back sorting, layout, painting and selection events until disposed.
		/// </summary>
		public IDisposable GetUpdateContext()
		{
			// Contexts nest; only disposing the last one runs the held-back work.
			updateCount++;
			return new UpdateContext(this, false);
		}

		/// <summary>
		/// With fSort false, sorting waits until the context is disposed.
		/// </summary>
		public IDisposable GetSortContext(bool fSort)
		{
			// Only fSort false takes a pause; with true nothing is held and disposing the context
			// runs EndUpdate.
			if (!fSort)
				sortPause++;
			return new UpdateContext(this, fSort ? false : true);
		}

		/// <summary>
		/// The sort runs before the layout so the layout sees final positions, and the held
		/// selection event fires only after displayList is current.
		/// </summary>
		private void EndUpdate()
		{
			if (updateCount > 0)
				updateCount--;
			if (updateCount > 0)
				return;
			if (needSort)
				Sort();
			UpdateLayoutAndScroll();
			if (selectionDirty)
			{
				selectionDirty = false;
				FireSelectionChanged();
			}
		}

		private void EndSortPause()
		{
			// When the last pause ends, a sort requested meanwhile runs, and that Sort also lays
			// out.
			if (sortPause > 0)
				sortPause--;
			if (sortPause == 0 && needSort)
				Sort();
		}

		/// <summary>
		/// Sort clears needSort, so a request made while held stays pending until EndUpdate or
		/// EndSortPause.
		/// </summary>
		protected void RequestSort()
		{
			needSort = true;
			if (updateCount == 0 && sortPause == 0)
				Sort();
		}

		/// <summary>
		/// Sorts the items by SortColumn in SortDirection (with CustomComparer when set).
		/// </summary>
		public void Sort()
		{
			// Without a direction, or without both a column and a comparer, the order stays as it
			// is, but the layout is still refreshed.
			needSort = false;
			if (sortDirection != SortDirections.None && (sortColumn >= 0 || customComparer != null))
				items.Sort(new ItemComparer(this));
			UpdateLayoutAndScroll();
		}

		/// <summary>
		/// Compares two items in ascending order of SortColumn: the custom comparer if any, else
		/// the sub item tags when both compare, else the texts ignoring case.
		/// </summary>
		protected internal int CompareItems(GItem a, GItem b)
		{
			// A sort column of -1 is read as column 0 here.
			int column = Math.Max(sortColumn, 0);
			if (customComparer != null)
				return customComparer.CompareGItems(this, a, b, column);
			object ta = a.SubItems[column].Tag;
			object tb = b.SubItems[column].Tag;
			// Tags are compared only when both have the same runtime type and the first is
			// IComparable; otherwise the texts decide. Example: int tags 9 and 10 sort 9, 10,
			// while as text "10" comes before "9".
			if (ta is IComparable && tb != null && ta.GetType() == tb.GetType())
				return ((IComparable)ta).CompareTo(tb);
			return String.Compare(a.SubItems[column].Text, b.SubItems[column].Text, true);
		}

		/// <summary>
		/// Called by the item collection after items were added or removed.
		/// </summary>
		internal void ItemsChanged(bool sort)
		{
			// A requested sort is remembered even while updates are held, and runs when they end.
			if (sort)
				needSort = true;
			if (updateCount > 0)
				return;
			if (needSort && sortPause == 0)
				Sort();
			else
				UpdateLayoutAndScroll();
		}

		/// <summary>
		/// Called by an item whose content changed.
		/// </summary>
		internal void ItemChanged(GItem item, bool sort)
		{
			// A content change re-sorts only when a column sort is in effect; with only a custom
			// comparer and sortColumn -1 it does not.
			if (sort && sortColumn >= 0 && sortDirection != SortDirections.None)
				needSort = true;
			if (updateCount > 0)
				return;
			if (needSort && sortPause == 0)
				Sort();
			else
			{
				// If the item is hidden, or its Visible no longer matches whether displayList
				// holds it, later positions shift and a full layout runs; otherwise only its
				// rectangle is repainted.
				if (!item.Visible || displayList.Contains(item) != item.Visible)
					UpdateLayoutAndScroll();
				else
					Invalidate(GetItemRect(item));
			}
		}

		internal void ColumnsChanged()
		{
			if (updateCount == 0)
				UpdateLayoutAndScroll();
		}
		#endregion

		#region Layout
		protected int HeaderSpace
		{
			// Only Details view with headers shown reserves a header band; tiles use the full
			// height.
			get { return (viewMode == ViewModes.Details && showColumnHeaders) ? headerHeight : 0; }
		}

		protected Rectangle ListArea
		{
			get
			{
				// The client area minus any shown scroll bar and the header, never negative.
				int w = ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0);
				int h = ClientSize.Height - (hScroll.Visible ? hScroll.Height : 0);
				return new Rectangle(0, HeaderSpace, Math.Max(0, w), Math.Max(0, h - HeaderSpace));
			}
		}

		protected int TileWidth
		{
			// With the defaults, 75 + 2*6 = 87 pixels.
			get { return imageSize + kTINSET_LR * 2; }
		}

		protected int TileHeight
		{
			get
			{
				// Thumbnail captions get two font lines, Tile one and Gallery none. Example:
				// imageSize 75 and a 13 pixel font in Thumbnail give 75 + 8 + (26 + 4) = 113.
				int text = gallery ? 0 : (appearance.ItemFont.Height * (viewMode == ViewModes.Tile ? 1 : 2) + kTINSET_TB);
				return imageSize + kTINSET_TB * 2 + text;
			}
		}

		protected int TilesPerRow
		{
			// At least one tile per row even when the area is narrower than a tile; a 400 wide
			// area holds 400/87 = 4.
			get { return Math.Max(1, ListArea.Width / TileWidth); }
		}

		protected int TotalColumnWidth
		{
			get
			{
				int w = 0;
				foreach (GColumn c in columns)
					if (c.Visible)
						w += c.Width;
				return w;
			}
		}

		protected int ContentHeight
		{
			get
			{
				if (viewMode == ViewModes.Details)
					return displayList.Count * itemHeight;
				// Rounds up: 9 items at 4 per row take 3 rows.
				int rows = (displayList.Count + TilesPerRow - 1) / TilesPerRow;
				return rows * TileHeight;
			}
		}

		protected void UpdateLayoutAndScroll()
		{
			// Does nothing while an update context is open; EndUpdate calls it when the last
			// context closes.
			if (updateCount > 0)
				return;
			displayList.Clear();
			foreach (GItem i in items)
				if (i.Visible)
					displayList.Add(i);

			// Horizontal scrolling exists only in Details view, where columns can be wider than
			// the control.
			bool allowV = scrollBarFlag == ScrollBarFlags.VerticalScroll || scrollBarFlag == ScrollBarFlags.Both;
			bool allowH = (scrollBarFlag == ScrollBarFlags.HorizontalScroll || scrollBarFlag == ScrollBarFlags.Both)
				&& viewMode == ViewModes.Details;
			int clientH = ClientSize.Height - HeaderSpace;
			int clientW = ClientSize.Width;
			// The bars depend on each other. A horizontal bar takes height and may make a vertical
			// bar necessary, and a vertical bar takes width, which the second check catches.
			// Example: columns 390 wide in a 400 wide list need no horizontal bar until a 17 pixel
			// vertical bar leaves 383.
			bool needH = allowH && TotalColumnWidth > clientW;
			if (needH)
				clientH -= hScroll.Height;
			bool needV = allowV && ContentHeight > clientH;
			if (needV && allowH && !needH && TotalColumnWidth > clientW - vScroll.Width)
			{
				needH = true;
				clientH -= hScroll.Height;
			}
			vScroll.Visible = needV;
			hScroll.Visible = needH;
			if (needV)
			{
				vScroll.Minimum = 0;
				// With Maximum at ContentHeight-1 and LargeChange at the visible height, the
				// largest reachable Value is ContentHeight - clientH; the check below pulls Value
				// back after the content shrinks.
				vScroll.Maximum = Math.Max(0, ContentHeight - 1);
				vScroll.LargeChange = Math.Max(1, clientH);
				// One row per arrow click in Details, half a tile otherwise.
				vScroll.SmallChange = viewMode == ViewModes.Details ? itemHeight : TileHeight / 2;
				if (vScroll.Value > Math.Max(0, ContentHeight - clientH))
					vScroll.Value = Math.Max(0, ContentHeight - clientH);
			}
			else
				vScroll.Value = 0;
			if (needH)
			{
				int w = clientW - (needV ? vScroll.Width : 0);
				hScroll.Minimum = 0;
				hScroll.Maximum = Math.Max(0, TotalColumnWidth - 1);
				hScroll.LargeChange = Math.Max(1, w);
				hScroll.SmallChange = 20;
				if (hScroll.Value > Math.Max(0, TotalColumnWidth - w))
					hScroll.Value = Math.Max(0, TotalColumnWidth - w);
			}
			else
				hScroll.Value = 0;
			Invalidate();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			AbortEdit();
			UpdateLayoutAndScroll();
		}

		private void OnScrolled(object sender, EventArgs e)
		{
			AbortEdit();
			Invalidate();
		}

		/// <summary>
		/// The rectangle of an item in client coordinates (empty when not shown).
		/// </summary>
		public Rectangle GetItemRect(GItem item)
		{
			int pos = displayList.IndexOf(item);
			if (pos < 0)
				return Rectangle.Empty;
			return GetItemRectAt(pos);
		}

		/// <summary>
		/// Rows are at least as wide as the visible area, so a selection fills the row, and they
		/// shift with both scroll values. Tiles share the leftover width evenly: with area 400 and
		/// 4 tiles of 87, extra = (400-348)/5 = 10, so position 4 starts row 1 at x=10.
		/// </summary>
		protected Rectangle GetItemRectAt(int pos)
		{
			Rectangle area = ListArea;
			if (viewMode == ViewModes.Details)
			{
				int w = Math.Max(area.Width, TotalColumnWidth);
				return new Rectangle(-hScroll.Value, area.Y + pos * itemHeight - vScroll.Value, w, itemHeight);
			}
			int perRow = TilesPerRow;
			int extra = (area.Width - perRow * TileWidth) / (perRow + 1);
			if (extra < 0)
				extra = 0;
			int row = pos / perRow;
			int col = pos % perRow;
			return new Rectangle(extra + col * (TileWidth + extra), area.Y + row * TileHeight - vScroll.Value, TileWidth, TileHeight);
		}

		/// <summary>
		/// Visible columns in display order with their left edges (before horizontal scroll).
		/// </summary>
		protected Rectangle GetColumnRect(int column)
		{
			// Hidden columns return Rectangle.Empty and add no width; x starts at minus the
			// horizontal scroll value, so the results are client coordinates.
			int x = -hScroll.Value;
			for (int i = 0; i < columns.Count; i++)
			{
				GColumn c = columns[i];
				if (!c.Visible)
					continue;
				if (i == column)
					return new Rectangle(x, 0, c.Width, headerHeight);
				x += c.Width;
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// The shown item at a client point, or null.
		/// </summary>
		public GItem ItemAt(Point p)
		{
			if (!ListArea.Contains(p))
				return null;
			Rectangle area = ListArea;
			if (viewMode == ViewModes.Details)
			{
				// Rows are found by arithmetic: with itemHeight 18, header 18 and scroll 36, y=50
				// gives (50-18+36)/18 = 3, the fourth row. Tiles are tested one by one, so the
				// gaps between them hit nothing.
				int pos = (p.Y - area.Y + vScroll.Value) / itemHeight;
				if (pos >= 0 && pos < displayList.Count)
					return (GItem)displayList[pos];
				return null;
			}
			for (int pos = 0; pos < displayList.Count; pos++)
				if (GetItemRectAt(pos).Contains(p))
					return (GItem)displayList[pos];
			return null;
		}

		protected int ColumnAt(int x)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				Rectangle r = GetColumnRect(i);
				if (!r.IsEmpty && x >= r.Left && x < r.Right)
					return i;
			}
			// -1 when x lies past the last visible column.
			return -1;
		}

		public void MakeVisible(int index)
		{
			if (index < 0 || index >= items.Count)
				return;
			MakeVisible(items[index]);
		}

		public void MakeVisible(GItem item)
		{
			if (item == null)
				return;
			Rectangle r = GetItemRect(item);
			// Scrolls only vertically; without a vertical bar everything is already in view, and a
			// hidden item (empty rectangle) is ignored.
			if (r.IsEmpty || !vScroll.Visible)
				return;
			Rectangle area = ListArea;
			int v = vScroll.Value;
			if (r.Top < area.Top)
				v += r.Top - area.Top;
			else if (r.Bottom > area.Bottom)
				v += r.Bottom - area.Bottom;
			// Keeps the value within the reachable range of the bar.
			v = Math.Max(0, Math.Min(v, vScroll.Maximum - vScroll.LargeChange + 1));
			if (v != vScroll.Value)
				vScroll.Value = v;
		}

		public void MakeTagVisible(object tag)
		{
			MakeVisible(FindTag(tag));
		}

		public void MakeFirstSelectedItemVisible()
		{
			foreach (GItem i in displayList)
				if (i.Selected)
				{
					MakeVisible(i);
					return;
				}
		}
		#endregion

		#region Painting
		/// <summary>
		/// Left empty because OnPaint fills the whole background itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (SolidBrush b = new SolidBrush(appearance.BackgroundColor))
			{
				g.FillRectangle(b, ClientRectangle);
			}
			// While updates are held only the background is drawn, since displayList may not match
			// items yet.
			if (updateCount > 0)
				return;
			Rectangle area = ListArea;
			GraphicsState state = g.Save();
			g.SetClip(area);
			for (int pos = 0; pos < displayList.Count; pos++)
			{
				Rectangle r = GetItemRectAt(pos);
				// Items outside the list area or the invalidated region are skipped, so repainting
				// one row costs one row.
				if (r.Bottom < area.Top || r.Top > area.Bottom)
					continue;
				if (!e.ClipRectangle.IntersectsWith(r))
					continue;
				GItem item = (GItem)displayList[pos];
				// OnItemFirstPaint is raised only the first time an item is drawn, not on each
				// repaint.
				if (!item.Painted)
				{
					item.Painted = true;
					if (OnItemFirstPaint != null)
						OnItemFirstPaint(item, viewMode);
				}
				if (viewMode == ViewModes.Details)
					PaintDetailsItem(e, item, pos, r);
				else
					PaintThumbnailItem(e, item, r);
			}
			if (enableInsertCursor && insertCursorId >= 0)
				PaintInsertCursor(g);
			g.Restore(state);
			// The header is drawn after the clip is restored, because the clip excluded the header
			// band.
			if (viewMode == ViewModes.Details && showColumnHeaders)
				PaintHeader(g);
			// A transparent or fully see-through BorderColor draws no border.
			if (BorderColor != Color.Transparent && BorderColor.A > 0)
				using (Pen p = new Pen(BorderColor))
				{
					g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
				}
		}

		protected void PaintHeader(Graphics g)
		{
			Rectangle hr = new Rectangle(0, 0, ListArea.Width, headerHeight);
			// The brush rectangle is 1 pixel wide and the header's height, so the gradient runs
			// top to bottom; Max keeps the rectangle non-empty when headerHeight is 0.
			using (LinearGradientBrush b = new LinearGradientBrush(new Rectangle(0, 0, 1, Math.Max(1, headerHeight)),
				Color.White, Color.FromArgb(220, 224, 232), LinearGradientMode.Vertical))
			{
				g.FillRectangle(b, hr);
			}
			using (Pen line = new Pen(appearance.HeaderColor))
			using (SolidBrush tb = new SolidBrush(appearance.HeaderColor))
			using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
			{
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				for (int i = 0; i < columns.Count; i++)
				{
					Rectangle r = GetColumnRect(i);
					if (r.IsEmpty)
						continue;
					GColumn c = columns[i];
					sf.Alignment = c.TextAlignment;
					Rectangle tr = new Rectangle(r.X + 4, r.Y, r.Width - 8, r.Height);
					if (i == sortColumn && sortDirection != SortDirections.None)
					{
						// The sorted column gives 10 pixels of text width to the arrow at its
						// right edge.
						tr.Width -= 10;
						PaintSortArrow(g, new Rectangle(r.Right - 12, r.Y, 8, r.Height), sortDirection == SortDirections.Up);
					}
					g.DrawString(c.Text, appearance.ItemFont, tb, tr, sf);
					g.DrawLine(line, r.Right - 1, r.Y + 3, r.Right - 1, r.Bottom - 3);
				}
				g.DrawLine(line, 0, headerHeight - 1, hr.Right, headerHeight - 1);
			}
		}

		private void PaintSortArrow(Graphics g, Rectangle r, bool up)
		{
			int cy = r.Y + r.Height / 2;
			Point[] pts = up
				? new Point[] { new Point(r.X, cy + 2), new Point(r.X + 8, cy + 2), new Point(r.X + 4, cy - 2) }
				: new Point[] { new Point(r.X, cy - 2), new Point(r.X + 8, cy - 2), new Point(r.X + 4, cy + 2) };
			using (SolidBrush b = new SolidBrush(appearance.HeaderColor))
			{
				g.FillPolygon(b, pts);
			}
		}

		protected Color SelectionColor
		{
			// ContainsFocus keeps the focused colour while an edit control inside the list has the
			// focus.
			get { return Focused || ContainsFocus ? UIPalette.Singleton.kSELECTION_COLOR : UIPalette.Singleton.kSELECTION_COLOR_UNFOCUSED; }
		}

		protected void PaintDetailsItem(PaintEventArgs e, GItem item, int pos, Rectangle r)
		{
			Graphics g = e.Graphics;
			// Odd positions in displayList use the alternate colour, so stripes follow the shown
			// rows rather than item indexes.
			Color back = (pos % 2 == 1) ? appearance.AlternateColor : appearance.BackgroundColor;
			if (item.Selected && showSelection)
				back = SelectionColor;
			using (SolidBrush b = new SolidBrush(back))
			{
				g.FillRectangle(b, r);
			}
			for (int i = 0; i < columns.Count; i++)
			{
				Rectangle cr = GetColumnRect(i);
				if (cr.IsEmpty)
					continue;
				Rectangle cell = new Rectangle(cr.X, r.Y, cr.Width, r.Height);
				PaintCell(e, item, i, cell);
			}
			if (gridStyle == GridStyles.Horizontal || gridStyle == GridStyles.Both)
				using (Pen p = new Pen(UIPalette.Singleton.kDARK_STRIPE))
				{
					g.DrawLine(p, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
				}
			if (gridStyle == GridStyles.Vertical || gridStyle == GridStyles.Both)
				using (Pen p = new Pen(UIPalette.Singleton.kDARK_STRIPE))
				{
					for (int i = 0; i < columns.Count; i++)
					{
						Rectangle cr = GetColumnRect(i);
						if (!cr.IsEmpty)
							g.DrawLine(p, cr.Right - 1, r.Top, cr.Right - 1, r.Bottom);
					}
				}
			// The focus rectangle is drawn only while the list itself has focus and focus cues are
			// on.
			if (item == focusItem && Focused && ShowFocusCues)
				ControlPaint.DrawFocusRectangle(g, r);
		}

		protected void PaintCell(PaintEventArgs e, GItem item, int column, Rectangle cell)
		{
			Graphics g = e.Graphics;
			GColumn c = columns[column];
			Rectangle r = cell;
			// A check box column draws the box at the left and gives the rest of the cell to the
			// content.
			if (c.Checkboxes)
			{
				Rectangle cb = CheckBoxRect(cell);
				ControlPaint.DrawCheckBox(g, cb, item.Checked ? ButtonState.Checked : ButtonState.Normal);
				r = new Rectangle(cb.Right + 3, cell.Y, cell.Right - cb.Right - 3, cell.Height);
			}
			GraphicsState s = g.Save();
			g.IntersectClip(r);
			try
			{
				// A renderer that returns true has drawn the cell itself and the default drawing
				// is skipped; the finally still restores the clip.
				if (subItemRenderer != null && subItemRenderer.DrawGListSubItem(this, item.Index, column, e, r, true))
					return;
				DrawSubItem(g, item.SubItems[column], r, c.TextAlignment, c.LargeImages || largeDetails, item.Selected && showSelection, true);
			}
			finally
			{
				g.Restore(s);
			}
		}

		protected Rectangle CheckBoxRect(Rectangle cell)
		{
			return new Rectangle(cell.X + 3, cell.Y + (cell.Height - kCHECK) / 2, kCHECK, kCHECK);
		}

		/// <summary>
		/// Draws a sub item's images then its text into r.
		/// </summary>
		protected void DrawSubItem(Graphics g, GSubItem si, Rectangle r, StringAlignment align, bool large, bool selected, bool allImages)
		{
			int x = r.X + 2;
			GImageIndexCollection indexes = null;
			GImageProviderCollection providers = null;
			// Large images are used only when the sub item has them; otherwise the details images
			// are drawn.
			if (large && si.HasThumbnailsModeImages)
			{
				indexes = si.ThumbnailsModeImageIndexes;
				providers = thumbnailModeImageProviders;
			}
			else if (si.HasDetailsModeImages)
			{
				indexes = si.DetailsModeImageIndexes;
				providers = detailsModeImageProviders;
			}
			if (indexes != null)
			{
				// allImages is false when DM_ComboDrawItem draws outside the list, which also
				// limits the cell to its first image.
				int count = (drawSubItemImageMoreDetails && allImages) ? indexes.Count : Math.Min(1, indexes.Count);
				for (int i = 0; i < count; i++)
				{
					GImageIndex gi = indexes[i];
					// Entries whose provider index is out of range are skipped.
					if (gi == null || gi.ImageProviderIndex < 0 || gi.ImageProviderIndex >= providers.Count)
						continue;
					GIImageProvider p = providers[gi.ImageProviderIndex];
					// Each image fits a square as high as the row minus 2 pixels at top and
					// bottom; a reported width of 0 or less takes the square's width.
					Rectangle box = new Rectangle(x, r.Y + 2, Math.Max(1, r.Height - 4), Math.Max(1, r.Height - 4));
					Size sz = p.ImageSize(gi.ImageIndex, box, gi.Rotation);
					if (sz.Width <= 0)
						sz.Width = box.Width;
					Rectangle ir = new Rectangle(x, r.Y + (r.Height - Math.Min(sz.Height, box.Height)) / 2, Math.Min(sz.Width, r.Right - x), Math.Min(sz.Height, box.Height));
					p.DrawImage(ir, gi.ImageIndex, g, StringAlignment.Center, gi.Gray || !Enabled, gi.Rotation, gi.Flags);
					// Images are laid out left to right with 3 pixels between them, and the text
					// starts after the last one.
					x += ir.Width + 3;
				}
			}
			string text = si.Text;
			if (text.Length == 0)
				return;
			Rectangle tr = new Rectangle(x + 1, r.Y, r.Right - x - 3, r.Height);
			// LargeDetails rows let the text wrap; other rows stay on one line with an ellipsis.
			using (StringFormat sf = new StringFormat(largeDetails ? 0 : StringFormatFlags.NoWrap))
			using (SolidBrush b = new SolidBrush(Enabled ? appearance.ItemColor : SystemColors.GrayText))
			{
				sf.Alignment = align;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				// With HotkeyPrefix.None an '&' in the text is drawn as it is.
				sf.HotkeyPrefix = HotkeyPrefix.None;
				g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
				g.DrawString(text, appearance.ItemFont, b, tr, sf);
			}
		}

		/// <summary>
		/// Draws one sub item the way the list draws a details cell; drop-downs draw their
		/// selected item with it.
		/// </summary>
		public void DM_ComboDrawItem(Rectangle r, GSubItem si, StringAlignment align, bool selected, PaintEventArgs e, bool inList)
		{
			if (selected)
				using (SolidBrush b = new SolidBrush(SelectionColor))
				{
					e.Graphics.FillRectangle(b, r);
				}
			// Images are large only when largeDetails is set, and inList decides whether all
			// images or only the first are drawn.
			DrawSubItem(e.Graphics, si, r, align, largeDetails, selected, inList);
		}

		protected Rectangle ThumbnailImageRect(Rectangle tile)
		{
			return new Rectangle(tile.X + kTINSET_LR, tile.Y + kTINSET_TB, imageSize, imageSize);
		}

		protected Rectangle SubImageRect(Rectangle tile, int n)
		{
			Rectangle ir = ThumbnailImageRect(tile);
			// Image n (1 and up) sits on the picture's bottom edge, n=1 at its left and n=2 18
			// pixels further; HitSubImage uses the same rectangles, so drawing and clicking match.
			return new Rectangle(ir.X + (n - 1) * (kSUBIMAGE + 2), ir.Bottom - kSUBIMAGE, kSUBIMAGE, kSUBIMAGE);
		}

		protected void PaintThumbnailItem(PaintEventArgs e, GItem item, Rectangle tile)
		{
			Graphics g = e.Graphics;
			Rectangle ir = ThumbnailImageRect(tile);
			if (item.Selected && showSelection)
				using (SolidBrush b = new SolidBrush(SelectionColor))
				{
					g.FillRectangle(b, Rectangle.Inflate(tile, -2, -2));
				}
			// A renderer gets column 0 and the whole tile. If it draws, the picture, check box and
			// caption are skipped, but the after-paint hook and the focus rectangle still run.
			bool drawn = subItemRenderer != null && subItemRenderer.DrawGListSubItem(this, item.Index, 0, e, tile, true);
			if (!drawn)
			{
				GSubItem si = item.SubItems[0];
				if (si.HasThumbnailsModeImages)
				{
					GImageIndexCollection indexes = si.ThumbnailsModeImageIndexes;
					for (int n = 0; n < indexes.Count; n++)
					{
						GImageIndex gi = indexes[n];
						if (gi == null || gi.ImageProviderIndex < 0 || gi.ImageProviderIndex >= thumbnailModeImageProviders.Count)
							continue;
						GIImageProvider p = thumbnailModeImageProviders[gi.ImageProviderIndex];
						// The first image is the main picture; later ones are the small sub
						// images.
						Rectangle dest = n == 0 ? ir : SubImageRect(tile, n);
						p.DrawImage(dest, gi.ImageIndex, g, StringAlignment.Center, gi.Gray || !Enabled, gi.Rotation, gi.Flags);
					}
				}
				if (columns.Count > 0 && columns[0].Checkboxes)
					ControlPaint.DrawCheckBox(g, new Rectangle(tile.X + 2, tile.Y + 2, kCHECK, kCHECK),
						item.Checked ? ButtonState.Checked : ButtonState.Normal);
				if (!gallery)
				{
					// The caption fills the tile below the picture, centred and wrapping up to the
					// tile's bottom.
					Rectangle tr = new Rectangle(tile.X + 2, ir.Bottom + kTINSET_TB, tile.Width - 4, tile.Bottom - ir.Bottom - kTINSET_TB);
					using (StringFormat sf = new StringFormat())
					using (SolidBrush b = new SolidBrush(Enabled ? appearance.ItemColor : SystemColors.GrayText))
					{
						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Near;
						sf.Trimming = StringTrimming.EllipsisCharacter;
						sf.HotkeyPrefix = HotkeyPrefix.None;
						g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
						g.DrawString(si.Text, appearance.ItemFont, b, tr, sf);
					}
				}
			}
			if (OnAfterPaintThumbnail != null)
				OnAfterPaintThumbnail(this, item.Index, e, tile);
			if (item == focusItem && Focused && ShowFocusCues)
				ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(tile, -1, -1));
		}

		protected void PaintInsertCursor(Graphics g)
		{
			Rectangle r;
			// insertCursorId indexes items. A value at or past the end draws below the last shown
			// item, or at the top of an empty list. Details draws a horizontal line on the row's
			// top edge; tiles draw a vertical line on the tile's left edge.
			if (insertCursorId < items.Count)
				r = GetItemRect(items[insertCursorId]);
			else if (displayList.Count > 0)
			{
				r = GetItemRectAt(displayList.Count - 1);
				r = new Rectangle(r.X, r.Bottom, r.Width, r.Height);
			}
			else
				r = new Rectangle(0, ListArea.Y, ListArea.Width, itemHeight);
			if (r.IsEmpty)
				return;
			using (Pen p = new Pen(appearance.ItemColor, 2))
			{
				if (viewMode == ViewModes.Details)
					g.DrawLine(p, r.Left, r.Top, r.Right, r.Top);
				else
					g.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom);
			}
		}
		#endregion

		#region Mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Any tooltip and editor are closed before the press is handled.
			Focus();
			HideTip();
			AbortEdit();
			mouseDownPoint = new Point(e.X, e.Y);
			mouseDownItem = null;

			// Presses in the header band go to column resizing or pressing, never to items.
			if (viewMode == ViewModes.Details && showColumnHeaders && e.Y < headerHeight)
			{
				HeaderMouseDown(e);
				return;
			}

			GItem item = ItemAt(mouseDownPoint);
			mouseDownItem = item;
			if (item == null)
			{
				// A left click on empty space clears the selection unless KeepOne is set or Ctrl
				// or Shift is held.
				if (e.Button == MouseButtons.Left && !keepOne && (ModifierKeys & (Keys.Control | Keys.Shift)) == 0)
					ClearSelections();
				return;
			}

			// A check box hit toggles the check only and leaves the selection alone.
			if (e.Button == MouseButtons.Left && HitCheckBox(item, mouseDownPoint))
			{
				item.Checked = !item.Checked;
				return;
			}
			// A sub image hit is consumed, its event raised by HitSubImage, without selecting.
			if (e.Button == MouseButtons.Left && viewMode != ViewModes.Details && HitSubImage(item, mouseDownPoint))
				return;

			// A right click selects the item only if it is not selected yet, so a multiple
			// selection survives for the context menu shown on mouse up.
			if (e.Button == MouseButtons.Right)
			{
				if (!item.Selected)
					SelectItem(item);
				return;
			}
			ClickSelect(item, ModifierKeys);
		}

		/// <summary>
		/// Selection rules of a click: Ctrl toggles, Shift selects the range from the anchor,
		/// a plain click selects only the item.
		/// </summary>
		protected void ClickSelect(GItem item, Keys modifiers)
		{
			if (multiSelect && (modifiers & Keys.Control) != 0)
			{
				item.SetSelected(!item.Selected);
				anchorItem = item;
			}
			else if (multiSelect && (modifiers & Keys.Shift) != 0 && anchorItem != null && displayList.Contains(anchorItem))
			{
				// Shift replaces the selection with the displayList positions between anchor and
				// item and keeps the anchor. Example: anchor at 2 and a click at 5 select 2 to 5,
				// then a Shift click at 0 selects 0 to 2.
				int a = displayList.IndexOf(anchorItem);
				int b = displayList.IndexOf(item);
				int lo = Math.Min(a, b), hi = Math.Max(a, b);
				for (int i = 0; i < displayList.Count; i++)
					((GItem)displayList[i]).SetSelected(i >= lo && i <= hi);
			}
			else
			{
				// Clicking the only selected item again moves focus but raises no event.
				if (item.Selected && SelectedItems.Count == 1)
				{
					focusItem = item;
					return;
				}
				SetSelection(item);
				anchorItem = item;
			}
			focusItem = item;
			Invalidate();
			FireSelectionChanged();
		}

		private bool HitCheckBox(GItem item, Point p)
		{
			if (columns.Count == 0)
				return false;
			Rectangle r = GetItemRect(item);
			if (viewMode == ViewModes.Details)
			{
				for (int i = 0; i < columns.Count; i++)
				{
					if (!columns[i].Checkboxes)
						continue;
					Rectangle cr = GetColumnRect(i);
					if (cr.IsEmpty)
						continue;
					Rectangle cb = CheckBoxRect(new Rectangle(cr.X, r.Y, cr.Width, r.Height));
					cb.Inflate(2, 2);
					if (cb.Contains(p))
						return true;
				}
				return false;
			}
			// In tiles only column 0's check box counts, at the tile's top left corner.
			return columns[0].Checkboxes && new Rectangle(r.X, r.Y, kCHECK + 4, kCHECK + 4).Contains(p);
		}

		private bool HitSubImage(GItem item, Point p)
		{
			GSubItem si = item.SubItems[0];
			if (!si.HasThumbnailsModeImages)
				return false;
			Rectangle tile = GetItemRect(item);
			for (int n = 1; n < si.ThumbnailsModeImageIndexes.Count; n++)
			{
				if (si.ThumbnailsModeImageIndexes[n] != null && SubImageRect(tile, n).Contains(p))
				{
					if (OnThumbnailSubImageClicked != null)
						OnThumbnailSubImageClicked(item.Index, n);
					return true;
				}
			}
			return false;
		}

		private void HeaderMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;
			for (int i = 0; i < columns.Count; i++)
			{
				Rectangle r = GetColumnRect(i);
				// A press near a column's right edge starts a resize; other presses mark the
				// column, and mouse up decides between a header click and a move.
				if (!r.IsEmpty && Math.Abs(e.X - r.Right) <= kRESIZE_GRIP)
				{
					resizingColumn = i;
					return;
				}
			}
			draggingColumn = ColumnAt(e.X);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Point p = new Point(e.X, e.Y);
			if (resizingColumn >= 0)
			{
				Rectangle r = GetColumnRect(resizingColumn);
				// The width follows the mouse from the column's left edge but never goes below the
				// column's MinWidth.
				columns[resizingColumn].Width = Math.Max(columns[resizingColumn].MinWidth, e.X - r.Left);
				return;
			}
			// Hovering over the header only sets the cursor.
			if (viewMode == ViewModes.Details && showColumnHeaders && e.Y < headerHeight && e.Button == MouseButtons.None)
			{
				bool onEdge = false;
				for (int i = 0; i < columns.Count; i++)
				{
					Rectangle r = GetColumnRect(i);
					if (!r.IsEmpty && Math.Abs(e.X - r.Right) <= kRESIZE_GRIP)
						onEdge = true;
				}
				Cursor = onEdge ? Cursors.VSplit : Cursors.Default;
				return;
			}
			Cursor = Cursors.Default;

			if (comboSelect && e.Button == MouseButtons.None)
			{
				GItem hover = ItemAt(p);
				// In ComboSelect mode hovering selects the item under the mouse, raising the event
				// only when that changes the selection.
				if (hover != null && !(hover.Selected && SelectedItems.Count == 1))
				{
					SetSelection(hover);
					focusItem = anchorItem = hover;
					FireSelectionChanged();
				}
			}

			// A drag starts once the mouse moves beyond the system drag size from the press point
			// over a selected item. mouseDownItem is cleared, so each press starts at most one
			// drag, and a null result from OnDragDropStart cancels it.
			if (e.Button == MouseButtons.Left && mouseDownItem != null && mouseDownItem.Selected && OnDragDropStart != null)
			{
				Size drag = SystemInformation.DragSize;
				if (Math.Abs(e.X - mouseDownPoint.X) > drag.Width || Math.Abs(e.Y - mouseDownPoint.Y) > drag.Height)
				{
					mouseDownItem = null;
					object data = OnDragDropStart();
					if (data != null)
						DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
				}
			}

			if (e.Button == MouseButtons.None && ToolTipEvent != null)
			{
				GItem item = ItemAt(p);
				int column = viewMode == ViewModes.Details ? ColumnAt(e.X) : 0;
				int index = item == null ? -1 : item.Index;
				// Entering another item or column hides the old tip and records the new cell for
				// OnMouseHover.
				if (index != tipItem || column != tipColumn)
				{
					HideTip();
					tipItem = index;
					tipColumn = column;
					ResetMouseEventArgs();
				}
			}
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			if (ToolTipEvent == null || tipItem < 0 || tipItem >= items.Count)
				return;
			BriraRex.Forms.ToolTipInfo tti = ToolTipEvent(tipItem, tipColumn);
			if (tti == null)
				return;
			// A tip without its own screen rectangle is placed over the whole item.
			if (tti.ScreenRect.IsEmpty)
				tti.ScreenRect = RectangleToScreen(GetItemRect(items[tipItem]));
			BriraRex.Forms.GToolTip.ShowToolTip(tti);
		}

		protected void HideTip()
		{
			if (tipItem >= 0 && ToolTipEvent != null)
				BriraRex.Forms.GToolTip.HideToolTip();
			tipItem = -1;
			tipColumn = -1;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			HideTip();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Point p = new Point(e.X, e.Y);
			if (resizingColumn >= 0)
			{
				resizingColumn = -1;
				return;
			}
			if (draggingColumn >= 0)
			{
				int from = draggingColumn;
				draggingColumn = -1;
				int to = ColumnAt(e.X);
				// Releasing on the pressed column, or outside any column, counts as a header click
				// if the mouse moved at most the drag width. Releasing on another column moves the
				// column there when AllowColumnReorder is set.
				if (to == from || to < 0)
				{
					if (Math.Abs(e.X - mouseDownPoint.X) <= SystemInformation.DragSize.Width)
						HeaderClicked(from);
				}
				else if (allowColumnReorder)
					columns.Move(from, to);
				return;
			}
			if (e.Button == MouseButtons.Right)
			{
				RunMainContextMenu(this, p);
				return;
			}
			// OnColumnClicked gets the column for both its column and sub item arguments, and
			// fires only when press and release hit the same item.
			if (e.Button == MouseButtons.Left && mouseDownItem != null && viewMode == ViewModes.Details && OnColumnClicked != null)
			{
				GItem item = ItemAt(p);
				int column = ColumnAt(e.X);
				if (item == mouseDownItem && column >= 0)
					OnColumnClicked(item.Index, column, column);
			}
			// In ComboSelect mode, releasing on the pressed item activates it.
			if (comboSelect && e.Button == MouseButtons.Left && mouseDownItem != null && ItemAt(p) == mouseDownItem)
			{
				mouseDownItem = null;
				FireActivate();
				return;
			}
			mouseDownItem = null;
		}

		/// <summary>
		/// A click on a header sorts by that column, reversing the direction on the sorted column.
		/// </summary>
		protected void HeaderClicked(int column)
		{
			if (!columns[column].Enabled)
				return;
			// Example: clicking column 2 while column 0 is sorted sorts column 2 Up, and each
			// further click flips the direction; disabled columns ignore clicks.
			if (sortColumn == column)
				sortDirection = sortDirection == SortDirections.Up ? SortDirections.Down : SortDirections.Up;
			else
			{
				sortColumn = column;
				sortDirection = SortDirections.Up;
			}
			// Calls Sort directly rather than RequestSort, so an open sort pause does not delay
			// it.
			Sort();
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			Point p = PointToClient(Control.MousePosition);
			// Double clicks on the header band are ignored.
			if (p.Y < HeaderSpace)
				return;
			GItem item = ItemAt(p);
			if (item != null && item.Selected)
				FireActivate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (!vScroll.Visible)
				return;
			// Moves three rows, or one and a half tiles, per event; only the sign of Delta is
			// used, not its size.
			int step = (viewMode == ViewModes.Details ? itemHeight : TileHeight / 2) * 3;
			int v = vScroll.Value - Math.Sign(e.Delta) * step;
			vScroll.Value = Math.Max(0, Math.Min(v, vScroll.Maximum - vScroll.LargeChange + 1));
		}

		/// <summary>
		/// Shows the list's context menu at p (relative to c): the caller's items, then the view
		/// choices when AllowViewMenu is set.
		/// </summary>
		public void RunMainContextMenu(Control c, Point p)
		{
			if (!allowContextMenu)
				return;
			ContextMenu m = new ContextMenu();
			if (OnAddContextMenuItems != null)
				OnAddContextMenuItems(m);
			if (allowViewMenu)
			{
				// A separator is added only when the caller put items in the menu.
				if (m.MenuItems.Count > 0)
					m.MenuItems.Add("-");
				MenuItem details = new MenuItem("&Details", new EventHandler(OnViewDetails));
				details.RadioCheck = true;
				details.Checked = viewMode == ViewModes.Details;
				MenuItem thumbs = new MenuItem("&Thumbnails", new EventHandler(OnViewThumbnails));
				thumbs.RadioCheck = true;
				thumbs.Checked = viewMode == ViewModes.Thumbnail;
				m.MenuItems.Add(details);
				m.MenuItems.Add(thumbs);
			}
			// An empty menu is not shown.
			if (m.MenuItems.Count > 0)
				m.Show(c, p);
		}

		private void OnViewDetails(object sender, EventArgs e)
		{
			ViewMode = ViewModes.Details;
		}

		private void OnViewThumbnails(object sender, EventArgs e)
		{
			ViewMode = ViewModes.Thumbnail;
		}
		#endregion

		#region Keys
		/// <summary>
		/// Claims the arrow and paging keys so they reach OnKeyDown instead of moving focus to
		/// another control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
				case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (displayList.Count == 0)
				return;
			// Works on displayList positions; with no focus, Up and Down go to the first item. Up
			// and Down move by a whole row of tiles, so with 4 per row Down from 1 goes to 5. Page
			// keys move by the rows that fit, times the tiles per row.
			int pos = focusItem == null ? -1 : displayList.IndexOf(focusItem);
			int perRow = viewMode == ViewModes.Details ? 1 : TilesPerRow;
			int page = Math.Max(1, viewMode == ViewModes.Details ? ListArea.Height / itemHeight : (ListArea.Height / TileHeight) * perRow);
			int next = pos;
			switch (e.KeyCode)
			{
				case Keys.Up: next = pos < 0 ? 0 : pos - perRow; break;
				case Keys.Down: next = pos < 0 ? 0 : pos + perRow; break;
				case Keys.Left: if (viewMode != ViewModes.Details) next = pos - 1; break;
				case Keys.Right: if (viewMode != ViewModes.Details) next = pos + 1; break;
				case Keys.Home: next = 0; break;
				case Keys.End: next = displayList.Count - 1; break;
				case Keys.PageUp: next = pos - page; break;
				case Keys.PageDown: next = pos + page; break;
				case Keys.Enter:
					FireActivate();
					e.Handled = true;
					return;
				case Keys.Space:
					if (focusItem != null && columns.Count > 0 && columns[0].Checkboxes)
						focusItem.Checked = !focusItem.Checked;
					return;
				case Keys.A:
					if (e.Control)
						SelectAll();
					return;
				default:
					return;
			}
			// Moves past either end stop at the first or last shown item, e.g. PageDown from 8 of
			// 10 items lands on 9.
			next = Math.Max(0, Math.Min(next, displayList.Count - 1));
			GItem item = (GItem)displayList[next];
			Keys mods = e.Modifiers & (Keys.Shift | Keys.Control);
			// Ctrl with a move key moves only the focus and keeps the selection; Shift extends a
			// range from the anchor through ClickSelect.
			if (mods == Keys.Control)
			{
				focusItem = item;
				MakeVisible(item);
				Invalidate();
				return;
			}
			ClickSelect(item, mods);
			MakeVisible(item);
			e.Handled = true;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Repaints so the selection colour and the focus rectangle follow the focus.
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}
		#endregion

		#region Editing
		/// <summary>
		/// Puts the editor control over a cell and gives it the focus; the list aborts the edit
		/// (OnAbortEdit) when it scrolls, resizes, changes view or is clicked.
		/// </summary>
		public void BeginEdit(int itemIndex, int subItemIndex, Control editor)
		{
			// In Details with a valid sub item index the editor covers that cell. In tiles it
			// covers the caption strip below the picture, one font line plus 6 pixels high. In
			// Details with an out-of-range sub item it covers the whole row.
			AbortEdit();
			if (itemIndex < 0 || itemIndex >= items.Count || editor == null)
				return;
			GItem item = items[itemIndex];
			// The item is scrolled into view before measuring, so the rectangle is on screen.
			MakeVisible(item);
			Rectangle r = GetItemRect(item);
			if (viewMode == ViewModes.Details && subItemIndex >= 0 && subItemIndex < columns.Count)
			{
				Rectangle cr = GetColumnRect(subItemIndex);
				r = new Rectangle(cr.X, r.Y, cr.Width, r.Height);
			}
			else if (viewMode != ViewModes.Details)
			{
				Rectangle ir = ThumbnailImageRect(r);
				r = new Rectangle(r.X, ir.Bottom + kTINSET_TB, r.Width, appearance.ItemFont.Height + 6);
			}
			editControl = editor;
			editItem = itemIndex;
			editSubItem = subItemIndex;
			editor.Bounds = r;
			// The editor becomes a child of the list; EndEdit removes it again without disposing
			// it.
			Controls.Add(editor);
			editor.BringToFront();
			editor.Visible = true;
			editor.Focus();
		}

		/// <summary>
		/// Ends the edit: the editor is taken off the list.
		/// </summary>
		public void EndEdit()
		{
			Control c = editControl;
			editControl = null;
			editItem = editSubItem = -1;
			// Focus returns to the list only if the editor was still its child.
			if (c != null && Controls.Contains(c))
			{
				Controls.Remove(c);
				Focus();
			}
		}

		protected void AbortEdit()
		{
			if (editControl == null)
				return;
			Control c = editControl;
			// The handler runs while the editor is still on the list; EndEdit then removes it.
			if (OnAbortEdit != null)
				OnAbortEdit(c);
			EndEdit();
		}
		#endregion

		#region State string
		/// <summary>
		/// The view, picture size, sort and column widths and visibility as one string, for the
		/// user settings.
		/// </summary>
		public string GetStateString()
		{
			// Format: view;imageSize;sortColumn;sortDirection;widths, with the widths comma
			// separated and 'h' after hidden ones. Example: Details, 75, column 1 Up, widths 120
			// and a hidden 80 give "0;75;1;1;120,80h".
			StringBuilder sb = new StringBuilder();
			sb.Append((int)viewMode).Append(';');
			sb.Append(imageSize).Append(';');
			sb.Append(sortColumn).Append(';');
			sb.Append((int)sortDirection).Append(';');
			for (int i = 0; i < columns.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				sb.Append(columns[i].Width).Append(columns[i].Visible ? "" : "h");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Restores what GetStateString saved; with restoreView the view mode and picture size
		/// too. A string that does not parse leaves the list as it is.
		/// </summary>
		public void SetStateString(string state, bool restoreView)
		{
			if (state == null || state.Length == 0)
				return;
			string[] parts = state.Split(';');
			// With fewer than five parts nothing changes.
			if (parts.Length < 5)
				return;
			try
			{
				int mode = int.Parse(parts[0]);
				int size = int.Parse(parts[1]);
				int col = int.Parse(parts[2]);
				int dir = int.Parse(parts[3]);
				string[] widths = parts[4].Length == 0 ? new string[0] : parts[4].Split(',');
				// Runs under an update context, so the changes lay out once, and sort once, when
				// it closes.
				using (GetUpdateContext())
				{
					if (restoreView)
					{
						// Unknown view numbers are ignored, but the size is still applied through
						// ImageSize, which raises it to at least 8.
						if (Enum.IsDefined(typeof(ViewModes), mode))
							ViewMode = (ViewModes)mode;
						ImageSize = size;
					}
					for (int i = 0; i < widths.Length && i < columns.Count; i++)
					{
						string w = widths[i];
						bool hidden = w.EndsWith("h");
						columns[i].Width = int.Parse(hidden ? w.Substring(0, w.Length - 1) : w);
						columns[i].Visible = !hidden;
					}
					// The sort fields are set directly and needSort is raised, so the sort runs
					// when the context closes; a column of -1 passes this check.
					if (col < columns.Count && Enum.IsDefined(typeof(SortDirections), dir))
					{
						sortColumn = col;
						sortDirection = (SortDirections)dir;
						needSort = true;
					}
				}
			}
			catch (FormatException)
			{
			}
		}
		#endregion
	}
}
