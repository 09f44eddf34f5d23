/*
 * Lets the user pick picture and video files found under a folder and collect the checked ones
 * with any rotation they applied. Init builds a GFileSearcher with an extension filter and four
 * callbacks. Each callback re-posts itself to the UI thread with BeginInvoke when InvokeRequired,
 * then updates the list, the path label or the parent's busy indicator. OnStop marks the scan
 * complete, notifies OnSearchStopped subscribers and drops the searcher. Checking is driven by the
 * links, the context menu and item activation, and rotation edits each item's first thumbnail
 * index. Sources reads that index back into the returned items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BriraRex.Core;

namespace Grouper.CustomControls.AutoPlay
{
	public class AutoPlayFileSelector : UIBaseControl
	{
		/// <summary>
		/// List of found files; each item's Tag carries the GShellItem that Sources returns.
		/// </summary>
		public GLocalBrowser browser;
        private TextRegion selectTotal;
        private TextRegion selectAllLink;
        private TextRegion clearAllLink;
        private TextRegion pathLabel;
        private GUIElement elementSelectAll;
        private GUIElement elementClearAll;
        private GUIElement elementRotateRight;
        private GUIElement elementRotateLeft;
        private GUIElement elementResetRotation;
        private BitmapButton rotateRightButton;
        private BitmapButton rotateLeftButton;
        /// <summary>
        /// Caption placed between the two rotate buttons.
        /// </summary>
        private TextRegion textRegion1;


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// List events are wired after InitializeComponent because browser is only created there.
		/// AutoSelect and FlexibleSmartTips are set here to override the designer values, and
		/// SortDirection None keeps items in the order they are added.
		/// </summary>
		public AutoPlayFileSelector()
		{
			InitializeComponent();
            browser.List.CheckChanged += new GList.GList_CheckChangedDelegate(List_CheckChanged);
            browser.List.SelectionChanged += new GList.GList_SelectionChangedDelegate(List_SelectionChanged);
            browser.List.ActivateItems += new GList.GList_ActivationDelegate(List_ActivateItems);
            browser.List.SortDirection = GList.SortDirections.None;
            browser.List.OnAddContextMenuItems += new GList.GList_AddContextMenuItems(List_OnAddContextMenuItems);
            browser.AutoSelect = true;

            // Pairs each rotate button with the GUIElement whose ElementClicked handler does the
            // rotation, the same element used for the context-menu entry.
            elementRotateLeft.AddControl(rotateLeftButton);
            elementRotateRight.AddControl(rotateRightButton);

            browser.FlexibleSmartTips = false;
            browser.RemoveUpOption();
            browser.RemovePreviewOption();
            browser.List.ImageSize = 60;
            browser.UseTypeIcons = true;
        }
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pathLabel = new Grouper.CustomControls.TextRegion();
            this.browser = new Grouper.CustomControls.GLocalBrowser();
            this.selectTotal = new Grouper.CustomControls.TextRegion();
            this.selectAllLink = new Grouper.CustomControls.TextRegion();
            this.clearAllLink = new Grouper.CustomControls.TextRegion();
            this.elementSelectAll = new Grouper.CustomControls.GUIElement();
            this.elementClearAll = new Grouper.CustomControls.GUIElement();
            this.elementRotateRight = new Grouper.CustomControls.GUIElement();
            this.elementRotateLeft = new Grouper.CustomControls.GUIElement();
            this.elementResetRotation = new Grouper.CustomControls.GUIElement();
            this.rotateRightButton = new Grouper.CustomControls.BitmapButton();
            this.rotateLeftButton = new Grouper.CustomControls.BitmapButton();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.SuspendLayout();
            // 
            // pathLabel
            // 
            this.pathLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pathLabel.BackColor = System.Drawing.Color.Transparent;
            this.pathLabel.Enabled = false;
            this.pathLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.pathLabel.HAlign = System.Drawing.StringAlignment.Near;
            this.pathLabel.HoverFont = null;
            this.pathLabel.ImageBorder = 2;
            this.pathLabel.ImageSize = new System.Drawing.Size(0, 0);
            this.pathLabel.Location = new System.Drawing.Point(18, 7);
            this.pathLabel.Name = "pathLabel";
            this.pathLabel.RollOver = false;
            this.pathLabel.Size = new System.Drawing.Size(479, 17);
            this.pathLabel.StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
            this.pathLabel.TabIndex = 4;
            this.pathLabel.Text = "";
            this.pathLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.pathLabel.TextColorHover = System.Drawing.Color.White;
            // 
            // browser
            // 
            this.browser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.browser.AutoSelect = false;
            this.browser.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.browser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.browser.FlexibleSmartTips = true;
            this.browser.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.browser.IgnoreRemovable = false;
            this.browser.Location = new System.Drawing.Point(18, 27);
            this.browser.Name = "browser";
            this.browser.ShowCheckBoxes = false;
            this.browser.ShowLocator = false;
            this.browser.ShowPreview = false;
            this.browser.Size = new System.Drawing.Size(479, 481);
            this.browser.TabIndex = 3;
            this.browser.Text = "";
            // 
            // selectTotal
            // 
            this.selectTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.selectTotal.BackColor = System.Drawing.Color.Transparent;
            this.selectTotal.Enabled = false;
            this.selectTotal.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.selectTotal.HAlign = System.Drawing.StringAlignment.Near;
            this.selectTotal.HoverFont = null;
            this.selectTotal.ImageBorder = 2;
            this.selectTotal.ImageSize = new System.Drawing.Size(0, 0);
            this.selectTotal.Location = new System.Drawing.Point(17, 512);
            this.selectTotal.Name = "selectTotal";
            this.selectTotal.Size = new System.Drawing.Size(192, 14);
            this.selectTotal.StringTrimming = System.Drawing.StringTrimming.Character;
            this.selectTotal.TabIndex = 5;
            this.selectTotal.Text = "0 of 0 Selected";
            this.selectTotal.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.selectTotal.TextColorHover = System.Drawing.Color.White;
            // 
            // selectAllLink
            // 
            this.selectAllLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.selectAllLink.BackColor = System.Drawing.Color.Transparent;
            this.selectAllLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
            this.selectAllLink.HAlign = System.Drawing.StringAlignment.Near;
            this.selectAllLink.HoverFont = null;
            this.selectAllLink.ImageBorder = 2;
            this.selectAllLink.ImageSize = new System.Drawing.Size(0, 0);
            this.selectAllLink.Location = new System.Drawing.Point(379, 509);
            this.selectAllLink.Name = "selectAllLink";
            this.selectAllLink.Size = new System.Drawing.Size(61, 19);
            this.selectAllLink.StringTrimming = System.Drawing.StringTrimming.Character;
            this.selectAllLink.TabIndex = 6;
            this.selectAllLink.Text = "Select &All";
            this.selectAllLink.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.selectAllLink.TooltipText = "Select all Files for Importing";
            this.selectAllLink.Click += new System.EventHandler(this.OnSelectAllClicked);
            // 
            // clearAllLink
            // 
            this.clearAllLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.clearAllLink.BackColor = System.Drawing.Color.Transparent;
            this.clearAllLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
            this.clearAllLink.HAlign = System.Drawing.StringAlignment.Near;
            this.clearAllLink.HoverFont = null;
            this.clearAllLink.ImageBorder = 2;
            this.clearAllLink.ImageSize = new System.Drawing.Size(0, 0);
            this.clearAllLink.Location = new System.Drawing.Point(448, 509);
            this.clearAllLink.Name = "clearAllLink";
            this.clearAllLink.Size = new System.Drawing.Size(55, 19);
            this.clearAllLink.StringTrimming = System.Drawing.StringTrimming.Character;
            this.clearAllLink.TabIndex = 7;
            this.clearAllLink.Text = "C&lear All";
            this.clearAllLink.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.clearAllLink.TooltipText = "Unselect all Items for Importing";
            this.clearAllLink.Click += new System.EventHandler(this.ClearAllClicked);
            // 
            // elementSelectAll
            // 
            this.elementSelectAll.Description = null;
            this.elementSelectAll.DrawOnlyTextRegionIcon = false;
            this.elementSelectAll.ImageBorder = 0;
            this.elementSelectAll.Region = null;
            this.elementSelectAll.RollOver = false;
            this.elementSelectAll.Shortcut = System.Windows.Forms.Shortcut.None;
            this.elementSelectAll.Tag = null;
            this.elementSelectAll.Text = "Select All";
            this.elementSelectAll.TextRegionSize = new System.Drawing.Size(0, 0);
            this.elementSelectAll.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnSelectAllClicked);
            // 
            // elementClearAll
            // 
            this.elementClearAll.Description = null;
            this.elementClearAll.DrawOnlyTextRegionIcon = false;
            this.elementClearAll.ImageBorder = 0;
            this.elementClearAll.Region = null;
            this.elementClearAll.RollOver = false;
            this.elementClearAll.Shortcut = System.Windows.Forms.Shortcut.None;
            this.elementClearAll.Tag = null;
            this.elementClearAll.Text = "Clear All";
            this.elementClearAll.TextRegionSize = new System.Drawing.Size(0, 0);
            this.elementClearAll.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.ClearAllClicked);
            // 
            // elementRotateRight
            // 
            this.elementRotateRight.Description = null;
            this.elementRotateRight.DrawOnlyTextRegionIcon = false;
            this.elementRotateRight.ImageBorder = 0;
            this.elementRotateRight.Region = null;
            this.elementRotateRight.RollOver = false;
            this.elementRotateRight.Shortcut = System.Windows.Forms.Shortcut.None;
            this.elementRotateRight.Tag = null;
            this.elementRotateRight.Text = "Rotate Picture(s) Right";
            this.elementRotateRight.TextRegionSize = new System.Drawing.Size(0, 0);
            this.elementRotateRight.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnRotateSelectionsRight);
            // 
            // elementRotateLeft
            // 
            this.elementRotateLeft.Description = null;
            this.elementRotateLeft.DrawOnlyTextRegionIcon = false;
            this.elementRotateLeft.ImageBorder = 0;
            this.elementRotateLeft.Region = null;
            this.elementRotateLeft.RollOver = false;
            this.elementRotateLeft.Shortcut = System.Windows.Forms.Shortcut.None;
            this.elementRotateLeft.Tag = null;
            this.elementRotateLeft.Text = "Rotate Picture(s) Left";
            this.elementRotateLeft.TextRegionSize = new System.Drawing.Size(0, 0);
            this.elementRotateLeft.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnRotateSelectionsLeft);
            // 
            // elementResetRotation
            // 
            this.elementResetRotation.Description = null;
            this.elementResetRotation.DrawOnlyTextRegionIcon = false;
            this.elementResetRotation.ImageBorder = 0;
            this.elementResetRotation.Region = null;
            this.elementResetRotation.RollOver = false;
            this.elementResetRotation.Shortcut = System.Windows.Forms.Shortcut.None;
            this.elementResetRotation.Tag = null;
            this.elementResetRotation.Text = "Undo All Rotations";
            this.elementResetRotation.TextRegionSize = new System.Drawing.Size(0, 0);
            this.elementResetRotation.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnResetAllRotations);
            // 
            // rotateRightButton
            // 
            this.rotateRightButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.rotateRightButton.BackColor = System.Drawing.Color.Transparent;
            this.rotateRightButton.CapInset = 2;
            this.rotateRightButton.ForceDown = false;
            this.rotateRightButton.Location = new System.Drawing.Point(287, 512);
            this.rotateRightButton.Name = "rotateRightButton";
            this.rotateRightButton.PictureID = "ButtonsRotateRight.png";
            this.rotateRightButton.Size = new System.Drawing.Size(19, 19);
            this.rotateRightButton.TabIndex = 9;
            this.rotateRightButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.rotateRightButton.TooltipText = "Rotate the picture to the right";
            // 
            // rotateLeftButton
            // 
            this.rotateLeftButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.rotateLeftButton.BackColor = System.Drawing.Color.Transparent;
            this.rotateLeftButton.CapInset = 2;
            this.rotateLeftButton.ForceDown = false;
            this.rotateLeftButton.Location = new System.Drawing.Point(220, 512);
            this.rotateLeftButton.Name = "rotateLeftButton";
            this.rotateLeftButton.PictureID = "ButtonsRotateLeft.png";
            this.rotateLeftButton.Size = new System.Drawing.Size(19, 19);
            this.rotateLeftButton.TabIndex = 8;
            this.rotateLeftButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.rotateLeftButton.TooltipText = "Rotate the picture to the left";
            // 
            // textRegion1
            // 
            this.textRegion1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Enabled = false;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.Location = new System.Drawing.Point(241, 514);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.Size = new System.Drawing.Size(45, 14);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 38;
            this.textRegion1.Text = "Rotate";
            this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.textRegion1.TextColorHover = System.Drawing.Color.White;
            // 
            // AutoPlayFileSelector
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.rotateRightButton);
            this.Controls.Add(this.rotateLeftButton);
            this.Controls.Add(this.clearAllLink);
            this.Controls.Add(this.selectAllLink);
            this.Controls.Add(this.selectTotal);
            this.Controls.Add(this.pathLabel);
            this.Controls.Add(this.browser);
            this.Controls.Add(this.textRegion1);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "AutoPlayFileSelector";
            this.Size = new System.Drawing.Size(514, 536);
            this.ResumeLayout(false);

		}
		#endregion
        

        /// <summary>
        /// Only the first call has an effect, because rootPath stays non-null afterwards and later
        /// paths are ignored.
        /// </summary>
        public void Init(string s)
        {
            if (rootPath == null)
            {
                this.rootPath = s;
                ArrayList scanList = new ArrayList();
                scanList.Add(rootPath);
                searcher = new GFileSearcher(scanList, ".bmp|.dib|.png|.jpg|.jpeg|.jpe|.jfif|.tiff|.tif|.gif|.exif|.avi|.mpg|.asx|.wmv|.qt|.rmv|.mpeg|.mov|.rv|.asf",
                    new GFileSearcher.FeedBackDelegate(OnFeedBack),
                    new GFileSearcher.MatchDelegate(OnMatch),
                    new GFileSearcher.StartDelegate(this.OnStart), 
                    new GFileSearcher.StopDelegate(OnStop),
                    false);
            }
        }
        /// <summary>
        /// Walks a clone of CheckedItems and copies each item's thumbnail rotation onto its
        /// GShellItem, so the chosen orientation travels with the returned item. Each checked
        /// item's Tag is expected to be a GShellItem.
        /// </summary>
        public ArrayList Sources()
        {
            ArrayList ret = new ArrayList();
            foreach (GItem i in browser.List.CheckedItems.Clone() as ArrayList)
            {
                GShellItem item = i.Tag as GShellItem;
                item.Rotation = i.SubItems[0].ThumbnailsModeImageIndexes[0].Rotation;
                ret.Add(item);
            }
            return ret;
        }
        #region searching handlers

        /// <summary>
        /// Backing delegate for OnSearchStopped; the Synchronized accessors lock the instance while
        /// subscribers are added or removed.
        /// </summary>
        GFileSearcher.StopDelegate searchStopped;
        public event GFileSearcher.StopDelegate OnSearchStopped
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                searchStopped += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                searchStopped -= value;
            }
        }

        protected GFileSearcher searcher;
        protected string rootPath;
        /// <summary>
        /// Set to true only in OnStop; ScanComplete reports it.
        /// </summary>
        protected bool searchComplete = false;
        /// <summary>
        /// Sets the searcher's stop flag, then blocks the calling thread for two seconds before
        /// aborting the search thread. Any exception from these steps is discarded, and the call
        /// does nothing once OnStop has cleared the searcher.
        /// </summary>
        public void StopSearch()
        {
            if (searcher != null)
            {
                try {searcher.stop = true; System.Threading.Thread.Sleep(2000); searcher.thread.Abort();} catch {}
            }
        }
        public bool ScanComplete()
        {
            return searchComplete;
        }
        /// <summary>
        /// Matches that arrive after the control is disposed are dropped. Additions are made inside
        /// the list's update context, which is disposed when the using block ends.
        /// </summary>
        public void OnMatch(string folder, ArrayList matches)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GFileSearcher.MatchDelegate(OnMatch), new object[] { folder, matches });
                return;
            }
            if (IsDisposed) return;

            using (IDisposable j = browser.List.GetUpdateContext())
            {
                foreach (GShellItem i in matches)
                {
                    browser.AddItem(i, true);
                }
            }
        }
        /// <summary>
        /// Update repaints the label at once, so the scanned path shows even while the UI thread
        /// stays busy.
        /// </summary>
        protected void OnFeedBack(string title, string path)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GFileSearcher.FeedBackDelegate(OnFeedBack), new object[] { title, path });
                return;
            }
            pathLabel.Text = "Scanning " + path;
            pathLabel.Update();
        }
        /// <summary>
        /// searchComplete is set before subscribers run, so a handler that calls ScanComplete sees
        /// true. searcher is cleared last, after the notification.
        /// </summary>
        protected void OnStop()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GFileSearcher.StopDelegate(OnStop));
                return;
            }
            EndBalls();
            pathLabel.Text = "Choose the pictures and/or videos to import.";
            searchComplete = true;
            if (searchStopped != null) searchStopped();
            searcher = null;
        }
        protected void OnStart()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GFileSearcher.StartDelegate(OnStart));
                return;
            }
            StartBalls();
        }

        /// <summary>
        /// Shows the busy indicator only when the direct parent is a GTabbedBrowser; otherwise
        /// nothing happens.
        /// </summary>
        protected void StartBalls()
        {
            if (Parent != null && Parent is GTabbedBrowser)
                (Parent as GTabbedBrowser).BeginBalls(false);
        }

        protected void EndBalls()
        {
            if (Parent != null && Parent is GTabbedBrowser)
                (Parent as GTabbedBrowser).EndBalls();
        }
        /// <summary>
        /// With 3 of 10 items checked this shows "3 of 10 file(s) selected."; the designer text
        /// stays until the first check change.
        /// </summary>
        private void List_CheckChanged()
        {
            selectTotal.Text = string.Format("{0} of {1} file(s) selected.", browser.List.CheckedItems.Count, browser.List.Items.Count);
        }

        private void OnSelectAllClicked(object sender, EventArgs e)
        {
            browser.List.CheckAll();
        }
        private void ClearAllClicked(object sender, EventArgs e)
        {
            browser.List.ClearChecks();
        }

        /// <summary>
        /// A separator is added first only when the menu already has entries, so the menu never
        /// starts with one.
        /// </summary>
        private void List_OnAddContextMenuItems(ContextMenu m)
        {
            if (m.MenuItems.Count > 0)
                m.MenuItems.Add("-");
            m.MenuItems.Add(elementSelectAll.GetMenuItem());
            m.MenuItems.Add(elementClearAll.GetMenuItem());
            m.MenuItems.Add("-");
            m.MenuItems.Add(elementRotateLeft.GetMenuItem());
            m.MenuItems.Add(elementRotateRight.GetMenuItem());
            m.MenuItems.Add("-");
            m.MenuItems.Add(elementResetRotation.GetMenuItem());
        }

        /// <summary>
        /// Only the two rotate entries follow the selection; Undo All Rotations stays enabled.
        /// </summary>
        private void List_SelectionChanged()
        {
            int selectedCount = browser.List.SelectedItems.Count;
            elementRotateLeft.Enabled = elementRotateRight.Enabled = (selectedCount > 0);
        }

        /// <summary>
        /// Steps each selected image one quarter turn clockwise: None, 90, 180, 270, then back to
        /// None. Other RotateFlipType values, such as flipped ones, are left as they are. Items
        /// that are not image files are skipped. The viewer's items are cleared and then set again
        /// so that it is given the selection afresh.
        /// </summary>
        private void OnRotateSelectionsRight(object sender, EventArgs e)
        {
            using (new GWaitContext(this))
            {
                foreach (GItem i in browser.List.SelectedItems)
                {
                    GShellItem item = i.Tag as GShellItem;
                    if (item != null && Grouper.Sharing.Utils.ThumbnailCreator.IsImageFile(item.Path))
                    {
                        GImageIndex index = i.SubItems[0].ThumbnailsModeImageIndexes[0];
                        switch (index.Rotation)
                        {
                            case RotateFlipType.RotateNoneFlipNone:  index.Rotation = RotateFlipType.Rotate90FlipNone; break;
                            case RotateFlipType.Rotate90FlipNone:    index.Rotation = RotateFlipType.Rotate180FlipNone; break;
                            case RotateFlipType.Rotate180FlipNone:   index.Rotation = RotateFlipType.Rotate270FlipNone; break;
                            case RotateFlipType.Rotate270FlipNone:   index.Rotation = RotateFlipType.RotateNoneFlipNone; break;
                        }
                        i.SubItemChanged(0, false);
                    }
                }
                browser.ObjectViewer.Items = null;
                browser.ObjectViewer.Items = browser.List.SelectedItems;
            }
        }

        /// <summary>
        /// The inverse cycle, one quarter turn counter-clockwise: None becomes 270, and 90 becomes
        /// None.
        /// </summary>
        private void OnRotateSelectionsLeft(object sender, EventArgs e)
        {
            using (new GWaitContext(this))
            {
                foreach (GItem i in browser.List.SelectedItems)
                {
                    GShellItem item = i.Tag as GShellItem;
                    if (item != null && Grouper.Sharing.Utils.ThumbnailCreator.IsImageFile(item.Path))
                    {
                        GImageIndex index = i.SubItems[0].ThumbnailsModeImageIndexes[0];
                        switch (index.Rotation)
                        {
                            case RotateFlipType.RotateNoneFlipNone:  index.Rotation = RotateFlipType.Rotate270FlipNone; break;
                            case RotateFlipType.Rotate90FlipNone:    index.Rotation = RotateFlipType.RotateNoneFlipNone; break;
                            case RotateFlipType.Rotate180FlipNone:   index.Rotation = RotateFlipType.Rotate90FlipNone; break;
                            case RotateFlipType.Rotate270FlipNone:   index.Rotation = RotateFlipType.Rotate180FlipNone; break;
                        }
                        i.SubItemChanged(0, false);
                    }
                }
                browser.ObjectViewer.Items = null;
                browser.ObjectViewer.Items = browser.List.SelectedItems;
            }
        }

        /// <summary>
        /// Resets every item in the list, not just the selection, after a Yes on the confirmation.
        /// SubItemChanged is called only for items whose rotation actually changed.
        /// </summary>
        private void OnResetAllRotations(object sender, EventArgs e)
        {
            // confirm this
            if (GNotifyDialog.ShowNotification(15) != DialogResult.Yes)
                return;

            using (new GWaitContext(this))
            {
                foreach (GItem i in browser.List.Items)
                {
                    GImageIndex index = i.SubItems[0].ThumbnailsModeImageIndexes[0];
                    if (index.Rotation != RotateFlipType.RotateNoneFlipNone)
                    {
                        index.Rotation = RotateFlipType.RotateNoneFlipNone;
                        i.SubItemChanged(0, false);
                    }
                }
                browser.ObjectViewer.Items = null;
                browser.ObjectViewer.Items = browser.List.SelectedItems;
            }
        }
        #endregion
        /// <summary>
        /// Flips the check state of each selected item, so checked items become unchecked and
        /// unchecked ones become checked.
        /// </summary>
        private void List_ActivateItems()
        {
            foreach (GItem i in browser.List.SelectedItems)
            {
                i.Checked = !i.Checked;
            }
        }
    }
}
