// Stand-in for the page document of the web browser control (web browser stand-in, stubs/SHDocVw):
// keeps the address it was loaded from and the text written into it, and reports a changed title
// to the browser when writing ends.
using System;
using System.Text;
using System.Text.RegularExpressions;
using BriraRex.Mshtm;

namespace AxSHDocVw
{
	internal class BrowserDocument : IHTMLDocument2
	{
		private readonly string _strUrl;
		private readonly StringBuilder _sbText = new StringBuilder();
		private readonly Action<string> _titleChanged;

		internal BrowserDocument(string strUrl, string strText, Action<string> titleChanged)
		{
			_strUrl = strUrl;
			_sbText.Append(strText);
			_titleChanged = titleChanged;
		}

		internal string Text
		{
			get { return _sbText.ToString(); }
		}

		/// <summary>
		/// The page's title element, or the address when the page has none.
		/// </summary>
		internal string Title
		{
			get
			{
				Match m = Regex.Match(_sbText.ToString(), "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				return m.Success ? m.Groups[1].Value.Trim() : _strUrl;
			}
		}

		public string GetURL()
		{
			return _strUrl;
		}

		/// <summary>
		/// Nothing is rendered, so nothing can be selected: no editing command is enabled.
		/// </summary>
		public bool QueryCommandEnabled(string cmdID)
		{
			return false;
		}

		public bool ExecCommand(string cmdID, bool showUI, object value)
		{
			return false;
		}

		// The document's write methods, reached by name through reflection.
		public void clear()
		{
			_sbText.Length = 0;
		}

		public void write(string text)
		{
			_sbText.Append(text);
		}

		public void close()
		{
			if (_titleChanged != null)
				_titleChanged(Title);
		}
	}
}
