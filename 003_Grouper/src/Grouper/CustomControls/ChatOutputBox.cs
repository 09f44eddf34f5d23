/*
 * Shows chat text and turns shared items dragged onto it into clickable RTF links that the local
 * user and the chat peer or group both receive. A drop passes through DiscussListViewItems, which
 * checks the selection, groups the items by owner and group into a links XML, and hands it to
 * FormatLink. FormatLink joins a visible caption with a marker, a per-link GUID and the XML. When
 * a link is clicked, the handler finds that GUID in the box's Rtf, reads the XML back, resolves
 * the items through the browse manager and activates them. Init must run before any drop or click,
 * since it sets the shared App, peer and group and attaches those handlers.
 */
using System;
using System.Collections;

using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using BriraRex.Browsing;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Sharing;
using System.Runtime.InteropServices;
using Grouper.Network.UsersService;


namespace Grouper.CustomControls
{
	public class ChatOutputBox : ChatBox
	{

		/// <summary>
		/// Marker that separates this control's links from ordinary URLs; its length also gives the
		/// width of the GUID that follows it in a link.
		/// </summary>
		private static string GROUPER_LINK_ID = "B3B844FDAD7041078ADF2591893A9F93";
		private const string GROUPER_ID = "id=";
		private const string XML_START = "<links";
		private const string XML_END = "</links>";

		//Entity for the other user in the 1-on-1 chat.  Will be null if this is for a group chat.
		private User _otherUser;

		//Entity for the group.
		private Group _group;

		//Reference to shared info.
		private App _app;

		#region Local Variables

		/// <summary>
		/// Built in InitializeComponent, so the constructor must call that before assigning
		/// ContextMenu.
		/// </summary>
		private ContextMenu contextMenu;

		//Copy, Select All, Clear
		private MenuItem copyItem = new MenuItem("&Copy");
		private MenuItem selectAllItem = new MenuItem("Select &All");
		private MenuItem clearItem = new MenuItem("C&lear");
		/// <summary>
		/// A WinForms menu item with the caption "-" draws as a separator.
		/// </summary>
		private MenuItem sepItem = new MenuItem("-");

		private System.ComponentModel.Container components = null;

		#endregion

		public ChatOutputBox()
		{
			InitializeComponent();
			// Items are added in order Copy, Select All, separator, Clear.
			ContextMenu = contextMenu;
			copyItem.Click += new EventHandler(this.copyItem_Click);
			selectAllItem.Click += new EventHandler(this.selectAllItem_Click);
			clearItem.Click += new EventHandler(this.clearItem_Click);
			ContextMenu.MenuItems.Add(copyItem);
			ContextMenu.MenuItems.Add(selectAllItem);
			ContextMenu.MenuItems.Add(sepItem);
			ContextMenu.MenuItems.Add(clearItem);
		}

		/// <summary>
		/// Set up the environment.
		/// </summary>
		public void Init(
				App app,
				User otherUser,
				Group group )
		{
			_app = app;
			_otherUser = otherUser;
			_group = group;

			// Handlers are attached on each call, so calling Init twice would run each handler
			// twice per event.
			DragDrop += new DragEventHandler(ChatOutputBox_DragDrop);
			DragOver += new DragEventHandler(ChatOutputBox_DragOver);
			LinkClicked += new LinkClickedEventHandler(ChatOutputBox_LinkClicked);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			contextMenu = new System.Windows.Forms.ContextMenu();
			contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
		}

		public void ChatOutputBox_DragDrop(
				object sender,
				DragEventArgs e)
		{
			// Only ArrayList payloads are handled; any other drag data is ignored.
			if(e.Data.GetDataPresent(typeof(ArrayList)) == false)
				return;
			else
			{
				ArrayList listItem = (ArrayList)e.Data.GetData(typeof(ArrayList));
				this.DiscussListViewItems(listItem);
			}
		}

