/*
 * Represents one user's membership in one group as a tree node. Its menu and toolbar depend on who
 * that user is relative to the current user. IM and mail appear when the commands allow them,
 * removal and invite-privilege toggles appear for the group creator, and sharing and profile
 * editing appear on the user's own node. Browse and listen submenus appear when the two users
 * share an online group. Browse, listen and text searches run on the user's membership folder for
 * this group. As in GroupNode, an optional _folder chooses what activation browses to and is saved
 * and restored through NodeHistoryState.
 */
namespace Grouper.CustomControls
{
	using Microsoft.Win32;
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System.Resources;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Windows.Forms;
	using System.Collections;

	using BriraRex.Core;
	using Grouper.Network;
	using Grouper.Sharing;

	using BriraRex.Browsing;
	using Grouper.History;

	/// <summary>
	/// Summary description for MemberNode.
	/// </summary>
	public class MemberNode : GBrowseSearchNode
	{
		/// <summary>
		/// The member and the group this node pairs; only the constructor sets them.
		/// </summary>
		protected User user;
		protected Group group;

		public class MemberNodeHistoryState : GNodeHistoryState
		{
			public IBrowseFolder Folder;

			public MemberNodeHistoryState(IBrowseFolder folder)
			{
				Folder = folder;
			}
		}

		public User User
		{
			get { return user; }
		}

		public Group Group
		{
			get { return group; }
		}

		protected bool online = false;

		public bool Online
		{
			get { return online; }
			set { online = value; }
		}

		/// <summary>
		/// When null, activation browses the membership folder for User in Group; when set, it
		/// browses this folder instead. A folder that is a search result turns searching off.
		/// </summary>
		private IBrowseFolder _folder = null;

		public IBrowseFolder Folder
		{
			get { return _folder; }
			set { _folder = value; }
		}

		public MemberNode(Group g, User u) : base()
		{
			this.user = u;
			this.group = g;
		}

