// Stand-in for the web mail and messenger address books (Gmail, Yahoo, MSN) that the contacts import reads
// (ContactsImporter.AddressBookURL): contacts/<gmail|yahoo|msn>.csv, signed in with HTTP Basic as the
// address and password typed in the import dialog. An address book is placed in the data folder as
// DATA/contacts/<address in lower case>/<service>.csv (its comma separated export: a "Name,E-mail Address" line, then one
// contact a line) beside DATA/contacts/<address>/password (the password, one line). A wrong address or
// password is answered 401, as the services do.
using System;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace UsersServiceStub
{
	public class AddressBooks
	{
		readonly Store _store;

		public AddressBooks(Store store)
		{
			_store = store;
		}

		public int Serve(HttpContext ctx, string strFile, out byte[] rgb, out string strType)
		{
			rgb = new byte[0];
			strType = "text/csv; charset=utf-8";
			string strAuth = ctx.Request.Headers["Authorization"].ToString();
			string strAddress = null, strPassword = null;
			if (strAuth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					string strPair = Encoding.UTF8.GetString(Convert.FromBase64String(strAuth.Substring(6).Trim()));
					int iColon = strPair.IndexOf(':');
					if (iColon > 0)
					{
						strAddress = strPair.Substring(0, iColon);
						strPassword = strPair.Substring(iColon + 1);
					}
				}
				catch (FormatException)
				{
				}
			}
			string strFolder = strAddress == null || strAddress.IndexOfAny(new char[] { '/', '\\' }) >= 0 || strAddress.StartsWith(".") ? null
				: Path.Combine(_store.DataFolder, "contacts", strAddress.ToLowerInvariant());
			if (strFolder == null || !File.Exists(Path.Combine(strFolder, "password")) || File.ReadAllText(Path.Combine(strFolder, "password")).Trim() != strPassword)
			{
				ctx.Response.Headers["WWW-Authenticate"] = "Basic realm=\"contacts\"";
				Log.Write("address book " + strFile + ": wrong address or password for " + strAddress);
				return 401;
			}
			string strBook = SiteFiles.Find(strFolder, Path.GetFileName(strFile));
			if (strBook == null)
				return 404;
			rgb = File.ReadAllBytes(strBook);
			return 200;
		}
	}
}
