/*
 * Represents one group as a tree node. It builds its context menu and toolbar from the current
 * user's role in the group, accepts dropped files or member items, and runs browse, listen and
 * free-text searches over the group's members. The optional _folder field sets the node's mode.
 * When it is null, activating the node opens the group home page and history goes through
 * GNodeHistory. When it is set, activation browses into that folder and no history item is
 * produced. NodeHistoryState saves and restores _folder, so moving through history restores the
 * mode as well as the folder.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.CodeDom.Compiler;

using System.Text;

using BriraRex.Core;
using Grouper.Sharing;
using Grouper.Network;

using BriraRex.Browsing;
using Grouper.History;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary for GroupNode.
	/// </summary>
	public class GroupNode : GBrowseSearchNode
	{
		/// <summary>
		/// The group this node stands for; only the constructor sets it, and Group exposes it
		/// read-only.
		/// </summary>
		protected Group group;

		/// <summary>
		/// Snapshot of the node's browse folder. NodeHistoryState returns it, and its setter takes
		/// it back to restore where the node was pointing.
		/// </summary>
		public class GroupNodeHistoryState : GNodeHistoryState
		{
			public IBrowseFolder Folder;

			public GroupNodeHistoryState(IBrowseFolder folder)
			{
				Folder = folder;
			}			
		}

		/// <summary>
		/// Null means home page mode. A non-null value switches ViewType, HistoryItem,
		/// DoNodeAction, the toolbar and AllowSearch to folder-browsing behavior.
		/// </summary>
		private IBrowseFolder _folder = null;

		public Group Group
		{
			get { return group; }
		}

		public IBrowseFolder Folder
		{
			get { return _folder; }
			set { _folder = value; }
		}

		public GroupNode(Group g) : base()
		{
			this.group = g;
		}

		#region DragDrop

		/// <summary>
		/// Accepts a drag carrying shell files. It also accepts an ArrayList holding at least one
		/// GItemBrowser whose item is an IBrowseMembership owned by someone not yet in this group.
		/// It returns on the first qualifying entry, so a list holding only existing members or
		/// other object types is refused.
		/// </summary>
		public override bool ValidDrop(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				return true;

			if (e.Data.GetDataPresent(typeof(System.Collections.ArrayList)))
			{
				ArrayList dataArray = e.Data.GetData(typeof(System.Collections.ArrayList)) as ArrayList;

				foreach (Object thingie in dataArray)
				{
					if( thingie is GItemBrowser 
						&& (thingie as GItemBrowser).GrouperItem is IBrowseMembership
						&& !((thingie as GItemBrowser).GrouperItem as IBrowseMembership).Owner.IsMemberOf(this.Group))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Handles the two drop kinds independently. Shell files are added to the current user's
		/// membership folder for this group, and dragged memberships become invitations. A drag
		/// carrying both formats does both, and the base class then handles the drop as well.
		/// </summary>
		public override void HandleDrop(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) 
			{
				string[] files = e.Data.GetData (System.Windows.Forms.DataFormats.FileDrop) as string[];
				
				// This is null when the current user holds no membership in this group; the
				// dropped files are then ignored.
				Membership m = App.AppInstance.CurrentUserSetting.GetMembership(this.Group);
				
				if(m !=null)
					((SharedFolder) m).AddFiles(files, DummyIShareFeedback.Dummy, null);
			}

			if (e.Data.GetDataPresent(typeof(System.Collections.ArrayList)))
			{
				ArrayList dataArray = e.Data.GetData(typeof(System.Collections.ArrayList)) as ArrayList;

				ArrayList itemsToInvite = new ArrayList();

				// Unlike ValidDrop, this loop does not filter out existing members, so the owner
				// of every dragged membership is collected.
				foreach (Object thingie in dataArray)
				{
					if(thingie is GItemBrowser
						&& (thingie as GItemBrowser).GrouperItem is IBrowseMembership)
					{
						itemsToInvite.Add(((thingie as GItemBrowser).GrouperItem as IBrowseMembership).Owner);
					}
				}

				// The invite command is issued only when at least one owner was collected, so a
				// list without memberships invites no one.
				if(itemsToInvite.Count > 0)
					App.AppInstance.Commands.InviteFriendsToGroupCommand(itemsToInvite,Group);
			}
			
			base.HandleDrop(e);
		}

		#endregion

		/// <summary>
		/// Adds to the base items in a fixed order. Leaders get Send Invitation and everyone else
		/// gets Request Invitation. Leave appears only for members who are not the creator, and
		/// Delete only for the creator. Share, mail and chat follow, then the browse and listen
		/// submenus, then the profile entries after a separator.
		/// </summary>
		public override void GetContextMenuItems(ContextMenu menu)
		{
			base.GetContextMenuItems (menu);

			if(App.AppInstance.CurrentUser.IsLeaderOf(Group))
				menu.MenuItems.Add(new GUIElement("Send Invitation", new GUIElement.ClickDelegate(SendInvite)).GetMenuItem());
			else
				menu.MenuItems.Add(new GUIElement("Request Invitation", new GUIElement.ClickDelegate(RequestInvite)).GetMenuItem());

			if (App.AppInstance.CurrentUser.IsMemberOf(Group) && !App.AppInstance.CurrentUser.IsCreatorOf(Group))
				menu.MenuItems.Add(new GUIElement("Leave Group", new GUIElement.ClickDelegate(LeaveGroup)).GetMenuItem());

			if (App.AppInstance.CurrentUser.IsCreatorOf(Group))
				menu.MenuItems.Add(new GUIElement("Delete Group", new GUIElement.ClickDelegate(DeleteGroup)).GetMenuItem());

			menu.MenuItems.Add(new GUIElement("Share Files", new GUIElement.ClickDelegate(Share)).GetMenuItem());
			menu.MenuItems.Add(new GUIElement("Mini Mail", new GUIElement.ClickDelegate(MiniMail)).GetMenuItem());
			menu.MenuItems.Add(new GUIElement("Begin Group Chat", new GUIElement.ClickDelegate(GroupChat)).GetMenuItem());

			// Browse the group in question
			string possesiveName = Group.Name;
			// Example: a group named Hikers gives "Browse Hikers:", while Chess Club gives "Browse
			// Chess Club's:". The check is case-sensitive and looks only for a trailing lowercase
			// s.
			if (!Group.Name.EndsWith("s"))
				possesiveName += "'s";
			possesiveName += ":";

			MenuItem browse = new GUIElement("Browse " + possesiveName).GetMenuItem();
			browse.MenuItems.Add(new GUIElement("Favorites", new GUIElement.ClickDelegate(BrowseFavorites)).GetMenuItem());
			browse.MenuItems.Add(new GUIElement("Most Popular", new GUIElement.ClickDelegate(BrowsePopular)).GetMenuItem());
			browse.MenuItems.Add(new GUIElement("Video + Pictures", new GUIElement.ClickDelegate(BrowseGraphics)).GetMenuItem());
			browse.MenuItems.Add(new GUIElement("Music", new GUIElement.ClickDelegate(BrowseMusic)).GetMenuItem());
			menu.MenuItems.Add(browse);

			MenuItem listen = new GUIElement("Listen to " + possesiveName).GetMenuItem();
			listen.MenuItems.Add(new GUIElement("Random Music", new GUIElement.ClickDelegate(Listen)).GetMenuItem());
			listen.MenuItems.Add(new GUIElement("Fresh Music", new GUIElement.ClickDelegate(ListenFresh)).GetMenuItem());
			listen.MenuItems.Add(new GUIElement("Popular Music", new GUIElement.ClickDelegate(ListenPopular)).GetMenuItem());
			menu.MenuItems.Add(listen);

			bool publicly = Group.Listed;
			bool imTheCreator = App.AppInstance.CurrentUser.IsCreatorOf(Group);
			// The separator is added only when a profile item follows it. An unlisted group seen
			// by a non-creator therefore gets neither the separator nor any profile entry.
			if (publicly || imTheCreator)
			{
				menu.MenuItems.Add("-");
				if (publicly)
					menu.MenuItems.Add(new GUIElement("View Group Profile", new GUIElement.ClickDelegate(ViewGroupProfile)).GetMenuItem());
				if (imTheCreator)
					menu.MenuItems.Add(new GUIElement("Edit Group Profile", new GUIElement.ClickDelegate(EditGroupProfile)).GetMenuItem());
			}
		}

		private void Share(object sender, EventArgs args)
		{
			App.AppInstance.Commands.SharePrivateCommand(Group);
		}
		
		private void MiniMail(object sender, EventArgs args)
		{
			App.AppInstance.Commands.MiniMailGroup(Group.ID.Value);
		}

		private void GroupChat(object sender, EventArgs args)
		{
			App.AppInstance.Commands.JoinGroupConversation(Group.ID.Value);
		}

		private void ViewGroupProfile(object sender, EventArgs args)
		{
			App.AppInstance.Commands.ShowGroupProfile(Group);
		}

		private void EditGroupProfile(object sender, EventArgs args)
		{
			App.AppInstance.Commands.EditGroupProfile(Group.ID);
		}

		private void LeaveGroup(object sender, EventArgs args)
		{
			App.AppInstance.Commands.LeaveGroupCommand (this.Group);
		}

		private void DeleteGroup (object sender, EventArgs group)
		{
			App.AppInstance.Commands.DeleteGroupCommand (this.Group);
		}

		private void SendInvite (object sender, EventArgs group)
		{
			App.AppInstance.Commands.InviteCommand (this.Group);
		}

		private void RequestInvite (object sender, EventArgs group)
		{
			App.AppInstance.Commands.InviteCommand (this.Group);
		}

		/// <summary>
		/// Starts the given search on the group's member collection, then opens the primary
		/// window's results view for this node. A result set with a null query is dropped first, so
		/// nothing is searched or shown.
		/// </summary>
		protected override void BrowseSearch(SearchResults results)
		{
			if (results.Query == null)
				return;

			App.BrowseMgr.GetGroupMembers(this.Group).StartSearch(results);

			App.AppInstance.PrimaryWindow.BrowseGroupSearchFolder(results, this);
		}

		#region Group Methods

		// SEARCH METHODS FOR GROUPS
		private void BrowseFavorites(object sender, EventArgs e)
		{
			BrowseSearch(FavoriteSearch());
		}
		
		private void BrowsePopular(object sender, EventArgs e)
		{
			BrowseSearch(PopularSearch());
		}

		private void BrowseGraphics(object sender, EventArgs e)
		{
			BrowseSearch(VideoImageSearch());
		}

		private void BrowseMusic(object sender, EventArgs e)
		{
			BrowseSearch(MusicSearch());
		}
		//---------------------

		// LISTEN METHODS FOR GROUPS
		private void ListenSearch(ListenSearchResults results)
		{
			// Listen searches run over this group's members.
			App.BrowseMgr.GetGroupMembers(this.Group).StartSearch(results);
		}

		/// <summary>
		/// Listen handlers only start the search on the group's members. Unlike BrowseSearch, they
		/// open no results view and skip the null-query check.
		/// </summary>
		private void Listen(object sender, EventArgs e)
		{
			ListenSearch(RandomMusic());
		}

		private void ListenFresh(object sender, EventArgs e)
		{
			ListenSearch(FreshMusic());
		}

		private void ListenPopular(object sender, EventArgs e)
		{
			ListenSearch(PopularMusic());
		}
		//---------------------

		#endregion

		public override Control GetSmartTipControl()
		{
			// The tip exists only in debugging mode; otherwise null means no tip. It shows the
			// group's Dump output, indented three spaces per level, in a left-aligned, auto-sized
			// text region.
			if (!App.AppInstance.DebuggingEnabled)
				return null;

			StringBuilder output = new StringBuilder();
			StringWriter outputStringWriter = new StringWriter(output);
			IndentedTextWriter outputWriter = new IndentedTextWriter (outputStringWriter, "   ");

			this.Group.Dump (outputWriter);

			// Closing flushes the writer chain, so the builder holds the whole dump before it is
			// read.
			outputWriter.Close();

			TextRegion tr = new TextRegion();
			tr.Font = new Font("Lucida Console", 8);
			tr.Text = output.ToString();
			tr.HAlign = StringAlignment.Near;
			tr.AutoSize();
			return tr;
		}

		/// <summary>
		/// Runs a free-text search over the group's members through BrowseSearch.
		/// </summary>
		private void OnSearch(string searchTerm)
		{
			BrowseSearch(Search(searchTerm));
		}
		#region GNode Implementation
		/// <summary>
		/// Home page mode uses the Glog view; folder mode uses the share browser.
		/// </summary>
		public override GView.ViewTypes ViewType
		{
			get 
			{
				if(_folder == null)
					return GView.ViewTypes.Glog;
				else
					return GView.ViewTypes.ShareBrowser;
			}
		}

		/// <summary>
		/// Only home page mode yields a history entry; in folder mode this returns null.
		/// </summary>
		public override GHistoryItem HistoryItem 
		{
			get 
			{
				if(_folder == null)
					return new GNodeHistory(this);
				else
					return null;
			}
		}

		/// <summary>
		/// In home page mode, the view's glog viewer is first pointed at this group. The primary
		/// window then navigates to the group page built from the current user's ID and the group
		/// ID. Folder mode browses straight into the folder instead. In both modes the base action
		/// runs last.
		/// </summary>
		public override void DoNodeAction(GView view)
		{
			if(_folder == null)
			{
				view.GroupHomePage.GlogViewer.Group = this.Group;
				App.AppInstance.PrimaryWindow.GroupHomePageNavigate(Pages.HomePages.GetGroupPage(App.AppInstance.CurrentUser.ID, this.Group.ID), this);
			}
			else
			{
				App.AppInstance.PrimaryWindow.InternalBrowseTo(_folder);
			}
			base.DoNodeAction (view);
		}

		/// <summary>
		/// Starts from the base toolbar, or from an empty list when that is null. It adds Share,
		/// then an invitation button chosen the same way as in the context menu. The homepage
		/// button is added only in folder mode, giving a route back to the group home page.
		/// </summary>
		public override ArrayList GetToolBarItems()
		{
			ArrayList toolBarItems = base.GetToolBarItems();
			if (toolBarItems == null)
				toolBarItems = new ArrayList();
			toolBarItems.Add(new GToolBarItem(new GUIElement("Share Files", new GUIElement.ClickDelegate(Share)), "DTBSharePrivateOneGroup.png"));
			if(App.AppInstance.CurrentUser.IsLeaderOf(Group))
				toolBarItems.Add(new GToolBarItem(new GUIElement("Send Invitation", new GUIElement.ClickDelegate(SendInvite)), "DTB_InviteFriends.png"));
			else
				toolBarItems.Add(new GToolBarItem(new GUIElement("Request Invitation", new GUIElement.ClickDelegate(RequestInvite)), "DTB_InviteFriends.png"));
			if(_folder != null)
				toolBarItems.Add(new GToolBarItem(new GUIElement("View Group Homepage", new GUIElement.ClickDelegate(ViewGroupHomepage)), "DTB_BrowseGroups.png"));
			return toolBarItems;
		}

		private void BrowseGroupMembers(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.BrowseToGroupMembers(Group);
		}

		private void ViewGroupHomepage (object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.ViewGroupHomepage(Group);
		}

		#endregion

		#region GBSearchNode Implementation

		/// <summary>
		/// Searching is disabled while the node shows a folder that is itself a search result.
		/// </summary>
		public override bool AllowSearch
		{
			get { return !(_folder is Grouper.Sharing.ISearchResults); }
		}

		public override string SearchText
		{
			get { return null; }
		}

		public override void StartSearch(string searchText)
		{
			BrowseSearch(Search(searchText));
		}

		/// <summary>
		/// Runs a structured query whose results are labeled with the group name, for example
		/// "Searching Hikers".
		/// </summary>
		public void Search(ISearchQuery q)
		{
			BrowseSearch (Search(q, "Searching " + this.Group.Name));
		}
		#endregion

		#region History handling

		/// <summary>
		/// The getter captures the current folder, including null for home page mode. The setter
		/// restores it from a GroupNodeHistoryState.
		/// </summary>
		public override GNodeHistoryState NodeHistoryState
		{
			get
			{
				return new GroupNodeHistoryState(_folder);
			}
			set
			{
				_folder = (value as GroupNodeHistoryState).Folder;
			}
		}
		#endregion
	}
}
