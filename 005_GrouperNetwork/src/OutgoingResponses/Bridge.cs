/*
 * Response echoing a bridge Guid in grouper-bridge; grouper-forwarded is added only when the
 * forwarded flag is true, so its absence means false.
 */
using System;

using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingResponses {
  internal class Bridge : OutgoingCommandResponse {
    public Bridge(Guid idBridge)
      : base() {
      Headers.AddHeader("grouper-bridge", idBridge);
    }

    public Bridge(Guid idBridge, bool fForwarded)
      : this(idBridge) {
      if (fForwarded)
        Headers.AddHeader("grouper-forwarded", fForwarded.ToString());
    }
  }
}
