/*
 * Holds a group ID for a group-blog change activity entry. A click on the message area is reported
 * as handled without any further action here. Other areas are left to the base class, and Group_ID
 * exposes the stored ID read-only.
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
using Microsoft.Win32;
using Grouper.GroovieLib;


namespace Grouper.CustomControls
{
	[Serializable]
	public class GlogChangeActivityParameters : ActivityParameters
	{
		Network.UsersService.GroupID gid;

		public GlogChangeActivityParameters(GroupID _gid)
		{
			gid = _gid;
		}
	
		public GroupID Group_ID
		{
			get { return gid; }
		}

		public override ActivityItem.Actions Action 
		{
			get { return ActivityItem.Actions.GlogChange; }
		}

		/// <summary>
		/// Returning true for Message stops the base class from handling that area.
		/// </summary>
		public override bool TakeAction(ActivityItem.ActionArea area, int index) 
		{
			switch(area )
			{
				case (ActivityItem.ActionArea.Message):
					return true;
			}

			return base.TakeAction(area, index);
		}

	}
}
