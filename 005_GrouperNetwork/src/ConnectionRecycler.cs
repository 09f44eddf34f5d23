/*
 * Keeps idle HTTP connections per Host so that later requests to the same host can reuse them. A
 * connection registered with simple recycling returns itself through ReturnConnection on its next
 * OnNextPacket; while it is pooled it listens on OnConnectionClose so that a connection closed
 * while idle is dropped from its list. GetConnection hands out the most recently returned
 * connection and registers it again. Returning a connection starts a background thread that closes
 * expired connections every 30 seconds, and it ends once the map is empty or Stop signals it.
 * Whenever both locks are taken, the map lock comes before the per-host list lock.
 */
using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;

namespace Grouper.Network
{
	public class ConnectionRecycler
	{
		/// <summary>
		/// Maps each Host to an ArrayList of ConnectionInfo; a host whose list empties through
		/// GetConnection or RemoveStale loses its key.
		/// </summary>
		private Hashtable _mapHostInfos = new Hashtable();
		private HttpConnection.ConnectionCloseHandler _callbackOnNext;
		private HttpConnection.ConnectionCloseHandler _callbackOnClose;
		private AutoResetEvent _evtStop = new AutoResetEvent(false);
		private Thread _thread;
		
		public ConnectionRecycler()
		{
			_callbackOnNext = new HttpConnection.ConnectionCloseHandler(ReturnConnection);
			_callbackOnClose = new HttpConnection.ConnectionCloseHandler(OnConnectionClose);
		}

		/// <summary>
		/// Sets the connection's Host even when recycling is off, because ReturnConnection and
		/// OnConnectionClose find the pool list through it.
		/// </summary>
		public void RegisterConnection(Host host, HttpConnection con, bool fSimpleRecycling)
		{
			Trace.WriteLine("ConnectionRecycler: RegisterConnection: " + con.GetHashCode() + " (" + host.Name + ")");
            con.Host = host;
            if (fSimpleRecycling)
			    con.OnNextPacket += _callbackOnNext;
		}

		public void ReturnConnection(HttpConnection con)
		{
			Host host = con.Host;

			if (host == null)
				return;

			// Both locks are held for the add, map then list, so the list cannot be removed from
			// the map (GetConnection, RemoveStale) between finding it and adding to it.
			ArrayList infos = null;
			lock (_mapHostInfos)
			{
				infos = (ArrayList)_mapHostInfos[host];

				if (infos == null)
				{
					_mapHostInfos[host] = infos = new ArrayList();
				}

				lock (infos)
				{
					Trace.WriteLine("ConnectionRecycler: ReturnConnection: " + con.GetHashCode() + " (" + host.Name + ")");
					// The next-packet handler comes off so the pooled connection is not returned a
					// second time, and the close handler goes on so closing it while idle removes
					// it from the list.
					con.OnNextPacket -= _callbackOnNext;
					con.OnConnectionClose += _callbackOnClose;
					infos.Add(new ConnectionInfo(host, con));
					Start();
				}
			}
		}

		public HttpConnection GetConnection(Host host, bool fSimpleRecycling)
		{
			// With no sweeper thread running the pool counts as empty, so callers make a new
			// connection.
			if (_thread == null)
				return null;

			ArrayList infos = null;

			lock (_mapHostInfos)
			{
				infos = (ArrayList)_mapHostInfos[host];

				if (infos == null)
					return null;

				lock (infos)
				{
					int cinfos = infos.Count;

					if (cinfos == 0)
						return null;

					// Takes the last entry, so the newest idle connection is reused first.
					ConnectionInfo info = (ConnectionInfo)infos[cinfos - 1];

					infos.RemoveAt(cinfos - 1);

					if (infos.Count == 0)
						_mapHostInfos.Remove(host);
					
					HttpConnection c = info.Connection;
					c.OnConnectionClose -= _callbackOnClose;
					Trace.WriteLine("ConnectionRecycler: GetConnection: " + c.GetHashCode() + " (" + host.Name + ")");
					// Registering again re-attaches the next-packet handler when fSimpleRecycling
					// is set, so the connection comes back after its next use.
					RegisterConnection(host, c, fSimpleRecycling);
					
					return c;
				}
			}
		}

