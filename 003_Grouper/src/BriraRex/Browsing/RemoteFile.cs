/*
 * Builds and serves remote browse items from XML, with CreateFrom dispatching on the element name
 * to the matching subclass and returning null for unknown names. Item data lives in the inherited
 * property collection, and owner, group, membership and manager are all resolved by walking to the
 * parent folder. Activate and Downloadable consult the current user's download settings by item
 * ID. ToXml and GetRootedXml write the item back to XML, and GetRootedXml first rebuilds the
 * ancestor chain.
 */
using System;
using System.Collections;
using System.Xml;
using BriraRex.Core;
using Grouper.Sharing;
using Grouper.Network;
using System.IO;

namespace BriraRex.Browsing
	{
	/// <summary>
	/// Represents an item that can gets results back from a remote query or remote browse. 
	/// </summary>
	public partial class RemoteFile : RemotePropertyCollection, IBrowseItem
		{
		public const string Type = "file";
		protected readonly RemoteFolder _parent;
		private readonly ItemUID _id;

		protected RemoteFile(RemoteFolder parent)
			{
			_parent = parent;
			// Every instance built through these constructors has a DateModified value, so the
			// DateModified getter's unboxing cast has something to read.
			SetModified(DateTime.MinValue.AddDays(1)); // default to someday
			}

		protected RemoteFile(RemoteFolder parent, ItemUID id) : this(parent)
			{
			_id = id;
			}



		public string GURL { get { return GURLHelper.Create( this ); } }
		public static RemoteFile CreateFrom( RemoteFolder parent, XmlElement elt ) { return CreateFrom( parent, elt, true ); }
		/// <summary>
		/// fDeep is passed only to the folder constructor; "image" and "video" become plain
		/// RemoteFile objects, so they serialize back as "file".
		/// </summary>
		public static RemoteFile CreateFrom( RemoteFolder parent, XmlElement elt, bool fDeep )
			{
			switch( elt.Name )
				{
				case RemoteFile.Type:
				case "image":
				case "video":
					return new RemoteFile(parent,elt);
				case "folder": return new RemoteFolder(parent,elt,fDeep);
				case RemoteAudioFile.Type: return new RemoteAudioFile(parent,elt);
                case RemoteLive365Stream.Type: return new RemoteLive365Stream(parent, elt);
                case "glog": return new RemoteGlog(parent, elt);
                case "glog-entry": return new RemoteGlogEntry(parent, elt);
                case RemoteItemReference.Type: return new RemoteItemReference(parent, elt);
                case RemoteFolderReference.Type: return new RemoteFolderReference(parent, elt);
				default: return null;
				}
			}

		/// <summary>
		/// Mirrors the XmlElement overload but has no depth flag, and it reads the element name at
		/// the reader's current position.
		/// </summary>
		public static RemoteFile CreateFrom(RemoteFolder parent, XmlTextReader xtr)
			{
			switch(xtr.Name)
				{
				case RemoteFile.Type:
				case "image":
				case "video":
					return new RemoteFile(parent, xtr);
				case "folder": return new RemoteFolder(parent, xtr);
				case RemoteAudioFile.Type: return new RemoteAudioFile(parent, xtr);
                case RemoteLive365Stream.Type: return new RemoteLive365Stream(parent, xtr);
                case "glog": return new RemoteGlog(parent, xtr);
                case "glog-entry": return new RemoteGlogEntry(parent, xtr);
                case RemoteItemReference.Type: return new RemoteItemReference(parent, xtr);
                case RemoteFolderReference.Type: return new RemoteFolderReference(parent, xtr);
				default: return null;
				}
			}
		public bool UpdateAttributes(XmlElement elt)
			{
			if( elt == null ) return false;
			// XmlElement.GetAttribute returns an empty string for a missing attribute, and that
			// fails the id comparison for any item other than a membership.
			string strID = elt.GetAttribute( "id" );
			if( strID == null ) return false;
			// A membership accepts any id, while every other item updates only from an element
			// that carries its own LUID.
			if( !(this is RemoteMembership) && strID != ID.ToLUIDString() ) return false;
			return ReadAttributes( elt );
			}
		public void SetModified( DateTime dateModified ) { SetProperty( ItemProperties.DateModified, dateModified ); }
		internal virtual bool MergeTree(XmlElement elt, bool fNotify, ArrayList rgMatches)
			{
			// The match is recorded before the update, so an item is added even when its
			// attributes are then rejected.
			if( rgMatches != null && elt.GetAttribute("match") == "1" )
				rgMatches.Add( this );
			return UpdateAttributes( elt );
			}

		public virtual bool Activate(string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone)
			{
			// Returns true only when a download is added or restarted; a missing settings object,
			// a local file that already exists or a download still in progress all return false.
			UserSettings settings = App.AppInstance.SharingManager.GetUserSettings( App.AppInstance.CurrentUser );
			if( settings == null ) return false;
			UserDownload download = settings.GetDownload( ID );
			if( download == null )
				{
				// add a download for the file
				settings.AddDownload( this, Length, strLocalRoot, strRelativePath, fOpenWhenDone );
				return true;
				}
			else if( download.IsCompleted )
				{ // only restart if the file doesn't exist
				if( download.LocalFileExists )
					{
					if( fActivateIfLocal )
						download.Activate();
					return false;
					}
				else
					download.Restart();
				return true;
				}
			else
				return false;
			}
		public virtual bool Downloadable
			{
			get 
				{
				// True when there are no settings or when no download exists yet for this ID.
				UserSettings settings = App.AppInstance.SharingManager.GetUserSettings( App.AppInstance.CurrentUser  );
				if( settings != null )
					{
					UserDownload download = settings.GetDownload( ID );
					return download == null;
					}
				return true;
				}
			}
		public bool IsDescendantOf( IBrowseFolder folder )
			{
			if( folder != null )
				{
				// The walk starts at the parent, so an item is never its own descendant, and a
				// null folder gives false.
				IBrowseFolder up = _parent; while( up != null )
					{
					if( up == folder )
						return true;
					up = up.ParentFolder;
					}
				}
			return false;
			}

		public virtual string SharedPath
			{
			get
				{
				// A parent path of "Music" and the name "a.mp3" give "Music\a.mp3"; a null parent
				// path gives the name alone.
				string strParent = _parent.SharedPath;
				if( strParent == null ) return Name;
				else
					return strParent + '\\' + Name;
				}
			}

		public string Description
			{
			get
				{
				// Returns null rather than a formatted empty value when no description property
				// exists.
				if( !HasProperty(ItemProperties.Description) )
					return null;
				return FormatProperty( ItemProperties.Description );
				}
			}
		private int ScaledFavorite
			{
			get
				{
				if( !HasProperty(ItemProperties.Favorite) )
					return 0;
				int nRawRank = (int)GetProperty(ItemProperties.Favorite);
				// Integer division truncates, so a raw rank of 10000 gives 60000 / 27719 = 2.
				return (nRawRank*6)/27719;
				}
			}
		public int FavoriteRank
			{
			get
				{
				if( HasProperty(ItemProperties.Favorite) )
					return ScaledFavorite;
				return 0;
				}
			}

		public bool CanHaveDescription { get { return true; } }
		public bool CanHaveFavorite { get { return true; } }
		/// <summary>
		/// cLevels is ignored; the element holds the id attribute plus whatever SetAttributes
		/// writes.
		/// </summary>
		public XmlElement ToXml(XmlDocument doc,int cLevels)
			{
			XmlElement eltThis = doc.CreateElement( XmlName);
			eltThis.SetAttribute("id",LUIDString);
			SetAttributes( eltThis );
			return eltThis;
			}

		public virtual XmlElement GetRootedXml(XmlDocument doc, XmlElement eltRoot)
			{
			// The search covers the whole subtree under eltRoot, so an item already placed is
			// reused rather than duplicated.
			XmlElement eltFound = (eltRoot.SelectSingleNode( ".//*[@id='" + LUIDString + "']" )) as XmlElement;
			if( eltFound != null )
				return eltFound;// already exists
			// Recursion up the parents builds the missing ancestor elements first; if the chain
			// can't be rooted, the result is null and nothing is appended.
			XmlElement eltParent = ParentFolder.GetRootedXml( doc, eltRoot );
			if( eltParent == null )
				return null;
			eltFound = ToXml(doc,0);
			eltParent.AppendChild( eltFound );
			return eltFound;
			}

		public virtual string XmlName { get { return Type; } }
		public ItemUID ID { get { return _id; } }
		private string LUIDString { get { return ((ItemLUID)_id).ToString(); } }
		/// <summary>
		/// Convert.ToInt64 turns a missing (null) size into 0, whereas the date getters below unbox
		/// and need the property to be present.
		/// </summary>
		public long Length { get { return Convert.ToInt64(GetProperty( ItemProperties.Size )); } }
		public DateTime DateShared { get { return (DateTime)GetProperty( ItemProperties.DateShared ); } }
		public DateTime DateModified { get { return (DateTime)GetProperty( ItemProperties.DateModified ); } }
		public DateTime DateCreated { get { return (DateTime)GetProperty( ItemProperties.DateCreated ); } }
		public virtual IBrowseFolder ParentFolder { get { return _parent; } }
		public virtual User Owner { get { return _parent.Owner; } }
		public virtual Group Group { get { return _parent.Group; } }
		public virtual IBrowseMembership MyMembership { get { return _parent.MyMembership; } }
		/// <summary>
		/// Requires the membership to be a RemoteMembership; the as-cast gives null otherwise.
		/// </summary>
		public virtual BrowseManager Manager { get { return LocalMembership.Manager; } }
		public RemoteMembership LocalMembership { get { return MyMembership as RemoteMembership; } }
		/// <summary>
		/// Recursing through the parents builds a backslash path from the top folder down to this
		/// name.
		/// </summary>
		public override string ToString() { return ((RemoteFile)_parent).ToString() + '\\' + Name; }
		}
	}
