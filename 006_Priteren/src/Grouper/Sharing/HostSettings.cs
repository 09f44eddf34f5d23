/*
 * Keeps one machine's host configuration and turns it into a running network host. Initialize
 * reads Settings.xml through InitializeFromXML and the usage-reporting flag from the registry.
 * When no valid host id or key is found, it registers a new host with
 * ConnectionManager.CreateHost, then persists the result. After that it pushes the upstream limit
 * to the bandwidth manager, may configure the firewall, and calls ConnectionManager.Startup.
 * Persist writes the same fields back through a temp-file and backup swap. The class also maps
 * each User to its loaded UserSettings, which the download and upload totals iterate. The nested
 * OSVersion class caches Windows and component version queries.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Grouper.Sharing.Utils;
using Grouper.WebClientUtils;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;

namespace Grouper.Sharing
{
	public class HostSettings : ContainerItem, IDownloadSettings
	{
        //
        // Constants
        //

        private const int DEFAULT_UPSTREAM_CONNECTION = 0;
        /// <summary>
        /// Default line speed in Kbps and default share of it given to uploads, in percent. With
        /// both defaults, UpstreamKbpsLimit is round(512 × 0.90) = round(460.8) = 461.
        /// </summary>
        private const int DEFAULT_UPSTREAM_CONNECTION_SPEED = 512;
        private const int DEFAULT_UPSTREAM_CONNECTION_ALLOCATION = 90;

        /// <summary>
        /// Bounds that InitializeFromXML clamps a loaded upstreamConnectionSpeed into. Values set
        /// through the properties are not clamped.
        /// </summary>
        public const int MAX_UPSTREAM_KBPS = 1000000;
        public const int MIN_UPSTREAM_KBPS = 56;
        /// <summary>
        /// Floor on speed × allocation. When loading, allocation is raised until the effective
        /// upload limit is at least 40 Kbps.
        /// </summary>
        public const int MIN_UPSTREAM_KBPS_LIMIT = 40;

        //
        // Instance variables
        //

        private UsersService.HostID _idHost;
        /// <summary>
        /// Starts at 8038. A loaded port-listen attribute replaces it, and so does any nServerPort
        /// other than -1 passed to Initialize.
        /// </summary>
        private int                 _nPortListen = 8038;
        /// <summary>
        /// Holds ints read from port-connect elements. It is handed to Startup as ConnectPorts, and
        /// Persist casts each entry back to int.
        /// </summary>
        private ArrayList           _rgPortsConnect = new ArrayList();
        /// <summary>
        /// Host key returned by CreateHost. Initialize registers a new host whenever this is still
        /// null after loading.
        /// </summary>
        private string              _strKey;
        private bool                _fForceNonRoutable;
        private SharingManager      _sm;
        private string              _strDownloadsPath;
        /// <summary>
        /// Maps User to UserSettings. Only entries that passed Initialize are stored, by
        /// LoadUserSettings or GetUserSettings, and the download and upload totals only see these
        /// entries.
        /// </summary>
        private Hashtable           _mapUserSettings = new Hashtable();
        private bool                _fAutoLogin;
        private string              _strLastLogin;
        private string              _strPasswordHash;
        private string              _strJalvetraPasswordHash;
        /// <summary>
        /// Distinct e-mail addresses. InitializeFromXML skips empty and duplicate entries, and
        /// SetLoggedInUser adds only new ones.
        /// </summary>
        private ArrayList			_lastEmailList;
        private string				_strPathGrouperGlobal;
        private Stats               _stats;
        private bool                _fReportStats = false;
        private bool                _fForceReportStats = false;
        private bool                _fTestStats = false;
        private bool                _fDbErrors = false;
        private bool                _fAutoConfigFirewall = true;
        /// <summary>
        /// Set to the ChildMap reference when LoadUserSettings runs.
        /// </summary>
        private object              _refChildren;

        /// <summary>
        /// Queue of paused uploads and set of running ones. RefreshQueuedUploads moves queue
        /// entries into the set in order.
        /// </summary>
        private ArrayList           _qPausedUploads = new ArrayList();
        private Set                 _setRunningUploads = new Set();

        //
        // Upstream bandwidth settings
        //

        protected int upstreamConnection = DEFAULT_UPSTREAM_CONNECTION;
        protected int upstreamConnectionSpeed = DEFAULT_UPSTREAM_CONNECTION_SPEED;
        protected int upstreamConnectionAllocation = DEFAULT_UPSTREAM_CONNECTION_ALLOCATION;

        //
        // Internal class which helps determine what version of Windows we're running
        //

        public class OSVersion
        {
            /// <summary>
            /// Managed copy of the Win32 OSVERSIONINFOEX layout; szCSDVersion is marshalled as a
            /// fixed 128-character buffer. dwOSVersionInfoSize must hold the struct size before
            /// GetVersionEx is called.
            /// </summary>
            private struct OSVERSIONINFOEX
            {
                public int      dwOSVersionInfoSize;
                public int      dwMajorVersion;
                public int      dwMinorVersion;
                public int      dwBuildNumber;
                public int      dwPlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
                public string   szCSDVersion;
                public ushort   wServicePackMajor;
                public ushort   wServicePackMinor;
                public ushort   wSuiteMask;
                public byte     wProductType;
                public byte     wReserved;
            }

            [DllImport("kernel32", EntryPoint="GetVersionEx")]
            private static extern bool GetVersionEx(
                ref OSVERSIONINFOEX      osvi
            );

            /// <summary>
            /// Cached result shared by all static members. A dwMajorVersion of 0 means not yet
            /// queried, or a failed query, so the next call tries again.
            /// </summary>
            private static OSVERSIONINFOEX _version;
            public static bool IsWinXPOrLater()
            {
                return IsWinXPOrLater(0);
            }

            public static bool IsWinXPSP2OrLater()
            {
                return IsWinXPOrLater(2);
            }

            /// <summary>
            /// Compares against Windows 5.1. A major version above 5 passes. On major 5, a minor
            /// version above 1 passes (e.g. 5.2) and 5.0 fails. On exactly 5.1 the service pack
            /// decides: 5.1 with SP1 and nMinSPVersion 2 returns false. A failed GetVersionEx call
            /// returns false.
            /// </summary>
            public static bool IsWinXPOrLater(int nMinSPVersion)
            {
                if (_version.dwMajorVersion == 0)
                {
                    _version.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                    if (!GetVersionEx(ref _version))
                    {
                        return false;
                    }
                }

                if (_version.dwMajorVersion != 5)
                {
                    return _version.dwMajorVersion > 5;
                }
                else if (_version.dwMinorVersion != 1)
                {
                    return _version.dwMinorVersion > 1;
                }
                else
                {
                    return _version.wServicePackMajor >= nMinSPVersion;
                }
            }

            /// <summary>
            /// Formats major.minor.build.spMajor.spMinor, for example "6.1.7601.1.0". Returns ""
            /// when the version query fails.
            /// </summary>
            public static string GetVersion()
            {
                if (_version.dwMajorVersion == 0)
                {
                    _version.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                    if (!GetVersionEx(ref _version))
                    {
                        return "";
                    }
                }

                return string.Format("{0}.{1}.{2}.{3}.{4}", 
                    _version.dwMajorVersion, _version.dwMinorVersion, _version.dwBuildNumber, _version.wServicePackMajor, _version.wServicePackMinor);
            }

            private static string _strDirectXVersion = null;
            /// <summary>
            /// Reads the Version value under HKLM\SOFTWARE\Microsoft\DirectX once. A missing key
            /// throws on the null reference and caches "". A non-string value leaves the cache
            /// null, so the registry is read again next time.
            /// </summary>
            public static string DirectXVersion
            {
                get
                {
                    if (_strDirectXVersion == null)
                    {
                        try
                        {
                            RegistryKey direct_x_key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DirectX");
                            _strDirectXVersion = direct_x_key.GetValue("Version") as string;
                        }
                        catch
                        {
                            _strDirectXVersion = "";
                        }
                    }
                    return _strDirectXVersion;
                }
            }


            private static string _strWMPVersion = null;
            /// <summary>
            /// Uses the file version of wmvcore.dll in the system folder. Any failure caches "". A
            /// null FileVersion leaves the cache empty, so the lookup is retried on the next read.
            /// </summary>
            public static string WMPVersion
            {
                get
                {
                    if (_strWMPVersion == null)
                    {
                        try
                        {
                            string strSystemDir = System.Environment.GetFolderPath(
                                System.Environment.SpecialFolder.System);
                            string strWMV = Path.Combine(strSystemDir, "wmvcore.dll");
                            System.Diagnostics.FileVersionInfo fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(strWMV);
                            _strWMPVersion = fi.FileVersion;
                        }
                        catch
                        {
                            _strWMPVersion = "";
                        }
                    }
                    return _strWMPVersion;
                }
            }

            private static string _strMDACVersion = null;
            /// <summary>
            /// Resolves the ADODB.Connection ProgID to its CLSID, follows that CLSID's
            /// InProcServer32 default value to a DLL path, and reports that file's version. Any
            /// missing key or file ends in the catch and caches "".
            /// </summary>
            public static string MDACVersion
            {
                get
                {
                    if (_strMDACVersion == null)
                    {
                        try
                        {
                            string strCLSID = (string)Registry.ClassesRoot.OpenSubKey(@"ADODB.Connection\CLSID").GetValue(null);
                            string strADODB = (string)Registry.ClassesRoot.OpenSubKey(@"CLSID\" + strCLSID + @"\InProcServer32").GetValue(null);
                            System.Diagnostics.FileVersionInfo fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(strADODB);
                            _strMDACVersion = fi.FileVersion;
                        }
                        catch
                        {
                            _strMDACVersion = "";
                        }
                    }
                    return _strMDACVersion;
                }
            }

            private static string _strQTVersion = null;
            /// <summary>
            /// Same two-step lookup as MDACVersion, starting from the QuickTime.QuickTime ProgID.
            /// </summary>
            public static string QTVersion
            {
                get
                {
                    if (_strQTVersion == null)
                    {
                        try
                        {
                            string strCLSID = (string)Registry.ClassesRoot.OpenSubKey(@"QuickTime.QuickTime\CLSID").GetValue(null);
                            string strQT = (string)Registry.ClassesRoot.OpenSubKey(@"CLSID\" + strCLSID + @"\InProcServer32").GetValue(null);
                            System.Diagnostics.FileVersionInfo fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(strQT);
                            _strQTVersion = fi.FileVersion;
                        }
                        catch
                        {
                            _strQTVersion = "";
                        }
                    }
                    return _strQTVersion;
                }
            }
        }

        //
        // Persisted settings
        //

        public static string GetSettingFileName(string strPathGrouperGlobal)
        {
            // Static so the path can be built from a folder before any instance has one.
            // Initialize uses it before the folder field is set.
            return Path.Combine(strPathGrouperGlobal, "Settings.xml");
        }

        /// <summary>
        /// This and the other file paths combine with the folder stored by Initialize. Before that
        /// the folder is null and Path.Combine throws.
        /// </summary>
        public string SettingsFileName
        {
            get
            {
                return GetSettingFileName(_strPathGrouperGlobal);
            }
        }

        public string SessionFileName
        {
            get
            {
                return Path.Combine(_strPathGrouperGlobal, "Session.xml");
            }
        }

        public string StatsFileName
        {
            get
            {
                return Path.Combine(_strPathGrouperGlobal, "Stats.xml");
            }
        }

        public string HashFilePath
        {
            get
            {
                return Path.Combine(_strPathGrouperGlobal, "Hash Files");
            }
        }

        public Stats Stats
        {
            get
            {
                return _stats;
            }
        }

        public bool DbErrors
        {
            get
            {
                return _fDbErrors;
            }
        }

        //
        // SharedItem override
        //

		protected HostSettings(SharingManager sm, string strName) : base(null, null, strName)
		{
            // The list is created here so that Persist, ToXml and SetLoggedInUser can use it even
            // when no settings file was loaded.
            _sm = sm;
            _lastEmailList = new ArrayList();
        }

        /// <summary>
        /// Builds the item from a database row read by the base class. The other fields keep their
        /// defaults until Initialize runs.
        /// </summary>
        internal HostSettings(SharingManager sm, System.Data.OleDb.OleDbDataReader reader) : base (null, null, reader)
        {
            _sm = sm;
            _lastEmailList = new ArrayList();
        }

        /// <summary>
        /// Stamps both creation and modification dates with the server time, then returns the
        /// instance produced by AddToDatabase, cast back to HostSettings.
        /// </summary>
        public static HostSettings CreateNew(DBCon con, SharingManager sm, string strName)
        {
            HostSettings settings = new HostSettings(sm, strName);
            settings.InternalSetProperty(ItemProperties.DateCreated, sm.ServerTime);
            settings.InternalSetProperty(ItemProperties.DateModified, sm.ServerTime);

            return (HostSettings) settings.AddToDatabase(con);
        }

	    //
        // Initialization
        //
        public UsersService.StartHostResCode Initialize(
            int idDistro,
            string strPathGrouperGlobal, 
            string strDownloadsPath, 
            int nServerPort,
            bool fForceNonRoutable,
            bool fAllowMultiInstances,
            bool fEnableWatchdog,
            bool fForceReportStats, 
            bool fTestStats,
            bool fDbErrors
            )
        {
            // Order matters here. The file is loaded first, then registration runs if needed, then
            // the id, bandwidth, port and firewall are set, and Startup comes last. Stats exist
            // only after a successful Startup.
            try
            {
                // The id is reset so that a missing settings file leaves it invalid, which forces
                // registration below.
                _idHost = UsersService.HostID.Invalid;
                _strPathGrouperGlobal = strPathGrouperGlobal;
                _strDownloadsPath = strDownloadsPath;

                string strSettingFileName = GetSettingFileName(strPathGrouperGlobal);
                if (File.Exists(strSettingFileName))
                {
                    XmlDocument loginDoc = new XmlDocument();

                    try
                    {
                        SharingUtils.FixFPU();
                        loginDoc.Load(strSettingFileName);
                        // An unreadable file or a missing id or port-listen attribute aborts
                        // start-up with InternalServerError. An exception while loading also
                        // resets the id before returning.
                        if (!InitializeFromXML(loginDoc.DocumentElement))
                        {
                            return UsersService.StartHostResCode.InternalServerError;
                        }
                    }
                    catch (Exception)
                    {
                        _idHost = UsersService.HostID.Invalid;
                        return UsersService.StartHostResCode.InternalServerError;
                    }
                }

                // The usage-reporting flag lives in the registry, not in Settings.xml, so it is
                // read separately.
                ReadUsageReportingSettings();
                _fDbErrors = fDbErrors;

                // Registration happens on a first run or after a file that lacked a valid id or
                // key. On success the new values are saved at once.
                if (!_idHost.IsValid || _strKey == null)
                {
                    UsersService.HostID idHost = default(UsersService.HostID);
                    string strKey = null;

                    // CreateHost fills idHost and strKey through the ref parameters; they are
                    // copied into fields only on OK.
                    UsersService.CreateHostResCode cr = ConnectionManager.CreateHost(idDistro, ref idHost, ref strKey);
                    switch (cr)
                    {
                        // No idea what to do here.  Should never happen.  None of the [Out] params get set

                        case UsersService.CreateHostResCode.InternalServerError:
                            return UsersService.StartHostResCode.InternalServerError;

                        // Server is telling us the idDistro is invalid, which means we can't persist our settings

                        case UsersService.CreateHostResCode.AbortClient:
                            return UsersService.StartHostResCode.BadSettings;

                        case UsersService.CreateHostResCode.OK:
                            break;

                        default:
                            // Any unlisted result code returns the zero value of StartHostResCode.
                            return default(UsersService.StartHostResCode);
                    }

                    _idHost = idHost;
                    _strKey = strKey;

                    // Persist writes the new id and key to Settings.xml, so the next run loads
                    // them instead of registering again. RegWriteHostInfo then copies the id to
                    // the registry.
                    Persist();
                    RegWriteHostInfo();
                }

                // Runs after the host id is final, so the item's UID carries the loaded or newly
                // registered id.
                SetID(new ItemUID(_idHost, ID.RootID, ID.ID));

                // Set the rate limit
                //
                if (ConnectionManager.BandwidthManager != null)
                {
                    // Applies speed × allocation, for example 512 Kbps at 90% gives 461.
                    ConnectionManager.BandwidthManager.MaxUpKbps = UpstreamKbpsLimit;
                }

                if (nServerPort != -1)
                {
                    // The override is only held in memory here. A later Persist call writes it to
                    // the file.
                    _nPortListen = nServerPort;
                }

                // Automatically configure firewall if running XP SP2
                if (_fAutoConfigFirewall && OSVersion.IsWinXPSP2OrLater())
                {
                    try
                    {
                        Firewall.ConfigureXPSP2Firewall();
                    }
                    catch
                    {
                    }
                }

                // Alright, move on to the startup

                UsersService.StartHostResCode res = ConnectionManager.Startup(
                    _idHost,
                    _strKey, 
                    PortListen, 
                    ConnectPorts, 
                    ForceNonRoutable | fForceNonRoutable, 
                    fEnableWatchdog);

                // The test and force-report flags and the Stats object are set only on OK. After a
                // failed start, Stats stays null.
                if (res == UsersService.StartHostResCode.OK)
                {
                    _fForceReportStats = fForceReportStats;
                    _fTestStats = fTestStats;
                    _stats = new Stats(this);
                }

                return res;
            }
            catch(Exception)
            {
                throw;
            }
            
        }

        private string GetUserSettingPath(User user)
        {
            UsersService.UserID idUser = user.ID;
            // Each user's settings folder sits under the global folder and is named by the user
            // id's string form.
            return Path.Combine(_strPathGrouperGlobal, idUser.ToString());
        }

        /// <summary>
        /// Synchronized on the instance, like GetUserSettings, so the two never touch the map at
        /// the same time. It loops over a copy of Children because RemoveChild changes the
        /// collection. Children with no user, or a user on another host, are removed. Children
        /// whose Initialize returns false stay as children but are not mapped. An exception on one
        /// child is ignored and the loop moves on.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void LoadUserSettings()
        {
            _refChildren = ChildMap;
            foreach (UserSettings userSettings in new ArrayList(Children))
            {
                try
                {
                    User user = userSettings.User;
                    if (user != null && user.Host == this.Host)
                    {
                        if (userSettings.Initialize(user, GetUserSettingPath(user)))
                        {
                            _mapUserSettings[user] = userSettings;
                        }
                    }
                    else
                    {
                        RemoveChild(userSettings);
                    }
                }
                catch
                {
                }
            }
        }

        private void WriteUsageReportingSettings()
        {
            try
            {
                // Opens the key for writing, which needs admin rights. If the key is absent,
                // nothing is written.
                using (RegistryKey hkeyHost = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Grouper", true))
                {
                    if (hkeyHost != null)
                    {
                        // The flag is stored as the string "1" or "0" under the AUR value.
                        string val = (_fReportStats ? "1" : "0");
                        hkeyHost.SetValue("AUR", val);
                    }
                }
            }
            // if that fails, either Grouper is being run on non-Windows
            // or Grouper has not been installed yet or the running user has no admin rights
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any value other than the string "1", including a missing one, reads as false. A missing
        /// key leaves the current flag, which is false by default.
        /// </summary>
        private void ReadUsageReportingSettings()
        {
            try
            {
                RegistryKey hkeyHost = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Grouper");
                if (hkeyHost == null)
                {
                    return;
                }

                _fReportStats = ((string) hkeyHost.GetValue("AUR") == "1");

                hkeyHost.Close();
            }
            // if that fails, either Grouper is being run on non-Windows
            // or Grouper has not been installed yet or the running user has no admin rights
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the host id's value as a string to a HostInfo subkey, created if needed. A
        /// missing Grouper key raises a null reference, which the catch swallows.
        /// </summary>
        private void RegWriteHostInfo()
        {
            try
            {
                RegistryKey hkeyHost = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Grouper", true);
                RegistryKey hkey = hkeyHost.CreateSubKey(@"HostInfo");
                hkey.SetValue("id", this._idHost.Value.ToString());
            }
            // if that fails, either Grouper is being run on non-Windows
            // or Grouper has not been installed yet or the running user has no admin rights
            catch (Exception)
            {
            }
        }

        public int GetLocalUserCount()
        {
            // Returns 0 instead of throwing when there is no connection manager or no host yet.
            if (ConnectionManager == null || ConnectionManager.Host == null)
            {
                return 0;
            }
            return ConnectionManager.Host.Users.Count;
        }

        public ICollection GetLocalUserNames()
        {
            // Returns the live list object, so later logins show up in it and changes by callers
            // affect what Persist writes.
            return _lastEmailList;
        }

        public void Persist()
        {
            Persist(false);
        }

        /// <summary>
        /// Builds one &lt;host&gt; element. The auto-login flag and both hashes are written only
        /// while auto-login is on, and non-routable only when it is true. Every exception is
        /// swallowed, so callers get no signal that the file write failed. User settings are saved
        /// only when asked, each in its own try.
        /// </summary>
        public void Persist(bool fPersistUsers)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement elt = doc.CreateElement("host");
                elt.SetAttribute("id", _idHost.ToString());
                elt.SetAttribute("last-email", _strLastLogin);
				foreach(string strEmail in _lastEmailList)
				{
					XmlElement lastEmailListElt = doc.CreateElement("last-email-list");
					lastEmailListElt.SetAttribute("email", strEmail);
					elt.AppendChild(lastEmailListElt);
				}
                if (_fAutoLogin)
                {
                    elt.SetAttribute("auto-login", _fAutoLogin.ToString());
                    elt.SetAttribute("last-hash", _strPasswordHash);
                    elt.SetAttribute("jalvetra-pword-hash", _strJalvetraPasswordHash);
                }
                elt.SetAttribute("port-listen", _nPortListen.ToString());
                elt.SetAttribute("downloads-path", _strDownloadsPath);
                if (_fForceNonRoutable)
                {
                    elt.SetAttribute("non-routable", true.ToString());
                }
                elt.SetAttribute("upstreamConnection", upstreamConnection.ToString());
                elt.SetAttribute("upstreamConnectionSpeed", upstreamConnectionSpeed.ToString());
                elt.SetAttribute("upstreamConnectionAllocation", upstreamConnectionAllocation.ToString());

                elt.SetAttribute("key", _strKey);
                foreach (int port in _rgPortsConnect)
                {
                    XmlElement eltPort = doc.CreateElement("port-connect");
                    eltPort.InnerText = port.ToString();
                    elt.AppendChild(eltPort);
                }

                elt.SetAttribute("auto-config-firewall", _fAutoConfigFirewall.ToString());

                doc.AppendChild(elt);


                // The document is saved to Settings.xml.tmp first. The old .bak is deleted, the
                // current file is renamed to .bak, and then .tmp is renamed into place. A failed
                // save therefore leaves the old file untouched.
                string strSettingFileName = SettingsFileName;
                string strNewSettingFileName = strSettingFileName + ".tmp";
                string strBackupSettingFileName = strSettingFileName + ".bak";
                doc.Save(strNewSettingFileName);
                // File.Delete does not throw for a missing file. The delete is needed because
                // File.Move fails when the target exists.
                File.Delete(strBackupSettingFileName);
                if (File.Exists(strSettingFileName))
                {
                    File.Move(strSettingFileName, strBackupSettingFileName);
                }
                File.Move(strNewSettingFileName, strSettingFileName);
            }
            catch (Exception)
            {
            }
            
            if (fPersistUsers)
            {
                foreach (UserSettings userSettings in _mapUserSettings.Values)
                {
                    try
                    {
                        userSettings.Persist();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            
        }

        /// <summary>
        /// Only id and port-listen are required; missing either returns false. Every other
        /// attribute is optional and keeps its default. Fields read before an exception stay set
        /// even though false is returned.
        /// </summary>
        private bool InitializeFromXML(XmlElement elt)
        {
            try
            {
                if (!XmlUtils.Read(elt, "id", out _idHost) ||
                    !XmlUtils.Read(elt, "port-listen", out _nPortListen))
                {
                    return false;
                }
                // The non-routable flag is read from the file attribute, which Persist only writes
                // when it is true.
                _fForceNonRoutable = XmlUtils.Read(elt, "non-routable");

                XmlUtils.Read(elt, "last-email", out _strLastLogin);
                XmlNodeList lastEmailList = elt.SelectNodes("last-email-list");
                foreach (XmlElement EmailElement in lastEmailList)
                {
                    string strEmail = "";
                    XmlUtils.Read(EmailElement, "email", out strEmail);
                    // Empty addresses and repeated addresses are skipped, so the list stays
                    // distinct.
                    if (strEmail != "" && !_lastEmailList.Contains(strEmail))
                    {
                        _lastEmailList.Add(strEmail);
                    }
                }
                XmlUtils.Read(elt, "auto-login", out _fAutoLogin);
                // Both hashes are loaded only when auto-login is set, matching how Persist writes
                // them.
                if (_fAutoLogin)
                {
                    XmlUtils.Read(elt, "last-hash", out _strPasswordHash);
                    XmlUtils.Read(elt, "jalvetra-pword-hash", out _strJalvetraPasswordHash);
                }

                XmlUtils.Read(elt, "key", out _strKey);

                //
                // Manage upstream connection and bandwidth
                //

                // Newer versions
                //
                if (!XmlUtils.Read(elt, "upstreamConnectionSpeed", out upstreamConnectionSpeed))
                {
                    // Legacy versions
                    //
                    int iULLimitKB = 0;
                    // The legacy upstream-kbps-limit attribute is the only fallback when
                    // upstreamConnectionSpeed is absent.
                    if (!XmlUtils.Read(elt, "upstream-kbps-limit", out iULLimitKB))
                    {
                        // First time, no previous settings
                        //
                        upstreamConnection = DEFAULT_UPSTREAM_CONNECTION;
                        // With no bandwidth attribute at all, the same values as the defaults are
                        // used.
                        upstreamConnectionSpeed = 512;
                        upstreamConnectionAllocation = 90;
                    }
                    else
                    {
                        // Assume default connection type
                        //
                        upstreamConnection = DEFAULT_UPSTREAM_CONNECTION;
                        upstreamConnectionAllocation = DEFAULT_UPSTREAM_CONNECTION_ALLOCATION;

                        //
                        // Convert KBps to Kbps and factor in the allocation (assume the 90% case until explicitly changed)
                        //
                        double dblBandwidth = iULLimitKB;
                        // The legacy limit in KB/s becomes line speed in Kbps. For 64: 64 × 8 ×
                        // 1024 / 1000 = 524.288, divided by 0.90 gives 582.54, rounded to 583. The
                        // effective limit then comes back to round(583 × 0.9) = 525.
                        dblBandwidth *= 8;
                        dblBandwidth *= 1024;
                        dblBandwidth /= 1000;
                        dblBandwidth /= (upstreamConnectionAllocation / 100.0);
                        upstreamConnectionSpeed = (int) Math.Round(dblBandwidth);
                    }
                }
                else
                {
                    // Newer settings
                    //

                    if (!XmlUtils.Read(elt, "upstreamConnection", out upstreamConnection))
                    {
                        // In the new format, each missing companion attribute falls back to its
                        // default on its own.
                        upstreamConnection = DEFAULT_UPSTREAM_CONNECTION;
                    }
                    if (!XmlUtils.Read(elt, "upstreamConnectionAllocation", out upstreamConnectionAllocation))
                    {
                        upstreamConnectionAllocation = DEFAULT_UPSTREAM_CONNECTION_ALLOCATION;
                    }
                }

                //
                // Validate these settings
                //
                int iValidatedSpeed = Math.Max(MIN_UPSTREAM_KBPS, Math.Min(MAX_UPSTREAM_KBPS, upstreamConnectionSpeed));

                // Maintain the overall limit
                //
                if (iValidatedSpeed != upstreamConnectionSpeed)
                {
                    // The speed is clamped to 56..1,000,000 Kbps. If clamping changed it, the
                    // allocation is rescaled so speed × allocation stays the same. For speed 40 at
                    // 90%: clamped to 56, allocation becomes round(100 × 40 × 0.9 / 56) =
                    // round(64.29) = 64.
                    upstreamConnectionAllocation = (int) Math.Round(100.0 *
                        ((double) upstreamConnectionSpeed * (double) upstreamConnectionAllocation / 100.0 / iValidatedSpeed));
                }
                upstreamConnectionSpeed = iValidatedSpeed;
                // The allocation is raised so that speed × allocation reaches at least 40 Kbps.
                // Continuing the example: max(40/56, 0.64) = 0.714, so the allocation is 71 and
                // the limit is round(56 × 0.71) = 40.
                upstreamConnectionAllocation = (int) Math.Round(100.0 *
                    Math.Max(MIN_UPSTREAM_KBPS_LIMIT / (double) upstreamConnectionSpeed, upstreamConnectionAllocation / 100.0));

                string strDownloadsPath = null;
                // A downloads path stored in the file takes precedence over the one Initialize
                // received.
                if (XmlUtils.Read(elt, "downloads-path", out strDownloadsPath))
                {
                    _strDownloadsPath = strDownloadsPath;
                }
                foreach (XmlElement movie in elt.SelectNodes("port-connect"))
                {
                    int nPort = 0;
                    // Each port-connect element's inner text is parsed as an int; elements that
                    // fail to parse are skipped.
                    if (XmlUtils.Read(movie, out nPort))
                    {
                        _rgPortsConnect.Add(nPort);
                    }
                }
                // A missing attribute leaves firewall auto-configuration on.
                if (!XmlUtils.Read(elt, "auto-config-firewall", out _fAutoConfigFirewall))
                {
                    _fAutoConfigFirewall = true;
                }
                return true; 
            }
            catch (Exception)
            {
                return false;
            }
        }

        public XmlElement ToXml(XmlDocument doc)
        {
            // A null document gives null rather than an exception.
            if (doc == null)
            {
                return null;
            }

            // Same shape as Persist with these differences: the id is written only when valid, the
            // auto-login flag and hashes are never included, and the element is returned without
            // being attached to the document.
            XmlElement eltRoot = doc.CreateElement("host");
            if (_idHost.IsValid)
            {
                eltRoot.SetAttribute("id", _idHost.ToString());
            }
            eltRoot.SetAttribute("last-email", _strLastLogin);
            foreach(string strEmail in _lastEmailList)
            {
                XmlElement lastEmailListElt = doc.CreateElement("last-email-list");
                lastEmailListElt.SetAttribute("email", strEmail);
                eltRoot.AppendChild(lastEmailListElt);
            }
            eltRoot.SetAttribute("port-listen", _nPortListen.ToString());
            eltRoot.SetAttribute("downloads-path", _strDownloadsPath);
            if (_fForceNonRoutable)
            {
                eltRoot.SetAttribute("non-routable", true.ToString());
            }
            eltRoot.SetAttribute("upstreamConnection", upstreamConnection.ToString());
            eltRoot.SetAttribute("upstreamConnectionSpeed", upstreamConnectionSpeed.ToString());
            eltRoot.SetAttribute("upstreamConnectionAllocation", upstreamConnectionAllocation.ToString());

            eltRoot.SetAttribute("key", _strKey);
            foreach (int port in _rgPortsConnect)
            {
                XmlElement eltPort = doc.CreateElement("port-connect");
                eltPort.InnerText = port.ToString();
                eltRoot.AppendChild(eltPort);
            }

            eltRoot.SetAttribute("auto-config-firewall", _fAutoConfigFirewall.ToString());
            return eltRoot;
        }

        public string LastLoginEmail
        {
            get
            {
                return _strLastLogin;
            }
        }

        public void SetLoggedInUser(User user, string email, bool fAutoLogin, string strPasswordHash, string strJalvetraPasswordHash)
        {
            // The hashes are stored whatever fAutoLogin is, but Persist writes them only when it
            // is true. The e-mail is added to the list only if new, and the file is saved at once.
            _fAutoLogin = fAutoLogin;
            _strLastLogin = email;
            _strPasswordHash = strPasswordHash;
            _strJalvetraPasswordHash = strJalvetraPasswordHash;
			if(!_lastEmailList.Contains(email))
			{
				_lastEmailList.Add(email);
			}
            Persist();
        }

        /// <summary>
        /// Synchronized like LoadUserSettings. Null is returned for a null user or a user from
        /// another host.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public UserSettings GetUserSettings(User user)
        {
            if (user == null || user.Host != this.Host)
            {
                return null;
            }

            UserSettings settings = (UserSettings) _mapUserSettings[user]; 

            // A missing entry is created in the database and initialized. If creation or
            // Initialize fails, null is returned and the map is left unchanged, so the next call
            // tries again.
            if (settings == null)
            {
                using (DBCon con = DBCon.GetConnection())
                {
                    settings = UserSettings.CreateNew(con, this, ChildMap, user);
                }

                if (settings == null)
                {
                    return null;
                }
                if (!settings.Initialize(user, GetUserSettingPath(user)))
                {
                    return null;
                }
                _mapUserSettings[user] = settings;
            }

            return settings;
        }

        //
        // Moves all downloads to the new location.
        //
        public int MoveAllDownloads(string strDownloadsPath, bool deleteOldCopies)
        {
            int movedDownloads = 0;

            // The target folder is created first, so every user's moves have somewhere to go.
            Directory.CreateDirectory(strDownloadsPath);

            foreach (UserSettings userSettings in _mapUserSettings.Values)
            {
                // The result is the sum of the move counts returned by each mapped user's
                // settings.
                movedDownloads += userSettings.MoveDownloads(strDownloadsPath, deleteOldCopies);
            }

            // The field is set directly, not through DownloadsPath, so no registry write happens
            // and HostSettingsChanged is not raised.
            _strDownloadsPath = strDownloadsPath;

            return movedDownloads;
        }

        public int GetTotalDownloadsInProgress()
        {
            int total = 0;

            // Only users already in the map are counted. Settings that were never loaded add
            // nothing.
            foreach (UserSettings userSettings in _mapUserSettings.Values)
            {
                total += userSettings.Downloads.CountAllDownloadsInProgress();
            }

            return total;
        }

        public int GetTotalDownloadsWithStatus(string status)
        {
            int total = 0;

            foreach (UserSettings userSettings in _mapUserSettings.Values)
            {
                total += userSettings.Downloads.CountAllDownloadsWithStatus(status);
            }

            return total;
        }

        public int GetTotalUploadsInProgress()
        {
            int total = 0;

            foreach (UserSettings userSettings in _mapUserSettings.Values)
            {
                total += userSettings.Uploads.CountAllUploadsInProgress();
            }

            return total;
        }

        public int GetTotalSharedItems()
        {
            // The COUNT result from ExecuteScalar is cast straight to int.
            return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItemFile");
        }

        public int GetTotalSharedImageFiles()
        {
            return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItemFileImage");
        }

        public int GetTotalSharedAudioFiles()
        {
            return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItemFileAudio");
        }

        public int GetTotalSharedVideoFiles()
        {
            return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItemFileVideo");
        }

        public int GetTotalSharedOtherFiles()
        {
            // Computed as all file rows minus the image and audio counts, which runs three
            // separate queries.
            return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItemFile") - (GetTotalSharedImageFiles() + GetTotalSharedAudioFiles());
        }

        public int GetTotalPublicSharedFiles()
        {
            // Counts file rows whose strTags column is not NULL.
            return (int)DBCon.ExecuteScalar("SELECT COUNT (*) FROM tblItemFile WHERE strTags IS NOT NULL");
        }

        // add new upload to HostSettings
        // if _setRunningUploads already has the upload then resume it
        // if _setRunningUploads doesn't have the upload, add it
        internal void AddNewUpload(UserUpload ul)
        {
            // The set prevents duplicates: a known upload is just resumed, and a new one is added
            // and resumed.
            if (_setRunningUploads.Contains(ul))
            {
                ul.IsPaused = false;
            }
            else
            {
                _setRunningUploads.Add(ul);
                ul.IsPaused = false;
            }
        }

        internal void OnUploadStopped(UserUpload ul)
        {
            // The upload is dropped from both collections, and then any queued uploads are
            // started.
            _qPausedUploads.Remove(ul);
            _setRunningUploads.Remove(ul);
            RefreshQueuedUploads();
        }

        internal void RefreshQueuedUploads()
        {
            // Drains the queue in FIFO order. Every queued upload is moved to the running set and
            // unpaused, so none stay queued afterwards.
            while (_qPausedUploads.Count > 0)
            {
                UserUpload ul = (UserUpload) _qPausedUploads[0];
                _qPausedUploads.RemoveAt(0);
                _setRunningUploads.Add(ul);
                ul.IsPaused = false;
            }
        }

        internal ICollection Users
        {
            get
            {
                // A live view of the map's values, so it changes when users are loaded or created.
                return _mapUserSettings.Values;
            }
        }

        public int PortListen
        {
            get
            {
                return _nPortListen;
            }
            set
            {
                // The setter only changes memory; the value reaches Settings.xml on the next
                // Persist.
                _nPortListen = value;
            }
        }

        public string Key
        {
            get
            {
                return _strKey;
            }
        }

        public override SharingManager SharingManager
        {
            get
            {
                return _sm;
            }
        }

        public override ConnectionManager ConnectionManager
        {
            get
            {
                // Null when there is no SharingManager. Otherwise the value is whatever that
                // manager holds.
                SharingManager sm = this.SharingManager;
                if (sm == null)
                {
                    return null;
                }
                return sm.ConnectionManager;
            }
        }

        public ICollection ConnectPorts
        {
            get
            {
                return _rgPortsConnect;
            }
        }

        public bool ForceNonRoutable
        {
            get
            {
                return _fForceNonRoutable;
            }
        }

        public bool AutoLogin
        {
            get
            {
                return _fAutoLogin;
            }
            set
            {
                _fAutoLogin = value;
            }
        }

        public string PasswordHash
        {
            get
            {
                return _strPasswordHash;
            }
            set
            {
                _strPasswordHash = value;
            }
        }

        public string JalvetraPasswordHash
        {
            get
            {
                return _strJalvetraPasswordHash;
            }
            set
            {
                _strJalvetraPasswordHash = value;
            }
        }

        public bool AutoConfigFirewall
        {
            get
            {
                return _fAutoConfigFirewall;
            }
            set
            {
                _fAutoConfigFirewall = value;
            }
        }

        public Host Host
        {
            get
            {
                // Reads through ConnectionManager, so it needs a SharingManager and its connection
                // manager to be present.
                return ConnectionManager.Host;
            }
        }

        public delegate void HostSettingsChangedDelegate();
        public event HostSettingsChangedDelegate HostSettingsChanged;
        private void FireHostSettingsChanged()
        {
            // The null check skips raising when nobody has subscribed. In this class only the
            // DownloadsPath setter raises the event.
            if(HostSettingsChanged != null)
            {
                HostSettingsChanged();
            }
        }

        public string DownloadsPath
        {
            get
            {
                return _strDownloadsPath;
            }
            set
            {
                // Assigning the same path does nothing. A new path is stored, written to the
                // DownloadsDir registry value with failures ignored, and then announced through
                // HostSettingsChanged.
                if (_strDownloadsPath != value)
                {
                    _strDownloadsPath = value;
                    try
                    {
                        RegistryKey hkeyHost = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Grouper", true);
                        if (hkeyHost != null)
                        {
                            hkeyHost.SetValue("DownloadsDir", _strDownloadsPath);
                        }
                        hkeyHost.Close();
                    }
                    catch
                    {
                    }

                    FireHostSettingsChanged();
                }
            }
        }

        //
        // Getters and setters for upstream settings
        //
        public int UpstreamConnection 
        {
            get 
            {
                return upstreamConnection;
            }
            // Unlike the speed and allocation setters, this one does not touch the bandwidth
            // manager.
            set 
            {
                upstreamConnection = value;
            }
        }

        public int UpstreamConnectionSpeed 
        {
            get 
            {
                return upstreamConnectionSpeed;
            }
            set
            {
                // There is no clamping here; the bounds apply only on load. The new limit goes to
                // the bandwidth manager at once, for example 1000 Kbps at 90% gives 900.
                upstreamConnectionSpeed = value;

                if (ConnectionManager.BandwidthManager != null)
                {
                    ConnectionManager.BandwidthManager.MaxUpKbps = UpstreamKbpsLimit;
                }
            }
        }

        public int UpstreamConnectionAllocation 
        {
            get 
            {
                return upstreamConnectionAllocation;
            }
            set 
            {
                // Also unclamped. The recomputed limit is pushed to the bandwidth manager just as
                // the speed setter does.
                upstreamConnectionAllocation = value;

                if (ConnectionManager.BandwidthManager != null)
                {
                    ConnectionManager.BandwidthManager.MaxUpKbps = UpstreamKbpsLimit;
                }
            }
        }

        public int UpstreamKbpsLimit 
        {
            get 
            {
                // Speed times allocation as a fraction, with ties rounded to even by Math.Round.
                // For speed 101 at 50%: 101 × 0.5 = 50.5, which gives 50. For 512 at 90%: 460.8
                // gives 461.
                return (int) Math.Round(upstreamConnectionSpeed * (upstreamConnectionAllocation / 100F));
            }
        }

        public bool ReportStats
        {
            get
            {
                // True when the user's registry flag or the forced flag from Initialize is set.
                // The setter changes and stores only the user's flag, so it cannot switch off a
                // forced report.
                return _fReportStats || _fForceReportStats;
            }
            set
            {
                _fReportStats = value;
                WriteUsageReportingSettings();
            }
        }

        public bool TestStats
        {
            get
            {
                return _fTestStats;
            }
        }

        public override string SharedPath
        {
            get
            {
                // A host has no shared path of its own.
                return null;
            }
        }

        //
        // XML
        //

        public override string XmlName
        {
            get
            {
                // The XML name is "user", not "host".
                return "user";
            }
        }

        public override IBrowseMembership MyMembership
        {
            get
            {
                // The host has no browse membership, so null is returned.
                return null;
            }
        }

        public override UserSettings MyUserSettings
        {
            get
            {
                // The host has no user settings of its own; per-user settings come from
                // GetUserSettings.
                return null;
            }
        }

        //
        // SQL
        //

        internal static new SQLAdapter AdapterInstance =
            new SQLAdapter(SharedItem.AdapterInstance);

        /// <summary>
        /// Adapter for host items. It adds no fields of its own and reports the name "ItemHost" and
        /// the type ItemTypes.Host. The static instance wraps the base SharedItem adapter.
        /// </summary>
        internal new class SQLAdapter : SharedItem.SQLAdapter
        {
            public SQLAdapter(SharedItem.SQLAdapter parent) : base(parent) {}

            protected override void CreateFields()
            {
            }

            public override string   Name           { get { return "ItemHost"; } }
            public override ItemTypes TypeValue     { get { return ItemTypes.Host; } }
        }

        protected override SharedItem.SQLAdapter Adapter
        {
            get
            {
                // Every instance returns the one shared static adapter.
                return AdapterInstance;
            }
        }
    }
}
