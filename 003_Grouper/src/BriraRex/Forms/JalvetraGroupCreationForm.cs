/*
 * Implements a modal dialog that creates a new group and invites the co-branded user's contacts to
 * it. The constructor fills the member list and prefills the text boxes. OnLoad then adds the
 * selector images and selects every member. When the dialog closes with OK, OnClosing validates
 * the inputs and calls CreateGroup, which fills _group. It then saves the image, clears the
 * group's profile flags, fires the created event and sends invites in two steps, each step needing
 * the one before it to succeed. Validation or creation failures cancel the close, so the dialog
 * stays open for another try.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;
using Grouper.Sharing;
using BriraRex.Core;
using BriraRex.Controls.UI2;

namespace BriraRex.Forms
{
	/// <summary>
	/// All real work happens when the dialog is closing with a DialogResult of OK; any other way of
	/// closing does nothing.
	/// </summary>
	public class JalvetraGroupCreationForm : Grouper.CustomControls.GButtonDialog
	{
        private Grouper.CustomControls.GrouperBox grouperBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox subjectTextbox;
        private System.Windows.Forms.TextBox messageTextbox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel imagePlaceHolder;
        private System.Windows.Forms.ListBox membersList;
        private System.Windows.Forms.Label label4;
        private Grouper.CustomControls.GrouperBox groupMemberArea;
        private Grouper.CustomControls.ListControlEmbellisher memberListEmbellisher;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox showCheck;

        /// <summary>
        /// Loaded once in the constructor; the owner-draw callback picks one of them per row to
        /// show whether that contact is selected.
        /// </summary>
        protected Image checkedImage;
        protected Image uncheckedImage;
        private System.Windows.Forms.ContextMenu membersContextMenu;
        private System.Windows.Forms.MenuItem selectAllMenuItem;
        private System.Windows.Forms.MenuItem clearSelectionsMenuItem;
        private System.Windows.Forms.MenuItem menuItem1;
        private Grouper.CustomControls.ValidatorRequiredText validatorRequiredText1;
        private Grouper.CustomControls.ValidatorRequiredText validatorRequiredText2;
        private BriraRex.Controls.UI2.TextValidator textValidator1;
        private BriraRex.Controls.UI2.TextValidator textValidator2;
        private Grouper.CustomControls.GrouperBox grouperBox2;
        private Grouper.CustomControls.BitmapButton bitmapButton1;
        private System.Windows.Forms.TextBox groupDescription;
        private System.Windows.Forms.TextBox groupName;
        private System.Windows.Forms.Label label5;
        private Grouper.CustomControls.GroupImageSelector groupImageSelector;
        private Grouper.CustomControls.ValidatorGroupImage validatorGroupImage1;
        private Grouper.CustomControls.TextRegion textRegion1;
        private System.Windows.Forms.Label label6;
        private Grouper.CustomControls.BitmapButton selectAllButton;
        private Grouper.CustomControls.BitmapButton bitmapButton2;
        /// <summary>
        /// Stays null until CreateGroup gets it through the out parameter of the server call;
        /// PersistImage and the post-creation steps in OnClosing read it.
        /// </summary>
        private Group _group;

        /// <summary>
        /// Inverted from the checkbox, so an unchecked box (including one hidden because
        /// showQuestion was false) yields true.
        /// </summary>
        public bool ShowNextTime
        {
            get { return !showCheck.Checked; }
        }

        public Group Group
        {
            get { return _group; }
        }

		public JalvetraGroupCreationForm(bool showQuestion)
		{
			InitializeComponent();

            checkedImage = Resources.Manager.GetBitmap("JalvetraInviteDN.png");
            uncheckedImage = Resources.Manager.GetBitmap("JalvetraInviteUP.png");

            Icon = App.AppInstance.Icon;

            // Assumes the current co-branded user is a JalvetraUser; anything else makes the
            // cast null and throws here.
            foreach (IContact contact in (App.AppInstance.CurrentCoBrandedUser as JalvetraUser).Contacts)
            {
                membersList.Items.Add(contact);
            }

            // Set after the items are added, so the existing contacts are re-sorted by their
            // display strings.
            membersList.Sorted = true;
            groupName.Text = App.AppInstance.CurrentUser.Nickname + "'s Jalvetra Friends";
            groupDescription.Text = "Write a description that best fits what your group is all about.";
            subjectTextbox.Text = App.AppInstance.CurrentUser.Nickname + " wants to share video, photos, and music";
            messageTextbox.Text = "Join the group I setup so we can share our video, photos, music, and more.";
            // The "don't show again" box only appears when the caller asks for it; ShowNextTime
            // still reads its unchecked state otherwise.
            showCheck.Visible = showQuestion;
            EnableOK();
        }

		/// <summary>
		/// Releases the designer container, which owns the embellisher and the two text validators
		/// created with it.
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
			this.components = new System.ComponentModel.Container();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.messageTextbox = new System.Windows.Forms.TextBox();
			this.validatorRequiredText2 = new Grouper.CustomControls.ValidatorRequiredText();
			this.label3 = new System.Windows.Forms.Label();
			this.subjectTextbox = new System.Windows.Forms.TextBox();
			this.validatorRequiredText1 = new Grouper.CustomControls.ValidatorRequiredText();
			this.label2 = new System.Windows.Forms.Label();
			this.imagePlaceHolder = new System.Windows.Forms.Panel();
			this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
			this.validatorGroupImage1 = new Grouper.CustomControls.ValidatorGroupImage();
			this.groupMemberArea = new Grouper.CustomControls.GrouperBox();
			this.bitmapButton2 = new Grouper.CustomControls.BitmapButton();
			this.selectAllButton = new Grouper.CustomControls.BitmapButton();
			this.membersList = new System.Windows.Forms.ListBox();
			this.membersContextMenu = new System.Windows.Forms.ContextMenu();
			this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
			this.clearSelectionsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.label4 = new System.Windows.Forms.Label();
			this.memberListEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
			this.textValidator1 = new BriraRex.Controls.UI2.TextValidator(this.components);
			this.textValidator2 = new BriraRex.Controls.UI2.TextValidator(this.components);
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.bitmapButton1 = new Grouper.CustomControls.BitmapButton();
			this.groupDescription = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupName = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.showCheck = new System.Windows.Forms.CheckBox();
			this.grouperBox1.SuspendLayout();
			this.imagePlaceHolder.SuspendLayout();
			this.groupMemberArea.SuspendLayout();
			this.grouperBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.messageTextbox);
			this.grouperBox1.Controls.Add(this.label3);
			this.grouperBox1.Controls.Add(this.subjectTextbox);
			this.grouperBox1.Controls.Add(this.label2);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.grouperBox1.Location = new System.Drawing.Point(13, 193);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(296, 160);
			this.grouperBox1.TabIndex = 1;
			this.grouperBox1.Text = "Personal Message";
			// 
			// messageTextbox
			// 
			this.messageTextbox.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.messageTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.messageTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.messageTextbox.Location = new System.Drawing.Point(17, 88);
			this.messageTextbox.MaxLength = 500;
			this.messageTextbox.Multiline = true;
			this.messageTextbox.Name = "messageTextbox";
			this.messageTextbox.Size = new System.Drawing.Size(264, 59);
			this.messageTextbox.TabIndex = 1;
			this.messageTextbox.Tag = this.validatorRequiredText2;
			this.messageTextbox.Text = "";
			this.messageTextbox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DoKeyDown);
			// 
			// validatorRequiredText2
			// 
			this.validatorRequiredText2.AcceptBlank = false;
			this.validatorRequiredText2.Enabled = true;
			this.validatorRequiredText2.Validatee = this.messageTextbox;
			this.validatorRequiredText2.ValidationErrorMessage = "Please enter text";
			this.validatorRequiredText2.ValidationErrorTitle = "Text Required";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.label3.Location = new System.Drawing.Point(15, 69);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(58, 17);
			this.label3.TabIndex = 2;
			this.label3.Text = "&Message:";
			// 
			// subjectTextbox
			// 
			this.subjectTextbox.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.subjectTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.subjectTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.subjectTextbox.Location = new System.Drawing.Point(17, 40);
			this.subjectTextbox.MaxLength = 100;
			this.subjectTextbox.Name = "subjectTextbox";
			this.subjectTextbox.Size = new System.Drawing.Size(264, 21);
			this.subjectTextbox.TabIndex = 0;
			this.subjectTextbox.Tag = this.validatorRequiredText1;
			this.subjectTextbox.Text = "";
			this.subjectTextbox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DoKeyDown);
			// 
			// validatorRequiredText1
			// 
			this.validatorRequiredText1.AcceptBlank = false;
			this.validatorRequiredText1.Enabled = true;
			this.validatorRequiredText1.Validatee = this.subjectTextbox;
			this.validatorRequiredText1.ValidationErrorMessage = "Please enter text";
			this.validatorRequiredText1.ValidationErrorTitle = "Text Required";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.label2.Location = new System.Drawing.Point(15, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(49, 17);
			this.label2.TabIndex = 3;
			this.label2.Text = "&Subject:";
			// 
			// imagePlaceHolder
			// 
			this.imagePlaceHolder.BackColor = System.Drawing.Color.White;
			this.imagePlaceHolder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.imagePlaceHolder.Controls.Add(this.groupImageSelector);
			this.imagePlaceHolder.Location = new System.Drawing.Point(14, 21);
			this.imagePlaceHolder.Name = "imagePlaceHolder";
			this.imagePlaceHolder.Size = new System.Drawing.Size(102, 102);
			this.imagePlaceHolder.TabIndex = 3;
			// 
			// groupImageSelector
			// 
			this.groupImageSelector.AllowBrowse = true;
			this.groupImageSelector.AllowSelection = true;
			this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
			this.groupImageSelector.Location = new System.Drawing.Point(7, 7);
			this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
			this.groupImageSelector.Name = "groupImageSelector";
			this.groupImageSelector.SelectedIndex = -1;
			this.groupImageSelector.Size = new System.Drawing.Size(85, 86);
			this.groupImageSelector.TabIndex = 0;
			this.groupImageSelector.Tag = this.validatorGroupImage1;
			this.groupImageSelector.Text = "groupImageSelector";
			// 
			// validatorGroupImage1
			// 
			this.validatorGroupImage1.AcceptBlank = false;
			this.validatorGroupImage1.Enabled = true;
			this.validatorGroupImage1.Validatee = this.groupImageSelector;
			// 
			// groupMemberArea
			// 
			this.groupMemberArea.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.groupMemberArea.BackColor = System.Drawing.Color.Transparent;
			this.groupMemberArea.Controls.Add(this.bitmapButton2);
			this.groupMemberArea.Controls.Add(this.selectAllButton);
			this.groupMemberArea.Controls.Add(this.membersList);
			this.groupMemberArea.Controls.Add(this.label4);
			this.groupMemberArea.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.groupMemberArea.Location = new System.Drawing.Point(319, 193);
			this.groupMemberArea.Name = "groupMemberArea";
			this.groupMemberArea.Size = new System.Drawing.Size(296, 160);
			this.groupMemberArea.TabIndex = 2;
			this.groupMemberArea.Text = "First Degree Friends";
			// 
			// bitmapButton2
			// 
			this.bitmapButton2.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.bitmapButton2.BackColor = System.Drawing.Color.Transparent;
			this.bitmapButton2.CapInset = 2;
			this.bitmapButton2.ForceDown = false;
			this.bitmapButton2.Location = new System.Drawing.Point(167, 127);
			this.bitmapButton2.Name = "bitmapButton2";
			this.bitmapButton2.Size = new System.Drawing.Size(84, 26);
			this.bitmapButton2.TabIndex = 3;
			this.bitmapButton2.Text = "Deselect All";
			this.bitmapButton2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.bitmapButton2.Click += new System.EventHandler(this.deselectAllClick);
			// 
			// selectAllButton
			// 
			this.selectAllButton.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) );
			this.selectAllButton.BackColor = System.Drawing.Color.Transparent;
			this.selectAllButton.CapInset = 2;
			this.selectAllButton.ForceDown = false;
			this.selectAllButton.Location = new System.Drawing.Point(44, 127);
			this.selectAllButton.Name = "selectAllButton";
			this.selectAllButton.Size = new System.Drawing.Size(84, 26);
			this.selectAllButton.TabIndex = 2;
			this.selectAllButton.Text = "Select All";
			this.selectAllButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.selectAllButton.Click += new System.EventHandler(this.selectAllClick);
			// 
			// membersList
			// 
			this.membersList.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.membersList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.membersList.ContextMenu = this.membersContextMenu;
			this.membersList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.membersList.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.membersList.ForeColor = System.Drawing.Color.Black;
			this.membersList.IntegralHeight = false;
			this.membersList.ItemHeight = 15;
			this.membersList.Location = new System.Drawing.Point(13, 59);
			this.membersList.Name = "membersList";
			this.membersList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.membersList.Size = new System.Drawing.Size(268, 65);
			this.membersList.TabIndex = 0;
			this.membersList.SelectedIndexChanged += new System.EventHandler(this.OnMemberSelectionsChanged);
			// 
			// membersContextMenu
			// 
			this.membersContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.selectAllMenuItem,
																								this.clearSelectionsMenuItem,
																								this.menuItem1});
			this.membersContextMenu.Popup += new System.EventHandler(this.OnPopupMembersContextMenu);
			// 
			// selectAllMenuItem
			// 
			this.selectAllMenuItem.Index = 0;
			this.selectAllMenuItem.Text = "Select All";
			this.selectAllMenuItem.Click += new System.EventHandler(this.OnSelectAllMembers);
			// 
			// clearSelectionsMenuItem
			// 
			this.clearSelectionsMenuItem.Index = 1;
			this.clearSelectionsMenuItem.Text = "&Clear Selections";
			this.clearSelectionsMenuItem.Click += new System.EventHandler(this.OnClearAllMembers);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.label4.Location = new System.Drawing.Point(14, 22);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(247, 33);
			this.label4.TabIndex = 1;
			this.label4.Text = "Select the friends you would like to invite to your group:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// memberListEmbellisher
			// 
			this.memberListEmbellisher.ItemSize = new System.Drawing.Size(23, 23);
			this.memberListEmbellisher.ListControl = this.membersList;
			this.memberListEmbellisher.TextColor = System.Drawing.Color.Black;
			this.memberListEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.OnMembersListGetItem);
			// 
			// textValidator1
			// 
			this.textValidator1.Validatee = this.subjectTextbox;
			// 
			// textValidator2
			// 
			this.textValidator2.Validatee = this.messageTextbox;
			// 
			// grouperBox2
			// 
			this.grouperBox2.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.bitmapButton1);
			this.grouperBox2.Controls.Add(this.groupDescription);
			this.grouperBox2.Controls.Add(this.label5);
			this.grouperBox2.Controls.Add(this.groupName);
			this.grouperBox2.Controls.Add(this.label6);
			this.grouperBox2.Controls.Add(this.imagePlaceHolder);
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.grouperBox2.Location = new System.Drawing.Point(13, 33);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(602, 147);
			this.grouperBox2.TabIndex = 0;
			this.grouperBox2.Text = "Group";
			// 
			// bitmapButton1
			// 
			this.bitmapButton1.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			this.bitmapButton1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapButton1.CapInset = 2;
			this.bitmapButton1.ForceDown = false;
			this.bitmapButton1.Location = new System.Drawing.Point(101, 126);
			this.bitmapButton1.Name = "bitmapButton1";
			this.bitmapButton1.PictureID = "UbtnProfileArrow.png";
			this.bitmapButton1.Size = new System.Drawing.Size(16, 16);
			this.bitmapButton1.TabIndex = 2;
			this.bitmapButton1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// groupDescription
			// 
			this.groupDescription.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.groupDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupDescription.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.groupDescription.Location = new System.Drawing.Point(127, 79);
			this.groupDescription.MaxLength = 500;
			this.groupDescription.Multiline = true;
			this.groupDescription.Name = "groupDescription";
			this.groupDescription.Size = new System.Drawing.Size(460, 56);
			this.groupDescription.TabIndex = 1;
			this.groupDescription.Tag = this.validatorRequiredText2;
			this.groupDescription.Text = "";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.label5.Location = new System.Drawing.Point(126, 59);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(122, 17);
			this.label5.TabIndex = 5;
			this.label5.Text = "Describe your Group:";
			// 
			// groupName
			// 
			this.groupName.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.groupName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.groupName.Location = new System.Drawing.Point(128, 33);
			this.groupName.MaxLength = 100;
			this.groupName.Name = "groupName";
			this.groupName.Size = new System.Drawing.Size(460, 21);
			this.groupName.TabIndex = 0;
			this.groupName.Tag = this.validatorRequiredText1;
			this.groupName.Text = "";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.label6.Location = new System.Drawing.Point(126, 14);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(106, 17);
			this.label6.TabIndex = 4;
			this.label6.Text = "Name your Group:";
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(19, 9);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(536, 25);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 5;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "Create a group and invite your first degree friends";
			this.textRegion1.TextColor = System.Drawing.Color.Black;
			this.textRegion1.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// showCheck
			// 
			this.showCheck.Anchor = ( (System.Windows.Forms.AnchorStyles) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) );
			this.showCheck.BackColor = System.Drawing.Color.Transparent;
			this.showCheck.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (Byte) ( 0 ) ));
			this.showCheck.Location = new System.Drawing.Point(37, 362);
			this.showCheck.Name = "showCheck";
			this.showCheck.Size = new System.Drawing.Size(229, 21);
			this.showCheck.TabIndex = 3;
			this.showCheck.Text = "Please don\'t show me this again";
			// 
			// JalvetraGroupCreationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(629, 408);
			this.Controls.Add(this.showCheck);
			this.Controls.Add(this.textRegion1);
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.groupMemberArea);
			this.Controls.Add(this.grouperBox2);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (Byte) ( 0 ) ));
			this.MinimumSize = new System.Drawing.Size(641, 440);
			this.Name = "JalvetraGroupCreationForm";
			this.Resizable = false;
			this.Text = "Create A Group With Your Jalvetra Friends";
			this.Controls.SetChildIndex(this.grouperBox2, 0);
			this.Controls.SetChildIndex(this.groupMemberArea, 0);
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.Controls.SetChildIndex(this.textRegion1, 0);
			this.Controls.SetChildIndex(this.showCheck, 0);
			this.grouperBox1.ResumeLayout(false);
			this.imagePlaceHolder.ResumeLayout(false);
			this.groupMemberArea.ResumeLayout(false);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Callback for the owner-drawn list: supplies each row's text and icon by reference
		/// instead of drawing it directly.
		/// </summary>
		private void OnMembersListGetItem(object sender, DrawItemEventArgs e, ref string s, ref Image i)
		{
            // Rows hold the contact objects the constructor added, so the row index maps straight
            // to a contact.
            IContact contact = membersList.Items[e.Index] as IContact;
            s = contact.DisplayText;
            // Masks the Selected flag out of the draw state; a selected row gets checkedImage and
            // an unselected one gets uncheckedImage.
            i = ((int) e.State & (int) DrawItemState.Selected) != 0 ? checkedImage :  uncheckedImage;
		}

        /// <summary>
        /// Intializes the Group Image chooser on load.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnLoad(EventArgs args)
        {
            // Base load runs first; the selector is filled here, after construction, so the index
            // set next refers to entries that already exist.
            base.OnLoad(args);
            groupImageSelector.AddBrowseAndDefaultImages();
            groupImageSelector.SelectedIndex = 6;
            // Every contact starts selected, so by default the user invites all of them; the null
            // sender is never read.
            OnSelectAllMembers(null, EventArgs.Empty);
        }

        private void OnMemberSelectionsChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Refreshes the menu just before it shows: with 3 contacts all selected, Select All is
        /// disabled; with none selected, Clear Selections is disabled.
        /// </summary>
        private void OnPopupMembersContextMenu(object sender, System.EventArgs e)
        {
            selectAllMenuItem.Enabled = (membersList.SelectedItems.Count != membersList.Items.Count);
            clearSelectionsMenuItem.Enabled = (membersList.SelectedItems.Count > 0);
        }

        private void OnSelectAllMembers(object sender, System.EventArgs e)
        {
            // Selects index by index; with an empty list the loop does not run.
            for (int i = 0; i < membersList.Items.Count; i++)
            {
                membersList.SetSelected(i, true);
            }
        }

        private void OnClearAllMembers(object sender, System.EventArgs e)
        {
            // Same walk as OnSelectAllMembers but sets each row unselected.
            for (int i = 0; i < membersList.Items.Count; i++)
            {
                membersList.SetSelected(i, false);
            }
        }

        /// <summary>
        /// Opens the image chooser at the control's centre, using integer halves of the client size
        /// (an 85 by 86 area gives 42, 43).
        /// </summary>
        private void OnChangeGroupImage(object sender, System.EventArgs e)
        {
            groupImageSelector.RunSelection(groupImageSelector.ClientRectangle.Width / 2,
                groupImageSelector.ClientRectangle.Height / 2);
        }

        /// <summary>
        /// Saves the newly chosen image on _group and queues a confirmation popup.
        /// </summary>
        private void groupImageSelector_OnSelectionChanged(Grouper.CustomControls.ImageSelector sender)
        {
            groupImageSelector.PersistImage(_group);
            PopupFormManager.Singleton.QueuePopup(new PopupRequest("Group Profile Image Updated."));
        }

        /// <summary>
        /// Base handlers run first, then the OK path. Validator.AllValid returning non-null means
        /// some field failed, so the close is cancelled before any server call.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DialogResult != DialogResult.OK)
                return;
            if (Grouper.CustomControls.Validator.AllValid(this, true) != null)
            {
                e.Cancel = true;
                return;
            }
            if (CreateGroup())
            {
                // A failed image save does not stop the rest; the group already exists, so only a
                // warning is shown.
                if (!PersistImage())
                {
                    Grouper.CustomControls.EWM.MessageBox("Error saving group picture. Default picture will be used.",
                        "Group Picture Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                // Fetches the new group's profile, clears the lead, featured and listed flags and
                // sends it back as an update.
                UsersService.GroupInfo groupInfo = _group.GetGroupInfo();
                groupInfo.AllMembersLead = false;
                groupInfo.Featured = false;
                groupInfo.Listed = false;
                App.AppInstance.Commands.UpdateGroupProfile(_group, groupInfo);

                App.StatusText("You have successfully created your first degree friends group, " + _group.Name + ".",
                    PopupFlags.AbleToHide);

                // Listeners hear about the group before any invites go out, so they do so even if
                // the invite steps fail.
                App.AppInstance.FireGroupCreatedEvent(_group);

                string[] friendIdsInvited;
                // The array is sized from the selection count, so each selected item must be a
                // JalvetraContact or the cast in the loop throws.
                string [] friendIds = new string[membersList.SelectedItems.Count];
                // Write position into friendIds; after the loop it equals the selection count.
                int i = 0;
                foreach (JalvetraContact f in membersList.SelectedItems)
                {
                    friendIds[i] = f.JalvetraId.ToString();
                    i++;
                }

                // Invite by Jalvetra id by using the UserService
                if (friendIds.Length > 0)
                {
                    UsersService.GroupOpResCode responseCode;                   
                    // First step: the server invite also returns friendIdsInvited, which the
                    // second step takes as input.
                    responseCode = App.ConnectionMgr.JalvetraInvite(App.AppInstance.CurrentUser, App.AppInstance.CurrUserPwordHash, _group.ID, friendIds, messageTextbox.Text, subjectTextbox.Text, out friendIdsInvited);

                    // Stays true unless the second step runs and fails; it has no effect when the
                    // first step already failed.
                    bool send = true;

                    // Invite by Jalvetra id by using JalvetraUser obj
                    if (responseCode == UsersService.GroupOpResCode.Succeeded)
                    {
                        // A false result is turned into UnspecifiedError, so the single failure
                        // check below covers both invite steps.
                        send = (App.AppInstance.CurrentCoBrandedUser as JalvetraUser).Invite(friendIds, messageTextbox.Text, subjectTextbox.Text, groupName.Text, friendIdsInvited);

                        if (!send)
                            responseCode = UsersService.GroupOpResCode.UnspecifiedError;
                    }

                    // Shows a warning and files an error report naming the user id, the group id
                    // and how many contacts were being invited; the dialog still closes.
                    if (responseCode != UsersService.GroupOpResCode.Succeeded)
                    {
                        //Invitation failed here, hence report a fail
                        Grouper.CustomControls.EWM.MessageBox("Error connecting to Jalvetra. The invites couldn't be sent. Please try inviting your friends to this group again later", 
                            "Error Connecting to Jalvetra", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        App.SendErrorReport("Server Problem: Failed on Jalvetra only JalvetraInvite for User " +
                        App.AppInstance.CurrentUser.ID + " to group " +
                        _group.ID + " inviting " + friendIds.Length + " people",
                            responseCode, false);
                    }
                }
            }
            else
            {
                // Creation failed; CreateGroup has already shown any message, and cancelling keeps
                // the entered values for a retry.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Wired only to the subject and message boxes; it performs Ctrl+V, X, C and Z by calling
        /// the matching TextBox method on the sender.
        /// </summary>
        private void DoKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control)
            {
                TextBox tb = sender as TextBox;
                if (e.KeyCode == Keys.V)
                {
                    tb.Paste();
                }
                if (e.KeyCode == Keys.X)
                {
                    tb.Cut();
                }
                if (e.KeyCode == Keys.C)
                {
                    tb.Copy();
                }
                if (e.KeyCode == Keys.Z)
                {
                    tb.Undo();
                }
            }
        }

 

        /// <summary>
        /// Button handlers forward to the context-menu handlers so both entry points share one
        /// selection loop.
        /// </summary>
        private void selectAllClick(object sender, EventArgs e)
        {
            OnSelectAllMembers(sender, e);
        }

        private void deselectAllClick(object sender, EventArgs e)
        {
            OnClearAllMembers(sender, e);
        }

        /// <summary>
        /// Returns true only when the server reports success and returns a group. The finally block
        /// removes the busy popup even if the server call throws.
        /// </summary>
        private bool CreateGroup()
        {
            PopupRequest busyRequest = null;
            UsersService.CreateGroupResCode responseCode = UsersService.CreateGroupResCode.UnspecifiedError;

            try
            {
                busyRequest = new PopupRequest("Creating New Group.\n\nPlease Wait.", true);
                busyRequest.Priority = 1073741823;
                PopupFormManager.Singleton.QueuePopup(busyRequest, PopupFlags.None);
                // Uses the host settings password hash and sends the name and description as
                // typed; the new group comes back through the out parameter into _group.
                responseCode = App.AppInstance.ConnManager.CreateGroup(App.AppInstance.CurrentUser,
                    App.AppInstance.HostSettings.PasswordHash, groupName.Text, groupDescription.Text, false, out _group);
            }
            finally
            {
                PopupFormManager.Singleton.CancelPopup(busyRequest);
            }
            // Codes other than the three handled ones fall to default and return false without any
            // message.
            switch (responseCode)
            {
                case UsersService.CreateGroupResCode.Succeeded:
                    // A success code with no group object is still treated as a failure.
                    if (_group == null)
                    {
                        Grouper.CustomControls.EWM.MessageBox("There was an error creating the group.\n\nPlease restart Grouper and try again.");
                        return false;
                    }
                    return true;
                case UsersService.CreateGroupResCode.GroupNameAlreadyInUse:
                    Grouper.CustomControls.EWM.MessageBox("You have previously created the Group, " + groupName.Text + ".\r\nEach of your groups must have a unique name.\r\nPlease type in a different name.",
                        "Group Name In Use", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                case UsersService.CreateGroupResCode.TooManyGroupsCreated:
                    Grouper.CustomControls.EWM.MessageBox("You have reached the maximum number of groups.\r\nConsider deleting inactive groups first.",
                        "Can Not Create Group", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns false when there is no group, app or current user. It returns true without
        /// saving when the user is not the creator. Otherwise it returns the selector's own result.
        /// </summary>
        public bool PersistImage()
        {
            if (_group == null)
                return false;
            if (App.AppInstance == null || App.AppInstance.CurrentUser == null)
                return false;
            if (!App.AppInstance.CurrentUser.IsCreatorOf(_group)) //since the user WILL be a creator at this point
                return true;
            return groupImageSelector.PersistImage(_group);
        }
    }
}
