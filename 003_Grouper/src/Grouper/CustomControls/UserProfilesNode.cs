/*
 * Tree node that opens member pages of the public site in the HTML view. Before the action,
 * callers may set URL, Search or UserID. DoNodeAction takes the first one set, in that order,
 * builds the address and navigates. It then clears all three, so each setting lasts for one
 * navigation. Searches typed here go to the primary window's member search.
 */
namespace Grouper.CustomControls
{
	using BriraRex.Browsing;
	using BriraRex.Core;
	using Grouper.History;
	using Grouper.Network;
	using Grouper.Network.UsersService;
	using System;
	using System.Windows.Forms;
	
	public class UserProfilesNode : GViewNode
	{
		private UserID uid = UserID.Invalid;
		
		public UserID UserID
		{
			set
			{
				this.uid = value;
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

		public UserProfilesNode()
		{
			Text = String.Format( "Members" );
		}
		
		public override Control GetSmartTipControl()
		{
			return null;
		}
		
		private void OnSearch( string searchTerm )
		{
			App.AppInstance.PrimaryWindow.SearchListedUsers( searchTerm );
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			base.GetContextMenuItems( menu );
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
			App.AppInstance.PrimaryWindow.SearchListedUsers( searchText );
		}
		
		public override void DoNodeAction( GView view )
		{
			base.DoNodeAction( view );
			
			string loc = App.AppInstance.PublicSiteURL + "Members/";
			
			if ( null != url )
			{
				loc += url;
				
				// Example: URL "top", with no "c=1" anywhere in the address, becomes PublicSiteURL
				// + "Members/top/?c=1". This uses the slash form, unlike the group node, which
				// appends "&c=1".
				if ( -1 == loc.IndexOf( "c=1" ) )
				{
					loc += "/?c=1";
				}
			}
			else if ( null != search )
			{
				// This replaces the Members/ base with the site search page; the search text is
				// added URL-encoded.
				loc = App.AppInstance.PublicSiteURL + "search.aspx?c=1&s=7&st=3&q=" + Uri.EscapeDataString( search );
			}
			else if ( uid != UserID.Invalid )
			{
				// Example: an ID whose string form is 9 gives "Members/profile/?c=1&id=9".
				loc += "profile/?c=1&id=" + uid;
			}
			else
			{
				loc += "?c=1";
			}
			
			App.AppInstance.PrimaryWindow.Navigate( loc, this );
			
			// These are reset so that a later action with nothing set opens the member index at
			// "Members/?c=1".
			uid = UserID.Invalid;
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
				return "Members";
			}
		}
		
		public override string NodeIconName
		{
			get
			{
				return "TreeIcon_BrowseProfile.png";
			}
		}
	}
}
