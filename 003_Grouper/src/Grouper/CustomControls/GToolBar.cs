/*
 * Lays out toolbar items in one row from left to right, each shown as either a generated bitmap
 * button or a control supplied by the caller, and moves any that don't fit into a context menu
 * opened from an arrow button. Callers add and remove GToolBarItem entries, and every such change,
 * resize or handle creation goes through Recalculate. Recalculate builds missing buttons, measures
 * the total width, positions the items that fit and refills the overflow menu. Layout is skipped
 * until a window handle exists, so the constructor forces one. Items marked persistent survive
 * ClearExceptPersistent.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Snapshot of a text editing position: the selection start and end, the caret index and the
    /// text itself.
    /// </summary>
    public class UndoState
    {
        public int startSelection = 0;
        public int endSelection = 0;
        public int caretIndex = 0;
        public string text;
    }

    // This class represents a toolbar. Items that don't fit are moved
    // to a drop-down menu behind an arrow button.

    public class GToolBar : UIBaseControl
    {
        protected const int kLEFT_INSET = 0;
        /// <summary>
        /// Space kept clear at the right edge, so layout stops this far short of the client width.
        /// </summary>
        protected const int kRIGHT_INSET = 8;

        /// <summary>
        /// Gap between neighbouring items, counted once for each pair.
        /// </summary>
        protected const int kSPACE = 8;

        /// <summary>
        /// Arrow button that is added to Controls only while some items overflow; clicking it opens
        /// dropDownMenu beside it.
        /// </summary>
        protected BitmapButton dropDownButton;
        protected System.Windows.Forms.ContextMenu dropDownMenu;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Ordered GToolBarItem list: order sets left-to-right placement, and the trailing items
        /// are the first to overflow.
        /// </summary>
        protected ArrayList items = new ArrayList();


        public GToolBar()
        {
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            InitializeComponent();

            // Recalculate does nothing until a handle exists, so forcing one here lets items lay
            // out as soon as they are added.
            CreateHandle();

            // The arrow button is built here but left out of Controls; Recalculate attaches it
            // only when needed.
            dropDownButton = new BitmapButton();
            dropDownButton.PictureID = "MainWindowButtonsArrow01.png";
            dropDownButton.AutoSize();
            dropDownButton.BackColor = Color.Transparent;
            dropDownButton.UserClicked += new System.EventHandler(dropDownButton_UserClicked);

            dropDownMenu = new ContextMenu();
        }

        protected override void Dispose(bool disposing) {
            if( disposing ) {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose (disposing);
        }

        /// <summary>
        /// Appends the item, so it is placed rightmost; its button is built lazily by Recalculate.
        /// </summary>
        public void AddItem (GToolBarItem i) {
            if (IsDisposed)
                return;

            items.Add (i);
            Recalculate();
        }

        /// <summary>
        /// Matches items by Element reference and removes only the first match.
        /// </summary>
        public void RemoveItem (GUIElement e) {
            if (IsDisposed) {
                return;
            }

            foreach (GToolBarItem i in items) {
                if (i.Element == e) {

                    // If any of the control's children have the focus, shift the focus to the parent toplevel control
                    if ((i.Control != null) && i.Control.ContainsFocus && (TopLevelControl != null)) {

                        // Focus is moved away before the child is detached, so it doesn't stay on
                        // a control leaving the toolbar.
                        TopLevelControl.Select();
                        TopLevelControl.Focus();
                    }

                    // An item holds either a caller control or a generated button, because
                    // Recalculate builds a button only when both are null.
                    if (i.Control != null) {

                        Controls.Remove (i.Control);
                    }
                    else if (i.button != null) {

                        Controls.Remove (i.button);
                    }
                    
                    items.Remove (i);
                    Recalculate();
                    // Leaving the loop right after changing items keeps the ArrayList enumerator
                    // from throwing on its next step.
                    break;
                }
            }
        }

        public void Clear() {
            if (IsDisposed) {
                return;
            }

            items.Clear();
            // This also removes the arrow button; Recalculate re-adds it if overflow occurs.
            Controls.Clear();
            Recalculate();
        }

        public void ClearExceptPersistent() {
            if (IsDisposed) {
                return;
            }

            // Does nothing while the application's command state reports that the grouper is
            // closing.
            if (BriraRex.Core.App.AppInstance != null && BriraRex.Core.App.AppInstance.Commands != null && BriraRex.Core.App.AppInstance.Commands.GrouperClosing)
                return;

            // Iterating over a shallow copy lets items be removed from the original list inside
            // the loop.
            foreach (GToolBarItem i in items.Clone() as ArrayList) {
                if (!i.Persistent) {

                    items.Remove (i);

                    Control c = (i.Control != null) ? i.Control : i.button;

                    if ((c != null) && Controls.Contains (c)) {

                        // A focused child hands focus to the toolbar itself before it is removed.
                        if (c.ContainsFocus && Visible && IsHandleCreated && !IsDisposed)
                            Focus();

                        Controls.Remove (c);
                    }
                }
            }

            Recalculate();
        }

        /// <summary>
        /// Returns the item's button rectangle in screen coordinates when the button is on the
        /// toolbar, the arrow's rectangle when the arrow is shown, the whole toolbar otherwise, and
        /// Rectangle.Empty for an item not in the list.
        /// </summary>
        public Rectangle GetItemScreenRect (GToolBarItem item) {
            foreach (GToolBarItem gToolBarItem in items) {

                if (gToolBarItem == item) {

                    if (Controls.Contains (gToolBarItem.button))
                    {
                        return RectangleToScreen (gToolBarItem.button.Bounds);
                    }
                    else if (Controls.Contains (dropDownButton))
                    {
                        return RectangleToScreen(dropDownButton.Bounds);
                    }

                    return RectangleToScreen (ClientRectangle);
                }
            }

            return Rectangle.Empty;
        }

        protected override void OnSizeChanged (System.EventArgs e) {
            // Layout runs before the base raises SizeChanged, so handlers see the new positions.
            Recalculate();
            base.OnSizeChanged(e);
        }

        protected override void OnHandleCreated (System.EventArgs e) {
            base.OnHandleCreated (e);
            // Lays out items added before the handle existed, which Recalculate skipped at the
            // time.
            Recalculate();
        }

        protected void Recalculate() {
            if (IsDisposed || !IsHandleCreated) {
                return;
            }

            foreach (GToolBarItem i in items) {

                // A button is built only once per item; later passes reuse it.
                if ((i.button == null) && (i.Control == null)) {

                    // Create the button or control
                    i.button = new BitmapButton();

                    // The picture loaded for the button is also passed to the element's menu
                    // picture, so the overflow menu shows the same icon.
                    if (i.ButtonImageID != null) {

                        i.button.PictureID = i.ButtonImageID;

                        // Set the menu item's picture from the image ID
                        i.Element.SetMenuPictureFromButtonImage(i.button.Picture);
                        i.button.Enabled = i.Element.Enabled;
                    }
                    else if (i.Control == null) {
                        i.button.Text = i.Element.Text;
                        i.button.Font = UIPalette.Singleton.kBUTTON_FONT;
                        i.button.BackColor = Color.Transparent ;

                        if (i.OverlayImageID != null) {

                            i.button.OverlayID = i.OverlayImageID;
                            
                            // Set the menu item's picture from the image ID
                            i.Element.SetMenuPicture(i.button.Overlay);
                            i.button.Enabled = i.Element.Enabled;
                        }
                    }
                    else
                    {
                        // There's a control, just enable it.
                        i.Control.Enabled = i.Element.Enabled;
                    }
                    
                    // Set button's mouse over menu
                    if (i.button != null) {
                        i.button.TooltipText = i.Element.Text;

                        i.button.BackColor = Color.Transparent;
                    }
                }

                // Runs on every pass, not only at creation, so AddControl and AutoSize repeat for
                // existing buttons each time.
                if( i.button != null ) {
                    // Set up the callbacks
                    i.Element.AddControl (i.button);

                    // Set the control's size
                    i.button.AutoSize ();
                }
            }

            int x = 0;
            int maxWidth = ClientRectangle.Width - kRIGHT_INSET;

            int width = 0;
            
            // Figure out how long the whole thing is
            foreach (GToolBarItem item in items) {
                if (item.button == null) {
                    width += item.Control.Width;
                }
                else {
                    width += item.button.Width;
                }
            }

            // n items have n - 1 gaps; items 40, 24 and 40 wide give 104 + 2 * 8 = 120.
            width += (items.Count == 0) ? 0 : (items.Count - 1) * kSPACE;

            // Figure out how far across we can go
            int right = (width <= maxWidth) ? ClientRectangle.Width - kRIGHT_INSET : ClientRectangle.Width - kRIGHT_INSET - dropDownButton.Width;

            int index = 0;

            // Position everything
            {
                GToolBarItem sItem;
                // index survives the loop and marks the first item that overflows.
                for (; index < items.Count; index++) {
                    sItem = items[index] as GToolBarItem;
                    Control control = (sItem.button == null) ? sItem.Control : sItem.button;

                    // Set up the bounds rect
                    Rectangle bounds = new Rectangle (x, ClientRectangle.Height / 2 - control.Height / 2, control.Width, control.Height);

                    // If it's too far right, break
                    if (bounds.Right > right)
                        break;

                    control.Bounds = bounds;
                    if (!Controls.Contains (control))
                        Controls.Add (control);

                    // Items 40 and 24 wide sit at x = 0 and x = 48, leaving x at 80.
                    x += control.Width + kSPACE;
                }
            }
            
            // If there are buttons left over, add them to the drop-down button's menu.
            if (index < items.Count) {
                GToolBarItem item;

                // Prepare the menu
                dropDownMenu.MenuItems.Clear();

                if (!Controls.Contains (dropDownButton))
                    Controls.Add (dropDownButton);

                // The arrow sits at x, one gap past the last placed item.
                dropDownButton.Location = new Point (x, ClientRectangle.Height / 2 - dropDownButton.Height / 2);

                // Add any unshown items to the context menu
                for (; index < items.Count; index++) {
                    item = items[index] as GToolBarItem;
                    Control control = (item.button == null) ? item.Control : item.button;

                    // Detaches overflowing controls that were placed by an earlier, wider layout.
                    if (Controls.Contains (control))
                        Controls.Remove (control);

                    try {
                                MenuItem menuItem;

                        // Buttons contribute the element's own menu item, while caller controls
                        // get a disabled placeholder entry.
                        if (control is BitmapButton) {

                            menuItem = item.Element.GetMenuItem();
                            dropDownMenu.MenuItems.Add (menuItem);
                        }
                        else {
                            menuItem = new MenuItem(item.Control.Text + " is not available at this size.");
                            menuItem.Enabled = false;
                            dropDownMenu.MenuItems.Add (menuItem);
                        }
                    }
                    catch {}
                }
            }
            else {
                // There are no additional controls, so just hide the drop-down button
                if (Controls.Contains (dropDownButton))
                    Controls.Remove (dropDownButton);
            }
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }

        private void dropDownButton_UserClicked(object sender, EventArgs e) {
            // Opens the menu at the arrow's right edge, halfway down.
            dropDownMenu.Show (dropDownButton, new System.Drawing.Point(dropDownButton.Width, dropDownButton.Height / 2));
        }

        /// <summary>
        /// Left empty so nothing is painted here; OnPaint handles the background.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent) {
            // Suppress default background black painting
        }

        protected override void OnPaint(PaintEventArgs e) {

            // A transparent toolbar uses the base background painting; any other BackColor is
            // ignored in favour of a fixed Gainsboro fill.
            if (BackColor == Color.Transparent) {
                base.OnPaintBackground (e);
            }
            else {
                e.Graphics.FillRectangle (Brushes.Gainsboro, ClientRectangle);
            }
        }
    }

    /// <summary>
    /// Pairs a GUIElement with how it appears on the toolbar: an image button, a text button with
    /// an optional overlay, or a control supplied by the caller.
    /// </summary>
    public class GToolBarItem {

        protected Grouper.CustomControls.GUIElement element;
        protected string buttonImageID;
        protected string overlayImageID;
        protected Control control;

        /// <summary>
        /// Set by GToolBar.Recalculate when both this and Control are null, and it stays null for
        /// items that carry a Control.
        /// </summary>
        public BitmapButton button;

        /// <summary>
        /// Only items with this set to true survive ClearExceptPersistent.
        /// </summary>
        protected bool persistent = false;

        public GToolBarItem (GUIElement _element, string _buttonImageId) {
            element = _element;
            buttonImageID = _buttonImageId;
        }

        /// <summary>
        /// Element must be set before the item is laid out, because Recalculate reads its Text and
        /// Enabled.
        /// </summary>
        public GToolBarItem () {
        }

        public GUIElement Element {

            get {
                return element;
            }

            set {
                element = value;
            }
        }

        public string ButtonImageID {

            get {
                return buttonImageID;
            }

            set {
                buttonImageID = value;
            }
        }

        public string OverlayImageID {

            get {
                return overlayImageID;
            }

            set {
                overlayImageID = value;
            }
        }

        /// <summary>
        /// When this is set before layout, the toolbar places this control itself and uses its
        /// Width instead of building a button.
        /// </summary>
        public Control Control {

            get {
                return control;
            }

            set {
                control = value;
            }
        }

        public bool Persistent {

            get {
                return persistent;
            }

            set {
                persistent = value;
            }
        }
    }
}
