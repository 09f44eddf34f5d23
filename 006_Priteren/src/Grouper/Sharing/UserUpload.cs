/*
 * Models one outgoing file transfer behind a common base that formats progress, sizes and dates
 * for display, with two concrete kinds. Web uploads pass through one static queue served by a
 * background thread: the head entry sends an HTTP HEAD to learn how many bytes the server already
 * has, then POSTs the rest from that offset, and only a finished or cancelled upload lets the next
 * entry start. Peer uploads are driven by the remote side reading from a wrapped stream. Each read
 * advances a position inside a byte range, and the upload counts as complete once that position
 * reaches the range end. Web uploads are saved to XML and restored through CreateFrom, while peer
 * uploads write no XML.
 */
namespace Grouper.Sharing {
	using System;
	using System.Xml;
	using System.IO;
	using System.Net;
	using System.Threading;
	using System.Collections;
	using System.Globalization;

	using Grouper.Network;
	using UsersService = Grouper.Network.UsersService;

	using Grouper.WebClientUtils;

	/// <summary>
	/// Base type; subclasses supply the live progress values, and the shared properties turn them,
	/// the file or download reference and the start and completion times into display strings.
	/// </summary>
	public abstract class UserUpload {
		protected readonly UserUploads		_uploads;
		private readonly User				_userDest;

		protected SharedFile				_file;
		/// <summary>
		/// Times are kept in UTC and only converted to local time by the *String properties.
		/// </summary>
		protected DateTime					_dateStarted = DateTime.UtcNow;
		/// <summary>
		/// DateTime.MinValue means "not completed"; the peer upload's IsCompleted tests exactly
		/// this value.
		/// </summary>
		protected DateTime					_dateCompleted = DateTime.MinValue;
		protected UserDownload				_dl;
		protected bool						_visible = true;

		public abstract ConnectionTypes		ConnectionType { get; }
		public abstract bool				IsPaused { get; set; }
		public abstract bool				IsUploading { get; }
		public abstract bool				IsCompleted { get; }
		public abstract double				KBps { get; }
		public abstract string				KBpsString { get; }
		public abstract int					PercentDone { get; }
		public abstract string				Status { get; }
		public abstract long				Length { get; }
		public abstract string				ETAString { get; }
		public abstract string				UploadedString { get; }

		public UserUpload(UserUploads uploads, User userDest) {
			_uploads = uploads;
			_userDest = userDest;
		}

		public UserUpload(UserUploads uploads, User userDest, SharedFile item) : this(uploads, userDest){
			_file = item;
		}

		public UserUpload(UserUploads uploads, User userDest, UserDownload dl) : this(uploads, userDest){
			_dl = dl;
		}

		public DateTime DateStarted{ get { return _dateStarted; } }
		public DateTime DateCompleted{ get { return _dateCompleted; } }
		public string DateStartedString { get { return _dateStarted.ToLocalTime().ToString("MMM d, HH:mm:ss"); } }
		public string DateCompletedString { get { if (!IsCompleted) return ""; return _dateCompleted.ToLocalTime().ToString("MMM d, HH:mm:ss"); } }
		public SharedFile Item { get { return _file; } }
		/// <summary>
		/// Prefers the shared file, falls back to the download, and returns null when the upload
		/// was built with neither.
		/// </summary>
		public string Name { get { if (_file != null) return _file.Name; if (_dl != null) return _dl.FileName; return null; } }
		public string LocalPath { get { if (_file != null) return _file.LocalPath; if (_dl != null) return _dl.LocalPath; return null; } }
		public Group Group { get { if (Item != null) return Item.Group; return null; } }
		public ItemUID FileID { get { if (Item != null) return Item.ID; return ItemUID.Invalid; } }
		public UserDownload UserDownload { get { return _dl; } }
		public bool Visible { get { return _visible; } set { _visible = value; } }

