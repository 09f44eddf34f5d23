/*
 * Pools OleDbCommand objects made by a callback. GetCommand reuses the most recently released
 * command, or calls the callback when the pool is empty, and binds it to the connection.
 * ReleaseCommand unbinds it and puts it back. Both lock the list.
 */
using System.Data.OleDb;
using System.Collections;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for CommandCollection.
	/// </summary>
	internal class CommandCollection
	{
		public delegate OleDbCommand CreateCommandCallback();

		public CommandCollection(CreateCommandCallback callback)
		{
			_callback = callback;
		}

		public OleDbCommand GetCommand(DBCon con)
		{
			lock (_rgCommands)
			{
				int i = _rgCommands.Count-1;
				OleDbCommand cmd;
				if (i < 0)
				{
					cmd = _callback();
				}else{
					cmd = (OleDbCommand)_rgCommands[i];
					_rgCommands.RemoveAt(i);
				}
				cmd.Connection = con.Con;
				return cmd;
			}
		}

		public void ReleaseCommand(OleDbCommand cmd)
		{
			lock (_rgCommands)
			{
				// Unbinding keeps a pooled command from holding on to a connection that is later
				// closed.
				cmd.Connection = null;
				_rgCommands.Add(cmd);
			}
		}

		private CreateCommandCallback _callback;
		private ArrayList _rgCommands = new ArrayList();

	}
}
