/*
 * Connects the network layer to local sharing data and to an outer callback. The constructor
 * builds the ConnectionManager and the propagation, search and tracker helpers, and registers
 * itself as the ConnectionManager's callback. Initialize must run next: it opens and migrates the
 * database, creates the transcoder and thumbnail caches, and loads or creates the host settings
 * row, which most lookups need. Incoming stream, file, thumbnail and search requests and
 * responses, plus directory-listing XML messages, are answered here through memberships, uploads
 * and downloads, and most events are then passed on to the outer callback. ShutDown persists
 * settings and tears down the connection manager, the item writer and the database, in that order,
 * under ShutDownLock.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Runtime.CompilerServices;
using Grouper;
using Grouper.WebClientUtils;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Network.OutgoingResponses;
using Grouper.Sharing.Transcoder;

namespace Grouper.Sharing
{
	/// <summary>
	/// Implements IConnectionManagerCallback so that the ConnectionManager created in the
	/// constructor reports network events back to this instance, which handles some itself and
	/// forwards them to _cmc.
	/// </summary>
	public class SharingManager : IConnectionManagerCallback
	{
		/// <summary>
		/// Extends the ConnectionManager settings so one object configures both layers; the
		/// constructor passes the whole object on to the ConnectionManager after copying the fields
		/// below.
		/// </summary>
		public class Settings : ConnectionManager.Settings
		{
			/// <summary>
			/// Copied into _strDownloadsFolder and handed to HostSettings.Initialize as the
			/// downloads location.
			/// </summary>
			public string DownloadsFolder;
			public string WebSiteHostName;
			public string WebSiteURL;
			/// <summary>
			/// Stored in _nDistro and exposed by the Distro property; Initialize takes its own
			/// idDistro argument, and that argument is what reaches HostSettings.
			/// </summary>
			public int Distro;
		}

		/// <summary>
		/// Set in the constructor and set to null by ShutDown, so members that dereference _cm
		/// directly (Host, GetUser) are only usable before shutdown, while the ConnectionManager
		/// property returns null afterwards.
		/// </summary>
		private ConnectionManager _cm;
		/// <summary>
		/// Created in Initialize and used only for non-LAN stream requests, which serve a stream
		/// from this cache rather than the raw file.
		/// </summary>
		private Cache _cacheTranscoder;
		/// <summary>
		/// Created in Initialize; the thumbnail methods below read it without a null check, so they
		/// require Initialize to have run.
		/// </summary>
		private ThumbnailCache _cacheThumbnails;
		/// <summary>
		/// Assigned only when HostSettings.Initialize returns OK, so a null value means the host
		/// never finished initializing.
		/// </summary>
		private HostSettings _hostSettings;
		private GlogPropagator _gp;
		/// <summary>
		/// The outer callback that receives the events this class forwards after doing its own
		/// handling.
		/// </summary>
		private IConnectionManagerCallback _cmc;
		private SearchManager _search;
		private string _strWebSiteHostName, _strWebSiteURL;
		private string _strDownloadsFolder;
		private string _strPathGrouperGlobal;
		private TrackerClient _tc;
		private int _nDistro;

		public string WebSiteHostName { get { return _strWebSiteHostName; } }
		public string WebSiteURL { get { return _strWebSiteURL; } }
		public string PathGrouperGlobal { get { return _strPathGrouperGlobal; } }

		public HostSettings HostSettings { get { return _hostSettings; } }
		public GlogPropagator GlogPropagator { get { return _gp; } }
		public SearchManager SearchManager { get { return _search; } }
		public TrackerClient TrackerClient { get { return _tc; } }
        public int Distro { get { return _nDistro; } }

        /// <summary>
        /// ShutDown sets IsShutDown inside this lock, so code that takes the same lock can check
        /// the flag and avoid working with a connection manager that is being torn down.
        /// </summary>
        public object ShutDownLock = new object();
		public bool IsShutDown = false;

		/// <summary>
		/// Copies the settings, publishes this instance through the static
		/// GURLHelper.SharingManager (the last instance constructed wins), and creates the helpers
		/// with the ConnectionManager last; the database, caches and host settings stay unset until
		/// Initialize is called.
		/// </summary>
		public SharingManager(IConnectionManagerCallback cmc, SharingManager.Settings settings)
		{
			_strDownloadsFolder = settings.DownloadsFolder;
			_strWebSiteHostName = settings.WebSiteHostName;
			_strWebSiteURL = settings.WebSiteURL;
            _nDistro = settings.Distro;

			_cmc = cmc;
			GURLHelper.SharingManager = this;
			_gp = new GlogPropagator(this);
			_search = new SearchManager(this);
			_tc = new TrackerClient(this);
			_cm = new ConnectionManager(this, settings);
		}

		/// <summary>
		/// Persists host settings, then, if the connection manager still exists, stops the
		/// propagator timers and, under ShutDownLock, shuts down the connection manager, the
		/// shared-item writer and the database; a second call only persists again, because _cm is
		/// already null.
		/// </summary>
		public void ShutDown()
		{
			if (_hostSettings != null)
				_hostSettings.Persist(true);

			if (_cm != null)
			{
				// Timers are stopped before the lock is taken; the remaining teardown runs inside
				// it.
				GlogPropagator.StopTimers();

				lock (ShutDownLock)
				{
					IsShutDown = true;

					_cm.Shutdown();
					SharedItem.StopWriter();

					// Clearing _cm makes later ShutDown calls skip this block and makes the
					// ConnectionManager property return null.
					_cm = null;

					DBCon.Shutdown();
				}
			}
		}

		/// <summary>
		/// Resolves the data path, creates both caches, opens and migrates the database, loads the
		/// host row or creates a new one, then runs HostSettings.Initialize; only an OK result
		/// stores the settings and loads user settings, and any exception from that last step shuts
		/// the database down and is rethrown.
		/// </summary>
		public StartHostResCode Initialize(int idDistro, string strPathGrouperGlobal, int nServerPort,
			bool fForceNonRoutable, bool fAllowMultiInstances, bool fEnableWatchdog, bool fForceReportStats, 
			bool fTestStats, bool fDbErrors)
		{
			// A null path falls back to the per-application common data folder.
			if (strPathGrouperGlobal == null)
				_strPathGrouperGlobal = Application.CommonAppDataPath;
			else
				_strPathGrouperGlobal = strPathGrouperGlobal;
			// The parameter is overwritten with the resolved value so that every later use in this
			// method sees the same path.
			strPathGrouperGlobal = _strPathGrouperGlobal;

			//Create the transcoder cache
			string strPathCache = Path.Combine(strPathGrouperGlobal, "Transcoder Cache");
			string strPathCacheIndex = Path.Combine(strPathCache, "cache.xml");
			_cacheTranscoder = new Cache(strPathCache, strPathCacheIndex, null);

			string strPathThumbnails = Path.Combine(strPathGrouperGlobal, "Thumbnails Cache");
			_cacheThumbnails = new ThumbnailCache(strPathThumbnails);
			
			HostSettings set = null;
			// When EnsureDatabase reports false, migration and loading are skipped and a new host
			// row is created below.
			if (DBCon.EnsureDatabase(strPathGrouperGlobal))
			{
				// Any exception during migration or loading is swallowed by the outer catch;
				// because set is assigned only as the last step, such a failure leaves it null and
				// leads to CreateNew.
				try
				{
					//upgrade from uuid ids to a simple number.
                    object oId = DBCon.ExecuteScalar("SELECT TOP 1 ID FROM tblItems");
					// A Guid ID in the first row marks the old GUID-keyed schema and triggers
					// UpgradeTo3Int; any other result, including null from an empty table, skips
					// the upgrade.
					if (oId is Guid)
                        DBCon.UpgradeTo3Int();

					// Exceptions from creating the table are ignored, so startup continues whether
					// or not the call succeeds; the same holds for the FileRootHash table below.
					try
					{
						using (DBCon db = DBCon.GetConnection())
							PublicMembership.CreateTable(db);
					}
					catch (Exception ) {}

					try
					{
						using (DBCon db = DBCon.GetConnection())
							FileRootHash.CreateTable(db);
					}
					catch {}

					// Probes for the strDescription column: if selecting it throws, the catch
					// block treats the schema as older and runs the full column migration.
					try
					{
						using (DBCon db = DBCon.GetConnection())
						{
							using (OleDbDataReader dr = db.ExecReader("SELECT TOP 1 strDescription FROM tblItems"))
							{
							}
						}
					}
					catch
					{
						// Migration sequence: drop the views, add the shared columns to tblItems,
						// copy values in from each subtype table, drop them there, move titles,
						// retype idGroup, and recreate the views.
						using (DBCon db = DBCon.GetConnection())
						{
							// Views are dropped before any table is altered and recreated only
							// once all alterations are done.
							ItemTypeCollection.DropViews(db);

							db.ExecNonQuery("ALTER TABLE tblItems ADD COLUMN strDescription TEXT WITH COMPRESSION");
							db.ExecNonQuery("ALTER TABLE tblItems ADD COLUMN dateCreated DATETIME NOT NULL");
							db.ExecNonQuery("ALTER TABLE tblItems ADD COLUMN dateModified DATETIME NOT NULL");

							// Each subtype table shares IDs with tblItems; its description and
							// both dates are copied into the matching tblItems row before the
							// columns are dropped, so reordering the copy and the drops would lose
							// the values.
							foreach (string strTable in new string[] { "tblGlogModCount", "tblItemFile", "tblItemFolder", "tblItemGlog", "tblItemReference", "tblItemGlogEntry" })
							{
								// tblItemGlogEntry keeps its description in strText, while every
								// other listed table uses strDescription; for example,
								// tblItemFolder copies t2.strDescription.
								string strDescField = strTable == "tblItemGlogEntry" ? "strText" : "strDescription";

								db.ExecNonQuery(
									"UPDATE (tblItems t1 INNER JOIN " + strTable +
										" t2 ON t1.ID = t2.ID) SET t1.strDescription = t2." + strDescField +
										", t1.dateModified = t2.dateModified, t1.dateCreated = t2.dateCreated");
		
								db.ExecNonQuery("ALTER TABLE " + strTable + " DROP COLUMN " + strDescField);
								db.ExecNonQuery("ALTER TABLE " + strTable + " DROP COLUMN dateModified");
								db.ExecNonQuery("ALTER TABLE " + strTable + " DROP COLUMN dateCreated");
							}

							db.ExecNonQuery("ALTER TABLE tblItemFile ADD COLUMN strTitle VARCHAR (255) WITH COMPRESSION");
							db.ExecNonQuery("ALTER TABLE tblItemFile ADD COLUMN strTags TEXT WITH COMPRESSION");
						
							// Titles move from the audio and video tables into the new
							// tblItemFile.strTitle column, again copying before dropping.
							foreach (string strType in new string[] { "tblItemFileAudio", "tblItemFileVideo" })
							{
								db.ExecNonQuery(
									"UPDATE (tblItemFile t1 INNER JOIN " + strType +
									" t2 ON t1.ID = t2.ID) SET t1.strTitle = t2.strTitle");
								db.ExecNonQuery("ALTER TABLE " + strType + " DROP COLUMN strTitle");
							}

							// idGroup is rebuilt as INTEGER through a temporary column: copy into
							// idGroupTmp, drop idGroup, re-add it, copy back, then drop the
							// temporary column.
							db.ExecNonQuery("ALTER TABLE tblItemMembership ADD COLUMN idGroupTmp INTEGER");
							db.ExecNonQuery("UPDATE tblItemMembership SET idGroupTmp=idGroup");
							db.ExecNonQuery("ALTER TABLE tblItemMembership DROP COLUMN idGroup");
							db.ExecNonQuery("ALTER TABLE tblItemMembership ADD COLUMN idGroup INTEGER");
							db.ExecNonQuery("UPDATE tblItemMembership SET idGroup=idGroupTmp");
							db.ExecNonQuery("ALTER TABLE tblItemMembership DROP COLUMN idGroupTmp");

                            ItemTypeCollection.CreateViews(db);
						}

						// After migration the database is shut down and reopened through
						// EnsureDatabase so later connections start from the altered schema.
						DBCon.Shutdown();
						DBCon.EnsureDatabase(strPathGrouperGlobal);
					}

					using (DBCon db = DBCon.GetConnection())
					{
						// The host settings are read from the first tblItems row with nType equal
						// to 2.
						using (OleDbDataReader dr = db.ExecReader(
							"SELECT TOP 1 * FROM tblItems WHERE nType=?",
							2))
						{
							if (dr.Read())
								set = new HostSettings(this, dr);
						}
					}
				}
				catch
				{
				}
			}

			// Reached when the database could not be ensured, when loading failed, or when no such
			// row exists; CreateNew runs outside the try blocks, so its exceptions reach the
			// caller directly.
			if (set == null)
            {
                using (DBCon db = DBCon.GetConnection())
                    set = HostSettings.CreateNew(db, this, "HOST");
            }

			try
			{
				// Receives the idDistro argument, not the Distro value from the constructor
				// settings.
				StartHostResCode code = set.Initialize(idDistro, strPathGrouperGlobal, _strDownloadsFolder,
                    nServerPort, fForceNonRoutable, fAllowMultiInstances, fEnableWatchdog,
                    fForceReportStats, fTestStats, fDbErrors);
				
				// A non-OK code is returned without storing the settings, so the null-checking
				// accessors keep returning null.
				if (code == StartHostResCode.OK)
				{
					_hostSettings = set;
					_hostSettings.LoadUserSettings();
				}

				return code;
			}
			catch
			{
				try
				{
					DBCon.Shutdown();
				}
				catch {}

				throw;
			}
		}
        
		/// <summary>
		/// Dereferences _hostSettings without a check, so it needs a successful Initialize, unlike
		/// GetLocalUserNames, which returns null.
		/// </summary>
		public int GetLocalUserCount()
		{
			return _hostSettings.GetLocalUserCount();
		}
        
		public ICollection GetLocalUserNames()
		{
			if (_hostSettings != null)
				return _hostSettings.GetLocalUserNames();
			return null;
		}

		public UserSettings GetUserSettings(User user)
		{
			if (_hostSettings == null)
				return null;
			return _hostSettings.GetUserSettings(user);
		}

		/// <summary>
		/// Resolves the user through the connection manager, returning null when the manager is
		/// gone, the user is unknown or the host settings are not loaded.
		/// </summary>
		public UserSettings GetUserSettings(UserID idUser)
		{
			if (ConnectionManager == null)
				return null;

			User user = ConnectionManager.GetUser(idUser);
			if (user == null)
				return null;

			if (_hostSettings == null)
				return null;
			return _hostSettings.GetUserSettings(user);
		}
        
        /// <summary>
        /// The thumbnail members delegate to the cache created in Initialize.
        /// </summary>
        public Image GetThumbnail(SharedFile sf, int width, int height, bool fForceLoad)
        {
            return _cacheThumbnails.GetThumbnail(sf, width, height, fForceLoad);
        }

        public bool HasThumbnail(ItemID id)
        {
            return _cacheThumbnails.HasThumbnail(id);
        }

        public Image GetThumbnail(ItemID id)
        {
            return GetThumbnail(id, true);
        }

        public Image GetThumbnail(ItemID id, bool fLoad)
        {
            return _cacheThumbnails.GetThumbnail(id, fLoad);
        }

        /// <summary>
        /// Whatever image the cache returns replaces the argument, and that image is what
        /// ThumbnailAddedEvent subscribers receive.
        /// </summary>
        public void AddThumbnail(ItemID idItem, Image image)
        {
            image = _cacheThumbnails.AddThumbnail(idItem, image);
            FireThumbnailAdded(idItem, image);
        }

		public User GetUser(UserID idUser)
		{
			return _cm.GetUser(idUser);
		}

		/// <summary>
		/// Callers may pass a null group (the file request path does this to search each user's
		/// ungrouped membership); the result is whatever UserSettings.GetMembership returns for it.
		/// </summary>
		public Membership GetMembership(User user, Group group)
		{
			UserSettings us = GetUserSettings(user);
			if (us == null)
				return null;

			return us.GetMembership(group);
		}

		/// <summary>
		/// Reads ConnectionManager without a null check, so it is meant for use while the manager
		/// exists; an unknown user or group yields null.
		/// </summary>
		public Membership GetMembership(UserID idUser, GroupID idGroup)
		{
			User user = ConnectionManager.GetUser(idUser);
			if (user == null)
				return null;

			Group group = ConnectionManager.GetGroup(idGroup);
			if (group == null)
				return null;

			return GetMembership(user, group);
		}

		/// <summary>
		/// Reads _cm directly, so it needs the connection manager to exist (between construction
		/// and ShutDown).
		/// </summary>
		public Host Host { get { return _cm.Host; } }

		public UserDownloads GetDownloads(User user)
		{
			UserSettings us = GetUserSettings(user);
			if (us == null)
				return null;
			return us.Downloads;
		}

		public UserUploads GetUploads(User user)
		{
			UserSettings us = GetUserSettings(user);
			if (us == null)
				return null;
			return us.Uploads;
		}

		/// <summary>
		/// Scans each user of the local host in order and returns the first download whose root
		/// hash matches, or null when none does.
		/// </summary>
		public UserDownload GetDownload(Hash rootHash)
		{
			foreach (User user in Host.Users)
			{
				UserDownloads d = GetDownloads(user);
				if (d != null)
				{
					UserDownload download = d.GetDownload(rootHash);
					if (download != null)
						return download;
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to the local UTC clock once the connection manager is gone.
		/// </summary>
		public DateTime ServerTime
		{
			get
			{
				if (ConnectionManager != null)
					return ConnectionManager.ServerTime;
				else
					return DateTime.UtcNow;
			}
		}

		void IConnectionManagerCallback.OnInvalidHashTreeNotice(Host hostSource, Group group, XmlDocument docRequest)
		{
			Trace.WriteLine("OnInvalidHashTreeNotice: \n" + XmlUtils.Dump(docRequest));
		}

		/// <summary>
		/// Handles a peer's report that a block it received was bad: finds the matching upload by
		/// transfer ID, re-checks that block against the stored hash tree, and regenerates the file
		/// hash if the block or the hash file fails.
		/// </summary>
		void IConnectionManagerCallback.OnInvalidBlockNotice(Host hostSource, Group group, XmlDocument docRequest)
		{
			Trace.WriteLine("OnInvalidBlockNotice: \n" + XmlUtils.Dump(docRequest));

			XmlElement elInvalidBlockNotice = docRequest.DocumentElement;

			Guid guidTransferID = Guid.Empty;
			XmlUtils.Read(elInvalidBlockNotice, "tid", out guidTransferID);
			// A missing or empty transfer ID ends handling, as does a missing block number below.
			if (guidTransferID == Guid.Empty)
				return;

			long cnBlockNumber;
			if (!XmlUtils.Read(elInvalidBlockNotice, "block-number", out cnBlockNumber))
				return;

            UserP2PUpload upload = null;
            // Searches each local user's uploads and stops at the first one holding this transfer
            // ID.
            foreach (UserSettings settings in _hostSettings.Users)
            {
                UserUploads uploads = settings.Uploads;
                upload = uploads.FindP2PUpload(guidTransferID);
                if (upload != null)
                    break;
            }

            if (upload == null)
			{
				Trace.WriteLine("OnInvalidBlockNotice: Transfer " + guidTransferID.ToString() + " not found");
				return;
			}

			if (upload.Item != null)
			{
				SharedFile file = upload.Item;
				// Locking the SharedFile serializes this check and rehash with any other code that
				// locks the same file object.
				lock (file)
				{
					FileRootHash fileRootHash = FileRootHash.Find(new ItemLUID(file.ID.RootID, file.ID.ID));
					// The hash tree file lives in the host's hash directory under the file's root
					// hash with a .hash extension.
					string strPathFileHash = Path.Combine((_hostSettings as IDownloadSettings).HashFilePath, fileRootHash.RootHash.ToString() + ".hash");
					HashTree htree = new HashTree();
					if (htree.LoadVerified(strPathFileHash))
					{
						using (FileStream fsHash = new FileStream(strPathFileHash, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						{
							using (FileStream fs = new FileStream(file.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								// If the block matches the hash tree, the method returns without
								// regenerating; otherwise execution continues to GenerateFileHash.
								if (htree.VerifyBlock(fs, fsHash, cnBlockNumber))
								{
									Trace.WriteLine("OnInvalidBlockNotice: block appears to be valid");
									return;
								}
								else
								{
									Trace.WriteLine("OnInvalidBlockNotice: block is indeed invalid");
								}
							}
						}
					}
					else
					{
						Trace.WriteLine("OnInvalidBlockNotice: hash file doesn't verify");
					}

					// Reached when the block really is bad or the hash file itself fails
					// verification, so the hash data is rebuilt from the file on disk.
					file.GenerateFileHash();
				}
			}
			else
			{
				if (upload.UserDownload != null)
				{
					// downloading other downloads are explicitly declared incompatible 
					// with allowing upload, so there's nothing to be done here. checksums
					// should protect us (hopefully)
					return;
				}
				Trace.WriteLine("OnInvalidBlockNotice: upload has no associated file");
			}
		}

		/// <summary>
		/// Dispatches on the request's root element name; each case ends in break rather than
		/// return, so headers it added stay on resp and _cmc.OnDownloadRequest is still called
		/// afterwards, even for unknown or rejected requests.
		/// </summary>
		void IConnectionManagerCallback.OnDownloadRequest(Host hostSource, Group group, XmlDocument docRequest, Download resp, ConnectionTypes type)
		{
			// this may be a request to download a file. if so, return it

			XmlElement root = docRequest.DocumentElement;
			switch (root.Name)
			{
				// A stream request needs uid, fid and rid; without them no headers are added.
				case "stream":
				{
					UserID userID;
					ItemLID itemLID; Guid streamDescriptor;

					if (!XmlUtils.Read(root, "uid", out userID)
					 || !XmlUtils.Read(root, "fid", out itemLID) 
					 || !XmlUtils.Read(root, "rid", out streamDescriptor))
						break;

					// These headers are added before the membership and file checks, so a request
					// for an unknown member carries them but no status.
					resp.AddHeader("download-type", "stream");
					resp.AddHeader("stream", streamDescriptor.ToString());

					Membership mship = GetMembership(userID, group.ID);

					if (mship == null)
						break;

					SharedFile file = mship.FindFile(itemLID);
					if (file == null || !file.Exists)
					{
                        resp.AddHeader("download-status", "file-not-shared");
						break;
					}

					// LAN streams bypass the stream limit and the transcoder: the local file is
					// opened directly and is not tracked in _mapUpStreams.
					if (type == ConnectionTypes.LAN) // every stream request is accepted
					{
						Stream fs = new FileStream(file.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
						resp.SetBody(fs, true, false, true, _cm.BandwidthManager, TransferType.Stream, true);

						file.IncrementDownloads();
					}
					else // check max-stream bandwidth limit
					{
						// For other connections the current upstream count is compared with the
						// allowed count after adjusting for a stream this host already holds.
						int cur_streams = _cm.BandwidthManager.CurrentUpStreams;
						int max_streams = _cm.BandwidthManager.AllowedUpStreams;

						// _mapUpStreams maps each host to a weak reference to the last stream
						// served to it; the lock serializes concurrent stream requests.
						lock (_mapUpStreams)
						{
							// Keys are copied first because removing entries from a Hashtable
							// while enumerating its Keys throws; entries whose streams were
							// collected are purged.
							ArrayList arrKeys = new ArrayList(_mapUpStreams.Keys);
							foreach (Host host in arrKeys)
							{
								WeakReference wr = (WeakReference) _mapUpStreams[host];
								if (!wr.IsAlive)
									_mapUpStreams.Remove(host);
							}

							// One open stream per host: a previous stream to the same host that is
							// still readable or writable is closed and the count reduced, so a new
							// request replaces it. Example: 3 current, 3 allowed, and this host
							// holds one, giving 2, so the request is accepted.
							WeakReference oldWr = (WeakReference) _mapUpStreams[hostSource];
							if (oldWr != null)
							{
								Stream oldStm = (Stream) oldWr.Target;
								if (oldStm != null)
								{
									if (oldStm.CanRead || oldStm.CanWrite)
									{
										oldStm.Close();
										cur_streams--;
									}
								}
								_mapUpStreams.Remove(hostSource);
							}

							// At or above the limit, only an insufficient-bandwidth status is
							// returned and no body is set.
							if (cur_streams >= max_streams)
							{
								resp.AddHeader("download-status", "insufficient-bandwidth");
							}
							else
							{
								Stream stm = _cacheTranscoder.GetStream(file.ID, file.LocalPath);

								resp.SetBody(stm, true, false, true, _cm.BandwidthManager, TransferType.Stream, type == ConnectionTypes.LAN);

								// A weak reference lets the stream be collected once the transfer
								// drops it; dead entries are cleared on the next request.
								_mapUpStreams[hostSource] = new WeakReference(stm);

								file.IncrementDownloads();
							}
						}
					}

					break;
				}
					
				// A file request is resolved by root hash first and by file ID second, then serves
				// one of three resources: file bytes, the hash tree, or a peer list.
				case "file":
				{
					Trace.WriteLine("OnDownloadRequest: got a file request in group " + (group != null ? group.Name : "no group") + " -- \n" + XmlUtils.Dump(docRequest));

					UserID idUserSource;
					// uid-to names the requesting user the upload is recorded against; userTo is
					// null when this host does not know that user.
					if (!XmlUtils.Read(root, "uid-to", out idUserSource))
						break;

					User userSource = null;
					User userTo = ConnectionManager.GetUser(idUserSource);

					resp.AddHeader("download-type", "file");
					resp.AddHeader("uid-to", idUserSource);
					Guid guidTransferID;
					// The transfer ID is echoed so the requester can match the response; an old
					// client without one gets Guid.Empty.
					if (XmlUtils.Read(root, "tid", out guidTransferID))
						resp.AddHeader("tid", guidTransferID);
					else
					{
						Trace.WriteLine("OnDownloadRequest: no transfer ID in request, looks like an old client");
						guidTransferID = Guid.Empty;
					}

					SharedFile fileTo = null;
					UserDownload dlFrom = null;
					Hash rootHash;
					// Root-hash lookup order: each local user's membership in the request's group,
					// then each user's membership for a null group, then this host's own
					// downloads; the first match sets the source user.
					if (XmlUtils.Read(root, "root-hash", out rootHash))
					{
						Trace.WriteLine("OnDownloadRequest: looking up file by root hash " + rootHash.ToString());
	
						if (group != null)
						{
							foreach (User user in Host.Users)
							{
								Membership mship = GetMembership(user.ID, group.ID);
								if (mship != null)
								{
									fileTo = mship.FindFile(rootHash);
									if (fileTo != null)
									{
										userSource = user;
										break;
									}
								}
							}
						}
						else
						{
							Trace.WriteLine("OnDownloadRequest: no group associated with hash request");
						}

						if (fileTo == null)
						{
							// try the PMS
							foreach (User user in Host.Users)
							{
								Membership mship = GetMembership(user, null);
								fileTo = mship.FindFile(rootHash);
								if (fileTo != null)
								{
									userSource = user;
									break;
								}
							}
						}

						if (fileTo == null)
						{
							// try the downloads
							dlFrom = GetDownload(rootHash);
							// For a file being served from downloads, the source user is the owner
							// of those downloads.
							if (dlFrom != null)
								userSource = dlFrom.Parent.UserSettings.User;
						}
					}

					ItemLID fileID;
					// The file-ID path runs only when the root-hash lookups found nothing; it
					// needs uid, a user on this host, a group, and that user's membership in it,
					// and each missing piece answers file-not-shared.
					if (fileTo == null && dlFrom == null && XmlUtils.Read(root, "fid", out fileID))
					{
						Trace.WriteLine("OnDownloadRequest: looking up file by FileID " + fileID.ToString());

						Membership mship = null;
						UserID idUser;
						if (!XmlUtils.Read(root, "uid", out idUser))
						{
							Trace.WriteLine("OnDownloadRequest: no source user for FileID download");
							resp.AddHeader("download-status", "file-not-shared");
							break;
						}

						userSource = GetUser(idUser);
						if (userSource == null)
						{
							Trace.WriteLine("OnDownloadRequest: source user " + idUser.ToString() + " not found on this host");
							resp.AddHeader("download-status", "file-not-shared");
							break;
						}

						if (group == null)
						{
							Trace.WriteLine("OnDownloadRequest: FileID download requested without group context");
							resp.AddHeader("download-status", "file-not-shared");
							break;
						}

						mship = GetMembership(userSource, group);
						if (mship == null)
						{
							Trace.WriteLine("OnDownloadRequest: source user " + idUser.ToString() + " is not a member of context group " + group.ToString());
							resp.AddHeader("download-status", "file-not-shared");
							break;
						}

						resp.AddHeader("fid", fileID.ToString());

						fileTo = mship.FindFile(fileID);
					}

					if (fileTo == null && dlFrom == null)
					{
						Trace.WriteLine("OnDownloadRequest: requested file not found");
						resp.AddHeader("download-status", "file-not-shared");
						break;
					}

					// get offset
					long cnOffset;
					// Only a positive offset is echoed; otherwise it is 0. It is used only when no
					// explicit range is given.
					if (XmlUtils.Read(root, "offset", out cnOffset) && cnOffset > 0)
						resp.AddHeader("offset", cnOffset.ToString());
					else
						cnOffset = 0;

					// get the download resource type
					string strResource;
					// Without a resource element the request is for the file bytes.
					if (!XmlUtils.Read(root, "resource", out strResource))
						strResource = "file";
					Trace.WriteLine("OnDownloadRequest: request for resource " + strResource);

					// Shared files use the on-disk length and fall back to the stored Length if
					// reading it fails; downloads report their own Length.
					long cbFile = 0;
                    if (fileTo != null)
                    {
                        try
                        {
                            cbFile = fileTo.FileInfo.Length;
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("OnDownloadRequest: error getting file length: " + ex);
                            cbFile = fileTo.Length;
                        }
                    }
                    else
                    {
                        cbFile = dlFrom.Length;
                    }

					Trace.WriteLine("OnDownloadRequest: local file has length " + cbFile);

					Range rangeFile = null;
					long cRangeFileStart;
					long cRangeFileEnd;
					// Both range-start and range-end must be present; if Range rejects them
					// against the file length, the error is traced and the request is treated as
					// having no range.
					if (XmlUtils.Read(root, "range-start", out cRangeFileStart) && XmlUtils.Read(root, "range-end", out cRangeFileEnd))
					{
						try
						{
							rangeFile = new Range(cRangeFileStart, cRangeFileEnd, cbFile);
						}
						catch (Exception ex)
						{
							Trace.WriteLine("OnDownloadRequest: " + ex);
						}
					}

					BlockInventory inventoryClient = null;
					string strClientInventory;
					// The requester's block inventory is parsed against the file length; when it
					// is absent or cannot be parsed, the requester is assumed to have no blocks.
					if (XmlUtils.Read(root, "block-inventory", out strClientInventory))
					{
						try
						{
							inventoryClient = new BlockInventory(cbFile, strClientInventory);
						}
						catch (Exception ex)
						{
							Trace.WriteLine("OnDownloadRequest: " + ex);
							inventoryClient = new BlockInventory(cbFile, false);
						}
					}
					else
					{
						Trace.WriteLine("OnDownloadRequest: no BlockInventory given, assuming the requester has nothing");
						inventoryClient = new BlockInventory(cbFile, false);
					}

					BlockInventory inventory = null;
					// A shared file is offered as complete, while a download offers only the
					// blocks it has verified; this inventory goes back in the block-inventory
					// header.
					if (fileTo != null)
						inventory = new BlockInventory(cbFile, true);
					else 
					{
                        //We are fulfilling a download request from our own downloaded files
                        // both complete and incomplete

                        inventory = dlFrom.VerifiedBlockInventory;
					}

					resp.AddHeader("block-inventory", inventory.ToString());

					// Every exception from here on is reported as file-not-shared; headers added
					// earlier stay on the response.
					try
					{
						Trace.WriteLine("OnDownloadRequest: getting body data");

						Stream streamBody = null;

						UserSettings settingsSource = GetUserSettings(userSource);
						Trace.WriteLine("OnDownloadRequest: got user settings");
						UserUploads uploads = settingsSource.Uploads;
						Trace.WriteLine("OnDownloadRequest: got user uploads");

						ArrayList peers = new ArrayList();
						// Peers are collected only for shared files and only when all or peers was
						// asked for: other uploads of the same file by the source user, skipping
						// ones with no user, capped at 40.
						if (fileTo != null)
						{
							if (strResource == "all" || strResource == "peers")
							{
								Trace.WriteLine("OnDownloadRequest: looking for peers");
								foreach (UserP2PUpload upPeer in uploads.FindP2PUploads(fileTo))
								{
									// don't report connections that have no associated user
									if (upPeer.User != null)
									{
										peers.Add(upPeer.User.Host);
										// no need to return more than 40 peers
										if (peers.Count >= 40)
											break;
									}
								}
							}
						}

						// all is resolved to peers when any exist and to the hash tree otherwise;
						// the range is cleared because both of those branches reject ranges.
						if (strResource == "all")
						{
							if (peers.Count > 0)
							{
								Trace.WriteLine("OnDownloadRequest: request for all and there are peers, returning peers resource");
								strResource = "peers";
								rangeFile = null;
							}
							else
							{
								Trace.WriteLine("OnDownloadRequest: request for all and there are no peers, returning hash tree resource");
								strResource = "hash-tree";
								rangeFile = null;
							}
						}

						// The file resource is served from the shared file, from a download's temp
						// file while it is still downloading, or from its finished local file; the
						// download files are opened with ReadWrite sharing so they can be opened
						// alongside another writer.
						if (strResource == "file")
						{
							Trace.WriteLine("OnDownloadRequest: fetching resource " + strResource);

							// can't use a clever TextReader here because it won't allow us to
							// determine the length of the underling stream
							FileStream fs;
							if (fileTo != null)
							{
								Trace.WriteLine("OnDownloadRequest: opening file...");
								fs = new FileStream(fileTo.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read, 32768, true);
							}
							else 
							{
								if (dlFrom.IsDownloading)
								{
									if (!dlFrom.TempFileExists)
									{
										Trace.WriteLine("OnDownloadRequest: requested file is currently downloading, but has no temporary file");
										resp.AddHeader("download-status", "file-not-shared");
										break;
									}
									fs = new FileStream(dlFrom.TempFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 32768, true);
								}
								else
								{
									if (!dlFrom.LocalFileExists)
									{
										Trace.WriteLine("OnDownloadRequest: requested file is not currently downloading, but has no local file");
										resp.AddHeader("download-status", "file-not-shared");
										break;
									}
									fs = new FileStream(dlFrom.LocalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 32768, true);
								}
							}

							// With no explicit range, the body runs from the offset to the last
							// byte; for example, a 1000-byte file with offset 200 gives 200..999.
							if (rangeFile == null)
								rangeFile = new Range(cnOffset, fs.Length - 1);

							Range rangeWhole = new Range(0, fs.Length - 1);

							// A range outside the file, or one a partial download does not hold,
							// answers block-missing after closing the file.
							if (!rangeWhole.Contains(rangeFile) || (dlFrom != null && !dlFrom.HasRange(rangeFile)))
							{
								fs.Close();

								Trace.WriteLine("OnDownloadRequest: requested block is not available");
								resp.AddHeader("download-status", "block-missing");
								break;
							}

							// The body is limited to rangeFile's bytes of the opened file.
							streamBody = new FileRangeStream(fs, rangeFile);
						}
						else if (strResource == "hash-tree")
						{
							Trace.WriteLine("OnDownloadRequest: fetching resource " + strResource);

							// Hash trees are served whole, so a requested range is refused.
							if (rangeFile != null)
							{
								Trace.WriteLine("OnDownloadRequest: hash file ranges not supported");
								resp.AddHeader("download-status", "file-not-shared");
								break;
							}

							string strPathHashFile;
							if (fileTo != null)
							{
								// For a shared file, a missing root hash is generated on demand; a
								// missing hash file is regenerated, and if the new root hash
								// differs the file has changed and is refused.
								FileRootHash fileRootHash = FileRootHash.Find(fileTo.ID);
								if (fileRootHash == null)
								{
									Trace.WriteLine("OnDownloadRequest: no hash for file, generating");
									fileRootHash = fileTo.GenerateFileHash();
								}

								strPathHashFile = Path.Combine((HostSettings as IDownloadSettings).HashFilePath, fileRootHash.RootHash.ToString() + ".hash");
								if (!File.Exists(strPathHashFile))
								{
									Trace.WriteLine("OnDownloadRequest: hash file does not exist, regenerating " + strPathHashFile);
									Hash rootHashOrig = fileRootHash.RootHash;
									fileRootHash = fileTo.GenerateFileHash();
									if (!fileRootHash.RootHash.Equals(rootHashOrig))
									{
										Trace.WriteLine("OnDownloadRequest: hash of file has changed");
										resp.AddHeader("download-status", "file-not-shared");
										break;
									}
								}
								streamBody = new FileStream(strPathHashFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
							}
							else
							{
								if (!dlFrom.HasHashFile)
								{
									Trace.WriteLine("OnDownloadRequest: requested file is in downloads, but has no hash file");
									resp.AddHeader("download-status", "file-not-shared");
									break;
								}

								strPathHashFile = dlFrom.HashFilePath;
								
								streamBody = new FileStream(strPathHashFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 32768, true);
							}

							// The range now covers the whole hash file, so the range headers
							// describe the hash tree rather than the content file.
							rangeFile = new Range(0, streamBody.Length-1);
						}
						else if (strResource == "peers")
						{
							Trace.WriteLine("OnDownloadRequest: fetching resource " + strResource);

							if (rangeFile != null)
							{
								Trace.WriteLine("OnDownloadRequest: peer list ranges not supported");
								resp.AddHeader("download-status", "file-not-shared");
								break;
							}

							// Builds the peer list as sw with one p per peer: routable peers carry
							// their endpoint, others carry an r child naming a relay host, and
							// relays are listed with endpoints under rs.
							XmlDocument doc = new XmlDocument();
							XmlElement elResp = doc.CreateElement("sw");
							Hashtable rgRelays = new Hashtable();

							foreach (Host hostRelay in peers)
							{
								Host host = null;
								// A non-routable peer is relayed through its online parent, or
								// through this host if it has no online parent and this host is
								// routable; relays that are masters are not put in the rs list.
								if (!hostRelay.IsRoutable)
								{
									host = hostRelay.GetOnlineParent();
									if (host == null)
                                    {
                                        if (Host.IsRoutable)
                                            host = Host;
									}

									if (host != null && !host.IsMaster)
										rgRelays[host.ID] = host;
								}

								// A non-routable peer with no usable relay is left out of the
								// list.
								if (hostRelay.IsRoutable || host != null)
								{
									XmlElement elPeer = doc.CreateElement("p");
									elPeer.SetAttribute("id", hostRelay.ID.ToString());
									if (hostRelay.IsRoutable)
									{
										elPeer.SetAttribute("ep", hostRelay.EndPoint.ToString());
										rgRelays.Remove(hostRelay.ID);
									}
									else
									{
										XmlElement elRelay = doc.CreateElement("r");
										elRelay.SetAttribute("id", host.ID.ToString());
										elPeer.AppendChild(elRelay);
									}

									elResp.AppendChild(elPeer);
								}
							}

							if (rgRelays.Count > 0)
							{		
								XmlElement elRelays = doc.CreateElement("rs");
								foreach (Host host in rgRelays.Values)
								{
									XmlElement elRelay = doc.CreateElement("p");
									elRelay.SetAttribute("id", host.ID.ToString());
									elRelay.SetAttribute("ep", host.EndPoint.ToString());
									elRelays.AppendChild(elRelay);
								}
								elResp.AppendChild(elRelays);
							}

							doc.AppendChild(elResp);
							byte[] rgb = Encoding.UTF8.GetBytes(doc.OuterXml);
							streamBody = new MemoryStream(rgb);
							// The peer list is encoded as UTF-8 and its range spans every byte, 0
							// to Length-1.
							rangeFile = new Range(0, rgb.Length - 1);
						}
						else
						{
							Trace.WriteLine("OnDownloadRequest: unknown download resource requested: " + strResource);
							resp.AddHeader("download-status", "file-not-shared");
							break;
						}

						// The upload is registered with the source user's uploads, and the
						// response body is the upload's stream rather than streamBody itself.
						UserP2PUpload up;
						if (fileTo != null)
						{
							up = uploads.AddP2PUpload(guidTransferID, fileTo, userTo, streamBody, type, inventoryClient, strResource, rangeFile);
						}
						else 
						{
							up = uploads.AddP2PUpload(guidTransferID, dlFrom, userTo, streamBody, type, inventoryClient, strResource, rangeFile);
						}

						if (fileTo != null)
						{
							// The root hash is sent when known, from the file's stored hash or
							// from the download.
							FileRootHash fileRootHash = FileRootHash.Find(new ItemLUID(fileTo.ID.RootID, fileTo.ID.ID));
							if (fileRootHash != null)
							{
								resp.AddHeader("root-hash", fileRootHash.RootHash.ToString());
							}
						}
						else if (dlFrom.RootHash != null)
						{
							resp.AddHeader("root-hash", dlFrom.RootHash.ToString());
						}

						if (rangeFile != null)
						{
							resp.AddHeader("range-start", rangeFile.Start);
							resp.AddHeader("range-end", rangeFile.End);
						}

						resp.AddHeader("resource", strResource);
						// flen is the content file's length even when the body is a hash tree or a
						// peer list.
						resp.AddHeader("flen", cbFile);

						resp.SetBody(up.Stream, true, false, false, _cm.BandwidthManager, TransferType.File, type == ConnectionTypes.LAN);

						Trace.WriteLine("responding successfully to download request");
					}
					catch (Exception ex)
					{
						Trace.WriteLine("failed to open requested file for reading. reason: " + ex);
						resp.AddHeader("download-status", "file-not-shared");
					}

					break;
				}
				
				// A thumbnails request names a user and folder, plus an optional date; files in
				// that folder are sent unless a transfer tagged for the requesting host and this
				// folder is already in progress.
				case "thumbnails":
				{
					UserID idUserSource;
					if (!XmlUtils.Read(root, "uid", out idUserSource))
						break;
						
					ItemLUID idFolder;
					if (!XmlUtils.Read(root, "did", out idFolder))
						break;
						
					DateTime dateMin;
					if (!XmlUtils.Read(root, "date", out dateMin))
						dateMin = DateTime.MinValue;

					Membership mship = GetMembership(idUserSource, group.ID);
					if (mship == null)
						break;
							
					SharedFolder parent = mship.FindFolder(idFolder);
					if (parent == null)
						break;

					// The tag pairs the requesting host's ID with the folder's ID and is the key
					// checked against _setThumbnailTags.
					ItemID id = new ItemID(hostSource.ID, parent.ID.ID);

					if (_setThumbnailTags.Contains(id))
						break;

					resp.AddHeader("did", idFolder.ToString());
					
					SendThumbnails(resp, parent.Children, id, type, dateMin);
					break;
				}
                // thumbnails-list sends thumbnails for the listed item IDs in the user's
                // membership, skipping IDs that are missing or unknown; it uses no tag, so
                // repeated requests are not deduplicated.
                case "thumbnails-list":
                {
                    UserID idUserSource;
                    if (!XmlUtils.Read(root, "uid", out idUserSource))
                        break;

                    Membership mship = GetMembership(idUserSource, group.ID);
                    if (mship == null)
                        break;

                    ArrayList listItems = new ArrayList();
                    XmlNodeList items = root.SelectNodes("item");
                    foreach (XmlElement el in items)
                    {
                        ItemLID idItem;
                        if (!XmlUtils.Read(el, "id", out idItem))
                            continue;

                        SharedItem item = mship.FindItem(idItem);
                        if (item != null)
                            listItems.Add(item);
                    }

                    SendThumbnails(resp, listItems, null, type, DateTime.MinValue);
                    break;
                }   
                // search needs uid and sid; an optional did narrows the search to that folder,
                // otherwise the whole membership is searched.
                case "search":
				{
					UserID idUserSource;
					Guid guidSearchID;
					if (XmlUtils.Read(root, "uid", out idUserSource) && XmlUtils.Read(root, "sid", out guidSearchID))
					{
						Membership mship = GetMembership(idUserSource, group.ID);

						if (mship != null)
						{
                            SharedFolder folderRoot;
                            ItemLID dirID;
                            if (XmlUtils.Read(root, "did", out dirID))
                                folderRoot = mship.FindFolder(dirID);
                            else
							    folderRoot = mship;

							if (folderRoot != null)
							{
								// The first child element is the query; the body is a QueuedStream
								// that BeginSearch fills as results arrive.
								XmlElement elQuery = root.FirstChild as XmlElement;
								if (elQuery != null)
								{
									ISearchQuery query = BaseQuery.Create(elQuery);
									resp.AddHeader("download-type", "search");
									resp.AddHeader("uid", idUserSource);
									resp.AddHeader("sid", guidSearchID);

									QueuedStream stm = new QueuedStream("Search");
                                    resp.SetBody(stm, true, false, true, _cm.BandwidthManager, TransferType.Search, type == ConnectionTypes.LAN);
									folderRoot.BeginSearch(query, stm, guidSearchID);
								}
							}
						}
					}
					break;
				}
				default:
					break;
			}

			_cmc.OnDownloadRequest(hostSource, group, docRequest, resp, type);
		}

		/// <summary>
		/// Requests a folder's thumbnails from a user's host at low priority, skipping the request
		/// when a transfer tagged for that host and folder is already active; the date is written
		/// in sortable s format.
		/// </summary>
		public void DownloadThumbnails(User user, Group group, ItemUID idFolder, DateTime dateMin)
		{
			ItemID idTag = new ItemID(user.Host.ID, idFolder.ID);
			if (_setThumbnailTags.Contains(idTag))
				return;

			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("thumbnails"));
			doc.DocumentElement.SetAttribute("uid", user.ID.ToString());
			doc.DocumentElement.SetAttribute("did", idFolder.ToLUIDString());
			doc.DocumentElement.SetAttribute("date", dateMin.ToString("s"));

			ConnectionManager.StartDownload(user.Host, new Router(group), doc, ConnectionManager.DownloadPriority.Low);
		}

        /// <summary>
        /// Sets a QueuedStream as the response body, marks the tag as active, and hands the writing
        /// to a thread-pool worker that clears the tag when it finishes.
        /// </summary>
        private void SendThumbnails(Download resp, ICollection rgItems, object tag, ConnectionTypes type, DateTime dateMin)
        {
            QueuedStream stm = new QueuedStream("Thumbnails");
            resp.AddHeader("download-type", "thumbnails");
            resp.SetBody(stm, true, false, true, _cm.BandwidthManager, TransferType.Thumbnail, type == ConnectionTypes.LAN);

            if (tag != null)
                _setThumbnailTags.Add(tag);

            ThreadPool.QueueUserWorkItem(new WaitCallback(SendThumbnails), new SendThumbnailsState(stm, rgItems, tag, dateMin));
        }

        /// <summary>
        /// Bundles the worker's inputs, because the WaitCallback passes a single object.
        /// </summary>
        private class SendThumbnailsState
		{
			public readonly QueuedStream Stream;
			public readonly ICollection Items;
			public readonly object Tag;
			public readonly DateTime DateMin;

			public SendThumbnailsState(QueuedStream stream, ICollection items, object tag, DateTime dateMin)
			{
				this.Stream = stream;
				this.Items = items;
				this.Tag = tag;
				this.DateMin = dateMin;
			}
		}

		/// <summary>
		/// Writes a thumbnails element holding each SharedFile in the collection that has a
		/// thumbnail and was modified or shared at or after DateMin; with DateMin at
		/// DateTime.MinValue that is every such file.
		/// </summary>
		private void SendThumbnails(Object state)
		{
			SendThumbnailsState stThumbs = state as SendThumbnailsState;
			if (stThumbs == null)
				return;

			XmlTextWriter writer = new XmlTextWriter(stThumbs.Stream, Encoding.UTF8);
			ThreadPriority priority = Thread.CurrentThread.Priority;

			try
			{
				// Runs at lowest priority, and the finally block restores the previous priority
				// because pool threads are reused.
				Thread.CurrentThread.Priority = ThreadPriority.Lowest;
				writer.WriteStartElement("thumbnails");

				DateTime dateMin = stThumbs.DateMin;

				foreach (SharedItem item in stThumbs.Items)
				{
					SharedFile sf = item as SharedFile;
					if (sf != null)
					{
						if (sf.HasThumbnail)
						{
							if (sf.DateModified >= dateMin || sf.DateShared >= dateMin)
							{
								sf.WriteThumbnail(writer);
							}
						}
					}
				}

				writer.WriteEndElement();
			}
			catch (Exception) {}
			finally
			{
				Thread.CurrentThread.Priority = priority;
				if (stThumbs.Tag != null)
					_setThumbnailTags.Remove(stThumbs.Tag);

				try
				{
					writer.Close();
				}
				catch {}

				stThumbs.Stream.Close();
			}
		}

		/// <summary>
		/// Dispatches on the download-type header; responses without it return false and are not
		/// forwarded, and types not handled here go to _cmc.
		/// </summary>
		bool IConnectionManagerCallback.OnDownloadResponse(Host hostSource, Group group, Grouper.Network.IncomingResponses.Download resp, ConnectionTypes type)
		{
			bool fHandled = false;
			string strType;
			if (resp.GetHeader("download-type", out strType))
			{
				switch (strType)
				{
					// Without a status, the metered body is handed to the connection manager under
					// the stream descriptor from GetFileStream; with one, the stream is failed
					// with that status.
					case "stream":
					{
						Guid guidStreamDescriptor;
						if (!resp.GetHeader("stream", out guidStreamDescriptor))
							break;

						string strStatus;
						if (!resp.GetHeader("download-status", out strStatus))
						{
							Stream stm = MeteredStream.Create(resp.DecryptedBody, _cm.BandwidthManager, TransferType.Stream,
								TransferDirection.Down, type);
							fHandled = _cm.ReplyWithStream(guidStreamDescriptor, stm);

							HostSettings.Stats.IncrDownStreams();
						}
						else
						{
							_cm.FailStream(hostSource, group, guidStreamDescriptor, strStatus);							
						}

						break;
					}
					// A file response must name a destination user that has local settings; it is
					// matched to a download by transfer ID, or by file ID for peers that send no
					// tid.
					case "file":
					{
						Trace.WriteLine("OnDownloadResponse: got download response");

						Guid guidTransfer = Guid.Empty;
						UserID userDestination;

						if (!resp.GetHeader("uid-to", out userDestination))
							break;

						UserSettings us = GetUserSettings(userDestination);
						if (us == null)
							break;

						if (!resp.GetHeader("tid", out guidTransfer))
						{
							// if there is no transfer GUID in the response then the
							// peer is using an old version of the Grouper protocol.
							// we'll attempt to work around the missing GUID by using
							// the file ID, which is guaranteed to be consistent
							ItemLID fileID;
							if (resp.GetHeader("fid", out fileID))
							{
								ItemID idItem = new ItemID(hostSource.ID, fileID);
								UserDownload d = us.Downloads.GetDownload(idItem);
								if (d != null)
									guidTransfer = d.TransferID;
							}

							if (guidTransfer == Guid.Empty)
								break;
						}

						string strStatus;
						// A missing status means okay; okay and block-missing carry body details,
						// while other statuses are passed on with no stream.
						if (!resp.GetHeader("download-status", out strStatus))
							strStatus = "okay";

						if (strStatus == "okay" || strStatus == "block-missing")
						{
							Range rangeBody = null;
							long ofStart, ofEnd;
							if (resp.GetHeader("range-start", out ofStart) && resp.GetHeader("range-end", out ofEnd))
							{
								rangeBody = new Range(ofStart, ofEnd);
							}

							string strResourceType;
							if (!resp.GetHeader("resource", out strResourceType))
								strResourceType = "file";

							Hash rootHash = null;
							string strRootHash;
							if (resp.GetHeader("root-hash", out strRootHash))
							{
								rootHash = Hash.Parse(strRootHash);
							}

							long cbFileLen;
							if (!resp.GetHeader("flen", out cbFileLen))
								cbFileLen = -1;

							long cbOffset;
							// Offset is used only when no range was sent and flen is known, giving
							// offset..flen; for example, offset 200 and flen 1000 give Range(200,
							// 1000).
							if (resp.GetHeader("offset", out cbOffset) && rangeBody == null && cbFileLen != -1)
								rangeBody = new Range(cbOffset, cbFileLen);

							BlockInventory inventorySource = null;
							string strInventory;
							if (resp.GetHeader("block-inventory", out strInventory))
							{
								inventorySource = new BlockInventory(cbFileLen, strInventory);
							}

							Stream stmResp = MeteredStream.Create(resp.DecryptedBody, _cm.BandwidthManager, TransferType.File,
								TransferDirection.Down, type);
							
							fHandled = us.HandleDownloadResponse(hostSource, group, resp.Connection, stmResp, guidTransfer, strStatus, 
								rootHash, cbFileLen, inventorySource, strResourceType, rangeBody);
							// A body the user settings did not take is closed here; the
							// started-download counter is incremented either way.
							if (!fHandled)
								stmResp.Close();

							HostSettings.Stats.IncrDownloadsStarted();
						}
						else
						{
							fHandled = us.HandleDownloadResponse(hostSource, group, resp.Connection, null, guidTransfer, strStatus, 
								null, -1, null, null, null);
						}

						break;
					}
					// Thumbnail responses share _setThumbnailTags with outgoing transfers; a
					// folder already tagged is skipped, and fHandled is never set, so this case
					// returns false.
					case "thumbnails":
					{
						object tag = null;
						ItemLUID idFolderRemote;
						if (resp.GetHeader("did", out idFolderRemote))
						{
							tag = new ItemID(hostSource.ID, idFolderRemote.ID);
							if (_setThumbnailTags.Contains(tag))
								return false;
						}

                        try
                        {
                            if (tag != null)
                                _setThumbnailTags.Add(tag);

						    Stream stmMetered = MeteredStream.Create(resp.DecryptedBody, _cm.BandwidthManager, TransferType.Thumbnail,
							    TransferDirection.Down, type);
						    using (stmMetered)
						    {
					            XmlTextReader reader = new XmlTextReader(stmMetered);
					            // A null resolver stops the reader from fetching any external
					            // resource named in the XML.
					            reader.XmlResolver = null;
                                reader.Read();

						        reader.ReadStartElement("thumbnails");
						        // Each tn element carries fid plus base64 image data; each decoded
						        // image is copied into a Bitmap and added to the cache, which
						        // raises ThumbnailAddedEvent.
						        while (reader.IsStartElement("tn"))
						        {
							        string strItemID = reader.GetAttribute("fid");
							        ItemID id = new ItemID(hostSource.ID, ItemLID.Parse(strItemID));
							        string strData = reader.ReadString();
							        byte[] rgbData = Convert.FromBase64String(strData);
							        MemoryStream stmThumb = new MemoryStream(rgbData);
							        
							        using (stmThumb)
							        {
								        // The stream is disposed after decoding, so the thumbnail is a copy that
								        // does not depend on it.
								        using (Image img = Image.FromStream(stmThumb))
									        AddThumbnail(id, new Bitmap(img));
							        }

							        reader.ReadEndElement();
						        }

						        reader.ReadEndElement();
						    }
                        }
                        catch (Exception) {}
                        finally
                        {
                            if (tag != null)
                                _setThumbnailTags.Remove(tag);
                        }

						break;
					}
					default:
						fHandled = _cmc.OnDownloadResponse(hostSource, group, resp, type);
						break;
				}
			}

			return fHandled;
		}

		/// <summary>
		/// Answers list-dir and list-items by replying from userTo back to userFrom, passes
		/// glog-sync to the propagator, and then forwards every message to _cmc when it is set.
		/// </summary>
		void IConnectionManagerCallback.OnXmlMesasge(User userFrom, User userTo, Group group, XmlDocument doc)
		{
			switch (doc.DocumentElement.Name)
			{
				case "list-dir":
				{
					Membership mship = GetMembership(userTo, group);
					if (mship == null)
						break;

					XmlDocument docAdded = new XmlDocument();
					XmlElement elAdded = docAdded.CreateElement("items-added");
					docAdded.AppendChild(elAdded);

					// Each list element needs did and depth; the item is serialized to the
					// requested depth into a single items-added reply.
					XmlNodeList listElItems = doc.DocumentElement.SelectNodes("list");
					foreach (XmlElement elItem in listElItems)
					{
                        ItemLUID idItem;
						int nDepth;
						if (XmlUtils.Read(elItem, "did", out idItem) && XmlUtils.Read(elItem, "depth", out nDepth))
						{
							SharedItem item = mship.FindItem(idItem) as SharedItem;
							if (item != null)
							{
								XmlElement elItemAdded = item.ToXml(docAdded, nDepth);
								elAdded.AppendChild(elItemAdded);
							}
						}
					}
					
					_cm.SendXml(userTo, userFrom, group, docAdded);

					break;
				}
				case "glog-sync":
				{
					_gp.OnGlogSync(userFrom, userTo, group, doc.DocumentElement);
					break;
				}
				case "list-items":
				{
					Membership mship = GetMembership(userTo, group);
					if (mship == null)
						break;

					XmlDocument docNotify = new XmlDocument();
					docNotify.AppendChild(docNotify.CreateElement("item-list"));
					Guid guidList;
					// The lid is echoed so the requester can match the reply to its request.
					if (XmlUtils.Read(doc.DocumentElement, "lid", out guidList))
						docNotify.DocumentElement.SetAttribute("lid", guidList.ToString());

					XmlElement elItems = docNotify.DocumentElement;

					XmlNodeList nodes = doc.DocumentElement.SelectNodes("list");
					foreach (XmlElement elReq in nodes)
					{
						ItemLUID idReq;
						if (XmlUtils.Read(elReq, "fid", out idReq))
						{
							SharedItem item = mship.FindItem(idReq) as SharedItem;
							if (item != null)
							{
								item.GetRootedXml(docNotify, elItems);
							}
						}
					}

					// docNotify is never null at this point, so the reply is sent even when no
					// item matched.
					if (docNotify != null)
						_cm.SendXml(userTo, userFrom, group, docNotify);

					break;
				}
			}

			if (_cmc != null)
				_cmc.OnXmlMesasge(userFrom, userTo, group, doc);
		}

		void IConnectionManagerCallback.OnStreamFailure(Host hostSource, Group group, string strStatus)
		{
			_cmc.OnStreamFailure(hostSource, group, strStatus);
		}

		/// <summary>
		/// Sends a stream request to the user's host and returns the new descriptor; the matching
		/// stream response is routed by that same descriptor in OnDownloadResponse.
		/// </summary>
		Guid IConnectionManagerCallback.GetFileStream(User user, Group group, ItemLID idFile)
		{
			Host host = user.Host;

			Guid guidStreamDescriptor = Guid.NewGuid();

			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("stream"));
			doc.DocumentElement.SetAttribute("uid", user.ID.ToString());
			doc.DocumentElement.SetAttribute("fid", idFile.ToString());
			doc.DocumentElement.SetAttribute("rid", guidStreamDescriptor.ToString());

			_cm.StartDownload(host, new Router(group), doc, ConnectionManager.DownloadPriority.Normal);

			return guidStreamDescriptor;
		}

		void IConnectionManagerCallback.OnGroupDeleted(Group group)
		{
			if (_cmc != null)
				_cmc.OnGroupDeleted(group);
		}

		void IConnectionManagerCallback.OnGroupConnectionChange(Group group, bool fConnected)
		{
			if (_cmc != null)
				_cmc.OnGroupConnectionChange(group, fConnected);
		}

		/// <summary>
		/// Forwards the event first, then cancels the leaving user's downloads in that group; the
		/// list is copied because canceling may change the live collection, and the download list
		/// is refreshed once if anything was canceled.
		/// </summary>
		void IConnectionManagerCallback.OnUserLeaveGroup(User user, Group group)
		{
			if (_cmc != null)
				_cmc.OnUserLeaveGroup(user, group);

			if (user == null || group == null)
				return;

			UserSettings us = _hostSettings.GetUserSettings(user);
			if (us == null)
				return;

			UserDownloads downloads = us.Downloads;
			if (downloads == null)
				return;

			UserID userId = user.ID;
			GroupID groupId = group.ID;

			bool changed = false;
			ArrayList dllist = new ArrayList(downloads.Downloads);
			foreach (UserDownload d in dllist)
			{
				if (d.UserID == userId && d.GroupID == groupId)
				{
					d.Cancel(false);
					changed = true;
				}
			}

			if (changed)
			{
				downloads.RefreshDownloads();
			}
		}

		void IConnectionManagerCallback.OnUserOnlineStatusChange(User user, Group group, bool fLogin)
		{
			if (_cmc != null)
				_cmc.OnUserOnlineStatusChange(user, group, fLogin);
		}

		/// <summary>
		/// Only another host coming online triggers glog propagation, but any status change
		/// refreshes each local user's downloads before the event is forwarded.
		/// </summary>
		void IConnectionManagerCallback.OnHostOnlineStatusChange(Host host, Group group, bool fOnline)
		{
			if (fOnline && host != Host)
				_gp.OnHostOnline(host, group);

			foreach (UserSettings settings in _hostSettings.Users)
			{
				UserDownloads downloads = settings.Downloads;
				if (downloads != null)
					downloads.RefreshDownloads();
			}

			if (_cmc != null)
				_cmc.OnHostOnlineStatusChange(host, group, fOnline);
		}
		
		public ConnectionManager ConnectionManager { get { return _cm; } }
		/// <summary>
		/// Reads _hostSettings without a check, so it needs a successful Initialize.
		/// </summary>
		public string LastLoginEmail { get { return _hostSettings.LastLoginEmail; } }

		public delegate void OnUpdateFolderHandler(IBrowseFolder folder, bool fSort);
		public delegate void OnItemsRemovedHandler(ICollection rgItemsRemoved);
        public delegate void OnThumbnailAddedHandler(ItemID id, Image image);
		public delegate void PublicNotificationHandler(PublicMembership ms);
		public event OnUpdateFolderHandler UpdateFolderEvent;
		public event OnItemsRemovedHandler ItemsRemovedEvent;
        public event OnThumbnailAddedHandler ThumbnailAddedEvent;
		public event PublicNotificationHandler PublicQuotaExceeded;
		public event PublicNotificationHandler PublicFavoritesSet;

		/// <summary>
		/// Each Fire method raises its event only when handlers are attached; other classes call
		/// them through internal access.
		/// </summary>
		internal void FireUpdateFolder(IBrowseFolder folder, bool fSort)
		{
			if (UpdateFolderEvent != null)
				UpdateFolderEvent(folder, fSort);
		}

		internal void FireItemsRemoved(ICollection rgItemsRemoved)
		{
			if (ItemsRemovedEvent != null)
				ItemsRemovedEvent(rgItemsRemoved);
		}

        internal void FireThumbnailAdded(ItemID id, Image image)
        {
            if (ThumbnailAddedEvent != null)
                ThumbnailAddedEvent(id, image);
        }

		internal void FirePublicQuotaExceeded(PublicMembership ms)
		{
			if (PublicQuotaExceeded != null)
				PublicQuotaExceeded(ms);
		}

		internal void FirePublicFavoritesSet(PublicMembership ms)
		{
			if (PublicFavoritesSet != null)
				PublicFavoritesSet(ms);
		}

		private void cbs_ClosingEvent(CallbackStream stream)
		{
		}

		private void cbs_ReadEvent(CallbackStream stream, int cb)
		{
		}

		public string GetCacheDebugReport()
		{
            return _cacheThumbnails.GetCacheDebugReport();
		}

		/// <summary>
		/// Host to WeakReference of that host's current non-LAN upstream; read and written only
		/// under its own lock.
		/// </summary>
		private Hashtable _mapUpStreams = new Hashtable();

		/// <summary>
		/// Tags of thumbnail transfers in progress, shared by the sending and receiving paths to
		/// suppress duplicates.
		/// </summary>
		private Set _setThumbnailTags = new Set(); // set of ItemIDs


		/// <summary>
		/// Calls to this method, including evaluation of their arguments, are omitted from builds
		/// where DEBUG is not defined.
		/// </summary>
		[Conditional("DEBUG")]
		public static void LogAppEvent(string strEvent)
		{
		}
	}
}