		/// <summary>
		/// Formats are cloned from the culture at type initialization, so a later change of
		/// CurrentCulture does not reach them; cloning gives writable copies whose digit count can
		/// be set without touching the culture itself.
		/// </summary>
		static protected NumberFormatInfo __nfi0; // no digits format
		static protected NumberFormatInfo __nfi1; // 1 digit format
		static UserUpload () {
			__nfi0 = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
			__nfi1 = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
			__nfi0.NumberDecimalDigits = 0;
			__nfi1.NumberDecimalDigits = 1;
		}

		/// <summary>
		/// Returns null when the saved file could not be resolved, for example when the group or
		/// membership no longer exists, so callers must skip null results when restoring a list.
		/// </summary>
		internal static UserUpload CreateFrom(UserUploads uploads, XmlElement elt) {
			UserWebUpload	c = new UserWebUpload(uploads, elt);
			if (c.Item == null)
				return null;
			return c;
		}

		/// <summary>
		/// Rounds up to whole KB: 0 gives "0 KB", 1 and 1024 bytes both give "1 KB", and 1025 gives
		/// "2 KB". The no-decimal format still applies the culture's digit grouping.
		/// </summary>
		protected string FormatKB(long cb){
			string	strCount;
			if (cb == 0)
				strCount = "0";
			else
				strCount = (((cb - 1) / 1024) + 1).ToString("N", __nfi0);

			return strCount + " KB";
		}
		public string LengthString { get { return FormatKB(Length); } }
		/// <summary>
		/// The "Queued" text comes from IsPaused, which each subclass defines differently.
		/// </summary>
		public string ProgressString { get { if (IsPaused) return "Queued"; return PercentDone.ToString() + "%"; } }
		public User User { get { return _userDest; } }

		public abstract XmlElement ToXml(XmlDocument doc);
	}










	/// <summary>
	/// Web uploads run one at a time: the upload at the head of _webUploadQueue stays there while
	/// it transfers, and it is removed only by StartNext once the POST gets an OK reply, is
	/// cancelled, or has nothing left to send.
	/// </summary>
	public class UserWebUpload : UserUpload {
		/// <summary>
		/// Volatile because these flags are set from asynchronous callbacks and read from other
		/// threads.
		/// </summary>
		volatile bool				_completed = false;
		volatile bool				_cancelled = false;
		/// <summary>
		/// Byte offset the server already held when the current POST began; progress adds the
		/// copier's count to it.
		/// </summary>
		long						_lengthAlreadyRead = 0;

		AsyncStreamCopier			_upload;
		IAsyncResult				_uploadResult;
		long						_length;
		HttpWebRequest				_wr;
		FileStream					_fs;
		string						_name;
		string						_description;
		string						_tags;

