using System;
using System.Data.OleDb;

namespace BriraRex.APSA
{
	/// <summary>
	/// One OLE DB connection and the reader of its last select: Open connects to the database
	/// file, SelectCommand holds the query, ExecuteCommand runs it and GetReader hands out its rows.
	/// </summary>
	public class GenericOLEDBClass : IDisposable
	{
		private OleDbConnection _connection = null;
		private OleDbCommand _command = null;
		private OleDbDataReader _reader = null;
		private string _selectCommand = null;

		public GenericOLEDBClass()
		{
		}

		/// <summary>
		/// Opens the database file dataSource through the provider; throws when it cannot be opened.
		/// </summary>
		public void Open(string provider, string user, string location, string dataSource, string mode)
		{
			Close();

			string strConnection = "Provider=" + provider + ";User ID=" + user + ";Data Source=" + dataSource + ";Mode=" + mode + ";";
			if (location != null && location.Length > 0)
				strConnection += "Location=" + location + ";";

			_connection = new OleDbConnection(strConnection);
			_connection.Open();
		}

		public string SelectCommand
		{
			get { return _selectCommand; }
			set { _selectCommand = value; }
		}

		/// <summary>
		/// Runs SelectCommand; false when there is no connection or the query fails.
		/// </summary>
		public bool ExecuteCommand()
		{
			CloseReader();
			if (_connection == null || _selectCommand == null)
				return false;

			try
			{
				_command = new OleDbCommand(_selectCommand, _connection);
				_reader = _command.ExecuteReader();
				return true;
			}
			catch
			{
				CloseReader();
				return false;
			}
		}

		/// <summary>
		/// The rows of the last ExecuteCommand, null when it failed.
		/// </summary>
		public OleDbDataReader GetReader
		{
			get { return _reader; }
		}

		private void CloseReader()
		{
			if (_reader != null)
			{
				_reader.Close();
				_reader = null;
			}
			if (_command != null)
			{
				_command.Dispose();
				_command = null;
			}
		}

		public void Close()
		{
			CloseReader();
			if (_connection != null)
			{
				_connection.Close();
				_connection = null;
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
