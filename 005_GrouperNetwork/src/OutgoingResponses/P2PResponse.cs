/*
 * Response counterpart of P2PRequest: the Guid goes in grouper-id and a non-null endpoint's text
 * goes in grouper-ep.
 */
using System;
using System.Net;


namespace Grouper.Network.OutgoingResponses {
  internal class P2PResponse : OutgoingCommandResponse {
    public P2PResponse(Guid id, EndPoint epRemote) {
      Headers.AddHeader("grouper-id", id.ToString());
      if (epRemote != null)
        Headers.AddHeader("grouper-ep", epRemote.ToString());
    }
  }
}
