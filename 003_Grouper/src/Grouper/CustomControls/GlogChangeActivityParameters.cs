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
using BriraRex.Core.Settings;
using BriraRex.Core.ServerFile;
using BriraRex.Core.Toolbar;
using BriraRex.Core.InteractiveMapping;
using BriraRex.Core.UIForms;
using BriraRex.Core.UsersGroups;
using BriraRex.Core.ViewForms;
using BriraRex.Core.Uploading;
using BriraRex.Core.Tools;
using BriraRex.Core.Messenger;
using BriraRex.Core.Components;
using BriraRex.Core.SidebarsAndSlideshows.Slideshows;
using Grouper.NetUtilities;
using Grouper.Network;
using Grouper.Network.BrowseService;
using Grouper.Network.LODServices;
using Grouper.Network.SettingsService;
using Grouper.Network.UploadService;
using Grouper.Network.UsersService;
using Grouper.Network.ServerFileService;
using Grouper.Sharing;
using Grouper.CustomControls;
using GroupsCleanup;
using Microsoft.Win32;
using GroovieLib;
using DotNetHTTP;


namespace Grouper.CustomControls
{
	/// <summary>
	/// Feed entry for a change within one group. Message clicks are swallowed without opening
	/// anything.
	/// </summary>
	[Serializable]
	public class GlogChangeActivityParameters : ActivityParameters
	{
		Network.UsersService.GroupID gid;

		public GlogChangeActivityParameters(GroupID _gid)
		{
			gid = _gid;
		}
	
		/// <summary>
		/// Exposes the group id under its own name; the GroupID override is not supplied here.
		/// </summary>
		public GroupID Group_ID
		{
			get { return gid; }
		}

		public override ActivityItem.Actions Action 
		{
			get { return ActivityItem.Actions.GlogChange; }
		}

		public override bool TakeAction(ActivityItem.ActionArea area, int index) 
		{
			switch(area )
			{
				case (ActivityItem.ActionArea.Message):
					// Returning true reports the click as handled, so the base handler never runs
					// for the message area.
					return true;
			}

			return base.TakeAction(area, index);
		}

	}
}
