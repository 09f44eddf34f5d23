using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Collections;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;
using Grouper.MediaLib;
using Grouper.WebClientUtils;
using Grouper.Sharing.Utils;

namespace Grouper.Sharing
{
	// UserIMStatus is built once, from UserIMStatus.cs (the fuller, with flags); this copy stays out.
#if USERIMSTATUS_SECOND_COPY
	public enum UserIMStatus
	{
		Available,
		Typing,
		Busy,
		Away,
		BeRightBack
	}
#endif

	public partial class UserSettings : ContainerItem
	{
		public const string INVALID_PWORD = "";

		//
		//	Public Surface
		//	
        public static string FormatUserIMStatus(UserIMStatus status)
        {
            // Typing counts as Available, and Busy, Away and BeRightBack all collapse to Away. Any
            // other value gives an empty string.
            switch (status)
            {
                case UserIMStatus.Available:
                case UserIMStatus.Typing:
                    return "Available";
                case UserIMStatus.Busy:
                case UserIMStatus.Away:
                case UserIMStatus.BeRightBack:
                    return "Away";
                default:
                    return "";
            }
        }

        public static string FormatUserIMStatusLong(UserIMStatus status)
        {
            switch (status)
            {
                case UserIMStatus.Available:
                case UserIMStatus.Typing:
                    return "is available.";
                case UserIMStatus.Busy:
                case UserIMStatus.Away:
                case UserIMStatus.BeRightBack:
                    return "is away.";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Maps UserSettings rows to the ItemUser table, and fills the idUser column from the
        /// user's ID when writing.
        /// </summary>
        internal static UserSettings.SQLAdapter AdapterInstance = new UserSettings.SQLAdapter(SharedItem.AdapterInstance);
        internal class SQLAdapter : SharedItem.SQLAdapter
        {
            public SQLAdapter(SharedItem.SQLAdapter parent)
                : base(parent)
            {
            }

            protected override void CreateFields()
            {
                this.AddCallbackField("idUser", "INTEGER", false, false, System.Data.OleDb.OleDbType.Integer,
                    new CallbackFieldMapping.SetParameterValueCallback(SetUserParameterValue));
            }

            public override string Name
            {
                get
                {
                    return "ItemUser";
                }
            }

            public override ItemTypes TypeValue
            {
                get
                {
                    return ItemTypes.User;
                }
            }
            
            public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, System.Data.OleDb.OleDbDataReader reader)
            {
                return new UserSettings(parent, mapResultSet, reader);
            }

            private void SetUserParameterValue(System.Data.OleDb.OleDbParameter param, SharedItem item)
            {
                param.Value = ((UserSettings)item).User.ID.Value;
            }
        }
		
		public PopupFlags PopupSettings
		{
			get
			{
				return popupSettings;
			}
			set
			{
				popupSettings = value;
			}
		}

		public bool ShowVideoUploadDialog
		{
			get
			{
				return showVideoUploadDialog;
			}
			set
			{
				showVideoUploadDialog = value;
			}
		}

		public bool ShowGetStarted
		{
			get
			{
				return showGetStarted;
			}
			set
			{
				showGetStarted = value;
			}
		}
        protected bool autoShowTellFriends;

        public bool AutoShowTellFriends
        {
            get { return autoShowTellFriends; }
            set { autoShowTellFriends = value; }
        }

		public bool ShowJalvetraGroupCreation
		{
			get
			{
				return showJalvetraGroupCreation;
			}
			set
			{
				showJalvetraGroupCreation = value;
			}
		}

		public bool ShowItemTooltips
		{
			get
			{
				return showItemTooltips;
			}
			set
			{
				showItemTooltips = value;
			}
		}

		public bool ShowDistributedUploads
		{
			get
			{
				return showDistributedUploads;
			}
			set
			{
				// The event is raised only when the value actually changes.
				if (showDistributedUploads != value)
				{
					showDistributedUploads = value;
					FireUserSettingsChanged();
				}
			}
		}

		/// <summary>
		/// A null value is stored as an empty string, so the matching attribute in ToXml is never
		/// null. The other state strings follow the same rule.
		/// </summary>
		public string UploadsStateString
		{
			get 
			{
				return uploadsStateString;
			}
			set
			{
				if (value == null)
					uploadsStateString = string.Empty;
				else
					uploadsStateString = value;
			}
		}

        public string ActivityHistoryListState
        {
            get
            {
                return activityHistoryListState;
            }
            set
            {
                if (value == null)
                    activityHistoryListState = string.Empty;
                else
                    activityHistoryListState = value;
            }
        }

		public string DownloadsStateString
		{
			get 
			{
				return downloadsStateString;
			}
			set
			{
				if (value == null)
					downloadsStateString = string.Empty;
				else
					downloadsStateString = value;
			}
		}

		public string BrowserStateString
		{
			get 
			{
				return browserStateString;
			}
			set
			{
				if (value == null)
					browserStateString = string.Empty;
				else
					browserStateString = value;
			}
		}

		int _nConcurrentAutostartDownloads = 3;

		public int ConcurrentAutostartDownloads
		{
			get
			{
				return _nConcurrentAutostartDownloads;
			}
			set
			{
				_nConcurrentAutostartDownloads = value;
			}
		}

		public string AutoPlayLocator
		{
			get
			{
				return autoPlayLocator;
			}
			set
			{
				autoPlayLocator = value;
			}
		}

		public Rectangle MainWindowBounds
		{
			get
			{
				return mainWindowBounds;
			}
			set
			{
				mainWindowBounds = value;
			}
		}

		public bool DownloadStructureUpdateQuestionAsked
		{
			get
			{
				return downloadStructureUpdateQuestionAsked;
			}

			set
			{
				downloadStructureUpdateQuestionAsked = value;
			}
		}

		public bool DownloadStructureDeleteOnUpdate
		{
			get
			{
				return downloadStructureDeleteOnUpdate;
			}

			set
			{
				downloadStructureDeleteOnUpdate = value;
			}
		}

		public string PlayerStateString
		{
			get 
			{
				return playerStateString;
			}
			set
			{
				if (value == null)
					playerStateString = string.Empty;
				else
					playerStateString = value;
			}
		}

		public string MembersStateString
		{
			get 
			{
				return membersStateString;
			}
			set
			{
				if (value == null)
					membersStateString = string.Empty;
				else
					membersStateString = value;
			}
		}

		public string GroupsStateString
		{
			get 
			{
				return groupsStateString;
			}
			set
			{
				if (value == null)
					groupsStateString = string.Empty;
				else
					groupsStateString = value;
			}
		}

        public int FreshShareTime
        {
            get
            {
                return freshShareTime;
            }
            set
            {
                freshShareTime = value;
            }
        }

        public bool SearchMyMusic
        {
            get
            {
                return searchMyMusic;
            }
            set
            {
                searchMyMusic = value;
            }
        }

        public Font IMFont
        {
            get
            {
                return imFont;
            }
            set
            {
                imFont = value;
            }
        }

        public Color IMColor
        {
            get
            {
                return imColor;
            }
            set
            {
                imColor = value;
            }
        }

		public string DownloadsPath
		{
			get
			{
				// When no folder is stored, a unique name is derived from the email under the host
				// downloads path and cached. With a null email it is still cached, but null is
				// returned this time.
				if (_strDownloadsFolder == null)
				{
					_strDownloadsFolder = UserDownload.GetUniqueFileName(HostSettings.DownloadsPath, this.Email);
					if (this.Email == null)
						return null;
				}
				else if (Path.IsPathRooted(_strDownloadsFolder))
					return _strDownloadsFolder;

				return Path.Combine(HostSettings.DownloadsPath, _strDownloadsFolder);
			}
		}

		public string DefaultDownloadToFolder
		{
			get
			{
				// A folder that no longer exists is cleared on read, so callers and ToXml never
				// see it.
				if (_strDefaultDownloadToFolder != null && !Directory.Exists(_strDefaultDownloadToFolder))
					_strDefaultDownloadToFolder = null;
				
				return _strDefaultDownloadToFolder;
			}
			set
			{
				_strDefaultDownloadToFolder = value;
			}
		}

        protected string notifySettings = null;
        public string NotifySettings
        {
            get { return notifySettings; }
            set { notifySettings = value; }
        }
        
		public int StartPageIndex
		{
			get { return startPageIndex; }
			set { startPageIndex = value; }
		}

		public bool TimeStampChat
		{
			get { return timeStampChat; }
			set { timeStampChat = value; }
		}

		public bool AskToImportContacts
		{
			get { return askToImportContacts; }
			set { askToImportContacts = value; }
		}

		public bool ShowActivityGraph
		{
			get { return showActivityGraph; }
			set { showActivityGraph = value; }
		}

		public string MyMediaFolders
		{
			get { return myMediaFolders; }
			set { myMediaFolders = value; }
		}

		public string MyGrooviesPath
		{
			get
			{
				// The default under My Documents is cached on first read, and from then on ToXml
				// writes it out.
				if (myGrooviesPath == null)
					myGrooviesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Groovies");
				return myGrooviesPath;
			}
			set { myGrooviesPath = value; }
		}

		public Contacts Contacts
		{
			get
			{
				return _contacts;
			}
		}

		public short MaxGroups
		{
			get
			{
				return _nMaxGroups;
			}
			set
			{
				_nMaxGroups = value;
			}
		}

		public short MaxMembers
		{
			get
			{
				return _nMaxMembers;
			}
			set
			{
				_nMaxMembers = value;
			}
		}

		public void SetEmailAddresses(UsersService.UserEmailsInfo uei)
		{
			// A null or empty list leaves the primary email and the other addresses unchanged.
			if (uei.rgEmails == null || uei.rgEmails.Length == 0)
				return;

			ArrayList otherEmails = new ArrayList();
			int nDefault = uei.nDefault;

			// The entry at nDefault becomes the primary email. If nDefault is out of range, no
			// primary is set and every address goes to the other list.
			for (int i = 0; i < uei.rgEmails.Length; i++)
				if (i == nDefault)
					SetEmail(uei.rgEmails[i].ToLower());
				else
					otherEmails.Add(uei.rgEmails[i].ToLower());

			// The other addresses are replaced, lower-cased and kept sorted, because
			// AddOtherEmailAddress and BelongsToUser use BinarySearch on this list.
			_arEmails.Clear();
			if (otherEmails.Count == 0)
				return;

			_arEmails.AddRange(otherEmails);
			_arEmails.Sort();
		}

		public bool HasLedOpenGroups()
		{
			return GetLedOpenGroups().Count > 0;
		}

		public ICollection GetLedOpenGroups()
		{
			ArrayList arGroups = new ArrayList();

			// A group counts as open while its user count is below _nMaxMembers. With the default
			// of 1, any group that already has a user is full.
			foreach (Group group in _user.LedGroups)
				if (group.Users.Count < _nMaxMembers)
					arGroups.Add(group);
			
			return arGroups;
		}

		public void AddOtherEmailAddress(string strEmailAddress)
		{
			string strLower = strEmailAddress.ToLower();
			if (_arEmails.BinarySearch(strLower) >= 0)
				return;

			// Re-sorting after each add keeps the BinarySearch above valid.
			_arEmails.Add(strLower);
			_arEmails.Sort();
		}

		public void RemoveOtherEmailAddress(string strEmailAddress)
		{
			_arEmails.Remove(strEmailAddress.ToLower());
		}

		public ICollection OtherEmails
		{
			get
			{
				return _arEmails;
			}
		}

		public User User
		{
			get
			{
				return _user;
			}
		}

		public bool FirstRun
		{
			get
			{
				return _fFirstRun;
			}

			set
			{
				_fFirstRun = value;
			}
		}

		public bool FilterItems
		{
			get
			{
                return false;
			}
			set
			{
				_fFilterItems = value;
			}
		}

		public bool TransfersSwitch
		{
			get
			{
				return _fTransfersSwitch;
			}
			set
			{
				_fTransfersSwitch = value;
			}
		}

		public UserUploads Uploads
		{
			get
			{
				return _uploads;
			}
		}

		public UserDownloads Downloads
		{
			get
			{
				return _downloads;
			}
		}

		public MediaTypes MediaTypes
		{
			get
			{
				return _types;
			}
		}

		public override string XmlName
		{
			get
			{
				return "user";
			}
		}

		//
		//	Public Surface
        protected UserSettings(ContainerItem parent, Hashtable mapResultSet, User user) : base(parent, mapResultSet, user.Nickname)
		{
			_user = user;
			_idUser = user.ID;
			_contacts = new Contacts(_user);
		}

		public static UserSettings CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet, User user)
		{
			// Inserts the new row through AddToDatabase and returns the added item as a
			// UserSettings.
			return (UserSettings)new UserSettings(parent, mapResultSet, user).AddToDatabase(con);
		}

