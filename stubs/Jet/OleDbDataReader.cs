// Jet stand-in (stubs/Jet): the rows of a command, read from SQLite and handed out in the types Jet
// gives: whole numbers as Int32 (unless they do not fit), DECIMAL/NUMERIC/CURRENCY as Decimal, BIT as
// Boolean, DATETIME as DateTime, GUID columns as Guid.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader : DbDataReader
	{
		private readonly SqliteCommand _cmd;
		private SqliteDataReader _reader;
		private readonly OleDbConnection _conClose;

		internal OleDbDataReader(SqliteCommand cmd, SqliteDataReader reader, OleDbConnection conClose)
		{
			_cmd = cmd;
			_reader = reader;
			_conClose = conClose;
		}

		internal static object JetValue(SqliteDataReader reader, int i)
		{
			if (reader.IsDBNull(i))
				return DBNull.Value;

			string strType = (reader.GetDataTypeName(i) ?? string.Empty).ToUpperInvariant();
			object value = reader.GetValue(i);

			if (strType.StartsWith("DECIMAL") || strType.StartsWith("NUMERIC") || strType.StartsWith("CURRENCY") || strType.StartsWith("MONEY"))
				return Convert.ToDecimal(value, CultureInfo.InvariantCulture);

			if (strType.StartsWith("BIT") || strType.StartsWith("YESNO") || strType.StartsWith("BOOL") || strType.StartsWith("LOGICAL"))
			{
				if (value is string)
					return bool.Parse((string) value);
				return Convert.ToInt64(value) != 0;
			}

			if ((strType.StartsWith("DATETIME") || strType.StartsWith("DATE")) && !(value is DateTime))
			{
				if (value is string)
					return DateTime.Parse((string) value, CultureInfo.InvariantCulture);
				if (value is double)
					return DateTime.FromOADate((double) value);
			}

			if ((strType.StartsWith("UNIQUEIDENTIFIER") || strType.StartsWith("GUID")) && !(value is Guid))
			{
				if (value is byte[] && ((byte[]) value).Length == 16)
					return new Guid((byte[]) value);
				if (value is string)
					return new Guid((string) value);
			}

			if (value is long && !strType.StartsWith("BIGINT"))
			{
				long l = (long) value;
				if (l >= int.MinValue && l <= int.MaxValue)
					return (int) l;
			}

			return value;
		}

		public override object GetValue(int ordinal)
		{
			return JetValue(_reader, ordinal);
		}

		public override int GetValues(object[] values)
		{
			int c = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < c; i++)
				values[i] = GetValue(i);
			return c;
		}

		public override bool Read()
		{
			return _reader.Read();
		}

		public override bool NextResult()
		{
			return _reader.NextResult();
		}

		public override void Close()
		{
			if (_reader != null)
			{
				_reader.Close();
				_reader = null;
				_cmd.Dispose();

				if (_conClose != null)
					_conClose.Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}

		public override int Depth
		{
			get { return 0; }
		}

		public override int FieldCount
		{
			get { return _reader.FieldCount; }
		}

		public override bool HasRows
		{
			get { return _reader.HasRows; }
		}

		public override bool IsClosed
		{
			get { return _reader == null; }
		}

		public override int RecordsAffected
		{
			get { return _reader == null ? -1 : _reader.RecordsAffected; }
		}

		public override object this[int ordinal]
		{
			get { return GetValue(ordinal); }
		}

		public override object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public override string GetName(int ordinal)
		{
			return _reader.GetName(ordinal);
		}

		public override int GetOrdinal(string name)
		{
			for (int i = 0; i < _reader.FieldCount; i++)
			{
				if (string.Compare(_reader.GetName(i), name, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			}

			// A column read through a view may carry its table's name in front ("tblItems.ID").
			for (int i = 0; i < _reader.FieldCount; i++)
			{
				string strName = _reader.GetName(i);
				int iDot = strName.LastIndexOf('.');
				if (iDot >= 0 && string.Compare(strName.Substring(iDot + 1), name, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			}

			throw new IndexOutOfRangeException(name);
		}

		public override string GetDataTypeName(int ordinal)
		{
			return _reader.GetDataTypeName(ordinal);
		}

		/// <summary>
		/// The type here comes from the current row's value, so a row must have been read and the
		/// type can change from row to row; OleDbDataReader gives the column's schema type.
		/// </summary>
		public override Type GetFieldType(int ordinal)
		{
			object value = GetValue(ordinal);
			return value is DBNull ? _reader.GetFieldType(ordinal) : value.GetType();
		}

		public override bool IsDBNull(int ordinal)
		{
			return _reader.IsDBNull(ordinal);
		}

		/// <summary>
		/// The typed getters here convert the value with Convert, so GetInt64 on an Int32 column,
		/// for instance, succeeds; OleDbDataReader throws InvalidCastException unless the column
		/// already holds that type.
		/// </summary>
		public override bool GetBoolean(int ordinal)
		{
			return Convert.ToBoolean(GetValue(ordinal));
		}

		public override byte GetByte(int ordinal)
		{
			return Convert.ToByte(GetValue(ordinal));
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override char GetChar(int ordinal)
		{
			return Convert.ToChar(GetValue(ordinal));
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			return Convert.ToDateTime(GetValue(ordinal));
		}

		public override decimal GetDecimal(int ordinal)
		{
			return Convert.ToDecimal(GetValue(ordinal));
		}

		public override double GetDouble(int ordinal)
		{
			return Convert.ToDouble(GetValue(ordinal));
		}

		public override float GetFloat(int ordinal)
		{
			return Convert.ToSingle(GetValue(ordinal));
		}

		public override Guid GetGuid(int ordinal)
		{
			object value = GetValue(ordinal);
			return value is Guid ? (Guid) value : new Guid(value.ToString());
		}

		public override short GetInt16(int ordinal)
		{
			return Convert.ToInt16(GetValue(ordinal));
		}

		public override int GetInt32(int ordinal)
		{
			object value = GetValue(ordinal);
			if (value is string)
				throw new InvalidCastException();
			return Convert.ToInt32(value);
		}

		public override long GetInt64(int ordinal)
		{
			return Convert.ToInt64(GetValue(ordinal));
		}

		public override string GetString(int ordinal)
		{
			object value = GetValue(ordinal);
			if (!(value is string))
				throw new InvalidCastException();
			return (string) value;
		}

		public override IEnumerator GetEnumerator()
		{
			return new DbEnumerator(this);
		}
	}
}
