using System.Xml;

namespace Grouper.Sharing
{
	/// <summary>
	/// Summary description for IContact.
	/// </summary>
	public interface IContact
	{
    string DisplayText { get; }
    /// <summary>
    /// Redeclared with new so that implementers have to provide ToString explicitly.
    /// </summary>
    new string ToString();
    string UniqueId { get; }

    // The Id of the user 
    string UserId { get; }

    /// <summary>
    /// Appends to the given contacts element instead of returning a new element.
    /// </summary>
    void ToXml( XmlDocument doc, XmlElement eltContacts );
	}
}
