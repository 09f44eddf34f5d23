using System;
using System.Collections;
using System.Drawing;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using Grouper.MediaLib;

namespace Grouper.GroovieLib {
	[Serializable()]
	public class GroovieStyle {
		public int MajorVersion=1;
		public int MinorVersion=1;

		[XmlAttributeAttribute()]
		public string Id="";
		public string HumanName="";

		// List of all the transition styles we use...
		[XmlArray("TransitionGuids")]
		[XmlArrayItem("TransitionGuid", typeof(Guid))]
		public ArrayList TransitionGuids=new ArrayList();

		/// <summary>
		/// Durations are serialized as double values.
		/// </summary>
		public double TransitionDuration=1.0f;

		public double StillDuration=4.0f;
		public bool KBAlternateZoomInOut=false;
		public enum PortraitTreatment {
			Letterboxed=0,
			CropAndZoom=1
		}
		public PortraitTreatment PortraitImageTreatment=PortraitTreatment.CropAndZoom;

		/// <summary>
		/// either is 2, so any value that is neither 0 nor 1 is treated as either when effects are
		/// classified.
		/// </summary>
		public enum KBEffectAspectType {
			horizontal=0,
			vertical=1,
			either=0x2
		}

		[XmlArray("StillEffects")]
		[XmlArrayItem("KB3Param", typeof(Grouper.GroovieLib.KB3Param))]
		public ArrayList StillEffects=new ArrayList();

		private ArrayList mStillEffectsHorizontalAndEither=new ArrayList();
		private ArrayList mStillEffectsVerticalAndEither=new ArrayList();

		/// <summary>
		/// This only appends, so calling it twice on the same style puts every effect in the lists
		/// twice.
		/// </summary>
		private void ClassifyKBEffects() {
			foreach(IKBParam param in StillEffects) {
				switch(param.aspectType) {
				case KBEffectAspectType.horizontal:
					mStillEffectsHorizontalAndEither.Add(param);
					break;
				case KBEffectAspectType.vertical:
					mStillEffectsVerticalAndEither.Add(param);
					break;
				default:
					mStillEffectsHorizontalAndEither.Add(param);
					mStillEffectsVerticalAndEither.Add(param);
					break;
				}
			}
		}

		/// <summary>
		/// The effect is added before classifying, so it lands in the aspect lists.
		/// </summary>
		public GroovieStyle(IKBParam p) {
			StillEffects.Add(p);
			ClassifyKBEffects();
		}

		/// <summary>
		/// XmlSerializer fills StillEffects only after this constructor runs, so the loaders call
		/// ClassifyKBEffects again themselves.
		/// </summary>
		public GroovieStyle() {
			ClassifyKBEffects();
		}


		// Most convenient way to write out a style class is as XML
		public void SaveToGxl(string path) {
			XmlSerializer ser=new XmlSerializer(typeof(GroovieStyle));
			// Create truncates, so if a shorter style is saved over a longer file, no
			// old XML is left trailing after it.
			FileStream fs=File.Create(path);
			ser.Serialize(fs, this);
			fs.Close();
		}

		private Rectangle ScaleRectBy(Rectangle rect, double xMultiplier, double yMultiplier) {
			Rectangle newRect=System.Drawing.Rectangle.Empty;
			newRect.X=(int)(rect.X*xMultiplier);
			newRect.Y=(int)(rect.Y*yMultiplier);
			newRect.Width=(int)(rect.Width*xMultiplier);
			newRect.Height=(int)(rect.Height*yMultiplier);
			return newRect;
		}


		private Rectangle LetterboxCenteredInFrame(Size image, Size frame) {
			return LetterboxInFrame(image, frame, 0.5, 0.5);
		}

