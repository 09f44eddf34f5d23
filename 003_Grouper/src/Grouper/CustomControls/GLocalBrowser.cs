using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Shell32;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Browser of the local disk: the list shows the folders and files of the current folder
	/// (GShellItem tags; name, size, type and date columns), a double-click opens a folder or
	/// activates the selected files, the up button goes to the parent folder. Callers may filter
	/// items (OnFilterItem), add items themselves (AddItem, AddAdobeItem) and read what is selected
	/// or checked as paths.
	/// </summary>
	public class GLocalBrowser : GSplitBrowser
	{
		public delegate void AfterBrowseDelegate(Shell32.Folder folder, string path);
		public delegate void BeforeBrowseDelegate(Shell32.Folder folder);
		public delegate bool FilterItemDelegate(GShellItem item);
		public delegate void ItemsActivatedDelegate(ArrayList items);
		public delegate void NewQuickItemsDelegate(ArrayList newItems);

		public event AfterBrowseDelegate OnAfterBrowse;
		public event BeforeBrowseDelegate OnBeforeBrowse;
		public event FilterItemDelegate OnFilterItem;
		public event ItemsActivatedDelegate OnItemsActivated;
		public event NewQuickItemsDelegate OnNewQuickItems;

		protected const int kNAME = 0;
		protected const int kSIZE = 1;
		protected const int kTYPE = 2;
		protected const int kDATE = 3;

		/// <summary>
		/// The shell name of "My Computer": browsing it lists the drives.
		/// </summary>
		public const string kMY_COMPUTER = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";

		protected string currentPath;
		protected Shell32.Folder currentFolder;
		protected SysImageListProvider smallIcons;
		protected SysImageListProvider largeIcons;
		protected int kSMALL_PROVIDER;
		protected int kLARGE_PROVIDER;
		protected bool ignoreRemovable = true;
		protected bool ignoreNetwork = false;
		protected bool autoSelect = false;
		protected bool flexibleSmartTips = true;
		protected bool enableShareCommands = true;
		protected bool useTypeIcons = true;
		protected bool allowActivation = true;
		protected bool adobeColumns = false;

		public GLocalBrowser()
		{
			smallIcons = new SysImageListProvider();
			smallIcons.ImageListSize = SysImageListSize.smallIcons;
			smallIcons.IconSize = new Size(16, 16);
			largeIcons = new SysImageListProvider();
			largeIcons.ImageListSize = SysImageListSize.largeIcons;
			largeIcons.IconSize = new Size(32, 32);
			kSMALL_PROVIDER = list.DetailsModeImageProviders.Add(smallIcons);
			kLARGE_PROVIDER = list.ThumbnailModeImageProviders.Add(largeIcons);
			AddColumns();
			SetObjectViewer(new GObjectViewer());
			guiNavUp.ElementClicked += new GUIElement.ClickDelegate(OnNavUpClicked);
			list.ActivateItems += new GList.GList_ActivationDelegate(OnListActivated);
			list.CustomComparer = new FoldersFirstComparer();
			OnNewQuickItems += new NewQuickItemsDelegate(OnLocationItems);
			locationDropDown.OnSelectionChanged += new GCombo.OnSelectionChangedDelegate(OnLocationSelected);
		}

		#region Properties
		[Browsable(false)]
		public string CurrentPath
		{
			get { return currentPath; }
		}

		[Browsable(false)]
		public Shell32.Folder CurrentFolder
		{
			get { return currentFolder; }
		}

		[Category("Grouper")]
		public bool IgnoreRemovable
		{
			get { return ignoreRemovable; }
			set { ignoreRemovable = value; }
		}

		[Category("Grouper")]
		public bool IgnoreNetwork
		{
			get { return ignoreNetwork; }
			set { ignoreNetwork = value; }
		}

		/// <summary>
		/// The first item is selected after each browse.
		/// </summary>
		[Category("Grouper")]
		public bool AutoSelect
		{
			get { return autoSelect; }
			set { autoSelect = value; }
		}

		[Category("Grouper")]
		public bool FlexibleSmartTips
		{
			get { return flexibleSmartTips; }
			set { flexibleSmartTips = value; }
		}

		[Category("Grouper")]
		public bool EnableShareCommands
		{
			get { return enableShareCommands; }
			set { enableShareCommands = value; }
		}

		/// <summary>
		/// Icons by file type (the list's image providers); otherwise the first icon only.
		/// </summary>
		[Category("Grouper")]
		public bool UseTypeIcons
		{
			get { return useTypeIcons; }
			set { useTypeIcons = value; }
		}

		/// <summary>
		/// Without an OnItemsActivated handler, a double-click opens the files with their
		/// programs; folders are always browsed into.
		/// </summary>
		[Category("Grouper")]
		public bool AllowActivation
		{
			get { return allowActivation; }
			set { allowActivation = value; }
		}

		/// <summary>
		/// The name column has check boxes; CheckedPaths reads them.
		/// </summary>
		[Category("Grouper")]
		public bool ShowCheckBoxes
		{
			get { return list.Columns.Count > 0 && list.Columns[0].Checkboxes; }
			set
			{
				if (list.Columns.Count > 0)
					list.Columns[0].Checkboxes = value;
			}
		}

		/// <summary>
		/// Paths of the selected items.
		/// </summary>
		[Browsable(false)]
		public ArrayList SelectedPaths
		{
			get { return PathsOf(list.SelectedTags); }
		}

		/// <summary>
		/// Paths of the checked items.
		/// </summary>
		[Browsable(false)]
		public ArrayList CheckedPaths
		{
			get { return PathsOf(list.CheckedTags); }
		}

		private static ArrayList PathsOf(ICollection tags)
		{
			ArrayList a = new ArrayList();
			foreach (object o in tags)
			{
				GShellItem si = o as GShellItem;
				if (si != null)
					a.Add(si.Path);
			}
			return a;
		}
		#endregion

		#region Columns and items
		protected void AddColumns()
		{
			list.Columns.Clear();
			list.Columns.Add(new GColumn("Name", 200, StringAlignment.Near));
			list.Columns.Add(new GColumn("Size", 70, StringAlignment.Far));
			list.Columns.Add(new GColumn("Type", 90, StringAlignment.Near));
			list.Columns.Add(new GColumn("Date Modified", 120, StringAlignment.Near));
		}

		/// <summary>
		/// Adds the columns for pictures of an Adobe album (title and caption).
		/// </summary>
		public void AddAdobeAlbumColumns()
		{
			adobeColumns = true;
			list.Columns.Add(new GColumn("Title", 150, StringAlignment.Near));
			list.Columns.Add(new GColumn("Caption", 200, StringAlignment.Near));
		}

		/// <summary>
		/// Adds a picture of an Adobe album with its title and caption.
		/// </summary>
		public void AddAdobeItem(string path, string title, string longTitle)
		{
			GItem gi = MakeItem(new GShellItem(path));
			if (adobeColumns)
			{
				gi.SubItems[4].Text = title == null ? "" : title;
				gi.SubItems[5].Text = longTitle == null ? "" : longTitle;
			}
			list.Items.Add(gi);
		}

		/// <summary>
		/// Adds an item to the list; with check, its box is checked.
		/// </summary>
		public void AddItem(GShellItem item, bool check)
		{
			if (item == null)
				return;
			GItem gi = MakeItem(item);
			gi.Checked = check;
			list.Items.Add(gi);
		}

		protected GItem MakeItem(GShellItem si)
		{
			GItem gi = new GItem(si.Name, si);
			gi.SubItems[kSIZE].Text = si.IsFolder ? "" : FormatSize(si.Size);
			gi.SubItems[kSIZE].Tag = si.IsFolder ? -1 : si.Size;
			gi.SubItems[kTYPE].Text = si.IsFolder ? "Folder" : TypeName(si.Path);
			gi.SubItems[kDATE].Text = si.ModifyDate == DateTime.MinValue ? "" : si.ModifyDate.ToString("g");
			gi.SubItems[kDATE].Tag = si.ModifyDate;
			int icon = useTypeIcons ? smallIcons.IconIndex(si.Path, true) : 0;
			gi.SubItems[kNAME].DetailsModeImageIndexes[0] = new GImageIndex(kSMALL_PROVIDER, icon);
			gi.SubItems[kNAME].ThumbnailsModeImageIndexes[0] = new GImageIndex(kLARGE_PROVIDER, useTypeIcons ? largeIcons.IconIndex(si.Path, true) : 0);
			return gi;
		}

		private static string TypeName(string path)
		{
			string ext = Path.GetExtension(path);
			return ext.Length > 1 ? ext.Substring(1).ToUpper() + " File" : "File";
		}

		private static string FormatSize(long size)
		{
			if (size < 1024)
				return size + " bytes";
			if (size < 1024 * 1024)
				return (size + 1023) / 1024 + " KB";
			return string.Format("{0:0.0} MB", size / (1024.0 * 1024.0));
		}

		private class FoldersFirstComparer : GICompare
		{
			public int CompareGItems(GList list, GItem g1, GItem g2, int column)
			{
				GShellItem a = g1.Tag as GShellItem;
				GShellItem b = g2.Tag as GShellItem;
				if (a != null && b != null && a.IsFolder != b.IsFolder)
					return a.IsFolder ? -1 : 1;
				object ta = g1.SubItems[column].Tag;
				object tb = g2.SubItems[column].Tag;
				if (ta is IComparable && tb != null && ta.GetType() == tb.GetType())
					return ((IComparable)ta).CompareTo(tb);
				return String.Compare(g1.SubItems[column].Text, g2.SubItems[column].Text, true);
			}
		}
		#endregion

		#region Browsing
		/// <summary>
		/// Shows the folder at path (My Computer lists the drives). A path that is no folder
		/// leaves the list as it is.
		/// </summary>
		public void BrowseTo(string path)
		{
			if (path == null)
				return;
			if (path == kMY_COMPUTER)
			{
				BrowseDrives();
				return;
			}
			if (!Directory.Exists(path))
				return;
			Shell32.Folder f = new ShellClass().NameSpace(path);
			Browse(f, path);
		}

		public void BrowseToFolder(Shell32.Folder folder)
		{
			if (folder == null)
				return;
			Shell32.Folder2 f2 = folder as Shell32.Folder2;
			string path = f2 != null && f2.Self != null ? f2.Self.Path : null;
			if (path == null || !Directory.Exists(path))
				return;
			Browse(folder, path);
		}

		protected void Browse(Shell32.Folder folder, string path)
		{
			if (OnBeforeBrowse != null)
				OnBeforeBrowse(folder);
			currentFolder = folder;
			currentPath = path;
			BuildShortcutDropDown();
			using (list.GetUpdateContext())
			{
				list.Clear();
				try
				{
					foreach (string d in Directory.GetDirectories(path))
						AddIfWanted(new GShellItem(d));
					foreach (string file in Directory.GetFiles(path))
						AddIfWanted(new GShellItem(file));
				}
				catch (UnauthorizedAccessException)
				{
				}
				catch (IOException)
				{
				}
				if (list.SortColumn < 0)
				{
					list.SortColumn = kNAME;
					list.SortDirection = GList.SortDirections.Up;
				}
			}
			if (autoSelect)
				list.SelectOne();
			if (OnAfterBrowse != null)
				OnAfterBrowse(folder, path);
		}

		protected void BrowseDrives()
		{
			if (OnBeforeBrowse != null)
				OnBeforeBrowse(null);
			currentFolder = null;
			currentPath = kMY_COMPUTER;
			using (list.GetUpdateContext())
			{
				list.Clear();
				foreach (DriveInfo di in DriveInfo.GetDrives())
				{
					if (ignoreRemovable && (di.DriveType == DriveType.Removable || di.DriveType == DriveType.CDRom))
						continue;
					if (ignoreNetwork && di.DriveType == DriveType.Network)
						continue;
					if (!di.IsReady)
						continue;
					list.Items.Add(MakeItem(new GShellItem(di.RootDirectory.FullName)));
				}
			}
			if (OnAfterBrowse != null)
				OnAfterBrowse(null, kMY_COMPUTER);
		}

		private void AddIfWanted(GShellItem si)
		{
			if (OnFilterItem != null && OnFilterItem(si))
				return;
			list.Items.Add(MakeItem(si));
		}

		/// <summary>
		/// Builds the quick places (desktop, documents, the current folder's parents) and hands
		/// them to OnNewQuickItems.
		/// </summary>
		public void BuildShortcutDropDown()
		{
			ArrayList quick = new ArrayList();
			ShellClass shell = new ShellClass();
			Shell32.Folder desktop = shell.NameSpace(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
			if (desktop != null)
				quick.Add(new GQuickItem(desktop, 0, GQuickItem.SystemIcons.Desktop));
			Shell32.Folder docs = shell.NameSpace(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			if (docs != null)
				quick.Add(new GQuickItem(docs, 1, GQuickItem.SystemIcons.Folder));
			if (currentPath != null && Directory.Exists(currentPath))
			{
				ArrayList chain = new ArrayList();
				for (DirectoryInfo d = new DirectoryInfo(currentPath); d != null; d = d.Parent)
					chain.Insert(0, d.FullName);
				for (int i = 0; i < chain.Count; i++)
				{
					Shell32.Folder f = shell.NameSpace(chain[i]);
					if (f != null)
						quick.Add(new GQuickItem(f, i + 1, GQuickItem.SystemIcons.Folder));
				}
			}
			if (OnNewQuickItems != null)
				OnNewQuickItems(quick);
		}

		/// <summary>
		/// The Look in list holds the quick places with the current folder selected; picking one
		/// browses there.
		/// </summary>
		private void OnLocationItems(ArrayList newItems)
		{
			locationDropDown.Items.Clear();
			foreach (GQuickItem qi in newItems)
			{
				GItem gi = new GItem(qi.folder.Title, qi);
				locationDropDown.AddItem(gi);
				if (string.Compare((qi.folder as Shell32.Folder2).Self.Path, currentPath, true) == 0)
					locationDropDown.List.SelectItem(gi);
			}
		}

		private void OnLocationSelected(GItem item)
		{
			GQuickItem qi = item != null ? item.Tag as GQuickItem : null;
			if (qi != null)
				BrowseToFolder(qi.folder);
		}

		private void OnNavUpClicked(object sender, EventArgs e)
		{
			if (currentPath == null || currentPath == kMY_COMPUTER)
				return;
			DirectoryInfo parent = Directory.GetParent(currentPath);
			if (parent == null)
				BrowseDrives();
			else
				BrowseTo(parent.FullName);
		}

		private void OnListActivated()
		{
			ArrayList tags = list.SelectedTags;
			if (tags.Count == 1 && ((GShellItem)tags[0]).IsFolder)
			{
				BrowseTo(((GShellItem)tags[0]).Path);
				return;
			}
			if (OnItemsActivated != null)
				OnItemsActivated(tags);
			else if (allowActivation)
				foreach (GShellItem si in tags)
				{
					try
					{
						System.Diagnostics.Process.Start(si.Path);
					}
					catch (Exception)
					{
					}
				}
		}
		#endregion

		/// <summary>
		/// Shows the preview pane with the selected items (a check of the preview).
		/// </summary>
		public void DebugPlayVideo()
		{
			ShowPreview = true;
			ObjectViewer.Items = list.SelectedItems;
		}
	}
}
