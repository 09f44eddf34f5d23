/*
 * Holds a group ID for an activity entry that opens a group profile. A click on the message area
 * shows the profile for that group. Clicks on other areas fall through to the base handling.
 */
using System;
using System.Windows.Forms;
using System.Web;

using Grouper;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.CustomControls;
using Grouper.GroovieLib;
using Microsoft.Win32;

namespace Grouper.CustomControls
{
	[Serializable]
	public class GroupProfileActivityParameters : ActivityParameters
	{
		Network.UsersService.GroupID gid;

		public GroupProfileActivityParameters(GroupID _gid)
		{
			gid = _gid;
		}
	
		public override ActivityItem.Actions Action 
		{
			get { return ActivityItem.Actions.ShowGroupProfile; }
		}

		public override bool TakeAction(ActivityItem.ActionArea area, int index) 
		{
			switch(area )
			{
				case (ActivityItem.ActionArea.Message):
					// Passes the ID's underlying Value rather than the GroupID wrapper.
					App.AppInstance.Commands.ShowGroupProfileByID( gid.Value );
					return true;
			}

			return base.TakeAction(area,index);
		}


	}
}
