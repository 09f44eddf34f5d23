using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls.GHTML;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Tests.Network;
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

		// The home pages this view shows are served on the program's port from the site's data.
		[Fact]
		public void APurgedHomePageNoLongerAnswers()
		{
			int hits = 0;
			HttpListener site = new HttpListener();
			int port = SoapListener.FreePort();
			site.Prefixes.Add("http://127.0.0.1:" + port + "/");
			site.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext ctx = site.GetContext();
						if (ctx.Request.Url.AbsolutePath == "/App/MyHome.ashx")
							Interlocked.Increment(ref hits);
						byte[] rgb = Encoding.UTF8.GetBytes("<root><local/></root>");
						ctx.Response.ContentLength64 = rgb.Length;
						ctx.Response.OutputStream.Write(rgb, 0, rgb.Length);
						ctx.Response.Close();
					}
				}
				catch (Exception)
				{
					// the listener was closed
				}
			}) { IsBackground = true }.Start();
			const string G = " xmlns=\"http://grouper.com/\"";
			using (SoapListener server = new SoapListener(delegate(string action, string body)
			{
				switch (action)
				{
					case "CreateHost2": return "<CreateHost2Result>OK</CreateHost2Result><idHost><HostID>5</HostID></idHost><strKey>key5</strKey>";
					case "GetGroupLayoutNE": return "<GetGroupLayoutNEResult>OK</GetGroupLayoutNEResult><gl />";
					case "LoginValidAccount":
						return "<LoginValidAccountResult>OK</LoginValidAccountResult><ui><ID" + G + "><UserID>11</UserID></ID><HostID" + G
							+ "><HostID>5</HostID></HostID><Nickname" + G + ">ann</Nickname></ui><nMaxGroups>10</nMaxGroups><nMaxMembers>20</nMaxMembers>";
					default: return "<" + action + "Result>OK</" + action + "Result>";
				}
			}))
			{
				App app = new App(new string[] { "-test", "-data", _dir, "-service", server.Url, "-site", "http://127.0.0.1:" + port + "/" });
				app.SetSetting("ServerPort", SoapListener.FreePort().ToString());
				Assert.Equal(0, app.Start());
				try
				{
					User user;
					UserEmailsInfo uei;
					short nMaxGroups, nMaxMembers;
					app.ConnManager.LoginAccount("ann@example.com", "hash", out user, out uei, out nMaxGroups, out nMaxMembers);
					app.OnLoginSucceeded(user, "ann@example.com", false, true, "hash", null);
					// the cache's pages are of earlier tests' programs: a Home page of this one, purged, then a new one
					Pages.HomePages.PurgeAllPages();
					Pages.HomePages.GetHomePage(user.ID);
					Pages.HomePages.PurgeAllPages();
					string url = Pages.HomePages.GetHomePage(user.ID).GetXmlDataFile();
					new WebClient().DownloadString(url);
					new WebClient().DownloadString(url);
					// one ask of the site a page: the purged page, still answering, asked it too
					Assert.Equal(2, hits);
				}
				finally
				{
					app.SetSetting("ServerPort", null);
					app.Shutdown();
					site.Close();
				}
			}
		}
	}
}
