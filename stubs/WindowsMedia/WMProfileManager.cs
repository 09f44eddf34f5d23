// Stand-in for the Windows Media Format runtime's profile manager (WMVCore.dll,
// stubs/WindowsMedia): reads a profile's XML (.prx) into its version and streams (a video stream
// with its picture size and time a frame).
using System;
using System.Globalization;
using System.Xml;

namespace Interop.WMFSDK
{
	public class WMProfileManager : IWMProfileManager
	{
		/// <summary>
		/// Each streamconfig element is a stream: its majortype, its inputname as its connection
		/// name, and a video stream's videoinfoheader its avgtimeperframe and its bitmapinfoheader
		/// its biwidth and biheight.
		/// </summary>
		public IWMProfile LoadProfileByData(string pwszProfile)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pwszProfile);
			WMProfile profile = new WMProfile(uint.Parse(doc.DocumentElement.GetAttribute("version"), CultureInfo.InvariantCulture));
			foreach (XmlElement stream in doc.GetElementsByTagName("streamconfig"))
			{
				WMStreamConfig config = new WMStreamConfig(new Guid(stream.GetAttribute("majortype")), stream.GetAttribute("inputname"));
				foreach (XmlElement video in stream.GetElementsByTagName("videoinfoheader"))
				{
					XmlElement bitmap = (XmlElement)video.GetElementsByTagName("bitmapinfoheader")[0];
					config.Width = int.Parse(bitmap.GetAttribute("biwidth"), CultureInfo.InvariantCulture);
					config.Height = int.Parse(bitmap.GetAttribute("biheight"), CultureInfo.InvariantCulture);
					config.TimePerFrame = long.Parse(video.GetAttribute("avgtimeperframe"), CultureInfo.InvariantCulture);
				}
				profile.Streams.Add(config);
			}
			return profile;
		}

		public IWMProfile CreateEmptyProfile(WMT_VERSION dwVersion) { throw new NotImplementedException(); }
		public IWMProfile LoadProfileByID(ref Guid guidProfile) { throw new NotImplementedException(); }
		public uint GetSystemProfileCount() { throw new NotImplementedException(); }
		public IWMProfile LoadSystemProfile(uint dwProfileIndex) { throw new NotImplementedException(); }
	}
}
