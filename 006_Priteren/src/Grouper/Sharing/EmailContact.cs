/*
 * Represents a contact known only by an email address, lower-cased on construction, with a display
 * name. ToXml appends it as a contact element to a given list element.
 */
using System;
using System.Xml;
using Grouper.WebServiceClientUtils;

namespace Grouper.Sharing
{
	public class EmailContact : IContact
	{
		private string _strEmail;
		public string Email
		{
			get { return _strEmail; }
		}

		private string _strDispName;
		public string Name
		{
			get { return _strDispName; }
		}

		public string DisplayText
		{
			get
			{
				if ( _strDispName == null )
				{
					return _strEmail;
				}
				else
				{
					return _strDispName;
				}
			}
		}

		public override String ToString()
		{
			return this.DisplayText;
		}

		public string UniqueId
		{
			get { return HashUtils.GetEmailHash( _strEmail ); }
		}

		public string UserId
		{
			get	{ return _strEmail; }
		}

		public EmailContact(string strEmail, string strDispName)
		{
			// Lower-casing makes Email, UserId and the hash behind UniqueId identical for
			// addresses differing only in case.
			_strEmail = strEmail.ToLower();
			if (strDispName == null)
			{
				_strDispName = _strEmail;
			}
			else
			{
				_strDispName = strDispName;
			}
		}

		public void ToXml(XmlDocument doc, XmlElement eltContacts)
		{
			XmlElement eltContact = doc.CreateElement("contact");
			eltContact.SetAttribute("email", _strEmail);
			// The constructor copies the email into the name when none is given, so this attribute
			// is skipped only for an empty name.
			if (_strDispName != null && _strDispName.Length > 0)
			{
				eltContact.SetAttribute("name", _strDispName);
			}
			eltContacts.AppendChild(eltContact);
		}
	}
}
