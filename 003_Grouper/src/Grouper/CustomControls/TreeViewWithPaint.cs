/*
 * Replaces the tree view's native painting with double buffering and keeps its own multi-node
 * selection. On WM_PAINT the native control prints its client area into an off-screen bitmap sized
 * in OnResize, the selection rectangle is drawn over it, and the bitmap is copied to the screen in
 * one step, with background erasing suppressed. Native selection is cancelled, and selection lives
 * in each node's NodeExtra tag, with selectedTreeNodes kept in step by AddToTreeSelections and
 * RemoveFromTreeSelections. Mouse moves report the node under the pointer to the SetPreview and
 * CancelPreview hooks, and the selected NodeExtra collection is the data for drag and drop.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using Grouper;



namespace Grouper.CustomControls
{
    // a TreeView which does paint
    public class TreeViewWithPaint : TreeView
    {
        /// <summary>
        /// Flag for WM_PRINTCLIENT asking the control to draw only its client area.
        /// </summary>
        private const long PRF_CLIENT = 0x00000004L;
        private const int WM_PAINT = 0x000F;
        private const int WM_ERASEBKGND = 0x0014;
        private const int WM_PRINTCLIENT = 0x0318;
        /// <summary>
        /// Drag rectangle in client coordinates; its right and bottom can be left of or above X and
        /// Y, so it is normalized before drawing, hit-testing or invalidating.
        /// </summary>
        private Rectangle selectionRect = new Rectangle();
        private ArrayList visibleNodes;

        protected bool multiSelect = true;
        /// <summary>
        /// Tags of the selected nodes; AddToTreeSelections checks Contains first, so each NodeExtra
        /// appears once.
        /// </summary>
        private NodeExtraCollection selectedTreeNodes = new NodeExtraCollection();

        /// <summary>
        /// Off-screen buffer the size of the control, and a Graphics drawing onto it; both are
        /// replaced together in OnResize and freed in DisposeInternal, the Graphics before its
        /// bitmap.
        /// </summary>
        private Bitmap internalBitmap = null;
        private Graphics internalGraphics = null;

        private bool treeDrag = false;
        private bool firstSelect = false;
        private bool itemDrag = false;

        public TreeViewWithPaint()
            : base()
        {
        }

        /// <summary>
        /// Set up multiSelect
        /// </summary>
        public bool MultiSelect
        {
            get { return multiSelect; }
            // When false, AddToTreeSelections clears the selection before each add, so at most one
            // node stays listed, and shift+click range selection is off.
            set { multiSelect = value; }
        }

        public NodeExtraCollection SelectedTreeNodes
        {
            // Returns the live collection, not a copy; StartItemDrag hands this same object to
            // DoDragDrop.
            get { return selectedTreeNodes; }
        }

        private void DisposeInternal()
        {
            if (internalGraphics != null)
                internalGraphics.Dispose();
            if (internalBitmap != null)
                internalBitmap.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DisposeInternal();

            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The buffer is rebuilt only when the size changed; a zero width or height keeps the
            // old buffer, since a Bitmap cannot have a zero dimension. Going from 200x300 to
            // 200x310 allocates a new 200x310 bitmap.
            if (internalBitmap == null || internalBitmap.Width != Width || internalBitmap.Height != Height)
            {
                if (Width != 0 && Height != 0)
                {
                    DisposeInternal();
                    internalBitmap = new Bitmap(Width, Height);
                    internalGraphics = Graphics.FromImage(internalBitmap);
                }
            }
        }

        // to avoid a little flickering
        protected override void WndProc(ref Message message)
        {
            switch (message.Msg)
            {
                case WM_PAINT:
                    // A paint can arrive before any resize, so the buffer is created on demand
                    // here.
                    if (internalGraphics == null)
                        OnResize(EventArgs.Empty);

                    // test update region
                    Win32.RECT r = new Win32.RECT();
                    // GetUpdateRect returns zero when nothing needs repainting, and the base
                    // handler then deals with the message.
                    int ret = Win32.GetUpdateRect(message.HWnd, ref r, false);

                    if (ret != 0)
                    {
                        Win32.PAINTSTRUCT ps = new Win32.PAINTSTRUCT();
                        // BeginPaint and EndPaint bracket the drawing and mark the update region
                        // as painted, which stops repeated WM_PAINT messages for it.
                        IntPtr hdc_start = Win32.BeginPaint(message.HWnd, ref ps);
                        Graphics g = Graphics.FromHdc(hdc_start);
                        try
                        {
                            // Clearing to BackColor removes the previous frame, including any old
                            // selection rectangle.
                            internalGraphics.Clear(BackColor);
                            IntPtr hdc = internalGraphics.GetHdc();
                            // WM_PRINTCLIENT with PRF_CLIENT makes the native tree draw into the
                            // bitmap's device context instead of the screen.
                            Message message2 = Message.Create(base.Handle,
                                WM_PRINTCLIENT, hdc, (IntPtr)PRF_CLIENT);
                            this.DefWndProc(ref message2);
                            // The device context must be released before internalGraphics draws
                            // the overlay, since a Graphics cannot draw while its HDC is held.
                            internalGraphics.ReleaseHdc(hdc);

                            PaintSelectionRect(internalGraphics);
                            g.DrawImage(internalBitmap, 0, 0);
                        }
                        finally
                        {
                            if (g != null)
                                g.Dispose();
                        }
                        Win32.EndPaint(message.HWnd, ref ps);
                    }
                    else
                    {
                        base.WndProc(ref message);
                    }
                    break;

                case WM_ERASEBKGND:
                    // Skipped because the paint path clears its buffer itself; erasing the screen
                    // would flash the back color before each frame.
                    break;

                default:
                    base.WndProc(ref message);
                    break;
            }
        }

        #region Selection tracking
        private void PaintSelectionRect(Graphics g)
        {
            // Nothing is drawn unless a rectangle drag is active and the rectangle has size.
            if (selectionRect.IsEmpty || !treeDrag)
                return;

            Rectangle r = UIUtility.Singleton.NormalizeRectangle(selectionRect);

            g.FillRectangle(
                UIPalette.Singleton.SelectionBrushOverlay, r.X, r.Y, r.Width - 1, r.Height - 1);

            g.DrawRectangle(
                UIPalette.Singleton.SelectionPenThin, r.X, r.Y, r.Width - 1, r.Height - 1);
        }

        protected void SelectTreeNodesInRectangle(Rectangle r)
        {
            try
            {
                // Changes are batched between BeginUpdate and EndUpdate, and the finally runs
                // EndUpdate on the early return too.
                BeginUpdate();

                if (r.Width > SystemInformation.DragSize.Width || r.Height > SystemInformation.DragSize.Height)
                {
                    if (firstSelect)
                    {
                        firstSelect = false;
                        UnselectAllTreeNodes(); 
                    }
                }

                if (r.Width < SystemInformation.DragSize.Width)
                {
                    if (r.Height < SystemInformation.DragSize.Height)
                    {
                        return;     // nothing selected
                    }
                }

                foreach (TreeNode n in visibleNodes)
                {
                    if ((n.Tag as NodeExtra).Selectable)
                    {

                        Rectangle result = r;
                        Rectangle b = n.Bounds;
                        // Node bounds cover only the text, so they are widened left by the image
                        // width to include the icon; bounds X=40, Width=60 with 16-pixel images
                        // become X=24, Width=76.
                        if (n.ImageIndex >= 0)
                        {
                            int sz = n.TreeView.ImageList.ImageSize.Width;
                            b.X -= sz;
                            b.Width += sz;
                        }
                        result.Intersect(b);
                        bool val = !result.IsEmpty;

                        (n.Tag as NodeExtra).Selected = val;

                        if (val)
                            AddToTreeSelections(n);
                        else
                            RemoveFromTreeSelections(n);
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }


        protected void AddToTreeSelections(TreeNode n)
        {
            // In single-select mode the whole selection, Selected flags included, is cleared
            // before this node is added.
            if (!multiSelect)
                UnselectAllTreeNodes();

            if (selectedTreeNodes.Contains(n.Tag as NodeExtra))
                return;

            selectedTreeNodes.Add(n.Tag as NodeExtra);
        }

        protected void RemoveFromTreeSelections(TreeNode n)
        {
            if (!selectedTreeNodes.Contains(n.Tag as NodeExtra))
                return;

            selectedTreeNodes.Remove(n.Tag as NodeExtra);
        }

        /// <summary>
        /// Clear all selections on a tree view
        /// </summary>
        public void ClearSelections()
        {
            // Works like UnselectAllTreeNodes without update batching, and invalidates so the
            // cleared state is repainted.
            foreach (NodeExtra n in selectedTreeNodes)
            {
                n.Selected = false;
            }
            selectedTreeNodes.Clear();
            Invalidate();
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Any selection change that raises BeforeSelect is cancelled, so the tree's own
            // SelectedNode stays put and selection is tracked through NodeExtra.
            e.Cancel = true;
        }

        protected void SelectNode(TreeNode n)
        {
            // Unselectable nodes are refused with a message box and the selection is left as it
            // was.
            if (!(n.Tag as NodeExtra).Selectable)
            {
                EWM.MessageBox("You cannot select this item.", "Selection Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Shift must be the only modifier held, and root nodes have no parent, so they take
            // the toggle path below.
            if (Control.ModifierKeys == Keys.Shift && multiSelect && n.Parent != null)
            {
                // shift+click: select up to the closest selected sibling
                int index = n.Index;
                int closestSelectedIndex = -1;
                int closestSelectedIndexDistance = int.MaxValue;
                // Finds the selected sibling nearest by index; the strict < keeps the first found
                // on a tie, the lower index. Clicking index 5 with 1 and 8 selected gives
                // distances 4 and 3, so 8 wins; with 3 and 7 selected both are 2 away and 3 wins.
                foreach (TreeNode sib in n.Parent.Nodes)
                {
                    // ignore the node's self
                    if (sib.Index == index)
                        continue;

                    NodeExtra extra = sib.Tag as NodeExtra;
                    if (extra.Selected)
                    {
                        int distance = Math.Abs(index - sib.Index);
                        if (distance < closestSelectedIndexDistance)
                        {
                            closestSelectedIndexDistance = distance;
                            closestSelectedIndex = sib.Index;
                        }
                    }
                }
                // With no selected sibling the click falls through to a normal toggle.
                if (closestSelectedIndex != -1)
                {
                    try
                    {
                        // The loop covers both ends inclusively and marks each sibling in between
                        // selected; ones already listed are skipped by AddToTreeSelections.
                        BeginUpdate();

                        // select between 2 items
                        for (int i = Math.Min(index, closestSelectedIndex); i <= Math.Max(index, closestSelectedIndex); ++i)
                        {
                            TreeNode selectSib = n.Parent.Nodes[i];
                            NodeExtra sibExtra = selectSib.Tag as NodeExtra;
                            sibExtra.Selected = true;
                            AddToTreeSelections(selectSib);
                        }
                    }
                    finally
                    {
                        EndUpdate();
                    }

                    return;
                }
            }
            // normal selection
            {
                NodeExtra extra = n.Tag as NodeExtra;
                // Toggles the flag, then brings the list into line: added if now selected, removed
                // if not.
                extra.ToggleSelection();
                if (extra.Selected)
                    AddToTreeSelections(n);
                else
                    RemoveFromTreeSelections(n);
            }
        }

        public void UnselectAllTreeNodes()
        {
            try
            {
                BeginUpdate();

                foreach (NodeExtra n in selectedTreeNodes)
                {
                    n.Selected = false;
                }

                selectedTreeNodes.Clear();
            }
            finally
            {
                EndUpdate();
            }
        }
        #endregion

        private void BuildVisibleList()
        {
            visibleNodes = new ArrayList();
            if (Nodes != null)
            {
                // layer processing instead of recursion
                ArrayList toProcess = new ArrayList();
                toProcess.AddRange(Nodes);

                while (toProcess.Count > 0)
                {
                    TreeNode current = toProcess[0] as TreeNode;
                    toProcess.RemoveAt(0);

                    if (current.IsVisible)
                        visibleNodes.Add(current);

                    if (current.IsExpanded)
                        toProcess.AddRange(current.Nodes);
                }
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // The flag is cleared before invalidating, so the repaint skips the rectangle; Update
            // redraws the old area at once and capture is released.
            if (treeDrag)
            {
                treeDrag = false;
                Rectangle r = UIUtility.Singleton.NormalizeRectangle(selectionRect);
                Invalidate(r);
                Update();
                Capture = false;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // During either drag the wheel does not call OnMouseMove, which would resize the
            // rectangle or start an item drag.
            if (treeDrag || itemDrag)
                return;

            // this guys needs to be here due to the way the tree is drawing.  In a standard TreeView
            //  this situation cannot arise due to the native code.
            OnMouseMove(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (treeDrag)
            {
                // The pointer is clamped to the client area, so X = -5 becomes 0 and X = 500 in a
                // 300-wide control becomes 299; the anchor corner stays fixed.
                int newWidth = Math.Min(ClientRectangle.Width - 1, Math.Max(e.X, 0));
                int newHeight = Math.Min(ClientRectangle.Height - 1, Math.Max(e.Y, 0));
                Rectangle r1 = UIUtility.Singleton.NormalizeRectangle(selectionRect);
                selectionRect = Rectangle.FromLTRB(selectionRect.X, selectionRect.Y, newWidth, newHeight);

                SelectTreeNodesInRectangle(UIUtility.Singleton.NormalizeRectangle(selectionRect));
                // The old and new rectangles are both invalidated so the area the rectangle shrank
                // away from is repainted too.
                Rectangle r = UIUtility.Singleton.UnionRectangles(
                    r1,
                    UIUtility.Singleton.NormalizeRectangle(selectionRect));

                Invalidate(r);
                Update();
            }
            else if (itemDrag)
            {
                if (!selectionRect.Contains(e.X, e.Y))
                {
                    itemDrag = false;
                    Capture = false;
                    StartItemDrag();
                }
            }
            else
            {
                // Outside a drag, the node is previewed only when the pointer is over its text or
                // icon; the rest of the row cancels the preview.
                TreeNode n = GetNodeAt(e.X, e.Y);

                if (n != null)
                {
                    Rectangle b = n.Bounds;
                    if (n.ImageIndex >= 0)
                    {
                        int sz = n.TreeView.ImageList.ImageSize.Width;
                        b.X -= sz;
                        b.Width += sz;
                    }
                    if (b.Contains(e.X, e.Y))
                        SetPreview(n);
                    else
                        CancelPreview();
                }
                else
                {
                    CancelPreview();
                }
            }
        }

        /// <summary>
        /// Empty hooks for subclasses, called on each mouse move outside a drag, so they may run
        /// repeatedly for the same node.
        /// </summary>
        protected virtual void SetPreview(TreeNode n)
        {
        }

        protected virtual void CancelPreview()
        {
        }

        protected void StartItemDrag()
        {
            if (selectedTreeNodes == null || selectedTreeNodes.Count == 0)
                return;

            // DoDragDrop blocks until the drop ends and offers only Link; an accepted drop clears
            // the selection, a cancelled one keeps it.
            DragDropEffects d = DoDragDrop(selectedTreeNodes, DragDropEffects.Link);
            if (treeDrag)
            {
                treeDrag = false;
                Rectangle r = UIUtility.Singleton.NormalizeRectangle(selectionRect);
                Invalidate(r);
                Update();
                Capture = false;
            }
            if (d != DragDropEffects.None)
                UnselectAllTreeNodes();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            CancelPreview();
       }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Only the left button ends a drag.
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;

            if (treeDrag)
            {
                treeDrag = false;
                Rectangle r = UIUtility.Singleton.NormalizeRectangle(selectionRect);
                Invalidate(r);
                Update();
                Capture = false;
                visibleNodes.Clear();
                visibleNodes = null;
            }
            if (itemDrag)
            {
                itemDrag = false;
                Capture = false;
            }
        }
    }
}
