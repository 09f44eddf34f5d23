using System;

namespace Grouper.GroovieLib
{
	/// <summary>
	/// While it lives, makes the QuickTime extensions open in a DirectShow graph: every QuickTime
	/// extension without a source filter of its own is registered with the source filter that
	/// one of the others already has. Dispose takes those registrations back.
	/// </summary>
	public class QTFileRegistration : MediaFileRegistration
	{
		/// <summary>
		/// Lower case with the leading dot, as the callers look them up.
		/// </summary>
		public static readonly string[] QTVideoExtensions = new string[] { ".3g2", ".3gp", ".m4v", ".mov", ".mp4", ".qt" };
		public static readonly string[] QTAudioExtensions = new string[] { ".m4a", ".m4b", ".m4p" };

		public QTFileRegistration()
		{
			Guid sourceFilter = FindQTSourceFilter();
			if (sourceFilter == Guid.Empty)
			{
				return;
			}
			foreach (string[] extensions in new string[][] { QTVideoExtensions, QTAudioExtensions })
			{
				foreach (string extension in extensions)
				{
					if (RegsiteredMediaExtension.FindSourceFilter(extension) == Guid.Empty)
					{
						Add(new RegsiteredMediaExtension(extension, sourceFilter));
					}
				}
			}
		}

		static Guid FindQTSourceFilter()
		{
			foreach (string[] extensions in new string[][] { QTVideoExtensions, QTAudioExtensions })
			{
				foreach (string extension in extensions)
				{
					Guid sourceFilter = RegsiteredMediaExtension.FindSourceFilter(extension);
					if (sourceFilter != Guid.Empty)
					{
						return sourceFilter;
					}
				}
			}
			return Guid.Empty;
		}

		public static bool IsQTVideoExtension(string extension)
		{
			return Array.IndexOf(QTVideoExtensions, extension) >= 0;
		}

		public static bool IsQTAudioExtension(string extension)
		{
			return Array.IndexOf(QTAudioExtensions, extension) >= 0;
		}
	}
}
