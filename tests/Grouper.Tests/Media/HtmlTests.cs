using System;
using System.IO;
using System.Windows.Forms;
using Grouper.CustomControls.GHTML;
using Xunit;

namespace Grouper.Tests.Media
{
	// The program's web page view (GHtml) on the browser stand-in (stubs/SHDocVw): it navigates,
	// reports the address it shows, and takes a page written into it.
	public class HtmlTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-html-" + Guid.NewGuid().ToString("N"));

		public HtmlTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		static GHtml Show(Form form)
		{
			GHtml html = new GHtml();
			form.Controls.Add(html);
			form.Show();
			return html;
		}

		[Fact]
		public void NavigateReportsTheAddressShown()
		{
			string page = Path.Combine(_dir, "page.html");
			File.WriteAllText(page, "<html><head><title>Group news</title></head><body>hello</body></html>");
			string url = new Uri(page).AbsoluteUri;

			using (Form form = new Form())
			{
				GHtml html = Show(form);

				string before = null, after = null, title = null;
				html.OnBeforeNavigate += delegate(string u, string frame) { before = u; return false; };
				html.OnAfterBrowse += delegate(string u) { after = u; };
				html.TitleChanged += delegate(object s, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e) { title = e.text; };

				html.Navigate(url);

				Assert.Equal(url.ToLower(), before);
				Assert.Equal(url, after);
				Assert.Equal(url, html.GetURLString());
				Assert.Equal("Group news", title);
				// GHtml's Dispose unhooks from App.AppInstance, not made here: the page leaves the form first
				form.Controls.Remove(html);
			}
		}

		[Fact]
		public void BeforeNavigateCanCancel()
		{
			string page = Path.Combine(_dir, "page.html");
			File.WriteAllText(page, "<html><head><title>t</title></head></html>");

			using (Form form = new Form())
			{
				GHtml html = Show(form);

				string after = null;
				html.OnBeforeNavigate += delegate(string u, string frame) { return true; };
				html.OnAfterBrowse += delegate(string u) { after = u; };

				html.Navigate(new Uri(page).AbsoluteUri);

				Assert.Null(after);
				// GHtml's Dispose unhooks from App.AppInstance, not made here: the page leaves the form first
				form.Controls.Remove(html);
			}
		}

		[Fact]
		public void SetHtmlShowsTheWrittenPage()
		{
			using (Form form = new Form())
			{
				GHtml html = Show(form);

				string title = null;
				html.TitleChanged += delegate(object s, AxSHDocVw.DWebBrowserEvents2_TitleChangeEvent e) { title = e.text; };

				html.SetHtml("<html><head><title>What's new</title></head><body>news</body></html>");

				Assert.Equal("What's new", title);
				Assert.Equal("about:blank", html.GetURLString());
				// GHtml's Dispose unhooks from App.AppInstance, not made here: the page leaves the form first
				form.Controls.Remove(html);
			}
		}
	}
}
