// Stand-in for the Shell32 COM library's FolderItems (Shell32 stand-in, stubs/Shell32):
// the directories then the files of one folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Shell32
{
	public class FolderItems : IEnumerable
	{
		private readonly List<FolderItem> _rgItems = new List<FolderItem>();

		internal FolderItems(Folder folder)
		{
			if (folder.FullPath == null || !Directory.Exists(folder.FullPath))
				return;

			string[] rgDirs = Directory.GetDirectories(folder.FullPath);
			string[] rgFiles = Directory.GetFiles(folder.FullPath);

			// Directories come first, then files, each sorted by name ignoring case; the shell's
			// FolderItems keeps its own enumeration order instead.
			Array.Sort(rgDirs, StringComparer.OrdinalIgnoreCase);
			Array.Sort(rgFiles, StringComparer.OrdinalIgnoreCase);

			foreach (string strDir in rgDirs)
				_rgItems.Add(new FolderItem(folder, strDir));

			foreach (string strFile in rgFiles)
				_rgItems.Add(new FolderItem(folder, strFile));
		}

		public int Count
		{
			get { return _rgItems.Count; }
		}

		public FolderItem Item(object index)
		{
			if (index is string)
			{
				foreach (FolderItem item in _rgItems)
				{
					if (string.Compare(item.Name, (string) index, StringComparison.OrdinalIgnoreCase) == 0)
						return item;
				}
				return null;
			}

			int i = Convert.ToInt32(index);
			return i >= 0 && i < _rgItems.Count ? _rgItems[i] : null;
		}

		public IEnumerator GetEnumerator()
		{
			return _rgItems.GetEnumerator();
		}
	}
}
