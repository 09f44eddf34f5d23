/*
 * Action for rows about public media: a title click opens public media browsing in general, a
 * message click opens the item with the stored id, and other areas fall to the base and return
 * false.
 */
using System;
using Grouper;
using BriraRex.Core;
using Grouper.Sharing;
using Grouper.Network;
using Grouper.Network.UsersService;

using User = Grouper.Network.User;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Activity parameters that open public media.
	/// </summary>
	[Serializable]
	public class BrowsePublicActivityParameters : ActivityParameters
	{
		private UserID uid;
		private int mid;
		
		public BrowsePublicActivityParameters(UserID _uid, int _mid) : base()
		{
			uid = _uid;
			mid = _mid;
		}
		
		public override ActivityItem.Actions Action
		{
			get { return ActivityItem.Actions.BrowsePublicMedia; }
		}
		
		/// <summary>
		/// Returning true for Title replaces ActivityItem's default of messaging the user.
		/// </summary>
		public override bool TakeAction(ActivityItem.ActionArea area, int index)
		{
			switch (area)
			{
				case ActivityItem.ActionArea.Title:
					// Browse Public Media
					App.AppInstance.Commands.BrowsePublicMedia();
					return true;
				case ActivityItem.ActionArea.Message:
					// Browse Public Media
					App.AppInstance.Commands.BrowsePublicMediaById(mid);
					return true;
			}
			
			return base.TakeAction(area, index);
		}
	}
}
