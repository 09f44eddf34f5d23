/*
 * Base for mappings between one database column and a value of a shared item. It holds the column
 * name, the SQL type text and the nullable and indexed flags, while subclasses fill parameters in
 * SetParameterValue and report their OleDbType.
 */
namespace Grouper.Sharing
{
	using System.Data.OleDb;

	public abstract class ItemFieldMapping
	{
		string  _strName;
		string  _strSQLType;
		bool    _fNullable;
		bool	_fIndexed;

		public ItemFieldMapping( string strName, string strSQLType, bool fNullable, bool fIndexed ) 
			: this( strName, strSQLType, null, fNullable, fIndexed )
		{
		}

		public ItemFieldMapping( string strName, string strSQLType, string strSQLExtra, bool fNullable, bool fIndexed )
		{
			_strName = strName;
			_strSQLType = strSQLType;
			_fNullable = fNullable;
			_fIndexed = fIndexed;
		}
		public string Name { get { return _strName; } }
		public string SQLType { get { return _strSQLType; } }
		public bool IsIndexed { get { return _fIndexed; } }
		public bool IsNullable { get { return _fNullable; } }
		public string SQLDefinition { get { return _strSQLType; } }
		public string SQLParamName
		{
			get
			{
				// A column named Size yields the parameter name @Size.
				return "@" + Name;
			}
		}
		public abstract void SetParameterValue( OleDbParameter param, SharedItem item );
		
		/// <summary>
		/// The base passes a column value through unchanged, and overrides convert a stored value
		/// back into the item's form.
		/// </summary>
		public virtual object GetValue( object val )
		{
			return val;
		}

		public abstract OleDbType DbType
		{
			get;
		}
	}
}