		protected override SharedItem.SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		protected override void AddCustomInsertParams(System.Data.OleDb.OleDbParameterCollection parms)
		{
			parms.Add("idUser", System.Data.OleDb.OleDbType.Integer).Value = _idUser.Value;
		}

        public int SharedFilesCount
        {
            get
            {
                return HostSettings.GetTotalSharedItems();
            }
        }

        public int PrivateSharesCount
        {
            // Private shares are the host's total shared items minus the children of the public
            // membership.
            get { return SharedFilesCount - PublicSharesCount; }
        }

        public int PublicSharesCount
        {
            get { return SharingManager.GetMembership(User, (Group)null).Children.Count; }
        }

		public bool Initialize(User user, string strPath)
		{
			_user = user;
			_strPath = strPath;
            _types = new MediaTypes();
			
			// This runs before any XML is read, so the public membership found among Children
			// starts uploading before user.xml is loaded.
			Initialize();
			
			if (Directory.Exists(strPath))
			{
				string strFile = this.SettingsFileName;
				if (File.Exists(strFile))
				{
					//
					//	Load user settings
					//
					try
					{
						//
						//	Instantiating an XmlDocument changes the Floating Point Unit's (FPU) control word and doesn't restore it.  If you call Tan() after instantiating an XmlDocument, then the app will crash.
						//		This is the cause of a crash during initialization that happened mysteriously after loading the My Groovies feature.
						//
						SharingUtils.FixFPU();

						XmlDocument doc = new XmlDocument();
						doc.Load(strFile);
						Initialize(user, doc.DocumentElement);
					}
					catch (Exception)
					{
						try
						{
							File.Delete(strFile);
						}
						catch {}
						// An unreadable user.xml is deleted and the user is treated as first run.
						// Fields keep their initializer defaults.
						_fFirstRun = true;
					}
				}
				else
					_fFirstRun = true;

				//
				//	2.8: if the download folder wasn't explicitly set in user.xml, upgrade to based on email address.
				//
				if (this.Email != null)
					CreateDownloads2();

				string strDownloadsFile = this.DownloadsFileName;
				if (File.Exists(strDownloadsFile))
				{
					//
					//	Load downloads
					//
					try
					{
						//
						//	Instantiating an XmlDocument changes the Floating Point Unit's (FPU) control word and doesn't restore it.  If you call Tan() after instantiating an XmlDocument, then the app will crash.
						//		This is the cause of a crash during initialization that happened mysteriously after loading the My Groovies feature.
						//
						SharingUtils.FixFPU();

						XmlDocument doc = new XmlDocument();
						doc.Load(strDownloadsFile);
						_downloads = UserDownloads.CreateFrom(this, doc.DocumentElement);
					}
					catch (Exception)
					{
						try
						{
							File.Delete(strDownloadsFile);
						}
						catch {}
						// Left null so the fallback after the load creates an empty list.
						_downloads = null;
					}
				}

				string strUploadsFile = this.UploadsFileName;
				if (File.Exists(strUploadsFile))
				{
					//
					//	Load uploads
					//
					try
					{
						//
						//	Instantiating an XmlDocument changes the Floating Point Unit's (FPU) control word and doesn't restore it.  If you call Tan() after instantiating an XmlDocument, then the app will crash.
						//		This is the cause of a crash during initialization that happened mysteriously after loading the My Groovies feature.
						//
						SharingUtils.FixFPU();

						XmlDocument doc = new XmlDocument();
						doc.Load(strUploadsFile);
						_uploads = UserUploads.CreateFrom(this, doc.DocumentElement);
					}
					catch (Exception)
					{
						try
						{
							File.Delete(strUploadsFile);
						}
						catch {}
						_uploads = null;
					}
				}
			}
			else
			{
				//
				//	If the user dir is not present, set our user email and create a new downloads folder with the username, so MoveUserDirectory will automatically
				//	populate user.xml with the appropriate download folder.
				//
				if (this.Email != null)
					CreateDownloads2();

				// The download folder is created before the settings directory itself.
				Directory.CreateDirectory(strPath);
			}

			// Every path through Initialize leaves _downloads and _uploads non-null.
			// HandleDownloadResponse and the GetDownload overloads dereference them without
			// checks.
			if (_downloads == null)
				_downloads = new UserDownloads(this);

			if (_uploads == null)
				_uploads = new UserUploads(this);

			return true;
		}

