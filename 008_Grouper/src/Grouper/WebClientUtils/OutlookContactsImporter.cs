/*
 * Starts Outlook through COM and opens the default contacts folder of its MAPI namespace. Each
 * item's three e-mail fields go into the map with the item's full name. Properties are read by
 * late binding, so an item without them yields empty strings rather than an error.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace Grouper.WebClientUtils
{
	/// <summary>
	/// The contacts folder of the local Outlook profile, through Outlook's automation object.
	/// </summary>
	internal class OutlookContactsImporter : ContactsImporter
	{
		/// <summary>
		/// Outlook's OlDefaultFolders number for the contacts folder, cast to that enum where
		/// GetDefaultFolder is called.
		/// </summary>
		private const int olFolderContacts = 10;

		public OutlookContactsImporter() : base(ContactsService.Outlook)
		{
		}

		protected override void ReadContacts(Hashtable mapContacts)
		{
			Type type = Type.GetTypeFromProgID("Outlook.Application");
			if (type == null)
				throw new InvalidOperationException("Outlook is not installed");
			Interop.Outlook._Application app = (Interop.Outlook._Application) Activator.CreateInstance(type);
			Interop.Outlook._NameSpace ns = app.GetNamespace("MAPI");
			Interop.Outlook._Items items = ns.GetDefaultFolder((Interop.Outlook.OlDefaultFolders) olFolderContacts).Items;
			// Outlook's Items collection is indexed from 1, so the loop runs from 1 through Count.
			for (int i = 1; i <= items.Count; i++)
			{
				object item = items.Item(i);
				foreach (string strField in new string[] { "Email1Address", "Email2Address", "Email3Address" })
				{
					string strEmail = Field(item, strField);
					// The first item that carries an address keeps it in the map. Empty addresses
					// are skipped, including those of items that lack address fields.
					if (strEmail.Length > 0 && !mapContacts.ContainsKey(strEmail))
						mapContacts[strEmail] = Field(item, "FullName");
				}
			}
		}

		private static string Field(object item, string strName)
		{
			try
			{
				object value = item.GetType().InvokeMember(strName, BindingFlags.GetProperty, null, item, null);
				// A null property value becomes an empty string, so callers can test Length
				// without a null check.
				return value == null ? string.Empty : value.ToString();
			}
			catch (MissingMemberException)
			{
				// Distribution lists and other items in the folder have no address fields.
				return string.Empty;
			}
		}
	}
}
