/*
 * Dialog that builds a Glog entry for posting. The constructor makes a blank item stamped with the
 * current user and server time, and ReplyTo or Modify can preset it before the dialog is shown.
 * The item's shared-item list and the on-screen ShareList are updated together by AddFiles, the
 * add button and the remove handler. Entries are matched by ID to avoid duplicates, and the add
 * button limits the list to 20. When OK is pressed, OnClosing rejects blank input, and GetGlogItem
 * then copies the subject and message into the item.
 */
using System;
using System.Drawing;
using System.Web;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using IWRL = IWshRuntimeLibrary;

using Grouper.Sharing;
using Grouper.Network;
using Grouper.CustomControls;


using BriraRex.Glog;

namespace BriraRex.Forms
{
	/// <summary>
	/// Dialog for composing or editing a Glog entry.
	/// </summary>
	/// 
	public class GlogPoster : GButtonDialog
	{
		/// <summary>
		/// Backing field for Group, which is handed to the SharePicker so it knows which group to
		/// browse.
		/// </summary>
		protected Group group;
		public Group Group { 
			get { 
				return group;
			}
			set { 
				group = value;
			}
		}

		private TextBox messageBox;
		private TextBox subjectBox;
		private ShareList shareList;
		private BitmapButton addButton;
		private BitmapButton removeButton;
		private GrouperBox priterenBox1;
		private GrouperBox priterenBox2;
		private System.Windows.Forms.Label textRegion2;
		private System.Windows.Forms.Label textRegion1;
		private System.Windows.Forms.Panel panel2;

		/// <summary>
		/// The entry being built; Item returns it as is, without copying the text boxes into it the
		/// way GetGlogItem does.
		/// </summary>
		protected BriraRex.Glog.GlogItem	item;
		public	BriraRex.Glog.GlogItem	Item { get { return item; } }

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string initialSubject = String.Empty;
		private string initialMessage = String.Empty;

		public GlogPoster()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// OK / Cancel
			EnableOK("&Post");

			if (DesignMode) 
				return;

			// The title and text start empty and the parent is null, so the entry is a top-level
			// post unless ReplyTo sets a parent.
			item = new BriraRex.Glog.GlogItem(BriraRex.Core.App.AppInstance.CurrentUser, String.Empty, String.Empty, BriraRex.Core.App.AppInstance.ConnManager.ServerTime, null);

			shareList.list.SelectionChanged += new GList.GList_SelectionChangedDelegate(OnSelectionChanged);
		}

		/// <summary>
		/// Allows other forms to setup a glog entry resposne
		/// Must be called when the dialog is not yet shown
		/// </summary>
		public void ReplyTo(GlogItem gi)
		{
			// The reply is linked to its parent, and the subject gets a prefix: a parent titled
			// "Budget" gives "RE: Budget".
			item.parent = gi;
			item.title = string.Format("RE: {0}", gi.title);
			subjectBox.Text = item.title;

			initialSubject = item.title;
		}

		/// <summary>
		/// Allows other forms to setup an existing entry for modification
		/// </summary>
		/// <param name="gi"></param>
		public void Modify(GlogItem gi)
		{
			// The given entry replaces the current one completely, so a parent set earlier by
			// ReplyTo is lost.
			item = gi;
			this.messageBox.Text = gi.text;
			this.subjectBox.Text = gi.title;

			// Only the list control needs filling here, because the entry's sharedItems already
			// hold these references.
			ArrayList gis = new ArrayList();
			foreach(ItemReference ir in gi.sharedItems)
				gis.Add(ir.item);

			this.shareList.AddItems(gis);
		}

