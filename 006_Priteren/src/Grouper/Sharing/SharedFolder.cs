/*
 * Keeps a shared folder's children in step with the files and directories on disk, and records the
 * tree in the database. AddFiles splits the requested paths into directories, which AddDir walks
 * recursively, and other paths, which AddFile adds one at a time. Paths nested under an accepted
 * directory are skipped, and the folders that changed are reported through the local membership.
 * Every child change goes through AddChild, RemoveChild or RemoveChildren, which keep a lowercase
 * path-to-file map for duplicate checks and move the modification date forward to server time.
 */
using System;
using System.Collections;
using Grouper.WebClientUtils;
using Grouper.MediaLib;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Grouper.Network;
using System.IO;
using System.Xml;

using Grouper.Sharing.Utils;
using Shell32;

namespace Grouper.Sharing
{
	public class SharedFolder : ContainerItem
	{
		public delegate void FireChildAddedDelegate(SharedItem item);
		public delegate void FireChildRemovedDelegate(SharedItem item);

		/// <summary>
		/// Files with any of these attributes are skipped. The directory mask leaves out Hidden and
		/// System, so hidden and system directories are still walked.
		/// </summary>
		const System.IO.FileAttributes _attrDisallowed = System.IO.FileAttributes.Hidden | System.IO.FileAttributes.System | System.IO.FileAttributes.Device | System.IO.FileAttributes.Temporary | System.IO.FileAttributes.ReparsePoint | System.IO.FileAttributes.Offline | System.IO.FileAttributes.Encrypted;
		const System.IO.FileAttributes _attrDisallowedDirectory = System.IO.FileAttributes.Device | System.IO.FileAttributes.Temporary | System.IO.FileAttributes.ReparsePoint | System.IO.FileAttributes.Offline | System.IO.FileAttributes.Encrypted;

		#region Constructors
		protected SharedFolder(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			:
			base(parent, mapResultSet, reader)
		{
		}

		protected SharedFolder(ContainerItem parent, Hashtable mapResultSet, string strName)
			:
			base(parent, mapResultSet, strName)
		{
			InternalSetProperty(ItemProperties.Favorite, 0);
		}

		public static SharedFolder CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet, string strName)
		{
			return (SharedFolder) new SharedFolder(parent, mapResultSet, strName).AddToDatabase(con);
		}
		#endregion

		#region File Mapping
		//-----------------------------------------------------------------------
		Hashtable _mapPaths = new Hashtable();

		/// <summary>
		/// Returns the full local path for a file, else null
		/// </summary>
		string GetFilePath(SharedItem item)
		{
			SharedFile file = item as SharedFile;
			if (file == null)
			{
				return null;
			}

			return file.LocalPath;
		}

		bool ContainsFile(SharedItem item)
		{
			// Reading Children loads them if needed, and OnLoadChildren then fills the path map,
			// so the lookup sees every file child.
			ICollection children = Children;			// force loading

			string strPath = GetFilePath(item);
			if (strPath == null)
				return false;

			// Keys are lowercased local paths, so the check ignores case; only SharedFile children
			// are in the map.
			return _mapPaths.ContainsKey(strPath.ToLower());
		}

		// call with lock 
		bool SetDateModified()
		{
			// DateModified only moves forward: when server time is not later than the current
			// value, nothing changes and false is returned.
			DateTime dtCurrentDateModified = this.DateModified;
			DateTime dtServerTime = this.SharingManager.ServerTime;

			if (dtServerTime <= dtCurrentDateModified)
			{
				return false;
			}

			InternalSetProperty(ItemProperties.DateModified, dtServerTime);
			return true;
		}

		public static event FireChildAddedDelegate FireChildAdded;

