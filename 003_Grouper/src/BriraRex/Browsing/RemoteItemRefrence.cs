/*
 * Defines remote items that point at another item through owner, group and target-ID properties.
 * The folder variant differs only in its XML element name. Both constructors give the order
 * property a default of 0.
 */
using System;
using System.Xml;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace BriraRex.Browsing
{
	/// <summary>
	/// Represents an item reference that gets results back from a remote query. 
	/// </summary>
	public class RemoteItemReference : RemoteFile
	{
		public const string Type = "item-reference";

		public RemoteItemReference(RemoteFolder parent, XmlElement elt) : base(parent,elt)
		{
			// Gives Order an int to unbox even when the XML supplies none.
			InternalEnsureProperty( ItemProperties.ReferenceOrder, 0 );
		}

        public RemoteItemReference(RemoteFolder parent, XmlTextReader xtr) : base(parent, xtr)
        {
            InternalEnsureProperty( ItemProperties.ReferenceOrder, 0 );
        }

        public override string XmlName { get { return Type; } }

		/// <summary>
		/// The owner and group properties are unboxed as int and wrapped in their ID types, so they
		/// must be present and hold ints.
		/// </summary>
		public UserID OwnerID { get { return new UserID((int)GetProperty( ItemProperties.ReferenceTargetOwnerID )); } }
		public GroupID GroupID { get { return new GroupID((int)GetProperty( ItemProperties.ReferenceTargetGroupID )); } }
		/// <summary>
		/// The target property must already hold an ItemLUID for this cast to succeed.
		/// </summary>
		public ItemLUID TargetID { get { return (ItemLUID)GetProperty( ItemProperties.ReferenceTargetID ); } }
		public int Order { get { return (int)GetProperty( ItemProperties.ReferenceOrder ); } }
	}

	/// <summary>
	/// Represents a folder reference that gets results back from a remote query. 
	/// </summary>
	public class RemoteFolderReference : RemoteItemReference
	{
		public const string Type = "folder-reference";

		public RemoteFolderReference(RemoteFolder parent, XmlElement elt) : base(parent,elt) { }

        public RemoteFolderReference(RemoteFolder parent, XmlTextReader xtr) : base(parent, xtr) { }

        /// <summary>
        /// Only the element name differs, so CreateFrom dispatches both types from the same
        /// property layout.
        /// </summary>
        public override string XmlName { get { return Type; } }
	}
}
