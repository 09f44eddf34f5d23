/*
 * Command carrying the connection's Guid in grouper-id and, when an endpoint is given, its text in
 * grouper-ep.
 */
using System;
using System.Net;

using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  internal class P2PRequest : OutgoingCommand {
    public P2PRequest(Guid id, EndPoint epRemote) {
      Headers.AddHeader("grouper-id", id.ToString());
      if (epRemote != null)
        Headers.AddHeader("grouper-ep", epRemote.ToString());
    }
  }
}
