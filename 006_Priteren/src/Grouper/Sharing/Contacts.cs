/*
 * Keeps a set of contacts keyed by each contact's UniqueId and raises OnContactAdded and
 * OnContactRemoved as entries change. The typed Add overloads wrap a user, a Jalvetra friend or an
 * email and name pair in a contact object. They all funnel into Add(IContact), which decides
 * whether an existing entry is replaced. The bulk methods OR together each Add result, so they
 * return true if any entry changed. Lookups go by UniqueId or by a case-insensitive scan of
 * display text.
 */
using System;
using System.Collections;
using System.Xml;
using Grouper.Network;
using Grouper.Network.JalvetraAPI;

namespace Grouper.Sharing
{
	public class Contacts : ICollection
	{
		private User _owner = null;

		private Hashtable _contacts = new Hashtable();

		public delegate void OnContactAddedDelegate(IContact c);
		public delegate void OnContactRemovedDelegate(IContact c);

		public event OnContactAddedDelegate OnContactAdded;

		public event OnContactRemovedDelegate OnContactRemoved;

		public Contacts(User owner)
		{
			_owner = owner;
		}

		public bool AddContactsFromGroup(Group g)
		{
			bool fChanged = false;
			foreach (User u in g.Users)
			{
				fChanged |= Add(u);
			}
			return fChanged;
		}

		public bool AddJalvetraContacts(JalvetraMiniUser[] friends)
		{
			bool fChanged = false;
			foreach (JalvetraMiniUser f in friends)
			{
				fChanged |= Add(f);
			}
			return fChanged;
		}

		/// <summary>
		/// Linear scan comparing lower-cased text, so "Ann" matches "ANN". With several matches the
		/// first in hashtable order is returned, and null if none match.
		/// </summary>
		public IContact FindContact(string displayName)
		{
			foreach (IContact contact in _contacts.Values)
			{
				if (contact.DisplayText.ToLower() == displayName.ToLower())
				{
					return contact;
				}
			}
			return null;
		}

		public IContact FindContact(User user)
		{
			// Wraps the user so its UniqueId can serve as the hashtable key for the lookup.
			UserContact uc = new UserContact(user);
			return FindContact(uc);
		}

		public IContact FindContact(IContact contact)
		{
			return _contacts[contact.UniqueId] as IContact;
		}

		public bool AddContacts(Contacts contacts)
		{
			bool fChanged = false;
			foreach (IContact c in contacts)
			{
				fChanged |= Add(c);
			}
			return fChanged;
		}

		public bool RemoveContacts(ICollection contacts)
		{
			bool fChanged = false;
			foreach (IContact c in contacts)
			{
				if (_contacts.ContainsKey(c.UniqueId))
				{
					// Only ids whose passed object is an EmailContact are removed; ids of other
					// contact kinds stay even when present.
					if (c as EmailContact != null)
					{
						_contacts.Remove(c.UniqueId);
						fChanged = true;
					}
				}
			}
			return fChanged;
		}

		public bool Add(IContact c)
		{
			// An existing entry that is not a UserContact is replaced: it is announced as removed,
			// then dropped so the new contact is inserted below. An existing UserContact is kept
			// and the call returns false.
			if ((_contacts.Contains(c.UniqueId)) &&
				(!(_contacts[c.UniqueId] is UserContact)))
			{
				if (OnContactRemoved != null)
				{
					OnContactRemoved(_contacts[c.UniqueId] as IContact);
				}
				_contacts.Remove(c.UniqueId);
			}
			if (!_contacts.Contains(c.UniqueId))
			{
				_contacts.Add(c.UniqueId, c);
				if (OnContactAdded != null)
				{
					OnContactAdded(c);
				}
				return true;
			}
			return false;
		}

		public bool Add(string email, string displayName)
		{
			return Add(new EmailContact(email, displayName));
		}

		public bool Add(User u)
		{
			// Compares by reference through the object casts, so the owner is never added to their
			// own contacts.
			return (((object)u != (object)_owner) && Add(new UserContact(u)));
		}

		public bool Add(JalvetraMiniUser friend)
		{
			return Add(new JalvetraContact(friend));
		}

		public XmlElement ToXml(XmlDocument doc)
		{
			XmlElement elt = doc.CreateElement("contacts");
			foreach (IContact c in _contacts.Values)
			{
				c.ToXml(doc, elt);
			}
			return elt;
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get {return false;}
		}

		public int Count
		{
			get {return _contacts.Count;}
		}

		public void CopyTo(Array array, int index)
		{
			_contacts.Values.CopyTo(array, index);
		}

		#endregion

		#region IEnumerable Members

		public object SyncRoot
		{
			get {return null;}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _contacts.Values.GetEnumerator();
		}

		#endregion
	}
}
