namespace Grouper.Sharing
{
	using System;
	using Grouper.Network.JalvetraAPI;
	using System.Xml ;
	using Grouper.WebServiceClientUtils ;

	public class JalvetraContact : IContact
	{
		private JalvetraMiniUser _friend;
		
		public JalvetraContact(JalvetraMiniUser friend )
		{
			_friend = friend;
		}

		public int JalvetraId
		{
			get { return _friend.uid; }
		}

		public string DisplayText
		{
			get { return _friend.firstname; }
		}

		public override String ToString()
		{
			return this.DisplayText;
		}

		public string UniqueId
		{
			get
			{
				// The prefix sets UniqueId apart from the bare uid in UserId. Example: uid 42
				// gives "Jalvetra42" and "42".
				return "Jalvetra" + _friend.uid.ToString() ;
			}
		}

		public string UserId
		{
			get	{ return _friend.uid.ToString() ; }
		}

		/// <summary>
		/// Writes nothing to the contacts element.
		/// </summary>
		public void ToXml(XmlDocument doc, XmlElement eltContacts)
		{
		}
	}
}