		/// <summary>
		/// Builds the menu after the base items. The order is IM and mail (each only if the command
		/// allows it), then creator-only removal, then Share Files on the own node, then the
		/// privilege toggle, the browse and listen submenus, and the profile entries.
		/// </summary>
		public override void GetContextMenuItems(ContextMenu menu)
		{
			base.GetContextMenuItems (menu);

			// Options for the current user being chatted with or emailed

			if(App.AppInstance.Commands.CanIMUser(User))
			{
				menu.MenuItems.Add(new GUIElement("Send Instant Message", new GUIElement.ClickDelegate(SendIM)).GetMenuItem());
			}

			if(App.AppInstance.Commands.CanMiniMailUser(User))
			{
				menu.MenuItems.Add(new GUIElement("Send Email", new GUIElement.ClickDelegate(SendMiniMail)).GetMenuItem());
			}

			// A creator can remove any member but themselves.
			if(App.AppInstance.CurrentUser != User && App.AppInstance.CurrentUser.IsCreatorOf(Group))
			{
				menu.MenuItems.Add(new GUIElement("Remove from Group", new GUIElement.ClickDelegate(RemoveMember)).GetMenuItem());
			}

			if(App.AppInstance.CurrentUser == User)
			{
				menu.MenuItems.Add(new GUIElement("Share Files", new GUIElement.ClickDelegate(SharePrivately)).GetMenuItem());
			}
				
			// Options for the current user being a creator of the this node's group.
			if (App.AppInstance.CurrentUser.IsCreatorOf(Group) && this.User != App.AppInstance.CurrentUser)
			{
				// The toggle follows leader status: a leader is offered removal of invite
				// privileges, and any other member is offered the grant.
				if (this.User.IsLeaderOf (Group))
					menu.MenuItems.Add(new GUIElement("Remove Invite Privileges", new GUIElement.ClickDelegate(RemovePrivilege)).GetMenuItem());
				else
					menu.MenuItems.Add(new GUIElement("Add Invite Privileges", new GUIElement.ClickDelegate(AddPrivilege)).GetMenuItem());
			}

			// Options for a user a common group
			if (User.GetCommonOnlineGroup(App.AppInstance.CurrentUser) !=null)
			{
				// Browsing and listening need a group in which both users are online; without one,
				// both submenus are left out.
				MenuItem browse = new GUIElement("Browse " + User.Nickname + "'s:").GetMenuItem();

				browse.MenuItems.Add(new GUIElement("Public Media", new GUIElement.ClickDelegate(BrowsePublicMedia)).GetMenuItem());
				browse.MenuItems.Add(new GUIElement("Favorites", new GUIElement.ClickDelegate(BrowseFavorites)).GetMenuItem());
				browse.MenuItems.Add(new GUIElement("Popular", new GUIElement.ClickDelegate(BrowsePopular)).GetMenuItem());
				browse.MenuItems.Add(new GUIElement("Video + Images", new GUIElement.ClickDelegate(BrowseMedia)).GetMenuItem());
				browse.MenuItems.Add(new GUIElement("Music", new GUIElement.ClickDelegate(BrowseMusic)).GetMenuItem());

				menu.MenuItems.Add(browse);

				// Listen Search
				MenuItem listen = new GUIElement("Listen to " + User.Nickname + "'s:").GetMenuItem();

				listen.MenuItems.Add(new GUIElement("Random Music", new GUIElement.ClickDelegate(Listen)).GetMenuItem());
				listen.MenuItems.Add(new GUIElement("Fresh Music", new GUIElement.ClickDelegate(ListenFresh)).GetMenuItem());
				listen.MenuItems.Add(new GUIElement("Popular Music", new GUIElement.ClickDelegate(ListenPopular)).GetMenuItem());

				menu.MenuItems.Add(listen);
			}

			// The separator and View Public Profile appear on every member node; Edit Profile
			// appears only on the current user's own node.
			menu.MenuItems.Add("-");
			menu.MenuItems.Add(new GUIElement("View Public Profile", new GUIElement.ClickDelegate(ViewPublicProfile)).GetMenuItem());
			if (User == App.AppInstance.CurrentUser)
				menu.MenuItems.Add(new GUIElement("Edit Profile", new GUIElement.ClickDelegate(EditProfile)).GetMenuItem());
		}

		/// <summary>
		/// Both privilege handlers call the same command; the flag picks revoke (false) or grant
		/// (true).
		/// </summary>
		private void RemovePrivilege(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ChangeMembershipLeader(Group, User, false);
		}

		private void AddPrivilege(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ChangeMembershipLeader(Group, User, true);
		}

		private void RemoveMember(object sender, EventArgs args)
		{
			// The command takes an array, which here holds only this member.
			App.AppInstance.Commands.RemoveMembersCommand(new User[] { User }, Group);
		}

		private void SendIM(object sender, EventArgs args)
		{
			App.AppInstance.Commands.IMUser(User);
		}

		private void SendMiniMail(object sender, EventArgs args)
		{
			App.AppInstance.Commands.MiniMailUser(User);
		}

		private void ViewProfile(object sender, EventArgs args)
		{
			App.AppInstance.PrimaryWindow.ShowUserWebProfile(this.User);
		}

		private void BrowsePublicMedia(object sender, EventArgs args)
		{
			App.AppInstance.Commands.ShowUserWebMedia(this.User);
		}

		// SEARCH METHODS FOR GROUP MEMBERS
		private void BrowseFavorites(object sender, EventArgs e)
		{
			BrowseSearch(FavoriteSearch());
		}
		
		private void BrowsePopular(object sender, EventArgs e)
		{
			BrowseSearch(PopularSearch());
		}

		private void BrowseMedia(object sender, EventArgs e)
		{
			BrowseSearch(VideoImageSearch());
		}

		private void BrowseMusic(object sender, EventArgs e)
		{
			BrowseSearch(MusicSearch());
		}
		//----------------------------------

