using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Grouper.Network;
using System.Diagnostics;
using Grouper.WebClientUtils;
using Grouper.WebServiceClientUtils;
using System.Web;
using Grouper.Network.UsersService;

namespace Grouper.Sharing {
	/// <summary>
	/// An object that communications with the tracker
	/// </summary>
	public class TrackerClient {

		private SharingManager _sm;

		/// <summary>
		/// The tracker URL
		/// </summary>
		public string TrackerBaseUrl { get { return _sm.WebSiteURL + "tracker/index.ashx"; } }

		/// <summary>
		/// Construct a new TrackerClient
		/// </summary>
		public TrackerClient(SharingManager sm) {
			_sm = sm;
		}

		/// <summary>
		/// Connect to the tracker (maybe be async)
		/// </summary>
		/// <param name="idSwarm"></param>
		/// <param name="idHost"></param>
		/// <param name="fHostRoutable"></param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		public void BeginGetSwarmInfo(Hash idSwarm, HostID idHost, bool fHostRoutable, AsyncCallback callback, Object state) {
			try {
				ASCIIEncoding enc = new ASCIIEncoding();
				// Both ids are URL-encoded because the body is sent as form data; ASCII is enough
				// since encoding leaves only ASCII.
				string strForm = "sid=" + HttpUtility.UrlEncode(idSwarm.ToString());
				strForm += "&hid=" + HttpUtility.UrlEncode(idHost.ToString());
				byte[] rgbForm = enc.GetBytes(strForm);

				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(this.TrackerBaseUrl);
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				req.ContentLength = rgbForm.Length;
				req.KeepAlive = false;
				req.Headers["Pragma"] = "no-cache";
				// Buffering the write stream lets the form be written before the response is
				// requested, in the order the callbacks run.
				req.AllowWriteStreamBuffering = true;

				TrackerAsyncResult tar = new TrackerAsyncResult(fHostRoutable, req, rgbForm, callback, state);
				req.BeginGetRequestStream(new AsyncCallback(OnRequestStream), tar);
			} catch (System.Exception e) {
				TrackerAsyncResult tarError = new TrackerAsyncResult(fHostRoutable, null, null, callback, state);
				tarError.HandleException(e);
			}
		}

		/// <summary>
		/// Connect to the tracker
		/// </summary>
		/// <param name="idSwarm"></param>
		/// <param name="host"></param>
		/// <param name="callback"></param>
		/// <param name="state"></param>
		public void BeginGetSwarmInfo(Hash idSwarm, Host host, AsyncCallback callback, Object state) {
			BeginGetSwarmInfo(idSwarm, host.ID, host.IsRoutable, callback, state);
		}

		/// <remarks>
		/// Entry point for asynchronous I/O requests
		/// </remarks>
		private void OnRequestStream(IAsyncResult ar) {
			TrackerAsyncResult tar = ar.AsyncState as TrackerAsyncResult;
			if (tar == null)
				return;
			try {
				HttpWebRequest req = tar.Request;
				byte[] rgbForm = tar.FormData;
				Stream streamForm = req.EndGetRequestStream(ar);
				tar.FormStream = streamForm;

				streamForm.BeginWrite(rgbForm, 0, rgbForm.Length, new AsyncCallback(OnWriteForm), tar);
			} catch (System.Exception e) {
				tar.HandleException(e);
			}
		}

		/// <remarks>
		/// Entry point for asynchronous write
		/// </remarks>
		private void OnWriteForm(IAsyncResult ar) {
			TrackerAsyncResult tar = ar.AsyncState as TrackerAsyncResult;
			if (tar == null)
				return;
			try {
				HttpWebRequest req = tar.Request;
				Stream streamForm = tar.FormStream;
				streamForm.EndWrite(ar);
				// The request stream must be closed before BeginGetResponse, or the request body
				// is not complete.
				streamForm.Close();

				req.BeginGetResponse(new AsyncCallback(OnResponse), tar);
			} catch (System.Exception e) {
				tar.HandleException(e);
			}
		}

