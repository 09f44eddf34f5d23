using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Grouper.CustomControls
{
	/// <summary>
	/// One entry of a file dialog filter ("Pictures", "*.jpg;*.png"): a name and wildcard patterns.
	/// </summary>
	public class GFileFilter
	{
		protected string name;
		protected string pattern;
		protected Regex[] patterns;

		public GFileFilter(string name, string pattern)
		{
			this.name = name;
			this.pattern = pattern;
			string[] parts = pattern.Split(';');
			patterns = new Regex[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				// the picker's own filters list bare extensions (".jpg"), which match any name ending so
				string part = parts[i].Trim().StartsWith(".") ? "*" + parts[i].Trim() : parts[i].Trim();
				string p = "^" + Regex.Escape(part).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
				patterns[i] = new Regex(p, RegexOptions.IgnoreCase);
			}
		}

		public string Name
		{
			get { return name; }
		}

		public string Pattern
		{
			get { return pattern; }
		}

		/// <summary>
		/// Whether the file name of path matches one of the patterns; folders always match.
		/// </summary>
		public bool Matches(string path)
		{
			if (path == null)
				return false;
			if (Directory.Exists(path))
				return true;
			string file = Path.GetFileName(path);
			foreach (Regex r in patterns)
				if (r.IsMatch(file))
					return true;
			return false;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
