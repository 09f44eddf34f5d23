/*
 * Builds the ShareBrowser panel: it declares the child controls, task-menu elements, column slots
 * and image fields, then wires them into a working browser. The constructor lays out the GList
 * columns and records in _mapPropToColumn which column shows each item property. OnLoad subscribes
 * to browse-manager, application and list events, fills the four collapsing task panels and builds
 * the favorite-rating submenu. Dispose removes those same subscriptions, using fields that the
 * constructor and OnLoad set (addedFileSharedHandlers, tabbedView, tabSelectedHandler), so the two
 * must stay in step. Design-mode instances skip all of this wiring.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using BriraRex.Core;
using BriraRex.Forms;
using BriraRex.Player;
using BriraRex.Browsing;
using Grouper.Network;
using Grouper.Sharing;
using Shell32;
using System.IO;

namespace Grouper.CustomControls
{
    /// <summary>
    /// ShareBrowser.
    /// </summary>
    public partial class ShareBrowser : PrimaryPanel, GICompare, GIDrawSubItems
    {
        /// <summary>
        /// Win32 PostMessage puts a message on the target window's queue and returns without
        /// waiting for the window to handle it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        private BitmapButton btnUp;
        private BitmapButton backButton;
        private BitmapButton forwardButton;
        private BitmapButton backListButton;
        private BitmapButton forwardListButton;

        /// <summary>
        /// OnViewModeChanged sets this button's picture and tooltip to offer the view mode the list
        /// is not currently in.
        /// </summary>
        private BitmapButton browserModeButton;
        /// <summary>
        /// The slider is shown and hidden only through SliderVisible, which is tied to thumbnail
        /// mode in OnViewModeChanged.
        /// </summary>
        private SliderControl sliderControl;
        private TextRegion lblPath;

        /// <summary>
        /// kSMALL_SIZE is the height of each favorite-rating menu item built in OnLoad, and
        /// kLARGE_SIZE is the width given to the Size column in the constructor.
        /// </summary>
        protected const int kSMALL_SIZE = 18;
        protected const int kLARGE_SIZE = 35;
        protected const int kPROGRESS = 8;

        protected bool showGlog = true;
        protected bool showSearch = false;

        /// <summary>
        /// OnLoad hooks HistoryChangedEvent on this history.
        /// </summary>
        protected BrowseHistory browseHistory = new BrowseHistory();
        protected bool inGlogMode = false;
        protected bool showWatermark = false;

        /// <summary>
        /// These are fixed column positions. The constructor adds each fixed column at the moment
        /// the list's column count equals its index, so the column lands exactly at that index.
        /// Indices 5 to 7 are left free for the first visible property columns.
        /// </summary>
        const int __iColName       =  0;
        const int __iColFavorite   =  1;
        const int __iColComment    =  2;
        const int __iColPopular    =  3;
        const int __iColType       =  4;
        const int __iColStatus     =  8;
        const int __iColOwner      =  9;
        const int __iColGroup      = 10;
        const int __iColPath       = 11;

        private BusyControl busyControl;
        private WebSearchControl webSearch;

        public event BrowseUpFromMembershipDelegate BrowseUpFromMembershipEvent;
        public event ConfigureForFolderDelegate ConfigureForFolder;

        /// <summary>
        /// If true, show the glog when browsing a GroupMembers.  true by default.
        /// </summary>
        [Browsable(true), Description("If true shows the group glog when browsing a BriraRex.Browsing.GroupMembers"), Category("Priteren")]
        public bool ShowGlog
        {
            get
            {
                return showGlog;
            }
            set
            {
                showGlog = value;
            }
        }

        /// <summary>
        /// If true, shows the embedded search control.  False by default
        /// </summary>
        [Browsable(true), Description("If true shows the embedded search bar"), Category("Priteren")]
        public bool ShowSearch
        {
            get
            {
                return showSearch;
            }
            set
            {
                // The setter passes no force flag to SetSearchVisibility, so assigning the value
                // the control already has changes no layout.
                SetSearchVisibility(value, false);
            }
        }
        /// <summary>
        /// This is set only when the constructor subscribed to the static SharedFolder events, so
        /// Dispose removes only handlers that were actually added.
        /// </summary>
        private bool addedFileSharedHandlers = false;
        // The main view and tab handler that OnLoad hooked, kept for Dispose: when the main window
        // disposes its panels, App's PrimaryWindow is already null.
        private GView tabbedView;
        /// <summary>
        /// This holds the exact anonymous delegate that OnLoad attached. Removing an anonymous
        /// method needs that same instance, because a newly written delegate would not match it.
        /// </summary>
        private GTabbedBrowser.TabSelectedDelegate tabSelectedHandler;
        private System.Windows.Forms.Panel pathPanel;
        /// <summary>
        /// Gets a handle to the underlying GList object.
        /// </summary>
        public GList List
        {
            get
            {
                return this.list;
            }
        }


        /// <summary>
        /// Selection of IBrowseItem's was changed.
        /// </summary>
        [Category("Priteren"), Description("Selection of IBrowseItem's was changed")]
        public event BrowserSelectionChangedDelegate OnBrowserSelectionChanged;
        /// <summary>
        /// One or more items have been selected for activations.
        /// </summary>
        public EventHandler OnPreActivateItems;


        /// <summary>
        /// Designer-created components live here and are disposed first in Dispose when this is not
        /// null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The search control for this sharebrowser
        /// </summary>
        public SearchControl SearchControl
        {
            get
            {
                return searchControl;
            }
        }


        /// <summary>
        /// Watermark setting.  Always reported as false.
        /// </summary>
        public bool ShowWatermark
        {
            get { return false; }
            set {  showWatermark = value; }
        }


        /// <summary>
        /// If true, the slider is visible.
        /// </summary>
        public bool SliderVisible
        {
            get
            {
                // The value comes from the control itself, so in WinForms it also reads false
                // while any parent is hidden.
                return  this.sliderControl.Visible;
            }
            set
            {
                // In any button mode other than Regular or Minimal the assignment is ignored, and
                // the slider keeps its current visibility.
                if (this._buttonMode == ButtonMode.Regular || this._buttonMode == ButtonMode.Minimal )
                    this.sliderControl.Visible = value;
            }
        }

        /// <summary>
        /// if true, slider will have a smaller range of values.
        /// </summary>
        public bool SmallSlider
        {
            set
            {
                // This setter is write-only and passes the value straight to the slider.
                sliderControl.SmallSlider = value;
            }
        }

        /// <summary>
        /// If true, the left menu is active.
        /// </summary>
        public bool LeftMenuActive
        {
            get
            {
                return this.contextMenuPanel.Visible;
            }
            set
            {
                // Layout and repaint happen only on a real change, so repeated assignments of the
                // same value cost nothing.
                if (this.contextMenuPanel.Visible != value)
                {
                    this.contextMenuPanel.Visible = value;
                    // The view area is resized before Invalidate so that the repaint uses the new
                    // bounds.
                    UpdateViewAreaSize();
                    this.Invalidate();
                }
            }
        }
        #region windowsDesigner
        private BitmapButton selectNoneButton;
        private BitmapButton selectAllButton;
        private BitmapPanel sep1;
        private BitmapPanel sep2;
        #endregion

        /// <summary>
        /// This is the left-hand menu that LeftMenuActive shows and hides. OnLoad adds the file,
        /// browse, glog and listen panels to it.
        /// </summary>
        private ScrollingCollapsingPanelContainer contextMenuPanel;
        private GUIElement guiShare;
        private GUIElement guiPlay;
        private GUIElement guiOpen;
        private GUIElement guiDownload;
        private GUIElement guiDownloadTo;
        private GUIElement guiFavorite;
        private GUIElement guiComment;
        private GUIElement guiReadComment;
        private GUIElement guiBrowse;
        private GUIElement guiRecentShares;
        private GUIElement guiPopular;
        private GUIElement guiSearchFavorite;
        private GUIElement guiSearchDescription;
        private GUIElement guiGlogExplore;
        private GUIElement guiGlogThis;
        private GUIElement guiSendLink;
        private GUIElement guiMiniMailLink;
        private GUIElement guiGlogNewEntry;
        private GUIElement guiGlogReply;
        private GUIElement guiGlogModify;
        private GUIElement guiGlogDelete;
        private GUIElement guiUnshare;
        private GUIElement guiOpenWith;
        private GUIElement guiPasteShortcut;
        private GUIElement guiSlideShow;
        private GUIElement guiBrowseTo;
        private GUIElement guiBrowseToFolder;
        private GUIElement guiWebSearch;
        private GUIElement guiUpload;
        private GUIElement guiRandomMusic;
        private GUIElement guiPopularMusic;
        private GUIElement guiFavoriteMusic;
        private GUIElement guiRecentMusic;

        protected System.Collections.Hashtable userHash = new System.Collections.Hashtable();
        protected System.Collections.Hashtable groupHash = new System.Collections.Hashtable();
        protected System.Collections.Hashtable mapSmallIcons = new System.Collections.Hashtable();
        protected System.Collections.Hashtable mapLargeIcons = new System.Collections.Hashtable();
        protected int kICON_D = 0;
        protected int kICON_T = 0;
        protected int kSTATUS_D = 0;
        protected int kSTATUS_T = 1;
        protected int kNEW_D = 1;
        protected int kNEW_T = 2;
        protected int kSTAR_D = 0;
        protected int kSTAR_T = 3;
        protected int kDESC_D = 0;
        protected int kDESC_T = 4;
        protected int kPROFILE_D = 0;
        private DateTime _dateBrowsed = DateTime.UtcNow;
        /// <summary>
        /// This maps each ItemProperties value to the list column that displays it. Hidden
        /// properties map to column 0, and Description, Downloads and Favorite map to their fixed
        /// columns.
        /// </summary>
        System.Collections.Hashtable _mapPropToColumn = new System.Collections.Hashtable();
        protected bool addHistory = true;
        private System.Windows.Forms.ContextMenu favoriteMenu;
        System.Collections.Hashtable _mapItemIDs = new System.Collections.Hashtable();
        /// <summary>
        /// Because the default is Regular, SliderVisible assignments take effect unless the mode is
        /// changed to something other than Regular or Minimal.
        /// </summary>
        private ButtonMode _buttonMode = ButtonMode.Regular;
        private SearchControl searchControl;
        private CollapsingPanel pnlFileTasks;
        private GList list;
        private CollapsingPanel pnlGlog;
        private CollapsingPanel pnlListen;
        private CollapsingPanel pnlBrowse;
        ToolTip tt = new ToolTip();
        private User _user = null;
        private Group _group = null;
        private GUIElement guiElementDetails;
        private UserDownloads _downloads;
        private string clipboardCache = null;
        private bool is365Station = false;
        /// <summary>
        /// OnLoad resets this count to zero.
        /// </summary>
        private int _videoShared = 0;
        private System.Collections.ArrayList droppedFiles;
        private string droppedUrl;
        private string droppedLive365Url;

        protected ShareFeedbackForm sff;
        /// <summary>
        /// Create a basic search ShareBrowser.
        /// </summary>
        public ShareBrowser() : base()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Designer instances stop here, so none of the application-dependent setup below runs
            // inside the designer.
            if (this.DesignMode) return;

            // The settings stay null when there is no current user or when the sharing manager
            // returns none.
            UserSettings us = null;
            if (App.AppInstance.CurrentUser != null)
            {
                us = App.AppInstance.SharingManager.GetUserSettings(App.AppInstance.CurrentUser);
            }
            
            // With no settings, or with settings that ask for the video upload dialog, the control
            // subscribes to the static SharedFolder events. Static events keep the subscriber
            // reachable, which is why Dispose must remove them.
            if (us == null || us.ShowVideoUploadDialog)
            {
                SharedFolder.FireChildAdded += new SharedFolder.FireChildAddedDelegate(this.OnFireFileShared);
                SharedFolder.FireChildRemoved += new SharedFolder.FireChildRemovedDelegate(this.OnFireFileUnshared);
                addedFileSharedHandlers = true;
            }

            // showSearch starts out false, so only force makes this first call actually lay out
            // the hidden-search state.
            SetSearchVisibility(false, true);
            // The web-search click handler, the search-box text handler and the web-search menu
            // icon are set up only when the branded Search parameter is on.
            if (App.AppInstance.GetBrandedParameterAsBool("Search"))
            {
                this.webSearch.OnWebSearchClick += new WebSearchControl.WebSearchClickDelegate(this.webSearch_OnWebSearchClick);
                this.searchControl.OnTextChangedInSearchBox += new SearchControl.TextChangedDelegate(this.searchControl_OnTextChangedInSearchBox);
                this.guiWebSearch.MenuItemPictureID = "WebSearchMenuIcon.png";
            }

            // add the columns to the list...
            int i = 0;
            // Each pass handles ItemProperties value i, for 27 values in all. Fixed columns are
            // inserted whenever the column count reaches their slot. For example, a list that
            // arrives here with one column gains Favorites, Description, Popularity and Type on
            // the first pass, which brings the count to 5. Visible properties then fill columns 5
            // to 7. The pass that starts with 8 columns adds Status, Owner, Group and Path in one
            // go.
            while (i < 27)
            {
                // These checks run in sequence within one pass, so each added column can satisfy
                // the next check straight away. Their order is what chains 1→2→3 together and
                // 8→9→10→11 together.
                if (this.list.Columns.Count == 1)
                {
                    GColumn col = new GColumn("Favorites", 100, StringAlignment.Near, __iColFavorite);
                    col.MinWidth = 100;
                    this.list.Columns.Add(col);
                }
                if (this.list.Columns.Count == 2)
                {
                    GColumn col = new GColumn("Description", 100, StringAlignment.Near, __iColComment);
                    col.MinWidth = 100;
                    this.list.Columns.Add(col);
                }
                if (this.list.Columns.Count == 3)
                {
                    this.list.Columns.Add(new GColumn("Popularity", 40, StringAlignment.Center, __iColPopular));
                }
                if (this.list.Columns.Count == 8)
                {
                    this.list.Columns.Add(new GColumn("Status", 90, StringAlignment.Near, __iColStatus));
                }
                if (this.list.Columns.Count == 9)
                {
                    this.list.Columns.Add(new GColumn("Owner", 70, StringAlignment.Near, __iColOwner));
                }
                if (this.list.Columns.Count == __iColGroup)
                {
                    this.list.Columns.Add(new GColumn("Group", 90, StringAlignment.Near, __iColGroup));
                }
                if (this.list.Columns.Count == __iColPath)
                {
                    this.list.Columns.Add(new GColumn("Path", 90, StringAlignment.Near, __iColPath));
                }

                // The Type check comes after the 8-to-11 checks, so on the first pass it still
                // sees a count of 4 once Popularity has been added, and Type ends up at index 4.
                if (this.list.Columns.Count == 4)
                {
                    this.list.Columns.Add(new GColumn("Type", 90, StringAlignment.Near, __iColType));
                }

                // get the actual column...
                ItemProperties it = (ItemProperties)i;
                // The loop counter is cast straight to the enum, so this relies on ItemProperties
                // values 0 to 26 each having an ItemProperty entry.
                ItemProperty ip = ItemProperty.Get(it);
                if (ip.IsVisible)
                {
                    // A property column is 90 pixels wide by default. A minWidth of -1 means the
                    // column keeps its default minimum width.
                    int width = 90;
                    int minWidth = -1;

                    // Only Size changes the width now. DateModified is matched but keeps the
                    // defaults.
                    switch (it)  // RelativePath, Status, Status2, PrimaryOwner, PrimaryGroup, Rank and MyRank are no longer ItemProperties: their cases stay as comments
                    {
                        // case ItemProperties.RelativePath:
                        //     minWidth = 100;
                        //     width = 200;
                        //     break;
                        // case ItemProperties.Status:
                        //     width = 74;
                        //     break;
                        // case ItemProperties.Status2:
                        //     width = 50;
                        //     break;
                        case ItemProperties.Size:
                            // Size gets the narrow 35-pixel width.
                            width = kLARGE_SIZE;
                            break;
                        // case ItemProperties.PrimaryOwner:
                        //     width = 58;
                        //     break;
                        // case ItemProperties.PrimaryGroup:
                        //     width = 64;
                        //     break;
                        // case ItemProperties.Rank:
                        //     break;
                        // case ItemProperties.MyRank:
                        //     break;
                        case ItemProperties.DateModified:
                            break;    
                    }

                    // These three properties get no column of their own. They are redirected to
                    // the fixed Description, Popularity and Favorites columns added above.
                    if (it == ItemProperties.Description)
                    {
                        _mapPropToColumn[it] = __iColComment;
                    }
                    else if (it == ItemProperties.Downloads)
                    {
                        _mapPropToColumn[it] = __iColPopular;
                    }
                    else if (it == ItemProperties.Favorite)
                    {
                        _mapPropToColumn[it] = __iColFavorite;
                    }
                    else
                    {
                        // Properties flagged as right-justified are drawn far-aligned. The column
                        // is tagged with the property itself rather than a fixed index.
                        GColumn col = new GColumn(ip.Name, width, ip.IsRightJustified ? StringAlignment.Far : StringAlignment.Near, it);
                        if (minWidth != -1)
                            col.MinWidth = minWidth;
                        this.list.Columns.Add(col);
                        // The new column is the last one in the list, so its index is Count - 1
                        // right after the Add.
                        _mapPropToColumn[it] = this.list.Columns.Count - 1;
                    }
                }
                else
                {
                    // A hidden property maps to column 0, so a lookup for it returns the first
                    // column rather than failing.
                    _mapPropToColumn[it] = 0;
                }
                ++i;
            }

            // Description and MediaType are looked up through the map because their index depends
            // on which earlier properties were visible. If either were hidden, this line would
            // hide column 0 instead.
            // Now Description is the comment, shown in its fixed column, and MediaType is no ItemProperty: neither is hidden.
            // list.Columns[this.GetColumnFor(ItemProperties.Description)].Visible = false;
            // list.Columns[this.GetColumnFor(ItemProperties.MediaType)].Visible = false;
            list.Columns[__iColPath].Visible = false;
            // The default sort is ascending on column 0.
            this.list.SortDirection = GList.SortDirections.Up;
            this.list.SortColumn = 0;
            // This control implements GICompare and becomes the list's comparer, so sorting goes
            // through this class's comparison.
            this.list.CustomComparer = this;

            this.InitializeImageManagement();
        }

        /// <summary>
        /// Show or Hide the search control.  Will reset the size and location of the list.
        /// </summary>
        /// <param name="v">Show or Hide the search control.</param>
        /// <param name="force">forces a re-layout of the control.</param>
        protected void SetSearchVisibility(bool v, bool force)
        {
            // Nothing happens unless the state actually changes or force is set. Show and hide
            // move the list by the search control's height in opposite directions, so they balance
            // only when calls alternate.
            if (showSearch != v || force)
            {
                showSearch = v;
                if (showSearch)
                {
                    this.searchControl.Visible = true;
                    // For example, with the search control's bottom at 30, a list height of 400
                    // and a search height of 25, flexArea is 375. The list is moved to y=30 and
                    // given a height of 375.
                    int startY = this.searchControl.Bottom;
                    int flexArea = this.list.Height - searchControl.Height;

                    if (App.AppInstance.GetBrandedParameterAsBool("Search"))
                    {
                        this.webSearch.Visible = true;
                        // The web-search bar sits 52 pixels above the list's new bottom edge. In
                        // the example above that gives 30 + 375 - 52 = 353.
                        this.webSearch.Top = startY + flexArea - 52;
                    }

                    list.SetBounds(list.Left, startY, list.Width, flexArea);
                    // This returns early after showing, so the hide branch below never runs in the
                    // same call.
                    return;
                }
                else 
                {
                    this.searchControl.Visible = false;
                    this.webSearch.Visible = false;
                    // When hiding, the list moves up to the search control's top and grows by the
                    // search control's height, taking back the space that showing had removed.
                    this.list.SetBounds(list.Left, searchControl.Top, list.Width, this.list.Height + searchControl.Height);
                }
               
               
            }
        }
        /// <summary>
        /// Called when the View Mode is changed on the List object
        /// </summary>
        /// <param name="m">modes</param>
        private void OnViewModeChanged(GList.ViewModes m)
        {
            // The switch reads list.ViewMode rather than the m argument, so the method can also be
            // called directly to sync with whatever mode the list is in.
            switch (list.ViewMode)
            {
                case GList.ViewModes.Details:
                    // In Details mode the button offers thumbnails and the slider is hidden. In
                    // Thumbnail mode it offers details and the slider is shown, subject to the
                    // SliderVisible mode rule.
                    this.browserModeButton.PictureID = "DbtnIconview.png";
                    this.browserModeButton.TooltipText = "Show shared files in thumbnail mode";
                    this.SliderVisible = false;
                    break;
                case GList.ViewModes.Thumbnail:
                    this.browserModeButton.PictureID = "DbtnListview.png";
                    this.browserModeButton.TooltipText = "Show shared files in details mode";
                    this.SliderVisible = true;
                    break;
            }
            // SetAutoDetailsLevel runs after every mode change, including modes that neither case
            // matches.
            this.SetAutoDetailsLevel();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if( components != null )
                    components.Dispose();
                // This mirrors the design-mode guard in OnLoad. Removing a handler that was never
                // added leaves a .NET event unchanged, so disposing an instance that never loaded
                // is harmless.
                if (!this.DesignMode)
                {

                    // A newly created delegate removes the earlier one because .NET delegates
                    // compare equal when they share the same target and method.
                    list.Items.OnItemAdded -= new GItemCollection.OnItemAddedDelegate(OnItemAdded);
                    App.BrowseMgr.UpdateFolderEvent -= new BrowseManager.OnUpdateFolderHandler(this.BrowseMgr_UpdateFolderEvent);
                    App.BrowseMgr.FolderModifiedEvent -= new BrowseManager.OnFolderModifiedHandler(this.BrowseMgr_FolderModifiedEvent);
                    App.BrowseMgr.ItemsRemovedEvent -= new BrowseManager.OnItemsRemovedHandler(this.BrowseMgr_ItemsRemovedEvent);
                    App.BrowseMgr.RefreshCompleteEvent -= new BrowseManager.RefreshCompleteHandler(this.BrowseMgr_RefreshCompleteEvent);
                    App.BrowseMgr.RefreshStartingEvent -= new BrowseManager.RefreshCompleteHandler(this.BrowseMgr_RefreshStartingEvent);
                    App.AppInstance.UserProfileChanged -= new BriraRex.Core.App.UserProfileChangedHandler(this.AppInstance_UserProfileChanged);
                    App.AppInstance.GroupProfileChanged -= new BriraRex.Core.App.GroupProfileChangedHandler(this.AppInstance_GroupProfileChanged);
                    App.AppInstance.LocalUserLoginEvent -= new BriraRex.Core.App.LocalUserLoginEventHandler(this.AppInstance_LocalUserLoginEvent);
                    App.AppInstance.UserStatusChangedEvent -= new BriraRex.Core.UserStatusChangedEventHandler(this.App_UserStatusChangedEvent);
                    // UserProfileChanged carries two handlers from this control, one added in the
                    // first block of OnLoad and one added next to the tab hook. Both are removed
                    // here.
                    App.AppInstance.UserProfileChanged -= new App.UserProfileChangedHandler(this.UserProfileChanged);
                    // The view stored in OnLoad is used instead of App's PrimaryWindow. It is null
                    // if OnLoad never ran.
                    if (tabbedView != null)
                        tabbedView.OnTabSelected -= tabSelectedHandler;
                    // These are removed only when the constructor actually subscribed to them.
                    if (this.addedFileSharedHandlers)
                    {
                        SharedFolder.FireChildAdded -= new SharedFolder.FireChildAddedDelegate(this.OnFireFileShared);
                        SharedFolder.FireChildRemoved -= new SharedFolder.FireChildRemovedDelegate(this.OnFireFileUnshared);
                    }
                    // Passing null detaches the current downloads through SetDownloads, the same
                    // method OnLoad used to attach them.
                    this.SetDownloads(null);
                }
                
            }
            // The base class is disposed last, after all of this control's subscriptions are gone.
            base.Dispose( disposing );

        }

        #region Browser Functionality

        #region Data Members

        private IBrowseFolder _folder;

        /// <summary>
        /// to hold the image lists to get icons for the folders
        /// </summary>
        protected SysImageListProvider smallIcons, largeIcons;

        /// <summary>
        /// to hold the image providers
        /// </summary>
        protected ResourceImageProvider rip;
        protected SharedFileImageProvider rfip;
        protected LocalFileImageProvider lfip;
        protected ProfileImageProvider pilp;
        /// <summary>
        /// provider references
        /// </summary>
        protected int kSMALL_ICON_PROVIDER;
        protected int kLARGE_ICON_PROVIDER;
        protected int kSMALL_RES_PROVIDER;
        protected int kLARGE_RES_PROVIDER;
        protected int kLARGE_LOCAL_PROVIDER;
        protected int kLARGE_REMOTE_PROVIDER;
        protected int kPROFILE_PROVIDER;

        protected GImageIndex kLOCAL_SMALL_INDEX;
        protected GImageIndex kLOCAL_LARGE_INDEX;
        protected GImageIndex kREMOTE_SMALL_INDEX;
        protected GImageIndex kREMOTE_LARGE_INDEX;
        protected GImageIndex kREMOTE_OFFLINE_SMALL_INDEX;
        protected GImageIndex kREMOTE_OFFLINE_LARGE_INDEX;


        protected GImageIndex kSTAR_BRIGHT_INDEX;
        protected GImageIndex kSTAR_LEVEL_1;
        protected GImageIndex kSTAR_LEVEL_2;
        protected GImageIndex kSTAR_LEVEL_3;
        protected GImageIndex kSTAR_LEVEL_4;
        protected GImageIndex kSTAR_LEVEL_5;


        protected GImageIndex kSTAR_DULL_INDEX;
        protected GImageIndex kNEW_INDEX;
        protected GImageIndex kDESC_BRIGHT_INDEX;
        protected GImageIndex kDESC_DULL_INDEX;

        protected GImageIndex kREMOTE_INDEX;
        protected GImageIndex kLOCAL_INDEX;

        protected GImageIndex kDOWNLOAD_INDEX;

        protected bool lastShowGlog;

        #endregion


        #region Add Items

        private OnBusyChanged busyChangedCallback;
        #endregion


        #region GroupMembersPanel Hooks
        protected GroupMembersControl groupMembersPanel;
        #endregion

        
        #region Private and Protected Member Functions
        // search query we searched with if user has entered a search query
        private ISearchQuery _filter;

        /// <summary>
        /// OnLoad creates this callback once, and it is reused for every find-items-for-activation
        /// request.
        /// </summary>
        AsyncCallback _callbackOnFindItemsForActivation;
        GItemCollection.OnItemAddedDelegate itemAddedCallback;
        int _itemId = -1;
        #endregion
        #endregion


        /// <summary>
        /// There are six pictures, and OnLoad builds one favorite menu item for each index 0 to 5.
        /// Index 0 is the not-favorite image.
        /// </summary>
        string[] _favorites = new string[] {"EbtnFavoriteNot.png", "EbtnFavorite01.png", "EbtnFavorite02.png", "EbtnFavorite03.png", "EbtnFavorite04.png", "EbtnFavorite05.png"};

        #region application event handlers

        protected override void OnLoad(EventArgs e)
        {
            if (!this.DesignMode)
            {
                // The count restarts at zero each time the control loads.
                _videoShared = 0;

                // Every subscription to the browse manager and the application made here has a
                // matching removal in Dispose. Adding a subscription here means adding its removal
                // there.
                list.Items.OnItemAdded += new GItemCollection.OnItemAddedDelegate(this.OnItemAdded);
                App.BrowseMgr.UpdateFolderEvent += new BrowseManager.OnUpdateFolderHandler(this.BrowseMgr_UpdateFolderEvent);
                App.BrowseMgr.FolderModifiedEvent += new BrowseManager.OnFolderModifiedHandler(this.BrowseMgr_FolderModifiedEvent);
                App.BrowseMgr.ItemsRemovedEvent += new BrowseManager.OnItemsRemovedHandler(this.BrowseMgr_ItemsRemovedEvent);
                App.BrowseMgr.RefreshCompleteEvent += new BrowseManager.RefreshCompleteHandler(this.BrowseMgr_RefreshCompleteEvent);
                App.BrowseMgr.RefreshStartingEvent += new BrowseManager.RefreshCompleteHandler(this.BrowseMgr_RefreshStartingEvent);
                App.AppInstance.LocalUserLoginEvent += new BriraRex.Core.App.LocalUserLoginEventHandler(this.AppInstance_LocalUserLoginEvent);
                App.AppInstance.UserStatusChangedEvent += new BriraRex.Core.UserStatusChangedEventHandler(this.App_UserStatusChangedEvent);
                App.AppInstance.UserProfileChanged += new BriraRex.Core.App.UserProfileChangedHandler(this.AppInstance_UserProfileChanged);
                App.AppInstance.GroupProfileChanged += new BriraRex.Core.App.GroupProfileChangedHandler(this.AppInstance_GroupProfileChanged);

                // This attaches the current user's downloads, and Dispose detaches them with
                // SetDownloads(null).
                UserDownloads downloads = App.SharingMgr.GetDownloads(App.AppInstance.CurrentUser);
                this.SetDownloads(downloads);


                // This is set before the view-mode handler is attached, so it sets the slider
                // directly for the list's starting mode.
                SliderVisible = this.list.ViewMode == GList.ViewModes.Thumbnail;
                list.OnViewModeChanged += new GList.GList_ViewModeChanged(this.OnViewModeChanged);
                list.ActivateItems += new GList.GList_ActivationDelegate(this.OnActivateListItems);
                list.OnItemFirstPaint += new GList.GList_ItemFirstPaint(this.OnItemFirstPaint);
                list.OnAddContextMenuItems += new GList.GList_AddContextMenuItems(this.list_OnAddContextMenuItems);
                list.SelectionChanged += new GList.GList_SelectionChangedDelegate(this.OnSelectionChange);
                list.OnColumnClicked += new GList.GList_ColumnClicked(this.OnColumnClicked);
                list.OnAfterPaintThumbnail += new GList.GList_AfterPaintThumbnail(this.list_OnAfterPaintThumbnail);
                list.OnThumbnailSubImageClicked += new GList.GList_ThumbnailSubImageClicked(this.list_OnThumbnailSubImageClicked);
                list.KeyUp += new System.Windows.Forms.KeyEventHandler(this.list_KeyUp);
                // This control implements GIDrawSubItems, so the list calls back into it to draw
                // sub-items.
                list.SubItemRenderer = this;


                // Each collapsing panel's popup menu is owned by this control.
                pnlGlog.PopupMenuOwner = this;
                pnlBrowse.PopupMenuOwner = this;
                pnlFileTasks.PopupMenuOwner = this;
                pnlListen.PopupMenuOwner = this;

                pnlGlog.ToolTipTextMinimized = "Glog";
                pnlBrowse.ToolTipTextMinimized = "Browse";
                pnlFileTasks.ToolTipTextMinimized = "Files Tasks";
                pnlListen.ToolTipTextMinimized = "Listen";

                // The panels are added to the left menu in this order: file tasks, browse, glog,
                // listen.
                contextMenuPanel.AddPanel(pnlFileTasks);
                contextMenuPanel.AddPanel(pnlBrowse);
                contextMenuPanel.AddPanel(pnlGlog);
                contextMenuPanel.AddPanel(pnlListen);

                // The main window's view and the handler are kept in fields, because Dispose
                // cannot reach PrimaryWindow at that point.
                tabbedView = App.AppInstance.PrimaryWindow.View;
                tabSelectedHandler = delegate { this.OnTabSelected(); };
                tabbedView.OnTabSelected += tabSelectedHandler;
                App.AppInstance.UserProfileChanged += new App.UserProfileChangedHandler(this.UserProfileChanged);

                // The view area is sized once the left-menu panels are in place.
                UpdateViewAreaSize();


                // The loop runs i from 0 to 5 inclusive, which is six items to match the six
                // entries of _favorites. A higher bound would index past the end of the array.
                for (int i = 0; i <= 5; i++)
                {
                    GUIElement ge = new GUIElement();
                    ge.Description = null;
                    ge.DrawOnlyTextRegionIcon = true;
                    ge.ImageBorder = 0;
                    ge.IsTextBitmapped = false;
                    ge.Region = null;
                    ge.RollOver = false;
                    ge.Tag = null;
                    ge.Text = "";
                    ge.MenuItemPictureID = _favorites[i];
                    // Each item has a 20-pixel-wide text region that is kSMALL_SIZE (18) pixels
                    // high.
                    ge.TextRegionSize = new Size(20, ShareBrowser.kSMALL_SIZE);
                    ge.ElementClicked += new GUIElement.ClickDelegate(this.FavoriteClicked);
                    // Only a cloned menu item is added to the Favorite element's submenu. The
                    // GUIElement itself is not stored.
                    this.guiFavorite.GetMenuItem().MenuItems.Add(ge.GetClonedMenuItem());
                }

                // This handler tracks size changes of the left menu.
                contextMenuPanel.SizeChanging += new SizeChangingHandler(contextMenuPanel_SizeChanging);

                guiOpen.ElementClicked += new GUIElement.ClickDelegate(openClick);
                guiPlay.ElementClicked += new GUIElement.ClickDelegate(playClick);
                guiDownload.ElementClicked += new GUIElement.ClickDelegate(downloadClick);
                guiDownloadTo.ElementClicked += new GUIElement.ClickDelegate(downloadToClick);
                guiComment.ElementClicked += new GUIElement.ClickDelegate(commentClick);
                guiReadComment.ElementClicked += new GUIElement.ClickDelegate(readCommentClick);
                guiShare.ElementClicked += new GUIElement.ClickDelegate(shareClick);
                guiRecentShares.ElementClicked += new GUIElement.ClickDelegate(recentSearchClick);
                guiSearchFavorite.ElementClicked += new GUIElement.ClickDelegate(favoriteSearchClick);
                guiSearchDescription.ElementClicked += new GUIElement.ClickDelegate(descriptionSearchClick);
                guiPopular.ElementClicked += new GUIElement.ClickDelegate(popularSearchClick);
                guiBrowse.ElementClicked += new GUIElement.ClickDelegate(browseClick);
                guiBrowseTo.ElementClicked += new GUIElement.ClickDelegate(browseToClick);
                guiBrowseToFolder.ElementClicked += new GUIElement.ClickDelegate(browseToFolderClick);
                guiGlogExplore.ElementClicked += new GUIElement.ClickDelegate(glogExploreClick);
                guiUpload.ElementClicked += new GUIElement.ClickDelegate(uploadClick);
                guiGlogThis.ElementClicked += new GUIElement.ClickDelegate(glogClick);
                guiGlogNewEntry.ElementClicked += new GUIElement.ClickDelegate(glogNewEntryClick);
                guiGlogReply.ElementClicked += new GUIElement.ClickDelegate(glogReplyClick);
                guiGlogModify.ElementClicked += new GUIElement.ClickDelegate(glogModifyClick);
                guiGlogDelete.ElementClicked += new GUIElement.ClickDelegate(glogDeleteClick);
                guiOpenWith.ElementClicked += new GUIElement.ClickDelegate(openWithClick);
                guiUnshare.ElementClicked += new GUIElement.ClickDelegate(unshareClick);
                guiPasteShortcut.ElementClicked += new GUIElement.ClickDelegate(pasteClick);


                guiWebSearch.ElementClicked += new GUIElement.ClickDelegate(webSearchClick);

                guiRandomMusic.ElementClicked += new GUIElement.ClickDelegate(randomMusicClick);
                guiPopularMusic.ElementClicked += new GUIElement.ClickDelegate(popularMusicClick);
                guiFavoriteMusic.ElementClicked += new GUIElement.ClickDelegate(favoriteMusicClick);
                guiRecentMusic.ElementClicked += new GUIElement.ClickDelegate(recentMusicClick);

                if (!DesignMode)
                {
                    guiOpen.TooltipText = "Open selected folder or local file";
                    guiDownload.TooltipText = "Download a file from another group member";
                    guiDownloadTo.TooltipText = "Download a file from another group member to a specific location";
                    guiPlay.TooltipText = "Begin playback of an audio file";
                    guiSendLink.TooltipText = "Send a link of the selected file via IM";
                    guiMiniMailLink.TooltipText = "Send a link to the selected file via Mini Mail";
                    guiGlogThis.TooltipText = "Create a new Glog entry based on the selected file";
                    guiGlogExplore.TooltipText = "Browse Glog posts";
                    guiGlogNewEntry.TooltipText = "Post a new Glog topic";
                    guiGlogReply.TooltipText = "Reply to the selected Glog entry";
                    guiGlogModify.TooltipText = "Modify the selected Glog entry";
                    guiGlogDelete.TooltipText = "Delete your Glog post";
                    // The tooltip includes the current user's FreshShareTime value as the number
                    // of days.
                    guiRecentShares.TooltipText = "View all files shared within the last " + App.AppInstance.CurrentUserSetting.FreshShareTime + " days";
                    guiSearchFavorite.TooltipText = "View selected user's favorite files";
                    guiSearchDescription.TooltipText = "View files with descriptions";
                    guiBrowse.TooltipText = "View all group member folders";
                    guiPopular.TooltipText = "View popular group files";
                    guiRandomMusic.TooltipText = "Play random music from selected group member";
                    guiPopularMusic.TooltipText = "Play this group member’s popular music";
                    guiFavoriteMusic.TooltipText = "Play this group member’s favorite music";
                    guiRecentMusic.TooltipText = "Play music that has been recently shared by this group member";    
                }
                // These Add calls set which elements each panel holds and the order they appear
                // in.
                this.pnlFileTasks.Add(guiDownload);
                this.pnlFileTasks.Add(guiDownloadTo);
                this.pnlFileTasks.Add(guiPlay);
                this.pnlFileTasks.Add(guiOpen);
                this.pnlFileTasks.Add(guiSendLink);
                this.pnlFileTasks.Add(guiMiniMailLink);

                this.pnlBrowse.Add(guiBrowse);
                this.pnlBrowse.Add(guiRecentShares);
                this.pnlBrowse.Add(guiPopular);
                this.pnlBrowse.Add(guiSearchFavorite);
                this.pnlBrowse.Add(guiSearchDescription);

              
                this.pnlGlog.Add(guiGlogThis);
                this.pnlGlog.Add(guiGlogNewEntry);
                this.pnlGlog.Add(guiGlogReply);
                this.pnlGlog.Add(guiGlogDelete);
                this.pnlGlog.Add(guiGlogExplore);

                this.pnlListen.Add(guiRandomMusic);
                this.pnlListen.Add(guiPopularMusic);
                this.pnlListen.Add(guiRecentMusic);
                this.pnlListen.Add(guiFavoriteMusic);


                // The asynchronous callback is created once here and reused.
                _callbackOnFindItemsForActivation = new AsyncCallback(this.OnFindItemsForActivation);
                list.GridStyle = GList.GridStyles.Vertical;
                // The slider position is set from the current image size before the view mode is
                // synced.
                this.SetSliderFromImageSize();
               
                // This direct call makes the mode button and slider match the mode the list has at
                // load time.
                OnViewModeChanged(this.list.ViewMode);


                
                list.ToolTipEvent += new GList.GList_ToolTipDelegate(this.list_ToolTipEvent);
                this.SetBusy(false);

                // The list is switched to Details mode after the view-mode handler is attached.
                list.ViewMode = GList.ViewModes.Details;

                // Hooking this after the list setup means history changes are handled by a fully
                // wired control.
                browseHistory.HistoryChangedEvent += new BrowseHistory.HistoryChangedDelegate(browseHistory_HistoryChangedEvent);


                // A user who is already logged in before the control loads would otherwise miss
                // the login event. The handler is therefore called here directly with arguments
                // built from the current user.
                if (App.AppInstance != null && App.AppInstance.ConnManager != null)
                {
                    User user = App.AppInstance.CurrentUser;
                    if (user != null)
                        this.AppInstance_LocalUserLoginEvent(null, new BriraRex.Core.App.LocalUserLoginEventArgs(user, true, false));
                }

            }
            // The base class's OnLoad runs only after all of this setup.
            base.OnLoad (e);
     

            
        }


        #endregion
    }
}
