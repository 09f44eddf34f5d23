using System;
using System.Drawing;
using Grouper.CustomControls.Threading;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A request to the ImageLoader thread: which picture (a user's or group's profile picture,
	/// or a thumbnail of a local file) and, once answered, the loaded picture.
	/// </summary>
	public class ImageLoaderMessage : ThreadMessage
	{
		public enum ImageTypes
		{
			UserProfileImage,
			GroupProfileImage,
			LocalSharedFile
		}

		private ImageTypes imageType = ImageTypes.LocalSharedFile;
		private string path;
		private object image;

		public ImageLoaderMessage(int messageID) : base(messageID)
		{
		}

		public ImageLoaderMessage(int messageID, string path, Guid handle) : base(messageID, handle)
		{
			this.path = path;
		}

		public ImageTypes ImageType
		{
			get { return imageType; }
			set { imageType = value; }
		}

		/// <summary>
		/// The file to make a thumbnail of (LocalSharedFile).
		/// </summary>
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		/// <summary>
		/// The loaded picture; the receiver sets it to null when it keeps the picture, so Dispose
		/// leaves it alone.
		/// </summary>
		public object Image
		{
			get { return image; }
			set { image = value; }
		}

		public override void Dispose()
		{
			IDisposable d = image as IDisposable;
			image = null;
			if (d != null)
				d.Dispose();
		}
	}
}
