/*
 * Shows the logged-in user's downloads in a GList, with one row per visible UserDownload. Each
 * row's Tag is the download itself, and its sub-items follow the order of the Columns enum. OnLoad
 * builds the columns, binds the toolbar buttons to GUIElements and subscribes to the app's login
 * and profile events. A login fills the list from the SharingManager and hooks the download add,
 * remove, bytes and status events; these may arrive off the UI thread, so they are re-posted with
 * BeginInvoke before any row is touched. The panel also acts as the list's comparer and sub-item
 * renderer, sorting on the downloads' raw values and painting progress bars. Selection changes
 * recompute which commands are enabled, and the same GUIElements feed both the toolbar buttons and
 * the right-click menu items.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using Grouper.Network;
using Grouper.Sharing;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.Network.UsersService;

namespace Grouper.CustomControls
{
    /// <summary>
    /// A smart panel that allows users to view, sort and otherwise manipulate downloads.
    /// </summary>
    public class DPanel : PrimaryPanel, GICompare, GIDrawSubItems
    {
        /// <summary>
        /// GList.Columns
        /// </summary>
        enum Columns { FileName = 0, Status, Progress, Rate, ETA, Downloaded, Size, Requested, Started, Completed, User, Group, __LAST };

        /// <summary>
        /// Delegate used for processing downloads on the UI thread.
        /// </summary>
        /// <param name="ud"></param>
        protected delegate void DownloadDelegate(UserDownload ud);

        // thumbnail image providers
        protected const int kSILP = 0;
        /// <summary>
        /// Provider indexes used in GImageIndex. kSILP indexes the details-mode provider list,
        /// which holds only silp, so it is 0. The others index the thumbnail-mode list in the order
        /// SetItemImage adds providers: lilp 0, lfip 1, sfip 2, pilp 3. Reordering those Add calls
        /// requires changing these values too.
        /// </summary>
        protected const int kLILP = 0;
        protected const int kLFIP = 1;
        protected const int kSFIP = 2;
        protected const int kPILP = 3;

        // constants
        const int kLAN_D = 1;
        const int kLAN_T = 1;
        /// <summary>
        /// Row height in pixels used by SetItemHeight when smallMode is true; 20 is also how a
        /// restored list state is recognised as small mode after login.
        /// </summary>
        protected const int kSMALL_SIZE = 20;
        /// <summary>
        /// Row height used when smallMode is false; any restored height other than kSMALL_SIZE is
        /// treated as large mode.
        /// </summary>
        protected const int kLARGE_SIZE = 35;
        /// <summary>
        /// Width and height given to the profile image provider for user and group pictures.
        /// </summary>
        protected const int kPROFILE_SIZE = 33;
        /// <summary>
        /// Progress bar geometry: kPROGRESS - 2 = 6 pixels of inset on each side of the cell, and
        /// the full bar height in thumbnail mode.
        /// </summary>
        protected const int kPROGRESS = 8;

        /// <summary>
        /// Designer container; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The download list. Sub-item indexes used throughout this class are the Columns enum
        /// values, e.g. 10 is User and 11 is Group.
        /// </summary>
        private GList list;
        private SliderControl sliderControl;

        // image providers
        protected SysImageListProvider silp;
        protected SysImageListProvider lilp;
        protected ProfileImageProvider pilp;
        protected LocalFileImageProvider lfip;
        protected SharedFileImageProvider sfip;

        // flags 
        protected bool smallMode = true;

        // drawing tools
        System.Drawing.Brush sbProgressNonLAN = new SolidBrush(UIPalette.Singleton.ItemText);
        System.Drawing.Brush sbProgressLAN = new SolidBrush(UIPalette.Singleton.OrangeSelection);
        System.Drawing.Pen bpProgress = new Pen(UIPalette.Singleton.ItemText, 1f);
        /// <summary>
        /// Toggles the list between details and thumbnail view; its picture and tooltip always
        /// advertise the mode it will switch to.
        /// </summary>
        private BitmapButton viewModeButton;
        private BitmapPanel bitmapPanel2;
        private BitmapPanel bitmapPanel1;
        private BitmapButton clearAllCompletedButton;
        private BitmapButton cancelButton;
        private BitmapButton openButton;
        private BitmapButton browseButton;
        /// <summary>
        /// GUIElements carry each command's text, tooltip, Enabled state and click handler;
        /// OnListContextMenuPopup turns them into menu items and OnListSelectionChanged sets their
        /// Enabled state.
        /// </summary>
        private GUIElement openElement;
        private GUIElement browseDownloadsElement;
        private GUIElement pauseElement;
        private GUIElement openWithElement;
        private GUIElement resumeElement;
        private GUIElement browseFolderElement;
        private GUIElement cancelElement;
        private GUIElement clearAllCompletedElement;
        private GUIElement browseToElement;
        private GUIElement smallLargeElement;

        // downloads
        UserDownloads _downloads = null;

        /// <summary>
        /// Ctor
        /// </summary>
        public DPanel()
        {
            // Only builds the controls; everything that needs the running app (event hooks, login
            // state) waits for OnLoad so the designer can create the panel.
            InitializeComponent();
        }

        /// <summary>
        /// Setups elements at runtime
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // set defaults
            SetDefaultColumns();

            // columnar grid
            list.GridStyle = GList.GridStyles.Vertical;

            // update size
            smallMode = false;
            // SetDefaultColumns already applied the small height of 20; switching to large here
            // gives 35, and a later login may change it again from the saved list state.
            SetItemHeight();

            // only continue if we are in run-time
            if (DesignMode) return;

            // group up controls
            openElement.AddControl(openButton);
            cancelElement.AddControl(cancelButton);
            browseToElement.AddControl(browseButton);
            clearAllCompletedElement.AddControl(clearAllCompletedButton);

            // hook
            App.AppInstance.LocalUserLoginEvent += new BriraRex.Core.App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
            App.AppInstance.UserProfileChanged += new BriraRex.Core.App.UserProfileChangedHandler(AppInstance_UserProfileChanged);
            App.AppInstance.GroupProfileChanged += new BriraRex.Core.App.GroupProfileChangedHandler(AppInstance_GroupProfileChanged);

            // if the local user is already logged in, simulate login event
            User u = App.AppInstance.CurrentUser;
            // If the panel is created after the user has already logged in, no login event will
            // come, so the handler is called directly with a login of true to fill the list and
            // hook the downloads.
            if (u != null) AppInstance_LocalUserLoginEvent(null, new BriraRex.Core.App.LocalUserLoginEventArgs(u, true, false));

            // initialize the slider control
            sliderControl.Visible = (list.ViewMode == GList.ViewModes.Thumbnail);
            // Applies the slider's starting value to the thumbnail size; a value of 0 gives an
            // ImageSize of 75.
            OnSliderValueChanged(sliderControl.SliderValue);

            // we do two of these to set it up
            OnListViewModeChanged(list.ViewMode);
            OnListSelectionChanged();
        }

        /// <summary>
        /// Tear-down.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the designer container; the base class handles the
            // rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The current user's downloads.
        /// </summary>
        public UserDownloads UserDownloads
        {
            // Null until the first login; set from SharingManager.GetDownloads in the login
            // handler.
            get { return _downloads; }
        }

        /// <summary>
        /// Get to the user's SharingManager
        /// </summary>
        public SharingManager SharingManager { get { return App.AppInstance.SharingManager; } }

        #region App-level Events

        // called when users login/logout
        void AppInstance_LocalUserLoginEvent(object sender, BriraRex.Core.App.LocalUserLoginEventArgs args)
        {
            // remove all items
            list.Clear();

            // didn't login?
            if (!args.Login)
            {
                // unhook
                if (_downloads != null)
                {
                    // Removing a new delegate instance works because delegate equality compares
                    // the target object and the method, so these lines match the handlers added on
                    // login.
                    _downloads.DownloadAddedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadAddedEvent);
                    _downloads.DownloadRemovedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadRemovedEvent);
                    _downloads.DownloadBytesEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadBytesEvent);
                    _downloads.DownloadStatusChangedEvent -= new UserDownloads.DownloadEventHandler(_downloads_DownloadStatusChangedEvent);
                }

                // update user's setting
                if (args.User != null)
                {
                    // On logout the list's state string is saved into that user's settings; the
                    // login branch reads it back through CurrentUserSetting.DownloadsStateString.
                    UserSettings us = SharingManager.HostSettings.GetUserSettings(args.User);
                    if (us != null) us.DownloadsStateString = list.GetStateString();
                }
            }
            else
            {
                // get our downloads
                _downloads = SharingManager.GetDownloads(args.User);

                // get this user's host
                Host host = args.User.Host;

                // setup the list
                using (list.GetUpdateContext())
                {
                    // Downloads whose IsVisible is false get no row, so the later event handlers
                    // find no item for them and ignore their updates.
                    foreach (UserDownload ud in UserDownloads.Downloads)
                    {
                        if (ud.IsVisible) AddDownload(ud);
                    }
                }
                // enable clear all completed
                clearAllCompletedElement.Enabled = list.Items.Count > 0;

                // hook
                _downloads.DownloadAddedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadAddedEvent);
                _downloads.DownloadRemovedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadRemovedEvent);
                _downloads.DownloadBytesEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadBytesEvent);
                _downloads.DownloadStatusChangedEvent += new UserDownloads.DownloadEventHandler(_downloads_DownloadStatusChangedEvent);

                // get selected items
                list.SetStateString(App.AppInstance.CurrentUserSetting.DownloadsStateString, true);

                // get small mode state
                smallMode = list.ItemHeight == kSMALL_SIZE;
                // Re-applies the height so the columns' LargeImages flags agree with the restored
                // mode; e.g. a saved height of 35 gives smallMode false and large images on the
                // Name, User and Group columns.
                SetItemHeight();
            }
        }

        // catches user profile changes
        private void AppInstance_UserProfileChanged(object sender, User user, System.Xml.XmlDocument docChanges)
        {
            // save this user
            UserID id = user.ID;

            // update all relavant items
            using (list.GetUpdateContext())
            {
                // Every row is scanned, since several downloads can come from the same user; rows
                // whose Tag is not a UserDownload are skipped.
                UserDownload ud;
                foreach (GItem item in list.Items)
                {
                    // get user
                    ud = item.Tag as UserDownload;
                    if (ud != null && ud.UserID == id)
                    {
                        // change title
                        item.SubItems[10].Text = GetUserName(id);
                    }
                }
            }
        }

        // catches group profile changes
        private void AppInstance_GroupProfileChanged(object sender, Group group, System.Xml.XmlDocument docChanges)
        {
            // save this group
            GroupID id = group.ID;

            // update all relavant items
            using (list.GetUpdateContext())
            {
                // Same scan as for users, but matches on GroupID and rewrites the Group column,
                // index 11.
                UserDownload ud;
                foreach (GItem item in list.Items)
                {
                    // get group
                    ud = item.Tag as UserDownload;
                    if (ud != null && ud.GroupID == id)
                    {
                        // change title
                        item.SubItems[11].Text = GetGroupName(id);
                    }
                }
            }
        }
         
        #endregion

        #region Download Events

        // handles add events
        void _downloads_DownloadAddedEvent(UserDownload dl)
        {
            // Download events may be raised on a worker thread. BeginInvoke queues the work on the
            // UI thread and returns at once, so the list is only changed from the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new DownloadDelegate(AddDownload), new object[] { dl });
                return;
            }
            AddDownload(dl);
        }

        // handles remove events
        void _downloads_DownloadRemovedEvent(UserDownload dl)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DownloadDelegate(DownloadRemovedInternal), new object[] { dl });
                return;
            }
            DownloadRemovedInternal(dl);
        }
        /// <summary>
        /// Runs on the UI thread. A download with no row is ignored, and clear-all-completed is
        /// disabled once the last row is gone.
        /// </summary>
        private void DownloadRemovedInternal(UserDownload dl)
        {
            // find this item in the list and remove it
            GItem gi = list.FindTag(dl);
            if (gi != null) list.Items.Remove(gi);

            // disable clear all completed
            if (list.Items.Count == 0) clearAllCompletedElement.Enabled = false;
        }

        // handles progress events
        void _downloads_DownloadBytesEvent(UserDownload dl)
        {
            // invoke for UI thread
            if (InvokeRequired)
            {
                BeginInvoke(new DownloadDelegate(DownloadBytesEventInternal), new object[] { dl });
                return;
            }
            DownloadBytesEventInternal(dl);
        }
        // handles progress events
        private void DownloadBytesEventInternal(UserDownload dl)
        {
            // find this item
            GItem gi = list.FindTag(dl);
            // No row means the download was never added, for example because it is not visible, so
            // the event is dropped.
            if (gi == null) return;

            // update
            using (list.GetUpdateContext()) 
            {
                // Only the changing columns are refreshed: Progress, Rate, ETA and Downloaded
                // (indexes 2 to 5). The progress cell itself is painted by DrawGListSubItem from
                // PercentDone.
                gi.SubItems[2].Text = dl.PercentDoneString;
                gi.SubItems[3].Text = dl.KBpsString;
                gi.SubItems[4].Text = dl.ETAString;
                gi.SubItems[5].Text = dl.DownloadedString;
            }
        }

        // handles status events
        void _downloads_DownloadStatusChangedEvent(UserDownload dl)
        {
            // invoke for UI thread
            if (InvokeRequired)
            {
                BeginInvoke(new DownloadDelegate(DownloadStatusChangedEventInternal), new object[] { dl });
                return;
            }
            DownloadStatusChangedEventInternal(dl);
        }
        /// <summary>
        /// Runs on the UI thread and updates the status column every time; the date and size
        /// columns are only refreshed once the download has started.
        /// </summary>
        private void DownloadStatusChangedEventInternal(UserDownload dl)
        {
            // find this item
            GItem gi = list.FindTag(dl);
            if (gi == null) return;

            // update
            int idx;
            using (list.GetUpdateContext())
            {
                // Status text is written before the IsStarted check, so queued or paused downloads
                // still show their new state.
                gi.SubItems[1].Text = dl.Status;

                // check if the download started
                if (dl.IsStarted)
                {
                    gi.SubItems[8].Text = dl.DateStartedString;
                    gi.SubItems[2].Text = dl.PercentDoneString;
                    gi.SubItems[3].Text = dl.KBpsString;
                    gi.SubItems[4].Text = dl.ETAString;
                    gi.SubItems[5].Text = dl.DownloadedString;
                    gi.SubItems[6].Text = dl.LengthString;

                    // check if the download ended
                    if (dl.IsCompleted)
                    {
                        // Completion fills the Completed column and tries to swap the thumbnail
                        // for a preview of the local file.
                        gi.SubItems[9].Text = dl.DateCompletedString;

                        // check if we should add it to the lfip
                        idx = lfip.Add(dl.LocalPath, gi);
                        // lfip.Add returns -1 when it gives no index; the row then keeps its
                        // system file-type icon. Slot 0 is the thumbnail index that SetItemImage
                        // added from lilp.
                        if (idx != -1) gi.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, idx);
                    }
                }
            }
        }

        #endregion

        // adds images indexes to this item
        protected void SetItemImage(GItem item)
        {
            // The row's Tag must already be the UserDownload; AddDownload creates the GItem with
            // it before calling this method.
            UserDownload ud = item.Tag as UserDownload;

            #region SharingItemImageProvider smallMode

            // Create an image provider for system icons engaged in smallMode
            if (silp == null)
            {
                // Providers are created once, on the first row. Their Add order into the provider
                // lists fixes the kSILP, kLILP, kLFIP, kSFIP and kPILP index constants.
                silp = new SysImageListProvider();
                silp.ImageListSize = SysImageListSize.smallIcons;
                silp.IconSize = new Size(16, 16);
                list.DetailsModeImageProviders.Add(silp);
            }

            #endregion

            #region FileIconsImageProvider thumbnails

            // Create an image provider for system icons displayed in thumbnail mode
            if (lilp == null)
            {
                lilp = new SysImageListProvider();
                lilp.ImageListSize = SysImageListSize.largeIcons;
                lilp.IconSize = new Size(32, 32);
                list.ThumbnailModeImageProviders.Add(lilp);
            }

            #endregion

            #region LocalFileImageProvider

            if (lfip == null)
            {
                // create an image provider for local files
                lfip = new LocalFileImageProvider();
                // Local file previews may finish later; lfip_OnImageReady then updates the row's
                // thumbnail slot.
                lfip.OnImageReady += new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady);
                list.ThumbnailModeImageProviders.Add(lfip);
            }

            #endregion

            #region SharedFileImageProvider

            if (sfip == null)
            {
                // create a provider for shared images
                sfip = new SharedFileImageProvider();
                // Shared file previews also arrive through a callback, handled by
                // sfip_OnImageReady.
                sfip.OnImageReady += new Grouper.CustomControls.SharedFileImageProvider.ImageReadyDelegate(sfip_OnImageReady);
                list.ThumbnailModeImageProviders.Add(sfip);
            }

            #endregion

            #region ProfileImageProvider for Persons

            if (pilp == null)
            {
                // create a provider for profile images
                pilp = new ProfileImageProvider();
                pilp.DisplaySize = new Size(kPROFILE_SIZE, kPROFILE_SIZE);
                // Profile picture changes only trigger a repaint here; the image indexes in the
                // rows stay the same.
                pilp.OnGroupImageChanged += new Grouper.CustomControls.ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged);
                pilp.OnUserImageChanged += new Grouper.CustomControls.ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged);
                list.ThumbnailModeImageProviders.Add(pilp);
            }
            #endregion

            #region Set Detail and Thumbnail Indices
            // get details icon
            string ext = Path.GetExtension(ud.FileName);
            // The extension picks a system icon for details mode (16x16) and a default thumbnail
            // (32x32). The thumbnail entry added here is slot 0, which later providers overwrite.
            item.SubItems[0].DetailsModeImageIndexes.Add(new GImageIndex(kSILP, silp.IconIndex(ext, false)));
            item.SubItems[0].ThumbnailsModeImageIndexes.Add(new GImageIndex(kLILP, lilp.IconIndex(ext, false)));

            // is this file done?
            int idx;
            // A completed download is previewed from its local file. Otherwise the provider is
            // given the remote file's FileID and name so a shared-file preview can be shown while
            // it downloads.
            if (ud.IsCompleted)
            {
                // add to local files
                idx = lfip.Add(ud.LocalPath, item);
                if (idx != -1) item.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, idx);
            }
            else
            {
                // find this user's host
                User u = App.AppInstance.ConnManager.GetUser(ud.UserID);
                Host h = null;
                if (u != null) h = u.Host;

                // add to availble shared files
                idx = sfip.Add(ud.FileID, ud.FileName, item);
                // As with the local file branch, -1 leaves the system icon in place.
                if (idx != -1) item.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kSFIP, idx);
            }

            // get group icon
            Group g = App.AppInstance.ConnManager.GetGroup(ud.GroupID);
            // Group and user pictures are added only to the thumbnail image indexes of the Group
            // (11) and User (10) columns; an unknown group or user gets no picture.
            if (g != null) item.SubItems[11].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, pilp.AddGroup(g)));

            // get person icon
            User u2 = App.AppInstance.ConnManager.GetUser(ud.UserID);
            if (u2 != null) item.SubItems[10].ThumbnailsModeImageIndexes.Add(new GImageIndex(kPILP, pilp.AddUser(u2)));

            #endregion
        }

        /// <summary>
        /// Adds a single download to the list.
        /// </summary>
        /// <param name="dl"></param>
        protected void AddDownload(UserDownload dl)
        {
            // The GItem text is the file name, and its Tag is the download that FindTag, the
            // sorting code and the command handlers rely on.
            GItem gi = new GItem(dl.FileName, dl);
            // Images are set before the row is added to the list, so a provider callback that
            // checks list.Items.Contains ignores the row until it is added.
            SetItemImage(gi);

            // setup subitems
            gi.SubItems[2].Text = dl.PercentDoneString;
            // Sub-item indexes match the Columns enum: 1 Status, 2 Progress, 3 Rate, 4 ETA, 5
            // Downloaded, 6 Size, 7 Requested, 8 Started, 9 Completed, 10 User, 11 Group.
            gi.SubItems[3].Text = dl.KBpsString;
            gi.SubItems[4].Text = dl.ETAString;
            gi.SubItems[6].Text = dl.LengthString;
            gi.SubItems[5].Text = dl.DownloadedString;
            gi.SubItems[7].Text = dl.DateRequestedString;
            gi.SubItems[8].Text = dl.DateStartedString;
            gi.SubItems[9].Text = dl.DateCompletedString;
            gi.SubItems[1].Text = dl.Status;
            gi.SubItems[10].Text = GetUserName(dl.UserID);
            gi.SubItems[11].Text = GetGroupName(dl.GroupID);

            // enable clear all completed
            if (list.Items.Count == 0) clearAllCompletedElement.Enabled = true;

            // add to the list
            list.Items.Add(gi);
        }

        /// <summary>
        /// Sets up some common columns.
        /// </summary>
        protected void SetDefaultColumns()
        {
            // setup columns
            list.SubItemRenderer = this;
            // The panel becomes the sub-item renderer, so DrawGListSubItem and GListSubItemWidth
            // are consulted for every cell.
            using (list.GetUpdateContext())
            {
                // One column is created per enum value before __LAST, 12 in all, so column index
                // equals enum value.
                for (int i = 0; i < (int)Columns.__LAST; i++)
                {
                    // get info
                    Columns c = (Columns)i;
                    // The header text is the enum name, except FileName, which is shown as "Name".
                    string s = c.ToString();
                    // Defaults: 70 pixels wide, no explicit minimum (-1 becomes 32 below),
                    // right-aligned. Each case overrides only what differs; e.g. Progress becomes
                    // 76 wide with a minimum of 76.
                    int w = 70;
                    int minw = -1;
                    // l true means numeric-style right alignment (StringAlignment.Far); text
                    // columns set it false to align left.
                    bool l = true;
                    switch (c)
                    {
                        case Columns.FileName:
                            s = "Name";
                            w = 139;
                            l = false;
                            break;
                        case Columns.Progress:
                            w = minw = 76;
                            break;
                        case Columns.Rate:
                            w = 76;
                            break;
                        case Columns.Size:
                            w = 66;
                            break;
                        case Columns.Requested:
                        case Columns.Started:
                        case Columns.Completed:
                            w = 94;
                            break;
                        case Columns.Downloaded:
                            w = 96;
                            break;
                        case Columns.Status:
                            w = 70;
                            l = false;
                            break;
                        case Columns.User:
                            w = 91;
                            minw = 91;
                            l = false;
                            break;
                        case Columns.Group:
                            w = 89;
                            minw = 89;
                            l = false;
                            break;
                    }

                    // add column
                    GColumn col = new GColumn(s);
                    col.Width = w;
                    if (minw != -1) col.MinWidth = minw;
                    else col.MinWidth = 32;
                    col.TextAlignment = l ? StringAlignment.Far : StringAlignment.Near;
                    list.Columns.Add(col);
                }

                // hide some columns
                list.Columns[(int)Columns.Requested].Visible = false;
                list.Columns[(int)Columns.Started].Visible = false;
                list.Columns[(int)Columns.Group].Visible = false;
                list.Columns[(int)Columns.Completed].Visible = false;

                // update size
                SetItemHeight();

                // sort on requested
                list.SortColumn = (int)Columns.Requested;
            }
        }

        /// <summary>
        /// Sets the height of rows and images per smallMode
        /// </summary>
        protected void SetItemHeight()
        {
            // Updates are batched so the height change and the three LargeImages flags take effect
            // together.
            using (list.GetUpdateContext())
            {
                // Example: smallMode true gives 20-pixel rows with small images; false gives
                // 35-pixel rows with large images on the Name, User and Group columns.
                list.ItemHeight = smallMode ? kSMALL_SIZE : kLARGE_SIZE;
                list.Columns[(int)Columns.FileName].LargeImages = !smallMode;
                list.Columns[(int)Columns.User].LargeImages = !smallMode;
                list.Columns[(int)Columns.Group].LargeImages = !smallMode;
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.list = new Grouper.CustomControls.GList();
            this.sliderControl = new Grouper.CustomControls.SliderControl();
            this.viewModeButton = new Grouper.CustomControls.BitmapButton();
            this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this.clearAllCompletedButton = new Grouper.CustomControls.BitmapButton();
            this.cancelButton = new Grouper.CustomControls.BitmapButton();
            this.openButton = new Grouper.CustomControls.BitmapButton();
            this.browseButton = new Grouper.CustomControls.BitmapButton();
            this.openElement = new Grouper.CustomControls.GUIElement();
            this.browseDownloadsElement = new Grouper.CustomControls.GUIElement();
            this.pauseElement = new Grouper.CustomControls.GUIElement();
            this.openWithElement = new Grouper.CustomControls.GUIElement();
            this.resumeElement = new Grouper.CustomControls.GUIElement();
            this.browseFolderElement = new Grouper.CustomControls.GUIElement();
            this.cancelElement = new Grouper.CustomControls.GUIElement();
            this.clearAllCompletedElement = new Grouper.CustomControls.GUIElement();
            this.browseToElement = new Grouper.CustomControls.GUIElement();
            this.smallLargeElement = new Grouper.CustomControls.GUIElement();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.AllowColumnReorder = true;
            this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.list.CustomComparer = this;
            this.list.DrawSubItemImageMoreDetails = false;
            this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Both;
            this.list.HeaderHeight = 19;
            this.list.ImageSize = 75;
            this.list.ItemHeight = 19;
            this.list.KeepOne = false;
            this.list.Location = new System.Drawing.Point(0, 19);
            this.list.MultiSelect = true;
            this.list.Name = "list";
            this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
            this.list.ShowColumnHeaders = true;
            this.list.Size = new System.Drawing.Size(662, 333);
            this.list.SortColumn = -1;
            this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.Up;
            this.list.SubItemRenderer = null;
            this.list.TabIndex = 0;
            this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
            this.list.OnAfterPaintThumbnail += new Grouper.CustomControls.GList.GList_AfterPaintThumbnail(this.OnAfterPaintThumbnails);
            this.list.OnViewModeChanged += new Grouper.CustomControls.GList.GList_ViewModeChanged(this.OnListViewModeChanged);
            this.list.OnAddContextMenuItems += new Grouper.CustomControls.GList.GList_AddContextMenuItems(this.OnListContextMenuPopup);
            this.list.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.OnListSelectionChanged);
            this.list.ToolTipEvent += new Grouper.CustomControls.GList.GList_ToolTipDelegate(this.OnToolTipEvent);
            this.list.ActivateItems += new Grouper.CustomControls.GList.GList_ActivationDelegate(this.OnActivateItems);
            // 
            // sliderControl
            // 
            this.sliderControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sliderControl.BackColor = System.Drawing.Color.Transparent;
            this.sliderControl.Location = new System.Drawing.Point(548, 3);
            this.sliderControl.Name = "sliderControl";
            this.sliderControl.Size = new System.Drawing.Size(113, 13);
            this.sliderControl.SliderValue = 0F;
            this.sliderControl.SmallSlider = false;
            this.sliderControl.TabIndex = 26;
            this.sliderControl.TooltipText = "Slide to increase and decrease thumbnail size";
            this.sliderControl.ValueChanged += new Grouper.CustomControls.SliderControl.OnValueChanged(this.OnSliderValueChanged);
            // 
            // viewModeButton
            // 
            this.viewModeButton.BackColor = System.Drawing.Color.Transparent;
            this.viewModeButton.ForceDown = false;
            this.viewModeButton.Location = new System.Drawing.Point(95, 3);
            this.viewModeButton.Name = "viewModeButton";
            this.viewModeButton.PictureID = "DbtnListview.png";
            this.viewModeButton.Size = new System.Drawing.Size(14, 14);
            this.viewModeButton.TabIndex = 31;
            this.viewModeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.viewModeButton.UserClicked += new System.EventHandler(this.OnViewModeButtonClicked);
            // 
            // bitmapPanel2
            // 
            this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
            this.bitmapPanel2.Location = new System.Drawing.Point(88, 4);
            this.bitmapPanel2.Name = "bitmapPanel2";
            this.bitmapPanel2.PictureID = "DbtnTransDiv.png";
            this.bitmapPanel2.Size = new System.Drawing.Size(2, 13);
            this.bitmapPanel2.TabIndex = 37;
            // 
            // bitmapPanel1
            // 
            this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
            this.bitmapPanel1.Location = new System.Drawing.Point(61, 4);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.PictureID = "DbtnTransDiv.png";
            this.bitmapPanel1.Size = new System.Drawing.Size(2, 13);
            this.bitmapPanel1.TabIndex = 36;
            // 
            // clearAllCompletedButton
            // 
            this.clearAllCompletedButton.BackColor = System.Drawing.Color.Transparent;
            this.clearAllCompletedButton.ForceDown = false;
            this.clearAllCompletedButton.Location = new System.Drawing.Point(69, 3);
            this.clearAllCompletedButton.Name = "clearAllCompletedButton";
            this.clearAllCompletedButton.PictureID = "DbtnTransClearAll.png";
            this.clearAllCompletedButton.Size = new System.Drawing.Size(14, 14);
            this.clearAllCompletedButton.TabIndex = 35;
            this.clearAllCompletedButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.ForceDown = false;
            this.cancelButton.Location = new System.Drawing.Point(25, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.PictureID = "DbtnTransCancel.png";
            this.cancelButton.Size = new System.Drawing.Size(14, 14);
            this.cancelButton.TabIndex = 34;
            this.cancelButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            // 
            // openButton
            // 
            this.openButton.BackColor = System.Drawing.Color.Transparent;
            this.openButton.ForceDown = false;
            this.openButton.Location = new System.Drawing.Point(7, 3);
            this.openButton.Name = "openButton";
            this.openButton.PictureID = "DbtnTransOpen.png";
            this.openButton.Size = new System.Drawing.Size(14, 14);
            this.openButton.TabIndex = 33;
            this.openButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            // 
            // browseButton
            // 
            this.browseButton.BackColor = System.Drawing.Color.Transparent;
            this.browseButton.ForceDown = false;
            this.browseButton.Location = new System.Drawing.Point(43, 3);
            this.browseButton.Name = "browseButton";
            this.browseButton.PictureID = "DbtnTransBrowse.png";
            this.browseButton.Size = new System.Drawing.Size(14, 14);
            this.browseButton.TabIndex = 32;
            this.browseButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            // 
            // openElement
            // 
            this.openElement.Description = null;
            this.openElement.DrawOnlyTextRegionIcon = false;
            this.openElement.ImageBorder = 0;
            this.openElement.IsTextBitmapped = false;
            this.openElement.Region = null;
            this.openElement.RollOver = false;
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
            this.browseDownloadsElement.IsTextBitmapped = false;
            this.browseDownloadsElement.Region = null;
            this.browseDownloadsElement.RollOver = false;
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
            this.pauseElement.IsTextBitmapped = false;
            this.pauseElement.Region = null;
            this.pauseElement.RollOver = false;
            this.pauseElement.Tag = null;
            this.pauseElement.Text = "&Pause";
            this.pauseElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.pauseElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnPausedClicked);
            // 
            // openWithElement
            // 
            this.openWithElement.Description = null;
            this.openWithElement.DrawOnlyTextRegionIcon = false;
            this.openWithElement.ImageBorder = 0;
            this.openWithElement.IsTextBitmapped = false;
            this.openWithElement.Region = null;
            this.openWithElement.RollOver = false;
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
            this.resumeElement.IsTextBitmapped = false;
            this.resumeElement.Region = null;
            this.resumeElement.RollOver = false;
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
            this.browseFolderElement.IsTextBitmapped = false;
            this.browseFolderElement.Region = null;
            this.browseFolderElement.RollOver = false;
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
            this.cancelElement.IsTextBitmapped = false;
            this.cancelElement.Region = null;
            this.cancelElement.RollOver = false;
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
            this.clearAllCompletedElement.IsTextBitmapped = false;
            this.clearAllCompletedElement.Region = null;
            this.clearAllCompletedElement.RollOver = false;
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
            this.browseToElement.IsTextBitmapped = false;
            this.browseToElement.Region = null;
            this.browseToElement.RollOver = false;
            this.browseToElement.Tag = null;
            this.browseToElement.Text = "Browse &To Share";
            this.browseToElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.browseToElement.TooltipText = "Display the folder where the selected file is located";
            this.browseToElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnBrowseToClicked);
            // 
            // smallLargeElement
            // 
            this.smallLargeElement.Description = null;
            this.smallLargeElement.DrawOnlyTextRegionIcon = false;
            this.smallLargeElement.ImageBorder = 0;
            this.smallLargeElement.IsTextBitmapped = false;
            this.smallLargeElement.Region = null;
            this.smallLargeElement.RollOver = false;
            this.smallLargeElement.Tag = null;
            this.smallLargeElement.Text = null;
            this.smallLargeElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.smallLargeElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnSmallLargeClicked);
            // 
            // DPanel
            // 
            this.Controls.Add(this.bitmapPanel2);
            this.Controls.Add(this.bitmapPanel1);
            this.Controls.Add(this.clearAllCompletedButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.viewModeButton);
            this.Controls.Add(this.sliderControl);
            this.Controls.Add(this.list);
            this.Name = "DPanel";
            this.Size = new System.Drawing.Size(662, 353);
            this.ResumeLayout(false);
        }
        #endregion

        #region GIDrawSubItem

        /// <summary>
        /// Handles drawing the progress bar.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="itemIndex"></param>
        /// <param name="subItemIndex"></param>
        /// <param name="e"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        public bool DrawGListSubItem(GList list, int itemIndex, int subItemIndex, PaintEventArgs e, Rectangle r, bool inList)
        {
            // do not handle 
            if (subItemIndex != (int)Columns.Progress) return false;

            // get download
            UserDownload ud = this.list.Items[itemIndex].Tag as UserDownload;
            // Only the Progress column of a download in progress is custom-drawn. Returning false
            // elsewhere, including finished or paused rows, lets the list draw the sub-item text,
            // such as the percent string.
            if (ud != null && ud.IsDownloading)
            {
                // calc progress
                int p = ud.PercentDone;
                // The bar is inset 6 pixels on each side and 10 pixels tall, centred vertically.
                // Example: r = (0, 0, 76, 20) gives left 6, top 5, width 64, height 10.
                Rectangle b = new Rectangle(r.Left + kPROGRESS - 2, r.Top + r.Height / 2 - 5, r.Width - (kPROGRESS - 2) * 2, 10);
                // The last argument tells PaintProgress whether the download runs over a LAN
                // connection.
                ShareBrowser.PaintProgress(e, p, b, ud.ConnectionType == Grouper.Network.ConnectionTypes.LAN);
                return true;
            }

            // mark as did
            return false;
        }

        /// <summary>
        /// Sets width info for custom drawing.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="itemIndex"></param>
        /// <param name="subItemIndex"></param>
        /// <returns></returns>
        public int GListSubItemWidth(GList list, int itemIndex, int subItemIndex)
        {
            // do not handle columns that we do not paint
            if (subItemIndex != (int)Columns.Progress) return -1;
            // The Progress column reports its minimum width (76) as the width of its custom
            // content; -1 is returned for every other column.
            return this.list.Columns[(int)Columns.Progress].MinWidth;
        }

        #endregion

        /// <summary>
        /// Get the name of user given his id.
        /// </summary> 
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetUserName(UserID id)
        {
            // check connection manager
            if (App.AppInstance == null || App.AppInstance.ConnManager == null) return string.Empty;

            // get user
            User u = App.AppInstance.ConnManager.GetUser(id);
            // An empty string is returned when the app, the connection manager or the user is
            // unavailable, so unknown users sort before named ones.
            if (u != null) return u.Nickname;
            return string.Empty;
        }
        /// <summary>
        /// Get the name of a group given its id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetGroupName(GroupID id)
        {
            // check connection manager
            if (App.AppInstance == null || App.AppInstance.ConnManager == null) return string.Empty;

            // get group
            Group g = App.AppInstance.ConnManager.GetGroup(id);
            // Same rules as GetUserName, returning the group's Name or an empty string.
            if (g != null) return g.Name;
            return string.Empty;
        }

        /// <summary>
        /// Programmatically selects a group of items.
        /// </summary>
        /// <param name="rgFiles"></param>
        public void SelectFiles(ICollection rgFiles)
        {
            // get download
            UserDownloads ud = BriraRex.Core.App.AppInstance.SharingManager.GetDownloads(BriraRex.Core.App.AppInstance.CurrentUser);
            // Selection always uses the current user's downloads; with no downloads object nothing
            // changes.
            if (ud == null) return;

            // convert to UserDownload
            ArrayList a = new ArrayList();
            // A null collection selects an empty list; IDs with no matching download are skipped.
            if (rgFiles != null) foreach (ItemUID uid in rgFiles)
                {
                    UserDownload u = ud.GetDownload(uid);
                    if (u != null) a.Add(u);
                }
            // SelectTags matches rows by their Tag, the UserDownload objects collected above.
            list.SelectTags(a);
        }
        /// <summary>
        /// Makes sure the download item is visible.
        /// </summary>
        /// <param name="dl"></param>
        public void ShowDownload(UserDownload dl)
        {
            // Scrolls to the row whose Tag is this download; the download must be the same object
            // the row was built with.
            list.MakeTagVisible(dl);
        }

        /// <summary>
        /// Provides public access to the list updates.
        /// </summary>
        /// <returns></returns>
        public IDisposable GetUpdateContext() { return list.GetUpdateContext(); }

        #region Sorting Operations
        // compares to int's
        static int Compare(int i1, int i2)
        {
            // These overloads compare instead of subtracting, so large long sizes cannot overflow
            // the int result. Unordered doubles such as NaN compare as equal.
            if (i1 < i2) return -1;
            else if (i1 > i2) return 1;
            return 0;
        }
        // compares to long's
        static int Compare(long i1, long i2)
        {
            if (i1 < i2) return -1;
            else if (i1 > i2) return 1;
            return 0;
        }
        // compares to double's
        static int Compare(double i1, double i2)
        {
            if (i1 < i2) return -1;
            else if (i1 > i2) return 1;
            return 0;
        }
        /// <summary>
        /// Compares two items by their currently selected sub item.
        /// </summary>
        /// <param name="g1"></param>
        /// <param name="g2"></param>
        /// <returns></returns>
        public int CompareGItems(GList list, GItem g1, GItem g2, int column)
        {
            // convert to user downloads
            UserDownload ud1 = g1.Tag as UserDownload;
            UserDownload ud2 = g2.Tag as UserDownload;
            // Rows without a UserDownload tag compare equal to everything.
            if (ud1 == null || ud2 == null) return 0;

            // compare by column
            Columns c = (Columns)column;
            // Sorting uses the raw values rather than the displayed strings, so "9 KB" and "10 MB"
            // order by size. ETA has no case and falls to the default, so sorting on it leaves
            // every pair equal.
            switch (c)
            {
                case Columns.FileName:
                    // File name and status comparisons ignore case.
                    return String.Compare(ud1.FileName, ud2.FileName, true);
                case Columns.Progress:
                    return Compare(ud1.PercentDone, ud2.PercentDone);
                case Columns.Rate:
                    return Compare(ud1.KBps, ud2.KBps);
                case Columns.Size:
                    return Compare(ud1.Length, ud2.Length);
                case Columns.Requested:
                    return DateTime.Compare(ud1.DateRequested, ud2.DateRequested);
                case Columns.Started:
                    return DateTime.Compare(ud1.DateStarted, ud2.DateStarted);
                case Columns.Completed:
                    return DateTime.Compare(ud1.DateCompleted, ud2.DateCompleted);
                case Columns.Downloaded:
                    return Compare(ud1.BytesDownloaded, ud2.BytesDownloaded);
                case Columns.Status:
                    return System.String.Compare(ud1.Status, ud2.Status, true);
                case Columns.User:
                    // User and group names compare case-sensitively, using the empty string for
                    // unknown IDs.
                    return System.String.Compare(GetUserName(ud1.UserID), GetUserName(ud2.UserID));
                case Columns.Group:
                    return System.String.Compare(GetGroupName(ud1.GroupID), GetGroupName(ud2.GroupID));
                default:
                    return 0;
            }
        }
        #endregion

        #region Mouse Events ( MouseUp )
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A right-click on the panel outside the list opens the list's main context menu at
            // the click point, in panel coordinates.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                list.RunMainContextMenu(this, new Point(e.X, e.Y));
            }
        }
        #endregion

        #region Internal Membpers
        #region Operating UI Changes

        /// <summary>
        /// Reacts to slider value chanes.
        /// </summary>
        /// <param name="v"></param>
        private void OnSliderValueChanged(float v)
        {
            // compute
            list.ImageSize = 75 + (int)(125 * v);
        }

        // view mode changed
        private void OnListViewModeChanged(GList.ViewModes m)
        {
            // show and hide the slider control
            sliderControl.Visible = (m == GList.ViewModes.Thumbnail);

            // update button state
            switch (list.ViewMode)
            {
                // The button shows the mode it would switch to: the icon-view picture while in
                // details mode, and the list-view picture while in thumbnail mode.
                case GList.ViewModes.Details:
                    viewModeButton.PictureID = @"DbtnIconview.png"; viewModeButton.TooltipText = "Show downloaded files in thumbnail mode";
                    break;
                case GList.ViewModes.Thumbnail:
                    viewModeButton.PictureID = @"DbtnListview.png"; viewModeButton.TooltipText = "Show downloaded files in details mode";
                    break;
            }
        }
        // click
        private void OnViewModeButtonClicked(object sender, EventArgs e)
        {
            // Only the list's ViewMode is set here; OnListViewModeChanged, hooked to the list's
            // OnViewModeChanged, updates the slider and the button.
            GList.ViewModes m = list.ViewMode == GList.ViewModes.Thumbnail ? GList.ViewModes.Details : GList.ViewModes.Thumbnail;
            list.ViewMode = m;
        }
        #endregion

        #region Operating Events
        /// <summary>
        /// Opens selected files.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOpenClicked(object sender, EventArgs e)
        {
            // Opening more than 10 files at once first asks for confirmation; any answer other
            // than Yes aborts.
            if (list.SelectedTags.Count > 10)
            {
                DialogResult dr = EWM.MessageBox("You are about to open more than 10 files.\nAre you sure you want to continue ?", "Activation Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr != DialogResult.Yes) return;
            }

            // activate all infos
            foreach (UserDownload ud in list.SelectedTags)
            {
                // Only completed downloads whose local file still exists are launched; other
                // selected rows are skipped silently.
                if (ud.IsCompleted && ud.LocalFileExists) ud.Activate();
            }
        }
        /// <summary>
        /// Opens the selected file using the Windows 'Open With' dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOpenWithClicked(object sender, EventArgs e)
        {
            ICollection selectedTags = list.SelectedTags;

            // Open With works on exactly one file; with zero or several selected, nothing happens.
            if (selectedTags.Count != 1) return;
            foreach (UserDownload ud in selectedTags)
            {
                if (ud.IsCompleted && ud.LocalFileExists)
                {
                    App.AppInstance.Commands.OpenWith(ud.LocalPath);
                }
            }
        }
        /// <summary>
        /// Pauses currently selected downloads.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPausedClicked(object sender, EventArgs e)
        {
            // pause all
            using (list.GetUpdateContext())
            {
                foreach (UserDownload ud in list.SelectedTags)
                {
                    if (ud.IsCompleted) continue;
                    // pauseElement.Checked is true only when every selected download is paused
                    // (see OnListSelectionChanged), so the same command resumes them; otherwise it
                    // pauses them. Completed downloads are skipped.
                    if (pauseElement.Checked) ud.Unpause();
                    else ud.Pause();
                }
            }
        }
        /// <summary>
        /// Cancels currently selected downloads.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            // check how many downloads we cancelling
            int c = 0;
            // The first pass only counts unfinished downloads, so the prompt's wording and whether
            // it appears depend on them; a selection of completed items shows no prompt.
            foreach (UserDownload ud in list.SelectedTags)
            {
                if (ud.IsCompleted) continue;
                c++;
            }

            // show message only on select items
            if (c > 0)
            {
                // One item gives "this download"; two or more give "these downloads".
                string s = c == 1 ? "this download" : "these downloads";
                DialogResult result = EWM.MessageBox("Are you sure you want to cancel " + s + "?", "Confirm Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes) return;

                // cancel all items
                using (App.AppInstance.PrimaryWindow.View.ShareBrowser.List.GetUpdateContext())
                using (list.GetUpdateContext())
                {
                    // The share browser's list is also put in an update context while downloads
                    // are cancelled, and the list is refreshed once at the end instead of once per
                    // item.
                    foreach (UserDownload download in list.SelectedTags)
                    {
                        if (download.IsCompleted) continue;
                        download.Cancel(false);
                    }
                    UserDownloads.RefreshDownloads();
                }
            }
        }
        /// <summary>
        /// Opens the folder where the selected files are.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBrowseFolder(object sender, EventArgs e)
        {
            foreach (UserDownload ud in list.SelectedTags)
            {
                if (ud.IsCompleted)
                {
                    // Each file is opened separately, and a failure from ExplorerFile is swallowed
                    // so the remaining selected files still open.
                    try { App.AppInstance.Commands.ExplorerFile(ud.LocalPath); }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Clears completed downloads in group.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClearCompleted(object sender, EventArgs e)
        {
            // Clears only completed downloads among the selected rows.
            using (list.GetUpdateContext()) UserDownloads.ClearCompleted(list.SelectedTags);
        }
        /// <summary>
        /// Clears all completed items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClearAllCompleted(object sender, EventArgs e)
        {
            // Passes every row's tag; UserDownloads.ClearCompleted receives the whole list.
            using (list.GetUpdateContext()) UserDownloads.ClearCompleted(list.Tags);
        }
        /// <summary>
        /// Resumes all partial downloads.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnResumeDownloadsClicked(object sender, EventArgs e)
        {
            // Uses the app's Downloads object for the final refresh, separate from the _downloads
            // field set at login.
            UserDownloads du = App.AppInstance.Downloads;
            if (du == null) return;

            // resume all downloads
            using (list.GetUpdateContext())
            {
                UserDownload ud;
                foreach (GItem gi in list.Items)
                {
                    ud = gi.Tag as UserDownload;
                    // Every row is considered, not just the selection; only unfinished downloads
                    // that are paused are unpaused.
                    if (!ud.IsCompleted && ud.IsPaused) ud.Unpause();
                }
            }
            du.RefreshDownloads();
        }
        /// <summary>
        /// Shows the currently selected downloads in their respective groups.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBrowseToClicked(object sender, EventArgs e)
        {
            ArrayList selectedTags = list.SelectedTags;
            // With nothing selected there is nothing to browse to.
            if (selectedTags.Count < 1) return;

            // go to the  first one
            UserDownload ud = list.SelectedTags[0] as UserDownload;
            // Only the first selected download is used; its user and group select the browse
            // membership.
            IBrowseMembership membership = App.AppInstance.BrowseManager.GetMembership(ud.UserID, ud.GroupID);
            ArrayList tagArray = new ArrayList();
            // The target is the download's ParentID under the shared root, handed to
            // GShareBrowser.ActivateItems as a one-item list.
            tagArray.Add(new ItemLUID(ItemRootIDValue.Shared, ud.ParentID));
            GShareBrowser.ActivateItems(membership, tagArray);
        }
        #endregion

        #region Context Menu and Element Events
        /// <summary>
        /// Reacts to list selection changes by updating appropriate UI components.
        /// </summary>
        private void OnListSelectionChanged()
        {
            // disable/enable resume
            resumeElement.Enabled = list.Items.Count > 0;
            // Resume depends only on the list having rows; every other element depends on the
            // selection.
            ICollection items = list.SelectedTags;
            int count = items.Count;
            // An empty selection disables every selection-based command, including Browse To.
            if (count == 0)
            {
                openWithElement.Enabled = openElement.Enabled = browseFolderElement.Enabled = cancelElement.Enabled = false;
                pauseElement.Enabled = false;
                browseToElement.Enabled = false;
                return;
            }

            // compute some info about items selected
            bool completed = false, completeAll = true, started = false, startedAll = true, pausedOne = false, pausedAll = true;
            // Each flag pair records whether any and whether all selected downloads are completed,
            // started or paused.
            foreach (UserDownload ud in items)
            {
                completed |= ud.IsCompleted;
                completeAll &= ud.IsCompleted;
                started |= ud.IsStarted;
                startedAll &= ud.IsStarted;
                pausedOne |= ud.IsPaused;
                pausedAll &= ud.IsPaused;
            }

            // Open and Browse Folder need at least one completed download, Open With exactly one
            // download that is completed, and Cancel at least one that is not.
            openElement.Enabled = completed;
            openWithElement.Enabled = completeAll && count == 1;
            browseFolderElement.Enabled = completed;
            cancelElement.Enabled = !completeAll;
            // Pause is enabled only when nothing selected is completed, everything is started, and
            // the items are either all paused or none paused. Example: two started downloads, one
            // paused and one not, give pausedOne true and pausedAll false, so Pause is disabled.
            pauseElement.Enabled = !completed && startedAll != false && (pausedOne == pausedAll);
            // A checked Pause means all selected downloads are paused, which OnPausedClicked reads
            // to decide between pausing and resuming.
            pauseElement.Checked = !pauseElement.Enabled ? false : pausedAll;
            browseToElement.Enabled = true;
        }
        // function that is called when the list wishes to activate all selection
        private void OnActivateItems()
        {
            // Activating items, for example by double-clicking, goes through Open, including the
            // prompt for more than 10 files.
            OnOpenClicked(this, EventArgs.Empty);
        }
        // function to call after the list enables items
        private void OnListContextMenuPopup(ContextMenu m)
        {
            // update
            OnListSelectionChanged();

            // attach ctx menu items
            m.MenuItems.Add("-");
            // The image size option is offered only in details mode, and its text names the mode
            // it will switch to.
            if (list.ViewMode == GList.ViewModes.Details)
            {
                // set element text
                if (smallMode) smallLargeElement.Text = "Large Images";
                else smallLargeElement.Text = "Small Images";
                // Separators group the menu: view option, per-selection commands, then list-wide
                // commands.
                m.MenuItems.Add(smallLargeElement.GetMenuItem());
                m.MenuItems.Add("-");
            }
            m.MenuItems.Add(openElement.GetMenuItem());
            m.MenuItems.Add(openWithElement.GetMenuItem());
            m.MenuItems.Add(pauseElement.GetMenuItem());
            m.MenuItems.Add(cancelElement.GetMenuItem());
            m.MenuItems.Add(browseFolderElement.GetMenuItem());
            m.MenuItems.Add(browseToElement.GetMenuItem());
            m.MenuItems.Add("-");
            m.MenuItems.Add(clearAllCompletedElement.GetMenuItem());
            m.MenuItems.Add(resumeElement.GetMenuItem());
            m.MenuItems.Add(browseDownloadsElement.GetMenuItem());
        }
        // browes downloads folder
        private void OnBrowseDownloadsFolder(object sender, EventArgs e)
        {
            // Opens the downloads folder itself, regardless of the selection.
            App.AppInstance.Commands.BrowseDownloadedFolder();
        }
        // resize images on cells
        private void OnSmallLargeClicked(object sender, EventArgs e)
        {
            // change 
            smallMode = !smallMode;
            // Toggles the mode and re-applies row height and column image sizes; the choice is
            // stored through the list's ItemHeight in its state string.
            SetItemHeight();
        }
        #endregion
        #region Image Providers' events
        // update local file image
        private void lfip_OnImageReady(int index, object item)
        {
            // The item arrives as object; it is cast to GItem so the re-posted call and the
            // membership check below use the row.
            GItem gitem = item as GItem;
            // invoke back if done by different thread
            if (InvokeRequired)
            {
                // Provider callbacks can come from another thread, so the same method is re-queued
                // on the UI thread with the same index and item.
                BeginInvoke(new LocalFileImageProvider.ImageReadyDelegate(lfip_OnImageReady), new object[] { index, gitem });
                return;
            }
            // The row may have been removed while its preview was loading, so the slot is only
            // updated for rows still in the list.
            if (list.Items.Contains(gitem))
            {
                // Slot 0 is the thumbnail added in SetItemImage; it is switched to the local file
                // provider's image.
                gitem.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLFIP, index);
            }
        }

        // update shared file image
        private void sfip_OnImageReady(int index, GItem gitem)
        {
            // invoke back if done by different thread
            if (InvokeRequired)
            {
                // The delegate type is SharedFileImageProvider's; it has the (int,
                // GItem) signature for BeginInvoke to call this method again on the UI thread.
                BeginInvoke(new SharedFileImageProvider.ImageReadyDelegate(sfip_OnImageReady), new object[] { index, gitem });
                return;
            }
            // As with local files, rows removed since the request are ignored; slot 0 is switched
            // to the shared file provider.
            if (list.Items.Contains(gitem))
            {
                gitem.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kSFIP, index);
            }
        }

        // update profile image
        private void pilp_OnGroupImageChanged(Group g)
        {
            // invoke back if done by different thread
            if (InvokeRequired)
            {
                // Re-posts to the UI thread before touching the list.
                BeginInvoke(new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged), new object[] { g });
                return;
            }
            // In thumbnail mode no explicit repaint is done here.
            if (list.ViewMode == GList.ViewModes.Details)
            {
                // since the group images will only show in thumbnail mode, the reinvalidation won't
                // accomplish anything, so we explcitly invalidate the list for repaint
                list.Invalidate();
            }
        }

        // update profile image
        private void pilp_OnUserImageChanged(User u)
        {
            // invoke back if done by different thread
            if (InvokeRequired)
            {
                // Same threading rule as for group images.
                BeginInvoke(new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged), new object[] { u });
                return;
            }
            if (list.ViewMode == GList.ViewModes.Details)
            {
                // since the user images will only show in thumbnail mode, the reinvalidation won't
                // accomplish anything, so we explcitly invalidate the list for repaint
                list.Invalidate();
            }
        }
        #endregion

        #region Tooltip
        private ToolTipInfo OnToolTipEvent(int item, int column)
        {
            // Every item and column gets the same tooltip, with only a footer; the item and column
            // arguments are not used.
            ToolTipInfo tti = new ToolTipInfo();
            tti.Footer = "Right-click for more options.";
            return tti;
        }
        private void OnAfterPaintThumbnails(GList list, int itemIndex, PaintEventArgs e, Rectangle r)
        {
            // get download
            UserDownload ud = list.Items[itemIndex].Tag as UserDownload;
            // Only downloads in progress get an overlay bar along the bottom of the thumbnail.
            // Example: r = (10, 10, 100, 120) gives x 16, y 121, width 88, height 8.
            if (ud != null && ud.IsDownloading)
            {
                // calc progress
                Rectangle b = new Rectangle(r.X + kPROGRESS - 2, r.Bottom - kPROGRESS - 1, r.Width - (kPROGRESS - 2) * 2, kPROGRESS);
                ShareBrowser.PaintProgress(e, ud.PercentDone, b, ud.ConnectionType == Grouper.Network.ConnectionTypes.LAN);
            }
        }
        #endregion
        #endregion
    }
}