		/// <summary>
		/// The path map is updated and FireChildAdded is raised only for file children. When
		/// LocalMembership is a PublicMembership, it is told about every added item.
		/// </summary>
		public override void AddChild(SharedItem item)
		{
			ICollection children = Children;			// force loading

			base.AddChild(item);
			SetDateModified();

			string strPath = GetFilePath(item);
			if (strPath != null)
			{
				if (FireChildAdded != null)
					FireChildAdded(item);
				_mapPaths[strPath.ToLower()] = item;
			}

			PublicMembership pm = LocalMembership as PublicMembership;
			if (pm != null)
			{
				pm.OnAddItem(item);
			}
		}

		public static event FireChildRemovedDelegate FireChildRemoved;

		/// <summary>
		/// Removes the path from the map before the base removal, so the same file can be shared
		/// again later.
		/// </summary>
		protected override void RemoveChild(SharedItem item)
		{
			ICollection children = Children;			// force loading

			string strPath = GetFilePath(item);
			if (strPath != null)
			{
				_mapPaths.Remove(strPath.ToLower());
			}

			base.RemoveChild(item);
			SetDateModified();
		}

		/// <summary>
		/// Runs under a lock on this folder. FireChildRemoved is raised for every item, folders
		/// included, before the base class removes them.
		/// </summary>
		public override void RemoveChildren(ICollection rgItems)
		{
			lock (this)
			{
				foreach (SharedItem item in rgItems)
				{
					string strPath = GetFilePath(item);
					if (strPath != null)
					{
						_mapPaths.Remove(strPath.ToLower());
					}

					if (FireChildRemoved != null)
						FireChildRemoved(item);
				}

				base.RemoveChildren(rgItems);
			}
		}

		protected override void OnLoadChildren(Hashtable mapChildren)
		{
			_mapPaths.Clear();

			foreach (SharedItem item in mapChildren.Values)
			{
				string strPath = GetFilePath(item);
				if (strPath != null)
				{
					_mapPaths[strPath.ToLower()] = item;
				}
			}
		}
		#endregion

		#region AddFiles
		/// <summary>
		/// Adding the separator makes only whole path segments match. Example: with "c:\music"
		/// accepted, "c:\music\rock" matches but "c:\music2" does not. Callers pass lowercased
		/// paths to match the lowercased keys.
		/// </summary>
		static bool ContainsParent(Hashtable mapDirs, string strPath)
		{
			foreach (string strDir in mapDirs.Keys)
			{
				if (strPath.StartsWith(strDir + Path.DirectorySeparatorChar))
					return true;
			}
			return false;
		}

		public  void AddFiles(ICollection rgstrPaths, IShareFeedback isf, ArrayList rgItemsAdded)
		{
			using (DBCon con = DBCon.GetConnection())
			{
				AddFiles(con, rgstrPaths, isf, rgItemsAdded);
			}
		}

		/// <summary>
		/// Existing directories without disallowed attributes are kept, keyed by lowercase path. A
		/// directory that has such attributes is dropped, and a path that is not an existing
		/// directory is retried later as a file. Exceptions for a single path are swallowed, so one
		/// bad entry does not stop the rest.
		/// </summary>
		void AddFiles(DBCon con, ICollection rgstrPaths, IShareFeedback isf, ArrayList rgItemsAdded)
		{
			ICollection children = Children;			// force loading

			if (isf != null && isf.CancelSharing())
			{
				return;
			}

			Hashtable mapPaths = new Hashtable();
			ArrayList rgInvalidPaths = new ArrayList();

			foreach (string str in rgstrPaths)
			{
				if (isf != null)
				{
					if (isf.CancelSharing())
						break;
					isf.UpdateFeedback(string.Format("Processing :{0}", str));
				}
				string strLower = str.ToLower();

				if (ContainsParent(mapPaths, strLower))
				{
					continue;
				}

				try
				{
					DirectoryInfo dir = new DirectoryInfo(str);
					if  (dir != null && dir.Exists)
					{
						if ((dir.Attributes & _attrDisallowedDirectory) == 0)
						{
							mapPaths[strLower] = str;
						}
					}
					else
						rgInvalidPaths.Add(str);
				}
				catch (Exception)
				{
				}
			}

			ArrayList rgChanged = new ArrayList();
			bool bModified = false;

			// Directories are handled first, so the file pass can skip any file that lies inside
			// one of them.
			foreach  (string strPath in mapPaths.Values)
			{
				if (isf != null && isf.CancelSharing())
					break;
				bModified |= AddDir(con, strPath, rgChanged, isf, rgItemsAdded);
			}
			foreach (string strPath in rgInvalidPaths)
			{
				if (isf != null && isf.CancelSharing())
					break;
				try
				{
					FileInfo file = new FileInfo(strPath);
					if  (file != null && file.Exists &&
						(file.Attributes & _attrDisallowed) == 0 && !ContainsParent(mapPaths, strPath.ToLower()))
					{
						bModified |= AddFile(con, strPath, isf, rgItemsAdded);
					}
				}
				catch (Exception)
				{
				}
			}
			// This folder counts as changed when any direct child was added; the list is passed on
			// even when empty.
			if (bModified)
			{
				rgChanged.Add(this);
			}

			LocalMembership.SendFilesAddedEvent(rgChanged);
		}

