using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Runtime.CompilerServices;

using Grouper.Network;
using Grouper.Network.UsersService;

namespace BriraRex.Core {

	/// <summary>
	/// This object gets updated when priteren.com updates a file that it hosts.  There are currently no checks for malformed or incorrect data.
	/// It is currently used to set up the default contents of labels that appear when the user is on his own page in one of our tabs. 
	/// </summary>
	public class GlobalSettings {
		#region Constructors
		/// <summary>
		/// Constructor.  Performs updates at startup.
		/// </summary>
		public GlobalSettings(App app) {
			_app = app;
			// The first fetch runs synchronously in the constructor and can block for up to about
			// 10 seconds per attempt.
			UpdateSettings();
			InitializeAutoUpdate();
		}

		void UpdateGlobalSettingsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			UpdateSettings();
			// The interval is re-read after every update so that a changed Frequency from the
			// server takes effect. For example, 24 gives 24*60*60*1000 = 86,400,000 ms. This is
			// int arithmetic, so a Frequency above 24 overflows, and a value of zero or less makes
			// the Interval assignment throw.
			_updateGlobalSettingsTimer.Interval = _checkSettingsFrequency*60*60*1000;
		}
		#endregion

		#region Timer
		/// <summary>
		/// Sets up the timer that periodically checks the settings for updates
		/// </summary>
		private void InitializeAutoUpdate() {
			_updateGlobalSettingsTimer = new System.Timers.Timer();
			_updateGlobalSettingsTimer.Interval = _checkSettingsFrequency*60*60*1000; // Settings will be checked for udpates in ms
			_updateGlobalSettingsTimer.Elapsed+= new System.Timers.ElapsedEventHandler(UpdateGlobalSettingsTimer_Elapsed);
			_updateGlobalSettingsTimer.Enabled = true;
		}
		#endregion

		/// <summary>
		/// updates the object with settings from priteren.com
		/// </summary>
		private void UpdateSettings() {
			string strRealUrl = _app.PublicSiteURL + "settings/GlobalSettings.xml";
            string strTmpFile = Path.Combine(App.AppInstance.DataFolderPath, "GlobalSettings.xml");

            int nTry = 0;
            do {
                // A zero max age makes every call check the server again. The result tells whether
                // the file was found and whether it changed.
                CachedWebFileAsyncResult result = new CachedWebFileAsyncResult(strRealUrl, strTmpFile, new TimeSpan(0), null, null);
                // The wait is capped at 10 seconds. After a timeout the result is read as it
                // stands.
                result.AsyncWaitHandle.WaitOne(10000, false);
				// Parsing is skipped when the file is missing, or when it is unchanged and
				// settings are already loaded. An empty table forces the cached file to be parsed
				// on the first run.
				if (!result.Found || (!result.FileChanged && _settings.Count != 0)) {
					break;
				}
				try {
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.Load( strTmpFile );
					XmlNodeList xmlItems = xmlDoc.SelectNodes( "/GlobalSettings/GettingStarted/Choice" );
					foreach ( XmlElement item in xmlItems ) {
						try {
							string strName = item["Name"].InnerText; 
							string strCommand = item["Command"].InnerText;
							string strText = item["Text"].InnerText;
							string strDescription = item["Description"].InnerText;
							// Items are keyed by Name, and a repeated name overwrites the earlier
							// one. An item missing any child element is skipped on its own.
							_settings[strName] = new GettingStartedItem(strCommand, strText, strDescription);
						} catch {}
					}

					//get the video sharing rules
					XmlElement xmlSettingsFile = xmlDoc.SelectSingleNode( "/GlobalSettings/VideoSharing" ) as XmlElement;
					if(xmlSettingsFile != null)
					{
						try
						{
							bool bEnabled = Convert.ToBoolean(xmlSettingsFile["Enabled"].InnerText);
							int nMaxFileSize = Convert.ToInt32(xmlSettingsFile["MaxFileSize"].InnerText);
							int nTotalSize = Convert.ToInt32(xmlSettingsFile["TotalSize"].InnerText);
							int nVideoDuration = Convert.ToInt32(xmlSettingsFile["VideoDuration"].InnerText);
							string strVideoFileTypes = xmlSettingsFile["FileTypes"].InnerText;
							// The rules are replaced only when every field parses. Otherwise the
							// previous rules remain.
							_videoSharingRules = new VideoSharingRules(bEnabled, nMaxFileSize, nTotalSize, nVideoDuration, strVideoFileTypes);
						}
						catch{}
					}

					//Get the frequency to check the settings file
					XmlElement xmlSettingsCheckSettings = xmlDoc.SelectSingleNode( "/GlobalSettings/CheckSettings" ) as XmlElement;
					if(xmlSettingsCheckSettings != null )
					{
						// This has no inner catch, so a bad value sends control to the outer
						// catch. That catch deletes the cached file and retries.
						_checkSettingsFrequency = Convert.ToInt32(xmlSettingsCheckSettings["Frequency"].InnerText);
					}

					//get the cast of thousands
					XmlElement xmlSettingsCastOfThousands = xmlDoc.SelectSingleNode( "/GlobalSettings/CastOfThousands" ) as XmlElement;
					if(xmlSettingsCastOfThousands != null )
					{
						_castOfThousands = xmlSettingsCastOfThousands["Cast"].InnerText;
					}
						
				} catch( Exception ) {
					// this is bad, so reset the damned file cache
					File.Delete(strTmpFile);
					continue; // try again, good luck buddy.
				}
				// notify my adoring public of this change
				if ( result.FileChanged && OnSettingsChanged != null ) {
				    OnSettingsChanged(); 
				}
				return; // no need to try again
			} while (nTry++ < MAX_TRIES);
		}
		/// <summary>
		/// Getting Started Item
		/// This object makes up one of the three trouble shooting items offered to the users in their getting started section
		/// </summary>
		public class GettingStartedItem {
			public string Command;
			public string Text;
			public string Description;