		public override ConnectionTypes ConnectionType { get { return ConnectionTypes.Web; } }
		/// <summary>
		/// True while waiting in the queue and also between a HEAD probe and the start of the body,
		/// since _upload exists only while a copy runs; the setter ignores its value.
		/// </summary>
		public override bool IsPaused { get { return !IsCompleted && _upload == null; } set{} }
		public override bool IsCompleted { get { return _completed; } }
		public override bool IsUploading { get { return !_completed && !IsPaused; } }
		public override double KBps { get {return 0;} }
		public override string KBpsString { get {return "";} }
		public override string UploadedString { 
			get { 
				if (_upload == null) return "";
				long	cb = _lengthAlreadyRead + _upload.Copied;
				if (cb == 0 && !IsCompleted)
					return "";
				return FormatKB(cb);
			} 
		}
		public override int PercentDone { 
			get { 
				if (IsCompleted) return 100;
				// Example: 300 of 1000 bytes already on the server plus 200 copied gives
				// 100*500/1000 = 50.
				return Convert.ToInt32((float)(100*(_lengthAlreadyRead + _upload.Copied))/_length);
			} 
		}
		public override string ETAString { get { return "Unknown"; } }
		public override string Status { get { if (IsCompleted) return "Complete"; if (IsPaused) return "Queued"; return "Uploading"; } }
		public override long Length{ get { return _length; } }
		/// <summary>
		/// Dates use the sortable "s" format so the XML constructor can read them back; the
		/// presence of "completed" is what marks a restored upload as done.
		/// </summary>
		public override XmlElement ToXml(XmlDocument doc) {
			XmlElement	elt = doc.CreateElement("web-upload");
			elt.SetAttribute("file", _file.ID.ID.ToString());
			elt.SetAttribute("group", _file.Group.ID.ToString());
			elt.SetAttribute("name", _name);
			elt.SetAttribute("description", _description);
			elt.SetAttribute("tags", _tags);
			elt.SetAttribute("visible", _visible.ToString());

			if (IsCompleted)
				elt.SetAttribute("completed", _dateCompleted.ToString("s"));
			if (_dateStarted != DateTime.MinValue)
				elt.SetAttribute("started", _dateStarted.ToString("s"));
			return elt;
		}
		/// <summary>
		/// Restores a saved upload, reading the same attributes ToXml writes; a missing "visible"
		/// defaults to true.
		/// </summary>
		public UserWebUpload(UserUploads uploads, XmlElement elt) : base(uploads, uploads.UserSettings.User){
			ItemLID		idFile;
			XmlUtils.Read(elt, "file", out idFile);
			XmlUtils.Read(elt, "name", out _name);
			XmlUtils.Read(elt, "description", out _description);
			XmlUtils.Read(elt, "tags", out _tags);
			if (!XmlUtils.Read(elt, "visible", out _visible))
				_visible = true;

			UsersService.GroupID	idGroup;
			if (XmlUtils.Read(elt, "group", out idGroup)){
				UserSettings		us = uploads.UserSettings;
				Group				g = us.ConnectionManager.GetGroup(idGroup);
				Membership			ms = us.GetMembership(g);
				if (ms != null)
					_file = ms.FindFile(idFile);
			}
			_completed = false;
			if (XmlUtils.Read(elt, "completed", out _dateCompleted))
				_completed = true;
			XmlUtils.Read(elt, "started", out _dateStarted);
			// The length comes from the local file as it is now. If the group or membership lookup
			// fails (the group left, or the file no longer shared) _file stays null, nothing more is
			// read or queued, and CreateFrom leaves the upload out.
			if (_file == null)
				return;
			// Length is taken from the file on disk now, not from the saved XML.
			_length = new FileInfo(_file.LocalPath).Length;
			if (!_completed)
				QueueStart();
		}

		/// <summary>
		/// Shared by every web upload in the process; all queue access locks on this object.
		/// </summary>
		static Queue					_webUploadQueue = new Queue();
		/// <summary>
		/// Auto-reset event that wakes WebUploader once per Set.
		/// </summary>
		static AutoResetEvent			_evtStart = new AutoResetEvent(false);

		void QueueStart() {
			lock(_webUploadQueue){
				// StartFirst signals only when this entry made the count 1, meaning the queue was
				// empty; later entries wait for StartNext.
				_webUploadQueue.Enqueue(this);
				StartFirst();
			}
		}

		public UserWebUpload(UserUploads uploads, SharedFile file, string name, string description, string tags) : base(uploads, uploads.UserSettings.User, file){
			_name = name;
			_description = description;
			_tags = tags;
			_length = new FileInfo(file.LocalPath).Length;
			QueueStart();
		}

		HttpWebRequest GetRequest() {
			HttpWebRequest	wr = (HttpWebRequest)HttpWebRequest.Create(_uploads.UserSettings.SharingManager.WebSiteURL + "Upload/usv.ashx");
			wr.Headers["usv-name"] = _file.Name;
			wr.Headers["usv-id"] = _file.ID.ID.ToString();
			wr.Headers["usv-user"] = User.ID.ToString();
			wr.Headers["usv-group"] = _file.Group.ID.ToString();
			wr.Headers["usv-title"] = _name;
			wr.Headers["usv-desc"] = _description;
			wr.Headers["usv-tags"] = _tags;
			wr.Headers["usv-hash"] = _uploads.UserSettings.HostSettings.PasswordHash;
			wr.Headers["Pragma"] = "no-cache";
			wr.KeepAlive = false;
			return wr;
		}

