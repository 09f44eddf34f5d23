// Stand-in for the Shell32 COM library's Folder and Folder2 (Shell32 stand-in, stubs/Shell32):
// a directory of the file system that lists its items, finds one by name and gives its details.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Shell32
{
	public class Folder
	{
		protected readonly string _strPath;
		private readonly string _strTitle;

		internal Folder(string strPath, string strTitle)
		{
			_strPath = strPath;
			_strTitle = strTitle;
		}

		internal string FullPath
		{
			get { return _strPath; }
		}

		public string Title
		{
			get
			{
				if (_strTitle != null)
					return _strTitle;

				string strName = Path.GetFileName(_strPath.TrimEnd(Path.DirectorySeparatorChar));
				return strName.Length == 0 ? _strPath : strName;
			}
		}

		public Folder ParentFolder
		{
			get
			{
				if (_strPath == null)
					return null;

				DirectoryInfo di = Directory.GetParent(_strPath.Length > 1 ? _strPath.TrimEnd(Path.DirectorySeparatorChar) : _strPath);
				return di == null ? null : new Folder2(di.FullName, null);
			}
		}

		public FolderItems Items()
		{
			return new FolderItems(this);
		}

		public FolderItem ParseName(string bName)
		{
			if (_strPath == null || bName == null)
				return null;

			string strPath = ResolvePath(Path.Combine(_strPath, bName));

			if (strPath == null)
				return null;

			return new FolderItem(this, strPath);
		}

		/// <summary>
		/// Column 0 name, 1 size, 2 type, 3 date modified, 4 date created, 26 dimensions of a picture;
		/// the media tag columns (artist, album, title, genre, track, duration, bit rate) are empty:
		/// no tag reader stands behind this stand-in.
		/// </summary>
		public string GetDetailsOf(object vItem, int iColumn)
		{
			FolderItem item = vItem as FolderItem;

			if (item == null)
				return string.Empty;

			switch (iColumn)
			{
				case 0:
					return item.Name;
				case 1:
					return item.IsFolder ? string.Empty : FormatSize(item.Size);
				case 2:
					return item.Type;
				case 3:
					return item.ModifyDate.ToString("g", CultureInfo.CurrentCulture);
				case 4:
					return File.GetCreationTime(item.Path).ToString("g", CultureInfo.CurrentCulture);
				case 26:
					return ImageDimensions(item);
			}

			return string.Empty;
		}

		private static string FormatSize(int cb)
		{
			return ((cb + 1023) / 1024).ToString("N0", CultureInfo.CurrentCulture) + " KB";
		}

		private static string ImageDimensions(FolderItem item)
		{
			if (item.IsFolder)
				return string.Empty;

			try
			{
				using (Image image = Image.FromFile(item.Path))
				{
					return image.Width + " x " + image.Height;
				}
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// The Windows shell finds names whatever their case; a path not found as written is
		/// looked up one part at a time without regard to case.
		/// </summary>
		internal static string ResolvePath(string strPath)
		{
			if (string.IsNullOrEmpty(strPath))
				return null;

			if (File.Exists(strPath) || Directory.Exists(strPath))
				return strPath;

			string strFull = Path.GetFullPath(strPath);
			string strRoot = Path.GetPathRoot(strFull);
			string strCurrent = strRoot;

			foreach (string strPart in strFull.Substring(strRoot.Length).Split(new char[] {Path.DirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries))
			{
				string strFound = null;

				if (!Directory.Exists(strCurrent))
					return null;

				foreach (string strEntry in Directory.GetFileSystemEntries(strCurrent))
				{
					if (string.Compare(Path.GetFileName(strEntry), strPart, StringComparison.OrdinalIgnoreCase) == 0)
					{
						strFound = strEntry;
						break;
					}
				}

				if (strFound == null)
					return null;

				strCurrent = strFound;
			}

			return strCurrent;
		}
	}

	public class Folder2 : Folder
	{
		internal Folder2(string strPath, string strTitle) : base(strPath, strTitle)
		{
		}

		public FolderItem Self
		{
			get { return new FolderItem(ParentFolder, _strPath); }
		}
	}
}
