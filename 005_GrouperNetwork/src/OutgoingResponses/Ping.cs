/*
 * Status response that derives from HttpResponse rather than OutgoingCommandResponse, so it adds
 * grouper-response-type itself; every constructor chains into Ping(int) to get that header. It can
 * also name a host and reports KeepAlive as true.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingResponses {
  internal class Ping : HttpResponse {
    public Ping(HostID idHost)
      : this(idHost, 200) {
    }

    public Ping(HostID idHost, int nStatus)
      : this(nStatus) {
      Headers.AddHeader("grouper-host", idHost);
    }

    public Ping()
      : this(200) {
    }

    public Ping(int nStatus)
      : base(nStatus) {
      Headers.AddHeader("grouper-response-type", GetType().Name);
    }

    public override bool KeepAlive {
      get {
        return true;
      }
    }
  }
}
