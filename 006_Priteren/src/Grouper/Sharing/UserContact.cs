using System;
using System.Xml;

using Grouper.WebServiceClientUtils;
using Grouper.Network ;
using Grouper.Network.JalvetraAPI;

namespace Grouper.Sharing
{
	public class UserContact : IContact
	{
		private User _user;
		public User User
		{
			get { return _user; }
		}

		public UserContact(User user)
		{
			_user = user;
		}


		// IContact interface methods and properties
		public string DisplayText
		{
			get 
			{
				// Shows "Nickname (Full Name)" when a full name is present, otherwise just the
				// nickname.
				if (_user.FullName != null && _user.FullName.Length > 0)
				{
					return String.Format("{0} ({1})", _user.Nickname, _user.FullName);
				}
				else
				{
					return  _user.Nickname ;
				}
			}
		}

		public override String ToString()
		{
			return this.DisplayText;
		}

		public string UniqueId
		{
			// Identity comes from the user's e-mail hash, not from the numeric ID used as UserId.
			get { return _user.EmailHash; }
		}

		public string UserId
		{
			get	{ return _user.ID.Value.ToString(); }
		}

		public void ToXml(XmlDocument doc, XmlElement eltContacts)
		{
			// At this point, we probably toss the adding to XML, since for invite 
			// the other side has yet to accept the invite, and won't know that this
			// user exists anyway
		}

	}
}
