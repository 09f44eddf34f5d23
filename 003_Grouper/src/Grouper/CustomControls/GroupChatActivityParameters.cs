/*
 * Holds a group ID for a group chat activity entry. Clicking the message area joins that group's
 * conversation, and clicks on other areas go to the base class.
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
					// The stored ID is first resolved to a group object through the connection
					// manager, which is what the IM manager expects.
					App.AppInstance.IMManager.JoinGroupConversation( App.AppInstance.ConnManager.GetGroup( gid ) );
					return true;
			}

			return base.TakeAction(area,index);
		}
	}
}