		SharedFolder GetFolderByName(string strName)
		{
			SharedItem item = GetChildByName(strName);
			if (item == null)
				return null;
			return item as SharedFolder;
		}

		/// <summary>
		/// Picks a free name by suffix: if "Photos" and "Photos_1" exist, the new folder becomes
		/// "Photos_2". It then sends a modified message for this folder and fires a local update.
		/// Any exception makes the result false, even if the folder was already created.
		/// </summary>
		public bool AddNewDirAndExplicitFiles(string folder, ArrayList files, IShareFeedback isf)
		{
			bool bResult = false;
			try
			{
				
				using (DBCon con = DBCon.GetConnection())
				{
					string name = folder;
					int iSuffix = 1;					
					while (GetFolderByName(name) != null)
					{
						name = string.Format("{0}_{1}", folder, iSuffix++);
					}

					SharedFolder sf = CreateNew(con, this, ChildMap, name);
					AddChild(sf);
				
					foreach (string file in files)
					{
						if (isf != null && isf.CancelSharing())
							break;
						sf.AddFile(con, file, isf, null);
					}
					
				}
				
				XmlDocument doc = new XmlDocument();
				XmlElement eltModified = doc.CreateElement("modified");
				doc.AppendChild(eltModified);
				eltModified.SetAttribute("date", this.DateModified.ToString("s"));
				XmlElement eltFolder = doc.CreateElement("dir");
				eltFolder.SetAttribute("id", this.LUIDString);
				eltFolder.SetAttribute("type", this.XmlName);
				eltModified.AppendChild(eltFolder);
				
				ConnectionManager.SendXml(this.Owner, null, this.Group, doc);
				this.SharingManager.FireUpdateFolder(this, false);
				bResult = true;
			}
			catch (Exception)
			{				
			}
			return bResult;
		}

