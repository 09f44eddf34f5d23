using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Grouper.Network;
using Grouper.Sharing;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Browser of shared folders (a membership of a user in a group, or a folder in it): the list
	/// shows the folder's children (IBrowseItem tags; name, owner, size, date), a double-click opens
	/// a folder or activates (downloads or opens) the items, the up button goes to the parent.
	/// It also picks local files to share and shares them into the current folder.
	/// </summary>
	public class GShareBrowser : GSplitBrowser
	{
		public delegate void BeforeBrowseDelegate(IBrowseFolder f);
		public delegate void AfterBrowseDelegate(IBrowseFolder f);

		public event BeforeBrowseDelegate OnBeforeBrowse;
		public event AfterBrowseDelegate OnAfterBrowse;

		protected const int kNAME = 0;
		protected const int kOWNER = 1;
		protected const int kSIZE = 2;
		protected const int kDATE = 3;

		protected IBrowseFolder currentFolder;
		protected bool groupMembersAsRoot = true;

		private static Brush sbProgressNonLAN = new SolidBrush(UIPalette.Singleton.ItemText);
		private static Brush sbProgressLAN = new SolidBrush(UIPalette.Singleton.OrangeSelection);
		private static Pen bpProgress = new Pen(UIPalette.Singleton.ItemText, 1f);

		public GShareBrowser()
		{
			list.Columns.Add(new GColumn("Name", 200, StringAlignment.Near));
			list.Columns.Add(new GColumn("Owner", 120, StringAlignment.Near));
			list.Columns.Add(new GColumn("Size", 70, StringAlignment.Far));
			list.Columns.Add(new GColumn("Date Shared", 120, StringAlignment.Near));
			GSharedObjectViewer viewer = new GSharedObjectViewer();
			viewer.Browser = this;
			SetObjectViewer(viewer);
			guiNavUp.ElementClicked += new GUIElement.ClickDelegate(OnNavUpClicked);
			list.ActivateItems += new GList.GList_ActivationDelegate(OnListActivated);
			list.OnAddContextMenuItems += new GList.GList_AddContextMenuItems(list_OnAddContextMenuItems);
			if (App.BrowseMgr != null)
			{
				App.BrowseMgr.RefreshCompleteEvent += OnRefreshComplete;
				App.BrowseMgr.UpdateFolderEvent += delegate(IBrowseFolder folder, bool fSort) { OnRefreshComplete(folder); };
			}
		}

		#region Properties
		/// <summary>
		/// The folder shown; setting it only records it (Browse shows it).
		/// </summary>
		[Browsable(false)]
		public IBrowseFolder CurrentFolder
		{
			get { return currentFolder; }
			set { currentFolder = value; }
		}

		/// <summary>
		/// The up button stops at the membership (the member's root folder in the group).
		/// </summary>
		[Category("Grouper")]
		public bool GroupMembersAsRoot
		{
			get { return groupMembersAsRoot; }
			set { groupMembersAsRoot = value; }
		}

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
		/// The selected browse items.
		/// </summary>
		[Browsable(false)]
		public ArrayList SelectedItems
		{
			get { return list.SelectedTags; }
		}
		#endregion

		#region Browsing
		/// <summary>
		/// Shows the children of folder (nothing for null), folders first by name.
		/// </summary>
		public void Browse(IBrowseFolder folder)
		{
			if (OnBeforeBrowse != null)
				OnBeforeBrowse(folder);
			if (currentFolder != null && currentFolder != folder)
				currentFolder.OnStopBrowsing();
			currentFolder = folder;
			using (list.GetUpdateContext())
			{
				list.Clear();
				if (folder != null)
				{
					folder.BeginRefresh();
					foreach (IBrowseItem item in folder.Children)
						list.Items.Add(MakeItem(item));
					list.CustomComparer = new FoldersFirstComparer();
					if (list.SortColumn < 0)
					{
						list.SortColumn = kNAME;
						list.SortDirection = GList.SortDirections.Up;
					}
				}
			}
			if (OnAfterBrowse != null)
				OnAfterBrowse(folder);
		}

		/// <summary>
		/// A remote folder's listing (or a search's results) came after Browse showed what was
		/// known, or the folder changed (files shared into it): the list shows the folder's
		/// children again, on the window's thread.
		/// </summary>
		private void OnRefreshComplete(IBrowseFolder folder)
		{
			if (folder != currentFolder || !IsHandleCreated)
				return;
			BeginInvoke(new MethodInvoker(delegate
			{
				if (folder != currentFolder)
					return;
				using (list.GetUpdateContext())
				{
					list.Clear();
					foreach (IBrowseItem item in folder.Children)
						list.Items.Add(MakeItem(item));
				}
			}));
		}

		/// <summary>
		/// Shows what user shares in group.
		/// </summary>
		public void BrowseMembership(User user, Group group)
		{
			IBrowseFolder f = App.BrowseMgr.GetMembership(user, group);
			if (f != null)
				Browse(f);
		}

		protected GItem MakeItem(IBrowseItem item)
		{
			// the rows are GItemBrowser, as the pickers and drag targets that read GrouperItem take them
			GItemBrowser gi = new GItemBrowser();
			gi.Text = item.Name;
			gi.Tag = gi.GrouperItem = item;
			gi.SubItems[kOWNER].Text = item.Owner == null ? "" : item.Owner.DisplayName;
			bool folder = item is IBrowseFolder;
			if (!folder && item.HasProperty(ItemProperties.Size))
			{
				gi.SubItems[kSIZE].Text = item.FormatProperty(ItemProperties.Size);
				gi.SubItems[kSIZE].Tag = item.GetProperty(ItemProperties.Size);
			}
			// a remote item listed without its date has none to cast
			DateTime date = item is BriraRex.Browsing.RemoteFile && !item.HasProperty(ItemProperties.DateShared) ? DateTime.MinValue : item.DateShared;
			gi.SubItems[kDATE].Text = date == DateTime.MinValue ? "" : date.ToString("g");
			gi.SubItems[kDATE].Tag = date;
			return gi;
		}

		private class FoldersFirstComparer : GICompare
		{
			public int CompareGItems(GList list, GItem g1, GItem g2, int column)
			{
				bool f1 = g1.Tag is IBrowseFolder, f2 = g2.Tag is IBrowseFolder;
				if (f1 != f2)
					return f1 ? -1 : 1;
				object ta = g1.SubItems[column].Tag;
				object tb = g2.SubItems[column].Tag;
				if (ta is IComparable && tb != null && ta.GetType() == tb.GetType())
					return ((IComparable)ta).CompareTo(tb);
				return String.Compare(g1.SubItems[column].Text, g2.SubItems[column].Text, true);
			}
		}

		private void OnNavUpClicked(object sender, EventArgs e)
		{
			if (currentFolder == null)
				return;
			if (groupMembersAsRoot && currentFolder is IBrowseMembership)
				return;
			IBrowseFolder parent = currentFolder.ParentFolder;
			if (parent != null)
				Browse(parent);
		}

		private void OnListActivated()
		{
			ArrayList items = list.SelectedTags;
			if (items.Count == 1 && items[0] is IBrowseFolder)
			{
				Browse((IBrowseFolder)items[0]);
				return;
			}
			foreach (IBrowseItem item in items)
				ActivateItem(item, false, null);
		}
		#endregion

		#region Activation
		/// <summary>
		/// Opens a folder in the browser, gives a song to the player, or activates an item (opens a
		/// local one, downloads a remote one into strPath or, without one, the user's downloads folder). Returns whether a
		/// transfer started.
		/// </summary>
		public bool ActivateItem(IBrowseItem item, bool fAlwaysShowTransfers, string strPath)
		{
			if (item == null)
				return false;
			if (item is IBrowseFolder)
			{
				Browse((IBrowseFolder)item);
				return false;
			}
			// a song goes to the player, which plays it from its owner
			if (item is IMusicItem)
			{
				GMediaPlayer.MediaPlayer.AddMusicItem(item as IMusicItem, true, true, true);
				return false;
			}
			return item.Activate(strPath, null, true, false) && (fAlwaysShowTransfers || item.Downloadable);
		}

		/// <summary>
		/// Activates the items of a membership named by their ids.
		/// </summary>
		public static void ActivateItems(IBrowseMembership membership, ICollection items)
		{
			if (membership == null || items == null)
				return;
			foreach (object o in items)
			{
				IBrowseItem item = o as IBrowseItem;
				if (item == null && o is ItemLUID)
					item = membership.FindItem((ItemLUID)o);
				if (item != null && !(item is IBrowseFolder))
					item.Activate(null, null, true, false);
			}
		}

		/// <summary>
		/// Draws a transfer's progress bar: the done part filled (orange over the LAN), then the frame.
		/// </summary>
		public static void PaintProgress(PaintEventArgs e, int percent, Rectangle r, ConnectionTypes ct)
		{
			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			float w = r.Width / 100f * Math.Max(0, Math.Min(100, percent));
			e.Graphics.FillRectangle(ct == ConnectionTypes.LAN ? sbProgressLAN : sbProgressNonLAN, r.X, r.Y, w, r.Height);
			e.Graphics.DrawRectangle(bpProgress, r);
		}

		/// <summary>
		/// The commands for the selected items: open and download.
		/// </summary>
		public void list_OnAddContextMenuItems(ContextMenu m)
		{
			ArrayList items = list.SelectedTags;
			if (items.Count == 0)
				return;
			m.MenuItems.Add(new GUIElement("&Open", new GUIElement.ClickDelegate(OnOpenSelected)).GetMenuItem());
			if (currentFolder != null && currentFolder.ParentFolder != null && !(groupMembersAsRoot && currentFolder is IBrowseMembership))
				m.MenuItems.Add(new GUIElement("&Up to parent folder", new GUIElement.ClickDelegate(OnNavUpClicked)).GetMenuItem());
		}

		private void OnOpenSelected(object sender, EventArgs e)
		{
			OnListActivated();
		}
		#endregion

		#region Sharing
		/// <summary>
		/// Lets the user pick local files to share, starting in path; returns their paths, or null
		/// when cancelled. allowFolders lets whole folders be picked.
		/// </summary>
		public ArrayList RunSharePicker(string path, bool allowFolders)
		{
			using (GFilePicker picker = new GFilePicker())
			{
				picker.MultiSelect = true;
				picker.ShowLocal = picker.OpenDialog = true;
				picker.AllowFolders = allowFolders;
				picker.ActionText = "&Share";
				if (path != null && path.Length > 0)
					picker.LocalPath = path;
				if (UIUtility.Singleton.ShowDialogSmart(picker) != DialogResult.OK)
					return null;
				return picker.LocalSelections();
			}
		}

		/// <summary>
		/// Lets the user pick one video for the signature video; returns its path in a list, or null.
		/// </summary>
		public ArrayList RunSignatureVideoPicker()
		{
			using (GFilePicker picker = new GFilePicker())
			{
				picker.MultiSelect = false;
				picker.ShowLocal = picker.OpenDialog = true;
				picker.ActionText = "&Choose";
				picker.SetFilter(GFilePicker.FilterTypes.Videos | GFilePicker.FilterTypes.AllFiles, GFilePicker.FilterTypes.Videos);
				if (UIUtility.Singleton.ShowDialogSmart(picker) != DialogResult.OK)
					return null;
				return picker.LocalSelections();
			}
		}

		/// <summary>
		/// Shares files into the current folder (one of the user's own); the new shared items are
		/// added to itemsAdded. Shows progress when showFeedback is set.
		/// </summary>
		public void ShareFiles(ICollection files, bool showFeedback, ArrayList itemsAdded)
		{
			SharedFolder folder = currentFolder as SharedFolder;
			if (folder == null || !folder.IsWriteable || folder.Owner != App.AppInstance.CurrentUser)
			{
				EWM.ShowWarning("This is not one of your shared folders! You cannot add files here.", "Invalid Selection");
				return;
			}
			if (showFeedback)
			{
				using (ShareFeedbackForm sff = new ShareFeedbackForm())
				{
					sff.Show();
					sff.running = true;
					folder.AddFiles(files, sff, itemsAdded);
					sff.running = false;
					sff.Close();
				}
			}
			else
				folder.AddFiles(files, new DummyIShareFeedback(), itemsAdded);
			Browse(folder);
		}

		/// <summary>
		/// Stops sharing items of the user's own folders. When one item is not in such a folder,
		/// nothing is removed and the user is warned.
		/// </summary>
		public void UnshareItems(ICollection items)
		{
			if (items == null || items.Count == 0)
			{
				EWM.ShowWarning("Please select the files or folders you no longer wish to share.", "Invalid Selection");
				return;
			}
			Hashtable byFolder = new Hashtable();
			foreach (IBrowseItem item in items)
			{
				ContainerItem parent = item.ParentFolder as ContainerItem;
				if (parent == null || !parent.IsWriteable || parent.Owner != App.AppInstance.CurrentUser)
				{
					EWM.ShowWarning("This is not one of your shared folders! You cannot remove these files.", "Invalid Selection");
					return;
				}
				ArrayList a = (ArrayList)byFolder[parent];
				if (a == null)
					byFolder[parent] = a = new ArrayList();
				a.Add(item);
			}
			int removed = 0;
			foreach (DictionaryEntry e in byFolder)
			{
				ArrayList a = (ArrayList)e.Value;
				((ContainerItem)e.Key).RemoveChildren(a);
				removed += a.Count;
			}
			if (removed != 0)
				App.AppInstance.HostSettings.Stats.IncrNewUnsharedItems(removed);
			if (currentFolder != null)
				Browse(currentFolder);
		}
		#endregion
	}
}
