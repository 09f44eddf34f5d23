/*
 * Tree node for incoming transfers. Its context menu and toolbar pass each click to an app-wide
 * command, the download panel or the current user's download settings, and the node keeps no state
 * of its own. Selecting it asks for the Downloads view, and each read of HistoryItem wraps the
 * node in a new history entry.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Shell32;

using BriraRex;
using BriraRex.Browsing;
using BriraRex.Core;
using Grouper.History;
using Grouper.Network;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public class DownloadsProxyNode : GViewNode
	{
		public DownloadsProxyNode()
		{
			Text = "Incoming Files";
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			// The base items come first and the four download actions follow. The configure entry
			// has a separator before it, because a WinForms menu item whose text is "-" is drawn
			// as a separator.
			base.GetContextMenuItems( menu );
			
			menu.MenuItems.Add( new GUIElement( "Browse Downloads Folder", new GUIElement.ClickDelegate( this.BrowseDownloads ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "Clear Completed Downloads", new GUIElement.ClickDelegate( this.ClearCompleted ) ).GetMenuItem() );
			menu.MenuItems.Add( new GUIElement( "Pause All Downloads", new GUIElement.ClickDelegate( this.PauseDownloads ) ).GetMenuItem() );
			menu.MenuItems.Add( "-" );
			menu.MenuItems.Add( new GUIElement( "Configure Downloads...", new GUIElement.ClickDelegate( this.ConfigureDownloads ) ).GetMenuItem() );
		}
		
		private void BrowseDownloads( object sender, EventArgs e )
		{
			App.AppInstance.Commands.ExploreDownloadsFolder();
		}
		
		private void ClearCompleted( object sender, EventArgs e )
		{
			// The context menu and the toolbar button both call this handler, so both clear the
			// same list in the primary window's download panel.
			App.AppInstance.PrimaryWindow.View.DownloadPanel.UserDownloads.ClearCompleted( null );
		}
		
		private void PauseDownloads( object sender, EventArgs e )
		{
			App.AppInstance.CurrentUserSetting.Downloads.PauseAllDownloads();
		}
		
		private void ConfigureDownloads( object sender, EventArgs e )
		{
			App.AppInstance.Commands.ShowOptionsCommand( BriraRex.Forms.OptionsDialog.Tab.downloads );
		}
		
		public override Control GetSmartTipControl()
		{
			return null;
		}
		
		public override string NodeIconName
		{
			get
			{
				return "TreeIcon_Incoming.png";
			}
		}
		
		public override GView.ViewTypes ViewType
		{
			get
			{
				return GView.ViewTypes.Downloads;
			}
		}
		
		public override GHistoryItem HistoryItem
		{
			get
			{
				// A new GNodeHistory is built on every read, so two reads never return the same
				// object.
				return new GNodeHistory( this );
			}
		}
		
		public override ArrayList GetToolBarItems()
		{
			ArrayList tasks = base.GetToolBarItems();
			
			// The base may return null, so a new list is made here and the clear button can still
			// be added.
			if ( null == tasks )
			{
				tasks = new ArrayList();
			}
			
			tasks.Add( new GToolBarItem( new GUIElement( "Clear Completed Downloads", new GUIElement.ClickDelegate( this.ClearCompleted ) ), "DTB_ClearDownloads.png" ) );
			
			return tasks;
		}
		
		private void Share( object sender, EventArgs e )
		{
			App.AppInstance.PrimaryWindow.SharePrivateCommand( App.AppInstance.CurrentUserSetting.DownloadsPath );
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
