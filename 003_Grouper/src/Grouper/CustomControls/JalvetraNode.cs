/*
 * Defines a navigation node labelled Jalvetra that opens the branded search home page in the HTML
 * view. It offers a group-creation command in its context menu and turns search off.
 */
namespace Grouper.CustomControls
{
	using System;
	using System.Windows.Forms;
	using System.Web;
	using Grouper.Sharing;
	using BriraRex.Core;

	public class JalvetraNode : GViewNode
	{
		public JalvetraNode()
		{
            Text = String.Format("Jalvetra");
		}

		public override Control GetSmartTipControl()
		{
			return null;
		}

		public override void GetContextMenuItems(ContextMenu menu)
		{
			base.GetContextMenuItems (menu);
            menu.MenuItems.Add(new GUIElement("Create a Group with your Jalvetra friends", new GUIElement.ClickDelegate(CreateGroup)).GetMenuItem());
		}

        /// <summary>
        /// Passes false to CreateJalvetraGroup.
        /// </summary>
        private void CreateGroup(Object sender, EventArgs e) { App.AppInstance.Commands.CreateJalvetraGroup( false ); }

		public override string NodeIconName
		{
			get { return "ButtonsJalvetra.png"; }
		}

		public override GView.ViewTypes ViewType
		{
			get { return GView.ViewTypes.HTML; }
		}

		public override void DoNodeAction(GView view)
		{
			base.DoNodeAction (view);
			// Runs the base action first, then navigates the primary window to the address stored
			// under the branded parameter SearchHomePage, passing this node along.
			App.AppInstance.PrimaryWindow.Navigate( App.AppInstance.GetBrandedParameterAsString("SearchHomePage"), this );
		}

		public override bool AllowSearch { get { return false; } }
		public override string SearchText { get { return null; } }
	}
}
