/*
 * Mirrors a file-system directory as a container item. A folder is built from a DirectoryInfo and
 * saved through AddToDatabase, or rebuilt from a database row by its adapter. When children are
 * loaded into an empty map, it creates and saves one AutoFolder for each subdirectory, all over
 * one connection. Its SQLAdapter is built on SharedItem's adapter and adds an nFavorite integer
 * column. AutoRoot only passes the DirectoryInfo constructor through.
 */
using System.Collections;
using System.IO;
using System.Data.OleDb;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for AutoFolder.
	/// </summary>
	public class AutoFolder : ContainerItem
	{
		/// <summary>
		/// The directory this folder mirrors; OnLoadChildren reads its subdirectories from here.
		/// </summary>
		private DirectoryInfo _di;

		protected AutoFolder(ContainerItem parent, Hashtable mapResultSet, DirectoryInfo di) : 
			base(parent, mapResultSet, di.Name)
		{
			_di = di;
			// A newly scanned folder starts with Favorite 0, the value stored in the nFavorite
			// column.
			InternalSetProperty(ItemProperties.Favorite, 0);
		}

		/// <summary>
		/// Loads a saved folder; _di is not set on this path, so child loading needs the
		/// DirectoryInfo constructor.
		/// </summary>
		public AutoFolder(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader) :
			base(parent, mapResultSet, reader)
		{}

		public static AutoFolder CreateNew(DBCon con, ContainerItem parent, Hashtable mapResultSet, DirectoryInfo di)
		{
			// The item is built in memory first and then saved; the cast expects AddToDatabase to
			// hand back the AutoFolder it was called on.
			return (AutoFolder)(new AutoFolder(parent, mapResultSet, di)).AddToDatabase(con);
		}

		#region SharedItem Members

		public override string Name
		{
			get { return base.Name; }
		}

		public override string XmlName
		{
			get { return "auto-folder"; }
		}

		protected override SharedItem.SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		protected override void OnLoadChildren(Hashtable mapChildren)
		{
			// Children already in the map stop the scan, so the directory is read again only when
			// the map is empty.
			if (mapChildren.Count > 0)
				return;

			using (DBCon con = DBCon.GetConnection())
			{
				// Only subdirectories are added, never files, and only one level deep; each child
				// scans its own directory when its own children are loaded.
				foreach (DirectoryInfo di in _di.GetDirectories())
				{
					AutoFolder f = AutoFolder.CreateNew(con, this, null, di);
					AddChild(f);
				}
			}
		}

		#endregion

		#region SQLAdapter

		/// <summary>
		/// Shared adapter, built with SharedItem's adapter as its parent.
		/// </summary>
		internal static SQLAdapter AdapterInstance = new SQLAdapter(SharedItem.AdapterInstance);
		internal new class SQLAdapter : SharedItem.SQLAdapter
		{
			public SQLAdapter(SharedItem.SQLAdapter parent) : base(parent)
			{}

			protected override void CreateFields()
			{
				AddPropertyField("nFavorite", ItemProperties.Favorite, "INTEGER", false, false);
			}

			public override string Name { get { return "ItemAutoFolder"; } }
			public override ItemTypes TypeValue { get { return ItemTypes.AutoFolder; } }
			
			public override SharedItem CreateSharedItem(ContainerItem parent, Hashtable mapResultSet, OleDbDataReader reader)
			{
				// Rows of this item type are rebuilt through the reader constructor, so _di stays
				// unset on them.
				return new AutoFolder(parent, mapResultSet, reader);
			}
		}
		#endregion
	}

	public class AutoRoot : AutoFolder
	{
		protected AutoRoot(ContainerItem parent, Hashtable mapResultSet, DirectoryInfo di)
			: base(parent, mapResultSet, di)
		{
		}
	}
}