		private string GetMembershipFileName(Group group)
		{
			// For group ID 42 this gives "group_42.xml" in the settings directory.
			return Path.Combine(this.SettingsDir, "group_" + group.ID.Value.ToString() + ".xml");
		}

		public bool BelongsToUser(string strEmail)
		{
			string strLower = strEmail.ToLower();

			// Throws if Email has not been set yet.
			if (this.Email.ToLower() == strLower)
				return true;

			return _arEmails.BinarySearch(strLower) >= 0;
		}

		//-------------------------------------------
		//
		//	Persisting to/from XML
		//
		//-------------------------------------------

		public void Persist()
		{
			// Locking on this serializes saving with GetMembership, which also locks on this
			// instance.
			lock (this)
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					XmlElement eltUser = this.ToXml(doc);
					doc.AppendChild(eltUser);

					string strFilePath = this.SettingsFileName;

					// The file is first saved to a ".tmp" sibling. Only then is the old ".bak"
					// removed, the current file renamed to ".bak" and the temp file moved into
					// place. A failed save therefore leaves the existing user.xml untouched. Every
					// failure here is swallowed.
					string strTempPath = strFilePath + ".tmp";
					string strBackupPath = strFilePath + ".bak";
					doc.Save(strTempPath);
					File.Delete(strBackupPath);
					if (File.Exists(strFilePath))
						File.Move(strFilePath, strBackupPath);
					File.Move(strTempPath, strFilePath);
				}
				catch (Exception)
				{
				}

