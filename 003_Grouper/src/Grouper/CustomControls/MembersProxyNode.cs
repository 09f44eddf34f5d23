/*
 * Tree node for the current user's members. Selecting it opens that user's members home page in
 * the HTML view, and its context menu offers a contact import. FindUser lets other code reach the
 * BuddyNode child that stands for a given User.
 */
namespace Grouper.CustomControls
{
	using BriraRex.Browsing;
	using BriraRex.Core;
	using Grouper.History;
	using Grouper.Network;
	using Grouper.Sharing;
	using System;
	using System.Collections;
	using System.Windows.Forms;
	
	public class MembersProxyNode : GBrowseSearchNode
	{
		public BuddyNode FindUser( User u )
		{
			// A linear scan in child order. Children that are not a BuddyNode are skipped; the
			// first whose User equals u by == is returned, otherwise null.
			foreach( object o in Children )
			{
				BuddyNode b = o as BuddyNode;
				if ((null != b) && (b.User == u))
					return b;
			}
			
			return null;
		}
		
		public MembersProxyNode()
		{
			Text = String.Format( "My Members" );
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			base.GetContextMenuItems( menu );
			
			menu.MenuItems.Add( new GUIElement( "Import Contacts", new GUIElement.ClickDelegate( ImportContacts ) ).GetMenuItem() );
		}
		
		private void ImportContacts( object sender, EventArgs e )
		{
			App.AppInstance.Commands.ImportContactsCommand();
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
			base.DoNodeAction( view );
				
			App.AppInstance.PrimaryWindow.HomePageNavigate( Pages.HomePages.GetMyMembersPage( App.AppInstance.CurrentUser.ID ), this );
		}
		
		public override ArrayList GetToolBarItems()
		{
			ArrayList tasks = base.GetToolBarItems();
			
			// The base items are returned unchanged, including a null result.
			return tasks;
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
