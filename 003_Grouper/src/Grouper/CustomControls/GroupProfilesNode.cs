/*
 * Tree node that opens group pages of the public site in the HTML view. Before the node's action
 * runs, callers may set URL, Search or GroupID. DoNodeAction takes the first one set, in that
 * order, builds the address and navigates. It then clears all three, so each setting lasts for one
 * action only. Searches typed while the node is selected go to the primary window's group search.
 */
using BriraRex.Browsing;
using BriraRex.Core;
using Grouper.History;
using Grouper.Network;
using Grouper.Network.UsersService;
using System;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	public class GroupProfilesNode : GViewNode
	{
		private GroupID gid = GroupID.Invalid;
		
		public GroupID GroupID
		{
			set
			{
				this.gid = value;
			}
		}
		
		private string url = null;
		
		public string URL
		{
			set
			{
				this.url = value;
			}
		}
		
		private string search = null;
		
		public string Search
		{
			set
			{
				this.search = value;
			}
		}
		
		public GroupProfilesNode()
		{
			Text = String.Format( "Groups" );
		}
		
		public override Control GetSmartTipControl()
		{
			return null;
		}
		
		private void OnSearch( string searchTerm )
		{
			App.AppInstance.PrimaryWindow.SearchListedGroups( searchTerm );
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			base.GetContextMenuItems( menu );
		}
		
		public override string NodeIconName
		{
			get
			{
				return "TreeIcon_FindGroups.png";
			}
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
			App.AppInstance.PrimaryWindow.SearchListedGroups( searchText );
		}
		
		public override void DoNodeAction( GView view )
		{
			base.DoNodeAction( view );
			
			string loc = App.AppInstance.PublicSiteURL + "GroupProfiles/";
			
			// Example: URL "list.aspx?sort=2" gives PublicSiteURL +
			// "GroupProfiles/list.aspx?sort=2&c=1". If "c=1" already appears anywhere in the
			// address, nothing is added.
			if ( null != url )
			{
				loc += url;
				
				if ( -1 == loc.IndexOf( "c=1" ) )
				{
					loc += "&c=1";
				}
			}
			else if ( null != search )
			{
				// This replaces the GroupProfiles/ base with the site search page; the search text
				// is added URL-encoded.
				loc = App.AppInstance.PublicSiteURL + "search.aspx?c=1&s=7&st=4&q=" + Uri.EscapeDataString( search );
			}
			else if ( gid != GroupID.Invalid )
			{
				loc += "?c=1&id=" + gid;
			}
			else
			{
				// With nothing set, the group summary page is opened.
				loc += "Summary/?c=1";
			}
			
			App.AppInstance.PrimaryWindow.Navigate( loc, this );
			
			// These are reset after navigating, so the next action with nothing set falls back to
			// the summary page.
			gid = GroupID.Invalid;
			url = null;
			search = null;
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
				return "Groups";
			}
		}
	}
}
