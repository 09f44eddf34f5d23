/*
 * Adapts a field mapping to a caller-supplied delegate. The constructor stores the OLE DB type and
 * the callback, DbType reports that type, and SetParameterValue hands each parameter and item
 * straight to the callback.
 */
namespace Grouper.Sharing
{
	using System.Data.OleDb;
	
	public class CallbackFieldMapping : ItemFieldMapping
	{
		public delegate void SetParameterValueCallback( OleDbParameter param, SharedItem item );

		SetParameterValueCallback _callback;
		OleDbType _type;
		public CallbackFieldMapping( string strName, string strSQLType, string strSQLExtra, bool fNullable, bool fIndexed,
									OleDbType type,
									SetParameterValueCallback callback ) : base( strName, strSQLType, strSQLExtra, fNullable, fIndexed )
		{
			_callback = callback;
			_type = type;
		}

		public override void SetParameterValue( OleDbParameter param, SharedItem item )
		{
			_callback( param, item );
		}

		public override OleDbType DbType
		{
			get
			{
				return _type;
			}
		}
	}
}
