using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace Grouper.MediaLib
{
	/// <summary>
	/// Geometry and profile helpers shared by the slide show and transcoding code, and the
	/// third-party DirectShow filters the MP4 and CPU-limited outputs use.
	/// </summary>
	public class MediaUtils
	{
		/// <summary>
		/// HRESULT CoCreateInstance gives for a class that is not registered.
		/// </summary>
		const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		/// <summary>
		/// Major type of a video stream in a Windows Media profile (WMMEDIATYPE_Video).
		/// </summary>
		const string kWMMediaTypeVideo = "{73646976-0000-0010-8000-00AA00389B71}";

		/// <summary>
		/// Output type handed to ICaptureGraphBuilder2.SetOutputFileName for the 3ivx MP4
		/// muxer. The muxer's class id is not known to this build, so it stays empty and the MP4
		/// output cannot be built where the 3ivx filters are missing.
		/// </summary>
		public static readonly Guid Mux3ivxGuid = Guid.Empty;

		/// <summary>
		/// The 3ivx MPEG-4 video encoder filter. Its class id is not known to this build, so
		/// creating it fails the way creating an unregistered COM class does.
		/// </summary>
		public class VideoEncoder3ivx
		{
			public VideoEncoder3ivx()
			{
				throw new COMException("The 3ivx video encoder filter is not registered.", REGDB_E_CLASSNOTREG);
			}
		}

		/// <summary>
		/// The 3ivx MPEG-4 audio encoder filter; see VideoEncoder3ivx.
		/// </summary>
		public class AudioEncoder3ivx
		{
			public AudioEncoder3ivx()
			{
				throw new COMException("The 3ivx audio encoder filter is not registered.", REGDB_E_CLASSNOTREG);
			}
		}

		/// <summary>
		/// The pass-through video filter that sleeps between frames to limit the CPU load of a
		/// render. Its class id is not known to this build: the DirectShow stand-in's filter
		/// (stubs/DirectShow) passes its input through.
		/// </summary>
		public class SleepytimeTrans : Interop.AXExtendLib.SleeperFilter
		{
		}

		/// <summary>
		/// Returns the rectangle an image of the given size takes when it is scaled to fit the
		/// frame with its aspect ratio kept and centered; the rest of the frame is the letterbox.
		/// </summary>
		public static Rectangle LetterboxInFrame(Size image, Size frame)
		{
			double frameAspect = ((double)frame.Width) / ((double)frame.Height);
			double imageAspect = ((double)image.Width) / ((double)image.Height);

			Size fitted = Size.Empty;
			if (imageAspect < frameAspect)
			{
				// the frame is wider than the image: fit to the frame's height
				fitted.Width = (int)(frame.Height * imageAspect);
				fitted.Height = frame.Height;
			}
			else
			{
				// fit to the frame's width
				fitted.Width = frame.Width;
				fitted.Height = (int)(frame.Width / imageAspect);
			}
			return new Rectangle((frame.Width - fitted.Width) / 2, (frame.Height - fitted.Height) / 2,
				fitted.Width, fitted.Height);
		}

		/// <summary>
		/// Rounds an odd width or height down to the even number below it, as video encoders
		/// need even dimensions.
		/// </summary>
		public static void MakeDimensionsEven(ref Size size)
		{
			size.Width -= size.Width % 2;
			size.Height -= size.Height % 2;
		}

		/// <summary>
		/// Returns the profile text (PRX XML) with every video stream's source and target
		/// rectangles and bitmap header set to the given size.
		/// </summary>
		public static string SetProfileVideoStreamSize(string profileText, Size size)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(profileText);
			string width = size.Width.ToString(CultureInfo.InvariantCulture);
			string height = size.Height.ToString(CultureInfo.InvariantCulture);
			foreach (XmlElement mediaType in doc.GetElementsByTagName("wmmediatype"))
			{
				string majorType = mediaType.GetAttribute("majortype");
				if (string.Compare(majorType, kWMMediaTypeVideo, true, CultureInfo.InvariantCulture) != 0)
				{
					continue;
				}
				foreach (string rectName in new string[] { "rcsource", "rctarget" })
				{
					foreach (XmlElement rect in mediaType.GetElementsByTagName(rectName))
					{
						rect.SetAttribute("left", "0");
						rect.SetAttribute("top", "0");
						rect.SetAttribute("right", width);
						rect.SetAttribute("bottom", height);
					}
				}
				foreach (XmlElement header in mediaType.GetElementsByTagName("bitmapinfoheader"))
				{
					header.SetAttribute("biwidth", width);
					header.SetAttribute("biheight", height);
				}
			}
			return doc.OuterXml;
		}
	}
}