		/// <summary>
		/// Adds the given items to the entry, skipping those already referenced.
		/// </summary>
		/// <param name="files">List of items to add</param>
		public void AddFiles(ArrayList files) 
		{
			// The loop runs over a copy because items are removed from files inside it, and
			// changing an ArrayList while enumerating it throws. Items already in the entry are
			// removed from the caller's list, and a repeat within the same batch is also dropped
			// because the first copy has just been added. This path does not apply the 20-item
			// limit.
			foreach(IBrowseItem bi in new ArrayList(files)) {
				if (!ContainsSharedItem(bi)) {
                    ItemReference ir = new ItemReference();
					ir.item = bi;
					item.sharedItems.Add(ir);
				} else {
					files.Remove(bi);
				}
			}
			
			shareList.AddItems(files);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
            this.messageBox = new System.Windows.Forms.TextBox();
            this.subjectBox = new System.Windows.Forms.TextBox();
            this.addButton = new Grouper.CustomControls.BitmapButton();
            this.removeButton = new Grouper.CustomControls.BitmapButton();
            this.priterenBox1 = new Grouper.CustomControls.GrouperBox();
            this.textRegion1 = new System.Windows.Forms.Label();
            this.textRegion2 = new System.Windows.Forms.Label();
            this.priterenBox2 = new Grouper.CustomControls.GrouperBox();
            this.shareList = new Grouper.CustomControls.ShareList();
            this.panel2 = new System.Windows.Forms.Panel();
            this.priterenBox1.SuspendLayout();
            this.priterenBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // messageBox
            // 
            this.messageBox.AcceptsReturn = true;
            this.messageBox.BackColor = System.Drawing.Color.White;
            this.messageBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.messageBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageBox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.messageBox.ForeColor = System.Drawing.Color.Black;
            this.messageBox.Location = new System.Drawing.Point(12, 79);
            this.messageBox.MaxLength = WM_PRITEREN_ACTIVATE_GDIALOG;
            this.messageBox.Multiline = true;
            this.messageBox.Name = "messageBox";
            this.messageBox.Size = new System.Drawing.Size(580, 73);
            this.messageBox.TabIndex = 3;
            this.messageBox.Text = "";
            // 
            // subjectBox
            // 
            this.subjectBox.BackColor = System.Drawing.Color.White;
            this.subjectBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.subjectBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.subjectBox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.subjectBox.ForeColor = System.Drawing.Color.Black;
            this.subjectBox.Location = new System.Drawing.Point(12, 40);
            this.subjectBox.MaxLength = 256;
            this.subjectBox.Name = "subjectBox";
            this.subjectBox.Size = new System.Drawing.Size(580, 21);
            this.subjectBox.TabIndex = 1;
            this.subjectBox.Text = "";
            // 
            // addButton
            // 
            this.addButton.BackColor = System.Drawing.Color.Transparent;
            this.addButton.CapInset = 2;
            this.addButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.addButton.ForceDown = false;
            this.addButton.Location = new System.Drawing.Point(0, 4);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(88, 27);
            this.addButton.TabIndex = 0;
            this.addButton.Text = "Add Items ...";
            this.addButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.BackColor = System.Drawing.Color.Transparent;
            this.removeButton.CapInset = 2;
            this.removeButton.Enabled = false;
            this.removeButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.removeButton.ForceDown = false;
            this.removeButton.Location = new System.Drawing.Point(100, 4);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(94, 27);
            this.removeButton.TabIndex = 1;
            this.removeButton.Text = "Remove Items";
            this.removeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.removeButton.UserClicked += new System.EventHandler(this.OnRemoveItems);
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // priterenBox1
            // 
            this.priterenBox1.BackColor = System.Drawing.Color.Transparent;
            this.priterenBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.messageBox,
                                                                                      this.textRegion1,
                                                                                      this.subjectBox,
                                                                                      this.textRegion2});
            this.priterenBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.priterenBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.priterenBox1.Location = new System.Drawing.Point(12, 12);
            this.priterenBox1.Name = "priterenBox1";
            this.priterenBox1.Size = new System.Drawing.Size(604, 164);
            this.priterenBox1.TabIndex = 0;
            this.priterenBox1.Text = "Glog Message";
            // 
            // textRegion1
            // 
            this.textRegion1.AutoSize = true;
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Dock = System.Windows.Forms.DockStyle.Top;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion1.Location = new System.Drawing.Point(12, 61);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.Size = new System.Drawing.Size(59, 18);
            this.textRegion1.TabIndex = 2;
            this.textRegion1.Text = "&Message";
            // 
            // textRegion2
            // 
            this.textRegion2.AutoSize = true;
            this.textRegion2.BackColor = System.Drawing.Color.Transparent;
            this.textRegion2.Dock = System.Windows.Forms.DockStyle.Top;
            this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion2.Location = new System.Drawing.Point(12, 22);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.Size = new System.Drawing.Size(49, 18);
            this.textRegion2.TabIndex = 0;
            this.textRegion2.Text = "&Subject";
            // 
            // priterenBox2
            // 
            this.priterenBox2.BackColor = System.Drawing.Color.Transparent;
            this.priterenBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.shareList,
                                                                                      this.panel2});
            this.priterenBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.priterenBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.priterenBox2.Location = new System.Drawing.Point(12, 176);
            this.priterenBox2.Name = "priterenBox2";
            this.priterenBox2.Size = new System.Drawing.Size(604, 287);
            this.priterenBox2.TabIndex = 1;
            this.priterenBox2.Text = "Glogged Items";
            // 
            // shareList
            // 
            this.shareList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.shareList.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.shareList.ForeColor = System.Drawing.Color.Black;
            this.shareList.Location = new System.Drawing.Point(12, 62);
            this.shareList.Name = "shareList";
            this.shareList.Size = new System.Drawing.Size(580, 213);
            this.shareList.TabIndex = 287;
            this.shareList.Text = "";
            // 
            // panel2
            // 
            this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.removeButton,
                                                                                 this.addButton});
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(12, 22);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(580, 40);
            this.panel2.TabIndex = 288;
            // 
            // GlogPoster
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(628, 511);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.priterenBox2,
                                                                          this.priterenBox1});
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.MaximumSize = new System.Drawing.Size(WM_PRITEREN_ACTIVATE_GDIALOG, 768);
            this.MinimumSize = new System.Drawing.Size(640, 543);
            this.Name = "GlogPoster";
            this.Text = "Glog Entry";
            this.Controls.SetChildIndex(this.priterenBox1, 0);
            this.Controls.SetChildIndex(this.priterenBox2, 0);
            this.priterenBox1.ResumeLayout(false);
            this.priterenBox2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// Returns the fully initialized GlogItem objects representing the glog post
		/// </summary>
		/// <returns></returns>
		public GlogItem GetGlogItem() 
		{
			item.title = subjectBox.Text;
			item.text = messageBox.Text;

			return item;
		}
		
		/// <summary>
		/// Check to see if we're already sharing this item
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		protected bool ContainsSharedItem(IBrowseItem item) 
		{
			// Matching is by ID, not by reference; the parameter hides the field, which is why
			// this.item is written out.
			foreach(ItemReference i in this.item.sharedItems) 
				if (i.item.ID == item.ID)
					return true;

			return false;
		}

		/// <summary>
		/// Enable / Disable the remove button
		/// </summary>
		private void OnSelectionChanged() 
		{
			removeButton.Enabled = shareList.list.SelectedItems.Count > 0;
		}

		/// <summary>
		/// Remove selected items from the item / share list
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRemoveItems(object sender, EventArgs e) 
		{
			// References are matched here by object identity, not by ID. sharedItems is copied
			// before the inner loop so that removing from it does not break enumeration.
			foreach(IBrowseItem i in shareList.list.SelectedTags) 
			{
				ArrayList arr = new ArrayList(item.sharedItems);
				foreach(ItemReference ir in arr) 
				{
					if (ir.item == i) 
						item.sharedItems.Remove(ir);
				}
			}
			shareList.RemoveSelected();
		}

		/// <summary>
		/// Ensure that neither the subject nor the message is blank
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);

			// bail if cancelled earlier or cancelling dialog
			if (e.Cancel) return;
			if (this.DialogResult != DialogResult.OK) return;

			// subject or message empty
			if ((subjectBox.Text.Trim() == "") ||
				(messageBox.Text == initialMessage)) { 

				Grouper.CustomControls.EWM.MessageBox(
					"Please enter a subject or message for this Glog entry.",
					"Empty Glog Entry", MessageBoxButtons.OK, MessageBoxIcon.Warning);

				// Cancelling keeps the dialog open so the user can finish the entry.
				e.Cancel = true;
			}
			
		}

		#region Event Handlers

		private void addButton_Click(object sender, System.EventArgs e)
		{
			if (shareList.list.Items.Count >= 20) 
			{
				string message =
					"You can only reference up to " +
					20.ToString() +
					" in a Glog entry." +
					"\n\n" +
					"Please remove some items before adding any new ones.";

				Grouper.CustomControls.EWM.MessageBox(
					message,
					"Item Limit Reached", MessageBoxButtons.OK, MessageBoxIcon.Warning);

				return;
			}

			using(SharePicker picker = new SharePicker()) 
			{
				picker.Group = this.group;

				if (UIUtility.Singleton.ShowDialogSmart(picker) == DialogResult.OK) 
				{
					ArrayList arr = picker.GetSelectedItems();

					// The remaining room is counted from the list control. Example: with 17 items
					// and 5 picked, room is 3, the warning is shown, and the loop stops once the
					// list reaches 20. Duplicates are skipped and do not use up room.
					int availableItemCount =
						20 - shareList.list.Items.Count;
					
					if (arr.Count > availableItemCount) 
					{
						string message =
							"You can only reference up to " +
							20.ToString() +
							" in a Glog entry." +
							"\n\n" +
							"Some of your selected items will not be added to the Glog Entry.";

						Grouper.CustomControls.EWM.MessageBox(
							message,
							"Item Limit Reached", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

					foreach(IBrowseItem i in arr) 
					{
						if (ContainsSharedItem(i)) 
							continue;

						ItemReference ir = new ItemReference();
						ir.item = i;
						item.sharedItems.Add(ir);
							
						shareList.AddItem(i);
						if (shareList.list.Items.Count >= 20) 
							break;
					}
				}
			}
		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{
		
		}

		#endregion

	}
}
