/*
 * Tree node that opens public media pages in the HTML view. Callers may set MediaID or URL before
 * the action. DoNodeAction uses MediaID if it is not -1, otherwise URL, otherwise the media index.
 * It then resets both, so each setting applies to one navigation. Searches typed here go to the
 * primary window's public media search.
 */
namespace Grouper.CustomControls
{
	using BriraRex.Browsing;
	using BriraRex.Core;
	using Grouper.History;
	using Grouper.Network;
	using System;
	using System.Windows.Forms;
	
	public class PublicMediaNode : GViewNode
	{
		private int mid = -1;
		
		public int MediaID
		{
			set
			{
				this.mid = value;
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
		
		protected GUIElement recentVideosElement;
	
		public PublicMediaNode()
		{
			Text = String.Format( "Media" );
		}
		
		public override Control GetSmartTipControl()
		{
			return null;
		}
		
		private void OnSearch( string searchTerm )
		{
			App.AppInstance.PrimaryWindow.SearchPublicMedia( searchTerm );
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
			App.AppInstance.PrimaryWindow.SearchPublicMedia( searchText );
		}
		
		public override void DoNodeAction( GView view )
		{
			base.DoNodeAction( view );
			
			if ( -1 != mid )
			{
				// Example: MediaID 42 opens PublicSiteURL +
				// "GlobalMedia/MediaDetails.aspx?c=1&id=42".
				App.AppInstance.PrimaryWindow.Navigate( App.AppInstance.PublicSiteURL + "GlobalMedia/MediaDetails.aspx?c=1&id=" + mid, this );
			}
			else if ( null != url )
			{
				// URL is joined directly to the site root, not under GlobalMedia/, and gets no c=1
				// added.
				App.AppInstance.PrimaryWindow.Navigate( App.AppInstance.PublicSiteURL + url, this );
			}
			else
			{
				App.AppInstance.PrimaryWindow.Navigate( App.AppInstance.PublicSiteURL + "GlobalMedia/?c=1", this );
			}
			
			mid = -1;
			url = null;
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
				return "Public Media";
			}
		}
		
		public override string NodeIconName
		{
			get
			{
				return "TreeIcon_PublicMedia.png";
			}
		}
	}
}
