/*
 * Response base that stamps every instance with a grouper-response-type header holding its runtime
 * class name.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network {
  public class OutgoingCommandResponse : OutgoingResponse {
    public OutgoingCommandResponse()
      : base() {
      Headers.AddHeader("grouper-response-type", GetType().Name);
    }
  }
}
