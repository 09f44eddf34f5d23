/*
 * Tests the program's embedded resource manager: finding bitmaps, icons, zone XML documents and
 * the image list by name, and the overrides that swap an image or download one from a site. The
 * override tests make an OverrideProbe in a fresh application domain, load the override XML into
 * it, and read back the size of the bitmap it returns. In the download test a local HTTP listener
 * on a free loopback port serves one image, and the test checks where that image is cached.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Xunit;
using ResourceManager = global::Resources.Manager;

namespace Grouper.Tests.Resources
{
	public class ManagerTests
	{
		// The documents the program reads through Zone.ReadZones (GScroll, GenericPanel, GCheckBox,
		// GMain, SliderControl, MainUser, GTabbedBrowser).
		static readonly string[] ZoneDocuments = {
			"ScrollBarHorizontal.xml", "ScrollBarVertical.xml", "ShareNavBarBckgrnd.xml", "checkbox.xml",
			"vsplit.xml", "hsplit.xml", "slider.xml", "sliderball.xml",
			"MainWindowUserSearchArea.xml", "ShareWindowTabs.xml" };

		[Fact]
		public void GetBitmapServesUsedNamesAndNullForUnknown()
		{
			using (Bitmap b = ResourceManager.GetBitmap("EbtnLocal32.png"))
			{
				Assert.Equal(new Size(32, 32), b.Size);
			}
			// A lower-case spelling of a listed name (GetAllImages lists EbtnLocal16.png) still
			// finds the image, so this lookup does not depend on case.
			Assert.NotNull(ResourceManager.GetBitmap("ebtnlocal16.png"));
			Assert.Null(ResourceManager.GetBitmap("NoSuchImage.png"));
			Assert.Null(ResourceManager.GetBitmap(""));
		}

		[Fact]
		public void GetIconServesTheProgramIcons()
		{
			foreach (string name in new string[] { "FrameMainWindow.ico", "GIM.ico", "AppGroovie.ico" })
			{
				// Each icon is expected to be 16 pixels wide.
				Assert.Equal(16, ResourceManager.GetIcon(name).Width);
			}
			Assert.Null(ResourceManager.GetIcon("NoSuchIcon.ico"));
		}

		[Fact]
		public void OverrideReplacesOneImageByAnother()
		{
			// OverridesInitialize works once a process, so it runs in a domain of its own.
			AppDomain domain = AppDomain.CreateDomain("overrides", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				OverrideProbe probe = (OverrideProbe)domain.CreateInstanceAndUnwrap(
					typeof(OverrideProbe).Assembly.FullName, typeof(OverrideProbe).FullName);
				// With no overrides, Splash.png keeps its embedded 18x18 size. The next call in
				// the same domain maps it to EbtnRemote32.png, so it comes back 32x32.
				Assert.Equal(new Size(18, 18), probe.SizeOf("Splash.png", null, null));
				Assert.Equal(new Size(32, 32), probe.SizeOf("Splash.png",
					"<Overrides><OverrideImage><OldImage>Splash.png</OldImage><NewImage>EbtnRemote32.png</NewImage></OverrideImage></Overrides>", null));
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void DownloadedImageReplacesTheEmbeddedOne()
		{
			// The brand site serves a 32x32 image under the name of an 18x18 one.
			TcpListener port = new TcpListener(IPAddress.Loopback, 0);
			port.Start();
			string site = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
			port.Stop();
			byte[] png;
			using (MemoryStream ms = new MemoryStream())
			{
				ResourceManager.GetAssemblyStream("EbtnRemote32.png").CopyTo(ms);
				png = ms.ToArray();
			}
			string dataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(site);
			listener.Start();
			// The callback answers exactly one request. It expects the site URL followed by brand/
			// and the image path, and sends the 32x32 bytes with a Last-Modified of now.
			listener.BeginGetContext(delegate(IAsyncResult ar)
			{
				HttpListenerContext context = listener.EndGetContext(ar);
				Assert.Equal("/brand/img/WelcomeIMG.png", context.Request.Url.AbsolutePath);
				context.Response.Headers["Last-Modified"] = DateTime.UtcNow.ToString("R");
				context.Response.ContentLength64 = png.Length;
				context.Response.OutputStream.Write(png, 0, png.Length);
				context.Response.Close();
			}, null);
			AppDomain domain = AppDomain.CreateDomain("downloads", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				OverrideProbe probe = (OverrideProbe)domain.CreateInstanceAndUnwrap(
					typeof(OverrideProbe).Assembly.FullName, typeof(OverrideProbe).FullName);
				// The ../Splash.png entry must leave Splash.png at its embedded 18x18, as the
				// check below expects.
				Assert.Equal(new Size(32, 32), probe.SizeOf("WelcomeIMG.png",
					"<Overrides><DownloadImage><Image>img/WelcomeIMG.png</Image></DownloadImage>"
					+ "<DownloadImage><Image>../Splash.png</Image></DownloadImage></Overrides>", dataPath, site));
				// The download is stored under the data path as cache/ followed by the image path.
				Assert.True(File.Exists(Path.Combine(dataPath, "cache/img/WelcomeIMG.png")));
				// asked for again, from the cached file
				Assert.Equal(new Size(32, 32), probe.SizeOf("WelcomeIMG.png", null, null));
				Assert.Equal(new Size(18, 18), probe.SizeOf("Splash.png", null, null));
			}
			finally
			{
				// The domain is unloaded first, then the listener is closed and the temporary data
				// folder deleted.
				AppDomain.Unload(domain);
				listener.Close();
				Directory.Delete(dataPath, true);
			}
		}

		[Fact]
		public void GetXmlDocumentReturnsEachZoneDocumentWithItsImage()
		{
			foreach (string name in ZoneDocuments)
			{
				// Each zone document has a ZoneData root whose ImageFile child names the sheet
				// image its zones are cut from.
				XmlDocument doc = ResourceManager.GetXmlDocument(name);
				Assert.Equal("ZoneData", doc.DocumentElement.Name);
				Bitmap sheet = ResourceManager.GetBitmap(doc.DocumentElement["ImageFile"].InnerText);
				XmlNodeList zones = doc.SelectNodes("/ZoneData/Zones/ZONE");
				Assert.NotEmpty(zones);
				foreach (XmlNode zone in zones)
				{
					// Zone text is comma-separated. The first field is skipped, and fields 1 to 4
					// are x, y, width and height. For example "a,0,0,16,16" gives
					// Rectangle(0,0,16,16), which must lie inside the sheet.
					string[] f = zone.InnerText.Split(',');
					Rectangle r = new Rectangle(int.Parse(f[1]), int.Parse(f[2]), int.Parse(f[3]), int.Parse(f[4]));
					Assert.True(new Rectangle(Point.Empty, sheet.Size).Contains(r), name + ": " + zone.InnerText);
				}
			}
			Assert.Null(ResourceManager.GetXmlDocument("NoSuchDocument.xml"));
		}

		[Fact]
		public void GetAllImagesListsTheImagesOnly()
		{
			// The list holds the .png names only. Zone documents such as checkbox.xml and icons
			// such as GIM.ico are left out.
			string[] names = (string[])ResourceManager.GetAllImages().ToArray(typeof(string));
			Assert.Contains("EbtnLocal16.png", names);
			Assert.Contains("checkbox.png", names);
			Assert.DoesNotContain("checkbox.xml", names);
			Assert.DoesNotContain("GIM.ico", names);
		}
	}

	/// <summary>
	/// Runs the Manager in another application domain for the override test.
	/// </summary>
	public class OverrideProbe : MarshalByRefObject
	{
		/// <summary>
		/// A null dataPath falls back to the temp folder. The site is used only when overrides are
		/// given.
		/// </summary>
		public Size SizeOf(string name, string overrides, string dataPath, string site = "http://127.0.0.1/")
		{
			// OverridesInitialize runs only when overrides are passed, so a call with null reads
			// bitmaps under whatever overrides this domain already set.
			if (overrides != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(overrides);
				ResourceManager.OverridesInitialize(doc, dataPath ?? Path.GetTempPath(), site);
			}
			using (Bitmap b = ResourceManager.GetBitmap(name))
			{
				return b.Size;
			}
		}
	}
}
