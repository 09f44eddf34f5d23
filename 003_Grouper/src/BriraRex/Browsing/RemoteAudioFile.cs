/*
 * Represents a remote audio item whose music fields are read as formatted strings from its
 * property collection. It serializes under the "audio" element name, the same name
 * RemoteFile.CreateFrom matches to build this type. It overrides the base download behaviour so
 * the item is never downloaded or activated.
 */
using System;
using System.Xml;
using Grouper.Network;
using Grouper.Sharing;


namespace BriraRex.Browsing
	{
	/// <summary>
	/// Represents an audio document that gets results back from a remote query or remote browse. 
	/// </summary>
    public class RemoteAudioFile : RemoteFile, IMusicItem
		{
		public const string Type = "audio";
		public RemoteAudioFile(RemoteFolder parent, XmlElement elt) : base(parent,elt) {}

        public RemoteAudioFile(RemoteFolder parent, XmlTextReader xtr) : base(parent, xtr) { }

		/// <summary>
		/// Each field goes through FormatProperty, so formatting follows the base property
		/// collection.
		/// </summary>
		public string Artist { get { return FormatProperty( ItemProperties.Artist ); } }
		public string Album { get { return FormatProperty( ItemProperties.Album ); } }
		public string Title { get { return FormatProperty( ItemProperties.Title ); } }
		public string Genre { get { return FormatProperty( ItemProperties.Genre ); } }
		public string Track { get { return FormatProperty( ItemProperties.Track ); } }
		public string BitRate { get { return FormatProperty( ItemProperties.BitRate ); } }
		public string Duration { get { return FormatProperty( ItemProperties.Duration ); } }
		public override string XmlName { get { return Type; } }
		/// <summary>
		/// Joins the owner id, group id and item id with slashes, and the owner and group are
		/// resolved through the parent folder.
		/// </summary>
		public string StreamingURL { get { return Owner.ID + "/" + Group.ID + "/" + ID.ID; } }
		/// <summary>
		/// Always false, so the base check of the user's download settings is bypassed.
		/// </summary>
		public override bool Downloadable { get { return false; } }
		public override bool Activate(string strLocalRoot, string strRelativePath, bool fActivateIfLocal, bool fOpenWhenDone) { return false; }
		}
	}
