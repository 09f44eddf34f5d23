/*
 * Builds one playlist entry from a library item, from a file path read through the shell, or from
 * a saved XML element. ToXml writes the entry out so that FromXml can restore it. Each entry holds
 * display tags (title, artist, album, duration in seconds and track), the group, owner and host
 * ids of its source, and whether a local copy exists. Url prefers a local file path and otherwise
 * serves the streaming name through the application's local HTTP port. Compare supplies a
 * per-column ordering for a sorted list view.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

using Grouper;
using BriraRex.Core;
using Grouper.Sharing;
using Grouper.Network;

using BriraRex.ProfileCache;
using Grouper.Network.UsersService;


namespace BriraRex.Player
{
	/// <summary>
	/// A single item in a playlist
	/// </summary>
	public class PlaylistItem
	{
		/// <summary>Virtual path in media library</summary>
		private string _strName;
		/// <summary>URL to use for playback, can change (null if local)</summary>
		private string _strUrl;
		/// <summary>
		/// Local path to item (null if not local)
		/// </summary>
		private string _strLocalPath;

		private string _strTitle;
		private string _strArtist;
		private string _strAlbum;
		/// <summary>
		/// Duration in whole seconds; 0 means unknown, and both DurationDisp and ToXml then leave
		/// it out.
		/// </summary>
		private int _nDuration;
		/// <summary>
		/// Track number; 0 means unknown, and both TrackDisp and ToXml then leave it out.
		/// </summary>
		private int _nTrack;

		private GroupID _idGroup;
		private UserID _idUser;
		private string _strNickname;
		private ItemLUID _parentFolder;
		private ItemLUID _fileID;

		private HostID _idHost;
		/// <summary>
		/// Read through Available, which also reports true whenever the item is local, whatever
		/// this flag holds.
		/// </summary>
		private bool _fAvailable;
		private string _strGroupName;
		/// <summary>
		/// True when a playable copy is on this machine; set by a type check, by the file path
		/// constructor, or by the lookups in FromXml.
		/// </summary>
		private bool _fLocal;

		/// <summary>
		/// This should only be used to create an item to load into an existing playlist
		/// </summary>
		internal PlaylistItem()
		{
		}

		/// <summary>
		/// The item counts as local only when it is a SharedAudioFile, and only then is a local
		/// path taken from it; Group, Owner, Owner.Host and ParentFolder are all dereferenced, so
		/// none may be null.
		/// </summary>
		public PlaylistItem(IMusicItem item)
		{
			// Duration and track stay 0 when the item lacks the property; when present, the stored
			// value is unboxed as int.
			int nDuration = 0;
			if(item.HasProperty(ItemProperties.Duration))
				nDuration = (int)item.GetProperty(ItemProperties.Duration);

			int nTrack = 0;
			if(item.HasProperty(ItemProperties.Track))
				nTrack = (int)item.GetProperty(ItemProperties.Track);

			bool fLocal = item is SharedAudioFile;

			_strName = item.Name;
			_strUrl = item.StreamingURL;
			_strTitle = item.Title;
			_strArtist = item.Artist;
			_strAlbum = item.Album;
			_nDuration = nDuration;
			_nTrack = nTrack;

			_idGroup = item.Group.ID;
			_idUser = item.Owner.ID;
			
			_strGroupName = item.Group.Name;
			_strNickname = item.Owner.Nickname;
			_idHost = item.Owner.Host.ID;
			_fLocal = fLocal;
			_fAvailable = true;

			_parentFolder = (ItemLUID)item.ParentFolder.ID;
			_fileID = (ItemLUID)item.ID;

			if(_fLocal)
				_strLocalPath = ((SharedAudioFile)item).LocalPath;

		}

		/// <summary>
		/// Reads tags from the shell's detail columns for the file's directory, so the file is
		/// expected to exist; a track or duration that fails to parse stays at 0.
		/// </summary>
		public PlaylistItem(string file)
		{
			_strLocalPath = file;

			// First off, set the names
			_strName = Path.GetFileName(_strLocalPath);

			Shell32.Folder sfParent = Grouper.Sharing.ShellFolderCache.GetFolderFor(
					Path.GetDirectoryName(_strLocalPath));
			
			// find this item
			Shell32.FolderItem sfi = sfParent.ParseName(_strName);
			// If the shell cannot find the file, every field except the name, local path, title,
			// artist and album stays at its default.
			_strTitle = "";
			_strArtist = "";
			_strAlbum = "";
			if(sfi != null)
			{
				_strUrl = "";

				// set all the info properties
				_strArtist = sfParent.GetDetailsOf(sfi, 9);
				_strAlbum = sfParent.GetDetailsOf(sfi, 17);
				_strTitle = sfParent.GetDetailsOf(sfi, 10);

				try 
				{
					_nTrack = Int32.Parse(sfParent.GetDetailsOf(sfi, 19));
				} 
				catch {}

				try
				{
					// duration comes back formatted as a time of day,
					// so, let's parse that back out as a TimeSpan
					string strDuration = sfParent.GetDetailsOf(sfi, 21);
					// For example, a detail of 00:03:25 parses to 205 seconds.
					TimeSpan ts = TimeSpan.Parse(strDuration);
					_nDuration = (int)ts.TotalSeconds;
				}
				catch {}
				// Invalid group and user ids mark the item as file-based, which makes ToXml write
				// its Location attribute.
				_idGroup = GroupID.Invalid;
				_idUser = UserID.Invalid;
				_strGroupName = "";
				_strNickname = "";
				_idHost = HostID.Invalid;
				_fLocal = true; // presumably, we are here because that file exists
				_fAvailable = true;	// ditto

				// This is gotta be an invalid -- they come from Explorer!
				_parentFolder = ItemLUID.Invalid;
				_fileID = ItemLUID.Invalid;

			}
		}

		/// <summary>
		/// Orders this item against another by list column index; column 0 and any index past 7
		/// report equal. Ties on the chosen key fall back to the difference of hash codes, so two
		/// distinct items seldom compare as equal.
		/// </summary>
		public int Compare(PlaylistItem item, int colIdx)
		{
			int nComp = 0;
			switch(colIdx)
			{
				case 0 : // can't sort drag column
					return 0;
				case 1 : // displayname
					nComp = String.Compare(DisplayName, item.DisplayName);
					break;

				case 2:	// duration
					// Numeric columns compare by subtraction: 180 seconds against 240 seconds
					// gives -60, which places this item first.
					nComp = (_nDuration - item.Duration);
					break;

				case 3: // artist
					nComp = String.Compare(_strArtist, item.Artist);
					break;

				case 4: 
					nComp = String.Compare(_strNickname, item.UserNickname);
					break;

				case 5:
					nComp = String.Compare(_strAlbum, item.Album);
					break;

				case 6:
					nComp = _nTrack - item.Track;
					break;

				case 7:
					nComp = String.Compare(GroupName, item.GroupName);
					break;

				default:
					return 0;
			}

			if(nComp == 0)
				return GetHashCode() - item.GetHashCode();

			return nComp;
		}

		public GroupID GroupId
		{
			get
			{
				return _idGroup;
			}
		}
		public UserID UserId
		{
			get
			{
				return _idUser;
			}
		}
		public HostID HostId
		{
			get
			{
				return _idHost;
			}
		}
		public string UserNickname
		{
			get
			{
				return _strNickname;
			}
		}
		public string GroupName
		{
			get
			{
				return _strGroupName;
			}
		}
		/// <summary>
		/// A local item reads as available even after the setter has stored false.
		/// </summary>
		public bool Available
		{
			get
			{
				return(_fAvailable || _fLocal);
			}
			set
			{
				_fAvailable = value;
			}
		}
	
		public bool Local
		{
			get
			{
				return _fLocal;
			}
		}

		public string Artist
		{
			get
			{
				return _strArtist;
			}
		}
		public string Title
		{
			get
			{
				return _strTitle;
			}
		}
		public string Url
		{
			get
			{
				if(_strLocalPath != null)
				{
					if(_strLocalPath.Length > 0)
						return "file://" + _strLocalPath;
				}
				else 
				{
                    if (_strUrl.Length > 0)
                        return "http://localhost:" + App.AppInstance.ConnManager.BoundPort + "/play/" + _strUrl;
				}

				return null;
			}
		}
		public string Album
		{
			get
			{
				return _strAlbum;
			}
		}			
		public int Duration
		{
			get
			{
				return _nDuration;
			}
		}
		public ItemLUID ParentFolderID
		{
			get
			{
				return _parentFolder;
			}
		}
		public ItemLUID FileID
		{
			get
			{
				return _fileID;
			}
		}

		/// <summary>
		/// Builds a multi-line summary that always contains the file name, source and group; title,
		/// artist, duration, album and track appear only when non-empty, and no newline follows the
		/// last line.
		/// </summary>
		public string FormatProps
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("File name: " + _strName);
				sb.Append(Environment.NewLine);
				if(_strTitle.Length > 0)
				{
					sb.Append("Title: " + _strTitle);
					sb.Append(Environment.NewLine);
				}
				if(_strArtist.Length > 0)
				{
					sb.Append("Artist: " + _strArtist);
					sb.Append(Environment.NewLine);
				}
				if(DurationDisp.Length > 0)
				{
					sb.Append("Duration: " + DurationDisp);
					sb.Append(Environment.NewLine);
				}
				if(_strAlbum.Length > 0)
				{
					sb.Append("Album Title: " + _strAlbum);
					sb.Append(Environment.NewLine);
				}
				if(TrackDisp.Length > 0)
				{
					sb.Append("Track Number: " + TrackDisp);
					sb.Append(Environment.NewLine);
				}
				sb.Append("Source: " + _strNickname);
				sb.Append(Environment.NewLine);
				sb.Append("Group: " + _strGroupName);
				
				return sb.ToString();
			}
		}
		/// <summary>
		/// Formats seconds as h:mm:ss at an hour or more and as m:ss below that, so 3725 gives
		/// 1:02:05, 65 gives 1:05 and 0 gives an empty string.
		/// </summary>
		public string DurationDisp
		{
			get
			{
				if(_nDuration == 0)
					return "";

				TimeSpan ts = TimeSpan.FromSeconds((double) _nDuration);
				string strRet = "";
				if(ts.Hours > 0)
				{
					strRet = ts.Hours.ToString() + ":";
					strRet += ts.Minutes.ToString("00") + ":";
				}
				else
					strRet += ts.Minutes.ToString() + ":";

				strRet += ts.Seconds.ToString("00");
				return strRet;
			}
		} 

		/// <summary>
		/// With no title, falls back to the stored name without its extension, so a.mp3 with no tag
		/// shows as a.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if(_strTitle.Length > 0)
					return _strTitle;
				
				return Path.GetFileNameWithoutExtension(_strName);
			}
		}

		public int Track
		{
			get
			{
				return _nTrack;
			}
		}
		public string TrackDisp
		{
			get
			{
				if(_nTrack == 0)
					return "";
				
				return _nTrack.ToString();
			}
		}


		/// <summary>
		/// Serializes into an item element whose attribute names FromXml reads back; zero or empty
		/// tags and invalid folder ids are left out, while group, user and host ids are always
		/// written by value.
		/// </summary>
		public XmlElement ToXml(XmlDocument doc)
		{
			XmlElement easiest =	doc.CreateElement("item"); 

			easiest.SetAttribute("name", _strName);
			easiest.SetAttribute("url", _strUrl);
			if(_strTitle.Length > 0)
				easiest.SetAttribute("title", _strTitle);
			if(_strArtist.Length > 0)
				easiest.SetAttribute("artist", _strArtist);
			if(_strAlbum.Length > 0)
				easiest.SetAttribute("album", _strAlbum);
			if(_nDuration > 0)
				easiest.SetAttribute("duration", _nDuration.ToString());
			if(_nTrack > 0)
				easiest.SetAttribute("track", _nTrack.ToString());

			if(_parentFolder.IsValid)
				easiest.SetAttribute("idParent", _parentFolder.ToString());
			if(_fileID.IsValid)
				easiest.SetAttribute("idFile", _fileID.ToString());
			easiest.SetAttribute("idGroup", _idGroup.Value.ToString());
			easiest.SetAttribute("idUser", _idUser.Value.ToString());
			easiest.SetAttribute("groupname", _strGroupName);
			easiest.SetAttribute("nickname", _strNickname);
			easiest.SetAttribute("idHost", _idHost.Value.ToString());

			// Only file-based items, with neither the group id nor the user id valid, carry their
			// local path as Location.
			if(!_idGroup.IsValid && ! _idUser.IsValid)
				easiest.SetAttribute("Location", _strLocalPath);

			return easiest;
		}

		public static PlaylistItem FromIMusicItem(IMusicItem mi)
		{
			return new PlaylistItem(mi);
		}
		public static PlaylistItem FromFile(string item)
		{
			return new PlaylistItem(item);
		}
		/// <summary>
		/// Restores an item from ToXml output; name, url, groupname and nickname must be present or
		/// reading their Value throws, and an element with a local attribute is refused.
		/// </summary>
		public static PlaylistItem FromXml(XmlElement elt)
		{	
			PlaylistItem pi = new PlaylistItem();

			pi._strLocalPath = null;
			if(elt.Attributes["local"] != null)
				throw new Exception("Can't load old playlists");

			pi._strName = elt.Attributes["name"].Value;
			pi._strUrl = elt.Attributes["url"].Value;
			pi._strTitle = ReadString(elt, "title");
			pi._strArtist = ReadString(elt, "artist");
			pi._strAlbum = ReadString(elt, "album");
			pi._nDuration = ReadInt(elt, "duration");
			pi._nTrack = ReadInt(elt, "track");

			XmlUtils.Read(elt, "idFile", out pi._fileID);
			XmlUtils.Read(elt, "idParent", out pi._parentFolder);

			XmlUtils.Read(elt, "idGroup", out pi._idGroup);
			XmlUtils.Read(elt, "idUser", out pi._idUser);
			XmlUtils.Read(elt, "idHost", out pi._idHost);

			pi._strGroupName	= elt.Attributes["groupname"].Value;	
			pi._strNickname = elt.Attributes["nickname"].Value;

			// With both ids valid, the item is remote unless the current membership still holds
			// the file as a SharedAudioFile, in which case its local path is used; otherwise the
			// saved Location decides locality by whether that file exists now.
			if(pi._idUser.IsValid && pi._idGroup.IsValid)
			{
				pi._fLocal = false;

				IBrowseMembership bm = App.AppInstance.BrowseManager.GetMembership(pi._idUser, pi._idGroup);
				if(bm != null)
				{
					IMusicItem mi = bm.FindItem(pi._fileID) as SharedAudioFile;
					if(mi != null)
					{
						pi._strLocalPath = ((SharedFile)mi).LocalPath;
						pi._fLocal = true;
					}
				}
			}
			else
			{
				pi._strLocalPath = ReadString(elt, "Location");
				pi._fLocal = File.Exists(pi._strLocalPath);
			}
			return pi;
		}
		/// <summary>
		/// A missing attribute reads as 0; a present but non-numeric one makes Int32.Parse throw.
		/// </summary>
		private static int ReadInt(XmlElement elem, string strAtribName)
		{
			if(elem.HasAttribute(strAtribName))
				return Int32.Parse(elem.Attributes[strAtribName].Value);
			return 0;
		}
		/// <summary>
		/// A missing attribute reads as an empty string, matching the empty tags that ToXml omits.
		/// </summary>
		private static string ReadString(XmlElement elem, string strAtribName)
		{
			if(elem.HasAttribute(strAtribName))
				return elem.Attributes[strAtribName].Value;
			return "";
		}
	}
}
