using System;
using Grouper.Network.UsersService;

namespace Grouper.Network.IncomingCommands
{
	/// <summary>
	/// Members of the group were made leaders or no longer are (OutgoingRequests.ChangeMembershipLeaders):
	/// the grouper-change-leader header says which, the body names the users.
	/// </summary>
	class ChangeMembershipLeaders : IncomingCommand
	{
		public override void Dispatch()
		{
			bool fLeader;
			if (GetHeader("grouper-change-leader", out fLeader))
				this.ConnectionManager.HandleChangeMembershipLeaders(this.SourceHost, this.Group, XmlBody, fLeader);
		}
	}
}
