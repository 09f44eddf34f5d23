using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace Grouper.WebClientUtils
{
	/// <summary>
	/// A web mail or messenger address book, read as the comma separated export the services give
	/// ("Name,E-mail Address" header, then one contact a line), signed in with the user's
	/// e-mail and password.
	/// </summary>
	internal class WebContactsImporter : ContactsImporter
	{
		public WebContactsImporter(ContactsService service) : base(service)
		{
		}

		protected override void ReadContacts(Hashtable mapContacts)
		{
			// By value: the enum's names for a service are several.
			string strService = Service == ContactsService.Gmail ? "gmail" : Service == ContactsService.YahooIM ? "yahoo" : "msn";
			string strUrl = string.Format(AddressBookURL, strService);
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(strUrl);
			request.Credentials = new NetworkCredential(Email, Password);
			request.PreAuthenticate = true;
			using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				int iName = 0, iEmail = 1;
				string strLine = reader.ReadLine();
				if (strLine != null)
				{
					// The header names the columns; a missing one keeps the default order.
					string[] header = strLine.Split(',');
					for (int i = 0; i < header.Length; i++)
					{
						string strCol = header[i].Trim().Trim('"').ToLower();
						if (strCol == "name")
							iName = i;
						else if (strCol.StartsWith("e-mail") || strCol.StartsWith("email"))
							iEmail = i;
					}
				}
				while ((strLine = reader.ReadLine()) != null)
				{
					string[] cols = strLine.Split(',');
					if (cols.Length <= iEmail)
						continue;
					string strEmail = cols[iEmail].Trim().Trim('"');
					if (strEmail.Length > 0 && !mapContacts.ContainsKey(strEmail))
						mapContacts[strEmail] = iName < cols.Length ? cols[iName].Trim().Trim('"') : string.Empty;
				}
			}
		}
	}
}