				// Downloads are saved between the two guarded blocks, so a failure writing
				// user.xml does not stop the download and upload lists from being written.
				this.Downloads.Persist();
				
				try
				{
					XmlDocument doc = new XmlDocument();
					XmlElement eltUser = this.Uploads.ToXml(doc);
					doc.AppendChild(eltUser);

					string strFilePath = this.UploadsFileName;

					string strTempPath = strFilePath + ".tmp";
					string strBackupPath = strFilePath + ".bak";
					doc.Save(strTempPath);
					File.Delete(strBackupPath);
					if (File.Exists(strFilePath))
						File.Move(strFilePath, strBackupPath);
					File.Move(strTempPath, strFilePath);
				}
				catch (Exception)
				{
				}
			}
		}

		private void Initialize()
		{
			_refChildren = Children;

			// Children are split: the public membership is held on its own, and all others are
			// keyed by their group.
			foreach (Membership ms in Children)
			{
				PublicMembership msPublic = ms as PublicMembership;
				if (msPublic != null)
					_msPublic = msPublic;
				else
					_mapMemberships[ms.Group] = ms;
			}

			if (_msPublic != null)
				_msPublic.StartUploading();
		}

		public void UpdateContacts(Contacts contacts)
		{
			if (_contacts.AddContacts(contacts))
				Persist();
		}
		
		public void RemoveContacts(ICollection contacts)
		{
			if (_contacts.RemoveContacts(contacts))
				Persist();
		}
		
		public Membership GetMembership(Group group)
		{
			//
			//	Only fetch memberships for hosts that we are using to connect to the network
			//
			if (this.User.Host != ConnectionManager.Host)
				return null;

			lock (this)
			{
				// A null group means the public membership. It is created in the database once and
				// then cached in _msPublic.
				if (group == null)
				{
					if (_msPublic != null)
						return _msPublic;
					
					using (DBCon con = DBCon.GetConnection())
					{
						_msPublic = Grouper.Sharing.PublicMembership.CreateNew(con, this, ChildMap);
					}
					
					return _msPublic;
				}

				if (!_user.IsMemberOf(group))
					return null;

				Membership ms = (Membership)_mapMemberships[group];
				if (ms != null)
					return ms;

				using (DBCon con = DBCon.GetConnection())
				{
					ms = Membership.CreateNew(con, this, ChildMap, group);
				}

				// Cached per Group object, so later calls return the same membership instead of
				// inserting another row.
				_mapMemberships[group] = ms;

				return ms;
			}
		}

		public PublicMembership PublicMembership
		{
			get
			{
				return GetMembership(null) as PublicMembership;
			}
		}

		public XmlElement ToXml(XmlDocument doc)
		{
			XmlElement me = doc.CreateElement("user");

			// Written only when set. On a later load the email-based folder is then derived
			// instead.
			if (_strDownloadsFolder != null)
				me.SetAttribute("downloads-path", _strDownloadsFolder);

			// The default download folder is omitted if the directory has gone.
			if (_strDefaultDownloadToFolder != null && Directory.Exists(_strDefaultDownloadToFolder))
				me.SetAttribute("download-to-default", _strDefaultDownloadToFolder);

			me.SetAttribute("transfers-switch", _fTransfersSwitch.ToString());
			me.SetAttribute("filter-items", _fFilterItems.ToString());
			me.SetAttribute("showGetStarted", this.showGetStarted.ToString());
            me.SetAttribute("autoShowTellFriends", autoShowTellFriends.ToString());
			me.SetAttribute("showJalvetraGroupCreation", this.showJalvetraGroupCreation.ToString());
			me.SetAttribute("showVideoUploadDialog", showVideoUploadDialog.ToString());
			me.SetAttribute("concurrentDownloads", _nConcurrentAutostartDownloads.ToString());
			me.SetAttribute("StartPageIndex", startPageIndex.ToString());
			me.SetAttribute("TimeStampChat", timeStampChat.ToString());
			me.SetAttribute("AskToImportContacts", askToImportContacts.ToString());
			me.SetAttribute("showActivityGraph", showActivityGraph.ToString());
			
			if (this.myMediaFolders != null)
				me.SetAttribute("MyMediaFolders", myMediaFolders);
			
			if (this.myGrooviesPath != null)
				me.SetAttribute("myGrooviesPath", myGrooviesPath);
			
			me.SetAttribute("showitemtooltips", showItemTooltips.ToString());
			me.SetAttribute("showdistributeduploads", showDistributedUploads.ToString());
			me.SetAttribute("searchmymusic", searchMyMusic.ToString());
			me.SetAttribute("FreshShareTime", this.freshShareTime.ToString());
			me.SetAttribute("imColor", XmlUtils.ColorToString(this.imColor));
            if (imFont != null)
                me.SetAttribute("imFont", XmlUtils.FontToString(this.imFont));

			me.SetAttribute("UploadsStateString", uploadsStateString);
			me.SetAttribute("DownloadsStateString", downloadsStateString);
			me.SetAttribute("BrowserStateString", browserStateString);
            me.SetAttribute("ActivityHistoryListState", activityHistoryListState);
			me.SetAttribute("AutoPlayLocation", this.autoPlayLocator);
			// Stored as "X,Y,W,H", for example "10,20,800,600".
			me.SetAttribute("MainWindowBounds", string.Format("{0},{1},{2},{3}", mainWindowBounds.X, mainWindowBounds.Y, mainWindowBounds.Width, mainWindowBounds.Height));
			me.SetAttribute("DownloadStructureUpdateQuestionAsked", this.downloadStructureUpdateQuestionAsked.ToString());
			me.SetAttribute("DownloadStructureDeleteOnUpdate", this.downloadStructureDeleteOnUpdate.ToString());
			me.SetAttribute("PlayerStateString", this.playerStateString);
			me.SetAttribute("MembersStateString", this.membersStateString);
			me.SetAttribute("GroupsStateString", this.groupsStateString);
			me.SetAttribute("NotifySettings", this.NotifySettings);

			if (_msPublic != null)
			{
				// Quota values are written only when positive, and the video attributes only when
				// a video is present.
				if (_msPublic.QuotaUsage > 0)
					me.SetAttribute("quota-usage", _msPublic.QuotaUsage.ToString());
				if (_msPublic.Quota > 0)
					me.SetAttribute("quota", _msPublic.Quota.ToString());
				if (_msPublic.SignatureVideo != null)
					me.SetAttribute("signature-video", _msPublic.SignatureVideo.ID.ID.ToString());
				if (_msPublic.SignatureVideoUploading != null)
					me.SetAttribute("signature-video-uploading", _msPublic.SignatureVideoUploading.ID.ID.ToString());

				XmlElement eltPublic = _msPublic.PendingToXml(doc);
				me.AppendChild(eltPublic);
			}

			// Write All Popup Settings
			uint uiPopupSettings = (uint)this.PopupSettings;
			// The flag set is written as its unsigned integer value.
			me.SetAttribute("popup-flags", uiPopupSettings.ToString());

			//
			//	Save media types
			//
			if (_types != null)
			{
				XmlElement eltTypes = _types.ToXml(doc);
				if (eltTypes != null)
					me.AppendChild(eltTypes);
			}

			me.AppendChild(_contacts.ToXml(doc));

			return me;
		}

		public bool HandleDownloadResponse(Host hostSource, Group group, HttpConnection con, Stream stream, Guid idTransfer, string strStatus, Hash rootHash, long cbLength, BlockInventory blockInventory, string strResource, Range range)
		{
			return _downloads.HandleDownloadResponse(idTransfer, hostSource, con, stream, strStatus, rootHash, cbLength, blockInventory, strResource, range);
		}

		//
		//	Public properties
		//

		public string Email
		{
			get { return _strEmail; }
		}

		protected void SetEmail(string email)
		{
			string strOldEmail = _strEmail;
			_strEmail = email;

			// The download folder is created only the first time an email is set. Later changes do
			// not create a new one.
			if (strOldEmail == null)
				CreateDownloads2();
		}

		//
		//	Downloading
		//

		public UserDownload GetDownload(Guid idTransfer)
		{
			return Downloads.GetDownload(idTransfer);
		}

		public UserDownload GetDownload(ItemID idFile)
		{
			return Downloads.GetDownload(idFile);
		}

		public UserDownload GetDownload(Hash rootHash)
		{
			return Downloads.GetDownload(rootHash);
		}

		public bool AddDownload(IBrowseItem item, long cbLength, string strLocalRoot, string strLocalRelativePath, bool fOpenWhenDone)
		{
			return Downloads.AddDownload(item, cbLength, strLocalRoot, strLocalRelativePath, fOpenWhenDone);
		}

		public bool AddDownload(Hash idSwarm, string strLocalRoot, string strLocalRelativePath, int idOwnerMediaClicked, int idMedia, bool fOpenWhenDone)
		{
			return Downloads.AddDownload(idSwarm, strLocalRoot, strLocalRelativePath, idOwnerMediaClicked, idMedia, fOpenWhenDone);
		}

		//
		// Internal functions
		//
		public void CreateDownloads2()
		{
			try
			{
				string strPath = this.DownloadsPath;
				if (strPath == null) 
					return;

				if (!Directory.Exists(strPath))
					Directory.CreateDirectory(strPath);
			}
			catch {}
		}

		/// <summary>
		/// Returns 1 when there is no download list or the folder cannot be created, and 0 when
		/// there is nothing to move. Otherwise it passes on the result of the list's own move.
		/// </summary>
		internal int MoveDownloads(string strHostDownloadsPath, bool fDelete)
		{
			UserDownloads downloads = this.Downloads;
			if (downloads == null)
				return 1;

			if (downloads.Downloads.Count == 0)
				return 0;

			string strEmail = this.Email;

			// Without an email, the last segment of the current download path is used as the
			// folder name.
			if (strEmail == null)
				strEmail = Path.GetFileName(this.DownloadsPath);

			string strNewDownloadsPath = Path.Combine(strHostDownloadsPath, strEmail);
			
			try
			{
				Directory.CreateDirectory(strNewDownloadsPath);
			}
			catch
			{
				return 1;
			}

			int iRetVal = downloads.MoveDownloads(strNewDownloadsPath, fDelete);
			// Stored as a relative name, so DownloadsPath will combine it with the host downloads
			// path.
			_strDownloadsFolder = strEmail;

			return iRetVal;
		}

		public override XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot)
		{
			return null;
		}

		public string SettingsDir
		{
			get { return _strPath; }
		}

		public string SettingsFileName
		{
			get { return Path.Combine(this.SettingsDir, "user.xml"); }
		}

		public string DownloadsFileName
		{
			get { return Path.Combine(this.SettingsDir, "downloads.xml"); }
		}

		public string UploadsFileName
		{
			get { return Path.Combine(this.SettingsDir, "uploads.xml"); }
		}

		public string MessagesFileName
		{
			get { return Path.Combine(this.SettingsDir, "messages.xml"); }
		}

		public string ShareFileName
		{
			get { return Path.Combine(this.SettingsDir, "share.xml"); }
		}

		public override Grouper.Network.ConnectionManager ConnectionManager
		{
			get { return HostSettings.ConnectionManager; }
		}

		public HostSettings HostSettings
		{
			get { return (HostSettings)ParentFolder; }
		}

		public override SharingManager SharingManager
		{
			get { return HostSettings.SharingManager; }
		}

		public override IBrowseMembership MyMembership
		{
			get { return null; }
		}

		public override UserSettings MyUserSettings
		{
			get { return this; }
		}

		//
		//	Events
		//

        public delegate void IMStatusChangedDelegate();
		public event IMStatusChangedDelegate IMStatusChanged;
		
		public delegate void UserSettingsChangedDelegate();
		public event UserSettingsChangedDelegate UserSettingsChanged;
		protected void FireUserSettingsChanged()
		{
			if (UserSettingsChanged != null)
				UserSettingsChanged();
		}

		//
		//	User properties
		//

		UserIMStatus _imStatus = UserIMStatus.Available;
		public UserIMStatus IMStatus
		{
			get
			{
				return _imStatus;
			}
			set
			{
				// Unlike ShowDistributedUploads, this raises IMStatusChanged on every set, even
				// when the value is the same.
				_imStatus = value;

				if (IMStatusChanged != null)
					IMStatusChanged();
			}
		}
		
		PublicMembership _msPublic = null;

		//
		//	Group related groups
		//

		short _nMaxGroups = 0;

		short _nMaxMembers = 1;

		//
		//	Protected stuff
		//

		//	Local settings
		protected bool showVideoUploadDialog = true;
		protected bool showGetStarted = true;
		protected bool showJalvetraGroupCreation = true;
		protected bool showItemTooltips = true;
		protected bool showDistributedUploads = false;
		protected string uploadsStateString = string.Empty;
        protected string activityHistoryListState = string.Empty;
        protected string downloadsStateString = string.Empty;
        protected string browserStateString = string.Empty;
		protected string autoPlayLocator = string.Empty;
		protected Rectangle mainWindowBounds = Rectangle.Empty;
		protected bool downloadStructureUpdateQuestionAsked = false;
		protected bool downloadStructureDeleteOnUpdate = false;
		protected string playerStateString = string.Empty;
		protected string membersStateString = string.Empty;
		protected string groupsStateString = string.Empty;
		protected int freshShareTime = 7;
		protected bool searchMyMusic = false;
		protected int startPageIndex = 0;
		protected bool timeStampChat = true;
		protected bool askToImportContacts = true;
		protected bool showActivityGraph = false;
		protected string myMediaFolders = null;
		protected string myGrooviesPath = null;
		protected Font imFont;
		protected Color imColor;

		//	Hashtable of membership info, indexed by group object.
		Hashtable _mapMemberships = new Hashtable();

		//	Convenience references for smoother internal operations
		object _refChildren;

		//	Emails
		ArrayList _arEmails = new ArrayList();

		//	Assocs
		string _strJalvetraPwordHash = INVALID_PWORD;

		//	User indentification and listing
		User _user;
		UsersService.UserID _idUser;

		//	Our own object settings
		DateTime _dateModified = DateTime.MinValue;
		DateTime _dateCreated = DateTime.MinValue;
		string _strPath;
		string _strEmail;

		//	Are we first run?
		bool _fFirstRun;

		//	Local settings
		string _strDownloadsFolder;
		string _strDefaultDownloadToFolder;
		bool _fTransfersSwitch;
		bool _fFilterItems;
		/// <summary>
		/// Default popup flags for a user with no saved setting. A loaded user.xml carries
		/// "popup-flags".
		/// </summary>
		PopupFlags popupSettings = PopupFlags.ShowWhenVisible | PopupFlags.FilesBrowsed | PopupFlags.FilesDownloaded | PopupFlags.FilesStreamed | PopupFlags.FileDownloadStarted | PopupFlags.InviteReceived | PopupFlags.GlogChanged | PopupFlags.DesktopAlerts;

		//	Media types
		MediaTypes _types;

		//	Uploads
		UserUploads _uploads;

		//	Downloads
		UserDownloads _downloads;
	
		//	Contacts
		Contacts _contacts;
	}
}
