/*
 * Render appends one header line per known part, so a null host, or a router that is not a group,
 * adds nothing and the block may come out empty.
 */
using System;
using System.Text;

namespace Grouper.Network
{
	/// <summary>
	/// Source host, destination host and router of a packet. Rendered as the grouper-source-host,
	/// grouper-dest-host and grouper-dest-group headers that IncomingCommand and IncomingResponse
	/// read back.
	/// </summary>
	public class RoutingInfo
	{
		private Host	_hostSource;
		private Host	_hostDest;
		private Router	_router;

		public RoutingInfo(Host hostSource, Host hostDest, Router router)
		{
			_hostSource = hostSource;
			_hostDest = hostDest;
			// A null router is replaced by one with neither group nor hosts, so Render can test
			// IsGroup without a null check, and its Name reads "direct".
			_router = router != null ? router : new Router((Group)null);
		}

		public RoutingInfo(Host hostSource, Host hostDest, Group group)
			: this(hostSource, hostDest, new Router(group))
		{
		}

		public Host SourceHost
		{
			get { return _hostSource; }
		}

		public Host DestHost
		{
			get { return _hostDest; }
		}

		public Router Router
		{
			get { return _router; }
		}

		internal void Render(StringBuilder sb)
		{
			if (_hostSource != null)
				AppendHeader(sb, "grouper-source-host", _hostSource.ID.ToString());

			if (_hostDest != null)
				AppendHeader(sb, "grouper-dest-host", _hostDest.ID.ToString());

			// A router over a list of parent hosts adds no header; only the group's ID is
			// rendered.
			if (_router.IsGroup)
				AppendHeader(sb, "grouper-dest-group", _router.Group.ID.ToString());
		}

		private static void AppendHeader(StringBuilder sb, string strKey, string strValue)
		{
			// Each call writes "key: value" followed by CR LF.
			sb.Append(strKey);
			sb.Append(": ");
			sb.Append(strValue);
			sb.Append("\r\n");
		}
	}
}
