/*
 * Response that echoes the query's Guid and reports validity and online state as True or False
 * text. It reports KeepAlive as false.
 */
using System;

namespace Grouper.Network.OutgoingResponses {
  internal class IsHostOnline : OutgoingCommandResponse {
    public IsHostOnline(Guid idIHO, bool fValid, bool fOnline) {
      Headers.AddHeader("grouper-id", idIHO.ToString());
      Headers.AddHeader("grouper-valid", fValid.ToString());
      Headers.AddHeader("grouper-online", fOnline.ToString());
    }

    public override bool KeepAlive {
      get {
        return false;
      }
    }
  }
}
