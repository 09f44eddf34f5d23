// Jet stand-in (stubs/Jet): the ADOX catalog members the code calls. Create makes the database file (an
// SQLite file here); a catalog opened on a database lists its tables, and a table renamed through it is
// renamed in the file.
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using Mono.Data.Sqlite;

namespace ADOX
{
	public interface _Catalog
	{
		Tables Tables { get; }
		object ActiveConnection { get; set; }
		void let_ActiveConnection(object pVal);
		object Create(string ConnectString);
	}

	public interface _Table
	{
		string Name { get; set; }
	}

	public interface Catalog : _Catalog
	{
	}

	public class CatalogClass : Catalog
	{
		private Connection _con;

		public object Create(string ConnectString)
		{
			string strFile = JetConnectionString.DataSource(ConnectString);

			if (System.IO.File.Exists(strFile))
				throw new InvalidOperationException("Database already exists: " + strFile);

			// SQLite writes the file when the first page is written; the catalog writes its schema
			// version so that the file exists from here on.
			SqliteConnection con = JetConnectionString.OpenSqlite(strFile, false, false);
			using (SqliteCommand cmd = con.CreateCommand())
			{
				cmd.CommandText = "PRAGMA user_version = 1";
				cmd.ExecuteNonQuery();
			}

			_con = new Connection(con);
			return _con;
		}

		public object ActiveConnection
		{
			get { return _con; }
			set
			{
				if (_con != null)
				{
					_con.Close();
					_con = null;
				}

				if (value is string)
					_con = new Connection(JetConnectionString.OpenSqlite(JetConnectionString.DataSource((string) value), true, false));
				else
					_con = value as Connection;
			}
		}

		public void let_ActiveConnection(object pVal)
		{
			ActiveConnection = pVal;
		}

		public Tables Tables
		{
			get
			{
				if (_con == null || _con.Inner == null)
					throw new InvalidOperationException("The catalog has no open connection.");
				return new Tables(_con.Inner);
			}
		}
	}

	/// <summary>
	/// The open connection of a catalog (ADO's Connection object).
	/// </summary>
	public class Connection
	{
		internal SqliteConnection Inner;

		internal Connection(SqliteConnection con)
		{
			Inner = con;
		}

		public void Close()
		{
			if (Inner != null)
			{
				Inner.Close();
				Inner.Dispose();
				Inner = null;
			}
		}
	}

	public class Tables : IEnumerable
	{
		private readonly ArrayList _rgTables = new ArrayList();

		internal Tables(SqliteConnection con)
		{
			using (SqliteCommand cmd = con.CreateCommand())
			{
				cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
				using (SqliteDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
						_rgTables.Add(new TableClass(con, reader.GetString(0)));
				}
			}
		}

		public int Count
		{
			get { return _rgTables.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _rgTables.GetEnumerator();
		}
	}

	public interface Table : _Table
	{
	}

	public class TableClass : Table
	{
		private readonly SqliteConnection _con;
		private string _strName;

		internal TableClass(SqliteConnection con, string strName)
		{
			_con = con;
			_strName = strName;
		}

		public string Name
		{
			get { return _strName; }
			set
			{
				using (SqliteCommand cmd = _con.CreateCommand())
				{
					cmd.CommandText = "ALTER TABLE \"" + _strName.Replace("\"", "\"\"") + "\" RENAME TO \"" + value.Replace("\"", "\"\"") + "\"";
					cmd.ExecuteNonQuery();
				}
				_strName = value;
			}
		}
	}
}
