/*
 * Races one HTTP connection per endpoint to a single host and keeps the first one that both
 * connects and gets status 200 back for a Ping. BeginConnect starts every attempt and maps each
 * connection to one shared LANAsyncResult. OnConnect sends the Ping once a socket is up, and
 * HandlePingResponse, fed with the incoming Ping reply, decides success. A failed connect or a
 * closed connection is removed from the map and reported as a failure, and the caller's callback
 * fires when one attempt wins or the last one fails.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Net;

using Grouper.WebClientUtils;
using Grouper.Network.IncomingResponses;
using Grouper.Network.OutgoingRequests;

namespace Grouper.Network
{
	internal class LANConnector
	{
		private ConnectionManager _cm;
		/// <summary>
		/// Maps each pending HttpConnection to the LANAsyncResult of its BeginConnect; a connection
		/// missing from it is treated as unknown or already settled.
		/// </summary>
		private Hashtable _mapConnectionAsyncResults = new Hashtable();

		public LANConnector(ConnectionManager cm)
		{
			_cm = cm;
		}

		public IAsyncResult BeginConnect(Host host, ICollection rgEndPoints, AsyncCallback callback, object state)
		{
			LANAsyncResult lanar = new LANAsyncResult(host, callback, state);
			HttpLanConnection con;
			
			foreach(EndPoint ep in rgEndPoints) {
				con = new HttpLanConnection(_cm, host.Name + " (" + ep.ToString() + ")");
				_mapConnectionAsyncResults[con] = lanar;
				Trace.WriteLine("LANConnector.BeginConnect: " + con.Name);
				// Each connection is put in the map before its connect starts, so OnConnect can
				// find its result unless a winner has already cleared the map.
				lanar.Initialize(con.BeginConnect(ep, new AsyncCallback(OnConnect), con), con);
			}

			return lanar;
		}

		public HttpConnection EndConnect(IAsyncResult ar)
		{
			LANAsyncResult lanar = ar as LANAsyncResult;
			// Null when every attempt failed, because Fail completes the operation without setting
			// a connection.
			return lanar.Connected;
		}

		private void OnConnect(IAsyncResult ar)
		{
			HttpConnection lanc = ar.AsyncState as HttpConnection;
			LANAsyncResult lanar = _mapConnectionAsyncResults[lanc] as LANAsyncResult;

			// unknown connection
			if(lanar == null) {
				// Reached after a winner has cleared the map or after this connection was removed,
				// so the late connection is just closed.
				Trace.WriteLine("LANConnector.OnConnect: unknown: " + lanc.RemoteEndPoint.ToString());
				lanc.Close();
				return;
			}

			try {
				lanc.EndConnect(ar);
				Trace.WriteLine("LANConnector.OnConnect: success: " + lanc.RemoteEndPoint.ToString());
				lanc.OnConnectionClose += new HttpConnection.ConnectionCloseHandler(con_OnConnectionClose);
				
				// The Ping carries the host ID; its reply arrives through HandlePingResponse,
				// which decides whether this attempt wins.
				OutgoingPacket req = new Grouper.Network.OutgoingRequests.Ping(lanar.Host.ID);
				lanc.SendPacket(req, null);
			}
			catch(Exception e) {
				Trace.WriteLine("LANConnector.OnConnect: " + e.ToString());
				_mapConnectionAsyncResults.Remove(lanc);
				lanar.Fail(lanc);
			}
		}

		public bool HandlePingResponse(Grouper.Network.IncomingResponses.Ping req)
		{
			HttpConnection lanc = req.Connection;
			Trace.WriteLine("LANConnector.HandlePingResponse: " + lanc.RemoteEndPoint.ToString());
			LANAsyncResult lanar = (LANAsyncResult)_mapConnectionAsyncResults[lanc];

			if(lanar == null)
				return false;

			// A non-200 reply closes this connection without completing the shared result.
			if(req.StatusCode != 200) {
				lanc.Close();
				return false;
			}

			Trace.WriteLine("LANConnector.HandlePingResponse: success: " + lanc.RemoteEndPoint.ToString());
			// The map is cleared before Success closes the other attempts, so their close handlers
			// and any late OnConnect calls find no entry and return without calling Fail.
			_mapConnectionAsyncResults.Clear();
			lanar.Success(lanc);
			return true;
		}

		private void con_OnConnectionClose(HttpConnection con) {
			LANAsyncResult lanar = (LANAsyncResult)_mapConnectionAsyncResults[con];

			if(lanar == null)
				return;

			Trace.WriteLine("LANConnector.OnConnectionClose: " + con.RemoteEndPoint.ToString());
			_mapConnectionAsyncResults.Remove(con);
			lanar.Fail(con);
		}

		/// <summary>
		/// Tracks the open attempts for one host; the first Success wins, and Fail completes the
		/// operation only once no attempt is left.
		/// </summary>
		private class LANAsyncResult : OuterAsyncResult
		{
			private Host _host;
			private HttpConnection _conConnected;
			private Set _setConnections = new Set();

			public LANAsyncResult(Host host, AsyncCallback callback, object state)
				: base(callback, state)
			{
				_host = host;
			}

			public void Initialize(IAsyncResult ar, HttpConnection con)
			{
				_setConnections.Add(con);
			}

			public void Success(HttpConnection con)
			{
				_setConnections.Remove(con);
				_conConnected = con;

				// kill all other connection attempts
				foreach(HttpConnection conOther in _setConnections) {
					conOther.Close();
				}

				DoCallback();
			}

			public void Fail(HttpConnection con)
			{
				_setConnections.Remove(con);
				con.Close();
				if(_setConnections.Count == 0)
					DoCallback();
			}

			public HttpConnection Connected
			{
				get {
					return _conConnected;
				}
			}

			public Host Host
			{
				get {
					return _host;
				}
			}
		}
	}
}
