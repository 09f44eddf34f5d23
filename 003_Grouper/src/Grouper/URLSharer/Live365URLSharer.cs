using System;
using System.Text.RegularExpressions;

namespace Grouper.URLSharer
{
	/// <summary>
	/// Shares Live365 station links: the "javascript:" links of the station pages, which name the
	/// station's mount and, after it, an extra argument (the station's title).
	/// </summary>
	public class Live365URLSharer : URLSharer
	{
		public Live365URLSharer()
		{
		}

		/// <summary>
		/// Reads the quoted arguments of a station link such as
		/// javascript:launchPlayer('mount','title'): the first is the mount, the second the extra.
		/// Both are null when the link names no station.
		/// </summary>
		public static void GetStationTitle(string url, out string mount, out string extra)
		{
			mount = null;
			extra = null;
			MatchCollection args = Regex.Matches(url, "'([^']*)'|\"([^\"]*)\"");
			if (args.Count > 0)
			{
				mount = args[0].Groups[1].Success ? args[0].Groups[1].Value : args[0].Groups[2].Value;
				if (mount.Length == 0)
					mount = null;
			}
			if (args.Count > 1)
				extra = args[1].Groups[1].Success ? args[1].Groups[1].Value : args[1].Groups[2].Value;
		}
	}
}
