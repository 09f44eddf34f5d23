using System;
using Grouper;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;


namespace Grouper.CustomControls
{
	/// <summary>
	/// Activity parameters that let the user create a new group.
	/// </summary>
	[Serializable]
	public class NewGroupActivityParameters : ActivityParameters
	{
		public NewGroupActivityParameters() : base()
		{
		}
		
		public override ActivityItem.Actions Action
		{
			get { return ActivityItem.Actions.NewGroup; }
		}
		
		/// <summary>
		/// Only the message starts group creation; other areas fall to the base, which reports them
		/// unhandled.
		/// </summary>
		public override bool TakeAction(ActivityItem.ActionArea area, int index)
		{
			switch (area)
			{
				case ActivityItem.ActionArea.Message:
					// Create New Group
					App.AppInstance.Commands.NewGroupCommand();
					return true;
			}
			return base.TakeAction(area, index);
		}
	}
}
