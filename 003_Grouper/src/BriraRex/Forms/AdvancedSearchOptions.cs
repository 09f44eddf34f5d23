/*
 * Decides whether a folder or file found during a search should be kept, using switches and
 * thresholds held in public fields. The static factories return preset instances for pictures,
 * music and a generic search, and callers can adjust the fields afterwards. MatchFolder tests a
 * directory and MatchFile tests a single file. Both swallow every exception and answer false, so
 * an unreadable path counts as a non-match. VideoResolution supplies the pixel-count threshold for
 * the optional image-size test.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Grouper.CustomControls;
using BriraRex.Core;
using System.Drawing;

namespace BriraRex.Forms
{
	public class AdvancedSearchOptions
	{
		public string title="Advanced Options";
		public bool searchSystemFolders=false;
		public bool searchHiddenFolders=false;
		public bool fileSize=false;
		/// <summary>
		/// Kilobytes, and only checked while fileSize is true.
		/// </summary>
		public long minFileSize=100;
		public bool minimumFiles=false;
		/// <summary>
		/// The NumberOfMinimumFiles setter clamps to these bounds.
		/// </summary>
		public const int kMIN_FILE_MIN = 1;
		public const int kMIN_FILE_MAX = 100;
		/// <summary>
		/// Read through NumberOfMinimumFiles, which returns it only while minimumFiles is true.
		/// </summary>
		protected int minimumFilesCount=5;
		public bool includeHiddenFiles=false;
		public bool includeSystemFiles=false;
		public bool fileDateRange=false;
		/// <summary>
		/// Evaluated when the instance is built, so the default cut-off is 30 days before
		/// construction. It is used only while fileDateRange is true.
		/// </summary>
		public DateTime minFileDate=DateTime.Now.Subtract(TimeSpan.FromDays(30));
		/// <summary>
		/// Defaults to the fifth list entry, 1280 x 960, which is a threshold of 1,228,800 pixels.
		/// </summary>
		public VideoResolution imageSize = VideoResolution.List[4];
		public bool imageSizeFile = false;
		/// <summary>
		/// Built lazily by the first MatchFolder call, then reused for the life of the instance.
		/// </summary>
		protected StringCollection systemFolders;
		/// <summary>
		/// Any one of these attributes rejects a folder or file, whatever the other options say.
		/// </summary>
		protected FileAttributes kIGNORE=FileAttributes.Device | FileAttributes.Temporary | FileAttributes.ReparsePoint | FileAttributes.Offline | FileAttributes.Encrypted;
		
		/// <summary>
		/// The picture and music presets differ only in title: size filtering at 100 KB and a
		/// minimum of 5 files are on in both.
		/// </summary>
		public static AdvancedSearchOptions GetAdvancedOptionsForPictures()
		{
			AdvancedSearchOptions ret = new AdvancedSearchOptions();
			ret.title = "Advanced Picture and Photo Search Options";
			ret.fileSize = true;
			ret.minFileSize = 100;
			ret.minimumFiles = true;
			ret.minimumFilesCount = 5;

			return ret;
		}
		
		public static AdvancedSearchOptions GetAdvancedOptionsForMusic()
		{
			AdvancedSearchOptions ret = new AdvancedSearchOptions();
			ret.title = "Advanced Music Search Options";
			ret.fileSize = true;
			ret.minFileSize = 100;
			ret.minimumFiles = true;
			ret.minimumFilesCount = 5;

			return ret;
		}

		/// <summary>
		/// Size and file-count filtering are off here, and minFileSize 0 would pass every file even
		/// if fileSize were switched on.
		/// </summary>
		public static AdvancedSearchOptions GetGenericAdvancedOptions()
		{
			AdvancedSearchOptions ret = new AdvancedSearchOptions();
			ret.title = "Advanced Search Options";
			ret.fileSize = false;
			ret.minFileSize = 0;
			ret.minimumFiles = false;
			ret.minimumFilesCount = 5;
			
			return ret;
		}

		public int NumberOfMinimumFiles
		{
			get
			{
				// When the option is off, the threshold reported is 1 regardless of
				// minimumFilesCount.
				if (minimumFiles)
					return minimumFilesCount;
				else
					return 1;
			}

			set
			{
				// Clamps without touching minimumFiles: 0 becomes 1 and 250 becomes 100.
				minimumFilesCount = Math.Max(kMIN_FILE_MIN,Math.Min(kMIN_FILE_MAX,value));
			}
		}

		public bool MatchFolder(string path)
		{
			try
			{
				if (!Directory.Exists(path))
					return false;
				// Values read on the first call stay fixed afterwards, including the host
				// downloads path and the app data folder.
				if (systemFolders==null)
				{
					systemFolders=new StringCollection();
					string winDir=Environment.GetEnvironmentVariable("SystemRoot");
					if (winDir!=null && winDir.Length>0)
						systemFolders.Add(winDir);
					systemFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.System));
					systemFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
					systemFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache));
					systemFolders.Add(App.AppInstance.HostSettings.DownloadsPath);
					systemFolders.Add(App.AppInstance.DataFolderPath);
				}
				DirectoryInfo di=new DirectoryInfo(path);
				if ((di.Attributes & kIGNORE) != 0) return false;
				// Only an exact, case-insensitive match on the whole path is excluded. Subfolders
				// of these locations are not caught by this check.
				if (!searchSystemFolders)
				{
					foreach (string sf in systemFolders)
					{
						if (string.Compare(path,sf,true)==0)
							return false;
					}
				}
				if (!searchHiddenFolders)
				{
					if ((di.Attributes & System.IO.FileAttributes.Hidden) != 0)
					{
						// A hidden folder is still accepted when it is a drive root. For C:\
						// GetPathRoot returns C:\, the compare gives 0, and the folder passes.
						string drive = Path.GetPathRoot(path);
						if (string.Compare(drive,path,true)!=0)
							return false;
					}
				}
				return true;
			}
			catch
			{
				// Any exception, such as being denied access while reading attributes, makes the
				// folder a non-match.
				return false;
			}
		}

		public bool MatchFile(string path)
		{
			try
			{
				if (!File.Exists(path))
					return false;
				FileInfo fi=new FileInfo(path);
				if ((fi.Attributes & kIGNORE) != 0) return false;
				// System and hidden files are rejected unless their own include flag is set,
				// independently of the folder options.
				if (!includeSystemFiles && (fi.Attributes & System.IO.FileAttributes.System) != 0)
					return false;
				if (!includeHiddenFiles && (fi.Attributes & System.IO.FileAttributes.Hidden) != 0)
					return false;
				if (fileDateRange)
				{
					// Uses last write time, not creation time.
					if (fi.LastWriteTime<minFileDate) return false;
				}
				// Example: with minFileSize 100, files under 102,400 bytes are rejected.
				if (fileSize)
				{
					// convert the minFileSize from kilobytes to bytes
					if (fi.Length<minFileSize*1024) return false;
				}
				if (imageSizeFile && UIUtility.Singleton.IsImageFile(path))
				{
					// The whole image is loaded just to read its dimensions, and it is disposed in
					// the finally block even when the method returns false. Example: a 1024 x 768
					// image has 786,432 pixels and fails the default 1,228,800 threshold.
					Image i=Image.FromFile(path);
					try
					{
						if (i.Width*i.Height<imageSize.PixelCount)
							return false;
					}
					finally
					{
						if (i!=null) i.Dispose();
					}
				}
				return true;
			}
			catch
			{
				// Unreadable files and images that fail to load both end here and are rejected.
				return false;
			}
		}
	}

	/// <summary>
	/// A size paired with a label. Instances exist only through the static List, because the
	/// constructor is private.
	/// </summary>
	public class VideoResolution
	{
		protected Size size;
		protected string name;
		public Size Size{get{return size;}}
		/// <summary>
		/// Width times height; this is the value MatchFile compares against.
		/// </summary>
		public int PixelCount{get{return size.Width * size.Height;}}
		public string Name{get{return name;}}

		public static readonly VideoResolution[] List = {
														new VideoResolution(new Size(100,100),"Dimensions"),
														new VideoResolution(new Size(640,480),"Dimensions"),
														new VideoResolution(new Size(800,600),"Dimensions"),
														new VideoResolution(new Size(1024,768),"Dimensions"),
														new VideoResolution(new Size(1280,960),"1.3 Mega Pixels"),
														new VideoResolution(new Size(2048,1536),"3.3 Mega Pixels"),
														new VideoResolution(new Size(2368,1776),"4.3 Mega Pixels"),
														new VideoResolution(new Size(2400,1800),"4.4 Mega Pixels"),
														new VideoResolution(new Size(2560,1920),"5.0 Mega Pixels"),
														new VideoResolution(new Size(2700,2025),"5.5 Mega Pixels"),
														new VideoResolution(new Size(2800,2100),"6.0 Mega Pixels"),
														new VideoResolution(new Size(3072,2048),"6.3 Mega Pixels"),
														new VideoResolution(new Size(2700,2025),"5.5 Mega Pixels"),
														new VideoResolution(new Size(3000,2300),"7.0 Mega Pixels")
													};

		private VideoResolution(Size s, string n)
		{
			size=s;
			name=n;
		}
		public override string ToString()
		{
			// Produces text such as "1.3 Mega Pixels ( 1280 x 960 )".
			return string.Format("{0} ( {1} x {2} )",name,size.Width,size.Height);
		}
	}
}
