/*
 * Hosts one GList, placed 19 pixels below the panel's top and anchored on all four sides so it
 * resizes with the panel. Selection queries and clearing are forwarded to the list, and a
 * right-button release on the panel asks the list to show its main context menu.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
    public class GMPanel : PrimaryPanel
    {
        public GList list;
        #region Initialization
        private System.ComponentModel.IContainer components = null;

        public GMPanel()
        {
            InitializeComponent();
            // Set after InitializeComponent, because the list is only created there.
            list.ShowSelection = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        public object SelectedTag
        {
            get
            {
                return list.SelectedTag;
            }
        }

        public void ClearItems()
        {
            list.Clear();
        }

        public bool SelectOne()
        {
            return list.SelectOne();
        }

        public bool SelectOne(GItem item)
        {
            return list.SelectOne(item);
        }
        
        [Browsable(false)]
        public GItem SingleSelectedItem
        {
            get
            {
                return list.SingleSelectedItem();
            }
        }

        private void InitializeComponent()
        {
            this.list = new GList();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.AllowColumnReorder = true;
            this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.list.CustomComparer = null;
            this.list.GridStyle = GList.GridStyles.None;
            this.list.HeaderHeight = 18;
            this.list.ImageSize = 50;
            this.list.ItemHeight = 18;
            this.list.KeepOne = false;
            this.list.Location = new System.Drawing.Point(0, 19);
            this.list.MultiSelect = false;
            this.list.Name = "list";
            this.list.ScrollBarFlag = GList.ScrollBarFlags.VerticalScroll;
            this.list.ShowColumnHeaders = false;
            this.list.Size = new System.Drawing.Size(293, 200);
            this.list.SortColumn = -1;
            this.list.SortDirection = GList.SortDirections.Up;
            this.list.SubItemRenderer = null;
            this.list.TabIndex = 0;
            this.list.Text = "gList1";
            this.list.ViewMode = GList.ViewModes.Details;
            this.Controls.Add(this.list);
            this.Name = "GMPanel";
            this.Size = new System.Drawing.Size(293, 219);
            this.ResumeLayout(false);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The panel only gets mouse events for its own area, not for clicks on the list, so
            // the point is in panel coordinates.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                list.RunMainContextMenu(this, new Point(e.X, e.Y));
            }
        }
    }
}
