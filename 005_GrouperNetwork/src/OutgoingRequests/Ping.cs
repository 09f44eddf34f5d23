/*
 * Command to /exec/Ping naming the destination host in grouper-host.
 */
using Grouper.Network.UsersService;

namespace Grouper.Network.OutgoingRequests {
	internal class Ping : OutgoingCommand {
		public Ping(HostID idHostDest) {
			Headers.AddHeader("grouper-host", idHostDest.ToString());
		}
	}
}
