using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Grouper.Network
{
	/// <summary>
	/// An HTTP connection that has a socket.
	/// </summary>
	public partial class HttpConnection
	{
		//	Timeout if nothing has been received for 3 minutes
		private const int _cmsKeepAlive = (1000 * 60 * 3);
		
		//	Wait 1 minute to receive a response to my ping
		private const int _cmsKeepAlivePingWait = (1000 * 60);

		//  The connection that I belong to
		private ConnectionManager _cm;

		//	The socket we are using.  If this is null, then this connection
		//	is not connected to anything and only used for inbound packets.
		private Socket _sock;

		//	Input stream with undo feature
		private UndoInputStream _streamIn;  
		/// <summary>
		/// The same NetworkStream that _streamIn wraps, so reads and writes share one socket.
		/// </summary>
		private Stream _streamOut;  

		//	Async reader for header lines
		private AsyncStreamReader _asr;

		//	Callback for reading the header
		private AsyncCallback _callbackOnReadHeaderLine;

		//	Callback for when a packet is sent
		private AsyncCallback _callbackOnPacketSent;

		//	Callback for when a stream is closed
		private NotificationStream.OnCompleteCallback _callbackOnBodyStreamClosed;

		//	Callback for when the body stream closes because it's done
		private NotificationStream.OnCompleteCallback _callbackOnBodyStreamComplete_Close;

		//	Callback for when the body stream closes because it's done
		private NotificationStream.OnCompleteCallback _callbackOnBodyStreamComplete_Next;

		//	Headers we have received for the request
		private HttpHeaders _headers;

		//	Name for debugging
		private string _strName;

		// Type name of the packet currently being dispatched or sent
		private string _strPacketLast = null;
		private ConnectionTypes _type = ConnectionTypes.Normal;
		
		//	Timer we use as a keep-alive
		private Timer _timerKeepAlive;
		
		//	Are we in the process of receiving a packet?
		private bool _fReceiving;
		
		//	Are we waiting for the headers to finish the receive?
		private bool _fWaitingForHeaders = false;

		//	Are we waiting for the host to respond to our ping?
		private bool _fWaitingForPing = false;

		/// Are we still sending or receiving packets on this connection?
		private bool _fKeepAlive = true;

		/// Event for when the socket closes.
		public event ConnectionCloseHandler OnConnectionClose;
		/// <summary>
		/// Used by both OnConnectionClose and OnNextPacket.
		/// </summary>
		public delegate void ConnectionCloseHandler(HttpConnection con);

		// Event for when this connection is available to for the next packet
		public event ConnectionCloseHandler OnNextPacket;

		// Are we ready to call the receive callback again, or is the Run function waiting?
		private bool _fBodyEnd;
		// Are we still running the packet receive callback?
		private bool _fDispatching;
		// Packet we're still Dispatching
		private IncomingPacket _packetDispatching;

		//	Store packets that we are sending
		private Queue _queuePackets = new Queue();

		//	Keep track of the packet we are currently sending
		private bool _fSending;

		//
		//	The host for the remote server
		//
		private Host _host;

		//
		//	Name of this connection
		//
		public string Name
		{
			get { return _strName; }
		}

		public virtual ConnectionTypes ConnectionType
		{
			get { return _type; }
		}

		internal void SetConnectionType (ConnectionTypes type)
		{
			_type = type;
		}

		private void LogDispatch (IncomingPacket packet)
		{
			_strPacketLast = packet == null ? null : packet.GetType().Name;
		}
		private void LogDispatch (OutgoingPacket packet, RoutingInfo ri)
		{
			_strPacketLast = packet == null ? null : packet.GetType().Name;
		}
		public void Dump (TextWriter tw)
		{
			if (_strPacketLast != null)
				tw.WriteLine(_strPacketLast);
		}

		//
		// Is this host a LAN host?
		// 
		public virtual bool IsLAN
		{
			get { return false; }
		}

		///	The connection manager this connection was created from
		public ConnectionManager ConnectionManager
		{
			get { return _cm; }
		}

		/// Stream used for sending packets
		public Stream OutputStream
		{
			get { return _streamOut; }
		}

		/// Stream used for receiving packets
		public UndoInputStream InputStream
		{
			get { return _streamIn; }
		}

		/// Constructor 
		public HttpConnection (ConnectionManager cm, string strName)
		{
			//	Remember parameters
			_cm = cm;
			_strName = strName;

			//	Create callback methods
			_callbackOnReadHeaderLine = new AsyncCallback(OnReadHeaderLine);
			_callbackOnPacketSent = new AsyncCallback(OnPacketSent);
			_callbackOnBodyStreamComplete_Close = new NotificationStream.OnCompleteCallback(OnBodyStreamComplete_Close);
			_callbackOnBodyStreamComplete_Next = new NotificationStream.OnCompleteCallback(OnBodyStreamComplete_Next);
			// A body stream closed before its OnComplete fires goes through the same handler as an
			// error completion, so it closes the whole connection.
			_callbackOnBodyStreamClosed = new NotificationStream.OnCompleteCallback(OnBodyStreamComplete_Close);
		}

		/// Constructor
		public HttpConnection (ConnectionManager cm, Socket sock)
			: this (cm, sock, "direct")
		{
		}

		/// Constructor
		public HttpConnection (ConnectionManager cm, Socket sock, string strName)
			: this (cm, strName)
		{
			//	Assign socket
			AssignSocket(sock);
		}

		//
		//	HttpConnection that will be connected to a server
		//
		public HttpConnection (ConnectionManager cm, Host host)
			: this (cm, "-> " + host.Name)
		{
			_host = host;
		}

		//
		//	HttpConnection that will be connected to a server
		//
		public HttpConnection (ConnectionManager cm, Socket sock, Host host)
			: this(cm, sock, "-> " + host.Name)
		{
			_host = host;
		}

		/// Create a socket for the connection
		public static Socket CreateSocket ()
		{
			Socket sock = new Socket(
				//  Address family:  InterNetwork
				AddressFamily.InterNetwork,
				//	Socket type: Stream
				SocketType.Stream,
				//	Protocol: TCP
				ProtocolType.Tcp);

			// SetKeepAlive is applied to every socket made here, whether it is used by Connect or
			// BeginConnect.
			SetKeepAlive(sock);
			return sock;
		}
        
		//
		//	Connect to a remote server,
		//	and return TRUE if we connect
		//
		public bool Connect (EndPoint ep)
		{
			// A timeout of -1 makes WaitOne wait indefinitely.
			return Connect(ep, -1);
		}

		//
		//	Connect to a remote server,
		//	and return TRUE if we connect
		//
		public bool Connect (EndPoint ep, int cmsTimeout)
		{
			//	Create the socket
			Socket sock = CreateSocket();
            
			//	Call connect
			try
			{
				//	Async connect
				IAsyncResult aresult = sock.BeginConnect(ep, null, null);
            	//	Wait for connect to complete for the specified 
				//	amount of time (if specified)
				bool fConnect = aresult.AsyncWaitHandle.WaitOne(cmsTimeout, false);
				//	If connect failed, then return a result code indicating
				//	that and get out
				if (!fConnect)
				{
					// On timeout the pending connect is abandoned by closing the socket, and the
					// caller gets false rather than an exception.
					sock.Close();
					return false;
				}
				//	Connect is done, so get the result
				sock.EndConnect(aresult);
                
				//	Start receiving packets
				StartReceiving(sock);

				return true;
			}
			catch (SocketException)
			{
				// Only SocketException is turned into false; any other exception reaches the
				// caller.
				return false;
			}
		}

		//
		//	Connect to the specified endpoint asynchronously
		//
		public IAsyncResult BeginConnect (EndPoint ep, AsyncCallback callback, object state)
		{
			//	Create the socket
			_sock = CreateSocket();

			//	Register the async-result
			OuterAsyncResult ar = new OuterAsyncResult(callback, state);

			//	Start the async connect
			ar.Initialize(_sock.BeginConnect(ep, new AsyncCallback(OnConnect), ar));

			//	Return the result
			return ar;
		}

		//
		//	Callback connect is done
		//
		private void OnConnect (IAsyncResult ar)
		{
			OuterAsyncResult oar = ar.AsyncState as OuterAsyncResult;
			
			try
			{
				// A null _sock means Close ran before the connect finished; in that case the outer
				// callback is never invoked.
				if (_sock != null)
				{
					_sock.EndConnect(ar);
					oar.DoCallback();
				}
			}
			catch (Exception ex)
			{
				oar.HandleException(ex);
			}
		}

		//
		//	End a Begin Connect
		//
		public void EndConnect (IAsyncResult ar)
		{
			OuterAsyncResult oar = ar as OuterAsyncResult;
			// Checked before StartReceiving, so receiving starts only after the connect result has
			// been examined.
			oar.CheckException();
			
			//	Start receiving packets
			StartReceiving(_sock);
		}

		//
		//	Start receiving packets on the specified socket
		//	(which was already connected)
		//
		public void StartReceiving(Socket sock)
		{
			//	Assign the callbacks
			AssignSocket(sock);

			//	Start asynchronous chain of receiving
			BeginReceivingPacket();
		}

		/// Begin receiving packets again after being closed
		public void StartReceiving()
		{
			// Reuses the existing reader. After Close, _asr is null, so ContinueReceivingHeaders
			// fails and closes again.
			BeginReceivingPacket();
		}

		/// Start pinging this host to ensure that the connection remains open
		public void StartPinging (Host host)
		{
			// Pinging is bound to one host; a call for a different host is ignored, and repeat
			// calls keep the first timer.
			if (_host == null)
				_host = host;
			else if (_host != host)
				return;

			if (_timerKeepAlive != null)
				return;

			// Created disabled (due time -1). BeginReceivingPacket arms it each time it waits for
			// a new request.
			_timerKeepAlive = new Timer(new TimerCallback(OnKeepAliveTimeout), null, -1, -1);
		}

		protected void AssignSocket (Socket sock)
		{
			//	Remember socket
			_sock = sock;
            
			//	Create memory stream for reading
			Stream baseStream = new NetworkStream(_sock, true);
            // The NetworkStream owns the socket, so closing either stream also closes _sock.
            _streamOut = baseStream;
            _streamIn = new UndoInputStream(baseStream);
			_asr = new AsyncStreamReader(_streamIn);
		}

		internal void CloseWithoutCallback()
		{
			// Clearing the handler first means Close finds nothing to post.
			OnConnectionClose = null;
			Close();
		}
		internal void CloseSync()
		{
			// Unlike Close, the handler runs here on the calling thread and is not posted to
			// CloseConnectionThread.
			ConnectionCloseHandler notify = OnConnectionClose;
			CloseWithoutCallback();
			if (notify != null)
				notify(this);
		}

		/// Forcefully close the connection
		public void Close()
		{
			Trace.WriteLine ("HttpConnection.Close");

			//  Shut down the connection			
			_fKeepAlive = false;
           
			//	Update member variables and keep local ones
			AsyncStreamReader asr;
			Stream streamIn, streamOut;
			Socket sock;
			ConnectionCloseHandler del;
			Timer timerKeepAlive;
			IncomingPacket packet;

			// Each resource is swapped out under the lock, so repeated or concurrent Close calls
			// free it once and raise OnConnectionClose at most once.
			lock (this)
			{
				packet = _packetDispatching;
				_packetDispatching = null;

				timerKeepAlive = _timerKeepAlive;
				_timerKeepAlive = null;

				asr = _asr;
				_asr = null;

				streamIn = _streamIn;
				_streamIn = null;

				streamOut = _streamOut;
				_streamOut = null;

				sock = _sock;
				_sock = null;

				del = OnConnectionClose;
				OnConnectionClose = null;
			}

			//	Free all resources
			if (packet != null)
				try { packet.Close(); } catch {}

			if (timerKeepAlive != null)
				try { timerKeepAlive.Dispose(); } catch {}

			if (asr != null)
				try { asr.Close(); } catch {}

			if (streamOut != null)
				try { streamOut.Close(); } catch {}

			if (streamIn != null)
				try { streamIn.Close(); } catch {}

			if (sock != null)
				try { sock.Close(); } catch (Exception) {}

			if (del != null)
				try { this.ConnectionManager.CloseConnectionThread.BeginInvoke(del, new object[] { this } ); } catch (Exception) {}
		}

		//
		//	Detach the connection, but leave the socket open
		//
		public void Detach ()
		{
			// Only the header reader is dropped. _sock and both streams stay assigned, and a
			// pending OnReadHeaderLine returns early once _asr is null.
			if (_asr != null)
			{
				_asr.Close();
				_asr = null;
			}
		}

		/// <summary>
		/// Sequential layout keeps the three uints in declared order: onoff, time, interval.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct TcpKeepAlive 
		{
			public uint onoff;
			public uint time;
			public uint interval;
		}



		/// <summary>
		/// Two stages: 3 minutes of silence sends a Ping and re-arms for 1 minute. If no header
		/// line arrives by then, the connection closes, 4 minutes in total.
		/// </summary>
		private void OnKeepAliveTimeout (object state)
		{
			lock (this)
			{
				//	Already closed?
				if (_timerKeepAlive == null)
					return;

				//	If we got our first timeout,then send a ping
				//	and wait for our second timer to ping
				if (!_fWaitingForPing)
				{
					_fWaitingForPing = true;
					// SendPacket takes the queue lock while this lock is held. It needs Host to be
					// set, which StartPinging guarantees.
					SendPacket(new OutgoingRequests.Ping(this.Host.ID), null);
					// A failing send calls Close on this thread (the lock is reentrant), which
					// nulls the timer.
					if (_timerKeepAlive != null)
						_timerKeepAlive.Change(_cmsKeepAlivePingWait, -1);
					return;
				}
			}

			//	Close the connection
			CloseSync();
		}
        
		//
		//	Begin receiving packets from the connection
		//
		private void BeginReceivingPacket()
		{
			// Fresh headers and a re-armed timer are set under the lock before any line of the
			// next request can arrive.
			lock (this)
			{
				//	Just remember that we are now receiving
				_fReceiving = true;

				//	Begin another timeout because now we are waiting for
				//	the first line of the next request
				if (_timerKeepAlive != null)
				{
					_fWaitingForHeaders = true;
					_timerKeepAlive.Change(_cmsKeepAlive, -1);
				}

				//	Make sure headers are ready to receive new ones
				_headers = new HttpHeaders();
			}

			//	Free last packet we received
			ClosePacket();

			//	Start receiving headers
			ContinueReceivingHeaders();
		}
        
		private void ContinueReceivingHeaders()
		{
			try
			{
				_asr.BeginReadLine(_callbackOnReadHeaderLine, _asr);
			}
			catch (Exception)
			{
				Close();
			}
		}
	
		private void ClosePacket()
		{
			if (_packetDispatching != null)
			{
				try
				{
					_packetDispatching.Close();
				}
				catch (Exception) {}
				_packetDispatching = null;
			}
		}

		/// Event called when a complete header line is received
		private void OnReadHeaderLine (IAsyncResult ar)
		{
			//	If we are waiting for the headers to finish, add 
			//	another timeout event before we start reading them in
			//	start reading them.
			if (_fWaitingForHeaders)
			{
				_fWaitingForPing = false;
				_fWaitingForHeaders = false;
				//	We are now waiting for computing time to complete and no
				//	more keep alive messages.  When computing is done,
				//	we'll start up again.
				if (_timerKeepAlive != null)
					_timerKeepAlive.Change(-1, -1);
			}

			//	If we have already been shut down,
			//  then don't try to do any more synchroneous calls
			if (_asr == null)
				return;

			AsyncStreamReader asr = ar.AsyncState as AsyncStreamReader;
			IncomingPacket packet = null;
			
            try
			{
				//  Get the line we received
				String strLine = _asr.EndReadLine(ar);

				//  If it's not empty, save it and keep reading
				if (strLine.Length > 0)
				{
					//	Save the information
					_headers.AddHeader(strLine);

					//	Read another line
					ContinueReceivingHeaders();
				}

				//  We just finished reading the headers and are ready to
				//  pass them onto a HttpService...
				else
				{
					//	Undo the last read, since it wasn't really read (since
					//	we ended the header with a 0-length line)
					_asr.Undo();

					//	Look up the command and see if we know about it
					if (_headers.Command == null)
					{
						Close();
						return;
					}
					packet = IncomingPacket.Create(this, _headers);

					//	If the packet is checking whether startup is complete,
					//	then don't let it onto the master object.
					if (packet.CheckStartupCompleted && !this.ConnectionManager.StartupCompleted)
					{
						packet.Close();
						Close();
						return;
					}

					//	Merge the packets keep-alive flag with our own so that
					//	if it's false, we don't keep going.  Once the response
					//	has completed, we'll close the connection.
					_fKeepAlive &= packet.KeepAlive;

					//	Not receiving, we're dispatching now
					_fReceiving = false;

					//	Keep track of whether the body has been completely handled,
					//	start by setting it to false.
					_fBodyEnd = false;

					//	We are now dispatching until handling is done!
					_fDispatching = true;

					//	Setup connection close callback if necessary
					bool fCloseWhenBodyDone = !_fKeepAlive && packet is IncomingResponse;
					bool fHasBody = packet.HasBody;
					if (fHasBody)
					{
						//	Close connection after body stream ends?
						NotificationStream nstream = (NotificationStream)packet.Body;
						if (fCloseWhenBodyDone)
							nstream.OnComplete += _callbackOnBodyStreamComplete_Close;
						else
							nstream.OnComplete += _callbackOnBodyStreamComplete_Next;
						nstream.OnClose += _callbackOnBodyStreamClosed;
					}

					// Check if we've already been closed - we need to abort the request
					if (this.ConnectionManager.Host == null)
					{
						packet.Close();
						Close();
						return;
					}

					//	Handle the request by dispatching it
					try
					{
						// Dump reports the packet name while Dispatch runs, and the finally clears
						// it even if Dispatch throws.
						LogDispatch (packet);
						packet.PreDispatch ();
						packet.Dispatch ();
					} finally
					{
						LogDispatch (null);
					}

					//	See if we're done looking at the body (if there is one)
					bool fBeginNext = false;
					bool fHandleBody = false;

					// Pairs with OnBodyStreamComplete_Next. A body that completes during Dispatch
					// only sets _fBodyEnd, because _fDispatching is still true, so exactly one
					// side starts the next receive.
					lock (this)
					{
						//	Stop dispatching
						_fDispatching = false;

						//	See if we're still connected
						if (_asr != null)
						{
							//	If there is no body,	and we arent' supposed to keep
							//	the connection alive,	close it
							if (!fHasBody && fCloseWhenBodyDone)
								Close ();

							//	If the body has already been closed because the
							//	Dispatch method finished reading it all,	and
							//	we're not still receiving the next packet,	then
							//	we can go ahead and receive the next packet.
							else if (_fBodyEnd || !fHasBody)
								fBeginNext = true;

							//	If there's a body, and we're not done receiving...
							else if (fHasBody && !packet.IsReadingBody)
								fHandleBody = true;
						}
					}
					
					//	We're not waiting for the Dispatch method to
					//	read all the body, so read it in bogus mode
					//	so we get the Close event on the body stream
					if (fHandleBody)
					{
						// Drains in 1024-byte chunks until Read returns 0, so the body's
						// completion callbacks registered above decide what happens next.
						// fBeginNext is false on this path.
						Stream bodyStream = packet.Body;
						try
						{
							byte[] rgb = new byte[1024];
							while (bodyStream.Read(rgb, 0, rgb.Length) != 0);
						}
						finally
						{
							if (bodyStream != null)
								bodyStream.Close();
						}
					}

					//	Start receiving another packet
					if (fBeginNext)
						BeginReceivingPacket();
						
					//	Stop receiving the packet until the body is computed
					else
						_packetDispatching = packet;
				}
			}
			catch(Exception)
			{
				if (packet != null)
					packet.Close();

				Close();
			}
		}

		//
		//	This event is called when the body stream is closed -
		//	which will only happen if the callbacks have all returned
		//
		private void OnBodyStreamComplete_Next (NotificationStream stream)
		{
			lock (this)
			{
				//	Remove the close event that's ending callback for
				//	this event
				stream.OnComplete -= _callbackOnBodyStreamComplete_Next;
				stream.OnClose -= _callbackOnBodyStreamClosed;

				//	Remember the fact that the body has ended,
				//	so the connection can be kept alive
				_fBodyEnd = true;

				// Raised under this lock, and also for nested calls made while still dispatching.
				if (OnNextPacket != null)
					OnNextPacket (this);

				//  If we're still dispatching (we are because this is a nested
				//	call, then don't say we're done processing reading any yet
				if (_fDispatching)
					return;

				//	Start receiving another packet
				BeginReceivingPacket();
			}
		}

		//
		//	This event is called when the stream is done being read
		//	because of an error.  In this case, we close the connection
		//	because we have no idea whether we have read the right number
		//	of bytes or not.
		//
		void OnBodyStreamComplete_Close (NotificationStream stream)
		{
			Trace.WriteLine ("HttpConnection.OnBodyStreamComplete_Close: " + stream.GetType().FullName);
			lock (this)
			{
				//	Remove the close event that's ending callback for
				//	this event
				stream.OnComplete -= _callbackOnBodyStreamComplete_Close;
				stream.OnClose -= _callbackOnBodyStreamClosed;
			}
			Close();
		}
        
		/// Send a packet over the connection
		public void SendPacket (OutgoingPacket packet, RoutingInfo ri)
		{
			// Packets stay in the queue until their send ends. A count of 1 after enqueueing
			// therefore means nothing is in flight and this caller must start the chain.
			bool fQueueWasEmpty = false;

			//	Begin queueing processing
			lock (_queuePackets)
			{
				//	Enqueue the packet...
				_queuePackets.Enqueue(new QueueItem(packet, ri));

				//	If there was nothing in the queue, begin sending
				fQueueWasEmpty = _queuePackets.Count == 1;
			}

			//	Start the chain of sending packets up again
			if (fQueueWasEmpty)
			{
				try
				{
					// Started outside the queue lock. Later packets are started from OnPacketSent.
					SendNextPacket();
				}
				catch (Exception)
				{
					Close();
				}
			}
		}

		private class QueueItem
		{
			private OutgoingPacket _packet;
			private RoutingInfo _ri;
			
			public QueueItem (OutgoingPacket packet, RoutingInfo ri)
			{
				_packet = packet;
				_ri = ri;
			}

			public OutgoingPacket Packet
			{
				get	{ return _packet; }
			}
			public RoutingInfo RoutingInfo
			{
				get { return _ri; }
			}
		}

		private void SendNextPacket ()
		{
			// Peek, not Dequeue: the packet in flight keeps the count at or above 1, so SendPacket
			// never starts a second concurrent send.
			QueueItem qi = (QueueItem) _queuePackets.Peek();
			OutgoingPacket packet = qi.Packet; 
			RoutingInfo ri = qi.RoutingInfo;

			// Merged before BeginSend, so the packet is told whether the connection stays open
			// after it.
			_fKeepAlive &= packet.KeepAlive;

			//	Get ready to send
			_fSending = true;

			//	Async begin send
			LogDispatch(packet, ri);
			packet.BeginSend(
				OutputStream,
				KeepAlive,
				ri,
				_callbackOnPacketSent,
				packet);
		}

		/// Event callback indicating that a packet was just sent
		private void OnPacketSent (IAsyncResult ar)
		{
			//	Make sure the socket wasn't closed while the connection was waiting
			try
			{
				bool fSendNext = false;
				OutgoingPacket packet;
				QueueItem qi;
				//	Lock queue
				lock (_queuePackets)
				{
					//	We're done sending
					_fSending = false;
				
					//	Get the packet and end the send
					packet = ar.AsyncState as OutgoingPacket;
					packet.EndSend(ar);

					//	Dequeue it
					qi = (QueueItem) _queuePackets.Dequeue();

					//	We can only start sending the next one if the 
					//	previous one wasn't is KeepAlive...
					if (KeepAlive && packet.KeepAlive)
					{
						if (_queuePackets.Count >= 1)
							fSendNext = true;
					}

					//	If this was a location response and isn't keep-alive,
					//	close this connection
					else if (packet is OutgoingResponse)
					{
						// Close takes the this lock while the queue lock is held.
						Close();
					}
				}

				//	End sending queue processing...
				if (fSendNext)
					SendNextPacket();
			}
			catch (Exception)
			{
				Close();
			}
		}

		/// The host this connection corresponds to...
		/// may return null if this is an incoming connection from
		/// a host and the host hasn't sent its first packet
		public Host Host
		{
			get
			{
				return _host;
			}

			set
			{
				_host = value;
			}
		}

		/// Are we going to keep the connection alive after sending the current packet?
		public bool KeepAlive
		{
			get { return _fKeepAlive; }
		}

		/// Are we still dispatching a packet?
		public bool IsDispatching
		{
			get { return _fDispatching; }
		}

		/// Are we still receiving a packet?
		public bool IsReceiving
		{
			get { return _fReceiving; }
		}

		/// Are we still sending a packet?
		public bool IsSending
		{
			get { return _fSending; }
		}

		/// Network address of the remote connection
		public IPEndPoint RemoteEndPoint 
		{
			get
			{
				// Null before a socket is assigned and after Close.
				if (_sock == null)
					return null;
				if (!_sock.Connected)
					return null;
				return (IPEndPoint) _sock.RemoteEndPoint;
			}
		}

		/// Network address of the local end of the connection
		public IPEndPoint LocalEndPoint 
		{
			get
			{
				if (_sock == null)
					return null;
				if (!_sock.Connected)
					return null;
				return (IPEndPoint) _sock.LocalEndPoint;
			}
		}

		/// Are we successfully connected?
		public bool IsConnected
		{
			get { return _sock != null && _sock.Connected; }
		}

		/// Duration in seconds before this connection is reused for a new outgoing request
		public virtual int RecycleDuration { get { return 30; } }

		public Socket Socket { get { return _sock; } }
	}

	/// <summary>
	/// This is a subclass of HttpConnection to indicate that
	/// the connection is for LAN
	/// </summary>
	public class HttpLanConnection : HttpConnection
	{
		//
		//  LAN connections should only be used from servers on the same LAN
		//
		public override bool IsLAN  
		{
			get { return true; }
		}

		/// LAN connections can live longer than external connections
		public override int RecycleDuration { get { return 30 * 60; } }

		public override ConnectionTypes ConnectionType
		{
			get { return ConnectionTypes.LAN; }
		}

		/// Constructor
		public HttpLanConnection (ConnectionManager cm, string strHostName)
			: base (cm, "LAN -> " + strHostName)
		{
		}
	}
}
