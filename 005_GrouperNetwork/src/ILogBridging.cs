/*
 * Declares logging hooks for a direct route to a host and for a bridge's start, completion and
 * endpoint connection, keyed by bridge Guid.
 */
using System;
using System.Net;

namespace Grouper.Network
{
	public interface ILogBridging
	{
		void Direct(Host hostDest, Router router);
		void Start(Guid idBridge, Host hostDest, Router router, UsersService.HostID idBridgeHost);
		void Complete(Guid idBridge, Router router, UsersService.HostID idBridgeHost);
		void Connect(Guid idBridge, Host hostSource, EndPoint epSource, Host hostDest, EndPoint epDest, Router router);
	}
}
