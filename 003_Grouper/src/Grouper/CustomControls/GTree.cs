/*
 * Shows a tree of GNodes as fixed-height rows. UpdateDisplayList flattens the expanded nodes under
 * the hidden root into displayList, and painting, hit tests (NodeAt, GetNodeRect), keyboard moves
 * and scrolling all work from that list, itemHeight and the vertical scroll value. BeginUpdate and
 * EndUpdate nest through updateCount and hold back row rebuilds, node refreshes and row painting
 * until the outermost EndUpdate. SetTree and ResetTree attach or detach whole subtrees, and
 * UpdateSelection then drops a selection whose node has left. Selection, activation and smart tips
 * go out through events; context menus and drops go to the node under the mouse.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The tree of the main window: GNodes under an invisible root, one row each, indented by
	/// level, with an expander for nodes that have children, their images and text. Clicking
	/// selects (OnSelectionChanged), double-click or Enter activates (OnActivate), right-click
	/// shows the node's context menu, drops go to the node under the mouse.
	/// </summary>
	public class GTree : UIBaseControl
	{
		/// <summary>
		/// nodeChanged is false when the node already selected is selected again. doNodeAction is
		/// true for left presses and keyboard moves, and false for right presses and for the
		/// selection dropped in UpdateSelection.
		/// </summary>
		public delegate void SelectionDelegate(GNode node, bool nodeChanged, bool doNodeAction);
		public delegate void ActivationDelegate(GNode n);
		public delegate void ShowSmartTipDelegate(Point p, GNode n);

		public event SelectionDelegate OnSelectionChanged;
		public event ActivationDelegate OnActivate;
		public event ShowSmartTipDelegate ShowSmartTip;

		protected const int kEXPANDER = 9;

		protected GNode root;
		protected GNode selectedNode;
		protected GImageProviderCollection imageProviders = new GImageProviderCollection();
		/// <summary>
		/// Rows from top to bottom. A node's index here is its row, so its y is index times
		/// itemHeight minus the scroll value.
		/// </summary>
		protected ArrayList displayList = new ArrayList();
		protected int itemHeight = 20;
		protected int indent = 16;
		protected bool sectionHighlight = false;
		protected int updateCount = 0;
		protected VScrollBar vScroll;
		private GNode hoverNode;

		public GTree()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.StandardDoubleClick, true);
			vScroll = new VScrollBar();
			vScroll.Dock = DockStyle.Right;
			vScroll.Visible = false;
			vScroll.ValueChanged += new EventHandler(OnScrolled);
			Controls.Add(vScroll);
			root = new GNode(this);
			root.Expanded = true;
			BackColor = Color.White;
		}

		#region Properties
		/// <summary>
		/// The invisible root; its children are the top-level rows.
		/// </summary>
		[Browsable(false)]
		public GNode Root
		{
			get { return root; }
		}

		[Browsable(false)]
		public GNodeCollection Nodes
		{
			get { return root.Children; }
		}

		[Browsable(false)]
		public GImageProviderCollection ImageProviders
		{
			get { return imageProviders; }
		}

		[Browsable(false)]
		public GNode SelectedNode
		{
			get { return selectedNode; }
		}

		[Category("Grouper"), DefaultValue(20)]
		public int ItemHeight
		{
			get { return itemHeight; }
			// The 4-pixel floor keeps the division in NodeAt away from zero. The rebuild also
			// recomputes the scroll range, since content height is rows times itemHeight.
			set { itemHeight = Math.Max(4, value); UpdateDisplayList(); }
		}

		[Category("Grouper"), DefaultValue(16)]
		public int Indent
		{
			get { return indent; }
			set { indent = Math.Max(0, value); Invalidate(); }
		}

		/// <summary>
		/// Top-level rows are drawn as section headers (caption image over a stripe).
		/// </summary>
		[Category("Grouper"), DefaultValue(false)]
		public bool SectionHighlight
		{
			get { return sectionHighlight; }
			set { sectionHighlight = value; Invalidate(); }
		}

		/// <summary>
		/// The shown rows, top to bottom.
		/// </summary>
		[Browsable(false)]
		public ArrayList DisplayList
		{
			get { return displayList; }
		}
		#endregion

		/// <summary>
		/// Online before offline: -1 when only a is set, 1 when only b is.
		/// </summary>
		public static int Compare(bool a, bool b)
		{
			// Works as a sort comparison: Compare(true, false) is -1, so true sorts first, and
			// equal flags give 0.
			if (a == b)
				return 0;
			return a ? -1 : 1;
		}

		#region Structure
		/// <summary>
		/// Attaches a node and its descendants to this tree.
		/// </summary>
		public void SetTree(GNode n)
		{
			if (n == null)
				return;
			n.Tree = this;
			n.AddedToTree();
			foreach (GNode c in n.Children)
				SetTree(c);
		}

		/// <summary>
		/// Detaches a node and its descendants; a selection inside them is dropped.
		/// </summary>
		public void ResetTree(GNode n)
		{
			if (n == null)
				return;
			if (n == hoverNode)
				hoverNode = null;
			// Only Tree is cleared here. A selected node among these stays selected until
			// UpdateSelection runs afterwards and finds that its Tree is no longer this tree.
			n.Tree = null;
			foreach (GNode c in n.Children)
				ResetTree(c);
		}

		/// <summary>
		/// Drops the selection when the selected node has left the tree.
		/// </summary>
		public void UpdateSelection()
		{
			if (selectedNode != null && selectedNode.Tree != this)
			{
				selectedNode = null;
				if (OnSelectionChanged != null)
					OnSelectionChanged(null, true, false);
			}
		}

		public void BeginUpdate()
		{
			updateCount++;
		}

		public void EndUpdate()
		{
			// An extra EndUpdate cannot push the count below zero. The rebuild runs when the
			// outermost bracket closes, or on any call once the count is already zero.
			if (updateCount > 0)
				updateCount--;
			if (updateCount == 0)
				UpdateDisplayList();
		}

		/// <summary>
		/// Rebuilds the rows from the expanded nodes and sets each node's row and level.
		/// </summary>
		public void UpdateDisplayList()
		{
			if (updateCount > 0)
				return;
			displayList.Clear();
			AddVisible(root, 0);
			UpdateScroll();
			Invalidate();
		}

		private void AddVisible(GNode parent, int level)
		{
			// Example: a root with A (expanded, child A1) and B (collapsed, child B1) gives rows A
			// = 0, A1 = 1, B = 2. B1 gets no row and keeps whatever Vi it had before.
			if (!parent.Expanded)
				return;
			foreach (GNode n in parent.Children)
			{
				n.Vi = displayList.Count;
				n.SetLevel();
				displayList.Add(n);
				AddVisible(n, level + 1);
			}
		}

		public void ResetTreeView()
		{
			UpdateDisplayList();
		}

		public void RefreshNode(GNode n)
		{
			if (updateCount > 0)
				return;
			Rectangle r = GetNodeRect(n);
			if (!r.IsEmpty)
				Invalidate(r);
		}
		#endregion

		#region Selection
		/// <summary>
		/// Selects n (expanding its parents and scrolling to it); doNodeAction is handed to the
		/// OnSelectionChanged handlers, which run the node's action when it is set.
		/// </summary>
		public void SelectNode(GNode n, bool doNodeAction)
		{
			// A node of another tree, or a detached node, is ignored. Null clears the selection
			// and still raises the event.
			if (n != null && n.Tree != this)
				return;
			bool changed = n != selectedNode;
			selectedNode = n;
			if (n != null)
				MakeVisible(n);
			Invalidate();
			if (OnSelectionChanged != null)
				OnSelectionChanged(n, changed, doNodeAction);
		}

		/// <summary>
		/// Expands the node's parents and scrolls so its row shows.
		/// </summary>
		public void MakeVisible(GNode n)
		{
			if (n == null)
				return;
			// Inside this bracket every UpdateDisplayList call returns early, so the rows are
			// rebuilt once, in EndUpdate, before the row is looked up. Under an outer BeginUpdate
			// no rebuild happens here, so a newly shown row is not found and nothing scrolls.
			BeginUpdate();
			for (GNode p = n.Parent; p != null && p != root; p = p.Parent)
				p.Expanded = true;
			EndUpdate();
			int pos = displayList.IndexOf(n);
			if (pos < 0 || !vScroll.Visible)
				return;
			// Scrolls the least distance that shows the whole row. Example: itemHeight 20, client
			// height 100 and row 10 give top 200. With the scroll value at 50, 220 > 150, so the
			// value becomes 120 and the row sits on the bottom edge.
			int top = pos * itemHeight;
			int v = vScroll.Value;
			if (top < v)
				v = top;
			else if (top + itemHeight > v + ClientSize.Height)
				v = top + itemHeight - ClientSize.Height;
			// Maximum - LargeChange + 1 is the highest value the bar reaches. With 300 pixels of
			// rows, Maximum 299 and LargeChange 100, the limit is 200, which is the last full
			// page.
			vScroll.Value = Math.Max(0, Math.Min(v, vScroll.Maximum - vScroll.LargeChange + 1));
		}
		#endregion

		#region Layout
		protected void UpdateScroll()
		{
			int content = displayList.Count * itemHeight;
			bool need = content > ClientSize.Height;
			vScroll.Visible = need;
			if (need)
			{
				vScroll.Minimum = 0;
				// With Maximum at content - 1 and LargeChange at the client height, the reachable
				// top is content minus height.
				vScroll.Maximum = content - 1;
				vScroll.LargeChange = Math.Max(1, ClientSize.Height);
				vScroll.SmallChange = itemHeight;
				if (vScroll.Value > content - ClientSize.Height)
					vScroll.Value = Math.Max(0, content - ClientSize.Height);
			}
			else
				vScroll.Value = 0;
		}

		protected int RowWidth
		{
			get { return ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0); }
		}

		public Rectangle GetNodeRect(GNode n)
		{
			int pos = displayList.IndexOf(n);
			if (pos < 0)
				return Rectangle.Empty;
			return new Rectangle(0, pos * itemHeight - vScroll.Value, RowWidth, itemHeight);
		}

		public GNode NodeAt(Point p)
		{
			if (p.X >= RowWidth || p.Y < 0)
				return null;
			// Example: y 35 with scroll value 40 and itemHeight 20 gives (35 + 40) / 20 = 3, the
			// fourth row.
			int pos = (p.Y + vScroll.Value) / itemHeight;
			if (pos < 0 || pos >= displayList.Count)
				return null;
			return (GNode)displayList[pos];
		}

		protected Rectangle ExpanderRect(GNode n, Rectangle row)
		{
			int x = row.X + 3 + n.Level * indent;
			return new Rectangle(x, row.Y + (row.Height - kEXPANDER) / 2, kEXPANDER, kEXPANDER);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateScroll();
		}

		private void OnScrolled(object sender, EventArgs e)
		{
			Invalidate();
		}
		#endregion

		#region Painting
		/// <summary>
		/// Left empty because OnPaint fills the whole client area itself, so the background is not
		/// erased twice.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (SolidBrush b = new SolidBrush(BackColor))
			{
				g.FillRectangle(b, ClientRectangle);
			}
			// While updating, only the background is drawn, since displayList may not match the
			// nodes.
			if (updateCount > 0)
				return;
			for (int pos = 0; pos < displayList.Count; pos++)
			{
				GNode n = (GNode)displayList[pos];
				Rectangle r = new Rectangle(0, pos * itemHeight - vScroll.Value, RowWidth, itemHeight);
				if (r.Bottom < 0 || r.Top > ClientSize.Height || !e.ClipRectangle.IntersectsWith(r))
					continue;
				PaintNode(g, n, pos, r);
			}
		}

		protected void PaintNode(Graphics g, GNode n, int pos, Rectangle r)
		{
			GNodeAppearance a = n.Appearance;
			bool section = sectionHighlight && n.Parent == root;
			// Fill order: the selected row takes the selection colour (a paler one without focus).
			// Next, top-level section rows take the dark stripe, then odd rows the light stripe.
			// Even rows keep the background.
			if (n == selectedNode)
				using (SolidBrush b = new SolidBrush(Focused ? UIPalette.Singleton.kSELECTION_COLOR : UIPalette.Singleton.kSELECTION_COLOR_UNFOCUSED))
				{
					g.FillRectangle(b, r);
				}
			else if (section)
				using (SolidBrush b = new SolidBrush(a.DarkStripe))
				{
					g.FillRectangle(b, r);
				}
			else if (a != null && pos % 2 == 1)
				using (SolidBrush b = new SolidBrush(a.LightStripe))
				{
					g.FillRectangle(b, r);
				}

			int x = r.X + 3 + n.Level * indent;
			if (n.HasChildren)
			{
				Rectangle er = ExpanderRect(n, r);
				using (Pen p = new Pen(UIPalette.Singleton.kTEXT_COLOR))
				{
					g.DrawRectangle(p, er);
					g.DrawLine(p, er.X + 2, er.Y + er.Height / 2, er.Right - 2, er.Y + er.Height / 2);
					if (!n.Expanded)
						g.DrawLine(p, er.X + er.Width / 2, er.Y + 2, er.X + er.Width / 2, er.Bottom - 2);
				}
			}
			// The expander slot is added whether or not an expander is drawn, so leaf rows line up
			// with siblings that have children.
			x += kEXPANDER + 4;

			for (int i = 0; i < n.ImageIndexes.Count; i++)
			{
				GImageIndex gi = n.ImageIndexes[i];
				if (gi == null || gi.ImageProviderIndex < 0 || gi.ImageProviderIndex >= imageProviders.Count)
					continue;
				GIImageProvider p = imageProviders[gi.ImageProviderIndex];
				// The box is bounded by the row height but very wide, so the height limits the
				// size the provider reports. The image is then centred vertically in the row.
				Rectangle box = new Rectangle(x, r.Y + 1, 1024, itemHeight - 2);
				Size sz = p.ImageSize(gi.ImageIndex, box, gi.Rotation);
				Rectangle ir = new Rectangle(x, r.Y + (r.Height - sz.Height) / 2, sz.Width, sz.Height);
				p.DrawImage(ir, gi.ImageIndex, g, StringAlignment.Center, gi.Gray, gi.Rotation, gi.Flags);
				if (i < n.OverlayIndexes.Count)
				{
					GImageIndex oi = n.OverlayIndexes[i];
					if (oi != null && oi.ImageProviderIndex >= 0 && oi.ImageProviderIndex < imageProviders.Count)
						imageProviders[oi.ImageProviderIndex].DrawImage(ir, oi.ImageIndex, g, StringAlignment.Center, oi.Gray, oi.Rotation, oi.Flags);
				}
				x += sz.Width + 3;
			}

			Rectangle tr = new Rectangle(x, r.Y, Math.Max(0, r.Right - x), r.Height);
			// Text precedence: FText draws itself first. Failing that, a section row with text and
			// a TextImage shows that picture. Otherwise the plain text is drawn on one line, cut
			// with an ellipsis.
			if (n.FText != null)
			{
				n.FText.Draw(g, tr);
				return;
			}
			if (section && n.Text.Length > 0 && n.TextImage != null)
			{
				g.DrawImage(n.TextImage, tr.X, r.Y + (r.Height - n.TextImage.Height) / 2);
				return;
			}
			using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
			using (SolidBrush tb = new SolidBrush(Enabled ? UIPalette.Singleton.kTEXT_COLOR : SystemColors.GrayText))
			{
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
				g.DrawString(n.Text, n.Font == null ? Font : n.Font, tb, tr, sf);
			}
		}
		#endregion

		#region Mouse and keys
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			GNode n = NodeAt(new Point(e.X, e.Y));
			if (n == null)
				return;
			if (e.Button == MouseButtons.Left && n.HasChildren)
			{
				Rectangle er = ExpanderRect(n, GetNodeRect(n));
				// The 9-pixel box becomes a 15-pixel target. A press inside it only toggles the
				// node and does not select it.
				er.Inflate(3, 3);
				if (er.Contains(e.X, e.Y))
				{
					n.Expanded = !n.Expanded;
					return;
				}
			}
			// A left press always selects, with the node's action. A right press selects only a
			// different node, without the action, so right-clicking the selected row opens its
			// menu without selecting it again.
			if (e.Button == MouseButtons.Left || n != selectedNode)
				SelectNode(n, e.Button == MouseButtons.Left);
			if (e.Button == MouseButtons.Right)
			{
				ContextMenu m = new ContextMenu();
				n.GetContextMenuItems(m);
				if (m.MenuItems.Count > 0)
					m.Show(this, new Point(e.X, e.Y));
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			GNode n = NodeAt(PointToClient(Control.MousePosition));
			if (n == null)
				return;
			if (OnActivate != null)
				OnActivate(n);
			else if (n.HasChildren)
				n.Expanded = !n.Expanded;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			GNode n = NodeAt(new Point(e.X, e.Y));
			if (n != hoverNode)
			{
				hoverNode = n;
				// ResetMouseEventArgs re-arms the hover, so OnMouseHover fires again for the newly
				// entered row.
				ResetMouseEventArgs();
			}
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			if (hoverNode != null && ShowSmartTip != null && hoverNode.GetSmartTipControl() != null)
				ShowSmartTip(Control.MousePosition, hoverNode);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (!vScroll.Visible)
				return;
			// Only the sign of Delta counts: each wheel event moves three rows, up for a positive
			// delta, clamped as in MakeVisible.
			int v = vScroll.Value - Math.Sign(e.Delta) * itemHeight * 3;
			vScroll.Value = Math.Max(0, Math.Min(v, vScroll.Maximum - vScroll.LargeChange + 1));
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrow keys are claimed as input keys so they reach OnKeyDown instead of moving focus
			// away.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// pos is -1 with no selection, so Up does nothing and Down selects the first row.
			int pos = selectedNode == null ? -1 : displayList.IndexOf(selectedNode);
			switch (e.KeyCode)
			{
				case Keys.Up:
					if (pos > 0)
						SelectNode((GNode)displayList[pos - 1], true);
					break;
				case Keys.Down:
					if (pos + 1 < displayList.Count)
						SelectNode((GNode)displayList[pos + 1], true);
					break;
				case Keys.Right:
					if (selectedNode != null && selectedNode.HasChildren)
						selectedNode.Expanded = true;
					break;
				case Keys.Left:
					// Left first collapses an expanded node. Otherwise it moves to the parent, but
					// never onto the hidden root.
					if (selectedNode != null && selectedNode.Expanded && selectedNode.HasChildren)
						selectedNode.Expanded = false;
					else if (selectedNode != null && selectedNode.Parent != null && selectedNode.Parent != root)
						SelectNode(selectedNode.Parent, true);
					break;
				case Keys.Enter:
					if (selectedNode != null && OnActivate != null)
						OnActivate(selectedNode);
					break;
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}
		#endregion

		#region Drag and drop
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			GNode n = NodeAt(PointToClient(new Point(e.X, e.Y)));
			if (n != null && n.ValidDrop(e))
			{
				// An effect already set by a DragOver handler is kept. Otherwise Copy is chosen
				// when allowed, else the allowed effects as given.
				if (e.Effect == DragDropEffects.None)
					e.Effect = (e.AllowedEffect & DragDropEffects.Copy) != 0 ? DragDropEffects.Copy : e.AllowedEffect;
			}
			else
				e.Effect = DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			// Drag coordinates are in screen space, hence PointToClient. The drop goes only to a
			// node that accepts it.
			GNode n = NodeAt(PointToClient(new Point(e.X, e.Y)));
			if (n != null && n.ValidDrop(e))
				n.HandleDrop(e);
		}
		#endregion
	}
}
