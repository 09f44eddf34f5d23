/*
 * Shows the shell's Desktop namespace as a tree of drives, folders and files, built from Shell32
 * FolderItem objects that are wrapped in XNodeExtra tags. PopulateTree builds a fresh image list
 * and the Desktop root, then expands it. Folders get a placeholder child, and the BeforeExpand
 * handler later swaps that placeholder for the real contents. FilterItem and IncludeItem decide
 * which items appear, using the Filtering and FoldersOnly flags, and icons are cached per
 * extension in the shared image list. A static helper counts the distinct file and folder paths
 * under a set of nodes, stopping at a limit.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Media;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Text;
using Shell32;
using System.Drawing.Drawing2D;
using System.Collections.Specialized;

using BriraRex.Forms;
using static BriraRex.Utils.FileImagesManager;


namespace Grouper.CustomControls
{
	///<summary>
	///Creates a tree containing a list of items in the My Computer folder.
	///</summary>
	public class MyComputerBrowser : TreeViewWithPaint {

		#region DRIVES

		/// <summary>
		/// Return codes of GetDriveType; FilterItem compares against only the CD-ROM and fixed
		/// codes.
		/// </summary>
		private	const uint DRIVE_UNKNOWN = 0;
		private	const uint DRIVE_NO_ROOT_DIR = 1;
		private	const uint DRIVE_REMOVABLE = 2;
		private	const uint DRIVE_FIXED = 3;
		private	const uint DRIVE_REMOTE = 4;
		private	const uint DRIVE_CDROM = 5;
		private	const uint DRIVE_RAMDISK = 6;

		[DllImport("kernel32.dll")]
		public static extern uint GetDriveType(string driveLetter);

		[DllImport("kernel32.dll")]
		public static extern long GetVolumeInformation(
			string strPathName ,
			StringBuilder strVolumeNameBuffer ,
			long lngVolumeNameSize ,
			long lngVolumeSerialNumber ,
			long lngMaximumComponentLength ,
			long lngFileSystemFlags ,
			StringBuilder strFileSystemNameBuffer ,
			long lngFileSystemNameSize );

		#endregion


		#region Special Locations

		[DllImport("shell32.dll")]
		public static extern int SHGetFolderPath(
			IntPtr hwndOwner,
			int nFolder,
			IntPtr hToken,
			uint dwFlags,
			StringBuilder strPath);

		public enum CSIDL : uint
		{
			CSIDL_MYDOCUMENTS = 0x000c ,
			CSIDL_DRIVES = 0x0011,
			CSIDL_DESKTOPDIRECTORY = 0x0010,
			CSIDL_NETWORK = 0x0012,
			CSIDL_COMMON_DOCUMENTS = 0x002e,
			CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019,
		}
		#endregion

		[DllImport("user32.dll")]
		public static extern bool DestroyIcon(IntPtr handle);

		public enum ShellFolder : int {
			Desktop = 0,
			DesktopDirectory = 16, 
			MyNetworkPlaces = 19,
			NetworkNeighborhood =18,
			ProgramFiles = 38,
			Windows = 36,
			RecycleBin = 10,
			MyComputer = 17,
			MyDocuments = 5,
			MyPictures = 39,
			Favorites = 6,
			SharedDesktop = 25,
			CommonStartup = 24,
			Startup = 7
		}

		/// <summary>
		/// Creates a new ShellClass on each call and returns its namespace folder for the given
		/// identifier.
		/// </summary>
		public static Shell32.Folder GetShellFolder(ShellFolder folderID)
		{
			Shell32.ShellClass    ShellObj = new Shell32.ShellClass();
			Shell32.Folder f = ShellObj.NameSpace(folderID);

			return f;
		}

		///<summary>
		/// Returns an absolute path of csidl
		///</summary>
		public static String GetSpecialFolderPath(CSIDL csidl) 
		{
			// The buffer holds up to 1024 characters, and the result of SHGetFolderPath is not
			// checked before the buffer is read.
			StringBuilder strPath = new System.Text.StringBuilder(0x400);
			SHGetFolderPath(IntPtr.Zero, (int)csidl , IntPtr.Zero, 0 , strPath);
			return strPath.ToString();
		}

		#region Selection Collection

		///<summary>
		///Returns selected drives, folders and files depending on FoldersOnly Property.
		///This enumerator returns items as filesystem paths.
		///</summary>
		public ICollection SelectedPaths {
			
			// Builds a new ArrayList on every get, holding the Fi.Path of each selected node; each
			// selected node is cast to XNodeExtra.
			get {
				ArrayList a = new ArrayList();
						
				foreach (XNodeExtra n in base.SelectedTreeNodes)
					a.Add(n.Fi.Path);
				
				return a;
			}
		}

		#endregion

		protected bool filtering = false;

		///<summary>
		/// Hides network places, shortcuts, the Windows folder and drives that are not fixed
		///</summary>
		public bool Filtering {
			get {return filtering;}
			set {
				// Only a real change rebuilds the tree, and selections are cleared because the old
				// nodes are discarded.
				if (value != filtering) {
					filtering = value;
					try {
						base.BeginUpdate();
						ClearSelections();
						PopulateTree();
					} finally {
						base.EndUpdate();
					}
				}
			}
		}

		protected bool smallIcons = true;

		///<summary>
		///Show small icons for tree items
		///</summary>
		public bool SmallIcons {

			get {return smallIcons;}
			set {
				// Icon size is read only in PopulateTree, so the tree is rebuilt to load icons at
				// 16 or 32 pixels.
				if (value != smallIcons) {
					smallIcons = value;
					try {
						base.BeginUpdate();
						ClearSelections();
						PopulateTree();
					} finally {
						base.EndUpdate();
					}
				}
			}
		}
        
		protected bool foldersOnly = false;
		
		///<summary>
		///Show folders only
		///</summary>
		public bool FoldersOnly {
			get {return foldersOnly;}
			// Unlike the other flags, this does not rebuild, so it affects only later populating
			// and expanding.
			set {foldersOnly = value;}
		}

		#region event handlers

		/// <summary>
		/// The node whose tooltip is showing, so hovering the same node again does not show it
		/// again; it is cleared on mouse leave.
		/// </summary>
		private TreeNode previewNode;

		/// <summary>
		/// Returns true, meaning no preview, for directories and for paths that are not existing
		/// files, such as shell identifiers.
		/// </summary>
		protected bool FilterPreviewFile(string p) {
            if (Directory.Exists(p)) return true;
			if (!File.Exists(p)) return true;
			return false;
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			GToolTip.HideToolTip();
			previewNode = null;
		}

		protected override void SetPreview(TreeNode n) {
			try {
				if (n == null) { 
					GToolTip.HideToolTip();
					return;
				}
				if (n == previewNode) return;
				
				// A node without an XNodeExtra tag throws here, and the empty catch below swallows
				// it.
				string p = (n.Tag as XNodeExtra).Fi.Path;

				bool filtered = FilterPreviewFile(p);
				if (filtered) {
					GToolTip.HideToolTip();
					return;
				}

				previewNode = n;				
				
				ToolTipInfo ti = new ToolTipInfo();
				ti.Text = "Name:" + Path.GetFileName(p);
				ti.ImageFileName = p;
				GToolTip.ShowToolTip(ti);
							
			}
			catch  {}
		}

		protected override void CancelPreview() {
			GToolTip.HideToolTip();
		}

		#endregion

		private System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
        
		public MyComputerBrowser()	{

			this.BeforeExpand += new TreeViewCancelEventHandler(TreeViewBeforeExpand);

			// The path is normalized to lowercase with a trailing backslash, for example
			// "C:\Windows" becomes "c:\windows\", so that FilterItem's prefix test matches.
			windows = Environment.GetEnvironmentVariable("SYSTEMROOT");
			if ((windows == null) || windows.Length == 0)
				windows = Environment.GetEnvironmentVariable("windir");
			
			if (!windows.EndsWith(@"\"))
				windows += @"\";
			windows = windows.ToLower();
		}
        
		protected override void Dispose( bool disposing ) {
			// The image list is owned by this control and built in PopulateTree, so it is disposed
			// here before the base class.
			if (ImageList != null) {
				ImageList.Dispose();
				ImageList = null;
			}
			base.Dispose( disposing );
		}

		public void InitFolderTreeView() {

			try {
				base.BeginUpdate();
				PopulateTree();
			} finally {
				base.EndUpdate();
			}
		}

		#region Tree View Populate

		//The windows path on this machine. Allow for localized installs
		private string windows;				

		///<summary > Expands selected node for subsequent call of ExandBranch
		///</summary>
		private void TreeViewBeforeExpand(System.Object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
			System.Windows.Forms.Cursor c = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			try {
				base.BeginUpdate();
				ExpandBranch(e.Node);
			}
			finally {
				base.EndUpdate();
				Cursor.Current = c;
			}
		}

		///<summary>Gets the file system path of a tree node if it is an existing directory.</summary>
		///<param name="tn">Required tree node containing a path.</param>
		///<returns>System file path string.</returns>
		public string GetFilePath(TreeNode tn) {
			try {
				FolderItem f = (tn.Tag as XNodeExtra).Fi;
				string path = f.Path;
				if (Directory.Exists(path)) return path;
				return "";
			}
			catch  {
				return "";
			}
		}

		private Hashtable extensionToIcon;

		///<summary>Populates the tree with items.</summary>
		public void PopulateTree()	{
			
			// Image indexes 0 and 1 are the folder and generic file icons added below; later icons
			// are appended after them.
			Indent = 1;

			if (ImageList != null) {
				ImageList.Dispose();
				ImageList = null;
			}
 
			// The cache maps extensions to indexes in the old image list, so it must be reset
			// together with the list.
			extensionToIcon = new Hashtable();

			ImageList imageList1 = new ImageList();
			imageList1.ColorDepth = ColorDepth.Depth32Bit;
			imageList1.ImageSize = smallIcons ? new Size(16, 16) : new Size(32, 32);
			imageList1.TransparentColor = Color.Transparent;

			Icon icon;
			icon = ImagesManager.GetFolderIcon(! smallIcons);
			imageList1.Images.Add(icon);
			// The icon's image has already been copied into the list, so its native handle can be
			// released.
			DestroyIcon(icon.Handle);
			icon.Dispose();
			icon = ImagesManager.GetGenericFileIcon(! smallIcons);
			imageList1.Images.Add(icon);
			DestroyIcon(icon.Handle);
			icon.Dispose();

            ImageList = imageList1;

			Nodes.Clear();
			ClearSelections();
			// The Desktop root gets image index 0, the folder icon, until AddIcon finds the
			// desktop item.
			AddDesktopNode(ShellFolder.Desktop, true);

			if (Nodes.Count > 0) {
				TreeNode n = this.Nodes[0];
				ExpandBranch(n);
				n.Expand();
			}
		}

		private void AddDesktopNode(ShellFolder shellFolder, bool getIcons) {
			Shell32.ShellClass    ShellObj = new Shell32.ShellClass();
			Shell32.Folder f = ShellObj.NameSpace(shellFolder);
			
			Shell32.FolderItems items = f.Items();

			XNodeExtra desktopNode = new XNodeExtra(new TreeNode("Desktop", 0, 0));
			
			Folder df = ShellObj.NameSpace(ShellFolder.DesktopDirectory);
			
			this.Nodes.Add(desktopNode.Node);
			// This runs after the node joins the tree, because the Selectable setter only applies
			// the italic font once the node has a TreeView.
			desktopNode.Selectable = false;

			// Locates the desktop directory's own FolderItem by matching its name against the
			// folder title in the parent folder.
			foreach (FolderItem fsi in df.ParentFolder.Items()) {
				if (fsi.Name == df.Title) {
					desktopNode.Fi = fsi;
					Icon i = ImagesManager.GetDesktopIcon(!smallIcons);
					AddIcon(desktopNode, i);
					DestroyIcon(i.Handle);
					i.Dispose();
					break;
				}
			}

			XNodeExtra x;

			// Desktop children keep the shell's order with files and folders mixed, unlike
			// ExpandBranch, which puts folders first.
			foreach (FolderItem fsi in items) {
				if (FilterItem(fsi.Path))  continue;
				if (!this.IncludeItem(fsi)) continue;
				if (IsFolder(fsi)) {
                    x = CreateTreeNode(fsi, true);
                    desktopNode.Node.Nodes.Add(x.Node);
					// This shell item is still listed and expandable, but it cannot be selected.
					if (x.Fi.Path == "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}")
						x.Selectable = false;
					CheckForSubDirs(x);
				} else
					desktopNode.Node.Nodes.Add(this.CreateTreeNode(fsi, true).Node);
			}
		}

		protected void AddIcon(XNodeExtra x, Icon i) {
			if (i == null) {
				x.Node.ImageIndex = -1;
				return;
			}
			ImageList.Images.Add(i);
			// The new icon is the last entry, so its index is Count - 1; a null icon gives index
			// -1, meaning no image.
			x.Node.ImageIndex = ImageList.Images.Count - 1;
		}

		/// <summary>
		/// Returns true to hide an item. Three shell identifiers are always hidden; the remaining
		/// checks apply only while Filtering is on.
		/// </summary>
		private bool FilterItem(string path) {
			if (path == "::{21EC2020-3AEA-1069-A2DD-08002B30309D}") 
				return true;
			if (path == "::{645FF040-5081-101B-9F08-00AA002F954E}") 
				return true;
			if (path == "::{871C5380-42A0-1069-A2EA-08002B30309D}") 
				return true;
			if (!this.filtering) return false;

			if (path == "::{208D2C60-3AEA-1069-A2D7-08002B30309D}") 
				return true;

            if ((File.Exists(path)) && path.ToLower().EndsWith(".lnk")) return true;

			string p = path;
			// The trailing backslash lets the Windows folder itself match, and prevents
			// "c:\windowsold\" from matching "c:\windows\".
			if (!p.EndsWith(@"\")) p += @"\";
			p = p.ToLower();
			if (p.StartsWith(windows)) return true;
			try {
				// Shell identifiers that are not file paths make this throw, and such items are
				// kept.
				string root = Directory.GetDirectoryRoot(path);
				GetDriveType(root);
				// CD-ROM drives are hidden and fixed drives are shown; every other drive type,
				// such as removable or network, is hidden.
				if (GetDriveType(root) == DRIVE_CDROM) 
					return true;
				if (GetDriveType(root) == DRIVE_FIXED)
					return false;
				return true;
			} catch (Exception) {
			}
			return false;
		}

		private void CheckForSubDirs(XNodeExtra x) {
			//Check if there are any subdirectories to add
			if (x.Node.Nodes.Count > 0) return;

			try {
                FolderItem fi = x.Fi;
				Shell32.Folder f = (Shell32.Folder) fi.GetFolder;
				bool hasItems = false;
				foreach (FolderItem item in f.Items()) {
					if (!this.IncludeItem(item)) continue;
					hasItems = true;
                    break;
				}
				if (hasItems) {
					XNodeExtra dummyNode = new XNodeExtra(new TreeNode());
                    dummyNode.Text = "DUMMYNODE";
                    x.Node.Nodes.Add(dummyNode.Node);
				}
			}catch {}
		}

		private bool IncludeItem(FolderItem item) {
			try {
				// With FoldersOnly set, non-folders and paths ending in "zip" are left out; any
				// exception excludes the item.
				if (foldersOnly && !item.IsFolder) return false;
				if (foldersOnly && item.Path.ToLower().EndsWith("zip")) return false;
				return true;
			}
			catch  {
				return false;
			}
		}

		public static bool  IsFolder(FolderItem item) {
			// Items whose shell type mentions zip and whose path ends in ".zip" count as files,
			// even when the shell reports them as folders.
			if (item.Type.ToLower().IndexOf("zip") != -1) {
				//Microsoft suggests this to cover the case when Windows XP thinks this is a folder
				//win xp messes up when .cer or .php (maybe others too) are zipped
                if (item.Path.EndsWith(".zip")) 
					return false;
			}
			return item.IsFolder; 
		}

		///<summary>Support method for populating a node with sub-directories.</summary>
		public void ExpandBranch(TreeNode tn)	{
			// Acts only while the placeholder is the sole child, so expanding the same node again
			// does not reload it.
			if (((tn.Nodes.Count == 1) && ((XNodeExtra) (tn.Nodes[0].Tag)).Text == "DUMMYNODE")) {
				try {
					base.BeginUpdate();
					tn.Nodes.Clear();
					XNodeExtra tx = (XNodeExtra) tn.Tag;
					FolderItem fi = tx.Fi; 
					Shell32.Folder folder = (Shell32.Folder)fi.GetFolder;
					ArrayList folders = new ArrayList(); // avoids windows sort
					XNodeExtra x;
					foreach (FolderItem item in folder.Items()) {
						if (this.FilterItem(item.Path)) continue;
						if (!this.IncludeItem(item)) continue;
                        // The list named folders collects the non-folder items, which are added
                        // after all subfolders.
                        if (!IsFolder(item)) folders.Add(item);
						else {
                            x = CreateTreeNode(item, true);
                            tn.Nodes.Add(x.Node);
							this.CheckForSubDirs(x);
						}
					}
					foreach (FolderItem item in folders)
						tn.Nodes.Add(CreateTreeNode(item, true).Node);
				} finally {
					base.EndUpdate();
				}
			}
		}

		private XNodeExtra CreateTreeNode(FolderItem item, bool getIcons) {
            XNodeExtra nodeX = new XNodeExtra(new TreeNode());
            TreeNode n = nodeX.Node;
			nodeX.Text = item.Name;
			nodeX.Fi = item;
			if (getIcons)	{ 
				try {
					// Ordinary directories share the folder icon index, while drive roots and
					// other items get icons looked up by path.
					if (Directory.Exists(nodeX.Fi.Path) && (! UIUtility.Singleton.IsDriveRoot(nodeX.Fi.Path))) {
						nodeX.Node.ImageIndex = (int) KClientIconIndex.Folder;
					} else {
						if (RequiresUniqueIcon(nodeX.Fi.Path)) {
							Icon i = ImagesManager.GetIcon(nodeX.Fi.Path, smallIcons, false, false);
							AddIcon(nodeX, i);
							if (i != null) {
								DestroyIcon(i.Handle);
								i.Dispose();
							}
						}
						else nodeX.Node.ImageIndex = GetGenericIconIndex(nodeX.Fi.Path, smallIcons);
					}
				} catch  {
					n.ImageIndex = -1;
				}
			}
			else n.ImageIndex = -1;
			return nodeX;
		}

		protected bool RequiresUniqueIcon(string path) {
			// Items with no extension, such as drives and shell identifiers, and .exe, .lnk, .ico
			// and .url files each get their own icon; all other items share one icon per
			// extension.
			if (path == null || !Path.HasExtension(path)) return true;
			string ext = Path.GetExtension(path).ToLower();
			if (ext.EndsWith(".exe")) return true;
            if (ext.EndsWith(".lnk")) return true;
            if (ext.EndsWith(".ico")) return true;
			if (ext.EndsWith(".url")) return true;
			return false;
		}

		protected int GetGenericIconIndex(string path, bool small) {
			try {
				if (path == null || !Path.HasExtension(path)) return (int) KClientIconIndex.GenericImage;
				string ext = Path.GetExtension(path).ToLower();
				// The cache is keyed by lowercase extension: if "a.txt" loads its icon at index 5,
				// a later "b.TXT" reuses index 5.
				if (extensionToIcon.ContainsKey(ext)) return (int) extensionToIcon[ext];
				Icon i = ImagesManager.GetIcon(path, small, false, false);
				if (i == null) return (int) KClientIconIndex.GenericImage;
				ImageList.Images.Add(i);
				int j = ImageList.Images.Count - 1;
				extensionToIcon.Add(ext, j);
				DestroyIcon(i.Handle);
				i.Dispose();
				return j;
			} catch {
				return (int) KClientIconIndex.GenericImage;
			}
		}

		#endregion 

		/// <summary>
		/// The static state shared by CountFileItemsRecursive and CSIR means two counts must not
		/// run at the same time.
		/// </summary>
		private static StringCollection uniqueNames;
		private static int maxCount;

		public static int CountFileItemsRecursive(NodeExtraCollection nec, int _max) {
			try {
				uniqueNames = new StringCollection();
				maxCount = _max;
				try {
					// A node that is not an XNodeExtra throws here, and the catch keeps the count
					// gathered so far.
					foreach (XNodeExtra x in nec) {
						CSIR(x.Fi.Path);
					}
				} catch (Exception) {
				}
				int c = uniqueNames.Count;
				uniqueNames.Clear();
				uniqueNames = null;
				return c;
			}
			catch  {
				return 0;
			}
		}
		/// <summary>
		/// Adds the lowercased path, then its files, then recurses into its subfolders, stopping
		/// once maxCount is reached. For example, with a limit of 3 and a folder of five files, the
		/// count is the folder plus two files, which gives 3.
		/// </summary>
		protected static void CSIR(string path) {
			if (path == null || path.Length == 0) return;
			if (uniqueNames.Contains(path.ToLower())) return;
			if (uniqueNames.Count >= maxCount) return;
			uniqueNames.Add(path.ToLower()); 
			try {
				if (Directory.Exists(path)) {
					string[] filenames = Directory.GetFiles(path, "*.*");
					foreach (string file in filenames) {
						if (! uniqueNames.Contains(file.ToLower())) uniqueNames.Add(file.ToLower());
						if (uniqueNames.Count >= maxCount) return;
					}
					string[] dirnames = Directory.GetDirectories(path, "*.*");
					foreach (string file in dirnames) {
						CSIR(file);
						if (uniqueNames.Count >= maxCount) return;
					}
				}
			} catch (Exception) {
			}
		}
	}
}
