/*
 * Loads the current user's basic and extended profile into text boxes and drop-down lists, then
 * writes the edits back when the host calls OnClosing. OnLoad fills the lists and copies fields
 * from the current user. It then fetches an AdvancedUserInfo through the connection manager and
 * keeps it in aui. OnClosing validates, copies the edits into a new UserInfoNew and into that same
 * aui, and sends both to the server. It then updates the local user and starts an asynchronous
 * cache refresh, so it depends on OnLoad having run first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;

using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network.UsersService;

namespace BriraRex.Forms
{
	/// <summary>
	/// Implements IScroll only through GetMinimizeSize, which reports a fixed size.
	/// </summary>
	public class FullProfileControl : System.Windows.Forms.UserControl, IScroll
	{

		private System.ComponentModel.Container components = null;
		private Grouper.CustomControls.GTextBox url3;
		private Grouper.CustomControls.GTextBox urlDesc3;
		private Grouper.CustomControls.GTextBox urlDesc2;
		private Grouper.CustomControls.GTextBox url2;
		private Grouper.CustomControls.GTextBox url1;
		private Grouper.CustomControls.GTextBox urlDesc1;
		private Grouper.CustomControls.GCombo genderCombo;
		private Grouper.CustomControls.GCombo ageCombo;
		private System.Windows.Forms.TextBox nicknameTextbox;
		private System.Windows.Forms.TextBox lastNameTextbox;
		private System.Windows.Forms.TextBox firstNameTextbox;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private Grouper.CustomControls.GCombo astrologicalSign;
		private System.Windows.Forms.Label label9;
		private Grouper.CustomControls.GTextBox yahooText;
		private System.Windows.Forms.Label label8;
		private Grouper.CustomControls.GTextBox aimText;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private Grouper.CustomControls.GTextBox msnText;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private Grouper.CustomControls.GTextBox locationBox;
		private Grouper.CustomControls.GCombo availabilityCombo;
		private Grouper.CustomControls.GTextBox describeText;
		private Grouper.CustomControls.GTextBox occupationBox;
		/// <summary>
		/// Each validator is linked to its box both ways: the box's Tag holds the validator, and
		/// the validator's Validatee holds the box. The URL validators accept blank text; the
		/// nickname validator does not.
		/// </summary>
		private Grouper.CustomControls.ValidatorNickName validatorNickName;
		private Grouper.CustomControls.ValidatorURL validatorURL1;
		private Grouper.CustomControls.ValidatorURL validatorURL2;
		private Grouper.CustomControls.ValidatorURL validatorURL3;
		private Grouper.CustomControls.GCheckBox listedCheckbox;

		public FullProfileControl()
		{

			InitializeComponent();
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

		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.url3 = new Grouper.CustomControls.GTextBox();
            this.validatorURL3 = new Grouper.CustomControls.ValidatorURL();
            this.urlDesc3 = new Grouper.CustomControls.GTextBox();
            this.urlDesc2 = new Grouper.CustomControls.GTextBox();
            this.url2 = new Grouper.CustomControls.GTextBox();
            this.validatorURL2 = new Grouper.CustomControls.ValidatorURL();
            this.url1 = new Grouper.CustomControls.GTextBox();
            this.validatorURL1 = new Grouper.CustomControls.ValidatorURL();
            this.urlDesc1 = new Grouper.CustomControls.GTextBox();
            this.genderCombo = new Grouper.CustomControls.GCombo();
            this.ageCombo = new Grouper.CustomControls.GCombo();
            this.nicknameTextbox = new System.Windows.Forms.TextBox();
            this.validatorNickName = new Grouper.CustomControls.ValidatorNickName();
            this.lastNameTextbox = new System.Windows.Forms.TextBox();
            this.firstNameTextbox = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.locationBox = new Grouper.CustomControls.GTextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.availabilityCombo = new Grouper.CustomControls.GCombo();
            this.astrologicalSign = new Grouper.CustomControls.GCombo();
            this.label9 = new System.Windows.Forms.Label();
            this.yahooText = new Grouper.CustomControls.GTextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.aimText = new Grouper.CustomControls.GTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.msnText = new Grouper.CustomControls.GTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.describeText = new Grouper.CustomControls.GTextBox();
            this.occupationBox = new Grouper.CustomControls.GTextBox();
            this.listedCheckbox = new Grouper.CustomControls.GCheckBox();
            this.SuspendLayout();
            // 
            // url3
            // 
            this.url3.AutoCompleteText = "";
            this.url3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.url3.DefaultTextColor = System.Drawing.Color.Empty;
            this.url3.Location = new System.Drawing.Point(82, 490);
            this.url3.Name = "url3";
            this.url3.Size = new System.Drawing.Size(225, 22);
            this.url3.TabIndex = 37;
            this.url3.Tag = this.validatorURL3;
            this.url3.Text = "";
            this.url3.TextColor = System.Drawing.Color.Empty;
            this.url3.TextChanged += new System.EventHandler(this.url_TextChanged);
            // 
            // validatorURL3
            // 
            this.validatorURL3.AcceptBlank = true;
            this.validatorURL3.Enabled = true;
            this.validatorURL3.Validatee = this.url3;
            // 
            // urlDesc3
            // 
            this.urlDesc3.AutoCompleteText = "";
            this.urlDesc3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.urlDesc3.DefaultTextColor = System.Drawing.Color.Empty;
            this.urlDesc3.Location = new System.Drawing.Point(82, 515);
            this.urlDesc3.MaxLength = 100;
            this.urlDesc3.Name = "urlDesc3";
            this.urlDesc3.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.urlDesc3.Size = new System.Drawing.Size(225, 22);
            this.urlDesc3.TabIndex = 39;
            this.urlDesc3.Text = "";
            this.urlDesc3.TextColor = System.Drawing.Color.Empty;
            // 
            // urlDesc2
            // 
            this.urlDesc2.AutoCompleteText = "";
            this.urlDesc2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.urlDesc2.DefaultTextColor = System.Drawing.Color.Empty;
            this.urlDesc2.Location = new System.Drawing.Point(82, 456);
            this.urlDesc2.MaxLength = 100;
            this.urlDesc2.Name = "urlDesc2";
            this.urlDesc2.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.urlDesc2.Size = new System.Drawing.Size(225, 22);
            this.urlDesc2.TabIndex = 35;
            this.urlDesc2.Text = "";
            this.urlDesc2.TextColor = System.Drawing.Color.Empty;
            // 
            // url2
            // 
            this.url2.AutoCompleteText = "";
            this.url2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.url2.DefaultTextColor = System.Drawing.Color.Empty;
            this.url2.Location = new System.Drawing.Point(82, 431);
            this.url2.MaxLength = 150;
            this.url2.Name = "url2";
            this.url2.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.url2.Size = new System.Drawing.Size(225, 22);
            this.url2.TabIndex = 33;
            this.url2.Tag = this.validatorURL2;
            this.url2.Text = "";
            this.url2.TextColor = System.Drawing.Color.Empty;
            this.url2.TextChanged += new System.EventHandler(this.url_TextChanged);
            // 
            // validatorURL2
            // 
            this.validatorURL2.AcceptBlank = true;
            this.validatorURL2.Enabled = true;
            this.validatorURL2.Validatee = this.url2;
            // 
            // url1
            // 
            this.url1.AutoCompleteText = "";
            this.url1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.url1.DefaultTextColor = System.Drawing.Color.Empty;
            this.url1.Location = new System.Drawing.Point(82, 370);
            this.url1.MaxLength = 150;
            this.url1.Name = "url1";
            this.url1.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.url1.Size = new System.Drawing.Size(225, 22);
            this.url1.TabIndex = 29;
            this.url1.Tag = this.validatorURL1;
            this.url1.Text = "";
            this.url1.TextColor = System.Drawing.Color.Empty;
            this.url1.TextChanged += new System.EventHandler(this.url_TextChanged);
            // 
            // validatorURL1
            // 
            this.validatorURL1.AcceptBlank = true;
            this.validatorURL1.Enabled = true;
            this.validatorURL1.Validatee = this.url1;
            // 
            // urlDesc1
            // 
            this.urlDesc1.AutoCompleteText = "";
            this.urlDesc1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.urlDesc1.DefaultTextColor = System.Drawing.Color.Empty;
            this.urlDesc1.Location = new System.Drawing.Point(82, 395);
            this.urlDesc1.MaxLength = 100;
            this.urlDesc1.Name = "urlDesc1";
            this.urlDesc1.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.urlDesc1.Size = new System.Drawing.Size(225, 22);
            this.urlDesc1.TabIndex = 31;
            this.urlDesc1.Text = "";
            this.urlDesc1.TextColor = System.Drawing.Color.Empty;
            // 
            // genderCombo
            // 
            this.genderCombo.BackColor = System.Drawing.Color.White;
            this.genderCombo.BorderColor = System.Drawing.Color.Black;
            this.genderCombo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.genderCombo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.genderCombo.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.genderCombo.Location = new System.Drawing.Point(152, 67);
            this.genderCombo.Mode = Grouper.CustomControls.GCombo.Modes.DropDownList;
            this.genderCombo.Name = "genderCombo";
            this.genderCombo.ReadOnly = true;
            this.genderCombo.SelectedIndex = -1;
            this.genderCombo.Size = new System.Drawing.Size(136, 23);
            this.genderCombo.TabIndex = 9;
            this.genderCombo.Text = "";
            // 
            // ageCombo
            // 
            this.ageCombo.BackColor = System.Drawing.Color.White;
            this.ageCombo.BorderColor = System.Drawing.Color.Black;
            this.ageCombo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ageCombo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.ageCombo.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.ageCombo.Location = new System.Drawing.Point(2, 67);
            this.ageCombo.Mode = Grouper.CustomControls.GCombo.Modes.DropDownList;
            this.ageCombo.Name = "ageCombo";
            this.ageCombo.ReadOnly = true;
            this.ageCombo.SelectedIndex = -1;
            this.ageCombo.Size = new System.Drawing.Size(136, 23);
            this.ageCombo.TabIndex = 7;
            this.ageCombo.Text = "";
            // 
            // nicknameTextbox
            // 
            this.nicknameTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.nicknameTextbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.nicknameTextbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.nicknameTextbox.Location = new System.Drawing.Point(302, 19);
            this.nicknameTextbox.MaxLength = 20;
            this.nicknameTextbox.Name = "nicknameTextbox";
            this.nicknameTextbox.Size = new System.Drawing.Size(136, 22);
            this.nicknameTextbox.TabIndex = 5;
            this.nicknameTextbox.Tag = this.validatorNickName;
            this.nicknameTextbox.Text = "";
            // 
            // validatorNickName
            // 
            this.validatorNickName.AcceptBlank = false;
            this.validatorNickName.Enabled = true;
            this.validatorNickName.Validatee = this.nicknameTextbox;
            // 
            // lastNameTextbox
            // 
            this.lastNameTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lastNameTextbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.lastNameTextbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.lastNameTextbox.Location = new System.Drawing.Point(152, 19);
            this.lastNameTextbox.MaxLength = 50;
            this.lastNameTextbox.Name = "lastNameTextbox";
            this.lastNameTextbox.Size = new System.Drawing.Size(136, 22);
            this.lastNameTextbox.TabIndex = 3;
            this.lastNameTextbox.Text = "";
            // 
            // firstNameTextbox
            // 
            this.firstNameTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.firstNameTextbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.firstNameTextbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.firstNameTextbox.Location = new System.Drawing.Point(2, 19);
            this.firstNameTextbox.MaxLength = 50;
            this.firstNameTextbox.Name = "firstNameTextbox";
            this.firstNameTextbox.Size = new System.Drawing.Size(136, 22);
            this.firstNameTextbox.TabIndex = 1;
            this.firstNameTextbox.Text = "";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.BackColor = System.Drawing.Color.Transparent;
            this.label28.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label28.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label28.Location = new System.Drawing.Point(2, 51);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(29, 18);
            this.label28.TabIndex = 6;
            this.label28.Text = "Age";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.BackColor = System.Drawing.Color.Transparent;
            this.label29.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label29.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label29.Location = new System.Drawing.Point(150, 3);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(70, 18);
            this.label29.TabIndex = 2;
            this.label29.Text = "Last Name";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.BackColor = System.Drawing.Color.Transparent;
            this.label30.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label30.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label30.Location = new System.Drawing.Point(2, 3);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(70, 18);
            this.label30.TabIndex = 0;
            this.label30.Text = "First Name";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.BackColor = System.Drawing.Color.Transparent;
            this.label31.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label31.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label31.Location = new System.Drawing.Point(150, 51);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(49, 18);
            this.label31.TabIndex = 8;
            this.label31.Text = "Gender";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.BackColor = System.Drawing.Color.Transparent;
            this.label32.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label32.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label32.Location = new System.Drawing.Point(300, 3);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(64, 18);
            this.label32.TabIndex = 4;
            this.label32.Text = "Nickname";
            // 
            // label24
            // 
            this.label24.BackColor = System.Drawing.Color.Transparent;
            this.label24.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label24.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label24.Location = new System.Drawing.Point(300, 115);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(95, 17);
            this.label24.TabIndex = 16;
            this.label24.Text = "Availability";
            // 
            // label25
            // 
            this.label25.BackColor = System.Drawing.Color.Transparent;
            this.label25.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label25.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label25.Location = new System.Drawing.Point(2, 115);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(120, 17);
            this.label25.TabIndex = 12;
            this.label25.Text = "Where do you live?";
            // 
            // locationBox
            // 
            this.locationBox.AutoCompleteText = "";
            this.locationBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.locationBox.DefaultTextColor = System.Drawing.Color.Empty;
            this.locationBox.Location = new System.Drawing.Point(2, 132);
            this.locationBox.MaxLength = 50;
            this.locationBox.Name = "locationBox";
            this.locationBox.Size = new System.Drawing.Size(136, 22);
            this.locationBox.TabIndex = 13;
            this.locationBox.Text = "";
            this.locationBox.TextColor = System.Drawing.Color.Empty;
            // 
            // label20
            // 
            this.label20.BackColor = System.Drawing.Color.Transparent;
            this.label20.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label20.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label20.Location = new System.Drawing.Point(10, 518);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(83, 17);
            this.label20.TabIndex = 38;
            this.label20.Text = "Description:";
            // 
            // label21
            // 
            this.label21.BackColor = System.Drawing.Color.Transparent;
            this.label21.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label21.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label21.Location = new System.Drawing.Point(50, 493);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(35, 17);
            this.label21.TabIndex = 36;
            this.label21.Text = "URL:";
            // 
            // label18
            // 
            this.label18.BackColor = System.Drawing.Color.Transparent;
            this.label18.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label18.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label18.Location = new System.Drawing.Point(10, 459);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(97, 17);
            this.label18.TabIndex = 34;
            this.label18.Text = "Description:";
            // 
            // label19
            // 
            this.label19.BackColor = System.Drawing.Color.Transparent;
            this.label19.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label19.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label19.Location = new System.Drawing.Point(48, 434);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(40, 17);
            this.label19.TabIndex = 32;
            this.label19.Text = "Blog:";
            // 
            // label17
            // 
            this.label17.BackColor = System.Drawing.Color.Transparent;
            this.label17.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label17.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label17.Location = new System.Drawing.Point(2, 347);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(124, 17);
            this.label17.TabIndex = 27;
            this.label17.Text = "Favorite Links:";
            // 
            // label16
            // 
            this.label16.BackColor = System.Drawing.Color.Transparent;
            this.label16.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label16.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label16.Location = new System.Drawing.Point(10, 398);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(87, 17);
            this.label16.TabIndex = 30;
            this.label16.Text = "Description:";
            // 
            // label15
            // 
            this.label15.BackColor = System.Drawing.Color.Transparent;
            this.label15.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label15.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label15.Location = new System.Drawing.Point(26, 373);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(72, 17);
            this.label15.TabIndex = 28;
            this.label15.Text = "Website:";
            // 
            // label14
            // 
            this.label14.BackColor = System.Drawing.Color.Transparent;
            this.label14.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label14.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label14.Location = new System.Drawing.Point(300, 51);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(120, 17);
            this.label14.TabIndex = 10;
            this.label14.Text = "Astrological Sign";
            // 
            // availabilityCombo
            // 
            this.availabilityCombo.BackColor = System.Drawing.Color.White;
            this.availabilityCombo.BorderColor = System.Drawing.Color.Black;
            this.availabilityCombo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.availabilityCombo.Location = new System.Drawing.Point(302, 131);
            this.availabilityCombo.Mode = Grouper.CustomControls.GCombo.Modes.DropDownList;
            this.availabilityCombo.Name = "availabilityCombo";
            this.availabilityCombo.ReadOnly = true;
            this.availabilityCombo.SelectedIndex = -1;
            this.availabilityCombo.Size = new System.Drawing.Size(136, 23);
            this.availabilityCombo.TabIndex = 17;
            this.availabilityCombo.Text = "";
            // 
            // astrologicalSign
            // 
            this.astrologicalSign.BackColor = System.Drawing.Color.White;
            this.astrologicalSign.BorderColor = System.Drawing.Color.Black;
            this.astrologicalSign.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.astrologicalSign.Location = new System.Drawing.Point(302, 67);
            this.astrologicalSign.Mode = Grouper.CustomControls.GCombo.Modes.DropDownList;
            this.astrologicalSign.Name = "astrologicalSign";
            this.astrologicalSign.ReadOnly = true;
            this.astrologicalSign.SelectedIndex = -1;
            this.astrologicalSign.Size = new System.Drawing.Size(136, 23);
            this.astrologicalSign.TabIndex = 11;
            this.astrologicalSign.Text = "";
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label9.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label9.Location = new System.Drawing.Point(300, 290);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(59, 18);
            this.label9.TabIndex = 25;
            this.label9.Text = "Yahoo";
            // 
            // yahooText
            // 
            this.yahooText.AutoCompleteText = "";
            this.yahooText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.yahooText.DefaultTextColor = System.Drawing.Color.Empty;
            this.yahooText.Location = new System.Drawing.Point(302, 307);
            this.yahooText.MaxLength = 50;
            this.yahooText.Name = "yahooText";
            this.yahooText.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.yahooText.Size = new System.Drawing.Size(136, 22);
            this.yahooText.TabIndex = 26;
            this.yahooText.Text = "";
            this.yahooText.TextColor = System.Drawing.Color.Empty;
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label8.Location = new System.Drawing.Point(150, 291);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(33, 17);
            this.label8.TabIndex = 23;
            this.label8.Text = "AIM";
            // 
            // aimText
            // 
            this.aimText.AutoCompleteText = "";
            this.aimText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.aimText.DefaultTextColor = System.Drawing.Color.Empty;
            this.aimText.Location = new System.Drawing.Point(152, 307);
            this.aimText.MaxLength = 50;
            this.aimText.Name = "aimText";
            this.aimText.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.aimText.Size = new System.Drawing.Size(136, 22);
            this.aimText.TabIndex = 24;
            this.aimText.Text = "";
            this.aimText.TextColor = System.Drawing.Color.Empty;
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label6.Location = new System.Drawing.Point(2, 291);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(37, 17);
            this.label6.TabIndex = 21;
            this.label6.Text = "MSN";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label5.Location = new System.Drawing.Point(2, 274);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(112, 17);
            this.label5.TabIndex = 20;
            this.label5.Text = "IM Handles:";
            // 
            // msnText
            // 
            this.msnText.AutoCompleteText = "";
            this.msnText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.msnText.DefaultTextColor = System.Drawing.Color.Empty;
            this.msnText.Location = new System.Drawing.Point(2, 307);
            this.msnText.MaxLength = 100;
            this.msnText.Name = "msnText";
            this.msnText.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.msnText.Size = new System.Drawing.Size(136, 22);
            this.msnText.TabIndex = 22;
            this.msnText.Text = "";
            this.msnText.TextColor = System.Drawing.Color.Empty;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label3.Location = new System.Drawing.Point(150, 115);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 17);
            this.label3.TabIndex = 14;
            this.label3.Text = "Occupation";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label1.Location = new System.Drawing.Point(2, 184);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(198, 17);
            this.label1.TabIndex = 18;
            this.label1.Text = "Describe yourself";
            // 
            // describeText
            // 
            this.describeText.AutoCompleteText = "";
            this.describeText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.describeText.DefaultText = "Give a brief description of yourself";
            this.describeText.DefaultTextColor = System.Drawing.Color.Gray;
            this.describeText.DefaultTextFont = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.describeText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.describeText.ForeColor = System.Drawing.Color.Gray;
            this.describeText.Location = new System.Drawing.Point(2, 203);
            this.describeText.MaxLength = 2000;
            this.describeText.Multiline = true;
            this.describeText.Name = "describeText";
            this.describeText.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.describeText.Size = new System.Drawing.Size(440, 60);
            this.describeText.TabIndex = 19;
            this.describeText.Text = "Give a brief description of yourself";
            this.describeText.TextColor = System.Drawing.Color.Black;
            this.describeText.TextFont = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            // 
            // occupationBox
            // 
            this.occupationBox.AutoCompleteText = "";
            this.occupationBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.occupationBox.DefaultTextColor = System.Drawing.Color.Empty;
            this.occupationBox.Location = new System.Drawing.Point(152, 132);
            this.occupationBox.Name = "occupationBox";
            this.occupationBox.Size = new System.Drawing.Size(136, 22);
            this.occupationBox.TabIndex = 15;
            this.occupationBox.Text = "";
            this.occupationBox.TextColor = System.Drawing.Color.Empty;
            // 
            // listedCheckbox
            // 
            this.listedCheckbox.Checked = false;
            this.listedCheckbox.Location = new System.Drawing.Point(12, 549);
            this.listedCheckbox.Name = "listedCheckbox";
            this.listedCheckbox.Size = new System.Drawing.Size(290, 18);
            this.listedCheckbox.TabIndex = 40;
            this.listedCheckbox.Text = "Show my Profile in the Grouper Directory";
            this.listedCheckbox.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.listedCheckbox.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
            // 
            // FullProfileControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.listedCheckbox);
            this.Controls.Add(this.yahooText);
            this.Controls.Add(this.aimText);
            this.Controls.Add(this.msnText);
            this.Controls.Add(this.locationBox);
            this.Controls.Add(this.occupationBox);
            this.Controls.Add(this.availabilityCombo);
            this.Controls.Add(this.astrologicalSign);
            this.Controls.Add(this.url3);
            this.Controls.Add(this.urlDesc3);
            this.Controls.Add(this.urlDesc2);
            this.Controls.Add(this.url2);
            this.Controls.Add(this.url1);
            this.Controls.Add(this.urlDesc1);
            this.Controls.Add(this.genderCombo);
            this.Controls.Add(this.ageCombo);
            this.Controls.Add(this.nicknameTextbox);
            this.Controls.Add(this.lastNameTextbox);
            this.Controls.Add(this.firstNameTextbox);
            this.Controls.Add(this.label28);
            this.Controls.Add(this.label29);
            this.Controls.Add(this.label30);
            this.Controls.Add(this.label31);
            this.Controls.Add(this.label32);
            this.Controls.Add(this.label24);
            this.Controls.Add(this.label25);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.describeText);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.Name = "FullProfileControl";
            this.Size = new System.Drawing.Size(447, 577);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Captured in OnLoad; OnClosing uses it for the extended profile and the local update,
		/// while the basic profile starts from CurrentUser read again.
		/// </summary>
		private Grouper.Network.User u;

		/// <summary>
		/// Filled by GetAdvancedUserProfile in OnLoad and edited in place by OnClosing before being
		/// sent back; it stays null until OnLoad runs.
		/// </summary>
		Grouper.Network.UsersService.AdvancedUserInfo aui;

		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			// Add items into the lists

			urlDesc1.Enabled = urlDesc2.Enabled = urlDesc3.Enabled = false;

			// The leading blank entry means "no sign", so each list index is the stored sign plus
			// one, and the 12 signs fill indexes 1 to 12.
			astrologicalSign.AddItem(" ");
			astrologicalSign.AddItem("Capricorn");
			astrologicalSign.AddItem("Aquarius");
			astrologicalSign.AddItem("Pisces");
			astrologicalSign.AddItem("Aries");
			astrologicalSign.AddItem("Taurus");
			astrologicalSign.AddItem("Gemini");
			astrologicalSign.AddItem("Cancer");
			astrologicalSign.AddItem("Leo");
			astrologicalSign.AddItem("Virgo");
			astrologicalSign.AddItem("Libra");
			astrologicalSign.AddItem("Scorpio");
			astrologicalSign.AddItem("Sagittarius");
			availabilityCombo.AddItem("Not Saying");
			availabilityCombo.AddItem("Single");
			availabilityCombo.AddItem("Taken");
			genderCombo.AddItem("Not Saying");
			genderCombo.AddItem("Female");
			genderCombo.AddItem("Male");
			// Age is stored as the list index itself: 0 is the blank entry, 1 is "13-17", and so
			// on up to 7 for "60+".
			ageCombo.AddItem("");
			ageCombo.AddItem("13-17");
			ageCombo.AddItem("18-24");
			ageCombo.AddItem("25-29");
			ageCombo.AddItem("30-39");
			ageCombo.AddItem("40-49");
			ageCombo.AddItem("50-59");
			ageCombo.AddItem("60+");
			// Defaults that remain whenever the stored values below select nothing else.
			availabilityCombo.SelectedIndex = 0;
			ageCombo.SelectedIndex = 0;

			astrologicalSign.SelectedIndex = 0;
			genderCombo.SelectedIndex = 0;

			u = App.AppInstance.CurrentUser;
			nicknameTextbox.Text = u.Nickname;
			firstNameTextbox.Text = u.FirstName;
			lastNameTextbox.Text = u.LastName;


			// Maps the enum onto indexes 0, 1 and 2 in the order the items were added; any other
			// value keeps index 0.
			switch (u.Gender) 
			{
				case Grouper.Network.UsersService.Gender.Not_Saying:
					genderCombo.SelectedIndex = 0;
					break;
				case Grouper.Network.UsersService.Gender.Female:
					genderCombo.SelectedIndex = 1;
					break;
				case Grouper.Network.UsersService.Gender.Male:
					genderCombo.SelectedIndex = 2;
					break;
			}
			// The stored age is used directly as an index, and OnClosing mirrors this with
			// Convert.ToByte on the index.
			ageCombo.SelectedIndex = u.Age;

			// Fills aui, which every following line reads without a null check.
			App.AppInstance.ConnManager.GetAdvancedUserProfile(u, App.AppInstance.HostSettings.PasswordHash, out aui);


			// A null field leaves the box as it is, and describeText keeps its gray prompt text.
			if (aui.AIM != null) aimText.Text = aui.AIM;

			//astro sign
			int astro = aui.AstrologicalSign + 1;
			
			// For example, a stored 0 gives index 1, "Capricorn". The 255 written on save for no
			// sign gives 256, which is past the 13 items, so it falls back to 0.
			if (astro >= astrologicalSign.Items.Count) 
			{
				astro = 0;
			}	
			astrologicalSign.SelectedIndex = astro;


			//availability
			bool valid = aui.Country > 999;

			// Availability is kept in Country offset by 1000, so 1000, 1001 and 1002 select "Not
			// Saying", "Single" and "Taken". A value of 999 or less leaves index 0 and also skips
			// the occupation below.
			if (valid) 
			{
				availabilityCombo.SelectedIndex = aui.Country - 1000;
			}
	
			if (aui.MSN != null) msnText.Text = aui.MSN;
			if (aui.Yahoo != null) yahooText.Text = aui.Yahoo; 

			// Setting a URL raises url_TextChanged, which re-enables the matching description box
			// when the URL is not blank.
			if (aui.URL1 != null) url1.Text = aui.URL1;
			if (aui.URLDesc1 != null) urlDesc1.Text = aui.URLDesc1; 
			if (aui.URL2 != null) url2.Text = aui.URL2;
			if (aui.URLDesc2 != null) urlDesc2.Text = aui.URLDesc2; 
			if (aui.URL3 != null) url3.Text = aui.URL3;
			if (aui.URLDesc3 != null) urlDesc3.Text = aui.URLDesc3; 


			if (aui.City != null) locationBox.Text = aui.City;
			if (valid && aui.What != null) occupationBox.Text = aui.What;
			if (aui.Who != null) describeText.Text = aui.Who;

			(this.Parent.Parent.Parent as UserProfile).Featured = (aui.Featured );

			listedCheckbox.Checked = u.Listed;

		}
		/// <summary>
		/// isFeatured goes into aui. If any validator fails, the method sets e.Cancel and returns
		/// before anything is changed or sent.
		/// </summary>
		public void OnClosing(System.ComponentModel.CancelEventArgs e, bool isFeatured)
		{

			if (Validator.AllValid(this, true) != null) 
			{
				e.Cancel = true;
				return;
			}
		
			
			Grouper.Network.User user = App.AppInstance.CurrentUser;
		
			// Starts from the user's existing info, so fields this control does not edit keep
			// their values.
			Grouper.Network.UsersService.UserInfoNew userinfo = user.GetUserInfo();
			userinfo.Nickname = nicknameTextbox.Text;
			userinfo.FirstName = firstNameTextbox.Text;
			userinfo.LastName =  lastNameTextbox.Text;
			switch (genderCombo.SelectedIndex) 
			{
				case 0:
					userinfo.Gender = Grouper.Network.UsersService.Gender.Not_Saying;
					break;
				case 1:
					userinfo.Gender = Grouper.Network.UsersService.Gender.Female;
					break;
				case 2:
					userinfo.Gender = Grouper.Network.UsersService.Gender.Male;
					break;
			}
			// The age index ranges from 0 to 7, so it always fits in a byte.
			userinfo.Age = Convert.ToByte(ageCombo.SelectedIndex);
			userinfo.Listed = listedCheckbox.Checked;


			//set advanced attributes

			aui.City = locationBox.Text;
			aui.AIM = aimText.Text;
			aui.Yahoo = yahooText.Text;
			aui.MSN = msnText.Text;
			aui.URL1 = url1.Text;
			aui.URLDesc1 = urlDesc1.Text;

			aui.URL2 = url2.Text;
			aui.URLDesc2 = urlDesc2.Text;

			aui.URL3 = url3.Text;
			aui.URLDesc3 = urlDesc3.Text;


			// This reverses the load mapping: "Capricorn" at index 1 is stored as 0, and the blank
			// entry at index 0 gives -1, which is stored as 255.
			int astroIndex = astrologicalSign.SelectedIndex - 1;
			aui.AstrologicalSign = (byte)(astroIndex < 0 ? 255 : astroIndex);
			
			// For example, "Taken" at index 2 is stored as 1002.
			aui.Country = 1000 + availabilityCombo.SelectedIndex;
			aui.Featured = isFeatured;
			aui.What = occupationBox.Text;
			aui.Who = describeText.Text;
		
			
			
			// The basic profile is sent first, then the extended one, and the local user object is
			// updated only after both calls return.
			App.AppInstance.ConnManager.UpdateUserProfile(App.AppInstance.CurrentUser, App.AppInstance.CurrUserPwordHash, userinfo, App.AppInstance.CurrentEmail); 
			

			App.AppInstance.ConnManager.SetAdvancedUserProfile(u, App.AppInstance.HostSettings.PasswordHash, aui);
			
			


			u.UpdateProfile(userinfo);

			//reset cache
			string purgeURL = App.AppInstance.SharingManager.WebSiteURL + "RefreshItem.ashx?s=2&id=" + u.ID.ToString();


			// The request is an empty POST to the site's RefreshItem.ashx naming the user's ID, so
			// it has ContentLength 0 and no body to buffer.
			HttpWebRequest req = (HttpWebRequest) WebRequest.Create(purgeURL);
			req.Method = "POST";
			req.ContentType = "application/x-www-form-urlencoded";
			req.ContentLength = 0;
			req.KeepAlive = false;
			req.Headers["Pragma"] = "no-cache";
			req.AllowWriteStreamBuffering = false;

			// The cache refresh runs asynchronously, and closing does not wait for its response.
			// Begun outside the window's SynchronizationContext: Mono's HttpWebRequest goes on
			// through it, whose posts go to the thread of the program's first window (the splash,
			// gone by now), so OnCachePurged never ran and the reply held its connection.
			System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				req.BeginGetResponse(new AsyncCallback(OnCachePurged), req);
			}
			finally
			{
				// Restored in finally, so the window's context returns even if BeginGetResponse
				// throws.
				System.Threading.SynchronizationContext.SetSynchronizationContext(context);
			}

			
		}

		private void OnCachePurged(IAsyncResult ar) 
		{
			// the reply is closed, or its connection stays taken and later calls to the site wait
			try
			{
				((HttpWebRequest) ar.AsyncState).EndGetResponse(ar).Close();
			}
			catch (WebException e)
			{
				// An error status arrives as a WebException carrying its own response, which needs
				// closing like a normal reply; failures without a response are dropped.
				if (e.Response != null)
					e.Response.Close();
			}
		} 


		/// <summary>
		/// All three URL boxes share this handler, so each change re-checks every pair;
		/// whitespace-only text counts as blank.
		/// </summary>
		private void url_TextChanged(object sender, System.EventArgs e)
		{
			urlDesc1.Enabled = url1.Text.Trim().Length > 0;
			urlDesc2.Enabled = url2.Text.Trim().Length > 0;
			urlDesc3.Enabled = url3.Text.Trim().Length > 0;
		}

		#region IScroll implementation
		/// <summary>
		/// Matches the 447 by 577 size that InitializeComponent gives the control.
		/// </summary>
		public Size GetMinimizeSize()
		{
			return new Size(447, 577);
		}
		#endregion
	}
}
