using System;
using System.Xml;
using Grouper.Network;
using Grouper.Sharing;

namespace BriraRex.Browsing
	{
	/// <summary>
	/// The rest of RemoteFile: an item read from a listing, as an element or from a reader. Its
	/// id attribute is the item's LUID on the host of the folder it is listed in.
	/// </summary>
	public partial class RemoteFile
		{
		public RemoteFile(RemoteFolder parent, XmlElement elt) : this(parent, new ItemUID(parent.ID.HostID, ItemLUID.Parse(elt.GetAttribute("id"))))
			{
			ReadAttributes(elt);
			}

		public RemoteFile(RemoteFolder parent, XmlTextReader xtr) : this(parent, new ItemUID(parent.ID.HostID, ItemLUID.Parse(xtr.GetAttribute("id"))))
			{
			ReadAttributes(xtr);
			}
		}
	}
