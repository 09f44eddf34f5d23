/*
 * Keeps a two-way cache between integer IDs and string values stored in a lookup table named
 * tblIndexed plus the given suffix. The constructor creates the table or, if creation fails, loads
 * its rows. GetID adds unseen strings to both the table and the cache, and GetValue returns null
 * for an unknown ID.
 */
namespace Grouper.Sharing
{
	using System.Collections;
	using System.Data.OleDb;
	
	public class RelatedField
	{
		string _strTable;

		Hashtable _mapValues = new Hashtable();
		Hashtable _mapIDs = new Hashtable();

		public RelatedField( string strTable )
		{
			_strTable = "tblIndexed" + strTable;
			Initialize();
		}
		private void Initialize()
		{
			using( DBCon con = DBCon.GetConnection() )
			{
				try
				{
					con.ExecNonQuery
						(
						@"
						CREATE TABLE " + _strTable + @"
						(
							ID INTEGER IDENTITY (1, 1) PRIMARY KEY,
							strValue VARCHAR (255) WITH COMPRESSION
						)
					"
						);
				}
				catch( OleDbException )
				{
					// assume table already exists
					//
					using( OleDbDataReader r = con.ExecReader("SELECT ID, strValue FROM " + _strTable ) )
					{
						// Rows that fail to read, such as one with a null strValue, are skipped.
						while(r.Read())
						{
							try
							{
								int id = r.GetInt32(0);
								string strValue = r.GetString(1);
						
								_mapValues[ id ]        = strValue;
								_mapIDs[ strValue ]  	= id;
							}
							catch
							{
							}
						}
					}
				}			
			}
		}

		public string GetValue( int id )
		{
			return (string)_mapValues[id];
		}
		public int GetID( string strValue )
		{
			lock(this)
			{
				object idIndex = _mapIDs[strValue];
				if( idIndex != null )
				{
					return ((int)idIndex);
				}

				using( DBCon con = DBCon.GetConnection() )
				{
					con.ExecNonQuery("INSERT INTO " + _strTable + " (strValue) VALUES (?)", new object[] { strValue });
					// Read on the same connection as the insert and under the lock, so the ID
					// belongs to the row just added.
					int id = (int)con.ExecScalar("SELECT @@IDENTITY" );

					_mapValues[ id ]        = strValue;
					_mapIDs[ strValue ]  	= id;

					return id;
				}
			}
		}
	}
}
