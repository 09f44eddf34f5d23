/*
 * Builds and runs the main window's content: a left column (menu bar, user panel, navigation tree,
 * activity list) and a view area on the right, separated by a vertical and a horizontal splitter.
 * SetUser rebuilds the tree for each signed-in user and subscribes to application events that keep
 * the group, member and file nodes current; the group and member lists stay as a single dummy
 * child until first expanded. Selecting a node shows its view, can run its action and adds a
 * history item, and back/forward replay those items inside a history lock. Menu elements, the
 * share commands and the browse helpers either run App commands or select tree nodes so the
 * matching view appears. The findGroup and findGroupMember fields are result slots shared by the
 * NodeWalker callbacks, and mediaFolders maps the user's local folders to their tree nodes and is
 * saved as one '*'-joined string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.Web;

using Grouper;
using Grouper.DebugManager;
using Grouper.CustomControls;
using Grouper.CustomControls.GHTML;
using Grouper.WebClientUtils;
using BriraRex.Core;
using BriraRex.Forms;
using BriraRex.APSA;
using Grouper.History;
using Grouper.Network;
using Grouper.Sharing;
using Grouper.WebServiceClientUtils;
using Shell32;
using GroupID=Grouper.Network.UsersService.GroupID;
using UserID=Grouper.Network.UsersService.UserID;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GMain.
	/// </summary>
	public class GMain : UIBaseControl
	{
		protected const int kUII_MEMBER_NODE = 0;
		protected const int kUII_LEADER = 1;
		protected const int kGII_GROUP_NODE = 0;
		protected const int kCII_CONTACT_NODE = 0;

		/// <summary>
		/// Menu bar at the top of the left column; InitMenus adds the File, View, Tools and Help
		/// entries to it and then publishes it through the ClientMenu property.
		/// </summary>
		public ClientMenu mainMenu;
        private MainUser uc;

		private ContextMenu fileMenu;
		private GUIElement newAccountElement;
        private GUIElement createJalvetraGroupElement;
		private GUIElement newGroupElement;
		private GUIElement newGroovieElement;
		private GUIElement newInviteElement;
		private GUIElement sharePublicElement;
		private GUIElement sharePrivateElement;
		private GUIElement signInElement;
		private GUIElement signOffElement;
		private GUIElement exitElement;
		
		private ContextMenu viewMenu;
		private GUIElement homeElement;
		private GUIElement myPublicSharesElement;
		private GUIElement browsePublicMediaElement;
		private GUIElement browseUserProfilesElement;
		private GUIElement findGroupsToJoinElement;
		private GUIElement groupsElement;
		private GUIElement myMembersElement;
		private GUIElement incomingFilesElement;
		private GUIElement outgoingFilesElement;
		private GUIElement myDownloadsElement;
		private GUIElement myGrooviesElement;
		private GUIElement myProfileElement;
		private GUIElement incomingInvitesElement;
		private GUIElement showActivitiesElement;
        private GUIElement showMediaPlayerElement;

		private ContextMenu toolsMenu;
		private GUIElement editProfileElement;
		private GUIElement importContactsElement;
		private GUIElement pasteInviteElement;
		private GUIElement pasteEmailElement;
		private GUIElement IMAvailabilityElement;
		private GUIElement checkUpdatesElement;
		private GUIElement optionsElement;
		private GUIElement showDiagnosticsElement;
		private GUIElement debugElement;
	    private GUIElement browseTestElement;

		private ContextMenu helpMenu;
		private GUIElement gettingStartedElement;
		private GUIElement supportElement;
		private GUIElement forumsElement;
		private GUIElement feedbackElement;
		private GUIElement visitElement;
		private GUIElement aboutElement;
		
		/// <summary>
		/// The vertical splitter divides the left column from mainview; moving it raises
		/// OnVSplitMoved, which resizes both sides.
		/// </summary>
		private VSplitter vSplitter;
		private GView mainview;
		private GTree tree;
		
		protected GNodeAppearance groupsMembersAppearance;
		protected GNodeAppearance contactsAppearance;
		protected GNodeAppearance transfersAppearance;
		protected GNodeAppearance categoryAppearance;
		
		private ActivityList activityList;
		/// <summary>
		/// The horizontal splitter sits between the tree and the activity list; OnHSplitMoved moves
		/// the boundary between them.
		/// </summary>
		private HSplitter hsplit;
        private GUIElement shareAdobeAlbumElement;
        private GUIElement vpElement;
        private GUIElement scriptElement;

        protected GNodeAppearance homepageAppearance;
        protected BriraRex.Core.WhatsNewController wnc;

        protected GToolBarItem outOfBoxToolBarItem;
        protected GToolBarItem groovieMakerToolBarItem;
        protected GToolBarItem publicShareToolBarItem;
        protected GToolBarItem privateShareToolBarItem;

        protected ClientMenu clientMenu;
        /// <summary>
        /// Navigation history for the back and forward buttons; ResetHistory disposes it and makes
        /// a new one every time SetUser runs.
        /// </summary>
        protected GHistory history;

        /// <summary>
        /// Builds the controls, the node appearances and the tree's image providers, then lays out
        /// the splitters, loads the current user into the tree and hooks the busy-indicator and
        /// navigation handlers of the view's browsers.
        /// </summary>
        public GMain() {
			this.InitializeComponent();

			// The designer creates the control with no running application, so everything after
			// this point, which reads the palette and App.AppInstance, is skipped there.
			if(DesignMode) {
				return;
			}

			this.Font = UIPalette.Singleton.kTREE_FONT;

			#region tree appearance
			// Each appearance pairs a dark and a light stripe colour from the palette; groups and
			// their members, contacts, transfers and top-level categories each get their own pair,
			// and the home node reuses the top-level colours.
			groupsMembersAppearance = new GNodeAppearance(
				GNode.Styles.Normal,
                UIPalette.Singleton.kDARK_STRIPE_MYGROUPS,
                UIPalette.Singleton.kLIGHT_STRIPE_MYGROUPS);
			contactsAppearance = new GNodeAppearance(
				GNode.Styles.Normal,
                UIPalette.Singleton.kDARK_STRIPE_CONTACTS,
                UIPalette.Singleton.kLIGHT_STRIPE_CONTACTS);
			transfersAppearance = new GNodeAppearance(
				GNode.Styles.Normal,
                UIPalette.Singleton.kDARK_STRIPE_TRANSFERS,
                UIPalette.Singleton.kLIGHT_STRIPE_TRANSFERS);
			categoryAppearance = new GNodeAppearance(
				GNode.Styles.Normal,
                UIPalette.Singleton.kDARK_STRIPE_TOPLEVEL,
                UIPalette.Singleton.kLIGHT_STRIPE_TOPLEVEL);
            homepageAppearance = new GNodeAppearance(
				GNode.Styles.Normal,
                UIPalette.Singleton.kDARK_STRIPE_TOPLEVEL,
                UIPalette.Singleton.kLIGHT_STRIPE_TOPLEVEL);
			#endregion

			#region image providers
			// Profile pictures are drawn two pixels smaller than a tree row, so with ItemHeight 23
			// from InitializeComponent they are 21 by 21.
			pilp = new ProfileImageProvider();
			pilp.DisplaySize = new Size(this.tree.ItemHeight-2,
				this.tree.ItemHeight-2);
			pilp.OnGroupImageChanged += new ProfileImageProvider.GroupImageChangedDelegate(OnGroupImageChanged);
			pilp.OnUserImageChanged += new ProfileImageProvider.UserImageChangedDelegate(OnUserImageChanged);
			// The main window is made hidden before the sign-in; the handle is made now, since without it
			// InvokeRequired is false and these handlers, called on the profile cache's timer thread,
			// would walk the tree and show views there while this thread does too.
			CreateHandle();
			// Add returns the provider's index in the tree; kPILP, kRIP and kSILP are stored so
			// every GImageIndex built later can name its provider.
			this.kPILP = this.tree.ImageProviders.Add(pilp);

			rip = new ResourceImageProvider();
			rip.AutoSize = true;
			this.kRIP = this.tree.ImageProviders.Add(rip);

			silp = new SysImageListProvider();
			silp.ImageListSize = SysImageListSize.smallIcons;
			silp.IconSize = new System.Drawing.Size(16,16);
			this.kSILP = this.tree.ImageProviders.Add(silp);
			#endregion

			// InitMenus needs the menu elements from InitializeComponent and reads the current
			// co-branded user to decide on the group-creation item.
			this.InitMenus();

			// Move the hsplit down to the top of the toolbar.
			this.hsplit.Location = new Point(this.hsplit.Location.X,
				(this.ClientRectangle.Height - 65) - this.hsplit.Height);

            // Setting Left and then firing the moved event makes OnVSplitMoved resize the left
            // column and the view to a 265-pixel split before the first user is shown.
            this.vSplitter.Xmin = 265;
            this.vSplitter.Left = 265;
            this.vSplitter.FireMovedEvent();

			// Builds the tree at once if a user is already signed in; later sign-ins and sign-offs
			// arrive through LocalUserLoginEvent.
			this.SetUser(App.AppInstance.CurrentUser,null);
			App.AppInstance.LocalUserLoginEvent +=new App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
            this.tree.ShowSmartTip +=new GTree.ShowSmartTipDelegate(tree_ShowSmartTip);

            this.wnc = new WhatsNewController();
            // Two handlers share the HTML view's before-navigate event: one keeps the public-site
            // tree node in step with the URL, the other starts the busy indicator; each
            // after-browse handler stops it again.
            this.View.HtmlView.OnBeforeNavigate +=new Grouper.CustomControls.GHTML.GHtml.BeforeNavigateDelegate(HtmlView_OnBeforeNavigate);
            this.View.HtmlView.OnBeforeNavigate += new GHtml.BeforeNavigateDelegate(StartWebBalls);
            this.View.HtmlView.OnAfterBrowse += new Grouper.CustomControls.GHTML.GHtml.OnAfterBrowseDelegate(EndWebBalls);
            this.View.LocalBrowser.OnBeforeBrowse += new GLocalBrowser.BeforeBrowseDelegate(StartLocalBalls );
            this.View.LocalBrowser.OnAfterBrowse += new GLocalBrowser.AfterBrowseDelegate(EndLocalBalls);
            this.View.ShareBrowser.OnBeforeBrowse += new GShareBrowser.BeforeBrowseDelegate(StartSharedBalls );
            this.View.ShareBrowser.OnAfterBrowse += new GShareBrowser.AfterBrowseDelegate(EndSharedBalls);
		}
        /// <summary>
        /// Designer-style creation of every child control and menu element with its text, shortcut,
        /// picture and click handler; the resulting layout is menu bar 0-22, user panel 22-118,
        /// tree 118-498, horizontal splitter 498-502 and activity list 502-600 on the left, with
        /// the view from x 229.
        /// </summary>
        private void InitializeComponent()
        {
            this.tree = new GTree();
            this.fileMenu = new System.Windows.Forms.ContextMenu();
            this.viewMenu = new System.Windows.Forms.ContextMenu();
            this.mainMenu = new ClientMenu();
            this.uc = new MainUser();
            this.toolsMenu = new System.Windows.Forms.ContextMenu();
            this.helpMenu = new System.Windows.Forms.ContextMenu();
            this.exitElement = new GUIElement();
            this.IMAvailabilityElement = new GUIElement();
            this.signInElement = new GUIElement();
            this.signOffElement = new GUIElement();
            this.gettingStartedElement = new GUIElement();
            this.supportElement = new GUIElement();
            this.optionsElement = new GUIElement();
            this.forumsElement = new GUIElement();
            this.newAccountElement = new GUIElement();
            this.aboutElement = new GUIElement();
            this.visitElement = new GUIElement();
            this.showDiagnosticsElement = new GUIElement();
            this.importContactsElement = new GUIElement();
            this.feedbackElement = new GUIElement();
            this.checkUpdatesElement = new GUIElement();
            this.debugElement = new GUIElement();
            this.newGroupElement = new GUIElement();
            this.createJalvetraGroupElement = new GUIElement();
            this.pasteInviteElement = new GUIElement();
            this.pasteEmailElement = new GUIElement();
            this.editProfileElement = new GUIElement();
            this.newInviteElement = new GUIElement();
            this.showMediaPlayerElement = new GUIElement();
            this.newGroovieElement = new GUIElement();
            this.sharePublicElement = new GUIElement();
            this.sharePrivateElement = new GUIElement();
            this.vSplitter = new VSplitter();
            this.mainview = new GView();
            this.activityList = new Grouper.CustomControls.ActivityList();
            this.hsplit = new Grouper.CustomControls.HSplitter();
            this.browseTestElement = new GUIElement();
            this.homeElement = new GUIElement();
            this.myPublicSharesElement = new GUIElement();
            this.browsePublicMediaElement = new GUIElement();
            this.browseUserProfilesElement = new GUIElement();
            this.findGroupsToJoinElement = new GUIElement();
            this.groupsElement = new GUIElement();
            this.myMembersElement = new GUIElement();
            this.incomingFilesElement = new GUIElement();
            this.outgoingFilesElement = new GUIElement();
            this.myDownloadsElement = new GUIElement();
            this.myGrooviesElement = new GUIElement();
            this.myProfileElement = new GUIElement();
            this.incomingInvitesElement = new GUIElement();
            this.showActivitiesElement = new GUIElement();
            this.shareAdobeAlbumElement = new GUIElement();
            this.vpElement = new GUIElement();
            this.scriptElement = new GUIElement();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.AllowDrop = true;
            this.tree.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left);
            this.tree.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.tree.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tree.Indent = 12;
            this.tree.ItemHeight = 23;
            this.tree.Location = new System.Drawing.Point(0, 118);
            this.tree.Name = "tree";
            this.tree.SectionHighlight = true;
            this.tree.Size = new System.Drawing.Size(225, 380);
            this.tree.TabIndex = 0;
            this.tree.OnSelectionChanged += new Grouper.CustomControls.GTree.SelectionDelegate(this.OnNodeSelectionChanged);
            this.tree.OnActivate += new Grouper.CustomControls.GTree.ActivationDelegate(this.OnNodeActivated);
            // 
            // mainMenu
            // 
            this.mainMenu.BackColor = System.Drawing.Color.White;
            this.mainMenu.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(225, 22);
            this.mainMenu.TabIndex = 3;
            // 
            // uc
            // 
            this.uc.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.uc.Font = new System.Drawing.Font("Arial", 10.66F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.uc.Location = new System.Drawing.Point(0, 22);
            this.uc.Name = "uc";
            this.uc.Size = new System.Drawing.Size(225, 96);
            this.uc.TabIndex = 4;
            this.uc.Text = "";
            // 
            // exitElement
            // 
            this.exitElement.Description = null;
            this.exitElement.DrawOnlyTextRegionIcon = false;
            this.exitElement.ImageBorder = 0;
            this.exitElement.Region = null;
            this.exitElement.RollOver = false;
            this.exitElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.exitElement.Tag = null;
            this.exitElement.Text = "E&xit Grouper";
            this.exitElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.exitElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnExitGrouper);
            // 
            // IMAvailabilityElement
            // 
            this.IMAvailabilityElement.Description = null;
            this.IMAvailabilityElement.DrawOnlyTextRegionIcon = false;
            this.IMAvailabilityElement.ImageBorder = 0;
            this.IMAvailabilityElement.Region = null;
            this.IMAvailabilityElement.RollOver = false;
            this.IMAvailabilityElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.IMAvailabilityElement.Tag = null;
            this.IMAvailabilityElement.Text = "Set IM Availability...";
            this.IMAvailabilityElement.TextRegionSize = new System.Drawing.Size(0, 0);
            // 
            // signInElement
            // 
            this.signInElement.Description = null;
            this.signInElement.DrawOnlyTextRegionIcon = false;
            this.signInElement.ImageBorder = 0;
            this.signInElement.Region = null;
            this.signInElement.RollOver = false;
            this.signInElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.signInElement.Tag = null;
            this.signInElement.Text = "Sign in as Another User...";
            this.signInElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.signInElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnSignInElementClicked);
            // 
            // signOffElement
            // 
            this.signOffElement.Description = null;
            this.signOffElement.DrawOnlyTextRegionIcon = false;
            this.signOffElement.ImageBorder = 0;
            this.signOffElement.Region = null;
            this.signOffElement.RollOver = false;
            this.signOffElement.Shortcut = System.Windows.Forms.Shortcut.CtrlF4;
            this.signOffElement.Tag = null;
            this.signOffElement.Text = "Sign &Off";
            this.signOffElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.signOffElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnSignOffElementClicked);
            // 
            // gettingStartedElement
            // 
            this.gettingStartedElement.Description = null;
            this.gettingStartedElement.DrawOnlyTextRegionIcon = false;
            this.gettingStartedElement.ImageBorder = 0;
            this.gettingStartedElement.Region = null;
            this.gettingStartedElement.RollOver = false;
            this.gettingStartedElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.gettingStartedElement.Tag = null;
            this.gettingStartedElement.Text = "Getting Started";
            this.gettingStartedElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.gettingStartedElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.gettingStartedElement_ElementClicked);
            // 
            // supportElement
            // 
            this.supportElement.Description = null;
            this.supportElement.DrawOnlyTextRegionIcon = false;
            this.supportElement.ImageBorder = 0;
            this.supportElement.Region = null;
            this.supportElement.RollOver = false;
            this.supportElement.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.supportElement.Tag = null;
            this.supportElement.Text = "Grouper Support";
            this.supportElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.supportElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.supportElement_ElementClicked);
            // 
            // optionsElement
            // 
            this.optionsElement.Description = null;
            this.optionsElement.DrawOnlyTextRegionIcon = false;
            this.optionsElement.ImageBorder = 0;
            this.optionsElement.Region = null;
            this.optionsElement.RollOver = false;
            this.optionsElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.optionsElement.Tag = null;
            this.optionsElement.Text = "Options...";
            this.optionsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.optionsElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnOptionsElementClicked);
            // 
            // forumsElement
            // 
            this.forumsElement.Description = null;
            this.forumsElement.DrawOnlyTextRegionIcon = false;
            this.forumsElement.ImageBorder = 0;
            this.forumsElement.Region = null;
            this.forumsElement.RollOver = false;
            this.forumsElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.forumsElement.Tag = null;
            this.forumsElement.Text = "Forums";
            this.forumsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.forumsElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.forumsElement_ElementClicked);
            // 
            // newAccountElement
            // 
            this.newAccountElement.Description = null;
            this.newAccountElement.DrawOnlyTextRegionIcon = false;
            this.newAccountElement.ImageBorder = 0;
            this.newAccountElement.Region = null;
            this.newAccountElement.RollOver = false;
            this.newAccountElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.newAccountElement.Tag = null;
            this.newAccountElement.Text = "New Account...";
            this.newAccountElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.newAccountElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnNewAccountClicked);
            // 
            // aboutElement
            // 
            this.aboutElement.Description = null;
            this.aboutElement.DrawOnlyTextRegionIcon = false;
            this.aboutElement.ImageBorder = 0;
            this.aboutElement.MenuItemPictureID = "MenuBtnAbout.png";
            this.aboutElement.Region = null;
            this.aboutElement.RollOver = false;
            this.aboutElement.Shortcut = System.Windows.Forms.Shortcut.AltF9;
            this.aboutElement.Tag = null;
            this.aboutElement.Text = "About Grouper";
            this.aboutElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.aboutElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnAboutElementClicked);
            // 
            // visitElement
            // 
            this.visitElement.Description = "Visit the Grouper home page";
            this.visitElement.DrawOnlyTextRegionIcon = false;
            this.visitElement.ImageBorder = 0;
            this.visitElement.Region = null;
            this.visitElement.RollOver = false;
            this.visitElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.visitElement.Tag = null;
            this.visitElement.Text = "Visit sharesite.example";
            this.visitElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.visitElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.visitElement_ElementClicked);
            // 
            // showDiagnosticsElement
            // 
            this.showDiagnosticsElement.Description = null;
            this.showDiagnosticsElement.DrawOnlyTextRegionIcon = false;
            this.showDiagnosticsElement.ImageBorder = 0;
            this.showDiagnosticsElement.Region = null;
            this.showDiagnosticsElement.RollOver = false;
            this.showDiagnosticsElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.showDiagnosticsElement.Tag = null;
            this.showDiagnosticsElement.Text = "&Show Diagnostics...";
            this.showDiagnosticsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.showDiagnosticsElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.showDiagnosticsElement_ElementClicked);
            // 
            // importContactsElement
            // 
            this.importContactsElement.Description = null;
            this.importContactsElement.DrawOnlyTextRegionIcon = false;
            this.importContactsElement.ImageBorder = 0;
            this.importContactsElement.Region = null;
            this.importContactsElement.RollOver = false;
            this.importContactsElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.importContactsElement.Tag = null;
            this.importContactsElement.Text = "I&mport Contacts...";
            this.importContactsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.importContactsElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.importContactsElement_ElementClicked);
            // 
            // feedbackElement
            // 
            this.feedbackElement.Description = null;
            this.feedbackElement.DrawOnlyTextRegionIcon = false;
            this.feedbackElement.ImageBorder = 0;
            this.feedbackElement.Region = null;
            this.feedbackElement.RollOver = false;
            this.feedbackElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.feedbackElement.Tag = null;
            this.feedbackElement.Text = "&Feedback";
            this.feedbackElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.feedbackElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.feedbackElement_ElementClicked);
            // 
            // checkUpdatesElement
            // 
            this.checkUpdatesElement.Description = null;
            this.checkUpdatesElement.DrawOnlyTextRegionIcon = false;
            this.checkUpdatesElement.ImageBorder = 0;
            this.checkUpdatesElement.MenuItemPictureID = "MenuBtnUpdates.png";
            this.checkUpdatesElement.Region = null;
            this.checkUpdatesElement.RollOver = false;
            this.checkUpdatesElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.checkUpdatesElement.Tag = null;
            this.checkUpdatesElement.Text = "&Check for Updates...";
            this.checkUpdatesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.checkUpdatesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.updateElement_ElementClicked);
            // 
            // debugElement
            // 
            this.debugElement.Description = null;
            this.debugElement.DrawOnlyTextRegionIcon = false;
            this.debugElement.ImageBorder = 0;
            this.debugElement.Region = null;
            this.debugElement.RollOver = false;
            this.debugElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.debugElement.Tag = null;
            this.debugElement.Text = "&Debug Console...";
            this.debugElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.debugElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.debugElement_ElementClicked);
            // 
            // newGroupElement
            // 
            this.newGroupElement.Description = null;
            this.newGroupElement.DrawOnlyTextRegionIcon = false;
            this.newGroupElement.ImageBorder = 0;
            this.newGroupElement.MenuItemPictureID = "MenuBtnCreate.png";
            this.newGroupElement.Region = null;
            this.newGroupElement.RollOver = false;
            this.newGroupElement.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.newGroupElement.Tag = null;
            this.newGroupElement.Text = "&New Group...";
            this.newGroupElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.newGroupElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnCreateGroup);
            // 
            // createJalvetraGroupElement
            // 
            this.createJalvetraGroupElement.Description = null;
            this.createJalvetraGroupElement.DrawOnlyTextRegionIcon = false;
            this.createJalvetraGroupElement.ImageBorder = 0;
            this.createJalvetraGroupElement.Region = null;
            this.createJalvetraGroupElement.RollOver = false;
            this.createJalvetraGroupElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftF;
            this.createJalvetraGroupElement.Tag = null;
            this.createJalvetraGroupElement.Text = "Create &First Degree Friends Group...";
            this.createJalvetraGroupElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.createJalvetraGroupElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnCreateFirstDegreeGroup);
            // 
            // pasteInviteElement
            // 
            this.pasteInviteElement.Description = null;
            this.pasteInviteElement.DrawOnlyTextRegionIcon = false;
            this.pasteInviteElement.ImageBorder = 0;
            this.pasteInviteElement.Region = null;
            this.pasteInviteElement.RollOver = false;
            this.pasteInviteElement.Shortcut = Shortcut.None;
            this.pasteInviteElement.Tag = null;
            this.pasteInviteElement.Text = "&Paste Invite Code...";
            this.pasteInviteElement.TextRegionSize = new Size(0, 0);
            this.pasteInviteElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.pasteInviteClicked);
            // 
            // pasteEmailElement
            // 
            this.pasteEmailElement.Description = null;
            this.pasteEmailElement.DrawOnlyTextRegionIcon = false;
            this.pasteEmailElement.ImageBorder = 0;
            this.pasteEmailElement.MenuItemPictureID = "MenuBtnEmailCode.png";
            this.pasteEmailElement.Region = null;
            this.pasteEmailElement.RollOver = false;
            this.pasteEmailElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.pasteEmailElement.Tag = null;
            this.pasteEmailElement.Text = "Paste Email &Verification Code...";
            this.pasteEmailElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.pasteEmailElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnPasteEmailCodeClicked);
            // 
            // editProfileElement
            // 
            this.editProfileElement.Description = null;
            this.editProfileElement.DrawOnlyTextRegionIcon = false;
            this.editProfileElement.ImageBorder = 0;
            this.editProfileElement.MenuItemPictureID = "MenuBtnProfile.png";
            this.editProfileElement.Region = null;
            this.editProfileElement.RollOver = false;
            this.editProfileElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.editProfileElement.Tag = null;
            this.editProfileElement.Text = "&Edit my Profile...";
            this.editProfileElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.editProfileElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.profileElement_ElementClicked);
            // 
            // newInviteElement
            // 
            this.newInviteElement.Description = null;
            this.newInviteElement.DrawOnlyTextRegionIcon = false;
            this.newInviteElement.ImageBorder = 0;
            this.newInviteElement.MenuItemPictureID = "MenuBtnCheckInvite.png";
            this.newInviteElement.Region = null;
            this.newInviteElement.RollOver = false;
            this.newInviteElement.Shortcut = System.Windows.Forms.Shortcut.CtrlI;
            this.newInviteElement.Tag = null;
            this.newInviteElement.Text = "New &Invitation...";
            this.newInviteElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.newInviteElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnInvite);
            // 
            // showMediaPlayerElement
            // 
            this.showMediaPlayerElement.Description = null;
            this.showMediaPlayerElement.DrawOnlyTextRegionIcon = false;
            this.showMediaPlayerElement.ImageBorder = 0;
            this.showMediaPlayerElement.Region = null;
            this.showMediaPlayerElement.RollOver = false;
            this.showMediaPlayerElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftP;
            this.showMediaPlayerElement.Tag = null;
            this.showMediaPlayerElement.Text = "Grouper Music Player";
            this.showMediaPlayerElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.showMediaPlayerElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnShowMediaPlayerClicked);
            // 
            // newGroovieElement
            // 
            this.newGroovieElement.Description = null;
            this.newGroovieElement.DrawOnlyTextRegionIcon = false;
            this.newGroovieElement.ImageBorder = 0;
            this.newGroovieElement.MenuItemPictureID = "MenuBtnGroovie.png";
            this.newGroovieElement.Region = null;
            this.newGroovieElement.RollOver = false;
            this.newGroovieElement.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
            this.newGroovieElement.Tag = null;
            this.newGroovieElement.Text = "New &Groovie...";
            this.newGroovieElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.newGroovieElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnGroovieMakerClicked);
            // 
            // sharePublicElement
            // 
            this.sharePublicElement.Description = null;
            this.sharePublicElement.DrawOnlyTextRegionIcon = false;
            this.sharePublicElement.ImageBorder = 0;
            this.sharePublicElement.MenuItemPictureID = "MenuSharePublic.png";
            this.sharePublicElement.Region = null;
            this.sharePublicElement.RollOver = false;
            this.sharePublicElement.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.sharePublicElement.Tag = null;
            this.sharePublicElement.Text = "Share &Publicly...";
            this.sharePublicElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.sharePublicElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnPublicShareClicked);
            // 
            // sharePrivateElement
            // 
            this.sharePrivateElement.Description = null;
            this.sharePrivateElement.DrawOnlyTextRegionIcon = false;
            this.sharePrivateElement.ImageBorder = 0;
            this.sharePrivateElement.MenuItemPictureID = "MenuSharePrivate.png";
            this.sharePrivateElement.Region = null;
            this.sharePrivateElement.RollOver = false;
            this.sharePrivateElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
            this.sharePrivateElement.Tag = null;
            this.sharePrivateElement.Text = "Share Privately...";
            this.sharePrivateElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.sharePrivateElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnPrivateShareClicked);
            // 
            // vSplitter
            // 
            this.vSplitter.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left);
            this.vSplitter.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.vSplitter.Cursor = System.Windows.Forms.Cursors.VSplit;
            this.vSplitter.DragEvents = true;
            this.vSplitter.Location = new System.Drawing.Point(225, 0);
            this.vSplitter.Name = "vSplitter";
            this.vSplitter.Size = new System.Drawing.Size(4, 600);
            this.vSplitter.Skin = "vsplit.xml";
            this.vSplitter.Split = 225;
            this.vSplitter.TabIndex = 6;
            this.vSplitter.Text = "";
            this.vSplitter.Xmax = 2000;
            this.vSplitter.Xmin = 0;
            this.vSplitter.OnVSplitMove += new Grouper.CustomControls.VSplitter.OnVSplitMoved(this.OnVSplitMoved);
            // 
            // mainview
            // 
            this.mainview.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.mainview.Location = new System.Drawing.Point(229, 0);
            this.mainview.Name = "mainview";
            this.mainview.ShowBalls = true;
            this.mainview.Size = new System.Drawing.Size(696, 600);
            this.mainview.TabIndex = 7;
            this.mainview.TabsVisible = false;
            this.mainview.Text = "";
            // 
            // activityList
            // 
            this.activityList.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.activityList.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.activityList.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.activityList.Location = new System.Drawing.Point(0, 502);
            this.activityList.Name = "activityList";
            this.activityList.Size = new System.Drawing.Size(225, 98);
            this.activityList.TabIndex = 8;
            this.activityList.Text = "";
            this.activityList.OnActivityDetails += new Grouper.CustomControls.ActivityList.OnActivityDetailsDelegate(this.OnShowActivityDetails);
            // 
            // hsplit
            // 
            this.hsplit.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.hsplit.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.hsplit.DragEvents = true;
            this.hsplit.Location = new System.Drawing.Point(0, 498);
            this.hsplit.Name = "hsplit";
            this.hsplit.Size = new System.Drawing.Size(225, 4);
            this.hsplit.Skin = "hsplit.xml";
            this.hsplit.Split = 498;
            this.hsplit.TabIndex = 9;
            this.hsplit.Text = "";
            this.hsplit.Ymax = 2000;
            this.hsplit.Ymin = 0;
            this.hsplit.OnHSplitMove += new Grouper.CustomControls.HSplitter.OnHSplitMoved(this.OnHSplitMoved);
            // 
            // browseTestElement
            // 
            this.browseTestElement.Description = null;
            this.browseTestElement.DrawOnlyTextRegionIcon = false;
            this.browseTestElement.ImageBorder = 0;
            this.browseTestElement.Region = null;
            this.browseTestElement.RollOver = false;
            this.browseTestElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.browseTestElement.Tag = null;
            this.browseTestElement.Text = "Browse Test";
            this.browseTestElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.browseTestElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnBrowseTest);
            // 
            // homeElement
            // 
            this.homeElement.Description = null;
            this.homeElement.DrawOnlyTextRegionIcon = false;
            this.homeElement.ImageBorder = 0;
            this.homeElement.MenuItemPictureID = "MenuBtnHome.png";
            this.homeElement.Region = null;
            this.homeElement.RollOver = false;
            this.homeElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.homeElement.Tag = null;
            this.homeElement.Text = "Home";
            this.homeElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.homeElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.homeElement_ElementClicked);
            // 
            // myPublicSharesElement
            // 
            this.myPublicSharesElement.Description = null;
            this.myPublicSharesElement.DrawOnlyTextRegionIcon = false;
            this.myPublicSharesElement.ImageBorder = 0;
            this.myPublicSharesElement.MenuItemPictureID = "MenuSharePublic.png";
            this.myPublicSharesElement.Region = null;
            this.myPublicSharesElement.RollOver = false;
            this.myPublicSharesElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.myPublicSharesElement.Tag = null;
            this.myPublicSharesElement.Text = "My Public Shares";
            this.myPublicSharesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.myPublicSharesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.myPublicSharesElement_ElementClicked);
            // 
            // browsePublicMediaElement
            // 
            this.browsePublicMediaElement.Description = null;
            this.browsePublicMediaElement.DrawOnlyTextRegionIcon = false;
            this.browsePublicMediaElement.ImageBorder = 0;
            this.browsePublicMediaElement.MenuItemPictureID = "MenuBtnPublicMedia.png";
            this.browsePublicMediaElement.Region = null;
            this.browsePublicMediaElement.RollOver = false;
            this.browsePublicMediaElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.browsePublicMediaElement.Tag = null;
            this.browsePublicMediaElement.Text = "Browse Public Media";
            this.browsePublicMediaElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.browsePublicMediaElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.browsePublicMediaElement_ElementClicked);
            // 
            // browseUserProfilesElement
            // 
            this.browseUserProfilesElement.Description = null;
            this.browseUserProfilesElement.DrawOnlyTextRegionIcon = false;
            this.browseUserProfilesElement.ImageBorder = 0;
            this.browseUserProfilesElement.MenuItemPictureID = "MenuBtnProfile.png";
            this.browseUserProfilesElement.Region = null;
            this.browseUserProfilesElement.RollOver = false;
            this.browseUserProfilesElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.browseUserProfilesElement.Tag = null;
            this.browseUserProfilesElement.Text = "Browse User Profiles";
            this.browseUserProfilesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.browseUserProfilesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.browseUserProfilesElement_ElementClicked);
            // 
            // findGroupsToJoinElement
            // 
            this.findGroupsToJoinElement.Description = null;
            this.findGroupsToJoinElement.DrawOnlyTextRegionIcon = false;
            this.findGroupsToJoinElement.ImageBorder = 0;
            this.findGroupsToJoinElement.MenuItemPictureID = "MenuBtnFindGroups.png";
            this.findGroupsToJoinElement.Region = null;
            this.findGroupsToJoinElement.RollOver = false;
            this.findGroupsToJoinElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.findGroupsToJoinElement.Tag = null;
            this.findGroupsToJoinElement.Text = "Find Groups to Join";
            this.findGroupsToJoinElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.findGroupsToJoinElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.findGroupsToJoinElement_ElementClicked);
            // 
            // groupsElement
            // 
            this.groupsElement.Description = null;
            this.groupsElement.DrawOnlyTextRegionIcon = false;
            this.groupsElement.ImageBorder = 0;
            this.groupsElement.Region = null;
            this.groupsElement.RollOver = false;
            this.groupsElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.groupsElement.Tag = null;
            this.groupsElement.Text = "Groups";
            this.groupsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.groupsElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.groupsElement_ElementClicked);
            // 
            // myMembersElement
            // 
            this.myMembersElement.Description = null;
            this.myMembersElement.DrawOnlyTextRegionIcon = false;
            this.myMembersElement.ImageBorder = 0;
            this.myMembersElement.Region = null;
            this.myMembersElement.RollOver = false;
            this.myMembersElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftM;
            this.myMembersElement.Tag = null;
            this.myMembersElement.Text = "My Members";
            this.myMembersElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.myMembersElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.myMembersElement_ElementClicked);
            // 
            // incomingFilesElement
            // 
            this.incomingFilesElement.Description = null;
            this.incomingFilesElement.DrawOnlyTextRegionIcon = false;
            this.incomingFilesElement.ImageBorder = 0;
            this.incomingFilesElement.MenuItemPictureID = "MenuBtnIncoming.png";
            this.incomingFilesElement.Region = null;
            this.incomingFilesElement.RollOver = false;
            this.incomingFilesElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftI;
            this.incomingFilesElement.Tag = null;
            this.incomingFilesElement.Text = "Incoming Files";
            this.incomingFilesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.incomingFilesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.incomingFilesElement_ElementClicked);
            // 
            // outgoingFilesElement
            // 
            this.outgoingFilesElement.Description = null;
            this.outgoingFilesElement.DrawOnlyTextRegionIcon = false;
            this.outgoingFilesElement.ImageBorder = 0;
            this.outgoingFilesElement.MenuItemPictureID = "MenuBtnOutgoing.png";
            this.outgoingFilesElement.Region = null;
            this.outgoingFilesElement.RollOver = false;
            this.outgoingFilesElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftO;
            this.outgoingFilesElement.Tag = null;
            this.outgoingFilesElement.Text = "Outgoing Files";
            this.outgoingFilesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.outgoingFilesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.outgoingFilesElement_ElementClicked);
            // 
            // myDownloadsElement
            // 
            this.myDownloadsElement.Description = null;
            this.myDownloadsElement.DrawOnlyTextRegionIcon = false;
            this.myDownloadsElement.ImageBorder = 0;
            this.myDownloadsElement.MenuItemPictureID = "MenuBtnDownload.png";
            this.myDownloadsElement.Region = null;
            this.myDownloadsElement.RollOver = false;
            this.myDownloadsElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftD;
            this.myDownloadsElement.Tag = null;
            this.myDownloadsElement.Text = "My Downloads";
            this.myDownloadsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.myDownloadsElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.myDownloadsElement_ElementClicked);
            // 
            // myGrooviesElement
            // 
            this.myGrooviesElement.Description = null;
            this.myGrooviesElement.DrawOnlyTextRegionIcon = false;
            this.myGrooviesElement.ImageBorder = 0;
            this.myGrooviesElement.MenuItemPictureID = "MenuBtnGroovie.png";
            this.myGrooviesElement.Region = null;
            this.myGrooviesElement.RollOver = false;
            this.myGrooviesElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftG;
            this.myGrooviesElement.Tag = null;
            this.myGrooviesElement.Text = "My Groovies";
            this.myGrooviesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.myGrooviesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.myGrooviesElement_ElementClicked);
            // 
            // myProfileElement
            // 
            this.myProfileElement.Description = null;
            this.myProfileElement.DrawOnlyTextRegionIcon = false;
            this.myProfileElement.ImageBorder = 0;
            this.myProfileElement.Region = null;
            this.myProfileElement.RollOver = false;
            this.myProfileElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.myProfileElement.Tag = null;
            this.myProfileElement.Text = "My Profile";
            this.myProfileElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.myProfileElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.myProfileElement_ElementClicked);
            // 
            // incomingInvitesElement
            // 
            this.incomingInvitesElement.Description = null;
            this.incomingInvitesElement.DrawOnlyTextRegionIcon = false;
            this.incomingInvitesElement.ImageBorder = 0;
            this.incomingInvitesElement.MenuItemPictureID = "MenuBtnIncomingInvites.png";
            this.incomingInvitesElement.Region = null;
            this.incomingInvitesElement.RollOver = false;
            this.incomingInvitesElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.incomingInvitesElement.Tag = null;
            this.incomingInvitesElement.Text = "Incoming Invitations";
            this.incomingInvitesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.incomingInvitesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnCheckInvites);
            // 
            // showActivitiesElement
            // 
            this.showActivitiesElement.Description = null;
            this.showActivitiesElement.DrawOnlyTextRegionIcon = false;
            this.showActivitiesElement.ImageBorder = 0;
            this.showActivitiesElement.Region = null;
            this.showActivitiesElement.RollOver = false;
            this.showActivitiesElement.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftA;
            this.showActivitiesElement.Tag = null;
            this.showActivitiesElement.Text = "Activities Window";
            this.showActivitiesElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.showActivitiesElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.showActivitiesElement_ElementClicked);
            // 
            // shareAdobeAlbumElement
            // 
            this.shareAdobeAlbumElement.Description = null;
            this.shareAdobeAlbumElement.DrawOnlyTextRegionIcon = false;
            this.shareAdobeAlbumElement.ImageBorder = 0;
            this.shareAdobeAlbumElement.Region = null;
            this.shareAdobeAlbumElement.RollOver = false;
            this.shareAdobeAlbumElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.shareAdobeAlbumElement.Tag = null;
            this.shareAdobeAlbumElement.Text = "Share Adobe Photoshop Album";
            this.shareAdobeAlbumElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.shareAdobeAlbumElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnShareAdobeClicked);
            // 
            // vpElement
            // 
            this.vpElement.Description = null;
            this.vpElement.DrawOnlyTextRegionIcon = false;
            this.vpElement.ImageBorder = 0;
            this.vpElement.Region = null;
            this.vpElement.RollOver = false;
            this.vpElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.vpElement.Tag = null;
            this.vpElement.Text = "Video Processing Test";
            this.vpElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.vpElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnVPTest);
            // 
            // scriptElement
            // 
            this.scriptElement.Description = null;
            this.scriptElement.DrawOnlyTextRegionIcon = false;
            this.scriptElement.ImageBorder = 0;
            this.scriptElement.Region = null;
            this.scriptElement.RollOver = false;
            this.scriptElement.Shortcut = System.Windows.Forms.Shortcut.None;
            this.scriptElement.Tag = null;
            this.scriptElement.Text = "Show Script Console";
            this.scriptElement.TextRegionSize = new System.Drawing.Size(0, 0);
            this.scriptElement.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(this.OnScriptElementClicked);
            // 
            // GMain
            // 
            this.BackColor = System.Drawing.Color.Gold;
            this.Controls.Add(this.hsplit);
            this.Controls.Add(this.activityList);
            this.Controls.Add(this.vSplitter);
            this.Controls.Add(this.mainview);
            this.Controls.Add(this.uc);
            this.Controls.Add(this.mainMenu);
            this.Controls.Add(this.tree);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.Name = "GMain";
            this.Size = new System.Drawing.Size(945, 600);
            this.ResumeLayout(false);

        }

		#region nodes
		/// <summary>
		/// While false, closing the frame is cancelled and the window only hidden (see
		/// Form_Closing); setting PermitClose lets a real close go through.
		/// </summary>
		protected bool permitClose = false;
		public bool PermitClose 
		{
			get
			{
				return this.permitClose;
			}
			set
			{
				this.permitClose = value;
			}
		}

		/// <summary>
		/// Tree nodes made by SetUser for the signed-in user; the browse and menu methods below
		/// reach their targets through these fields.
		/// </summary>
		protected MyHomeNode mhn;
        protected JalvetraNode fn;
		protected PublicSharesProxyNode psn;
		protected GroupsProxyNode gpn;
		protected MembersProxyNode mepn;
		protected MyGrouperFilesProxyNode tpn;
		/// <summary>
		/// Result slots for the NodeWalker callbacks FindGroupMemberTraversal and
		/// FindGroupTraversal; callers clear them before a walk and read them afterwards.
		/// </summary>
		protected MemberNode findGroupMember;
		protected GroupNode findGroup;
		protected ProfileImageProvider pilp;
		protected ResourceImageProvider rip;
		protected SysImageListProvider silp;
		
		/// <summary>
		/// Maps a folder's shell path to its DirectoryNode; null until InitializeMyMedia runs for a
		/// user with settings, and its keys are what UpdatePersistedMediaFolders saves.
		/// </summary>
		protected Hashtable mediaFolders;
		
		/// <summary>
		/// Indexes of the profile, resource and system-image providers in tree.ImageProviders, set
		/// in the constructor.
		/// </summary>
		protected int kPILP;
		protected int kRIP;
		protected int kSILP;

        public ActivityList ActivityList 
        {
            get
            {
                return this.activityList;
            }
        }

        public ClientMenu ClientMenu
        {
            get
            {
                return this.clientMenu;
            }
            set
            {
                this.clientMenu = value;
            }
        }
		#endregion 
		
        #region context menu stuff

        /// <summary>
        /// Lets the user pick one video, shares it publicly and then makes the resulting share the
        /// signature video.
        /// </summary>
        public void ChooseSignatureVideo()
        {
            this.ShowMyPublicShares();

            // The public-shares node is shown first so that the picker runs in the browser whose
            // CurrentFolder is searched below.
            ArrayList files = this.View.MyPublicSharesBrowser.RunSignatureVideoPicker();
            // Only a picker result of exactly one file is acted on; null or several files leave
            // everything unchanged.
            if (files != null && files.Count == 1)
            {
                this.ShareFilesPublicCommand(files);

                // The new share is found by matching its local path to the chosen file; the first
                // video whose path matches is used.
                foreach (SharedFile sf in this.View.MyPublicSharesBrowser.CurrentFolder.Children)
                {
                    SharedVideoFile video = sf as SharedVideoFile;
                    if (video != null && sf.LocalPath == files[0] as string)
                    {
                        this.SetSignatureVideo(video);
                        break;
                    }
                }
            }
        }

        public void SetSignatureVideo(SharedVideoFile video)
        {
            // Without a public membership there is nowhere to store the choice, so the call does
            // nothing.
            PublicMembership pm = App.AppInstance.CurrentUserSetting.PublicMembership;
            if (pm == null) return;

            pm.SetSignatureVideo(video);
        }

        public void BrowseDownloads()
        {
            if (this.tree == null || this.tpn == null) return;
            // Selecting only when a different node is selected avoids re-running the downloads
            // node's action and adding another history entry.
            if (this.tree.SelectedNode != this.tpn.DownloadProxy)
                this.tree.SelectNode(this.tpn.DownloadProxy, true);
        }

        /// <summary>
        /// Selects the downloads node first so the download panel is on screen before the given IDs
        /// are selected in it.
        /// </summary>
        public void BrowseDownloads(ICollection rgDownloadIDs)
        {
            this.BrowseDownloads();
            this.View.DownloadPanel.SelectFiles(rgDownloadIDs);
        }

        public void BrowseUploads()
		{
			this.tree.SelectNode(this.tpn.UploadProxy,true);			
		}

		/// <summary>
		/// Brings the share browser's tab to the front (the share panel and its browser call it
		/// before they browse).
		/// </summary>
		public void ShowBrowser()
		{
			this.View.Select(this.View.ShareTab, false);
		}

		/// <summary>
		/// Opens a Live365 station's page in the HTML tab.
		/// </summary>
		public void BrowseToLive365(string url)
		{
			this.View.HtmlView.Navigate(url);
			this.View.Select(this.View.HtmlTab, false);
		}

		public void BrowseMyGroovies()
		{
            if (this.tpn.MyGrooviesProxy != null)
                this.tree.SelectNode(this.tpn.MyGrooviesProxy,true);			
		}

		public void BrowseCompletedDownloads()
		{
			this.BrowseCompletedDownloads(null);
		}
		/// <summary>
		/// With a file, the local browser then moves to the folder containing it, so the finished
		/// file is listed.
		/// </summary>
		public void BrowseCompletedDownloads(String file)
		{
			if(this.tpn.MyDownloadsProxy != null)
			{
				this.tree.SelectNode(this.tpn.MyDownloadsProxy,true);					

				if (file != null)
					this.View.LocalBrowser.BrowseTo(Path.GetDirectoryName(file));
			}
		}

		/// <summary>
		/// Runs a search on the tree node of the given group (when the user is null) or of the
		/// given user (when the group is null); when both are given neither branch runs.
		/// </summary>
		public void Search(User u,Group g,ISearchQuery q)
		{
			if (u == null && g == null) return; // this should never happen

			if (u == null) // group search
				this.gpn.FindGroupNode(g).Search(q);

			if (g == null) // member search
				this.mepn.FindUser(u).Search(q);
		}

		/// <summary>
		/// The profile node displays whatever UserID it holds, so the ID is set before the node is
		/// selected.
		/// </summary>
		public void ShowUserWebProfile(User u)
		{
			this.psn.UserNode.UserID = u.ID;
			this.tree.SelectNode(this.psn.UserNode,true);
		}

		public void ShowGroupWebProfile(Group g)
		{
			this.ShowGroupProfile(g.ID);
		}

		/// <summary>
		/// UserID is reset to Invalid so the node shows the given URL instead of the last profile
		/// viewed.
		/// </summary>
		public void BrowseUserProfiles(string s)
		{
			this.psn.UserNode.UserID = UserID.Invalid;			
            this.psn.UserNode.URL = s;
			this.tree.SelectNode(this.psn.UserNode,true);			
		}

		public void ShowGroupProfile(GroupID idGroup)
		{
			this.psn.GroupNode.GroupID = idGroup;
			this.tree.SelectNode(this.psn.GroupNode,true);			
		}

		public void BrowseGroups()
		{
			this.psn.GroupNode.GroupID = GroupID.Invalid;
			this.psn.GroupNode.URL = null;
			this.tree.SelectNode(this.psn.GroupNode,true);			
		}

        /// <summary>
        /// The request page is addressed relative to the group node, with the group ID as its id
        /// query value.
        /// </summary>
        public void RequestGroupInvite(GroupID idGroup)
        {
            this.psn.GroupNode.URL = "Request_Invite/?id=" + idGroup.ToString();
            this.tree.SelectNode(this.psn.GroupNode,true);
        }

        /// <summary>
        /// Shows the user's public media through a search page whose query is the user's ID, e.g.
        /// user 42 gives search.aspx?s=0&amp;q=42&amp;c=1.
        /// </summary>
        public void ShowUserMedia(UserID uid)
		{
			this.psn.MediaNode.URL = "search.aspx?s=0&q=" + uid.ToString() + "&c=1";
			this.tree.SelectNode(this.psn.MediaNode,true);			
		}

        public void SearchPublicMedia(string searchTerm)
        {
            // Blank or whitespace-only terms are ignored; any other term is used as typed, without
            // trimming.
            if (searchTerm == null || searchTerm.Trim().Length <= 0) return;

            // The term is HTML-encoded and then URL-escaped, so "a&b" becomes "a&amp;b" and then
            // "a%26amp%3Bb" in the query.
            string path = BriraRex.Core.App.AppInstance.PublicSiteURL
                    + "search.aspx?s=7&q=" + Uri.EscapeDataString(HttpUtility.HtmlEncode(searchTerm)) + "&c=1";

            // Selecting without the node action keeps the node from loading its own page over the
            // search URL navigated to next.
            this.tree.SelectNode(this.psn.MediaNode, false);
            this.View.HtmlView.Navigate(path);
            this.View.ShowView(this.psn.MediaNode);
           
        }

        public void SearchListedUsers(string searchTerm) 
        {
            this.psn.UserNode.Search = HttpUtility.HtmlEncode(searchTerm);
			this.tree.SelectNode(this.psn.UserNode,true);			
        }

        public void SearchListedGroups(string searchTerm) 
        {
            this.psn.GroupNode.Search = HttpUtility.HtmlEncode(searchTerm);
			this.tree.SelectNode(this.psn.GroupNode,true);			
        }

        /// <summary>
        /// Opens a media item's details page, passing the owner's ID and the item's ID as base-36
        /// strings; the node is selected without its action so this page is what shows.
        /// </summary>
        public void ShowWebMediaDetails(IBrowseItem item) 
        {
            this.tree.SelectNode(this.psn.MediaNode, false);
            this.View.HtmlView.Navigate(
                String.Format("{0}GlobalMedia/MediaDetails.aspx?u={1}&f={2}&c=1", 
                              App.AppInstance.PublicSiteURL,
                              WebClientUtils.Base36.ToString(item.Owner.ID.Value),
                              WebClientUtils.Base36.ToString((int)item.ID.ID)));
            this.View.ShowView(this.psn.MediaNode);
        }

		#endregion
		
		#region properties
		
		public GView View
		{
			get
			{
				return this.mainview;
			}
		}
		
		/// <summary>
		/// Rebuilds the window for a sign-in (u set) or tears it down for a sign-off (u null,
		/// logout the user leaving); the tree and history are reset first in both cases.
		/// </summary>
		public void SetUser(User u,User logout)
		{
            this.tree.Nodes.Clear();
            ResetHistory();
            
            if (u != null ) 
			{
                // Records everyone who shares a group with the new user as a contact before any
                // nodes are built.
                this.UpdateContacts();
				
				this.mhn = new MyHomeNode();
                this.mhn.Appearance = this.homepageAppearance;
                this.mhn.Font = UIPalette.Singleton.kTREE_FONT_BOLD;
				// rip.Add registers the node's icon by name in the resource provider and returns
				// its index there, which is paired with kRIP.
				this.mhn.ImageIndexes[0] = new GImageIndex(this.kRIP,
					this.rip.Add(this.mhn.NodeIconName));
				this.tree.Nodes.Add(this.mhn);

                // The extra home node exists only for the co-branded user type.
                if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
                {
                    this.fn = new JalvetraNode();
                    this.fn.Appearance = this.homepageAppearance;
                    this.fn.Font = UIPalette.Singleton.kTREE_FONT_BOLD;
                    this.fn.ImageIndexes[0] = new GImageIndex(this.kRIP,
                        this.rip.Add(this.fn.NodeIconName));
                    this.tree.Nodes.Add(this.fn);
                }

				// The public-shares category and its media, user and group children are made
				// together; their icons are set after the category is in the tree.
				this.psn = new PublicSharesProxyNode();
				this.psn.Appearance = this.categoryAppearance;
				this.psn.Font = UIPalette.Singleton.kTREE_FONT_BOLD;
				this.tree.Nodes.Add(this.psn);
				this.psn.MediaNode.ImageIndexes[0] = new
					GImageIndex(this.kRIP,this.rip.Add(this.psn.MediaNode.NodeIconName));
				this.psn.UserNode.ImageIndexes[0] = new
					GImageIndex(this.kRIP,this.rip.Add(this.psn.UserNode.NodeIconName));
				this.psn.GroupNode.ImageIndexes[0] = new
					GImageIndex(this.kRIP,this.rip.Add(this.psn.GroupNode.NodeIconName));
				
				this.gpn = new GroupsProxyNode();
				this.gpn.Appearance = this.categoryAppearance;
				this.gpn.Font = UIPalette.Singleton.kTREE_FONT_BOLD;
				// A single GDummy child makes the groups category expandable;
				// GroupProxyBeforeExpand replaces it with real group nodes on first expansion.
				this.AddDummy(this.gpn);
				this.gpn.OnBeforeExpand += new GNode.BeforeExpandDelegate(GroupProxyBeforeExpand);
				this.tree.Nodes.Add(this.gpn);
				
				this.mepn = new MembersProxyNode();
				this.mepn.Appearance = this.categoryAppearance;
				this.mepn.Font = UIPalette.Singleton.kTREE_FONT_BOLD;
				this.AddDummy(this.mepn);
				this.mepn.OnBeforeExpand += new GNode.BeforeExpandDelegate(MembersProxyBeforeExpand);
				this.tree.Nodes.Add(this.mepn);
				
				// The files category holds my shares, downloads, uploads and the user's local
				// folders; InitializeMyMedia adds those folders before the category is put into
				// the tree.
				this.tpn = new MyGrouperFilesProxyNode();
				this.tpn.Appearance = this.categoryAppearance;
				this.tpn.Font = UIPalette.Singleton.kTREE_FONT_BOLD;
                this.tpn.MySharesNode.ImageIndexes[0] = 
							new GImageIndex(this.kRIP,
							this.rip.Add(this.tpn.MySharesNode.NodeIconName));
				this.tpn.DownloadProxy.ImageIndexes.Add(new GImageIndex(this.kRIP,
					this.rip.Add(this.tpn.DownloadProxy.NodeIconName)));
				this.tpn.DownloadProxy.Appearance = this.transfersAppearance;
				this.tpn.UploadProxy.ImageIndexes.Add(new GImageIndex(this.kRIP,
					this.rip.Add(this.tpn.UploadProxy.NodeIconName)));
				this.tpn.UploadProxy.Appearance = this.transfersAppearance;
				InitializeMyMedia( u );
				
				this.tree.Nodes.Add(this.tpn);
				
				// The groups, public-shares and files categories open expanded; the members
				// category stays collapsed until the user opens it.
				this.gpn.Expanded = true;
				this.psn.Expanded = true;
				this.tpn.Expanded = true;
				this.tree.SelectNode(this.mhn,true);

                // These subscriptions are made on every sign-in and undone in the sign-off branch
                // below, which removes delegates equal to the ones added here.
                App.AppInstance.GroupCreatedEvent += new GroupCreatedEventHandler(GroupCreatedEvent);
				App.AppInstance.GroupDeletedEvent += new GroupDeletedEventHandler(GroupDeletedEvent);
				App.AppInstance.UserLeaveGroupEvent +=new UserLeaveGroupEventHandler(UserLeaveGroupEvent);
				App.AppInstance.InviteManager.InviteAcceptedEvent += new InvitesManager.InviteEventHandler(InviteManager_InviteAcceptedEvent);
				App.AppInstance.UserStatusChangedEvent +=new UserStatusChangedEventHandler(UserStatusChangedEvent);
				App.AppInstance.GroupLeaderChanged +=new App.GroupLeaderChangedHandler(AppInstance_GroupLeaderChanged);
				App.AppInstance.GroupProfileChanged += new App.GroupProfileChangedHandler(AppInstance_GroupProfileChanged);
				App.AppInstance.UserProfileChanged += new App.UserProfileChangedHandler(AppInstance_UserProfileChanged);
                App.AppInstance.HostOnlineStatusChangedEvent += new HostOnlineStatusChangedEventHandler(HostOnlineStatusChangedEvent);
                App.AppInstance.IMManager.OnGroupChatMessage += new IMManager.GroupChatMessage(IMManager_OnGroupChatMessage);
                App.AppInstance.IMManager.OnJoinedGroupConversation += new IMManager.JoinedGroupConversation(IMManager_OnJoinedGroupConversation);
                App.AppInstance.HostSettings.HostSettingsChanged +=new HostSettings.HostSettingsChangedDelegate(HostSettings_HostSettingsChanged);

				// Restores the window bounds saved for this user, or centres a default size.
				SetUserLayout(u);

                if (View != null) View.MyPublicSharesBrowser.BrowseMembership(u, null);

				// The user's settings are read here for the co-branded group prompt at the end.
				UserSettings us = App.AppInstance.SharingManager.GetUserSettings(u);
                if (App.AppInstance.ServerMsgsManager.StartingInvite)
                    App.AppInstance.InviteManager.CheckServerInvites(true);

                // After sign-in at most one follow-up runs: the invitations dialog if invites are
                // pending, nothing if the app was started for media, otherwise the co-branded
                // group creation when the user's settings ask for it.
                if (App.AppInstance.InviteManager.Invites.Count > 0)
                    App.AppInstance.Commands.RunInvitesDialog();

                else if (App.AppInstance.ServerMsgsManager.StartingMediaGurl)
                {
                }

				else if(App.AppInstance.CurrentCoBrandedUser is JalvetraUser	&& us.ShowJalvetraGroupCreation)
                    App.AppInstance.Commands.CreateJalvetraGroup(true);
			}
			else
			{
				// Saves the leaving user's last window bounds into their settings, where
				// SetUserLayout reads them at the next sign-in.
				if (logout != null)
				{
					UserSettings usg = null;
					if (App.AppInstance != null && App.AppInstance.SharingManager != null)
						usg = App.AppInstance.SharingManager.GetUserSettings(logout);

					if (usg != null && this.Form != null)
						usg.MainWindowBounds = this.Form.LastBounds;
				}
				
				// clear the my grooves menu
				InitializeMyMedia( null );
			    // The window is hidden before the handlers are unhooked, so the hidden window no
			    // longer reacts to the old user's events.
			    App.AppInstance.Commands.HidePrimaryWindow();
				App.AppInstance.IMManager.OnGroupChatMessage -=new IMManager.GroupChatMessage(IMManager_OnGroupChatMessage);
				App.AppInstance.IMManager.OnJoinedGroupConversation -=new IMManager.JoinedGroupConversation(IMManager_OnJoinedGroupConversation);

                if (View != null) View.MyPublicSharesBrowser.Browse(null);

				App.AppInstance.GroupCreatedEvent -= new GroupCreatedEventHandler(GroupCreatedEvent);
				App.AppInstance.GroupDeletedEvent -= new GroupDeletedEventHandler(GroupDeletedEvent);
				App.AppInstance.UserLeaveGroupEvent -= new UserLeaveGroupEventHandler(UserLeaveGroupEvent);
				App.AppInstance.GroupProfileChanged -= new App.GroupProfileChangedHandler(AppInstance_GroupProfileChanged);
				App.AppInstance.UserProfileChanged -= new App.UserProfileChangedHandler(AppInstance_UserProfileChanged);
				App.AppInstance.UserStatusChangedEvent -= new UserStatusChangedEventHandler(UserStatusChangedEvent);
				App.AppInstance.InviteManager.InviteAcceptedEvent -= new InvitesManager.InviteEventHandler(InviteManager_InviteAcceptedEvent);
				App.AppInstance.HostOnlineStatusChangedEvent -= new HostOnlineStatusChangedEventHandler(HostOnlineStatusChangedEvent);
                if(App.AppInstance.HostSettings != null)
                    App.AppInstance.HostSettings.HostSettingsChanged -= new HostSettings.HostSettingsChangedDelegate(HostSettings_HostSettingsChanged);
			}
		}

		#endregion

        #region mygulps

        /// <summary>
        /// A saved window rectangle is usable only if it is non-empty, at least the form's minimum
        /// size and wholly inside one screen; a window spanning two monitors fails the screen test.
        /// </summary>
        private bool LocationValid(Rectangle r)
        {
            if (r.IsEmpty) return false;
            if (r.Width < this.Form.MinimumSize.Width) return false;
            if (r.Height < this.Form.MinimumSize.Height) return false;
            
            foreach (Screen s in Screen.AllScreens)
                if (s.Bounds.Contains(r)) return true;

            return false;
        }

        /// <summary>
        /// Collects every other user found in any of the current user's groups into the current
        /// user's contacts; a user in several groups is passed to Add once per group.
        /// </summary>
        protected void UpdateContacts()
        {
            Contacts contacts =
                new Contacts(App.AppInstance.CurrentUser);

            foreach (Group g in
                App.AppInstance.CurrentUser.Groups)
            {
                foreach (User u in g.Users)
                {
                    if (u != App.AppInstance.CurrentUser)
                        contacts.Add(u);
                }
            }

            App.AppInstance.CurrentUserSetting.UpdateContacts(contacts);
        }

		#endregion 

		/// <summary>
		/// Turns a host going online or offline in a group into a status change for each of the
		/// host's users who belong to that group, but only when the current user is a member too.
		/// </summary>
		private void HostOnlineStatusChangedEvent(object sender, Host host, Group group, bool fOnline)
		{
			if (host == null || group == null) return;
            
            if (App.AppInstance == null || App.AppInstance.CurrentUser == null) return;
			
			if (!App.AppInstance.CurrentUser.IsMemberOf(group)) return;
			
			// The host's users are copied into a new list before the loop, so the handlers called
			// for each user do not enumerate the live collection.
			foreach (User u in new ArrayList(host.Users))
			{
				if (u.IsMemberOf(group))
					this.UserStatusChangedEvent(this, u, group, fOnline);
			}
		}

        /// <summary>
        /// Updates the member node of a user in a group and that user's contact node after a login
        /// or logout; a missing group node is created when the current user belongs to the group.
        /// </summary>
        private void UserStatusChangedEvent(object sender,User user,Group group,
            bool fLogin)
        {
            if (this.gpn == null) return;

            // findGroup is cleared before the walk because FindGroupTraversal only writes it on a
            // match.
            this.findGroup = null;
            new NodeWalker(this.gpn,new NodeWalker.TraverseNodeDelegate(FindGroupTraversal),
                true,group);

            if (this.findGroup != null)
            {
                // A group still holding only its dummy child has never been expanded; its members
                // are built fresh on first expansion, so nothing is added now.
                if (this.findGroup.Children.Count != 1 ||
                    !(this.findGroup.Children[0] is GDummy))
                {
                    MemberNode found = null;

                    foreach (object o in this.findGroup.Children)
                    {
                        if (o is MemberNode)
                        {
                            MemberNode mn = o as MemberNode;
                            if (mn.User == user)
                            {
                                found = mn;
                                break;
                            }
                        }
                    }

                    // A user with no node under the group yet (a newly joined member) gets a new
                    // member node; either way the group is re-sorted for the new status.
                    if (found == null)
                    {
                        found = new MemberNode(group, user);
                        this.UpdateMemberNode(found);
                        this.findGroup.Children.Add(found);
                    }
                    else
                        this.UpdateMemberNode(found);
                    this.findGroup.Sort();
                }
            }

            else
            {
                // No node for the group exists yet; it is added only when the current user is a
                // member.
                if (App.AppInstance != null && App.AppInstance.CurrentUser != null && 
                    App.AppInstance.CurrentUser.IsMemberOf(group))
                {

                    this.AddGroupNode(group);
                    this.gpn.Sort();
                }
            }

            if (this.mepn != null)
            {
                foreach (object o in this.mepn.Children)
                {
                    if (o is BuddyNode)
                    {
                        BuddyNode bn = o as BuddyNode;
                        if (bn.User == user)
                        {
                            // UpdateBuddyNode returns whether the online flag changed, so the
                            // members list is re-sorted only when it did.
                            bool r = this.UpdateBuddyNode(bn);
                            if (!r) break;
                            this.mepn.Sort();
                            break;
                        }
                    }
                }
            }
        }

		
		/// <summary>
		/// After an accepted invite the group node and a contact node for each of its users are
		/// added; AddGroupNode and AddBuddyNode skip duplicates, the current user and
		/// still-unexpanded lists.
		/// </summary>
		private void InviteManager_InviteAcceptedEvent(object sender,InviteInfo item)
		{
			Group g = App.AppInstance.ConnManager.GetGroup(item.idGroup);
			if(g!=null && App.AppInstance.CurrentUser.IsMemberOf(g))
			{
				AddGroupNode(g);
				this.gpn.Sort();

				foreach(object o in g.Users)
				{
					User u = o as User;
					AddBuddyNode(u);
				}
			}
		}
		
		/// <summary>
		/// When the current user leaves, the whole group node goes; for another user only their
		/// member node goes, and their contact node too once they share no group with the current
		/// user.
		/// </summary>
		private void UserLeaveGroupEvent(object sender,User user,Group group) 
		{
			if (this.gpn == null) return;

			if (user == App.AppInstance.CurrentUser)
			{
				this.RemoveGroupNode(group);
				return;
			}

			this.findGroupMember = null;
			new NodeWalker(this.gpn,
				new NodeWalker.TraverseNodeDelegate(FindGroupMemberTraversal),
				true,new object[] {group,user});
			if (this.findGroupMember != null)
			{
				this.findGroupMember.Parent.Children.Remove(this.findGroupMember);
			}

			// A null or empty set of common groups means no remaining link to this user, so the
			// contact is dropped.
			ICollection cgs = App.AppInstance.CurrentUser.GetCommonGroups(user);
			if (cgs == null || cgs.Count == 0)
			{
				BuddyNode bn = this.mepn.FindUser(user);
				if (bn != null) this.mepn.Children.Remove(bn);
			}
		}

        /// <summary>
        /// NodeWalker callback: data is an object pair of group and user; on a match the node is
        /// stored in findGroupMember and false is returned to end the walk.
        /// </summary>
        protected bool FindGroupMemberTraversal(GNode n,object data)
        {
            if (n is MemberNode)
            {
                object[] os = data as object[];
                MemberNode mn = n as MemberNode;
                if (os[0] as Group == mn.Group && os[1] as User == mn.User)
                {
                    this.findGroupMember = mn;
                    return false;
                }
            }
            return true;
        }

        private void GroupCreatedEvent(object sender, Group group)
        {
            this.AddGroupNode(group);
            this.gpn.Sort();
        }

        private void GroupDeletedEvent(object sender, Group group)
        {
            this.RemoveGroupNode(group);
        }


        /// <summary>
        /// Adds a placeholder child so a parent whose real children are built on expansion still
        /// shows as expandable.
        /// </summary>
        protected GDummy AddDummy(GNode parent)
		{
			GDummy rs = new GDummy();
			parent.Children.Add(rs);
			return rs;
		}
		
		public void BrowseFolder(IBrowseFolder folder)
		{
            this.BrowseGroupUserFolder(folder.Group, folder.Owner,folder);				
		}

        /// <summary>
        /// Hands the search folder to the node whose type takes one, then selects it with its
        /// action so the node's view can browse it.
        /// </summary>
        internal void BrowseUserPrivateSearchFolder(IBrowseFolder folder, GViewNode node)
        {
            if (node is GroupNode)
                (node as GroupNode).Folder = folder;
            if (node is BuddyNode)
                (node as BuddyNode).Folder = folder;
            if (node is MemberNode)
                (node as MemberNode).Folder = folder;

            this.tree.SelectNode(node, true);
        }

        internal void BrowseGroupSearchFolder(IBrowseFolder folder, GViewNode node)
        {
            if (node is GroupNode)
                (node as GroupNode).Folder = folder;

            this.tree.SelectNode(node, true);
        }

        /// <summary>
        /// Selects without the action and shows the node's view itself, then browses the public
        /// shares browser with history recording attached.
        /// </summary>
        internal void BrowseUserPublicSearchFolder(IBrowseFolder folder, GViewNode node)
        {
            this.tree.SelectNode(node, false);
            this.View.ShowView(node);
            
            this.InternalBrowseToPublic(folder);
        }

        /// <summary>
        /// Selects the group's node (u null) or the user's member node inside it, expanding as
        /// needed, and optionally browses the share browser to folder.
        /// </summary>
        public void BrowseGroupUserFolder(Group g,User u,IBrowseFolder folder)
        {

            GHistoryLock l = null;

            try
            {
                // The history lock is taken for the whole selection, and lastRejected is cleared
                // so that afterwards only an item recorded during this call is added.
                l = this.history.BeginHistoryNavigate();
                this.history.lastRejected = null;

                // The early returns still run the finally block, which releases the lock.
                if (this.gpn == null) return;
                if (g == null) return;

                this.gpn.Expanded = true;
                this.findGroup = this.gpn.FindGroupNode(g);

                if (this.findGroup != null)
                {
                    if (u == null)
                    {
                        this.tree.SelectNode(this.findGroup, true);
                        this.tree.MakeVisible(this.findGroup);
                    }
                    else
                    {
                        // The group is expanded first so that its member nodes exist before the
                        // walk looks for the user.
                        this.findGroup.Expanded = true;
                        this.findGroupMember = null;
                        new NodeWalker(this.findGroup,
                            new NodeWalker.TraverseNodeDelegate(FindGroupMemberTraversal),
                            true, new object[] { g, u});


                        if (this.findGroupMember != null)
                        {
                            this.tree.SelectNode(this.findGroupMember, true);
                            this.tree.MakeVisible(this.findGroupMember);

                            if (folder != null)
                                this.View.ShareBrowser.Browse(folder);
                        }

                    }
                }
            }

            finally
            {
                // The lock is released before the saved item is added, leaving a single history
                // entry for this navigation.
                if (l != null) l.Dispose();
                if (this.history.lastRejected != null)
                    this.history.AddHistoryItem(this.history.lastRejected);
            }
		}

		/// <summary>
		/// Moves to the owner's node within the membership's group, then activates the given items
		/// through the share browser.
		/// </summary>
		public void ActivateItems(IBrowseMembership ibm, ArrayList items)
		{
			if (ibm == null) return;
			BrowseGroupUserFolder(ibm.Group, ibm.Owner, null);
			if ((items != null) && (items.Count > 0))
				GShareBrowser.ActivateItems(ibm, items);
		}

		public void UpdateUserName() 
		{
		
		}

		#region group node stuff
		
		/// <summary>
		/// Runs on the first expansion of the groups category: it unhooks itself, drops the dummy
		/// and adds a node for each of the current user's groups, sorted.
		/// </summary>
		private void GroupProxyBeforeExpand(GNode n)
        {
            if (App.AppInstance == null || App.AppInstance.CurrentUser == null) return;

			// BeginUpdate and EndUpdate bracket the rebuild so the tree is not redrawn once per
			// added node.
			this.tree.BeginUpdate();
			// Unhooking means later expansions keep the nodes built now; later changes come in
			// through the group events.
			n.OnBeforeExpand -= new GNode.BeforeExpandDelegate(GroupProxyBeforeExpand);
			n.Children.Clear();
			
			foreach(Group g in App.AppInstance.CurrentUser.Groups) 
			{
				AddGroupNode(g);
			}
			
			this.gpn.Sort();
			this.tree.EndUpdate();
		}
		
		/// <summary>
		/// Adds one group node with its picture and a dummy child, so members are loaded on
		/// expansion; does nothing while the category holds only its dummy or when the group
		/// already has a node.
		/// </summary>
		protected void AddGroupNode(Group g)
		{
			if (this.gpn == null) return;

			// if it's still a dummy, don't add anything
			if (this.gpn.Children.Count == 1 && this.gpn.Children[0] is GDummy)
				return;

			if (this.gpn.FindGroupNode(g) != null) return;

			GroupNode n = new GroupNode(g);
			this.UpdateGroupNode(n,false);
			
			AddDummy(n);
			
			n.OnBeforeExpand += new GNode.BeforeExpandDelegate(GroupBeforeExpand);
			this.gpn.Children.Add(n);
		}

		protected void RemoveGroupNode(Group g) 
		{
			if (this.gpn == null) return;
			this.findGroup = null;
			new NodeWalker(this.gpn,
				new NodeWalker.TraverseNodeDelegate(FindGroupTraversal),
				true,g);
			if (this.findGroup != null)
			{
				this.findGroup.Parent.Children.Remove(this.findGroup);
			}
		}

		/// <summary>
		/// NodeWalker callback matching a GroupNode for the group passed as data; returns false on
		/// a match to stop the walk.
		/// </summary>
		protected bool FindGroupTraversal(GNode n, object data) 
		{
			if (n is GroupNode && (n as GroupNode).Group == data as Group)
			{
				this.findGroup = n as GroupNode;
				return false;
			}
			return true;
		}

		#endregion

		#region people node stuff

		/// <summary>
		/// Adds a contact node for a user unless it is the current user, the members category is
		/// still unexpanded, or the user already has a node.
		/// </summary>
		private void AddBuddyNode(User b)
		{
			if(b.ID == App.AppInstance.CurrentUser.ID) return;

			// if it's still a dummy, don't add this!!!
			if (this.mepn.Children.Count == 1 && this.mepn.Children[0] is GDummy)
				return;

			if (this.mepn.FindUser(b) != null)
				return;

			BuddyNode n = new BuddyNode(b);
			this.UpdateBuddyNode(n);
			
			this.mepn.Children.Add(n);
		}

		/// <summary>
		/// Runs on the first expansion of the members category: it unhooks itself, builds a node
		/// for each buddy and installs CompareBuddyNodes as the sort order.
		/// </summary>
		private void MembersProxyBeforeExpand(GNode n)
		{
			if (App.AppInstance == null || App.AppInstance.CurrentUser == null) return;

			this.tree.BeginUpdate();
			n.OnBeforeExpand -= new GNode.BeforeExpandDelegate(MembersProxyBeforeExpand);

			n.Children.Clear();
			
			foreach(User b in App.AppInstance.CurrentUser.Buddies) 
			{
				AddBuddyNode(b);
			}
			
			n.OnCompareNodes += new GNode.CompareDelegate(this.CompareBuddyNodes);
			this.mepn.Sort();
			this.tree.EndUpdate();

		}

		#endregion

		#region Member/Group stuff


		/// <summary>
		/// Runs on the first expansion of a group node: it unhooks itself, replaces the dummy with
		/// a member node per user and sorts them with CompareMemberNodes.
		/// </summary>
		private void GroupBeforeExpand(GNode n)
		{
			this.tree.BeginUpdate();
			
			n.OnBeforeExpand -= new GNode.BeforeExpandDelegate(this.GroupBeforeExpand);
			n.Children.Clear();
			Group g = ((n as GroupNode).Group);
			
			// a copy, taken under the lock the network's threads change the members under
			ArrayList users;
			lock (g.Users)
				users = new ArrayList(g.Users);
			foreach(User u in users)
			{
				MemberNode gun = new MemberNode(g,u);
				this.UpdateMemberNode(gun);
				n.Children.Add(gun);
			}

			n.OnCompareNodes += new GNode.CompareDelegate(this.CompareMemberNodes);
			n.Sort();
			this.tree.EndUpdate();
		}

        /// <summary>
        /// Sort order for a group's members: the current user first, then by online state, then by
        /// nickname ignoring case, with the hash-code difference separating nodes that tie.
        /// </summary>
        private int CompareMemberNodes(GNode n1,GNode n2)
        {
            MemberNode mn1 = n1 as MemberNode;
            MemberNode mn2 = n2 as MemberNode;

            // note : this is a hack to give us refernece comparison
            if (mn1.User == mn2.User) return mn1.GetHashCode() - mn2.GetHashCode();

            if (mn1.User == App.AppInstance.CurrentUser) return -1;
            if (mn2.User == App.AppInstance.CurrentUser) return 1;

            // GTree.Compare decides how online and offline members are ordered relative to each
            // other.
            int rs = GTree.Compare(mn1.Online, mn2.Online);

            if (rs != 0) return rs;

            rs = String.Compare(mn1.User.Nickname, mn2.User.Nickname, true);

            if (rs != 0) return rs;

            return mn1.GetHashCode() - mn2.GetHashCode();
        }

        /// <summary>
        /// Same order as CompareMemberNodes without placing the current user first.
        /// </summary>
        private int CompareBuddyNodes(GNode n1, GNode n2)
        {
            BuddyNode mn1 = n1 as BuddyNode;
            BuddyNode mn2 = n2 as BuddyNode;

            int rs = GTree.Compare(mn1.Online, mn2.Online);

            if (rs != 0) return rs;

            rs = String.Compare(mn1.User.Nickname, mn2.User.Nickname, true);

            if (rs != 0) return rs;

            return mn1.GetHashCode() - mn2.GetHashCode();
        }

		#endregion

		#region util
		/// <summary>
		/// Starts the view's busy indicator when the HTML view begins a navigation, first ending
		/// one that is already running.
		/// </summary>
		protected bool StartWebBalls(string url,string strTargetFrame)
		{
            if (this.ballsRunning)
            {
                this.View.EndBalls();
            }

            this.View.BeginBalls(false);
            this.ballsRunning = true;

			return false;
		}

        private void EndWebBalls(string url)
        {
            this.View.EndBalls();
            this.ballsRunning = false;
        }    

        /// <summary>
        /// True between a BeginBalls and its EndBalls; each start method checks it so an indicator
        /// that is still running is ended before a new one begins.
        /// </summary>
        private bool ballsRunning = false;

        /// <summary>
        /// Searches start the indicator with true; the browser handlers below pass false.
        /// </summary>
        public void StartSearchBalls()
        {
            if (this.ballsRunning)
            {
                this.View.EndBalls();
            }

            this.View.BeginBalls(true);
            this.ballsRunning = true;
        }

        public void StopSearchBalls()
        {
            this.View.EndBalls();
            this.ballsRunning = false;
        }

		protected void StartLocalBalls(Folder f)
		{
            if (this.ballsRunning)
            {
                this.View.EndBalls();
            }

            this.View.BeginBalls(false);
            this.ballsRunning = true;

		}
        private void EndLocalBalls(Folder f, string p)
        {
            this.View.EndBalls();
            this.ballsRunning = false;
        }

        
        protected void StartSharedBalls(IBrowseFolder f)
        {
            if (this.ballsRunning)
            {
                this.View.EndBalls();
            }

            this.View.BeginBalls(false);
            this.ballsRunning = true;
        }
        private void EndSharedBalls(IBrowseFolder f)
        {
            this.View.EndBalls();
            this.ballsRunning = false;
        }

		#endregion

		#region menu event handling
		private void feedbackElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.FeedbackCommand();
		}

		private void importContactsElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ImportContactsCommand();
		}

		private void showDiagnosticsElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ShowDiagCommand();
		}

		/// <summary>
		/// CheckForUpdatesCommand's result decides whether the framework update prompt is shown
		/// next.
		/// </summary>
		private void updateElement_ElementClicked(object sender, EventArgs e)
		{
			bool fReq = App.AppInstance.Commands.CheckForUpdatesCommand(true, false);
			if ( fReq )
				GNETServicePack.ShowNETFrameworkUpdate();
		}

		private void debugElement_ElementClicked(object sender, EventArgs e)
		{
			Grouper.DebugManager.DebugManager.Singleton.ShowConsole();
		}

		private void OnScriptElementClicked(object sender, EventArgs e)	
		{
			Grouper.DebugManager.DebugManager.Singleton.ShowScriptWindow();	
		}

		private void OnOptionsElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ShowOptionsCommand(
				OptionsDialog.Tab.account
				);
		}

		/// <summary>
		/// The window is shown again only if the sign-in left a user signed in.
		/// </summary>
		private void OnSignInElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.LoginCommand(
				LoginType.AttemptManualLogin);
			if (App.AppInstance.CurrentUser != null)
				App.AppInstance.Commands.ShowPrimaryWindowCommand(true);
		}

		private void OnSignOffElementClicked(object sender, EventArgs e)
		{
			// we're doing a temporary switch
			App.AppInstance.Commands.LogoffCommand(true);
		}

		private void OnExitGrouper(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ShutDownCommand(true);
		}

		/// <summary>
		/// Applies a sign-in or sign-off reported by the application; on sign-off the leaving user
		/// is passed so their window bounds can be saved.
		/// </summary>
		private void AppInstance_LocalUserLoginEvent(object sender, App.LocalUserLoginEventArgs args)
		{

			if (!args.Login)
			{
				SetUser(null, args.User);
			}
			else 
			{
				SetUser(args.User, null);
				// The new user is registered with the profile-image provider after the tree is
				// rebuilt.
				this.pilp.AddUser(App.AppInstance.CurrentUser);
			}
		}

        /// <summary>
        /// Refreshes the changed group's node and re-sorts the groups when its name changed; groups
        /// without a node are ignored.
        /// </summary>
        private void AppInstance_GroupProfileChanged(object sender, Group group, XmlDocument docChanges)
        {
            if (gpn == null) return;
            GroupNode gn = gpn.FindGroupNode(group);
            if (gn != null)
                UpdateGroupNode(gn, true);
        }

        /// <summary>
        /// The member's nodes show the new name at once (the picture when it has loaded).
        /// </summary>
        private void AppInstance_UserProfileChanged(object sender, User user, XmlDocument docChanges)
        {
            OnUserImageChanged(user);
        }

        /// <summary>
        /// Rebuilds every member node of the group so the leader and co-leader badges follow the
        /// change.
        /// </summary>
        private void AppInstance_GroupLeaderChanged(object sender, Group group, XmlDocument docChanges)
        {
            if (gpn == null) return;
            GroupNode gn = gpn.FindGroupNode(group);
            if (gn == null) return;
            foreach (object child in gn.Children)
            {
                MemberNode mn = child as MemberNode;
                if (mn != null)
                {
                    UpdateMemberNode(mn);
                }
            }
        }

		#endregion

		/// <summary>
		/// The hosting frame, or null when the top-level control is not a GrouperMain.
		/// </summary>
		public GDialog Form
		{
            get
            {
                return this.TopLevelControl as GrouperMain;
            }
		}
	
		/// <summary>
		/// When placed in its frame, sets the frame's title, caption icons and window icon and
		/// hooks its Closing event.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged (e);
			
			if (!DesignMode) 
			{
				this.Form.Text = "Grouper 2.0";
				if (this.Form.NCM != null)
				{
					this.Form.NCM.IconImage = 
						Resources.Manager.GetBitmap("FrameMainWindow24.png");
                    if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
                    {
                        this.Form.NCM.IconImage2 =
                            Resources.Manager.GetBitmap("FrameMainWindow24Jalvetra.png");
                    }
				}

				this.Form.Icon = Resources.Manager.GetIcon("FrameMainWindow.ico");
				this.Form.Closing += new System.ComponentModel.CancelEventHandler(Form_Closing);
			}
		}
	
		private void OnShowMediaPlayerClicked(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
				App.AppInstance.Commands.ShowMediaPlayer(Rectangle.Empty);
		}


		public void BrowsePublicMedia() 
		{
			if (this.psn != null && this.psn.MediaNode != null && 
				App.AppInstance.CurrentUser != null) 
				this.tree.SelectNode(this.psn.MediaNode,true);
		}

		public void BrowsePublicMediaById(int idMedia)
		{
			if (this.psn != null && this.psn.MediaNode != null && 
				App.AppInstance.CurrentUser != null) 
			{
				this.psn.MediaNode.MediaID = idMedia;
				this.tree.SelectNode(this.psn.MediaNode,true);
			}
		}

		/// <summary>
		/// Selects my-shares only when the node exists and a user is signed in; the history
		/// handlers are unhooked first because the node's action takes over recording.
		/// </summary>
		public void ShowMyPublicShares() 
		{
			if (this.tpn != null && this.tpn.MySharesNode != null && 
				App.AppInstance.CurrentUser != null) 
			{
				this.UnSinkHistoryEvents();
				this.tree.SelectNode(this.tpn.MySharesNode,true);
				this.tree.MakeVisible(this.tpn.MySharesNode);
			}
		}

		/// <summary>
		/// Shows an arbitrary URL in the public media node's HTML view, recording each top-frame
		/// navigation as a history item.
		/// </summary>
		public void NavigatePublicShares(string strUrl)
		{
			this.UnSinkHistoryEvents();
			this.tree.SelectNode(this.psn.MediaNode, false);
			// UnSinkHistoryEvents removed this handler just above, so it is attached once here
			// rather than once per call.
			this.View.HtmlView.OnBeforeNavigate += new GHtml.BeforeNavigateDelegate(HtmlView_OnBeforeBrowse);
			this.View.HtmlView.Navigate(strUrl);
			this.View.ShowView(this.psn.MediaNode);
		}

		/// <summary>
		/// Detaches every browser's history-recording handler; each navigation method attaches the
		/// one it needs afterwards.
		/// </summary>
		protected void UnSinkHistoryEvents()
		{
            this.View.LocalBrowser.OnAfterBrowse -= new GLocalBrowser.AfterBrowseDelegate(LocalBrowser_OnAfterBrowse);
            this.View.ShareBrowser.OnAfterBrowse -= new GShareBrowser.AfterBrowseDelegate(ShareBrowser_OnAfterBrowse);
            this.View.MyPublicSharesBrowser.OnAfterBrowse -= new GShareBrowser.AfterBrowseDelegate(PublicShareBrowser_OnAfterBrowse);
            this.View.HtmlView.OnBeforeNavigate -= new GHtml.BeforeNavigateDelegate(HtmlView_OnBeforeBrowse);
		}

        /// <summary>
        /// Loads the home page's data file into the group home page's own HTML control, without
        /// recording history.
        /// </summary>
        internal void GroupHomePageNavigate(HomePage page, GViewNode n)
        {
            string url = page.GetXmlDataFile();
            this.View.GroupHomePage.Html.Navigate(url);
            this.View.ShowView(n);
        }

        internal void HomePageNavigate(HomePage page, GViewNode n)
        {
            string url = page.GetXmlDataFile();
            this.Navigate(url, n);
        }

        /// <summary>
        /// Shows a URL in the main HTML view under the given node, with HTML history recording
        /// attached.
        /// </summary>
        internal void Navigate(string url, GViewNode n)
        {
            UnSinkHistoryEvents();
            this.View.HtmlView.OnBeforeNavigate += new GHtml.BeforeNavigateDelegate(HtmlView_OnBeforeBrowse);
            this.View.HtmlView.Navigate(url);
            this.View.ShowView(n);
        }

        /// <summary>
        /// Browses the share browser with only its after-browse history handler attached.
        /// </summary>
        internal void InternalBrowseTo(IBrowseFolder folder)
		{
			this.UnSinkHistoryEvents();
			this.View.ShareBrowser.OnAfterBrowse += new GShareBrowser.AfterBrowseDelegate(ShareBrowser_OnAfterBrowse);
			this.View.ShareBrowser.Browse(folder);
		}

        internal void InternalBrowseToPublic(IBrowseFolder folder)
        {
            this.UnSinkHistoryEvents();
            this.View.MyPublicSharesBrowser.OnAfterBrowse += new GShareBrowser.AfterBrowseDelegate(PublicShareBrowser_OnAfterBrowse);
            this.View.MyPublicSharesBrowser.Browse(folder);
        }

		internal void BrowseToGroupMembers(Group g)
		{
			GroupNode n = this.gpn.FindGroupNode(g);
			if (n != null)
			{			
                // Giving the node a members folder makes its view list the group's members;
                // ViewGroupHomepage clears Folder to show the home page instead.
                n.Folder = App.AppInstance.BrowseManager.GetGroupMembers(g);
				this.tree.SelectNode(n,true);
			}
		}
		internal void ViewGroupHomepage(Group g)
		{
			GroupNode n = this.gpn.FindGroupNode(g);
            if (n != null)
            {
                n.Folder = null;
                this.tree.SelectNode(n, true);
            }
		}

		internal void BrowseToMemberGroups(User u)
		{
			BuddyNode n = this.mepn.FindUser(u);
			if (n != null)
			{
				n.Folder = App.BrowseMgr.GetMemberGroups(u);
				this.tree.SelectNode(n,true);
			}
		}
        /// <summary>
        /// Opens the tell-friends dialog for the selected public shares, or asks the user to select
        /// some files.
        /// </summary>
        public void TellFriendsAboutSelectedPublicMedia() 
        {
            if (this.View.MyPublicSharesBrowser.SelectedItems.Count > 0)
            {
                using (GTellFriends ds = new GTellFriends(this.View.MyPublicSharesBrowser.SelectedItems,false))
                {
                    ds.ShowDialog(this);
                }
            }
            else
                EWM.MessageBox("Please select some files to tell your friends about!", "Select some Files", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Does nothing unless the user's AutoShowTellFriends setting is on.
        /// </summary>
        public void TellFriendsAboutNewPublicMedia(ArrayList newlySharedItems)
        {
            if (App.AppInstance.CurrentUserSetting.AutoShowTellFriends)
            {
                using (GTellFriends ds = new GTellFriends(newlySharedItems, true))
                {
                    ds.ShowDialog(this);
                }
            }
        }

		internal void ViewUserHomepage(User u)
		{
			BuddyNode n = this.mepn.FindUser(u);
			if (n != null)
			{
				n.Folder = null;
				this.tree.SelectNode(n,true);
			}
		}

		/// <summary>
		/// Attaches local-browser history recording and browses to the path.
		/// </summary>
		internal void LocalBrowseTo(String path)
		{
			this.View.LocalBrowser.OnAfterBrowse += new GLocalBrowser.AfterBrowseDelegate(this.LocalBrowser_OnAfterBrowse);
			this.View.LocalBrowser.BrowseTo(path);
		}

        /// <summary>
        /// Reacts to a tree selection: shows the node's view, runs its action when asked, refreshes
        /// the search box and records the node's history item.
        /// </summary>
        private void OnNodeSelectionChanged(GNode node, bool nodeChanged, bool doNodeAction)
        {
            if (this.View == null) return;

            // When the node changed with its action requested, the node now records history
            // itself, so the browser handlers that would record the same navigation again are
            // detached.
            if (nodeChanged)
                if (doNodeAction)
                {
                    // we selected a node and did node activities manually
                    // now we simply have to decouple the events that tell the history
                    // of our navigation... we are respnosible now. :)
                   this.UnSinkHistoryEvents();
               }
 
            if (node == null) return;

            GViewNode viewNode = node as GViewNode;

            

            this.View.ShowView(viewNode);

            // JumpHistory selects with doNodeAction false, so a replayed selection shows the view
            // without re-running the node's action.
            if (doNodeAction)
                viewNode.DoNodeAction(this.View);

            this.View.SetSearch();

            // Nodes without a history item add nothing; inside a history lock the history decides
            // what an added item does.
            GHistoryItem item = viewNode.HistoryItem;

			if(item != null)
				history.AddHistoryItem(item);

        }
		
		/// <summary>
		/// Activating a contact or member node opens an IM with that user when the command allows
		/// it.
		/// </summary>
		private void OnNodeActivated(GNode n)
		{
            if (n is BuddyNode && App.AppInstance.Commands.CanIMUser(((BuddyNode)n).User))
                App.AppInstance.Commands.IMUser(((BuddyNode)n).User);

            if (n is MemberNode && App.AppInstance.Commands.CanIMUser(((MemberNode)n).User))
                App.AppInstance.Commands.IMUser(((MemberNode)n).User);
		}

		#region close
		/// <summary>
		/// Closing the frame is cancelled and the window hidden instead, unless PermitClose was
		/// set.
		/// </summary>
		private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.PermitClose) return;
			
			e.Cancel = true;
			App.AppInstance.Commands.ShowPrimaryWindowCommand(false);
		}
		#endregion

		#region menus
		/// <summary>
		/// Builds the four top-level menus with Alt accelerators and fills the File, Tools, View
		/// and Help popups from the menu elements.
		/// </summary>
		protected void InitMenus() 
		{
			ClientMenuItem topMenu = new ClientMenuItem();
	
			topMenu.text = "&File";
			topMenu.subMenu = this.fileMenu;
			topMenu.accelerator = Keys.Alt | Keys.F;
			
			this.mainMenu.AddClientMenuItem(topMenu);

			topMenu = new ClientMenuItem();
			topMenu.text = "&View";
			topMenu.subMenu = this.viewMenu;
			topMenu.accelerator = Keys.Alt | Keys.V;
			
			this.mainMenu.AddClientMenuItem(topMenu);

			topMenu = new ClientMenuItem();
			topMenu.text = "&Tools";
			topMenu.subMenu = this.toolsMenu;
			topMenu.accelerator = Keys.Alt | Keys.T;
			
			this.mainMenu.AddClientMenuItem(topMenu);

			topMenu = new ClientMenuItem();
			topMenu.text = "&Help";
			topMenu.subMenu = this.helpMenu;
			topMenu.accelerator = Keys.Alt | Keys.H;
			
			this.mainMenu.AddClientMenuItem(topMenu);

			this.fileMenu.MenuItems.Add(this.newAccountElement.GetMenuItem());

            // The co-branded user type is read once here, so the group-creation item appears only
            // if that user type is current when the control is built.
            if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
                this.fileMenu.MenuItems.Add(this.createJalvetraGroupElement.GetMenuItem());

            this.fileMenu.MenuItems.Add(this.newGroupElement.GetMenuItem());
			this.fileMenu.MenuItems.Add(this.newGroovieElement.GetMenuItem());
			this.fileMenu.MenuItems.Add(this.newInviteElement.GetMenuItem());
			this.fileMenu.MenuItems.Add(new MenuItem("-"));
			this.fileMenu.MenuItems.Add(this.sharePublicElement.GetMenuItem());
			this.fileMenu.MenuItems.Add(this.sharePrivateElement.GetMenuItem());
			this.fileMenu.MenuItems.Add(new MenuItem("-"));
            this.fileMenu.MenuItems.Add(this.signInElement.GetMenuItem());
			this.fileMenu.MenuItems.Add(this.signOffElement.GetMenuItem());
			this.fileMenu.MenuItems.Add(this.exitElement.GetMenuItem());

			// The View menu's Groups entry gets its submenu rebuilt in viewMenu_Popup every time
			// the menu opens.
			this.viewMenu.Popup +=new EventHandler(this.viewMenu_Popup);

			this.toolsMenu.MenuItems.Add(this.editProfileElement.GetMenuItem());
			this.toolsMenu.MenuItems.Add(this.importContactsElement.GetMenuItem());
			this.toolsMenu.MenuItems.Add(this.pasteInviteElement.GetMenuItem());
			this.toolsMenu.MenuItems.Add(this.pasteEmailElement.GetMenuItem());
            this.toolsMenu.MenuItems.Add(new MenuItem("-"));
            this.toolsMenu.MenuItems.Add(this.shareAdobeAlbumElement.GetMenuItem());
            this.toolsMenu.MenuItems.Add(new MenuItem("-"));
			this.toolsMenu.MenuItems.Add(this.checkUpdatesElement.GetMenuItem());
			this.toolsMenu.MenuItems.Add(this.optionsElement.GetMenuItem());
			
			this.viewMenu.MenuItems.Clear();
			this.viewMenu.MenuItems.Add(this.homeElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(new MenuItem("-"));
			this.viewMenu.MenuItems.Add(this.browsePublicMediaElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(this.browseUserProfilesElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(this.findGroupsToJoinElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(new MenuItem("-"));
			this.viewMenu.MenuItems.Add(this.groupsElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(new MenuItem("-"));
			this.viewMenu.MenuItems.Add(this.myMembersElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(new MenuItem("-"));
			this.viewMenu.MenuItems.Add(this.myPublicSharesElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(this.myGrooviesElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(this.myDownloadsElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(this.incomingFilesElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(this.outgoingFilesElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(new MenuItem("-"));
			this.viewMenu.MenuItems.Add(this.myProfileElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(this.incomingInvitesElement.GetMenuItem());
			this.viewMenu.MenuItems.Add(new MenuItem("-"));
			this.viewMenu.MenuItems.Add(this.showActivitiesElement.GetMenuItem());			
			this.viewMenu.MenuItems.Add(this.showMediaPlayerElement.GetMenuItem());			

			this.helpMenu.MenuItems.Add(this.gettingStartedElement.GetMenuItem());
			this.helpMenu.MenuItems.Add(this.supportElement.GetMenuItem());
			this.helpMenu.MenuItems.Add(this.forumsElement.GetMenuItem());
			this.helpMenu.MenuItems.Add(this.feedbackElement.GetMenuItem());
			this.helpMenu.MenuItems.Add(this.visitElement.GetMenuItem());
			this.helpMenu.MenuItems.Add(this.aboutElement.GetMenuItem());
			
            /// sets the shortcut keys!
            this.mainMenu.UpdateShortcuts();
			// UpdateShortcuts runs after every item is in place so all shortcut keys are
			// registered.
			this.ClientMenu = this.mainMenu;
		}

		private void profileElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.EditMyProfileCommand();
		}

        private class GroupClickEventArgs : EventArgs
        {
            public Group Group;
            public GroupClickEventArgs(Group g)
            {
                Group = g;
            }
        }

        /// <summary>
        /// Each group item carries its group in GroupClickEventArgs, which is how this handler
        /// finds the node to select.
        /// </summary>
        private void MenuGroupClicked(object sender, EventArgs e)
        {
            this.tree.SelectNode(this.gpn.FindGroupNode(((e as GroupClickEventArgs).Group)), true);
        }
		
		private void OnGroovieMakerClicked(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
			  App.AppInstance.Commands.CreateVideoEditorCommand(Rectangle.Empty, null);
		}

		private void OnPublicShareClicked(object sender, EventArgs e)
		{
			this.SharePublicCommand();
		}

		private void OnPrivateShareClicked(object sender, EventArgs e)
		{
			this.SharePrivateCommand();
		}

		private void OnInvite(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
				App.AppInstance.Commands.InviteCommand();			
		}

		private void OnCreateGroup(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
				App.AppInstance.Commands.NewGroupCommand();
		}

		/// <summary>
		/// Creates the co-branded group and, if one was made, moves to the current user's node
		/// inside it.
		/// </summary>
		private void OnCreateFirstDegreeGroup(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
			{
			    Group g = App.AppInstance.Commands.CreateJalvetraGroup(false);

                if (g != null)
                    this.BrowseGroupUserFolder(g, App.AppInstance.CurrentUser, null);
			}
		}

		private void OnCheckInvites(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
				App.AppInstance.Commands.CheckForInvitesCommand();
		}

		private void OnAboutElementClicked(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
				App.AppInstance.Commands.ShowAboutCommand();
		}

		private void OnPasteEmailCodeClicked(object sender, EventArgs e)
		{
			if (App.AppInstance != null && App.AppInstance.Commands != null) 
				App.AppInstance.Commands.PasteEmailCodeCommand(null);
		}

		private void OnSignIn(object sender, EventArgs e)
		{
			App.AppInstance.Commands.LoginCommand( LoginType.AttemptManualLogin );
		}

		private void OnNewAccountClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.NewAccountCommand();
		}

		private void pasteInviteClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.PasteInviteCodeCommand();
		}

		private void gettingStartedElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.OutOfBoxCommand(Rectangle.Empty);
		}

		private void supportElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.BrowseSiteCommand("support/");
		}

		private void forumsElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.BrowseUrlCommand("http://forums.sharesite.example");
		}

		private void visitElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.Commands.BrowseSiteCommand("");
		}

		private void homeElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.mhn);			
			this.tree.SelectNode(this.mhn,true);			
		}

		private void browsePublicMediaElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.psn.MediaNode);			
			this.tree.SelectNode(this.psn.MediaNode,true);			
		}

		private void browseUserProfilesElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.psn.UserNode);			
			this.tree.SelectNode(this.psn.UserNode,true);			
		}

		private void findGroupsToJoinElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.psn.GroupNode);			
			this.tree.SelectNode(this.psn.GroupNode,true);			
		}

		private void groupsElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.gpn);			
			this.tree.SelectNode(this.gpn,true);			
		}

		private void myMembersElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.mepn);			
			this.tree.SelectNode(this.mepn,true);			
		}

		private void incomingFilesElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.tpn.DownloadProxy);			
			this.tree.SelectNode(this.tpn.DownloadProxy,true);			
		}

		private void outgoingFilesElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.tpn.UploadProxy);			
			this.tree.SelectNode(this.tpn.UploadProxy,true);			
		}

		private void myDownloadsElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.tpn.MyDownloadsProxy);			
			this.tree.SelectNode(this.tpn.MyDownloadsProxy,true);			
		}

		private void myGrooviesElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.tpn.MyGrooviesProxy);			
			this.tree.SelectNode(this.tpn.MyGrooviesProxy,true);			
		}

		private void myProfileElement_ElementClicked(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.ShowUserWebProfile(
				App.AppInstance.CurrentUser);
		}

		private void showActivitiesElement_ElementClicked(object sender, EventArgs e)
		{
			this.OnShowActivityDetails();
		}

		private void myPublicSharesElement_ElementClicked(object sender, EventArgs e)
		{
			this.tree.MakeVisible(this.tpn.MySharesNode);			
			this.tree.SelectNode(this.tpn.MySharesNode,true);			
		}

		#endregion

		#region share/groovie/invite commands

		/// <summary>
		/// Shares into the given groups with an empty starting path for the picker.
		/// </summary>
		public void SharePrivateCommand(ArrayList groups)
		{
            SharePrivateCommand(groups, String.Empty);
		
		}

		/// <summary>
		/// Runs the share picker and shares the chosen files into the listed groups, starting with
		/// the first; nothing happens without a signed-in user or with an empty group list.
		/// </summary>
		public void SharePrivateCommand(ArrayList groups, string path)
		{
			if (App.AppInstance == null || 
				App.AppInstance.ConnManager == null ||
				App.AppInstance.CurrentUser == null) 
				return;

            if (groups.Count > 0)
            {
				IBrowseFolder folder = null;

				// If the current user's own node in the single target group is already selected,
				// the folder the user is browsing is reused as the share target.
				if (this.tree.SelectedNode is MemberNode &&
					groups.Count == 1 &&
					(this.tree.SelectedNode as MemberNode).User == App.AppInstance.CurrentUser &&
					(this.tree.SelectedNode as MemberNode).Group == groups[0] as Group)
				{
					folder = this.View.ShareBrowser.CurrentFolder;
				}

				// Otherwise the view moves to the user's folder in the first group so the picker
				// and the share land there.
				if (folder == null)
					BrowseGroupUserFolder(groups[0] as Group, App.AppInstance.CurrentUser, null);
                ArrayList collectedFiles = this.View.ShareBrowser.RunSharePicker(path, true);
                if (collectedFiles != null && collectedFiles.Count > 0)
                {
                    // first is true only for the first group tried; each later group gets its own
                    // membership folder.
                    bool first = true;
                    foreach (Group g in groups)
                    {
						if (folder == null)
							folder = App.BrowseMgr.GetMembership(App.AppInstance.CurrentUser, g);

						// A true result from ShareFiles ends the loop; otherwise the folder is
						// cleared and the next group is tried.
						if (folder != null &&
							folder is SharedFolder &&
							UIUtility.Singleton.ShareFiles(collectedFiles, folder as SharedFolder, first,null, null))
							break;

						folder = null;
                        first = false;
                    }
                }
            }
		}

        /// <summary>
        /// Chooses the target groups: offers to create one if the user has none, uses the only
        /// group without asking, or shows the group selector when there are several; a cancelled
        /// selector returns an empty list.
        /// </summary>
        protected ArrayList GetUserSelectedGroups()
        {
            ArrayList groups = new ArrayList();
            if (App.AppInstance != null && App.AppInstance.CurrentUser != null)
            {
                if (App.AppInstance.CurrentUser.Groups.Count == 0)
                {
                    App.AppInstance.Commands.CreateNewGroup();
                }
     
                // The count is read again because the create-group step above may have added a
                // group.
                if (App.AppInstance.CurrentUser.Groups.Count == 1)
                {
                    foreach (Grouper.Network.Group g in App.AppInstance.CurrentUser.Groups)
                    {
                        groups.Add(g);
                    }
                }

                else if (App.AppInstance.CurrentUser.Groups.Count > 0)
                {
                    using (GGroupSelector gr = new GGroupSelector())
                    {
                        if (UIUtility.Singleton.ShowDialogSmart(gr) == DialogResult.OK)
                        {
                            foreach (Grouper.Network.Group g in gr.SelectedGroups)
                            {
                                groups.Add(g);
                            }
                        }
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// show group selector
        /// </summary>
		public void SharePrivateCommand()
		{
            SharePrivateCommand(String.Empty);
		}

        /// <summary>
        /// show group selector
        /// </summary>
		public void SharePrivateCommand(String path)
		{
            SharePrivateCommand(GetUserSelectedGroups(),path);			
		}

		/// <summary>
		/// Shares already chosen files into the given groups, trying each membership folder in
		/// order until ShareFiles returns true.
		/// </summary>
		public void ShareFilesPrivateCommand(ArrayList files, ArrayList groups)
		{
			if (App.AppInstance == null || 
				App.AppInstance.ConnManager == null ||
				App.AppInstance.CurrentUser == null) 
				return;

			if (groups.Count > 0)
			{
				BrowseGroupUserFolder(groups[0] as Group, App.AppInstance.CurrentUser, null);

				if (files != null && files.Count > 0)
				{
					bool first = true;
					foreach (Group g in groups)
					{
						IBrowseFolder folder = App.BrowseMgr.GetMembership(App.AppInstance.CurrentUser, g);
						
						if (folder != null &&
							folder is SharedFolder &&
							UIUtility.Singleton.ShareFiles(files, folder as SharedFolder, first,null, null))
							break;
						
						first = false;
					}
				}
			}
		}

		/// <summary>
		/// Shares and fixes up the titles/tags of Adobe Photo Album shares
		/// </summary>
		public void ShareAdobeFilesPrivateCommand(ArrayList items, ArrayList groups)
		{
			// Like ShareFilesPrivateCommand, but for album items: after each share, the created
			// shares receive the items' titles, descriptions and tags.
			if (App.AppInstance == null || 
				App.AppInstance.ConnManager == null ||
				App.AppInstance.CurrentUser == null) 
				return;

			if (groups.Count > 0)
			{
				BrowseGroupUserFolder(groups[0] as Group, App.AppInstance.CurrentUser, null);

				if (items != null && items.Count > 0)
				{
					bool first = true;
					Hashtable hash;
					ArrayList files;
					foreach (Group g in groups)
					{
						IBrowseFolder folder = App.BrowseMgr.GetMembership(App.AppInstance.CurrentUser, g);
						
						if (folder != null &&
							folder is SharedFolder)
						{
							// build quick local mapping
							hash = new Hashtable();
							// Maps each item's path to the item so a created share can be matched
							// back to it through its LocalPath.
							files = new ArrayList();
							foreach(AlbumItem item in items)
							{
								files.Add(item.path);
								hash[item.path] = item;
							}

							// ShareFiles fills createdShares with the shares it made, which are
							// the only ones given the album titles.
							ArrayList createdShares = new ArrayList();
							bool ret = UIUtility.Singleton.ShareFiles(files, folder as SharedFolder, first,null, createdShares);

							// fix up shares that have a better title or keywords
							foreach(SharedFile sf in createdShares)
							{
								AlbumItem item = hash[sf.LocalPath] as AlbumItem;
								if (item != null)
								{
									sf.Title = item.title;
									sf.Description = item.longTitle;
									// Tags are derived from the long title, or from the title when
									// the long title is null or empty.
									sf.Tags = UIUtility.Singleton.FauxTags((item.longTitle == null || item.longTitle.Length == 0)?item.title:item.longTitle);
								}
							}

							if ( ret )
								break;
						}
						
						first = false;
					}
				}
			}
		}

		/// <summary>
		/// shows group selector first
		/// </summary>
		/// <param name="files"></param>
		public void ShareFilesPrivateCommand(ArrayList files)
		{
			ShareFilesPrivateCommand(files, GetUserSelectedGroups());
		}

		/// <summary>
		/// Shares and fixes up the titles/tags of Adobe Photo Album shares
		/// shows group selector first
		/// </summary>
		public void ShareAdobeFilesPrivateCommand(ArrayList items)
		{
			ShareAdobeFilesPrivateCommand(items, GetUserSelectedGroups());
		}
		
		public void SharePublicCommand()
		{
            SharePublicCommand(String.Empty);
		}
        /// <summary>
        /// Runs the public share picker from the given path and shares whatever it returns.
        /// </summary>
        public void SharePublicCommand(String path) 
        {
            ArrayList collectedFiles = this.View.MyPublicSharesBrowser.RunSharePicker(path, false);
            if (collectedFiles != null && collectedFiles.Count > 0)
                this.ShareFilesPublicCommand(collectedFiles);
        }

		/// <summary>
		/// Shares album items publicly, copies their titles and tags onto the created shares, then
		/// lets the describe dialog process them.
		/// </summary>
		public void ShareAdobeFilesPublic(ArrayList items)
		{
			if (items == null || items.Count == 0) return; 

			this.ShowMyPublicShares();

			// build quick local mapping
			Hashtable hash = new Hashtable();
			ArrayList files = new ArrayList();
			foreach(AlbumItem item in items)
			{
				files.Add(item.path);
				hash[item.path] = item;
			}

			ArrayList ListForScribe = new ArrayList();
			// ShareFiles fills the list with the shares that need descriptions; the album titles
			// are applied to those before the dialog opens.
			this.View.MyPublicSharesBrowser.ShareFiles(files, true, ListForScribe);
			if (ListForScribe.Count > 0)
			{
				// fix up shares that have a better title or keywords
				foreach(SharedFile sf in ListForScribe)
				{
					AlbumItem item = hash[sf.LocalPath] as AlbumItem;
					if (item != null)
					{
						sf.Title = item.title;
						sf.Description = item.longTitle;
						sf.Tags = UIUtility.Singleton.FauxTags((item.longTitle == null || item.longTitle.Length == 0)?item.title:item.longTitle);
					}
				}

                using (GMediaScribe ds = new GMediaScribe())
                {
                    ds.SourceFiles = ListForScribe;
                    // The describe dialog opens only if it is not stopped, after its warning step
                    // and when CanRun allows; a cancelled dialog skips the status text and the
                    // tell-friends prompt.
                    if (!ds.Stop)
                    {
                        ds.PreWarn();
                        if (ds.CanRun())
                        {
                            if (ds.ShowDialog(this) != DialogResult.Cancel)
                            {
                                if (ds.DescribedItemsCount > 0)
                                {
                                    App.StatusText("Previews and thumbnails of your shared files are being uploaded to the Grouper web site.", PopupFlags.AlwaysNoHide);
                                    this.TellFriendsAboutNewPublicMedia(ds.ItemsActuallyShared);
                                }
                            }
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Shares files publicly, then runs the describe dialog on the shares that need a
		/// description.
		/// </summary>
		public void ShareFilesPublicCommand(ArrayList files)
		{
			// A null or empty file list falls back to the picker, which calls back here only when
			// files were chosen.
			if (files == null || files.Count == 0) 
			{
				this.SharePublicCommand(String.Empty);
				return;
			}

			// The public shares view is shown first so the shares are made in its browser.
			this.ShowMyPublicShares();

			ArrayList descriptionQueue = new ArrayList();

			this.View.MyPublicSharesBrowser.ShareFiles(files,
				true,descriptionQueue);

            if (descriptionQueue.Count > 0)
            {
                using (GMediaScribe ds = new GMediaScribe())
                {
                    ds.SourceFiles = descriptionQueue;
                    if (!ds.Stop)
                    {
                        ds.PreWarn();
                        if (ds.CanRun())
                        {
                            if (ds.ShowDialog(this) != DialogResult.Cancel)
                            {
                                if (ds.DescribedItemsCount > 0)
                                {
                                    App.StatusText("Previews and thumbnails of your shared files are being uploaded to the Grouper web site.", PopupFlags.AlwaysNoHide);
                                    this.TellFriendsAboutNewPublicMedia(ds.ItemsActuallyShared);
                                }
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Shares one groovie file privately: the user picks groups and the file goes into the
		/// first group whose share call returns true.
		/// </summary>
		public void SharePrivateGroovieCommand(string grooviePath)
		{			
			ArrayList groups = this.GetUserSelectedGroups();
			if (groups.Count > 0)
			{
				BrowseGroupUserFolder(groups[0] as Group, App.AppInstance.CurrentUser, null);
				ArrayList collectedFiles = new ArrayList();
				collectedFiles.Add(grooviePath);

				bool first = true;
				foreach (Group g in groups)
				{
					IBrowseFolder folder = App.BrowseMgr.GetMembership(App.AppInstance.CurrentUser, g);
					
					if (folder != null &&
						folder is SharedFolder &&
						UIUtility.Singleton.ShareFiles(collectedFiles, folder as SharedFolder, first,null, null))
						break;
					
					first = false;
				}
			}
		}

		public void SharePublicGroovieCommand(string grooviePath)
		{			
			ArrayList collectedFiles = new ArrayList();
			collectedFiles.Add(grooviePath);

			this.ShareFilesPublicCommand(collectedFiles);
		}

		#endregion
		
		#region layout
		
		/// <summary>
		/// The splitter limits are computed once loaded and again on every resize.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.UpdateSplitters();
		}
		
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			this.UpdateSplitters();
		}

		/// <summary>
		/// Recomputes the splitter ranges from the current client size, but only with a window
		/// handle and while the parent window is not minimized.
		/// </summary>
		protected void UpdateSplitters()
		{
			if (!this.IsHandleCreated) return;
			
			if (this.vSplitter != null)
			{
				IntPtr owner = Win32NameSpace.W32.GetAncestor(this.Handle, 
					Win32NameSpace.W32.GA_PARENT);

				// A minimized parent reports a tiny client area, which would give limits such as
				// Xmax = 0 - 275 = -275.
				if (owner != IntPtr.Zero && !Win32NameSpace.W32.IsIconic(owner))
				{
					this.vSplitter.Xmin = 225;
					// The left column can be 225 pixels wide at least and must leave 275 pixels on
					// the right; at a width of 945, Xmax is 945 - 275 = 670.
					this.vSplitter.Xmax = this.ClientRectangle.Width - (225+50);
					this.vSplitter.ContainerResized();
				}
			}

			if (this.hsplit != null)
			{
				IntPtr owner = Win32NameSpace.W32.GetAncestor(this.Handle, 
					Win32NameSpace.W32.GA_PARENT);

				if (owner != IntPtr.Zero && !Win32NameSpace.W32.IsIconic(owner))
				{
					// The tree keeps at least four rows above the horizontal splitter: 118 + 4 *
					// 23 = 210 with the designer sizes.
					this.hsplit.Ymin = this.tree.Top + (this.tree.ItemHeight * 4);
					// The splitter stops 65 pixels above the bottom plus its own height: 600 - 65
					// - 4 = 531 at the default size.
					this.hsplit.Ymax = this.ClientRectangle.Height - 65 - this.hsplit.Height ;
					this.hsplit.ContainerResized();
				}
			}
		}

        /// <summary>
        /// Forces the selected node's view and action to run again by deselecting and then
        /// reselecting it with its action.
        /// </summary>
        public void ReselectCurrentTreeNode()
        {
            GNode n = this.tree.SelectedNode;
            this.tree.SelectNode(null, false);
            this.tree.SelectNode(n, true);
        }

		/// <summary>
		/// Everything in the left column takes the left rectangle's width; the activity list keeps
		/// its top and height, and mainview fills the right rectangle.
		/// </summary>
		private void OnVSplitMoved(object sender, Rectangle left, Rectangle right)
		{
			this.mainMenu.Width = left.Width;
			this.uc.Width = left.Width;
            this.tree.Width = left.Width;
			this.hsplit.Width = left.Width;
            this.activityList.Bounds =
                new Rectangle(0, this.activityList.Top, left.Width, this.activityList.Height);
			this.mainview.Bounds = right;
		}

		/// <summary>
		/// The tree ends where the upper area ends; the activity list fills the lower area from the
		/// left edge up to the vertical splitter.
		/// </summary>
		private void OnHSplitMoved(object sender, Rectangle above, Rectangle below)
		{
			this.tree.Height = above.Bottom - this.tree.Top;
			activityList.Bounds = Rectangle.FromLTRB(0,below.Top,this.vSplitter.Left, below.Bottom);
		}
		
		/// <summary>
		/// Places the frame at this user's saved bounds when LocationValid accepts them, otherwise
		/// centres a 945 by 600 window in the primary screen's working area.
		/// </summary>
		protected void SetUserLayout(User u)
		{
			int width = 945;
			int height = 600;

			UserSettings us = App.AppInstance.SharingManager.GetUserSettings(u);
			if (us != null && this.Form != null)
			{
				Rectangle r = us.MainWindowBounds;
				if (this.LocationValid(r))
				{
					this.Form.Bounds = r;
				}
				else
				{
					// With a working area of 1920 by 1040 at the origin this gives left 960 - 472
					// = 488 and top 520 - 300 = 220.
					Rectangle br = Screen.PrimaryScreen.WorkingArea;
					this.Form.Bounds = new Rectangle(br.Left+(br.Width/2)-(width/2),
						br.Top+(br.Height/2)-(height/2),
						width, height);
				}
			}
			else 
			{
				Rectangle br = Screen.PrimaryScreen.WorkingArea;
				this.Form.Bounds = new Rectangle(br.Left+(br.Width/2)-(width/2),
					br.Top+(br.Height/2)-(height/2),
					width, height);
			}

            App.AppInstance.PrimaryWindow.Form.Activate();

		}
		#endregion

		#region image thingies

		/// <summary>
		/// Refreshes every node of the group whose picture changed; calls from other threads are
		/// queued to the UI thread with BeginInvoke.
		/// </summary>
		private void OnGroupImageChanged(Group g) 
		{
			if (this.InvokeRequired) 
			{
				ProfileImageProvider.GroupImageChangedDelegate cb = 
					new ProfileImageProvider.GroupImageChangedDelegate(this.OnGroupImageChanged);

				this.BeginInvoke(cb, new object[] { g });
				return;
			}

			new NodeWalker(this.tree.Root, 
				new NodeWalker.TraverseNodeDelegate(GroupImageChangedTraversal),
				true, g);
		}

		/// <summary>
		/// NodeWalker callback: updates and redraws each node of the group, and reselects it when
		/// it is the selected node so its view shows the new picture; it returns true to visit the
		/// whole tree.
		/// </summary>
		protected bool GroupImageChangedTraversal(GNode n, object data)
		{
			if (n is GroupNode && data as Group == (n as GroupNode).Group) 
			{
				this.UpdateGroupNode(n as GroupNode,false);
				n.RefreshNode();
				
				if (this.tree.SelectedNode == n)
				{
                    this.ReselectCurrentTreeNode();
				}
			}

			return true;
		}

		/// <summary>
		/// Refreshes every member and contact node of the user, marshalling to the UI thread in the
		/// same way as OnGroupImageChanged.
		/// </summary>
		private void OnUserImageChanged(User u)
		{
			if (this.InvokeRequired) 
			{
				ProfileImageProvider.UserImageChangedDelegate cb = 
					new ProfileImageProvider.UserImageChangedDelegate(this.OnUserImageChanged);

				this.BeginInvoke(cb, new object[] { u });
				return;
			}

			new NodeWalker(this.tree.Root, 
				new NodeWalker.TraverseNodeDelegate(UserImageChangedTraversal),
				true, u);
		}

		protected bool UserImageChangedTraversal(GNode n, object data)
		{
			if (n is MemberNode && data as User == (n as MemberNode).User) 
			{
				this.UpdateMemberNode(n as MemberNode);
				n.RefreshNode();
			}

			if (n is BuddyNode && data as User == (n as BuddyNode).User) 
			{
				this.UpdateBuddyNode(n as BuddyNode);
				n.RefreshNode();
			}

			// A change to the current user also reselects the home node when it is selected, so
			// the home view is rebuilt.
			if (data as User == App.AppInstance.CurrentUser && 
				n is MyHomeNode && this.tree.SelectedNode == n) 
			{
				this.ReselectCurrentTreeNode();
			}
			return true;
		}

		/// <summary>
		/// Gives a group node its appearance and picture; the text is only reassigned when the
		/// group's name changed, and then the groups are re-sorted if sort is true.
		/// </summary>
		protected void UpdateGroupNode(GroupNode n,bool sort)
		{
			n.Appearance = this.groupsMembersAppearance;
			n.ImageIndexes[0] = new GImageIndex(this.kPILP,
				this.pilp.AddGroup(n.Group));
			
			if (n.Text != n.Group.Name) 
			{
				n.Text = n.Group.Name;
				if (sort) this.gpn.Sort(); 
			}
		}

		/// <summary>
		/// Rebuilds a member node: a leader badge as overlay (creator, co-leader or blank), the
		/// picture greyed when offline and the nickname in italic grey when offline.
		/// </summary>
		protected void UpdateMemberNode(MemberNode n)
		{
			n.Appearance = this.groupsMembersAppearance;

			if (n.Group.Creator == n.User) 
			{
				n.OverlayIndexes[0] = new GImageIndex(this.kRIP,this.rip.Add("EbtnLeader.png"));
			}
			else if(n.User.IsLeaderOf(n.Group))
			{
				n.OverlayIndexes[0] = new GImageIndex(this.kRIP,this.rip.Add("EbtnLeader_Co.png"));
			}
			else
			{
				n.OverlayIndexes[0] = new GImageIndex(this.kRIP,this.rip.Add("EbtnLeaderBlank.png"));
			}

			FText it = new FText();

            // loggedin is computed but the online flag comes from the host's state in this group
            // only.
            bool online = n.User.Host.IsOnlineIn(n.Group);
            bool loggedin = n.User.IsLoggedInTo(n.Group);

            // The current user's own node shows as online whatever the host reports.
            if (App.AppInstance.CurrentUser != null && App.AppInstance.CurrentUser == n.User)
                n.Online = true;

            else
                n.Online = online;

            GImageIndex mi = new GImageIndex(this.kPILP, this.pilp.AddUser(n.User));
            mi.Gray = !n.Online;
            n.ImageIndexes[0] = mi;
			
			it.Add(n.User.Nickname, 
                n.Online?UIPalette.Singleton.kTREE_FONT:UIPalette.Singleton.kTREE_FONT_ITALIC, 
                n.Online?UIPalette.Singleton.kTEXT_COLOR:Color.Gray);
			n.FText = it;
		}

		/// <summary>
		/// Rebuilds a contact node and returns true when its online flag changed; a contact counts
		/// as online when its host is online in any of the current user's groups.
		/// </summary>
		protected bool UpdateBuddyNode(BuddyNode n)
		{
			n.Appearance = this.contactsAppearance;
			
			bool bo = false;
			
			if (n.User != null)
			{
				// An existing picture index is reused and only its grey state changes; a new one
				// is made only when the node has none.
				GImageIndex i = n.ImageIndexes[0];
				if (i == null)
					i = new GImageIndex(this.kPILP, this.pilp.AddUser(n.User));

				if (App.AppInstance.CurrentUser != null)
				{
					if (App.AppInstance.CurrentUser == n.User)
					{
						bo = true;
					}
                    else
                    {
                        bo = n.User.Host.IsOnlineIn(App.AppInstance.CurrentUser.Groups);
                    }
				}
                else
                {
                    bo = false;
                }

			    i.Gray = !bo;
				n.ImageIndexes[0] = i;
			}
			
			bool ret = n.Online;
			
			n.Online = bo;
			
			FText it = new FText();
			
			it.Add(
				n.User.Nickname, 
                bo? UIPalette.Singleton.kTREE_FONT:UIPalette.Singleton.kTREE_FONT_ITALIC,
                bo?UIPalette.Singleton.kTEXT_COLOR:Color.Gray);
			n.FText = it;

			// The previous flag is captured above before Online is overwritten, so the result
			// reports a change in either direction.
			return ret != bo;
		}
		#endregion

		#region local directories

		/// <summary>
		/// Removes the user-added folder nodes under the files category and, for a user, sets the
		/// downloads and groovies paths and re-adds the saved folders.
		/// </summary>
		protected void InitializeMyMedia(User u)
		{
            this.mediaFolders = null;
			if (this.tpn == null) return;

            ArrayList myMedia = new ArrayList();
			
			// The nodes are gathered first and removed in a second loop because the children
			// collection cannot change while it is being enumerated.
			foreach(GNode n in this.tpn.Children)
			{
				if (n is DirectoryNode && 
                    n != this.tpn.MyDownloadsProxy &&  
                    n != this.tpn.MyGrooviesProxy) 
                {
                    myMedia.Add(n);
                }
			}

            foreach (GNode n in myMedia)
            {
                this.tpn.Children.Remove(n);
            }

            if (u == null) return;
				
			UserSettings us = App.AppInstance.SharingManager.GetUserSettings(u);
			if (us != null)
			{
				this.mediaFolders = new Hashtable();

				string sd = us.MyMediaFolders;
                string sdl = us.DownloadsPath;
				// An empty downloads path leaves the downloads node's path and icon unchanged.
				if (sdl != null && sdl.Length > 0)
				{
					this.tpn.MyDownloadsProxy.Path = sdl;
					this.tpn.MyDownloadsProxy.ImageIndexes.Add(
						new GImageIndex(kRIP, this.rip.Add("TreeIcon_Download.png")));
				}

				string sdg = us.MyGrooviesPath;
				if (sdg != null)
				{
					// A folder that cannot be created is passed over silently and the path is
					// still assigned.
					try
					{
						if (!Directory.Exists(sdg))
							Directory.CreateDirectory(sdg);
					}
					catch{}

					this.tpn.MyGrooviesProxy.Path = sdg;
					this.tpn.MyGrooviesProxy.ImageIndexes.Add(
						new GImageIndex(kRIP, this.rip.Add("TreeIcon_Groovie.png")));
				}

				if (sd != null)
				{
					// The saved folder list is one string joined with '*', so "C:\A*D:\B" yields
					// two folders; AddFolder skips entries it cannot resolve.
					string[] rgs = sd.Split('*');
					if (rgs != null) 
					{
						foreach(string s in rgs)
						{
							this.AddFolder(s, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a tree node for a local folder resolved through the shell, keyed by the shell's
		/// path so the same folder is not added twice, saves the list and can select the new node.
		/// </summary>
		public void AddFolder(string _path, bool select)
		{
            

			Folder fff = UIUtility.Singleton.NameSpace(_path);
			if (fff != null)
			{

				// The path reported by the folder's own shell item is used as the key and node
				// path rather than the argument as typed.
				FolderItem ddd = ((Shell32.Folder2)fff).Self;

                if (this.mediaFolders[ddd.Path] != null) return;

				string s = fff.Title;

				DirectoryNode dn = new DirectoryNode(ddd.Path, s);
				dn.ImageIndexes.Add(
					new GImageIndex(kRIP, this.rip.Add(dn.NodeIconName)));
				this.mediaFolders.Add(ddd.Path, dn);
				this.tpn.Children.Add(dn);
				// The list is saved after each addition, including the re-adds made by
				// InitializeMyMedia.
				this.UpdatePersistedMediaFolders();
				if (select)
				{
					this.tree.SelectNode(dn,true);
				}
			}
		}

		/// <summary>
		/// Removes the selected local folder node from the files category and from the saved list;
		/// other selections are ignored.
		/// </summary>
		public void RemoveCurrentLocalFolder() 
		{
			if (this.tree.SelectedNode == null || !(this.tree.SelectedNode is DirectoryNode))
				return;

			DirectoryNode rem = this.tree.SelectedNode as DirectoryNode;
			
			if (this.tpn != null && this.tpn.Children.Contains(rem))
			{
				this.tpn.Children.Remove(rem);
			}

			this.mediaFolders.Remove(rem.Path);
			this.UpdatePersistedMediaFolders();
		}

		/// <summary>
		/// Writes the current folder keys back as one '*'-joined string; with no folders the saved
		/// value is null, and the order follows the hashtable's enumeration.
		/// </summary>
		protected void UpdatePersistedMediaFolders()
		{
			if (App.AppInstance == null || 
				App.AppInstance.CurrentUserSetting == null)
				return;

			string sd = null;

			foreach(string s in this.mediaFolders.Keys)
			{
				if (sd == null) sd = s;
				else sd = sd + "*" + s;
			}

			App.AppInstance.CurrentUserSetting.MyMediaFolders = sd;

		}

		#endregion 

		#region tree node tooltips
        /// <summary>
        /// Shows a smart tip only for nodes that supply a control for one.
        /// </summary>
        private void tree_ShowSmartTip(Point p, GNode n)
        {
            Control c = n.GetSmartTipControl();
            if(c!=null)
            {
                GSmartTip.ShowSmartTip(p, c, false, this.Form, null);
            }
        }

		#endregion


		/// <summary>
		/// Builds an auto-sizing, bordered text box in the palette's colours that shows et while
		/// empty.
		/// </summary>
		protected GText GetTextBox(string et)
		{
			GText res = new GText();
			res.EmptyText = et;
			res.ForeColor = UIPalette.Singleton.kTEXT_COLOR;
			res.BackColor = UIPalette.Singleton.kLIGHT_STRIPE;
			res.AutoSize = true;
			res.BorderStyle = BorderStyle.FixedSingle;
			return res;
		}
		#region history
		/// <summary>
		/// Starts a fresh history; the back and forward buttons are wired only on the first call,
		/// and later calls unhook and dispose the previous history first.
		/// </summary>
		protected void ResetHistory()
		{
			if (this.history == null)
			{
				this.View.backElement.ElementClicked += new GUIElement.ClickDelegate(backElement_ElementClicked);
                this.View.forwardElement.ElementClicked += new GUIElement.ClickDelegate(forwardElement_ElementClicked);
			}
			else
			{
				this.history.OnHistoryChanged -= new GHistory.HistoryChangedDelegate(history_OnHistoryChanged);
				this.history.Dispose();
			}
			this.history = new GHistory();
			this.history.OnHistoryChanged += new GHistory.HistoryChangedDelegate(history_OnHistoryChanged);

			// Both buttons start disabled; history_OnHistoryChanged enables them as items are
			// added.
			this.View.backElement.Enabled = this.View.forwardElement.Enabled = false;
		}

		private void backElement_ElementClicked(object sender, EventArgs e)
		{
			GHistoryItem it = this.history.GoBack();
			if(it!=null)
				JumpHistory(it);
		}
		private void forwardElement_ElementClicked(object sender, EventArgs e)
		{
			GHistoryItem it = this.history.GoForward();
			if(it!=null)
				JumpHistory(it);
		}

        /// <summary>
        /// Replays a history item: each kind restores its node's saved state, selects the node
        /// without its action, brings back the browser location and shows the view, all inside a
        /// history lock.
        /// </summary>
        protected void JumpHistory(GHistoryItem item)
        {
            // Clicks can still arrive while the control is being torn down, and replay is skipped
            // then.
            if (this.IsDisposed || this.Disposing) return;

            using (GHistoryLock l = this.history.BeginHistoryNavigate())
            {
                if (item is GHTMLBrowserHistory)
                {
                    GHTMLBrowserHistory it = item as GHTMLBrowserHistory;
                    it.Node.NodeHistoryState = it.State;
                    this.tree.SelectNode(it.Node, false);
                    this.tree.MakeVisible(this.tree.SelectedNode);
                    // Marks the next HTML navigation as caused by replay, so
                    // HtmlView_OnBeforeBrowse does not record it as a new entry.
                    _navigateInitiatedInHistoryLock = true;
                    this.View.HtmlView.Navigate(it.Text);
                    this.View.ShowView(it.Node);                
                }

                else if (item is GActivityHistory)
                {
                    // Activity entries have no tree node, so the selection is cleared after
                    // showing the activity view.
                    this.View.ShowView(this.activityIView);
                    this.tree.SelectNode(null, false);                
                }
            
                else if (item is GLocalBrowserHistory)
                {
                    GLocalBrowserHistory it = item as GLocalBrowserHistory;
                    it.Node.NodeHistoryState = it.State;
                    this.tree.SelectNode(it.Node, false);
                    this.tree.MakeVisible(this.tree.SelectedNode);
                    this.View.LocalBrowser.BrowseTo(it.Text);
                    this.View.ShowView(it.Node);
                }
            
                else if (item is GShareBrowserHistory)
                {
                    GShareBrowserHistory it = item as GShareBrowserHistory;
                    it.Node.NodeHistoryState = it.State;
                    this.tree.SelectNode(it.Node, false);
                    this.tree.MakeVisible(this.tree.SelectedNode);
                    this.View.ShareBrowser.Browse(it.Folder);
                    this.View.ShowView(it.Node);
                }

                else if (item is GPublicShareBrowserHistory)
                {
                    GPublicShareBrowserHistory it = item as GPublicShareBrowserHistory;
                    it.Node.NodeHistoryState = it.State;
                    this.tree.SelectNode(it.Node, false);
                    this.tree.MakeVisible(this.tree.SelectedNode);
                    // Uses InternalBrowseToPublic so the public browser's history handler is
                    // attached before browsing.
                    this.InternalBrowseToPublic(it.Folder);
                    this.View.ShowView(it.Node);
                }

                else if (item is GNodeHistory)
                {
                    GNodeHistory it = item as GNodeHistory;
                    it.Node.NodeHistoryState = it.State;
                    // Plain node entries are reselected with the node action, which rebuilds the
                    // view from the restored state.
                    this.tree.SelectNode(it.Node, true);
                    this.tree.MakeVisible(this.tree.SelectedNode);
                }
            }
        }

		private void history_OnHistoryChanged(GHistory sender, bool canGoBack, bool canGoForward)
		{
			this.View.backElement.Enabled = canGoBack;
			this.View.forwardElement.Enabled = canGoForward;
		}

		private void LocalBrowser_OnAfterBrowse(Folder folder, string path)
		{
			if(folder==null || path==null || this.tree==null || this.tree.SelectedNode==null)
				return;

			// The entry stores the browser's current path rather than the path argument.
			GLocalBrowserHistory it = new GLocalBrowserHistory(this.tree.SelectedNode as GViewNode, this.View.LocalBrowser.CurrentPath);
			this.history.AddHistoryItem(it);		
		}

		private void ShareBrowser_OnAfterBrowse(IBrowseFolder folder)
		{
			if(this.tree!=null && this.View!=null && this.View.ShareBrowser!=null)
			{	
				GShareBrowserHistory it = new GShareBrowserHistory(this.tree.SelectedNode as GViewNode, View.ShareBrowser.CurrentFolder);
				this.history.AddHistoryItem(it);
			}
		}

        private void PublicShareBrowser_OnAfterBrowse(IBrowseFolder folder)
        {
            GPublicShareBrowserHistory it = new GPublicShareBrowserHistory(this.tree.SelectedNode as GViewNode, View.MyPublicSharesBrowser.CurrentFolder);
            this.history.AddHistoryItem(it);
        }

		// have to do this because of the flash weirdness... If we don't use this method, 
		// navigate will cause history to change after the first browse
		bool _navigateInitiatedInHistoryLock = false;
		/// <summary>
		/// Records a top-frame HTML navigation as a history entry for the selected node;
		/// navigations flagged by JumpHistory are skipped once and the flag is cleared.
		/// </summary>
		private bool HtmlView_OnBeforeBrowse(string url, string strTargetFrame)
		{
			if(!this._navigateInitiatedInHistoryLock)
			{
				// Navigations aimed at a named frame are not recorded, so pages with frames add
				// one entry per top-level page.
				if(strTargetFrame==null || (strTargetFrame != null && strTargetFrame.Trim().Length==0))
				{
					GHTMLBrowserHistory it = new GHTMLBrowserHistory(this.tree.SelectedNode as GViewNode, url);
					this.history.AddHistoryItem(it);
				}
			}
			if(this._navigateInitiatedInHistoryLock)
				this._navigateInitiatedInHistoryLock = false;

			return false;
		}

        /// <summary>
        /// Shared view for the activity details; OnShowActivityDetails and JumpHistory both show
        /// it.
        /// </summary>
        protected ActivityDetailsIView activityIView = new ActivityDetailsIView();
        private void OnShowActivityDetails()
        {
            this.tree.SelectNode(null, false);
            this.View.ShowView(this.activityIView);
            this.history.AddHistoryItem(new GActivityHistory());
        }

        /// <summary>
        /// Keeps the public-site node selection in step with where the HTML view goes, comparing
        /// the URL case-insensitively, e.g. ".../Members/..." selects the user-profiles node.
        /// </summary>
        private bool HtmlView_OnBeforeNavigate(string URL, string targetFrameName)
        {
            // Each test is separate, so a URL matching several parts ends on the last node
            // matched; selection is made without the node action so the navigation in progress is
            // not replaced.
            if (URL.ToLower().IndexOf("/members/") != -1 &&
                (this.tree.SelectedNode != this.psn.UserNode))
                this.tree.SelectNode(this.psn.UserNode, false);

            if (URL.ToLower().IndexOf("/globalmedia/") != -1 &&
                (this.tree.SelectedNode != this.psn.MediaNode))
                this.tree.SelectNode(this.psn.MediaNode, false);

            if (URL.ToLower().IndexOf("/groupprofiles/") != -1 &&
                (this.tree.SelectedNode != this.psn.GroupNode))
                this.tree.SelectNode(this.psn.GroupNode, false);

            return false;
        }

		#endregion

		private void OnBrowseTest(object sender, System.EventArgs e)
		{
			using (GBrowseTest gbt = new GBrowseTest())
				UIUtility.Singleton.ShowDialogSmart(gbt);			
		}

        /// <summary>
        /// Marks the group's node with a chat overlay when a chat message arrives for it; this uses
        /// overlay slot 0, the same slot member nodes use for their leader badge.
        /// </summary>
        private void IMManager_OnGroupChatMessage(Group group, User userFrom)
        {
            if (this.gpn != null)
            {
                GroupNode node = this.gpn.FindGroupNode(group);
                if (node != null)
                {
                    node.OverlayIndexes[0] = new GImageIndex(this.kRIP, this.rip.Add("AiconChat.png"));
                }
            }
        }
        /// <summary>
        /// Clears the chat overlay once the user has joined that group's conversation.
        /// </summary>
        private void IMManager_OnJoinedGroupConversation(Group group)
        {
            if (this.gpn != null)
            {
                GroupNode node = this.gpn.FindGroupNode(group);
                if (node != null)
                {
                    node.OverlayIndexes[0] = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the Groups submenu each time the View menu opens, listing the current user's
        /// groups sorted by name.
        /// </summary>
        private void viewMenu_Popup(object sender, EventArgs e)
        {
            this.groupsElement.GetMenuItem().MenuItems.Clear();

            if (App.AppInstance.CurrentUser != null)
            {
                ArrayList a = new ArrayList(App.AppInstance.CurrentUser.Groups);
                a.Sort(new GroupNameSorter());
                // Starting at -1 makes the first column hold 26 groups: the check sees 25 on the
                // 27th group, which starts a new column, and i restarts at 0, so later columns
                // also hold 26.
                int i = -1;

                foreach (Group g in a)
                {
                    GUIElement gui = new GUIElement(g.Name, new GUIElement.ClickDelegate(MenuGroupClicked), new GroupClickEventArgs(g));

                    if (i++ >= 25)
                    {
                        gui.GetMenuItem().Break = true;
                        i = 0;
                    }
                    this.groupsElement.GetMenuItem().MenuItems.Add(gui.GetMenuItem());
                }
            }
        }

        /// <summary>
        /// Orders groups by name ignoring case; the same reference compares equal and a null sorts
        /// before any group.
        /// </summary>
        private class GroupNameSorter : IComparer
        {
			public int Compare(Object x, Object y)
			{
				Grouper.Network.Group g = x as Grouper.Network.Group;
				Grouper.Network.Group h = y as Grouper.Network.Group;
			    if (g == h)
			        return 0;
			    if (g == null)
			        return -1;
			    if (h == null)
			        return 1;
			    return String.Compare(g.Name, h.Name, true);
			}
		}

        /// <summary>
        /// Keeps the downloads node pointing at the user's downloads path when host settings change
        /// it.
        /// </summary>
        void HostSettings_HostSettingsChanged()
        {
            // has the user changed his download path from the server?
            if (BriraRex.Core.App.AppInstance.CurrentUserSetting != null &&
                this.tpn.MyDownloadsProxy.Path != BriraRex.Core.App.AppInstance.CurrentUserSetting.DownloadsPath)
                this.tpn.MyDownloadsProxy.Path = BriraRex.Core.App.AppInstance.CurrentUserSetting.DownloadsPath;
        }

        private void OnShareAdobeClicked(object sender, EventArgs e)
        {
            GAdobePhotoAlbumImporter.ImportAdobeAlbum();
        }

        private void OnVPTest(object sender, EventArgs e)
        {
        }
    }
}
