using System;
using System.Collections;
using System.Data.OleDb;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Grouper.Network;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
	public class FileRootHash
	{
		ItemLUID			_idFile;
		Hash				_rootHash;

		public FileRootHash()
		{
		}

		public FileRootHash(ItemLUID idFile, Hash rootHash)
		{
			_idFile = idFile;
			_rootHash = rootHash;
		}


		// item file
		public ItemLUID ID
		{
			get { return _idFile; }
		}

		internal void SetLocalID(ItemLUID idFile)
		{ 
			_idFile = idFile;
		}
 
		// root hash
		public Hash RootHash
		{
			get { return _rootHash; }
		}

		public void SetRootHash(Hash rootHash)
		{
			_rootHash = rootHash;
			// Every change is written straight to the database; there is no batching or deferred
			// save.
			PersistChanges();
		}

		public static void CreateTable(DBCon con)
		{
			AdapterInstance.CreateTable(con);
		}

		public static FileRootHash CreateNew(DBCon con, ItemLUID idFile, Hash rootHash)
		{
			// A failed insert is thrown to the caller; the object is returned only once stored.
			return new FileRootHash(idFile, rootHash).AddToDatabase(con);
		}

		public static FileRootHash Find(Hash rootHash)
		{
			using (DBCon con = DBCon.GetConnection())
			{
				return AdapterInstance.FindFileByRootHash(con, rootHash);
			}
		}

		public static FileRootHash Find(ItemLUID idFile)
		{
			using (DBCon con = DBCon.GetConnection())
			{
				return AdapterInstance.FindFileByID(con, idFile);
			}
		}

		protected virtual void PersistChanges()
		{
			// Locking the instance serialises concurrent persists of the same object only; other
			// instances holding the same id are not covered.
			lock (this)
			{
				using (DBCon con = DBCon.GetConnection())
				{
					Adapter.PersistChanges(con, this);
				}
			}
		}

		protected virtual SQLAdapter Adapter
		{
			get { return AdapterInstance; }
		}

		internal FileRootHash AddToDatabase(DBCon con)
		{
			Adapter.Insert(con, this);
			return this;
		}


		static internal SQLAdapter AdapterInstance = new SQLAdapter();
		public class SQLAdapter
		{
			protected System.Collections.ArrayList _rgFields = new System.Collections.ArrayList();

			public SQLAdapter()
			{
				_ccInsert = new CommandCollection(new CommandCollection.CreateCommandCallback(this.CreateInsertCommand));
				_ccFindFileByRootHash = new CommandCollection(new CommandCollection.CreateCommandCallback(this.CreateFindFileByRootHashCommand));
				_ccFindFileByID = new CommandCollection(new CommandCollection.CreateCommandCallback(this.CreateFindFileByIDCommand));
			}

			public virtual string Name 
			{
				get
				{ 
					return "FileRootHashes";
				}
			}


			public string ViewName
			{
				get { return this.TableName; }
			}
	

			public string TableName
			{
				get { return "tbl" + this.Name; }
			}


			public virtual void TestTable(DBCon con)
			{
				using (OleDbDataReader reader = con.ExecReader("SELECT TOP 1 * FROM " + this.TableName))
				{
					reader.Read();
				}
			}

			public virtual void TestView(DBCon con)
			{
				using (OleDbDataReader reader = con.ExecReader("SELECT TOP 1 * FROM " + this.ViewName))
				{
					reader.Read();
				}
			}

			public void CreateTable(DBCon con)
			{
				StringBuilder sbCmd = new StringBuilder("CREATE TABLE ");

				sbCmd.Append(this.TableName);
				sbCmd.Append('(');

				sbCmd.Append("id"); 
				sbCmd.Append(' ');
				sbCmd.Append(OleDbType.Integer.ToString());
				sbCmd.Append(" NOT NULL"); 
				sbCmd.Append(',');

				sbCmd.Append("idRoot");
				sbCmd.Append(' ');
				sbCmd.Append(OleDbType.Integer.ToString());
				sbCmd.Append(" NOT NULL"); 
				sbCmd.Append(',');

				sbCmd.Append("rootHash");
				sbCmd.Append(' ');
				// Hash.ToString() is stored as fixed-width CHAR(28); a longer text form would not
				// fit the column.
				sbCmd.Append("CHAR (28)");
				sbCmd.Append(" NOT NULL");
				sbCmd.Append(',');

				// The key spans all three columns, so one file id can be stored with several root
				// hashes, and the finds by id or hash return only the first row read.
				sbCmd.Append(" PRIMARY KEY (id, idRoot, rootHash)");
				sbCmd.Append(')');

				con.ExecNonQuery(sbCmd.ToString());
				AddForeignKeysAndIndexes(con);
			}

			protected void CreateIndexOn(DBCon con, string strColumn)
			{
				con.ExecNonQuery("CREATE INDEX IX_" + strColumn + " ON " + this.TableName + " (" + strColumn + ")");
			}

			public virtual void DropTable(DBCon con)
			{
				string strCmd = string.Format(
					"DROP TABLE {0}", 
					TableName);

				DBCon.ExecuteNonQuery(strCmd);
			}
	
			public void DropNewTable(DBCon con)
			{
				string strCmd = string.Format(
					"DROP TABLE new_{0}", 
					TableName);
		
				DBCon.ExecuteNonQuery(strCmd);
			}

			public void AddForeignKeysAndIndexes(DBCon con)
			{
				// _rgFields is never filled in this class, so no indexes are created here unless a
				// derived adapter adds fields.
				foreach (ItemFieldMapping mapping in _rgFields) 
				{
					if (mapping.IsIndexed) 
					{
						this.CreateIndexOn(con, mapping.Name);
					}
				}
			}		
	
			public void ReadValues(
				OleDbDataReader reader, 
				FileRootHash frh)
			{
				// Column order follows the SELECT lists: 0 is id, 1 is idRoot, 2 is rootHash;
				// ItemLUID takes the root id first.
				frh.SetLocalID(new ItemLUID((ItemRootIDValue)reader.GetInt32(1), (ItemIDValue)reader.GetInt32(0)));
				// The value read is only kept: writing the row back through SetRootHash while this
				// reader is open waits on the reader's own lock (SQLite) until the busy timeout.
				frh._rootHash = Hash.Parse(reader.GetString(2));
			}

			private CommandCollection _ccFindFileByRootHash;
			private OleDbCommand CreateFindFileByRootHashCommand()
			{
				OleDbCommand cmd = new OleDbCommand(
					String.Format("SELECT v.id as id, idRoot, rootHash FROM {0} v, tblItems WHERE rootHash=? AND v.ID=tblItems.ID", ViewName));
				cmd.Parameters.Add(new OleDbParameter("rootHash", OleDbType.Char));
				return cmd;
			}
		
			public FileRootHash FindFileByRootHash(DBCon con, Hash rootHash)
			{
				FileRootHash result = null;

				// The pooled command is bound to the caller's connection; it must go back to the
				// pool in finally, or the pool creates a fresh command next time.
				OleDbCommand cmd = _ccFindFileByRootHash.GetCommand(con);
				try
				{
					cmd.Parameters[0].Value = rootHash.ToString();

					using (OleDbDataReader reader = cmd.ExecuteReader())
					{
						if (reader.Read())
						{
							result = new FileRootHash();
							ReadValues(reader, result);
						}
					}
				}
				finally
				{
					_ccFindFileByRootHash.ReleaseCommand(cmd);
				}

				return result;
			}

		
			private CommandCollection _ccFindFileByID;
			private OleDbCommand CreateFindFileByIDCommand()
			{
				OleDbCommand cmd = new OleDbCommand(
					String.Format(
					"SELECT id, idRoot, rootHash FROM {0} WHERE id=? AND idRoot=?", 
					TableName));
				cmd.Parameters.Add(new OleDbParameter("id", OleDbType.Integer));
				cmd.Parameters.Add(new OleDbParameter("idRoot", OleDbType.Integer));
				return cmd;
			}

	
			public FileRootHash FindFileByID(DBCon con, ItemLUID idFile)
			{
				FileRootHash result = null;
			
				OleDbCommand cmd = _ccFindFileByID.GetCommand(con);
				try
				{

					// Parameters are positional in OLE DB, so the order added in
					// CreateFindFileByIDCommand must match the two '?' marks.
					cmd.Parameters[0].Value = (int)idFile.ID;
					cmd.Parameters[1].Value = (int)idFile.RootID;

					using (OleDbDataReader reader = cmd.ExecuteReader())
					{
						if (reader.Read())
						{
							result = new FileRootHash();
							ReadValues(reader, result);
						}
					}
				}
				finally
				{
					_ccFindFileByID.ReleaseCommand(cmd);
				}

				return result;

			}
		
			private CommandCollection _ccInsert;
			private OleDbCommand CreateInsertCommand()
			{
				OleDbCommand cmd = new OleDbCommand(
					String.Format(
					"INSERT INTO {0} (id, idRoot, rootHash) VALUES (?,?,?)", 
					TableName));
				cmd.Parameters.Add(new OleDbParameter("id", OleDbType.Integer));
				cmd.Parameters.Add(new OleDbParameter("idRoot", OleDbType.Integer));
				cmd.Parameters.Add(new OleDbParameter("rootHash", OleDbType.Char));

				return cmd;
			}

			public void Insert(DBCon con, FileRootHash frh)
			{
				OleDbCommand cmd = _ccInsert.GetCommand(con);
				try
				{
					cmd.Parameters[0].Value = (int)frh.ID.ID;
					cmd.Parameters[1].Value = (int)frh.ID.RootID;
					cmd.Parameters[2].Value = frh.RootHash.ToString();

					// GetCommand already set this connection; assigning it again has no other
					// effect.
					cmd.Connection = con.Con;

					// Up to five attempts, sleeping 10, 20, 30 and 40 ms after the first four
					// failures; the fifth failure is thrown to the caller.
					for (int ii = 1; ii <= 5; ++ii)
					{
						try
						{
							cmd.ExecuteNonQuery();
							break;
						}
						catch (Exception)
						{
							if (ii == 5)
								throw;
							System.Threading.Thread.Sleep(10 * ii);
						}
					}
				}
				finally
				{
					_ccInsert.ReleaseCommand(cmd);
				}
			}

			public void PersistChanges(DBCon con, FileRootHash frh)
			{
				// The WHERE matches on id and idRoot only, so every row of that file gets the new
				// root hash.
				string strCmd = string.Format(
					"UPDATE {0} SET id=?, idRoot=?, rootHash=? WHERE id=? AND idRoot=?", 
					this.TableName
					);

				using (OleDbCommand cmd = new OleDbCommand(strCmd))
				{
					cmd.Parameters.Add(null, OleDbType.Integer).Value = frh.ID.ID;
					cmd.Parameters.Add(null, OleDbType.Integer).Value = frh.ID.RootID;
					cmd.Parameters.Add(null, OleDbType.Char).Value = frh.RootHash.ToString();
					cmd.Parameters.Add(null, OleDbType.Integer).Value = (int)frh.ID.ID;
					cmd.Parameters.Add(null, OleDbType.Integer).Value = (int)frh.ID.RootID;
		
					cmd.Connection = con.Con;
					cmd.ExecuteNonQuery();
				}
			}

			public virtual FileRootHash CreateFileRootHash(
				ContainerItem parent, 
				Hashtable mapResultSet, 
				OleDbDataReader reader)
			{
				return null;
			}


			// CommandCollection is built once, from Grouper/Sharing/CommandCollection.cs (the same pool); this copy stays out.
#if FILEROOTHASH_OWN_COMMANDCOLLECTION
			protected class CommandCollection
			{
				private CreateCommandCallback _callback;
				private System.Collections.ArrayList _rgCommands = new System.Collections.ArrayList();

				public delegate OleDbCommand CreateCommandCallback();

				public CommandCollection(CreateCommandCallback callback)
				{
					_callback = callback;
				}

				public OleDbCommand GetCommand(DBCon con)
				{
					// Commands are reused last-in-first-out; an empty pool builds a new command
					// through the callback.
					lock (_rgCommands)
					{
						int   cCmd = _rgCommands.Count - 1;

						OleDbCommand cmd;


						if (cCmd < 0)
						{
							cmd = _callback();
						}
						else
						{
							cmd = (OleDbCommand)_rgCommands[cCmd];
							_rgCommands.RemoveAt(cCmd);
						}

						cmd.Connection = con.Con;

						return cmd;
					}
				}

				public void ReleaseInsertCommand(OleDbCommand cmd)
				{
					lock (_rgCommands)
					{
						// Detaching the connection lets the pooled command outlive the connection
						// it last ran on.
						cmd.Connection = null;
						_rgCommands.Add(cmd);
					}
				}
			}
#endif
		}
	}
}