		private void RemoveStale()
		{
            // Stale connections are only collected under the locks and are closed after the locks
            // are released.
            ArrayList staleConnections = new ArrayList();
			lock (_mapHostInfos)
			{
				ArrayList removeKeys = null;
				foreach (DictionaryEntry entry in _mapHostInfos)
				{
					ArrayList infos = entry.Value as ArrayList;

					lock (infos)
					{
						for (int i = infos.Count - 1; i >= 0; i--)
						{
							ConnectionInfo ci = (ConnectionInfo)infos[i];
							if (ci.IsStale)
							{
								// The close handler is detached first, so the Close below does not
								// come back into OnConnectionClose.
								ci.Connection.OnConnectionClose -= _callbackOnClose;
								staleConnections.Add(ci.Connection);
                                infos.RemoveAt(i);
							}
						}

						if (infos.Count == 0)
						{
							if (removeKeys == null)
								removeKeys = new ArrayList();

							removeKeys.Add(entry.Key as Host);
						}
					}
				}

				// Keys are removed after the loop because a Hashtable cannot change while it is
				// being enumerated.
				if (removeKeys != null)
				{
					foreach (Host key in removeKeys)
					{
						_mapHostInfos.Remove(key);
					}
				}
			}

            foreach (HttpConnection con in staleConnections)
            {
				Trace.WriteLine("ConnectionRecycler: RemoveStale: " + con.GetHashCode() + " (" + con.Host.Name + ")");
				con.Close();
            }
		}

		private void Start()
		{
			if (_thread != null)
				return;

			_thread = new Thread(new ThreadStart(ThreadProc));
			_thread.Name = "Connection Recycler";
			_thread.IsBackground = true;
			_thread.Priority = ThreadPriority.BelowNormal;
			_thread.Start();
		}

		public void Stop()
		{
			// Clearing _thread first makes ThreadProc's loop condition fail and makes
			// GetConnection return null from now on.
			Thread thread = _thread;
			_thread = null;
			if (thread == null)
				return;

			_evtStop.Set();
			// Waits up to 5 seconds for the sweeper to see the stop event, then aborts it.
			if (!thread.Join(5000))
			{
				thread.Abort();
				thread.Join();
			}

			lock (_mapHostInfos)
			{
				foreach (ArrayList infos in _mapHostInfos.Values)
				{
					lock (infos)
					{
						foreach (ConnectionInfo info in infos)
						{
							info.Connection.CloseWithoutCallback();
						}
						infos.Clear();
					}
				}
				
				_mapHostInfos.Clear();
			}
		}

		private void ThreadProc()
		{
			// The loop ends when the pool is empty; setting _thread to null afterwards lets the
			// next ReturnConnection start a fresh thread.
			while (_thread != null && _mapHostInfos.Count > 0)
			{
				try
				{
					// Returns true only if Stop set the event; otherwise, after 30 seconds of
					// waiting, it sweeps.
					if (_evtStop.WaitOne(30000, false))
						break;

					RemoveStale();
				}
				catch (ThreadAbortException)
				{
				}
			}
			_thread = null;
		}

		private void OnConnectionClose(HttpConnection con)
		{
			Trace.WriteLine("ConnectionRecycler: OnConnectionClose " + con.GetHashCode() + " (" + con.Host.Name + ")");
			Host host = con.Host;
			if (host == null)
				return;

			ArrayList infos = null;
			lock (_mapHostInfos)
			{
				infos = (ArrayList)_mapHostInfos[host];
			}

			// An emptied list stays in the map; GetConnection returns null for it, and the next
			// RemoveStale sweep drops the key.
			if (infos == null)
				return;

			lock (infos)
			{
				con.OnConnectionClose -= _callbackOnClose;
				for (int i = infos.Count - 1; i >= 0; i--)
				{
					ConnectionInfo ci = (ConnectionInfo)infos[i];
					if (ci.Connection == con)
					{
						infos.RemoveAt(i);
					}
				}
			}
		}

		private class ConnectionInfo
		{
			public readonly Host Host;
			public readonly HttpConnection Connection;
			private DateTime _dateStale;

			public ConnectionInfo(Host host, HttpConnection con)
			{
				Host = host;
				Connection = con;
				// The deadline is fixed when the connection is returned; with a RecycleDuration of
				// 60, a connection returned at time t is stale only after t plus 60 seconds.
				_dateStale = DateTime.UtcNow.AddSeconds(con.RecycleDuration);
			}

			public bool IsStale
			{
				get { return DateTime.UtcNow > _dateStale; }
			}
		}
	}
}
