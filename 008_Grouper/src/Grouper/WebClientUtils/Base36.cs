/*
 * Converts between long values and lowercase base 36 text. ToString writes the digits most
 * significant first, with a leading '-' for negatives, and Parse reads them back in either letter
 * case.
 */
using System;
using System.Text;

namespace Grouper.WebClientUtils
{
	/// <summary>
	/// Numbers written with the digits 0-9 and a-z, as ids appear in web addresses.
	/// </summary>
	public class Base36
	{
		private const string Digits = "0123456789abcdefghijklmnopqrstuvwxyz";

		public static string ToString(long n)
		{
			if (n == 0)
				return "0";

			bool fNegative = n < 0;
			// Negating through ulong lets long.MinValue convert: -(n+1) is at most long.MaxValue,
			// and adding 1 as ulong gives 2^63 without overflow.
			ulong u = fNegative ? (ulong)(-(n + 1)) + 1 : (ulong)n;
			StringBuilder sb = new StringBuilder();
			while (u > 0)
			{
				// Each remainder is inserted in front, so 71 gives 'z' (71 % 36 = 35), then '1',
				// making "1z".
				sb.Insert(0, Digits[(int)(u % 36)]);
				u /= 36;
			}
			if (fNegative)
				sb.Insert(0, '-');
			return sb.ToString();
		}

		public static long Parse(string str)
		{
			if (str == null || str.Length == 0)
				throw new FormatException("empty base 36 number");

			bool fNegative = str[0] == '-';
			long n = 0;
			for (int i = fNegative ? 1 : 0; i < str.Length; i++)
			{
				int d = Digits.IndexOf(Char.ToLowerInvariant(str[i]));
				if (d < 0)
					throw new FormatException("not a base 36 digit: " + str[i]);
				n = checked(n * 36 + d);
			}
			return fNegative ? -n : n;
		}
	}
}