		/// <remarks>
		/// Entry point for asynchronous resposne (we receieved a response from the tracker)
		/// </remarks>
		private void OnResponse(IAsyncResult ar) {
			TrackerAsyncResult tar = ar.AsyncState as TrackerAsyncResult;
			if (tar == null)
				return;
			try {
				HttpWebRequest req = tar.Request;
				HttpWebResponse resp = (HttpWebResponse)tar.EndGetResponse(ar);
				Stream stream = resp.GetResponseStream();

				// The response is read into one fixed 51200-byte buffer; Count tracks how much has
				// been filled so far.
				stream.BeginRead(tar.Buffer, 0, tar.Buffer.Length, new AsyncCallback(OnResponseRead), tar);
			} catch (System.Exception e) {
				tar.HandleException(e);
			}
		}

		/// <remarks>
		/// Entry point for asynchronous read info (we read the response from the tracker)
		/// </remarks>
		private void OnResponseRead(IAsyncResult ar) {
			TrackerAsyncResult tar = ar.AsyncState as TrackerAsyncResult;
			if (tar == null)
				return;
			try {
				Stream streamResponse = tar.Response.GetResponseStream();
				int cb = streamResponse.EndRead(ar);
				if (cb != 0) {
					tar.OnRead(cb);
					// Each read appends after the bytes already received; when the buffer is full
					// the requested length is zero.
					streamResponse.BeginRead(tar.Buffer, tar.Count, tar.Buffer.Length - tar.Count, new AsyncCallback(OnResponseRead), tar);
				} else {
					// A zero-byte read means the tracker closed the stream, so the whole reply is
					// in the buffer.
					tar.DoCallback();
				}
			} catch (Exception e) {
				tar.HandleException(e);
			}
		}

		/// <summary>
		/// Finish a tracker request and parse the swarm info it returned
		/// </summary>
		/// <param name="ar">the result handed to the callback</param>
		/// <returns>the swarm info</returns>
		/// <exception cref="IOException">if the tracker sent invalid data</exception>
		public SwarmInfo EndGetSwarmInfo(IAsyncResult ar) {
			TrackerAsyncResult tar = ar as TrackerAsyncResult;
			if (tar == null)
				throw new ArgumentException("IAsyncResult converts to null TrackerAsyncResult");
			// Any error caught during the async chain is raised here on the caller's thread.
			tar.CheckException();

			string strXml = Encoding.UTF8.GetString(tar.Buffer, 0, tar.Count);
			XmlDocument doc = new XmlDocument();
			// A null resolver stops the tracker's XML from pulling in external entities or DTDs.
			doc.XmlResolver = null;
			doc.LoadXml(strXml);
			Trace.WriteLine("Received data from tracker: \n" + XmlUtils.Dump(doc));
			XmlElement eltSwarm = doc.DocumentElement;
			string strName;
			long nLength;
			if (XmlUtils.Read(eltSwarm, "n", out strName) && XmlUtils.Read(eltSwarm, "l", out nLength)) {
				// A negative length from the tracker is clamped to 0.
				nLength = Math.Max(0L, nLength);
				ICollection rgPeerInfos = PeerInfo.ParsePeerInfos(_sm.ConnectionManager, eltSwarm);
				if (rgPeerInfos != null) {
					ArrayList rgRoutablePeers = new ArrayList();
					ArrayList rgNonRoutablePeers = new ArrayList();
					ArrayList rgEmergencyPeers = new ArrayList();
					foreach(PeerInfo pi in rgPeerInfos) {
						// A null Parents list marks a directly reachable peer; ParsePeerInfos
						// gives master hosts null parents too, so they land here.
						if (pi.Parents == null)
							rgRoutablePeers.Add(pi);
						else if (pi.Parents.Count == 1 && ((Host)pi.Parents[0]).IsMaster)
							rgEmergencyPeers.Add(pi); // only reachable through the master
						else
							rgNonRoutablePeers.Add(pi);
					}
					return new SwarmInfo(strName, nLength, rgRoutablePeers, rgNonRoutablePeers, rgEmergencyPeers, tar.IsHostRoutable);
				}
			}
			// Missing name, length or peer list all end in this exception.
			throw new IOException("received invalid data from tracker");
		}

		/// <summary>
		/// Information about a peer user in a swarm
		/// </summary>
		public class PeerInfo {
			/// <summary>
			/// The host info for this host
			/// </summary>
			public readonly Host Host;
			/// <summary>
			/// parent hosts
			/// </summary>
			public readonly ArrayList Parents;
			/// <summary>
			/// Create a peer info
			/// </summary>
			/// <param name="host">host info</param>
			/// <param name="rgParents">parent hosts</param>
			public PeerInfo(Host host, ArrayList rgParents) {
				Host = host;
				Parents = rgParents;
			}

