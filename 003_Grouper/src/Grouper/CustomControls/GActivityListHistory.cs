/*
 * A details-view list of activity items, with one row per ActivityItem and columns for user,
 * activity, category, group and date/time. Initialize builds the columns and registers five image
 * providers, keeping the index each registration returns so cells can name their provider in a
 * GImageIndex. Add tags a new row with its ActivityItem, and UpdateItem(ai) finds the row again by
 * that tag and refills its cells. Image changes reported by the profile provider repaint the list
 * on the UI thread. The context menu and activation are handed to the selected ActivityItem.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Lists a history of activity items, along with their current status 
	/// </summary>
	public class GActivityListHistory : GList
	{
		/// <summary>
		/// Column positions, in the order Initialize adds the columns; UpdateItem indexes SubItems
		/// with the matching numbers.
		/// </summary>
		protected const int kUSER = 0;
		protected const int kITEM = 1;
		protected const int kCATEGORY = 2;
		protected const int kGROUP = 3;
		protected const int kDATETIME = 4;

		protected SysImageListProvider silp;
		protected SysImageListProvider lilp;
		protected ProfileImageProvider pilp;
		protected LocalFileImageProvider lfip;
		protected SharedFileImageProvider sfip;
		/// <summary>
		/// Indexes returned by ThumbnailModeImageProviders.Add; a GImageIndex pairs one of these
		/// with an image index inside that provider.
		/// </summary>
		protected int kSILP;
		protected int kLILP;
		protected int kLFIP;
		protected int kSFIP;
		protected int kPILP;

		private System.ComponentModel.Container components = null;

		public GActivityListHistory()
		{
			InitializeComponent();
			Initialize();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		protected void Initialize()
		{
			GColumn col = new GColumn("User");
			col.MinWidth = col.Width = 85;
			Columns.Add(col);
			col = new GColumn("Activity");
			col.MinWidth = 200;
			col.Width = 250;
			Columns.Add(col);
			col = new GColumn("Category");
			col.MinWidth = col.Width = 85;
			Columns.Add(col);
			col = new GColumn("Group");
			col.MinWidth = col.Width = 85;
			Columns.Add(col);
			col = new GColumn("Date and Time");
			col.MinWidth = col.Width = 85;
			Columns.Add(col);

			ViewMode = GList.ViewModes.Details;

			ItemHeight = 32;
			HeaderHeight = 20;
			LargeDetails = true;
			AllowViewMenu = false;

			silp = new SysImageListProvider();
			silp.ImageListSize = SysImageListSize.smallIcons;
			silp.IconSize = new Size(16, 16);
			kSILP = ThumbnailModeImageProviders.Add(silp);
			lilp = new SysImageListProvider();
			lilp.ImageListSize = SysImageListSize.largeIcons;
			lilp.IconSize = new Size(32, 32);
			kLILP = ThumbnailModeImageProviders.Add(lilp);
			lfip = new LocalFileImageProvider();
			kLFIP = ThumbnailModeImageProviders.Add(lfip);
			sfip = new SharedFileImageProvider();
			kSFIP = ThumbnailModeImageProviders.Add(sfip);
			pilp = new ProfileImageProvider();
			pilp.DisplaySize = new Size(50,50);
			// Subscribe to image changes so late-loading profile images trigger a repaint.
			pilp.OnGroupImageChanged+=new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged);
			pilp.OnUserImageChanged+=new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged);
			kPILP = ThumbnailModeImageProviders.Add(pilp);

			OnAddContextMenuItems += new GList.GList_AddContextMenuItems(GActivityListHistory_OnAddContextMenuItems);
			ActivateItems += new GList.GList_ActivationDelegate(GActivityListHistory_ActivateItems);
			foreach (GColumn c in Columns)
			{
				c.LargeImages = true;
			}
		}

		public void Add(ActivityItem ai)
		{
			GItem item = new GItem();
			item.Tag = ai;
			// Cells are filled before the row joins Items, so the row appears with its text set.
			UpdateItem(ai, item);
			Items.Add(item);
		}

		public void UpdateItem(ActivityItem ai)
		{
			// The row is found by its Tag; the overload below returns without change when either
			// the activity or the row is null.
			GItem item = FindTag(ai);
			UpdateItem(ai, item);
		}

		protected void UpdateItem(ActivityItem ai, GItem item)
		{
			if (ai == null || item == null) return;
			item.SubItems[0].Text = ai.TitleString;
			item.SubItems[1].Text = ai.Message;
			// The raw Time is kept in the Tag, and the formatted string is what is shown.
			item.SubItems[4].Tag = ai.Time;
			item.SubItems[4].Text = ai.DateTimeString;
			// If the group lookup returns null, the group cell keeps its earlier text and image.
			Grouper.Network.Group g = App.AppInstance.ConnManager.GetGroup(ai.Parameters.GroupID);
			if (g != null)
			{
				// pilp.AddGroup gives the group's image slot within the profile provider, found
				// through kPILP.
				item.SubItems[3].ThumbnailsModeImageIndexes[0] = new GImageIndex(kPILP, pilp.AddGroup(g));
				item.SubItems[3].Text = g.Name;
			}
			Grouper.Network.User u = App.AppInstance.ConnManager.GetUser(ai.UserID);
			if (u != null)
			{
				// Only the user cell's image is set here; its text is the item's title.
				item.SubItems[0].ThumbnailsModeImageIndexes[0] = new GImageIndex(kPILP, pilp.AddUser(u));
			}
		}
		private void pilp_OnUserImageChanged(Grouper.Network.User u)
		{
			// The event may come from another thread; BeginInvoke reposts this same handler to the
			// UI thread without waiting for it.
			if (this.InvokeRequired)
			{
				ProfileImageProvider.UserImageChangedDelegate d = new ProfileImageProvider.UserImageChangedDelegate(pilp_OnUserImageChanged);
				BeginInvoke(d, new object[1] { u });
				return;
			}
			// Repaint only when visible.
			if (this.Visible)
				Invalidate();
		}

		private void pilp_OnGroupImageChanged(Grouper.Network.Group g)
		{
			if (this.InvokeRequired)
			{
				ProfileImageProvider.GroupImageChangedDelegate d = new ProfileImageProvider.GroupImageChangedDelegate(pilp_OnGroupImageChanged);
				BeginInvoke(d, new object[1] { g });
				return;
			}
			if (this.Visible)
				Invalidate();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		private void GActivityListHistory_OnAddContextMenuItems(ContextMenu m)
		{
			// The menu entries come from the selected activity item.
			if (SelectedTag != null)
			{
				(SelectedTag as ActivityItem).SetMenuItems(m);
			}
		}

		private void GActivityListHistory_ActivateItems()
		{
			// Activation runs the item's action for its message area.
			if (SelectedTag != null)
			{
				(SelectedTag as ActivityItem).TakeAction(ActivityItem.ActionArea.Message);
			}
		}
	}
}
