using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BriraRex.Core
{
	/// <summary>
	/// The program: one instance a process, reached by every screen through AppInstance. This part
	/// holds the start, the settings kept under the user's registry key, the data folders and the
	/// window messages; App.Network.cs holds the managers and the login state, App.Windows.cs the
	/// screens.
	/// </summary>
	public partial class App
	{
		#region Window messages
		/// <summary>
		/// Messages another instance (or the browser plug-in and the autoplay handler) posts to the
		/// primary window; WM_APP based.
		/// </summary>
		public const int WM_GROUPER_ACTIVATE = 0x8000 + 0x101;
		public const int WM_GROUPER_FIREFOX_GURL = 0x8000 + 0x102;
		public const int WM_GROUPER_AUTOPLAY = 0x8000 + 0x103;
		#endregion

		#region Static members
		private static App _appInstance = null;
		private static bool _fFpuResetMissing = false;

		public static App AppInstance
		{
			get { return _appInstance; }
		}

		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void _fpreset();

		/// <summary>
		/// Puts the floating point unit back to the state .NET expects; native components (the
		/// media player, DirectShow filters) change the control word and leave it.
		/// </summary>
		public static void FixFPU()
		{
			if (_fFpuResetMissing)
				return;
			try
			{
				_fpreset();
			}
			catch (DllNotFoundException)
			{
				_fFpuResetMissing = true;
			}
			catch (EntryPointNotFoundException)
			{
				_fFpuResetMissing = true;
			}
		}

		/// <summary>
		/// The folder finished downloads are moved to, under the user's documents.
		/// </summary>
		public static string DownloadedFilesFolder
		{
			get
			{
				string strPath = _appInstance != null ? _appInstance.GetSetting("DownloadsFolder", null) : null;
				if (strPath == null || strPath.Length == 0)
					strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Grouper Downloads");
				if (!Directory.Exists(strPath))
					Directory.CreateDirectory(strPath);
				return strPath;
			}
		}

		/// <summary>
		/// Writes the report to the error log in the data folder; fShow also tells the user.
		/// </summary>
		public static void SendErrorReport(string strMessage, Exception excp, bool fShow)
		{
			try
			{
				string strFolder = _appInstance != null ? _appInstance.DataFolderPath : Path.GetTempPath();
				File.AppendAllText(Path.Combine(strFolder, "errors.log"),
					DateTime.Now.ToString("u") + " " + strMessage + (excp != null ? Environment.NewLine + excp.ToString() : "") + Environment.NewLine);
			}
			catch (IOException)
			{
			}
			if (fShow)
				MessageBox.Show(strMessage + (excp != null ? "\n\n" + excp.Message : ""), "Grouper", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// A failure told by a result code (or another detail) rather than an exception.
		/// </summary>
		public static void SendErrorReport(string strMessage, object detail, bool fShow)
		{
			SendErrorReport(strMessage + " (" + detail + ")", null, fShow);
		}

		public static void SendErrorReport(string strMessage)
		{
			SendErrorReport(strMessage, null, false);
		}

		[STAThread]
		public static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			App app = new App(args);
			return app.Run();
		}
		#endregion

		#region Fields
		private const string RegistryPath = @"Software\Grouper";

		private string[] _rgstrArgs;
		private string _strDataFolderPath;
		private string _strCmdLinePlaylistFile = null;
		private bool _fDebugging = false;
		private bool _fTesting = false;
		private bool _fShowDiagnostics = false;
		private bool _fIgnoreActivateMessage = false;
		private bool _fMinimized = false;
		private Icon _icon = null;
		private Form _invokeForm = null;
		private Hashtable _brandedParameters = new Hashtable();
		private Hashtable _settingOverrides = new Hashtable();
		#endregion

		public App(string[] args)
		{
			_appInstance = this;
			_rgstrArgs = args != null ? args : new string[0];
			ParseCommandLine(_rgstrArgs);

			_strDataFolderPath = GetSetting("DataFolder", null);
			if (_strDataFolderPath == null || _strDataFolderPath.Length == 0)
				_strDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Grouper");
			if (!Directory.Exists(_strDataFolderPath))
				Directory.CreateDirectory(_strDataFolderPath);

			LoadBrandedParameters();
		}

		#region Start and stop
		/// <summary>
		/// Creates the managers, then runs the screens until the user shuts the program down.
		/// </summary>
		public int Run()
		{
			// The splash shows while the host starts (the users service is asked, the database
			// opened); the screens close it.
			_splash = BriraRex.Forms.GSplash.Start();
			int nExit = Start();
			if (nExit != 0)
			{
				CloseSplash();
				return nExit;
			}

			RunWindows();
			CloseSplash();

			Shutdown();
			return 0;
		}

		/// <summary>
		/// Everything before the first screen: the form other threads reach the screens through,
		/// then the managers. 0 when the program can go on, else its exit code.
		/// </summary>
		public int Start()
		{
			FixFPU();
			_invokeForm = new Form();
			_invokeForm.ShowInTaskbar = false;
			IntPtr h = _invokeForm.Handle;

			int nExit = 0;
			CreateManagers(ref nExit);
			return nExit;
		}

		private BriraRex.Forms.GSplash _splash = null;

		/// <summary>
		/// Closes the start's splash, once.
		/// </summary>
		public void CloseSplash()
		{
			if (_splash == null)
				return;
			_splash.ReallyClose();
			_splash = null;
		}

		partial void CreateManagers(ref int nExit);
		partial void RunWindows();
		partial void ShutdownManagers();

		private bool _fShutDown = false;

		/// <summary>
		/// Stops the managers and ends the message loop. Safe to call more than once.
		/// </summary>
		public void Shutdown()
		{
			if (_fShutDown)
				return;
			_fShutDown = true;

			ShutdownManagers();

			if (_notifyIcon != null)
				_notifyIcon.Dispose();
			if (_invokeForm != null && !_invokeForm.IsDisposed)
				_invokeForm.Dispose();
			Application.ExitThread();
		}

		public bool IsShutDown
		{
			get { return _fShutDown; }
		}

		private void ParseCommandLine(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				string str = args[i];
				switch (str.ToLower())
				{
					case "-debug":
						_fDebugging = true;
						break;
					case "-test":
						_fTesting = true;
						break;
					case "-diag":
						_fShowDiagnostics = true;
						break;
					case "-minimized":
						_fMinimized = true;
						break;
					case "-data":
						if (i + 1 < args.Length)
							_settingOverrides["DataFolder"] = args[++i];
						break;
					case "-service":
						if (i + 1 < args.Length)
							_settingOverrides["UsersServiceURL"] = args[++i];
						break;
					case "-site":
						if (i + 1 < args.Length)
							_settingOverrides["PublicSiteURL"] = args[++i];
						break;
					default:
						// A playlist or media file given on the command line is played once the
						// window is up.
						if (!str.StartsWith("-") && File.Exists(str))
							_strCmdLinePlaylistFile = str;
						break;
				}
			}
		}
		#endregion

		#region Settings
		/// <summary>
		/// A string setting kept under HKCU\Software\Grouper; -data, -service and -site on the
		/// command line override DataFolder, UsersServiceURL and PublicSiteURL for this run.
		/// </summary>
		public string GetSetting(string strName, string strDefault)
		{
			if (_settingOverrides.ContainsKey(strName))
				return (string) _settingOverrides[strName];
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
			{
				object o = key.GetValue(strName);
				return o != null ? o.ToString() : strDefault;
			}
		}

		public void SetSetting(string strName, string strValue)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
			{
				if (strValue == null)
					key.DeleteValue(strName, false);
				else
					key.SetValue(strName, strValue);
			}
		}

		public int GetSetting(string strName, int nDefault)
		{
			string str = GetSetting(strName, null);
			int n;
			if (str != null && int.TryParse(str, out n))
				return n;
			return nDefault;
		}

		public bool GetSetting(string strName, bool fDefault)
		{
			string str = GetSetting(strName, null);
			bool f;
			if (str != null && bool.TryParse(str, out f))
				return f;
			return fDefault;
		}

		/// <summary>
		/// The web site's address; a setting, on this machine pointing at the local stand-in.
		/// </summary>
		public string PublicSiteURL
		{
			get
			{
				string str = GetSetting("PublicSiteURL", "http://127.0.0.1:8731/");
				if (!str.EndsWith("/"))
					str += "/";
				return str;
			}
		}

		/// <summary>
		/// The users web service address handed to the ConnectionManager.
		/// </summary>
		public string UsersServiceURL
		{
			get { return GetSetting("UsersServiceURL", "http://127.0.0.1:8731/PriterenWebService/UsersService.asmx"); }
		}

		/// <summary>
		/// The web mail and messenger address books' address ({0}: gmail, yahoo or msn), handed to
		/// the contacts import; by default on the web site.
		/// </summary>
		public string AddressBookURL
		{
			get { return GetSetting("AddressBookURL", PublicSiteURL + "contacts/{0}.csv"); }
		}

		/// <summary>
		/// The port the host listens on for its peers; 0 lets the ConnectionManager choose.
		/// </summary>
		public int ServerPort
		{
			get { return GetSetting("ServerPort", 0); }
		}

		public int Distro
		{
			get { return GetSetting("Distro", 0); }
		}

		/// <summary>
		/// Seconds between checks for new invitations.
		/// </summary>
		public int InvitesInterval
		{
			get { return GetSetting("InvitesInterval", 300); }
		}

		public bool AllowAccountTransfer
		{
			get { return GetSetting("AllowAccountTransfer", true); }
		}

		public bool CreateGroupValidation
		{
			get { return GetSetting("CreateGroupValidation", true); }
		}

		public bool ShowNotifyCommands
		{
			get { return GetSetting("ShowNotifyCommands", true); }
		}

		public string DataFolderPath
		{
			get { return _strDataFolderPath; }
		}

		public string CmdLinePlaylistFile
		{
			get { return _strCmdLinePlaylistFile; }
			set { _strCmdLinePlaylistFile = value; }
		}

		public bool DebuggingEnabled
		{
			get { return _fDebugging; }
		}

		public void EnableDebugging()
		{
			_fDebugging = true;
		}

		public bool Testing
		{
			get { return _fTesting; }
		}

		public bool ShowDiagnostics
		{
			get { return _fShowDiagnostics; }
			set { _fShowDiagnostics = value; }
		}

		public bool StartMinimized
		{
			get { return _fMinimized; }
		}

		public bool IgnoreActivateMessage
		{
			get { return _fIgnoreActivateMessage; }
			set { _fIgnoreActivateMessage = value; }
		}

		/// <summary>
		/// The build number; the updater's manifests compare against it.
		/// </summary>
		public int Build
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.Build; }
		}

		public string ShortVersion
		{
			get
			{
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major + "." + v.Minor + "." + v.Build;
			}
		}

		/// <summary>
		/// The program's icon, for every window that shows one.
		/// </summary>
		public Icon Icon
		{
			get
			{
				if (_icon == null)
				{
					try
					{
						_icon = Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
					}
					catch (Exception)
					{
					}
					if (_icon == null)
						_icon = SystemIcons.Application;
				}
				return _icon;
			}
		}

		/// <summary>
		/// A hidden form made on the start thread; other threads Invoke through it to reach the
		/// screens.
		/// </summary>
		public Form InvokeForm
		{
			get { return _invokeForm; }
		}
		#endregion

		#region Branded parameters
		/// <summary>
		/// The parameters of the brand this copy was given: the built-in ones, then a
		/// branding.xml in the program's folder, if any, overriding them.
		/// </summary>
		private void LoadBrandedParameters()
		{
			_brandedParameters["SearchHomePage"] = PublicSiteURL + "search/";
			_brandedParameters["DefaultSearchString"] = PublicSiteURL + "search/?q={0}{1}";
			_brandedParameters["MusicSearchString"] = PublicSiteURL + "search/music.aspx?q={0}{1}";
			_brandedParameters["ImageSearchString"] = PublicSiteURL + "search/images.aspx?q={0}{1}";
			_brandedParameters["VideoSearchString"] = PublicSiteURL + "search/videos.aspx?q={0}{1}";
			_brandedParameters["DefaultSearchStringAll"] = "false";
			_brandedParameters["MusicSearchStringAll"] = "false";
			_brandedParameters["ImageSearchStringAll"] = "false";
			_brandedParameters["VideoSearchStringAll"] = "false";

			string strPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "branding.xml");
			if (!File.Exists(strPath))
				return;
			try
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.Load(strPath);
				foreach (System.Xml.XmlNode node in doc.DocumentElement.ChildNodes)
				{
					if (node is System.Xml.XmlElement)
						_brandedParameters[node.Name] = node.InnerText;
				}
			}
			catch (System.Xml.XmlException excp)
			{
				SendErrorReport("branding.xml could not be read", excp, false);
			}
		}

		public string GetBrandedParameterAsString(string strName)
		{
			return _brandedParameters[strName] as string;
		}

		public bool GetBrandedParameterAsBool(string strName)
		{
			string str = GetBrandedParameterAsString(strName);
			bool f;
			return str != null && bool.TryParse(str, out f) && f;
		}
		#endregion
	}
}
