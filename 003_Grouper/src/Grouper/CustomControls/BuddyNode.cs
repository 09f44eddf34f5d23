/*
 * Represents one member (a User) as a node that either shows the member's web page or browses one
 * of their shared folders, depending on whether Folder is set. The Folder value drives ViewType,
 * DoNodeAction and the toolbar button. It is saved and restored through NodeHistoryState, so
 * history navigation returns to the same mode. Context menu and toolbar entries call
 * App.AppInstance commands and windows. Search entries build result sets through the base class
 * and pass them to BrowseSearch, which starts the search on the member's groups and shows the
 * results in the primary window.
 */
namespace Grouper.CustomControls
{
	using System;
	using System.Collections;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;
	using Grouper.CustomControls;
	using BriraRex.Browsing;
	using Grouper.Network;
	using Grouper.Sharing;	 
    using BriraRex.Core;
    using SHDocVw;

	public class BuddyNode : GBrowseSearchNode
	{
		protected User u;
		public User User
		{
			get { return u; }
		}

	    protected bool online = false;
	    public bool Online
	    {
	        get { return online; }
	        set { online = value; }
	    }

        /// <summary>
        /// Null means the node shows the member's homepage in the HTML view; non-null means it
        /// browses this shared folder. The toolbar, view type and node action all branch on it.
        /// </summary>
        private IBrowseFolder _folder = null;

        public IBrowseFolder Folder
        {
            get { return _folder; }
            set { _folder = value; }
        }

		public BuddyNode(User _u)
		{
			u = _u;
		}
    
		/// <summary>
		/// Builds the menu in a fixed order after the base items. Messaging entries appear only
		/// when Commands allows them. The browse and listen submenus appear only when the current
		/// user shares an online group with this member. Then come a separator and the public
		/// profile link. Edit Profile appears only when this member equals the current user by ==.
		/// </summary>
		public override void GetContextMenuItems( ContextMenu menu )
        {
			base.GetContextMenuItems(menu);
			
			if( App.AppInstance.Commands.CanIMUser( User ) )
				menu.MenuItems.Add( new GUIElement("Send Instant Message", new GUIElement.ClickDelegate(SendIM)).GetMenuItem() );

            if( App.AppInstance.Commands.CanMiniMailUser( User ) )
                menu.MenuItems.Add( new GUIElement("Send Email", new GUIElement.ClickDelegate(SendMiniMail)).GetMenuItem() );

            if( User.GetCommonOnlineGroup( App.AppInstance.CurrentUser ) != null)
            {
                MenuItem browseMenu = new GUIElement("Browse " + User.Nickname + "'s:").GetMenuItem();
                browseMenu.MenuItems.Add(new GUIElement("Favorites", new GUIElement.ClickDelegate(BrowseFavorites)).GetMenuItem());
                browseMenu.MenuItems.Add(new GUIElement("Popular", new GUIElement.ClickDelegate(BrowsePopular)).GetMenuItem());
                browseMenu.MenuItems.Add(new GUIElement("Video + Images", new GUIElement.ClickDelegate(BrowseMedia)).GetMenuItem());
                browseMenu.MenuItems.Add(new GUIElement("Music", new GUIElement.ClickDelegate(BrowseMusic)).GetMenuItem());

                menu.MenuItems.Add(browseMenu);

                MenuItem listenToMenu = new GUIElement("Listen to " + User.Nickname + "'s:").GetMenuItem();
                listenToMenu.MenuItems.Add(new GUIElement("Random Music", new GUIElement.ClickDelegate(Listen)).GetMenuItem());
                listenToMenu.MenuItems.Add(new GUIElement("Fresh Music", new GUIElement.ClickDelegate(ListenFresh)).GetMenuItem());
                listenToMenu.MenuItems.Add(new GUIElement("Popular Music", new GUIElement.ClickDelegate(ListenPopular)).GetMenuItem());

                menu.MenuItems.Add(listenToMenu);
            }

            menu.MenuItems.Add( "-" );
			menu.MenuItems.Add( new GUIElement("View Public Profile", new GUIElement.ClickDelegate(ViewPublicProfile)).GetMenuItem() );

            if (User == App.AppInstance.CurrentUser)
            {
                menu.MenuItems.Add( new GUIElement("Edit Profile", new GUIElement.ClickDelegate(EditProfile)).GetMenuItem() );
            }
		}

		private void SendIM(object sender, EventArgs args) { App.AppInstance.Commands.IMUser(User); }
        private void SendMiniMail(object sender, EventArgs args) { App.AppInstance.Commands.MiniMailUser(User); }
		private void BrowseFavorites(Object sender, EventArgs e) { BrowseSearch(FavoriteSearch()); }
		private void BrowsePopular(Object sender, EventArgs e) { BrowseSearch(PopularSearch()); }
		private void BrowseMedia(Object sender, EventArgs e) { BrowseSearch(VideoImageSearch()); }
		private void BrowseMusic(Object sender, EventArgs e) { BrowseSearch(MusicSearch()); }
		/// <summary>
		/// Unlike BrowseSearch, the three listen handlers only start the search on the member's
		/// groups; they do not open the results folder in the primary window.
		/// </summary>
		private void Listen(Object sender, EventArgs e) { App.BrowseMgr.GetMemberGroups(User).StartSearch( RandomMusic() ); }
        private void ListenFresh(object sender, EventArgs e) { App.BrowseMgr.GetMemberGroups(User).StartSearch(FreshMusic()); }
        private void ListenPopular(object sender, EventArgs e) { App.BrowseMgr.GetMemberGroups(User).StartSearch(PopularMusic()); }
		private void ViewPublicProfile(Object sender, EventArgs e) { App.AppInstance.Commands.ShowUserWebProfile(User.ID.Value); }
        private void EditProfile(Object sender, EventArgs e) { App.AppInstance.Commands.EditMyProfileCommand(); }

