// Jet stand-in (stubs/Jet): JRO's JetEngine.CompactDatabase, which writes a compacted copy of a database
// to a new file (SQLite's VACUUM INTO).
using System;
using System.Data.OleDb;
using Mono.Data.Sqlite;

namespace JRO
{
	public class JetEngine
	{
		public void CompactDatabase(string SourceConnection, string Destconnection)
		{
			string strSource = JetConnectionString.DataSource(SourceConnection);
			string strDest = JetConnectionString.DataSource(Destconnection);

			if (System.IO.File.Exists(strDest))
				throw new InvalidOperationException("Database already exists: " + strDest);

			using (SqliteConnection con = JetConnectionString.OpenSqlite(strSource, true, false))
			{
				using (SqliteCommand cmd = con.CreateCommand())
				{
					cmd.CommandText = "VACUUM INTO ?";
					cmd.Parameters.Add(new SqliteParameter(System.Data.DbType.String, (object) strDest));
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqliteException e)
					{
						throw new OleDbException(e.Message, e);
					}
				}
			}
		}
	}
}
