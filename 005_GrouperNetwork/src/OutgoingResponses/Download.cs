/*
 * Response with no headers of its own beyond the response-type header from its base.
 */
namespace Grouper.Network.OutgoingResponses {
  public class Download : OutgoingCommandResponse {
    public Download()
      : base() {
    }
  }
}
