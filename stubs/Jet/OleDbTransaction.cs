// Jet stand-in (stubs/Jet): a transaction on the SQLite connection behind an OleDbConnection.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbTransaction : IDisposable
	{
		private readonly OleDbConnection _con;
		internal readonly SqliteTransaction Inner;

		internal OleDbTransaction(OleDbConnection con, SqliteTransaction inner)
		{
			_con = con;
			Inner = inner;
		}

		public OleDbConnection Connection
		{
			get { return _con; }
		}

		public void Commit()
		{
			Inner.Commit();
		}

		public void Rollback()
		{
			Inner.Rollback();
		}

		public void Dispose()
		{
			Inner.Dispose();
		}
	}
}
