/*
 * Represents a remote streaming-audio item whose command, homepage and title come from its
 * property collection. The homepage and title fall back to fixed defaults when they are null or
 * empty. FormatProperty is overridden so that callers going through the generic property path also
 * see those defaults.
 */
using System;
using System.Xml;

using Grouper.Network;
using Grouper.Sharing;

namespace BriraRex.Browsing
{
	/// <summary>
	/// Represents a Live365.com Streaming Audio item
	/// </summary>
	public class RemoteLive365Stream : RemoteFile
	{
		public const string Type = "live365stream";
		public RemoteLive365Stream(RemoteFolder parent, XmlElement elt) : base(parent,elt) {}
        public RemoteLive365Stream(RemoteFolder parent, XmlTextReader xtr) : base(parent, xtr) {}
        /// <summary>
        /// The command is the formatted stream property with no default.
        /// </summary>
        public string Command	{get{return FormatProperty(ItemProperties.Live365Stream);}}
        public string Homepage
        {
            get
            {
                // Calls base.FormatProperty rather than FormatProperty, because the override maps
                // this property back to this getter and the call would recurse forever.
                if ((base.FormatProperty(ItemProperties.Live365Homepage) == null) || (base.FormatProperty(ItemProperties.Live365Homepage) == ""))
                    return "http://www.live365.com";
                return base.FormatProperty(ItemProperties.Live365Homepage);
            }
        }
        public string Live365Title
        {
            get
            {
                // Uses the base call for the same reason as Homepage, so a null or empty title
                // falls back to the fixed default.
                if ((base.FormatProperty(ItemProperties.Live365Title) == null) || (base.FormatProperty(ItemProperties.Live365Title) == ""))
                    return "Live_365_Broadcast";
                return base.FormatProperty(ItemProperties.Live365Title);
            }
        }
        /// <summary>
        /// Only the homepage and title go through their default-supplying getters, and every other
        /// property keeps the base formatting.
        /// </summary>
        public override string FormatProperty(ItemProperties prop)
        {
            switch (prop)
            {
                case ItemProperties.Live365Homepage: return Homepage;
                case ItemProperties.Live365Title: return Live365Title;
                default:    return base.FormatProperty(prop);
            }
        }
        public override string XmlName {get{return Type;}}
    }
}
