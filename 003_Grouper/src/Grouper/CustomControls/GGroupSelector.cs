/*
 * Shows the current user's groups in a checkbox list so that one or more can be chosen. OnLoad
 * builds four columns in the order the kNAME to kDATE indexes expect, adds one row per group, and
 * registers each group's and creator's picture with a ProfileImageProvider. When the provider
 * reports a changed image, the handlers move to the UI thread if needed and repaint the list.
 * SelectedGroups reads the list's checked tags. OnClosing refuses an OK close while groups are
 * listed but none is checked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using BriraRex.Core;
using Grouper.Network;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GGroupSelector.
	/// </summary>
	public class GGroupSelector : GButtonDialog
	{
		/// <summary>
		/// Row height in OnLoad is this plus 2, so 40 gives 42-pixel rows.
		/// </summary>
		protected const int kIMAGE_SIZE = 40;
		/// <summary>
		/// Sub-item indexes; these must match the order in which OnLoad adds columns (Group,
		/// Description, Owner, Date Created).
		/// </summary>
		protected const int kNAME = 0;
		protected const int kDESC = 1;
		protected const int kOWNER = 2;
		protected const int kDATE = 3;
		private Grouper.CustomControls.TextRegion textRegion1;
		private Grouper.CustomControls.GrouperBox grouperBox1;
		private Grouper.CustomControls.TextRegion allLink;
		private Grouper.CustomControls.TextRegion clearLink;
		private Grouper.CustomControls.GList list;
		/// <summary>
		/// Created in OnLoad, so it is null until the form loads.
		/// </summary>
		protected ProfileImageProvider pilp;


		/// <summary>
		/// Reflects the checkboxes at the moment of reading; OnClosing uses it to validate an OK
		/// close.
		/// </summary>
		public ArrayList SelectedGroups
		{
			get
			{
				return this.list.CheckedTags;
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GGroupSelector()
		{	
			// Fix the FPU for known MS Bugs (Call for every new thread)
			BriraRex.Core.App.FixFPU();		
	
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// NCM may be null, in which case the min/max setting is skipped.
			if (this.NCM != null)
			{
				this.NCM.ShowMinMax = true;
			}
			// OK stays enabled from the start; an empty selection is caught in OnClosing rather
			// than by disabling OK.
			this.EnableOK();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		protected override void OnLoad(EventArgs e)
		{
			// Only this first column gets checkboxes.
			GColumn gc = new GColumn("Group");			
			gc.MinWidth = 100;
			gc.Width = 180;
			gc.Checkboxes = true;
			this.list.Columns.Add(gc);

			gc = new GColumn("Description");
			gc.MinWidth = 100;
			gc.Width = 160;
			this.list.Columns.Add(gc);

			gc = new GColumn("Owner");
			gc.MinWidth = 100;
			gc.Width= 130;
			this.list.Columns.Add(gc);

			gc = new GColumn("Date Created");
			gc.Width = 100;
			gc.MinWidth = 100;
			this.list.Columns.Add(gc);

			this.list.ItemHeight = kIMAGE_SIZE + 2;
			this.pilp = new ProfileImageProvider();
			this.pilp.DisplaySize = new Size(kIMAGE_SIZE, kIMAGE_SIZE);
			// Handlers are attached before AddGroup/AddUser, so images the provider reports later
			// still cause a repaint.
			this.pilp.OnGroupImageChanged += new ProfileImageProvider.GroupImageChangedDelegate(this.pilp_OnGroupImageChanged);
			this.pilp.OnUserImageChanged += new ProfileImageProvider.UserImageChangedDelegate(this.pilp_OnUserImageChanged);

			this.list.ThumbnailModeImageProviders.Add(this.pilp);
			this.list.DetailsModeImageProviders.Add(this.pilp);

			// With no app instance or user, the list stays empty, and OnClosing then lets OK
			// through with nothing selected.
			if (null != App.AppInstance && null != App.AppInstance.CurrentUser)
			{
				foreach(Group g in App.AppInstance.CurrentUser.Groups)
				{
					// Add the items and subitemsinto the list
					GItem	gi = new GItem(g.Name, g);
					gi.SubItems[GGroupSelector.kDESC].Text	= g.Description;
					gi.SubItems[GGroupSelector.kOWNER].Text = g.Creator.Nickname;
					gi.SubItems[GGroupSelector.kDATE].Text	= g.DateCreated.ToString("MM/dd/yyyy");
					// The SubItems are arrays of legal group imge indexes
					gi.SubItems[GGroupSelector.kNAME].ThumbnailsModeImageIndexes.Add(
						new GImageIndex(0, this.pilp.AddGroup(g)));
					gi.SubItems[GGroupSelector.kNAME].DetailsModeImageIndexes.Add(
						new GImageIndex(0, this.pilp.AddGroup(g)));
				
					gi.SubItems[GGroupSelector.kOWNER].ThumbnailsModeImageIndexes.Add(
						new GImageIndex(0, this.pilp.AddUser(g.Creator)));
					gi.SubItems[GGroupSelector.kOWNER].DetailsModeImageIndexes.Add(
						new GImageIndex(0, this.pilp.AddUser(g.Creator)));
					this.list.Items.Add(gi);
				}
			}
			// The base load runs only after the list is filled.
			base.OnLoad (e);
		}

		#region THUMBNAIL EVENT HANDLERS ===========================================
		private void pilp_OnUserImageChanged(User u)
		{		
			// Invalidate the screen to re-render the user
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new ProfileImageProvider.UserImageChangedDelegate(this.pilp_OnUserImageChanged), new object[]{u});
			}
			else
			{
				this.list.Invalidate();
			}
		}

		private void pilp_OnGroupImageChanged(Group g)
		{
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new ProfileImageProvider.GroupImageChangedDelegate(this.pilp_OnGroupImageChanged), new object[]{g});
			}
			else
			{
				// Invalidate the screen to re-render the group
				this.list.Invalidate();
			}
		}
		#endregion ================================================================

		protected override void OnClosing(CancelEventArgs e)
		{
			// All three must hold: OK was pressed, nothing is checked, and there was something to
			// check.
			if(	DialogResult.OK == this.DialogResult		&& 
				0 == this.SelectedGroups.Count				&& 
				0 < this.list.Items.Count)
			{
				EWM.MessageBox("You must select at least one group.", "Group Selection Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
				// Clearing the result keeps the dialog from reporting OK while it stays open.
				this.DialogResult = DialogResult.None;
				return;
			}
			base.OnClosing (e);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.clearLink = new Grouper.CustomControls.TextRegion();
			this.allLink = new Grouper.CustomControls.TextRegion();
			this.list = new Grouper.CustomControls.GList();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Dock = System.Windows.Forms.DockStyle.Top;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(12, 12);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(645, 25);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 3;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "Please use the check boxes to select one or more groups to apply this action to.";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.clearLink);
			this.grouperBox1.Controls.Add(this.allLink);
			this.grouperBox1.Controls.Add(this.list);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(12, 37);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(645, 220);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Your Private Groups";
			// 
			// clearLink
			// 
			this.clearLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.clearLink.BackColor = System.Drawing.Color.Transparent;
			this.clearLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.clearLink.HAlign = System.Drawing.StringAlignment.Near;
			this.clearLink.HoverFont = null;
			this.clearLink.ImageBorder = 2;
			this.clearLink.ImageSize = new System.Drawing.Size(0, 0);
			this.clearLink.Location = new System.Drawing.Point(92, 194);
			this.clearLink.Name = "clearLink";
			this.clearLink.Size = new System.Drawing.Size(59, 17);
			this.clearLink.StringTrimming = System.Drawing.StringTrimming.None;
			this.clearLink.TabIndex = 2;
			this.clearLink.Text = "Clear All";
			this.clearLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.clearLink.VAlign = System.Drawing.StringAlignment.Near;
			this.clearLink.Click += new System.EventHandler(this.OnClearAll);
			// 
			// allLink
			// 
			this.allLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.allLink.BackColor = System.Drawing.Color.Transparent;
			this.allLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.allLink.HAlign = System.Drawing.StringAlignment.Near;
			this.allLink.HoverFont = null;
			this.allLink.ImageBorder = 2;
			this.allLink.ImageSize = new System.Drawing.Size(0, 0);
			this.allLink.Location = new System.Drawing.Point(18, 194);
			this.allLink.Name = "allLink";
			this.allLink.Size = new System.Drawing.Size(62, 17);
			this.allLink.StringTrimming = System.Drawing.StringTrimming.None;
			this.allLink.TabIndex = 1;
			this.allLink.Text = "Select All";
			this.allLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.allLink.VAlign = System.Drawing.StringAlignment.Near;
			this.allLink.Click += new System.EventHandler(this.OnSelectAll);
			// 
			// list
			// 
			this.list.AllowColumnReorder = false;
			this.list.AllowContextMenu = false;
			this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.list.ComboSelect = false;
			this.list.CustomComparer = null;
			this.list.DrawSubItemImageMoreDetails = false;
			this.list.EnableInsertCursor = false;
			this.list.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.list.Gallery = false;
			this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Vertical;
			this.list.HeaderHeight = 22;
			this.list.ImageSize = 60;
			this.list.InsertCursorId = -1;
			this.list.ItemHeight = 20;
			this.list.KeepOne = false;
			this.list.LargeDetails = false;
			this.list.Location = new System.Drawing.Point(14, 26);
			this.list.MultiSelect = true;
			this.list.Name = "list";
			this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
			this.list.ShowColumnHeaders = true;
			this.list.ShowSelection = false;
			this.list.Size = new System.Drawing.Size(615, 161);
			this.list.SortColumn = -1;
			this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
			this.list.SubItemRenderer = null;
			this.list.TabIndex = 0;
			this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			// 
			// GGroupSelector
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(669, 305);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.textRegion1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "GGroupSelector";
			this.Text = "Select Private Groups";
			this.Controls.SetChildIndex(this.textRegion1, 0);
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Both links only change checkboxes, which SelectedGroups reads.
		/// </summary>
		private void OnSelectAll(object sender, System.EventArgs e)
		{
			this.list.CheckAll();
		}

		private void OnClearAll(object sender, System.EventArgs e)
		{
			this.list.ClearChecks();
		}

	}
}
