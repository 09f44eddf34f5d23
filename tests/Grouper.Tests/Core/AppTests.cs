/*
 * Tests the program's core by building App from command-line arguments that point it at a
 * temporary data folder, a users service and a site, then starting it and checking what it
 * exposes. Most tests serve the users service from a SoapListener whose replies come from Answer,
 * keyed by SOAP action; the others use a UsersServiceFixture. Answer reads _userHost each time it
 * is called, so a test that changes that field before Start changes the host the login reports.
 * Each started App is shut down in a finally block, and Dispose removes the data folder
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Grouper.WebClientUtils;
using Xunit;

namespace Grouper.Tests.Core
{
	// The program's core started as Main starts it, against a users service on 127.0.0.1.
	public class AppTests : IDisposable
	{
		/// <summary>
		/// Namespace attribute put on the child elements of the login reply's ui element.
		/// </summary>
		const string G = " xmlns=\"http://grouper.com/\"";
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own data folder under
		/// the temp path.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-app-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Host the login reply claims for the account; 5 matches the host CreateHost2 hands out,
		/// and any other value makes the login a host mismatch.
		/// </summary>
		int _userHost = 5;

		public void Dispose()
		{
			// Clean-up errors are ignored so a locked or missing folder cannot fail the test.
			try { Directory.Delete(_dir, true); } catch { }
		}

		/// <summary>
		/// Gives the inner XML of the reply to a SOAP action; any action not listed just succeeds,
		/// e.g. "EmailPassword" gives "&lt;EmailPasswordResult&gt;OK&lt;/EmailPasswordResult&gt;".
		/// </summary>
		string Answer(string action, string body)
		{
			switch (action)
			{
				// The host id 5 given here is the one StartReachesLoggedOutState checks on
				// ConnManager.Host.
				case "CreateHost2": return "<CreateHost2Result>OK</CreateHost2Result><idHost><HostID>5</HostID></idHost><strKey>key5</strKey>";
				case "ConnectHost3": return "<ConnectHost3Result>OK</ConnectHost3Result>";
				case "GetGroupLayoutNE": return "<GetGroupLayoutNEResult>OK</GetGroupLayoutNEResult><gl />";
				case "LoginValidAccount":
					return "<LoginValidAccountResult>OK</LoginValidAccountResult><ui><ID" + G + "><UserID>11</UserID></ID><HostID" + G + "><HostID>" + _userHost
						+ "</HostID></HostID><Nickname" + G + ">ann</Nickname></ui><nMaxGroups>10</nMaxGroups><nMaxMembers>20</nMaxMembers>";
				default: return "<" + action + "Result>OK</" + action + "Result>";
			}
		}

		App Start(SoapListener server)
		{
			App app = new App(new string[] { "-test", "-data", _dir, "-service", server.Url, "-site", "http://127.0.0.1:1/" });
			// Start returns 0 on success; any other code fails the test at once.
			Assert.Equal(0, app.Start());
			return app;
		}

		[Fact]
		public void StartReachesLoggedOutStateWithItsManagers()
		{
			using (SoapListener server = new SoapListener(Answer))
			{
				App app = Start(server);
				try
				{
					Assert.Same(app, App.AppInstance);
					Assert.Null(app.CurrentUser);
					Assert.NotNull(app.HostSettings);
					Assert.Equal(new HostID(5), app.ConnManager.Host.ID);
					Assert.NotNull(app.GlobalSettings);
					Assert.Same(app.SharingManager, App.SharingMgr);
					Assert.True(Directory.Exists(app.DataFolderPath));
					Assert.NotNull(app.InviteManager);
					Assert.NotNull(app.ServerMsgsManager);
					Assert.Same(app.BrowseManager, App.BrowseMgr);
					Assert.NotNull(app.BrowseManager);
					Assert.NotNull(app.IMManager);
					Assert.Null(app.PrimaryWindow);
					// The address-book URL is the -site value with "contacts/{0}.csv" appended.
					Assert.Equal("http://127.0.0.1:1/contacts/{0}.csv", ContactsImporter.AddressBookURL);
				}
				finally
				{
					app.Shutdown();
				}
			}
		}

		[Fact]
		public void LoginThroughTheProxyMakesTheCurrentUserAndTellsTheScreens()
		{
			using (SoapListener server = new SoapListener(Answer))
			{
				App app = Start(server);
				try
				{
					User user;
					UserEmailsInfo uei;
					short nMaxGroups, nMaxMembers;
					Assert.Equal(LoginValidAccountResCode.OK, app.ConnManager.LoginAccount("ann@example.com", "hash", out user, out uei, out nMaxGroups, out nMaxMembers));
					Assert.Equal(new UserID(11), user.ID);

					App.LocalUserLoginEventArgs heard = null;
					// Subscribed only after LoginAccount, so heard records just the events raised
					// by OnLoginSucceeded and Logoff.
					app.LocalUserLoginEvent += delegate(object sender, App.LocalUserLoginEventArgs args) { heard = args; };
					app.OnLoginSucceeded(user, "ann@example.com", false, true, "hash", null);

					Assert.Same(user, app.CurrentUser);
					Assert.Equal("hash", app.GetUserPwordHash(user.ID));
					Assert.True(heard.Login);
					Assert.Equal("ann@example.com", app.HostSettings.LastLoginEmail);

					app.Logoff();
					Assert.Null(app.CurrentUser);
					// Logoff raises the event again, replacing heard with args whose Login is
					// false.
					Assert.False(heard.Login);
					Assert.False(app.HostSettings.AutoLogin);
				}
				finally
				{
					app.Shutdown();
				}
			}
		}

		[Fact]
		public void HomePageIsServedAgainAndAgainFromTheSitesData()
		{
			int hits = 0;
			string siteUrl;
			// Counts only requests for the home page handler; any path gets the same XML with the
			// marker note.
			HttpListener site = SoapListener.Site(request =>
			{
				if (request.Url.AbsolutePath == "/App/MyHome.ashx")
					Interlocked.Increment(ref hits);
				return "<root><local/><note>from the site</note></root>";
			}, out siteUrl);
			using (SoapListener server = new SoapListener(Answer))
			{
				// a port of its own: other programs on this machine may listen on the default one
				App app = new App(new string[] { "-test", "-data", _dir, "-service", server.Url, "-site", siteUrl });
				// ServerPort is set before Start so the program listens on a free port; it is set
				// back to null in the finally block.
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
					for (int i = 0; i < 3; i++)
						Assert.Contains("from the site", new WebClient().DownloadString(url));
					// one ask of the site a page: a purged page no longer answers
					Assert.Equal(3, hits);
				}
				finally
				{
					app.SetSetting("ServerPort", null);
					app.Shutdown();
					site.Close();
				}
			}
		}

		[Fact]
		public void SiteCategoriesAreReadFromTheWindowsThread()
		{
			using (UsersServiceFixture site = new UsersServiceFixture())
			{
				// The App is only constructed, not started, so that its -site value is in effect;
				// the site URL is the fixture's URL with the service path removed, leaving its
				// root.
				new App(new string[] { "-test", "-data", _dir, "-site", site.Url.Replace("PriterenWebService/UsersService.asmx", "") });
				string path = Path.Combine(_dir, "categories.xml");
				GroupCategories cats = null;
				Thread t = new Thread(() =>
				{
					// CategoryUpdater and GroupCategories run on a fresh thread that has a Windows
					// Forms synchronization context, and Join waits for both before cats is read.
					SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
					new CategoryUpdater(path);
					cats = new GroupCategories(path);
				});
				t.Start();
				t.Join();
				Assert.Contains("Genealogy", cats.GetSubCats(cats.MainCats.First()).Select(c => c.Name));
			}
		}

		[Fact]
		public void AccountJustCreatedIsKeyedAsItsEmailContact()
		{
			using (UsersServiceFixture service = new UsersServiceFixture())
			{
				App app = new App(new string[] { "-test", "-data", _dir, "-service", service.Url, "-site", "http://127.0.0.1:1/" });
				app.SetSetting("ServerPort", SoapListener.FreePort().ToString());
				Assert.Equal(0, app.Start());
				try
				{
					User user;
					int nInvites;
					// The verification code the fixture issues for the address lets CreateAccount
					// succeed without a mail being read.
					Assert.Equal(CreateAccountResCode.OK, app.ConnManager.CreateAccount(new AccountCreationInfo { Nickname = "ann", PwordHash = "HA", IdToken = service.VerificationCode("ann@example.org") }, out user, out nInvites));
					// a group member who was an address book entry replaces it, as Contacts.Add does
					Contacts contacts = new Contacts(null);
					contacts.Add("ann@example.org", "ann");
					// Adding the user whose address matches the existing entry returns true and
					// leaves one contact, not two.
					Assert.True(contacts.Add(user));
					Assert.Equal(1, contacts.Count);
				}
				finally
				{
					app.SetSetting("ServerPort", null);
					app.Shutdown();
				}
			}
		}

		[Fact]
		public void AccountHostedElsewhereIsRefusedAsHostMismatch()
		{
			// Set before Start so the login reply reports host 6 while the program runs as host 5.
			_userHost = 6;
			using (SoapListener server = new SoapListener(Answer))
			{
				App app = Start(server);
				try
				{
					User user;
					UserEmailsInfo uei;
					short nMaxGroups, nMaxMembers;
					Assert.Equal(LoginValidAccountResCode.HostMismatch, app.ConnManager.LoginAccount("ann@example.com", "hash", out user, out uei, out nMaxGroups, out nMaxMembers));
					Assert.Null(user);
				}
				finally
				{
					app.Shutdown();
				}
			}
		}

		[Fact]
		public void CommandInvokedByNameReachesTheUsersService()
		{
			string asked = null;
			using (SoapListener server = new SoapListener((action, body) =>
			{
				// Wraps Answer to keep the body of the EmailPassword request for the assertion
				// below.
				if (action == "EmailPassword")
					asked = body;
				return Answer(action, body);
			}))
			{
				App app = Start(server);
				try
				{
					// Invoke finds the command by name and passes the string "false" as its second
					// argument; the boxed result is compared with true.
					Assert.Equal(true, app.Commands.Invoke("EmailPassword", new object[] { "ann@example.com", "false" }));
					Assert.Contains("ann@example.com", asked);
					// A blank address makes the command return false.
					Assert.False(app.Commands.EmailPassword(" ", false));
				}
				finally
				{
					app.Shutdown();
				}
			}
		}

		[Fact]
		public void HostThatCannotStartEndsWithItsCode()
		{
			// The service URL points at port 1 on the loopback address, where the test expects no
			// users service to answer.
			App app = new App(new string[] { "-test", "-data", _dir, "-service", "http://127.0.0.1:1/UsersService.asmx", "-site", "http://127.0.0.1:1/" });
			try
			{
				Assert.NotEqual(0, app.Start());
				// A failed Start leaves no connection manager, yet Shutdown is still called in the
				// finally block.
				Assert.Null(app.ConnManager);
			}
			finally
			{
				app.Shutdown();
			}
		}
	}
}
