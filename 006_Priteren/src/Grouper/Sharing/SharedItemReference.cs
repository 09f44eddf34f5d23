/*
 * A reference item inside a GlogEntry that points at another item by owner, group, target LUID and
 * order. Each constructor throws NotSupportedException for any other parent. The reader
 * constructor rebuilds the target LUID from one 64-bit column. The other constructors store the
 * values they are given, or values read from an IBrowseItem target. The adapter writes the LUID
 * back through a callback that packs root and item id into that column. The CreateNew overloads
 * build and save with AddToDatabase; the target-based one sends folders to SharedFolderReference.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Xml;

using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for SharedItemReference.
	/// </summary>
	public class SharedItemReference : SharedItem, IBrowseItem
	{
		protected SharedItemReference(
			ContainerItem parent, Hashtable mapResultSet, 
			OleDbDataReader reader) :
			base(parent, mapResultSet, reader)
		{
			if (!(parent is GlogEntry))
			{
				throw new NotSupportedException();
			}
			// The column holds the root id in the high 32 bits and the item id in the low 32. For
			// 12884901893, >>32 gives root 3 and &0xFFFFFFFF gives id 5.
			long nTarget = (long)Convert.ToInt64(reader["idTargetLUID"]);
			ItemLUID luidTarget = new ItemLUID((ItemRootIDValue)((int)(((ulong)nTarget)>>32)), (ItemIDValue)((int)(((ulong)nTarget)&0xFFFFFFFF)));
			InternalSetProperty(ItemProperties.ReferenceTargetID, luidTarget);
		}

		protected SharedItemReference(
			ContainerItem parent, Hashtable mapResultSet, 
			string targetName, 
			UserID targetOwnerID, GroupID targetGroupID, ItemLUID luidTarget,
			int nOrder) :
			base(parent, mapResultSet, targetName)
		{
			if (!(parent is GlogEntry))
			{
				throw new NotSupportedException();
			}

			// Owner and group are stored as their raw int values; TargetOwnerID and TargetGroupID
			// wrap them again when read.
			InternalSetProperty(ItemProperties.ReferenceTargetOwnerID, targetOwnerID.Value);
			InternalSetProperty(ItemProperties.ReferenceTargetGroupID, targetGroupID.Value);
			InternalSetProperty(ItemProperties.ReferenceTargetID, luidTarget);
			InternalSetProperty(ItemProperties.ReferenceOrder, nOrder);
		}

		protected SharedItemReference(
			ContainerItem parent, Hashtable mapResultSet, 
			IBrowseItem target, int nOrder) : 
			this(parent, mapResultSet, 
			target.Name, 
			target.Owner.ID, target.Group.ID,
			(ItemLUID)target.ID,
			nOrder
			)
		{
			if (!(parent is GlogEntry))
			{
				throw new NotSupportedException();
			}
		}

		public static SharedItemReference CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet,
			IBrowseItem target, int nOrder)
		{
			// Folder targets become SharedFolderReference. The overloads that take explicit values
			// do no such check and always make a plain item reference.
			if (target is SharedFolder || target is IBrowseFolder)
			{
				return SharedFolderReference.CreateNew(con, parent, mapResultSet, target, nOrder);
			}
			return (SharedItemReference)((new SharedItemReference(parent, mapResultSet, target, nOrder)).AddToDatabase(con));
		}

		public static SharedItemReference CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet,
			string targetName, UserID targetOwnerID, GroupID targetGroupID, ItemLUID targetGuid, 
			int nOrder)
		{
			return (SharedItemReference)((new SharedItemReference(parent, mapResultSet, targetName, targetOwnerID, targetGroupID, targetGuid, nOrder)).AddToDatabase(con));
		}

		public static SharedItemReference CreateNew(DBCon con, ContainerItem parent, 
			IBrowseItem target, int nOrder)
		{
			return SharedItemReference.CreateNew(con, parent, parent.ChildMap, target, nOrder);
		}

		public static SharedItemReference CreateNew(DBCon con, ContainerItem parent, 
			string targetName, UserID targetOwnerID, GroupID targetGroupID, ItemLUID targetGuid, int nOrder)
		{
			return SharedItemReference.CreateNew(con, parent, parent.ChildMap, targetName, targetOwnerID, targetGroupID, targetGuid, nOrder);
		}

		public UserID TargetOwnerID
		{
			get
			{
				// The cast expects the stored property to be a boxed int, as set in the
				// constructor.
				return new UserID((int)GetProperty(ItemProperties.ReferenceTargetOwnerID));
			}
		}
		
		public GroupID TargetGroupID
		{
			get
			{
				return new GroupID((int)GetProperty(ItemProperties.ReferenceTargetGroupID));
			}
		}

		public ItemLUID TargetID
		{
			get
			{
				return (ItemLUID)GetProperty(ItemProperties.ReferenceTargetID);
			}
		}
	
		public int Order
		{
			get
			{
				return (int)GetProperty(ItemProperties.ReferenceOrder);
			}
		}

		#region SharedItem Members

		public override string XmlName
		{
			get { return "item-reference"; }
		}

		/// <summary>
		/// A reference has no GURL of its own.
		/// </summary>
		public override string GURL
		{
			get { return null; }
		}

		public void WriteAttributes(XmlTextWriter xtw)
		{
			base.WriteAttributes(xtw);
		}

		protected override SharedItem.SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		#endregion
		
		#region SQLAdapter

		internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedItem.AdapterInstance);
		internal new class SQLAdapter : SharedItem.SQLAdapter
		{
			public SQLAdapter(SharedItem.SQLAdapter parent)
				 : base(parent)
			{
			}

			protected override void CreateFields()
			{
				AddPropertyField("idTargetOwner", ItemProperties.ReferenceTargetOwnerID, "INTEGER", false, false);
				AddPropertyField("idTargetGroup", ItemProperties.ReferenceTargetGroupID, "INTEGER", false, false);
				// The LUID is two values packed into one DECIMAL column, so a callback sets the
				// parameter and no direct property mapping is used.
				AddCallbackField("idTargetLUID", "DECIMAL", false, false, OleDbType.Decimal, 
					new CallbackFieldMapping.SetParameterValueCallback(SetTargetIDParameterValue));
				AddPropertyField("nOrder", ItemProperties.ReferenceOrder, "INTEGER", false, false);
            }

			private void SetTargetIDParameterValue(OleDbParameter param, SharedItem item)
			{
				SharedItemReference sir = item as SharedItemReference;

				ulong luid = (ulong)(int)sir.TargetID.ID;
				ulong root = (ulong)(int)sir.TargetID.RootID;
											
				// Root goes in the high 32 bits and the item id in the low 32: root 3 and id 5
				// give (3 << 32) | 5 = 12884901893, which the reader constructor splits back
				// apart.
				ulong dbLuid = luid | (root << 32);
				
				param.Value = (long)dbLuid;
			}

			/// <summary>
			/// Table name used by this adapter.
			/// </summary>
			public override string       Name { get { return "ItemReference"; } }
			public override ItemTypes TypeValue { get { return ItemTypes.ItemReference; } }
			
			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				return new SharedItemReference(parent, mapResultSet, reader);
			}
		}
		#endregion
	}
}
