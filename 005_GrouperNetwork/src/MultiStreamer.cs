/*
 * Fans one source stream out to many HTTP listeners. MultiStreamServer maps a request path to a
 * MultiStreamer, which reads the source one chunk at a time and hands each chunk to every
 * listener's MultiStream. The first BUFFER_SIZE bytes are kept so that a listener joining later is
 * first replayed the start from a memory copy. Once that buffer is full and released, the streamer
 * takes no new listeners, and the server starts another one for the same name. All state in both
 * classes is guarded by the single monitor of the MultiStreamServer instance.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;

namespace Grouper.Network {
	public class MultiStreamer {
		/// <summary>
		/// Caps each source read and sizes both the read buffer and the replay buffer for the
		/// stream's first bytes (96*1024 = 98304 bytes).
		/// </summary>
		const int BUFFER_SIZE = 96*1024;
		/// <summary>
		/// Number of NSPlayer-flagged listeners after which a full start buffer is released without
		/// waiting for the timer.
		/// </summary>
		const int EXPECTED_NSPLAYERS = 3;
		const int DEATH_WAIT_MS = 5*1000;
		const int NSPLAYER_WAIT_MS = 5*1000;

		/// <summary>
		/// Count of bytes filled in _rgbStart. _rgbStart becomes null once released, and from then
		/// on AddListener refuses new listeners.
		/// </summary>
		int _startBufPos = 0;
		byte[] _rgbStart;

		MultiStreamServer _server;
		public MultiStreamServer Server { get {return _server;} }
		Guid _idStream;
		public Guid StreamID { get {return _idStream;} }
		string _strStreamName;

		/// <summary>
		/// _rgListeners holds started connections. _rgListenersPendingStart holds those waiting for
		/// a source or for the in-flight read to finish. The map links each started connection to
		/// its MultiStream child.
		/// </summary>
		ArrayList _rgListeners = new ArrayList();
		ArrayList _rgListenersPendingStart = new ArrayList();
		Hashtable _mapListenerChildStreams = new Hashtable();
		Stream _streamSource;
		byte[] _rgbRead;
		/// <summary>
		/// Nonzero while a source read is in flight; Check issues no new read until OnSourceRead
		/// clears it.
		/// </summary>
		int _bytesPendingRead;
		Timer _deathTimer;

		AsyncCallback _callbackOnSourceRead;
		HttpConnection.ConnectionCloseHandler _callbackOnConnectionClose;

		bool _fClosed;

		Timer _NSPlayerWaitTimer;
		int _nNSPlayers;
		/// <summary>
		/// Set by a listener without the NSPlayer flag or by the wait timer. It lets Check release
		/// a full start buffer even if fewer than EXPECTED_NSPLAYERS flagged listeners joined.
		/// </summary>
		bool _fContinue;

		public MultiStreamer(MultiStreamServer server, string strStreamName, Guid idStream) {
			_callbackOnSourceRead = new AsyncCallback(OnSourceRead);
			_callbackOnConnectionClose = new HttpConnection.ConnectionCloseHandler(HandleConnectionClose);

			_rgbStart = new byte[BUFFER_SIZE];
			_rgbRead = new byte[BUFFER_SIZE];

			_server = server;
			_idStream = idStream;
			_strStreamName = strStreamName;

			_streamSource = null;
			_bytesPendingRead = 0;
			_deathTimer = null;
			_fClosed = false;

			_NSPlayerWaitTimer = null;
			_nNSPlayers = 0;
			_fContinue = false;
		}

		internal void HandleConnectionClose(HttpConnection con) {
			RemoveListener(con);
		}

		/// <summary>
		/// Fires once, NSPLAYER_WAIT_MS after the start buffer filled, and stops the wait for more
		/// flagged listeners so reading resumes.
		/// </summary>
		private void OnNSPlayerWaitTimer(object ignored) {
			lock (_server) {
				_NSPlayerWaitTimer.Dispose();
				_NSPlayerWaitTimer = null;
				_fContinue = true;
				Check();
			}
		}

		/// <summary>
		/// Issues at most one asynchronous source read. Its size starts at BUFFER_SIZE and shrinks
		/// to the free space left in the start buffer, so the copy in OnSourceRead fits. It then
		/// shrinks to the smallest BytesPendingRead of any child. Example: with 90000 start bytes
		/// filled and one child at 4096, the read asks for 4096; if any child reports 0, nothing is
		/// read.
		/// </summary>
		public void Check() {
			lock (_server) {
				if (_bytesPendingRead > 0) {
					return;
				}
				if (_rgListeners.Count == 0) {
					return;
				}

				int cbIncrement = BUFFER_SIZE;
				if (_rgbStart != null) {
					if (_startBufPos == _rgbStart.Length) {
						// With the start buffer full, reading pauses until a non-flagged listener
						// arrives, EXPECTED_NSPLAYERS flagged ones have joined, or the wait timer
						// fires. Only then is the buffer released.
						if (!_fContinue && (_nNSPlayers < EXPECTED_NSPLAYERS)) {
							if (_NSPlayerWaitTimer == null) {
								TimerCallback timerCallback = new TimerCallback(OnNSPlayerWaitTimer);
								_NSPlayerWaitTimer = new Timer(timerCallback, null, NSPLAYER_WAIT_MS, Timeout.Infinite);
							}
							return;
						}

						_rgbStart = null;
					} else {
						cbIncrement = _rgbStart.Length - _startBufPos;
					}
				}


				foreach (MultiStream multiStream in _mapListenerChildStreams.Values) {
					if (multiStream.BytesPendingRead < cbIncrement) {
						cbIncrement = multiStream.BytesPendingRead;
					}
				}

				if (cbIncrement > 0) {
					_bytesPendingRead = cbIncrement;
					try {
						_streamSource.BeginRead(_rgbRead, 0, cbIncrement, _callbackOnSourceRead, this);
					} catch (Exception e) {
						ArrayList rgListenersCopy = new ArrayList(_mapListenerChildStreams.Values);
						foreach (MultiStream multiStream in rgListenersCopy) {
							multiStream.HandleException(e);
						}
						Close();
					}
				}
			}
		}

		/// <summary>
		/// Appends the bytes to the start buffer while it exists, then forwards them to each child,
		/// skipping any child that throws. It then starts listeners queued during the read and
		/// calls Check for the next chunk. A completion arriving after Close is ignored.
		/// </summary>
		public void OnSourceRead(IAsyncResult ar) {
			lock (_server) {
				if (_fClosed) {
					return;
				}

				int cb = 0;
				try {
					cb = _streamSource.EndRead(ar);
				} catch (Exception e) {
					ArrayList rgListenersCopy = new ArrayList(_mapListenerChildStreams.Values);
					foreach (MultiStream multiStream in rgListenersCopy) {
						multiStream.HandleException(e);
					}
					Close();
					return;
				}

				if (_rgbStart != null) {
					Array.Copy(_rgbRead, 0, _rgbStart, _startBufPos, cb);
					_startBufPos += cb;
				}

				ArrayList rgListeners = new ArrayList(_mapListenerChildStreams.Values);
				foreach (MultiStream multiStream in rgListeners) {
					try {
						multiStream.OnRead(_rgbRead, cb);
					} catch (Exception) {
						// stream already closed, probably
					}
				}

				// Queued listeners start only now, because the finished read was sized for the
				// children present when it was issued. Each one's replay now includes these bytes.
				ArrayList rgListenersPendingStartCopy = new ArrayList(_rgListenersPendingStart);
				_rgListenersPendingStart.Clear();
				foreach (HttpConnection con in rgListenersPendingStartCopy) {
					_rgListeners.Add(con);
					StartListener(con);
				}
				_rgListenersPendingStart.Clear();

				_bytesPendingRead = 0;

				Check();
			}
		}

		/// <summary>
		/// Closes only if no listener joined or queued during the DEATH_WAIT_MS grace period.
		/// </summary>
		private void OnDeathTimer(object ignored) {
			lock (_server) {
				_deathTimer.Dispose();
				_deathTimer = null;

				if ((_rgListeners.Count == 0) && (_rgListenersPendingStart.Count == 0)) {
					Close();
				}
			}
		}

		/// <summary>
		/// Detaches a connection and closes its child stream. When the last listener leaves while
		/// the start buffer still exists, a grace timer is started or restarted so a new listener
		/// can still join. Without a start buffer no listener could be added, so the streamer
		/// closes at once.
		/// </summary>
		public void RemoveListener(HttpConnection con) {
			lock (_server) {
				_rgListenersPendingStart.Remove(con);
				_rgListeners.Remove(con);
				MultiStream multiStream = (MultiStream) _mapListenerChildStreams[con];
				if (multiStream != null) {
					_mapListenerChildStreams.Remove(con);
					multiStream.Close();
				}

				if ((_rgListeners.Count == 0) && (_rgListenersPendingStart.Count == 0)) {
					if (_rgbStart == null) {
						_fClosed = true;
					} else if (_deathTimer == null) {
						TimerCallback timerCallback = new TimerCallback(OnDeathTimer);
						_deathTimer = new Timer(timerCallback, null, DEATH_WAIT_MS, Timeout.Infinite);
					} else {
						_deathTimer.Change(DEATH_WAIT_MS, Timeout.Infinite);
					}
				}
			}
			if (_fClosed) {
				Close();
			}
		}

		/// <summary>
		/// Searches only started connections, because pending ones have no child stream yet.
		/// </summary>
		public void RemoveListener(MultiStream multiStream) {
			lock (_server) {
				HttpConnection con = null;
				foreach (HttpConnection connection in _rgListeners) {
					if (_mapListenerChildStreams[connection] == multiStream) {
						con = connection;
					}
				}
				if (con != null) {
					RemoveListener(con);
				}
			}
		}

		/// <summary>
		/// Detaches the source, drops every listener and closes all children. It also marks the
		/// streamer closed so AddListener refuses it, then unregisters it from the server. The
		/// source itself is closed after the lock is released.
		/// </summary>
		public void Close() {
			Stream s = null;
			lock (_server) {
				s = _streamSource;

				_streamSource = null;
				_rgbStart = null;
				_rgListeners.Clear();
				_rgListenersPendingStart.Clear();
				ArrayList rgListeners = new ArrayList(_mapListenerChildStreams.Values);
				_mapListenerChildStreams.Clear();
				foreach (MultiStream multiStream in rgListeners) {
					multiStream.Close();
				}
				_fClosed = true;
				_server.RemoveStreamer(_strStreamName, _idStream, this);
			}

			if (s != null) {
				s.Close();
			}

		}

		/// <summary>
		/// Answers 404 when the source is gone. Otherwise it sends a no-cache response whose body
		/// is a MultiStream seeded with a copy of the start bytes so far. That stream is also
		/// registered as the connection's child, so it receives every later chunk.
		/// </summary>
		private void StartListener(HttpConnection con) {
			lock (_server) {
				HttpResponse resp;
				if (_streamSource == null) {
					resp = new HttpResponse(404, "File Not Found");
				} else {
					resp = new HttpResponse();
					resp.Headers.AddHeader("Server", "Grouper 1.0");
					resp.Headers.AddHeader("Content-Type", "application/octet-stream");
					resp.Headers.AddHeader("Cache-Control", "no-cache");
					resp.Headers.AddHeader("Pragma", "no-cache");
					resp.Headers.AddHeader("Connection", "close");

					MyMemoryStream ms = new MyMemoryStream(_startBufPos);
					ms.Write(_rgbStart, 0, _startBufPos);
					ms.Seek(0, SeekOrigin.Begin);
					MultiStream multiStream = new MultiStream(this, ms);
					_mapListenerChildStreams[con] = multiStream;
					resp.SetBody(multiStream, false, false, true);
				}

				con.SendPacket(resp, null);
			}
		}

		/// <summary>
		/// Returns false when closed or when the start buffer was released, so the caller tries
		/// another streamer. A disconnected connection still counts as accepted but is not queued.
		/// Remove-then-add keeps a connection listed only once.
		/// </summary>
		public bool AddListener(HttpConnection con, bool fNSPlayer) {
			lock (_server) {
				if (_fClosed) {
					return false;
				}

				if (_rgbStart == null) {
					return false;
				}

				if (fNSPlayer) {
					_nNSPlayers++;
				} else {
					_fContinue = true;
				}

				con.OnConnectionClose += _callbackOnConnectionClose;
				if (!con.IsConnected) {
					return true;
				}

				// Starts at once only with a source present and no read in flight; otherwise the
				// connection waits in the pending list.
				if ((_streamSource != null) && (_bytesPendingRead == 0)) {
					_rgListeners.Remove(con);
					_rgListeners.Add(con);
					StartListener(con);
				} else {
					_rgListenersPendingStart.Remove(con);
					_rgListenersPendingStart.Add(con);
				}

				return true;
			}
		}

		/// <summary>
		/// Attaches the source once and ignores later calls; listeners queued so far start
		/// immediately.
		/// </summary>
		public void Stream(Stream stream) {
			lock (_server) {
				if (_streamSource != null) {
					return;
				}
				_streamSource = stream;
				ArrayList rgListenersPendingStartCopy = new ArrayList(_rgListenersPendingStart);
				_rgListenersPendingStart.Clear();
				foreach (HttpConnection con in rgListenersPendingStartCopy) {
					_rgListeners.Add(con);
					StartListener(con);
				}
			}
		}

		/// <summary>
		/// Sends the given status to each listener still waiting to start, then closes.
		/// </summary>
		public void Fail(int nHttpStatus, string strHttpStatus) {
			lock (_server) {
				foreach (HttpConnection con in _rgListenersPendingStart) {
					OutgoingPacket resp = new HttpResponse(nHttpStatus, strHttpStatus);
					con.SendPacket(resp, null);
				}
				Close();
			}
		}
	}

	public class MultiStreamServer {
		Hashtable _mapStreamsByName = new Hashtable();
		Hashtable _mapStreamsByID = new Hashtable();

		public MultiStreamServer() {
		}

		/// <summary>
		/// Expects a path such as /s/u/g/i. Splitting on '/' gives an empty first field, so at
		/// least five fields are needed, and fields 2 to 4 form the name u/g/i. An existing
		/// streamer for that name is reused if one accepts the listener. Otherwise a new one is
		/// made only if the user is in the group and the user's host is online in it; any other
		/// request gets 404.
		/// </summary>
		internal void HandleHttpRequest(ConnectionManager cm, IncomingHttpRequest req) {
			lock (this) {
				string path = req.Cmd.Path;

				string[] rgFields = path.Split('/');
				if (rgFields.Length < 5) {
					OutgoingPacket respNotFound = new HttpResponse(404, "File Not Found");
					req.Connection.SendPacket(respNotFound, null);
					return;
				}

				bool fNSPlayer = false;
				string userAgent = req.Headers.GetHeader("user-agent");
				if (userAgent != null && userAgent.StartsWith("NSPlayer")) {
					fNSPlayer = true;
				}

				string strStreamName = rgFields[2] + "/" + rgFields[3] + "/" + rgFields[4];

				ArrayList rgStreamers = (ArrayList) _mapStreamsByName[strStreamName];
				if (rgStreamers != null) {
					// don't make a separate stream
					foreach (MultiStreamer streamer in rgStreamers) {
						if (streamer.AddListener(req.Connection, fNSPlayer)) {
							return;
						}
					}
				} else {
					rgStreamers = new ArrayList();
				}

				User user = cm.GetUser(rgFields[2]);
				Group grp = cm.GetGroup(rgFields[3]);
				if ((user != null) && (grp != null) && user.IsMemberOf(grp) && user.Host.IsOnlineIn(grp)) {
					ItemLID itemLID = ItemLID.Parse(rgFields[4]);
					Guid idStream = cm.Callback.GetFileStream(user, grp, itemLID);

					// The new streamer is registered by name and by ID, and has no source until
					// Stream is called on it.
					MultiStreamer streamer = new MultiStreamer(this, strStreamName, idStream);
					streamer.AddListener(req.Connection, fNSPlayer);
					_mapStreamsByID[idStream] = streamer;
					rgStreamers.Add(streamer);
					_mapStreamsByName[strStreamName] = rgStreamers;
				} else {
					OutgoingPacket resp = new HttpResponse(404, "File Not Found");
					req.Connection.SendPacket(resp, null);
				}
			}
		}

		public MultiStreamer GetMultiStreamer(Guid idStream) {
			return (MultiStreamer) _mapStreamsByID[idStream];
		}

		/// <summary>
		/// Called from MultiStreamer.Close; the name entry is dropped along with its last streamer.
		/// </summary>
		public void RemoveStreamer(string strStreamName, Guid idStream, MultiStreamer streamer) {
			lock (this) {
				_mapStreamsByID.Remove(idStream);
				ArrayList rgStreamers = (ArrayList) _mapStreamsByName[strStreamName];
				if (rgStreamers != null) {
					rgStreamers.Remove(streamer);
					if (rgStreamers.Count == 0) {
						_mapStreamsByName.Remove(strStreamName);
					}
				}
			}
		}

		public void ClearAll() {
			_mapStreamsByName.Clear();
			_mapStreamsByID.Clear();
		}
	}
}
