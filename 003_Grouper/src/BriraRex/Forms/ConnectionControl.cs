/*
 * Shows a settings page with connection and miscellaneous options, filling its check boxes and
 * port box from the options dialog's host and user settings. Init must run first, since it loads
 * the controls and snapshots the autostart state. The read-only properties hand the current
 * control values back to the caller. The three Changed methods compare those values with the same
 * settings objects, so the caller can save only the groups that differ.
 */
using System;

namespace BriraRex.Forms
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using App = BriraRex.Core.App;

	using Grouper.CustomControls;

	public class ConnectionControl : BaseControl
	{
		#region Members
		private GrouperBox			grouperBox1;

		private CheckBox			autostartCheckbox;
		private Label				label1;
		private TextBox				portText;

		private ValidatorPortNumber	validatorPortNumber;
		private CheckBox			switchCheckBox;
		private CheckBox			autoSignInCheckbox;
		private CheckBox			timestampCheckbox;
		private TextRegion			textRegion1;
		private CheckBox			firewallCheckbox;
		private CheckBox			reportingCheckbox;
		private CheckBox			showDistributedUploadsCheckbox;
		private CheckBox			listenCheckbox;
		private TextRegion			trRoutable;
		private LinkLabel			linkRoutable;

		/// <summary>
		/// Autostart state read from the app command in Init; AutoStartChanged compares against
		/// this copy because the value does not come from HostSettings.
		/// </summary>
		private bool				_fAutoStart;

		private System.ComponentModel.Container components = null;
		#endregion

		#region ctor / dispose
		public ConnectionControl()
		{
			InitializeComponent();
		}
		#endregion

		#region Overrides
		public override void Init(OptionsDialog optionsDialog)
		{
			base.Init (optionsDialog);

			Grouper.Sharing.HostSettings hostSettings = optionsDialog.HostSettings;

			// The port is kept as text, so HostSettingsChanged compares strings: with PortListen
			// 800, typing "0800" still counts as a change.
			portText.Text = (hostSettings.PortListen).ToString();

			optionsDialog.App.Commands.GetAutoStartOptionCommand(out _fAutoStart);
			autostartCheckbox.Checked = _fAutoStart;
			autoSignInCheckbox.Checked = optionsDialog.HostSettings.AutoLogin;
			switchCheckBox.Checked = optionsDialog.UserSettings.TransfersSwitch;
			timestampCheckbox.Checked = optionsDialog.UserSettings.TimeStampChat;
			showDistributedUploadsCheckbox.Checked = optionsDialog.UserSettings.ShowDistributedUploads;
			listenCheckbox.Checked = optionsDialog.UserSettings.SearchMyMusic;
			firewallCheckbox.Checked = optionsDialog.HostSettings.AutoConfigFirewall;
			reportingCheckbox.Checked = optionsDialog.HostSettings.ReportStats;

			// trRoutable gets text only when the host is routable; otherwise it keeps its empty
			// designer text.
			if (hostSettings.Host.IsRoutable)
			{
				linkRoutable.Visible = false;
				trRoutable.Text = "Grouper can accept incoming connections";
			}
			else
			{
				linkRoutable.Visible = false;
			}
		}
		#endregion

		#region Properties
		public string PortNumber
		{
			get {return portText.Text;}
		}

		public bool AutoLogin
		{
			get {return autoSignInCheckbox.Checked;}
		}

		public bool AutoStart
		{
			get {return autostartCheckbox.Checked;}
		}

		public bool TransfersSwitch
		{
			get {return switchCheckBox.Checked;}
		}

		public bool TimeStampChat
		{
			get {return timestampCheckbox.Checked;}
		}

		public bool ShowDistributedUploads
		{
			get {return showDistributedUploadsCheckbox.Checked;}
		}

		public bool SearchMyMusic
		{
			get {return listenCheckbox.Checked;}
		}

		public bool AutoConfigXPSP2Firewall
		{
			get {return firewallCheckbox.Checked;}
		}

		public bool ReportStats
		{
			get {return reportingCheckbox.Checked;}
		}

		/// <summary>
		/// True only when the box differs from the state captured at Init.
		/// </summary>
		public bool AutoStartChanged()
		{
			return (autostartCheckbox.Checked != _fAutoStart);
		}

		/// <summary>
		/// True if any of the four host-backed controls differs from HostSettings.
		/// </summary>
		public bool HostSettingsChanged()
		{
			return (portText.Text != _optionsDialog.HostSettings.PortListen.ToString() ||
				reportingCheckbox.Checked != _optionsDialog.HostSettings.ReportStats ||
				autoSignInCheckbox.Checked != _optionsDialog.HostSettings.AutoLogin ||
				firewallCheckbox.Checked != _optionsDialog.HostSettings.AutoConfigFirewall);
		}

		/// <summary>
		/// True if any of the four user-backed check boxes differs from UserSettings.
		/// </summary>
		public bool UserSettingsChanged()
		{
			return (switchCheckBox.Checked != _optionsDialog.UserSettings.TransfersSwitch ||
				timestampCheckbox.Checked != _optionsDialog.UserSettings.TimeStampChat ||
				showDistributedUploadsCheckbox.Checked != _optionsDialog.UserSettings.ShowDistributedUploads ||
				listenCheckbox.Checked != _optionsDialog.UserSettings.SearchMyMusic);
		}
		#endregion

		#region Component Designer generated code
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
		/// portText and validatorPortNumber point at each other through Tag and Validatee; blanks
		/// are rejected and input is capped at six characters.
		/// </summary>
		private void InitializeComponent()
		{
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.listenCheckbox = new System.Windows.Forms.CheckBox();
			this.linkRoutable = new System.Windows.Forms.LinkLabel();
			this.showDistributedUploadsCheckbox = new System.Windows.Forms.CheckBox();
			this.reportingCheckbox = new System.Windows.Forms.CheckBox();
			this.firewallCheckbox = new System.Windows.Forms.CheckBox();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.timestampCheckbox = new System.Windows.Forms.CheckBox();
			this.autoSignInCheckbox = new System.Windows.Forms.CheckBox();
			this.switchCheckBox = new System.Windows.Forms.CheckBox();
			this.portText = new System.Windows.Forms.TextBox();
			this.validatorPortNumber = new Grouper.CustomControls.ValidatorPortNumber();
			this.label1 = new System.Windows.Forms.Label();
			this.autostartCheckbox = new System.Windows.Forms.CheckBox();
			this.trRoutable = new Grouper.CustomControls.TextRegion();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.listenCheckbox);
			this.grouperBox1.Controls.Add(this.linkRoutable);
			this.grouperBox1.Controls.Add(this.showDistributedUploadsCheckbox);
			this.grouperBox1.Controls.Add(this.reportingCheckbox);
			this.grouperBox1.Controls.Add(this.firewallCheckbox);
			this.grouperBox1.Controls.Add(this.textRegion1);
			this.grouperBox1.Controls.Add(this.timestampCheckbox);
			this.grouperBox1.Controls.Add(this.autoSignInCheckbox);
			this.grouperBox1.Controls.Add(this.switchCheckBox);
			this.grouperBox1.Controls.Add(this.portText);
			this.grouperBox1.Controls.Add(this.label1);
			this.grouperBox1.Controls.Add(this.autostartCheckbox);
			this.grouperBox1.Controls.Add(this.trRoutable);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.grouperBox1.Location = new System.Drawing.Point(0, 0);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(296, 419);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Advanced";
			// 
			// listenCheckbox
			// 
			this.listenCheckbox.BackColor = System.Drawing.Color.White;
			this.listenCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.listenCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.listenCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.listenCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.listenCheckbox.Location = new System.Drawing.Point(13, 219);
			this.listenCheckbox.Name = "listenCheckbox";
			this.listenCheckbox.Size = new System.Drawing.Size(273, 18);
			this.listenCheckbox.TabIndex = 21;
			this.listenCheckbox.Text = "Include my music in listen searches";
			this.listenCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// linkRoutable
			// 
			this.linkRoutable.ActiveLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.linkRoutable.BackColor = System.Drawing.Color.Transparent;
			this.linkRoutable.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.linkRoutable.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.linkRoutable.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.linkRoutable.Location = new System.Drawing.Point(10, 395);
			this.linkRoutable.Name = "linkRoutable";
			this.linkRoutable.Size = new System.Drawing.Size(225, 17);
			this.linkRoutable.TabIndex = 284;
			this.linkRoutable.TabStop = true;
			this.linkRoutable.Text = "More Information";
			this.linkRoutable.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.linkRoutable.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkRoutable_LinkClicked);
			// 
			// showDistributedUploadsCheckbox
			// 
			this.showDistributedUploadsCheckbox.BackColor = System.Drawing.Color.White;
			this.showDistributedUploadsCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.showDistributedUploadsCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.showDistributedUploadsCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.showDistributedUploadsCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.showDistributedUploadsCheckbox.Location = new System.Drawing.Point(13, 196);
			this.showDistributedUploadsCheckbox.Name = "showDistributedUploadsCheckbox";
			this.showDistributedUploadsCheckbox.Size = new System.Drawing.Size(273, 18);
			this.showDistributedUploadsCheckbox.TabIndex = 8;
			this.showDistributedUploadsCheckbox.Text = "Show distributed &uploads in outgoing files";
			this.showDistributedUploadsCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// reportingCheckbox
			// 
			this.reportingCheckbox.BackColor = System.Drawing.Color.White;
			this.reportingCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.reportingCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.reportingCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.reportingCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.reportingCheckbox.Location = new System.Drawing.Point(13, 174);
			this.reportingCheckbox.Name = "reportingCheckbox";
			this.reportingCheckbox.Size = new System.Drawing.Size(273, 18);
			this.reportingCheckbox.TabIndex = 7;
			this.reportingCheckbox.Text = "Allow anonymous &usage reporting";
			this.reportingCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// firewallCheckbox
			// 
			this.firewallCheckbox.BackColor = System.Drawing.Color.White;
			this.firewallCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.firewallCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.firewallCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.firewallCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.firewallCheckbox.Location = new System.Drawing.Point(13, 152);
			this.firewallCheckbox.Name = "firewallCheckbox";
			this.firewallCheckbox.Size = new System.Drawing.Size(273, 18);
			this.firewallCheckbox.TabIndex = 6;
			this.firewallCheckbox.Text = "Auto Configure XP SP2 &Firewall";
			this.firewallCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textRegion1
			// 
			this.textRegion1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(10, 20);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.Size = new System.Drawing.Size(287, 33);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.textRegion1.TabIndex = 16;
			this.textRegion1.Text = "Advanced network connection options and miscellaneous options for advanced users";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// timestampCheckbox
			// 
			this.timestampCheckbox.BackColor = System.Drawing.Color.White;
			this.timestampCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.timestampCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.timestampCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.timestampCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.timestampCheckbox.Location = new System.Drawing.Point(13, 131);
			this.timestampCheckbox.Name = "timestampCheckbox";
			this.timestampCheckbox.Size = new System.Drawing.Size(273, 18);
			this.timestampCheckbox.TabIndex = 4;
			this.timestampCheckbox.Text = "Add &time stamps to IM messages";
			this.timestampCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// autoSignInCheckbox
			// 
			this.autoSignInCheckbox.BackColor = System.Drawing.Color.White;
			this.autoSignInCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.autoSignInCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.autoSignInCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.autoSignInCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.autoSignInCheckbox.Location = new System.Drawing.Point(13, 109);
			this.autoSignInCheckbox.Name = "autoSignInCheckbox";
			this.autoSignInCheckbox.Size = new System.Drawing.Size(273, 18);
			this.autoSignInCheckbox.TabIndex = 3;
			this.autoSignInCheckbox.Text = "&Automatically sign me in to Grouper";
			this.autoSignInCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// switchCheckBox
			// 
			this.switchCheckBox.BackColor = System.Drawing.Color.White;
			this.switchCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.switchCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.switchCheckBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.switchCheckBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.switchCheckBox.Location = new System.Drawing.Point(13, 87);
			this.switchCheckBox.Name = "switchCheckBox";
			this.switchCheckBox.Size = new System.Drawing.Size(273, 18);
			this.switchCheckBox.TabIndex = 1;
			this.switchCheckBox.Text = "S&how incoming files when download starts";
			this.switchCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// portText
			// 
			this.portText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.portText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.portText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.portText.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.portText.Location = new System.Drawing.Point(150, 317);
			this.portText.MaxLength = 6;
			this.portText.Name = "portText";
			this.portText.Size = new System.Drawing.Size(65, 22);
			this.portText.TabIndex = 9;
			this.portText.Tag = this.validatorPortNumber;
			this.portText.Text = "";
			this.portText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// validatorPortNumber
			// 
			this.validatorPortNumber.AcceptBlank = false;
			this.validatorPortNumber.Enabled = true;
			this.validatorPortNumber.Validatee = this.portText;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.label1.Location = new System.Drawing.Point(11, 319);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(129, 18);
			this.label1.TabIndex = 3;
			this.label1.Text = "&Grouper Server Port:";
			// 
			// autostartCheckbox
			// 
			this.autostartCheckbox.BackColor = System.Drawing.Color.White;
			this.autostartCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.autostartCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.autostartCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.autostartCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.autostartCheckbox.Location = new System.Drawing.Point(13, 65);
			this.autostartCheckbox.Name = "autostartCheckbox";
			this.autostartCheckbox.Size = new System.Drawing.Size(273, 18);
			this.autostartCheckbox.TabIndex = 0;
			this.autostartCheckbox.Text = "&Start Grouper when Windows starts";
			this.autostartCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// trRoutable
			// 
			this.trRoutable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.trRoutable.BackColor = System.Drawing.Color.Transparent;
			this.trRoutable.Enabled = false;
			this.trRoutable.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.trRoutable.HAlign = System.Drawing.StringAlignment.Near;
			this.trRoutable.HoverFont = null;
			this.trRoutable.ImageBorder = 2;
			this.trRoutable.ImageSize = new System.Drawing.Size(0, 0);
			this.trRoutable.Location = new System.Drawing.Point(15, 346);
			this.trRoutable.Name = "trRoutable";
			this.trRoutable.Size = new System.Drawing.Size(257, 32);
			this.trRoutable.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.trRoutable.TabIndex = 16;
			this.trRoutable.Text = "";
			this.trRoutable.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.trRoutable.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// ConnectionControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(this.grouperBox1);
			this.Name = "ConnectionControl";
			this.Size = new System.Drawing.Size(296, 419);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Control Event Handling

		/// <summary>
		/// Asks the app-wide command set to open a relative support page.
		/// </summary>
		private void linkRoutable_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			App.AppInstance.Commands.BrowseSiteCommand("support/portforward.aspx");
		}

	
		#endregion
	}
}
