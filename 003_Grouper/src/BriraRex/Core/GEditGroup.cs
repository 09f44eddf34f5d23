/*
 * Edits an existing group's profile in a dialog. The Group constructor reads the group's info into
 * the controls. The main categories are sorted, and the stored category is chosen, which lets the
 * selection handler fill the subcategory combo. OnLoad points the image selector at the group and
 * shows its public URL. On an OK close, OnClosing handles the hint text, runs the validators and
 * refuses a name already used by another group the user leads. It then saves the picture and the
 * profile. The Listed radio button enables or disables the whole listed-details box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper;
using Grouper.CustomControls;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace BriraRex.Core
{
	/// <summary>
	/// Only the Group constructor sets _group and _info, which OnLoad, OnClosing and the category
	/// handler read, so an editing dialog is opened through that constructor.
	/// </summary>
	public class GEditGroup : GButtonDialog
	{
        private GrouperBox grouperBox1;
        private TextRegion textRegion1;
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
        private System.Windows.Forms.TextBox tBoxUrl;
        private GCheckBox groupFeatureCheck;
        private System.Windows.Forms.Label label8;
        private TextRegion copyLink;
        private TextRegion newAccountLink;

        /// <summary>
        /// The group being edited; OnClosing compares it by reference with each led group so that
        /// it does not clash with its own name.
        /// </summary>
        private Group _group = null;
        /// <summary>
        /// Info read when the dialog opens; it is used only to preselect the category and
        /// subcategory, while PersistListed fetches a fresh GroupInfo to write.
        /// </summary>
        private GroupInfo _info;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region PUBLIC_API

        public GEditGroup()
        {
            App.FixFPU();
            InitializeComponent();
        }

        public GEditGroup(Group g):this()
        {
            _group = g;
            EnableOK("&Update");			
            _info = _group.GetGroupInfo();

            GItem gItem;
            foreach (GroupCategory c in GroupCategories.Singleton.MainCats) 
            {
                gItem = new GItem(c.Name,c);
                categoryList.Items.Add(gItem);
            }
                
            // Sorting on column 0 in ascending order lists the categories alphabetically by name,
            // since each GItem shows c.Name.
            categoryList.List.SortColumn = 0;
            categoryList.List.SortDirection = GList.SortDirections.Up;
            categoryList.List.Sort();
			
            // The subcategory list stays hidden until a category with at least one subcategory is
            // chosen.
            subCategoryList.Visible = false;
			
            // The handler is attached before the stored category is selected so that this
            // selection can fill and preselect the subcategory list; if no category Id matches,
            // nothing is selected and the list stays hidden.
            categoryList.OnSelectionChanged += new GCombo.OnSelectionChangedDelegate(categoryList_OnSelectionChanged);
            foreach (GItem i in categoryList.Items)
                if( (i.Tag as GroupCategory).Id == _info.Category )
                {
                    categoryList.SelectedIndex = i.Index;
                    break;
                }

            Listed = _info.Listed;
            AllMembersLead = _info.AllMembersLead;
            Featured = _info.Featured;
			
            groupName.Text = _info.Name;
            groupDescription.Text = _info.Description;
            groupQuestion.Text = _info.RequestQuestion;

            // Called directly because Listed may be set to the value the button already had, so
            // the details box's enabled state is synced here rather than left to CheckedChanged.
            OnListedChanged(null, EventArgs.Empty);
        }
        #endregion

        #region DISPOSAL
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
        #endregion

        #region WINFORM_COMPONENT_DESIGNER CODE
        /// <summary>
        /// Each validator is tied to its box through Validatee and the box's Tag; OnClosing relies
        /// on Validator.AllValid to check them.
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
            this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
            this.groupFeatureCheck = new Grouper.CustomControls.GCheckBox();
            this.categoryList = new Grouper.CustomControls.GCombo();
            this.groupQuestion = new Grouper.CustomControls.GTextBox();
            this.textRegion4 = new Grouper.CustomControls.TextRegion();
            this.textRegion5 = new Grouper.CustomControls.TextRegion();
            this.subCategoryList = new Grouper.CustomControls.GCombo();
            this.tBoxUrl = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.copyLink = new Grouper.CustomControls.TextRegion();
            this.newAccountLink = new Grouper.CustomControls.TextRegion();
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
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.grouperBox1.Location = new System.Drawing.Point(12, 1);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(392, 251);
            this.grouperBox1.TabIndex = 0;
            this.grouperBox1.Text = "Edit your Group";
            // 
            // allowInviteCheck
            // 
            this.allowInviteCheck.Checked = false;
            this.allowInviteCheck.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.allowInviteCheck.Location = new System.Drawing.Point(42, 115);
            this.allowInviteCheck.Name = "allowInviteCheck";
            this.allowInviteCheck.Size = new System.Drawing.Size(318, 16);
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
            this.unlistedButton.Location = new System.Drawing.Point(157, 224);
            this.unlistedButton.Name = "unlistedButton";
            this.unlistedButton.Size = new System.Drawing.Size(109, 16);
            this.unlistedButton.TabIndex = 5;
            this.unlistedButton.TabStop = true;
            this.unlistedButton.Text = "Unlisted Group";
            // 
            // listedButton
            // 
            this.listedButton.BackColor = System.Drawing.Color.White;
            this.listedButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.listedButton.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.listedButton.Location = new System.Drawing.Point(44, 224);
            this.listedButton.Name = "listedButton";
            this.listedButton.Size = new System.Drawing.Size(109, 16);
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
            this.groupName.Location = new System.Drawing.Point(42, 48);
            this.groupName.MaxLength = 100;
            this.groupName.Name = "groupName";
            this.groupName.Size = new System.Drawing.Size(327, 21);
            this.groupName.TabIndex = 0;
            this.groupName.Tag = this.validatorGroupName1;
            this.groupName.Text = "Name your group";
            this.groupName.TextColor = System.Drawing.Color.Empty;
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
            this.groupDescription.Location = new System.Drawing.Point(42, 74);
            this.groupDescription.MaxLength = 300;
            this.groupDescription.Multiline = true;
            this.groupDescription.Name = "groupDescription";
            this.groupDescription.Size = new System.Drawing.Size(327, 39);
            this.groupDescription.TabIndex = 1;
            this.groupDescription.Tag = this.validatorRequiredText1;
            this.groupDescription.Text = "Describe your group";
            this.groupDescription.TextColor = System.Drawing.Color.Empty;
            this.groupDescription.TextFont = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.validatorRequiredText1.AcceptBlank = false;
            this.validatorRequiredText1.Enabled = true;
            this.validatorRequiredText1.Validatee = this.groupDescription;
            this.validatorRequiredText1.ValidationErrorMessage = "Please enter text";
            this.validatorRequiredText1.ValidationErrorTitle = "Text Required";
            // 
            // bitmapPanel3
            // 
            this.bitmapPanel3.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel3.DisposeImage = true;
            this.bitmapPanel3.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel3.Location = new System.Drawing.Point(11, 136);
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
            this.bitmapPanel5.DisposeImage = true;
            this.bitmapPanel5.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel5.Location = new System.Drawing.Point(11, 200);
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
            this.bitmapPanel2.DisposeImage = true;
            this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel2.Location = new System.Drawing.Point(11, 22);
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
            this.textRegion1.Location = new System.Drawing.Point(41, 26);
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
            this.textRegion2.Location = new System.Drawing.Point(104, 138);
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
            this.textRegion3.Location = new System.Drawing.Point(41, 204);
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
            this.groupImageChangeButton.Location = new System.Drawing.Point(104, 185);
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
            this.profilePanel.DisposeImage = true;
            this.profilePanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.profilePanel.ForwardFocus = true;
            this.profilePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.profilePanel.Location = new System.Drawing.Point(40, 138);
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
            this.validatorGroupImage1.AcceptBlank = false;
            this.validatorGroupImage1.Enabled = true;
            this.validatorGroupImage1.Validatee = this.groupImageSelector;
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
            this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.grouperBox2.Location = new System.Drawing.Point(12, 255);
            this.grouperBox2.Name = "grouperBox2";
            this.grouperBox2.Size = new System.Drawing.Size(392, 160);
            this.grouperBox2.TabIndex = 1;
            this.grouperBox2.Text = "Listed Group Details";
            // 
            // groupFeatureCheck
            // 
            this.groupFeatureCheck.Checked = false;
            this.groupFeatureCheck.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.groupFeatureCheck.Location = new System.Drawing.Point(11, 93);
            this.groupFeatureCheck.Name = "groupFeatureCheck";
            this.groupFeatureCheck.Size = new System.Drawing.Size(248, 14);
            this.groupFeatureCheck.TabIndex = 5;
            this.groupFeatureCheck.Text = "Feature my Group";
            this.groupFeatureCheck.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.groupFeatureCheck.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
            // 
            // categoryList
            // 
            this.categoryList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.categoryList.BackColor = System.Drawing.Color.White;
            this.categoryList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.categoryList.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.categoryList.Location = new System.Drawing.Point(11, 37);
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
            this.groupQuestion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.groupQuestion.AutoCompleteText = "";
            this.groupQuestion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupQuestion.DefaultText = "Type your question here";
            this.groupQuestion.DefaultTextColor = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
            this.groupQuestion.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.groupQuestion.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
            this.groupQuestion.Location = new System.Drawing.Point(11, 128);
            this.groupQuestion.Multiline = true;
            this.groupQuestion.Name = "groupQuestion";
            this.groupQuestion.Size = new System.Drawing.Size(368, 21);
            this.groupQuestion.TabIndex = 2;
            this.groupQuestion.Tag = this.validatorRequiredText1;
            this.groupQuestion.Text = "Type your question here";
            this.groupQuestion.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            // 
            // textRegion4
            // 
            this.textRegion4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.textRegion4.BackColor = System.Drawing.Color.Transparent;
            this.textRegion4.Font = new System.Drawing.Font("Arial", 9F);
            this.textRegion4.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.textRegion4.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion4.HoverFont = null;
            this.textRegion4.ImageBorder = 2;
            this.textRegion4.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion4.Location = new System.Drawing.Point(12, 22);
            this.textRegion4.Name = "textRegion4";
            this.textRegion4.RollOver = false;
            this.textRegion4.Size = new System.Drawing.Size(363, 14);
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
            this.textRegion5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.textRegion5.BackColor = System.Drawing.Color.Transparent;
            this.textRegion5.Font = new System.Drawing.Font("Arial", 9F);
            this.textRegion5.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.textRegion5.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion5.HoverFont = null;
            this.textRegion5.ImageBorder = 2;
            this.textRegion5.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion5.Location = new System.Drawing.Point(13, 112);
            this.textRegion5.Name = "textRegion5";
            this.textRegion5.RollOver = false;
            this.textRegion5.Size = new System.Drawing.Size(364, 16);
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
            this.subCategoryList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.subCategoryList.BackColor = System.Drawing.Color.White;
            this.subCategoryList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.subCategoryList.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.subCategoryList.Location = new System.Drawing.Point(11, 65);
            this.subCategoryList.Mode = Grouper.CustomControls.GCombo.Modes.DropDownList;
            this.subCategoryList.Name = "subCategoryList";
            this.subCategoryList.ReadOnly = true;
            this.subCategoryList.SelectedIndex = -1;
            this.subCategoryList.Size = new System.Drawing.Size(368, 23);
            this.subCategoryList.TabIndex = 1;
            this.subCategoryList.Text = "";
            // 
            // tBoxUrl
            // 
            this.tBoxUrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tBoxUrl.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.tBoxUrl.ForeColor = System.Drawing.Color.Black;
            this.tBoxUrl.HideSelection = false;
            this.tBoxUrl.Location = new System.Drawing.Point(14, 448);
            this.tBoxUrl.Name = "tBoxUrl";
            this.tBoxUrl.ReadOnly = true;
            this.tBoxUrl.Size = new System.Drawing.Size(392, 21);
            this.tBoxUrl.TabIndex = 3;
            this.tBoxUrl.Text = "";
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.label8.Location = new System.Drawing.Point(12, 418);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(386, 30);
            this.label8.TabIndex = 2;
            this.label8.Text = "Posting this URL to your blog, website or email allows others to request an invite" +
                " to your group.";
            // 
            // copyLink
            // 
            this.copyLink.BackColor = System.Drawing.Color.Transparent;
            this.copyLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
            this.copyLink.HAlign = System.Drawing.StringAlignment.Near;
            this.copyLink.HoverFont = null;
            this.copyLink.ImageBorder = 2;
            this.copyLink.ImageSize = new System.Drawing.Size(0, 0);
            this.copyLink.Location = new System.Drawing.Point(13, 471);
            this.copyLink.Name = "copyLink";
            this.copyLink.Size = new System.Drawing.Size(152, 17);
            this.copyLink.StringTrimming = System.Drawing.StringTrimming.None;
            this.copyLink.TabIndex = 4;
            this.copyLink.Text = "Copy Link to Clipboard";
            this.copyLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.copyLink.VAlign = System.Drawing.StringAlignment.Near;
            this.copyLink.Click += new System.EventHandler(this.copyLinkClicked);
            // 
            // newAccountLink
            // 
            this.newAccountLink.BackColor = System.Drawing.Color.Transparent;
            this.newAccountLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
            this.newAccountLink.HAlign = System.Drawing.StringAlignment.Near;
            this.newAccountLink.HoverFont = null;
            this.newAccountLink.ImageBorder = 2;
            this.newAccountLink.ImageSize = new System.Drawing.Size(0, 0);
            this.newAccountLink.Location = new System.Drawing.Point(170, 471);
            this.newAccountLink.Name = "newAccountLink";
            this.newAccountLink.Size = new System.Drawing.Size(75, 17);
            this.newAccountLink.StringTrimming = System.Drawing.StringTrimming.None;
            this.newAccountLink.TabIndex = 5;
            this.newAccountLink.Text = "View HTML";
            this.newAccountLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.newAccountLink.VAlign = System.Drawing.StringAlignment.Near;
            this.newAccountLink.Click += new System.EventHandler(this.viewHtmlClicked);
            // 
            // GEditGroup
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(416, 534);
            this.Controls.Add(this.newAccountLink);
            this.Controls.Add(this.copyLink);
            this.Controls.Add(this.grouperBox2);
            this.Controls.Add(this.grouperBox1);
            this.Controls.Add(this.tBoxUrl);
            this.Controls.Add(this.label8);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.MaximumSize = new System.Drawing.Size(428, 720);
            this.Name = "GEditGroup";
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Group Profile";
            this.Controls.SetChildIndex(this.label8, 0);
            this.Controls.SetChildIndex(this.tBoxUrl, 0);
            this.Controls.SetChildIndex(this.grouperBox1, 0);
            this.Controls.SetChildIndex(this.grouperBox2, 0);
            this.Controls.SetChildIndex(this.copyLink, 0);
            this.Controls.SetChildIndex(this.newAccountLink, 0);
            this.grouperBox1.ResumeLayout(false);
            this.profilePanel.ResumeLayout(false);
            this.grouperBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The name box gets the focus, and the URL is built from the site URL followed by the
        /// group's PublicUrl, then selected so it can be copied at once.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);
            this.groupName.Select();
            groupImageSelector.ConfigureFor(_group);
            tBoxUrl.Text = App.AppInstance.PublicSiteURL + _group.PublicUrl;
            tBoxUrl.SelectAll();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The hint text is swapped for a single space before the base closing logic runs, so
            // the hint is never kept as the group's name or description; a refused Update empties the
            // box again (the hint shows unless it has the focus), so that nothing typed next follows
            // the space, and then shows the balloon (a change of its box's text closes it).
            bool fNameHint = groupName.Text == groupName.DefaultText;
            if( fNameHint )
                groupName.Text = " ";
            
            bool fDescriptionHint = groupDescription.Text == groupDescription.DefaultText;
            if( fDescriptionHint )
                groupDescription.Text = " ";
            
            base.OnClosing (e);
            // The base class may cancel the close, and an Update is refused when a validator (name,
            // description, picture) fails; nothing is checked or saved then. Cancel still closes.
            Validator invalid = null;
            if( e.Cancel || (this.DialogResult == DialogResult.OK && (invalid = Validator.AllValid(this, false)) != null) )
            {
                if( fNameHint )
                    groupName.Text = "";
                if( fDescriptionHint )
                    groupDescription.Text = "";
                if( invalid != null )
                    invalid.ShowBalloon();
                e.Cancel = true;
                return;
            }
            
            // Runs only after validation passed; the comparison is exact and case-sensitive, so
            // "Chess" and "chess" do not clash.
            foreach (Grouper.Network.Group g in App.AppInstance.CurrentUser.LedGroups)
            {
                if (this.DialogResult == DialogResult.OK && g != _group && groupName.Text == g.Name)
                {
                    Grouper.CustomControls.EWM.MessageBox("You have already created another group with this name. Please choose a different name.",
                        "Can not rename group", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Cancel = true;
                    return;
                }
            }
            
            // Picture first, then the profile; a picture failure only warns and does not stop the
            // profile update.
            if( this.DialogResult == DialogResult.OK && !e.Cancel)
            {
                PersistImage();
                PersistListed();
				
                App.StatusText("You have successfully updated your group, " + groupName.Text + ".", 
                    Grouper.Sharing.PopupFlags.HideAfterDelay);
            }
        }

        private void helpButton_Click(object sender, System.EventArgs e)
        {
            App.AppInstance.Commands.BrowseSiteCommand("support/groupListing.aspx");
        }

        public Group Group
        {
            get
            {
                return _group;
            }
        }
        
        /// <summary>
        /// Maps to the Listed radio button; unlistedButton starts checked, so false shows an
        /// unlisted group.
        /// </summary>
        bool Listed
        {
            get
            {
                return this.listedButton.Checked;
            }
            set
            {
                this.listedButton.Checked = value;
            }
        }

        bool Featured
        {
            get
            {
                return this.groupFeatureCheck.Checked;
            }
            set
            {
                this.groupFeatureCheck.Checked = value;
            }
        }

        /// <summary>
        /// Backed by the checkbox labelled as letting members invite people; PersistListed passes
        /// it to ChangeMembershipLeaders.
        /// </summary>
        bool AllMembersLead
        {
            get
            {
                return this.allowInviteCheck.Checked;
            }
            set
            {
                this.allowInviteCheck.Checked = value;
            }
        }

        /// <summary>
        /// PersistImage returning false shows a warning but lets the close go on.
        /// </summary>
        private void PersistImage()
        {
            if( !groupImageSelector.PersistImage(_group) )
                GNotifyDialog.ShowNotification("Group Picture Error", 
                    "Error saving group picture. Default picture will be used.", 
                    DialogResult.OK,
                    SystemIcons.Warning);
        }

        /// <summary>
        /// Every field is overwritten from the controls, including category and question even when
        /// the details box is disabled for an unlisted group.
        /// </summary>
        private void PersistListed()
        {
            if(Group != null)
            {
                GroupInfo i = Group.GetGroupInfo();
                i.Listed = Listed;
                i.Featured = Featured;
                i.AllMembersLead = AllMembersLead;
                i.RequestQuestion = groupQuestion.Text;
                i.Description = groupDescription.Text;
                i.Name = groupName.Text;
				
                // With nothing selected, SelectedTag is null, the `as` cast gives null and reading
                // Id throws; the catch stores 0 instead, e.g. a category with no subcategories
                // saves SubCategory 0.
                try
                {
                    i.Category = (categoryList.SelectedTag as GroupCategory).Id;
                }catch
                {
                    i.Category = 0;
                }

                try
                {
                    i.SubCategory = (subCategoryList.SelectedTag as GroupCategory).Id;
                }catch
                {
                    i.SubCategory = 0;
                }

                // Leadership is changed before the profile update, with the same flag in either
                // case.
                if(i.AllMembersLead)
                    App.AppInstance.Commands.ChangeMembershipLeaders(_group, true);
                else
                    App.AppInstance.Commands.ChangeMembershipLeaders(_group, false);
                
                App.AppInstance.Commands.UpdateGroupProfile(Group, i);
            }
        }

        /// <summary>
        /// Rebuilds the subcategory list for the chosen category, so items from the previous
        /// category never remain; a null item leaves the list untouched.
        /// </summary>
        private void categoryList_OnSelectionChanged(GItem item)
        {
            if(item == null)
                return;

            subCategoryList.Items.Clear();
            GroupCategory gc = item.Tag as GroupCategory;

            GItem gItem;
            foreach (GroupCategory c in GroupCategories.Singleton.GetSubCats(gc)) 
            {
                gItem = new GItem(c.Name,c);
                subCategoryList.Items.Add(gItem);
            }

            // Preselects by the SubCategory read at opening, even after the user switches
            // category; with no matching Id nothing is selected and PersistListed saves 0.
            foreach (GItem i in subCategoryList.Items)
                if( (i.Tag as GroupCategory).Id == _info.SubCategory )
                {
                    i.Selected = true;
                    break;
                }

            subCategoryList.List.SortColumn = 0;
            subCategoryList.List.SortDirection = GList.SortDirections.Up;
            subCategoryList.List.Sort();

            // Shown only when the category has subcategories, e.g. 0 items hides it.
            if(subCategoryList.Items.Count > 0)
                subCategoryList.Visible = true;
            else
                subCategoryList.Visible = false;
        }

        /// <summary>
        /// Opens the selector's menu at the centre of its own client area, e.g. a 50x50 selector
        /// gives (25, 25).
        /// </summary>
        private void OnRunImageSelectorClicked(object sender, System.EventArgs e)
        {
            groupImageSelector.RunSelection(
                groupImageSelector.ClientRectangle.Width/2,
                groupImageSelector.ClientRectangle.Height/2);
        }
        
        /// <summary>
        /// Enables or disables the whole Listed Group Details box, with its categories, question
        /// and feature checkbox.
        /// </summary>
        private void OnListedChanged(object sender, System.EventArgs e)
        {
            grouperBox2.Enabled = Listed;
        }

        private void viewHtmlClicked(object sender, System.EventArgs e)
        {
            // The using block disposes the HTML form once the modal dialog returns.
            using(GroupListingHtmlForm gu = new GroupListingHtmlForm(Group))
            {
                UIUtility.Singleton.ShowDialogSmart(gu);
            }
        }

        /// <summary>
        /// Copies through the text box's selection and then puts the text on the clipboard
        /// directly; any exception, such as the clipboard being held by another program, is ignored
        /// so a failed copy shows nothing.
        /// </summary>
        private void copyLinkClicked(object sender, System.EventArgs e)
        {
            try
            {
                tBoxUrl.SelectAll();
                tBoxUrl.Copy();
                Clipboard.SetDataObject(tBoxUrl.Text);
            }
            catch(Exception)
            {
            }
        }
	}
}
