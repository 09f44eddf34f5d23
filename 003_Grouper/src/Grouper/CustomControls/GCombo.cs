/*
 * Builds a combo box from a GText edit field, a south-pointing arrow control and a drop-down
 * GComboListForm that hosts a GList, with optional extra controls laid out on the left. Selection
 * flows from the list into the text: List_SelectionChanged copies the single selected item's text
 * into gt. Closing the drop-down with Ok repeats that copy and raises OnSelectionChanged, while
 * Cancel restores the text saved by RunDropDown. Alt+Down opens the list, and Ctrl+Up/Down step
 * through the items without opening it. In read-only mode the text box is hidden, and OnPaint
 * draws the selected item in its bounds using the list's combo renderer.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Summary description for GCombo.
    /// </summary>
    public class GCombo : UIBaseControl
    {
        /// <summary>
        /// Signature for custom item rendering; DrawItem returns false when no handler is attached,
        /// otherwise it passes back the handler's result.
        /// </summary>
        public delegate bool DrawItemDelegate(GList list, int itemIndex, PaintEventArgs e, Rectangle r, bool inList);

        public delegate void OnSelectionChangedDelegate(GItem item);

        public enum Modes { DropDownEdit, DropDownList };

        /// <summary>
        /// Pixel gap used by SizeAndLayout before, between and after the extra controls, and
        /// between the text box and the arrow.
        /// </summary>
        protected const int kCS = 4;

        private GText gt;

        private DrawItemDelegate OnDrawItemFunc = null;
        private OnSelectionChangedDelegate OnSelectionChangedFunc = null;
        private EventHandler OnTextActivatedFunc = null;

        /// <summary>
        /// Stored and returned by Mode only; nothing else in this class reads it.
        /// </summary>
        protected GCombo.Modes mode = Modes.DropDownEdit;

        /// <summary>
        /// List form
        /// </summary>
        protected GComboListForm listForm;

        /// <summary>
        /// Extra controls
        /// </summary>
        protected ArrayList extraControls;

        /// <summary>
        /// Extra widht
        /// </summary>
        protected int extraWidth = 0;

        /// <summary>
        /// Pulldown arrow
        /// </summary>
        protected ArrowControl arrow;

        /// <summary>
        /// Text before drop down
        /// </summary>
        protected string beforeDropDown;

        /// <summary>
        /// Text box
        /// </summary>
        public GText TextBox
        {
            get
            {
                return gt;
            }
        }

        /// <summary>
        /// Read only
        /// </summary>
        [DefaultValueAttribute(false), 
        CategoryAttribute("Grouper"), 
        DescriptionAttribute("Text can only be changed programmatically or by making selections from drop down if ReaOnly == true")]
        public bool ReadOnly
        {
            get
            {
                return gt.ReadOnly;
            }
            set
            {
                // Hiding the text box in read-only mode lets OnPaint draw the selected item in its
                // place, and lets OnMouseUp open the drop-down on a left click anywhere on the
                // control.
                gt.ReadOnly = value;
                gt.Visible = !value;
            }
        }

        /// <summary>
        /// Text
        /// </summary>
        public override string Text
        {
            get
            {
                return gt.Text;
            }
            set
            {
                // The base setter raises OnTextChanged, whose copy reads this.Text back from gt
                // before gt is updated, so the next line is what puts the new value into the text
                // box.
                base.Text = value;
                gt.Text = value;
            }
        }

        /// <summary>
        /// Mode
        /// </summary>
        public GCombo.Modes Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// Custom tag of selected value
        /// </summary>
        public object SelectedTag
        {
            get
            {
                return List.SelectedTag;
            }
        }

        /// <summary>
        /// Selected index
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Returns the index of the first selected item, or -1 when nothing is selected.
                if (List.SelectedItems.Count > 0)
                {
                    return List.Items.IndexOf(List.SelectedItems[0] as GItem);
                }
                return -1;
            }

            set
            {
                List.SelectItem(value);
                // The handler is raised only if SelectItem left something selected, and it
                // receives the first selected item.
                if (OnSelectionChangedFunc != null && List.SelectedItems.Count > 0)
                {
                    OnSelectionChangedFunc(List.SelectedItems[0] as GItem);
                }
            }
        }

        /// <summary>
        /// OnDrawItem
        /// </summary>
        [CategoryAttribute("Grouper"), 
        DefaultValueAttribute(null), 
        DescriptionAttribute("Custom rendering of items")]
        public event DrawItemDelegate OnDrawItem
        {
            add
            {
                // Handlers are kept in private delegate fields so each raise site can check for
                // null before calling them.
                OnDrawItemFunc += value;
            }
            remove
            {
                OnDrawItemFunc -= value;
            }
        }

        /// <summary>
        /// On selection changed
        /// </summary>
        [CategoryAttribute("Grouper"), 
        DefaultValueAttribute(null), 
        DescriptionAttribute("When the selection is changed via the drop down")]
        public event OnSelectionChangedDelegate OnSelectionChanged
        {
            add
            {
                OnSelectionChangedFunc += value;
            }
            remove
            {
                OnSelectionChangedFunc -= value;
            }
        }

        /// <summary>
        /// On text activated
        /// </summary>
        [CategoryAttribute("Grouper"),
        DefaultValueAttribute(null), 
        DescriptionAttribute("User hit the enter key")]
        public event EventHandler OnTextActivated
        {
            add
            {
                OnTextActivatedFunc += value;
            }
            remove
            {
                OnTextActivatedFunc -= value;
            }
        }

        /// <summary>
        /// The list
        /// </summary>
        public GList List
        {
            get
            {
                return listForm.List;
            }
        }

        /// <summary>
        /// BuildArrow runs before InitializeComponent because the BackColor assignment there goes
        /// through the override, which colours the arrow only if it already exists; listForm must
        /// be created before anything reads List, which goes through listForm.
        /// </summary>
        public GCombo()
        {
            BuildArrow();

            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);

            InitializeComponent();

            listForm = new GComboListForm(this);
            listForm.OnDropDownClosed+=new GComboListForm.DropDownClosingDelegate(listForm_OnDropDownClosed);
            List.SelectionChanged+=new GList.GList_SelectionChangedDelegate(List_SelectionChanged);
            // The chained assignment gives the drop-down form, text box and list the control's
            // current font.
            listForm.Font = gt.Font = List.Font = Font;

            // Focus changes on either child repaint the control, so its look can follow the focus.
            arrow.LostFocus+=new EventHandler(Redraw);
            arrow.GotFocus+=new EventHandler(Redraw);
            gt.LostFocus+=new EventHandler(Redraw);
            gt.GotFocus+=new EventHandler(Redraw);
        }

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

        protected override void OnFontChanged(EventArgs e)
        {
            // Keeps the drop-down form, text box and list on the same font as the control.
            listForm.Font = gt.Font = List.Font = Font;
            base.OnFontChanged (e);
        }

        /// <summary>
        /// Add extra control
        /// </summary>
        public void AddExtraControl(Control c)
        {
            // The list is created lazily on the first added control.
            if (extraControls == null)
            {
                extraControls = new ArrayList();
            }

            // Anchor 0 stops docking from moving the control; SizeAndLayout places it instead.
            // TabStop false keeps tabbing out of it.
            c.Anchor = 0;
            c.TabStop = false;
            Controls.Add(c);
            extraControls.Add(c);

            SizeAndLayout();
        }

        /// <summary>
        /// Draw item
        /// </summary>
        public bool DrawItem(GList list, int itemIndex, PaintEventArgs e, Rectangle r, bool inList)
        {
            if (OnDrawItemFunc == null)
            {
                return false;
            }
            // When several handlers are attached, a multicast delegate call returns the result of
            // the last one invoked.
            return OnDrawItemFunc(list, itemIndex, e, r, inList);
        }

        /// <summary>
        /// Build arrow
        /// </summary>
        protected void BuildArrow()
        {
            // The arrow's fixed 14x10 size is what SizeAndLayout reserves at the right edge;
            // clicking it opens the drop-down.
            arrow = new ArrowControl();
            arrow.BackColor = BackColor;
            arrow.ArrowColor = Color.FromArgb(157, 170, 197);
            arrow.TabStop = false;
            arrow.ArrowStyle = ArrowControl.ArrowStyles.South;
            arrow.Click+=new EventHandler(OnArrowClicked);
            arrow.Size = new Size(14, 10);
            Controls.Add(arrow);
        }

        /// <summary>
        /// Back style
        /// </summary>
        public override Color BackColor
        {
            set
            {
                // This setter already runs inside InitializeComponent, before listForm exists,
                // hence the null checks. The list's background and alternate row colour both take
                // the value, so drop-down rows look alike.
                base.BackColor = value;
                if (arrow != null)
                {
                    arrow.BackColor = value;
                }
                if (gt != null)
                {
                    gt.BackColor = value;
                }
                if (listForm != null)
                {
                    listForm.BackColor = listForm.List.Appearance.BackgroundColor = listForm.List.Appearance.AlternateColor = value;
                }
            }
        }

        /// <summary>
        /// Paint background
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// Paint control
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // OnPaintBackground is empty, so this fill is the only background painting.
            using (SolidBrush brush = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            // In read-only mode gt is hidden, so the first sub-item of the selected item is drawn
            // here, clipped to the text box bounds.
            if (ReadOnly && List.SelectedItems.Count > 0)
            {
                // Paint the selected
                GItem selected = List.SelectedItems[0] as GItem;
                e.Graphics.SetClip(gt.Bounds);
                List.DM_ComboDrawItem(gt.Bounds, selected.SubItems[0], StringAlignment.Near, false, e, false);
                e.Graphics.ResetClip();
            }
        }

        /// <summary>
        /// Got focus
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            // Invalidate(true) also repaints the child controls.
            Invalidate(true);
            base.OnGotFocus (e);
        }

        /// <summary>
        /// Redraw
        /// </summary>
        protected void Redraw(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// LOst focus
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate(true);
            base.OnLostFocus (e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            Invalidate();
            base.OnBackColorChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Shift+Tab moves focus backwards among the parent's tab stops, wrapping around.
            // Returning true consumes the key.
            if (keyData == (Keys.Shift | Keys.Tab) && keyData == (Keys.Shift | Keys.Tab))
            {
                if (this.Parent != null)
                {
                    this.Parent.SelectNextControl(this, false, true, true, true);
                }
                return true;
            }
            else if (keyData == (Keys.Alt | Keys.Down))
            {
                // Alt+Down runs the drop down
                RunDropDown();
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Down))
            {
                // Ctrl+Down selects the next item. For example, with 5 items and index 4 selected,
                // curr becomes 5, next stays -1 and nothing changes. With no selection it picks
                // item 0. The key is consumed even when the list is empty.
                if (List.Items.Count > 0)
                {
                    int next = -1;
                    // If there's no selection then just pick the first one
                    if (List.SelectedItems.Count > 0)
                    {
                        int curr = List.Items.IndexOf(List.SelectedItems[0] as GItem) + 1;
                        if (curr < List.Items.Count)
                        {
                            next = curr;
                        }
                    }
                    else
                    {
                        next = 0;
                    }

                    // Select the new item
                    if (next != -1)
                    {
                        GItem item = List.Items[next];
                        List.SelectItem(item);
                        List.SetFocusedItem(item);

                        if (OnSelectionChangedFunc != null)
                        {
                            OnSelectionChangedFunc(List.SelectedItems[0] as GItem);
                        }
                    }
                }
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Up))
            {
                // Ctrl+Up mirrors Ctrl+Down. With index 0 selected, curr is -1 and nothing
                // changes; with no selection it picks the last item.
                if (List.Items.Count > 0)
                {
                    int prev = -1;
                    // If there's no selection then just pick the last one
                    if (List.SelectedItems.Count > 0)
                    {
                        int curr = List.Items.IndexOf(List.SelectedItems[0] as GItem) - 1;
                        if (curr >= 0)
                        {
                            prev = curr;
                        }
                    }
                    else
                    {
                        prev = List.Items.Count - 1;
                    }

                    // Select the new item
                    if (prev != -1)
                    {
                        GItem item = List.Items[prev];
                        List.SelectItem(item);
                        List.SetFocusedItem(item);
                        if (OnSelectionChangedFunc != null)
                        {
                            OnSelectionChangedFunc(List.SelectedItems[0] as GItem);
                        }
                    }
                }
                return true;
            }

            // Any other key gets the default command-key handling.
            return base.ProcessCmdKey (ref msg, keyData);
        }


        /// <summary>
        /// Selection changed
        /// </summary>
        private void List_SelectionChanged()
        {
            // The text is updated only when exactly one item is selected; with none or several it
            // keeps its current value.
            if (List.SelectedItems.Count == 1)
            {
                gt.Text = (List.SelectedItems[0] as GItem).Text;
                // Selecting all the text means the next keystroke replaces the copied item text.
                TextBox.SelectAll();

                // If readonly then we need to invalidate
                if (ReadOnly)
                {
                    // In read-only mode the text is painted by OnPaint rather than by gt, so only
                    // that area needs repainting.
                    Invalidate(gt.Bounds);
                }
            }
        }

        /// <summary>
        /// On arrow clicked
        /// </summary>
        private void OnArrowClicked(object sender, EventArgs e)
        {
            RunDropDown();
        }

        /// <summary>
        /// Run drop down
        /// </summary>
        protected void RunDropDown()
        {
            // The current text is saved so that a cancelled drop-down can restore it.
            beforeDropDown = gt.Text;
            listForm.Run();
        }

        /// <summary>
        /// Selects all
        /// </summary>
        public void SelectAll()
        {
            gt.SelectAll();
        }

        /// <summary>
        /// On drop down closed
        /// </summary>
        private void listForm_OnDropDownClosed()
        {
            // Cancel restores the saved text through the Text setter. Ok copies the selection into
            // the text and raises OnSelectionChanged, passing null when nothing is selected. Any
            // other result changes nothing.
            if (listForm.DropDownResult == GComboListForm.DropDownResults.Cancel)
            {
                Text = beforeDropDown;
            }
            else if (listForm.DropDownResult == GComboListForm.DropDownResults.Ok)
            {
                List_SelectionChanged();
                if (OnSelectionChangedFunc != null)
                {
                    OnSelectionChangedFunc(List.SelectedItems.Count == 0 ? null : List.SelectedItems[0] as GItem);
                }
            }
        }

        /// <summary>
        /// On layout
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
        }

        /// <summary>
        /// Size
        /// </summary>
        protected void SizeAndLayout()
        {
            // REsize the extra controls and get the sum of their width
            extraWidth = 0;
            // Extra controls are placed left to right at full height. For example, widths 20 and
            // 30 give the first control x=4 and extraWidth=28, and the second x=28 and
            // extraWidth=62, so the text box starts at 62.
            if (extraControls != null)
            {
                foreach (Control c in extraControls)
                {
                    if (extraWidth == 0)
                    {
                        extraWidth = kCS;
                    }
                    c.Bounds = new Rectangle(extraWidth, 0, c.Width, ClientRectangle.Height);
                    extraWidth+=kCS + c.Width;
                }
            }

            // For a width of 448 with no extras, the text box is 448-14-0-4 = 430 wide.
            gt.Bounds = new Rectangle(extraWidth, 0, ClientRectangle.Width - arrow.Width - extraWidth - kCS * 1, this.ClientRectangle.Height);
            // The arrow sits 2 px from the right edge and is centred vertically. For example, a
            // height of 25 gives y = 12-5 = 7.
            arrow.Bounds = new Rectangle(ClientRectangle.Width - arrow.Width - 2, ClientRectangle.Height / 2 - arrow.Height / 2, arrow.Width, arrow.Height);
        }

        /// <summary>
        /// On size changed
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // OnLayout is overridden to do nothing, so positions are recalculated only here, in
            // AddExtraControl and in the Font setter.
            SizeAndLayout();

            base.OnSizeChanged (e);
        }

        /// <summary>
        /// On mouse up
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // In read-only mode a left click anywhere opens the drop-down; every other click gets
            // the base handling.
            if (e.Button == MouseButtons.Left && ReadOnly)
            {
                Invalidate();
                RunDropDown();
            }
            else
            {
                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// Font
        /// </summary>
        public override Font Font
        {
            set
            {
                base.Font = value;
                // Layout is redone after the font change, and Invalidate(true) repaints the
                // children too.
                gt.Font = List.Font = Font;
                SizeAndLayout();
                Invalidate(true);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            gt.Text = this.Text;
            // Highlights the whole text after each change.
            SelectAll();
            base.OnTextChanged (e);
        }

        /// <summary>
        /// Find item by the text
        /// </summary>
        public GItem FindItemExact(string s)
        {
            // Returns the first item whose text matches case-sensitively, or null if none does.
            foreach (GItem item in List.Items)
            {
                if (string.Compare(item.Text, s, false) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Find item by the text
        /// </summary>
        public GItem FindItem(string s)
        {
            // Returns the first item whose text matches ignoring case (culture-aware), or null if
            // none does. The string indexer uses this method.
            foreach (GItem item in List.Items)
            {
                if (string.Compare(item.Text, s, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Add item with the text
        /// </summary>
        public int AddItem(string s)
        {
            GItem item = new GItem(s);
            List.Items.Add(item);
            // Returns the position that IndexOf reports for the newly added item.
            return List.Items.IndexOf(item);
        }

        /// <summary>
        /// Add item
        /// </summary>
        public int AddItem(GItem i)
        {
            List.Items.Add(i);
            return List.Items.IndexOf(i);
        }

        /// <summary>
        /// GItems
        /// </summary>
        public GItemCollection Items
        {
            get
            {
                return List.Items;
            }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        public GItem this[string t]
        {
            get
            {
                // The lookup ignores case.
                return FindItem(t);
            }
            set
            {
                AddItem(t);
            }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        public GItem this[int i]
        {
            get
            {
                return Items[i];
            }
            set
            {
                Items[i] = value;
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            gt = new Grouper.CustomControls.GText();
            SuspendLayout();
            // 
            // gt
            // 
            this.gt.AcceptReturn = true;
            this.gt.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.gt.EmptyText = "";
            this.gt.Location = new System.Drawing.Point(0, 0);
            this.gt.Name = "gt";
            this.gt.Size = new System.Drawing.Size(420, 24);
            this.gt.TabIndex = 0;
            this.gt.Text = "";
            this.gt.OnTextActivated += new System.EventHandler(this.OnTextActivatedInTextBox);
            // 
            // GCombo
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.Controls.Add(gt);
            this.Name = "GCombo";
            this.Size = new System.Drawing.Size(448, 25);
            ResumeLayout(false);
        }
        #endregion

        private void OnTextActivatedInTextBox(object sender, EventArgs e)
        {
            if (OnTextActivatedFunc != null)
            {
                // The text box's activation (AcceptReturn is set in InitializeComponent) is
                // re-raised with the combo as sender.
                OnTextActivatedFunc(this, e);
            }
        }
    }
}
