/*
 * An options page for upload bandwidth. The user either picks a preset connection (automatic) or
 * types a speed in Kbps (manual), then chooses a percentage of it to allocate, and the control
 * shows the resulting Kbps. Init calls Configure, which loads HostSettings and sets configured.
 * Most handlers do nothing until then, and Configure ends by computing the minimum percentage and
 * the displayed rate. The chosen mode/preset, the allocation and the computed limit live in
 * cConnection, cAllocation and the rate label, which HostSettingsChanged compares with the stored
 * settings.
 */
namespace BriraRex.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Grouper.CustomControls;
	using BriraRex.Core;
	using BriraRex.Forms;
	using Grouper.Sharing;
	
	public class UploadControl : BriraRex.Forms.BaseControl
	{
		private GrouperBox grouperBox1;

		private System.ComponentModel.IContainer components;
		
		private System.Windows.Forms.Label label1;
		
		private GrouperBox grouperBox3;
		
		private System.Windows.Forms.ComboBox connectionTypeCombo;
		
		private Grouper.CustomControls.ListControlEmbellisher connectionEmbellisher;
		
		private System.Windows.Forms.LinkLabel infoLink;
		
		private GrouperBox grouperBox4;

		private System.Windows.Forms.TrackBar percentTracker;
		
		// ==================================================

		protected bool configured = false;
		/// <summary>
		/// Allocated percentage of upstream bandwidth, kept in step with the slider by
		/// OnSliderChanged.
		/// </summary>
		protected int cAllocation;
		/// <summary>
		/// 0 means manual entry; otherwise the selected preset's ConnectionTypes value, which
		/// Configure maps back to combo index cConnection - 1.
		/// </summary>
		protected int cConnection;
		private System.Windows.Forms.RadioButton autoRadio;
		private System.Windows.Forms.RadioButton manualRadio;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown connectionUpDown;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label upstreamKbpsText;

		/// <summary>
		/// Up-down value captured on focus, restored on leave if reassigning the current value
		/// throws.
		/// </summary>
		protected decimal udValue;
		
		// ==================================================
		
		#region startup and cleanup
		
		// ================================
		// Constructor(s)
		// ================================

		public UploadControl()
		{
			InitializeComponent();

			// The range is set before loading the stored speed, so a stored speed outside
			// 56–1000000 throws and falls back to 56.
			connectionUpDown.Maximum = 1000000;
			connectionUpDown.Minimum = 56;

			try
			{
				connectionUpDown.Value = App.AppInstance.HostSettings.UpstreamConnectionSpeed;
			}
			catch
			{
				connectionUpDown.Value = connectionUpDown.Minimum;
			}
			
			// Item order matters: Configure selects index cConnection - 1, and OnAutoClicked
			// selects index 0.
			connectionTypeCombo.Items.Add(new Connection("DSL ( 128 Kbps )", 128, ConnectionTypes.DSL128));
			connectionTypeCombo.Items.Add(new Connection("DSL ( 256 Kbps )", 256, ConnectionTypes.DSL256));
			connectionTypeCombo.Items.Add(new Connection("DSL ( 512 Kbps )", 512, ConnectionTypes.DSL512));
			connectionTypeCombo.Items.Add(new Connection("Cable ( 256 Kbps )", 256, ConnectionTypes.CABLE256));
			connectionTypeCombo.Items.Add(new Connection("Cable ( 512 Kbps )", 512, ConnectionTypes.CABLE512));
			connectionTypeCombo.Items.Add(new Connection("Cable ( 1 Mbps )", 1024, ConnectionTypes.CABLE1024));
			connectionTypeCombo.Items.Add(new Connection("T1 or better ( 1.5 Mbps )", 1500, ConnectionTypes.T1));
		}

		public override void Init(OptionsDialog optionsDialog)
		{
			base.Init(optionsDialog);
			Configure();
		}

		protected void Configure()
		{
			// Set first so the programmatic changes below reach the handlers and the final
			// UpdateMinPercentage/UpdateRate calls run.
			configured = true;

			HostSettings settings = App.AppInstance.HostSettings;

			cConnection = settings.UpstreamConnection;

			if ( cConnection == 0 )
			{
				connectionUpDown.Enabled = true;
				connectionTypeCombo.Enabled = false;
				manualRadio.Checked = true;
				connectionTypeCombo.SelectedIndex = -1;
			}
			else
			{
				connectionUpDown.Enabled = false;
				connectionTypeCombo.Enabled = true;
				autoRadio.Checked = true;
				// Clamped into the list, e.g. 9 with 7 items gives index 6, 3 gives index 2. This
				// selection fires OnConnectionTypeSelected, which writes the preset rate into the
				// up-down.
				connectionTypeCombo.SelectedIndex =  Math.Max(0,  Math.Min(cConnection - 1, connectionTypeCombo.Items.Count - 1));
			}

			// Runs after the combo selection so the stored manual speed replaces the preset rate
			// just written by the selection handler.
			try
			{
				connectionUpDown.Value = settings.UpstreamConnectionSpeed;
			}
			catch
			{
				connectionUpDown.Value = connectionUpDown.Minimum;
			}
			
			try
			{
				// An out-of-range stored allocation throws; the fallback is the slider midpoint,
				// 45 with the designer's 0–90 range.
				cAllocation = percentTracker.Value = settings.UpstreamConnectionAllocation;
			}
			catch
			{
				cAllocation = percentTracker.Value = percentTracker.Minimum + ((percentTracker.Maximum - percentTracker.Minimum) / 2);
			}

			// May raise the slider value, which fires OnSliderChanged and updates cAllocation
			// before the label is set.
			UpdateMinPercentage();

			percentLabel.Text = percentTracker.Value + "%";

			UpdateRate();
		}

		#endregion

		// ==================================================
		
		#region Properties

		public int ConnectionAllocation
		{
			get {return cAllocation;}
		}

		public int ConnectionType
		{
			get {return cConnection;}
		}

		public int UpstreamKbpsLimit
		{
			// Parses the text UpdateRate writes, so it needs Configure to have run; an empty label
			// would make int.Parse throw.
			get {return int.Parse(upstreamKbpsText.Text);}
		}
		#endregion

		#region Interface

		/// <summary>
		/// Returns true at the first of four fields that differs from the stored host settings.
		/// </summary>
		public bool HostSettingsChanged()
		{
			if (UpstreamKbpsLimit != App.AppInstance.HostSettings.UpstreamKbpsLimit)
				return true;

			if (cConnection != App.AppInstance.HostSettings.UpstreamConnection)
				return true;
			
			if (cAllocation != App.AppInstance.HostSettings.UpstreamConnectionAllocation)
				return true;
			
			if (ConnectionSpeed() != App.AppInstance.HostSettings.UpstreamConnectionSpeed)
				return true;

			return false;
		}

		public bool UserSettingsChanged()
		{
			return false;
		}

		#endregion

		// ==================================================

		#region IDisposable Members
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#endregion
		
		#region WinForms
		
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			grouperBox1 = new Grouper.CustomControls.GrouperBox();
			grouperBox4 = new Grouper.CustomControls.GrouperBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.percentLabel = new System.Windows.Forms.Label();
			this.percentTracker = new System.Windows.Forms.TrackBar();
			this.upstreamKbpsText = new System.Windows.Forms.Label();
			grouperBox3 = new Grouper.CustomControls.GrouperBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.connectionUpDown = new System.Windows.Forms.NumericUpDown();
			this.autoRadio = new System.Windows.Forms.RadioButton();
			this.manualRadio = new System.Windows.Forms.RadioButton();
			this.connectionTypeCombo = new System.Windows.Forms.ComboBox();
			this.validatorUploadCount = new Grouper.CustomControls.ValidatorUploadCount();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.infoLink = new System.Windows.Forms.LinkLabel();
			this.connectionEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			grouperBox1.SuspendLayout();
			grouperBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.percentTracker)).BeginInit();
			grouperBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.connectionUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			grouperBox1.BackColor = System.Drawing.Color.Transparent;
			grouperBox1.Controls.Add(grouperBox4);
			grouperBox1.Controls.Add(grouperBox3);
			grouperBox1.Controls.Add(this.textRegion1);
			grouperBox1.Controls.Add(this.infoLink);
			grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, 0);
			grouperBox1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			grouperBox1.Location = new System.Drawing.Point(0, 0);
			grouperBox1.Name = "grouperBox1";
			grouperBox1.Size = new System.Drawing.Size(319, 437);
			grouperBox1.TabIndex = 0;
			grouperBox1.Text = "Uploads";
			// 
			// grouperBox4
			// 
			grouperBox4.BackColor = System.Drawing.Color.Transparent;
			grouperBox4.Controls.Add(this.label6);
			grouperBox4.Controls.Add(this.label5);
			grouperBox4.Controls.Add(this.label2);
			grouperBox4.Controls.Add(this.percentLabel);
			grouperBox4.Controls.Add(this.percentTracker);
			grouperBox4.Controls.Add(this.upstreamKbpsText);
			grouperBox4.Dock = System.Windows.Forms.DockStyle.Top;
			grouperBox4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, 0);
			grouperBox4.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			grouperBox4.Location = new System.Drawing.Point(12, 159);
			grouperBox4.Name = "grouperBox4";
			grouperBox4.Size = new System.Drawing.Size(295, 165);
			grouperBox4.TabIndex = 285;
			grouperBox4.Text = "Upload Bandwidth";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.label6.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.label6.Location = new System.Drawing.Point(223, 118);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(35, 18);
			this.label6.TabIndex = 289;
			this.label6.Text = "Kbps";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.label5.Location = new System.Drawing.Point(11, 118);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(129, 18);
			this.label5.TabIndex = 288;
			this.label5.Text = "Upstream Bandwidth";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.label2.Location = new System.Drawing.Point(12, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(271, 37);
			this.label2.TabIndex = 287;
			this.label2.Text = "Select the percentage of your connection upstream bandwidth to allocate to Groupe" +
				"r";
			// 
			// percentLabel
			// 
			this.percentLabel.BackColor = System.Drawing.Color.Transparent;
			this.percentLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.percentLabel.Location = new System.Drawing.Point(241, 70);
			this.percentLabel.Name = "percentLabel";
			this.percentLabel.Size = new System.Drawing.Size(36, 21);
			this.percentLabel.TabIndex = 2;
			this.percentLabel.Text = "50%";
			// 
			// percentTracker
			// 
			this.percentTracker.AutoSize = false;
			this.percentTracker.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.percentTracker.Location = new System.Drawing.Point(8, 68);
			this.percentTracker.Maximum = 90;
			this.percentTracker.Name = "percentTracker";
			this.percentTracker.Size = new System.Drawing.Size(228, 24);
			this.percentTracker.TabIndex = 0;
			this.percentTracker.TickStyle = System.Windows.Forms.TickStyle.None;
			this.percentTracker.Value = 50;
			this.percentTracker.ValueChanged += new System.EventHandler(this.OnSliderChanged);
			// 
			// upstreamKbpsText
			// 
			this.upstreamKbpsText.BackColor = System.Drawing.Color.Gainsboro;
			this.upstreamKbpsText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.upstreamKbpsText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.upstreamKbpsText.Location = new System.Drawing.Point(143, 116);
			this.upstreamKbpsText.Name = "upstreamKbpsText";
			this.upstreamKbpsText.Size = new System.Drawing.Size(75, 22);
			this.upstreamKbpsText.TabIndex = 286;
			// 
			// grouperBox3
			// 
			grouperBox3.BackColor = System.Drawing.Color.Transparent;
			grouperBox3.Controls.Add(this.label3);
			grouperBox3.Controls.Add(this.label1);
			grouperBox3.Controls.Add(this.label4);
			grouperBox3.Controls.Add(this.connectionUpDown);
			grouperBox3.Controls.Add(this.autoRadio);
			grouperBox3.Controls.Add(this.manualRadio);
			grouperBox3.Controls.Add(this.connectionTypeCombo);
			grouperBox3.Dock = System.Windows.Forms.DockStyle.Top;
			grouperBox3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, 0);
			grouperBox3.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			grouperBox3.Location = new System.Drawing.Point(12, 54);
			grouperBox3.Name = "grouperBox3";
			grouperBox3.Size = new System.Drawing.Size(295, 105);
			grouperBox3.TabIndex = 17;
			grouperBox3.Text = "Connection Upstream Bandwidth";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.label3.Location = new System.Drawing.Point(14, 117);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(97, 18);
			this.label3.TabIndex = 16;
			this.label3.Text = "Upstream Kbps";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.label1.Location = new System.Drawing.Point(203, 118);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 18);
			this.label1.TabIndex = 15;
			this.label1.Text = "Kbps";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.label4.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.label4.Location = new System.Drawing.Point(245, 68);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(35, 18);
			this.label4.TabIndex = 29;
			this.label4.Text = "Kbps";
			// 
			// connectionUpDown
			// 
			this.connectionUpDown.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.connectionUpDown.Increment = new decimal(new int[] {
																		5,
																		0,
																		0,
																		0});
			this.connectionUpDown.Location = new System.Drawing.Point(111, 65);
			this.connectionUpDown.Name = "connectionUpDown";
			this.connectionUpDown.Size = new System.Drawing.Size(131, 22);
			this.connectionUpDown.TabIndex = 28;
			this.connectionUpDown.Enter += new System.EventHandler(this.OnEnterUpDown);
			this.connectionUpDown.ValueChanged += new System.EventHandler(this.OnUpDownValueChanged);
			this.connectionUpDown.Leave += new System.EventHandler(this.OnLeaveUpDown);
			// 
			// autoRadio
			// 
			this.autoRadio.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.autoRadio.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.autoRadio.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.autoRadio.Location = new System.Drawing.Point(15, 33);
			this.autoRadio.Name = "autoRadio";
			this.autoRadio.Size = new System.Drawing.Size(89, 15);
			this.autoRadio.TabIndex = 27;
			this.autoRadio.Text = "Automatic";
			this.autoRadio.Click += new System.EventHandler(this.OnAutoClicked);
			// 
			// manualRadio
			// 
			this.manualRadio.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.manualRadio.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.manualRadio.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.manualRadio.Location = new System.Drawing.Point(15, 69);
			this.manualRadio.Name = "manualRadio";
			this.manualRadio.Size = new System.Drawing.Size(88, 15);
			this.manualRadio.TabIndex = 26;
			this.manualRadio.Text = "Manual";
			this.manualRadio.Click += new System.EventHandler(this.OnManualClicked);
			// 
			// connectionTypeCombo
			// 
			this.connectionTypeCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.connectionTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.connectionTypeCombo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.connectionTypeCombo.Location = new System.Drawing.Point(111, 30);
			this.connectionTypeCombo.Name = "connectionTypeCombo";
			this.connectionTypeCombo.Size = new System.Drawing.Size(172, 23);
			this.connectionTypeCombo.TabIndex = 18;
			this.connectionTypeCombo.SelectedIndexChanged += new System.EventHandler(this.OnConnectionTypeSelected);
			// 
			// validatorUploadCount
			// 
			this.validatorUploadCount.AcceptBlank = false;
			this.validatorUploadCount.Enabled = true;
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Dock = System.Windows.Forms.DockStyle.Top;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, 0);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(12, 22);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(295, 32);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Word;
			this.textRegion1.TabIndex = 286;
			this.textRegion1.Text = "Advanced users can control their upload connections by changing the settings belo" +
				"w";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// infoLink
			// 
			this.infoLink.ActiveLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.infoLink.BackColor = System.Drawing.Color.Transparent;
			this.infoLink.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.infoLink.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.infoLink.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, 0);
			this.infoLink.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.infoLink.Location = new System.Drawing.Point(12, 408);
			this.infoLink.Name = "infoLink";
			this.infoLink.Size = new System.Drawing.Size(295, 17);
			this.infoLink.TabIndex = 284;
			this.infoLink.TabStop = true;
			this.infoLink.Text = "More Information";
			this.infoLink.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.infoLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.infoLink_LinkClicked);
			// 
			// connectionEmbellisher
			// 
			this.connectionEmbellisher.ItemSize = new System.Drawing.Size(23, 23);
			this.connectionEmbellisher.ListControl = this.connectionTypeCombo;
			this.connectionEmbellisher.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.connectionEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.OnGetConnectionItem);
			// 
			// UploadControl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.Controls.Add(grouperBox1);
			this.Name = "UploadControl";
			this.Size = new System.Drawing.Size(319, 437);
			grouperBox1.ResumeLayout(false);
			grouperBox4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.percentTracker)).EndInit();
			grouperBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.connectionUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		// ==================================================

		#region Event handlers

		void OnGetConnectionItem(object sender, System.Windows.Forms.DrawItemEventArgs e,  ref string s,  ref Image i)
		{
			s = (connectionTypeCombo.Items[e.Index] as Connection).title;
			i = null;
		}
		/// <summary>
		/// Ignores changes before Configure and the -1 selection set when switching to manual.
		/// </summary>
		void OnConnectionTypeSelected(object sender, System.EventArgs e)
		{
			if(!configured)
				return;

			if(connectionTypeCombo.SelectedIndex < 0)
			{
				return;
			}
			
			Connection cc = connectionTypeCombo.SelectedItem as Connection;
			
			cConnection = (int)cc.ct;
			
			// Fires OnUpDownValueChanged, which recomputes the minimum percentage but updates the
			// rate only in manual mode, hence the call below.
			connectionUpDown.Value = cc.rate;

			UpdateRate();
		}

		void OnLeaveUpDown(object sender,  System.EventArgs e)
		{
			try
			{
				// Reassigning pushes the current value back through the setter; if that throws,
				// the value from entering is restored.
				connectionUpDown.Value = connectionUpDown.Value;
			}
			catch
			{
				connectionUpDown.Value = udValue;
			}
		}

		void OnEnterUpDown(object sender, System.EventArgs e)
		{
			udValue = connectionUpDown.Value;
		}

		
		void OnSliderChanged(object sender, System.EventArgs e)
		{
			if (!configured)
				return;

			cAllocation = percentTracker.Value;

			percentLabel.Text = percentTracker.Value + "%";

			UpdateRate();
		}

		protected void UpdateRate()
		{
			if (!configured)
				return;

			// E.g. speed 512 at 50% gives 256.
			int kbps = (int)Math.Round(ConnectionSpeed() * (cAllocation / 100.0f));
			
			upstreamKbpsText.Text = kbps.ToString();
		}

		protected  void  UpdateMinPercentage()
		{
			if (!configured)
				return;

			// Minimum percentage that still yields 40 Kbps: 128 gives ceil(31.25) = 32, and the
			// lowest speed 56 gives 72.
			int min = (int)Math.Ceiling(100.0 * (40.0 / (double)connectionUpDown.Value));

			// Raising the value first fires OnSliderChanged, so cAllocation follows the new floor.
			if (percentTracker.Value < min)
				percentTracker.Value = min;

			percentTracker.Minimum = min;
		}

		public int ConnectionSpeed()
		{
			// In automatic mode a preset must be selected, since SelectedItem is dereferenced.
			if (manualRadio.Checked)
				return (int)connectionUpDown.Value;

			return (connectionTypeCombo.SelectedItem as  Connection).rate;
		}

		private void OnManualClicked(object sender, System.EventArgs e)
		{
			if (!configured)
				return;

			if (manualRadio.Checked)
			{
				// Zero marks manual mode for HostSettingsChanged and OnUpDownValueChanged.
				cConnection = 0;

				connectionUpDown.Enabled = true;
				connectionTypeCombo.Enabled = false;
				manualRadio.Checked = true;
				connectionTypeCombo.SelectedIndex = -1;

				UpdateRate();
			}
		}

		private void OnAutoClicked(object sender, System.EventArgs e)
		{
			if (!configured)
				return;

			// Acts only when leaving manual mode. The selection below fires
			// OnConnectionTypeSelected, which replaces cConnection with the first preset's type
			// and copies its rate.
			if ( cConnection == 0 )
			{
				cConnection = 1;

				connectionUpDown.Enabled = false;
				connectionTypeCombo.Enabled = true;
				autoRadio.Checked = true;

				connectionTypeCombo.SelectedIndex =  cConnection - 1;

				UpdateRate();
			}
		}
		
		private void OnUpDownValueChanged(object sender, System.EventArgs e)
		{
			if (!configured)
				return;

			UpdateMinPercentage();

			//  Only update the rate if we're manual
			if ( cConnection == 0 )
				UpdateRate();
		}

		#endregion Event handlers

		private void infoLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			App.AppInstance.Commands.BrowseSiteCommand("support/techspecs.aspx#UpstreamBandwidthCapping");
		}

		private Label label6;
		private Label label5;
		private Label label2;
		private System.Windows.Forms.Label percentLabel;
		private Grouper.CustomControls.TextRegion textRegion1;
		private Grouper.CustomControls.ValidatorUploadCount validatorUploadCount;
	}
	
	/// <summary>
	/// Combo item pairing the drawn title with a rate in Kbps and a connection type.
	/// </summary>
	public class Connection
	{
		public string title;
		public int rate;
		public ConnectionTypes ct;
		public Connection(string s, int r, ConnectionTypes t)
		{
			title = s;
			rate = r;
			ct= t;
		}
		
	}
}
