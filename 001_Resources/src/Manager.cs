/*
 * Loads images, icons and XML documents from resources embedded in this assembly, with optional
 * replacements set up once from an overrides document. OverridesInitialize fills two static
 * tables: downloaded images keyed by bare file name, and old-to-new image names. GetBitmap first
 * renames through the override table, then GetStream prefers a download and falls back to the
 * embedded resource. GetBitmap and GetXmlDocument lock on the Manager type, but
 * OverridesInitialize does not.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Collections;
using System.Xml;
using Microsoft.Win32;
using Grouper.Network;

namespace Resources {

	public class Manager {

		/// <summary>
		/// Initialize this assembly with configuration &amp; network data.
		/// </summary>
		public static void OverridesInitialize(XmlDocument xmlDoc, string strDataPath, string strPublicSiteURL) {
			// The flag is set before parsing, so a later call does nothing even if this one had a
			// null or broken document.
			if (!_initialized) {
				
				_initialized = true;

				if (xmlDoc != null) {
					
					// The trailing separator lets an image's relative path be appended directly.
					string cacheFolder = Path.Combine(strDataPath, "cache") + Path.DirectorySeparatorChar;
					string resourceFolder = @"brand/";

					// Any exception, such as a node missing its Image child, stops parsing
					// silently and keeps the entries added so far.
					try {
						//
						// Download list
						//
						XmlNodeList downloadNodes = xmlDoc.SelectNodes("/Overrides/DownloadImage");
						foreach (XmlNode node in downloadNodes) {
							string image = node["Image"].InnerText;
							string localFile = cacheFolder + image.Replace('/', Path.DirectorySeparatorChar);
							// Skips entries such as "../x.png" that would resolve outside the
							// cache folder.
							if (!IsInsideFolder(cacheFolder, localFile)) {
								continue;
							}
							CachedWebFileAsyncResult asyncResult = new CachedWebFileAsyncResult(strPublicSiteURL + resourceFolder + image,
								localFile, new TimeSpan(7, 0, 0, 0), null, null);
						
							// Keyed by file name only, so "a/logo.png" and "b/logo.png" collide
							// and the later one wins; GetDownloadStream looks up the same bare
							// name.
							downloadList[ Path.GetFileName(image) ] = asyncResult;
						}

						//
						// Override list
						//
						XmlNodeList overrideNodes = xmlDoc.SelectNodes("/Overrides/OverrideImage");
						foreach (XmlNode node in overrideNodes) {
							string oldImage = node["OldImage"].InnerText;
							string newImage = node["NewImage"].InnerText;

							overrideList[ oldImage ] = newImage;
						}
					}
					catch(Exception) {
					}
				}
			}
		}
	

		private static bool IsInsideFolder(string folder, string path) {
			try {
				string fullFolder = Path.GetFullPath(folder);
				// Without the trailing separator, a sibling such as "cache2" would pass the prefix
				// test for "cache".
				if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString())) {
					fullFolder += Path.DirectorySeparatorChar;
				}
				return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception) {
				// A path that cannot be resolved is treated as outside.
				return false;
			}
		}

		public static bool HasStream(string strName) {
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			// Unlike GetAssemblyStream, there is no case-insensitive retry, so this can return
			// false for a name that GetAssemblyStream still finds.
			string resourceName = "Resources.Resources."+strName;
			using(Stream stream = thisAssembly.GetManifestResourceStream(resourceName)) {
				return (stream != null);
			}
		}

		private static Stream GetDownloadStream(string strName) {
			CachedWebFileAsyncResult asyncResult = downloadList[ strName ] as CachedWebFileAsyncResult;
			if (asyncResult == null) {
				return null;
			}

			try {
				// A failure in the download is swallowed and returns null, so GetStream falls back
				// to the embedded resource.
				return asyncResult.Stream;
			}
			catch (Exception) {
			}
			return null;
		}

		public static Stream GetAssemblyStream(string strName) {
			// Normal route
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			string resourceName = "Resources.Resources."+strName;
			Stream stream = thisAssembly.GetManifestResourceStream(resourceName);
			if (stream != null) {
				return stream;
			}

			// The last resort
			string lowerName = resourceName.ToLower();
			// Case-insensitive scan: "logo.PNG" matches "Resources.Resources.logo.png", and the
			// first match wins.
			foreach(string availableName in thisAssembly.GetManifestResourceNames()) {
				if (availableName.ToLower() == lowerName) {
					return thisAssembly.GetManifestResourceStream(availableName);
				}
			}
			return null;
		}

		private static Stream GetStream(string strName) {
			Stream stream = GetDownloadStream(strName);
			if (stream != null) {
				return stream;
			}

			return GetAssemblyStream(strName);
		}

		private static Bitmap GetInternalBitmap(string strName) {
			// Create the image.
			try {
				// GDI+ reads the stream for the bitmap's lifetime, so the bitmap gets a copy in
				// memory, and a download's cached file is not held open.
				using(Stream stream = GetStream(strName)) {
					// If neither source has the name, stream is null, and the exception from
					// CopyTo makes this method return null.
					MemoryStream memory = new MemoryStream();
					stream.CopyTo(memory);
					return new Bitmap(memory);
				}
			}
			catch(Exception) {
				return null;
			}
		}

		public static XmlDocument GetXmlDocument(string strName) {
			lock (typeof(Manager)) {
				if (strName == null || strName == "") {
					return null;
				}

				try {
					XmlDocument doc = new XmlDocument();
					// A null resolver keeps Load from fetching external DTDs or entities.
					doc.XmlResolver = null;
					// A missing resource passes null to Load, which throws, and the catch returns
					// null.
					doc.Load(GetAssemblyStream(strName));
					return doc;
				} catch {
					return null;
				}
			}
		}

		public static Bitmap GetBitmap(string strName) {
			lock (typeof(Manager)) {
				if (strName == null || strName == "") {
					return null;
				}

				// 
				// Check for overrides
				//
				string originalName = strName;
				// The original name is what gets marked as used, even when another image is
				// loaded.
				if (overrideList[ originalName ] != null) {
					strName = overrideList[ strName ] as string;
				}

				// 
				// Create the image.
				//
				Bitmap bitmap = GetInternalBitmap(strName);

				//
				// Mark it as used
				//
				MarkBitmapAsUsed(originalName);

				//
				// finish up
				//
				return bitmap;
			}
		}

		public static ArrayList GetAllImages() {
			ArrayList names = new ArrayList();
			
			try {
				Assembly assembly = Assembly.GetExecutingAssembly();
				foreach(string s in assembly.GetManifestResourceNames()) {
					string ss = s;
					string start_string = "Resources.Resources.";

					// Names without the prefix are kept whole.
					if(ss.StartsWith(start_string)) {
						ss = ss.Substring(start_string.Length);
					}
				
					string t2 = ss.ToLower();
					// Only these four extensions count, in any letter case.
					if(	t2.EndsWith(".png") || t2.EndsWith(".jpg") || t2.EndsWith(".gif") || t2.EndsWith(".bmp")) {
						names.Add(ss);
					}
				}
			}
			catch {
			}
			return names;
		}

		public static Icon GetIcon(string strName) {
			if (strName == null) {
				return null;
			}

			Stream stream = GetAssemblyStream(strName);
			if (stream == null) {
				return null;
			}
			// Unlike GetBitmap, an invalid icon stream throws to the caller.
			using(stream) {
				return new Icon(stream);
			}
		}

		public static void MarkBitmapAsUsed(string s) {
		}

		public static void WriteUnused() {
		}

    
		/// <summary>
		/// Maps an old image name to its replacement name; both are strings.
		/// </summary>
		private static Hashtable overrideList = new Hashtable();
		private static Hashtable downloadList = new Hashtable();
		private static bool _initialized = false;
	}
}
