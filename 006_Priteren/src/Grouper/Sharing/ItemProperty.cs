/*
 * Keeps a fixed static table that describes each item property: display name, XML name,
 * right-justification flag, OLE DB column type and visibility, indexed by the ItemProperties enum
 * value. The static constructor fills the table once through DefineProp, and Get reads a slot back
 * by casting the enum to int. Compare orders two raw property values by choosing a comparison from
 * the property kind, and CountPixels turns dimension strings into areas.
 */
namespace Grouper.Sharing 
{
	using System;
	using System.Data.OleDb;
	using System.Text.RegularExpressions;
	
	public class ItemProperty
	{
		private ItemProperties _prop;

		private string _strName;
		private string _strXmlName;
		private bool   _fRightJustified;
		private OleDbType _typeDB;
		private bool _isVisible;

		/// <summary>
		/// Holds 27 slots, one for each DefineProp call below. Get returns null for any enum value
		/// that is not defined, and an enum value of 27 or more throws IndexOutOfRangeException.
		/// </summary>
		private static ItemProperty[] __rgProperties = new ItemProperty[27];
		/// <summary>
		/// Captures each run of digits, so a dimension string like 640x480 yields two matches.
		/// </summary>
		private static readonly Regex __reMatchDimensions = new Regex(@"(\d+)");

		static ItemProperty()
		{
			DefineProp( ItemProperties.First,	"Name",   "name",					false,	OleDbType.VarWChar, true );
			DefineProp( ItemProperties.DateCreated,	"Date Created", "created",			true,	OleDbType.Date, true );
			DefineProp( ItemProperties.DateModified,"Date Modified", "modified",		true,	OleDbType.Date, true );
			DefineProp( ItemProperties.DateShared,	"Date Shared", "shared",			true,	OleDbType.Date, true );
			DefineProp( ItemProperties.Size,		"Size",	"size",						true,	OleDbType.Decimal, true );
			DefineProp( ItemProperties.Duration,	"Duration", "duration",				true,	OleDbType.VarWChar, true );
			DefineProp( ItemProperties.Artist,		"Artist", "artist",					false,	OleDbType.Integer,     true );
			DefineProp( ItemProperties.Album,		"Album", "album",					false,	OleDbType.VarWChar, true );
			DefineProp( ItemProperties.Title,		"Title", "title",					false,	OleDbType.VarWChar, true );
			DefineProp( ItemProperties.Genre,		"Genre", "genre",					false,	OleDbType.Integer,     true );
			DefineProp( ItemProperties.Track,		"Track", "track",					true,	OleDbType.Integer,     true );
			DefineProp( ItemProperties.BitRate,		"BitRate", "bitrate",				true,	OleDbType.Integer,     true );
			DefineProp( ItemProperties.Dimensions,	"Dimensions", "dimensions",			true,   OleDbType.VarWChar, true );
			DefineProp( ItemProperties.Live365Stream,	"Live365Stream", "live365stream",  true,  OleDbType.VarWChar, false );
			DefineProp( ItemProperties.Live365Homepage,	"Live365Homepage", "live365homepage",  true,  OleDbType.VarWChar, false );
			DefineProp( ItemProperties.Live365Title,	"Live365Title", "live365title",  true,  OleDbType.VarWChar, false );
			DefineProp( ItemProperties.Favorite,	"Favorite", "favorite",				true,	OleDbType.Integer,     true );
			DefineProp( ItemProperties.Description,	"Description", "Description",		false,	OleDbType.VarWChar, true );
			DefineProp( ItemProperties.Downloads,	"Downloads", "downloads",			false,	OleDbType.Integer, true );
			DefineProp( ItemProperties.GlogModCount,	"GlogModCount", "glog-mod-count",			false,	OleDbType.Integer, false );
			DefineProp( ItemProperties.GlogEntryAuthor,	"GlogEntryAuthor", "glog-entry-author",		false,	OleDbType.Integer, false );
			DefineProp( ItemProperties.GlogEntryDeleted,"GlogEntryDeleted", "glog-entry-deleted",	false,	OleDbType.Boolean, false );
			DefineProp( ItemProperties.ReferenceTargetOwnerID, "ReferenceTargetOwnerID", "reference-target-owner-id",	true,	OleDbType.Integer, false );
			DefineProp( ItemProperties.ReferenceTargetGroupID, "ReferenceTargetGroupID", "reference-target-group-id",	true,	OleDbType.Integer, false );
			DefineProp( ItemProperties.ReferenceTargetID, "ReferenceTargetID", "reference-target-id",	true,	OleDbType.Decimal, false );
			DefineProp( ItemProperties.ReferenceOrder,	"ReferenceOrder", "reference-order", true,	OleDbType.Integer, false );
			DefineProp( ItemProperties.Tags,	        "Tags", "tags", false,	OleDbType.VarWChar, true );
		}

