/*
 * Wraps an int user identifier that compares and hashes by that int and treats zero, the default
 * and Invalid value, as invalid. It reads and writes itself as XML text holding the decimal value.
 */
using System;
using System.Xml.Serialization;

namespace Grouper.Network.UsersService
{
	[Serializable()]
	public struct UserID : IXmlSerializable
	{
		public static readonly UserID Invalid = new UserID();
		public int _value;

		/// <summary>
		/// Int32.Parse throws on null, empty or non-numeric text.
		/// </summary>
		public UserID(string strValue) { _value = Int32.Parse(strValue); }
		public UserID(int iValue)	{ _value = iValue; }

		public override string ToString()
		{
			return this.Value.ToString();
		}
		#region equality methods
		public static bool operator ==(UserID id1, UserID id2)   
		{
			return (id1.Value == id2.Value);
		}
		public static bool operator !=(UserID id1, UserID id2)
		{
			return (!(id1 == id2));
		}
		public override bool Equals(object obj)
		{
			if (!(obj is UserID))
				return false;
			return (this.Value == ((UserID)obj).Value);
		}
		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}
		#endregion
		
		/// <summary>
		/// Negative values count as valid; only zero is rejected.
		/// </summary>
		public bool IsValid { get { return (this.Value != 0); } }
		public int Value { get { return _value; } }

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			// __schema is never assigned here, so this returns null.
			return __schema;
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			// The element name is the runtime type name, so value 42 writes <UserID>42</UserID>.
			writer.WriteStartElement(this.GetType().Name);
			writer.WriteString(_value.ToString());
			writer.WriteEndElement();
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			// Consumes the surrounding element first, then the UserID element, and closes both
			// after parsing.
			reader.ReadStartElement();
			reader.ReadStartElement(this.GetType().Name);
			_value = Int32.Parse(reader.ReadString());
			reader.ReadEndElement();
			reader.ReadEndElement();
		}

		static System.Xml.Schema.XmlSchema __schema;
		#endregion
	}
}
