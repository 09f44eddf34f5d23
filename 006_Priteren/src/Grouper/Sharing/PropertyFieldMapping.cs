/*
 * Maps a column to one ItemProperties value of a shared item and turns that property into an OLE
 * DB parameter value. The column's OleDbType comes from ItemProperty's static table.
 * IndexedItemFieldMapping instead stores a string property as an integer ID drawn from a
 * RelatedField lookup table, and its GetValue translates IDs back to strings.
 */
namespace Grouper.Sharing
{
	using System;
	using System.Data.OleDb;

	public class PropertyFieldMapping : ItemFieldMapping
	{
		private ItemProperties _prop;
		private OleDbType _type;

		public PropertyFieldMapping( string strName, ItemProperties prop, string strSQLType, bool fNullable, bool fIndexed ) : this( strName, prop, strSQLType, null, fNullable, fIndexed )
		{
		}
		public PropertyFieldMapping( string strName, ItemProperties prop, string strSQLType, string strSQLExtra, bool fNullable, bool fIndexed ) 
			: base( strName, strSQLType, strSQLExtra, fNullable, fIndexed )
		{
			_prop = prop;
			// Get returns null for a property missing from ItemProperty's table, which makes this
			// line throw.
			_type = ItemProperty.Get( Prop ).DBType;
		}

		public ItemProperties Prop { get { return _prop; } }

		public virtual OleDbParameter GetParameter( SharedItem item )
		{
			if( !item.HasProperty( Prop ) )
			{
				return new OleDbParameter( Name, DBNull.Value );
			}

			OleDbType type = ItemProperty.Get( Prop ).DBType;
			OleDbParameter param = new OleDbParameter( Name, type );

			object value = item.GetProperty( Prop );

			// A Size held as a long of 1500 is sent as decimal 1500 to match the Decimal column
			// type.
			if( type==OleDbType.Decimal ||
				type==OleDbType.Numeric )
			{
				value = Convert.ToDecimal( value );
			}
			param.Value = value;
			return param;
		}
		public override void SetParameterValue( OleDbParameter param, SharedItem item )
		{
			ItemProperties prop = Prop;
			// A missing property on a non-nullable column falls through and sends whatever
			// GetProperty returns.
			if( !item.HasProperty( prop ) && IsNullable )
			{
				param.Value = DBNull.Value;
				return;
			}

			OleDbType type = ItemProperty.Get( prop ).DBType;
			object value = item.GetProperty( prop );

			if( value == null )
			{
				// A null string becomes empty text, while a null of any other type is sent as
				// null.
				if( type == OleDbType.VarWChar )
					value = "";
			}
			else if( type==OleDbType.Decimal ||
					type==OleDbType.Numeric )
			{
				value = Convert.ToDecimal( value );
			}

			param.Value = value;
		}
		public override OleDbType DbType
		{
			get
			{
				return _type;
			}
		}
	}

	public class IndexedItemFieldMapping : PropertyFieldMapping
	{
		RelatedField _field;

		public IndexedItemFieldMapping( string strName, ItemProperties prop,  RelatedField field ) 
			: base( strName, prop, "INTEGER", true, false )
		{
			_field = field;
		}

		public override object GetValue( object val )
		{
			return _field.GetValue((int)val);
		}

		public override OleDbParameter GetParameter( SharedItem item )
		{
			// As in the base class, a missing property is written as DBNull.
			OleDbParameter param = new OleDbParameter( SQLParamName, OleDbType.Integer );
			param.Value = DBNull.Value;
			if( item.HasProperty( Prop ) )
			{
				// The property must be a string, and GetID may insert a new lookup row the first
				// time a value is used.
				param.Value = _field.GetID( (string)item.GetProperty( Prop ) );
			}
			return param;
		}
		public override void SetParameterValue( OleDbParameter param, SharedItem item )
		{
			if( !item.HasProperty( Prop ) )
			{
				param.Value = DBNull.Value;
				return;
			}
			param.Value = _field.GetID( (string)item.GetProperty( Prop ) );
		}

		public override OleDbType DbType
		{
			get
			{
				return OleDbType.Integer;
			}
		}
	}
}
