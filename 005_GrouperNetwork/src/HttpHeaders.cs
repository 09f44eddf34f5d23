using System;
using System.Web;
using System.Collections;
using System.Text;

namespace Grouper.Network
{
	/// <summary>
	/// A collection of HTTP headers
	/// </summary>
	public class HttpHeaders
	{
		//	Command for the headers
		private string _strCmd;

		//	Map from header names to header values
		private Hashtable _mapHeaders = new Hashtable();

		/// Remove a header from the header collection
		public void RemoveHeader (string strKey)
		{
			// The key is used as given, unlike GetHeaderValues, which lowercases it.
			_mapHeaders.Remove(strKey);
		}

		/// Add a header to the header collection
		public void AddHeader (string strLine)
		{
			//	If not set, assume it's the _strCmd
			if (_strCmd == null)
				_strCmd = strLine;

			//	Otherwise it's a header
			else
			{
				string strKey, strValue;
				// Lines that fail to parse are dropped without error.
				if (ParseHeaderLine(strLine, out strKey, out strValue))
					AddHeader(strKey, strValue);
			}
		}

		/// Add a header string to the collection
		/// Multiple entries per header are possible, so an arraylist of 
		/// all the values is kept.
		public void AddHeader (string strKey, string strValue)
		{
			// Repeated keys append, in arrival order. Keys added here are stored as given; only
			// parsed lines are lowercased.
			ArrayList al = (ArrayList) _mapHeaders[strKey];
			if (al == null)
			{
				al = new ArrayList();
				_mapHeaders[strKey] = al;
			}
			al.Add(strValue);
		}
		/// Add a HostID header to the collection
		public void AddHeader (string strKey, UsersService.HostID idValue)
		{
			AddHeader (strKey, idValue.ToString());
		}
		/// Add a UserID header to the collection
		public void AddHeader (string strKey, UsersService.UserID idValue)
		{
			AddHeader (strKey, idValue.ToString ());
		}
		/// Add a GroupID header to the collection
		public void AddHeader (string strKey, UsersService.GroupID idValue)
		{
			AddHeader (strKey, idValue.ToString ());
		}
		/// Add a Bool header to the collection
		public void AddHeader (string strKey, bool fValue)
		{
			AddHeader (strKey, fValue.ToString());
		}
		/// Add an Int header to the collection
		public void AddHeader (string strKey, int iValue)
		{
			AddHeader(strKey, iValue.ToString());
		}
		/// Add an Long header to the collection
		public void AddHeader (string strKey, long lValue)
		{
			AddHeader(strKey, lValue.ToString());
		}
		/// Add a GUID header to the collection
		public void AddHeader (string strKey, Guid guidValue)
		{
			AddHeader(strKey, guidValue.ToString());
		}

		/// Parse a header line to extract a key and value
		private bool ParseHeaderLine (string strLine, out string strKey, out string strValue)
		{
			strKey = null;
			strValue = null;

			//	Key is everything before ':'
			int ich = strLine.IndexOf(':');
			// Rejects lines with no colon or with the colon first.
			if (ich < 1)
				return false;

			//	Value is everything after...
			int ichCurrent = ich + 1;
			while (ichCurrent < strLine.Length && Char.IsWhiteSpace(strLine[ichCurrent]))
				ichCurrent++;
			// A value that is empty or only whitespace rejects the whole line.
			if (ichCurrent >= strLine.Length)
				return false;

			int ichEnd = strLine.Length - 1;
			// Stops at or before ichCurrent, which is known to be non-whitespace.
			while (Char.IsWhiteSpace(strLine[ichEnd]))
				ichEnd--;

			// Only the value is trimmed. For example, "Content-Length:  42 " gives
			// "content-length" and "42", but "Host :x" gives the key "host ".
			strKey = strLine.Substring(0, ich).ToLower();
			strValue = strLine.Substring(ichCurrent, ichEnd - ichCurrent + 1);

			return true;
		}

		/// Add a single header to a string builder
		protected static void AppendHeader (StringBuilder sb, string strKey, string strValue)
		{
			sb.Append(strKey);
			sb.Append(": ");
			sb.Append(strValue);
			sb.Append("\r\n");
		}

		/// Render the headers to a string builder
		public void Render (StringBuilder sb)
		{
			//	Scan through the hashtabled headers
			foreach (DictionaryEntry de in _mapHeaders)
			{
				string strKey = (string) de.Key;
				ArrayList al = (ArrayList) de.Value;

				//	Spit out the key for every value
				foreach (string strValue in al)
					AppendHeader(sb, strKey, strValue);
			}
		}

		public override string ToString ()
		{
			StringBuilder sb = new StringBuilder();
			Render(sb);
			return sb.ToString();
		}

		/// Get all values of a header
		public ArrayList GetHeaderValues (string strKey)
		{
			// Matches only keys stored in lower case.
			return (ArrayList) _mapHeaders[strKey.ToLower()];
		}

		/// Get a single header value (can't use with multiple values)
		public string GetHeader (string strKey)
		{
			ArrayList al = GetHeaderValues(strKey);
			if (al == null)
				return null;
			// More than one value returns null, the same as a missing header.
			if (al.Count > 1)
				return null;
			return (string) al[0];
		}
		
		/// Get a single header value that is a string
		public bool GetHeader (string strKey, out string strValue)
		{
			strValue = GetHeader(strKey);
			return strValue != null;
		}
		
		/// Get a single header value that is an Int
		public bool GetHeader (string strKey, out int value)
		{
			string strValue;
			if (!GetHeader(strKey, out strValue))
			{
				value = 0;
				return false;
			}
			// int.Parse throws on a non-numeric or out-of-range value rather than returning false.
			value = int.Parse(strValue);
			return true;
		}
		
		/// Get a single header value that is an Long
		public bool GetHeader (string strKey, out long value)
		{
			string strValue;
			if (!GetHeader(strKey, out strValue))
			{
				value = 0;
				return false;
			}
			value = long.Parse(strValue);
			return true;
		}

		/// Check whether a header with the given key exists in the collection
		public bool HasHeader (string strKey)
		{
			// Case-sensitive, unlike GetHeaderValues.
			return _mapHeaders.ContainsKey(strKey);
		}

		/// Command portion of the incoming request
		public string Command
		{
			get { return _strCmd; }
		}
	}
}
