using System;
using System.Collections;
using System.Data.OleDb;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.Sharing
{
	/// <summary>
	/// Construction of a shared item: new in memory, read from a row of its adapter's view, or
	/// given its id; and the local id the database assigns on insert.
	/// </summary>
	public abstract partial class SharedItem
	{
		private static readonly int __cProperties = MaxProperty() + 1;

		private static int MaxProperty()
		{
			int nMax = 0;

			foreach (ItemProperties prop in Enum.GetValues(typeof(ItemProperties)))
				nMax = Math.Max(nMax, (int)prop);

			return nMax;
		}

		protected SharedItem(ContainerItem parent, Hashtable mapResultSet)
		{
			_parent = parent;
			_rgfChanged = new BitArray(__cProperties);
			_rgResultSetRefs = new ArrayList();

			AddResultSetRef(mapResultSet);

			// A new item is created and modified now, by the server's clock; an item read from
			// its row takes the stored dates instead.
			if (parent != null)
			{
				DateTime dateNow = parent.ConnectionManager.ServerTime;

				InternalSetProperty(ItemProperties.DateCreated, dateNow);
				InternalSetProperty(ItemProperties.DateModified, dateNow);
			}
		}

		/// <summary>
		/// The row holds the ID first, then the columns of each adapter from the root down, as
		/// ReadValues takes them.
		/// </summary>
		protected SharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader) : this(parent, mapResultSet)
		{
			SetLocalID((ItemIDValue)reader.GetInt32(0));

			int iField = 1;

			Adapter.ReadValues(reader, this, ref iField);
		}

		protected SharedItem(ContainerItem parent, Hashtable mapResultSet, string strName, ItemUID id) : this(parent, mapResultSet, strName)
		{
			_id = id;
		}

		/// <summary>
		/// A local item carries its parent's host and root with its own row id.
		/// </summary>
		internal void SetLocalID(ItemIDValue id)
		{
			if (_parent == null)
				_id = new ItemUID(HostID.Invalid, ItemRootIDValue.Invalid, id);
			else
				_id = new ItemUID(_parent.ID.HostID, _parent.ID.RootID, id);
		}
	}
}
