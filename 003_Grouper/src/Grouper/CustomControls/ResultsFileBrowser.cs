/*
 * Shows results files in a GList and gives each row an image. The constructor builds a 16×16 and a
 * 32×32 system icon provider plus a local file image provider, and registers them with the list's
 * details and thumbnail provider collections. It keeps the index each registration returns.
 * SetAllImages sends every item through SetItemImage, which sets per-extension type icons and may
 * swap in a local image. The local provider can also report an image later through
 * lfip_OnImageReady, which replaces the item's thumbnail on the UI thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using BriraRex.Forms;

namespace Grouper.CustomControls
{    
    public class ResultsFileBrowser : Grouper.CustomControls.PrimaryPanel 
    {
        public GList list;
        protected Hashtable mapSmallIcons = new Hashtable();
        protected Hashtable mapLargeIcons = new Hashtable();
        protected SysImageListProvider smallIcons;
        protected SysImageListProvider largeIcons;
        protected LocalFileImageProvider lfip;
        /// <summary>
        /// Positions returned when the providers were added to the list's provider collections;
        /// each GImageIndex pairs one of these with an image index inside that provider.
        /// </summary>
        protected int kSMALL_ICON_PROVIDER;
        protected int kLARGE_ICON_PROVIDER;
        protected int kLARGE_LOCAL_PROVIDER;

        private System.ComponentModel.Container components = null;

        public ResultsFileBrowser()
        {
            // This must run before the providers are registered, because it is what creates list.
            InitializeComponent();
            //make icon providers
            smallIcons = new SysImageListProvider();
            smallIcons.IconSize = new Size(16,16);
            smallIcons.ImageListSize = SysImageListSize.smallIcons;
            largeIcons = new SysImageListProvider();
            largeIcons.IconSize = new Size(32,32);
            largeIcons.ImageListSize = SysImageListSize.largeIcons;
            lfip = new LocalFileImageProvider();
            lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
            kSMALL_ICON_PROVIDER = list.DetailsModeImageProviders.Add(smallIcons);
            kLARGE_ICON_PROVIDER = list.ThumbnailModeImageProviders.Add(largeIcons);
            kLARGE_LOCAL_PROVIDER = list.ThumbnailModeImageProviders.Add(lfip);
        }
        /// <summary>
        /// Thread-agnostic handler: off the UI thread it re-posts itself with BeginInvoke, and on
        /// the UI thread it updates only items still in the list.
        /// </summary>
        private void lfip_OnImageReady(int index, object item)
        {
            GItem gitem = item as GItem;
            if (InvokeRequired)
            {
                BeginInvoke(new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady), new object[]{index, gitem});
            }
            else
            {
                if (list.Items.Contains(gitem))
                    gitem.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLARGE_LOCAL_PROVIDER, index);
            }
        }
        #region Component Designer generated code
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.list = new Grouper.CustomControls.GList();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.AllowColumnReorder = true;
            this.list.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.list.CustomComparer = null;
            this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Vertical;
            this.list.HeaderHeight = 20;
            this.list.ImageSize = 75;
            this.list.ItemHeight = 20;
            this.list.KeepOne = false;
            this.list.Location = new System.Drawing.Point(0, 19);
            this.list.MultiSelect = true;
            this.list.Name = "list";
            this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
            this.list.ShowColumnHeaders = true;
            this.list.Size = new System.Drawing.Size(344, 172);
            this.list.SortColumn = -1;
            this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.Up;
            this.list.SubItemRenderer = null;
            this.list.TabIndex = 0;
            this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
            // 
            // ResultsFileBrowser
            // 
            this.Controls.Add(this.list);
            this.Name = "ResultsFileBrowser";
            this.Size = new System.Drawing.Size(344, 192);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Expects item.Tag to be a ResultsFile; any other Tag makes rf null and the rf.Name reads
        /// throw.
        /// </summary>
        protected void SetItemImage(GItem item)
        {
            ResultsFile rf = item.Tag as ResultsFile;
            item.SubItems[0].DetailsModeImageIndexes[0] = GetSmallTypeIcon(rf.Name);
            item.SubItems[0].ThumbnailsModeImageIndexes[0] = GetLargeTypeIcon(rf.Name);
            // The thumbnail switches to the local provider immediately only when Add returns
            // something other than -1; otherwise the type icon stays.
            int i = lfip.Add(rf.Name, item);
            if (i != -1)
            {
                item.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLARGE_LOCAL_PROVIDER, i);
            }
        }
        /// <summary>
        /// Caches one index per extension, so "a.txt" and "b.txt" share the ".txt" entry and
        /// IconIndex runs once for it.
        /// </summary>
        protected GImageIndex GetSmallTypeIcon(string s)
        {
            string ext = System.IO.Path.GetExtension(s);
            GImageIndex i = mapSmallIcons[ext] as GImageIndex;
            if (i != null) 
                return i;
            i = new GImageIndex(kSMALL_ICON_PROVIDER, smallIcons.IconIndex(ext));
            mapSmallIcons[ext] = i;
            return i;
        }
        protected GImageIndex GetLargeTypeIcon(string s)
        {
            string ext = System.IO.Path.GetExtension(s);
            GImageIndex i = mapLargeIcons[ext] as GImageIndex;
            if (i != null) return i;
            i = new GImageIndex(kLARGE_ICON_PROVIDER, largeIcons.IconIndex(ext));
            mapLargeIcons[ext] = i;
            return i;
        }
        /// <summary>
        /// Reassigns images for every item currently in the list, for example after items are
        /// added.
        /// </summary>
        public void SetAllImages()
        {
            foreach (GItem gi in list.Items)
            {
                SetItemImage(gi);
            }
        }
    }
}
