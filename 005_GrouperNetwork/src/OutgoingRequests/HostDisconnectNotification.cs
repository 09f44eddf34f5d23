/*
 * Command that names a child host by its ID in the grouper-child header.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  internal class HostDisconnectNotification : OutgoingCommand {
    public HostDisconnectNotification(Host child) {
      Headers.AddHeader("grouper-child", child.ID);
    }
  }
}