		public void DiscussListViewItems(ArrayList items)
		{
			if (items == null || items.Count == 0)
				return;

			ArrayList browseItems = new ArrayList();
			// Every element must be a GItem or the cast throws; entries whose Tag is not a browse
			// item are dropped.
			foreach (GItem item in items)
			{
				IBrowseItem browseItem = item.Tag as IBrowseItem;
				if (browseItem != null)
				{
					browseItems.Add(browseItem);
				}
			}

			if (browseItems.Count == 0)
				return;

			int folderCount = 0;
			int audioCount = 0;
			int otherCount = 0;
			IBrowseItem anItem = null;
			foreach (IBrowseItem aBrowseItem in browseItems)
			{
				// Keeps the first browse item, which names the link when only one item was
				// dragged.
				anItem = anItem ?? aBrowseItem;

				if (aBrowseItem is IBrowseFolder)
				{
					folderCount++;

					// check if the folder selection is the spefic case where you cannot send links
					if (folderCount > 1 || items.Count > 1)
					{
						EWM.MessageBox(
							"You can only send a link to one shared folder or to one or more shared files",
							"Invalid Selection",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);

						return;
					}
				}
				else if (aBrowseItem is IMusicItem)
				{
					audioCount++;
				}
				else
				{
					otherCount++;
				}

				// In a one-to-one chat the peer must belong to each item's group; in a group chat
				// each item must come from this chat's group.
				if (_otherUser != null)
				{
					// Make sure conversation peer is a member of all groups involved.
					if (_otherUser.IsMemberOf(aBrowseItem.Group) == false)
					{
						EWM.MessageBox(
							"The user, "
							+ _otherUser.Nickname

							+ " is not member of the group, "
							+ aBrowseItem.Group

							+ ". You can only send files links to group members.",
							"Can not send link",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);

						return;
					}
				}
				else
				{
					// Cannot post links outside their source group
					if(aBrowseItem.Group != _group)
					{
						EWM.MessageBox(
							"You can only send links to files that you are sharing in the group, " + _group.Name + ".",
							"Can not send link",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
						return;
					}
				}
			}

			// Groups the items by owner and group so each pair becomes one membership element
			// carrying that pair's user and group IDs.
			BrowseManager.UserGroupFactorizer fact = new BrowseManager.UserGroupFactorizer(_app.BrowseManager);
			foreach (IBrowseItem item in browseItems)
			{
				fact.Add(item.Owner, item.Group, item);
			}
			XmlDocument xml = new XmlDocument();
			xml.AppendChild(xml.CreateElement("links"));
			foreach (IBrowseMembership membership in fact.Memberships)
			{
				XmlElement membershipEl = (XmlElement) xml.DocumentElement.AppendChild(xml.CreateElement("membership"));
				membershipEl.SetAttribute("user", membership.Owner.ID.ToString());
				membershipEl.SetAttribute("group", membership.Group.ID.ToString());
				foreach (IBrowseItem item in fact.GetTagsFor(membership))
				{
					XmlElement itemEl = item.GetRootedXml(xml, membershipEl);
					// Marks the chosen item so the click handler's match='1' query can tell it
					// from any other elements GetRootedXml adds.
					if (itemEl != null)
						itemEl.SetAttribute("match", "1");
				}
			}

			string linkText, postedText;
			StringBuilder msg = new StringBuilder();
			if (items.Count == 1)
			{
				// Spaces become underscores and parts are joined by two backslashes, so an item "a
				// b.mp3" owned by "Some One" in "Team A" gives "Team_A\\Some_One\\a_b.mp3".
				linkText = anItem.Group.Name.Replace(" ", "_")
						+ @"\\" + anItem.Owner.Nickname.Replace(" ", "_")
						+ @"\\" + anItem.Name.Replace(" ", "_");

				if (folderCount == 1)
					msg.Append("Click to browse this shared folder: ");
				else if (audioCount == 0)
					msg.Append("Click to download this shared file: ");
				else
					msg.Append("Click to stream this shared audio file: ");
			}
			else
			{
				// Folders never reach this branch, since a folder with other entries was rejected
				// above; with 2 audio and 3 other items the third case gives
				// "2_shared_audio_files_and_3_downloadable_shared_files".
				if (audioCount == 0)
				{
					linkText = items.Count + "_shared_files";
					msg.Append("Click to download these shared files: ");
				}
				else if (otherCount == 0)
				{
					linkText = items.Count + "_shared_audio_files";
					msg.Append("Click to add these shared audio files to your playlist: ");
				}
				else
				{
					linkText = audioCount + "_shared_audio_files_and_" + otherCount + "_downloadable_shared_files";
					msg.Append("Click to download the shared files and to add the shared audio files to your playlist: ");
				}
			}
			
			postedText = FormatLink(msg.ToString(), linkText, xml);
			// The link is shown locally under the current user's nickname before being sent to the
			// peer or to the group.
			this.AppendRtfMessage(_app.CurrentUser.Nickname + ":", postedText);
			if (_otherUser != null)
				_app.IMManager.SendChatRtfText(_otherUser, postedText);
			else
				_app.Commands.SendChatText(_group, null, postedText, UserIMStatus.Available);

		}

		private string FormatLink(string strText, string strLink, XmlDocument doc)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(RTF_HEADER);
			sb.Append(GetFontTable(Font));
			sb.Append(GetColorTable(textColor, RtfColor.LightBlue));

			StringBuilder text = new StringBuilder(strText);
			// The text passed on is the caption, a space, four backslash characters, the link
			// text, "\v ", "id=", the marker, a new 32-character GUID and the XML.
			text.Append(" \\\\\\\\");
			text.Append(strLink);
			text.Append(@"\v ");
			text.Append(GROUPER_ID);
			text.Append(GROUPER_LINK_ID);
			// A fresh GUID per link lets the click handler find this link's own XML even when the
			// Rtf holds several links.
			text.Append(System.Guid.NewGuid().ToString("N"));
			text.Append(doc.OuterXml);
			sb.Append(GRichText.GetDocumentArea(text.ToString(), Font));

			return sb.ToString();
		}

