/*
 * Tree node for the current user's public shares. Selecting it browses the user's public
 * membership and then runs the base action. The Share Files toolbar button and the context menu's
 * add item run the same command. Its BrowseSearch override starts the search on the user's
 * membership container first, then shows the results in the public search folder view.
 */
using BriraRex.Browsing;
using BriraRex.Core;
using Grouper.History;
using Grouper.Network;
using Grouper.Sharing;
using System;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	public class MyPublicSharesNode : GBrowseSearchNode
	{
		public MyPublicSharesNode()
		{
			Text = String.Format( "My Public Shares" );
		}
		
		public override Control GetSmartTipControl()
		{
			return null;
		}
		
		private void OnSearch( string searchTerm )
		{
			this.BrowseSearch( Search( searchTerm ) );
		}
		
		protected override void BrowseSearch( SearchResults results )
		{
			((ContainerItem)App.SharingMgr.GetMembership( App.AppInstance.CurrentUser, (Group)null )).StartSearch( results );
			App.AppInstance.PrimaryWindow.BrowseUserPublicSearchFolder( results, this );
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			base.GetContextMenuItems( menu );
			
			menu.MenuItems.Add( new GUIElement( "Add to My Public Shares", new GUIElement.ClickDelegate( this.AddPublicShares ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "View My Web Profile", new GUIElement.ClickDelegate( this.WebBrowseProfile ) ).GetMenuItem() );
		}
		
		private void AddPublicShares( object sender, EventArgs e )
		{
			App.AppInstance.Commands.SharePublicCommand();
		}
		
		public override string NodeIconName
		{
			get
			{
				 return "TreeIcon_PublicShares.png";
			}
		}
		
		public override void DoNodeAction( GView view )
		{
			// Unlike the sibling nodes, this one runs the public browse before the base action.
			App.AppInstance.PrimaryWindow.InternalBrowseToPublic( App.AppInstance.CurrentUserSetting.PublicMembership );
			base.DoNodeAction( view );
		}
		
		public override GView.ViewTypes ViewType
		{
			get
			{
				return GView.ViewTypes.MyPublicShares;
			}
		}
		
		public override System.Collections.ArrayList GetToolBarItems()
		{
			System.Collections.ArrayList tasks = base.GetToolBarItems();
			
			// A null base list is replaced so the three buttons can still be added.
			if ( null == tasks )
			{
				tasks = new System.Collections.ArrayList();
			}
			
			tasks.Add( new GToolBarItem( new GUIElement( "Share Files", new GUIElement.ClickDelegate( this.AddPublicShares ) ), "DTB_AddtoPublicShares.png" ) );
			tasks.Add( new GToolBarItem( new GUIElement( "Tell Your Friends", new GUIElement.ClickDelegate( this.TellYourFriends ) ), "DTB_TellYourFriends.png" ) );
			tasks.Add( new GToolBarItem( new GUIElement( "View My Web Profile", new GUIElement.ClickDelegate( this.WebBrowseProfile ) ), "tb_view_web.png" ) );
			
			return tasks;
		}
		
		private void TellYourFriends( object sender, EventArgs e )
		{
			App.AppInstance.PrimaryWindow.TellFriendsAboutSelectedPublicMedia();
		}
		
		private void WebBrowseProfile( object sender, EventArgs e )
		{
			// Example: a user whose ID value is 57 gets PublicSiteURL + "Members/Profile/57".
			App.AppInstance.Commands.BrowseUrlCommand( App.AppInstance.PublicSiteURL + "Members/Profile/" + App.AppInstance.CurrentUser.ID.Value );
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
				return null;
			}
		}
	}
}