		/// <summary>
		/// Runs forever on the background thread. Peek leaves the upload in the queue so it stays
		/// the head while its HEAD and POST callbacks run.
		/// </summary>
		static void WebUploader() {
			while (true){
				_evtStart.WaitOne();
				lock(_webUploadQueue){
					if (_webUploadQueue.Count > 0){
						UserWebUpload	wu = _webUploadQueue.Peek() as UserWebUpload;
						wu.StartHead();
					}
				}
			}
		}

		/// <summary>
		/// Starts the single worker thread when the class is first used; as a background thread it
		/// does not keep the process alive.
		/// </summary>
		static UserWebUpload() {
			Thread	th = new Thread(new ThreadStart(WebUploader));
			th.IsBackground = true;
			th.Priority = ThreadPriority.Normal;
			th.Start();
		}

		void StartFirst() {
			lock(_webUploadQueue){
				if (_webUploadQueue.Count == 1){
					_evtStart.Set();
				}
			}
		}
		/// <summary>
		/// Dequeues the current head and wakes the worker only if another upload is waiting.
		/// </summary>
		void StartNext() {
			lock(_webUploadQueue){
				if (_webUploadQueue.Count > 0)
					_webUploadQueue.Dequeue();
				if (_webUploadQueue.Count > 0){
					_evtStart.Set();
				}
			}
		}
		/// <summary>
		/// The server reports its stored byte count in a "length" header, and the body resumes from
		/// there. Any failure, including an unreadable header, probes again at once.
		/// </summary>
		void OnHeadResponse(IAsyncResult ar) {
			lock(this){
				HttpWebRequest	wr = ar.AsyncState as HttpWebRequest;
				if (wr == null)
					return;
				try{
					using (HttpWebResponse	res = (HttpWebResponse)wr.EndGetResponse(ar)) {
						long	lengthAlreadyRead = Convert.ToInt64(res.Headers["length"]);
						StartBody(lengthAlreadyRead);
					}
				}catch (Exception){
					StartHead();
					return;
				}
			}
		}

		/// <summary>
		/// Completion needs the copied bytes plus the starting offset to equal the full length; a
		/// shorter copy is left for OnBodyResponse, which either re-probes or moves on.
		/// </summary>
		void OnUploadFinished(IAsyncResult ar) {
		    lock (this) {
				long l = EndUpload();
				if (l == _length) {
					_dateCompleted = DateTime.UtcNow;
					_completed = true;
				}
			}
		}

		void OnBodyResponse(IAsyncResult ar) {
			lock(this){
				HttpWebRequest	wr = ar.AsyncState as HttpWebRequest;
				if (wr == null) 
					return;
				try{
					using (HttpWebResponse	res = (HttpWebResponse)wr.EndGetResponse(ar)) {
						if (res.StatusCode == HttpStatusCode.OK || _cancelled){
							// An OK reply to the POST, or a cancel, removes this upload from the queue
							// head and wakes the worker for the next one; any other status or error
							// re-probes the server with HEAD and resumes from whatever it now
							// holds.
							StartNext();
						}else{
							StartHead();
						}
					}
				}catch{
					// Errors after a cancel move the queue on instead of retrying.
					if (_cancelled)
						StartNext();
					else
						StartHead();
					return;
				}
			}
		}

