/*
 * Tree node for outgoing transfers, the counterpart of the incoming files node. Its menu and
 * toolbar clear completed uploads through the primary window's upload panel or open the upload
 * options tab. Selecting it asks for the Uploads view, and each read of HistoryItem builds a new
 * history entry. It keeps no state of its own.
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
	
	public class UploadsProxyNode : GViewNode
	{
		public UploadsProxyNode()
		{
			Text = "Outgoing Files";
		}
		
		public override void GetContextMenuItems( ContextMenu menu )
		{
			base.GetContextMenuItems( menu );
			
			menu.MenuItems.Add( new GUIElement( "Clear Completed Uploads", new GUIElement.ClickDelegate( this.ClearCompleted ) ).GetMenuItem() );
			// A WinForms menu item whose text is "-" is drawn as a separator.
			menu.MenuItems.Add( "-" );
			menu.MenuItems.Add( new GUIElement( "Configure Bandwidth Options", new GUIElement.ClickDelegate( this.ConfigureBandwidth ) ).GetMenuItem() );
		}
		
		private void ClearCompleted( object sender, EventArgs e )
		{
			// Both the context menu and the toolbar button use this handler.
			App.AppInstance.PrimaryWindow.View.UploadPanel.ClearCompleted();
		}
		
		private void ConfigureBandwidth( object sender, EventArgs e )
		{
			App.AppInstance.Commands.ShowOptionsCommand( BriraRex.Forms.OptionsDialog.Tab.upload );
		}
		
		public override Control GetSmartTipControl()
		{
			return null;
		}
		
		public override string NodeIconName
		{
			get
			{
				return "TreeIcon_Outgoing.png";
			}
		}
		
		public override GView.ViewTypes ViewType
		{
			get
			{
				return GView.ViewTypes.Uploads;
			}
		}
		
		public override GHistoryItem HistoryItem
		{
			get
			{
				return new GNodeHistory( this );
			}
		}
		
		public override ArrayList GetToolBarItems()
		{
			ArrayList tasks = base.GetToolBarItems();
			
			// A null base list is replaced so the clear button can be appended.
			if ( null == tasks )
			{
				tasks = new ArrayList();
			}
			
			tasks.Add( new GToolBarItem( new GUIElement( "Clear Completed Uploads", new GUIElement.ClickDelegate( this.ClearCompleted ) ), "DTB_ClearUploads.png" ) );
			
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
