using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Xunit;

namespace Grouper.Tests.Updater
{
	// Tools > Check for Updates and the what's-new timer's check, on the program started against
	// the users service stand-in, whose site has no build newer than this one.
	public class CheckForUpdatesTests : IClassFixture<UsersServiceFixture>, IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-updates-" + Guid.NewGuid().ToString("N"));
		readonly App _app;

		public CheckForUpdatesTests(UsersServiceFixture service)
		{
			string strSite = service.Url.Substring(0, service.Url.IndexOf("/PriterenWebService/") + 1);
			_app = new App(new string[] { "-test", "-data", _dir, "-service", service.Url, "-site", strSite });
			Assert.Equal(0, _app.Start());
		}

		public void Dispose()
		{
			_app.Shutdown();
			try { Directory.Delete(_dir, true); } catch { }
		}

		// The screens the check opens, each answered as it shows.
		string Check(bool fInteractive)
		{
			string strShown = "";
			EventHandler idle = delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (!f.Visible || !f.Modal || f.DialogResult != DialogResult.None)
						continue;
					strShown += (f is UpdaterForm ? "updater" : f.Text) + "|";
					f.DialogResult = f.Text == "Confirm Canceling Update" ? DialogResult.Yes : DialogResult.OK;
					break;
				}
			};
			// on a thread of its own, whose message loop no earlier Application.ExitThread has ended
			bool fStarted = true;
			Thread thread = new Thread(delegate()
			{
				Application.Idle += idle;
				fStarted = _app.Commands.CheckForUpdatesCommand(fInteractive, false);
				Application.Idle -= idle;
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(120000));
			Assert.False(fStarted);
			return strShown;
		}

		[Fact]
		public void NothingNewIsSaidWhenAskedAndTheTimerDoesNothing()
		{
			Assert.Equal("Grouper Updater|", Check(true));
			Assert.Equal("", Check(false));
		}

		[Fact]
		public void AManifestThatIsNoXmlLeavesTheSiteReachable()
		{
			// a site that answers with a page, not the manifest (down for maintenance)
			string siteUrl;
			HttpListener site = SoapListener.Site(request => "<html><body>Down for maintenance</body>", out siteUrl);
			new App(new string[] { "-test", "-data", _dir, "-site", siteUrl });
			try
			{
				// two connections to a site at most: a third ask waits for one a failed ask kept
				for (int i = 0; i < 3; i++)
					Assert.Throws<XmlException>(() => UpdatesManager.GetPatchedManifest());
			}
			finally
			{
				site.Close();
			}
		}
	}
}