		/// <summary>
		/// Tears down the current copy, ignoring errors from EndCopy and Close, and returns the
		/// copied count plus the resume offset. With no copy running it returns just
		/// _lengthAlreadyRead.
		/// </summary>
		long EndUpload() {
			lock(this){
				long	cbWritten = 0;
				if (_upload != null){
					try {
						cbWritten = _upload.EndCopy(_uploadResult);
					}catch (Exception){}
					try{
						_upload.Close();
					}catch (Exception){}
					_upload = null;
					_uploadResult = null;
					_fs = null;
				}
				return cbWritten + _lengthAlreadyRead;
			}
		}

		void StartHead() {
			// Ends any earlier copy before re-probing so a retried upload never has two copies
			// writing at once.
			EndUpload();
			_wr = GetRequest();
			_wr.Method = "HEAD";
			_wr.ContentType = "text/html";
			_wr.BeginGetResponse(new AsyncCallback(OnHeadResponse), _wr);
		}

		/// <summary>
		/// Example: a 1000-byte file with 400 bytes on the server opens the file, seeks to 400 and
		/// POSTs ContentLength 600. If the server already holds everything, the upload is marked
		/// done and the queue advances without a POST.
		/// </summary>
		void StartBody(long lengthAlreadyRead) {
			_wr = null;
			if (_length - lengthAlreadyRead > 0){
				_fs = new FileStream(_file.LocalPath, FileMode.Open, FileAccess.Read, 
										FileShare.Read, 256*1024, true);
				_fs.Seek(lengthAlreadyRead, SeekOrigin.Begin);
				_lengthAlreadyRead = lengthAlreadyRead;

				bool			fTryAgain;
				Stream			stm = null;
				// Creating the POST and getting its request stream is repeated with no delay or
				// limit until it succeeds.
				do {
					fTryAgain = false;
					try	{
						_wr = GetRequest();
						_wr.Method = "POST";
						_wr.ContentLength = _length - lengthAlreadyRead;
						_wr.ContentType = "multipart/form-data";
						_wr.SendChunked = false;

						stm = _wr.GetRequestStream();

						fTryAgain = false;
					}catch (Exception){
						fTryAgain = true;;
					}
				}while (fTryAgain);

				// The copy and the wait for the response run at the same time; OnUploadFinished
				// records completion and OnBodyResponse decides whether to dequeue or retry.
				_upload = new AsyncStreamCopier(_fs, stm, "upload");
				_uploadResult = _upload.BeginCopy(new AsyncCallback(OnUploadFinished), _upload);
				_wr.BeginGetResponse(new AsyncCallback(OnBodyResponse), _wr);
			}else{
				_completed = true;
				_dateCompleted = DateTime.UtcNow;
				StartNext();
			}
		}

		/// <summary>
		/// A running upload is stopped by setting _cancelled and closing its file, which makes the
		/// pending callbacks call StartNext. A queued upload is removed by rebuilding the queue
		/// without it, since Queue has no Remove.
		/// </summary>
		internal void CancelUpload(){
			lock(_webUploadQueue){
				if (IsUploading){
					_cancelled = true;
					_fs.Close();
				}else if (_webUploadQueue.Contains(this)){
					ArrayList	al = new ArrayList(_webUploadQueue);
					al.Remove(this);
					_webUploadQueue.Clear();
					foreach (object o in al)
						_webUploadQueue.Enqueue(o);
				}
			}
		}

	}





	/// <summary>
	/// Tracks a range of a file or download being served to another user; progress comes from read
	/// events on the wrapped stream, not from a copier.
	/// </summary>
	public class UserP2PUpload : UserUpload  {
		Guid					_idTransfer;
		/// <summary>
		/// Absolute position in the file, starting at the range start and advanced by each read.
		/// </summary>
		long					_ib;
		Range					_range;
		ConnectionTypes			_type;
		PausableStream			_ps;
		CallbackStream			_csb;
		BandwidthMeter			_meter;
		DateTime				_dateLastUpdate = DateTime.MinValue;
		int						_nPercentLast = -1;

