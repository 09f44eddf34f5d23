using System;
using System.Drawing;
using Grouper.Sharing.Utils;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The tip a picture on the Groovie timeline shows: the picture and how long it is shown.
	/// </summary>
	public class GTimeLineImageStartTip : GenericSmartTip
	{
		public const int kPREVIEW_WIDTH = 240;
		public const int kPREVIEW_HEIGHT = 180;

		public GTimeLineImageStartTip(GTimeLineItem item)
			: base(System.IO.Path.GetFileName(item.LocalFile) + "\nShown for " + item.Clip.DurationInToOut.ToString("0.#") + " seconds",
				Preview(item))
		{
		}

		/// <summary>
		/// The item's file as a picture no bigger than the preview size; null when it cannot be read.
		/// </summary>
		public static Image Preview(GTimeLineItem item)
		{
			if (item.LocalFile == null || !System.IO.File.Exists(item.LocalFile))
				return null;
			Image image = ThumbnailCreator.GetThumbnail(item.LocalFile, kPREVIEW_WIDTH, kPREVIEW_HEIGHT);
			if (image != null && item.Clip.RotationsApplied != RotateFlipType.RotateNoneFlipNone)
				image.RotateFlip(item.Clip.RotationsApplied);
			return image;
		}
	}
}
