using System;
using System.Collections;
using System.Web;

namespace Grouper.Network
{
	/// <summary>
	/// An HTTP Request command and all of the parameters
	/// in their proper mapping.
	/// </summary>
	public class HttpRequestCommand
	{
		private string _strMethod;
		private string _strPath;
		private string _strQuery;
		private int _nVersionMajor;
		private int _nVersionMinor;
		private Hashtable _mapQueries;

		/// Constructor
		private HttpRequestCommand (
			string strMethod,
			string strPath,
			string strQuery,
			int nVersionMajor,
			int nVersionMinor)
		{
			//	Remember data...
			_strMethod = strMethod;
			_strPath = strPath;
			_strQuery = strQuery;
			_nVersionMajor = nVersionMajor;
			_nVersionMinor = nVersionMinor;
			
			//	Parse query string
			if (strQuery != null)
				ParseQueryString(strQuery);
		}

		/// Stop-characters that separate the path from the rest of the command
		private static char[] __rgchPathEnd = new char[] { ' ', '?' };

		/// Parse a command into all of its parts
		public static HttpRequestCommand Parse (string strLine)
		{
			int ich;

			//	Find the method
			ich = strLine.IndexOf(' ');
			// A missing space or a leading space rejects the line.
			if (ich <= 0)
				return null;
			string strMethod = strLine.Substring(0, ich);

			//	Skip whitespace
			int ichPathStart = ich + 1;
			while (ichPathStart < strLine.Length && strLine[ichPathStart] == ' ')
				ichPathStart++;
			if (ichPathStart >= strLine.Length)
				return null;

			//	Stop at the end of the path
			int ichPathEnd = strLine.IndexOfAny(__rgchPathEnd, ichPathStart);
			// IndexOfAny returns -1 when neither a space nor '?' follows the path, which also
			// rejects the line.
			if (ichPathEnd <= ichPathStart)
				return null;
			string strPath = strLine.Substring(ichPathStart, ichPathEnd - ichPathStart);

			//	Query string is optional
			int ichAfterQuery;
			string strQuery;
			if (strLine[ichPathEnd] == '?')
			{
				int ichQueryStart = ichPathEnd + 1;
				int ichQueryEnd = strLine.IndexOf(' ', ichQueryStart);
				// -1 here means no space follows the query.
				if (ichQueryEnd <= 0)
					return null;
				strQuery = strLine.Substring(ichQueryStart, ichQueryEnd - ichQueryStart);
				ichAfterQuery = ichQueryEnd + 1;
			}
			else
			{
				strQuery = null;
				ichAfterQuery = ichPathEnd + 1;
			}
			
			//	Skip whitespace
			int ichVersion = ichAfterQuery;
			while (ichVersion < strLine.Length && strLine[ichVersion] == ' ')
				ichVersion++;
			if (ichVersion >= strLine.Length)
				return null;

			//	Version is HTTP/#.#
			string strVersion = strLine.Substring(ichVersion);
			if (!strVersion.StartsWith("HTTP/"))
				return null;
			// Only single-digit versions are accepted. "HTTP/1.1" gives 1.1; "HTTP/10.0" fails the
			// '.' check, and characters after index 7 are ignored.
			if (!Char.IsDigit(strVersion[5]))
				return null;
			if (strVersion[6] != '.')
				return null;
			if (!Char.IsDigit(strVersion[7]))
				return null;

			//	Looks good!
			return new HttpRequestCommand(
				strMethod, 
				HttpUtility.UrlDecode(strPath), 
				strQuery,
				strVersion[5] - '0',
				strVersion[7] - '0');
		}

		/// Parse a query string into all of its parts...
		private void ParseQueryString (string strQuery)
		{
			_mapQueries = new Hashtable();

			char[] rgchSemi = new char[] { '&' };
			string[] rgQueries = strQuery.Split(rgchSemi);

			foreach (string strQueryOne in rgQueries)
			{
				//	Find the key
				int ich = strQueryOne.IndexOf('=');

				//	Key and value
				if (ich > 0)
				{
					string strKey = HttpUtility.UrlDecode(strQueryOne.Substring(0, ich));
					string strValue = strQueryOne.Substring(ich + 1);
					_mapQueries[strKey] = HttpUtility.UrlDecode(strValue);
				}
				//	Key only
				else if (ich < 0)
				{
					_mapQueries[HttpUtility.UrlDecode(strQueryOne)] = "";
				}
			}
		}

		/// Get one query parameter
		public string QueryString (string strKey)
		{
			// The lookup is exact and case-sensitive. It returns null when there was no query or
			// the key is absent.
			return (string) (_mapQueries == null ? null : _mapQueries[strKey]);
		}

		/// Get the request method
		public string Method
		{
			get { return _strMethod; }
		}
		
		/// Get the path
		public string Path
		{
			get { return _strPath; }
		}

		/// Get the query
		public string Query
		{
			get { return _strQuery; }
		}

		/// Get the request version major
		public int VersionMajor
		{
			get	{ return _nVersionMajor; }
		}
		
		/// Get the request version minor
		public int VersionMinor
		{
			get { return _nVersionMinor; }
		}
	}
}
