/*
 * Root tree node for the user's own files. Its constructor builds five children: public shares, My
 * Groovies, Completed Downloads, incoming transfers and outgoing transfers. It keeps each in a
 * field, so the read-only properties hand those same instances to other code. Each context menu
 * item calls one browsing method on the primary window. Selecting the node opens the user's files
 * home page in the HTML view, and its toolbar button lets the user pick a folder to add.
 */
namespace Grouper.CustomControls
{
	using BriraRex.Browsing;
	using BriraRex.Core;
	using BriraRex.Forms;
	using Grouper.History;
	using Grouper.Sharing;
	using System;
	using System.Collections;
	using System.Windows.Forms;
	
	public class MyGrouperFilesProxyNode : GViewNode
	{
		/// <summary>
		/// These fields are assigned in the constructor, each to the same object that is added to
		/// Children.
		/// </summary>
		protected DownloadsProxyNode	downloadProxy;
		protected UploadsProxyNode		uploadProxy;
		protected MyPublicSharesNode	mySharesNode;
		protected DirectoryNode			myDownloadsProxy;
		protected DirectoryNode			myGrooviesProxy;
		
		public DownloadsProxyNode DownloadProxy
		{
			get
			{
				return this.downloadProxy;
			}
		}
		
		public UploadsProxyNode UploadProxy
		{
			get
			{
				return this.uploadProxy;
			}
		}
		
		public MyPublicSharesNode MySharesNode
		{
			get
			{
				return this.mySharesNode;
			}
		}
		
		public DirectoryNode MyDownloadsProxy
		{
			get
			{
				return this.myDownloadsProxy;
			}
		}
		
		public DirectoryNode MyGrooviesProxy
		{
			get
			{
				return this.myGrooviesProxy;
			}
		}
		
		public MyGrouperFilesProxyNode()
		{
			Text = String.Format( "My Grouper Files" );
			
			// Children are added in this order, so this is the order they have in Children.
			mySharesNode = new MyPublicSharesNode();
			this.Children.Add( mySharesNode );
			
			myGrooviesProxy = new DirectoryNode( "My Groovies" );
			this.Children.Add( myGrooviesProxy );
			
			myDownloadsProxy = new DirectoryNode( "Completed Downloads" );
			this.Children.Add( myDownloadsProxy );
			
			downloadProxy = new DownloadsProxyNode();
			this.Children.Add( downloadProxy );
		
			uploadProxy = new UploadsProxyNode();
			this.Children.Add( uploadProxy );
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			base.GetContextMenuItems( menu );
			
			menu.MenuItems.Add( new GUIElement( "Browse My Public Shares", new GUIElement.ClickDelegate( this.BrowseMyPublicShares ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "View Incoming Files", new GUIElement.ClickDelegate( this.ViewIncoming ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "View Outgoing Files", new GUIElement.ClickDelegate( this.ViewOutgoing ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "Browse Completed Downloads", new GUIElement.ClickDelegate( this.BrowseMyDownloads ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "Browse My Groovies", new GUIElement.ClickDelegate( this.BrowseMyGroovies ) ).GetMenuItem() );
		}
		
		private void BrowseMyPublicShares( object sender, EventArgs e )
		{
			App.AppInstance.PrimaryWindow.ShowMyPublicShares();
		}
		
		private void BrowseMyDownloads( object sender, EventArgs e )
		{
			App.AppInstance.PrimaryWindow.BrowseCompletedDownloads();
		}
		
		private void BrowseMyGroovies( object sender, EventArgs e )
		{
			App.AppInstance.PrimaryWindow.BrowseMyGroovies();
		}
		
		private void ViewIncoming( object sender, EventArgs e )
		{
			App.AppInstance.PrimaryWindow.BrowseDownloads();
		}
		
		private void ViewOutgoing( object sender, EventArgs e )
		{
			App.AppInstance.PrimaryWindow.BrowseUploads();
		}

		public override Control GetSmartTipControl()
		{
			return null;
		}
		
		public override GView.ViewTypes ViewType
		{
			get
			{
				return GView.ViewTypes.HTML;
			}
		}
		
		public override void DoNodeAction( GView view )
		{
			// The base action runs first. The page address comes from the current user's ID.
			base.DoNodeAction( view );
			
			App.AppInstance.PrimaryWindow.HomePageNavigate( Pages.HomePages.GetMyFilesPage( App.AppInstance.CurrentUser.ID ), this );
		}
		
		public override ArrayList GetToolBarItems()
		{
			ArrayList tasks = base.GetToolBarItems();
			
			// A null base list is replaced with a new one so the Add Folder button can be
			// appended.
			if ( null == tasks )
			{
				tasks = new ArrayList();
			}
			
			tasks.Add( new GToolBarItem( new GUIElement( "Add Folder", new GUIElement.ClickDelegate( this.AddFolder ) ), "DTB_AddFolder.png" ) );
			
			return tasks;
		}
		
		private void AddFolder( object sender, EventArgs e )
		{
			// The using block disposes the browser however the dialog ends.
			using ( GFolderBrowser browser = new GFolderBrowser() )
			{
				// The dialog can create new folders, and the chosen path does not have to exist
				// yet.
				browser.AllowNew = true;
				browser.MustExist = false;
				
				// The dialog is shown modally, owned by the primary window's view. Only an OK
				// result passes the selected path on; any other result adds nothing.
				DialogResult result = browser.ShowDialog( App.AppInstance.PrimaryWindow.View );
				if ( DialogResult.OK == result )
				{
					App.AppInstance.PrimaryWindow.AddFolder( browser.SelectedPath, true );
				}
			}
		}
		
		public override bool AllowSearch
		{
			get
			{
				return false;
			}
		}
		
		public override string SearchText
		{
			get
			{
				return null;
			}
		}
	}
}
