/*
 * Command carrying a bridge Guid in grouper-bridge, plus the endpoint text in grouper-indirect-ep
 * when an endpoint is given.
 */
using System;
using System.Net;

using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  // This implements the bridge header

  internal class Bridge : OutgoingCommand {
    public Bridge(Guid idBridge) {
      Headers.AddHeader("grouper-bridge", idBridge);
    }

    public Bridge(Guid idBridge, IPEndPoint ep)
      : this(idBridge) {
      if (ep != null)
        Headers.AddHeader("grouper-indirect-ep", ep.ToString());
    }
  }
}
