// Jet stand-in (stubs/Jet): a command parameter; Jet binds parameters by position, whatever their names.
namespace System.Data.OleDb
{
	public sealed class OleDbParameter
	{
		/// <summary>
		/// The type stays Variant until it is set and ignores Value. The public class infers the
		/// type from Value when none was set.
		/// </summary>
		private OleDbType _type = OleDbType.Variant;
		private bool _fTypeSet;

		public OleDbParameter()
		{
		}

		public OleDbParameter(string name, object value)
		{
			ParameterName = name;
			Value = value;
		}

		public OleDbParameter(string name, OleDbType dataType)
		{
			ParameterName = name;
			OleDbType = dataType;
		}

		public OleDbParameter(string name, OleDbType dataType, int size) : this(name, dataType)
		{
			Size = size;
		}

		public string ParameterName { get; set; }

		public object Value { get; set; }

		public int Size { get; set; }

		/// <summary>
		/// Direction starts here as 0, which is no ParameterDirection member; the public
		/// OleDbParameter starts as Input.
		/// </summary>
		public ParameterDirection Direction { get; set; }

		public bool IsNullable { get; set; }

		public OleDbType OleDbType
		{
			get { return _type; }
			set
			{
				_type = value;
				_fTypeSet = true;
			}
		}

		/// <summary>
		/// The value as SQLite takes it: converted to the parameter's OleDb type when one was set
		/// (the provider converts the same way), enums as their numbers, booleans as 1/0 (SQLite's TRUE and FALSE).
		/// </summary>
		internal object SqliteValue
		{
			get
			{
				object value = Value;

				if (value == null || value is DBNull)
					return DBNull.Value;

				if (_fTypeSet)
				{
					switch (_type)
					{
						case OleDbType.Integer:
						case OleDbType.SmallInt:
						case OleDbType.TinyInt:
						case OleDbType.UnsignedTinyInt:
						case OleDbType.UnsignedSmallInt:
							return Convert.ToInt32(value);
						case OleDbType.BigInt:
						case OleDbType.UnsignedInt:
							return Convert.ToInt64(value);
						case OleDbType.Boolean:
							return Convert.ToBoolean(value) ? 1 : 0;
						case OleDbType.Decimal:
						case OleDbType.Numeric:
						case OleDbType.Currency:
						case OleDbType.VarNumeric:
							return Convert.ToDecimal(value);
						case OleDbType.Single:
						case OleDbType.Double:
							return Convert.ToDouble(value);
						case OleDbType.Date:
						case OleDbType.DBDate:
						case OleDbType.DBTimeStamp:
							return Convert.ToDateTime(value);
						case OleDbType.Guid:
							return value is Guid ? value : new Guid(value.ToString());
						case OleDbType.Char:
						case OleDbType.WChar:
						case OleDbType.VarChar:
						case OleDbType.VarWChar:
						case OleDbType.LongVarChar:
						case OleDbType.LongVarWChar:
						case OleDbType.BSTR:
							return value is byte[] ? value : Convert.ToString(value);
					}
				}

				if (value is Enum)
					return Convert.ToInt64(value);

				if (value is bool)
					return (bool) value ? 1 : 0;

				return value;
			}
		}
	}
}
