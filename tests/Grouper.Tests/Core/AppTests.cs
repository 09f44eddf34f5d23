using System;
using System.IO;
using BriraRex.Core;
using Grouper.Network.UsersService;
using Grouper.Tests.Network;
using Xunit;

namespace Grouper.Tests.Core
{
	// The program's core started as Main starts it, against a users service on 127.0.0.1.
	public class AppTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-app-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		static string Answer(string action, string body)
		{
			switch (action)
			{
				case "CreateHost2": return "<CreateHost2Result>OK</CreateHost2Result><idHost><HostID>5</HostID></idHost><strKey>key5</strKey>";
				case "ConnectHost3": return "<ConnectHost3Result>OK</ConnectHost3Result>";
				default: return "<" + action + "Result>OK</" + action + "Result>";
			}
		}

		[Fact]
		public void StartReachesLoggedOutStateWithItsManagers()
		{
			using (SoapListener server = new SoapListener(Answer))
			{
				App app = new App(new string[] { "-test", "-data", _dir, "-service", server.Url, "-site", "http://127.0.0.1:1/" });
				try
				{
					Assert.Equal(0, app.Start());

					Assert.Same(app, App.AppInstance);
					Assert.Null(app.CurrentUser);
					Assert.NotNull(app.SharingManager);
					Assert.NotNull(app.HostSettings);
					Assert.Equal(new HostID(5), app.ConnManager.Host.ID);
					Assert.NotNull(app.GlobalSettings);
					Assert.Same(app.SharingManager, App.SharingMgr);
					Assert.True(Directory.Exists(app.DataFolderPath));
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
			App app = new App(new string[] { "-test", "-data", _dir, "-service", "http://127.0.0.1:1/UsersService.asmx", "-site", "http://127.0.0.1:1/" });
			try
			{
				Assert.NotEqual(0, app.Start());
				Assert.Null(app.ConnManager);
			}
			finally
			{
				app.Shutdown();
			}
		}
	}
}
