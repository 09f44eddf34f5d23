/*
 * A reference whose target is a folder. It stores the same data as SharedItemReference and differs
 * only in XML name, item type and table name; its adapter adds no columns. Each CreateNew builds
 * an instance and saves it with AddToDatabase. The shorter overloads use the parent's ChildMap as
 * the result map. SharedItemReference.CreateNew sends folder targets here. The constructors pass
 * through to the base, which throws NotSupportedException unless the parent is a GlogEntry.
 */
using System.Collections;
using System.Data.OleDb;

using Grouper.Network.UsersService;
using Grouper.Network;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for SharedFolderReference.
	/// </summary>
	public class SharedFolderReference : SharedItemReference
	{
		protected SharedFolderReference(
			ContainerItem parent, Hashtable mapResultSet, 
			OleDbDataReader reader) :
			base(parent, mapResultSet, reader)          
		{
		}

		protected SharedFolderReference(
			ContainerItem parent, Hashtable mapResultSet, 
			string targetName, 
			UserID targetOwnerID, GroupID targetGroupID, ItemLUID luidTarget,
			int nOrder) :
			base(parent, mapResultSet, 
			targetName, 
			targetOwnerID, targetGroupID, luidTarget,
			nOrder)
		{}

		protected SharedFolderReference(
			ContainerItem parent, Hashtable mapResultSet, 
			IBrowseItem target, int nOrder) : 
			base(parent, mapResultSet, 
			target,
			nOrder
			)
		{}

		public static SharedFolderReference CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet,
			IBrowseItem target, int nOrder)
		{
			// The cast expects AddToDatabase to return the instance it was called on.
			return (SharedFolderReference)((new SharedFolderReference(parent, mapResultSet, target, nOrder)).AddToDatabase(con));
		}

		public static SharedFolderReference CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet,
			string targetName, UserID targetOwnerID, GroupID targetGroupID, ItemLUID targetGuid, 
			int nOrder)
		{
			return (SharedFolderReference)((new SharedFolderReference(parent, mapResultSet, targetName, targetOwnerID, targetGroupID, targetGuid, nOrder)).AddToDatabase(con));
		}

		/// <summary>
		/// new hides the base overload with the same parameters, so calls made through this class
		/// return a SharedFolderReference.
		/// </summary>
		public new static SharedFolderReference CreateNew(DBCon con, ContainerItem parent, 
			IBrowseItem target, int nOrder)
		{
			return SharedFolderReference.CreateNew(con, parent, parent.ChildMap, target, nOrder);
		}

		public new static SharedFolderReference CreateNew(DBCon con, ContainerItem parent, 
			string targetName, UserID targetOwnerID, GroupID targetGroupID, ItemLUID targetGuid, int nOrder)
		{
			return SharedFolderReference.CreateNew(con, parent, parent.ChildMap, targetName, targetOwnerID, targetGroupID, targetGuid, nOrder);
		}
	
		#region SharedItem Members

		public override string XmlName
		{
			get { return "folder-reference"; }
		}

		#endregion

		protected override SharedItem.SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		#region SQLAdapter

		/// <summary>
		/// Built with SharedItemReference's adapter as its parent.
		/// </summary>
		internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedItemReference.AdapterInstance);
		internal new class SQLAdapter : SharedItemReference.SQLAdapter
		{
			public SQLAdapter(SharedItem.SQLAdapter parent) : base(parent)
			{}

			/// <summary>
			/// Left empty: this type adds no columns of its own.
			/// </summary>
			protected override void CreateFields()
			{
			}

			public override string Name { get { return "FolderReference"; } }
			public override ItemTypes TypeValue { get { return ItemTypes.FolderReference; } }
			
			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				// Folder-reference rows are rebuilt here as SharedFolderReference and not as plain
				// item references.
				return new SharedFolderReference(parent, mapResultSet, reader);
			}
		}
		#endregion
	}
}
