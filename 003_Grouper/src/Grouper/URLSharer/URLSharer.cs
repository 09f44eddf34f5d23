/*
 * Saves a URL as an Internet shortcut (.url) file in a "WebLinks" folder under the application's
 * downloaded-files folder and returns the file's full path. The file is named after the page's
 * <title>, found by downloading the page to a temporary file; if that fails, the last
 * backslash-separated part of the URL is used. The name has illegal characters replaced by spaces,
 * is trimmed, is cut to 220 characters and is given a "_1", "_2" suffix until it is unique. Any
 * failure returns null.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using BriraRex;

namespace Grouper.URLSharer
{
	/// <summary>
	/// Creates internet shortcut files for shared URLs.
	/// </summary>
	public class URLSharer
	{
		public URLSharer()
		{
		}

		public string CreateSharedURLFile(string url)
		{
			try
			{
				string cleanName = null;
				cleanName = GetHTMLTitle(url);
				if (cleanName == null)
					cleanName = GetTitle(url);
				if (cleanName == null)
					return null;

				// sanitize file name
				cleanName = RemoveIllegalChars(cleanName);
				// Characters are replaced rather than removed, so a name made only of illegal
				// characters becomes blank here and falls back to "url".
				cleanName = cleanName.Trim();
				if (cleanName.Length == 0)
					cleanName = "url";

				// file must be less than MAX_PATH
				if (cleanName.Length > 220)
					cleanName = cleanName.Substring(0, 220);

				string fullPath = GetUniqueName(cleanName);
				if (fullPath == null)
					return null;

				using (StreamWriter sw = new StreamWriter(fullPath))
				{
					sw.WriteLine("[InternetShortcut]");
					sw.WriteLine(string.Format("URL={0}", url));
				}
				return fullPath;
			}
			catch (Exception)
			{
				return null;
			}
		}

		protected string GetUniqueName(string filename)
		{
			string dir = BriraRex.Core.App.DownloadedFilesFolder;
            dir = Path.Combine(dir, "WebLinks");
			try
			{
				Directory.CreateDirectory(dir);
				if (!Directory.Exists(dir))
					return null;
			}
			catch
			{
				return null;
			}

			string uniquifier = string.Empty;
			int i = 1;
			// For "News" the candidates are News.url, then News_1.url, News_2.url, and so on,
			// until one does not exist.
			string path = Path.Combine(dir, string.Format("{0}{1}.url", filename, uniquifier));
			bool pathExists = File.Exists(path);
			while (pathExists)
			{
				uniquifier = string.Format("_{0}", i++);
				path = Path.Combine(dir, string.Format("{0}{1}.url", filename, uniquifier));
				pathExists = File.Exists(path);
			}
			return path;
		}


		protected string RemoveIllegalChars(string s)
		{
			string result = s;
			char[] restricted = {'\\', '/', ':', '*', '<', '>', '|', '?'};
			foreach (char c in restricted)
				result = result.Replace(c, ' ');
			foreach (char c in Path.InvalidPathChars)
				result = result.Replace(c, ' ');
			return result;
		}

		protected string GetTitle(string url)
		{
			try
			{
				string[] ss = url.Split('\\');
				if (ss == null || ss.Length == 0)
					return url;
				return ss[ss.Length-1];
			}
			catch
			{
				return url;
			}
		}

		protected string GetHTMLTitle(string url)
		{
			string tempFile = null;
			try
			{
				tempFile = Path.GetTempFileName();
				using (WebClient wc = new WebClient())
				{
					wc.DownloadFile(url, tempFile);
				}
				string s;
				using (StreamReader sr = File.OpenText(tempFile))
				{
					s = sr.ReadToEnd();
				}
				if (s == null)
					return null;
				// Without Singleline, "." does not match line breaks, so the title must sit on a
				// single line; the greedy group runs to the last "</title>" on that line.
				Regex ex = new Regex("<title>(.*)</title>", 
					RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
				Match m = ex.Match(s);		
				if(m.Success)
				{
					return  m.Groups[1].Value;
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				// The temporary file is deleted whatever the outcome, and errors while deleting it
				// are ignored so they cannot hide the result.
				try
				{
					if (tempFile != null)
						if (File.Exists(tempFile))
							File.Delete(tempFile);
				}
				catch {}
			}
		}
	}
}
