/*
 * Top-level node for the private groups area. Activating it runs the base action, then sends the
 * primary window to the current user's private home page in the HTML view. Its menu offers
 * creating a group, sharing and inviting, and its toolbar adds a Share Files button. It allows no
 * search and shows no smart tip. FindGroupNode maps a group back to its child node.
 */
namespace Grouper.CustomControls
{
	using Microsoft.Win32;
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.Resources;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Windows.Forms;
	using System.Collections;

	using BriraRex.Core;
	using BriraRex.Browsing;
	using Grouper.Network;

	/// <summary>
	/// Summary description for GroupsProxyNode.
	/// </summary>
	public class GroupsProxyNode : GViewNode
	{
		#region Properties

		#endregion
		
		#region Public Methods
		public GroupsProxyNode() : base()
		{
			this.Text = String.Format("Private Groups");
		}
		#endregion

		#region Protected Methods

		public override void GetContextMenuItems(ContextMenu menu)
		{
			base.GetContextMenuItems (menu);

			//create Group
			menu.MenuItems.Add(new GUIElement("Create Group", new GUIElement.ClickDelegate(CreateGroup)).GetMenuItem());
			// This menu's Share goes through the primary window, while the toolbar's Share goes
			// through Commands; neither passes a group.
			menu.MenuItems.Add(new GUIElement("Share", new GUIElement.ClickDelegate(SharePrivately)).GetMenuItem());
			menu.MenuItems.Add(new GUIElement("Invite", new GUIElement.ClickDelegate(Invite)).GetMenuItem());
		}

		private void CreateGroup(object sender, EventArgs e)
		{
			App.AppInstance.Commands.NewGroupCommand();
		}

		private void SharePrivately(object sender, EventArgs e)
		{
			App.AppInstance.PrimaryWindow.SharePrivateCommand();
		}

		private void Invite(object sender, EventArgs e)
		{
			App.AppInstance.Commands.InviteCommand();
		}
		#endregion

		public override Control GetSmartTipControl()
		{
			return null;
		}

		#region GNode Implementation
		public override GView.ViewTypes ViewType
		{
			get { return GView.ViewTypes.HTML; }
		}

		public override void DoNodeAction(GView view)
		{
			// The base action runs before the navigation here, the reverse of GroupNode's order.
			base.DoNodeAction(view);
			
			App.AppInstance.PrimaryWindow.HomePageNavigate(Pages.HomePages.GetPrivatePage(App.AppInstance.CurrentUser.ID), this);
		}

		public override ArrayList GetToolBarItems()
		{
			ArrayList toolBarItems = base.GetToolBarItems();
			if (toolBarItems == null)
				toolBarItems = new ArrayList();
			toolBarItems.Add(new GToolBarItem(new GUIElement("Share Files", new GUIElement.ClickDelegate(Share)), "DTB_Share.png"));
			return toolBarItems;
		}

		private void Share(object sender, EventArgs e)
		{
			App.AppInstance.Commands.SharePrivateCommand();
		}
		#endregion

		#region GBSearchNode Implementation

		public override bool AllowSearch
		{
			get { return false; }
		}

		public override string SearchText
		{
			get { return null; }
		}
		#endregion

		/// <summary>
		/// Scans the children in order, comparing each node's group with g using ==. It returns the
		/// first match, or null when no child holds the group. The loop treats every child as a
		/// GroupNode.
		/// </summary>
		public GroupNode FindGroupNode(Group g) 
		{
			foreach (GroupNode gn in this.Children)
			{
				if (gn.Group == g)
					return gn;
			}
			return null;
		}
	}

}
