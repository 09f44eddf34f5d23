/*
 * XML command that adds no headers beyond those of its base.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  internal class RemoveMembers : OutgoingXmlCommand {
    public RemoveMembers()
      : base() {
    }
  }
}
