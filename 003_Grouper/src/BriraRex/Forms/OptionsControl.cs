/*
 * Mirrors the user's popup alert flags into a panel of checkboxes and writes them back. Init reads
 * UserSettings.PopupSettings from the options dialog into the checkboxes, then sets which boxes
 * are enabled. GetFlags rebuilds a flag word from the current checks. UpdateUserSettings stores
 * and persists that word, and OptionsChanged compares it with the stored value. The two
 * CheckedChanged handlers grey out the event checkboxes when their controlling boxes are cleared.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using Grouper.Sharing;

namespace BriraRex.Forms
{
	public class OptionsControl : BaseControl
	{
		private Grouper.CustomControls.GrouperBox grouperBox2;
		/// <summary>
		/// Each checkbox field below stands for one PopupFlags bit, except showCheckbox, which is
		/// the inverse of PFHide.
		/// </summary>
		private CheckBox filesBrowsedCheckbox;
		private CheckBox filesDownloadedCheckbox;
		private CheckBox fileStreamedCheckbox;
		private CheckBox showWhenVisibleCheckbox;
		private CheckBox contactsStatusCheckbox;
		private CheckBox inviteReceivedCheckbox;
		private CheckBox startDownloadCheckbox;
		private CheckBox endDownloadCheckbox;
		private CheckBox desktopAlertsCheckbox;
		private Grouper.CustomControls.TextRegion textRegion1;
		private CheckBox glogModifiedCheckbox;
		private System.Windows.Forms.CheckBox showCheckbox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent builds every child control and attaches the CheckedChanged handlers,
		/// so the checkbox fields are null until it has run.
		/// </summary>
		public OptionsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		public override void Init(OptionsDialog od)
		{
			base.Init (od);

			UserSettings userSettings = od.UserSettings;

			// The inverse mapping means that settings without PFHide show this box checked, and
			// settings with PFHide show it cleared.
			showCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFHide) == 0;
			showWhenVisibleCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFShowAlertIfAppVisible) != 0;
			contactsStatusCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFContactStatusChange) != 0;
			inviteReceivedCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFInviteStatusChange) != 0;
			filesDownloadedCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFDownload) != 0;
			filesBrowsedCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFBrowse) != 0;
			fileStreamedCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFStreamed) != 0;
			startDownloadCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFStartDownload) != 0;
			endDownloadCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFEndDownload) != 0;
			desktopAlertsCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFShowDesktopAlert) != 0;
			glogModifiedCheckbox.Checked = (userSettings.PopupSettings & PopupFlags.PFGlogModified) != 0;

			// Setting Checked raises CheckedChanged only when the value actually changes, so both
			// handlers are called directly to sync the enabled states anyway. The show handler
			// runs second, so its result is the enabled state that stays on every checkbox it
			// touches.
			OnDesktopAlertsChanged(this, EventArgs.Empty);
			OnShowAlertsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds the flag word from scratch, starting at zero. Any PopupSettings bit without a
		/// checkbox here is absent from the result. For example, with show cleared and only the
		/// contacts box checked, the result is PFHide | PFContactStatusChange.
		/// </summary>
		protected uint GetFlags ()
		{
			uint flags = 0x00000000;

			if (!showCheckbox.Checked)
			{
				// Plain assignment is equivalent to OR here because flags is still zero at this
				// point.
				flags = (uint)PopupFlags.PFHide;
			}
			if (showWhenVisibleCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFShowAlertIfAppVisible;
			}
			if (contactsStatusCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFContactStatusChange;
			}
			if (inviteReceivedCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFInviteStatusChange;
			}
			if (filesDownloadedCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFDownload;
			}
			if (filesBrowsedCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFBrowse;
			}
			if (fileStreamedCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFStreamed;
			}
			if (startDownloadCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFStartDownload;
			}
			if (endDownloadCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFEndDownload;
			}
			if (glogModifiedCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFGlogModified;
			}
			if (desktopAlertsCheckbox.Checked)
			{
				flags |= (uint)PopupFlags.PFShowDesktopAlert;
			}

			return flags;
		}

		public void UpdateUserSettings ()
		{
			UserSettings userSettings = _optionsDialog.UserSettings;

			userSettings.PopupSettings = (PopupFlags)(int)GetFlags();

			// Persist runs after PopupSettings is assigned, so the stored value is the newly built
			// one.
			userSettings.Persist();
		}

		public bool OptionsChanged ()
		{
			UserSettings userSettings = _optionsDialog.UserSettings;

			// Returns true if any bit differs, including stored bits that GetFlags never sets.
			return GetFlags() != (uint)userSettings.PopupSettings;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.showCheckbox = new System.Windows.Forms.CheckBox();
			this.glogModifiedCheckbox = new System.Windows.Forms.CheckBox();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.desktopAlertsCheckbox = new System.Windows.Forms.CheckBox();
			this.endDownloadCheckbox = new System.Windows.Forms.CheckBox();
			this.startDownloadCheckbox = new System.Windows.Forms.CheckBox();
			this.inviteReceivedCheckbox = new System.Windows.Forms.CheckBox();
			this.contactsStatusCheckbox = new System.Windows.Forms.CheckBox();
			this.showWhenVisibleCheckbox = new System.Windows.Forms.CheckBox();
			this.fileStreamedCheckbox = new System.Windows.Forms.CheckBox();
			this.filesDownloadedCheckbox = new System.Windows.Forms.CheckBox();
			this.filesBrowsedCheckbox = new System.Windows.Forms.CheckBox();
			this.grouperBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox2
			// 
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.showCheckbox);
			this.grouperBox2.Controls.Add(this.glogModifiedCheckbox);
			this.grouperBox2.Controls.Add(this.textRegion1);
			this.grouperBox2.Controls.Add(this.desktopAlertsCheckbox);
			this.grouperBox2.Controls.Add(this.endDownloadCheckbox);
			this.grouperBox2.Controls.Add(this.startDownloadCheckbox);
			this.grouperBox2.Controls.Add(this.inviteReceivedCheckbox);
			this.grouperBox2.Controls.Add(this.contactsStatusCheckbox);
			this.grouperBox2.Controls.Add(this.showWhenVisibleCheckbox);
			this.grouperBox2.Controls.Add(this.fileStreamedCheckbox);
			this.grouperBox2.Controls.Add(this.filesDownloadedCheckbox);
			this.grouperBox2.Controls.Add(this.filesBrowsedCheckbox);
			this.grouperBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.grouperBox2.Location = new System.Drawing.Point(0, 0);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(296, 368);
			this.grouperBox2.TabIndex = 1;
			this.grouperBox2.Text = "Grouper Desktop Alerts";
			// 
			// showCheckbox
			// 
			this.showCheckbox.BackColor = System.Drawing.Color.White;
			this.showCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.showCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.showCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.showCheckbox.Location = new System.Drawing.Point(10, 46);
			this.showCheckbox.Name = "showCheckbox";
			this.showCheckbox.Size = new System.Drawing.Size(262, 18);
			this.showCheckbox.TabIndex = 21;
			this.showCheckbox.Text = "Show Desktop Alerts";
			this.showCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.showCheckbox.CheckedChanged += new System.EventHandler(this.OnShowAlertsChanged);
			// 
			// glogModifiedCheckbox
			// 
			this.glogModifiedCheckbox.BackColor = System.Drawing.Color.White;
			this.glogModifiedCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.glogModifiedCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.glogModifiedCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.glogModifiedCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.glogModifiedCheckbox.Location = new System.Drawing.Point(30, 333);
			this.glogModifiedCheckbox.Name = "glogModifiedCheckbox";
			this.glogModifiedCheckbox.Size = new System.Drawing.Size(258, 18);
			this.glogModifiedCheckbox.TabIndex = 20;
			this.glogModifiedCheckbox.Text = "Someone Edits a Glog";
			this.glogModifiedCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Dock = System.Windows.Forms.DockStyle.Top;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(12, 22);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.Size = new System.Drawing.Size(272, 18);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 19;
			this.textRegion1.Text = "Alerts inform you about Grouper actions.";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// desktopAlertsCheckbox
			// 
			this.desktopAlertsCheckbox.BackColor = System.Drawing.Color.White;
			this.desktopAlertsCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.desktopAlertsCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.desktopAlertsCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.desktopAlertsCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.desktopAlertsCheckbox.Location = new System.Drawing.Point(10, 128);
			this.desktopAlertsCheckbox.Name = "desktopAlertsCheckbox";
			this.desktopAlertsCheckbox.Size = new System.Drawing.Size(274, 18);
			this.desktopAlertsCheckbox.TabIndex = 17;
			this.desktopAlertsCheckbox.Text = "Show Desktop Alerts When:";
			this.desktopAlertsCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.desktopAlertsCheckbox.CheckedChanged += new System.EventHandler(this.OnDesktopAlertsChanged);
			// 
			// endDownloadCheckbox
			// 
			this.endDownloadCheckbox.BackColor = System.Drawing.Color.White;
			this.endDownloadCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.endDownloadCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.endDownloadCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.endDownloadCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.endDownloadCheckbox.Location = new System.Drawing.Point(30, 308);
			this.endDownloadCheckbox.Name = "endDownloadCheckbox";
			this.endDownloadCheckbox.Size = new System.Drawing.Size(258, 18);
			this.endDownloadCheckbox.TabIndex = 16;
			this.endDownloadCheckbox.Text = "Finished Downloading a File";
			this.endDownloadCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// startDownloadCheckbox
			// 
			this.startDownloadCheckbox.BackColor = System.Drawing.Color.White;
			this.startDownloadCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.startDownloadCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.startDownloadCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.startDownloadCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.startDownloadCheckbox.Location = new System.Drawing.Point(30, 282);
			this.startDownloadCheckbox.Name = "startDownloadCheckbox";
			this.startDownloadCheckbox.Size = new System.Drawing.Size(258, 18);
			this.startDownloadCheckbox.TabIndex = 15;
			this.startDownloadCheckbox.Text = "Starting to Download a File";
			this.startDownloadCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// inviteReceivedCheckbox
			// 
			this.inviteReceivedCheckbox.BackColor = System.Drawing.Color.White;
			this.inviteReceivedCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.inviteReceivedCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.inviteReceivedCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.inviteReceivedCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.inviteReceivedCheckbox.Location = new System.Drawing.Point(30, 178);
			this.inviteReceivedCheckbox.Name = "inviteReceivedCheckbox";
			this.inviteReceivedCheckbox.Size = new System.Drawing.Size(258, 18);
			this.inviteReceivedCheckbox.TabIndex = 14;
			this.inviteReceivedCheckbox.Text = "An Invite is Received";
			this.inviteReceivedCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// contactsStatusCheckbox
			// 
			this.contactsStatusCheckbox.BackColor = System.Drawing.Color.White;
			this.contactsStatusCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.contactsStatusCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.contactsStatusCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.contactsStatusCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.contactsStatusCheckbox.Location = new System.Drawing.Point(30, 152);
			this.contactsStatusCheckbox.Name = "contactsStatusCheckbox";
			this.contactsStatusCheckbox.Size = new System.Drawing.Size(258, 18);
			this.contactsStatusCheckbox.TabIndex = 13;
			this.contactsStatusCheckbox.Text = "Contacts come online / offline";
			this.contactsStatusCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// showWhenVisibleCheckbox
			// 
			this.showWhenVisibleCheckbox.BackColor = System.Drawing.Color.White;
			this.showWhenVisibleCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.showWhenVisibleCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.showWhenVisibleCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.showWhenVisibleCheckbox.Location = new System.Drawing.Point(10, 80);
			this.showWhenVisibleCheckbox.Name = "showWhenVisibleCheckbox";
			this.showWhenVisibleCheckbox.Size = new System.Drawing.Size(261, 33);
			this.showWhenVisibleCheckbox.TabIndex = 12;
			this.showWhenVisibleCheckbox.Text = "Show Desktop Alerts when the Grouper main window is visible.";
			this.showWhenVisibleCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// fileStreamedCheckbox
			// 
			this.fileStreamedCheckbox.BackColor = System.Drawing.Color.White;
			this.fileStreamedCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.fileStreamedCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.fileStreamedCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.fileStreamedCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.fileStreamedCheckbox.Location = new System.Drawing.Point(30, 256);
			this.fileStreamedCheckbox.Name = "fileStreamedCheckbox";
			this.fileStreamedCheckbox.Size = new System.Drawing.Size(258, 18);
			this.fileStreamedCheckbox.TabIndex = 11;
			this.fileStreamedCheckbox.Text = "Someone Streams my Files";
			this.fileStreamedCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// filesDownloadedCheckbox
			// 
			this.filesDownloadedCheckbox.BackColor = System.Drawing.Color.White;
			this.filesDownloadedCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.filesDownloadedCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.filesDownloadedCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.filesDownloadedCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.filesDownloadedCheckbox.Location = new System.Drawing.Point(30, 230);
			this.filesDownloadedCheckbox.Name = "filesDownloadedCheckbox";
			this.filesDownloadedCheckbox.Size = new System.Drawing.Size(258, 18);
			this.filesDownloadedCheckbox.TabIndex = 10;
			this.filesDownloadedCheckbox.Text = "Someone Downloads my Files";
			this.filesDownloadedCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// filesBrowsedCheckbox
			// 
			this.filesBrowsedCheckbox.BackColor = System.Drawing.Color.White;
			this.filesBrowsedCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.filesBrowsedCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.filesBrowsedCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.filesBrowsedCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.filesBrowsedCheckbox.Location = new System.Drawing.Point(30, 204);
			this.filesBrowsedCheckbox.Name = "filesBrowsedCheckbox";
			this.filesBrowsedCheckbox.Size = new System.Drawing.Size(258, 18);
			this.filesBrowsedCheckbox.TabIndex = 9;
			this.filesBrowsedCheckbox.Text = "Someone Browses my Files";
			this.filesBrowsedCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// OptionsControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.grouperBox2);
			this.Name = "OptionsControl";
			this.Size = new System.Drawing.Size(296, 368);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnDesktopAlertsChanged(object sender, System.EventArgs e)
		{
			// The chained assignment gives all eight event checkboxes the checked state of
			// desktopAlertsCheckbox. The master box and showWhenVisibleCheckbox are left alone.
			this.contactsStatusCheckbox.Enabled = this.inviteReceivedCheckbox.Enabled = this.filesDownloadedCheckbox.Enabled = this.filesBrowsedCheckbox.Enabled = this.fileStreamedCheckbox.Enabled = this.startDownloadCheckbox.Enabled = this.endDownloadCheckbox.Enabled = this.glogModifiedCheckbox.Enabled = this.desktopAlertsCheckbox.Checked;
		}

		private void OnShowAlertsChanged(object sender, System.EventArgs e)
		{
			// Clearing showCheckbox disables every other checkbox. Checking it enables them all,
			// including the eight event boxes, whatever desktopAlertsCheckbox holds.
			this.contactsStatusCheckbox.Enabled = this.inviteReceivedCheckbox.Enabled = this.filesDownloadedCheckbox.Enabled = this.filesBrowsedCheckbox.Enabled = this.fileStreamedCheckbox.Enabled = this.startDownloadCheckbox.Enabled = this.endDownloadCheckbox.Enabled = this.glogModifiedCheckbox.Enabled = this.showWhenVisibleCheckbox.Enabled = this.desktopAlertsCheckbox.Enabled = this.showCheckbox.Checked;
		}
	}
}
