// Jet stand-in (stubs/Jet): a connection to the Jet database named by "Data Source=" in the connection
// string, opened as an SQLite file through Mono.Data.Sqlite. Like Jet, it does not create a missing file
// (ADOX's Catalog.Create does).
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : IDisposable
	{
		private SqliteConnection _con;

		public OleDbConnection()
		{
		}

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; set; }

		public string DataSource
		{
			get { return JetConnectionString.DataSource(ConnectionString); }
		}

		public ConnectionState State
		{
			get { return _con == null ? ConnectionState.Closed : _con.State; }
		}

		internal SqliteConnection Inner
		{
			get
			{
				if (_con == null || _con.State != ConnectionState.Open)
					throw new InvalidOperationException("The connection is not open.");
				return _con;
			}
		}

		public void Open()
		{
			if (_con != null && _con.State == ConnectionState.Open)
				throw new InvalidOperationException("The connection is already open.");

			try
			{
				_con = JetConnectionString.OpenSqlite(DataSource, true, JetConnectionString.ReadOnly(ConnectionString));
			}
			catch (SqliteException e)
			{
				_con = null;
				throw new OleDbException(e.Message, e);
			}
		}

		public void Close()
		{
			if (_con != null)
			{
				_con.Close();
				_con.Dispose();
				_con = null;
			}
		}

		public void Dispose()
		{
			Close();
		}

		public OleDbTransaction BeginTransaction()
		{
			return new OleDbTransaction(this, Inner.BeginTransaction());
		}

		public OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			return new OleDbTransaction(this, Inner.BeginTransaction(isolationLevel));
		}

		public OleDbCommand CreateCommand()
		{
			return new OleDbCommand(null, this);
		}
	}

	/// <summary>
	/// The Jet connection string read for its data source, and the SQLite connection made from it.
	/// </summary>
	internal static class JetConnectionString
	{
		private static bool _fFunctionsRegistered;

		public static string DataSource(string strConnection)
		{
			if (strConnection == null)
				return null;

			foreach (string strPart in strConnection.Split(';'))
			{
				int iEq = strPart.IndexOf('=');
				if (iEq < 0)
					continue;

				string strKey = strPart.Substring(0, iEq).Trim();
				if (string.Compare(strKey, "Data Source", StringComparison.OrdinalIgnoreCase) == 0)
					return strPart.Substring(iEq + 1).Trim().Trim('"');
			}

			return null;
		}

		/// <summary>
		/// Whether the connection string's Mode is Read (alone or with a Share mode): the database
		/// is only read.
		/// </summary>
		public static bool ReadOnly(string strConnection)
		{
			return Text.RegularExpressions.Regex.IsMatch(strConnection, @"(^|;)\s*Mode\s*=([^;]*\|)?\s*Read\s*(\||;|$)", Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// A database opened to be read only is left as it is: not switched to WAL (which rewrites
		/// its header and leaves -wal and -shm files beside it).
		/// </summary>
		public static SqliteConnection OpenSqlite(string strFile, bool fMustExist, bool fReadOnly)
		{
			if (string.IsNullOrEmpty(strFile))
				throw new ArgumentException("The connection string names no Data Source.");

			if (fMustExist && !IO.File.Exists(strFile))
				throw new OleDbException("Could not find file '" + strFile + "'.", null);

			lock (typeof(JetConnectionString))
			{
				if (!_fFunctionsRegistered)
				{
					JetFunctions.Register();
					_fFunctionsRegistered = true;
				}
			}

			SqliteConnection con = new SqliteConnection("Data Source=" + strFile + ";Version=3;" + (fReadOnly ? "Read Only=True;" : "Journal Mode=WAL;"));
			con.Open();

			using (SqliteCommand cmd = con.CreateCommand())
			{
				// Deletes cascade through triggers, and the self-referencing item table needs them
				// to fire recursively; several connections share the file, so writers wait their turn.
				cmd.CommandText = "PRAGMA recursive_triggers = ON; PRAGMA busy_timeout = 30000;";
				cmd.ExecuteNonQuery();
			}

			return con;
		}
	}
}
