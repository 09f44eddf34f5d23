// Stand-in for the Windows Media Format runtime's profile manager (WMVCore.dll,
// stubs/WindowsMedia): reads a profile's XML (.prx) into its version and streams.
using System;
using System.Globalization;
using System.Xml;

namespace Interop.WMFSDK
{
	public class WMProfileManager : IWMProfileManager
	{
		/// <summary>
		/// Each streamconfig element is a stream: its majortype, and its inputname as its
		/// connection name.
		/// </summary>
		public IWMProfile LoadProfileByData(string pwszProfile)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pwszProfile);
			WMProfile profile = new WMProfile(uint.Parse(doc.DocumentElement.GetAttribute("version"), CultureInfo.InvariantCulture));
			foreach (XmlElement stream in doc.GetElementsByTagName("streamconfig"))
			{
				profile.Streams.Add(new WMStreamConfig(new Guid(stream.GetAttribute("majortype")), stream.GetAttribute("inputname")));
			}
			return profile;
		}

		public IWMProfile CreateEmptyProfile(WMT_VERSION dwVersion) { throw new NotImplementedException(); }
		public IWMProfile LoadProfileByID(ref Guid guidProfile) { throw new NotImplementedException(); }
		public uint GetSystemProfileCount() { throw new NotImplementedException(); }
		public IWMProfile LoadSystemProfile(uint dwProfileIndex) { throw new NotImplementedException(); }
	}
}
