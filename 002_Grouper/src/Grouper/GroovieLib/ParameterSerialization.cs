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

		/// <summary>
		/// A zoom of z shows the canvas magnified 1+z times, so the rectangle is the canvas size
		/// divided by 1+z; x and y place it in the room left over, 0 flush left or top, 1 flush
		/// right or bottom.
		/// </summary>
		public void GetStartAndEndRectFor(System.Drawing.Size canvasSize, out System.Drawing.Rectangle startRect, out System.Drawing.Rectangle endRect) {
			startRect=RectFor(canvasSize, xStart, yStart, zoomStart);
			endRect=RectFor(canvasSize, xEnd, yEnd, zoomEnd);
		}

		private static Rectangle RectFor(Size canvasSize, double x, double y, double zoom) {
			int width=(int)(canvasSize.Width/(1.0+zoom));
			int height=(int)(canvasSize.Height/(1.0+zoom));
			return new Rectangle((int)(x*(canvasSize.Width-width)), (int)(y*(canvasSize.Height-height)), width, height);
		}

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
