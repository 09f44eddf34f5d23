/*
 * Tests the address book importer against an in-process HttpListener that asks for Basic
 * authentication and serves a fixed comma separated export. The constructor points the static
 * ContactsImporter.AddressBookURL at the listener and starts a background thread to answer
 * requests. Dispose puts back the saved address and closes the listener, which ends that thread.
 * Import turns the importer's completion event into an array of map, error flag and message for
 * the tests to check.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using Grouper.Tests.Network;
using Grouper.WebClientUtils;
using Xunit;

namespace Grouper.Tests.Chat
{
	/// <summary>
	/// The contacts import dialog's importer for a web address book, against a local server that
	/// answers the address book's comma separated export to the right e-mail and password.
	/// </summary>
	public class ContactsImportTests : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		/// <summary>
		/// Saved before the constructor overwrites this static, so that Dispose can restore it for
		/// other tests.
		/// </summary>
		private readonly string _strSaved = ContactsImporter.AddressBookURL;

		public ContactsImportTests()
		{
			int port = SoapListener.FreePort();
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
			_listener.Start();
			ContactsImporter.AddressBookURL = "http://127.0.0.1:" + port + "/contacts/{0}.csv";
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext ctx = _listener.GetContext();
					HttpListenerBasicIdentity id = (HttpListenerBasicIdentity)ctx.User.Identity;
					// The path, name and password must all match; anything else gets a 401 with no
					// body.
					if (ctx.Request.Url.AbsolutePath != "/contacts/gmail.csv" || id.Name != "me@gmail.com" || id.Password != "pw")
					{
						ctx.Response.StatusCode = 401;
						ctx.Response.Close();
						continue;
					}
					// A header row, a quoted name, a plain name and a row with no address, of
					// which the tests expect only the two named addresses in the map.
					byte[] rgb = Encoding.UTF8.GetBytes("Name,E-mail Address\r\n\"Ann Lee\",ann@example.org\r\nBob,bob@example.org\r\nno address,\r\n");
					ctx.Response.OutputStream.Write(rgb, 0, rgb.Length);
					ctx.Response.Close();
				}
			}
			catch (Exception)
			{
				// the listener was stopped
			}
		}

		public void Dispose()
		{
			ContactsImporter.AddressBookURL = _strSaved;
			_listener.Close();
		}

		private static object[] Import(string strEmail, string strPassword)
		{
			ContactsImporter importer = ContactsImporter.CreateImporter(ContactsService.CONTACTS_GMAIL);
			importer.Email = strEmail;
			importer.Password = strPassword;
			object[] result = null;
			importer.ImportCompleteEvent += delegate(object sender, Hashtable map, bool fError, string strError)
			{
				result = new object[] { map, fError, strError };
			};
			importer.Import();
			// Stays null if the importer has not raised its completion event by the time Import
			// returns.
			return result;
		}

		[Fact]
		public void AddressBookIsReadIntoAddressesAndNames()
		{
			object[] result = Import("me@gmail.com", "pw");
			Assert.False((bool)result[1], (string)result[2]);
			Hashtable map = (Hashtable)result[0];
			Assert.Equal(2, map.Count);
			Assert.Equal("Ann Lee", map["ann@example.org"]);
			Assert.Equal("Bob", map["bob@example.org"]);
		}

		[Fact]
		public void WrongPasswordEndsInAnErrorForTheDialog()
		{
			object[] result = Import("me@gmail.com", "wrong");
			Assert.True((bool)result[1]);
			Assert.StartsWith("Could not import your Gmail contacts", (string)result[2]);
			Assert.Empty((Hashtable)result[0]);
		}
	}
}