			/// <summary>
			/// Call this to get peer infos from swarm xml info.  side-effect is to populate host list.  start
			/// at the swarm element to see everything.
			/// </summary>
			/// <param name="cm">connection manager</param>
			/// <param name="eltPeerInfos">peers element</param>
			/// <returns>Array of peer infos</returns>
			public static ICollection ParsePeerInfos(ConnectionManager cm, XmlElement eltPeerInfos) {
				ArrayList rgPeerInfos = new ArrayList();
				// add pedigree
				HostID id;
				IPEndPoint ep;
				// Router entries are registered first so that GetHost can find them when parents
				// of non-routable peers are resolved below.
				foreach(XmlElement eltRouter in eltPeerInfos.SelectNodes("rs/p")) {
					if (XmlUtils.Read(eltRouter, "id", out id)) {
						ep = IncomingPacket.ParseEndPoint(eltRouter.GetAttribute("ep"));
						if (ep != null)
							cm.CreateHost(id, ep);
					}
				}
				// add routable peers
				foreach(XmlElement eltPeer in eltPeerInfos.SelectNodes("p[@ep]")) {
					if (XmlUtils.Read(eltPeer, "id", out id)) {
						ep = IncomingPacket.ParseEndPoint(eltPeer.GetAttribute("ep"));
						if (ep != null) {
							Host host = cm.CreateHost(id, ep);
							// A peer listed with an endpoint is still skipped if the connection
							// manager does not consider the host routable.
							if (host != null && host.IsRoutable) {
								PeerInfo pi = new PeerInfo(host, null);
								rgPeerInfos.Add(pi);
							}
						}
					}
				}
				// add nonroutable peers and their parents
				foreach(XmlElement eltPeer in eltPeerInfos.SelectNodes("p[not(@ep)]")) {
					HostID id_peer;
					if (XmlUtils.Read(eltPeer, "id", out id_peer)) {
						// add nonroutable peers
						Host host = cm.CreateHost(id_peer, null);
						if (host is MasterHost) {
							PeerInfo pi = new PeerInfo(host, null);
							rgPeerInfos.Add(pi);
						} else if (host != null && !host.IsRoutable) {
							// we can only use nonroutable peers if we have at least one routable parent
							ArrayList rgParents = new ArrayList();
							// collect up all routable parents
							foreach(XmlElement eltParent in eltPeer.SelectNodes("r")) {
								HostID id_parent;
								if (XmlUtils.Read(eltParent, "id", out id_parent)) {
									Host h = cm.GetHost(id_parent);
									if (h != null && h.IsRoutable)
										rgParents.Add(h);
								}
							}
							// A non-routable peer with no routable parent can't be reached, so it
							// is dropped.
							if (rgParents.Count > 0) {
								// only add this info if it has routable parents
								PeerInfo pi = new PeerInfo(host, rgParents);
								rgPeerInfos.Add(pi);
							}
						}
					}
				}
				return rgPeerInfos;		
			}
		}

		/// <summary>
		/// Holds swarm info in an easy-to-use format
		/// </summary>
		public class SwarmInfo {

			private const int DESPERATION_THRESHOLD = 5;
			private string _strName;
			private long _nLength;
			private bool _fHostRoutable;

			private PeerInfo[] _rgRoutablePeers;
			private PeerInfo[] _rgNonRoutablePeers;
			private PeerInfo[] _rgEmergencyPeers;

			/// <summary>
			/// Create empty swarm info
			/// </summary>
			public SwarmInfo() {
				// With false, Peers starts from routable peers, so an empty info still asks for
				// every kind.
				_fHostRoutable = false; // do this for safety - to ensure you get some peers from the tracker
				_strName = "";
				_nLength = 0;
				_rgRoutablePeers = new PeerInfo[0];
				_rgNonRoutablePeers = new PeerInfo[0];
				_rgEmergencyPeers = new PeerInfo[0];
			}