		public void ChatOutputBox_DragOver(
				object sender,
				DragEventArgs e)
		{
			// Starts as refused, so every early return below shows the no-drop cursor.
			e.Effect = DragDropEffects.None;

			if(e.Data.GetDataPresent(typeof(ArrayList)) == false)
				return;
			else
			{
				ArrayList listItem = (ArrayList)e.Data.GetData(typeof(ArrayList));
				if (listItem == null || listItem.Count == 0)
					return;

				if (_group != null)
				{
					foreach (GItem file in listItem)
					{
						IBrowseItem browseItem = file.Tag as IBrowseItem;
						if (browseItem == null)
							return;

						// The refusal cursor is the only feedback here. A modal warning would
						// interrupt the drag loop.
						if (_group != browseItem.Group)
						{
							return;
						}
					}
				}
				else
				{
					// With no group, the peer must be set and must belong to each item's group;
					// the folder rule is only checked on drop, which may still warn.
					foreach (GItem item in listItem)
					{
						IBrowseItem file = item.Tag as IBrowseItem;
						if (file == null)
							return;

						if(_otherUser.IsMemberOf(file.Group) == false)
						{
							return;
						}
					}
				}
			}

			e.Effect = DragDropEffects.Copy;
		}

		private void ChatOutputBox_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// Link text without the marker is treated as a URL and handed to the browse command.
			int idIndex = e.LinkText.LastIndexOf(GROUPER_LINK_ID);
			if (idIndex == -1)
			{
				_app.Commands.BrowseUrlCommand(e.LinkText);
				return;
			}

			string xmlText = null;
			try
			{
				// Takes the 32 characters after the marker, which is the GUID, since the marker
				// and an "N" GUID are both 32 characters long.
				string linkId = e.LinkText.Substring(idIndex + GROUPER_LINK_ID.Length, GROUPER_LINK_ID.Length);
				int linkIndex = Rtf.IndexOf(linkId);
				if (linkIndex == -1)
					return;
				// Searches for the XML only after the GUID, so the links element that follows this
				// link is the one read.
				int startIndex = Rtf.IndexOf(XML_START, linkIndex + GROUPER_LINK_ID.Length);
				if (startIndex == -1)
					return;
				int endIndex = Rtf.IndexOf(XML_END, startIndex) + XML_END.Length;
				if (endIndex == -1)
					return;
				xmlText = Rtf.Substring(startIndex, endIndex - startIndex);
			}
			catch
			{
				// Any substring range error leaves the click without effect.
				return;
			}

