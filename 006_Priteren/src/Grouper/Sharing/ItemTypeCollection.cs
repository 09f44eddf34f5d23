/*
 * Maps each ItemTypes value to the SQL adapter that manages that item type's database objects, and
 * runs schema steps across all of them. The static constructor builds one array slot per enum
 * value up to the largest and fills the known types, and every bulk method skips empty slots. The
 * create and test methods walk the array in ascending enum order, while the drop methods walk it
 * in reverse. The 3Int methods work on a second set of tables; Rename3IntTables expects a table
 * named new_ plus each adapter's table name to exist.
 */
namespace Grouper.Sharing
{
	using System;
	using System.Collections;
	using System.Data.OleDb;

	// this is just a list of known item types
	//
	public abstract class ItemTypeCollection
	{
		static SharedItem.SQLAdapter[] _rgTypes;

		static ItemTypeCollection()
		{
			ItemTypes[] rgTypes = (ItemTypes[])Enum.GetValues( typeof(ItemTypes) );
			// Enum.GetValues returns values sorted by magnitude, so the last is the largest.
			// Sizing the array by it plus one lets every value index directly and leaves
			// unassigned slots null.
			_rgTypes = new SharedItem.SQLAdapter[1+(int)rgTypes[rgTypes.Length-1]];

			_rgTypes[ (int)ItemTypes.Item ] = SharedItem.AdapterInstance;
			_rgTypes[ (int)ItemTypes.Host ] = HostSettings.AdapterInstance;
			_rgTypes[ (int)ItemTypes.User ] = UserSettings.AdapterInstance;
			_rgTypes[ (int)ItemTypes.Membership ] = Membership.AdapterInstance;
			_rgTypes[ (int)ItemTypes.Glog ] = Glog.AdapterInstance;
			_rgTypes[ (int)ItemTypes.GlogEntry ] = GlogEntry.AdapterInstance;
			_rgTypes[ (int)ItemTypes.GlogModCount ] = GlogModCount.AdapterInstance;
			_rgTypes[ (int)ItemTypes.ItemReference ] = SharedItemReference.AdapterInstance;
			_rgTypes[ (int)ItemTypes.FolderReference ] = SharedFolderReference.AdapterInstance;

			_rgTypes[ (int)ItemTypes.Folder ] = SharedFolder.AdapterInstance;
			_rgTypes[ (int)ItemTypes.File   ] = SharedFile.AdapterInstance;
			_rgTypes[ (int)ItemTypes.AudioFile ] = SharedAudioFile.AdapterInstance;
			_rgTypes[ (int)ItemTypes.VideoFile ] = SharedVideoFile.AdapterInstance;
			_rgTypes[ (int)ItemTypes.ImageFile ] = SharedImageFile.AdapterInstance;
		}

							  
		public static SharedItem.SQLAdapter Get( ItemTypes index )
		{
			return _rgTypes[(int)index];
		}

		public static void CreateTables( DBCon con )
		{
			foreach( SharedItem.SQLAdapter adapter in _rgTypes )
			{
				if( adapter != null )
				{
					adapter.CreateTable( con );
				}
			}
		}

		public static void CreateViews( DBCon con )
		{
			foreach( SharedItem.SQLAdapter adapter in _rgTypes )
			{
				if( adapter != null )
				{
					adapter.CreateView( con );
				}
			}
		}

		public static void TestTables( DBCon con )
		{
			foreach( SharedItem.SQLAdapter adapter in _rgTypes )
			{
				if( adapter != null )
				{
					adapter.TestTable( con );
				}
			}
		}

		public static void TestViews( DBCon con )
		{
			foreach( SharedItem.SQLAdapter adapter in _rgTypes )
			{
				if( adapter != null )
				{
					adapter.TestView( con );
				}
			}
		}

		public static void Create3IntTables( DBCon con )
		{
			foreach( SharedItem.SQLAdapter adapter in _rgTypes )
			{
				if( adapter != null )
				{
					adapter.Create3IntTable( con );
					// Each adapter's table is created and filled before the next adapter starts.
					adapter.FillInt3Table( con );
				}
			}
		}

		public static void DropViews( DBCon con )
		{
			// Reverse of the order CreateTables and CreateViews use.
			for( int i = _rgTypes.Length-1; i >= 0; i-- )
			{
				SharedItem.SQLAdapter adapter =  _rgTypes[i];

				if( adapter != null )
				{
					adapter.DropView( con );
				}
			}
		}

		public static void DropOldTables( DBCon con )
		{
			for( int i = _rgTypes.Length-1; i >= 0; i-- )
			{
				SharedItem.SQLAdapter adapter =  _rgTypes[i];

				if( adapter != null )
				{
					adapter.DropTableAndView( con );
				}
			}
		}

		public static void DropNewTables( DBCon con )
		{
			for( int i = _rgTypes.Length-1; i >= 0; i-- )
			{
				SharedItem.SQLAdapter adapter =  _rgTypes[i];

				if( adapter != null )
				{
					// A failure for one adapter is swallowed so the rest are still dropped.
					try
					{
						adapter.DropNewTable( con );
					}
					catch
					{
					}
				}
			}
		}

		public static void Rename3IntTables( ADOX._Catalog catalog )
		{
			{
				// Keys are lower-cased so the lookup below ignores the case the catalog reports.
				Hashtable mapLCTables = new Hashtable();
				foreach( ADOX._Table table in catalog.Tables )
				{
					mapLCTables[table.Name.ToLower()] = table;
				}

				foreach( SharedItem.SQLAdapter adapter in _rgTypes )
				{
					if( adapter == null )
						continue;

					string strName = adapter.TableName;
					// For a table name Foo this looks up new_foo; if that table is absent,
					// tableNew is null and the next line throws NullReferenceException.
					ADOX._Table tableNew = (ADOX._Table)mapLCTables["new_" + strName.ToLower()];
					tableNew.Name = strName;
				}
			}
		}
		public static void Create3IntIndexes( DBCon con )
		{
			foreach( SharedItem.SQLAdapter adapter in _rgTypes )
			{
				if( adapter != null )
				{
					adapter.AddForeignKeysAndIndexes( con );
				}
			}
		}
	}
}
