using System;
using System.Net.Sockets;

namespace Grouper.Network
{
	public partial class HttpConnection
	{
		/// Turn on TCP keep-alive probes so a dead peer is noticed
		private static void SetKeepAlive (Socket sock)
		{
			try
			{
				sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			}
			catch (SocketException)
			{
			}
		}
	}
}
