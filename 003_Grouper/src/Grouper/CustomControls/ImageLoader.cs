using System;
using System.Drawing;
using System.Threading;
using Grouper.Network;
using Grouper.CustomControls.Threading;

namespace Grouper.CustomControls
{
	/// <summary>
	/// One background thread that loads pictures: it takes ImageLoaderMessages from its queue,
	/// loads the profile picture or makes the file's thumbnail, and puts each message back on the
	/// queue it names (ReturnQueue).
	/// </summary>
	public class ImageLoader : IThreadMessageQueue
	{
		/// <summary>
		/// Side of the thumbnails made of local files.
		/// </summary>
		public const int kTHUMB = 128;

		private static ImageLoader loader;
		private static object loaderLock = new object();

		private ThreadMessageQueue queue = new ThreadMessageQueue();
		private Thread thread;

		public static ImageLoader GetImageLoader()
		{
			lock (loaderLock)
			{
				if (loader == null)
					loader = new ImageLoader();
				return loader;
			}
		}

		private ImageLoader()
		{
			thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Name = "ImageLoader";
			thread.Start();
		}

		public ThreadMessageQueue GetThreadMessageQueue()
		{
			return queue;
		}

		private void Run()
		{
			while (true)
			{
				ImageLoaderMessage m = queue.Dequeue(true) as ImageLoaderMessage;
				if (m == null)
					continue;
				try
				{
					m.Image = Load(m);
				}
				catch (Exception)
				{
					m.Image = null;
				}
				m.Reply();
			}
		}

		/// <summary>
		/// Loads the picture a message asks for; null when there is none.
		/// </summary>
		public static Image Load(ImageLoaderMessage m)
		{
			switch (m.ImageType)
			{
				case ImageLoaderMessage.ImageTypes.UserProfileImage:
				{
					ProfileImage p = ProfileImage.Create(m.Tag as User);
					return p == null ? null : p.GetImage();
				}
				case ImageLoaderMessage.ImageTypes.GroupProfileImage:
				{
					ProfileImage p = ProfileImage.Create(m.Tag as Group);
					return p == null ? null : p.GetImage();
				}
				default:
					return MakeThumbnail(m.Path);
			}
		}

		/// <summary>
		/// A copy of the picture file scaled to fit kTHUMB x kTHUMB; null for a file that is no picture.
		/// </summary>
		public static Image MakeThumbnail(string path)
		{
			if (path == null || !System.IO.File.Exists(path))
				return null;
			try
			{
				using (Image full = Image.FromFile(path))
				{
					float scale = Math.Min(1f, Math.Min((float)kTHUMB / full.Width, (float)kTHUMB / full.Height));
					int w = Math.Max(1, (int)(full.Width * scale));
					int h = Math.Max(1, (int)(full.Height * scale));
					Bitmap b = new Bitmap(w, h);
					using (Graphics g = Graphics.FromImage(b))
					{
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						g.DrawImage(full, 0, 0, w, h);
					}
					return b;
				}
			}
			catch (OutOfMemoryException)
			{
				return null;
			}
		}
	}
}
