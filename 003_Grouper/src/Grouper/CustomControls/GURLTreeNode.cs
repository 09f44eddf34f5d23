/*
 * Defines two nodes for the main view tree: a home node that opens the user's home page in the
 * HTML view, and a directory node that browses a local folder in the MyMedia view. Both build on
 * GViewNode and append their context menu and toolbar entries after what the base returns. Each
 * entry's click handler forwards to App.AppInstance commands or to the primary window. A directory
 * node's extra entries depend on whether its Path matches the current user's groovies or downloads
 * path, and those checks read the settings each time they run.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using BriraRex.Browsing;
using BriraRex.Core;
using Grouper.Sharing;
using Grouper.History;

namespace Grouper.CustomControls
{
	public class MyHomeNode : GViewNode
	{

		/// <summary>
		/// Sets a fixed caption; setting Text through GNode clears the cached width and asks the
		/// tree to redraw this node.
		/// </summary>
		public MyHomeNode() : base()
		{
			Text = "Home";
		}

		public override Control GetSmartTipControl()
		{
			return null;
		}

		/// <summary>
		/// Calls the base first so its items stay at the top, then appends the four home actions in
		/// a fixed order.
		/// </summary>
		public override void GetContextMenuItems(ContextMenu menu)
		{
			base.GetContextMenuItems (menu);

			// "Edit Profile"
			(menu.MenuItems as IList).Add(new GUIElement("Edit Profile", new GUIElement.ClickDelegate(this.EditProfile)).GetMenuItem());
			// "View my Public Profile"
			(menu.MenuItems as IList).Add(new GUIElement("View my Public Profile", new GUIElement.ClickDelegate(this.ViewProfile)).GetMenuItem());
			// "Choose Signature Video"
			(menu.MenuItems as IList).Add(new GUIElement("Choose Signature Video", new GUIElement.ClickDelegate(this.ChooseSignatureVideo)).GetMenuItem());
			// "Check for Invites"
			(menu.MenuItems as IList).Add(new GUIElement("Check for Invites", new GUIElement.ClickDelegate(this.CheckForInvites)).GetMenuItem());
		}

		private void EditProfile(object sender, EventArgs e)
		{
			App.AppInstance.Commands.EditMyProfileCommand();
		}

		private void ViewProfile(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.ShowUserWebProfile(App.AppInstance.CurrentUser);
		}

		private void ChooseSignatureVideo(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ChooseSignatureVideo();
		}

		private void CheckForInvites(object sender, EventArgs e)
		{
			App.AppInstance.Commands.CheckForInvitesCommand();
		}

		public override string NodeIconName
		{
			get
			{
				return "ButtonsHome2.png";
			}
		}

		public override GView.ViewTypes ViewType
		{
			get
			{
				return GView.ViewTypes.HTML;
			}
		}

		/// <summary>
		/// Runs the base action, then navigates the primary window to the home page looked up by
		/// the current user's ID, passing this node along.
		/// </summary>
		public override void DoNodeAction(GView view)
		{
			base.DoNodeAction (view);

			App.AppInstance.PrimaryWindow.HomePageNavigate(Pages.HomePages.GetHomePage(App.AppInstance.CurrentUser.ID), this);
		}

		/// <summary>
		/// Unlike DirectoryNode, the home node turns search off.
		/// </summary>
		public override bool AllowSearch 
		{ 
			get { return false; } 
		}

		public override string SearchText 
		{ 
			get { return null; } 
		}
	}

	public class DirectoryNode : GViewNode
	{
		protected string path;						// local directory (with full path" in Expanded mode)
		public string Path
		{
			get {return path;}
			// Setting Path refreshes the displayed Text, but a node built with a title keeps
			// showing that title.
			set 
			{ 
				path = value;
				UpdateText();
			}
		}
	    
		protected string title;
		public string Title
		{
			get {return title;}
		}
		
		/// <summary>
		/// This is plain string equality with the settings path, so a path that differs only in
		/// letter case or by a trailing separator does not match.
		/// </summary>
		public bool IsMyGroovies
		{
			get 
			{ 
				return (Path == App.AppInstance.CurrentUserSetting.MyGrooviesPath);
			}
		}

		public bool IsMyDownloads
		{
			get { 
				return (Path == App.AppInstance.CurrentUserSetting.DownloadsPath); } 
		}

		public DirectoryNode(string p, string t)
		{
			path = p;
			title = t;
			UpdateText();
		}
		/// <summary>
		/// Leaves path null, so only the title gives this node its text.
		/// </summary>
		public DirectoryNode(string t)
		{
			title = t;
			UpdateText();
		}

		/// <summary>
		/// A non-null title always wins. Otherwise the last path segment is shown: "C:\Media\Clips"
		/// gives "Clips". A root such as "C:\" has no file name, so the whole path is shown
		/// instead.
		/// </summary>
		public void UpdateText()
		{
			if(title != null)
			{
				 Text = title;
				return;
			}

			// update the text
			string t = System.IO.Path.GetFileName(Path);
			if ((t == null) || (t.Length == 0))
				Text = Path;
			else
				Text = t;
		}

		/// <summary>
		/// The two checks are independent, so if the groovies and downloads paths are the same
		/// folder, both groups of three items are appended.
		/// </summary>
		public override void GetContextMenuItems(ContextMenu menu)
		{
			base.GetContextMenuItems (menu);

			if(this.IsMyGroovies)
			{
				// "Create a Groovie"
				(menu.MenuItems as IList).Add(new GUIElement("Create a Groovie", new GUIElement.ClickDelegate(this.CreateGroovie)).GetMenuItem());
				// "Share a Groovie Publicly"
				(menu.MenuItems as IList).Add(new GUIElement("Share a Groovie Publicly", new GUIElement.ClickDelegate(this.SharePublicGroovie)).GetMenuItem());
				// "Share a Groovie Privately"
				(menu.MenuItems as IList).Add(new GUIElement("Share a Groovie Privately", new GUIElement.ClickDelegate(this.SharePrivateGroovie)).GetMenuItem());
			}

			if(this.IsMyDownloads)
			{
				// "Browse Downloads Folder"
				(menu.MenuItems as IList).Add(new GUIElement("Browse Downloads Folder", new GUIElement.ClickDelegate(this.BrowseDownloadsFolder)).GetMenuItem());
				// "Share Download Publicly"
				(menu.MenuItems as IList).Add(new GUIElement("Share Download Publicly", new GUIElement.ClickDelegate(this.SharePublicDownload)).GetMenuItem());
				// "Share DownloadPrivately"
				(menu.MenuItems as IList).Add(new GUIElement("Share DownloadPrivately", new GUIElement.ClickDelegate(this.SharePrivateDownload)).GetMenuItem());
			}
		}

		private void BrowseDownloadsFolder(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ExploreDownloadsFolder();
		}

		private void SharePublicDownload(object sender, EventArgs e)
		{
			App.AppInstance.Commands.SharePublicCommand();
		}

		/// <summary>
		/// Unlike SharePrivate, this passes no path to the window.
		/// </summary>
		private void SharePrivateDownload(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePrivateCommand();
		}

		private void CreateGroovie(object sender, EventArgs e)
		{
			// The null is cast to ArrayList to select that overload of CreateVideoEditorCommand.
			App.AppInstance.Commands.CreateVideoEditorCommand((ArrayList)null);
		}

		private void SharePublicGroovie(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePublicGroovieCommand(this.Path);
		}

		private void SharePrivateGroovie(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePrivateGroovieCommand(this.Path);
		}
	
		public override Control GetSmartTipControl()
		{
			return null;
		}

		public override string NodeIconName
		{
			get
			{
				return "TreeIcon_Generic.png";
			}
		}

		public override GView.ViewTypes ViewType
		{
			get
			{
				return GView.ViewTypes.MyMedia;
			}
		}

		/// <summary>
		/// Runs the base action first, then the primary window browses to Path; a node built with
		/// only a title passes a null path.
		/// </summary>
		public override void DoNodeAction(GView view)
		{
            base.DoNodeAction(view);

			App.AppInstance.PrimaryWindow.LocalBrowseTo(Path);
		}

        /// <summary>
        /// The base implementation in GViewNode returns null, so a new list is created here in that
        /// case. Downloads is tested before groovies, so a folder matching both gets the downloads
        /// buttons. Any other folder gets the four generic buttons, the only set that includes
        /// Remove Folder.
        /// </summary>
        public override System.Collections.ArrayList GetToolBarItems()
        {
            System.Collections.ArrayList toolBarItems = base.GetToolBarItems();
            if (null == toolBarItems)
            {
                toolBarItems = new ArrayList();
            }
            if (this.IsMyDownloads)
            {
                // "Explore Downloads Folder"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Explore Downloads Folder",
                    new GUIElement.ClickDelegate(this.Explore)), "DTB_OpenFolder.png"));
                // "Share Downloads Publicly"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Share Downloads Publicly",
                    new GUIElement.ClickDelegate(this.SharePublic)), "DTB_AddtoPublicShares.png"));
                // "Share Downloads Privately"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Share Downloads Privately",
                    new GUIElement.ClickDelegate(this.SharePrivate)), "DTB_Share.png"));
            }
            else if (this.IsMyGroovies)
            {
                // "Explore Groovies Folder"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Explore Groovies Folder",
                    new GUIElement.ClickDelegate(this.Explore)), "DTB_OpenFolder.png"));
                // "Share Groovies Publicly"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Share Groovies Publicly",
                    new GUIElement.ClickDelegate(this.ShareGrooviesPublic)), "DTB_AddtoPublicShares.png"));
                // "Share Groovies Privately"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Share Groovies Privately",
                    new GUIElement.ClickDelegate(this.ShareGrooviesPrivate)), "DTB_Share.png"));
            }
            else
            {
                // "Remove Folder"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Remove Folder",
                    new GUIElement.ClickDelegate(this.RemoveFolder)), "DTB_RemoveFolder.png"));
                // "Explore Folder"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Explore Folder",
                    new GUIElement.ClickDelegate(this.Explore)), "DTB_OpenFolder.png"));
                // "Share Publicly"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Share Publicly",
                    new GUIElement.ClickDelegate(this.SharePublic)), "DTB_AddtoPublicShares.png"));
                // "Share Privately"
                toolBarItems.Add(new GToolBarItem(new GUIElement("Share Privately",
                    new GUIElement.ClickDelegate(this.SharePrivate)), "DTB_Share.png"));
            }
            return toolBarItems;
        }

		/// <summary>
		/// Reads the groovies path from settings at click time instead of using this node's Path.
		/// </summary>
		private void ShareGrooviesPrivate(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePrivateGroovieCommand(App.AppInstance.CurrentUserSetting.MyGrooviesPath);
		}

		private void ShareGrooviesPublic(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePublicGroovieCommand(App.AppInstance.CurrentUserSetting.MyGrooviesPath);
		}

		/// <summary>
		/// Explore, SharePublic and SharePrivate are shared by the toolbar sets and act on this
		/// node's Path.
		/// </summary>
		private void Explore(object sender, EventArgs e)
		{
			App.AppInstance.Commands.ExplorerFolder(this.Path);
		}

		private void SharePrivate(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePrivateCommand(this.Path);
		}

		private void SharePublic(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePublicCommand(this.Path);
		}

		/// <summary>
		/// Asks for confirmation first; only a Yes answer proceeds. The window then removes its
		/// current local folder rather than one named by this node.
		/// </summary>
		private void RemoveFolder(object sender, EventArgs e)
		{
            DialogResult result = GNotifyDialog.ShowNotification(GNotifyDialog.NotificationType.removeFolder);
            if (result == DialogResult.Yes)
            {
            	App.AppInstance.PrimaryWindow.RemoveCurrentLocalFolder();
            }
		}

		public override bool AllowSearch 
		{ 
			get { return true;} 
		}

		public override string SearchText 
		{ get { return null;} 
		}
	}
}
