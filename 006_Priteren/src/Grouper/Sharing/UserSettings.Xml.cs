/*
 * Fills a UserSettings from a database row or from the user element of user.xml. The row
 * constructor reads idUser after the base constructor has run, then looks the user up and gives it
 * an empty contact list. Initialize overwrites only the settings whose attribute reads
 * successfully, then rebuilds types and contacts from child elements. The public membership's
 * cached values are read only when _msPublic already exists at that point.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Drawing;
using System.Xml;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;

namespace Grouper.Sharing
{
	/// <summary>
	/// A user's settings read back: the row of the ItemUser table, and user.xml as ToXml writes it.
	/// </summary>
	public partial class UserSettings
	{
		/// <summary>
		/// parent must not be null, since its ConnectionManager is used to find the user.
		/// </summary>
		protected UserSettings(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader) : base(parent, mapResultSet, reader)
		{
			// The column is found by name, so its position in the row does not matter.
			_idUser = new UsersService.UserID(reader.GetInt32(reader.GetOrdinal("idUser")));
			// The user as the connection manager knows it; LoadUserSettings drops settings whose
			// user is unknown or on another host.
			_user = parent.ConnectionManager.GetUser(_idUser);
			// Starts empty here; Initialize replaces it with one built from user.xml's contacts
			// element.
			_contacts = new Contacts(_user);
		}

		/// <summary>
		/// Takes each attribute ToXml writes; an attribute that is missing or does not parse
		/// leaves the setting at its default.
		/// </summary>
		public void Initialize(User user, XmlElement elt)
		{
			_user = user;

			// Scratch out variables reused by every Read below; a field is assigned only when its
			// Read returns true.
			string str;
			bool f;
			int n;

			if (XmlUtils.Read(elt, "downloads-path", out str))
				_strDownloadsFolder = str;
			if (XmlUtils.Read(elt, "download-to-default", out str))
				_strDefaultDownloadToFolder = str;
			if (XmlUtils.Read(elt, "transfers-switch", out f))
				_fTransfersSwitch = f;
			if (XmlUtils.Read(elt, "filter-items", out f))
				_fFilterItems = f;
			if (XmlUtils.Read(elt, "showGetStarted", out f))
				showGetStarted = f;
			if (XmlUtils.Read(elt, "autoShowTellFriends", out f))
				autoShowTellFriends = f;
			if (XmlUtils.Read(elt, "showJalvetraGroupCreation", out f))
				showJalvetraGroupCreation = f;
			if (XmlUtils.Read(elt, "showVideoUploadDialog", out f))
				showVideoUploadDialog = f;
			if (XmlUtils.Read(elt, "concurrentDownloads", out n))
				_nConcurrentAutostartDownloads = n;
			if (XmlUtils.Read(elt, "StartPageIndex", out n))
				startPageIndex = n;
			if (XmlUtils.Read(elt, "TimeStampChat", out f))
				timeStampChat = f;
			if (XmlUtils.Read(elt, "AskToImportContacts", out f))
				askToImportContacts = f;
			if (XmlUtils.Read(elt, "showActivityGraph", out f))
				showActivityGraph = f;
			if (XmlUtils.Read(elt, "MyMediaFolders", out str))
				myMediaFolders = str;
			if (XmlUtils.Read(elt, "myGrooviesPath", out str))
				myGrooviesPath = str;
			if (XmlUtils.Read(elt, "showitemtooltips", out f))
				showItemTooltips = f;
			if (XmlUtils.Read(elt, "showdistributeduploads", out f))
				showDistributedUploads = f;
			if (XmlUtils.Read(elt, "searchmymusic", out f))
				searchMyMusic = f;
			if (XmlUtils.Read(elt, "FreshShareTime", out n))
				freshShareTime = n;

			Color color;
			if (XmlUtils.Read(elt, "imColor", out color))
				imColor = color;
			Font font;
			if (XmlUtils.Read(elt, "imFont", out font))
				imFont = font;

			if (XmlUtils.Read(elt, "UploadsStateString", out str))
				uploadsStateString = str;
			if (XmlUtils.Read(elt, "DownloadsStateString", out str))
				downloadsStateString = str;
			if (XmlUtils.Read(elt, "BrowserStateString", out str))
				browserStateString = str;
			if (XmlUtils.Read(elt, "ActivityHistoryListState", out str))
				activityHistoryListState = str;
			if (XmlUtils.Read(elt, "AutoPlayLocation", out str))
				autoPlayLocator = str;

			// Four comma-separated integers x, y, width, height: "10,20,800,600" gives
			// Rectangle(10, 20, 800, 600); any other count of parts, or a part that is not an
			// integer, keeps the old bounds.
			if (XmlUtils.Read(elt, "MainWindowBounds", out str))
			{
				string[] rgParts = str.Split(',');
				int x, y, cx, cy;

				if (rgParts.Length == 4 && int.TryParse(rgParts[0], out x) && int.TryParse(rgParts[1], out y)
					&& int.TryParse(rgParts[2], out cx) && int.TryParse(rgParts[3], out cy))
				{
					mainWindowBounds = new Rectangle(x, y, cx, cy);
				}
			}

			if (XmlUtils.Read(elt, "DownloadStructureUpdateQuestionAsked", out f))
				downloadStructureUpdateQuestionAsked = f;
			if (XmlUtils.Read(elt, "DownloadStructureDeleteOnUpdate", out f))
				downloadStructureDeleteOnUpdate = f;
			if (XmlUtils.Read(elt, "PlayerStateString", out str))
				playerStateString = str;
			if (XmlUtils.Read(elt, "MembersStateString", out str))
				membersStateString = str;
			if (XmlUtils.Read(elt, "GroupsStateString", out str))
				groupsStateString = str;
			if (XmlUtils.Read(elt, "NotifySettings", out str))
				notifySettings = str;

			uint uiPopupSettings;
			// Stored as an unsigned decimal string and cast to PopupFlags; a failed parse keeps
			// the old flags.
			if (XmlUtils.Read(elt, "popup-flags", out str) && uint.TryParse(str, out uiPopupSettings))
				popupSettings = (PopupFlags)uiPopupSettings;

			// The public membership's cached quota and signature video, and its pending e-mails.
			if (_msPublic != null)
			{
				// These Read results are not checked, so a missing attribute passes on whatever
				// value Read leaves in its out parameter.
				int cbQuotaUsage, cbQuota, idVideo, idVideoUploading;

				XmlUtils.Read(elt, "quota-usage", out cbQuotaUsage);
				XmlUtils.Read(elt, "quota", out cbQuota);
				XmlUtils.Read(elt, "signature-video", out idVideo);
				XmlUtils.Read(elt, "signature-video-uploading", out idVideoUploading);

				_msPublic.InitializeCachedSettings(new ItemLID((ItemIDValue)idVideo), new ItemLID((ItemIDValue)idVideoUploading), cbQuotaUsage, cbQuota);

				XmlElement eltPending = elt.SelectSingleNode("Pending") as XmlElement;
				if (eltPending != null)
					_msPublic.PendingFromXml(eltPending);
			}

			// A types element replaces _types whole; without one the existing types stay.
			XmlElement eltTypes = elt.SelectSingleNode("types") as XmlElement;
			if (eltTypes != null)
				_types = new MediaTypes(eltTypes);

			// Contacts are always rebuilt, so entries from before Initialize are dropped even when
			// there is no contacts element.
			_contacts = new Contacts(user);

			XmlElement eltContacts = elt.SelectSingleNode("contacts") as XmlElement;
			if (eltContacts != null)
			{
				foreach (XmlElement eltContact in eltContacts.SelectNodes("contact"))
				{
					string strEmail, strName;

					// A contact without an email is skipped; the name is optional and its Read
					// result is not checked.
					if (XmlUtils.Read(eltContact, "email", out strEmail))
					{
						XmlUtils.Read(eltContact, "name", out strName);
						_contacts.Add(strEmail, strName);
					}
				}
			}
		}
	}
}