			internal GettingStartedItem(string _command, string _text, string _description) {
				Command= _command;
				Text = _text;
				Description = _description;
			}
		}

		/// <summary>
		/// This object holds the rules for video file sharing
		/// </summary>
		public class VideoSharingRules
		{
			public bool UseVideoSharingRules;
			public int MaxFileSize;
			public int TotalSize;
			public int VideoDuration;
			public string AcceptableVideoFileTypes;

			public VideoSharingRules(bool _enabled, int _fileSize, int _totalSize, int _duration, string _fileTypes)
			{
				UseVideoSharingRules = _enabled;
				MaxFileSize = _fileSize;
				TotalSize = _totalSize;
				VideoDuration = _duration;
				AcceptableVideoFileTypes = _fileTypes;
			}
		}

        /// <summary>
        /// OnSettingsChangedDelegate 
        /// Raised when a changed settings file has been loaded
        /// </summary>
        public delegate void OnSettingsChangedDelegate();
        /// <summary>
        /// This event is static, so handlers attached here receive changes from every
        /// GlobalSettings instance.
        /// </summary>
        public static event OnSettingsChangedDelegate OnSettingsChanged;

		#region Properties
		/// <summary>
		/// 'Getting Started' trouble shooting item one
		/// </summary>
		public GettingStartedItem Choice1 {
			get {
				// The Hashtable indexer returns null for a missing key, so the placeholder item is
				// returned until the settings file supplies an item with this name.
				GettingStartedItem cmd = _settings["Choice1"] as GettingStartedItem;
				if (cmd != null) {
					return cmd;
				}
				return new GettingStartedItem(null, "Ooops - Couldn't find settings file on priteren.com", "this only works against staging.example right now");
			}
		}

		/// <summary>
		/// 'Getting Started' trouble shooting item two
		/// </summary>
		public GettingStartedItem Choice2 {
			get {
				GettingStartedItem cmd = _settings["Choice2"] as GettingStartedItem;
				if (cmd != null) {
					return cmd;
				}
				return new GettingStartedItem(null, "Ooops - Couldn't find settings file on priteren.com", "this only works against staging.example right now");
			}
		}

		/// <summary>
		/// 'Getting Started' trouble shooting item three
		/// </summary>
		public GettingStartedItem Choice3 {
			get {
				GettingStartedItem cmd = _settings["Choice3"] as GettingStartedItem;
				if (cmd != null) {
					return cmd;
				}
				return new GettingStartedItem(null, "Ooops - Couldn't find settings file on priteren.com", "this only works against staging.example right now");
			}
		}

		/// <summary>
		/// The video sharing rules
		/// </summary>
		public VideoSharingRules VideoSharing
		{
			get {
				// Until valid rules are loaded, disabled rules with zero limits are returned and
				// cached.
				if(_videoSharingRules == null)
					_videoSharingRules = new VideoSharingRules( false, 0, 0, 0, "" );
				return _videoSharingRules;
			}
		}

		public string CastOfThousands {
			get {
				return _castOfThousands;
			}
		}
		#endregion

		#region Members
		private VideoSharingRules _videoSharingRules;
		private string _castOfThousands;
		private int _checkSettingsFrequency = 24; //How often in hours should the client check to see if Global Settings are changed
		private Hashtable _settings = new Hashtable();
		private const int MAX_TRIES = 3;
		private App _app;

		/// <summary>
		/// This timer is used to update the settings
		/// </summary>
		private System.Timers.Timer _updateGlobalSettingsTimer;
		#endregion
    }
}
