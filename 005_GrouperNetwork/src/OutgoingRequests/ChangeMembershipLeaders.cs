/*
 * XML command whose grouper-change-leader header carries the boolean passed to the constructor.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  internal class ChangeMembershipLeaders : OutgoingXmlCommand {
    public ChangeMembershipLeaders(bool fLeader)
      : base() {
      Headers.AddHeader("grouper-change-leader", fLeader);
    }
  }
}
