/*
 * Wraps integer host and group identifiers in two small value types, so each kind of ID has its
 * own type while equality, hashing and text form all come from the underlying int. An ID counts as
 * valid only when it is nonzero, and each type exposes fixed Invalid and Master values. Both types
 * implement IXmlSerializable: WriteXml emits one element named after the type, and ReadXml expects
 * that element to sit inside an enclosing element, which it consumes as well.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Grouper.Network.UsersService
{
#pragma warning disable 1591
    [Serializable]
    public struct HostID : IXmlSerializable
    {
        /// <summary>
        /// Int32.Parse throws on null, non-numeric or out-of-range text: "42" gives 42, while "4.2"
        /// throws a FormatException.
        /// </summary>
        public HostID(string strValue)
        {
            _value = Int32.Parse(strValue);
        }
        public HostID(int iValue)
        { 
            _value = iValue;
        }
        public override string ToString()
        {
            return (Value.ToString());
        }
        public static bool operator == (HostID id1, HostID id2)
        {
            return (id1.Value == id2.Value);
        }
        public static bool operator != (HostID id1, HostID id2)
        {
            return (!(id1 == id2));
        }
        public override bool Equals(object obj)
        {
            if (!(obj is HostID))
                return false;
            return (Value == ((HostID)obj).Value);
        }
        public override int GetHashCode()
        {
            return (Value.GetHashCode());
        }

        /// <summary>
        /// Zero is the only invalid value, so Master (-1) passes this check.
        /// </summary>
        public bool IsValid {get {return (Value != 0);}}

        /// <summary>
        /// Left unassigned, so it holds the default struct value, which equals new HostID(0).
        /// </summary>
        public static readonly HostID Invalid;
        public static readonly HostID Master = new HostID(-1);

        public int Value { get { return (_value); } }

        /// <summary>
        /// Builds a schema whose target namespace and Id come from strType, declaring one simple
        /// type named strType that is restricted to xs:int.
        /// </summary>
        public static XmlSchema GetSchema(string strType)
        {
            XmlSchema schema = new XmlSchema();

            string strNamespace = "http://ids.example/" + strType;

            // Create a new XmlSchema.
            schema = new XmlSchema();
            // Set the targetNamespace property.
            schema.TargetNamespace = strNamespace;
            // Set the Id property.
            schema.Id = strType;

            // Create a simple type.
            XmlSchemaSimpleType enumType = new
            XmlSchemaSimpleType();
            enumType.Name = strType;

            // Create a type restriction for the enumeration.
            XmlSchemaSimpleTypeRestriction enumRestriction = new
            XmlSchemaSimpleTypeRestriction();
            // Restricting xs:int matches the plain decimal text that WriteXml emits.
            enumRestriction.BaseTypeName = new XmlQualifiedName("int", "http://www.w3.org/2001/XMLSchema");

            enumType.Content = enumRestriction;
            schema.Items.Add(enumType);

                // Set a validation event handler during the compilation of the schema.
                // If there are any validation errors or warnings they will recorded here.
                schema.Compile(new ValidationEventHandler(ValidationCallback));

            return (schema);
        }
        /// <summary>
        /// Any errors or warnings reported during Compile land here and are discarded, so GetSchema
        /// returns the schema either way.
        /// </summary>
        static void ValidationCallback(object sender, ValidationEventArgs args)
        {
        }
        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return (__schema);
        }

        /// <summary>
        /// Writes only this struct's own element, for example &lt;HostID&gt;7&lt;/HostID&gt;. The
        /// element around it comes from the caller.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(GetType().Name);
            writer.WriteString(_value.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The reader must start on the enclosing element. The calls peel the two start tags from
        /// the outside in, parse the text, then close the two end tags from the inside out. This
        /// leaves the reader just past the container, and reordering the calls would mismatch the
        /// nesting.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            //
            // Our structure should have delimitted itself at this point.
            //
            reader.ReadStartElement();
            reader.ReadStartElement(GetType().Name);

            //
            // Read the string and convert to an int
            //
            _value = Int32.Parse(reader.ReadString());

            //
            // Read past our own end tag
            //
            reader.ReadEndElement();

            //
            // Then read past the containing end tag
            //
            reader.ReadEndElement(); 
        }

        #endregion

        /// <summary>
        /// ReadXml assigns this field in place, and Value only returns it.
        /// </summary>
        public int _value;
        private static XmlSchema __schema;
    }

    /// <summary>
    /// Follows the same pattern as HostID, but both fixed IDs are assigned explicitly and Master is
    /// 1 instead of -1.
    /// </summary>
    [Serializable]
    public struct GroupID : IXmlSerializable
    {
        public GroupID(string strValue)
        { 
            _value = Int32.Parse(strValue);
        }
        public GroupID(int iValue)
        {
            _value = iValue;
        }
        public override string ToString()
        {
            return (Value.ToString());
        }
        public static bool operator == (GroupID id1, GroupID id2)
        {
            return (id1.Value == id2.Value);
        }
        public static bool operator != (GroupID id1, GroupID id2)
        {
            return (!(id1 == id2));
        }
        public override bool Equals(object obj)
        {
            if (!(obj is GroupID))
                return false;
            return (Value == ((GroupID)obj).Value);
        }
        public override int GetHashCode()
        {
            return (Value.GetHashCode());
        }

        public bool IsValid {get {return (Value != 0);}}

        /// <summary>
        /// Zero is the only value IsValid rejects, so Master (1) is valid.
        /// </summary>
        public static readonly GroupID Invalid = new GroupID(0);
        public static readonly GroupID Master = new GroupID(1);

        public int Value { get { return (_value); } }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return (__schema);
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(GetType().Name);
            writer.WriteString(_value.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// GetType().Name makes the inner element name GroupID; any other name causes
        /// ReadStartElement to throw. As with HostID, the outer element is consumed too.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            //
            // Our structure should have delimitted itself at this point.
            //
            reader.ReadStartElement();
            reader.ReadStartElement(GetType().Name);

            //
            // Read the string and convert to an int
            //
            _value = Int32.Parse(reader.ReadString());

            //
            // Read past our own end tag
            //
            reader.ReadEndElement();

            //
            // Then read past the containing end tag
            //
            reader.ReadEndElement(); 
        }

        #endregion

        /// <summary>
        /// This field is public, so callers can change an ID after it is created.
        /// </summary>
        public int _value;
        private static XmlSchema __schema;
    }
#pragma warning restore 1591

}
