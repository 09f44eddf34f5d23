using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Grouper.Sharing.Utils
{
	/// <summary>
	/// Gives the poster picture of a QuickTime movie. No QuickTime engine is installed here, so a
	/// movie has no poster picture from this wrapper (null) and ThumbnailCreator goes on to its
	/// other ways of making a thumbnail.
	/// </summary>
	public class GVQuickTimeWrapper
	{
		/// <summary>
		/// Whether QuickTime is installed; it is not, here.
		/// </summary>
		public static bool IsQuickTimeInstalledSlow
		{
			get { return false; }
		}

		public static bool IsQuickTime6OrLaterInstalledQuick
		{
			get { return false; }
		}

		public Bitmap GetPosterPictAsImage(string strFile, int width, int height, PixelFormat format)
		{
			return null;
		}
	}
}
