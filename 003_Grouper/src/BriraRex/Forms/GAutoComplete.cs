/*
 * Shows a drop-down list of suggestions under a GTextBox as the user types, and writes the chosen
 * entry back into that text box. Text changes in the box, and Down or Ctrl+F4, rebuild the list by
 * passing each candidate to Match and keeping the ones that return a string. Up and Down move the
 * selection held in selectedItem. Enter, or activating an item in the list, calls OnAutoComplete
 * with the candidate object and then replaces parent.AutoCompleteText. The window is shown and
 * positioned through Win32 calls so that it never takes activation from the form that owns the
 * text box.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms
{
    public class GAutoComplete : System.Windows.Forms.Form
    {
        /// <summary>
        /// Text box that drives the popup: its events rebuild, navigate and hide the list, and the
        /// popup is placed directly below it.
        /// </summary>
        protected GTextBox parent;

        /// <summary>
        /// Candidates scanned in full on every rebuild; each kept element is stored in its item's
        /// Tag and handed to OnAutoComplete.
        /// </summary>
        protected System.Collections.ICollection autoCompleteList;

        /// <summary>
        /// Win32 values for ShowWindow and SetWindowPos; ShowAutoComplete combines
        /// SW_SHOWNOACTIVATE, HWND_TOPMOST and SWP_NOACTIVATE to show the popup above other windows
        /// without activating it.
        /// </summary>
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SWP_NOSIZE = 1;
        private const int SWP_NOMOVE = 2;
        private const int SWP_NOZORDER = 4;
        private const int SWP_NOREDRAW = 8;
        private const int SWP_NOACTIVATE = 16;
        private const int SWP_FRAMECHANGED = 32;
        private const int SWP_SHOWWINDOW = 64;
        private const int SWP_HIDEWINDOW = 128;
        private const int SWP_NOCOPYBITS = 256;
        private const int SWP_NOOWNERZORDER = 512;
        private const int SWP_NOSENDCHANGING = 1024;
        private const int SWP_DRAWFRAME = 32;
        private const int SWP_NOREPOSITION = 512;
        private const int SWP_DEFERERASE = 8192;
        private const int SWP_ASYNCWINDOWPOS = 16384;

        private const int HWND_TOP = 0;
        private const int HWND_BOTTOM = 1;
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;

        /// <summary>
        /// Message ids that DefWndProc intercepts.
        /// </summary>
        private const int WM_NCHITTEST = 132;
        private const int HTTRANSPARENT = -1;
        private const int WM_SETFOCUS = 7;

        [DllImport("user32.dll")]
        private static extern bool ShowWindow
          (IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(
           IntPtr hWnd,             // window handle
           IntPtr hWndInsertAfter,  // placement-order handle
           int X,                   // horizontal position
           int Y,                   // vertical position
           int cx,                  // width
           int cy,                  // height
           uint uFlags);            // window positioning flags

        /// <summary>
        /// Adds the drop-shadow class style when CS_DROPSHADOW is non-zero, plus no-activate and
        /// topmost extended styles, so clicking the popup leaves the text box's form active. The
        /// instance fields read here are set by their initializers before any constructor body
        /// runs, so they are ready when the handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | CS_DROPSHADOW;
                cp.ExStyle = cp.ExStyle
                    | WS_EX_NOACTIVATE
                    | WS_EX_TOPMOST;
                return cp;
            }
        }

        /// <summary>
        /// For WM_SETFOCUS, wParam holds the handle of the window that lost focus, and focusing
        /// that control again hands focus straight back. Hit tests on the form itself report
        /// transparent, so the form's own uncovered area does not take mouse input.
        /// </summary>
        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            Control ctrl;

            switch (m.Msg)
            {
                case WM_SETFOCUS:
                    if (m.WParam == IntPtr.Zero)
                        return;

                    ctrl = System.Windows.Forms.Control.FromHandle(m.WParam);
                    if (ctrl != null)
                    {
                        ctrl.Focus();
                        return;
                    }

                    return;

                case WM_NCHITTEST:
                    // Causes window to be invisible to WinForms
                    m.Result = (IntPtr)(HTTRANSPARENT);
                    return;
            }

            base.DefWndProc(ref m);
        }

        /// <summary>
        /// Swallowing WM_CONTEXTMENU before base processing stops any context menu from opening
        /// over the popup.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_CONTEXTMENU = 0x007B;

            // Suppress the context menu
            if (m.Msg == WM_CONTEXTMENU)
            {
                m.Result = System.IntPtr.Zero;
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// The owning form's handlers are attached only on the first show, guarded by
        /// eventHandlersAdded, because parent.FindForm() needs the text box to sit on a form. After
        /// that, moving, resizing or showing/hiding that form hides the popup, and closing it
        /// closes the popup.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible == true && !eventHandlersAdded)
            {
                eventHandlersAdded = true;
                parent.FindForm().SizeChanged += new EventHandler(this.GAutoComplete_ParentStateChanged);
                parent.FindForm().LocationChanged += new EventHandler(this.GAutoComplete_ParentStateChanged);
                parent.FindForm().Closed += new EventHandler(this.GAutoComplete_ParentClosed);
                parent.FindForm().VisibleChanged += new EventHandler(this.GAutoComplete_ParentStateChanged);
            }
        }

        /// <summary>
        /// Returns true when the key was consumed: Escape hides the popup, and Enter reports the
        /// selected candidate and writes the formatted text. While the popup is hidden, no key is
        /// handled here.
        /// </summary>
        public bool ProcessCommandKey(ref Message msg, Keys keyData)
        {
            if (Visible == true)
            {
                // ESC pressed, hide GAutoComplete.
                if (keyData == Keys.Escape)
                {
                    HideAutoComplete();
                    return true;
                }

                // Enter pressed, putting AutoComplete.
                if (keyData == Keys.Enter || keyData == Keys.Enter)
                {
                    // The callback runs before AutoCompleteText is replaced, so it sees the text
                    // box contents as they were before completion.
                    if (OnAutoComplete != null)
                    {
                        OnAutoComplete((gList1.SelectedItems[0] as GItem).Tag);
                    }

                    parent.AutoCompleteText = SelectedItemFormatted;

                    HideAutoComplete();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The handler receives the original element from autoCompleteList, taken from the selected
        /// item's Tag, not its display string.
        /// </summary>
        public delegate void OnAutoCompleteDelegate(object o);
        public OnAutoCompleteDelegate OnAutoComplete;

        private System.ComponentModel.Container components = null;

        private GList gList1;

        /// <summary>
        /// Evaluates to 0 unless IsXP returns true, in which case ORing it in CreateParams has no
        /// effect.
        /// </summary>
        private int CS_DROPSHADOW = UIUtility.Singleton.IsXP() ? 0x20000 : 0;
        private int WS_EX_NOACTIVATE = 0x8000000;
        private int WS_EX_TOPMOST = 0x8;

        private bool eventHandlersAdded = false;

        /// <summary>
        /// Index into gList1.Items for keyboard navigation; -1 means no item is current.
        /// </summary>
        private int selectedItem = -1;

        /// <summary>
        /// Hooks the text box events first, then builds a single-column list sorted ascending on
        /// that column with KeepOne set, using the text box's font so entries match the typed text.
        /// </summary>
        public GAutoComplete(GTextBox _parent, System.Collections.ICollection _autoCompleteList)
        {
            parent = _parent;
            parent.TextChanged += new EventHandler(parent_TextChanged);
            parent.KeyDown += new KeyEventHandler(parent_KeyDown);
            parent.LostFocus += new EventHandler(parent_LostFocus);

            autoCompleteList = _autoCompleteList;

            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.UserMouse, true);
            this.SetStyle(ControlStyles.ResizeRedraw, false);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
           
            App.FixFPU();

            InitializeComponent();

            // Setting the alternate row color equal to the background gives every row the same
            // color.
            this.gList1.Appearance.AlternateColor = this.gList1.Appearance.BackgroundColor;
            this.gList1.Appearance.ItemFont = parent.Font;
            gList1.BorderStyle = BorderStyle.FixedSingle;
            gList1.GridStyle = GList.GridStyles.None;

            gList1.SortColumn = 0;
            gList1.SortDirection = GList.SortDirections.Up;
            gList1.KeepOne = true;

            gList1.Columns.Add(new GColumn("String"));

            gList1.Columns[0].Width = gList1.ClientRectangle.Width - 40;

            gList1.ActivateItems += new GList.GList_ActivationDelegate(list_ActivateItems);
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.gList1 = new Grouper.CustomControls.GList();
            this.SuspendLayout();
            // 
            // gList1
            // 
            this.gList1.AllowColumnReorder = true;
            this.gList1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.gList1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gList1.CustomComparer = null;
            this.gList1.GridStyle = Grouper.CustomControls.GList.GridStyles.Both;
            this.gList1.HeaderHeight = 32;
            this.gList1.ImageSize = 32;
            this.gList1.ItemHeight = 16;
            this.gList1.Location = new System.Drawing.Point(0, 0);
            this.gList1.MultiSelect = false;
            this.gList1.Name = "gList1";
            this.gList1.ShowColumnHeaders = false;
            this.gList1.Size = new System.Drawing.Size(296, 280);
            this.gList1.SortColumn = -1;
            this.gList1.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
            this.gList1.SubItemRenderer = null;
            this.gList1.TabIndex = 0;
            this.gList1.Text = "gList1";
            this.gList1.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
            this.gList1.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.gList1_SelectionChanged);
            // 
            // GAutoComplete
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.ControlBox = false;
            this.Controls.Add(this.gList1);
            this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GAutoComplete";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Anchors the popup at the text box's bottom-left corner in screen coordinates. For
        /// example, a box at screen (100, 200) with height 20 puts the popup at (100, 220). The
        /// width follows the box's client width, and the height keeps whatever the last rebuild
        /// set.
        /// </summary>
        private void ShowAutoComplete()
        {
            System.Drawing.Point p = parent.PointToScreen(new System.Drawing.Point(0, parent.Size.Height));
            SetWindowPos(Handle, (IntPtr)HWND_TOPMOST, p.X, p.Y, parent.ClientRectangle.Width, Height,
                SWP_NOACTIVATE);

            ShowWindow(Handle, SW_SHOWNOACTIVATE);
        }

        /// <summary>
        /// Only hides the window; the list contents and selectedItem stay as they are until the
        /// next rebuild.
        /// </summary>
        private void HideAutoComplete()
        {
            Visible = false;
        }

        /// <summary>
        /// Returns the display text for a candidate, or null to leave it out; this base version
        /// leaves every candidate out.
        /// </summary>
        protected virtual string Match(object d)
        {
            return null;
        }


        /// <summary>
        /// The single selected item's text plus "; ", for example "Smith" becomes "Smith; ". Any
        /// other selection count gives an empty string.
        /// </summary>
        protected virtual string SelectedItemFormatted
        {
            get
            {
                if (gList1.SelectedItems != null && gList1.SelectedItems.Count == 1)
                    return (gList1.SelectedItems[0] as GItem).Text + "; ";

                return "";
            }
        }

        /// <summary>
        /// Any edit clears selectedItem first; empty text hides the popup without rebuilding.
        /// </summary>
        private void parent_TextChanged(object sender, EventArgs e)
        {
            selectedItem = -1;

            if (parent.AutoCompleteText == "")
            {
                HideAutoComplete();
                return;
            }

            using (gList1.GetUpdateContext())
            {
                gList1.Clear();

                foreach (object o in autoCompleteList)
                {
                    string s = Match(o);

                    if (s != null)
                    {
                        GItem l = new GItem(s);
                        l.Tag = o;

                        gList1.Items.Add(l);
                    }
                }

                if (gList1.Items.Count == 0)
                {
                    HideAutoComplete();
                }
                else
                {
                    // Shows at most ten rows, plus two pixels. For example, 3 matches with
                    // ItemHeight 16 give 3*16+2 = 50, and 25 matches give 10*16+2 = 162.
                    int MAX_ITEM_COUNT = 10;

                    if (gList1.Items.Count < MAX_ITEM_COUNT)
                        MAX_ITEM_COUNT = gList1.Items.Count;

                    Height = (MAX_ITEM_COUNT * gList1.ItemHeight) + 2;
                    gList1.SetBounds(0, 0, Width, Height);

                    // Preselecting the first match lets Enter complete immediately without any
                    // arrow keys.
                    gList1.Items[0].Selected = true;
                    selectedItem = 0;

                    if (!Visible)
                        ShowAutoComplete();
                }
            }
        }

        /// <summary>
        /// While the popup is visible, Down and Up wrap around: with 4 items, Down from index 3
        /// goes to 0 and Up from 0 goes to 3. Handled stops the text box from acting on the arrow.
        /// Any other key still reapplies the current selection and scrolls it into view.
        /// </summary>
        private void parent_KeyDown(object sender, KeyEventArgs e)
        {
            if (Visible == true)
            {
                if (e.KeyCode == Keys.Down && e.Modifiers == Keys.None)
                {
                    selectedItem++;
                    if (selectedItem >= gList1.Items.Count)
                        selectedItem = 0;

                    e.Handled = true;
                }

                if(e.KeyCode == Keys.Up && e.Modifiers == Keys.None)
                {
                    selectedItem--;
                    if (selectedItem < 0)
                        selectedItem = gList1.Items.Count - 1;
    
                    e.Handled = true;
                }

                if (selectedItem != -1)
                {
                    gList1.MakeVisible(selectedItem);
                    gList1.Items[selectedItem].Selected = true;
                }
            }
            else if ((e.KeyCode == Keys.Down && e.Modifiers == Keys.None) || (e.KeyCode == Keys.F4 && (int)e.Modifiers == (int)Keys.Control))
            {
                selectedItem = 0;
                e.Handled = true;

                using (gList1.GetUpdateContext())
                {
                    gList1.Clear();

                    foreach (object o in autoCompleteList)
                    {
                        string s = Match(o);

                        if (s != null)
                        {
                            GItem l = new GItem(s);
                            l.Tag = o;

                            gList1.Items.Add(l);
                        }
                    }

                    if (gList1.Items.Count == 0)
                    {
                        HideAutoComplete();
                    }
                    else
                    {
                        int MAX_ITEM_COUNT = 10;

                        if (gList1.Items.Count < MAX_ITEM_COUNT)
                            MAX_ITEM_COUNT = gList1.Items.Count;

                        Height = (MAX_ITEM_COUNT * gList1.ItemHeight) + 2;
                        gList1.SetBounds(0, 0, Width, Height);

                        gList1.Items[0].Selected = true;
                        selectedItem = 0;

                        if (!Visible)
                            ShowAutoComplete();
                    }
                }
            }
        }

        /// <summary>
        /// Resyncs selectedItem with a selection made in the list itself, for example by mouse,
        /// setting it to the index of the first selected item. If nothing is selected, it is left
        /// unchanged.
        /// </summary>
        private void gList1_SelectionChanged()
        {
            if (selectedItem != -1 && gList1.Items[selectedItem].Selected == false)
            {
                int i = 0;
                foreach (GItem o in gList1.Items)
                {
                    if (o.Selected == true)
                    {
                        selectedItem = i;
                        break;
                    }

                    i++;
                }
            }
        }

        private void GAutoComplete_ParentClosed(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Focus moving into the popup keeps it open; any other loss of focus hides it.
        /// </summary>
        private void parent_LostFocus(object sender, System.EventArgs e)
        {
            if (!ContainsFocus)
                HideAutoComplete();
        }

        private void GAutoComplete_ParentStateChanged(object sender, EventArgs e)
        {
            HideAutoComplete();
        }

        /// <summary>
        /// Works like Enter in ProcessCommandKey, but leaves the popup visible afterwards.
        /// </summary>
        private void list_ActivateItems()
        {
            if (OnAutoComplete != null)
            {
                OnAutoComplete((gList1.SelectedItems[0] as GItem).Tag);
            }

            parent.AutoCompleteText = SelectedItemFormatted;
        }
    }
}
