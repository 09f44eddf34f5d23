/*
 * Defines the tree of search queries that filter browse items, and the two text forms a query
 * travels in. Each concrete query implements Matches for one item, plus ToXml and ToGurl.
 * BaseQuery.Create rebuilds a tree from an XML element or from a compact gurl string, recursing
 * into the children of and/or/not nodes. BuildQuery turns typed text into substring,
 * negated-substring or regex nodes and ANDs them with a media type's own query. Composite nodes
 * combine their children's results, while leaf nodes test names, properties, extensions, dates,
 * favorite rank or lazily fetched file sets.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections;
using Grouper.WebClientUtils;

namespace Grouper.Sharing
{
    /// <summary>
    /// Shared base of all query kinds: the abstract XML writer, the two factory methods and the
    /// folder filter.
    /// </summary>
    public abstract class BaseQuery
    {
        //=============================================
        //
        public abstract System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc);

		//=============================================
        //
		public static ISearchQuery Create ( XmlElement elt )
		{
			// Turns an XML element name into a case number. For an unknown name the Hashtable
			// gives null, `as int?` keeps it null, no case matches, and Create returns null.
			Hashtable strMapping = new Hashtable(32, 0.5f);
			strMapping.Add("regex", 0);
			strMapping.Add("substr", 1);
			strMapping.Add("and", 2);
			strMapping.Add("or", 3);
			strMapping.Add("not", 4);
			strMapping.Add("exts", 5);
			strMapping.Add("recently-shared", 6);
			strMapping.Add("favorite", 7);
			strMapping.Add("popular", 8);
			strMapping.Add("shared-between", 9);
			strMapping.Add("random-music", 10);
			strMapping.Add("random-favorite-music", 11);
			strMapping.Add("popular-music", 12);
			strMapping.Add("folder", 13);
			strMapping.Add("glog", 14);
			strMapping.Add("description", 15);
			strMapping.Add("recently-modified", 16);
			strMapping.Add("modified-between", 17);
				     
			
			// Elements named "recently-modified" and "modified-between" are mapped to their
			// own queries.
			switch (strMapping[elt.Name] as int?)
			{
				case 0:
					return new RegexQuery(elt);
				case 1:
					return new SubstringQuery(elt);
				case 2:
					return new AndQuery(elt);
				case 3:
					return new OrQuery(elt);
				case 4:
					return new NotQuery(elt);
				case 5:
					return new ExtensionQuery(elt);
				case 6:
					return new RecentlySharedQuery(elt);
				case 7:
					return new FavoriteQuery(elt);
				case 8:
					// The popular, folder and description queries carry no data, so the element's
					// contents are not read for them.
					return new IsPopularQuery( );
				case 9:
					return new SharedBetweenQuery(elt);
				case 10:
					return new RandomMusicQuery(elt);
				case 11:
					return new RandomFavoriteMusicQuery(elt);
				case 12:
					return new PopularMusicQuery(elt);
				case 13:
					return new IsFolderQuery();
				case 14:
					return new GlogQuery(elt);
				case 15:
					return new DescriptionQuery();
				case 16:
					return new RecentlyModifiedQuery(elt);
				case 17:
					return new ModifiedBetweenQuery(elt);
			}
			

			// Reached only for element names missing from the table.
			return null;
		}

		/// <summary>
		/// Splits an argument list at its top-level commas and keeps commas inside nested
		/// parentheses, e.g. "s(x),n(s(y))" gives "s(x)" and "n(s(y))", and "a,b" gives "a" and
		/// "b". Any exception ends parsing and returns the pieces collected so far.
		/// </summary>
		private static ArrayList Parse(string gurl)
		{
			ArrayList l = new ArrayList();

			int level = 0;
			int index = 0;
			try
			{
				while(true)
				{
					int open = gurl.IndexOf('(', index);
					int close = gurl.IndexOf(')', index);
					int comma = gurl.IndexOf(',', index);

					// Stops when neither a comma nor a close paren is left; the text after the
					// last comma is added here.
					if(comma == -1 && close == -1)
					{
						if(index < gurl.Length)
							l.Add(gurl.Substring(index));
						break;
					}

					// Commas that come before the next '(' separate plain arguments; each piece is
					// cut off and index moves past its comma.
					while(comma != -1 && (comma < open || open == -1))
					{
						if(comma != -1)
							l.Add(gurl.Substring(index, comma - index));
						index =  comma + 1;
						comma = gurl.IndexOf(',', index);
					}
					// Counts the '(' that lie before the first ')', which is the nesting depth of
					// the group starting here. In "n(s(y))" the open parens sit before the first
					// close, so level reaches 2.
					while(close > open && open > -1)
					{
						level++;
						open = gurl.IndexOf('(', open + 1);
					}

					// One level is spent on the ')' already found; the loop below steps to a
					// further ')' for each remaining level, landing on the paren that closes the
					// outermost group.
					level--;

					for(;level > 0; level--)
						close = gurl.IndexOf(')', close + 1);
					// The first comma after that closing paren ends the current argument.
					if(close != -1)
						comma = gurl.IndexOf(',', close);

					// No comma after the group means this argument runs to the end of the string.
					if(comma == -1)
					{
						l.Add(gurl.Substring(index));
						break;
					}

					l.Add(gurl.Substring(index, comma - index));
					index =  comma + 1;
				}
			}
			catch{}

			return l;
		}

		//=============================================
		//
		public static ISearchQuery Create ( string gurl )
		{
			// These IDs are only for this parser. "p" and "f" are swapped compared with the
			// classes' GurlId values.
			Hashtable opMapping = new Hashtable(30, 0.5f);
			opMapping.Add("r", 0); 
			opMapping.Add("s", 1); 
			opMapping.Add("a", 2); 
			opMapping.Add("o", 3); 
			opMapping.Add("n", 4); 
			opMapping.Add("x", 5); 
			opMapping.Add("rs", 6); 
			opMapping.Add("sb", 7);
			opMapping.Add("f", 8);
			opMapping.Add("p", 9);
			opMapping.Add("rm", 10);
			opMapping.Add("rfm", 11);
			opMapping.Add("pm", 12);
			opMapping.Add("i", 13);
			opMapping.Add("d", 14);
			opMapping.Add("rmd", 15);
			
			try
			{
				// Captures the leading run of lowercase letters as the operation name and the text
				// inside the outermost parentheses as its argument. The greedy `.*` reaches the
				// last ')', so "a(s(x),n(s(y)))" gives "a" and "s(x),n(s(y))". The parentheses are
				// optional, so bare forms such as "i" or "d" also match.
				Match m = Regex.Match(gurl, @"([a-z]+)(?:\((.*)\))?", RegexOptions.None);
				
				if (m.Groups.Count > 0)
				{
					
					switch(opMapping[m.Groups[1].ToString()] as int?)
					{
						case 0:
							// The pattern text is used verbatim; an invalid pattern throws and is
							// caught below.
							return new RegexQuery ( m.Groups[2].ToString() );

						case 1:
							return new SubstringQuery ( m.Groups[2].ToString() );

						case 2:
						{
							AndQuery query = new AndQuery();
							// Each top-level argument is parsed recursively into a child query.
							ArrayList ola  = Parse(m.Groups[2].ToString());

							foreach(string arg in ola)
							{
									query.Add(BaseQuery.Create(arg));
							}
							return query;
						}

						case 3:
						{
							OrQuery query  = new OrQuery();
							ArrayList ola  = Parse(m.Groups[2].ToString());

							foreach(string arg in ola)
								query.Add(BaseQuery.Create(arg));

							return query;
						}
						
						case 4:
							// The whole parenthesised text is taken as the single child.
							return new NotQuery(BaseQuery.Create(m.Groups[2].ToString()));
							
						case 5:
						{
							// Arguments are stored as given apart from Add's lowercasing; no dot
							// is prefixed here.
							ExtensionQuery query = new ExtensionQuery();
							ArrayList ola        = Parse(m.Groups[2].ToString());
							foreach(string arg in ola)
							{
								query.Add(arg);
							}

							return query;
						}

						case 6:
							// The argument is a gurl-encoded tick count, the same encoding
							// RecentlySharedQuery.ToGurl writes, so its output parses back here.
							return new RecentlySharedQuery(new TimeSpan ( Grouper.WebClientUtils.GURL.GurlToLong ( m.Groups[2].ToString() ) ));
							
						case 7:
						{
							// The first argument is the start in ticks and the second the span in
							// ticks, which is what SharedBetweenQuery.ToGurl writes. With fewer
							// than two arguments the indexer throws and the catch yields null.
							ArrayList ola = Parse(m.Groups[2].ToString());

							return new SharedBetweenQuery ( 
								new DateTime ( GURL.GurlToLong ( ola[0] as string ) ),
								new TimeSpan ( GURL.GurlToLong ( ola[1] as string ) ) );
						}

						case 8:
							// The argument is the minimum favorite rank, decoded as an int.
							return new FavoriteQuery ( GURL.GurlToInt ( m.Groups[2].ToString() ) );
							
						case 9:
							return new IsPopularQuery();

						case 10:
							// The argument is the number of files to pick.
							return new RandomMusicQuery(GURL.GurlToInt(m.Groups[2].ToString()));
						case 11:
							return new RandomFavoriteMusicQuery(GURL.GurlToInt(m.Groups[2].ToString()));
						case 12:
							return new PopularMusicQuery(GURL.GurlToInt(m.Groups[2].ToString()));

						case 13:
							return new IsFolderQuery();

						case 14:
							return new DescriptionQuery();

						case 15:
							// Parses the "rmd" form written by RecentlyModifiedQuery.ToGurl.
							return new RecentlyModifiedQuery(new TimeSpan ( GURL.GurlToLong ( m.Groups[2].ToString() ) ));
					}
				}

			}
			catch
			{
			}

			// Both an operation name missing from opMapping and any exception thrown above end
			// here.
			return null;
		}

		//=============================================
		//
		public static ISearchQuery BuildQuery ( string strQuery, MediaType type )
		{
			// Any exception gives null: a null strQuery throws on StartsWith, and an invalid "$"
			// pattern throws in the Regex constructor.
			try
			{
				ISearchQuery qSubstringOrRegex = null;
				// A leading "$" makes the rest of the text a regex, e.g. "$^a.*z" becomes the
				// pattern "^a.*z".
				if ( strQuery.StartsWith("$") )
				{
					qSubstringOrRegex = new RegexQuery( strQuery.Substring(1) );
				}
				else if ( strQuery != "" )
				{
					AndQuery qAnd = new AndQuery();
					// Splits on single spaces, so runs of spaces give empty pieces that are
					// skipped. For example "foo  -bar -" becomes And(Substring("foo"),
					// Not(Substring("bar"))), and the lone "-" is dropped.
					foreach ( string strKeyword in strQuery.Split(' ') )
					{
						if ( strKeyword != "" )
						{
							if ( strKeyword[0] == '-' )
							{
								if ( strKeyword.Length > 1 )
								{
									SubstringQuery qNotSubstring = new SubstringQuery ( strKeyword.Substring(1) );
									qAnd.Add ( new NotQuery ( qNotSubstring ) );
								}
							}
							else
							{
								qAnd.Add ( new SubstringQuery ( strKeyword ) );
							}
						}
					}
					// If every piece was empty or a bare "-", there is no text query at all.
					if ( qAnd.Queries.Count > 0 )
					{
						qSubstringOrRegex = qAnd;
					}
				}

				ISearchQuery qtotal = null;

				ISearchQuery qtype = null;
				// When both parts exist, the media type's query comes first in the AND, so it is
				// tested first.
				if ( type != null )
				{
					qtype = type.Query;
					if ( qSubstringOrRegex != null )
					{
						AndQuery qand = new AndQuery();
						qand.Add ( qtype );
						qand.Add ( qSubstringOrRegex );
						qtotal = qand;
					}
					else
					{
						qtotal = qtype;
					}
				}
				else if ( qSubstringOrRegex != null )
				{
					qtotal = qSubstringOrRegex;
				}
				else
				{
					// Neither a type nor usable text: null means no query.
					qtotal = null;
				}

				return qtotal;
			}
			catch
			{
				return null;
			}
		}


		//=============================================
		//
		public virtual bool SearchIn ( ContainerItem folder )
		{
			// Every container is searched except a Glog.
			return !(folder is Glog);
		}

    }

    //////////////////////////////////////////////////////////////////////////////
    public class SetQuery : BaseQuery, ISearchQuery
    {
        //=============================================
        //
        public const string Name = "set";

        //=============================================
        //
        private Set _setMatches = new Set();

        //=============================================
        //
        public SetQuery ( ICollection rgMatches )
        {
            // Set membership is the whole match rule; items passed here are the ones that match.
            Add ( rgMatches );
        }

        //=============================================
        //
        public void SetMatches ( ICollection rgMatches )
        {
            // Empties the set before adding, so the new collection fully replaces the old matches.
            _setMatches.Clear();
            Add ( rgMatches );
        }

        //=============================================
        //
        public void Add ( ICollection rgMatches )
        {
            foreach ( IBrowseItem item in rgMatches )
            {
                Add ( item );
            }
        }

        //=============================================
        //
        public void Add ( IBrowseItem item )
        {
            _setMatches.Add ( item );
        }

        //=============================================
        //
        public void Remove ( IBrowseItem item )
        {
            _setMatches.Remove ( item );
        }

        //=============================================
        //
        public void Remove ( ICollection rgMatches )
        {
            foreach ( IBrowseItem item in rgMatches )
            {
                Remove ( item );
            }
        }

        //=============================================
        //
        public bool Matches ( IBrowseItem item )
        {
            // Reads membership through the Set's bool indexer.
            return _setMatches [ item ];
        }

        //=============================================
        //
        public override XmlElement ToXml ( XmlDocument doc )
        {
            // SetQuery has no XML or gurl form; ListQuery.ToXml and NotQuery.ToXml leave out a
            // child whose element is null.
            return null;
        }
        
        public string ToGurl()
        {
            return null;
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class RegexQuery : BaseQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "r";

        //=============================================
        //
        public const string Name = "regex";

        //=============================================
        //
        private Regex _re;

        //=============================================
        //
        private static readonly TimeSpan MatchTimeout = TimeSpan.FromSeconds(1);

        //=============================================
        //
        public RegexQuery ( Regex re )
        {
            // The regex is used as supplied, with whatever options and timeout it already carries.
            _re = re;
        }

        //=============================================
        //
        public RegexQuery ( string strQuery ) : this(new Regex(strQuery, RegexOptions.None, MatchTimeout))
        {
        }

        //=============================================
        //
        public RegexQuery ( XmlElement elt )
        {
            // The element's inner text is the pattern, built with the same one-second match
            // timeout.
            _re = new Regex(elt.InnerText, RegexOptions.None, MatchTimeout);
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            if ( item == null )
                return false;

            // Tries the name, then album, artist, description, tags and title, and stops at the
            // first field that matches.
            return Matches(item.Name)
                || Matches(item.FormatProperty(ItemProperties.Album))
                || Matches(item.FormatProperty(ItemProperties.Artist))
                || Matches(item.FormatProperty(ItemProperties.Description))
                || Matches(item.FormatProperty(ItemProperties.Tags))
                || Matches(item.FormatProperty(ItemProperties.Title));
        }

        //=============================================
        //
        private bool Matches ( string str )
        {
            // Null or empty text never matches, even for a pattern that would accept an empty
            // string.
            if ( str == null || str == "" )
                return false;

            try
            {
                // Only the text is lowercased; the pattern is applied as given.
                return _re.IsMatch(str.ToLower());
            }
            catch ( RegexMatchTimeoutException )
            {
                // A match that runs past the timeout counts as no match instead of failing the
                // whole search.
                return false;
            }
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement(Name);
            // Regex.ToString returns the pattern text, so the XML and gurl forms carry it
            // unchanged.
            elt.InnerText = _re.ToString();

            return elt;
        }
        
        //=============================================
        //
        public string ToGurl()
        {
            return GurlId + "(" + _re.ToString() + ")";
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class SubstringQuery : BaseQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "s";

        //=============================================
        //
        public const string Name = "substr";

        //=============================================
        //
        private string _strQuery;

        //=============================================
        //
        public SubstringQuery ( string strQuery )
        {
            // The query is lowercased once and each field is lowercased before the test, so
            // matching ignores case: "Foo" matches "the FOOD".
            _strQuery = strQuery.ToLower();
        }

        //=============================================
        //
        public SubstringQuery ( XmlElement elt )
        {
            _strQuery = elt.InnerText.ToLower();
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            if ( item == null )
                return false;

            return Matches(item.Name)
                || Matches(item.FormatProperty(ItemProperties.Album))
                || Matches(item.FormatProperty(ItemProperties.Artist))
                || Matches(item.FormatProperty(ItemProperties.Description))
                || Matches(item.FormatProperty(ItemProperties.Tags))
                || Matches(item.FormatProperty(ItemProperties.Title));
        }

        //=============================================
        //
        private bool Matches ( string str )
        {
            if ( str == null || str == "" )
                return false;

            // An empty query matches any non-empty field, since IndexOf("") returns 0.
            return str.ToLower ( ).IndexOf ( _strQuery ) != -1;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement(Name);
            // The lowercased form is written, so a round trip loses the original casing.
            elt.InnerText = _strQuery;

            return elt;
        }
        
        //=============================================
        //
        public string ToGurl()
        {
            return GurlId + "(" + _strQuery + ")";
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public abstract class ListQuery : BaseQuery
    {
        //=============================================
        //
        protected ArrayList _rgQueries = new ArrayList();
        
        //=============================================
        //
        protected ListQuery () {}

        //=============================================
        //
        protected ListQuery ( XmlElement elt )
        {
            // Each child element is rebuilt through Create, so children may be of any query kind.
            foreach ( XmlElement eltChild in elt.ChildNodes )
            {
                Add ( Create ( eltChild ) );
            }
        }

        //=============================================
        //
        public void Add ( ISearchQuery query )
        {
            _rgQueries.Add ( query );
        }

        //=============================================
        //
        public void Remove ( ISearchQuery query )
        {
            _rgQueries.Remove ( query );
        }

        //=============================================
        //
        protected XmlElement ToXml ( XmlDocument doc, string strName )
        {
            XmlElement elt = doc.CreateElement(strName);

            // Children whose ToXml returns null are left out of the element.
            foreach ( BaseQuery query in _rgQueries )
            {
                XmlElement eltChild = query.ToXml(doc);
                if ( eltChild != null )
                {
                    elt.AppendChild(eltChild);
                }
            }

            return elt;
        }

        //=============================================
        //
        public ICollection Queries
        {
            get
            {
                // Returns the live list, not a copy; BuildQuery reads its Count to check for an
                // empty AND.
                return _rgQueries;
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class AndQuery : ListQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "a";

        //=============================================
        //
        public const string Name = "and";

        //=============================================
        //
        public AndQuery () : base() {}

        //=============================================
        //
        public AndQuery ( XmlElement elt ) : base ( elt )
        {
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            // Stops at the first child that fails; an empty AND matches every item.
            foreach ( ISearchQuery query in _rgQueries )
            {
                if ( !query.Matches ( item ) )
                    return false;
            }

            return true;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            return ToXml ( doc, Name );
        }
        
        
        //=============================================
        //
        public string ToGurl()
        {
            // Joins the children's gurls with commas, e.g. And(s(foo), n(s(bar))) gives
            // "a(s(foo),n(s(bar)))"; with no children it gives "a()".
            string str = GurlId + "(";
            foreach ( ISearchQuery query in _rgQueries )
            {
                str += query.ToGurl() + ",";
            }
            str = str.TrimEnd(',') + ")";

            return str;
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class OrQuery : ListQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "o";

        //=============================================
        //
        public const string Name = "or";

        //=============================================
        //
        public OrQuery () : base() {}

        //=============================================
        //
        public OrQuery ( XmlElement elt ) : base ( elt )
        {
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            // Stops at the first child that matches; an empty OR matches nothing.
            foreach ( ISearchQuery query in _rgQueries )
            {
                if ( query.Matches ( item ) )
                    return true;
            }

            return false;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            return ToXml ( doc, Name );
        }
        
        //=============================================
        //
        public string ToGurl()
        {
            string str = GurlId + "(";
            foreach ( ISearchQuery query in _rgQueries )
            {
                str += query.ToGurl() + ",";
            }
            str = str.TrimEnd(',') + ")";

            return str;
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class NotQuery : BaseQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "n";

        //=============================================
        //
        public const string Name = "not";

        //=============================================
        //
        private ISearchQuery _query;

        //=============================================
        //
        public NotQuery(ISearchQuery query)
        {
            _query = query;
        }

        //=============================================
        //
        public NotQuery(XmlElement elt)
        {
            // Only the first child node is read, cast to an element.
            _query = BaseQuery.Create((XmlElement)elt.FirstChild);
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            return !(_query.Matches(item));
        }
        
        
        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement(Name);

            XmlElement eltChild = _query.ToXml(doc);
            if ( eltChild != null )
            {
                elt.AppendChild(eltChild);
            }

            return elt;
        }
        
        //=============================================
        //
        public string ToGurl()
        {
            return GurlId + "(" + _query.ToGurl() + ")";
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class IsFolderQuery : BaseQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "i";

        //=============================================
        //
        public const string Name = "folder";

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            if ( item == null )
                return false;

            return item is IBrowseFolder;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            return doc.CreateElement(Name);
        }

        //=============================================
        //
        public string ToGurl()
        {
            // Written without parentheses; Create(string) accepts the bare "i" because the
            // argument group is optional.
            return GurlId;
        }
    }
    
    //////////////////////////////////////////////////////////////////////////////
    public class ExtensionQuery : BaseQuery, ISearchQuery
    {
        
        //=============================================
        //
        public const string GurlId = "x";
        
        //=============================================
        //
        public const string Name = "exts";

        //=============================================
        //
        private Set _setExts = new Set();

        //=============================================
        //
        public ExtensionQuery () : base() {}

        //=============================================
        //
        public ExtensionQuery ( XmlElement elt )
        {
            // Reads each "e" child and skips empty ones. A missing leading dot is added so the
            // stored form matches what Path.GetExtension returns: "mp3" becomes ".mp3".
            foreach ( XmlElement eltChild in elt.SelectNodes("e") )
            {
                string ext = eltChild.InnerText;
                if ( ext == null || ext == "" )
                    continue;

                if ( ext[0] != '.' )
                {
                    ext = "." + ext;
                }

                Add(ext);
            }
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement(Name);
            
            foreach ( string ext in _setExts )
            {
                XmlElement eltChild = doc.CreateElement("e");
                eltChild.InnerText = ext;
                elt.AppendChild(eltChild);
            }

            return elt;
        }
        
        //=============================================
        //
        public string ToGurl()
        {
            // Lists the stored extensions, e.g. "x(.mp3,.ogg)"; the order is whatever the Set
            // enumerates.
            string str = GurlId + "(";
            foreach ( string ext in _setExts )
            {
                str += ext + ",";
            }
            str = str.TrimEnd(',') + ")";

            return str;
        }

        //=============================================
        //
        public ExtensionQuery ( ICollection rgstrExts )
        {
            foreach ( string strExt in rgstrExts )
            {
                Add ( strExt );
            }
        }


        //=============================================
        //
        public void Add ( string strExt )
        {
            // Extensions are stored lowercased, and a second add of the same text is ignored.
            if ( !_setExts.Contains(strExt.ToLower()) )
            {
                _setExts.Add(strExt.ToLower());
            }
        }

        //=============================================
        //
        public void Remove ( string strExt )
        {
            _setExts.Remove ( strExt.ToLower() );
        }


        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            if ( item == null )
                return false;

            string name = item.Name;
            if ( name == null )
                return false;

            // GetExtension includes the leading dot and returns an empty string for a name without
            // one; that empty string is then looked up like any other extension.
            string ext = Path.GetExtension(name);
            if ( ext == null )
                return false;

            return _setExts[ext.ToLower()];
        }

        //=============================================
        //
        public ICollection Extensions
        {
            get { return _setExts; }
        }
    }
    
    //////////////////////////////////////////////////////////////////////////////
    public abstract class TimeSpanQuery : BaseQuery
    {
        //=============================================
        //
        protected TimeSpan _span;
        
        //=============================================
        //
        public TimeSpanQuery ( TimeSpan span ) : base()
        {
            _span = span;
        }

        //=============================================
        //
        public TimeSpanQuery ( XmlElement elt ) : base()
        {
            // The "span" attribute holds a tick count. A missing attribute reads as an empty
            // string, which long.Parse rejects.
            _span = TimeSpan.FromTicks(long.Parse(elt.GetAttribute("span")));
        }

        //=============================================
        //
        protected virtual XmlElement ToXml ( XmlDocument doc, string strName )
        {
            XmlElement elt = doc.CreateElement(strName);
            // The span is written as raw ticks, the form the XML constructor parses.
            elt.SetAttribute("span", _span.Ticks.ToString());
            return elt;
        }

        //=============================================
        //
        protected TimeSpan TimeSpan
        {
            get
            {
                return _span;
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class RecentlyModifiedQuery : TimeSpanQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "rmd";

        //=============================================
        //
        public const string Name = "recently-modified";
        
        //=============================================
        //
        public RecentlyModifiedQuery(XmlElement elt) : base(elt)
        {
        }

        //=============================================
        //
        public RecentlyModifiedQuery ( TimeSpan timeSpan ) : base(timeSpan)
        {
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
			if(!item.HasProperty(ItemProperties.DateModified))
				return false;
			
			DateTime dateModified = item.DateModified;
            // Matches items modified within the last span. With a 7-day span, an item modified 3
            // days ago gives a time 4 days ahead, which is at or after now, so it matches; one
            // modified 8 days ago does not.
            return dateModified.Add(TimeSpan) >= DateTime.UtcNow;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            return ToXml ( doc, Name );
        }

        //=============================================
        //
        public string ToGurl()
        {
            // The span's ticks are gurl-encoded and parsed back by Create(string) under "rmd".
            return GurlId + "(" + GURL.IntToGurl(_span.Ticks) + ")";
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class RecentlySharedQuery : TimeSpanQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "rs";

        //=============================================
        //
        public const string Name = "recently-shared";
        
        //=============================================
        //
        public RecentlySharedQuery(XmlElement elt) : base(elt)
        {
        }

        //=============================================
        //
        public RecentlySharedQuery ( TimeSpan timeSpan ) : base(timeSpan)
        {
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
			if(!item.HasProperty(ItemProperties.DateShared))
				return false;
			
			DateTime dateShared = item.DateShared;
            // Same window test as RecentlyModifiedQuery, applied to the shared date: items shared
            // within the last span match.
            return dateShared.Add(TimeSpan) >= DateTime.UtcNow;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            return base.ToXml ( doc, Name );
        }

        //=============================================
        //
        public string ToGurl()
        {
            return GurlId + "(" + GURL.IntToGurl(_span.Ticks) + ")";
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public abstract class DateRangeQuery : TimeSpanQuery
    {
        //=============================================
        //
        private DateTime _dateStart;
        
        //=============================================
        //
        public DateRangeQuery ( DateTime dateStart, TimeSpan span ) : base ( span )
        {
            _dateStart = dateStart;
        }

        //=============================================
        //
        public DateRangeQuery ( XmlElement elt ) : base ( elt )
        {
            // Reads the start written by ToXml in the sortable "s" format.
            _dateStart = DateTime.Parse ( elt.GetAttribute("start") );
        }

        //=============================================
        //
        protected override XmlElement ToXml ( XmlDocument doc, string strName )
        {
            XmlElement elt = base.ToXml(doc, strName);
            // The "s" format (yyyy-MM-ddTHH:mm:ss) keeps whole seconds only and no time-zone kind.
            elt.SetAttribute("start", _dateStart.ToString("s"));

            return elt;
        }

        //=============================================
        //
        protected DateTime StartDate
        {
            get
            {
                return _dateStart;
            }
        }

        //=============================================
        //
        protected DateTime EndDate
        {
            get
            {
                // The end is the start plus the span, e.g. a 10:00 start with a 2-hour span ends
                // at 12:00.
                return _dateStart.Add(TimeSpan);
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class ModifiedBetweenQuery : DateRangeQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "mb";

        //=============================================
        //
        public const string Name = "modified-between";
        
        //=============================================
        //
        public ModifiedBetweenQuery ( XmlElement elt ) : base ( elt )
        {
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
			if(!item.HasProperty(ItemProperties.DateModified))
				return false;
			
			DateTime dateModified = item.DateModified;

            // Both bounds are inclusive: with 10:00 to 12:00, items modified at exactly 10:00 or
            // 12:00 match.
            if ( dateModified < StartDate )
                return false;

            if ( dateModified > EndDate )
                return false;

            return true;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            return base.ToXml(doc, Name);
        }

        //=============================================
        //
        public string ToGurl()
        {
            // Writes the start ticks and the end ticks, each gurl-encoded.
            return GurlId + "(" + GURL.IntToGurl(StartDate.Ticks) + "," + GURL.IntToGurl(EndDate.Ticks) + ")";
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    public class SharedBetweenQuery : DateRangeQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "sb";

        //=============================================
        //
        public const string Name = "shared-between";
        
        //=============================================
        //
        public SharedBetweenQuery ( XmlElement elt ) : base ( elt )
        {
        }

        //=============================================
        //
        public SharedBetweenQuery ( DateTime dateStart, TimeSpan span ) : base ( dateStart, span )
        {
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
			if(!item.HasProperty(ItemProperties.DateShared))
				return false;
			
			DateTime dateShared = item.DateShared;

            // Inclusive range as in ModifiedBetweenQuery, applied to the shared date.
            if ( dateShared < StartDate )
                return false;

            if ( dateShared > EndDate )
                return false;

            return true;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            return base.ToXml(doc, Name);
        }

        //=============================================
        //
        public string ToGurl()
        {
            // The second argument is the span (end minus start), which Create(string) reads back
            // as a TimeSpan.
            return GurlId + "(" + GURL.IntToGurl(StartDate.Ticks) + "," + GURL.IntToGurl(EndDate.Ticks - StartDate.Ticks) + ")";
        }
    }
    
    //////////////////////////////////////////////////////////////////////////////
	public class FavoriteQuery : BaseQuery , ISearchQuery
	{
		//=============================================
		//
		public const string GurlId = "f";

        //=============================================
        //
        public const string Name = "favorite";


        //=============================================
        //
        private int _iFavorite;

		//=============================================
		//
		public FavoriteQuery ( int iFavorite )
		{
			_iFavorite = iFavorite;
		}

        //=============================================
        //
        public FavoriteQuery(XmlElement elt)
        {
            // The "val" attribute holds the minimum rank as a decimal integer.
            _iFavorite = int.Parse(elt.GetAttribute("val"));
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            if (item == null)
                return false;

            if (!item.HasProperty(ItemProperties.Favorite))
                return false;

            // The property value is unboxed as an int. The test is a threshold, so a query of 3
            // matches ranks 3 and above.
            int rank = (int)item.GetProperty(ItemProperties.Favorite);

            return rank >= _iFavorite;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement(Name);
            elt.SetAttribute("val", _iFavorite.ToString());

            return elt;
        }

        //=============================================
        //
        public string ToGurl()
        {
            return GurlId + "(" + GURL.IntToGurl(_iFavorite) + ")";
        }
	}

    //////////////////////////////////////////////////////////////////////////////
    public class DescriptionQuery : BaseQuery, ISearchQuery
    {
        //=============================================
        //
        public const string GurlId = "d";

        //=============================================
        //
        public const string Name = "description";

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            if (item == null)
                return false;

            if (!item.HasProperty(ItemProperties.Description))
                return false;

            // Presence of the property decides the match; its content is never looked at.
            return true;
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement(Name);

            return elt;
        }

        //=============================================
        //
        public string ToGurl()
        {
            return GurlId;
        }
    }

	//////////////////////////////////////////////////////////////////////////////
	public class RandomMusicQuery : BaseQuery, ISearchQuery
	{
		//=============================================
		//
		public const string GurlId = "rm";

        //=============================================
        //
        public const string Name = "random-music";

		//=============================================
		//
		private Set _setFiles = null;
		private int _fileCount = 0;

        //=============================================
        //
        public RandomMusicQuery(int fileCount)
        {
			_fileCount = fileCount;
        }

        //=============================================
        //
        public RandomMusicQuery(XmlElement elt)
        {
            _fileCount = int.Parse(elt.GetAttribute("val"));
        }

        //=============================================
        //
        public bool Matches(IBrowseItem item)
        {
            if (item == null)
                return false;

			SharedItem sharedItem = item as SharedItem;
			if(sharedItem == null)
				return false;
			
			if(_setFiles == null)
			{
				// The random set is fetched once, from the first SharedItem tested, and kept for
				// the life of this query. Every later item is checked against that same pick.
				_setFiles = sharedItem.LocalMembership.GetRandomMusicFiles(_fileCount);
			}
			
			// Membership is looked up by the item's numeric ID cast to int.
			return _setFiles[(int)item.ID.ID];
        }

        //=============================================
        //
        public override XmlElement ToXml(XmlDocument doc)
        {
            XmlElement elt = doc.CreateElement(Name);
            // The count is written as the "val" attribute that the XML constructor parses.
            elt.SetAttribute("val", _fileCount.ToString());

            return elt;
        }

        //=============================================
        //
        public string ToGurl()
        {
            return GurlId + "(" + GURL.IntToGurl(_fileCount) + ")";
        }
	}


    //////////////////////////////////////////////////////////////////////////////
    public class PopularMusicQuery : BaseQuery, ISearchQuery
    {
		//=============================================
		//
		public const string GurlId = "pm";

		//=============================================
		//
		public const string Name = "popular-music";

		//=============================================
		//
		private Set _setFiles = null;
		private int _fileCount = 0;
	
		//=============================================
		//
		public PopularMusicQuery(int fileCount)
		{
			_fileCount = fileCount;
		}

		//=============================================
		//
		public PopularMusicQuery(XmlElement elt)
		{
			_fileCount = int.Parse(elt.GetAttribute("val"));
		}

		//=============================================
		//
		public bool Matches(IBrowseItem item)
		{
			if(item == null)
				return false;

			SharedItem sharedItem = item as SharedItem;
			if(sharedItem == null)
				return false;
			
			if(_setFiles == null)
			{
				// The popular set is fetched once from the first SharedItem and cached. This
				// lookup takes no count; _fileCount only travels in the XML and gurl forms.
				_setFiles = sharedItem.LocalMembership.GetPopularMusicFiles();
			}

			return _setFiles[(int)item.ID.ID];
		}

		//=============================================
		//
		public override XmlElement ToXml(XmlDocument doc)
		{
			XmlElement elt = doc.CreateElement(Name);
			elt.SetAttribute("val", _fileCount.ToString());

			return elt;
		}

		//=============================================
		//
		public string ToGurl()
		{
			// The gurl carries the count, which Create(string) passes back to the int constructor
			// under "pm".
			return GurlId + "(" + GURL.IntToGurl(_fileCount) + ")";
		}
    }
}