		// LISTEN
		private void Listen(object sender, EventArgs e)
		{
			((IBrowseFolder)App.BrowseMgr.GetMembership(User, Group)).StartSearch(RandomMusic());
		}

		/// <summary>
		/// Listen handlers start the search directly on the membership folder and open no results
		/// view, unlike BrowseSearch.
		/// </summary>
		private void ListenFresh(object sender, EventArgs e)
		{
			((IBrowseFolder)App.BrowseMgr.GetMembership(User, Group)).StartSearch(FreshMusic());
		}

		private void ListenPopular(object sender, EventArgs e)
		{
			((IBrowseFolder)App.BrowseMgr.GetMembership(User, Group)).StartSearch(PopularMusic());
		}
		//----------------------------------

		private void ViewPublicProfile(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ShowUserWebProfile(User.ID.Value);
		}
		
		private void EditProfile(object sender, EventArgs e)
		{
			App.AppInstance.Commands.EditMyProfileCommand();
		}

		public override Control GetSmartTipControl()
		{
			// This mirrors the group node's debug tip but dumps this user's state; outside
			// debugging mode it returns null.
			if (!App.AppInstance.DebuggingEnabled)
				return null;

			StringBuilder output = new StringBuilder();
			StringWriter outputStringWriter = new StringWriter(output);
			IndentedTextWriter outputWriter = new IndentedTextWriter (outputStringWriter, "   ");

			this.User.Dump (outputWriter);

			outputWriter.Close();

			TextRegion tr = new TextRegion();
			tr.Font = new Font("Lucida Console", 8);
			tr.Text = output.ToString();
			tr.HAlign = StringAlignment.Near;
			tr.AutoSize();
			return tr;
		}

