/*
 * Covers MediaUtils' frame arithmetic and profile editing: letterboxing an image into a frame,
 * rounding sizes down to even, and rewriting the video stream size in a profile XML string while
 * the audio stream and other attributes stay as they were.
 */
using System.Drawing;
using System.Xml;
using Grouper.MediaLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class MediaUtilsTests
	{
		[Fact]
		public void PortraitImageIsCenteredInALandscapeFrame()
		{
			// 300x450 into 640x240 is height-bound: width 300*240/450=160, centred at
			// (640-160)/2=240. 800x300 into 320x240 is width-bound: height 300*320/800=120, top
			// (240-120)/2=60.
			Assert.Equal(new Rectangle(240, 0, 160, 240), MediaUtils.LetterboxInFrame(new Size(300, 450), new Size(640, 240)));
			Assert.Equal(new Rectangle(0, 60, 320, 120), MediaUtils.LetterboxInFrame(new Size(800, 300), new Size(320, 240)));
		}

		[Fact]
		public void OddDimensionsRoundDownToEven()
		{
			Size size = new Size(321, 240);
			// 321 drops to 320; the even 240 is kept.
			MediaUtils.MakeDimensionsEven(ref size);
			Assert.Equal(new Size(320, 240), size);
		}

		[Fact]
		public void ProfileSizeChangesOnlyTheVideoStream()
		{
			string profile =
				"<profile version=\"589824\" name=\"test\">" +
				"<streamconfig majortype=\"{73647561-0000-0010-8000-00AA00389B71}\" streamnumber=\"1\">" +
				"<wmmediatype subtype=\"{00000161-0000-0010-8000-00AA00389B71}\" majortype=\"{73647561-0000-0010-8000-00AA00389B71}\"/>" +
				"</streamconfig>" +
				"<streamconfig majortype=\"{73646976-0000-0010-8000-00AA00389B71}\" streamnumber=\"2\">" +
				"<wmmediatype subtype=\"{33564D57-0000-0010-8000-00AA00389B71}\" majortype=\"{73646976-0000-0010-8000-00aa00389b71}\">" +
				"<videoinfoheader dwbitrate=\"250000\"><rcsource left=\"0\" top=\"0\" right=\"320\" bottom=\"240\"/>" +
				"<rctarget left=\"0\" top=\"0\" right=\"320\" bottom=\"240\"/>" +
				"<bitmapinfoheader biwidth=\"320\" biheight=\"240\" bibitcount=\"24\"/></videoinfoheader>" +
				"</wmmediatype></streamconfig></profile>";

			XmlDocument result = new XmlDocument();
			// Only the video stream's bitmap header and target rectangle take the new 400x300. Bit
			// count, bitrate and the two stream configs stay.
			result.LoadXml(MediaUtils.SetProfileVideoStreamSize(profile, new Size(400, 300)));

			XmlElement header = (XmlElement)result.SelectSingleNode("//bitmapinfoheader");
			Assert.Equal("400", header.GetAttribute("biwidth"));
			Assert.Equal("300", header.GetAttribute("biheight"));
			Assert.Equal("24", header.GetAttribute("bibitcount"));
			XmlElement target = (XmlElement)result.SelectSingleNode("//rctarget");
			Assert.Equal("400", target.GetAttribute("right"));
			Assert.Equal("300", target.GetAttribute("bottom"));
			Assert.Equal("250000", ((XmlElement)result.SelectSingleNode("//videoinfoheader")).GetAttribute("dwbitrate"));
			Assert.Equal(2, result.SelectNodes("//streamconfig").Count);
		}
	}
}
