/*
 * Holds a user ID for an activity entry that opens a user profile. A click on the message area
 * opens that user's web profile. Clicks on other areas go to the base class.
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
					// Passes the ID's underlying Value instead of the UserID wrapper.
					App.AppInstance.Commands.ShowUserWebProfile( uid.Value );
					return true;
			}

			return base.TakeAction(area,index);
		}


	}
}