		// takes an image of a certain w/h and returns the rectangle for that image,
		// when letterboxed in a frame of w/h.
		private Rectangle LetterboxInFrame(Size image, Size frame, double weightH, double weightV) {
			Rectangle ret=Rectangle.Empty;

			// A zero height gives infinity or NaN and produces an unusable rectangle.
			double adFrame=((double)frame.Width)/((double)frame.Height);
			double adImg=((double)image.Width)/((double)image.Height);

			Size imgPt=Size.Empty;
			// Example: a 400x300 image in a 1600x900 frame is narrower, so it fits to height as
			// 1200x900 at X=200.
			if(adImg<adFrame) {
				// destination aspect ratio is wider, fit image to height
				imgPt.Width=(int)(frame.Height*adImg);
				imgPt.Height=frame.Height;
			} else {
				// fit image to width
				imgPt.Width=frame.Width;
				imgPt.Height=(int)(frame.Width/adImg);
			}
			// A weight of 0 puts the image flush left or top, 1 flush right or bottom, and 0.5
			// centers it.
			ret.X=(int)(weightH*(frame.Width-imgPt.Width)); // flushleft=0. flushright=1;
			ret.Y=(int)(weightV*(frame.Height-imgPt.Height));
			ret.Width=imgPt.Width;
			ret.Height=imgPt.Height;
			return ret;
		}

		public static GroovieStyle CreateFromStream(Stream stream) {
			XmlSerializer deser=new XmlSerializer(typeof(GroovieStyle));
			using(StreamReader fs=new StreamReader(stream)) {
				GroovieStyle gs=(GroovieStyle)deser.Deserialize(fs);
				// Classification has to run after deserialization, because the constructor saw an
				// empty list.
				gs.ClassifyKBEffects();
				return gs;
			}
		}

		public static GroovieStyle CreateFromFile(string filename) {
			XmlSerializer deser=new XmlSerializer(typeof(GroovieStyle));
			using(StreamReader fs=File.OpenText(filename)) {
				GroovieStyle gs=(GroovieStyle)deser.Deserialize(fs);
				gs.ClassifyKBEffects();
				return gs;
			}
		}

		/// <summary>
		/// With KBAlternateZoomInOut the clips take turns zooming in and out, starting with in.
		/// </summary>
		private bool mNextZoomIn=true;

		/// <summary>
		/// Picks one of the style's pan-and-zoom effects for an image of imageSize and returns its
		/// start and end rectangles in the image squished to canvasSize. The effect moves over the
		/// largest centered part of the image with the canvas's aspect ratio, so the image is not
		/// distorted once the squished rectangle is stretched back over the canvas.
		/// </summary>
		public ClipStyleParams MakeValuesFor(Size canvasSize, Size imageSize, Random random) {
			ArrayList effects=imageSize.Width>=imageSize.Height ? mStillEffectsHorizontalAndEither : mStillEffectsVerticalAndEither;
			ClipStyleParams csp=new ClipStyleParams();
			csp.Id=Id;
			if(effects.Count==0) {
				csp.kbStartRect=new Rectangle(Point.Empty, canvasSize);
				csp.kbEndRect=csp.kbStartRect;
				return csp;
			}
			IKBParam param=(IKBParam)effects[random.Next(effects.Count)];
			csp.kbEffectDescription=param.GetDescription();

			Rectangle crop=LetterboxCenteredInFrame(canvasSize, imageSize);
			Rectangle start, end;
			param.GetStartAndEndRectFor(crop.Size, out start, out end);
			start.Offset(crop.Location);
			end.Offset(crop.Location);
			if(KBAlternateZoomInOut) {
				bool zoomsIn=start.Width>end.Width;
				if(zoomsIn!=mNextZoomIn) {
					Rectangle t=start;
					start=end;
					end=t;
				}
				mNextZoomIn=!mNextZoomIn;
			}
			double xMultiplier=((double)canvasSize.Width)/((double)imageSize.Width);
			double yMultiplier=((double)canvasSize.Height)/((double)imageSize.Height);
			csp.kbStartRect=ScaleRectBy(start, xMultiplier, yMultiplier);
			csp.kbEndRect=ScaleRectBy(end, xMultiplier, yMultiplier);
			return csp;
		}

		private static double ComputeBias(int val, int rangeLow, int rangeHigh) {
			double f=0.5; // middle
			if(rangeHigh!=rangeLow)
				f=((double)val)/((double)(rangeHigh-rangeLow));
			return f;
		}

	} // class GroovieStyle
}
