using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace Grouper.WebClientUtils
{
	/// <summary>
	/// Reads the user's address book from one contacts service into a map of e-mail address to
	/// display name. Import runs on the caller's worker thread and ends with ImportCompleteEvent,
	/// raised on that thread.
	/// </summary>
	public abstract class ContactsImporter
	{
		public delegate void ImportCompleteDelegate(object sender, Hashtable mapContacts, bool fError, string strError);

		public event ImportCompleteDelegate ImportCompleteEvent;

		/// <summary>
		/// Where the web services' address books are read: {0} is gmail, yahoo or msn.
		/// Points at this machine unless the program sets it.
		/// </summary>
		public static string AddressBookURL = "http://127.0.0.1/contacts/{0}.csv";

		private bool _fUseDefProfile;
		private string _strEmail;
		private string _strPassword;
		private ContactsService _service;

		protected ContactsImporter(ContactsService service)
		{
			_service = service;
		}

		public bool UseDefProfile
		{
			get { return _fUseDefProfile; }
			set { _fUseDefProfile = value; }
		}

		public string Email
		{
			get { return _strEmail; }
			set { _strEmail = value; }
		}

		public string Password
		{
			get { return _strPassword; }
			set { _strPassword = value; }
		}

		public ContactsService Service
		{
			get { return _service; }
		}

		public static ContactsImporter CreateImporter(ContactsService service)
		{
			switch (service)
			{
				case ContactsService.Outlook:
					return new OutlookContactsImporter();
				case ContactsService.MsnMessenger:
				case ContactsService.YahooIM:
				case ContactsService.Gmail:
					return new WebContactsImporter(service);
			}
			throw new ArgumentException("No importer for " + service, "service");
		}

		public static string GetServiceName(ContactsService service)
		{
			switch (service)
			{
				case ContactsService.Outlook:		return "Microsoft Outlook";
				case ContactsService.MsnMessenger:	return "MSN Messenger";
				case ContactsService.YahooIM:		return "Yahoo! IM";
				case ContactsService.Gmail:			return "Gmail";
			}
			return null;
		}

		public static string GetExampleEmail(ContactsService service)
		{
			switch (service)
			{
				case ContactsService.MsnMessenger:	return "myname@hotmail.com";
				case ContactsService.YahooIM:		return "myname@yahoo.com";
				case ContactsService.Gmail:			return "myname@gmail.com";
			}
			return null;
		}

		/// <summary>
		/// Reads the contacts and raises ImportCompleteEvent once, with the map or the error.
		/// </summary>
		public void Import()
		{
			Hashtable mapContacts = new Hashtable();
			string strError = null;
			try
			{
				ReadContacts(mapContacts);
			}
			catch (Exception e)
			{
				strError = "Could not import your " + GetServiceName(_service) + " contacts: " + e.Message.TrimEnd('.');
			}
			if (ImportCompleteEvent != null)
				ImportCompleteEvent(this, mapContacts, strError != null, strError);
		}

		protected abstract void ReadContacts(Hashtable mapContacts);
	}
}