		private ItemProperty( ItemProperties prop, string strName, string strXmlName, bool fRightJustified, OleDbType typeDB, bool isVisible )
		{
			_prop = prop;
			_strName = strName;
			_strXmlName = strXmlName;
			_fRightJustified = fRightJustified;
			_typeDB = typeDB;
			_isVisible = isVisible;
		}

		private static void DefineProp( ItemProperties prop, string strName, string strXmlName, bool fRightJustified, OleDbType typeDB, bool isVisible )
		{
			// A second call for the same enum value replaces the earlier entry.
			__rgProperties[(int)prop] = new ItemProperty( prop, strName, strXmlName, fRightJustified, typeDB, isVisible );
		}

		public static ItemProperty Get( ItemProperties prop )
		{
			return __rgProperties[(int)prop];
		}
		/// <summary>
		/// Returns a negative, zero or positive result. A null sorts before any value and two nulls
		/// are equal; the cast in each branch requires both values to hold the type that branch
		/// expects, otherwise the cast or the CompareTo call throws.
		/// </summary>
		public static int Compare( ItemProperties prop, object o1, object o2 )
		{
			if( o1 == null && o2 == null )
				return 0;			
			
			if( o1 == null )
				return -1;

			if( o2 == null )
				return 1;

			switch( prop )
			{
				case ItemProperties.First:
				case ItemProperties.Description:
				case ItemProperties.Title:
				case ItemProperties.Artist:
				case ItemProperties.Album:
				case ItemProperties.Genre:
				case ItemProperties.Live365Stream:
				case ItemProperties.Live365Homepage:
				case ItemProperties.Live365Title:

					// The comparison ignores case, so abc and ABC compare equal.
					return string.Compare( (string)o1, (string)o2, true );

				case ItemProperties.Size:
					// Either value may be any type Convert.ToInt64 accepts, such as an int, long
					// or decimal.
					return Convert.ToInt64(o1).CompareTo( Convert.ToInt64(o2) );
				case ItemProperties.ReferenceTargetID:
					return  o1.GetHashCode() - o2.GetHashCode();
				
				case ItemProperties.Favorite:
				case ItemProperties.Duration:
				case ItemProperties.Downloads:
				case ItemProperties.BitRate:		
				case ItemProperties.Track:
				case ItemProperties.GlogModCount:
				case ItemProperties.GlogEntryAuthor:
				case ItemProperties.ReferenceTargetOwnerID:
				case ItemProperties.ReferenceTargetGroupID:
				case ItemProperties.ReferenceOrder:
					// Int32.CompareTo(object) throws ArgumentException unless o2 is also a boxed
					// int.
					return ((int)o1).CompareTo( o2 );

				case ItemProperties.DateShared:
				case ItemProperties.DateCreated:
				case ItemProperties.DateModified:					
					return ((DateTime)o1).CompareTo( o2 );

				case ItemProperties.Dimensions:
					// Compares areas: 640x480 gives 307200 and 800x600 gives 480000, so the first
					// sorts lower.
					int cx1 = CountPixels( (string)o1 );
					int cx2 = CountPixels( (string)o2 );
					return cx1.CompareTo( cx2 );

				case ItemProperties.GlogEntryDeleted:
					return ((bool)o1).CompareTo( o2 );
			}
			// Any property without a case above, such as Tags, treats all non-null values as
			// equal.
			return 0;
		}

		/// <summary>
		/// Returns width times height when the string has exactly two digit runs, and 0 otherwise;
		/// 1024 alone, 1x2x3 or a number too large for int.Parse all give 0.
		/// </summary>
		private static int CountPixels( string strDimensions )
		{
			try
			{
				MatchCollection rg = __reMatchDimensions.Matches( strDimensions );
				if( rg.Count == 2 )
				{
					int cx = int.Parse( rg[0].Value );
					int cy = int.Parse( rg[1].Value );
					return cx * cy;
				}
				return 0;
			}
			catch
			{
				return 0;
			}
		}

		public string XmlName { get { return _strXmlName; } }
		public string Name { get { return _strName; } }
		public bool IsRightJustified { get { return _fRightJustified; } }
		public OleDbType DBType { get { return _typeDB; } }

		/// <summary>
		/// False exactly for the Live365, Glog and Reference properties defined above, and true for
		/// all others.
		/// </summary>
		public bool IsVisible { get { return _isVisible; } }
	}
}
