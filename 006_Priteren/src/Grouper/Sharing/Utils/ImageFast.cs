using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Grouper.Sharing.Utils
{
	/// <summary>
	/// Loads pictures without checking the whole image data first, and reads the small picture a
	/// camera stores inside a JPEG's EXIF data.
	/// </summary>
	public class ImageFast
	{
		private const int PropertyTagThumbnailData = 0x501B;

		/// <summary>
		/// The file is read into memory, so it is not held open while the image is in use.
		/// </summary>
		public static Image FromFile(string strFile)
		{
			MemoryStream stream = new MemoryStream(File.ReadAllBytes(strFile));

			return Image.FromStream(stream, false, false);
		}

		/// <summary>
		/// The EXIF thumbnail, or null when the file has none. width and height are what the caller
		/// wants; the caller decides whether the stored picture is big enough.
		/// </summary>
		public static Image GetExifThumbnail(string strFile, int width, int height)
		{
			try
			{
				using (Image image = FromFile(strFile))
				{
					foreach (int id in image.PropertyIdList)
					{
						if (id != PropertyTagThumbnailData)
							continue;

						PropertyItem item = image.GetPropertyItem(PropertyTagThumbnailData);

						return Image.FromStream(new MemoryStream(item.Value));
					}
				}
			}
			catch (Exception)
			{
			}

			return null;
		}
	}
}
