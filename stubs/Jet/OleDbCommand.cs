// Jet stand-in (stubs/Jet): a command of Jet SQL, translated to SQLite's dialect (JetSql) and run on the
// connection's SQLite database with its parameters bound by position.
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : IDisposable
	{
		private readonly OleDbParameterCollection _params = new OleDbParameterCollection();

		public OleDbCommand()
		{
		}

		public OleDbCommand(string cmdText)
		{
			CommandText = cmdText;
		}

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			CommandText = cmdText;
			Connection = connection;
		}

		public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
		{
			CommandText = cmdText;
			Connection = connection;
			Transaction = transaction;
		}

		public string CommandText { get; set; }

		public OleDbConnection Connection { get; set; }

		public OleDbTransaction Transaction { get; set; }

		public int CommandTimeout { get; set; }

		public CommandType CommandType { get; set; }

		public OleDbParameterCollection Parameters
		{
			get { return _params; }
		}

		/// <summary>
		/// Prepare, Cancel and Dispose do nothing in this stub, unlike OleDbCommand, whose Cancel
		/// tries to stop a command that is running.
		/// </summary>
		public void Prepare()
		{
		}

		public void Cancel()
		{
		}

		public void Dispose()
		{
		}

		public int ExecuteNonQuery()
		{
			List<SqliteCommand> rgCmds = CreateSqliteCommands();
			int cRows = 0;

			try
			{
				foreach (SqliteCommand cmd in rgCmds)
					cRows += Run(cmd);
			}
			finally
			{
				foreach (SqliteCommand cmd in rgCmds)
					cmd.Dispose();
			}

			return cRows;
		}

		public object ExecuteScalar()
		{
			using (OleDbDataReader reader = ExecuteReader())
			{
				if (!reader.Read() || reader.FieldCount == 0)
					return null;

				return reader.GetValue(0);
			}
		}

		public OleDbDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			List<SqliteCommand> rgCmds = CreateSqliteCommands();
			SqliteCommand cmdLast = rgCmds[rgCmds.Count - 1];

			try
			{
				for (int i = 0; i < rgCmds.Count - 1; i++)
				{
					Run(rgCmds[i]);
					rgCmds[i].Dispose();
				}

				return new OleDbDataReader(cmdLast, cmdLast.ExecuteReader(), behavior == CommandBehavior.CloseConnection ? Connection : null);
			}
			catch (SqliteException e)
			{
				cmdLast.Dispose();
				throw new OleDbException(e.Message + " [" + cmdLast.CommandText + "]", e);
			}
		}

		private static int Run(SqliteCommand cmd)
		{
			try
			{
				return cmd.ExecuteNonQuery();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message + " [" + cmd.CommandText + "]", e);
			}
		}

		private List<SqliteCommand> CreateSqliteCommands()
		{
			if (Connection == null)
				throw new InvalidOperationException("The command has no connection.");

			SqliteConnection con = Connection.Inner;
			List<SqliteCommand> rgCmds = new List<SqliteCommand>();
			List<JetStatement> rgStatements;

			try
			{
				rgStatements = JetSql.Translate(CommandText, con);
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}

			foreach (JetStatement st in rgStatements)
			{
				SqliteCommand cmd = con.CreateCommand();
				cmd.CommandText = st.Sql;

				// A command with no Transaction still runs here when its connection has a
				// transaction pending; OleDbCommand throws InvalidOperationException in that case.
				if (Transaction != null)
					cmd.Transaction = Transaction.Inner;

				foreach (int iParam in st.ParamIndexes)
				{
					if (iParam >= _params.Count)
						throw new OleDbException("No value given for one or more required parameters.", null);

					SqliteParameter sp = new SqliteParameter();
					sp.Value = _params[iParam].SqliteValue;
					cmd.Parameters.Add(sp);
				}

				rgCmds.Add(cmd);
			}

			return rgCmds;
		}
	}
}
