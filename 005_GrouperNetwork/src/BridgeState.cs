/*
 * Joins two detached connections, a source and a destination, and relays bytes between them in
 * both directions. SetSource and SetDest each take one connection, and only the call that
 * completes the pair returns true, which signals the caller to run Start. Start runs one
 * AsyncStreamCopier per direction, both throttled by the manager's BandwidthManager. OnCopyDone
 * retires each copier and closes both connections once both have finished, while Close tears
 * everything down at once. ReverseBridgePacket holds a packet together with its routing info and
 * recycling flag.
 */
using System;

namespace Grouper.Network
{
    internal class ReverseBridgePacket
    {
        public ReverseBridgePacket(OutgoingPacket packet, RoutingInfo ri, bool fSimpleRecycling)
        {
            Packet = packet;
            RoutingInfo = ri;
            IsSimpleRecycling = fSimpleRecycling;
        }

        public readonly OutgoingPacket Packet;
        public readonly RoutingInfo RoutingInfo;
        public readonly bool IsSimpleRecycling;
    }

    internal class BridgeState
    {
        public BridgeState(ConnectionManager cm)
        {
            _cm = cm;
            // The staleness deadline is fixed at five minutes after construction; activity never
            // extends it.
            _dateStale = DateTime.Now.AddMinutes(5);
        }

        /// <summary>
        /// Throws ArgumentNullException for null and NotSupportedException on a second call. The
        /// connection is detached before it is stored. Returns true only if the destination was
        /// already set.
        /// </summary>
        public bool SetSource(HttpConnection con, bool fForwarded)
        {
            if (con == null)
            {
                throw new ArgumentNullException();
            }

            lock (this)
            {
                if (_conSrc != null)
                {
                    throw new NotSupportedException();
                }

                _fForwarded = fForwarded;

                con.Detach();
                _conSrc = con;

                if (_conDest != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors SetSource: detaches and stores the connection, and returns true only if the
        /// source is already present.
        /// </summary>
        public bool SetDest(HttpConnection con)
        {
            if (con == null)
            {
                throw new ArgumentNullException();
            }

            lock (this)
            {
                if (_conDest != null)
                {
                    throw new NotSupportedException();
                }

                con.Detach();
                _conDest = con;

                if (_conSrc != null)
                {
                    return true;
                }
            }

            return false;
        }

        public HttpConnection Source
        {
            get { return _conSrc; }
        }

        public HttpConnection Dest
        {
            get { return _conDest; }
        }

        public bool HasForwarded
        {
            get { return _fForwarded; }
        }

        /// <summary>
        /// Both connections must be set, so call this after SetSource or SetDest returns true. Each
        /// copier is passed as its own async state, so OnCopyDone can tell which direction ended.
        /// </summary>
        public void Start()
        {
            _asc1 = new AsyncStreamCopier(_conSrc.InputStream, _conDest.OutputStream, "bridge 1->2", _cm.BandwidthManager);
            _asc2 = new AsyncStreamCopier(_conDest.InputStream, _conSrc.OutputStream, "bridge 2->1", _cm.BandwidthManager);

            AsyncCallback callback = new AsyncCallback(OnCopyDone);

            _asc1.BeginCopy(callback, _asc1);
            _asc2.BeginCopy(callback, _asc2);
        }

        public void Close()
        {
            lock (this)
            {
                if (_asc1 != null)
                {
                    _asc1.Close();
                    _asc1 = null;
                }

                if (_asc2 != null)
                {
                    _asc2.Close();
                    _asc2 = null;
                }

                if (_conSrc != null)
                {
                    _conSrc.Close();
                    _conSrc = null;
                }

                if (_conDest != null)
                {
                    _conDest.Close();
                    _conDest = null;
                }
            }
        }

        /// <summary>
        /// Exceptions from EndCopy and from Close are swallowed, so teardown always reaches the
        /// bookkeeping below.
        /// </summary>
        private void OnCopyDone(IAsyncResult ar)
        {
            AsyncStreamCopier asc = ar.AsyncState as AsyncStreamCopier;

            lock (this)
            {
                try
                {
                    asc.EndCopy(ar);
                }
                catch (Exception)
                {
                }

                try
                {
                    asc.Close();
                }
                catch (Exception)
                {
                }

                if (asc == _asc1)
                {
                    _asc1 = null;
                }
                else
                {
                    _asc2 = null;
                }

                // The connections are closed only after both directions have ended. Until then, a
                // one-way shutdown leaves the other direction running.
                if ((_asc1 == null) && (_asc2 == null))
                {
                    try
                    {
                        _conSrc.Close();
                    }
                    catch
                    {
                    }

                    try
                    {
                        _conDest.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public bool IsStale
        {
            get { return (DateTime.Now > _dateStale); }
        }

        private ConnectionManager _cm;
        private HttpConnection _conSrc;
        private HttpConnection _conDest;
        private AsyncStreamCopier _asc1;
        private AsyncStreamCopier _asc2;
        private DateTime _dateStale;
        private bool _fForwarded = false;
    }
}
