// Stand-in for the users web service: the id types of the wire contract. Each id travels as its
// parameter element holding one inner element named after the type (<idUser><UserID>5</UserID></idUser>),
// read and written the way the program's proxy types do it.
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace UsersServiceStub.Contract
{
	public struct UserID : IXmlSerializable
	{
		public int _value;

		public UserID(int iValue) { _value = iValue; }

		public int Value { get { return _value; } }

		public XmlSchema GetSchema() { return null; }

		public void WriteXml(XmlWriter writer) { IdXml.Write(writer, "UserID", _value); }

		public void ReadXml(XmlReader reader) { _value = IdXml.Read(reader, "UserID"); }
	}

	public struct HostID : IXmlSerializable
	{
		public int _value;

		public HostID(int iValue) { _value = iValue; }

		public int Value { get { return _value; } }

		public XmlSchema GetSchema() { return null; }

		public void WriteXml(XmlWriter writer) { IdXml.Write(writer, "HostID", _value); }

		public void ReadXml(XmlReader reader) { _value = IdXml.Read(reader, "HostID"); }
	}

	public struct GroupID : IXmlSerializable
	{
		public int _value;

		public GroupID(int iValue) { _value = iValue; }

		public int Value { get { return _value; } }

		public XmlSchema GetSchema() { return null; }

		public void WriteXml(XmlWriter writer) { IdXml.Write(writer, "GroupID", _value); }

		public void ReadXml(XmlReader reader) { _value = IdXml.Read(reader, "GroupID"); }
	}

	static class IdXml
	{
		public static void Write(XmlWriter writer, string strName, int value)
		{
			writer.WriteStartElement(strName);
			writer.WriteString(value.ToString());
			writer.WriteEndElement();
		}

		// Consumes the outer (parameter or field) element and the inner element named after the type.
		public static int Read(XmlReader reader, string strName)
		{
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return 0;
			}
			reader.ReadStartElement();
			reader.MoveToContent();
			reader.ReadStartElement(strName);
			int value = Int32.Parse(reader.ReadString());
			reader.ReadEndElement();
			reader.MoveToContent();
			reader.ReadEndElement();
			return value;
		}
	}
}
