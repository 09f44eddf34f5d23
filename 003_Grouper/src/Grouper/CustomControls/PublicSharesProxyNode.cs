/*
 * Root tree node for the public directory. Its constructor builds three children (media, members
 * and groups) and keeps each in a field that a read-only property exposes to other code. Selecting
 * the node opens the public home page in the HTML view. Searches typed here go to the public media
 * search, the same one the media child uses. Each context menu item calls one app command or
 * window method.
 */
namespace Grouper.CustomControls
{
	using BriraRex.Browsing;
	using BriraRex.Core;
	using Grouper.History;
	using System;
	using System.Windows.Forms;
	
	public class PublicSharesProxyNode : GViewNode
	{
		protected PublicMediaNode		mediaNode;
		protected UserProfilesNode		userNode;
		protected GroupProfilesNode		groupsNode;
		
		public PublicMediaNode MediaNode
		{
			get
			{
				return this.mediaNode;
			}
		}
		
		public UserProfilesNode UserNode
		{
			get
			{
				return this.userNode;
			}
		}
		
		public GroupProfilesNode GroupNode
		{
			get
			{
				return this.groupsNode;
			}
		}
		
		public PublicSharesProxyNode()
		{
			Text = String.Format( "Public Directory" );
			
			mediaNode = new PublicMediaNode();
			// This adds the child through the MediaNode property, which returns the field assigned
			// just above.
			this.Children.Add( MediaNode );
			
			userNode = new UserProfilesNode();
			this.Children.Add( userNode );
			
			// The order of these adds is the order the three nodes have in Children.
			groupsNode = new GroupProfilesNode();
			this.Children.Add( groupsNode );
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			base.GetContextMenuItems( menu );
			
			menu.MenuItems.Add( new GUIElement( "Add to My Public Shares", new GUIElement.ClickDelegate( this.AddPublicShares ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "Browse My Public Shares", new GUIElement.ClickDelegate( this.BrowsePublicShares ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "Explore Public Shares", new GUIElement.ClickDelegate( this.ExplorePublicShares ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "View my Public Profile", new GUIElement.ClickDelegate( this.ViewProfile ) ).GetMenuItem() );
		}
		
		private void ViewProfile( object sender, EventArgs e )
		{
			// This shows the web profile of the current user, not of a selected one.
			App.AppInstance.PrimaryWindow.ShowUserWebProfile( App.AppInstance.CurrentUser );
		}
		
		private void BrowsePublicShares( object sender, EventArgs e )
		{
			App.AppInstance.Commands.BrowseMyPublicSharesCommand();
		}
		
		private void AddPublicShares( object sender, EventArgs e )
		{
			App.AppInstance.Commands.SharePublicCommand();
		}
		
		private void ExplorePublicShares( object sender, EventArgs e )
		{
			App.AppInstance.Commands.BrowsePublicMedia();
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
		
		public override void StartSearch( string searchText )
		{
			App.AppInstance.PrimaryWindow.SearchPublicMedia( searchText );
		}
		
		public override void DoNodeAction( GView view )
		{
			base.DoNodeAction( view );
			
			App.AppInstance.PrimaryWindow.HomePageNavigate( Pages.HomePages.GetPublicPage( App.AppInstance.CurrentUser.ID ), this );
		}
		
		public override bool AllowSearch
		{
			get
			{
				return true;
			}
		}
		
		public override string SearchText
		{
			get
			{
				return "Media";
			}
		}
	}
}
