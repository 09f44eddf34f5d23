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
	/// Feed entry that opens a user's web profile when its message is clicked. Other areas go to
	/// the base handler.
	/// </summary>
	[Serializable]
	public class UserProfileActivityParameters : ActivityParameters
	{
		Network.UsersService.UserID uid;

		public UserProfileActivityParameters(UserID _uid)
		{
			uid = _uid;
		}
	
		public override ActivityItem.Actions Action 
		{
			get { return ActivityItem.Actions.ShowUserProfile; }
		}

		public override bool TakeAction(ActivityItem.ActionArea area, int index) 
		{
			switch(area )
			{
				case (ActivityItem.ActionArea.Message):
					// Passes the raw uid.Value rather than the UserID wrapper.
					App.AppInstance.Commands.ShowUserWebProfile( uid.Value );
					return true;
			}

			return base.TakeAction(area,index);
		}


	}
}
