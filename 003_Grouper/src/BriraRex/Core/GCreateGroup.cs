/*
 * Collects a new group's name, description, picture and directory-listing details, then creates
 * the group on the server when the dialog is closed with OK. The constructor fills and sorts the
 * category combo and hooks its selection so that choosing a category refills the subcategory
 * combo. The listed and unlisted radio buttons enable or disable the details box and resize the
 * window. On an OK close, CreateGroup validates the input and stores the server's result in
 * _group. Only after it succeeds are the picture and listing details saved against that group and
 * the created event raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BriraRex;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;
using Grouper.Sharing;

namespace BriraRex.Core
{	
	/// <summary>
	///     Dialog for creating a new group with its description, picture and listing details.
	/// </summary>
	public class GCreateGroup : GButtonDialog
	{
		private GrouperBox grouperBox1;
		private    TextRegion textRegion1;
		private TextRegion textRegion2;
		private TextRegion textRegion3;
		private BitmapPanel bitmapPanel2;
		private BitmapPanel bitmapPanel3;
		private BitmapPanel bitmapPanel5;
		private GTextBox groupName;
		private GTextBox groupDescription;
		private GRadioButton listedButton;
		private GRadioButton unlistedButton;
		private BitmapButton groupImageChangeButton;
		private GroupImageSelector groupImageSelector;
		private BitmapButton helpButton;
		private ValidatorGroupImage validatorGroupImage1;
		private ValidatorGroupName validatorGroupName1;
		private ValidatorRequiredText validatorRequiredText1;
		private BitmapPanel profilePanel;
		private GrouperBox grouperBox2;
		private GCombo categoryList;
		private GTextBox groupQuestion;
		private TextRegion textRegion4;
		private TextRegion textRegion5;
		private GCombo subCategoryList;
		private GCheckBox allowInviteCheck;
		private GCheckBox groupFeatureCheck;

		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Stays null until CreateGroup fills it through the out parameter. The Group property,
		/// PersistImage and PersistListed all read it, so they are only meaningful after a
		/// successful create.
		/// </summary>
		private Group _group = null;
		
		public GCreateGroup()
		{
			App.FixFPU();
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.EnableOK("&Create");

			foreach(GroupCategory c in GroupCategories.Singleton.MainCats)
			{
				GItem item=new GItem(c.Name,c);
				categoryList.Items.Add(item);
			}
			// Sorts ascending by the first column, so the order shown does not depend on the order
			// of MainCats.
			categoryList.List.SortColumn=0;
			categoryList.List.SortDirection=GList.SortDirections.Up;
			categoryList.List.Sort();
			// Stays hidden until a chosen category turns out to have subcategories.
			subCategoryList.Visible=false;
			categoryList.OnSelectionChanged+=new Grouper.CustomControls.GCombo.OnSelectionChangedDelegate(categoryList_OnSelectionChanged);

			// InitializeComponent checks unlistedButton before it attaches CheckedChanged, so no
			// event fires for that initial state. This manual call applies it instead, disabling
			// the details box and setting the short window height.
			OnListedChanged(null,System.EventArgs.Empty);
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

		/// <summary>
		/// Each input's Tag holds its validator, and each validator's Validatee points back at the
		/// input.
		/// </summary>
		private void InitializeComponent() 
		{
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.allowInviteCheck = new Grouper.CustomControls.GCheckBox();
			this.unlistedButton = new Grouper.CustomControls.GRadioButton();
			this.listedButton = new Grouper.CustomControls.GRadioButton();
			this.groupName = new Grouper.CustomControls.GTextBox();
			this.validatorGroupName1 = new Grouper.CustomControls.ValidatorGroupName();
			this.groupDescription = new Grouper.CustomControls.GTextBox();
			this.validatorRequiredText1 = new Grouper.CustomControls.ValidatorRequiredText();
			this.bitmapPanel3 = new Grouper.CustomControls.BitmapPanel();
			this.bitmapPanel5 = new Grouper.CustomControls.BitmapPanel();
			this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.textRegion2 = new Grouper.CustomControls.TextRegion();
			this.textRegion3 = new Grouper.CustomControls.TextRegion();
			this.groupImageChangeButton = new Grouper.CustomControls.BitmapButton();
			this.profilePanel = new Grouper.CustomControls.BitmapPanel();
			this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
			this.validatorGroupImage1 = new Grouper.CustomControls.ValidatorGroupImage();
			this.helpButton = new Grouper.CustomControls.BitmapButton();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.groupFeatureCheck = new Grouper.CustomControls.GCheckBox();
			this.categoryList = new Grouper.CustomControls.GCombo();
			this.groupQuestion = new Grouper.CustomControls.GTextBox();
			this.textRegion4 = new Grouper.CustomControls.TextRegion();
			this.textRegion5 = new Grouper.CustomControls.TextRegion();
			this.subCategoryList = new Grouper.CustomControls.GCombo();
			this.grouperBox1.SuspendLayout();
			this.profilePanel.SuspendLayout();
			this.grouperBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.allowInviteCheck);
			this.grouperBox1.Controls.Add(this.unlistedButton);
			this.grouperBox1.Controls.Add(this.listedButton);
			this.grouperBox1.Controls.Add(this.groupName);
			this.grouperBox1.Controls.Add(this.groupDescription);
			this.grouperBox1.Controls.Add(this.bitmapPanel3);
			this.grouperBox1.Controls.Add(this.bitmapPanel5);
			this.grouperBox1.Controls.Add(this.bitmapPanel2);
			this.grouperBox1.Controls.Add(this.textRegion1);
			this.grouperBox1.Controls.Add(this.textRegion2);
			this.grouperBox1.Controls.Add(this.textRegion3);
			this.grouperBox1.Controls.Add(this.groupImageChangeButton);
			this.grouperBox1.Controls.Add(this.profilePanel);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(392, 310);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Create a New Group";
			// 
			// allowInviteCheck
			// 
			this.allowInviteCheck.Checked = false;
			this.allowInviteCheck.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.allowInviteCheck.Location = new System.Drawing.Point(43, 123);
			this.allowInviteCheck.Name = "allowInviteCheck";
			this.allowInviteCheck.Size = new System.Drawing.Size(318, 23);
			this.allowInviteCheck.TabIndex = 12;
			this.allowInviteCheck.Text = "Allow group members to invite people.";
			this.allowInviteCheck.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.allowInviteCheck.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
			// 
			// unlistedButton
			// 
			this.unlistedButton.BackColor = System.Drawing.Color.White;
			this.unlistedButton.Checked = true;
			this.unlistedButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.unlistedButton.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.unlistedButton.Location = new System.Drawing.Point(157, 271);
			this.unlistedButton.Name = "unlistedButton";
			this.unlistedButton.Size = new System.Drawing.Size(137, 24);
			this.unlistedButton.TabIndex = 5;
			this.unlistedButton.TabStop = true;
			this.unlistedButton.Text = "Unlisted Group";
			this.unlistedButton.CheckedChanged += new System.EventHandler(this.OnListedChanged);
			// 
			// listedButton
			// 
			this.listedButton.BackColor = System.Drawing.Color.White;
			this.listedButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listedButton.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.listedButton.Location = new System.Drawing.Point(44, 271);
			this.listedButton.Name = "listedButton";
			this.listedButton.Size = new System.Drawing.Size(100, 24);
			this.listedButton.TabIndex = 4;
			this.listedButton.TabStop = true;
			this.listedButton.Text = "Listed Group";
			this.listedButton.CheckedChanged += new System.EventHandler(this.OnListedChanged);
			// 
			// groupName
			// 
			this.groupName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupName.AutoCompleteText = "";
			this.groupName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupName.DefaultText = "Name your group";
			this.groupName.DefaultTextColor = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
			this.groupName.DefaultTextFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupName.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupName.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.groupName.HideSelection = false;
			this.groupName.Location = new System.Drawing.Point(42, 54);
			this.groupName.MaxLength = 100;
			this.groupName.Name = "groupName";
			this.groupName.Size = new System.Drawing.Size(327, 21);
			this.groupName.TabIndex = 0;
			this.groupName.Tag = this.validatorGroupName1;
			this.groupName.Text = "Name your group";
			this.groupName.TextColor = System.Drawing.Color.Empty;
			// 
			// validatorGroupName1
			// 
			this.validatorGroupName1.AcceptBlank = false;
			this.validatorGroupName1.Enabled = true;
			this.validatorGroupName1.Validatee = this.groupName;	
			// 
			// groupDescription
			// 
			this.groupDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupDescription.AutoCompleteText = "";
			this.groupDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupDescription.DefaultText = "Describe your group";
			this.groupDescription.DefaultTextColor = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
			this.groupDescription.DefaultTextFont = new System.Drawing.Font("Arial", 9F);
			this.groupDescription.Font = new System.Drawing.Font("Arial", 9F);
			this.groupDescription.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.groupDescription.Location = new System.Drawing.Point(42, 80);
			this.groupDescription.MaxLength = 300;
			this.groupDescription.Multiline = true;
			this.groupDescription.Name = "groupDescription";
			this.groupDescription.Size = new System.Drawing.Size(327, 39);
			this.groupDescription.TabIndex = 1;
			this.groupDescription.Tag = this.validatorRequiredText1;
			this.groupDescription.Text = "Describe your group";
			this.groupDescription.TextColor = System.Drawing.Color.Empty;
			this.groupDescription.TextFont = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));	
			// 
			// validatorRequiredText1
			// 
			this.validatorRequiredText1.AcceptBlank = false;
			this.validatorRequiredText1.Enabled = true;
			this.validatorRequiredText1.Validatee = this.groupDescription;
			this.validatorRequiredText1.ValidationErrorMessage = "Please enter text";
			this.validatorRequiredText1.ValidationErrorTitle = "Text Required";
			// 
			// bitmapPanel3
			// 
			this.bitmapPanel3.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel3.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel3.Location = new System.Drawing.Point(11, 149);
			this.bitmapPanel3.Name = "bitmapPanel3";
			this.bitmapPanel3.PictureID = "DialogNumSM2.png";
			this.bitmapPanel3.RedrawOnFocusChange = false;
			this.bitmapPanel3.Size = new System.Drawing.Size(26, 26);
			this.bitmapPanel3.TabIndex = 7;
			this.bitmapPanel3.TabStop = false;
			this.bitmapPanel3.Text = "";
			// 
			// bitmapPanel5
			// 
			this.bitmapPanel5.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel5.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel5.Location = new System.Drawing.Point(11, 245);
			this.bitmapPanel5.Name = "bitmapPanel5";
			this.bitmapPanel5.PictureID = "DialogNumSM3.png";
			this.bitmapPanel5.RedrawOnFocusChange = false;
			this.bitmapPanel5.Size = new System.Drawing.Size(26, 26);
			this.bitmapPanel5.TabIndex = 6;
			this.bitmapPanel5.TabStop = false;
			this.bitmapPanel5.Text = "";
			// 
			// bitmapPanel2
			// 
			this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.bitmapPanel2.Location = new System.Drawing.Point(11, 28);
			this.bitmapPanel2.Name = "bitmapPanel2";
			this.bitmapPanel2.PictureID = "DialogNumSM1.png";
			this.bitmapPanel2.RedrawOnFocusChange = false;
			this.bitmapPanel2.Size = new System.Drawing.Size(26, 26);
			this.bitmapPanel2.TabIndex = 8;
			this.bitmapPanel2.TabStop = false;
			this.bitmapPanel2.Text = "";
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 9F);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(41, 32);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(224, 15);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 9;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "Give your group a name and description:";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			// 
			// textRegion2
			// 
			this.textRegion2.BackColor = System.Drawing.Color.Transparent;
			this.textRegion2.Enabled = false;
			this.textRegion2.Font = new System.Drawing.Font("Arial", 9F);
			this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion2.HoverFont = null;
			this.textRegion2.ImageBorder = 2;
			this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion2.Location = new System.Drawing.Point(41, 154);
			this.textRegion2.Name = "textRegion2";
			this.textRegion2.RollOver = false;
			this.textRegion2.Size = new System.Drawing.Size(224, 15);
			this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion2.TabIndex = 10;
			this.textRegion2.TabStop = false;
			this.textRegion2.Text = "Choose an Image for your Group:";
			this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion2.TextColorHover = System.Drawing.Color.White;
			// 
			// textRegion3
			// 
			this.textRegion3.BackColor = System.Drawing.Color.Transparent;
			this.textRegion3.Enabled = false;
			this.textRegion3.Font = new System.Drawing.Font("Arial", 9F);
			this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion3.HoverFont = null;
			this.textRegion3.ImageBorder = 2;
			this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion3.Location = new System.Drawing.Point(41, 251);
			this.textRegion3.Name = "textRegion3";
			this.textRegion3.RollOver = false;
			this.textRegion3.Size = new System.Drawing.Size(298, 15);
			this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion3.TabIndex = 11;
			this.textRegion3.TabStop = false;
			this.textRegion3.Text = "Do you want to list this group in the Grouper Directory?";
			this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion3.TextColorHover = System.Drawing.Color.White;
			// 
			// groupImageChangeButton
			// 
			this.groupImageChangeButton.BackColor = System.Drawing.Color.Transparent;
			this.groupImageChangeButton.CapInset = 2;
			this.groupImageChangeButton.ForceDown = false;
			this.groupImageChangeButton.Location = new System.Drawing.Point(104, 225);
			this.groupImageChangeButton.Name = "groupImageChangeButton";
			this.groupImageChangeButton.PictureID = "UbtnProfileArrow.png";
			this.groupImageChangeButton.Size = new System.Drawing.Size(16, 16);
			this.groupImageChangeButton.TabIndex = 3;
			this.groupImageChangeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.groupImageChangeButton.Click += new System.EventHandler(this.OnRunImageSelectorClicked);
			// 
			// profilePanel
			// 
			this.profilePanel.BackColor = System.Drawing.Color.Transparent;
			this.profilePanel.Controls.Add(this.groupImageSelector);
			this.profilePanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.profilePanel.ForwardFocus = true;
			this.profilePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.profilePanel.Location = new System.Drawing.Point(40, 179);
			this.profilePanel.Name = "profilePanel";
			this.profilePanel.PictureID = "UserProfileWindow.png";
			this.profilePanel.RedrawOnFocusChange = false;
			this.profilePanel.Size = new System.Drawing.Size(62, 62);
			this.profilePanel.TabIndex = 2;
			this.profilePanel.Text = "";
			// 
			// groupImageSelector
			// 
			this.groupImageSelector.AllowBrowse = true;
			this.groupImageSelector.AllowSelection = true;
			this.groupImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
			this.groupImageSelector.Location = new System.Drawing.Point(6, 6);
			this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
			this.groupImageSelector.Name = "groupImageSelector";
			this.groupImageSelector.SelectedIndex = -1;
			this.groupImageSelector.Size = new System.Drawing.Size(50, 50);
			this.groupImageSelector.TabIndex = 0;
			this.groupImageSelector.Tag = this.validatorGroupImage1;
			this.groupImageSelector.Text = "";			
			// 
			// validatorGroupImage1
			// 
			this.validatorGroupImage1.AcceptBlank = false;
			this.validatorGroupImage1.Enabled = true;
			this.validatorGroupImage1.Validatee = this.groupImageSelector;
			// 
			// helpButton
			// 
			this.helpButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.helpButton.BackColor = System.Drawing.Color.Transparent;
			this.helpButton.CapInset = 2;
			this.helpButton.ForceDown = false;
			this.helpButton.Location = new System.Drawing.Point(397, 5);
			this.helpButton.Name = "helpButton";
			this.helpButton.PictureID = "ButtonsQuestion.png";
			this.helpButton.Size = new System.Drawing.Size(15, 15);
			this.helpButton.TabIndex = 3;
			this.helpButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// grouperBox2
			// 
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.groupFeatureCheck);
			this.grouperBox2.Controls.Add(this.categoryList);
			this.grouperBox2.Controls.Add(this.groupQuestion);
			this.grouperBox2.Controls.Add(this.textRegion4);
			this.grouperBox2.Controls.Add(this.textRegion5);
			this.grouperBox2.Controls.Add(this.subCategoryList);
			this.grouperBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox2.Location = new System.Drawing.Point(12, 322);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(392, 207);
			this.grouperBox2.TabIndex = 1005;
			this.grouperBox2.Text = "Listed Group Details";
			// 
			// groupFeatureCheck
			// 
			this.groupFeatureCheck.Checked = false;
			this.groupFeatureCheck.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupFeatureCheck.Location = new System.Drawing.Point(13, 107);
			this.groupFeatureCheck.Name = "groupFeatureCheck";
			this.groupFeatureCheck.Size = new System.Drawing.Size(248, 23);
			this.groupFeatureCheck.TabIndex = 5;
			this.groupFeatureCheck.Text = "Feature my Group";
			this.groupFeatureCheck.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.groupFeatureCheck.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
			// 
			// categoryList
			// 
			this.categoryList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.categoryList.BackColor = System.Drawing.Color.White;
			this.categoryList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.categoryList.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.categoryList.Location = new System.Drawing.Point(11, 49);
			this.categoryList.Mode = Grouper.CustomControls.GCombo.Modes.DropDownList;
			this.categoryList.Name = "categoryList";
			this.categoryList.ReadOnly = true;
			this.categoryList.SelectedIndex = -1;
			this.categoryList.Size = new System.Drawing.Size(368, 23);
			this.categoryList.TabIndex = 0;
			this.categoryList.Text = "";
			// 
			// groupQuestion
			// 
			this.groupQuestion.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupQuestion.AutoCompleteText = "";
			this.groupQuestion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupQuestion.DefaultText = "Type your question here";
			this.groupQuestion.DefaultTextColor = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
			this.groupQuestion.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupQuestion.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
			this.groupQuestion.Location = new System.Drawing.Point(11, 152);
			this.groupQuestion.Multiline = true;
			this.groupQuestion.Name = "groupQuestion";
			this.groupQuestion.Size = new System.Drawing.Size(368, 40);
			this.groupQuestion.TabIndex = 2;
			this.groupQuestion.Tag = this.validatorRequiredText1;
			this.groupQuestion.Text = "Type your question here";
			this.groupQuestion.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			// 
			// textRegion4
			// 
			this.textRegion4.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.textRegion4.BackColor = System.Drawing.Color.Transparent;
			this.textRegion4.Font = new System.Drawing.Font("Arial", 9F);
			this.textRegion4.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion4.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion4.HoverFont = null;
			this.textRegion4.ImageBorder = 2;
			this.textRegion4.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion4.Location = new System.Drawing.Point(12, 25);
			this.textRegion4.Name = "textRegion4";
			this.textRegion4.RollOver = false;
			this.textRegion4.Size = new System.Drawing.Size(363, 18);
			this.textRegion4.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion4.TabIndex = 4;
			this.textRegion4.TabStop = false;
			this.textRegion4.Text = "Select a Category that best fits your group:";
			this.textRegion4.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion4.TextColorHover = System.Drawing.Color.White;
			this.textRegion4.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// textRegion5
			// 
			this.textRegion5.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.textRegion5.BackColor = System.Drawing.Color.Transparent;
			this.textRegion5.Font = new System.Drawing.Font("Arial", 9F);
			this.textRegion5.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.textRegion5.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion5.HoverFont = null;
			this.textRegion5.ImageBorder = 2;
			this.textRegion5.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion5.Location = new System.Drawing.Point(13, 136);
			this.textRegion5.Name = "textRegion5";
			this.textRegion5.RollOver = false;
			this.textRegion5.Size = new System.Drawing.Size(364, 19);
			this.textRegion5.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion5.TabIndex = 3;
			this.textRegion5.TabStop = false;
			this.textRegion5.Text = "Ask a question for potential group members to answer:";
			this.textRegion5.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion5.TextColorHover = System.Drawing.Color.White;
			this.textRegion5.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// subCategoryList
			// 
			this.subCategoryList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.subCategoryList.BackColor = System.Drawing.Color.White;
			this.subCategoryList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.subCategoryList.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.subCategoryList.Location = new System.Drawing.Point(11, 77);
			this.subCategoryList.Mode = Grouper.CustomControls.GCombo.Modes.DropDownList;
			this.subCategoryList.Name = "subCategoryList";
			this.subCategoryList.ReadOnly = true;
			this.subCategoryList.SelectedIndex = -1;
			this.subCategoryList.Size = new System.Drawing.Size(368, 23);
			this.subCategoryList.TabIndex = 1;
			this.subCategoryList.Text = "";
			// 
			// GCreateGroup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(416, 577);
			this.Controls.Add(this.grouperBox2);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.grouperBox1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.MaximumSize = new System.Drawing.Size(428, 609);
			this.Name = "GCreateGroup";
			this.Resizable = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create a New Group";
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.Controls.SetChildIndex(this.helpButton, 0);
			this.Controls.SetChildIndex(this.grouperBox2, 0);
			this.grouperBox1.ResumeLayout(false);
			this.profilePanel.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}






		/// <summary>
		/// Raises the Load event in the form.
		/// </summary>
		/// <param name="e">Necessary form data for the form to work.</param>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad (e);
			// Puts the caret in the name box first, since that is step one of the form.
			this.groupName.Select();			
			groupImageSelector.AddBrowseAndDefaultImages();
			// Preselects a fixed entry, which must exist among the images added on the line above.
			groupImageSelector.SelectedIndex = 10;			
		}

		/// <summary>
		/// Raises the Closing event in the form.
		/// </summary>
		/// <param name="e">Necessary data for the form to work.</param>
		protected override void OnClosing (CancelEventArgs e)
		{

			// If the user did not fill in group name...
			if (groupName.Text == groupName.DefaultText) 
			{
				// Nullify the text so that it does not pass validation when the text box
				// still has its default text of "Name Your Group."
				groupName.Text = " ";
			}

			// If the user did not fill in group description...
			if (groupDescription.Text == groupDescription.DefaultText) 
			{
				// Nullify the text so that it does not pass validation when the text box
				// still has its default text of "Describe your group."
				groupDescription.Text = " ";
			}
			

			
			// The base handler may already have cancelled the close; in that case nothing is
			// created.
			base.OnClosing (e);
			if (e.Cancel)
			{
				return;
			}
			
			// Only an OK close reaches the server. If creation fails, setting e.Cancel keeps the
			// dialog open so the user can change the name or other input and try again.
			if (this.DialogResult == DialogResult.OK)
			{
				e.Cancel = !CreateGroup();
				if (!e.Cancel)
				{
					// The picture and listing details are saved only once _group exists, because
					// both are written against it.
					PersistImage();
					PersistListed();
					App.AppInstance.FireGroupCreatedEvent(_group);
					App.StatusText("You have successfully created your group, "+groupName.Text+".", PopupFlags.Warning);
				}
			}
		}

		/// <summary>
		/// Opens the group listing help page on the site.
		/// </summary>
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			BriraRex.Core.App.AppInstance.Commands.BrowseSiteCommand(@"support/groupListing.aspx");
		}

		/// <summary>
		/// Gets the underlying group that was created.
		/// </summary>
		public Group Group
		{
			get
			{
				return _group;
			}
		}

		/// <summary>
		/// Gets whether the group is listed.
		/// </summary>
		private bool Listed
		{
			get
			{
				return this.listedButton.Checked;
			}
		}

		private bool Featured
		{
			get
			{
				return this.groupFeatureCheck.Checked;
			}
		}

		private bool AllMembersLead
		{
			get
			{
				return allowInviteCheck.Checked;
			}
		}

		/// <summary>
		/// Creates the group.
		/// </summary>
		/// <returns>True if successfull, false otherwise.</returns>
		private bool CreateGroup()
		{
			// A non-null result means some validator failed, and creation stops before any server
			// call.
			if (Validator.AllValid(this,true) != null)
			{
				return false;
			}

			PopupRequest pWorking=null;
			UsersService.CreateGroupResCode c_ret;
			try
			{
				pWorking=new PopupRequest("Creating New Group.\n\nPlease Wait.",true);
				pWorking.Priority=1073741823;
				PopupFormManager.Singleton.QueuePopup(pWorking, PopupFlags.None);

				c_ret=App.AppInstance.ConnManager.CreateGroup(App.AppInstance.CurrentUser, App.AppInstance.CurrUserPwordHash, this.groupName.Text, this.groupDescription.Text, false, out _group);
			}
			finally
			{
				// Runs in finally so the wait popup is removed even when the server call throws.
				PopupFormManager.Singleton.CancelPopup(pWorking);
			}

			switch (c_ret)
			{

				case UsersService.CreateGroupResCode.Success:


					// A success code without a group object is still treated as a failure, so the
					// dialog stays open.
					if (_group == null)
					{
						GNotifyDialog.ShowNotification("Error Creating Group","There was an error creating the group.\n\nPlease restart Grouper and try again.",DialogResult.OK,System.Drawing.SystemIcons.Error);
						return false;
					}
					return true;

				case UsersService.CreateGroupResCode.NameInUse:
					GNotifyDialog.ShowNotification("Group Name In Use","You have previously created a group with the name "+this.groupName.Text+".\r\nEach of your groups must have a unique name.\r\nPlease type in a different name.",DialogResult.OK,System.Drawing.SystemIcons.Information);
					return false;

				case UsersService.CreateGroupResCode.ExceedsGroupLimit:
					GNotifyDialog.ShowNotification("Can Not Create Group","You have reached the maximum number of groups.\r\nConsider deleting inactive groups first.",DialogResult.OK,System.Drawing.SystemIcons.Information);
					return false;

				// Any other result code also fails, with no message, and the dialog stays open.
				default:
					return false;
			}
		}

		/// <summary>
		/// Persists the selected image to the group.
		/// </summary>
		private void PersistImage()
		{
			// A failed picture save only warns the user; the group itself remains created.
			if (!groupImageSelector.PersistImage(_group))
			{
				GNotifyDialog.ShowNotification("Group Picture Error","Error saving group picture. Default picture will be used.",DialogResult.OK,System.Drawing.SystemIcons.Warning);
			}
		}

		/// <summary>
		/// Persists whether the group is listed.
		/// </summary>
		private void PersistListed()
		{
			if (this.Group != null)
			{
				UsersService.GroupInfo info = this.Group.GetGroupInfo();
				info.Listed = this.Listed;
				info.Featured = this.Featured;
				info.AllMembersLead = this.AllMembersLead;
				info.RequestQuestion = this.groupQuestion.Text;
				try
				{
					// When no category is selected, the cast yields null and reading Id throws.
					// The catch turns that into 0, so for example an unlisted group with no
					// category is saved with Category 0.
					info.Category = (this.categoryList.SelectedTag as GroupCategory).Id;
				}
				catch
				{
					info.Category = 0;
				}
				try
				{
					// Works the same way for the subcategory, which is also how a hidden, empty
					// subcategory combo ends up as 0.
					info.SubCategory = (this.subCategoryList.SelectedTag as GroupCategory).Id;
				}
				catch
				{
					info.SubCategory = 0;
				}
				// All listing fields are sent together in one profile update.
				App.AppInstance.Commands.UpdateGroupProfile(this.Group, info);
			}
		}

		/// <summary>
		/// Does update subcategory list.
		/// </summary>		
		private void categoryList_OnSelectionChanged(GItem item)
		{
			// A null selection leaves the existing subcategory list as it is.
			if (item == null)
			{
				return;
			}
			
			// The list is cleared first so that the previous category's subcategories are not
			// mixed with the new ones.
			this.subCategoryList.Items.Clear();
			GroupCategory cat = item.Tag as GroupCategory;
			foreach(GroupCategory c in GroupCategories.Singleton.GetSubCats(cat))			
			{
				GItem subitem=new GItem(c.Name,c);
				this.subCategoryList.Items.Add(subitem);				
			}
			this.subCategoryList.List.SortColumn=0;
			this.subCategoryList.List.SortDirection=GList.SortDirections.Up;
			this.subCategoryList.List.Sort();

			// Shown only when the chosen category has at least one subcategory.
			if (subCategoryList.Items.Count > 0)
			{
				this.subCategoryList.Visible=true;
			}
			else
			{
				this.subCategoryList.Visible=false;
			}
			
		}

		/// <summary>
		/// Raises group image selector.
		/// </summary>		
		private void OnRunImageSelectorClicked(object sender,System.EventArgs e)
		{
			// Opens the selector's menu at the centre of the selector.
			this.groupImageSelector.RunSelection(this.groupImageSelector.ClientRectangle.Width/2,this.groupImageSelector.ClientRectangle.Height/2);
		}

		/// <summary>
		/// Enables the listing details and resizes the dialog when the listed choice changes.
		/// </summary>		
		private void OnListedChanged(object sender, System.EventArgs e)
		{
			// Both radio buttons call this handler, so it runs for the button being unchecked as
			// well as the one being checked. It reads listedButton each time, so the final state
			// is correct either way.
			grouperBox2.Enabled = this.Listed;
			if (this.Listed)
			{
				// 428x609 equals the form's MaximumSize. At the 400 height, the Dock Fill details
				// box gets only the remaining space.
				Size = new Size(428,609);
			}
			else
			{
				Size = new Size(428,400);
			}
		}
	}
}