			/// <summary>
			/// Create swarm info
			/// </summary>
			/// <param name="rgRoutablePeers">fast peer infos</param>
			/// <param name="rgNonRoutablePeers">slower peers</param>
			/// <param name="rgEmergencyPeers">peers used only in 2nd round of peer requests</param>
			/// <param name="fHostRoutable">enough said, right?</param>
			public SwarmInfo(string strName, long nLength, ICollection rgRoutablePeers, ICollection rgNonRoutablePeers, ICollection rgEmergencyPeers, bool fHostRoutable) {
				_fHostRoutable = fHostRoutable;
				_strName = strName;
				_nLength = nLength;
				_rgRoutablePeers = new PeerInfo[rgRoutablePeers.Count];
				_rgNonRoutablePeers = new PeerInfo[rgNonRoutablePeers.Count];
				_rgEmergencyPeers = new PeerInfo[rgEmergencyPeers.Count];
				rgRoutablePeers.CopyTo(_rgRoutablePeers, 0);
				rgNonRoutablePeers.CopyTo(_rgNonRoutablePeers, 0);
				rgEmergencyPeers.CopyTo(_rgEmergencyPeers, 0);
			}

			/// <summary>
			/// Name of resource in swarm
			/// </summary>
			public string Name {
				get	{ return _strName; }
			}

			/// <summary>
			/// Length of shared file
			/// </summary>
			public long Length {
				get	{ return _nLength; }
			}

			/// <summary>
			/// Peers
			/// </summary>
			public PeerInfo[] RoutablePeers {
				get { return _rgRoutablePeers; }
			}

			/// <summary>
			/// Peers
			/// </summary>
			public PeerInfo[] NonRoutablePeers {
				get { return _rgNonRoutablePeers; }
			}

			/// <summary>
			/// Peers
			/// </summary>
			public PeerInfo[] EmergencyPeers {
				get { return _rgEmergencyPeers; }
			}

			/// <summary>
			/// all peers
			/// </summary>
			public ICollection Peers {
				get {
					ArrayList rgPeers = new ArrayList();
					if (!_fHostRoutable) {
						// if we're not routable then its not very efficient to try to send to a routable peer
						rgPeers.AddRange(RoutablePeers);
					}
					// Each fallback group is added only while fewer than 5 peers are collected;
					// with 3 routable peers and 4 non-routable ones, 7 are returned and no
					// emergency peers are used.
					if (rgPeers.Count < DESPERATION_THRESHOLD)
						rgPeers.AddRange(NonRoutablePeers);
					if (rgPeers.Count < DESPERATION_THRESHOLD)
						rgPeers.AddRange(EmergencyPeers);
					// A routable host tries routable peers last, since they can reach it
					// themselves.
					if (_fHostRoutable && rgPeers.Count < DESPERATION_THRESHOLD) {
						// only use routable peers as a last ditch option
						rgPeers.AddRange(RoutablePeers);
					}
					// Shuffling spreads requests so all clients don't hit the same first peers.
					return Grouper.WebServiceClientUtils.Utils.Randomize(rgPeers);
				}
			}
		}

		/// <summary>
		/// Indicates the result of the tracker request, moves bytes around
		/// </summary>
		private class TrackerAsyncResult : OuterAsyncResult {

			private bool _fHostRoutable;
			private byte[] _rgbFormData;
			private HttpWebRequest _req;
			private HttpWebResponse _resp;
			private Stream _streamForm;
			private int _cbRead = 0;

			private byte[] _rgbBuffer = new byte[51200];

			public TrackerAsyncResult(bool fHostRoutable, HttpWebRequest req, byte[] rgbFormData, AsyncCallback callback, Object state) : base(callback, state) {
				_fHostRoutable = fHostRoutable;
				_req = req;
				_rgbFormData = rgbFormData;
			}

			public bool IsHostRoutable
			{ get { return _fHostRoutable; }
			}
			public byte[] Buffer
			{ get { return _rgbBuffer;}
			}
			public int Count
			{ get { return _cbRead; }
			}
			public HttpWebRequest Request
			{ get { return _req;}
			}
			public byte[] FormData
			{ get { return _rgbFormData; }
			}
			public Stream FormStream
			{
				get { return _streamForm; }
				set { _streamForm = value; }
			}
			public HttpWebResponse EndGetResponse(IAsyncResult ar) {
				_resp = _req.EndGetResponse(ar) as HttpWebResponse;
				return _resp;

			}
			public HttpWebResponse Response
			{ get { return _resp;}
			}
			public void OnRead(int cb) {
				_cbRead += cb;
			}
		}

	}
}
