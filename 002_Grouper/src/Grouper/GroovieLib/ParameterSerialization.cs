using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows;
using System.Drawing;
using Grouper.MediaLib;

namespace Grouper.GroovieLib {
	[Serializable()]
	public class KB3Param : IKBParam {
		[XmlAttribute()]
		public string description="";
		public GroovieStyle.KBEffectAspectType aspectType {
			get { return mAspectType; }
			set { mAspectType=value; }
		}
		/// <summary>
		/// A param that does not set an aspect type is usable for both landscape and portrait
		/// images.
		/// </summary>
		private GroovieStyle.KBEffectAspectType mAspectType=GroovieStyle.KBEffectAspectType.either;
		public string GetDescription() {
			return description;
		}
		public KB3Param() {
		}
		/// <summary>
		/// The defaults start at 0.2 and end at 0.6 on all three axes, giving a diagonal pan while
		/// zooming.
		/// </summary>
		public double xStart=0.2;
		public double yStart=0.2;
		public double zoomStart=0.2;

		public double xEnd=0.6;
		public double yEnd=0.6;
		public double zoomEnd=0.6;

	}

	[Serializable()]
	public class ClipStyleParams {
		public int MajorVersion=1;
		public int MinorVersion=1;

		public string Id="";

		public string kbEffectDescription;
		/// <summary>
		/// Rectangles are computed for the clip's current orientation and are cleared whenever it
		/// is rotated.
		/// </summary>
		public System.Drawing.Rectangle kbStartRect;
		public System.Drawing.Rectangle kbEndRect;
	}
}