		/// <summary>
		/// The blockInventory argument is not used by either constructor.
		/// </summary>
		public UserP2PUpload(UserUploads uploads, Guid idTransfer, SharedFile file, User userDest, Stream stream, ConnectionTypes type, 
			BlockInventory blockInventory, string strResource, Range range) : base(uploads, userDest, file) {
			_idTransfer = idTransfer;
			Initialize(stream, type, strResource, range);
		}

		public UserP2PUpload(UserUploads uploads, Guid idTransfer, UserDownload dl, User userDest, Stream stream, ConnectionTypes type, 
			BlockInventory blockInventory, string strResource, Range range) : base(uploads, userDest, dl) {
			_idTransfer = idTransfer;
			Initialize(stream, type, strResource, range);
		}

		/// <summary>
		/// Can be called again on a live upload: it closes the previous stream and clears the
		/// completion time, so the same object restarts for a new range. _cbTotal is not reset
		/// here.
		/// </summary>
		public void Initialize(Stream stream, ConnectionTypes type, string strResource, Grouper.WebClientUtils.Range range) {
			System.Diagnostics.Trace.WriteLine("UserUpload.Initialize: " + strResource + ", " + (range == null ? "<null range>" : range.ToString()));
			lock(this){
				Close();

				_dateCompleted = DateTime.MinValue;
				_range = range;
				_ib = range.Start;
				_type = type;
				// The callback wrapper reports reads and closing, and the pausable wrapper on top
				// of it is what Stream exposes to the sender.
				_csb = new CallbackStream(stream, stream);
				_ps = new PausableStream(_csb);
				_csb.Tag = this;
				_csb.ClosingEvent += new CallbackStream.StreamCallback(_stream_ClosingEvent);
				_csb.ReadEvent += new CallbackStream.StreamBytesCallback(_stream_ReadEvent);
				_meter = new BandwidthMeter(null, TransferType.File, TransferDirection.Up);
			}
		}

		public override XmlElement ToXml(XmlDocument doc){
			return null;
		}

		void Complete() {
			System.Diagnostics.Trace.WriteLine("UserUpload.Complete: " + (_range == null ? "<null range>" : _range.ToString()) + ", " + _ib.ToString());
			_dateCompleted = DateTime.UtcNow;
		}

		/// <summary>
		/// Takes _csb under the lock and unhooks its handlers before closing it, so the close is
		/// not handled by this object again. Afterwards it marks completion if the whole range was
		/// read.
		/// </summary>
		public void Close() {
			CallbackStream		csb;
			lock(this) {
				csb = _csb;
				_csb = null;
				if (csb != null) {
					csb.ClosingEvent -= new CallbackStream.StreamCallback(_stream_ClosingEvent);
					csb.ReadEvent -= new CallbackStream.StreamBytesCallback(_stream_ReadEvent);
					csb.Close();
				}
				_ps = null;
				_meter = null;
			}
			if (_range != null && _ib >= _range.End)
				Complete();
		}

		/// <summary>
		/// Events from a stream that Initialize has already replaced are ignored.
		/// </summary>
		private void _stream_ClosingEvent(CallbackStream stream) {
			if (stream != _csb)
				return;
			Close();
			_uploads.OnClose(this);
		}

		/// <summary>
		/// Example: range 0–1000, _ib 600, a 400-byte read moves _ib to 1000 and completes. Updates
		/// fire when the whole percent changes or more than one second has passed since the last
		/// one.
		/// </summary>
		private void _stream_ReadEvent(CallbackStream stream, int cb) {
			if (stream != _csb)
				return;
			_cbTotal += cb;
			_ib += cb;
			if (_ib >= _range.End){
				Complete();
			}
			int		nPercent = PercentDone;
			TimeSpan	span = DateTime.Now.Subtract(_dateLastUpdate);
			if (nPercent != _nPercentLast || span.Ticks > TimeSpan.TicksPerSecond){
				_dateLastUpdate = DateTime.Now;
				_nPercentLast = nPercent;
				_uploads.FireUpdate(this);
			}

			// Reads the field into a local once, since Close may clear _meter on another thread.
			BandwidthMeter	meter = _meter;
			if (_meter != null) {
				if (!meter.IsStarted)
					meter.Start();
				meter.StartMeasurement(cb);
				meter.FinishMeasurement();
			}
		}