		//-------------------------------------------------------------
		// Recursively walk directories
		bool AddDir(DBCon con, string strPath, ArrayList rgChanged, IShareFeedback isf, ArrayList rgItemsAdded)
		{
			// Returns true only when a new folder was created, which tells the caller to count
			// itself as modified.
			if (isf != null && isf.CancelSharing())
			{
				return false;
			}

			// A drive root such as "C:\" has no file name but equals its path root, so it becomes
			// "$C". Any other path with an empty name, such as one ending in a separator, is
			// skipped.
			string strName = Path.GetFileName(strPath);
			if (strName.Length == 0)
			{
				if (String.Compare(strPath, Path.GetPathRoot(strPath), true) != 0)
				{
					return false;
				}
				else
					strName = "$" + strPath.Substring(0, 1);
			}

			if (isf != null)
			{
				isf.UpdateFeedback(string.Format("Sharing Folder :{0}", strPath));
			}

			bool bParentModified = false;
			bool bSelfModified = false;


			// An existing child folder with the same name is reused, so sharing a directory again
			// merges into it.
			SharedFolder folder = GetFolderByName(strName);
			if (folder == null)
			{
				folder = CreateNew(con, this, ChildMap, strName);
				// For a new folder, null goes down to its descendants so they are not listed one
				// by one; the new folder is reported through its parent instead.
				rgChanged = null;
				bParentModified = true;
				if (rgItemsAdded != null)
					rgItemsAdded.Add(folder);
			}
			ICollection children = folder.Children;			// force loading

			DirectoryInfo dir = new DirectoryInfo(strPath);
			// Listings that throw, such as on access denied, are skipped silently.
			try
			{
				foreach (DirectoryInfo d in dir.GetDirectories())
				{
					if ((d.Attributes & _attrDisallowedDirectory) == 0)
					{
						bSelfModified |= folder.AddDir(con, d.FullName, rgChanged, isf, rgItemsAdded);
					}
				}
			}
			catch
			{
			} // access denied

			try
			{
				foreach (FileInfo file in dir.GetFiles())
				{
					if ((file.Attributes & _attrDisallowed) == 0)
						bSelfModified |= folder.AddFile(con, file.FullName, isf, rgItemsAdded);
				}
			}
			catch
			{
		    } // access denied

			// An existing folder that gained children is recorded, and an update event is fired
			// for it.
			if (bSelfModified && rgChanged != null)
			{
				rgChanged.Add(folder);
				this.SharingManager.FireUpdateFolder(folder, false);
			}

			// A new folder is attached here only after its contents have been filled.
			if (bParentModified)
			{
				AddChild(folder);
				this.SharingManager.HostSettings.Stats.IncrNewSharedItems();
			}

			return bParentModified;
		}

		//---------------------------------------------------------
		bool AddFile(DBCon con, string strPath, IShareFeedback isf, ArrayList rgItemsAdded)
		{
			ICollection children = Children;	// force loading

			// Under a PublicMembership, only image and video files are accepted.
			if (MyMembership is PublicMembership &&
                !ThumbnailCreator.IsImageFile(strPath) && 
				!ThumbnailCreator.IsVideoFile(strPath))
			{
				return false;
			}

			if (isf != null)
			{
				if (isf.CancelSharing())
				{
					return false;
				}
			}

			if (_mapPaths.ContainsKey(strPath.ToLower()))
			{
				// already shared
				return false;
			}

			string strName = System.IO.Path.GetFileName(strPath);
			if (isf != null)
				isf.UpdateFeedback(string.Format("Sharing File: {0}", strName));

			// A null result means no item could be made from the path, so nothing is added.
			SharedFile file =  SharedFile.CreateFromPath(con, this, ChildMap, strPath);
			if (file == null)
				return false;

			if (rgItemsAdded != null)
				rgItemsAdded.Add(file);
			AddChild(file);
			this.SharingManager.HostSettings.Stats.IncrNewSharedItems();

			return true;
		}


		#endregion






		public override string XmlName { get { return "folder"; } }
		public override bool IsWriteable { get { return true; } }
		public override bool CanHaveDescription { get { return true; } }
		public override bool CanHaveFavorite { get { return true; } }



		protected override SharedItem.SQLAdapter Adapter
		{
			get
			{
				return AdapterInstance;
			}
		}

		internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedItem.AdapterInstance);

		internal class SQLAdapter : SharedItem.SQLAdapter
		{
			public SQLAdapter(SharedItem.SQLAdapter parent)
				:
				base(parent)
			{
			}

			protected override void CreateFields()
			{
				// Stores the Favorite property; folders created through the name constructor start
				// it at 0.
				AddPropertyField("nFavorite", ItemProperties.Favorite, "INTEGER", false, false);
			}

			#region OVERRIDES
			public override string Name
			{
				get
				{
					return "ItemFolder";
				}
			}

			public override ItemTypes TypeValue
			{
				get
				{
					return ItemTypes.Folder;
				}
			}

			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				return new SharedFolder(parent, mapResultSet, reader);
			}
			#endregion
		}



	}
}
