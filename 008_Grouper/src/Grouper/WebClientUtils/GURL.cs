using System;

namespace Grouper.WebClientUtils
{
	/// <summary>
	/// The parts of a GURL (a Grouper link to a user, group, file or search): numbers are written
	/// in base 36, and every element is escaped so it can stand in a link's query.
	/// </summary>
	public class GURL
	{
		public static string ConvertFromInt(long n)
		{
			return Base36.ToString(n);
		}

		public static string CreateElement(string str)
		{
			return Uri.EscapeDataString(str);
		}

		public static string DecodeElement(string str)
		{
			return Uri.UnescapeDataString(str);
		}

		public static string IntToGurl(long n)
		{
			return CreateElement(ConvertFromInt(n));
		}

		public static long GurlToLong(string str)
		{
			return Base36.Parse(DecodeElement(str));
		}

		public static int GurlToInt(string str)
		{
			return checked((int)GurlToLong(str));
		}
	}
}
