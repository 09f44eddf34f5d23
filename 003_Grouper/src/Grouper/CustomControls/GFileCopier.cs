using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Copies files (GShellItems or paths) into a folder on its own thread, naming them
	/// basename plus a number when a base name is given. Pictures turned by the user are saved
	/// turned. It reports each file before copying (FeedBack), each copied file (CopyComplete), asks
	/// before overwriting (OverWrite), and reports the end (Stop). Setting stop ends it after the
	/// current file.
	/// </summary>
	public class GFileCopier
	{
		public enum OverWriteResult
		{
			Yes,
			No,
			YesToAll,
			NoToAll,
			Cancel
		}

		public delegate void StopDelegate();
		public delegate void FeedBackDelegate(string file, int index);
		public delegate void CopyCompleteDelegate(string file);
		public delegate OverWriteResult OverWriteDelegate(string p);

		/// <summary>
		/// Set to end the copy after the current file.
		/// </summary>
		public volatile bool stop = false;
		public Thread thread;

		protected ArrayList sources;
		protected string destination;
		protected string basename;
		protected FeedBackDelegate feedBack;
		protected CopyCompleteDelegate copyComplete;
		protected OverWriteDelegate overWrite;
		protected StopDelegate onStop;

		public GFileCopier(ArrayList sources, string destination, string basename,
			FeedBackDelegate feedBack, CopyCompleteDelegate copyComplete, OverWriteDelegate overWrite, StopDelegate onStop)
		{
			this.sources = new ArrayList(sources);
			this.destination = destination;
			this.basename = basename;
			this.feedBack = feedBack;
			this.copyComplete = copyComplete;
			this.overWrite = overWrite;
			this.onStop = onStop;
			thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Name = "GFileCopier";
			thread.Start();
		}

		/// <summary>
		/// The name a source gets in the destination folder.
		/// </summary>
		public string TargetName(string source, int index)
		{
			if (basename == null || basename.Length == 0)
				return Path.Combine(destination, Path.GetFileName(source));
			return Path.Combine(destination, string.Format("{0} {1:000}{2}", basename, index + 1, Path.GetExtension(source)));
		}

		protected void Run()
		{
			bool yesToAll = false;
			bool noToAll = false;
			try
			{
				if (!Directory.Exists(destination))
					Directory.CreateDirectory(destination);
				for (int i = 0; i < sources.Count && !stop; i++)
				{
					object o = sources[i];
					GShellItem item = o as GShellItem;
					string source = item != null ? item.Path : o as string;
					if (source == null || !File.Exists(source))
						continue;
					RotateFlipType rotation = item != null ? item.Rotation : RotateFlipType.RotateNoneFlipNone;
					string target = TargetName(source, i);
					if (feedBack != null)
						feedBack(source, i);
					if (File.Exists(target))
					{
						if (noToAll)
							continue;
						if (!yesToAll)
						{
							OverWriteResult r = overWrite != null ? overWrite(target) : OverWriteResult.No;
							if (r == OverWriteResult.Cancel)
								break;
							if (r == OverWriteResult.NoToAll)
							{
								noToAll = true;
								continue;
							}
							if (r == OverWriteResult.No)
								continue;
							if (r == OverWriteResult.YesToAll)
								yesToAll = true;
						}
					}
					try
					{
						CopyOne(source, target, rotation);
						if (copyComplete != null)
							copyComplete(target);
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}
			}
			finally
			{
				if (onStop != null)
					onStop();
			}
		}

		protected static void CopyOne(string source, string target, RotateFlipType rotation)
		{
			if (rotation == RotateFlipType.RotateNoneFlipNone)
			{
				File.Copy(source, target, true);
				return;
			}
			using (Image img = Image.FromFile(source))
			{
				ImageFormat format = img.RawFormat;
				img.RotateFlip(rotation);
				img.Save(target, format);
			}
		}
	}
}
