/*
 * Starts non-blocking socket connects to a set of endpoints, each identified by a caller-chosen
 * tag, and either keeps the first one that is accepted or waits for all of them to finish. State
 * records each endpoint and its socket; a socket set to null marks an attempt that failed, lost or
 * was closed, which is what Failed and Connected report. Counters and sockets are changed under a
 * lock on the state table, and an AutoResetEvent wakes the waiting ConnectOne or ConnectAll when a
 * winner is accepted or no attempt remains.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Grouper.Network
{
	public class MultiConnect
	{
		private int _cRemaining;
		private int _cConnected;

		/// <summary>
		/// When given, this is called from the connect callback, still under the lock, instead of
		/// accepting directly; it is expected to call AcceptConnection or RejectConnection with the
		/// tag, which works because the lock is reentrant on the same thread.
		/// </summary>
		public delegate void AcceptConnectionCallback(MultiConnect mc, object tag, object param);

		private AcceptConnectionCallback _acceptConnectionCallback = null;
		private object _acceptConnectionParameter = null;

		private Hashtable _mapStates = new Hashtable();
		private AutoResetEvent _evtDone = new AutoResetEvent(false);

		public MultiConnect()
		{
		}

		public MultiConnect(AcceptConnectionCallback cb, object param)
		{
			_acceptConnectionCallback = cb;
			_acceptConnectionParameter = param;
		}

		public void AddEndPoint(EndPoint ep, object tag)
		{
			State st = new State(ep, tag);
			// A repeated tag replaces the earlier endpoint.
			_mapStates[tag] = st;
		}

		public void AcceptConnection(object tag)
		{
			State state;

			lock(_mapStates) {
				state = (State)_mapStates[tag];
				_cConnected++;

				// first connection finalize
				if(_cConnected == 1) {
					// close all other connections
					foreach(State stateOther in _mapStates.Values) {
						// The first accepted tag closes every other socket, including attempts
						// still connecting, whose callbacks then see a null socket and return.
						if(stateOther != state && stateOther.Socket != null) {
							stateOther.Socket.Close();
							stateOther.Socket = null;
						}
					}

					_evtDone.Set();
				}
			}
		}

		public void RejectConnection(object tag)
		{
			State state;

			lock(_mapStates) {
				state = (State)_mapStates[tag];
				_cRemaining--;
				if(state.Socket != null) {
					state.Socket.Close();
					state.Socket = null;
				}
				// When the last attempt is rejected the waiter wakes with no winner.
				if(_cRemaining == 0)
					_evtDone.Set();
			}
		}

		public object ConnectOne()
		{
			return ConnectOne(Int32.MaxValue);
		}

		public object ConnectOne(int nTimeout)
		{
			lock(_mapStates) {
				_cRemaining = 0;
				_cConnected = 0;
				AsyncCallback cbConnect = new AsyncCallback(OnConnectOne);
				Socket sock;
				foreach(State state in _mapStates.Values) {
					sock = HttpConnection.CreateSocket();
					try {
						sock.BeginConnect(state.EndPoint, cbConnect, state);
						state.Socket = sock;
						_cRemaining++;
					}
					catch(Exception) {}
				}
				// Returns null at once if no connect could be started, for example with an empty
				// table.
				if(_cRemaining == 0)
					return null;
			}

			// wait for someone to connect
			_evtDone.WaitOne(nTimeout, false);

			// close all sockets
			lock(_mapStates) {
				// If a connection was accepted, the only socket still set is the winner, since
				// AcceptConnection nulled the rest; on timeout every socket is closed and null is
				// returned.
				State stateSelected = null;
				if(_cConnected > 0) {
					foreach(State state in _mapStates.Values) {
						if(state.Socket != null) {
							stateSelected = state;
							break;
						}
					}
				}
				foreach(State state in _mapStates.Values) {
					if(state != stateSelected && state.Socket != null) {
						state.Socket.Close();
						state.Socket = null;
					}
				}
				return (stateSelected == null) ? null : stateSelected.Tag;
			}
		}

		private void OnConnectOne(IAsyncResult ar)
		{
			lock(_mapStates) {
				State st = ar.AsyncState as State;
				if(st.Socket == null)
					return;

				// A connect finishing after a winner was accepted is rejected and closed.
				if(_cConnected >= 1) {
					RejectConnection(st.Tag);
					return;
				}
			
				try {
					st.Socket.EndConnect(ar);

					if(_acceptConnectionCallback == null)
						AcceptConnection(st.Tag);
					else
						_acceptConnectionCallback(this, st.Tag, _acceptConnectionParameter);
				}
				catch {
					if(st.Socket != null) {
						st.Socket.Close();
						st.Socket = null;
					}
					// A failed connect counts down like a rejection.
					_cRemaining--;
					if(_cRemaining == 0)
						_evtDone.Set();
				}
			}
		}

		public void ConnectAll()
		{
			lock(_mapStates) {
				_cRemaining = 0;
				_cConnected = 0;
				AsyncCallback cbConnect = new AsyncCallback(OnConnectAll);
				Socket sock;

				foreach(State state in _mapStates.Values) {
					sock = HttpConnection.CreateSocket();
					try {
						sock.BeginConnect(state.EndPoint, cbConnect, state);
						state.Socket = sock;
						_cRemaining++;
					}
					catch(Exception) {}
				}
				// No wait when nothing started; otherwise this blocks without a timeout until
				// every attempt has finished.
				if(_cRemaining == 0)
					return;
			}

			// wait for everyone to connect
			_evtDone.WaitOne();
		}

		private void OnConnectAll(IAsyncResult ar)
		{
			lock(_mapStates) {
				State st = ar.AsyncState as State;
				try {
					st.Socket.EndConnect(ar);
					_cConnected++;
				}
				catch {
					st.Socket.Close();
					st.Socket = null;
				}
				_cRemaining--;
				if(_cRemaining == 0)
					_evtDone.Set();
			}
		}

		public ICollection Failed
		{
			get {
				ArrayList ret = new ArrayList();

				foreach(State st in _mapStates.Values) {
					if(st.Socket == null)
						ret.Add(st.Tag);
				}

				return ret;
			}
		}

		public ICollection Connected
		{
			get {
				ArrayList ret = new ArrayList();

				foreach(State st in _mapStates.Values) {
					if(st.Socket != null)
						ret.Add(st.Tag);
				}

				return ret;
			}
		}

		public Socket GetSocket(object tag)
		{
			State st = (State)_mapStates[tag];
			if(st == null)
				return null;
			return st.Socket;
		}

		/// <summary>
		/// True until some connection has been accepted or has connected.
		/// </summary>
		public bool IsConnecting
		{
			get {
				return _cConnected == 0;
			}
		}

		class State
		{
			private EndPoint _ep;
			private Socket _sock;
			private object _tag;

			public State(EndPoint ep, object tag)
			{
				_ep = ep;
				_tag = tag;
			}

			public object Tag
			{
				get {
					return _tag;
				}
			}

			public EndPoint EndPoint
			{
				get {
					return _ep;
				}
			}

			public Socket Socket
			{
				get {
					return _sock;
				}
				set {
					_sock = value;
				}
			}
		}
	}
}
