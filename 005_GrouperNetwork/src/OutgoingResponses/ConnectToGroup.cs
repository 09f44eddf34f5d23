/*
 * Response that carries only the grouper-response-type header its base adds.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingResponses {
  internal class ConnectToGroup : OutgoingCommandResponse {
    public ConnectToGroup()
      : base() {
    }
  }
}
