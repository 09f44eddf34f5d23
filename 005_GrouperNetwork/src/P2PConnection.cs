/*
 * Opens a direct connection to a peer by first talking through a routable host, then racing two
 * sockets that share that connection's local port: a listener for the peer to connect in, and an
 * outbound connect to the peer's endpoint. Request is the initiating side: it sends a P2PRequest
 * and blocks for up to six seconds, while HandleResponse starts the outbound connect whose
 * callback signals _evtConnect. Respond is the answering side and returns at once, leaving
 * OnServerAccept and OnServerConnect to race. Whichever path finishes first goes to
 * StartReceiving, and the leftover sockets are closed.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.Sockets;

using Grouper.Network.OutgoingRequests;
using Grouper.Network.OutgoingResponses;

namespace Grouper.Network {
  public class P2PConnection : HttpConnection {
    /// <summary>
    /// Identifies this attempt on the wire, in the grouper-id header of both P2PRequest and
    /// P2PResponse.
    /// </summary>
    private Guid _id;
    /// <summary>
    /// Listener on the relay socket's local endpoint; it is set to null once cleaned up, and the
    /// callbacks test for that.
    /// </summary>
    private Socket _sockListen;
    /// <summary>
    /// Outbound connect from that same local endpoint; it is set to null once handed to
    /// StartReceiving, so cleanup does not close the winning socket.
    /// </summary>
    private Socket _sockConnect;
    /// <summary>
    /// Signalled by OnClientConnect when the outbound connect succeeds; it is the second handle
    /// Request waits on.
    /// </summary>
    private AutoResetEvent _evtConnect = new AutoResetEvent(false);

    public P2PConnection(ConnectionManager cm, Guid id, Host host)
      : base(cm, host) {
      _id = id;
    }

    public Guid ID {
      get {
        return _id;
      }
    }

    // Receive will be called when all is said and done
    public bool Request(Host hostRoutable, Group group) {
      Socket sock = CreateSocket();
      try {
        // ReuseAddress on every socket lets the listener and the outbound connect bind the same
        // local endpoint this socket gets from Connect.
        sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
        sock.Connect(hostRoutable.EndPoint);

        _sockListen = CreateSocket();
        _sockListen.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
        _sockListen.Bind(sock.LocalEndPoint);
        _sockListen.Listen(1);
        // No callback is passed: completion is observed through ar.AsyncWaitHandle in the wait
        // below.
        IAsyncResult ar = _sockListen.BeginAccept(null, null);

        // The stream does not own the socket, so disposing it leaves sock open until the finally
        // block closes it.
        using (Stream stm = new NetworkStream(sock, false)) {
          // With a null endpoint, P2PRequest sends only the Guid and no grouper-ep header.
          OutgoingPacket p = new P2PRequest(ID, null);
          p.BeginSend(stm, false, new RoutingInfo(ConnectionManager.Host, Host, new Router(group)), null, null);
        }

        WaitHandle[] handles = new WaitHandle[] { ar.AsyncWaitHandle, _evtConnect };
        // The wait sits outside the lock so HandleResponse and OnClientConnect, which take
        // lock(this), can run meanwhile. WaitAny returns the lowest signalled index, so an
        // accepted connection wins a tie. After 6000 ms it returns WaitHandle.WaitTimeout, which
        // matches no case and falls through to return false.
        int n = WaitHandle.WaitAny(handles, 6000, false);

        lock (this) {
          switch (n) {
          case 0:
            // Accept won, so a pending outbound connect is closed and only one socket is kept.
            Socket sockAccept = _sockListen.EndAccept(ar);
            StartReceiving(sockAccept);
            if (_sockConnect != null) {
              _sockConnect.Close();
              _sockConnect = null;
            }
            return true;
          case 1:
            // Connect won; clearing the field stops the cleanup after the try from closing the
            // socket now receiving.
            StartReceiving(_sockConnect);
            _sockConnect = null;
            return true;
          }
        }
      } catch (Exception e) {
        Trace.WriteLine("P2PConnection.Request: " + e.ToString());
      } finally {
        // This also runs after either return. The relay socket and the listener are closed;
        // closing the listener does not affect a socket it already accepted.
        sock.Close();
        if (_sockListen != null) {
          _sockListen.Close();
          _sockListen = null;
        }
      }

      // Reached on timeout or error; drops an outbound connect that started but never won.
      if (_sockConnect != null) {
        _sockConnect.Close();
        _sockConnect = null;
      }
      return false;
    }

    /// <summary>
    /// Needs Request to be waiting, because it binds to _sockListen's endpoint. Once Request has
    /// cleaned up, that field is null and the call logs and rethrows.
    /// </summary>
    public void HandleResponse(EndPoint epRemote) {
      Trace.WriteLine("P2PConnection.HandleResponse");
      lock (this) {
        try {
          _sockConnect = CreateSocket();
          _sockConnect.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
          _sockConnect.Bind(_sockListen.LocalEndPoint);
          _sockConnect.BeginConnect(epRemote, new AsyncCallback(OnClientConnect), _sockConnect);
        } catch (Exception e) {
          Trace.WriteLine("P2PConnection.HandleResponse: " + e);
          throw;
        }
      }
    }

    private void OnClientConnect(IAsyncResult ar) {
      Trace.WriteLine("P2PConnection.OnClientConnect");
      Socket sock = (Socket)ar.AsyncState;
      lock (this) {
        try {
          // On success the event wakes Request with index 1. On failure nothing is signalled, and
          // Request keeps waiting for the accept or the timeout.
          sock.EndConnect(ar);
          _evtConnect.Set();
        } catch (Exception e) {
          Trace.WriteLine("P2PConnection.OnClientConnect: " + e);
        }
      }
    }

    /// <summary>
    /// Answering side: returns once the response send, the accept and the connect have all been
    /// started, leaving the outcome to OnServerAccept and OnServerConnect.
    /// </summary>
    public void Respond(Host hostRoutable, Group group, EndPoint epRemote) {
      Socket sock = CreateSocket();
			try {
				sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
        sock.Connect(hostRoutable.EndPoint);

        _sockListen = CreateSocket();
        _sockListen.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
        _sockListen.Bind(sock.LocalEndPoint);
        _sockListen.Listen(1);
        _sockListen.BeginAccept(new AsyncCallback(OnServerAccept), _sockListen);

        // The relay socket is closed once the response has gone out.
        using (Stream stm = new NetworkStream(sock, false)) {
          OutgoingPacket p = new P2PResponse(ID, null);
          p.BeginSend(stm, false, new RoutingInfo(ConnectionManager.Host, Host, group), delegate(IAsyncResult arSend) { sock.Close(); }, null);
        }

        _sockConnect = CreateSocket();
        _sockConnect.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
        _sockConnect.Bind(sock.LocalEndPoint);
        // Bound to the same local endpoint as the listener, so both racing sockets share the relay
        // connection's port.
        _sockConnect.BeginConnect(epRemote, new AsyncCallback(OnServerConnect), _sockConnect);
			} catch (Exception e) {
        // On failure every socket started so far is closed before the exception is rethrown.
        Trace.WriteLine("P2PConnection.Respond: " + e);
        sock.Close();
        lock (this) {
          if (_sockListen != null) {
            _sockListen.Close();
            _sockListen = null;
          }
        }
        if (_sockConnect != null)
          _sockConnect.Close();
        throw;
      }
    }

    private void OnServerAccept(IAsyncResult ar) {
      Socket sock = (Socket)ar.AsyncState;
      lock (this) {
        // Closing the listener elsewhere completes this pending accept; returning here skips the
        // EndAccept that would then throw.
        if (_sockListen == null) return;

        Trace.WriteLine("P2PConnection.OnServerAccept");
        Socket sockAccept = sock.EndAccept(ar);
        // The inherited Socket being null is the test that no path has started receiving yet.
        if (Socket == null)
          StartReceiving(sockAccept);
        if (_sockListen != null) {
          _sockListen.Close();
          _sockListen = null;
        }
        // Closing the losing connect makes OnServerConnect run and return at its null check.
        if (_sockConnect != null) {
          _sockConnect.Close();
          _sockConnect = null;
        }
      }
    }

    private void OnServerConnect(IAsyncResult ar) {
      Socket sock = (Socket)ar.AsyncState;
      lock (this) {
        try {
          // Null when OnServerAccept has already won and closed this socket.
          if (_sockConnect == null) return;

          Trace.WriteLine("P2PConnection.OnServerConnect");
          sock.EndConnect(ar);
          // Only the first path to finish starts receiving; the field is cleared so the failure
          // path below cannot close this socket.
          if (Socket == null) {
            StartReceiving(sock);
            _sockConnect = null;
          }
          // Closing the listener ends its pending accept. OnServerAccept waits for this lock and
          // then returns because the field is null.
          if (_sockListen != null) {
            _sockListen.Close();
            _sockListen = null;
          }
        } catch (Exception e) {
          Trace.WriteLine("P2PConnetion.OnServerConnect: " + e);
          // A failed connect leaves the listener as the only path still in the race.
          if (_sockConnect != null) {
            _sockConnect.Close();
            _sockConnect = null;
          }
        }
      }
    }

    public override int RecycleDuration {
      get {
        return 1800; // allow long absences
      }
    }

    public override ConnectionTypes ConnectionType {
      get {
        return ConnectionTypes.P2P;
      }
    }
  }
}
