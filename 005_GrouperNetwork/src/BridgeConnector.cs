/*
 * Sets up one bridge connection for an outgoing packet and reports the outcome through the
 * inherited async-result callback. BeginConnect starts an attempt: it creates an HttpConnection,
 * records it in _mapConnecting with its host id, and connects it asynchronously, with no more than
 * _cMaxHalfOpen attempts pending at once. OnConnect sends a Bridge request on each connection that
 * succeeds. HandleBridgeResponse takes the first acceptable reply as _con, may send an
 * IndirectBridge request through the router, and then hands the packet to
 * ConnectionManager.SendDelayedPacket. Failed or closed attempts go through CloseConnection, and
 * all shared state is guarded by lock(this).
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Xml;

using Grouper.Network.UsersService;

namespace Grouper.Network
{
    internal class BridgeConnector : OuterAsyncResult, IDisposable
    {
        /// <summary>
        /// Both delegates are built once and shared by every attempt, so each connection subscribes
        /// and unsubscribes the same OnConnectionClose handler instance.
        /// </summary>
        public BridgeConnector(
            ConnectionManager cm,
            Guid id,
            OutgoingPacket packet,
            RoutingInfo ri,
            bool fSimpleRecycling,
            int cMaxHalfOpen,
            AsyncCallback callback,
            object state)
            : base(callback, state)
        {
            _id = id;
            _cm = cm;
            _packet = packet;
            _ri = ri;
            _fSimpleRecycling = fSimpleRecycling;
            _cMaxHalfOpen = cMaxHalfOpen;

            _callbackOnConnect = new AsyncCallback(OnConnect);
            _callbackOnConnectionClose = new HttpConnection.ConnectionCloseHandler(OnConnectionClose);
        }

        /// <summary>
        /// The constructor overwrites this initializer with its cMaxHalfOpen argument, so the 5
        /// only holds until the constructor body runs.
        /// </summary>
        private int _cMaxHalfOpen = 5;
        /// <summary>
        /// Maps each pending HttpConnection to the HostID it was opened for. OnConnect ignores
        /// connections that are no longer here, and IsConnecting counts the entries.
        /// </summary>
        private Hashtable _mapConnecting = new Hashtable();
        /// <summary>
        /// Auto-reset, so each Set releases at most one BeginConnect that is blocked on the
        /// half-open limit.
        /// </summary>
        private AutoResetEvent _evtContinue = new AutoResetEvent(false);
        /// <summary>
        /// Counts attempts that have been started but whose OnConnect has not yet run.
        /// </summary>
        private int _cHalfOpen = 0;

        /// <summary>
        /// Does nothing once a connection has been accepted. Otherwise it starts one more parallel
        /// attempt toward the host's own endpoint.
        /// </summary>
        public void BeginConnect(Host host)
        {
            Trace.WriteLine("BridgeConnector.BeginConnect: " + host.Name);

            lock (this)
            {
                if (IsConnected)
                {
                    return;
                }

                HttpConnection c = new HttpConnection(
                    ConnectionManager,
                    "bridge -> " + host.Name);

                BeginConnect(host.ID, host.EndPoint, c);
            }
        }

        public void BeginConnect(IPEndPoint ep, HostID idHost)
        {
            Trace.WriteLine("BridgeConnector.BeginConnect: " + ep.ToString());

            lock (this)
            {
                if (IsConnected)
                {
                    return;
                }

                HttpConnection c = new HttpConnection(
                    ConnectionManager,
                    "bridge -> " + ep.ToString());

                BeginConnect(idHost, ep, c);
            }
        }

        /// <summary>
        /// Both public overloads hold the lock exactly once, so the single Monitor.Exit really
        /// releases it while this thread waits. For example, with a limit of 5 and five attempts
        /// pending, a sixth caller blocks here until an OnConnect drops the count to 4 and sets the
        /// event.
        /// </summary>
        private void BeginConnect(HostID idHost, EndPoint ep, HttpConnection con)
        {
            if (IsConnected)
            {
                return;
            }

            if (_cHalfOpen >= _cMaxHalfOpen)
            {
                Monitor.Exit(this);
                _evtContinue.WaitOne();
                Monitor.Enter(this);

                if (IsConnected)
                {
                    // The blocked caller consumed the auto-reset signal, so it passes the signal
                    // on; any other waiter then also wakes and returns.
                    _evtContinue.Set();
                    return;
                }
            }

            ++_cHalfOpen;

            _mapConnecting[con] = idHost;

            // Subscribing before the connect starts means a close during the connect also reaches
            // CloseConnection.
            con.OnConnectionClose += _callbackOnConnectionClose;

            // The connection is passed as the async state so that OnConnect can recover it from
            // ar.AsyncState.
            con.BeginConnect(
                ep,
                _callbackOnConnect,
                con);
        }

        private void OnConnect(IAsyncResult ar)
        {
            HttpConnection c = ar.AsyncState as HttpConnection;

            lock (this)
            {
                // Each completion frees one slot. For example, with the count at 5 and a limit of
                // 5, it drops to 4 and releases one waiting BeginConnect.
                if (--_cHalfOpen < _cMaxHalfOpen)
                {
                    _evtContinue.Set();
                }

                // A connection that was removed by CloseConnection or Dispose is not completed
                // here; it falls through to CloseConnection at the end.
                if (_mapConnecting.ContainsKey(c))
                {
                    try
                    {
                        c.EndConnect(ar);

                        if (!IsConnected)
                        {
                            Trace.WriteLine("BridgeConnector.OnConnect: " + c.Name);

                            HostID idHost = (HostID)_mapConnecting[c];
                            ConnectionManager.LogBridgeStart(ID, DestHost, Router, idHost);

                            Host host = ConnectionManager.Host;

                            // Only a routable local host advertises its own endpoint in the Bridge
                            // request; otherwise the request carries null.
                            IPEndPoint epMe = host.IsRoutable
                                                  ? host.EndPoint
                                                  : null;

                            OutgoingRequest packet = new OutgoingRequests.Bridge(ID, epMe);
                            c.SendPacket(packet, _ri);

                            // Returning here skips the close, so the connection stays in the map
                            // and waits for HandleBridgeResponse.
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("BridgeConnector.OnConnect: " + c.Name + " : " + ex);
                    }
                }
            }

            // Reached when the connection is gone from the map, when another attempt has already
            // won, or when EndConnect or the send threw.
            CloseConnection(c);
        }

        /// <summary>
        /// Accepts or rejects conIncoming. A connector that is already connected rejects it. A
        /// routable local host accepts unconditionally, uses its own id, and is treated as
        /// forwarded. Otherwise the QoS data in doc decides acceptance, and a null doc accepts.
        /// </summary>
        public void HandleBridgeResponse(
            HttpConnection conIncoming,
            XmlDocument doc,
            bool fForwarded)
        {
            bool fAccept = true;

            HostID idHost = HostID.Invalid;

            lock (this)
            {
                if (IsConnected)
                {
                    Trace.WriteLine("BridgeConnector.HandleBridgeResponse: already connected: " + conIncoming.Name);
                    fAccept = false;
                }
                else
                {
                    Host host = ConnectionManager.Host;

                    if (host.IsRoutable)
                    {
                        idHost = host.ID;
                        fForwarded = true;
                        fAccept = true;
                    }
                    else
                    {
                        // If GetHost finds no host for this id, fAccept keeps its initial true and
                        // the QoS check is skipped.
                        idHost = (HostID)_mapConnecting[conIncoming];

                        if (doc != null)
                        {
                            Host hostDest = ConnectionManager.GetHost(idHost);

                            if (hostDest != null)
                            {
                                QosInfo qos = new QosInfo(doc.DocumentElement);

                                hostDest.QosInfo = qos;

                                fAccept = qos.IsAcceptable;
                            }
                        }
                        else
                        {
                            fAccept = true;
                        }
                    }

                    if (fAccept)
                    {
                        Trace.WriteLine("BridgeConnector.HandleBridgeResponse: accepting connection: " + conIncoming.Name);
                        _con = conIncoming;
                    }
                    else
                    {
                        Trace.WriteLine("BridgeConnector.HandleBridgeResponse: rejecting connection: " + conIncoming.Name);
                    }
                }
            }

            if (!fAccept)
            {
                CloseConnection(conIncoming);
                return;
            }

            // For a response that was not forwarded, an IndirectBridge request is sent so the far
            // side connects back. A group router gets it through ConnectionManager. Otherwise each
            // non-master router host is tried with a temporary blocking connection, keep-alive
            // off, and the first that connects is used. As a last resort the master's existing
            // connection is used.
            if (!fForwarded)
            {
                //  idHost must be valid at this point!

                OutgoingRequests.IndirectBridge packet = new OutgoingRequests.IndirectBridge(
                    ID,
                    idHost,
                    conIncoming.RemoteEndPoint);

                bool fSentIndirect = false;
                string strLocation = "";

                if (Router.IsGroup)
                {
                    strLocation = Router.Name;
                    fSentIndirect = ConnectionManager.SendPacket(packet, DestHost, Router);
                }
                else
                {
                    ICollection hosts = Router.Hosts;

                    if (hosts != null)
                    {
                        foreach (Host hostT in hosts)
                        {
                            if (hostT.IsMaster)
                            {
                                continue;
                            }

                            HttpConnection conT = new HttpConnection(
                                ConnectionManager,
                                "temp indirect bridge -> " + hostT.Name);

                            if (conT.Connect(hostT.EndPoint))
                            {
                                strLocation = hostT.Name;
                                packet.SetKeepAlive(false);

                                conT.SendPacket(packet, _ri);
                                fSentIndirect = true;

                                break;
                            }
                        }
                    }

                    if (!fSentIndirect)
                    {
                        Host hostMaster = ConnectionManager.GetHost(HostID.Master);

                        if (hostMaster != null)
                        {
                            HttpConnection conMaster = ConnectionManager.GetConnection(hostMaster);

                            if (conMaster != null)
                            {
                                strLocation = hostMaster.Name;
                                conMaster.SendPacket(packet, _ri);
                                fSentIndirect = true;
                            }
                        }
                    }
                }

                if (!fSentIndirect)
                {
                    Trace.WriteLine("BridgeConnector.HandleBridgeResponse: unable to send indirect bridge request");

                    // Undoes the acceptance made under the lock, so IsConnected turns false again
                    // before the connection is closed.
                    _con = null;
                    CloseConnection(conIncoming);
                    return;
                }

                Trace.WriteLine(string.Format(
                                    "BridgeConnector.HandleBridgeResponse: sent indirect bridge request to {0} via {1}",
                                    conIncoming.RemoteEndPoint.ToString(),
                                    strLocation));
            }

            // From here on the accepted connection belongs to the delayed send, so its later
            // closing must no longer reach CloseConnection.
            conIncoming.OnConnectionClose -= _callbackOnConnectionClose;

            Trace.WriteLine("BridgeConnector.HandleBridgeResponse: sending delayed bridge packet");
            ConnectionManager.SendDelayedPacket(
                ID,
                conIncoming,
                Packet,
                _ri,
                idHost,
                _fSimpleRecycling);

            // Wakes one BeginConnect that is blocked on the limit; it sees IsConnected, returns,
            // and passes the signal on.
            _evtContinue.Set();

            DoCallback();
        }

        /// <summary>
        /// The handler is unsubscribed before Close, so closing does not call back into this
        /// method. The operation completes only when IsConnecting is false, that is when no
        /// connection has been accepted and no other attempt is still in the map.
        /// </summary>
        private void CloseConnection(HttpConnection con)
        {
            Trace.WriteLine("BridgeConnector.CloseConnection: " + con.Name);

            con.OnConnectionClose -= _callbackOnConnectionClose;
            con.Close();

            lock (this)
            {
                _mapConnecting.Remove(con);

                if (IsConnecting)
                {
                    return;
                }
            }

            DoCallback();
        }

        private void OnConnectionClose(HttpConnection con)
        {
            Trace.WriteLine("BridgeConnector.OnConnectionClose: " + con.Name);
            CloseConnection(con);
        }

        /// <summary>
        /// Closes every pending attempt except the accepted connection, which stays open for its
        /// owner, then empties the map.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                foreach (HttpConnection c in _mapConnecting.Keys)
                {
                    if (c == _con)
                    {
                        continue;
                    }

                    c.OnConnectionClose -= _callbackOnConnectionClose;
                    c.Close();
                }

                _mapConnecting.Clear();
            }
        }

        public Guid ID
        {
            get { return _id; }
        }

        public OutgoingPacket Packet
        {
            get { return _packet; }
        }

        public Host SourceHost
        {
            get { return _ri.SourceHost; }
        }

        public Host DestHost
        {
            get { return _ri.DestHost; }
        }

        public Router Router
        {
            get { return _ri.Router; }
        }

        private ConnectionManager ConnectionManager
        {
            get { return _cm; }
        }

        /// <summary>
        /// True while a connection has been accepted or while at least one attempt is still in the
        /// map.
        /// </summary>
        public bool IsConnecting
        {
            get
            {
                lock (this)
                {
                    return IsConnected || (_mapConnecting.Count > 0);
                }
            }
        }

        public bool IsConnected
        {
            get { return (_con != null); }
        }

        public HttpConnection Connected
        {
            get { return _con; }
        }

        private ConnectionManager _cm;
        private Guid _id;
        private OutgoingPacket _packet;
        private RoutingInfo _ri;
        private bool _fSimpleRecycling;
        private AsyncCallback _callbackOnConnect;
        private HttpConnection.ConnectionCloseHandler _callbackOnConnectionClose;
        private HttpConnection _con;

        public bool WaitOne()
        {
            // The default timeout is 30 * 1000 = 30000 ms.
            return WaitOne(30 * 1000);
        }

        /// <summary>
        /// Returns false at once when nothing is pending and true at once when already connected.
        /// Otherwise it waits up to nTimeout ms on the completion handle and reports whether a
        /// connection was accepted in that time.
        /// </summary>
        public bool WaitOne(int nTimeout)
        {
            lock (this)
            {
                if (!IsConnecting)
                {
                    return false;
                }

                if (IsConnected)
                {
                    return true;
                }
            }

            AsyncWaitHandle.WaitOne(nTimeout, false);

            return IsConnected;
        }
    }
}
