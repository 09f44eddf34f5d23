/*
 * Reads a requested byte range of a resource from a peer stream and hands the bytes to the owning
 * UserDownload. CreatePeer returns a WebPeer when the host's ID value is -1, unless the connection
 * manager ignores web hosts, in which case it returns null; any other host gets a Peer.
 * StartDownloading resets the per-request state under a lock and starts a BeginRead loop.
 * OnReadBytes checks each chunk against the range length, forwards it, and issues the next read.
 * On any exception it closes the stream and the connection and calls OnPeerError.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Grouper.Network;
using Grouper.Network.UsersService;
using System.Diagnostics;
using Grouper.WebClientUtils;

namespace Grouper.Sharing {
	/// <summary>
	/// Summary description for Peer.
	/// </summary>
	internal abstract class IPeer
	{
		/// <summary>
		/// ContinueReading reads into this buffer every time, so it must be set before
		/// StartDownloading. Its length caps how many bytes reach OnPeerReadBytes per call.
		/// </summary>
		protected byte[] _rgbRead;
		protected AsyncCallback _callbackReadBytes;
		protected UserDownload _userDownload;
		protected DateTime _dateLastRequest;
		protected Stream _stream;
		protected bool _fReading;
		protected bool _fIgnore;
		/// <summary>
		/// While _fIgnore is set, incoming bytes are only added to _cbIgnored. Going past this
		/// limit throws and ends the peer.
		/// </summary>
		protected long _cbMaxIgnore;
		protected long _cbIgnored;

		public MemoryStream PeerInfos = null;
		protected BlockInventory _blockInventory;
		protected string _strResource;
		protected Range _range;
		protected bool _fDownloading;
		protected long _cbPosition;

		protected HttpConnection _con;

		public abstract void RequestDownload(string strResource, Range range);
		public abstract void Close();
		public abstract void SendInvalidBlockNotice(long nBlock);
		public abstract void SendInvalidHashTreeNotice();
		public abstract HostID HostID
		{ get; }
		public abstract void BindToConnection(Host hostSource, HttpConnection con);
		public abstract double ReadKBps();

		public static IPeer CreatePeer(UserDownload userDownload, Host host, Router router)
		{
			if (host.ID._value == -1)
			{
				if (userDownload.ConnectionManager.IgnoreWebAsHost)
					return null;
				return new WebPeer(userDownload);
			}
			return new Peer(userDownload, host, router);
		}
		public void StartDownloading(Stream stream, string strResource, Range range)
		{
			lock (this)
			{
				Trace.WriteLine("Peer.StartDownloading: " + HostID.ToString());
				_fDownloading = true;
				// With MinValue, IsActive and IsAlive depend only on _fDownloading and _fReading
				// until a request time is stored.
				_dateLastRequest = DateTime.MinValue;
				_stream = stream;
				_strResource = strResource;
				_range = range;
				_cbPosition = 0;
				_fIgnore = false;
				_callbackReadBytes = new AsyncCallback(OnReadBytes);
				ContinueReading();
			}
		}
		protected void ContinueReading() {
			_fReading = true;
			_stream.BeginRead(_rgbRead, 0, _rgbRead.Length, _callbackReadBytes, this);
		}
		protected void OnReadBytes(IAsyncResult ar) {
			if (_stream != null) {
				try {
					int cb = _stream.EndRead(ar);
					// A zero-byte read marks end of stream. Clearing _fReading here stops the read
					// loop below.
					if (cb == 0) {
						// must close the stream
						_stream.Close();
						_stream = null;
						_fReading = false;
					}
					if (_fIgnore) {
						if (cb == 0) {
							Trace.WriteLine("Peer.OnReadBytes: " + HostID + ", ignored stream closed after " + _cbIgnored + " bytes (max " + _cbMaxIgnore + ")");
							_fIgnore = false;
						} else {
							_cbIgnored += cb;
							if (_cbIgnored > _cbMaxIgnore) {
								// sent too many bytes
								Trace.WriteLine("Peer.OnReadBytes: " + HostID + " giving up on stream after ignoring " + _cbIgnored + " bytes (maximum " + _cbMaxIgnore + ")");
								throw new Exception("ignored peer sent too many bytes!");
							}
						}
					} else {
						if (cb == 0) {
							_fDownloading = false;
							// Example: with a 1000-byte range and 800 bytes received at end of
							// stream, this throws.
							if (_cbPosition < _range.Length)
								throw new Exception("peer sent too few bytes!");
						}
						// Example: position 900 plus a 200-byte chunk gives 1100, which exceeds
						// 1000, so it throws before any of that chunk is forwarded.
						long cbNewLength = _cbPosition + cb;
						if (cbNewLength > _range.Length)
							throw new Exception("peer sent too many bytes!");
						_userDownload.OnPeerReadBytes(this, _rgbRead, cb);
						_cbPosition = cbNewLength;
					}
					if (cb != 0) {
						if (_fReading) {
							ContinueReading();
						}
					}
				} catch(System.Exception e) {
					Trace.WriteLine("Peer.OnReadBytes: "+HostID+", "+e);
					// Each close is wrapped on its own so a failing close cannot skip the
					// OnPeerError notification.
					try {
						_stream.Close();
					} catch {
					}
					_stream = null;
					try {
						_con.Close();
					} catch {
					}
					_con = null;

					_userDownload.OnPeerError(this);
				}
			}
		}
		public BlockInventory BlockInventory {
			set {
				_blockInventory = value;
			}
			get {
				return _blockInventory;
			}
		}
		public string Resource {
			get {
				return _strResource;
			}
		}
		public Range Range {
			get {
				return _range;
			}
		}
		public bool IsDownloading {
			get {
				return _fDownloading;
			}
		}
		public long Position {
			get {
				return _cbPosition;
			}
		}

		public HttpConnection HttpConnection {
			get {
				return _con;
			}
		}
		public bool IsActive {
			get {
				// Example: not downloading, last request 30 seconds ago gives active; after 61
				// seconds, inactive.
				bool fActive = IsDownloading || DateTime.Now - _dateLastRequest < TimeSpan.FromMinutes(1);
				if (fActive && _strResource == null)
				{
					Trace.WriteLine("Peer.IsActive: null resource found on supposedly active peer");
					return false;
				}
				return fActive;
			}
		}
		public bool IsAlive {
			get {
				return _fReading || DateTime.Now - _dateLastRequest < TimeSpan.FromMinutes(1);
			}
		}
	}
}
