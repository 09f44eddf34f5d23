/*
 * A wizard page that gathers a group name, a description, an image and an invite-permission
 * checkbox, then asks the connection manager to create the group. The constructor sets the fixed
 * size, the caption and the placeholder description, and OnLoad focuses the name box and fills the
 * image selector. Pressing Create, or Enter in the name box, can first run the validators when
 * App.CreateGroupValidation is set. After that, CreateGroup calls the server while a wait popup
 * shows. On success the page saves the image, sends the checkbox as a profile update, reports
 * status, fires the created event, and then either closes with OK or moves on to
 * GroupProfileControl.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using Grouper.Sharing;
using BriraRex.Core;
using BriraRex.Controls.UI2;
using Grouper.Network;
using BriraRex.Forms;
using Grouper.CustomControls;

namespace BriraRex.Wizards
{
	public class CreateGroupControl : WizardControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private GrouperBox grouperBox2;
		private ValidatorGroupName validatorGroupName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel panel1;
		private GroupImageSelector groupImageSelector;
		private BitmapButton groupImageChangeButton;
		private ListControlEmbellisher groupNameEmbellisher;
		private TextValidator textValidator1;
		private TextBox groupName;
		private BitmapPanel bitmapPanel1;
		private BitmapPanel bitmapPanel2;
		private BitmapPanel bitmapPanel3;
		private BitmapPanel bitmapPanel4;
		private BitmapPanel bitmapPanel5;
		private ValidatorGroupImage validatorGroupImage;
		private TextRegion textRegion1;
		private Grouper.CustomControls.TextRegion textRegion3;
		private Grouper.CustomControls.TextRegion textRegion2;
        private System.Windows.Forms.CheckBox friendOfFriendCheck;
        private BitmapPanel bitmapPanel6;
        private GTextBox groupDescription;

        /// <summary>
        /// Loaded in the constructor and handed to the name embellisher for every item it draws;
        /// disposed in Dispose.
        /// </summary>
        protected Bitmap groupImage = null;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Chooses what a successful create does: true closes the wizard with OK, false replaces
        /// this page with the group profile page.
        /// </summary>
        protected bool simple = false;

        /// <summary>
        /// Placeholder shown in the description box; GroupDescription treats any text still
        /// containing it as no description.
        /// </summary>
        const string __strInstructions = "Write a description that best fits what your group is all about.";

        /// <summary>
        /// Setting the window also sets its buttons: the first gets all flags false and no label,
        /// the second becomes "&amp;Create", and the third is Cancel returning DialogResult.Cancel.
        /// </summary>
        override public WizardWindow WizardWindow
		{
			set
			{
				base.WizardWindow = value;
				value.ConfigureWizardButtons(new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false),
															 
					new WizardButtonConfig(true, true, DialogResult.None, "&Create", true, false, false),
					new WizardButtonConfig(true, true, DialogResult.Cancel, "Cancel", false, false, true));
			}
		}

		public CreateGroupControl(App app, User user, bool s)
			: base(app, user)
		{
            App.FixFPU();
			
			InitializeComponent();

            this.simple = s;

            // Max and preferred size are both 650x450 and Resizable is off, so the page keeps one
            // size.
            this.MaxSize = this.PreferredSize = new Size(650, 450);
			Resizable = false;

			CaptionID = "HdrCNG.png";

            groupDescription.SelectAll();

            Title = "Create Group";

            groupImage = Resources.Manager.GetBitmap("EbtnGroupOnline.png");

            groupNameEmbellisher.TextColor = UIPalette.Singleton.ItemText;

            // Text and DefaultText are given the same sentence, so the box opens showing the
            // placeholder.
            groupDescription.Text = groupDescription.DefaultText = CreateGroupControl.__strInstructions;
            groupDescription.ForeColor = UIPalette.Singleton.ItemText;
            groupDescription.DefaultTextColor = UIPalette.Singleton.ItemText;

            this.groupName.KeyUp += new KeyEventHandler(KeyUpHandler);
		}

        /// <summary>
        /// Enter in the name box acts like a quick submit: it does what a click on Create does.
        /// </summary>
        private void KeyUpHandler(object sender, KeyEventArgs e)
        {
            // Validation runs only when App.CreateGroupValidation is set; AllValid returns the
            // first invalid validator or null, and any non-null result stops the submit.
            if (e.KeyCode == Keys.Enter)
            {
                if (App.CreateGroupValidation)
                {
                    if (Validator.AllValid(this, true) != null)
                        return;
                }

                this.WizardWindow.OnB2Clicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
		/// The name of the group, as typed by the user.
		/// </summary>
		public string GroupName
		{
			// Surrounding spaces are dropped, so "  Chess Club " gives "Chess Club"; the box
			// itself allows at most 100 characters.
			get { return groupName.Text.Trim(); }
		}


        /// <summary>
        /// The description of the group, as typed by the user.
        /// </summary>
        public string GroupDescription
        {
            get 
            {
                // The check matches the placeholder anywhere in the text, so a description that
                // still contains that sentence after extra typing is also returned as "".
                if (groupDescription.Text.IndexOf(__strInstructions) != -1)
                    return "";
                else
                    return groupDescription.Text.Trim(); 
            }
		}

        protected override void OnLoad(EventArgs args)
        {
            base.OnLoad(args);
            
            groupName.Select();

            // Must run before SelectedIndex is set so the selector has its entries; the designer
            // leaves the index at -1.
            groupImageSelector.AddBrowseAndDefaultImages();

            groupImageSelector.SelectedIndex = 6;
        }

		/// <summary>
		/// Returns false when the group, app instance or current user is missing. When the current
		/// user did not create the group, nothing is saved and true is returned. Otherwise the
		/// selector stores its chosen image for the group, and the caller warns the user on false.
		/// </summary>
		public bool PersistImage(Grouper.Network.Group group)
		{
			if (group == null)
				return false;
			if (App.AppInstance == null)
				return false;
			if (App.AppInstance.CurrentUser == null)
				return false;
			if (!App.AppInstance.CurrentUser.IsCreatorOf(group))
				return true;

			return groupImageSelector.PersistImage(group);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

            // The bitmap is disposed whatever the disposing flag is, after the designer container.
            if (groupImage != null)
            {
                groupImage.Dispose();
            }

			base.Dispose(disposing);
		}

		#region Designer Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.validatorGroupName = new Grouper.CustomControls.ValidatorGroupName();
            this.groupName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupDescription = new Grouper.CustomControls.GTextBox();
            this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
            this.friendOfFriendCheck = new System.Windows.Forms.CheckBox();
            this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.bitmapPanel3 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel5 = new Grouper.CustomControls.BitmapPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupImageChangeButton = new Grouper.CustomControls.BitmapButton();
            this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
            this.validatorGroupImage = new Grouper.CustomControls.ValidatorGroupImage();
            this.bitmapPanel6 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel4 = new Grouper.CustomControls.BitmapPanel();
            this.groupNameEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
            this.textValidator1 = new BriraRex.Controls.UI2.TextValidator(this.components);
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.textRegion3 = new Grouper.CustomControls.TextRegion();
            this.textRegion2 = new Grouper.CustomControls.TextRegion();
            this.grouperBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(32, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(117, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "&Name Your Group:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // validatorGroupName
            // 
            this.validatorGroupName.AcceptBlank = false;
            this.validatorGroupName.Validatee = this.groupName;
            // 
            // groupName
            // 
            this.groupName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupName.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.groupName.ForeColor = System.Drawing.Color.Black;
            this.groupName.HideSelection = false;
            this.groupName.Location = new System.Drawing.Point(32, 49);
            this.groupName.MaxLength = 100;
            this.groupName.Name = "groupName";
            this.groupName.Size = new System.Drawing.Size(344, 22);
            this.groupName.TabIndex = 2;
            this.groupName.Tag = this.validatorGroupName;
            this.groupName.Text = "";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(32, 91);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(134, 18);
            this.label3.TabIndex = 4;
            this.label3.Text = "&Describe Your Group:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupDescription
            // 
            this.groupDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupDescription.AutoCompleteText = "";
            this.groupDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupDescription.DefaultTextColor = System.Drawing.Color.Black;
            this.groupDescription.DefaultTextFont = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.groupDescription.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.groupDescription.ForeColor = System.Drawing.Color.Black;
            this.groupDescription.Location = new System.Drawing.Point(32, 116);
            this.groupDescription.MaxLength = 300;
            this.groupDescription.Multiline = true;
            this.groupDescription.Name = "groupDescription";
            this.groupDescription.Size = new System.Drawing.Size(344, 62);
            this.groupDescription.TabIndex = 5;
            this.groupDescription.TextColor = System.Drawing.Color.Empty;
            this.groupDescription.TextFont = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            // 
            // grouperBox2
            // 
            this.grouperBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grouperBox2.Controls.Add(this.friendOfFriendCheck);
            this.grouperBox2.Controls.Add(this.bitmapPanel2);
            this.grouperBox2.Controls.Add(this.groupName);
            this.grouperBox2.Controls.Add(this.label4);
            this.grouperBox2.Controls.Add(this.label3);
            this.grouperBox2.Controls.Add(this.groupDescription);
            this.grouperBox2.Controls.Add(this.label1);
            this.grouperBox2.Controls.Add(this.bitmapPanel3);
            this.grouperBox2.Controls.Add(this.bitmapPanel5);
            this.grouperBox2.Controls.Add(this.panel1);
            this.grouperBox2.Controls.Add(this.bitmapPanel6);
            this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.grouperBox2.ForeColor = System.Drawing.Color.Black;
            this.grouperBox2.Location = new System.Drawing.Point(193, 0);
            this.grouperBox2.Name = "grouperBox2";
            this.grouperBox2.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.grouperBox2.OutlineWidth = 1F;
            this.grouperBox2.Radius = 6;
            this.grouperBox2.Size = new System.Drawing.Size(384, 325);
            this.grouperBox2.TabIndex = 0;
            this.grouperBox2.Text = "Create A New Group";
            // 
            // friendOfFriendCheck
            // 
            this.friendOfFriendCheck.BackColor = System.Drawing.Color.Transparent;
            this.friendOfFriendCheck.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.friendOfFriendCheck.Checked = false;
            this.friendOfFriendCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.friendOfFriendCheck.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.friendOfFriendCheck.Location = new System.Drawing.Point(36, 263);
            this.friendOfFriendCheck.Name = "friendOfFriendCheck";
            this.friendOfFriendCheck.Size = new System.Drawing.Size(188, 40);
            this.friendOfFriendCheck.TabIndex = 10;
            this.friendOfFriendCheck.Text = "&Allow all group members to invite people to this group.";
            this.friendOfFriendCheck.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // bitmapPanel2
            // 
            this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel2.Location = new System.Drawing.Point(7, 22);
            this.bitmapPanel2.Name = "bitmapPanel2";
            this.bitmapPanel2.PictureID = "DialogNumSM1.png";
            this.bitmapPanel2.Size = new System.Drawing.Size(26, 26);
            this.bitmapPanel2.TabIndex = 0;
            this.bitmapPanel2.TabStop = false;
            this.bitmapPanel2.Text = "bitmapPanel2";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(32, 198);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(143, 52);
            this.label4.TabIndex = 7;
            this.label4.Text = "Choose an Image to Represent your Group.";
            // 
            // bitmapPanel3
            // 
            this.bitmapPanel3.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel3.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel3.Location = new System.Drawing.Point(7, 87);
            this.bitmapPanel3.Name = "bitmapPanel3";
            this.bitmapPanel3.PictureID = "DialogNumSM2.png";
            this.bitmapPanel3.Size = new System.Drawing.Size(26, 26);
            this.bitmapPanel3.TabIndex = 3;
            this.bitmapPanel3.TabStop = false;
            this.bitmapPanel3.Text = "bitmapPanel2";
            // 
            // bitmapPanel5
            // 
            this.bitmapPanel5.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel5.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel5.Location = new System.Drawing.Point(7, 195);
            this.bitmapPanel5.Name = "bitmapPanel5";
            this.bitmapPanel5.PictureID = "DialogNumSM3.png";
            this.bitmapPanel5.Size = new System.Drawing.Size(26, 26);
            this.bitmapPanel5.TabIndex = 6;
            this.bitmapPanel5.TabStop = false;
            this.bitmapPanel5.Text = "bitmapPanel2";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.groupImageChangeButton);
            this.panel1.Controls.Add(this.groupImageSelector);
            this.panel1.Location = new System.Drawing.Point(243, 196);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(133, 121);
            this.panel1.TabIndex = 8;
            // 
            // groupImageChangeButton
            // 
            this.groupImageChangeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupImageChangeButton.BackColor = System.Drawing.Color.Transparent;
            this.groupImageChangeButton.ForceDown = false;
            this.groupImageChangeButton.Location = new System.Drawing.Point(112, 94);
            this.groupImageChangeButton.Name = "groupImageChangeButton";
            this.groupImageChangeButton.PictureID = "UbtnProfileArrow.png";
            this.groupImageChangeButton.Size = new System.Drawing.Size(16, 16);
            this.groupImageChangeButton.TabIndex = 1;
            this.groupImageChangeButton.TabStop = false;
            this.groupImageChangeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.groupImageChangeButton.UserClicked += new System.EventHandler(this.OnChangeImageClicked);
            // 
            // groupImageSelector
            // 
            this.groupImageSelector.AllowBrowse = true;
            this.groupImageSelector.AllowSelection = true;
            this.groupImageSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupImageSelector.BackColor = System.Drawing.Color.Transparent;
            this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
            this.groupImageSelector.Location = new System.Drawing.Point(8, 8);
            this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
            this.groupImageSelector.Name = "groupImageSelector";
            this.groupImageSelector.SelectedIndex = -1;
            this.groupImageSelector.Size = new System.Drawing.Size(100, 100);
            this.groupImageSelector.TabIndex = 0;
            this.groupImageSelector.TabStop = false;
            this.groupImageSelector.Tag = this.validatorGroupImage;
            this.groupImageSelector.Text = "someNewControl1";
            // 
            // validatorGroupImage
            // 
            this.validatorGroupImage.AcceptBlank = false;
            this.validatorGroupImage.Validatee = this.groupImageSelector;
            // 
            // bitmapPanel6
            // 
            this.bitmapPanel6.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel6.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel6.Location = new System.Drawing.Point(8, 261);
            this.bitmapPanel6.Name = "bitmapPanel6";
            this.bitmapPanel6.PictureID = "DialogNumSM4.png";
            this.bitmapPanel6.Size = new System.Drawing.Size(26, 26);
            this.bitmapPanel6.TabIndex = 9;
            this.bitmapPanel6.TabStop = false;
            this.bitmapPanel6.Text = "bitmapPanel2";
            // 
            // bitmapPanel4
            // 
            this.bitmapPanel4.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel4.Location = new System.Drawing.Point(0, 0);
            this.bitmapPanel4.Name = "bitmapPanel4";
            this.bitmapPanel4.TabIndex = 0;
            this.bitmapPanel4.Text = "bitmapPanel2";
            // 
            // groupNameEmbellisher
            // 
            this.groupNameEmbellisher.ItemSize = new System.Drawing.Size(23, 23);
            this.groupNameEmbellisher.ListControl = null;
            this.groupNameEmbellisher.TextColor = System.Drawing.Color.Black;
            this.groupNameEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.OnGetItemForGroupName);
            // 
            // textValidator1
            // 
            this.textValidator1.Validatee = this.groupDescription;
            // 
            // bitmapPanel1
            // 
            this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel1.Location = new System.Drawing.Point(6, 6);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.PictureID = "DialogCAGGraphic.png";
            this.bitmapPanel1.Size = new System.Drawing.Size(150, 61);
            this.bitmapPanel1.TabIndex = 4;
            this.bitmapPanel1.TabStop = false;
            this.bitmapPanel1.Text = "bitmapPanel1";
            // 
            // textRegion1
            // 
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.IsTextBitmapped = false;
            this.textRegion1.Location = new System.Drawing.Point(6, 96);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(157, 179);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 2;
            this.textRegion1.TabStop = false;
            this.textRegion1.Text = "A group is a collection of people you have invited to share personal files, strea" +
                "m music, etc. Groups with good descriptions and interesting images will attract " +
                "more attention from people who might want to join. Try creating individual grou" +
                "ps for all of your interests.";
            this.textRegion1.TextColor = System.Drawing.Color.Black;
            this.textRegion1.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
            this.textRegion1.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion3
            // 
            this.textRegion3.BackColor = System.Drawing.Color.Transparent;
            this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textRegion3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion3.HoverFont = null;
            this.textRegion3.ImageBorder = 2;
            this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion3.IsTextBitmapped = false;
            this.textRegion3.Location = new System.Drawing.Point(6, 308);
            this.textRegion3.Name = "textRegion3";
            this.textRegion3.Size = new System.Drawing.Size(152, 20);
            this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion3.TabIndex = 1;
            this.textRegion3.TabStop = false;
            this.textRegion3.Text = "More Information";
            this.textRegion3.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.textRegion3.TextColorHover = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.textRegion3.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
            this.textRegion3.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
            this.textRegion3.VAlign = System.Drawing.StringAlignment.Near;
            this.textRegion3.Click += new System.EventHandler(this.informationClick);
            // 
            // textRegion2
            // 
            this.textRegion2.BackColor = System.Drawing.Color.Transparent;
            this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion2.HoverFont = null;
            this.textRegion2.ImageBorder = 2;
            this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion2.IsTextBitmapped = false;
            this.textRegion2.Location = new System.Drawing.Point(6, 72);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.RollOver = false;
            this.textRegion2.Size = new System.Drawing.Size(152, 20);
            this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion2.TabIndex = 3;
            this.textRegion2.TabStop = false;
            this.textRegion2.Text = "What is a Group?";
            this.textRegion2.TextColor = System.Drawing.Color.Black;
            this.textRegion2.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
            this.textRegion2.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), 0, 0, 0);
            this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // CreateGroupControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(223)))), ((int)(((byte)(223)))));
            this.Controls.Add(this.textRegion1);
            this.Controls.Add(this.textRegion3);
            this.Controls.Add(this.textRegion2);
            this.Controls.Add(this.bitmapPanel1);
            this.Controls.Add(this.grouperBox2);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "CreateGroupControl";
            this.RequestedSize = new System.Drawing.Size(650, 450);
            this.Size = new System.Drawing.Size(585, 334);
            this.grouperBox2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion

		private void OnChangeImageClicked(object sender, EventArgs e)
		{
			// Opens the selector's choice menu at its centre; for a 100x100 client area that is
			// (50, 50).
			groupImageSelector.RunSelection(groupImageSelector.ClientRectangle.Width / 2, groupImageSelector.ClientRectangle.Height / 2);
		}

		private void OnGetItemForGroupName(object sender, DrawItemEventArgs e, ref string s, ref Image i)
		{
			// Every item gets the same group bitmap; the text passed by reference is left as it
			// was.
			i = groupImage;
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the same support page as informationClick.
			App.AppInstance.Commands.BrowseSiteCommand("support/groupListing.aspx");
		}

        public bool Simple
        {
            get { return simple; }
            set { simple = value; }
        }

        protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
        {
            switch (e.DialogButtons)
            {
                case WizardWindow.DialogButtons.B1:
                    break;
                case WizardWindow.DialogButtons.B2:
                    // e.Control is validated here, while the Enter handler validates this page.
                    if (App.CreateGroupValidation)
                    {
                        // make sure controls are all validated
                        Validator invalidControl = Validator.AllValid(e.Control, true);
                        if (invalidControl != null)
                        {
                            // dont let the user proceed
                            return;
                        }
                    }

                    if (CreateGroup())
                    {
                        // An image save failure is not fatal: the user is warned and creation
                        // carries on.
                        if (!PersistImage(Group))
                        {
                            EWM.MessageBox("Error saving group picture. Default picture will be used.", "Group Picture Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        // CreateGroup takes no invite setting, so the checkbox is applied
                        // afterwards by updating the new group's profile with AllMembersLead.
                        Grouper.Network.UsersService.GroupInfo g = this.Group.GetGroupInfo();
                        g.AllMembersLead = friendOfFriendCheck.Checked;
                        App.AppInstance.Commands.UpdateGroupProfile(this.Group, g);
                        
						string statusText = "You have successfully started to create your group, " + Group.Name + ".";

                        App.StatusText(statusText, Grouper.Sharing.PopupFlags.PriorityHigh);

                        App.FireGroupCreatedEvent(Group);

                        // e.Cancel = true keeps the wizard open so the page can be swapped; false
                        // lets the OK result close it.
                        if (this.simple)
                        {
                            e.Cancel = false;
                            this.WizardWindow.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            e.Cancel = true;
                            this.WizardWindow.PageControl = new GroupProfileControl(Group);
                        }
                    }
                    else
                    {
                        // dont let the user proceed if the group isn't created successfully
                        return;
                    }
                    break;
                case WizardWindow.DialogButtons.B3:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the server reports success and a group object comes back; every
        /// failure shows its own message or returns quietly.
        /// </summary>
        private bool CreateGroup()
        {
            PopupRequest groupPopup = null;
            Grouper.Network.Group gpc;
            Grouper.Network.UsersService.CreateGroupResCode res;

            try
            {
                groupPopup = new PopupRequest("Creating New Group.\n\nPlease Wait.", true);
                // Int32.MaxValue / 2 is 1073741823.
                groupPopup.Priority = Int32.MaxValue / 2;
                PopupFormManager.Singleton.QueuePopup(groupPopup);

                // The user's password hash is sent with the trimmed name and the
                // placeholder-filtered description; the out group is stored in Group before the
                // result code is checked.
                res = App.ConnManager.CreateGroup(User, App.GetUserPwordHash(User.ID), GroupName, GroupDescription, false, out gpc);

                Group = gpc;
            }
            finally
            {
                // Runs even if the server call throws, so the wait popup never stays up; the
                // exception still reaches the caller.
                PopupFormManager.Singleton.CancelPopup(groupPopup);
            }

            switch (res)
            {
                case Grouper.Network.UsersService.CreateGroupResCode.Success:
                    // A success code with no group object is treated as a failure and the user is
                    // told to restart.
                    if (Group == null)
                    {
                        // something went wrong in the creation process
                        // would happen either server error, or network error
                        EWM.MessageBox("There was an error creating the group.\n\nPlease restart Grouper and try again.");
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case Grouper.Network.UsersService.CreateGroupResCode.Failure_GroupNameNotUnique:
                    EWM.MessageBox("You have previously created the Group, " + GroupName + ".\r\nEach of your groups must have a unique name.\r\nPlease type in a different name.", "Group Name In Use", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                case Grouper.Network.UsersService.CreateGroupResCode.Failure_MaxGroupsReached:
                    EWM.MessageBox("You have reached the maximum number of groups.\r\nConsider deleting inactive groups first.", "Can Not Create Group", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                // Any other result code fails without a message.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles clicks on the "More Information" text region.
        /// </summary>
        private void informationClick(object sender, EventArgs e)
        {
            App.AppInstance.Commands.BrowseSiteCommand("support/grouplisting.aspx");
        }
    }
}
