/*
 * Shows the logged-in user's downloads as rows in a GList and drives the actions a user can take
 * on them. OnLoad subscribes to the app's login and profile events. A login fetches that user's
 * UserDownloads, fills the list and attaches to its add, remove, bytes and status events. Those
 * handlers may be called off the UI thread, so each is passed through BeginInvoke before it
 * touches the list. Cell text is addressed by the Columns enum value, and images are addressed by
 * a provider index plus an image index from providers that are built lazily. Toolbar and
 * context-menu actions work on the selected tags, and OnListSelectionChanged enables or disables
 * them after each selection change; a logout saves the list's state string into that user's
 * settings.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Sharing;
using BriraRex.Forms;
using UsersService = Grouper.Network.UsersService;

namespace Grouper.CustomControls
{
    /// <summary>
    /// Acts as the list's sub-item renderer, assigned in SetDefaultColumns, so DrawGListSubItem and
    /// GListSubItemWidth get a say for every cell. CompareGItems orders two items by the download
    /// values behind a given column.
    /// </summary>
    public class GDownloadPanel : GenericPanel, GICompare, GIDrawSubItems
    {
        /// <summary>
        /// Row height applied to the list after each login; InitializeComponent starts it at 19.
        /// </summary>
        protected const int kSMALL_SIZE = 18;

        /// <summary>
        /// Pixel size of large system icons and profile images, and also the default minimum width
        /// of any column that sets no minimum of its own.
        /// </summary>
        protected const int kPROFILE_SIZE = 32;
        
        /// <summary>
        /// Height in pixels of the progress bar painted under thumbnails in OnAfterPaintThumbnails.
        /// </summary>
        protected const int kPROGRESS = 8;

        /// <summary>
        /// These are the first argument of GImageIndex and must equal each provider's position in
        /// its collection. silp is the only details-mode provider, so it is 0. In thumbnail mode
        /// SetItemImage adds lilp, lfip, sfip and pilp in that order, giving 0, 1, 2 and 3.
        /// Reordering those Add calls without changing these values would draw images from the
        /// wrong provider.
        /// </summary>
        protected const int kSILP = 0;
        protected const int kLILP = 0;
        protected const int kLFIP = 1;
        protected const int kSFIP = 2;
        protected const int kPILP = 3;// profile images

        const int kLAN_D = 1;
        const int kLAN_T = 1;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds one GItem per visible download. Each item's Tag is the UserDownload it shows, and
        /// FindTag and SelectedTags rely on that.
        /// </summary>
        GList				list;
        
        /// <summary>
        /// Each element is added both to the toolbar or context menu; its Enabled state is kept by
        /// OnListSelectionChanged, except clearAllCompletedElement, which tracks whether the list
        /// is empty.
        /// </summary>
        private GUIElement openElement;
        private GUIElement browseDownloadsElement;
        private GUIElement pauseElement;
        private GUIElement startElement;
        private GUIElement openWithElement;
        private GUIElement resumeElement;
        private GUIElement browseFolderElement;
        private GUIElement cancelElement;
        private GUIElement clearAllCompletedElement;
        private GUIElement browseToElement;
        /// <summary>
        /// Placed on the toolbar by the constructor; each click moves the list one step through the
        /// view-mode cycle in OnViewModeClicked.
        /// </summary>
        private GUIElement guiSwitchView;

        /// <summary>
        /// Thumbnail-size slider whose 0..1 value maps linearly onto ImageSize 60..200; it is
        /// visible only in thumbnail mode.
        /// </summary>
        private SliderControl sc;

        /// <summary>
        /// Downloads of the logged-in user, or null before the first login. Handlers are attached
        /// on login and detached on logout.
        /// </summary>
        private UserDownloads _downloads;
        /// <summary>
        /// Image providers stay null until the first SetItemImage call creates and registers them.
        /// </summary>
        protected SysImageListProvider silp;
        protected SysImageListProvider lilp;
        protected ProfileImageProvider pilp;
        protected LocalFileImageProvider lfip;
        protected SharedFileImageProvider sfip;

        public GDownloadPanel()
        {
            // Must run first: it creates list and guiSwitchView, both of which are used below.
            InitializeComponent();

            GToolBarItem tbi = new GToolBarItem();
            // overridden button image
            tbi.ButtonImageID = "ButtonsView.png";
            tbi.Element = guiSwitchView;

            toolbar.AddItem(tbi);

            sc = new SliderControl();
            sc.Text = "Slider";
            sc.Size = new System.Drawing.Size(105,13);
            sc.Visible = list.ViewMode == GList.ViewModes.Thumbnail;
            // At this point ImageSize is the 75 set by InitializeComponent, so the slider starts
            // at (75 - 60) / 140, about 0.107.
            SetSliderFromImageSize();
            sc.ValueChanged += new SliderControl.OnValueChanged(sc_ValueChanged);

            list.OnViewModeChanged += new GList.GList_ViewModeChanged(OnListViewModeChanged);

            GToolBarItem sctb = new GToolBarItem();
            sctb.Control = sc;
            toolbar.AddItem(sctb);
        }

        /// <summary>
        /// Columns and grid style are set even in the designer; only the app event wiring is
        /// skipped there.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            SetDefaultColumns();
            // Overrides the Both grid style set in InitializeComponent.
            list.GridStyle = GList.GridStyles.Vertical;
            if(DesignMode) return;

            App.AppInstance.LocalUserLoginEvent += new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
            App.AppInstance.UserProfileChanged += new App.UserProfileChangedHandler(AppInstance_UserProfileChanged);
            App.AppInstance.GroupProfileChanged += new App.GroupProfileChangedHandler(AppInstance_GroupProfileChanged);

            // If a user is already logged in when the panel loads, the login handler is replayed
            // so the list fills without waiting for the next login event.
            User cu = App.AppInstance.CurrentUser;
            if(cu != null)
                AppInstance_LocalUserLoginEvent(null, new App.LocalUserLoginEventArgs(cu, true, false));

            // Nothing is selected yet, so this disables every selection-dependent action and sets
            // resumeElement from the item count.
            OnListSelectionChanged();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Null until a login has run AppInstance_LocalUserLoginEvent.
        /// </summary>
        public Grouper.Sharing.UserDownloads UserDownloads
        { get { return _downloads; } }

        public SharingManager SharingManager
        { get { return App.AppInstance.SharingManager; } }

        /// <summary>
        /// The list is cleared for both login and logout, so it never shows one user's downloads
        /// under another user.
        /// </summary>
        private void AppInstance_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
        {
            list.Clear();
            if( !args.Login )
            {
                if(_downloads != null)
                {
                    // The -= removes the earlier subscription because delegates built from the
                    // same instance method on the same target compare equal.
                    _downloads.DownloadAddedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadAddedEvent);
                    _downloads.DownloadRemovedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadRemovedEvent);
                    _downloads.DownloadBytesEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadBytesEvent);
                    _downloads.DownloadStatusChangedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadStatusChangedEvent);
                }

                if(args.User != null)
                {
                    // The state string is stored in the settings of the user who is logging out,
                    // and the next login restores it with SetStateString.
                    UserSettings us = SharingManager.HostSettings.GetUserSettings(args.User);
                    if(us != null)
                        us.DownloadsStateString = list.GetStateString();
                }
            }
            else
            {
                // Replaces any earlier collection; handlers were only removed from it on logout.
                _downloads   = SharingManager.GetDownloads(args.User);
                
                Host host = args.User.Host;

                // Iterates an ArrayList copy of Downloads, so changes to the collection during the
                // loop do not break the enumeration. Downloads whose IsVisible is false get no
                // row.
                using(list.GetUpdateContext())
                    foreach(UserDownload ud in new ArrayList(UserDownloads.Downloads))
                        if(ud.IsVisible)
                            AddDownload(ud);

                // Enabled only when at least one visible download was added.
                clearAllCompletedElement.Enabled = list.Items.Count > 0;

                _downloads.DownloadAddedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadAddedEvent);
                _downloads.DownloadRemovedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadRemovedEvent);
                _downloads.DownloadBytesEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadBytesEvent);
                _downloads.DownloadStatusChangedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadStatusChangedEvent);

                // Row height 18 with large details is the starting layout for a logged-in user,
                // before the saved state string is applied.
                list.ItemHeight = kSMALL_SIZE;
                list.Gallery = false;
                list.LargeDetails = true;
                list.SetStateString( App.AppInstance.CurrentUserSetting.DownloadsStateString, true );

                // Re-synced after SetStateString so the slider matches whatever ImageSize the list
                // now has.
                SetSliderFromImageSize();

            }
        }

        /// <summary>
        /// Only the User column text is refreshed, and only for rows whose download belongs to the
        /// changed user. The update context batches the changes.
        /// </summary>
        private void AppInstance_UserProfileChanged(object sender, Grouper.Network.User user, System.Xml.XmlDocument docChanges)
        {
            UsersService.UserID id = user.ID;
            using(list.GetUpdateContext())
                foreach(GItem gi in list.Items)
                {
                    UserDownload download = gi.Tag as UserDownload;
                    if(download != null && download.UserID == id)
                        gi.SubItems[(int)Columns.User].Text = GetUserName(id);
                }
        }
        /// <summary>
        /// Same as the user handler, but refreshes the Group column for rows of the changed group.
        /// </summary>
        private void AppInstance_GroupProfileChanged(object sender, Grouper.Network.Group group, System.Xml.XmlDocument docChanges)
        {
            UsersService.GroupID id = group.ID;
            using(list.GetUpdateContext())
                foreach(GItem gi in list.Items)
                {
                    UserDownload download = gi.Tag as UserDownload;
                    if(download != null && download.GroupID == id)
                    gi.SubItems[(int)Columns.Group].Text = GetGroupName(id);
                }
        }

        private void _downloads_DownloadAddedEvent(UserDownload dl)
        {
            // Download events can be raised on a worker thread; BeginInvoke queues the work on the
            // control's thread without waiting for it.
            if(InvokeRequired)
                BeginInvoke(new DownloadDelegate(AddDownload), new object[]{dl});
            else
            {
                AddDownload(dl);

                // When the TransfersSwitch setting is on, a new download also brings the downloads
                // view forward in the primary window.
                if(App.AppInstance.CurrentUserSetting.TransfersSwitch == true)
                    App.AppInstance.PrimaryWindow.BrowseDownloads();
            }
        }

        private void _downloads_DownloadRemovedEvent(UserDownload dl)
        {
            if(InvokeRequired)
                BeginInvoke(new DownloadDelegate(DownloadRemovedInternal), new object[]{dl});
            else
                DownloadRemovedInternal(dl);
        }

        /// <summary>
        /// A download with no row is ignored, but the empty check still runs, so the clear-all
        /// action is disabled once the last row is gone.
        /// </summary>
        private void DownloadRemovedInternal(UserDownload dl)
        {
            GItem gitem = list.FindTag(dl);
            if(gitem != null)
                    list.Items.Remove(gitem);

            if(list.Items.Count == 0)
                clearAllCompletedElement.Enabled = false;
        }

        private void _downloads_DownloadBytesEvent(UserDownload dl)
        {
            if(InvokeRequired)
                BeginInvoke(new DownloadDelegate(DownloadBytesEventInternal), new object[]{dl});
            else
                DownloadBytesEventInternal(dl);
        }

        /// <summary>
        /// Rewrites only the four columns that change as bytes arrive. Downloads without a row, for
        /// example hidden ones, are skipped.
        /// </summary>
        private void DownloadBytesEventInternal(UserDownload dl)
        {
            GItem gitem = list.FindTag(dl);
            if(gitem == null) return;

            using(list.GetUpdateContext())
            {
                gitem.SubItems[(int)Columns.Progress].Text = dl.PercentDoneString;
                gitem.SubItems[(int)Columns.Rate].Text = dl.KBpsString;
                gitem.SubItems[(int)Columns.ETA].Text = dl.ETAString;
                gitem.SubItems[(int)Columns.Downloaded].Text = dl.DownloadedString;
            }
        }

        private void _downloads_DownloadStatusChangedEvent(UserDownload dl)
        {
            if(InvokeRequired)
                BeginInvoke(new DownloadDelegate(DownloadStatusChangedEventInternal), new object[]{dl});
            else
                DownloadStatusChangedEventInternal(dl);
        }

        /// <summary>
        /// Status is always rewritten. Timing, size and sources columns are filled only once the
        /// download has started, and the Completed date only once it has finished.
        /// </summary>
        private void DownloadStatusChangedEventInternal(UserDownload dl)
        {
            GItem gitem = list.FindTag(dl);
            if(gitem == null) return;

            using(list.GetUpdateContext())
            {
                gitem.SubItems[(int)Columns.Status].Text = dl.Status;

                if(dl.IsStarted)
                {
                    gitem.SubItems[(int)Columns.Started].Text = dl.DateStartedString;
                    gitem.SubItems[(int)Columns.Progress].Text = dl.PercentDoneString;
                    gitem.SubItems[(int)Columns.Rate].Text = dl.KBpsString;
                    gitem.SubItems[(int)Columns.ETA].Text = dl.ETAString;
                    gitem.SubItems[(int)Columns.Downloaded].Text = dl.DownloadedString;
                    gitem.SubItems[(int)Columns.Size].Text = dl.LengthString;
                    gitem.SubItems[(int)Columns.Sources].Text = dl.SourcesString;

                    if(dl.IsCompleted)
                    {
                        gitem.SubItems[(int)Columns.Completed].Text = dl.DateCompletedString;
                        // Asks for a thumbnail of the finished local file. -1 leaves the current
                        // image in slot 0; a later result arrives through lfip_OnImageReady.
                        int index = lfip.Add(dl.LocalPath, gitem);
                        if(index != -1)
                        gitem.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, index);
                    }
                }
            }
        }

        /// <summary>
        /// Details mode shows a small system icon chosen by file extension. Thumbnail mode starts
        /// slot 0 with a large icon and replaces it with a local-file thumbnail for completed
        /// downloads or a shared-file image otherwise, whenever the provider returns an index other
        /// than -1. Group and User cells get a profile image when the connection manager knows that
        /// group or user.
        /// </summary>
        protected void SetItemImage(GItem item)
        {
            UserDownload dl = item.Tag as UserDownload;

            if(silp == null)
            {
                silp = new SysImageListProvider();
                silp.ImageListSize = SysImageListSize.smallIcons;
                silp.IconSize = new Size(16,16);
                list.DetailsModeImageProviders.Add(silp);
            }

            if(lilp == null)
            {
                lilp = new SysImageListProvider();
                lilp.ImageListSize = SysImageListSize.largeIcons;
                lilp.IconSize = new Size(kPROFILE_SIZE,kPROFILE_SIZE);
                list.ThumbnailModeImageProviders.Add(lilp);
            }


            // The OnImageReady handlers let lfip and sfip deliver images after Add has returned.
            if(lfip == null)
            {
                lfip = new LocalFileImageProvider();
                lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
                list.ThumbnailModeImageProviders.Add(lfip);
            }

            if(sfip == null)
            {
                sfip = new SharedFileImageProvider();
                sfip.OnImageReady += new SharedFileImageProvider.ImageReadyDelegate(sfip_OnImageReady);
                list.ThumbnailModeImageProviders.Add(sfip);
            }

            if(pilp == null)
            {
                pilp = new ProfileImageProvider();
                pilp.DisplaySize = new Size(kPROFILE_SIZE,kPROFILE_SIZE);
                pilp.OnGroupImageChanged += new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged);
                pilp.OnUserImageChanged += new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged);
                list.ThumbnailModeImageProviders.Add(pilp);
            }

            string ext = Path.GetExtension(dl.FileName);
            // Both icon lists are looked up by extension only, so every file with the same
            // extension shares one icon.
            item.SubItems[(int)Columns.FileName].DetailsModeImageIndexes.Add( new GImageIndex(kSILP,silp.IconIndex(ext,false)));
            item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes.Add( new GImageIndex(kLILP,lilp.IconIndex(ext,false)));

            if( dl.IsCompleted )
            {
                int idx = lfip.Add(dl.LocalPath,item);
                if(idx != -1)
                    item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP,idx);
            }
            else
            {
                // check for shared file
                int idx = sfip.Add(dl.FileID, dl.FileName, item);
                if(idx != -1)
                    item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kSFIP,idx);
            }

            // An unknown group or user gets no image in that cell, but the row is still added.
            Group grp = App.AppInstance.ConnManager.GetGroup(dl.GroupID);
            if(grp != null)
                item.SubItems[(int)Columns.Group].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, pilp.AddGroup(grp)));

            User usr = App.AppInstance.ConnManager.GetUser(dl.UserID);
            if(usr != null)
                item.SubItems[(int)Columns.User].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, pilp.AddUser(usr)));

        }

        /// <summary>
        /// Images are set before the item joins the list, so the first paint already has its icon
        /// indexes.
        /// </summary>
        protected void AddDownload(UserDownload dl)
        {
            GItem gitem = new GItem(dl.FileName,dl);
            SetItemImage(gitem);
            gitem.SubItems[(int)Columns.Progress].Text = dl.PercentDoneString;
            gitem.SubItems[(int)Columns.Rate].Text = dl.KBpsString;
            gitem.SubItems[(int)Columns.ETA].Text = dl.ETAString;
            gitem.SubItems[(int)Columns.Size].Text = dl.LengthString;
            gitem.SubItems[(int)Columns.Downloaded].Text = dl.DownloadedString;
            gitem.SubItems[(int)Columns.Requested].Text = dl.DateRequestedString;
            gitem.SubItems[(int)Columns.Started].Text = dl.DateStartedString;
            gitem.SubItems[(int)Columns.Completed].Text = dl.DateCompletedString;
            gitem.SubItems[(int)Columns.Status].Text = dl.Status;
            gitem.SubItems[(int)Columns.User].Text = GetUserName(dl.UserID);
            gitem.SubItems[(int)Columns.Group].Text = GetGroupName(dl.GroupID);
            gitem.SubItems[(int)Columns.Sources].Text = dl.SourcesString;

            // Checked before Add, so the clear-all action is enabled only on the change from an
            // empty list to one row.
            if(list.Items.Count == 0) clearAllCompletedElement.Enabled = true;
            list.Items.Add(gitem);
        }


        /// <summary>
        /// Builds one column per Columns value in enum order, so each column index equals its enum
        /// value; every SubItems[(int)Columns.X] lookup depends on this. A column defaults to a
        /// width of 70, centred text, its enum name as title and a minimum width of kPROFILE_SIZE,
        /// unless its case below overrides these.
        /// </summary>
        protected void SetDefaultColumns()
        {
            // Without this assignment the list would never call DrawGListSubItem or
            // GListSubItemWidth.
            list.SubItemRenderer = this;
            using( list.GetUpdateContext() )
            {
                for(int i = 0; i < (int)Columns.__LAST; i++)
                {
                    Columns c = (Columns)i;
                    string title = c.ToString();
                    int width = 70;
                    int minwidth = -1;
                    bool center = true;
                    switch(c)
                    {
                        case Columns.FileName:
                            title = "Name";
                            width = 139;
                            center = false;
                            break;
                        case Columns.Progress:
                            // This minimum of 76 is also what GListSubItemWidth reports as the
                            // Progress column's width.
                            width = minwidth = 76;
                            break;
                        case Columns.Rate:
                            width = 76;
                            break;
                        case Columns.Size:
                            width = 66;
                            break;
                        case Columns.Requested:
                        case Columns.Started:
                        case Columns.Completed:
                            width = 94;
                            break;
                        case Columns.Downloaded:
                            width = 96;
                            break;
                        case Columns.Status:
                            width = 70;
                            center = false;
                            break;
                        case Columns.User:
                            width = 91;
                            minwidth = 91;
                            center = false;
                            break;
                        case Columns.Group:
                            width = 89;
                            minwidth = 89;
                            center = false;
                            break;
                        case Columns.Sources:
                            width = 66;
                            break;
                    }

                    GColumn gc = new GColumn(title);
                    gc.Width = width;
                    if(minwidth != -1)
                        gc.MinWidth = minwidth;
                    else
                        gc.MinWidth = kPROFILE_SIZE;
                    gc.TextAlignment = (center)?StringAlignment.Center:StringAlignment.Near;

                    list.Columns.Add(gc);
                }
                // default sorted by date requested
                list.Columns[(int)Columns.Requested].Visible = false;
                list.Columns[(int)Columns.Started].Visible = false;
                list.Columns[(int)Columns.Group].Visible = false;
                list.Columns[(int)Columns.Completed].Visible = false;
                list.SortColumn = (int)Columns.Requested;
                // These are the three columns that SetItemImage gives thumbnail-mode images.
                list.Columns[(int)Columns.FileName].LargeImages = true;
                list.Columns[(int)Columns.Group].LargeImages = true;
                list.Columns[(int)Columns.User].LargeImages = true;
            }
        }

        /// <summary>
        /// Creates the list and the action elements, sets their texts and tooltips, and connects
        /// their click handlers and the list's events to the methods of this panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.list = new Grouper.CustomControls.GList();
            this.openElement = new Grouper.CustomControls.GUIElement();
            this.browseDownloadsElement = new Grouper.CustomControls.GUIElement();
            this.pauseElement = new Grouper.CustomControls.GUIElement();
            this.startElement = new Grouper.CustomControls.GUIElement();
            this.openWithElement = new Grouper.CustomControls.GUIElement();
            this.resumeElement = new Grouper.CustomControls.GUIElement();
            this.browseFolderElement = new Grouper.CustomControls.GUIElement();
            this.cancelElement = new Grouper.CustomControls.GUIElement();
            this.clearAllCompletedElement = new Grouper.CustomControls.GUIElement();
            this.browseToElement = new Grouper.CustomControls.GUIElement();
            this.guiSwitchView = new Grouper.CustomControls.GUIElement();
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.Location = new System.Drawing.Point(417, 0);
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(245, 28);
            // 
            // list
            // 
            this.list.AllowColumnReorder = true;
            this.list.AllowContextMenu = true;
            this.list.AllowDrop = true;
            this.list.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.list.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.list.ComboSelect = false;
            this.list.CustomComparer = null;
            this.list.DrawSubItemImageMoreDetails = false;
            this.list.EnableInsertCursor = false;
            this.list.Gallery = false;
            this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Both;
            this.list.HeaderHeight = 19;
            this.list.ImageSize = 75;
            this.list.InsertCursorId = -1;
            this.list.ItemHeight = 19;
            this.list.KeepOne = false;
            this.list.LargeDetails = false;
            this.list.Location = new System.Drawing.Point(0, 19);
            this.list.MultiSelect = true;
            this.list.Name = "list";
            this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
            this.list.ShowColumnHeaders = true;
            this.list.ShowSelection = false;
            this.list.Size = new System.Drawing.Size(662, 333);
            this.list.SortColumn = -1;
            this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.Up;
            this.list.SubItemRenderer = null;
            this.list.TabIndex = 0;
            this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
            this.list.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOverList);
            this.list.OnAfterPaintThumbnail += new Grouper.CustomControls.GList.GList_AfterPaintThumbnail(this.OnAfterPaintThumbnails);
            this.list.OnAddContextMenuItems += new Grouper.CustomControls.GList.GList_AddContextMenuItems(this.OnListContextMenuPopup);
            this.list.OnDragDropStart += new Grouper.CustomControls.GList.GList_DragDropStart(this.OnDragDropStart);
            this.list.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.OnListSelectionChanged);
            this.list.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDropOnList);
            this.list.ToolTipEvent += new Grouper.CustomControls.GList.GList_ToolTipDelegate(this.OnToolTipEvent);
            this.list.ActivateItems += new Grouper.CustomControls.GList.GList_ActivationDelegate(this.OnActivateItems);
            // 
            // openElement
            // 
            this.openElement.Description = null;
            this.openElement.DrawOnlyTextRegionIcon = false;
            this.openElement.ImageBorder = 0;
            this.openElement.Region = null;
            this.openElement.RollOver = false;
            this.openElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.openElement.Tag = null;
            this.openElement.Text = "&Open";
            this.openElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.openElement.TooltipText = "Open/Launch the selected files";
            this.openElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnOpenClicked);
            // 
            // browseDownloadsElement
            // 
            this.browseDownloadsElement.Description = null;
            this.browseDownloadsElement.DrawOnlyTextRegionIcon = false;
            this.browseDownloadsElement.ImageBorder = 0;
            this.browseDownloadsElement.Region = null;
            this.browseDownloadsElement.RollOver = false;
            this.browseDownloadsElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.browseDownloadsElement.Tag = null;
            this.browseDownloadsElement.Text = "Browse Downloads Folder";
            this.browseDownloadsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.browseDownloadsElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnBrowseDownloadsFolder);
            // 
            // pauseElement
            // 
            this.pauseElement.Description = null;
            this.pauseElement.DrawOnlyTextRegionIcon = false;
            this.pauseElement.ImageBorder = 0;
            this.pauseElement.Region = null;
            this.pauseElement.RollOver = false;
            this.pauseElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.pauseElement.Tag = null;
            this.pauseElement.Text = "&Pause";
            this.pauseElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.pauseElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnPausedClicked);
            // 
            // startElement
            // 
            this.startElement.Description = null;
            this.startElement.DrawOnlyTextRegionIcon = false;
            this.startElement.ImageBorder = 0;
            this.startElement.Region = null;
            this.startElement.RollOver = false;
            this.startElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.startElement.Tag = null;
            this.startElement.Text = "&Start";
            this.startElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.startElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnStartClicked);
            // 
            // openWithElement
            // 
            this.openWithElement.Description = null;
            this.openWithElement.DrawOnlyTextRegionIcon = false;
            this.openWithElement.ImageBorder = 0;
            this.openWithElement.Region = null;
            this.openWithElement.RollOver = false;
            this.openWithElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.openWithElement.Tag = null;
            this.openWithElement.Text = "Open &With...";
            this.openWithElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.openWithElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnOpenWithClicked);
            // 
            // resumeElement
            // 
            this.resumeElement.Description = null;
            this.resumeElement.DrawOnlyTextRegionIcon = false;
            this.resumeElement.ImageBorder = 0;
            this.resumeElement.Region = null;
            this.resumeElement.RollOver = false;
            this.resumeElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.resumeElement.Tag = null;
            this.resumeElement.Text = "&Resume Downloads";
            this.resumeElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.resumeElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnResumeDownloadsClicked);
            // 
            // browseFolderElement
            // 
            this.browseFolderElement.Description = null;
            this.browseFolderElement.DrawOnlyTextRegionIcon = false;
            this.browseFolderElement.ImageBorder = 0;
            this.browseFolderElement.Region = null;
            this.browseFolderElement.RollOver = false;
            this.browseFolderElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.browseFolderElement.Tag = null;
            this.browseFolderElement.Text = "&Browse Folder";
            this.browseFolderElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.browseFolderElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnBrowseFolder);
            // 
            // cancelElement
            // 
            this.cancelElement.Description = null;
            this.cancelElement.DrawOnlyTextRegionIcon = false;
            this.cancelElement.ImageBorder = 0;
            this.cancelElement.Region = null;
            this.cancelElement.RollOver = false;
            this.cancelElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.cancelElement.Tag = null;
            this.cancelElement.Text = "C&ancel";
            this.cancelElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.cancelElement.TooltipText = "Cancel the selected downloads";
            this.cancelElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnCancelClicked);
            // 
            // clearAllCompletedElement
            // 
            this.clearAllCompletedElement.Description = null;
            this.clearAllCompletedElement.DrawOnlyTextRegionIcon = false;
            this.clearAllCompletedElement.ImageBorder = 0;
            this.clearAllCompletedElement.Region = null;
            this.clearAllCompletedElement.RollOver = false;
            this.clearAllCompletedElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.clearAllCompletedElement.Tag = null;
            this.clearAllCompletedElement.Text = "&Clear All Completed";
            this.clearAllCompletedElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.clearAllCompletedElement.TooltipText = "Clear all downloads which have been completed";
            this.clearAllCompletedElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnClearAllCompleted);
            // 
            // browseToElement
            // 
            this.browseToElement.Description = null;
            this.browseToElement.DrawOnlyTextRegionIcon = false;
            this.browseToElement.ImageBorder = 0;
            this.browseToElement.Region = null;
            this.browseToElement.RollOver = false;
            this.browseToElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.browseToElement.Tag = null;
            this.browseToElement.Text = "Browse &To Share";
            this.browseToElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.browseToElement.TooltipText = "Display the folder where the selected file is located";
            this.browseToElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnBrowseToClicked);
            // 
            // guiSwitchView
            // 
            this.guiSwitchView.Description = null;
            this.guiSwitchView.DrawOnlyTextRegionIcon = false;
            this.guiSwitchView.ImageBorder = 0;
            this.guiSwitchView.Region = null;
            this.guiSwitchView.RollOver = false;
            this.guiSwitchView.Shortcut = System.Windows.Forms.Shortcut.None;
            this.guiSwitchView.Tag = null;
            this.guiSwitchView.Text = "Switch View";
            this.guiSwitchView.TextRegionSize = new System.Drawing.Size(0, 0);
            this.guiSwitchView.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnViewModeClicked);
            // 
            // GDownloadPanel
            // 
            this.Controls.Add(this.list);
            this.Name = "GDownloadPanel";
            this.Size = new System.Drawing.Size(662, 353);
            this.Controls.SetChildIndex(this.list, 0);
            this.Controls.SetChildIndex(this.toolbar, 0);
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Order sets the column index. __LAST equals the column count, 13, and bounds the loop in
        /// SetDefaultColumns.
        /// </summary>
        private enum Columns
        {
            FileName = 0,
            Status,
            Progress,
            Rate,
            ETA,
            Downloaded,
            Size,
            Requested,
            Started,
            Completed,
            User,
            Group,
            Sources,
            __LAST
        }

#region GICompare+GIDrawSubItems

        /// <summary>
        /// Draws a progress bar only in the Progress cell of a download that is downloading.
        /// Returning false lets the list draw the cell's text instead. The bar is inset 6 pixels on
        /// each side and is 10 pixels high, centred vertically: for a cell at (0,0) sized 76 by 18
        /// it becomes (6, 4, 64, 10).
        /// </summary>
        public bool DrawGListSubItem(GList list, int itemIndex, int subItemIndex, PaintEventArgs e, Rectangle r, bool inList)
        {
            if((Columns)subItemIndex != Columns.Progress)
                return false;

            UserDownload ud = this.list.Items[itemIndex].Tag as UserDownload;
            if(ud != null && ud.IsDownloading)
            {
                int percent = ud.PercentDone;
                Rectangle rPB = new Rectangle(r.Left + 6, r.Top + r.Height / 2 - 5, r.Width - 12,10);

                GShareBrowser.PaintProgress(e,percent,rPB, ud.ConnectionType);

                return true;
            }
            return false;

        }

        /// <summary>
        /// -1 is returned for every other column; Progress reports its minimum width, 76.
        /// </summary>
        public int GListSubItemWidth(GList list, int itemIndex, int subItemIndex)
        {
            if((Columns)subItemIndex != Columns.Progress)
                return -1;

            // set the column width to the requried initial width
            // which is the minimum allowable for this column
            return this.list.Columns[(int)Columns.Progress].MinWidth;
        }

        /// <summary>
        /// Inverse of sc_ValueChanged: an ImageSize of 200 gives 1.0 and 60 gives 0.
        /// </summary>
        protected void SetSliderFromImageSize()
        {
            float f = ((float)list.ImageSize - 60) / 140;
            sc.SliderValue = f;
        }

        private void sc_ValueChanged(float v)
        {
            // Rounds, so 0.5 gives 60 + 70 = 130. Update makes the list repaint at once.
            list.ImageSize = 60 + (int)System.Math.Round( (double)(140 * v));
            list.Update();
        }

        private void OnListViewModeChanged(GList.ViewModes m)
        {
            sc.Visible = list.ViewMode == GList.ViewModes.Thumbnail;
        }

        /// <summary>
        /// Returns an empty string when the app, its connection manager or the user is missing. The
        /// same text feeds both the User column and sorting by it.
        /// </summary>
        private string GetUserName(UsersService.UserID id)
        {
            if(App.AppInstance == null) return string.Empty;
            if(App.AppInstance.ConnManager == null) return string.Empty;

            User u = App.AppInstance.ConnManager.GetUser(id);
            return u != null ? u.Nickname : string.Empty;
        }
        private string GetGroupName(UsersService.GroupID id)
        {
            if(App.AppInstance == null) return string.Empty;
            if(App.AppInstance.ConnManager == null) return string.Empty;

            Group g = App.AppInstance.ConnManager.GetGroup(id);
            return g != null ? g.Name : string.Empty;
        }

        /// <summary>
        /// Looks up each ItemUID in the current user's downloads and skips ids with no download.
        /// With a null rgFiles, SelectTags receives an empty list.
        /// </summary>
        public void SelectFiles(ICollection rgFiles)
        {
            UserDownloads downloads = App.AppInstance.SharingManager.GetDownloads(App.AppInstance.CurrentUser);
            if(downloads == null)
                return;

            ArrayList tags = new ArrayList();
            if(rgFiles != null)
                foreach(ItemUID i in rgFiles)
                {
                    UserDownload ud = downloads.GetDownload(i);
                    if(ud != null)
                        tags.Add(ud);
                }
            list.SelectTags(tags);
        }

        public void ShowDownload(UserDownload dl)
        {
            list.MakeTagVisible(dl);
        }

        /// <summary>
        /// Lets callers batch several list changes under one update context.
        /// </summary>
        public System.IDisposable GetUpdateContext()
        {
            return list.GetUpdateContext();
        }

        /// <summary>
        /// Three-way comparison returning -1, 0 or 1; the overloads cover the int, long and double
        /// values that CompareGItems reads.
        /// </summary>
        private static int Compare(int i1, int i2)
        {
            return i1 < i2 ? -1 : i1 > i2 ? 1 : 0;
        }
        private static int Compare(long i1, long i2)
        {
            return i1 < i2 ? -1 : i1 > i2 ? 1 : 0;
        }
        private static int Compare(double i1, double i2)
        {
            return i1 < i2 ? -1 : i1 > i2 ? 1 : 0;
        }

        /// <summary>
        /// Items without a UserDownload tag compare as equal. FileName and Status compare
        /// case-insensitively, while User and Group compare their resolved names case-sensitively.
        /// ETA has no case, so sorting by it leaves every pair equal.
        /// </summary>
        public int CompareGItems(GList list, GItem g1, GItem g2, int column)
        {
            UserDownload ud1 = g1.Tag as UserDownload;
            UserDownload ud2 = g2.Tag as UserDownload;
            if(ud1 == null || ud2 == null) return 0;

            Columns c = (Columns)column;
            switch(c)
            {
                case Columns.FileName:
                    return string.Compare(ud1.FileName, ud2.FileName, true);
                case Columns.Progress:
                    return Compare(ud1.PercentDone,ud2.PercentDone);
                case Columns.Rate:
                    return Compare(ud1.KBps,ud2.KBps);
                case Columns.Size:
                    return Compare(ud1.Length,ud2.Length);
                case Columns.Requested:
                    return DateTime.Compare(ud1.DateRequested,ud2.DateRequested);
                case Columns.Started:
                    return DateTime.Compare(ud1.DateStarted,ud2.DateStarted);
                case Columns.Completed:
                    return DateTime.Compare(ud1.DateCompleted,ud2.DateCompleted);
                case Columns.Downloaded:
                    return Compare(ud1.BytesDownloaded,ud2.BytesDownloaded);
                case Columns.Status:
                    return string.Compare(ud1.Status,ud2.Status, true);
                case Columns.User:
                    return string.Compare(GetUserName(ud1.UserID), GetUserName(ud2.UserID)); 
                case Columns.Group:
                    return string.Compare(GetGroupName(ud1.GroupID), GetGroupName(ud2.GroupID)); 
                case Columns.Sources:
                    return Compare(ud1.Sources,ud2.Sources);
                default:
                    return 0;
            }
	    }

#endregion

        /// <summary>
        /// Same mapping as sc_ValueChanged, but it truncates and does not call Update: 0.107 gives
        /// 60 + 14 = 74, while rounding gives 75.
        /// </summary>
        private void OnSliderValueChanged(float v)
        {
            list.ImageSize = 60 + (int)((float)140 * v);
        }

        private void OnOpenClicked(object sender, System.EventArgs e)
        {
            // Asks for confirmation only when more than 10 rows are selected.
            if(list.SelectedTags.Count > 10)
            {
                DialogResult result = EWM.MessageBox("You are about to open more than 10 files.\nAre you sure you want to continue ?", "Activation Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result != DialogResult.Yes)
                    return;
            }

            foreach(UserDownload download in list.SelectedTags)
            {
                // Incomplete downloads, and completed ones whose local file is gone, are skipped
                // without a message.
                if(download.IsCompleted && download.LocalFileExists)
                    download.Activate();
            }
        }

        /// <summary>
        /// Works only when exactly one row is selected, matching the rule in
        /// OnListSelectionChanged.
        /// </summary>
        private void OnOpenWithClicked(object sender, System.EventArgs e)
        {
            ICollection tags = list.SelectedTags;
            if(tags.Count != 1)
                return;

            foreach(UserDownload download in tags)
            {
                if(download.IsCompleted && download.LocalFileExists)
                    App.AppInstance.Commands.OpenWith(download.LocalPath);
            }
        }

        /// <summary>
        /// Checked is set from allPaused in OnListSelectionChanged. A checked element therefore
        /// unpauses every selected incomplete download, and an unchecked one pauses them.
        /// </summary>
        private void OnPausedClicked(object sender, System.EventArgs e)
        {
            using(list.GetUpdateContext())
                foreach(UserDownload download in list.SelectedTags)
                {
                    if(!download.IsCompleted)
                    {
                        if(pauseElement.Checked)
                            download.Unpause();
                        else
                            download.Pause();
                    }
                }
        }

        /// <summary>
        /// A paused download is unpaused, one that never started is restarted, and a running one is
        /// left alone.
        /// </summary>
        private void OnStartClicked(object sender, System.EventArgs e)
        {
            using(list.GetUpdateContext())
                foreach(UserDownload download in list.SelectedTags)
                {
                    if(!download.IsCompleted)
                    {
                        if(download.IsPaused)
                            download.Unpause();
                        else if(!download.IsStarted)
                            download.Restart();
                    }
                }
        }


        /// <summary>
        /// Only incomplete downloads are counted, so a selection that is all complete shows no
        /// prompt and changes nothing. The count chooses singular or plural wording.
        /// </summary>
        private void OnCancelClicked(object sender, System.EventArgs e)
        {
            int iNotComplete = 0;

            foreach(UserDownload download in list.SelectedTags)
            {
                if(!download.IsCompleted)
                    iNotComplete++;
            }

            if(iNotComplete > 0)
            {
                string files = iNotComplete == 1 ? "this download" : "these downloads";
                if(EWM.MessageBox("Are you sure you want to cancel "+files+"?","Confirm Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    using(list.GetUpdateContext())
                    {
                        foreach(UserDownload download in list.SelectedTags)
                        {
                            if(!download.IsCompleted)
                                download.Cancel(false);
                        }
                        // Runs once after all cancellations, inside the same update context.
                        UserDownloads.RefreshDownloads();
                    }
                }
            }
        }

        /// <summary>
        /// Each completed selected download is browsed in turn. Exceptions are swallowed, so one
        /// failing path does not stop the rest.
        /// </summary>
        private void OnBrowseFolder(object sender, System.EventArgs e)
        {
            foreach(UserDownload download in list.SelectedTags)
                if(download.IsCompleted)
                {
                    try
                    {
                        App.AppInstance.PrimaryWindow.BrowseCompletedDownloads(download.LocalPath);
                    }
                    catch{} 
                }
        }

        /// <summary>
        /// Passes only the selected tags; OnClearAllCompleted passes every tag in the list.
        /// </summary>
        private void OnClearCompleted(object sender, System.EventArgs e)
        {
            using(list.GetUpdateContext())
                UserDownloads.ClearCompleted(list.SelectedTags);
        }

        private void OnClearAllCompleted(object sender, System.EventArgs e)
        {
            using(list.GetUpdateContext())
                UserDownloads.ClearCompleted(list.Tags);
        }

        /// <summary>
        /// Ignores the selection and unpauses every paused incomplete row in the list. It reads
        /// App.AppInstance.Downloads rather than the panel's _downloads.
        /// </summary>
        private void OnResumeDownloadsClicked(object sender, System.EventArgs e)
        {
            UserDownloads dlmgr = App.AppInstance.Downloads;

            if(dlmgr == null)
                return;

            using(list.GetUpdateContext())
                foreach(GItem item in list.Items)
                {
                    UserDownload ud = item.Tag as UserDownload;
                    if(!ud.IsCompleted)
                        if(ud.IsPaused)
                            ud.Unpause();
                }

            dlmgr.RefreshDownloads();
        }

        /// <summary>
        /// Uses only the first selected download. A MediaID other than -1 browses public media;
        /// otherwise it opens the parent folder in the sharing user's shared root through that
        /// user's and group's membership.
        /// </summary>
        private void OnBrowseToClicked(object sender, System.EventArgs e)
        {
            ArrayList tags = list.SelectedTags;
            if(tags.Count < 1) return;

            UserDownload dl = list.SelectedTags[0] as UserDownload;
            if(dl == null)
                return;

            if(dl.MediaID != -1)
            {
                App.AppInstance.Commands.BrowsePublicMediaById(dl.MediaID);
                return;
            }
                

            IBrowseMembership membership = App.AppInstance.BrowseManager.GetMembership(dl.UserID, dl.GroupID);

            ArrayList lst = new ArrayList();
            lst.Add(new ItemLUID(ItemRootIDValue.Shared,dl.ParentID));
            GShareBrowser.ActivateItems(membership, lst);
        }

        /// <summary>
        /// The flags are folded over the selection. For two started, incomplete downloads where one
        /// is paused, anyPaused is true and allPaused is false, so Pause is disabled and unchecked.
        /// If both are paused, Pause is enabled and checked, so a click unpauses them.
        /// </summary>
        private void OnListSelectionChanged()
        {
            resumeElement.Enabled = list.Items.Count > 0;

            ICollection tags = list.SelectedTags;

            int nSelected = tags.Count;
            if(nSelected == 0)
            {
                openWithElement.Enabled = openElement.Enabled = browseFolderElement.Enabled = cancelElement.Enabled = false;
                pauseElement.Enabled = false;
                startElement.Enabled = false;
                browseToElement.Enabled = false;
                return;
            }

            bool anyComplete = false;
            bool allComplete = true;
            bool anyStarted  = false;
            bool allStarted  = true;
            bool anyPaused   = false;
            bool allPaused   = true;
            foreach(UserDownload ud in tags)
            {
                anyComplete |= ud.IsCompleted;
                allComplete &= ud.IsCompleted;

                anyStarted |= ud.IsStarted;
                allStarted &= ud.IsStarted;

                anyPaused  |= ud.IsPaused;
                allPaused  &= ud.IsPaused;
            }

            openElement.Enabled = anyComplete;
            // Open With needs exactly one selected row, and that download must be complete.
            openWithElement.Enabled = allComplete && nSelected == 1;
            browseFolderElement.Enabled = anyComplete;
            cancelElement.Enabled = !allComplete;
            // allStarted != false is just allStarted. Pause is offered only for selections that
            // are all started and not completed, and that are either all paused or none paused.
            pauseElement.Enabled = !anyComplete && allStarted != false && anyPaused == allPaused;
            startElement.Enabled = !allStarted;
            // A disabled Pause is never left checked.
            pauseElement.Checked = !pauseElement.Enabled ? false : allPaused;
            browseToElement.Enabled = nSelected == 1;
        }

        private void OnActivateItems()
        {
            // Activating items, for example by double-clicking them, behaves like the Open action,
            // including the confirmation above 10 files.
            OnOpenClicked(this, EventArgs.Empty);
        }
        
        private void OnListContextMenuPopup(ContextMenu m)
        {
            // Refreshes the enabled states first, so the menu items built from the elements
            // reflect the current selection.
            OnListSelectionChanged();

            m.MenuItems.Add("-");
            m.MenuItems.Add(openElement.GetMenuItem());
            m.MenuItems.Add(openWithElement.GetMenuItem());
            m.MenuItems.Add(pauseElement.GetMenuItem());
            m.MenuItems.Add(startElement.GetMenuItem());
            m.MenuItems.Add(cancelElement.GetMenuItem());
            m.MenuItems.Add(browseFolderElement.GetMenuItem());
            m.MenuItems.Add(browseToElement.GetMenuItem());
            m.MenuItems.Add("-");
            m.MenuItems.Add(clearAllCompletedElement.GetMenuItem());
            m.MenuItems.Add(resumeElement.GetMenuItem());
            m.MenuItems.Add(browseDownloadsElement.GetMenuItem());
        }

        private void OnBrowseDownloadsFolder(object sender, System.EventArgs e)
        {
            App.AppInstance.Commands.ExploreDownloadsFolder();
        }

        /// <summary>
        /// Cycles four layouts: small details, then large details, then thumbnails, then gallery
        /// thumbnails, then back to small details. OnListViewModeChanged shows or hides the slider
        /// when the list reports the mode change.
        /// </summary>
        private void OnViewModeClicked(object sender, System.EventArgs e)
        {
            using(list.GetUpdateContext())
            {
                if(list.ViewMode == GList.ViewModes.Details)
                {
                    if(list.LargeDetails)
                    {
                        list.Gallery = false;
                        list.ViewMode = GList.ViewModes.Thumbnail;
                    }
                    else
                        list.LargeDetails = true;
                }
                else
                {
                    if(list.Gallery == false)
                        list.Gallery = true;
                    else
                    {
                        list.LargeDetails = false;
                        list.ViewMode = GList.ViewModes.Details;
                    }
                }
            }          
        }
                            
        
        private void lfip_OnImageReady(int index, object key)
        {
            if(InvokeRequired)
            {
                // Re-enters this method on the UI thread with the same arguments.
                BeginInvoke(new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady),new object[]{index,key});
            }
            else
            {
                // key is the GItem passed to lfip.Add. The row may have been removed before the
                // image arrived, so it is updated only if it is still in the list.
                GItem item = key as GItem;
                if(list.Items.Contains(item))
                    item.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP,index);
            }
        }

        private void sfip_OnImageReady(int index, GItem gitem)
        {
            if(InvokeRequired)
            {
                BeginInvoke(new SharedFileImageProvider.ImageReadyDelegate(sfip_OnImageReady),new object[]{index,gitem});
            }
            else
            {
                // Same guard as the local-file handler: a row removed in the meantime is left
                // alone.
                if(list.Items.Contains(gitem))
                    gitem.SubItems[(int)Columns.FileName].ThumbnailsModeImageIndexes[0] = new GImageIndex(kSFIP,index);
            }
        }

        /// <summary>
        /// The list repaints only while it is in Details mode; in other modes a changed group image
        /// does not trigger a repaint here.
        /// </summary>
        private void pilp_OnGroupImageChanged(Group g)
        {
            if(InvokeRequired)
                BeginInvoke(new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged), new object[]{g});
            else
                if(list.ViewMode == GList.ViewModes.Details)
                    list.Invalidate();
        }

        private void pilp_OnUserImageChanged(User u)
        {
            if(InvokeRequired)
                BeginInvoke(new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged), new object[]{u});
            else
                if(list.ViewMode == GList.ViewModes.Details)
                    list.Invalidate();
        }
        
        /// <summary>
        /// Every item and column gets the same tooltip footer.
        /// </summary>
        private ToolTipInfo OnToolTipEvent(int item, int column)
        {
            ToolTipInfo info = new ToolTipInfo();
            info.Footer = "Right-click for more options.";
            return info;
        }

        private void OnAfterPaintThumbnails(GList list, int itemIndex, PaintEventArgs e, Rectangle r)
        {
            UserDownload ud = list.Items[itemIndex].Tag as UserDownload;
            if(ud != null && ud.IsDownloading)
            {
                // The bar runs along the bottom of the thumbnail, 1 pixel above its edge, inset by
                // the list's kTINSET_LR on both sides.
                Rectangle rPB = new Rectangle(r.X + this.list.kTINSET_LR, r.Bottom - kPROGRESS - 1, r.Width - this.list.kTINSET_LR * 2, kPROGRESS);
                GShareBrowser.PaintProgress(e,ud.PercentDone,rPB, ud.ConnectionType);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The list fills the client area below kNAV_HEIGHT. The null check covers size changes
            // that arrive before list exists.
            if(list != null)
                list.Bounds = new Rectangle(new Point(0, kNAV_HEIGHT), 
                    new Size(ClientRectangle.Width, ClientRectangle.Height - kNAV_HEIGHT));

            base.OnSizeChanged (e);
        }
        
        private void OnDragOverList(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Drops are refused unless the data is an ArrayList whose first element is a
            // GItemBrowser; then a copy is offered.
            e.Effect = DragDropEffects.None;
            if(e.Data.GetDataPresent(typeof(ArrayList)))
            {
                ArrayList lst = (ArrayList)e.Data.GetData(typeof(ArrayList));
                if(lst != null && lst.Count > 0 && lst[0] is GItemBrowser)
                    e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Each dropped item that is downloadable and activates counts as started. If any fails,
        /// the notification is shown: dropping 3 items where 1 is not downloadable gives 2 of 3 and
        /// shows it.
        /// </summary>
        private void OnDropOnList(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if(e.Data.GetDataPresent(typeof(ArrayList)))
            {
                int nDrag = 0;
                ArrayList a = (ArrayList)e.Data.GetData(typeof(ArrayList));
                if(a != null)
                {
                    foreach(GItemBrowser i in a)
                    {
                        if(i.GrouperItem.Downloadable)
                        {
                            if(i.GrouperItem.Activate(null,null,false,false))
                                nDrag++;
                        }
                    }
                }

                if(a == null || nDrag != a.Count)
                    GNotifyDialog.ShowNotification(GNotifyTypes.NothingToBeDownloaded);
            }        
        }

        /// <summary>
        /// Only completed downloads whose file still exists contribute their paths. With none, null
        /// is returned and there is no file-drop data.
        /// </summary>
        private object OnDragDropStart()
        {
            ArrayList paths = new ArrayList();
            foreach(GItem gi in list.SelectedItems)
            {
                UserDownload ud = gi.Tag as UserDownload;
                if(ud.IsCompleted && ud.LocalFileExists)
                    paths.Add(ud.LocalPath);
            }

            if(paths.Count > 0)
            {
                string[] files = new string[paths.Count];
                paths.CopyTo(files);
                return new DataObject(DataFormats.FileDrop, files);
            }
            return null;
        }

        /// <summary>
        /// Signature used with BeginInvoke to move download event handling onto the UI thread.
        /// </summary>
        protected delegate void DownloadDelegate(UserDownload ud);
    }
}
