/*
 * Bridge request that also names an indirect host by ID and endpoint; the Host overload takes both
 * from the host. Unlike its base, it lets the caller choose KeepAlive, which starts as true.
 */
using System;
using System.Net;

using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
  internal class IndirectBridge : Bridge {
    private bool _fKeepAlive = true;

    public IndirectBridge(Guid idBridge, HostID idIndirect, IPEndPoint epIndirect)
      : base(idBridge) {
      Headers.AddHeader("grouper-indirect-id", idIndirect);
      // Added here rather than through the base's endpoint overload, because the base is called
      // with the Guid alone.
      Headers.AddHeader("grouper-indirect-ep", epIndirect.ToString());
    }

    public IndirectBridge(Guid idBridge, Host hostIndirect)
      : this(idBridge, hostIndirect.ID, hostIndirect.EndPoint) {
    }

    public void SetKeepAlive(bool fKeepAlive) {
      _fKeepAlive = fKeepAlive;
    }

    public override bool KeepAlive {
      get {
        return _fKeepAlive;
      }
    }
  }
}
