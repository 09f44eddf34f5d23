// Jet stand-in (stubs/Jet): the error a command of the database raises; it carries SQLite's message.
using System.Data.Common;

namespace System.Data.OleDb
{
	public sealed class OleDbException : DbException
	{
		public OleDbException(string strMessage, Exception inner) : base(strMessage, inner)
		{
		}
	}
}
