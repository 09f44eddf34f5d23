using System;
using Grouper.Network.UsersService;
using Xunit;

namespace Grouper.Tests.Network
{
	public class UsersServiceProxyTests
	{
		[Fact]
		public void ConnectHostReachesTheServerAndReturnsItsAnswer()
		{
			string request = null;
			using (SoapListener server = new SoapListener((action, body) =>
			{
				request = action + " " + body;
				return "<ConnectHost3Result>UnroutableHost</ConnectHost3Result>"
					+ "<result><ServerTime xmlns=\"http://grouper.com/\">2026-03-04T05:06:07Z</ServerTime></result>";
			}))
			using (UsersService us = new UsersService())
			{
				us.Url = server.Url;
				ConnectHostParams parms = new ConnectHostParams();
				parms.Host = new HostID(42);
				parms.Key = "secret-key";
				parms.Ports = new int[] { 8038 };

				ConnectHostResult result;
				StartHostResCode res = us.ConnectHost3(parms, out result);

				Assert.Equal(StartHostResCode.UnroutableHost, res);
				Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), result.ServerTime.ToUniversalTime());
				Assert.StartsWith("ConnectHost3 ", request);
				Assert.Contains("<HostID>42</HostID>", request);
				Assert.Contains("secret-key", request);
			}
		}
	}
}
