using System;
using System.Windows.Forms;
using System.Web;

using Valmetra.Other;
using Valmetra.UIControls;
using Valmetra.UploadManager.Core;
using Valmetra.InputTools;
using Valmetra.WindowsFormsWorkarounds.CustomForms;
using Grouper;
using BriraRex.Core.App;
using BriraRex.Core.Browse;
using BriraRex.Core.DataManagers;
using BriraRex.Core.Groups;
using BriraRex.Core.GUIContainers;
using BriraRex.Core.IM;
using BriraRex.Core.LocalServer;
using BriraRex.Core.PostToolbar;
using BriraRex.Core.ServerFile;
using BriraRex.Core.Toolbar;
using BriraRex.Core.InteractiveMapping;
using BriraRex.Core.UIForms;
using BriraRex.Core.UsersGroups;
using BriraRex.Core.ViewForms;
using BriraRex.Core.Uploading;
using BriraRex.Core.Tools;
using BriraRex.Core.Settings;
using BriraRex.Core.Messenger;
using BriraRex.Core.Components;
using BriraRex.Core.SidebarsAndSlideshows.Slideshows;
using Grouper.NetUtilities;
using Grouper.Network;
using Grouper.Network.BrowseService;
using Grouper.Network.ServerFileService;
using Grouper.Network.SettingsService;
using Grouper.Network.UploadService;
using Grouper.Network.LODServices;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.CustomControls;
using GroupsCleanup;
using GroovieLib;
using Microsoft.Win32;
using DotNetHTTP;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Feed entry that joins the group's conversation when its message is clicked. Other areas go
	/// to the base handler.
	/// </summary>
	[Serializable]
	public class GroupChatActivityParameters : ActivityParameters
	{
		Network.UsersService.GroupID gid;

		public GroupChatActivityParameters(GroupID _gid)
		{
			gid = _gid;
		}
	
		public override ActivityItem.Actions Action 
		{
			get { return ActivityItem.Actions.GroupChat; }
		}

		public override bool TakeAction(ActivityItem.ActionArea area, int index) 
		{
			switch(area )
			{
				case (ActivityItem.ActionArea.Message):
					// The id is first resolved to a group object through ConnManager, and that
					// object is what the IM manager joins.
					App.AppInstance.IMManager.JoinGroupConversation( App.AppInstance.ConnManager.GetGroup( gid ) );
					return true;
			}

			return base.TakeAction(area,index);
		}
	}
}
