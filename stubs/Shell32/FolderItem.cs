// Stand-in for the Shell32 COM library's FolderItem (Shell32 stand-in, stubs/Shell32):
// one file or directory with its name, path, size, type and date.
using System;
using System.IO;

namespace Shell32
{
	public class FolderItem
	{
		private readonly Folder _parent;
		private readonly string _strPath;

		internal FolderItem(Folder parent, string strPath)
		{
			_parent = parent;
			_strPath = strPath;
		}

		public string Name
		{
			get
			{
				string strName = System.IO.Path.GetFileName(_strPath.TrimEnd(System.IO.Path.DirectorySeparatorChar));
				return strName.Length == 0 ? _strPath : strName;
			}
		}

		public string Path
		{
			get { return _strPath; }
		}

		public Folder Parent
		{
			get { return _parent; }
		}

		public bool IsFolder
		{
			get { return Directory.Exists(_strPath); }
		}

		public bool IsFileSystem
		{
			get { return File.Exists(_strPath) || Directory.Exists(_strPath); }
		}

		public bool IsLink
		{
			get { return System.IO.Path.GetExtension(_strPath).ToLower() == ".lnk"; }
		}

		public int Size
		{
			get
			{
				if (!File.Exists(_strPath))
					return 0;

				long cb = new FileInfo(_strPath).Length;
				return cb > int.MaxValue ? int.MaxValue : (int) cb;
			}
		}

		/// <summary>
		/// The shell gives a file's registered type description, such as "Text Document"; this stub
		/// gives only "File Folder", "File" or the upper case extension plus " File".
		/// </summary>
		public string Type
		{
			get
			{
				if (IsFolder)
					return "File Folder";

				string strExt = System.IO.Path.GetExtension(_strPath);
				if (strExt.Length <= 1)
					return "File";

				return strExt.Substring(1).ToUpper() + " File";
			}
		}

		public DateTime ModifyDate
		{
			get
			{
				if (IsFolder)
					return Directory.GetLastWriteTime(_strPath);

				return File.GetLastWriteTime(_strPath);
			}
		}

		public object GetFolder
		{
			get
			{
				if (!IsFolder)
					return null;

				return new Folder2(_strPath, null);
			}
		}
	}
}