		public override bool IsPaused { 
			get { 
				return _ps != null && _ps.Paused; 
			} 
			// Setting the current value does nothing; otherwise update listeners are notified even
			// when there is no stream to pause.
			set{ 
				if (IsPaused == value)
					return;
				if (_ps != null) 
					_ps.Paused = value; 
				_uploads.FireUpdate(this);
			} 
		}
		public override ConnectionTypes ConnectionType { get { return _type; } }
		public Guid TransferID { get { return _idTransfer; } }
		public Stream Stream { get { return _ps; } }
		public long BlockStart { get { if (_range == null) return 0; return _range.Start; } }
		public long BlockOffset { get { if (_range == null) return 0; return _ib - _range.Start; } }
		public long BlockLength { get { if (_range == null) return 0; return _range.Length; } }
		public long Start { get { return 0; } }
		long _cbTotal = 0;
		/// <summary>
		/// Total bytes read across every range of this object, capped at Length.
		/// </summary>
		public long Offset { get { return Math.Min(_cbTotal, Length); } }

		/// <summary>
		/// Uses the file length, then the download length, and only then the range length.
		/// </summary>
		public override long Length { 
			get { 
				if (Item != null)
					return Item.Length; 
				if (this.UserDownload != null)
					return this.UserDownload.Length;
				else
					return BlockLength;
			} 
		}

		public override double KBps { 
			get { 
				BandwidthMeter	meter = _meter;
				if (meter == null || IsCompleted)
					return 0;
				meter.UpdateBps();
				return meter.Bps / 1024.0; 
			}
		}
		public override string KBpsString { get { if (!IsUploading) return ""; return KBps.ToString("N", __nfi1) + " KB/s"; } }
		public override int PercentDone { 
			get { 
				if (IsCompleted) return 100;
				// Measured within the current range, not the whole file.
				return (int)(100f * BlockOffset / BlockLength); 
			} 
		}
		public override string UploadedString { 
			get { 
				long	cb = Offset;
				if (cb == 0 && !IsCompleted)
					return "";
				return FormatKB(Offset);
			} 
		}
		/// <summary>
		/// "Stopped" means Close has run without the range being finished.
		/// </summary>
		public override string Status { get { if (IsCompleted) return "Complete"; if (_ps == null) return "Stopped"; if (IsPaused) return "Queued"; return "Uploading"; } }
		public override string ETAString { 
			get { 
				if (!IsUploading)
					return "";
				double	bps = KBps;
				if (bps <= 0)
					return "Unknown";
				long	cbRemaining = (BlockLength - BlockOffset);
				// KBps is in KB per second, so bytes / (1024 × KBps) gives seconds. Example:
				// 5,242,880 bytes at 100 KB/s is 51.2 s, shown as "52 secs" because one unit is
				// added before truncating; anything over five days is "Unknown".
				TimeSpan ts = TimeSpan.FromSeconds(cbRemaining / (1024 * bps));
				if (ts.TotalDays > 5)
					return "Unknown";
				if (ts.TotalDays > 1)
					return ((int)(ts.TotalDays + 1)).ToString() + " days";
				if (ts.TotalHours > 1)
					return ((int)(ts.TotalHours + 1)).ToString() + " hours";
				if (ts.TotalMinutes > 1)
					return ((int)(ts.TotalMinutes + 1)).ToString() + " mins";
				return ((int)(ts.TotalSeconds + 1)).ToString() + " secs";
			} 
		}
		public override bool IsCompleted { get { return _dateCompleted != DateTime.MinValue; } }
		public override bool IsUploading { get { return !IsCompleted && _ps != null && !IsPaused; } }
	}




}
