/*
 * Profile editor dialog. When the form loads, it fetches the current user's extended profile from
 * the connection manager and fills text boxes, drop-down lists and a check box with it. The sign,
 * month, day, year and country drop-downs are owner-drawn. Each one has a ListControlEmbellisher
 * whose GetItem handler supplies the text for every item. Month, day and year selections feed each
 * other: picking a month or year rebuilds the day list to the right length, and month and day
 * changes recompute the astrological sign. The chosen country decides whether the zip box or the
 * airport-code box is shown, and each favorite-link URL box enables or clears its description box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;

namespace BriraRex.Forms
{
	/// <summary>
	/// Summary description for AdvancedUserProfile
	/// </summary>
	public partial class AdvancedUserProfile : Grouper.CustomControls.GenericForm
	{
		/// <summary>
		/// First year offered in yearBox. Index 0 is the blank entry, so index k stands for year
		/// BaseYear + k - 1: index 1 is 1901, and 1985 sits at index 85.
		/// </summary>
		private const int BaseYear = 1901;

		private Grouper.CustomControls.BitmapButton okButton;
		private Grouper.CustomControls.BitmapButton cancelButton;
		/// <summary>
		/// Owns the five ListControlEmbellisher components, which InitializeComponent builds with
		/// it and Dispose releases through it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.LinkLabel advancedLabel;
		private Grouper.CustomControls.GRichText gRichText4;
		private Grouper.CustomControls.GTextBox whoText;
		private Grouper.CustomControls.GTextBox whyText;
		private Grouper.CustomControls.GTextBox whatText;
		private Grouper.CustomControls.GTextBox interestText;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private Grouper.CustomControls.GTextBox msnText;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private Grouper.CustomControls.GTextBox aimText;
		private System.Windows.Forms.Label label9;
		private Grouper.CustomControls.GTextBox yahooText;
		private System.Windows.Forms.CheckBox featureCheck;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ComboBox astrologicalSign;
		private Grouper.CustomControls.ListControlEmbellisher astroEmbellisher;
        private ComboBox monthBox;
        private ComboBox dayBox;
        private ComboBox yearBox;
        private ListControlEmbellisher dayEmbellish;
		private ListControlEmbellisher monthEmbellish;
		private ListControlEmbellisher yearEmbellish;
        private Label label12;
        private Label label13;
        private Label label14;
        private GTextBox urlDesc1;
        private GTextBox url1;
        private Label label15;
        private Label label16;
        private Label label17;
        private Label label18;
        private Label label19;
        private GTextBox urlDesc2;
        private GTextBox url2;
        private Label label20;
        private Label label21;
        private GTextBox urlDesc3;
        private GTextBox url3;
        private ValidatorURL validatorURL1;
        private ValidatorURL validatorURL2;
        private ValidatorURL validatorURL3;
        private ComboBox countryBox;
        private Label label22;
        private Label label23;
        private ListControlEmbellisher countryEmbellish;
        private Label zipLabel;
        private Label label25;
        private GTextBox zipBox;
        private GTextBox cityBox;
        private Label aeroLabel;
        private GTextBox aeroBox;
        private ValidatorZipcode validatorZipcode;
        private Label label24;
        private Label label26;
        private Label label27;
        private GrouperBox gBox1;

		/// <summary>
		/// Item type of countryBox. SetCountry matches the numeric Code against the stored profile
		/// value, GetCountryItem draws the Name, and the location logic compares the Name with
		/// "United States".
		/// </summary>
		private class Country
		{
			public string Name;
			public int Code;

			public Country(int _code, string _name)
			{
				Name = _name;
				Code = _code;
			}

			/// <summary>
			/// Leaves Code at its default of 0, the same code as the blank first entry in
			/// InitializeCountries.
			/// </summary>
			public Country(string _name)
			{
				Name = _name;
			}
		}

		public AdvancedUserProfile()
		{
			// Need this in case users processor is slightly less than 100%
			App.FixFPU();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Register
			Grouper.CustomControls.ModalTracker.Singleton.AddForm(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The component container is released only on an explicit dispose; a finalizer call
			// goes straight to the base class.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.okButton = new Grouper.CustomControls.BitmapButton();
			this.cancelButton = new Grouper.CustomControls.BitmapButton();
			this.label7 = new System.Windows.Forms.Label();
			this.advancedLabel = new System.Windows.Forms.LinkLabel();
			this.gBox1 = new Grouper.CustomControls.GrouperBox();
			this.label27 = new System.Windows.Forms.Label();
			this.label26 = new System.Windows.Forms.Label();
			this.label24 = new System.Windows.Forms.Label();
			this.aeroLabel = new System.Windows.Forms.Label();
			this.aeroBox = new Grouper.CustomControls.GTextBox();
			this.zipLabel = new System.Windows.Forms.Label();
			this.label25 = new System.Windows.Forms.Label();
			this.zipBox = new Grouper.CustomControls.GTextBox();
			this.validatorZipcode = new Grouper.CustomControls.ValidatorZipcode();
			this.cityBox = new Grouper.CustomControls.GTextBox();
			this.label23 = new System.Windows.Forms.Label();
			this.label22 = new System.Windows.Forms.Label();
			this.countryBox = new System.Windows.Forms.ComboBox();
			this.label20 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.urlDesc3 = new Grouper.CustomControls.GTextBox();
			this.label18 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.urlDesc2 = new Grouper.CustomControls.GTextBox();
			this.url2 = new Grouper.CustomControls.GTextBox();
			this.validatorURL2 = new Grouper.CustomControls.ValidatorURL();
			this.url3 = new Grouper.CustomControls.GTextBox();
			this.validatorURL3 = new Grouper.CustomControls.ValidatorURL();
			this.label17 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.urlDesc1 = new Grouper.CustomControls.GTextBox();
			this.url1 = new Grouper.CustomControls.GTextBox();
			this.validatorURL1 = new Grouper.CustomControls.ValidatorURL();
			this.label14 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.yearBox = new System.Windows.Forms.ComboBox();
			this.dayBox = new System.Windows.Forms.ComboBox();
			this.monthBox = new System.Windows.Forms.ComboBox();
			this.astrologicalSign = new System.Windows.Forms.ComboBox();
			this.featureCheck = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.yahooText = new Grouper.CustomControls.GTextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.aimText = new Grouper.CustomControls.GTextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.msnText = new Grouper.CustomControls.GTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.interestText = new Grouper.CustomControls.GTextBox();
			this.whatText = new Grouper.CustomControls.GTextBox();
			this.whyText = new Grouper.CustomControls.GTextBox();
			this.whoText = new Grouper.CustomControls.GTextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.gRichText4 = new Grouper.CustomControls.GRichText();
			this.astroEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.dayEmbellish = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.monthEmbellish = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.yearEmbellish = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.countryEmbellish = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.buttonHolder.SuspendLayout();
			this.gBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(737, 4);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(15, 18);
			this.closeButton.TabIndex = 3;
			// 
			// buttonHolder
			// 
			this.buttonHolder.Controls.Add(this.okButton);
			this.buttonHolder.Controls.Add(this.cancelButton);
			this.buttonHolder.Location = new System.Drawing.Point(471, 582);
			this.buttonHolder.Name = "buttonHolder";
			this.buttonHolder.Size = new System.Drawing.Size(256, 30);
			this.buttonHolder.TabIndex = 1;
			// 
			// captionPanel
			// 
			this.captionPanel.Location = new System.Drawing.Point(192, 9);
			this.captionPanel.Name = "captionPanel";
			this.captionPanel.PictureID = "HdrLUP.png";
			this.captionPanel.Size = new System.Drawing.Size(538, 34);
			this.captionPanel.TabIndex = 4;
			// 
			// okButton
			// 
			this.okButton.Anchor = AnchorStyles.Bottom|AnchorStyles.Right;
            this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.ForceDown = false;
			this.okButton.Location = new System.Drawing.Point(88, 3);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 27);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "&OK";
			this.okButton.TextColorDisabled = System.Drawing.Color.FromArgb(105, 105, 105);
			this.okButton.TooltipText = "";
			this.okButton.Click += new EventHandler(okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Bottom|AnchorStyles.Right;
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.ForceDown = false;
			this.cancelButton.Location = new System.Drawing.Point(171, 3);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 27);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.TextColorDisabled = System.Drawing.Color.FromArgb(105, 105, 105);
			this.cancelButton.TooltipText = "";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(0, 0);
			this.label7.Name = "label7";
			this.label7.TabIndex = 0;
			// 
			// advancedLabel
			// 
			this.advancedLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(233, 170, 97);
			this.advancedLabel.Anchor = AnchorStyles.Bottom|AnchorStyles.Left;
			this.advancedLabel.AutoSize = true;
			this.advancedLabel.BackColor = System.Drawing.Color.Transparent;
			this.advancedLabel.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.advancedLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.advancedLabel.LinkColor = System.Drawing.Color.FromArgb(94, 121, 226);
			this.advancedLabel.Location = new System.Drawing.Point(40, 581);
			this.advancedLabel.Name = "advancedLabel";
			this.advancedLabel.Size = new System.Drawing.Size(121, 18);
			this.advancedLabel.TabIndex = 2;
			this.advancedLabel.TabStop = true;
			this.advancedLabel.Text = "More Information ...";
			this.advancedLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(94, 121, 226);
			this.advancedLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.advancedLabel_LinkClicked);
			// 
			// gBox1
			// 
			this.gBox1.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.gBox1.Controls.Add(this.label27);
			this.gBox1.Controls.Add(this.label26);
			this.gBox1.Controls.Add(this.label24);
			this.gBox1.Controls.Add(this.aeroLabel);
			this.gBox1.Controls.Add(this.aeroBox);
			this.gBox1.Controls.Add(this.zipLabel);
			this.gBox1.Controls.Add(this.label25);
			this.gBox1.Controls.Add(this.zipBox);
			this.gBox1.Controls.Add(this.cityBox);
			this.gBox1.Controls.Add(this.label23);
			this.gBox1.Controls.Add(this.label22);
			this.gBox1.Controls.Add(this.countryBox);
			this.gBox1.Controls.Add(this.label20);
			this.gBox1.Controls.Add(this.label21);
			this.gBox1.Controls.Add(this.urlDesc3);
			this.gBox1.Controls.Add(this.label18);
			this.gBox1.Controls.Add(this.label19);
			this.gBox1.Controls.Add(this.urlDesc2);
			this.gBox1.Controls.Add(this.url2);
			this.gBox1.Controls.Add(this.url3);
			this.gBox1.Controls.Add(this.label17);
			this.gBox1.Controls.Add(this.label16);
			this.gBox1.Controls.Add(this.label15);
			this.gBox1.Controls.Add(this.urlDesc1);
			this.gBox1.Controls.Add(this.url1);
			this.gBox1.Controls.Add(this.label14);
			this.gBox1.Controls.Add(this.label12);
			this.gBox1.Controls.Add(this.yearBox);
			this.gBox1.Controls.Add(this.dayBox);
			this.gBox1.Controls.Add(this.monthBox);
			this.gBox1.Controls.Add(this.astrologicalSign);
			this.gBox1.Controls.Add(this.featureCheck);
			this.gBox1.Controls.Add(this.label9);
			this.gBox1.Controls.Add(this.yahooText);
			this.gBox1.Controls.Add(this.label8);
			this.gBox1.Controls.Add(this.aimText);
			this.gBox1.Controls.Add(this.label6);
			this.gBox1.Controls.Add(this.label5);
			this.gBox1.Controls.Add(this.msnText);
			this.gBox1.Controls.Add(this.label4);
			this.gBox1.Controls.Add(this.label3);
			this.gBox1.Controls.Add(this.label2);
			this.gBox1.Controls.Add(this.label1);
			this.gBox1.Controls.Add(this.interestText);
			this.gBox1.Controls.Add(this.whatText);
			this.gBox1.Controls.Add(this.whyText);
			this.gBox1.Controls.Add(this.whoText);
			this.gBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.gBox1.Location = new System.Drawing.Point(36, 63);
			this.gBox1.Name = "gBox1";
			this.gBox1.OutlineColor = System.Drawing.Color.FromArgb(127, 127, 127);
			this.gBox1.OutlineWidth = 1;
			this.gBox1.Radius = 6;
			this.gBox1.Size = new System.Drawing.Size(695, 501);
			this.gBox1.TabIndex = 0;
			this.gBox1.Text = "";
			// 
			// label27
			// 
			this.label27.BackColor = System.Drawing.Color.Transparent;
			this.label27.Location = new System.Drawing.Point(252, 410);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(20, 17);
			this.label27.TabIndex = 45;
			this.label27.Text = "Y:";
			// 
			// label26
			// 
			this.label26.BackColor = System.Drawing.Color.Transparent;
			this.label26.Location = new System.Drawing.Point(166, 410);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(20, 17);
			this.label26.TabIndex = 44;
			this.label26.Text = "D:";
			// 
			// label24
			// 
			this.label24.BackColor = System.Drawing.Color.Transparent;
			this.label24.Location = new System.Drawing.Point(27, 410);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(20, 17);
			this.label24.TabIndex = 43;
			this.label24.Text = "M:";
			// 
			// aeroLabel
			// 
			this.aeroLabel.BackColor = System.Drawing.Color.Transparent;
			this.aeroLabel.Location = new System.Drawing.Point(406, 436);
			this.aeroLabel.Name = "aeroLabel";
			this.aeroLabel.Size = new System.Drawing.Size(85, 17);
			this.aeroLabel.TabIndex = 22;
			this.aeroLabel.Text = "Airport Code:";
			// 
			// aeroBox
			// 
			this.aeroBox.AutoCompleteText = "";
			this.aeroBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.aeroBox.DefaultTextColor = Color.Empty;
			this.aeroBox.Location = new System.Drawing.Point(501, 433);
			this.aeroBox.MaxLength = 6;
			this.aeroBox.Name = "aeroBox";
			this.aeroBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.aeroBox.Size = new System.Drawing.Size(65, 22);
			this.aeroBox.TabIndex = 21;
			this.aeroBox.Text = "";
            this.aeroBox.TextColor = Color.Empty;
			// 
			// zipLabel
			// 
			this.zipLabel.BackColor = System.Drawing.Color.Transparent;
			this.zipLabel.Location = new System.Drawing.Point(466, 434);
			this.zipLabel.Name = "zipLabel";
			this.zipLabel.Size = new System.Drawing.Size(25, 17);
			this.zipLabel.TabIndex = 21;
			this.zipLabel.Text = "Zip:";
			// 
			// label25
			// 
			this.label25.BackColor = System.Drawing.Color.Transparent;
			this.label25.Location = new System.Drawing.Point(463, 407);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(32, 17);
			this.label25.TabIndex = 23;
			this.label25.Text = "City:";
			// 
			// zipBox
			// 
			this.zipBox.AutoCompleteText = "";
			this.zipBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.zipBox.DefaultTextColor = Color.Empty;
			this.zipBox.Location = new System.Drawing.Point(501, 432);
			this.zipBox.MaxLength = 6;
			this.zipBox.Name = "zipBox";
			this.zipBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.zipBox.Size = new System.Drawing.Size(65, 22);
			this.zipBox.Tag = this.validatorZipcode;
			this.zipBox.TabIndex = 39;
			this.zipBox.Text = "";
            this.zipBox.TextColor = Color.Empty;
			this.validatorZipcode.AcceptBlank = true;
			this.validatorZipcode.Validatee = this.zipBox;
			// 
			// cityBox
			// 
			this.cityBox.AutoCompleteText = "";
			this.cityBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cityBox.DefaultTextColor = Color.Empty;
			this.cityBox.Location = new System.Drawing.Point(501, 406);
			this.cityBox.MaxLength = 50;
			this.cityBox.Name = "cityBox";
			this.cityBox.Size = new System.Drawing.Size(181, 22);
			this.cityBox.TabIndex = 19;
			this.cityBox.Text = "";
            this.cityBox.TextColor = Color.Empty;
			// 
			// label23
			// 
			this.label23.BackColor = System.Drawing.Color.Transparent;
			this.label23.Location = new System.Drawing.Point(393, 368);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(57, 17);
			this.label23.TabIndex = 24;
			this.label23.Text = "Country:";
			// 
			// label22
			// 
			this.label22.BackColor = System.Drawing.Color.Transparent;
			this.label22.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label22.Location = new System.Drawing.Point(379, 341);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(220, 17);
			this.label22.TabIndex = 25;
			this.label22.Text = "Location:";
			// 
			// countryBox
			// 
			this.countryBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.countryBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.countryBox.Location = new System.Drawing.Point(459, 366);
			this.countryBox.Name = "countryBox";
			this.countryBox.Size = new System.Drawing.Size(179, 23);
			this.countryBox.TabIndex = 18;
			this.countryBox.SelectedIndexChanged += new System.EventHandler(this.CountryIndexChanged);
			// 
			// label20
			// 
			this.label20.BackColor = System.Drawing.Color.Transparent;
			this.label20.Location = new System.Drawing.Point(376, 307);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(76, 17);
			this.label20.TabIndex = 26;
			this.label20.Text = "Description:";
			// 
			// label21
			// 
			this.label21.BackColor = System.Drawing.Color.Transparent;
			this.label21.Location = new System.Drawing.Point(419, 280);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(35, 17);
			this.label21.TabIndex = 27;
			this.label21.Text = "URL:";
			// 
			// urlDesc3
			// 
			this.urlDesc3.AutoCompleteText = "";
			this.urlDesc3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.urlDesc3.DefaultTextColor = Color.Empty;
			this.urlDesc3.Location = new System.Drawing.Point(457, 305);
			this.urlDesc3.MaxLength = 100;
			this.urlDesc3.Name = "urlDesc3";
			this.urlDesc3.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.urlDesc3.Size = new System.Drawing.Size(225, 22);
			this.urlDesc3.TabIndex = 17;
			this.urlDesc3.Text = "";
            this.urlDesc3.TextColor = Color.Empty;
			// 
			// label18
			// 
			this.label18.BackColor = System.Drawing.Color.Transparent;
			this.label18.Location = new System.Drawing.Point(375, 247);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(76, 17);
			this.label18.TabIndex = 28;
			this.label18.Text = "Description:";
			// 
			// label19
			// 
			this.label19.BackColor = System.Drawing.Color.Transparent;
			this.label19.Location = new System.Drawing.Point(418, 220);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(35, 17);
			this.label19.TabIndex = 29;
			this.label19.Text = "URL:";
			// 
			// urlDesc2
			// 
			this.urlDesc2.AutoCompleteText = "";
			this.urlDesc2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.urlDesc2.DefaultTextColor = Color.Empty;
			this.urlDesc2.Location = new System.Drawing.Point(457, 245);
			this.urlDesc2.MaxLength = 100;
			this.urlDesc2.Name = "urlDesc2";
			this.urlDesc2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.urlDesc2.Size = new System.Drawing.Size(225, 22);
			this.urlDesc2.TabIndex = 15;
			this.urlDesc2.Text = "";
            this.urlDesc2.TextColor = Color.Empty;
			// 
			// url2
			// 
			this.url2.AutoCompleteText = "";
			this.url2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.url2.DefaultTextColor =  Color.Empty;
			this.url2.Location = new System.Drawing.Point(457, 217);
			this.url2.MaxLength = 150;
			this.url2.Name = "url2";
			this.url2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.url2.Size = new System.Drawing.Size(225, 22);
			this.url2.TabIndex = 14;
			this.url2.Tag = this.validatorURL2;
			this.url2.Text = "";
            this.url2.TextColor =  Color.Empty;
			this.url2.TextChanged += new EventHandler(url2_TextChanged);
			this.validatorURL2.AcceptBlank = true;
			this.validatorURL2.Validatee = this.url2;
			// 
			// url3
			// 
			this.url3.AutoCompleteText = "";
			this.url3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.url3.DefaultTextColor = Color.Empty;
			this.url3.Location = new System.Drawing.Point(457, 279);
			this.url3.Name = "url3";
			this.url3.Size = new System.Drawing.Size(225, 22);
			this.url3.TabIndex = 16;
			this.url3.Tag = this.validatorURL3;
			this.url3.Text = "";
            this.url3.TextColor = Color.Empty;
			this.url3.TextChanged += new EventHandler(url3_TextChanged);
			this.validatorURL3.AcceptBlank = true;
			this.validatorURL3.Validatee = this.url3;
			// 
			// label17
			// 
			this.label17.BackColor = System.Drawing.Color.Transparent;
			this.label17.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label17.Location = new System.Drawing.Point(377, 137);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(220, 17);
			this.label17.TabIndex = 32;
			this.label17.Text = "Favorite Links:";
			// 
			// label16
			// 
			this.label16.BackColor = System.Drawing.Color.Transparent;
			this.label16.Location = new System.Drawing.Point(375, 186);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(76, 17);
			this.label16.TabIndex = 30;
			this.label16.Text = "Description:";
			// 
			// label15
			// 
			this.label15.BackColor = System.Drawing.Color.Transparent;
			this.label15.Location = new System.Drawing.Point(418, 159);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(35, 17);
			this.label15.TabIndex = 31;
			this.label15.Text = "URL:";
			// 
			// urlDesc1
			// 
			this.urlDesc1.AutoCompleteText = "";
			this.urlDesc1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.urlDesc1.DefaultTextColor = Color.Empty;
			this.urlDesc1.Location = new System.Drawing.Point(457, 184);
			this.urlDesc1.MaxLength = 100;
			this.urlDesc1.Name = "urlDesc1";
			this.urlDesc1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.urlDesc1.Size = new System.Drawing.Size(225, 22);
			this.urlDesc1.TabIndex = 13;
			this.urlDesc1.Text = "";
            this.urlDesc1.TextColor = Color.Empty;
			// 
			// url1
			// 
			this.url1.AutoCompleteText = "";
			this.url1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.url1.DefaultTextColor =  Color.Empty;
			this.url1.Location = new System.Drawing.Point(457, 156);
			this.url1.MaxLength = 150;
			this.url1.Name = "url1";
			this.url1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.url1.Size = new System.Drawing.Size(225, 22);
			this.url1.TabIndex = 12;
			this.url1.Tag = this.validatorURL1;
			this.url1.Text = "";
            this.url1.TextColor =  Color.Empty;
			this.url1.TextChanged += new EventHandler(url1_TextChanged);
			this.validatorURL1.AcceptBlank = true;
			this.validatorURL1.Validatee = this.url1;
			// 
			// label14
			// 
			this.label14.BackColor = System.Drawing.Color.Transparent;
			this.label14.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label14.Location = new System.Drawing.Point(27, 442);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(120, 17);
			this.label14.TabIndex = 42;
			this.label14.Text = "Astrological Sign:";
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.Color.Transparent;
			this.label12.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label12.Location = new System.Drawing.Point(25, 385);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(220, 17);
			this.label12.TabIndex = 41;
			this.label12.Text = "Date of Birth:";
			// 
			// yearBox
			// 
			this.yearBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.yearBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.yearBox.Location = new System.Drawing.Point(272, 407);
			this.yearBox.Name = "yearBox";
			this.yearBox.Size = new System.Drawing.Size(80, 23);
			this.yearBox.TabIndex = 6;
			this.yearBox.SelectedIndexChanged += new System.EventHandler(this.yearBox_SelectedIndexChanged);
			// 
			// dayBox
			// 
			this.dayBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.dayBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.dayBox.Location = new System.Drawing.Point(186, 407);
			this.dayBox.Name = "dayBox";
			this.dayBox.Size = new System.Drawing.Size(62, 23);
			this.dayBox.TabIndex = 5;
			this.dayBox.SelectedIndexChanged += new System.EventHandler(this.dayBox_SelectedIndexChanged);
			// 
			// monthBox
			// 
			this.monthBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.monthBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.monthBox.Location = new System.Drawing.Point(47, 407);
			this.monthBox.Name = "monthBox";
			this.monthBox.Size = new System.Drawing.Size(117, 23);
			this.monthBox.TabIndex = 4;
			this.monthBox.SelectedIndexChanged += new System.EventHandler(this.monthBox_SelectedIndexChanged);
			// 
			// astrologicalSign
			// 
			this.astrologicalSign.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.astrologicalSign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.astrologicalSign.Location = new System.Drawing.Point(148, 440);
			this.astrologicalSign.Name = "astrologicalSign";
			this.astrologicalSign.Size = new System.Drawing.Size(179, 23);
			this.astrologicalSign.TabIndex = 7;
			// 
			// featureCheck
			// 
			this.featureCheck.BackColor = System.Drawing.Color.Transparent;
			this.featureCheck.Location = new System.Drawing.Point(25, 472);
			this.featureCheck.Name = "featureCheck";
			this.featureCheck.Size = new System.Drawing.Size(395, 26);
			this.featureCheck.TabIndex = 8;
			this.featureCheck.Text = "Please, oh please feature my profile on Priteren.example";
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.Location = new System.Drawing.Point(405, 100);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(44, 18);
			this.label9.TabIndex = 33;
			this.label9.Text = "Yahoo";
			// 
			// yahooText
			// 
			this.yahooText.AutoCompleteText = "";
			this.yahooText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.yahooText.DefaultTextColor = Color.Empty;
			this.yahooText.Location = new System.Drawing.Point(457, 99);
			this.yahooText.MaxLength = 50;
			this.yahooText.Name = "yahooText";
			this.yahooText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.yahooText.Size = new System.Drawing.Size(225, 22);
			this.yahooText.TabIndex = 11;
			this.yahooText.Text = "";
            this.yahooText.TextColor = Color.Empty;
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.Transparent;
			this.label8.Location = new System.Drawing.Point(417, 73);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(33, 17);
			this.label8.TabIndex = 34;
			this.label8.Text = "AIM";
			// 
			// aimText
			// 
			this.aimText.AutoCompleteText = "";
			this.aimText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.aimText.DefaultTextColor = Color.Empty;
			this.aimText.Location = new System.Drawing.Point(457, 71);
			this.aimText.MaxLength = 50;
			this.aimText.Name = "aimText";
			this.aimText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.aimText.Size = new System.Drawing.Size(225, 22);
			this.aimText.TabIndex = 10;
			this.aimText.Text = "";
            this.aimText.TextColor = Color.Empty;
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.Location = new System.Drawing.Point(412, 44);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(37, 17);
			this.label6.TabIndex = 35;
			this.label6.Text = "MSN";
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label5.Location = new System.Drawing.Point(376, 20);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(220, 17);
			this.label5.TabIndex = 36;
			this.label5.Text = "IM Handles:";
			// 
			// msnText
			// 
			this.msnText.AutoCompleteText = "";
			this.msnText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.msnText.DefaultTextColor = Color.Empty;
			this.msnText.Location = new System.Drawing.Point(457, 43);
			this.msnText.MaxLength = 100;
			this.msnText.Name = "msnText";
			this.msnText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.msnText.Size = new System.Drawing.Size(225, 22);
			this.msnText.TabIndex = 9;
			this.msnText.Text = "";
            this.msnText.TextColor = Color.Empty;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label4.Location = new System.Drawing.Point(24, 300);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(248, 17);
			this.label4.TabIndex = 40;
			this.label4.Text = "Favorite Music Genre and Musicians";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label3.Location = new System.Drawing.Point(24, 206);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(218, 17);
			this.label3.TabIndex = 39;
			this.label3.Text = "What are you looking for?";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label2.Location = new System.Drawing.Point(24, 111);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(328, 18);
			this.label2.TabIndex = 38;
			this.label2.Text = "Why are you here?";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.label1.Location = new System.Drawing.Point(24, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(328, 17);
			this.label1.TabIndex = 37;
			this.label1.Text = "Who are you?";
			// 
			// interestText
			// 
			this.interestText.AutoCompleteText = "";
			this.interestText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.interestText.DefaultTextColor = Color.Empty;
			this.interestText.Location = new System.Drawing.Point(24, 317);
			this.interestText.MaxLength = 2000;
			this.interestText.Multiline = true;
			this.interestText.Name = "interestText";
			this.interestText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.interestText.Size = new System.Drawing.Size(328, 60);
			this.interestText.TabIndex = 3;
			this.interestText.Text = "";
            this.interestText.TextColor = Color.Black;
            this.interestText.TextFont = new Font("Arial", 13F, FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			// 
			// whatText
			// 
			this.whatText.AutoCompleteText = "";
			this.whatText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.whatText.DefaultText = "What do you want from Priteren?";
            this.whatText.DefaultTextColor = Color.Gray;
            this.whatText.DefaultTextFont = new Font("Arial", 13F, FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            this.whatText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            this.whatText.ForeColor = System.Drawing.Color.Gray;
			this.whatText.Location = new System.Drawing.Point(24, 223);
			this.whatText.MaxLength = 2000;
			this.whatText.Multiline = true;
			this.whatText.Name = "whatText";
			this.whatText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.whatText.Size = new System.Drawing.Size(328, 60);
			this.whatText.TabIndex = 2;
			this.whatText.Text = "What do you want from Priteren?";
            this.whatText.TextColor = Color.Black;
            this.whatText.TextFont = new Font("Arial", 13F, FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			// 
			// whyText
			// 
			this.whyText.AutoCompleteText = "";
			this.whyText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.whyText.DefaultTextColor = Color.Gray;
			this.whyText.DefaultTextFont = new System.Drawing.Font("Arial", 13F, FontStyle.Italic, GraphicsUnit.Pixel);
            this.whyText.DefaultText = "What brought you to Priteren?";
			this.whyText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.whyText.ForeColor = System.Drawing.Color.Gray;
			this.whyText.Location = new System.Drawing.Point(24, 129);
			this.whyText.MaxLength = 2000;
			this.whyText.Multiline = true;
			this.whyText.Name = "whyText";
			this.whyText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.whyText.Size = new System.Drawing.Size(328, 60);
			this.whyText.TabIndex = 1;
			this.whyText.Text = "What brought you to Priteren?";
            this.whyText.TextColor = Color.Black;
            this.whyText.TextFont = new Font("Arial", 13F, FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			// 
			// whoText
			// 
			this.whoText.AutoCompleteText = "";
			this.whoText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.whoText.DefaultText = "Give a brief description of yourself";
            this.whoText.DefaultTextColor = Color.Gray;
			this.whoText.DefaultTextFont = new Font("Arial", 13F, FontStyle.Italic, GraphicsUnit.Pixel);
			this.whoText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			this.whoText.ForeColor = System.Drawing.Color.Gray;
			this.whoText.Location = new System.Drawing.Point(24, 34);
			this.whoText.MaxLength = 2000;
			this.whoText.Multiline = true;
			this.whoText.Name = "whoText";
			this.whoText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.whoText.Size = new System.Drawing.Size(328, 60);
			this.whoText.TabIndex = 0;
			this.whoText.Text = "Give a brief description of yourself";
            this.whoText.TextColor = Color.Black;
            this.whoText.TextFont = new Font("Arial", 13F, FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(0, 0);
			this.label13.Name = "label13";
			this.label13.TabIndex = 0;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(0, 0);
			this.label11.Name = "label11";
			this.label11.TabIndex = 0;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(0, 0);
			this.label10.Name = "label10";
			this.label10.TabIndex = 0;
			// 
			// gRichText4
			// 
			this.gRichText4.HiglightColor = Grouper.CustomControls.RtfColor.White;
			this.gRichText4.Location = new System.Drawing.Point(0, 0);
			this.gRichText4.Name = "gRichText4";
			this.gRichText4.TabIndex = 0;
			this.gRichText4.Text = "";
			this.gRichText4.TextColor = Grouper.CustomControls.RtfColor.Black;
			// 
			// astroEmbellisher
			// 
			this.astroEmbellisher.ItemSize = new System.Drawing.Size(23, 23);
			this.astroEmbellisher.ListControl = this.astrologicalSign;
			this.astroEmbellisher.TextColor = System.Drawing.Color.Black;
			this.astroEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.astroEmbellisher_GetItem);
			// 
			// dayEmbellish
			// 
			this.dayEmbellish.ItemSize = new System.Drawing.Size(23, 23);
			this.dayEmbellish.ListControl = this.dayBox;
			this.dayEmbellish.TextColor = System.Drawing.Color.Black;
			this.dayEmbellish.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.dayEmbellish_GetItem);
			// 
			// monthEmbellish
			// 
			this.monthEmbellish.ItemSize = new System.Drawing.Size(23, 23);
			this.monthEmbellish.ListControl = this.monthBox;
			this.monthEmbellish.TextColor = System.Drawing.Color.Black;
			this.monthEmbellish.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.monthEmbellish_GetItem);
			// 
			// yearEmbellish
			// 
			this.yearEmbellish.ItemSize = new System.Drawing.Size(23, 23);
			this.yearEmbellish.ListControl = this.yearBox;
			this.yearEmbellish.TextColor = System.Drawing.Color.Black;
			this.yearEmbellish.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.yearEmbellish_GetItem);
			// 
			// countryEmbellish
			// 
			this.countryEmbellish.ItemSize = new System.Drawing.Size(23, 23);
			this.countryEmbellish.ListControl = this.countryBox;
			this.countryEmbellish.TextColor = System.Drawing.Color.Black;
			this.countryEmbellish.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.GetCountryItem);
			// 
			// AdvancedUserProfile
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(760, 623);
			this.Controls.Add(this.advancedLabel);
			this.Controls.Add(this.gBox1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "AdvancedUserProfile";
			this.Controls.SetChildIndex(this.gBox1, 0);
			this.Controls.SetChildIndex(this.advancedLabel, 0);
			this.Controls.SetChildIndex(this.closeButton, 0);
			this.Controls.SetChildIndex(this.captionPanel, 0);
			this.Controls.SetChildIndex(this.buttonHolder, 0);
			this.buttonHolder.ResumeLayout(false);
			this.gBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Opens a relative help page on the site through the application's browse command; no form
		/// field is read or changed.
		/// </summary>
		private void advancedLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			App.AppInstance.Commands.BrowseSiteCommand("support/faq.aspx#profile");
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

            // Descriptions start disabled; the URL TextChanged handlers re-enable each one once
            // its URL text, assigned further down, becomes non-empty.
            urlDesc1.Enabled = urlDesc2.Enabled = urlDesc3.Enabled = false;

			// Each list starts with a blank entry at index 0 so that indices line up with real
			// values: signs run from 1 = Capricorn to 12 = Sagittarius in calendar order, months
			// from 1 = January to 12, and days from 1 to 31.
			astrologicalSign.Items.AddRange(new object[] { " ", "Capricorn", "Aquarius", "Pisces", "Aries", "Taurus", "Gemini", "Cancer", "Leo", "Virgo", "Libra", "Scorpio", "Sagittarius"});
			monthBox.Items.AddRange(new object[] { " ", "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"});
			dayBox.Items.Add(" ");
			for(int i = 1; i <= 31; ++i)
			{
				dayBox.Items.Add(i.ToString());
			}

			// Until a country is picked, the zip box is shown but disabled and the airport-code
			// box is hidden; CountryIndexChanged changes this once a selection exists.
			this.InitializeCountries();
			zipBox.Visible = true;
			zipLabel.Visible = true;
			zipBox.Enabled = false;
			zipLabel.Enabled = false;
			aeroLabel.Visible = false;
			aeroBox.Visible = false;
			
			yearBox.Items.Add(" ");
			// Runs through the current year read from the clock at load time, so the list grows by
			// one entry each year.
			for(int i = BaseYear; i <= DateTime.Now.Year; ++i)
			{
				yearBox.Items.Add(i.ToString());
			}

			// Get advanced profile info
			UsersService.AdvancedUserInfo info;
			// The call fills info through its out parameter before the form is first shown,
			// passing the current user and a password hash looked up by that user's ID; every
			// assignment below reads from it.
			App.AppInstance.ConnManager.GetAdvancedUserProfile(App.AppInstance.CurrentUser, App.AppInstance.GetUserPwordHash(App.AppInstance.CurrentUser.ID), out info);

			featureCheck.Checked = info.Featured;
			// Null text fields are skipped, so those boxes keep their designer text, which for the
			// who, why and what boxes is the grey prompt.
			if(info.What != null)
				whatText.Text = info.What;
			if(info.Who != null)
				whoText.Text = info.Who;
			if(info.Why != null)
				whyText.Text = info.Why;
			// The time parts of DateOfBirth act as flags: an hour, minute or second equal to 1
			// marks that the year, month or day was stored. A year of 1985 selects index 1985 -
			// 1901 + 1 = 85, while month and day numbers serve as indices directly because of the
			// blank entry at 0.
			if(info.DateOfBirth.Hour == 1)
				yearBox.SelectedIndex = info.DateOfBirth.Year - BaseYear + 1;
			// Setting the month raises monthBox_SelectedIndexChanged, which rebuilds the day list
			// using the year already chosen, so the year must be selected first and the day last.
			if(info.DateOfBirth.Minute == 1)
				monthBox.SelectedIndex = info.DateOfBirth.Month;
			if(info.DateOfBirth.Second == 1)
				dayBox.SelectedIndex = info.DateOfBirth.Day;
			if(info.Interests != null)
				interestText.Text = info.Interests;
			if(info.AIM != null)
				aimText.Text = info.AIM;
			// The stored sign counts from Capricorn at 0, hence the +1. A stored -1 lands on the
			// blank entry, and any value from 12 up also falls back to it.
			int sign = info.AstrologicalSign + 1;
			if(sign >= astrologicalSign.Items.Count)
				sign = 0;
			astrologicalSign.SelectedIndex = sign;
			if(info.MSN != null)
				msnText.Text = info.MSN;
			if(info.Yahoo != null)
				yahooText.Text = info.Yahoo;
			// Assigning a non-empty URL raises its TextChanged handler, which enables the matching
			// description box before the description text is filled in.
			if(info.URL1 != null)
				url1.Text = info.URL1;
			if(info.URLDesc1 != null)
				urlDesc1.Text = info.URLDesc1;
			if(info.URL2 != null)
				url2.Text = info.URL2;
			if(info.URLDesc2 != null)
				urlDesc2.Text = info.URLDesc2;
			if(info.URL3 != null)
				url3.Text = info.URL3;
			if(info.URLDesc3 != null)
				urlDesc3.Text = info.URLDesc3;

			if(info.City != null)
				cityBox.Text = info.City;
			// Selecting the country here raises CountryIndexChanged, so the zip and airport boxes
			// already show the right state before the location code is placed. A code with no
			// matching entry leaves the selection at -1.
			if(info.Country != -1)
				this.SetCountry(info.Country);
			if(info.LocationCode != null)
			{
				// With no country selected, or with the United States, the code goes to the zip
				// box. Any other country, including the blank entry, sends it to the airport-code
				// box.
				if(countryBox.SelectedIndex == -1 || (countryBox.Items[countryBox.SelectedIndex] as Country).Name == "United States")
					zipBox.Text = info.LocationCode;
				else
					aeroBox.Text = info.LocationCode;
			}
		}

		/// <summary>
		/// Supplies the drawn text for the item at e.Index; the image argument is left as passed
		/// in.
		/// </summary>
		private void astroEmbellisher_GetItem(object sender, DrawItemEventArgs e, ref String s, ref Image i)
		{
			s = astrologicalSign.Items[e.Index].ToString();
		}

		private void UpdateAstroSign()
		{
			// The table is indexed by month (1 = January) and holds the first day of that month
			// that belongs to the next sign. Sign indices start at 1 = Capricorn and follow
			// calendar order, so month m gives sign m before the cutoff and m % 12 + 1 from the
			// cutoff on. For example, January 25 gives 25 >= 19, so sign 2 (Aquarius). December 25
			// gives 12 % 12 + 1 = 1, wrapping back to Capricorn.
			int[] checkpointDays = new int[] {0, 19, 18, 20, 19, 20, 20, 22, 22, 22, 22, 21, 21};
			// Nothing changes while no month is chosen. The day index equals the day number, and a
			// cleared day (-1) is always below the cutoff, so the sign becomes the one the month
			// starts in.
			if(monthBox.SelectedIndex != -1)
			{
				if(dayBox.SelectedIndex >= checkpointDays[monthBox.SelectedIndex])
					astrologicalSign.SelectedIndex = monthBox.SelectedIndex % 12 + 1;
				else
					astrologicalSign.SelectedIndex = monthBox.SelectedIndex;
			}
		}

		private void dayBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Picking the blank day clears the selection instead. That assignment raises this
			// handler again, which then sees -1 and only recomputes the sign.
			if(dayBox.SelectedIndex == 0)
				dayBox.SelectedIndex = -1;

			UpdateAstroSign();
		}

		private void monthBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The blank month becomes no selection, and without a month there is no length to
			// apply, so the day list and sign are left alone.
			if(monthBox.SelectedIndex == 0)
				monthBox.SelectedIndex = -1;
			if(monthBox.SelectedIndex == -1)
				return;
			int maxDays = 0;
			switch(monthBox.SelectedIndex)
			{
				case 1: case 3: case 5: case 7: case 8: case 10: case 12:
					maxDays = 31;
					break;
				case 4: case 6: case 9: case 11:
					maxDays = 30;
					break;
				case 2:
					// The year comes from yearBox's index: index 100 gives 1901 + 100 - 1 = 2000,
					// a leap year, so February has 29 days. The blank year (index 0) gives 1900
					// and no selection gives 1899; neither is a leap year, so February gets 28.
					if(DateTime.IsLeapYear(BaseYear + yearBox.SelectedIndex - 1))
						maxDays = 29;
					else
						maxDays = 28;
					break;
			}
			if(dayBox.Items.Count != maxDays)
			{
				// Clearing the items drops the selection, so it is saved first and put back,
				// clamped to the new length: day 31 kept while switching to April becomes day 30.
				int selectedDay = dayBox.SelectedIndex;
				dayBox.Items.Clear();
				dayBox.Items.Add(" ");
				for(int i = 1; i <= maxDays; ++i)
				{
					dayBox.Items.Add(i.ToString());
				}
				if(selectedDay > maxDays)
					selectedDay = maxDays;
				if(selectedDay != -1)
					dayBox.SelectedIndex = selectedDay;
			}

			UpdateAstroSign();
		}

		private void yearBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A year change can alter February's length, so the month logic is rerun: 29 February
			// 2000 becomes 28 February after switching to 2001.
			this.monthBox_SelectedIndexChanged(sender, e);
		}

		/// <summary>
		/// Same text lookup for the day list, whose items monthBox_SelectedIndexChanged may replace
		/// between draws.
		/// </summary>
		private void dayEmbellish_GetItem(object sender, DrawItemEventArgs e, ref String s, ref Image i)
		{
			s = dayBox.Items[e.Index].ToString();
		}

		private void monthEmbellish_GetItem(object sender, DrawItemEventArgs e, ref String s, ref Image i)
		{
			s = monthBox.Items[e.Index].ToString();
		}

		private void yearEmbellish_GetItem(object sender, DrawItemEventArgs e, ref String s, ref Image i)
		{
			s = yearBox.Items[e.Index].ToString();
		}
        
		private void CountryIndexChanged(object sender, EventArgs e)
		{
			if(countryBox.SelectedIndex == -1)
				return;
			// The United States is recognised by its display name, not its code. Only for it are
			// the zip controls enabled and shown and the airport-code controls hidden.
			if((countryBox.Items[countryBox.SelectedIndex] as Country).Name == "United States")
			{
				zipBox.Enabled = true;
				zipLabel.Enabled = true;
				zipBox.Visible = true;
				zipLabel.Visible = true;
				aeroLabel.Visible = false;
				aeroBox.Visible = false;
				return;
			}
			// The zip box stays enabled here but hidden, and OK relies on Visible to pick which
			// box's text is sent as the location code.
			zipBox.Visible = false;
			zipLabel.Visible = false;
			aeroLabel.Visible = true;
			aeroBox.Visible = true;
		}

		private void GetCountryItem(object sender, DrawItemEventArgs e, ref String s, ref Image i)
		{
			s = (countryBox.Items[e.Index] as Country).Name;
		}

		private void SetCountry(int country)
		{
			// Linear search by code; the first match is selected, which raises
			// CountryIndexChanged. If no entry has the code, the current selection is kept.
			for(int i = 0; i < countryBox.Items.Count; ++i)
			{
				if((countryBox.Items[i] as Country).Code == country)
				{
					countryBox.SelectedIndex = i;
					break;
				}
			}
		}

		private void InitializeCountries()
		{
			// Entry 0 is the blank choice with code 0, followed by three countries placed first
			// and then the rest. Each Code is the value stored in the profile's Country field and
			// matched by SetCountry.
			countryBox.Items.AddRange(new Country[] {
			   new Country(0, ""),
			   new Country(840, "United States"),
			   new Country(826, "United Kingdom"),
			   new Country(124, "Canada"),
			   new Country(004, "Afghanistan"),
			   new Country(008, "Albania"),
			   new Country(012, "Algeria"),
			   new Country(016, "American Samoa"),
			   new Country(020, "Andorra"),
			   new Country(024, "Angola"),
			   new Country(660, "Anguilla"),
			   new Country(028, "Antigua and Barbuda"),
			   new Country(032, "Argentina"),
			   new Country(051, "Armenia"),
			   new Country(533, "Aruba"),
			   new Country(036, "Australia"),
			   new Country(040, "Austria"),
			   new Country(031, "Azerbaijan"),
			   new Country(044, "Bahamas"),
			   new Country(048, "Bahrain"),
			   new Country(050, "Bangladesh"),
			   new Country(052, "Barbados"),
			   new Country(112, "Belarus"),
			   new Country(056, "Belgium"),
			   new Country(084, "Belize"),
			   new Country(204, "Benin"),
			   new Country(060, "Bermuda"),
			   new Country(064, "Bhutan"),
			   new Country(068, "Bolivia"),
			   new Country(070, "Bosnia and Herzegovina"),
			   new Country(072, "Botswana"),
			   new Country(076, "Brazil"),
			   new Country(092, "British Virgin Islands"),
			   new Country(096, "Brunei Darussalam"),
			   new Country(100, "Bulgaria"),
			   new Country(854, "Burkina Faso"),
			   new Country(108, "Burundi"),
			   new Country(116, "Cambodia"),
			   new Country(120, "Cameroon"),
			   new Country(132, "Cape Verde"),
			   new Country(136, "Cayman Islands"),
			   new Country(140, "Central African Republic"),
			   new Country(148, "Chad"),
			   new Country(152, "Chile"),
			   new Country(156, "China"),
			   new Country(170, "Colombia"),
			   new Country(174, "Comoros"),
			   new Country(178, "Congo"),
			   new Country(184, "Cook Islands"),
			   new Country(188, "Costa Rica"),
			   new Country(384, "Cote d'Ivoire"),
			   new Country(191, "Croatia"),
			   new Country(192, "Cuba"),
			   new Country(196, "Cyprus"),
			   new Country(203, "Czech Republic"),
			   new Country(180, "Democratic Republic of the Congo"),
			   new Country(208, "Denmark"),
			   new Country(262, "Djibouti"),
			   new Country(212, "Dominica"),
			   new Country(214, "Dominican Republic"),
			   new Country(218, "Ecuador"),
			   new Country(818, "Egypt"),
			   new Country(222, "El Salvador"),
			   new Country(226, "Equatorial Guinea"),
			   new Country(232, "Eritrea"),
			   new Country(233, "Estonia"),
			   new Country(231, "Ethiopia"),
			   new Country(234, "Faeroe Islands"),
			   new Country(238, "Falkland Islands (Malvinas)"),
			   new Country(242, "Fiji"),
			   new Country(246, "Finland"),
			   new Country(250, "France"),
			   new Country(254, "French Guiana"),
			   new Country(258, "French Polynesia"),
			   new Country(266, "Gabon"),
			   new Country(270, "Gambia"),
			   new Country(268, "Georgia"),
			   new Country(276, "Germany"),
			   new Country(288, "Ghana"),
			   new Country(292, "Gibraltar"),
			   new Country(300, "Greece"),
			   new Country(304, "Greenland"),
			   new Country(308, "Grenada"),
			   new Country(312, "Guadeloupe"),
			   new Country(316, "Guam"),
			   new Country(320, "Guatemala"),
			   new Country(324, "Guinea"),
			   new Country(624, "Guinea-Bissau"),
			   new Country(328, "Guyana"),
			   new Country(332, "Haiti"),
			   new Country(336, "Holy See"),
			   new Country(344, "Hong Kong"),
			   new Country(340, "Honduras"),
			   new Country(348, "Hungary"),
			   new Country(352, "Iceland"),
			   new Country(356, "India"),
			   new Country(360, "Indonesia"),
			   new Country(364, "Iran"),
			   new Country(368, "Iraq"),
			   new Country(372, "Ireland"),
			   new Country(833, "Isle of Man"),
			   new Country(376, "Israel"),
			   new Country(380, "Italy"),
			   new Country(388, "Jamaica"),
			   new Country(392, "Japan"),
			   new Country(400, "Jordan"),
			   new Country(398, "Kazakhstan"),
			   new Country(404, "Kenya"),
			   new Country(296, "Kiribati"),
			   new Country(414, "Kuwait"),
			   new Country(417, "Kyrgyzstan"),
			   new Country(418, "Laos"),
			   new Country(428, "Latvia"),
			   new Country(422, "Lebanon"),
			   new Country(426, "Lesotho"),
			   new Country(430, "Liberia"),
			   new Country(434, "Libya"),
			   new Country(438, "Liechtenstein"),
			   new Country(440, "Lithuania"),
			   new Country(442, "Luxembourg"),
			   new Country(446, "Macao"),
			   new Country(807, "Macedonia"),
			   new Country(450, "Madagascar"),
			   new Country(454, "Malawi"),
			   new Country(458, "Malaysia"),
			   new Country(462, "Maldives"),
			   new Country(466, "Mali"),
			   new Country(470, "Malta"),
			   new Country(584, "Marshall Islands"),
			   new Country(474, "Martinique"),
			   new Country(478, "Mauritania"),
			   new Country(480, "Mauritius"),
			   new Country(175, "Mayotte"),
			   new Country(484, "Mexico"),
			   new Country(583, "Micronesia"),
			   new Country(498, "Moldova"),
			   new Country(492, "Monaco"),
			   new Country(496, "Mongolia"),
			   new Country(500, "Montserrat"),
			   new Country(504, "Morocco"),
			   new Country(508, "Mozambique"),
			   new Country(104, "Myanmar"),
			   new Country(516, "Namibia"),
			   new Country(520, "Nauru"),
			   new Country(524, "Nepal"),
			   new Country(528, "Netherlands"),
			   new Country(530, "Netherlands Antilles"),
			   new Country(540, "New Caledonia"),
			   new Country(554, "New Zealand"),
			   new Country(558, "Nicaragua"),
			   new Country(562, "Niger"),
			   new Country(566, "Nigeria"),
			   new Country(570, "Niue"),
			   new Country(574, "Norfolk Island"),
			   new Country(408, "North Korea"),
			   new Country(580, "Northern Mariana Islands"),
			   new Country(578, "Norway"),
			   new Country(512, "Oman"),
			   new Country(586, "Pakistan"),
			   new Country(585, "Palau"),
			   new Country(275, "Palestinian Territory"),
			   new Country(591, "Panama"),
			   new Country(598, "Papua New Guinea"),
			   new Country(600, "Paraguay"),
			   new Country(604, "Peru"),
			   new Country(608, "Philippines"),
			   new Country(612, "Pitcairn"),
			   new Country(616, "Poland"),
			   new Country(620, "Portugal"),
			   new Country(630, "Puerto Rico"),
			   new Country(634, "Qatar"),
			   new Country(638, "Réunion"),
			   new Country(642, "Romania"),
			   new Country(643, "Russian Federation"),
			   new Country(646, "Rwanda"),
			   new Country(654, "Saint Helena"),
			   new Country(659, "Saint Kitts and Nevis"),
			   new Country(662, "Saint Lucia"),
			   new Country(666, "Saint Pierre and Miquelon"),
			   new Country(670, "Saint Vincent and the Grenadines"),
			   new Country(882, "Samoa"),
			   new Country(674, "San Marino"),
			   new Country(678, "Sao Tome and Principe"),
			   new Country(682, "Saudi Arabia"),
			   new Country(686, "Senegal"),
			   new Country(891, "Serbia and Montenegro"),
			   new Country(690, "Seychelles"),
			   new Country(694, "Sierra Leone"),
			   new Country(702, "Singapore"),
			   new Country(703, "Slovakia"),
			   new Country(705, "Slovenia"),
			   new Country(090, "Solomon Islands"),
			   new Country(706, "Somalia"),
			   new Country(710, "South Africa"),
			   new Country(410, "South Korea"),
			   new Country(724, "Spain"),
			   new Country(144, "Sri Lanka"),
			   new Country(736, "Sudan"),
			   new Country(740, "Suriname"),
			   new Country(744, "Svalbard and Jan Mayen Islands"),
			   new Country(748, "Swaziland"),
			   new Country(752, "Sweden"),
			   new Country(756, "Switzerland"),
			   new Country(760, "Syrian Arab Republic"),
			   new Country(158, "Taiwan"),
			   new Country(762, "Tajikistan"),
			   new Country(834, "Tanzania"),
			   new Country(764, "Thailand"),
			   new Country(626, "Timor-Leste"),
			   new Country(768, "Togo"),
			   new Country(772, "Tokelau"),
			   new Country(776, "Tonga"),
			   new Country(780, "Trinidad and Tobago"),
			   new Country(788, "Tunisia"),
			   new Country(792, "Turkey"),
			   new Country(795, "Turkmenistan"),
			   new Country(796, "Turks and Caicos Islands"),
			   new Country(798, "Tuvalu"),
			   new Country(800, "Uganda"),
			   new Country(804, "Ukraine"),
			   new Country(784, "United Arab Emirates"),
			   new Country(850, "US Virgin Islands"),
			   new Country(858, "Uruguay"),
			   new Country(860, "Uzbekistan"),
			   new Country(548, "Vanuatu"),
			   new Country(862, "Venezuela"),
			   new Country(704, "Viet Nam"),
			   new Country(876, "Wallis and Futuna Islands"),
			   new Country(732, "Western Sahara"),
			   new Country(887, "Yemen"),
			   new Country(894, "Zambia"),
			   new Country(716, "Zimbabwe")});
		}

		private void url1_TextChanged(object sender, EventArgs e)
		{
			// The description is editable only while its URL is non-empty, and emptying the URL
			// also erases the description, so a cleared link takes its description with it.
			urlDesc1.Enabled = url1.Text != "";
			if(!urlDesc1.Enabled)
				urlDesc1.Text = "";
		}

		private void url2_TextChanged(object sender, EventArgs e)
		{
			// Same rule for the second link and its description.
			urlDesc2.Enabled = url2.Text != "";
			if(!urlDesc2.Enabled)
				urlDesc2.Text = "";
		}

		private void url3_TextChanged(object sender, EventArgs e)
		{
			// Same rule for the third link and its description.
			urlDesc3.Enabled = url3.Text != "";
			if(!urlDesc3.Enabled)
				urlDesc3.Text = "";
		}
	}
}
