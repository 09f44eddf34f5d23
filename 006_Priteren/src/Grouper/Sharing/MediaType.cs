/*
 * Groups file extensions into named media types and keeps the collection of those types. Each
 * MediaType delegates its extension list and XML form to an ExtensionQuery and adds only a name
 * attribute. MediaTypes keeps types in insertion order for XML output and in a lower-cased name
 * map for lookup. Both constructors make sure the four built-in types exist and then add the
 * built-in extensions to them.
 */
using System;

namespace Grouper.Sharing
{
	using System.Xml;
	using System.Collections;

	public class MediaType
	{
		string _strName;
		ExtensionQuery _query;

		ArrayList _rgExtensions = new ArrayList();

		public MediaType( string strName )
		{
			_strName = strName;
			_query = new ExtensionQuery();
		}
		public MediaType( XmlElement elt )
		{
			_strName = elt.GetAttribute("name");
			_query = new ExtensionQuery(elt);
		}

		public void AddExtension( string strExt )
		{
			_query.Add( strExt );
		}

		public void RemoveExtension( string strExt )
		{
			_query.Remove( strExt );
		}

		public XmlElement ToXml( XmlDocument doc )
		{
			// The query produces the element, and the name is added so the XmlElement constructor
			// of MediaType can read it back.
			XmlElement elt = _query.ToXml( doc );
			elt.SetAttribute( "name", Name );
			return elt;
		}


		public ISearchQuery Query { get { return _query; } }
		public string Name { get { return _strName; } }
		public ICollection Extensions { get { return _query.Extensions; } }
	}

	public class MediaTypes
	{
		/// <summary>
		/// Holds types in insertion order, which Types and ToXml use.
		/// </summary>
		ArrayList _rgTypes = new ArrayList();
		/// <summary>
		/// Keyed by lower-cased name, so lookups ignore case.
		/// </summary>
		Hashtable _mapTypes = new Hashtable();

		public MediaTypes() 
		{
			MediaType audio = new MediaType( SpecialNames.Audio );
			AddType( audio );

			MediaType video = new MediaType( SpecialNames.Videos );
			AddType( video );

			MediaType image = new MediaType( SpecialNames.Images );
			AddType( image );

			MediaType document = new MediaType( SpecialNames.Documents );
			AddType( document );

			AddDefaultTypes();
		}

		private void AddDefaultTypes()
		{
			MediaType audio = GetType( SpecialNames.Audio );
			audio.AddExtension(".mp3");
			audio.AddExtension(".wma");

			MediaType video = GetType( SpecialNames.Videos );
			video.AddExtension(".wmv");
			video.AddExtension(".avi");
			video.AddExtension(".mov");
			video.AddExtension(".qt");
			video.AddExtension(".rmv");
			video.AddExtension(".mpeg");
			video.AddExtension(".mpg");
			video.AddExtension(".rv");
			video.AddExtension(".asf");
			video.AddExtension(".asx");
			video.AddExtension(".mp4");
			video.AddExtension(".divx");

			MediaType image = GetType( SpecialNames.Images );
			image.AddExtension(".jpg");
			image.AddExtension(".jpeg");
			image.AddExtension(".jfif");
			image.AddExtension(".jpe");
			image.AddExtension(".gif");
			image.AddExtension(".bmp");
			image.AddExtension(".png");
			image.AddExtension(".tif");
			image.AddExtension(".tiff");
			image.AddExtension(".exif");
			image.AddExtension(".ico");

			MediaType document = GetType( SpecialNames.Documents );
			document.AddExtension(".doc");
			document.AddExtension(".pps");
			document.AddExtension(".ppt");
			document.AddExtension(".xls");
			document.AddExtension(".pdf");
			document.AddExtension(".zip");
			document.AddExtension(".txt");
			document.AddExtension(".psd");
		}

		public MediaTypes( XmlElement elt )
		{
			// Each exts child becomes a type; one that fails to load is skipped so the rest still
			// load.
			foreach( XmlElement eltType in elt.SelectNodes("exts") )
			{
				try
				{
					MediaType type = new MediaType( eltType );
					AddType( type );
				}
				catch
				{
					continue;
				}
			}
			// Defaults are added after loaded types; a built-in type name the loaded file lacks
			// is registered first.
			foreach( string strName in new string[] { SpecialNames.Audio, SpecialNames.Videos, SpecialNames.Images, SpecialNames.Documents } )
			{
				if( GetType( strName ) == null )
					AddType( new MediaType( strName ) );
			}
			// Runs even for types read from XML, so those built-in names also receive the default
			// extensions.
			AddDefaultTypes();
		}

		public XmlElement ToXml( XmlDocument doc )
		{
			XmlElement eltType = doc.CreateElement( "types" );

			foreach( MediaType type in _rgTypes )
			{
				XmlElement elt = type.ToXml( doc );
				if( elt == null )
					continue;

				eltType.AppendChild( elt );
			}
			return eltType;
		}
		/// <summary>
		/// Adding a second type with the same name keeps both in the list, while the map and
		/// GetType see only the later one.
		/// </summary>
		public void AddType( MediaType type )
		{
			_rgTypes.Add( type );
			_mapTypes[ type.Name.ToLower() ] = type;
		}

		public MediaType GetType( string strName )
		{
			// Returns null for an unknown name such as Music, and a null name throws.
			return (MediaType)_mapTypes[strName.ToLower() ];
		}

		public ICollection Types { get { return _rgTypes; } }

		/// <summary>
		/// Names of the built-in types that both constructors create.
		/// </summary>
		public sealed class SpecialNames
		{
			public const string Audio = "Audio";
			public const string Videos = "Videos";
			public const string Documents = "Documents";
			public const string Images = "Images";
		}
	}
}
