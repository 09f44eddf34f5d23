using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Grouper.Tests.Accounts
{
	// Starts the users web service stand-in (stubs/UsersService) on a free port of 127.0.0.1 with
	// a data folder of its own, and keeps what it logs (the mails it would have sent).
	public class UsersServiceFixture : IDisposable
	{
		readonly Process _process;
		readonly StringBuilder _log = new StringBuilder();
		readonly string _data = Path.Combine(Path.GetTempPath(), "usersservice-" + Guid.NewGuid().ToString("N"));
		public readonly string Url;

		public UsersServiceFixture()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(root, "stubs")))
				root = Path.GetDirectoryName(root);
			string dll = Path.Combine(root, "stubs/UsersService/bin/Debug/net10.0/UsersService.dll");
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " \"" + _data + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
			_process = Process.Start(info);
			_process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
			_process.BeginOutputReadLine();
			Url = "http://127.0.0.1:" + port + "/PriterenWebService/UsersService.asmx";
			for (int i = 0; i < 600 && !Accepts(port); i++)
				Thread.Sleep(100);
		}

		static bool Accepts(int port)
		{
			try
			{
				using (TcpClient client = new TcpClient("127.0.0.1", port))
					return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		public string Log
		{
			get { lock (_log) return _log.ToString(); }
		}

		// Asks the service to verify the address, as a new account's page does, and returns the
		// code it mailed.
		public Guid VerificationCode(string email)
		{
			// a second code for the address comes in a mail after those already there
			int nBefore = Mails(email, "verification").Count;
			bool fExists;
			using (Grouper.Network.UsersService.UsersService us = new Grouper.Network.UsersService.UsersService())
			{
				us.Url = Url;
				us.VerifyEmailAddress(email, false, out fExists);
			}
			return MailedCode(email, "verification", nBefore);
		}

		// The last code of the given kind that the stand-in mailed to the address. Its output is
		// read as it comes, so the mail may show a moment after the service has answered.
		public Guid MailedCode(string email, string kind)
		{
			return MailedCode(email, kind, 0);
		}

		// The same, once more than nBefore such mails have come.
		Guid MailedCode(string email, string kind, int nBefore)
		{
			MatchCollection mails = null;
			for (int t = 0; t < 10000 && (mails = Mails(email, kind)).Count <= nBefore; t += 100)
				Thread.Sleep(100);
			return new Guid(mails[mails.Count - 1].Groups[1].Value);
		}

		MatchCollection Mails(string email, string kind)
		{
			return Regex.Matches(Log, "MAIL to <" + Regex.Escape(email) + ">[^\n]*\n(?:    [^\n]*\n)*?    [^\n]*" + kind + " code: ([0-9a-f]{32})");
		}

		public void Dispose()
		{
			try { _process.Kill(); } catch { }
			try { Directory.Delete(_data, true); } catch { }
		}
	}
}
