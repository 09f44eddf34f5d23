/*
 * Represents one remote group-log entry and writes it, with its item references and nested
 * entries, into a local glog container. SaveLocally looks the entry up by its GUID in the parent.
 * It creates the entry when absent, or updates it when the remote modification count is higher. It
 * then makes the entry's reference children match the remote ones, and finally recurses into child
 * entries with the local entry as their parent.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Grouper.CustomControls;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.WebClientUtils;

namespace BriraRex.Browsing
{
	public class RemoteGlogEntry : RemoteFolder
	{
		public const string Type = "glog-entry";
		private Guid _uid;
		
		public RemoteGlogEntry(RemoteFolder parent, XmlElement elt) : base(parent, elt)
		{
			XmlUtils.Read(elt, "uid", out _uid);
		}

		public RemoteGlogEntry(RemoteFolder parent, XmlTextReader xtr) : base(parent, xtr)
		{
			// A missing uid attribute leaves _uid at its default value; a malformed one makes the
			// Guid constructor throw.
			string strUid = xtr.GetAttribute("uid");
			if (strUid != null)
				_uid = new Guid(strUid);
		}

		#region Properties
		
		public Guid UID
		{
			get { return (_uid); }
		}
		
		public string Text
		{
			get { return (this.FormatProperty(ItemProperties.Description)); }
		}

		private int ModCount
		{
			// The cast assumes the property holds a boxed int; any other value makes the unboxing
			// throw, which SaveLocally's catch absorbs.
			get { return ((int) GetProperty(ItemProperties.GlogModCount)); }	
		}

		private bool IsDeleted
		{
			get { return ((bool) GetProperty(ItemProperties.GlogEntryDeleted)); }
		}
		
		#endregion
		
		/// <summary>
		/// Returns true if this entry or a descendant was saved or hit an exception, so that the
		/// caller restores the modification counts; the saved entries are also in modGlogEntries.
		/// </summary>
		internal bool SaveLocally(ContainerItem parent, ArrayList modGlogEntries)
		{
			bool fChildrenChanged = false;
			bool fChanged = false;
			
			IContainGlogEntries entryParent = parent as IContainGlogEntries;
			if ( entryParent == null ) return false;
			
			GlogEntry entry = entryParent.FindEntry(this.UID);
			try
			{
				/*
				 * Insert the entry if it's not in the database.
				 */
				if ( entry == null )
				{
					using (DBCon conn = DBCon.GetConnection())
					{
						entry = GlogEntry.CreateNew(conn, parent, this.UID, this.Name,
							this.Text, this.DateCreated, 
							new UserID((int) GetProperty(ItemProperties.GlogEntryAuthor)),
							this.IsDeleted, this.ModCount);
					}
					parent.AddChild(entry);
					fChanged = true;
				}
				/*
				 * If the entry is in the database but out of date, update
				 * it with the new information
				 */
				else if ( entry.ModCount < ModCount )
				{
					entry.Name = this.Name;
					entry.Description = this.Text;
					entry.DateCreated = DateCreated;
					entry.ModCount = ModCount;
					
					/*
					 * Don't allow items to be restored.
					 */
					if ( !entry.Deleted )
						entry.Deleted = IsDeleted;
					
					fChanged = true;
				}
				
				/*
				 * Refresh the item reference children if the glog has been changed.
				 */
				if ( fChanged )
				{
					// Collects the (owner, target) pair of every remote reference, so the sweep
					// below can drop local references that no longer exist remotely.
					Set idSet = new Set();
					
					DBCon conn = null;
					try
					{
						foreach ( IBrowseItem child in this.Children )
						{
							RemoteItemReference itemReference = child as RemoteItemReference;
							if ( itemReference == null )
								continue;

							idSet.Add(new DictionaryEntry(itemReference.OwnerID, itemReference.TargetID));
							if ( entry.FindItemReference(itemReference.OwnerID, itemReference.TargetID) == null )
							{
								// The connection is opened only when a reference must be created,
								// and it is shared by all creations in this loop.
								if ( conn == null )
									conn = DBCon.GetConnection();
								
								SharedItemReference reference;
								if ( child is RemoteFolderReference )
									reference = SharedFolderReference.CreateNew(conn, entry, itemReference.Name, itemReference.OwnerID, itemReference.GroupID, itemReference.TargetID, itemReference.Order);
								else
									reference = SharedItemReference.CreateNew(conn, entry, itemReference.Name, itemReference.OwnerID, itemReference.GroupID, itemReference.TargetID, itemReference.Order);
								
								entry.AddChild(reference);
							}
						}
					}
					finally
					{
						if ( conn != null )
							conn.Dispose();
					}
					
					// Iterates over a copy because RemoveChild changes entry.Children during the
					// loop; children that are not references are kept.
					foreach ( SharedItem child in new ArrayList(entry.Children) )
					{
						SharedItemReference itemReference = child as SharedItemReference;
						if ( itemReference != null && !idSet.Contains(new DictionaryEntry(itemReference.TargetOwnerID, itemReference.TargetID)) )
							entry.RemoveChild(child);
					}
				}
				
				if ( fChanged )	modGlogEntries.Add(entry);
			}
			catch (Exception e)
			{
				if ( App.AppInstance.Testing )
					EWM.MessageBox("Exception thrown in critical glog code: " + e.ToString(), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				fChildrenChanged = true;
			}

			// Child entries are processed even when this entry was unchanged or threw. If entry is
			// null here, each child gets null as its parent and returns false at the
			// IContainGlogEntries check.
			foreach ( IBrowseItem child in this.Children )
			{
				RemoteGlogEntry remoteEntry = child as RemoteGlogEntry;
				if ( remoteEntry != null )
					fChildrenChanged |= remoteEntry.SaveLocally(entry, modGlogEntries);
			}
			
			return (fChanged || fChildrenChanged);
		}

		public override string XmlName { get { return (Type); } }
	}
}