		/// <summary>
		/// Returns a tip only when debugging is enabled, showing User.Dump output written through
		/// an IndentedTextWriter that indents with three spaces. The writers are disposed before
		/// ToString, which still reads the StringBuilder's text.
		/// </summary>
		public override Control GetSmartTipControl()
		{
			if( !App.AppInstance.DebuggingEnabled )
				return null;
			StringBuilder strBuilder = new StringBuilder();
			using( TextWriter writer = new StringWriter(strBuilder) )
			{
				using( IndentedTextWriter writer2 = new IndentedTextWriter(writer, "   ") )
				{
					User.Dump(writer2);
				}
			}

			return new GenericSmartTip(strBuilder.ToString(), null);
		}

		/// <summary>
		/// A null common online group is treated as the member being offline, so a message box is
		/// shown and no search starts.
		/// </summary>
		private void OnSearch( string searchTerm )
		{
            if (User.GetCommonOnlineGroup(App.AppInstance.CurrentUser) == null)
            {
                EWM.MessageBox("This user is currently offline and can't be searched.", "The user is offline", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

			BrowseSearch(Search(searchTerm));
		}
		/// <summary>
		/// Starts the search on the member's groups first, then opens the private search folder for
		/// the same results with this node attached.
		/// </summary>
		protected override void BrowseSearch(SearchResults results)
		{
			App.BrowseMgr.GetMemberGroups(User).StartSearch(results);
            App.AppInstance.PrimaryWindow.BrowseUserPrivateSearchFolder(results, this);
		}
        public override GView.ViewTypes ViewType
        {
            get 
            {
                if (_folder == null)
                {
                    return GView.ViewTypes.HTML;
                }
                else
                {
                    return GView.ViewTypes.ShareBrowser;
                }
            }
        }

        /// <summary>
        /// With no folder, navigates to the member page built from both the current user's ID and
        /// this member's ID; otherwise browses to the folder. The base action runs in both cases.
        /// </summary>
        public override void DoNodeAction(GView view)
        {
            if (_folder == null)
            {
                App.AppInstance.PrimaryWindow.HomePageNavigate(Pages.HomePages.GetMemberPage(App.AppInstance.CurrentUser.ID, User.ID), this);
            }
            else
            {
                App.AppInstance.PrimaryWindow.InternalBrowseTo(_folder);
            }
            base.DoNodeAction(view);
        }
        /// <summary>
        /// The base list may be null, so a fresh list is used. The added button offers the mode not
        /// currently shown: groups from the homepage, or the homepage from a folder.
        /// </summary>
        public override ArrayList GetToolBarItems()
        {
            ArrayList toolbarItems =  base.GetToolBarItems();
            if (toolbarItems == null)
            {
                toolbarItems = new ArrayList();
            }
            if (_folder == null)
            {
                toolbarItems.Add(new GToolBarItem(new GUIElement("Browse " + User.Nickname + "'s groups",
                                                             new GUIElement.ClickDelegate(BrowseGroups)),
                                              "DTB_BrowseGroups.png"));
            }
            else
            {
                toolbarItems.Add(new GToolBarItem(new GUIElement("View " + User.Nickname + "'s homepage",
                                                             new GUIElement.ClickDelegate(ViewHomepage)),
                                              "DTB_BrowseMembers.png"));
                
            }
            return toolbarItems;
        }

        private void BrowseGroups(object sender, EventArgs e)
        {
            App.AppInstance.PrimaryWindow.BrowseToMemberGroups(User);
        }
        private void ViewHomepage(object sender, EventArgs e)
        {
                       App.AppInstance.PrimaryWindow.ViewUserHomepage(User);
        }
        public override bool AllowSearch
        {
            get { return true; }
        }
        public override string SearchText
        {
            get { return User.Nickname; }
        }
        /// <summary>
        /// Starts at once with no online check, unlike OnSearch.
        /// </summary>
        public override void StartSearch(string searchText)
        {
            BrowseSearch(Search(searchText));
        }
        /// <summary>
        /// The results are labelled "Searching " followed by the nickname.
        /// </summary>
        public void Search(ISearchQuery q)
        {
            BrowseSearch(Search(q, "Searching " + User.Nickname));
        }
        /// <summary>
        /// The getter snapshots the current folder. The setter expects a BuddyNodeHistoryState,
        /// such as one the getter returned, and restores its folder; a null folder returns the node
        /// to homepage mode.
        /// </summary>
        public override GNodeHistoryState NodeHistoryState
        {
            get
            {
                return new BuddyNodeHistoryState(_folder);
            }
            set
            {
                _folder = (value as BuddyNodeHistoryState).Folder;
            }
        }

        /// <summary>
        /// Holds only the folder, since that is the only state the node needs to rebuild its view.
        /// </summary>
        public class BuddyNodeHistoryState : GNodeHistoryState
        {
            public IBrowseFolder Folder;

            public BuddyNodeHistoryState(IBrowseFolder folder)
            {
                Folder = folder;
            }
        }
	}
}