		private void OnSearch(string searchTerm)
		{
			// A user with no common online group cannot be searched. A message box says so, and no
			// search starts.
			if(User.GetCommonOnlineGroup(App.AppInstance.CurrentUser)==null) 
			{
				EWM.MessageBox("This user is currently offline and can't be searched.", 
					"The user is offline", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			BrowseSearch(Search(searchTerm));
		}

		/// <summary>
		/// Starts the search on the membership folder for User in Group, then shows the results as
		/// a private search folder for this node.
		/// </summary>
		protected override void BrowseSearch(SearchResults results)
		{
			((IBrowseFolder)App.BrowseMgr.GetMembership(User, Group)).StartSearch(results);

			App.AppInstance.PrimaryWindow.BrowseUserPrivateSearchFolder(results, this);
		}

		#region GNode Implementation
		public override GView.ViewTypes ViewType
		{
			get { return GView.ViewTypes.ShareBrowser; }
		}

		public override void DoNodeAction(GView view)
		{
			// With no stored folder, activation falls back to the membership folder for User in
			// Group. The base action runs after the browse.
			if (_folder != null)
				App.AppInstance.PrimaryWindow.InternalBrowseTo(_folder);
			else
				App.AppInstance.PrimaryWindow.InternalBrowseTo(App.AppInstance.BrowseManager.GetMembership(User, Group));
			base.DoNodeAction (view);
		}

		/// <summary>
		/// Starts from the base toolbar, or from an empty list when that is null. Share Files is
		/// added only on the user's own node, and IM and Mini Mail only when the same checks as the
		/// menu allow them.
		/// </summary>
		public override ArrayList GetToolBarItems()
		{
			ArrayList toolBarItems = base.GetToolBarItems();
			if (toolBarItems == null)
				toolBarItems = new ArrayList();
			if(App.AppInstance.CurrentUser == User)
				toolBarItems.Add(new GToolBarItem(new GUIElement("Share Files", new GUIElement.ClickDelegate(SharePrivately)), "DTB_Share.png"));
			if(App.AppInstance.Commands.CanIMUser(User))
				toolBarItems.Add(new GToolBarItem(new GUIElement("IM", new GUIElement.ClickDelegate(SendIM)), "DTB_IM.png"));
			if(App.AppInstance.Commands.CanMiniMailUser(User))
				toolBarItems.Add(new GToolBarItem(new GUIElement("Mini Mail", new GUIElement.ClickDelegate(SendMiniMail)), "DTB_MiniMail.png"));
			return toolBarItems;
		}

		private void SharePrivately(object sender, EventArgs e)
		{
			App.AppInstance.Commands.SharePrivateCommand(Group);
		}
		#endregion

		#region GBSearchNode Implementation

		/// <summary>
		/// Searching is disabled while the stored folder is itself a search result.
		/// </summary>
		public override bool AllowSearch
		{
			get { return !(_folder is Grouper.Sharing.ISearchResults); }
		}

		public override string SearchText
		{
			get { return null; }
		}
		#endregion

		#region History handling

		/// <summary>
		/// The getter captures the current folder, including null. The setter restores it from a
		/// MemberNodeHistoryState.
		/// </summary>
		public override GNodeHistoryState NodeHistoryState
		{
			get
			{
				return new MemberNodeHistoryState(_folder);
			}
			set
			{
				_folder = (value as MemberNodeHistoryState).Folder;
			}
		}
		#endregion

		#region DragDrop

		/// <summary>
		/// Only the current user's own node accepts drops. It takes shell files, or a non-empty
		/// ArrayList with at least one GItemBrowser holding a SharedFile. Every list entry is read
		/// as a GItemBrowser.
		/// </summary>
		public override bool ValidDrop(DragEventArgs e)
		{
			if(App.AppInstance.CurrentUser == this.User)
			{
				if (e.Data.GetDataPresent(DataFormats.FileDrop))
					return true;

				if (e.Data.GetDataPresent(typeof(System.Collections.ArrayList)))
				{
					ArrayList dataArray = e.Data.GetData(typeof(System.Collections.ArrayList)) as ArrayList;

					if(dataArray.Count > 0)
					{
						foreach (Object thingie in dataArray)
						{
							if((thingie as GItemBrowser).GrouperItem is SharedFile)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Acts only on the current user's own node. Shell files are added to that user's
		/// membership folder for this group, and dragged shared files are sent privately to this
		/// group by their local paths. On other members' nodes nothing runs, not even the base
		/// drop.
		/// </summary>
		public override void HandleDrop(DragEventArgs e)
		{
			if(App.AppInstance.CurrentUser == this.User)
			{
				if (e.Data.GetDataPresent(DataFormats.FileDrop)) 
				{
					string[] files = e.Data.GetData (System.Windows.Forms.DataFormats.FileDrop) as string[];
					
					Membership m = App.AppInstance.CurrentUserSetting.GetMembership(this.Group);
					
					if(m !=null)
						((SharedFolder) m).AddFiles(files, DummyIShareFeedback.Dummy, null);
				}

				if (e.Data.GetDataPresent(typeof(System.Collections.ArrayList)))
				{
					ArrayList filesToSend = new ArrayList();

					ArrayList dataArray = e.Data.GetData(typeof(System.Collections.ArrayList)) as ArrayList;

					if(dataArray.Count > 0)
					{
						foreach (Object thingie in dataArray)
						{
							if((thingie as GItemBrowser).GrouperItem is SharedFile)
							{
								filesToSend.Add(((thingie as GItemBrowser).GrouperItem as SharedFile).LocalPath);
							}
						}
					}

					// The target list always holds just this node's group. The share command is
					// skipped when no shared files were collected.
					ArrayList groupsToSend = new ArrayList();
					groupsToSend.Add(Group);

					if(filesToSend.Count > 0)
						App.AppInstance.PrimaryWindow.ShareFilesPrivateCommand(filesToSend, groupsToSend);
				}

				base.HandleDrop(e);
			}
		}

		#endregion
	}
}