			XmlDocument doc = new XmlDocument();
			// A null resolver stops loading from fetching external DTDs or entities.
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(xmlText);
			}
			catch (XmlException)
			{
				return;
			}

			ArrayList browseItems = new ArrayList();
			foreach (XmlElement membershipEl in doc.DocumentElement.SelectNodes("membership"))
			{
				UserID ownerID;
				GroupID groupID;
				if (XmlUtils.Read(membershipEl, "user", out ownerID)
						&& XmlUtils.Read(membershipEl, "group", out groupID))
				{
					IBrowseMembership ownedGroup = _app.BrowseManager.GetMembership(ownerID, groupID);

					// Skip this membership if the user is not a member of group
					if (ownedGroup == null)
						continue;

					RemoteMembership rm = ownedGroup as RemoteMembership;
					if (rm != null)
					{
						// Remote trees merge the sent XML and add the matched items to
						// browseItems; local memberships look up each matched element by its id.
						rm.MergeTree(membershipEl, true, browseItems);
					}
					else if (ownedGroup is Membership)
					{
						foreach (XmlElement itemEl in membershipEl.SelectNodes(".//*[@match = '1']"))
						{
							ItemLUID luid;
							if (XmlUtils.Read(itemEl, "id", out luid))
							{
								IBrowseItem item = ownedGroup.FindItem(luid);
								if (item != null)
									browseItems.Add(item);
							}
						}
					}
				}
			}

			GShareBrowser browser = App.AppInstance.PrimaryWindow.View.ShareBrowser;
			foreach (IBrowseItem item in browseItems)
			{

				// Null entries in the list are reported as no longer available.
				if(item == null)
				{
					AppendTextAsRtf("An item is no longer available\n", Font, RtfColor.Red);
				}
				else
				{
					// Music items always report a stream start whatever ActivateItem returns;
					// other items report a download started when it returns true.
					bool active = browser.ActivateItem(item, true, null);
					if (item is IMusicItem)
					{
						AppendTextAsRtf("Music Stream Started\n", Font, RtfColor.Red);
					}
					else if (active)
					{
						AppendTextAsRtf(string.Format("Download of {0} started.\n", item.Name), Font, RtfColor.Red);
					}
					else
					{
						UserDownloads dls = App.SharingMgr.GetDownloads(App.AppInstance.CurrentUser);
						// When activation returned false, an unfinished download for the item
						// reports progress; otherwise the item is reported as opening.
						if (dls != null
								&& dls.GetDownload(item.ID) != null
								&& !dls.GetDownload(item.ID).IsCompleted)
						{
							AppendTextAsRtf(string.Format("Download in progress for {0}.\n", item.Name), Font, RtfColor.Red);
						}
						else
						{
							AppendTextAsRtf(string.Format("Opening {0}.\n", item.Name), Font, RtfColor.Red);
						}
					}
				}
			}
		}

		private void contextMenu_Popup(object sender, EventArgs e)
		{
			// Recomputed each time the menu opens, so Copy needs a selection and Select All and
			// Clear need some text.
			copyItem.Enabled = SelectedText != null && SelectedText.Length > 0;
			selectAllItem.Enabled = Text != null && Text.Length > 0;
			clearItem.Enabled = Text != null && Text.Length > 0;
		}

		private void copyItem_Click(object sender, EventArgs e)
		{
			Copy();
		}

		private void selectAllItem_Click(object sender, EventArgs e)
		{
			SelectAll();
		}

		private void clearItem_Click(object sender, EventArgs e)
		{
			Clear();
		}

	}
}
