/*
 * A dialog for picking items from the members of a group. Setting Group loads those members into
 * the share browser through App.BrowseMgr. Each selection change updates the middle button's
 * enabled state and the count label. GetSelectedItems then gathers the GrouperItem behind each
 * selected entry.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Grouper;
using Grouper.CustomControls;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Core;
using BriraRex.Forms;

namespace BriraRex.Forms {
	public class SharePicker : GButtonDialog 
	{
		private Grouper.CustomControls.GShareBrowser browser;
		private Grouper.CustomControls.TextRegion selectText;
		private Grouper.CustomControls.GrouperBox box1;
		
		protected Group group;
		public Group Group 
		{
			get { return group; }
			set { SetGroup (value); }
		}
		
		public SharePicker ()
		{
			// InitializeComponent creates browser, so this call must come before browser is
			// configured or the handler is attached. Done becomes the AcceptButton, so Enter
			// closes the dialog with OK.
			InitializeComponent();
			browser.GroupMembersAsRoot = true;
			AcceptButton = EnableButton (Grouper.CustomControls.GButtonDialog.Buttons.Right, "&Done", DialogResult.OK);

			browser.List.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.List_SelectionChanged);
		}
		
		protected void SetGroup (Group g)
		{
			group = g;
			// While browser is null, only the field is stored and nothing is browsed.
			if (browser != null) {
				browser.Browse (App.BrowseMgr.GetGroupMembers (group));
			}
		}
		
		private void InitializeComponent() {
			this.browser = new Grouper.CustomControls.GShareBrowser();
			this.selectText = new Grouper.CustomControls.TextRegion();
			this.box1 = new Grouper.CustomControls.GrouperBox();
			this.box1.SuspendLayout();
			this.SuspendLayout();
			// 
			// browser
			// 
			this.browser.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.browser.CurrentFolder = null;
			this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browser.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.browser.ForeColor = System.Drawing.Color.Black;
			this.browser.Location = new System.Drawing.Point(12, 22);
			this.browser.Name = "browser";
			this.browser.RollOver = false;
			this.browser.ShowCheckBoxes = false;
			this.browser.ShowPreview = false;
			this.browser.Size = new System.Drawing.Size(580, 354);
			this.browser.TabIndex = 258;
			this.browser.Text = "File Picker";
			this.browser.TooltipText = "";
			// 
			// selectText
			// 
			this.selectText.BackColor = System.Drawing.Color.Transparent;
			this.selectText.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.selectText.Enabled = false;
			this.selectText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.selectText.HAlign = System.Drawing.StringAlignment.Near;
			this.selectText.HoverFont = null;
			this.selectText.ImageBorder = ((System.Byte)(2));
			this.selectText.ImageSize = new System.Drawing.Size(0, 0);
			this.selectText.Location = new System.Drawing.Point(12, 357);
			this.selectText.Name = "selectText";
			this.selectText.Size = new System.Drawing.Size(580, 19);
			this.selectText.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.selectText.TabIndex = 259;
			this.selectText.Text = "Selected 2 Items:  dsc001.jpg, dsc002.jpg";
			this.selectText.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.selectText.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.selectText.TextColorHover = System.Drawing.Color.White;
			this.selectText.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// box1
			// 
			this.box1.BackColor = System.Drawing.Color.Transparent;
			this.box1.Controls.Add(this.selectText);
			this.box1.Controls.Add(this.browser);
			this.box1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.box1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.box1.Location = new System.Drawing.Point(12, 12);
			this.box1.Name = "box1";
			this.box1.Size = new System.Drawing.Size(604, 388);
			this.box1.TabIndex = 1005;
			this.box1.Text = "File Picker";
			// 
			// SharePicker
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(628, 448);
			this.Controls.Add(this.box1);
			this.MaximumSize = new System.Drawing.Size(WM_GROUPER_ACTIVATE_GDIALOG, 768);
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "SharePicker";
			this.Text = "Pick Your Files";
			this.Controls.SetChildIndex(this.box1, 0);
			this.box1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		private void OnBrowseUpFromMembership (IBrowseMembership membership)
		{
			browser.Browse (App.BrowseMgr.GetGroupMembers (membership.Group));
		}

		public ArrayList GetSelectedItems()
		{
			// A new list is built on each call, and it is empty when nothing is selected.
			ArrayList results = new ArrayList(); 

			// get selected share items
			foreach( GItemBrowser b in browser.List.SelectedItems)
				results.Add(b.GrouperItem);

			return results;
		}

		protected void OnPreActivate (object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void List_SelectionChanged()
		{
			BitmapButton m = GetButton(Grouper.CustomControls.GButtonDialog.Buttons.Middle);
			ArrayList selected = browser.List.SelectedItems;
			// With no selection the middle button is disabled. For example, three selected entries
			// give the label "Selected 3 items".
			m.Enabled = (selected.Count > 0);

			selectText.Text = (selected.Count == 1) ? "Selected 1 item" : "Selected " + selected.Count.ToString() + " items";
		}
	}
}
