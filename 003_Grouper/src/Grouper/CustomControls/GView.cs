/*
 * Hosts a fixed set of panels (media, public shares, HTML, shares, contacts, group home page,
 * transfers, downloads, uploads, activity) as tabs of the inherited tabbed browser, and switches
 * between them in code rather than through a visible tab strip. The constructor builds each panel,
 * wraps it in a GTabbedView and adds it. ShowView maps an IView's ViewType to one of those tabs
 * and rebuilds the toolbar from the persistent back/forward items plus the view's own items. The
 * shown view is kept in _view, which SetSearch and the search callbacks from the HTML panel and
 * the group home page read later.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxSHDocVw;
using Microsoft.Win32;
using SHDocVw;
using Grouper;
using Grouper.CustomControls.GHTML;

namespace Grouper.CustomControls
{
    public class GView : Grouper.CustomControls.GTabbedBrowser
    {
        /// <summary>
        /// Values come from IView.ViewType in ShowView. None deselects the current tab, and each
        /// other value has its own branch there.
        /// </summary>
        public enum ViewTypes { None, ShareBrowser, Transfers, Downloads, Uploads, Contacts, MyMedia, MyHome, PublicShares, MyPublicShares, HTML, Glog, Activity };

        /// <summary>
        /// Created disabled in InitializeComponent; the constructor puts them on the toolbar as
        /// persistent items so they survive the toolbar clearing in ShowView.
        /// </summary>
        public GUIElement forwardElement;
        public GUIElement backElement;

        protected GTabbedView myHomeTab;

        protected GTabbedView myMediaTab;

        protected GTabbedView shareTab;
        protected GShareBrowser shareBrowser;

        protected GTabbedView downloadTab;
        protected GDownloadPanel downloadPanel;

        protected GTabbedView uploadTab;
        protected GUploadPanel uploadPanel;

        protected GTabbedView activityTab;
        protected GActivityListHistory activityHistoryPanel;

        protected GTabbedView transferTab;
        protected GTransferPanel transferPanel;

        protected GTabbedView contactsTab;
        protected GTabbedView glogTab;
        protected GContactsPanel contactsPanel;
        protected GroupHomePage groupHomePage;

        protected GLocalBrowser localBrowser;

        protected GTabbedView publicTab;
        protected GPublicPanel publicPanel;

        // My Public shares
        protected GTabbedView myPublicSharesTab;
        protected GShareBrowser myPublicSharesBrowser;

        protected GTabbedView htmlTab;

        /// <summary>
        /// Added to the toolbar only while an HTML view is shown; their click handlers act on
        /// htmlView.
        /// </summary>
        private GUIElement refreshElement;
        private GUIElement stopElement;

        public GTabbedView MyHomeTab
        {
            get { return myHomeTab; }
        }

        public GTabbedView MyMediaTab
        {
            get { return myMediaTab; }
        }

        public GTabbedView ShareTab
        {
            get { return shareTab; }
        }
        public GShareBrowser ShareBrowser
        {
            get { return shareBrowser; }
        }

        public GTabbedView DownloadTab
        {
            get { return downloadTab; }
        }
        public GDownloadPanel DownloadPanel
        {
            get { return downloadPanel; }
        }

        public GTabbedView UploadTab
        {
            get { return uploadTab; }
        }
        public GUploadPanel UploadPanel
        {
            get { return uploadPanel; }
        }

        public GTabbedView ActivityTab
        {
            get { return activityTab; }
        }
        public GActivityListHistory ActivityHistoryPanel
        {
            get { return activityHistoryPanel; }
        }

        public GTabbedView TransferTab
        {
            get { return transferTab; }
        }
        public GTransferPanel TransferPanel
        {
            get { return transferPanel; }
        }

        public GTabbedView ContactsTab
        {
            get { return contactsTab; }
        }

        public GTabbedView GlogTab
        {
            get { return glogTab; }
        }
        public GContactsPanel ContactsPanel
        {
            get { return contactsPanel; }
        }
        public GroupHomePage GroupHomePage
        {
            get { return groupHomePage; }
        }

        public GLocalBrowser LocalBrowser
        {
            get { return localBrowser; }
        }

        public GTabbedView PublicTab
        {
            get { return publicTab; }
        }

        public GPublicPanel PublicPanel
        {
            get { return publicPanel; }
        }

        // My Public shares
        public GTabbedView MyPublicSharesTab
        {
            get { return myPublicSharesTab; }
        }

        public GShareBrowser MyPublicSharesBrowser
        {
            get { return myPublicSharesBrowser; }
        }

        public GTabbedView HtmlTab
        {
            get { return htmlTab; }
        }

        public GHtml HtmlView
        {
            get { return htmlView; }
        }

        private System.ComponentModel.Container components = null;

        protected GHtml htmlView;

        /// <summary>
        /// Last view passed to ShowView, possibly null; used by SetSearch and view_OnStartSearch.
        /// </summary>
        protected IView _view;

        public GView()
            : base()
        {
            InitializeComponent();

            // In the designer no panels are built, so every panel and tab field stays null.
            if (DesignMode)
                return;

            localBrowser = new GLocalBrowser();
            myMediaTab = new GTabbedView("My Media", localBrowser);
            Add(myMediaTab);
            localBrowser.EnableShareCommands = true;

            publicPanel = new GPublicPanel();
            publicTab = new GTabbedView("Public Shares", publicPanel);
            this.Add(publicTab);

            myPublicSharesBrowser = new GShareBrowser();
            myPublicSharesTab = new GTabbedView("My Public Shares", myPublicSharesBrowser);
            Add(myPublicSharesTab);

            htmlView = new GHtml();
            // Searches started from the HTML panel are forwarded through view_OnStartSearch to
            // whatever view is current at that moment.
            htmlView.RegisterLoginEvents();
            htmlView.OnStartSearch += new GHtml.OnStartSearchDelegate(view_OnStartSearch);
            htmlView.HideControls = true;
            htmlTab = new GTabbedView("HTML", htmlView);
            Add(htmlTab);

            shareBrowser = new GShareBrowser();
            shareTab = new GTabbedView("Shares", shareBrowser);
            Add(shareTab);

            contactsPanel = new GContactsPanel();
            contactsTab = new GTabbedView("Contacts", contactsPanel);
            Add(contactsTab);

            groupHomePage = new GroupHomePage();
            groupHomePage.OnStartSearch += new GroupHomePage.OnStartSearchDelegate(view_OnStartSearch);
            glogTab = new GTabbedView("Group Home Page", groupHomePage);
            Add(glogTab);

            transferPanel = new GTransferPanel();
            // The transfer panel is wrapped in a GScrollable, so the tab's content is the
            // scrollable while TransferPanel still returns the inner panel.
            GScrollable transferScrollable = new GScrollable();
            transferScrollable.ManagedControl = transferPanel;
            transferTab = new GTabbedView("Transfers", transferScrollable);
            Add(transferTab);

            downloadPanel = new GDownloadPanel();
            downloadTab = new GTabbedView("Downloads", downloadPanel);
            Add(downloadTab);

            uploadPanel = new GUploadPanel();
            uploadTab = new GTabbedView("Uploads", uploadPanel);
            Add(uploadTab);

            activityHistoryPanel = new GActivityListHistory();
            activityTab = new GTabbedView("Activity", activityHistoryPanel);
            Add(activityTab);

            // backElement and forwardElement already exist here because InitializeComponent ran
            // first; without that, these items would get null elements.
            GToolBarItem item = new GToolBarItem();
            item.ButtonImageID = "ButtonsGlobal_Back.png";
            item.Element = backElement;
            item.Persistent = true;
            toolbar.AddItem(item);

            item = new GToolBarItem();
            item.ButtonImageID = "ButtonsGlobal_Forward.png";
            item.Element = forwardElement;
            item.Persistent = true;
            toolbar.AddItem(item);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the designer container only if one was set; the base class then
                // disposes its own resources.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces the current view: selects its tab, then rebuilds the toolbar. A null view acts
        /// like ViewType None and leaves the toolbar untouched.
        /// </summary>
        public void ShowView(IView view)
        {
            _view = view;

            GView.ViewTypes viewType = GView.ViewTypes.None;
			// Read before any Select call changes the selection, so it means the HTML tab was
			// showing when this call began, not after it.
			bool viewTypeChanged = selected == htmlTab;
            if (view != null)
            {
                viewType = view.ViewType;
            }

            // Each check below skips Select when the matching tab is already selected, so showing
            // a second view of the same type keeps the tab as it is.
            if (viewType == GView.ViewTypes.None && selected != null)
            {
                Select(null, false);
            }

            if (viewType == GView.ViewTypes.Activity && selected != activityTab)
            {
                Select(activityTab, false);
            }

            if (viewType == GView.ViewTypes.MyHome && selected != myHomeTab)
            {
                Select(myHomeTab, false);
            }

            if (viewType == GView.ViewTypes.PublicShares && selected != publicTab)
            {
                Select(publicTab, false);
            }

            if (viewType == GView.ViewTypes.MyPublicShares && selected != myPublicSharesTab)
            {
                Select(myPublicSharesTab, false);
            }

            if (viewType == GView.ViewTypes.HTML && selected != htmlTab)
            {
                Select(htmlTab, false);
            }

            if (viewType == GView.ViewTypes.MyMedia && selected != myMediaTab)
            {
                Select(myMediaTab, false);
            }

            if (viewType == GView.ViewTypes.ShareBrowser && selected != shareTab)
            {
                Select(shareTab, false);
            }

            if (viewType == GView.ViewTypes.Transfers && selected != transferTab)
            {
                Select(transferTab, false);
            }

            if (viewType == GView.ViewTypes.Downloads && selected != downloadTab)
            {
                Select(downloadTab, false);
            }

            if (viewType == GView.ViewTypes.Uploads && selected != uploadTab)
            {
                Select(uploadTab, false);
            }
            if (viewType == GView.ViewTypes.Contacts && selected != contactsTab)
            {
                Select(contactsTab, false);
            }
            if (viewType == GView.ViewTypes.Glog && selected != glogTab)
            {
                Select(glogTab, false);
            }
            if (_view != null)
            {
                // Removes the previous view's items but keeps the persistent back and forward
                // buttons.
                toolbar.ClearExceptPersistent();
                ArrayList viewToolBarItems = view.GetToolBarItems();

                // Refresh and stop are added before the view's own items, so they sit right after
                // back/forward. One HTML panel serves every HTML view, so it is pointed at the
                // current one each time.
                if (viewType == GView.ViewTypes.HTML)
                {
                    // for multi windows we need a 
                    // HtmlView for every window
                    // so set the right view !
                    HtmlView.View = _view;

                    AddToolBarItem(new GToolBarItem(refreshElement, "ButtonsGlobal_Refresh.png"));
                    AddToolBarItem(new GToolBarItem(stopElement, "ButtonsGlobal_Stop.png"));
                }
                else
                {
                    // clear the html browser's history if we are coming off of the html page
                    if (viewTypeChanged)
                    {
                        // Example: moving from an HTML view to Downloads sets viewTypeChanged true
                        // at the start, so the shared browser is sent to a blank page. HTML to
                        // HTML takes the branch above instead and keeps the page.
                        this.HtmlView.Navigate("about:blank");
                    }
                }

                // Add the new view's toolbar items
                if (viewToolBarItems != null)
                    foreach (GToolBarItem toolBarItem in viewToolBarItems)
                        AddToolBarItem(toolBarItem);
            }      
        }

        /// <summary>
        /// Requires a non-null view from a prior ShowView; with _view null this dereference throws.
        /// </summary>
        public void SetSearch()
        {
            Search = _view.AllowSearch;
        }

        /// <summary>
        /// Appends after any items already on the toolbar, so call order decides button order.
        /// </summary>
        protected void AddToolBarItem(GToolBarItem item)
        {
            toolbar.AddItem(item);
        }

        #region Component Designer generated code
        /// <summary>
        /// Creates the four toolbar elements before the constructor uses them. Back and forward
        /// start disabled, and TabsVisible false hides the tab strip so tabs change only through
        /// code such as ShowView.
        /// </summary>
        private void InitializeComponent()
        {
            this.forwardElement = new GUIElement();
            this.backElement = new GUIElement();
            this.refreshElement = new GUIElement();
            this.stopElement = new GUIElement();
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.Location = new System.Drawing.Point(8, 0);
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(421, 34);
            // 
            // forwardElement
            // 
            this.forwardElement.Description = "Go Forward";
            this.forwardElement.DrawOnlyTextRegionIcon = false;
            this.forwardElement.Enabled = false;
            this.forwardElement.ImageBorder = 0;
            this.forwardElement.Region = null;
            this.forwardElement.RollOver = false;
            this.forwardElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.forwardElement.Tag = null;
            this.forwardElement.Text = "Forward";
            this.forwardElement.TextRegionSize = new System.Drawing.Size(0, 0);
            // 
            // backElement
            // 
            this.backElement.Description = "Go Back";
            this.backElement.DrawOnlyTextRegionIcon = false;
            this.backElement.Enabled = false;
            this.backElement.ImageBorder = 0;
            this.backElement.Region = null;
            this.backElement.RollOver = false;
            this.backElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.backElement.Tag = null;
            this.backElement.Text = "Go Back";
            this.backElement.TextRegionSize = new System.Drawing.Size(0, 0);
            // 
            // refreshElement
            // 
            this.refreshElement.Description = null;
            this.refreshElement.DrawOnlyTextRegionIcon = false;
            this.refreshElement.ImageBorder = 0;
            this.refreshElement.Region = null;
            this.refreshElement.RollOver = false;
            this.refreshElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.refreshElement.Tag = null;
            this.refreshElement.Text = null;
            this.refreshElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.refreshElement.TooltipText = "Reload the View Browser";
            this.refreshElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.refreshElement_ElementClicked);
            // 
            // stopElement
            // 
            this.stopElement.Description = null;
            this.stopElement.DrawOnlyTextRegionIcon = false;
            this.stopElement.ImageBorder = 0;
            this.stopElement.Region = null;
            this.stopElement.RollOver = false;
            this.stopElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.stopElement.Tag = null;
            this.stopElement.Text = null;
            this.stopElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.stopElement.TooltipText = "Stop the View Browser";
            this.stopElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.stopElement_ElementClicked);
            // 
            // GView
            // 
            this.Name = "GView";
            this.TabsVisible = false;
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Shared by htmlView and groupHomePage; a search with no current view is dropped.
        /// </summary>
        private void view_OnStartSearch(string searchText)
        {
            if (_view != null)
            {
                _view.StartSearch(searchText);
            }
        }

        /// <summary>
        /// Acts on the shared HTML panel whatever tab is selected; the button is only on the
        /// toolbar while an HTML view is shown.
        /// </summary>
        private void refreshElement_ElementClicked(object sender, EventArgs e)
        {
            htmlView.RefreshPage();
        }

        /// <summary>
        /// Like refresh, this is reachable only through the stop button that ShowView adds for HTML
        /// views.
        /// </summary>
        private void stopElement_ElementClicked(object sender, EventArgs e)
        {
            htmlView.StopNavigation();
        }
    }
}
