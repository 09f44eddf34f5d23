/*
 * Manages one file download: it restores and saves its state as an XML element, assembles the file
 * in a temp file from byte ranges that peers send, checks blocks against a hash tree, and moves
 * the finished file into the downloads folder. Resume opens the hash and temp files, then either
 * asks the owner's host directly or gathers peers through the tracker (ContactMorePeers,
 * OnGetPeers, ContactAvailablePeers). Each peer's reply goes through HandleDownloadResponse and
 * its bytes through OnPeerReadBytes, which writes them, updates two BlockInventory maps and then
 * calls RequestMore or Complete. A one-shot maintenance timer drops dead or idle peers and stops
 * the download after repeated passes with no source. Peer maps, inventories, counters and streams
 * are shared under lock(this), and Resume must run before peers can be added.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
	public partial class UserDownload
	{
		/*** P/INVOKE **************************************************************/

		[DllImport("user32.dll")]
		private static extern int MessageBox(IntPtr hWnd, string lpText, string lpCaption, uint uType);

		private const uint MB_OK = 0x00000000;
		private const uint MB_OKCANCEL = 0x00000001;
		private const uint MB_ABORTRETRYIGNORE = 0x00000002;
		private const uint MB_YESNOCANCEL = 0x00000003;
		private const uint MB_YESNO = 0x00000004;
		private const uint MB_RETRYCANCEL = 0x00000005;
		private const uint MB_ICONHAND = 0x00000010;
		private const uint MB_ICONQUESTION = 0x00000020;
		private const uint MB_ICONEXCLAMATION = 0x00000030;
		private const uint MB_ICONASTERISK = 0x00000040;
		private const uint MB_APPLMODAL = 0x00000000;
		private const uint MB_SYSTEMMODAL = 0x00001000;
		private const uint MB_TASKMODAL = 0x00002000;
		private const uint MB_NOFOCUS = 0x00008000;
		private const uint MB_SETFOREGROUND = 0x00010000;
		private const uint MB_DEFAULT_DESKTOP_ONLY = 0x00020000;
		private const uint MB_TOPMOST = 0x00040000;
		private const uint MB_RIGHT = 0x00080000;
		private const uint MB_RTLREADING = 0x00100000;

		private const int IDOK = 1;
		private const int IDCANCEL = 2;
		private const int IDABORT = 3;
		private const int IDRETRY = 4;
		private const int IDIGNORE = 5;
		private const int IDYES = 6;
		private const int IDNO = 7;

		[DllImport("Kernel32.dll", SetLastError=true)]
		private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("Kernel32.dll", SetLastError=true)]
		private static extern int CloseHandle(IntPtr hObject);

		private const uint CREATE_ALWAYS = 2;

		private const uint GENERIC_READ = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;

		private const uint FILE_SHARE_NONE = 0x00000000;


		private struct FILE_ZERO_DATA_INFORMATION
		{
			public long FileOffset;
			public long BeyondFinalZero;
		}


		private const uint FSCTL_SET_SPARSE = 0x000900C4; // CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 49, METHOD_BUFFERED, FILE_SPECIAL_ACCESS)
		private const uint FSCTL_SET_ZERO_DATA = 0x000980C8; // CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 50, METHOD_BUFFERED, FILE_WRITE_DATA)


		[DllImport("Kernel32.dll", SetLastError=true)]
		private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, out IntPtr lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped);


		private static void SparselyFillFile(FileStream fs, long nLength)
		{
		}

		/// <summary>
		/// Sets the stream to exactly nLength bytes, so a write at any offset below Length falls
		/// inside the file. Resume treats any exception from here as a failed start and checks its
		/// message for the out-of-space text.
		/// </summary>
		private static void FillFile(FileStream fs, long nLength)
		{
			fs.SetLength(nLength);
		}

		/*** INTERNALS *************************************************************/

		private UserDownloads _parent;

		internal UserDownloads Parent { get { return _parent; } }

		/// <summary>
		/// Bytes received from each peer since the last maintenance pass, keyed by IPeer with boxed
		/// int values. OnPeerReadBytes adds to an entry, and OnMaintenanceTimer resets it to 0 or
		/// drops a peer whose count stayed at 0.
		/// </summary>
		private Hashtable _mapPeerByteCounters = new Hashtable();

		/// <summary>
		/// One-shot timer: the constructor creates it disarmed, Resume arms it, and each
		/// maintenance pass rearms it unless the download stopped.
		/// </summary>
		private Timer _maintenanceTimer;
		/// <summary>
		/// Number of consecutive maintenance passes that found no live source; set back to 0
		/// whenever Sources is above zero.
		/// </summary>
		private int _nMaintenancePanics = 0;

		/// <summary>
		/// Verified hash tree. While non-null, HasHashFile is true and incoming bytes are checked
		/// block by block against it together with _streamHashFile.
		/// </summary>
		private HashTree _hashTree = null;
		/// <summary>
		/// Peers asked for while tracker requests were held back; ContactMorePeers adds the
		/// shortfall and OnTrackerRequestAllowed or OnGetPeers clears it.
		/// </summary>
		private int _nPeersWantedFromTracker = 0;
		/// <summary>
		/// Minimum spacing between tracker requests. Each deferred request that later fires doubles
		/// it: 30 s, 60 s, 120 s, 240 s, 480 s, then capped at 16 minutes. Resume puts it back to
		/// 30 s.
		/// </summary>
		private TimeSpan _trackerRequestInterval = MIN_TRACKER_REQUEST_INTERVAL;
		private static TimeSpan MIN_TRACKER_REQUEST_INTERVAL = TimeSpan.FromSeconds(30);
		private static TimeSpan MAX_TRACKER_REQUEST_INTERVAL = TimeSpan.FromMinutes(16);
		/// <summary>
		/// A block counts as rare when at most this fraction of connected peers holds it; with 10
		/// peers, only blocks held by 0 or 1 peer qualify (1/10 = 0.1).
		/// </summary>
		private static double RARITY_THRESHOLD = 0.1;
		/// <summary>
		/// Milliseconds between maintenance passes (120000 ms is 2 minutes), also the unit of the
		/// panic backoff in OnMaintenanceTimer.
		/// </summary>
		private static int MAINTENANCE_INTERVAL = 120000;
		private static Random rand = new Random();
		
		/// <summary>
		/// A new Guid is made for each object and ToXml does not write it, so a download reloaded
		/// from XML gets a different value.
		/// </summary>
		private Guid _idTransfer;
		public Guid TransferID { get { return _idTransfer; } }
	

		/// <summary>
		/// Active peers keyed by peer.HostID with IPeer values. AddPeer only fills it while
		/// downloading, and Stop empties it.
		/// </summary>
		private Hashtable _mapPeers = new Hashtable();
		
		/// <summary>
		/// True when the saved entry lacks its group, file or parent ID, so the file is found by
		/// root hash through the tracker. The constructor for browse items always sets it to false.
		/// </summary>
		private bool _fGloballyTracked;
		public bool IsGloballyTracked { get { return _fGloballyTracked; } }
		
		private UserID _idUser;
		public UserID UserID { get { return _idUser; } }

		private GroupID _idGroup;
		public GroupID GroupID { get { return _idGroup; } }
		
		private ItemID _idFile;
		public ItemID FileID { get { return _idFile; } }

		private ItemID _idParent;
		public ItemID ParentID { get { return _idParent; } }

		private int _idMedia;
		public int MediaID { get { return _idMedia; } }

		private Hash _rootHash;
		public Hash RootHash { get { return _rootHash; } }


		/// <summary>
		/// Queue of TrackerClient.PeerInfo not yet contacted. Tracker replies and "peers" resources
		/// fill it, and ContactAvailablePeers takes entries from the front.
		/// </summary>
		private ArrayList _rgNewPeers;
		/// <summary>
		/// Pending one-shot that fires OnTrackerRequestAllowed; a non-null value means a deferred
		/// tracker request is already scheduled, so no second timer is made.
		/// </summary>
		private Timer _trackerTimer;

		/// <summary>
		/// Local time of the last tracker request. The constructor sets it to now, so a
		/// ContactMorePeers call in the first 30 seconds defers the tracker request.
		/// </summary>
		private DateTime _timeLastHitTracker;

	
		private string _strRemotePath;
		public string RemotePath { get { return _strRemotePath; } }
		public string FileName { get { return Path.GetFileName(_strRemotePath); } }
		
		private string _strLocalRoot;
		public string LocalRoot { get { return _strLocalRoot; } }
		/// <summary>
		/// A null root resolves to DownloadsFolder (downloads path plus per-remote-user folder), a
		/// rooted root is used as given, and a relative root sits under DownloadsFolder. For
		/// example, root "Music" becomes &lt;downloads&gt;\&lt;remote name&gt;\Music.
		/// </summary>
		private string FullLocalRoot { get { if (_strLocalRoot == null) return DownloadsFolder; else if (Path.IsPathRooted(_strLocalRoot)) return _strLocalRoot; else return Combine(DownloadsFolder, _strLocalRoot); } }
	
		private string _strLocalRelativePath;
		/// <summary>
		/// Because Combine returns an empty string when either part is null, this yields "" rather
		/// than throwing when no folder can be formed.
		/// </summary>
		private string GetLocalPath() { return Combine(FullLocalRoot, _strLocalRelativePath); }
		public string LocalPath { get { return GetLocalPath(); } }
		public string LocalRelativePath { get { return _strLocalRelativePath; } }
		/// <summary>
		/// Verified hash trees are stored in the host's hash directory under the root hash's text
		/// plus ".hash", so downloads with the same root hash share one file. The value is null
		/// until the root hash is known.
		/// </summary>
		public string HashFilePath { get { if (_rootHash != null) return Path.Combine(Parent.UserSettings.HostSettings.HashFilePath, _rootHash.ToString() + ".hash"); return null; } }
		/// <summary>
		/// The block inventory sits next to the temp file with ".bi" appended and is rewritten
		/// after each batch of received bytes.
		/// </summary>
		public string BlockInventoryFilePath { get { return TempFilePath + ".bi"; } }

		private string _strRemoteUserName;
		/// <summary>
		/// Chooses a folder name under the downloads path from the remote user's nickname, or
		/// "Public" when the user can't be resolved, and makes it unique with GetUniqueFileName.
		/// Once cached, whether computed here or restored from the XML "user-name" or "localpath",
		/// it is reused, so a later nickname change does not move the folder.
		/// </summary>
		private string RemoteUserName
		{
			get
			{
				string strNickname = (User == null ? "Public" : User.Nickname);
				if (_strRemoteUserName == null)
					_strRemoteUserName = GetUniqueFileName(_parent.UserSettings.DownloadsPath, strNickname);

				return _strRemoteUserName;
			}
		}

		/// <summary>
		/// Replaces only the last path component and keeps any subdirectory. For example,
		/// "albums\x.mp3" with "x_1.mp3" becomes "albums\x_1.mp3". Complete uses this when the
		/// target name is taken.
		/// </summary>
		private void SetLocalFileName(string strFileName)
		{
			string strDir = Path.GetDirectoryName(_strLocalRelativePath);
			_strLocalRelativePath = UserDownload.Combine(strDir, strFileName);
		}

		/// <summary>
		/// Returns null only when RemoteUserName is null, and FullLocalRoot passes that through to
		/// Combine, which then yields an empty path.
		/// </summary>
		private string DownloadsFolder
		{
			get
			{
				string strShare = _parent.UserSettings.DownloadsPath;
				string strRemote = RemoteUserName;
				if (strRemote == null)
					return null;
				return Combine(strShare, strRemote);
			}
		}


		/// <summary>
		/// Read-only stream over the verified hash file, used with _hashTree for every block check.
		/// Stop closes it and sets it to null.
		/// </summary>
		private Stream _streamHashFile = null;

		/// <summary>
		/// Set on the first bytes after Resume so that OnStatusChanged fires once per start. Until
		/// then, a non-tracked download reports "Queued".
		/// </summary>
		private bool _fReceivedBytes = false;

		/// <summary>
		/// Set when Resume fails to size the temp file and the exception text reports no disk
		/// space; Status then shows "Disk Full" until the next Resume clears it.
		/// </summary>
		private bool _fDiskFull = false;

		/// <summary>
		/// Master switch for an active transfer. Only Resume sets it; Stop and Restart clear it.
		/// AddPeer, RemovePeer and HandleDownloadResponse do nothing while it is false.
		/// </summary>
		private bool _fDownloading = false;

		private bool _fOpenWhenDone = false;

		/// <summary>
		/// Hash tree being received from a peer when no verified hash file exists; it is recreated
		/// empty after a bad tree arrives.
		/// </summary>
		private Stream _streamTempHashFile;

		/// <summary>
		/// Temp file already sized to Length, written at absolute offsets (range start plus peer
		/// position) as bytes arrive.
		/// </summary>
		private Stream _streamTempFile;

		private long _cbLength;

		/// <summary>
		/// Blocks whose bytes have fully arrived. It is written to the .bi file after each batch
		/// and read back by Resume.
		/// </summary>
		private BlockInventory _biDownloaded;

		/// <summary>
		/// Blocks that also passed the hash check. It is never saved; VerifyDownloadedBlocks
		/// rebuilds it when a hash tree becomes available.
		/// </summary>
		private BlockInventory _biVerified;

		/// <summary>
		/// Block indices, as boxed longs, that few peers hold. CalculateRareBlocks rebuilds the
		/// list and ChooseDownloadRange consumes it from the front.
		/// </summary>
		private ArrayList _rgRareBlocks;

		private long _nTotalBlocks;

		private long _nDownloadedBlocks;

		private long _nVerifiedBlocks;

		/// <summary>
		/// Running byte count. It is lowered when blocks fail verification, arrive a second time or
		/// are left unfinished after a peer error, and BytesDownloaded caps it at Length.
		/// </summary>
		private long _cbDownloaded;
	
		private bool _fPaused;


		private BandwidthMeter _meter;


		/// <summary>
		/// The final file once complete; null while downloading or after DeleteLocalFile.
		/// </summary>
		private FileInfo _fiLocal;

		/// <summary>
		/// Request, start and completion times are UTC, and DateTime.MinValue means "not yet" for
		/// each of them.
		/// </summary>
		private DateTime _dateRequested;

		private DateTime _dateStarted;

		private DateTime _dateCompleted;

		/// <summary>
		/// Set by Clear. A hidden entry counts as completed (see IsCompleted), and ToXml saves only
		/// its hide flag instead of progress.
		/// </summary>
		private bool _fHide;

		protected static bool showMoveWarning = true;
		protected static bool deleteOldCopies = false;
		

		/// <summary>
		/// Together with _nPercentLast, throttles FireDownloadBytes: it fires when the percentage
		/// changes or enough time has passed.
		/// </summary>
		private DateTime _dateLastUpdate = DateTime.MinValue;

		private int _nPercentLast = -1;

		/*** LIFETIME **************************************************************/

		/// <summary>
		/// Constructor for Initialize
		/// </summary>
		/// <param name="parent"></param>
		private UserDownload(UserDownloads parent)
		{
			_parent = parent;
			_rgNewPeers = new ArrayList();
			_timeLastHitTracker = DateTime.Now;
			_nPeersWantedFromTracker = 0;
			_rgRareBlocks = new ArrayList();
			_hashTree = null;
			
			_idTransfer = Guid.NewGuid();

			TimerCallback tcb = new TimerCallback(OnMaintenanceTimer);
			_maintenanceTimer = new Timer(tcb, null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Convenience method for joining path components without
		/// null problems in places that cannot override null behavior.
		/// </summary>
		/// <param name="s1"></param>
		/// <param name="s2"></param>
		/// <returns></returns>
		public static string Combine(string s1, string s2)
		{
			if (s1 == null || s2 == null)
				return String.Empty;

			return Path.Combine(s1, s2);
		}


		/// <summary>
		/// Starts a fresh download of a browsed item: it is not tracker-based, the root hash stays
		/// null until a peer reply supplies one, the relative path defaults to the item name's file
		/// part, and both inventories are sized from cbLength with no block marked.
		/// </summary>
		internal UserDownload(UserDownloads parent, IBrowseItem item, long cbLength, string strLocalRoot, string strLocalRelativePath, bool fOpenWhenDone)
			: this(parent)
		{	
			_fGloballyTracked = false;

			_idUser = item.Owner.ID;
			_idGroup = item.Group.ID;
			_idFile = item.ID;
			_idParent = item.ParentFolder.ID;
			_idMedia = -1;
			_rootHash = null;
			
			_strRemotePath = item.SharedPath;
			_strLocalRoot = strLocalRoot;
			_strLocalRelativePath = (strLocalRelativePath == null ? Path.GetFileName(item.Name) : strLocalRelativePath);

			_fOpenWhenDone = fOpenWhenDone;

			_cbLength = cbLength;
			_cbDownloaded = 0;
			_biDownloaded = new BlockInventory(_cbLength, false);
			_biVerified = new BlockInventory(_cbLength, false);
			_nTotalBlocks = _biDownloaded.BlockCount;
			_nDownloadedBlocks = 0;
			_nVerifiedBlocks = 0;
			_dateRequested = DateTime.UtcNow;

			_parent.UserSettings.HostSettings.Stats.IncrPrivateDownloadsStarted();
		}

		/// <summary>
		/// Returns null when Initialize rejects the saved element, such as a completed entry whose
		/// file is gone, so callers must skip null results.
		/// </summary>
		internal static UserDownload CreateFrom(UserDownloads parent, XmlElement elt)
		{
			UserDownload download = new UserDownload(parent);
			if (!download.Initialize(elt, parent))
				return null;

			return download;
		}

		// returns strings parsed from the given path that follow the
		// download HostSettings.DownloadsPath and a directory separator:
		// the local user dir, <dir based on remote user name>,
		// another directory separator, and a filename or relative path.
		//
		private static bool ExtractPathComponents(string strPath, string strHostDownloadsPath, out string strLocalUserName, out string strRemoteUserName, out string strRelativePath)
		{
			strLocalUserName = null;
			strRemoteUserName = null;
			strRelativePath = null;

			// The prefix test ignores case. For example, downloads "C:\D" and path
			// "c:\d\alice\bob\x\y.txt" give local user "alice", remote "bob" and relative
			// "x\y.txt". A path with fewer than three segments after the prefix returns false.
			if (!(strPath.ToLower()).StartsWith((strHostDownloadsPath.ToLower())))
				return false;

			int iUserStart = strHostDownloadsPath.Length;
			// Skipping every run of separators means "C:\D\\alice\\bob\y" splits the same way as
			// the single-separator form.
			while (iUserStart < strPath.Length && strPath[iUserStart] == Path.DirectorySeparatorChar)
				++iUserStart;
			
			if (iUserStart >= strPath.Length)
				return false;

			int iUserEnd = strPath.IndexOf(Path.DirectorySeparatorChar, iUserStart);
			if (iUserEnd < 0)
				return false;
			
			strLocalUserName = strPath.Substring(iUserStart, iUserEnd - iUserStart);

			int iRemoteuserStart = iUserEnd; 
			while (iRemoteuserStart < strPath.Length && strPath[iRemoteuserStart] == Path.DirectorySeparatorChar)
				++iRemoteuserStart;

			if (iRemoteuserStart >= strPath.Length)
				return false;

			int iRemoteUserEnd = strPath.IndexOf(Path.DirectorySeparatorChar, iRemoteuserStart);
			if (iRemoteUserEnd < 0)
				return false;
			
			strRemoteUserName = strPath.Substring(iRemoteuserStart, iRemoteUserEnd - iRemoteuserStart);

			int iRelStart = iRemoteUserEnd;
			while (iRelStart < strPath.Length && strPath[iRelStart] == Path.DirectorySeparatorChar)
				++iRelStart;

			if (iRelStart >= strPath.Length)
				return false;

			strRelativePath = strPath.Substring(iRelStart);

			return true;
		}

		/// <summary>
		/// Rebuilds a download from a saved element. The order matters: root-hash is read before
		/// the ID checks because it decides whether missing IDs are acceptable, and hide and
		/// completed are read before IsCompleted is first used.
		/// </summary>
		protected bool Initialize(XmlElement elt, UserDownloads parent)
		{
			XmlUtils.Read(elt, "remotepath", out _strRemotePath);
			
			Guid idFile = Guid.Empty;
			if (XmlUtils.Read(elt, "file", out idFile))
			{
				String strNewFileName = Path.GetFileNameWithoutExtension(FileName) + "_" + idFile.ToString() + Path.GetExtension(FileName);
				File.Delete(strNewFileName);

				// bad <file> attributes imply compatibility requirement and are tossed
				return false;
			}

			_fGloballyTracked = false;

			// root-hash
			_rootHash = null;
			bool fRootHash = XmlUtils.Read(elt, "root-hash", out _rootHash);

			// The || short-circuits, so after the first failed read the later IDs are not
			// attempted. Any missing ID makes the download tracker-based, and without a root hash
			// nothing identifies the file, so the entry is rejected.
			if (!XmlUtils.Read(elt, "group", out _idGroup) ||
				!XmlUtils.Read(elt, "file", out _idFile) ||
				!XmlUtils.Read(elt, "parent", out _idParent))
			{
				_fGloballyTracked = true;
				if (!fRootHash)
					return false;
			}
		
			if (!XmlUtils.Read(elt, "user", out _idUser))
				_idUser = UserID.Invalid;
		
			if (!XmlUtils.Read(elt, "media", out _idMedia))
				_idMedia = -1;

			XmlUtils.Read(elt, "hide", out _fHide);

			XmlUtils.Read(elt, "completed", out _dateCompleted);

			string strLocalFull = null;
			// "localpath" holds a single full path; the else branch reads the split "local-root",
			// "local-path" and "user-name" attributes that ToXml writes.
			if (XmlUtils.Read(elt, "localpath", out strLocalFull))
			{
				string strLocalUser;
				string strRemote;
				string strRel;
				string strDownload = _parent.UserSettings.HostSettings.DownloadsPath;
				if (ExtractPathComponents(strLocalFull, strDownload, out strLocalUser, out strRemote, out strRel))
				{
					// A completed file takes its remote folder and relative path only if it lies
					// under the current downloads path. An unfinished one keeps just the relative
					// part, which is later placed under the current downloads folder.
					if (IsCompleted)
					{
						// only use this local path if it points to the current downloads location. otherwise, ignore it.
						if (strLocalFull.ToLower().StartsWith(parent.UserSettings.DownloadsPath.ToLower()))
						{
							_strRemoteUserName = strRemote;
							_strLocalRelativePath = strRel;
						}
					}
					else
					{
						// use local path even if it's in an odd place because we want them to be able to archive that file if they want
						_strLocalRelativePath = strRel;
					}
				}

				// otherwise just use the contents of the path
				if (_strLocalRelativePath == null)
				{
					_strLocalRoot = Path.GetDirectoryName(strLocalFull);
					_strLocalRelativePath = Path.GetFileName(strLocalFull);
				}
			}
			else
			{
				XmlUtils.Read(elt, "local-root", out _strLocalRoot);
				XmlUtils.Read(elt, "local-path", out _strLocalRelativePath);
				XmlUtils.Read(elt, "user-name", out _strRemoteUserName);
			}

			if (_strRemotePath == null)
			{
				// hack for broken dirs before this version
				_strRemotePath = Path.GetFileName(_strLocalRelativePath);
			}
			else if (_strLocalRelativePath == null)
			{
				// This is the partner of ToXml leaving out "local-path" when it equals the remote
				// file name: the default is rebuilt here from the remote path.
				_strLocalRelativePath = Path.GetFileName(_strRemotePath);
			}

			// A completed entry needs its file on disk. Its length comes from the file, and both
			// inventories start full, so progress reads 100%. A missing file returns false and the
			// entry is dropped.
			if (IsCompleted)
			{
				String strLocal = LocalPath;
				if (strLocal == null)
					return false; // happens if no name

				// otherwise read FileInfo
				FileInfo fi = new FileInfo(strLocal);
				if (fi == null)
					return false;

				if (!fi.Exists)
					return false;

				_fiLocal = fi;

				_cbLength = _cbDownloaded = _fiLocal.Length;
				_fPaused = false;

				_biDownloaded = new BlockInventory(_cbLength, true);
				_biVerified = new BlockInventory(_cbLength, true);
				_nTotalBlocks = _biDownloaded.BlockCount;
				_nDownloadedBlocks = _nTotalBlocks;
				_nVerifiedBlocks = _nTotalBlocks;
			}
			else
			{
				// Unfinished entries restore only byte counts and flags. Which blocks are present
				// is known only once Resume reads the .bi file; until then, both inventories are
				// empty.
				XmlUtils.Read(elt, "length", out _cbLength);
				XmlUtils.Read(elt, "received", out _cbDownloaded);
				XmlUtils.Read(elt, "paused", out _fPaused);
				XmlUtils.Read(elt, "open", out _fOpenWhenDone);

				_biDownloaded = new BlockInventory(_cbLength, false);
				_biVerified = new BlockInventory(_cbLength, false);
				_nTotalBlocks = _biDownloaded.BlockCount;
				_nDownloadedBlocks = 0;
				_nVerifiedBlocks = 0;
			}

			XmlUtils.Read(elt, "requested", out _dateRequested);
			XmlUtils.Read(elt, "started", out _dateStarted);

			return true;
		}
 
		/// <summary>
		/// Writes the attributes Initialize reads and leaves out default values. Identity IDs are
		/// written only for non-tracked downloads, because their absence is what marks an entry as
		/// tracker-based on reload.
		/// </summary>
		public XmlElement ToXml(XmlDocument doc)
		{
			XmlElement elt = doc.CreateElement("download");


			if (_rootHash != null)
				elt.SetAttribute("root-hash", _rootHash.ToString());


			if (!_fGloballyTracked)
			{
				elt.SetAttribute("file", _idFile.ToString());
				elt.SetAttribute("parent", _idParent.ToString());
				elt.SetAttribute("group", _idGroup.ToString());
			}

			if (_idUser.IsValid)
				elt.SetAttribute("user", _idUser.ToString());

			if (_idMedia != -1)
				elt.SetAttribute("media", _idMedia.ToString());


			if (_strLocalRoot != null)
				elt.SetAttribute("local-root", _strLocalRoot);

			// Leaving "local-path" out when it equals FileName works because Initialize falls back
			// to the remote path's file name. Example: remote "dir/a.txt" with local "a.txt" saves
			// nothing here.
			if (_strLocalRelativePath != null && _strLocalRelativePath != FileName)
				elt.SetAttribute("local-path", _strLocalRelativePath);

			if (_strRemoteUserName != null)
				elt.SetAttribute("user-name", _strRemoteUserName);


			elt.SetAttribute("remotepath", RemotePath);

			// Hidden entries save only "hide"; on reload they count as completed because they are
			// hidden, so Initialize takes the completed branch and requires the local file to
			// exist.
			if (IsVisible)
			{
				if (IsCompleted)
				{
					elt.SetAttribute("completed", _dateCompleted.ToString("s"));
				}
				else
				{
					if (_fPaused)
						elt.SetAttribute("paused", _fPaused.ToString());
					if (_cbLength > 0)
						elt.SetAttribute("length", _cbLength.ToString());
					if (_cbDownloaded > 0)
						elt.SetAttribute("received", _cbDownloaded.ToString());
					if (_fOpenWhenDone)
						elt.SetAttribute("open", _fOpenWhenDone.ToString());
				}

				if (_dateRequested != DateTime.MinValue)
					elt.SetAttribute("requested", _dateRequested.ToString("s"));
				
				if (_dateStarted != DateTime.MinValue)
					elt.SetAttribute("started", _dateStarted.ToString("s"));
			}
			else
			{
				elt.SetAttribute("hide", _fHide.ToString());
			}

			return elt;
		}

		/// <summary>
		/// Returns 0 on any failure, including a missing temp file, so Resume's length check passes
		/// in that case.
		/// </summary>
		private long GetTempFileSize()
		{
			try
			{
				FileInfo fi = new FileInfo(TempFilePath);
				return fi.Length;
			}
			catch (Exception e)
			{
				Trace.WriteLine("UserDownload.GetTempFileSize: " + e.ToString());
			}

			return 0;
		}

		/// <summary>
		/// The Delete helpers swallow every exception; File.Delete is also a no-op for a file that
		/// does not exist, so each can be called freely during cleanup.
		/// </summary>
		public void DeleteTempFile()
		{
			try
			{
				File.Delete(TempFilePath);
			}
			catch
			{
			}
		}

		public void DeleteBlockInventoryFile()
		{
			try
			{
				File.Delete(BlockInventoryFilePath);
			}
			catch
			{
			}
		}

		public void DeleteTempHashFile()
		{
			try
			{
				File.Delete(TempHashFilePath);
			}
			catch
			{
			}
		}
	
		public void DeleteHashFile()
		{
			Trace.WriteLine("UserDownload.DeleteHashFile");

			try
			{
				File.Delete(HashFilePath);
			}
			catch
			{
			}
		}

		public void DeleteLocalFile()
		{
			// Only completed downloads have their final file at LocalPath, so nothing is deleted
			// for unfinished ones.
			if (!IsCompleted)
				return;

			try
			{
				File.Delete(LocalPath);
				_fiLocal = null;
			}
			catch
			{
			}
		}

		/*** I/O *******************************************************************/

		public long SizeForBlock(long nBlock)
		{
			// Every block but the last is full size, and the last holds the remainder. With block
			// size 100 and Length 250: blocks 0 and 1 are 100 bytes each and block 2 is 250 % 100
			// = 50; with Length 300 the remainder is 0, so the last block is a full 100.
			if (nBlock < _biDownloaded.BlockCount-1)
				return _biDownloaded.BlockSize;

			long nThisBlock = Length % _biDownloaded.BlockSize;
			if (nThisBlock == 0)
				return _biDownloaded.BlockSize;

			return nThisBlock;
		}

		public Range RangeForBlock(long nBlock)
		{
			// The range is inclusive and clipped to the file. With block size 100 and Length 250,
			// block 2 spans 200..249, not 200..299.
			long nStart = nBlock * _biDownloaded.BlockSize;
			long nEnd = nStart + _biDownloaded.BlockSize - 1;
			if (nEnd >= Length)
				nEnd = Length - 1;

			return new Range(nStart, nEnd);
		}

		public long BlockForPosition(long nPosition)
		{
			// A position at or past the end of the last block maps to one past the last index,
			// which lets exclusive-end loops include the final partial block. With block size 100
			// and Length 250: position 249 gives 2, and position 250 gives 2, then 3 because
			// (250-1)/100 is 2.
			long nBlock = nPosition / _biDownloaded.BlockSize;
			if (nPosition >= Length && nBlock == (Length - 1) / _biDownloaded.BlockSize)
				++nBlock;

			return nBlock;
		}

		public long HashBlockForPosition(long nPosition)
		{
			// Same mapping as BlockForPosition, but with a fixed hash-block size of 10240 bytes
			// instead of the inventory's block size, so one download block can span several hash
			// blocks.
			long nBlock = nPosition / 10240;
			if (nPosition >= Length && nBlock == (Length - 1) / 10240)
				++nBlock;

			return nBlock;
		}

		public bool HasRange(Range range)
		{
			try
			{
				// Converts the byte range to its block range and requires every block in it to be
				// verified, not only downloaded. Any exception, such as an index past the
				// inventory, gives false.
				Range rangeBlocks = new Range(BlockForPosition(range.Start), BlockForPosition(range.End));
				foreach (long nBlock in rangeBlocks)
				{
					if (!_biVerified[nBlock])
						return false;
				}
				return true;
			}
			catch
			{
			}

			return false;
		}

		internal bool IsHashTreeDownloading()
		{
			return IsHashTreeDownloadingByAnyoneBut(null);
		}

		internal bool IsHashTreeDownloadingByAnyoneBut(IPeer peerExclude)
		{
			// Iterates a snapshot of the values so that peers added or removed on other threads do
			// not break the enumeration.
			foreach (IPeer peer in new ArrayList(_mapPeers.Values))
			{
				if (peer != peerExclude && peer.IsActive && peer.Resource == "hash-tree")
					return true;
			}

			return false;
		}

		internal bool IsBlockDownloading(long nBlock)
		{
			return IsBlockDownloadingByAnyoneBut(nBlock, null);
		}

		internal bool IsBlockDownloadingByAnyoneBut(long nBlock, IPeer peerExclude)
		{
			foreach (IPeer peer in new ArrayList(_mapPeers.Values))
			{
				// A block counts as busy when an active "file" peer's current write offset (range
				// start plus position) falls inside it. Only that one block is counted, not the
				// rest of the peer's range.
				if (peer != peerExclude &&
					peer.IsActive &&
					peer.Resource == "file" &&
					BlockForPosition(peer.Range.Start + peer.Position) == nBlock)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// A block is downloadable if it isn't downloaded, no peer is on it, and the given peer
		/// holds it. A null peer or one without an inventory is assumed to hold every block.
		/// </summary>
		internal bool IsBlockDownloadable(IPeer peer, long nBlock)
		{
			if (!_biDownloaded[nBlock] && !IsBlockDownloading(nBlock))
			{
				if (peer == null || peer.BlockInventory == null || peer.BlockInventory[nBlock])
					return true;
			}

			return false;
		}

		/// <summary>
		/// Prefers the hash tree when the first queued peer's host ID value isn't -1, a root hash
		/// is known, no verified tree exists and no one else is fetching it. Otherwise it returns
		/// "file".
		/// </summary>
		internal string ChooseDownloadResource()
		{
			// choose most appropriate resource
			if (_rgNewPeers.Count > 0)
			{
				if (((TrackerClient.PeerInfo)_rgNewPeers[0]).Host.ID._value != -1 &&
					RootHash != null &&
					!HasHashFile &&
					!IsHashTreeDownloading())
				{
					return "hash-tree";
				}
			}

			return "file";
		}

		/// <summary>
		/// Returns the byte range of a run of contiguous downloadable blocks, trying rare blocks
		/// first and then a random position, or null when nothing is downloadable for this peer.
		/// </summary>
		internal Range ChooseDownloadRange(IPeer peer)
		{
			lock (this)
			{
				long nFirst = -1;
				long nLast = -1;

				// try the rare blocks first
				bool fRare = false;
				// Rare candidates are removed whether or not they can be used. The first usable
				// one starts a run that extends forward while blocks stay downloadable.
				while (!fRare && _rgRareBlocks.Count > 0)
				{
					long nCandidate = (long)_rgRareBlocks[0];
					_rgRareBlocks.RemoveAt(0);

					if (IsBlockDownloadable(peer, nCandidate))
					{
						nFirst = nCandidate;

						// find all contiguous blocks available to this peer
						for (long i = nFirst; i < _nTotalBlocks && IsBlockDownloadable(peer, i); ++i)
						{
							nLast = i;
						}

						fRare = true;
					}
				}

				// choose a random non-downloading, non-downloaded block from the peer's inventory
				if (!fRare)
				{
					// choose block
					long nStart = -1;
					long nEnd = -1;

					// A random block is drawn, and the loop below walks backward from it, wrapping
					// from 0 to the last block, until it finds a downloadable block or returns to
					// the start.
					long nCandidate1 = (long)(rand.NextDouble() * _nTotalBlocks);
					int nDirection = -1;
					while (true)
					{
						long nCandidate2 = nCandidate1;
						do
						{
							if (IsBlockDownloadable(peer, nCandidate2))
							{
								nStart = nCandidate2;
								break;
							}

							nCandidate2 += nDirection;
							if (nCandidate2 < 0)
								nCandidate2 = _nTotalBlocks - 1;
							else
								nCandidate2 %= _nTotalBlocks;
						}
						while (nCandidate2 != nCandidate1);

						if (nStart == -1)
							return null;

						// search to the other side of the viable range
						for (long i = nStart; i < _nTotalBlocks && i >= 0 && IsBlockDownloadable(peer, i); i += nDirection)
						{
							nEnd = i;
						}

						// now break if we did this already (the second time through), otherwise
						// repeat with the other side
						if (nDirection == -1)
						{
							nDirection = 1;
							nFirst = nEnd;
							continue;
						}

						nLast = nEnd;
						// The start is picked at random within the run. With nFirst 10 and nLast
						// 19, it is 10 + floor(r × 10), which falls in 10..19.
						nFirst = nFirst + (long)(rand.NextDouble() * (nLast - nFirst + 1));
						break;
					}
				}
			
				// The inclusive byte span runs from the start of the first block to the end of the
				// last, and the end is clipped to Length by RangeForBlock.
				Range rangeFirst = RangeForBlock(nFirst);
				Range rangeLast = RangeForBlock(nLast);
				return new Range(rangeFirst.Start, rangeLast.End);
			}
		}

		/*** MAINTENANCE ***********************************************************/

		private void OnMaintenanceTimer(object junk)
		{
			bool fStayAlive = true;

			lock (this)
			{
				Trace.WriteLine("OnMaintenanceTimer: fired");
				// make sure we are downloading - maybe some exception killed us and we didn't notice
				if (!_fDownloading)
				{
					fStayAlive = false;
				}
				else
				{
					// Iterates a snapshot of the counter keys because entries are removed inside
					// the loop.
					foreach (IPeer peer in new ArrayList(_mapPeerByteCounters.Keys))
					{
						// get rid of peers that went away while we weren't looking
						if (!_mapPeers.ContainsValue(peer))
						{
							_mapPeerByteCounters.Remove(peer);
							continue;
						}

						// get rid of peers that seem dead
						if (!peer.IsAlive)
						{
							Trace.WriteLine("OnMaintenanceTimer: ditching peer " + peer.HostID + " because it appears to be dead");
							
							peer.Close();
							RemovePeer(peer);
							_mapPeerByteCounters.Remove(peer);
							ContactMorePeers(1);
						}
						// get rid of peers that aren't receiving bytes
						else if ((int)_mapPeerByteCounters[peer] == 0 &&
							peer.IsDownloading && 
							peer.HttpConnection != null && 
							peer.ReadKBps() < 1.0d && 
							IsGloballyTracked &&
							_mapPeers.Count > 5
						)
						{
							Trace.WriteLine("OnMaintenanceTimer: ditching peer " + peer.HostID + " due to underperformance");
							
							peer.Close();
							RemovePeer(peer);
							_mapPeerByteCounters.Remove(peer);
							ContactMorePeers(1);
						}
						else
						{
							// Survivors start the next interval from zero, so the next pass judges
							// only bytes that arrive in between.
							_mapPeerByteCounters[peer] = 0;
						}
					}

					// make sure every peer is in map
					foreach (IPeer peer in _mapPeers.Values)
					{
						if (!_mapPeerByteCounters.ContainsKey(peer))
							_mapPeerByteCounters[peer] = 0;
					}
				}
			}

			// stop executing
			if (fStayAlive == false)
			{
				Trace.WriteLine("OnMaintenanceTimer: download stopped, killing timer and refreshing downloads");
				
				// refresh to null out this download
				_parent.RefreshDownloads();

				return;
			}

			{
				// panic until you reach some threshold, then stop
				if (Sources > 0)
				{
					_nMaintenancePanics = 0;
				}
				else
				{
					TimeSpan ts = new TimeSpan();

					try
					{
						ts = TimeSpan.FromMilliseconds(MAINTENANCE_INTERVAL * _nMaintenancePanics);
						Trace.WriteLine("OnMaintenanceTimer: panic " + _nMaintenancePanics + " " + ts + " (" + MAINTENANCE_INTERVAL + ")");

						++_nMaintenancePanics;
						if (ts > TimeSpan.FromMinutes(15))
						{
							Trace.WriteLine("OnMaintenanceTimer: too many panics, stopping download");
							Stop();
							return;
						}
						
						if (IsGloballyTracked)
						{
							Trace.WriteLine("OnMaintenanceTimer: globally tracked and panicking, asking for more peers");
							ContactMorePeers(40);
						}
						else
						{
							Trace.WriteLine("OnMaintenanceTimer: panicking but not globally tracked, stopping download");
							Stop();
							_parent.OnStatusChanged(this);
							_parent.RefreshDownloads();
							return;
						}
					}
					catch (Exception e)
					{
						Trace.WriteLine("OnMaintenanceTimer: " + e);
					}
				}

				Trace.WriteLine("OnMaintenanceTimer: resetting timer");

				// The timer is one-shot (period Infinite), so each pass that continues must arm it
				// again here.
				_maintenanceTimer.Change(MAINTENANCE_INTERVAL, Timeout.Infinite);
			}
		}

			
		/*** INTERNAL CONTROLS *****************************************************/

		private void OnTrackerRequestAllowed(object junk)
		{
			Trace.WriteLine("OnTrackerRequestAllowed: " + (DateTime.Now - _timeLastHitTracker) + " (" + _trackerRequestInterval + ")");
			
			if (_fDownloading)
			{
				int nPeersWanted = _nPeersWantedFromTracker;
				_nPeersWantedFromTracker = 0;
				
				Trace.WriteLine("OnTrackerRequestAllowed: " + nPeersWanted + " peers requested");
				ContactMorePeers(nPeersWanted);

				// now double tracker request interval, or set it to max
				TimeSpan tsNew = TimeSpan.FromTicks(_trackerRequestInterval.Ticks * 2);
				if (tsNew > MAX_TRACKER_REQUEST_INTERVAL)
					tsNew = MAX_TRACKER_REQUEST_INTERVAL;
				
				_trackerRequestInterval = tsNew;
			}
			else
			{
				Trace.WriteLine("OnTrackerRequestAllowed: not downloading, so ignoring request");
			}

			if (_trackerTimer != null)
				_trackerTimer.Dispose();

			_trackerTimer = null;
		}

		internal void ContactMorePeers(int nPeers)
		{
			Trace.WriteLine("ContactMorePeers: " + _rgNewPeers.Count + " peers available, " + nPeers + " requested");
			// Without a root hash there is nothing to ask the tracker, and the method returns
			// before even trying queued peers.
			if (_rootHash == null)
				return;

			lock (this)
			{
				// The tracker is queried only when the queue is empty and the download is
				// tracker-based. The peer count travels as the async state so OnGetPeers can use
				// it.
				if (_rgNewPeers.Count == 0 && IsGloballyTracked)
				{
					TimeSpan tsSinceLast;

					tsSinceLast = DateTime.Now - _timeLastHitTracker;
					if (tsSinceLast >= _trackerRequestInterval)
					{
						_timeLastHitTracker = DateTime.Now;

						Parent.SharingManager.TrackerClient.BeginGetSwarmInfo(_rootHash, ConnectionManager.Host, new AsyncCallback(OnGetPeers), nPeers);
					}
					else
					{
						// While throttled, the shortfall (requested minus queued) is added up for
						// the deferred request.
						_nPeersWantedFromTracker += nPeers - _rgNewPeers.Count;
				
						if (_trackerTimer == null)
						{
							// The deferral waits out the rest of the interval plus one second.
							// With a 60 s interval and 45 s elapsed, the timer fires after 16 s.
							TimeSpan ts = _trackerRequestInterval - tsSinceLast + TimeSpan.FromSeconds(1);
							TimerCallback tcb = new TimerCallback(OnTrackerRequestAllowed);
							_trackerTimer = new Timer(tcb, null, ts, TimeSpan.FromMilliseconds(-1));
						}
					}
				}
			}

			// Queued peers are tried at once; the tracker reply triggers another
			// ContactAvailablePeers from OnGetPeers.
			ContactAvailablePeers(nPeers);
		}

		private void OnGetPeers(IAsyncResult ar)
		{
			// AsyncState carries the peer count passed to BeginGetSwarmInfo.
			int nPeers = (int)ar.AsyncState;
			TrackerClient.SwarmInfo info;
			
			try
			{
				info = Parent.SharingManager.TrackerClient.EndGetSwarmInfo(ar);
			}
			catch (Exception e)
			{
				Trace.WriteLine("OnGetPeers: error reading tracker data: " + e);
				return;
			}
			
			lock (this)
			{
				_rgNewPeers.AddRange(info.Peers);
				_nPeersWantedFromTracker = 0;
			}

			// A non-zero tracker length that differs from the local one is adopted and the
			// download restarts. The "unnamed file" placeholder name is replaced by the tracker's
			// name when one is given.
			if (Length != info.Length && info.Length != 0)
			{
				Trace.WriteLine("OnGetPeers: local length " + Length + " does not match tracker length " + info.Length + ", restarting with new length");
				_cbLength = info.Length;

				if (_strRemotePath == "unnamed file" && info.Name != "")
				{
					_strRemotePath = info.Name;
					_strLocalRelativePath = (_strLocalRelativePath == "unnamed file" ? Path.GetFileName(info.Name) : _strLocalRelativePath);
				}

				Restart();
				return;
			}

			ContactAvailablePeers(nPeers);
		}

		/// <summary>
		/// Takes peers from the queue front until nPeers qualified peers have been contacted or the
		/// queue runs out. Hosts skipped as our own or already mapped, and attempts that throw, do
		/// not count toward nPeers.
		/// </summary>
		private void ContactAvailablePeers(int nPeers)
		{
			Trace.WriteLine("ContactAvailablePeers: " + _rgNewPeers.Count + " peers available, " + nPeers + " requested");

			// request from up to nPeers total peers, successfully making contact with as many of them as possible
			int i = 0;
			// The resource and range are chosen before each peer is taken; if no file range is
			// left, the method returns and the rest of the queue is kept for later.
			while (i < nPeers)
			{
				string resource = ChooseDownloadResource();
				Range range = null;
				
				if (resource == "file")
				{
					range = ChooseDownloadRange(null);
					if (range == null)
					{
						Trace.WriteLine("ContactAvailablePeers: nothing to request, returning");
						return;
					}
				}

				TrackerClient.PeerInfo infoPeer;
				lock (this)
				{
					if (_rgNewPeers.Count < 1)
					{
						Trace.WriteLine("ContactAvailablePeers: ran out of available peers with " + (nPeers - i) + " requested remaining");
						break;
					}

					infoPeer = (TrackerClient.PeerInfo)_rgNewPeers[0];
					_rgNewPeers.RemoveAt(0);
				}
				
                try
                {
                    Host hostPeer = infoPeer.Host;
                    if (hostPeer != ConnectionManager.Host &&
                        (!_mapPeers.ContainsKey(hostPeer.ID)))
                    {
                        // The route comes from the peer's listed parents, unless the host is not a
                        // master and has online groups, in which case the first such group is
                        // used.
                        Router routerPeer = new Router(infoPeer.Parents);
                        if (!infoPeer.Host.IsMaster && hostPeer.OnlineGroups.Count > 0)
                        {
                            foreach (Group groupPeer in hostPeer.OnlineGroups)
                            {
                                routerPeer = new Router(groupPeer);
                                break;
                            }
                        }

                        IPeer peer = IPeer.CreatePeer(this, hostPeer, routerPeer);
                        if (peer != null)
                        {
                            AddPeer(peer);
                            peer.RequestDownload(resource, range);
                        }

                        ++i;
                    }
                    else
                    {
                        // ignore the disqualified host and pull off another peer
                        Trace.WriteLine("ContactAvailablePeers: disqualifying peer " + hostPeer.ID);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ContactAvailablePeers: " + e);
                }
			}
		}

		/*** RESOURCE HANDLING *****************************************************/

		private bool VerifyBlock(long nBlock)
		{
			Range rangeByte = RangeForBlock(nBlock);
			long nStartHashBlock = HashBlockForPosition(rangeByte.Start);
			long nEndHashBlock = HashBlockForPosition(rangeByte.End);

			bool fVerified = true;
			for (long i = nStartHashBlock; i <= nEndHashBlock; ++i)
			{
				if (!_hashTree.VerifyBlock(_streamTempFile, _streamHashFile, i))
				{
					fVerified = false;
					break;
				}
			}
			
			return fVerified;
		}

		/// <summary>
		/// Rescans every downloaded block against the hash tree. Blocks that fail are unmarked and
		/// their bytes subtracted so they get fetched again, and the updated inventory is saved.
		/// </summary>
		private void VerifyDownloadedBlocks()
		{
			lock (this)
			{
				_nVerifiedBlocks = 0;
				for (long i = 0; i < _nTotalBlocks; i++)
				{
					if (_biDownloaded[i])
					{
						if (VerifyBlock(i))
						{
							_biVerified[i] = true;
							++_nVerifiedBlocks;
						}
						else
						{
							_biDownloaded[i] = false;
							--_nDownloadedBlocks;
							_cbDownloaded -= SizeForBlock(i);
						}
					}
				}
				_biDownloaded.WriteToFile(BlockInventoryFilePath);
			}
		}


		/// <summary>
		/// Starts or continues the transfer. It returns false if the download is complete, already
		/// running, its files can't be set up, or there is nothing to request. The hash file is
		/// opened before the temp file because whether a tree exists decides verification and the
		/// first resource.
		/// </summary>
		internal bool Resume()
		{
			lock (this)
			{
				if (IsCompleted)
					return false;

				if (IsDownloading)
					return false;

				// set the start time if this is the first start
				if (!IsStarted)
					_dateStarted = DateTime.UtcNow;

				_fReceivedBytes = false;
				_trackerRequestInterval = MIN_TRACKER_REQUEST_INTERVAL;
				_fDiskFull = false;

				// open files
				try
				{
					if (RootHash != null && File.Exists(HashFilePath))
					{
						Trace.WriteLine("UserDownload.Resume: found hash file, loading");

						// close existing stream (collisions)
						if (_streamHashFile != null)
							_streamHashFile.Close();

						_hashTree = new HashTree();
						// A stored tree is kept only if it loads verified and its root matches
						// this download's root hash; otherwise it is deleted and the tree is
						// fetched again.
						if (!_hashTree.LoadVerified(HashFilePath) || !_hashTree.RootHash.Equals(RootHash))
						{
							Trace.WriteLine("UserDownload.Resume: hash file does not verify, deleting");
							// some error in the file, throw it away and start over
							_hashTree = null;
							if (_streamHashFile != null)
								_streamHashFile.Close();
							_streamHashFile = null;
							DeleteHashFile();
						}
						else
						{
							Trace.WriteLine("UserDownload.Resume: loaded hash file, opening for further use");
							// otherwise open for reading
							_streamHashFile = new FileStream(HashFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
						}
					}
					else
					{
						_hashTree = null;
					}

					// setup temporary local file
					if (TempFileExists) // resuming
					{
						// only use it if it validates
						if (GetTempFileSize() > Length)
						{
							Trace.WriteLine("UserDownload.Resume: temp file found with invalid length, deleting");
							DeleteTempFile();
							DeleteBlockInventoryFile();
						}

						// A leftover temp file is reused only when its .bi inventory reads back,
						// and the downloaded-block count comes from that inventory. With a hash
						// tree, those blocks are checked right away.
						if (BlockInventoryFileExists && _biDownloaded.ReadFromFile(BlockInventoryFilePath))
						{
							_nDownloadedBlocks = _biDownloaded.Count(true);

							Trace.WriteLine("UserDownload.Resume: found temporary file, opening");
							_streamTempFile = new FileStream(TempFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

							if (HasHashFile)
							{
								Trace.WriteLine("UserDownload.Resume: verifying temporary file");
								VerifyDownloadedBlocks();
							}
						}
						else
						{
							Trace.WriteLine("UserDownload.Resume: temp file found with no valid BlockInventory file, deleting both");
							DeleteBlockInventoryFile();
							DeleteTempFile();
						}
					}

					// fresh start
					if (!TempFileExists)
					{
						Trace.WriteLine("UserDownload.Resume: no temp file found, creating");
						// create new one
						FileStream fs = new FileStream(TempFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

						try
						{
							UserDownload.FillFile(fs, Length);
							_streamTempFile = fs;
						}
						catch (Exception e)
						{
							Trace.WriteLine("UserDownload.Resume: failed filling temporary file: " + e);
							// couldn't write entire file to disk
							try
							{
								fs.Close();
							}
							catch
							{
							}
							_streamTempFile = null;
							
							// Disk-full is detected by searching the exception message for that
							// text; the exception is rethrown to the outer catch, which makes
							// Resume return false.
							if (e.Message.IndexOf("There is not enough space on the disk.") != -1)
								_fDiskFull = true;
							throw; // rethrow exception
						}

						// fresh file, so make a new inventory
						if (!BlockInventoryFileExists)
							_biDownloaded.WriteToFile(BlockInventoryFilePath);
						
						_cbDownloaded = 0;
					}

					// Without a verified tree, an empty temp hash file is made to receive one;
					// OnPeerReadBytes writes into it at the peer's offsets.
					if (!HasHashFile)
					{
						Trace.WriteLine("UserDownload.Resume: no valid hash file found, setting up temporary hash file for download");

						// setup temporary hash file - overwrite as we go
						DeleteTempHashFile();
						_streamTempHashFile = new FileStream(TempHashFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine("UserDownload.Resume: failed dealing with temporary files: " + e);
					if (_streamHashFile != null)
					{
						try
						{
							_streamHashFile.Close();
						}
						catch
						{
						}
					}
					if (_streamTempFile != null)
					{
						try
						{
							_streamTempFile.Close();
						}
						catch
						{
						}
					}
					if (_streamTempHashFile != null)
					{
						try
						{
							_streamTempHashFile.Close();
						}
						catch
						{
						}
					}

					return false;
				}

				// start downloading
				try
				{
					Trace.WriteLine("UserDownload.Resume: " + FileName + " -- " + _nDownloadedBlocks + " downloaded, " + _nVerifiedBlocks + " verified");

					_fDownloading = true;
					_meter = new BandwidthMeter(null, TransferType.File, TransferDirection.Down);

					// A non-tracked download with a real file ID asks the owner's host directly.
					// Without a hash tree it requests "all" over the full range 0..Length-1;
					// otherwise it uses the normal resource and range choice. Tracker-based
					// downloads ask for up to 40 peers instead.
					if (!IsGloballyTracked && FileID != Grouper.Network.ItemID.Invalid)
					{
						User userRemote = User;

						string resource;
						Range range = null;
						if (!HasHashFile)
						{
							resource = "all";
							range = new Range(0, Length - 1);
						}
						else
						{
							resource = ChooseDownloadResource();
							range = null;
							if (resource == "file")
							{
								range = ChooseDownloadRange(null);
								if (range == null)
									return false;
							}
						}
						
						Router router = new Router(Group);
						IPeer peer = IPeer.CreatePeer(this, userRemote.Host, router);
						AddPeer(peer);

						peer.RequestDownload(resource, range);
					}
					else
					{
						ContactMorePeers(40);
					}

					// The first maintenance pass is armed only after peers were requested.
					_maintenanceTimer.Change(MAINTENANCE_INTERVAL, Timeout.Infinite);
				}
				catch (Exception e)
				{
					Trace.WriteLine("UserDownload.Resume: " + e);
					return false;
				}
			}

			return true;
		}

		internal void Stop()
		{
			// The flag is checked once without the lock for a quick exit and again under the lock,
			// so two concurrent Stop calls clean up only once.
			if (!_fDownloading)
				return;

			// be sure to close everything before throwing resume down the hole
			// we'll want to restart without any problems, so close down more than
			// you really need to
			Stream streamTempFile = null;
			Stream streamTempHashFile = null;
			Stream streamHashFile = null;
			ArrayList rgPeers;
			
			lock (this)
			{
				Trace.WriteLine("UserDownload.Stop: " + FileName);

				if (!_fDownloading)
					return;

				// Streams are detached from the fields under the lock and closed after it is
				// released, so other threads see null instead of a closing stream.
				streamTempFile = _streamTempFile;
				_streamTempFile = null;
				streamTempHashFile = _streamTempHashFile;
				_streamTempHashFile = null;
				streamHashFile = _streamHashFile;
				_streamHashFile = null;

				rgPeers = new ArrayList(_mapPeers.Values);
				_mapPeers.Clear();

				// foreach peer, close peer
				foreach (IPeer peer in rgPeers)
				{
					try
					{
						// ok if already closed
						peer.Close();
					}
					catch
					{
					}
				}
					
				_meter = null;
				_fDownloading = false;
			}
		
			// close streams
			if (streamTempFile != null)
			{
				try
				{
					streamTempFile.Close();
				}
				catch
				{
				}
			}
			
			if (streamTempHashFile != null)
			{
				try
				{
					streamTempHashFile.Close();
				}
				catch
				{
				}
			}

			if (streamHashFile != null)
			{
				try
				{
					streamHashFile.Close();
				}
				catch
				{
				}
			}
		}

		/*** DOWNLOAD FINALIZATION *************************************************/

		internal static string GetUniqueFileName(string strDir, string strFile)
		{
			// Returns the name unchanged if free, else tries base_1.ext up to base_49999.ext, then
			// base_<new Guid>.ext. For example, with "a.txt" taken, it returns "a_1.txt" if that
			// is free.
			if (!File.Exists(Combine(strDir, strFile)))
				return strFile;

			string strExt = Path.GetExtension(strFile);
			string strBase = Path.GetFileNameWithoutExtension(strFile);

			for (int i = 1; i < 50000; i++)
			{
				string strNewFile = String.Format("{0}_{1}{2}", strBase, i, strExt);
				if (!File.Exists(Combine(strDir, strNewFile)))
					return strNewFile;
			}

			return String.Format("{0}_{1}{2}", strBase, Guid.NewGuid().ToString(), strExt);
		}

		private static bool IsUnderFolder(string strPath, string strFolder)
		{
			// The folder is normalized with exactly one trailing separator, so "C:\D2\x" is not
			// treated as under "C:\D", and the comparison ignores case.
			string strFullFolder = Path.GetFullPath(strFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(strPath).StartsWith(strFullFolder, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Finishes the download: stops transfers, moves the temp file to a unique final name, and
		/// marks the completion time even if the move fails, then opens the file if requested and
		/// notifies the parent outside the lock.
		/// </summary>
		private void Complete()
		{
			lock (this)
			{
				Trace.WriteLine("UserDownloads.Complete: " + FileName);

				Stop();

				// move from temp dir to downloads dir
				try
				{
					string strLocalFinal = GetLocalPath();
					// A relative path that resolves outside the local root, for example one
					// containing "..", is reduced to its file name.
					if (!IsUnderFolder(strLocalFinal, FullLocalRoot))
					{
						_strLocalRelativePath = Path.GetFileName(_strLocalRelativePath);
						strLocalFinal = GetLocalPath();
					}
					string strLocalDir = Path.GetDirectoryName(strLocalFinal);
					Directory.CreateDirectory(strLocalDir);

					string strFile = Path.GetFileName(strLocalFinal);
					string strUnique = GetUniqueFileName(strLocalDir, strFile);

					if (strFile != strUnique)
					{
						SetLocalFileName(strUnique);
						strLocalFinal = GetLocalPath();
					}

					// remove any UserP2PUploads of this hash
					ArrayList rgUploads = Parent.UserSettings.Uploads.FindP2PUploads(this);
					foreach (UserP2PUpload upload in rgUploads)
						upload.Close();

					File.Move(TempFilePath, strLocalFinal);
					_fiLocal = new FileInfo(strLocalFinal);
					
					DeleteBlockInventoryFile();
				}
				catch (Exception e)
				{
					Trace.WriteLine("UserDownload.Complete: " + e);
				}
				finally
				{
					// Setting the date in finally means the download counts as completed even when
					// the move threw; LocalFileExists then reports false because _fiLocal was
					// never set.
					_dateCompleted = DateTime.UtcNow;
				}
			}

			// Runs outside the lock because starting an external program can block. The flag is
			// cleared so a later status change won't open the file again.
			if (_fOpenWhenDone && LocalFileExists)
			{
				Activate();
				_fOpenWhenDone = false;
			}

			_parent.OnStatusChanged(this);
			_parent.RefreshDownloads();
		}

		/// <summary>
		/// Relocates a completed file under a new downloads root. It returns true when the file was
		/// moved or copied, needed no move (absolute root), or was already gone (then the entry is
		/// removed).
		/// </summary>
		public bool MoveTo(string strDownloadsRoot, bool fDelete)
		{
			// nothing to do for absolute locations
			if (_strLocalRoot != null && Path.IsPathRooted(_strLocalRoot))
				return true;

			string strLocal = LocalPath;
			if (!LocalFileExists)
			{
				Remove();
				return true;
			}

			User user = User;
			if (user == null)
				return false;

			// A new per-user folder name is chosen under the new root, unique against existing
			// entries, in the same way RemoteUserName picks one.
			string strNewRemote = GetUniqueFileName(strDownloadsRoot, user.Nickname);
			if (strNewRemote == null)
				return false;
			string strNewShareGuid = Combine(strDownloadsRoot, strNewRemote);
			string strNewShare = _strLocalRoot == null ? strNewShareGuid : Combine(strNewShareGuid, _strLocalRoot);
			string strNewLocal = Path.Combine(strNewShare, _strLocalRelativePath);

			if (!Path.IsPathRooted(strNewLocal))
				return false;

			// make directory if doesn't exist
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(strNewLocal));
			}
			catch
			{
				return false;
			}

			try
			{
				// With fDelete the file is moved; otherwise it is copied, overwriting any file
				// already there, and _fiLocal then points at the copy.
				if (fDelete)
					_fiLocal.MoveTo(strNewLocal);
				else
				{
					_fiLocal.CopyTo(strNewLocal, true);
					_fiLocal = new FileInfo(strNewLocal);
				}

				_strRemoteUserName = strNewRemote;
				
				return true;
			}
			catch
			{
			}

			// something failed - try copying instead, except file might not exist or we want to move
			// so we can't just blindly assume we will be able to move
	
			if (fDelete)
			{
				try
				{
					_fiLocal.CopyTo(strNewLocal, true);
					_fiLocal = new FileInfo(strNewLocal);
					_strRemoteUserName = strNewRemote;
				
					return false;
				}
				catch
				{
				}
			}

			// On failure the file is left where it was and its directory becomes an absolute local
			// root, so later MoveTo calls return true at once.
			_strLocalRoot = Path.GetDirectoryName(strLocal);
			_strLocalRelativePath = Path.GetFileName(strLocal);

			return false;
		}

		/// <summary>
		/// Stops and deletes the temp file, temp hash file and inventory, but keeps the verified
		/// hash file in the shared hash directory, then removes the entry from the parent.
		/// </summary>
		public void Cancel(bool fRefresh)
		{
			Stop();

			DeleteTempFile();
			DeleteTempHashFile();
			DeleteBlockInventoryFile();

			_parent.OnRemove(this);
			if (fRefresh)
				_parent.RefreshDownloads();
		}

		internal void Clear()
		{
			// Hiding makes IsCompleted true, and ToXml then saves only the hide flag.
			_fHide = true;

			_parent.OnClear(this);
		}

		/// <summary>
		/// Deletes every file tied to the download, including the final file and hash file, and
		/// resets the hidden and completed state before removing the entry.
		/// </summary>
		internal void Remove()
		{
			Stop();
			
			DeleteLocalFile();
			DeleteHashFile();
			DeleteTempFile();
			DeleteTempHashFile();
			DeleteBlockInventoryFile();

			_fHide = false;
			_dateCompleted = DateTime.MinValue;

			_parent.OnRemove(this);
		}

		public void Pause()
		{
			// Pausing sets the flag first, so Status reads "Paused" by the time the parent is
			// notified after Stop.
			if (IsPaused || IsCompleted)
				return;

			_fPaused = true;

			Stop();
			_parent.OnStatusChanged(this);
			_parent.RefreshDownloads();
		}

		public void Unpause()
		{
			if (!IsPaused || IsCompleted)
				return;

			_fPaused = false;

			// NB: We purposefully do not restart the download at this point. The reason is to
			// keep from overloading the advertisers of the hashtree. They will advertise this
			// file when in fact it is only available for trading, and they will become very
			// inundated with requests for them, when they should not be cutting into the trading
			// of this hashtree elsewhere. When, in the future, their upload backlog is clear and
			// they have some bandwidth to spare, then the swarm protocol should request a new
			// download so that the file gets completed and only then are they burdened with
			// sharing more bandwith on this file.

			_parent.OnStatusChanged(this);
			_parent.RefreshDownloads();
		}

		/// <summary>
		/// Discards all progress and files and resets the inventories from the current _cbLength,
		/// so callers set the new length before calling. It does not call Resume.
		/// </summary>
		public void Restart()
		{
			// it is called when the hash+length don't match
			lock (this)
			{
				DeleteLocalFile();
				DeleteHashFile(); // needed in case hash has changed
			
				DeleteTempFile();
				DeleteTempHashFile();
				DeleteBlockInventoryFile();

				_fHide = false;
				_fDownloading = false;

				_rgRareBlocks.Clear();
				_biDownloaded = new BlockInventory(_cbLength, false);
				_biVerified = new BlockInventory(_cbLength, false);
				_nDownloadedBlocks = 0;
				_nVerifiedBlocks = 0;

				_cbDownloaded = 0;
				_dateStarted = DateTime.MinValue;
				_dateCompleted = DateTime.MinValue;
			}

			_parent.OnStatusChanged(this);
			_parent.RefreshDownloads();
		}

		/// <summary>
		/// Opens the local file through the shell; ErrorDialog lets the system show its own error,
		/// and any exception is swallowed.
		/// </summary>
		public void Activate()
		{
			try
			{
				// shell execute the file
				ProcessStartInfo psi = new ProcessStartInfo(this.LocalPath);
				psi.UseShellExecute = true;
				psi.ErrorDialog = true;

				Process.Start(psi);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds the rare list when more than one peer is connected; otherwise the list is left
		/// as it was. A block is rare when its holders divided by peers is at most 0.1: with 20
		/// peers, up to 2 holders.
		/// </summary>
		private void CalculateRareBlocks()
		{
			lock (this)
			{
				if (_mapPeers.Count > 1)
				{
					_rgRareBlocks.Clear();
					for (long i = 0; i < _nTotalBlocks; i++)
					{
						if (IsBlockDownloadable(null, i))
						{
							int cDownloadable = 0;
							ArrayList rgPeers = new ArrayList(_mapPeers.Values);
							foreach (IPeer peer in rgPeers)
							{
								if (peer.BlockInventory != null && peer.BlockInventory[i])
									++cDownloadable;
							}
				
							double dDownloadable = (double)cDownloadable / (double)_mapPeers.Count;
							if (dDownloadable <= RARITY_THRESHOLD)
                            {
                                _rgRareBlocks.Add(i);
                            }
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces any earlier peer with the same host ID. Rarity is recalculated outside the
		/// lock, which CalculateRareBlocks takes again itself.
		/// </summary>
		private void AddPeer(IPeer peer)
		{
			lock (this)
			{
				if (!_fDownloading)
				{
					Trace.WriteLine("UserDownload.AddPeer: " + peer.HostID + ", not downloading, ignoring requests to AddPeer");
					return;
				}

				_mapPeers[peer.HostID] = peer;
			
				Trace.WriteLine("AddPeer: " + peer.HostID);
			}

			CalculateRareBlocks();
		}

		/// <summary>
		/// Removes only the map entry and does not close the peer, so callers close it first. It
		/// then asks for one more peer.
		/// </summary>
		private void RemovePeer(IPeer peer)
		{
			lock (this)
			{
				if (!_fDownloading)
					return;

				_mapPeers.Remove(peer.HostID);

				Trace.WriteLine("RemovePeer: " + peer.HostID);
			}


			CalculateRareBlocks();

			// find more peers
			ContactMorePeers(1);
		}
			
		/// <summary>
		/// Gives a peer its next request. If the chosen resource is "file" and no block is left for
		/// it, the peer is closed and dropped.
		/// </summary>
		private void RequestMore(IPeer peer)
		{
			Trace.WriteLine("RequestMore: " + peer.HostID);

			string resource = ChooseDownloadResource();
			
			Range range = null;
			if (resource == "file")
			{
				range = ChooseDownloadRange(peer);
				if (range == null)
				{
					// nothing left to download from them
					Trace.WriteLine("RequestMore: nothing left to download from " + peer.HostID + ", closing");
					peer.Close();
					
					RemovePeer(peer);
					return;
				}
			}

			peer.RequestDownload(resource, range);
		}

		/// <summary>
		/// Handles the status of a peer's reply before any body is read. It returns true only when
		/// the reply was accepted and either streaming started or a new request was made.
		/// </summary>
		public bool HandleDownloadResponse(Host hostSource, HttpConnection con, Stream stream, string strStatus, Hash rootHash, long cbLength, BlockInventory blockInventory, string strResource, Range range)
		{
			bool fCollision = false;
			IPeer peer;

			lock (this)
			{
				if (!_fDownloading)
					return false;

				Trace.WriteLine("HandleDownloadResponse: " + hostSource + " (" + hostSource.ID + "), " + strStatus + ", " + (rootHash == null ? "<null hash>" : rootHash.ToString()) + ", " + cbLength + ", " + strResource + ", " + (range == null ? "<null range> " : range.ToString()));

				// find peer that requested that
				peer = (IPeer)_mapPeers[hostSource.ID];

				// if no peer, someone called HandleDownloadResponse without looking first
				if (peer == null)
				{
					Trace.WriteLine("HandleDownloadResponse: not waiting for a response from " + hostSource.ID + ", ignoring");
					return false;
				}

				// associate the connection with the peer
				if (peer.HttpConnection == null)
					peer.BindToConnection(hostSource, con);

				// if response contains hash and we don't have one, take it
				if (rootHash != null)
				{
					if (RootHash == null)
					{
						_rootHash = rootHash;
						Parent.OnReceivedRootHash(this);
					}
					else if (!rootHash.Equals(RootHash))
					{
						Trace.WriteLine("HandleDownloadResponse: peer responded with root hash " + rootHash + " (expected " + RootHash + "), ditching");
					
						// the peer's file differs - ditch the peer
						// but don't remove it from the tracker server, someone else may have this file!
						peer.Close();
						RemovePeer(peer);
						return false;
					}
				}
			}

			// if length doesn't match, ignore this peer and move on to next
			if (cbLength != -1 && cbLength != Length)
			{
				Trace.WriteLine("HandleDownloadResponse: peer claims file is length " + cbLength + ", expected " + Length);
				
				if (!IsGloballyTracked)
				{
					_cbLength = cbLength;
					Restart();
				}
				else
				{
					peer.Close();
					RemovePeer(peer);
				}

				return false;
			}

			// happens if the block was downloaded and verified in the mean time
			if (strStatus == "block-missing")
			{
				fCollision = true;
				if (Length == 0)
				{
					// the file is zero length, so we're done
					Trace.WriteLine("HandleDownloadResponse: zero length file, so we're done");
					Complete();
					return true;
				}
			}

			// cannot do anything without a body
			else
			{
				if (stream == null)
				{
					Trace.WriteLine("HandleDownloadResponse: response has no body");
					
					// the file is zero length, so we're done
					if (Length == 0)
					{
						Trace.WriteLine("HandleDownloadResponse: zero length file, so we're done");
						Complete();
						return true;
					}

					// A reply with no body ends this peer. When no peers remain, a tracker-based
					// download asks for 40 more, and a non-tracked one is cancelled.
					peer.Close();
					RemovePeer(peer);
					if (_mapPeers.Count == 0)
					{
						if (IsGloballyTracked)
							ContactMorePeers(40);
						else
							Cancel(true);
					}				
					return false;
				}

				// if no range was given, make it the entire file
				{
					// A "file" reply without a range covers the whole file, 0..Length-1.
					if (strResource == "file")
					{
						if (range == null)
						{
							range = new Range(0, Length - 1);
							Trace.WriteLine("HandleDownloadResponse: no range given, using full range " + range);
						}
					}
					else if (strResource == "hash-tree")
					{
						// request for hashtree
						// if someone is downloading it, don't fire off a request for the entire thing
						if (HasHashFile || IsHashTreeDownloadingByAnyoneBut(peer))
						{
							fCollision = true;
						}
						// A hash-tree reply must cover the whole tree, 0..HashFileSize(Length)-1.
						// If we already have a tree or someone else is fetching one, the body is
						// skipped as a collision.
						Range rangeTree = new Range(0, HashTree.HashFileSize(Length) - 1);
						if (range == null)
							range = rangeTree;
						if (!range.Equals(rangeTree))
						{
							Trace.WriteLine("HandleDownloadResponse: peer returned a hash file of range " + range + ", expected " + rangeTree);
							peer.Close();
							RemovePeer(peer);
							return false;
						}
					}
					else if (strResource == "peers")
					{
						// limit size - possible out of memory vulnerability
						if (range == null || range.Length > (100 << 10))
						{
							peer.Close();
							RemovePeer(peer);
						}
					}
					else
					{
						// unknown or do not process
						Trace.WriteLine("unknown download resource: " + strResource);

						peer.Close();
						RemovePeer(peer);
						return false;
					}
				}
			}

			try
			{
				// A reply without an inventory is taken to mean the peer has every block.
				if (blockInventory == null)
				{
					blockInventory = new BlockInventory(Length, true);
				}

				// update inventory in peer
				peer.BlockInventory = blockInventory;

				// read remaining
				if (!fCollision)
				{
					peer.StartDownloading(stream, strResource, range);
				}
				// did it immediately
				else
				{
					Trace.WriteLine("UserDownload.BeginDownload: " + peer.HostID + ", immediate collision, starting a new request");

					// move on to next request
					RequestMore(peer);
				}

				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);

				peer.Close();
				RemovePeer(peer);
				return false;
			}
			
		}

		/// <summary>
		/// Handles a failed peer. For a partial "file" download, bytes written into its last
		/// unfinished block are subtracted, then the peer is dropped and a replacement is sought,
		/// or the download stops.
		/// </summary>
		internal void OnPeerError(IPeer peer)
		{
			int cPeers = 0;

			lock (this)
			{
				Trace.WriteLine("OnPeerError: " + peer.HostID);
				
				// cause block to move to next peer
				try
				{
					if (peer.Resource == "file" && peer.IsDownloading)
					{
						if (peer.Range != null && peer.Position > 0)
						{
							// With block size 100, range start 0 and position 150: the last byte
							// is 149, in block 1 (100..199). Since 149 < 199, the 50 bytes of
							// 100..149 are subtracted because that block was never marked.
							long nLast = peer.Range.Start + peer.Position - 1;
							long nLastBlock = BlockForPosition(nLast);
							Range rangeLastBlock = RangeForBlock(nLastBlock);
							if (nLast < rangeLastBlock.End)
							{
								rangeLastBlock = new Range(rangeLastBlock.Start, nLast);
								_cbDownloaded -= rangeLastBlock.Length;
							}
						}
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine("OnPeerError: " + e);
				}
				
				peer.Close();
				RemovePeer(peer);

				cPeers = _mapPeers.Count;
			}
			
			if (cPeers > 0)
				ContactMorePeers(1);
			else
			{
				if (IsGloballyTracked)
					ContactMorePeers(40);
				else
				{
					Stop();
					_parent.OnStatusChanged(this);

					// get rid of the download if the peer closed the connection, but its host's off line (this
					// may not happen until we next refresh though if they haven't notified their app of this)
					Host host = _parent.ConnectionManager.GetHost(peer.HostID);

					if (host == null || !host.IsOnlineIn(Group))
					{
						Trace.WriteLine("OnPeerError: " + peer.HostID + " host off-line, refreshing downloads");
						_parent.RefreshDownloads();
					}
					else
					{
						Trace.WriteLine("OnPeerError: " + peer.HostID + " host online, letting maintenance timer refresh downloads");
					}
				}

				return;
			}
		}

		/*** INCOMING DATA *********************************************************/

		internal void OnPeerReadBytes(IPeer peer, byte[] rgbRead, int cbRead)
		{
			bool fComplete = false;
			bool fCollision = false;

			lock (this)
			{
				try
				{
					fCollision = false;

					// this if is needed because the last read will be passed on with a 0 cbRead so that
					// we know we're done, but we don't want to go through this block twice
					if (cbRead != 0)
					{
						// count bytes for this peer
						if (!_mapPeerByteCounters.ContainsKey(peer))
							_mapPeerByteCounters[peer] = 0;
						_mapPeerByteCounters[peer] = (int)_mapPeerByteCounters[peer] + cbRead;

						if (peer.Resource == "file")
						{
							// this is the block we just got (within the download file)
							// file temp seek is the beginning of the received range plus where we are now
							long nTempFileStart = peer.Range.Start + peer.Position;
							long nTempFileEnd = nTempFileStart + cbRead;
							_streamTempFile.Seek(nTempFileStart, SeekOrigin.Begin);
							_streamTempFile.Write(rgbRead, 0, cbRead);
							
							_cbDownloaded += cbRead;
							
							// Report transmission
							BandwidthMeter meter = _meter;
							if (meter != null)
							{
								if (!meter.IsStarted)
									meter.Start();
								meter.StartMeasurement(cbRead);
								meter.FinishMeasurement();
							}

							// verify each hash block
							if (HasHashFile)
							{
								// Only hash blocks whose end lies within what has been written so
								// far are checked, because the end bound is exclusive. A bad hash
								// block backs out the chunk's bytes, reports that hash block to
								// the peer and drops the peer.
								long nHashBlockStart = HashBlockForPosition(nTempFileStart);
								long nHashBlockEnd = HashBlockForPosition(nTempFileEnd);
								for (long i = nHashBlockStart; i < nHashBlockEnd; i++)
								{
									if (!_hashTree.VerifyBlock(_streamTempFile, _streamHashFile, i))
									{
										Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", received invalid hash block!");
										
										try
										{
											// back out the bytes downloaded via the range we received
											long nFileBlock = BlockForPosition(nTempFileStart);
											Range range = RangeForBlock(nFileBlock);
											range = new Range(range.Start, nTempFileEnd - 1);
											_cbDownloaded -= range.Length;
										}
										catch (Exception e2)
										{
											Trace.WriteLine("OnPeerReadBytes: " + e2);
										}

										// notify peer
										peer.SendInvalidBlockNotice(i);

										// move on to next peer
										RemovePeer(peer);
										return;
									}
								}
							}

							// record download
							bool fHadBlocks = false;

							// A block is marked only when a chunk reaches its end. With block size
							// 100: a chunk over 0..49 marks nothing (end block 0), and the next
							// over 50..99 marks block 0 (end block 1).
							long nTempFileBlockStart = BlockForPosition(nTempFileStart);
							long nTempFileBlockEnd = BlockForPosition(nTempFileEnd);
							for (long i = nTempFileBlockStart; i < nTempFileBlockEnd; i++)
							{
								// A block that was already downloaded means another peer delivered
								// it; its bytes are taken back off the count, and it loses
								// verified status until checked again below.
								if (_biDownloaded[i])
								{
									fHadBlocks = true;
									_cbDownloaded -= SizeForBlock(i);

									if (_biVerified[i])
									{
										// fool it into reconsidering the block if we can't prove it's good
										_biVerified[i] = false;
										--_nVerifiedBlocks;
									}
								}
								else
								{
									_biDownloaded[i] = true;
									++_nDownloadedBlocks;
								}

								// verify block
								if (HasHashFile)
								{
									if (VerifyBlock(i))
									{
										_biVerified[i] = true;
										++_nVerifiedBlocks;
									}
									else
									{
										// release the block for others to complete
										// we don't release exactly what we got so that other peers will download the entire
										// block in one go. by omitting our 'invalid' data, we would have slightly different
										// verification problems for those outlying peers

										// remove block from inventory
										_biDownloaded[i] = false;
										--_nDownloadedBlocks;
										_cbDownloaded -= SizeForBlock(i);

										// notify peer
										Range rangeFull = RangeForBlock(i);
										peer.SendInvalidBlockNotice(HashBlockForPosition(rangeFull.Start));

										// move on to next peer
										RemovePeer(peer);
										return;
									}
								}
							}

							_biDownloaded.WriteToFile(BlockInventoryFilePath);

							// whoops, we got what they did, stop wasting time
							if (fHadBlocks || IsBlockDownloading(nTempFileBlockEnd + 1))
							{
								Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", collision (" + fHadBlocks + ") done with response");
								fCollision = true;
							}
						}
						
						else if (peer.Resource == "hash-tree")
						{
							_streamTempHashFile.Seek(peer.Range.Start + peer.Position, SeekOrigin.Begin);
							_streamTempHashFile.Write(rgbRead, 0, cbRead);
						}

						else if (peer.Resource == "peers")
						{
							if (peer.PeerInfos == null)
								peer.PeerInfos = new MemoryStream();
							peer.PeerInfos.Write(rgbRead, 0, cbRead);
							// processed when resource dl is complete
						}

						// broadcast event
						if (!_fReceivedBytes)
						{
							_fReceivedBytes = true;
							_parent.OnStatusChanged(this);
						}

						// if current percent is different from last, broadcast
						int nPercent = PercentDone;
						// Progress events fire when the whole percentage changes or after 3333333
						// ticks, about a third of a second.
						if (nPercent != _nPercentLast || DateTime.Now.Subtract(_dateLastUpdate).Ticks > 3333333)
						{
							_dateLastUpdate = DateTime.Now;
							_nPercentLast = nPercent;
							_parent.FireDownloadBytes(this);
						}
					}
					else
					{
						if (_fDownloading)
						{
							if (peer.Resource == "hash-tree")
							{
								Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", finished downloading hash tree");
							
								_streamTempHashFile.Close();

								if (_streamHashFile != null)
								{
									Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", apparently we have the hash file open already!");
									try { _streamHashFile.Close(); }
									catch {}
									_streamHashFile = null;
								}
							
								// stop the download if they got it wrong
								HashTree hashTmp = new HashTree();
								bool fVerified = hashTmp.LoadVerified(TempHashFilePath);
								if (fVerified && _rootHash == null)
								{
									_rootHash = hashTmp.RootHash;
									Parent.OnReceivedRootHash(this);
								}

								if (!fVerified || !hashTmp.RootHash.Equals(_rootHash))
								{
									Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", hash file invalid!");
									DeleteTempHashFile();
									_streamTempHashFile = new FileStream(TempHashFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);

									peer.SendInvalidHashTreeNotice();
									RemovePeer(peer);
								}
								else
								{
									Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", hash file verified, moving");

									// The verified tree replaces any stored file with the same
									// name. If the move fails, a fresh temp hash file is made so
									// the tree can be fetched again.
									Directory.CreateDirectory(Parent.UserSettings.HostSettings.HashFilePath);
									try
									{
										if (File.Exists( HashFilePath ))
										{
											Trace.WriteLine("OnPeerReadBytes: hash file found, deleting");
											File.Delete(HashFilePath);
											Trace.WriteLine("OnPeerReadBytes: successfully deleted hash file");
										}
									}
									catch
									{
									}
							
									try
									{
										// move temporary hash file to hash directory
										File.Move(TempHashFilePath, HashFilePath);
										// open the hash file
										_streamHashFile = new FileStream(HashFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
										_hashTree = hashTmp;
									
										Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", moved temporary hash file to hash files directory");
									}
									catch (Exception e)
									{
										Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", failed moving hash file: " + e);
										DeleteTempHashFile();
										_streamTempHashFile = new FileStream(TempHashFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
									}

									// see how many downloaded blocks are actually good...
									VerifyDownloadedBlocks();
								}
							}
							else if (peer.Resource == "peers")
							{
								try
								{
									MemoryStream stream = peer.PeerInfos;
									peer.PeerInfos = null;

									// rewind
									stream.Position = 0;

									// The whole buffered body is decoded as UTF-8 XML, and every
									// parsed peer is queued and contacted right away.
									string strXml = System.Text.Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
									XmlDocument doc = new XmlDocument();
									doc.XmlResolver = null;
									doc.LoadXml(strXml);
							
									Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", finished downloading PeerInfo " + XmlUtils.Dump(doc));

									lock (this)
									{
										XmlElement eltPeers = doc.DocumentElement;
										ICollection rgPeers = TrackerClient.PeerInfo.ParsePeerInfos(ConnectionManager, eltPeers);
										if (rgPeers != null && rgPeers.Count > 0)
										{
											_rgNewPeers.AddRange(rgPeers);
											ContactAvailablePeers(rgPeers.Count);
										}
									}
								}
								catch (Exception e)
								{
									Trace.WriteLine("DownloadResourcePeers: " + e);
								}
							}
						}

						Trace.WriteLine("OnPeerReadBytes: " + peer.HostID + ", finished receiving data, done with response");

						// done with this peer
						fCollision = true;
					}

					// continue looping
					if (fCollision && _fDownloading)
					{
						// When every block arrived with none verified and no hash file open, a
						// tree is computed from the temp file itself and saved to the hash
						// directory; the download completes only if its root matches the expected
						// root hash.
						if (_nDownloadedBlocks == _nTotalBlocks && _nVerifiedBlocks == 0 && _streamHashFile == null)
						{
							// hash temp file
							_streamTempFile.Close();
							HashTree hashTmp = new HashTree();
							hashTmp.Calculate(TempFilePath, TempFilePath + ".hashx");
							try
							{
								Directory.CreateDirectory(Parent.UserSettings.HostSettings.HashFilePath);
								File.Move(TempFilePath + ".hashx", HashFilePath);
								File.Delete(TempFilePath + ".hashx");
							}
							catch (Exception)
							{
							}

							if (hashTmp.RootHash.Equals(RootHash))
							{
								_nVerifiedBlocks = _nTotalBlocks;
								fComplete = true;
							}
						}

						if (!fComplete)
						{
							// Otherwise the download is complete when every block is verified
							// against a tree, or every block has arrived when no root hash is
							// known; if not, the peer gets its next request.
							if ((HasHashFile && _nVerifiedBlocks == _nTotalBlocks) || (RootHash == null && _nDownloadedBlocks == _nTotalBlocks))
							{
								fComplete = true;
							}
							else
							{
								Trace.WriteLine("OnPeerReadBytes: requesting more");
								
								RequestMore(peer);
							}
						}
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine("UserDownload.OnReadBytes: " + e);

					peer.Close();
					RemovePeer(peer);
				}
			}

			// Complete runs after the lock is released.
			if (fComplete)
				Complete();
		}

		/*** PROPERTIES ************************************************************/

		public long Length { get { return _cbLength; } }

		/// <summary>
		/// The running count can exceed Length when blocks are received more than once, so it is
		/// capped here.
		/// </summary>
		public long BytesDownloaded { get { return Math.Min(_cbDownloaded, Length); } }

		public BlockInventory DownloadedBlockInventory { get { return _biDownloaded; } }
		public BlockInventory VerifiedBlockInventory { get { return _biVerified; } }

		public DateTime DateRequested { get { return _dateRequested; } }

		public DateTime DateStarted { get { return _dateStarted; } }

		public DateTime DateCompleted { get { return _dateCompleted; } }

		public string DateRequestedString { get { return _dateRequested.ToLocalTime().ToString("MMM d, HH:mm:ss"); } }
		public string DateStartedString { get { if (!IsStarted) return ""; return _dateStarted.ToLocalTime().ToString("MMM d, HH:mm:ss"); } }
		public string DateCompletedString { get { if (!IsCompleted) return ""; return _dateCompleted.ToLocalTime().ToString("MMM d, HH:mm:ss"); } }

		public string TempFileName { get { return Path.GetFileNameWithoutExtension(FileName) + "_" + FileID.ToString() + Path.GetExtension(FileName); } }
		public string TempFilePath { get { return Combine(_parent.TempDir, TempFileName); } }
		public bool TempFileExists { get { return File.Exists(TempFilePath); } }

		public bool BlockInventoryFileExists { get { return File.Exists(BlockInventoryFilePath); } }

		public string TempHashFileName { get { return TempFileName + ".hash"; } }
		public string TempHashFilePath { get { return TempFilePath + ".hash"; } }
		
		/// <summary>
		/// Counts only peers that are bound to a connection and alive.
		/// </summary>
		public int Sources { get { int count = 0; foreach (IPeer peer in new ArrayList(_mapPeers.Values)) { if (peer.HttpConnection != null && peer.IsAlive) ++count; } return count; } }

		/// <summary>
		/// For a completed download the stored tree is loaded the first time this is read, and the
		/// result is cached in _hashTree.
		/// </summary>
		public bool HasHashFile
		{
			get
			{
				if (_hashTree != null)
					return true;
				
				if (IsCompleted && RootHash != null && File.Exists(HashFilePath))
				{
					HashTree ht = new HashTree();
					if (ht.LoadVerified(HashFilePath))
					{
						_hashTree = ht;
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Hidden entries count as completed regardless of the completion date.
		/// </summary>
		public bool IsCompleted { get { return !IsVisible || _dateCompleted != DateTime.MinValue; } }
		public bool IsDownloading { get { return _fDownloading; } }
		/// <summary>
		/// Running, no bytes yet since Resume, and not tracker-based.
		/// </summary>
		public bool IsQueued { get { return IsDownloading && !_fReceivedBytes && !IsGloballyTracked; } }
		public bool IsSearching { get { return IsDownloading && Sources == 0; } }
		public ConnectionTypes ConnectionType
		{
			get
			{
				if (!IsDownloading)
					return 0;

				bool fHTTP = false;
				foreach (IPeer peer in new ArrayList(_mapPeers.Values))
				{
					if (peer.HttpConnection != null)
					{
						// A Normal connection on any peer wins; Web is returned only when no
						// Normal connection exists, and 0 when there is neither.
						switch (peer.HttpConnection.ConnectionType)
						{
							case ConnectionTypes.Normal:
								return ConnectionTypes.Normal;
							case ConnectionTypes.Web:
								fHTTP = true;
								break;
						}
					}
				}

				if (fHTTP)
					return ConnectionTypes.Web;

				return 0;
			}
		}
		public bool IsPending { get { return !IsPaused && !IsDownloading && !IsCompleted; } }
		public bool IsStarted { get { return _dateStarted != DateTime.MinValue; } }
		public bool IsPaused { get { return _fPaused; } }
		public bool IsVisible { get { return !_fHide; } }
		public bool LocalFileExists
		{
			get
			{
				if (!IsCompleted)
					return false;

				if (_fiLocal == null)
					return false;

				_fiLocal.Refresh();
				return _fiLocal.Exists;
			}
		}

		internal ConnectionManager ConnectionManager { get { return _parent.ConnectionManager; } }
		
		public double KBps
		{
			get
			{
				double dBps = 0;
				BandwidthMeter meter = _meter;
				if (meter != null)
				{
					meter.UpdateBps();
					dBps = meter.Bps / 1024.0;
				}
				return dBps;
			}
		}

		public string KBpsString
		{
			get
			{
				if (!IsDownloading)
					return "";
				return KBps.ToString("N", __nfi1) + " KB/s";
			}
		}

		/// <summary>
		/// Rounds the remaining time up in its largest unit. For example, 90 s left gives
		/// TotalMinutes 1.5 and then "2 mins"; more than 5 days returns "Unknown".
		/// </summary>
		public string ETAString
		{
			get
			{
				try
				{
					if (!IsDownloading)
						return string.Empty;

					// without a rate, it can't be calculated
					double dKBps = KBps;
					if (dKBps <= 0)
						return "Unknown";

					long cbLeft = Length - BytesDownloaded;
					double dSecsPerKByte = 1.0 / dKBps;
					double dSecsLeft = cbLeft / 1024.0 * dSecsPerKByte;
					TimeSpan ts = TimeSpan.FromSeconds(dSecsLeft);
					if (ts.TotalDays > 5.0)
						return "Unknown";
					else if (ts.TotalDays > 1)
						return ((int)(ts.TotalDays + 1) + " days");
					else if (ts.TotalHours > 1)
						return ((int)(ts.TotalHours + 1) + " hours");
					else if (ts.TotalMinutes > 1)
						return ((int)(ts.TotalMinutes + 1) + " mins");
					else
						return ((int)(ts.TotalSeconds + 1) + " secs");
				}
				catch
				{
					return string.Empty;
				}
			}
		}

		public int PercentDone
		{
			get
			{
				if (!IsStarted)
					return 0;

				if (IsCompleted)
					return 100;

				if (Length == 0)
					return 0;

				// A download shows 99% until it is marked complete; for example, 999 of 1000 bytes
				// and 1000 of 1000 both show 99.
				int nPercent = (int)(100f * BytesDownloaded / Length);
				if (nPercent == 100)
					nPercent = 99;

				return nPercent;
			}
		}

		public string PercentDoneString { get { if (!IsStarted) return ""; return this.PercentDone + "%"; } }
		public string DownloadedString { get { if (!IsStarted) return ""; return FormatKB(BytesDownloaded); } }
		public string LengthString { get { return FormatKB(Length); } }
		public string SourcesString { get { if (IsCompleted) return ""; return Sources.ToString(); } }

		/// <summary>
		/// Clones of the current culture's number format with 0 and 1 decimal digits (set in the
		/// static constructor), used for the KB counts and KB/s text.
		/// </summary>
		private static NumberFormatInfo __nfi0 = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
		private static NumberFormatInfo __nfi1 = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
		static UserDownload()
		{
			__nfi0.NumberDecimalDigits = 0;
			__nfi1.NumberDecimalDigits = 1;
		}

		private string FormatKB(long cb)
		{
			// Rounds up to whole kilobytes: 1 byte gives 1 KB, 1024 gives 1 KB, 1025 gives 2 KB,
			// and only 0 gives 0 KB.
			string strKilo = ((cb == 0) ? "0" : ((((cb - 1) >> 10) + 1).ToString("N", __nfi0)));
			
			return strKilo + " KB";
		}

		public bool OpenWhenDone
		{
			get
			{
				return _fOpenWhenDone;
			}
			set
			{
				_fOpenWhenDone = value;
			}
		}

		public string Status
		{
			get
			{
				// Completed, paused and disk-full take precedence over the running states. A
				// stopped download that started before shows "Pending", and one that never started
				// shows "Waiting".
				if (IsCompleted)
					return "Complete";
				if (IsPaused)
					return "Paused";
				if (_fDiskFull)
					return "Disk Full";

				if (IsDownloading)
				{
					if (IsQueued)
						return "Queued";

					if (IsSearching)
						return "Searching";

					return "Downloading";
				}

				if (IsStarted)
					return "Pending";
				
				return "Waiting";
			}
		}


		/// <summary>
		/// Looks up the user and group through the connection manager each time it is read; callers
		/// such as MoveTo treat a null user as failure.
		/// </summary>
		private User User { get { return ConnectionManager.GetUser(UserID); } }
		private Group Group { get { return ConnectionManager.GetGroup(GroupID); } }
	}
}
