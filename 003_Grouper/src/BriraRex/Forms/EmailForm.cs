/*
 * Shows a dialog for sending a short message in one of two modes and hands the result to the
 * application's command layer. EmailUser sets up a message to one user: it hides the member list,
 * shrinks the form and shows that user's image. EmailGroup fills a multi-select list with the
 * group's other members whose email settings include the chosen kind of message, and preselects
 * them. The group field doubles as the mode flag: null means the user path, anything else the
 * group path. Changing the list selection rebuilds the address line through
 * SetAddressBoxFromMembers, and closing with OK in group mode is refused while no member is
 * selected. SendEmail is never called from inside the form; it reads the subject, message and
 * selection and sends them with the stored emailType.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Controls.UI2;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Sharing;
using Grouper.WebServiceClientUtils;

namespace BriraRex.Forms
{
    /// <summary>
    /// Dialog whose OK button is relabelled Send; one of EmailUser or EmailGroup must be called to
    /// configure it before SendEmail has anything to work with.
    /// </summary>
    public class EmailForm : GButtonDialog
    {
        #region Member Variables
        private Grouper.CustomControls.GrouperBox grouperBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Grouper.CustomControls.GTextBox subjectTextbox;
        private Grouper.CustomControls.GTextBox messageTextbox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel imagePlaceHolder;
        private System.Windows.Forms.ListBox membersList;
        private System.Windows.Forms.Label label4;
        private Grouper.CustomControls.GrouperBox groupMemberArea;
        private Grouper.CustomControls.ListControlEmbellisher memberListEmbellisher;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Null after EmailUser and set after EmailGroup; SendEmail and OnClosing use it to tell
        /// the two modes apart.
        /// </summary>
        protected Group group;
        protected User user;
        /// <summary>
        /// Loaded once in the constructor and swapped per row by OnMembersListGetItem, so selected
        /// rows draw with the checked image.
        /// </summary>
        protected Image checkedImage;
        protected Image uncheckedImage;
        private TextRegion addressText;
        private Panel addressPanel;
        /// <summary>
        /// Created only by EmailGroup, so OnChangeGroupImage and the selection handler rely on the
        /// group path having run.
        /// </summary>
        protected GroupImageSelector groupImageSelector;
        private MenuItem selectAllMenuItem;
        private MenuItem clearSelectionsMenuItem;
        private ContextMenu membersContextMenu;
        private BitmapButton groupImageChangeButton;
        private ValidatorRequiredText validatorRequiredText1;
        private ValidatorRequiredText validatorRequiredText2;
        private TextValidator textValidator1;
        private TextValidator textValidator2;
        private Label linkMessage;
        /// <summary>
        /// Created only by EmailUser and shown in the same placeholder the group selector would
        /// use.
        /// </summary>
        protected UserImageSelector userImageSelector;
        #endregion

        #region Properties
        /// <summary>
        /// Get the group this email is associated with if any.
        /// </summary>
        public Group Group
        {
            get { return group; }
        }

        /// <summary>
        /// Get the parameter user given.
        /// </summary>
        public User User
        {
            get { return user; }
        }

        /// <summary>
        /// Get or set the mini-mail message box.
        /// </summary>
        public string Message
        {
            get { return messageTextbox.Text; }
            set { messageTextbox.Text = value; }
        }

        /// <summary>
        /// Get or set the subject box.
        /// </summary>
        public string Subject
        {
            // Write-only; sending reads subjectTextbox directly.
            set { subjectTextbox.Text = value; }
        }

        #endregion

        /// <summary>
        /// Prepare the address textbox based on the list items the user selected.
        /// </summary>
        protected void SetAddressBoxFromMembers()
        {
            // Both strings start empty, so an empty selection clears the address text and its
            // tooltip.
            string addresses = string.Empty;
            string tips = string.Empty;

            foreach (EmailMemberItem emi in membersList.SelectedItems)
            {
                // The separator goes before every item except the first; for two members shown as
                // A and B the result is "A;B" in the box and A and B on separate lines in the
                // tooltip.
                if (addresses.Length > 0)
                {
                    addresses += ";";
                    tips += "\n";
                }
                addresses += emi.ToString();
                tips += emi.ToString();
            }

            addressText.Text = addresses;
            addressText.TooltipText = tips;
        }

        /// <summary>
        /// Set by EmailUser or EmailGroup; EmailGroup uses it as a bit mask to filter members, and
        /// sending passes it on as an int.
        /// </summary>
        private EmailFlags emailType;

        #region Constructor
        public EmailForm()
        {
            InitializeComponent();
            checkedImage = global::Resources.Manager.GetBitmap("InviteDown.png");
            uncheckedImage = global::Resources.Manager.GetBitmap("InviteUp.png");
            // The base dialog's OK button gets the label Send, with S as its access key.
            EnableOK("&Send");
        }
        #endregion

        #region Disposal
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The container owns the embellisher and text validators built with it in
                // InitializeComponent, so disposing it releases them too.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Public Interface

        public void EmailUser(User u)
        {
            // Passing no file list leads to the plain Mini Mail defaults below.
            EmailUser(u, null);
        }

        public void EmailUser(User u, ArrayList files)
        {
            // Clearing group puts the form in single-user mode for SendEmail and OnClosing.
            group = null;
            user = u;
            this.emailType = EmailFlags.PersonalText;

            groupMemberArea.Enabled = false;
            groupMemberArea.Visible = false;
            addressText.Text = new EmailMemberItem(user).ToString();

            userImageSelector = new UserImageSelector();
            userImageSelector.AllowBrowse = false;
            userImageSelector.AllowSelection = false;
            userImageSelector.Dock = DockStyle.Fill;
            userImageSelector.BackColor = Color.Transparent;
            userImageSelector.ImageSize = new Size(100, 100);
            userImageSelector.Name = "userImageSelector";
            userImageSelector.SelectedIndex = -1;

            imagePlaceHolder.Controls.Add(this.userImageSelector);
            userImageSelector.ConfigureFor(user); //need this so selector knows what user to update image for.
            // The member area is hidden, so the form loses its height, and the top box is anchored
            // at the bottom as well so it stretches to fill the window.
            this.Height = this.Height - this.groupMemberArea.Height;
            this.grouperBox1.Anchor = (this.grouperBox1.Anchor | AnchorStyles.Bottom);
            userImageSelector.TooltipText = string.Format("Profile Image for {0}", user.Nickname);
            this.groupImageChangeButton.Visible = this.groupImageChangeButton.Enabled = false;
            // With attached items, the subject names the group of the first item only; a single
            // item is called a folder when it is an IBrowseFolder and a file otherwise.
            if (files != null && files.Count > 0)
            {
                if (files.Count == 1)
                {
                    string itemType = (files[0] is IBrowseFolder ? "folder" : "file");
                    subjectTextbox.DefaultText = "Check out this " + itemType + " in the group " + (files[0] as IBrowseItem).Group.Name;
                    messageTextbox.DefaultText = "Check out this great " + itemType;
                    linkMessage.Visible = true;
                    linkMessage.Text = "A link to the " + itemType + " will be included with the message.";
                }
                else
                {
                    subjectTextbox.DefaultText = "Check out these files in the group " + (files[0] as IBrowseItem).Group.Name;
                    messageTextbox.DefaultText = "Check out these great files";
                    linkMessage.Visible = true;
                    linkMessage.Text =  "Links to the files will be included with the message.";
                }
            }
            else
            {
                messageTextbox.DefaultText = "";
                subjectTextbox.DefaultText = "Mini Mail";
            }
        }

        public enum GroupCommunicationType
        {
            MiniMail,
            NewFilesShared,
            SendFileLink
        }

        public void EmailGroup(Group g, User u, EmailForm.GroupCommunicationType gct)
        {
            // A null group or user leaves the form unconfigured without any error.
            if (g == null)
            {
                return;
            }

            if (u == null)
            {
                return;
            }

            // File links and new-file notices count as announcements and everything else as group
            // text; the same value both filters recipients and is sent with the message.
            switch (gct)
            {
                case EmailForm.GroupCommunicationType.SendFileLink:
                case EmailForm.GroupCommunicationType.NewFilesShared:
                    this.emailType = EmailFlags.GroupAnnounce;
                    break;
                default:
                    this.emailType = EmailFlags.GroupText;
                    break;
            }

            group = g;
            user = u;
            // Worked out once: only the group's creator may browse for or pick a new group image,
            // and only they see the change button.
            bool currentUserIsGroupOwner = u.IsCreatorOf(g);

            foreach (User groupMember in group.Users)
            {
                // The sender is never listed as a recipient.
                if (groupMember == user)
                {
                    continue;
                }
                // A member is listed only when their settings contain every bit of emailType, not
                // just some of them.
                bool isMarkedForCommunicationType = ((groupMember.EmailSettings & emailType) == emailType);

                if (isMarkedForCommunicationType == false)
                    continue;

                EmailMemberItem emi = new EmailMemberItem(groupMember);
                // Selecting each item as it is added raises SelectedIndexChanged, which rebuilds
                // the address box each time.
                membersList.SetSelected(membersList.Items.Add(emi), true);
            }

            // Called again because, when no member qualifies, no selection event fires.
            SetAddressBoxFromMembers();

            groupImageSelector = new GroupImageSelector();
            groupImageSelector.AllowBrowse = currentUserIsGroupOwner;
            groupImageSelector.AllowSelection = currentUserIsGroupOwner;
            groupImageSelector.Dock = DockStyle.Fill;
            groupImageSelector.BackColor = Color.Transparent;
            groupImageSelector.ImageSize = new Size(100, 100);
            groupImageSelector.Name = "groupImageSelector";
            groupImageSelector.SelectedIndex = -1;

            imagePlaceHolder.Controls.Add(this.groupImageSelector);

            this.groupImageChangeButton.Visible = currentUserIsGroupOwner;
            groupImageSelector.ConfigureFor(group); //need this so selector knows what group to update image for.
            groupImageSelector.TooltipText = string.Format("Group Image for {0}", group.Name);
            groupImageSelector.OnSelectionChanged += new ImageSelector.SelectionChanged(groupImageSelector_OnSelectionChanged);

            switch (gct)
            {
                case EmailForm.GroupCommunicationType.NewFilesShared:
                    messageTextbox.Text = "I've shared new files in the group, " + group.Name + ". Click on the link to check them out.\n";
                    // DateTime ticks are 100 ns, so subtracting 3,000,000,000 ticks starts the
                    // query 300 seconds before now, in UTC.
                    DateTime startDate = new DateTime(DateTime.UtcNow.Ticks - (long) 3000000000);
                    // The link is built for the application's current user rather than the u
                    // parameter and is appended after the introductory line.
                    this.messageTextbox.Text += GURLHelper.Create(new SharedBetweenQuery(startDate, new TimeSpan(0, 10, 0)), App.AppInstance.CurrentUser, group, null);
                    subjectTextbox.Text = "I've shared new files";
                    linkMessage.Visible = true;
                    linkMessage.Text = "Links to the files will be included with the message.";
                    break;
                case EmailForm.GroupCommunicationType.SendFileLink:
                    subjectTextbox.Text = "Check out this file in group " + group.Name;
                    messageTextbox.Text = "Check out this great file";
                    linkMessage.Visible = true;
                    linkMessage.Text = "A link to the file will be included with the message.";
                    break;
                case EmailForm.GroupCommunicationType.MiniMail:
                default:
                    messageTextbox.Text = "";
                    subjectTextbox.Text = "Mini Mail";
                    break;
            }
        }

        #region Interface
        private void SendGroupEmail()
        {
            // Recipients are the rows still selected in the list when sending, not the members
            // chosen when the form was filled.
            ICollection recipients = GetUsers();

            if (recipients.Count == 0)
            {
                return;
            }

            App.AppInstance.Commands.SendGroupEmail(group, recipients, subjectTextbox.Text, messageTextbox.Text, (int) this.emailType);
        }

        private void SendUserEmail()
        {
            // The null check also covers a result that is not an ArrayList, and with no shared
            // group nothing is sent.
            ArrayList userGroups = user.GetCommonGroups(App.AppInstance.CurrentUser) as ArrayList;

            if (userGroups == null || userGroups.Count == 0)
            {
                return;
            }

            // The first shared group is the one the message is sent through.
            Group g = userGroups[0] as Group;

            App.AppInstance.Commands.SendGroupEmail(g, user, subjectTextbox.Text, messageTextbox.Text, (int) this.emailType);
        }

        /// <summary>
        /// Dispatches on the mode set by EmailUser or EmailGroup; both paths return silently when
        /// there is nobody or no group to send to.
        /// </summary>
        public void SendEmail()
        {
            if (group == null)
            {
                SendUserEmail();
            }
            else
            {
                SendGroupEmail();
            }
        }

        private ICollection GetUsers()
        {
            ArrayList ics = new ArrayList();

            foreach (EmailMemberItem emi in membersList.SelectedItems)
            {
                ics.Add(emi.user);
            }

            return ics;
        }
        #endregion
        #endregion


        #region Initialization
        /// <summary>
        /// Layout for the dialog; each text box's Tag points to its required-text validator, both
        /// text boxes share DoKeyDown, and MultiSimple selection makes each click toggle a member
        /// on or off.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.subjectTextbox = new Grouper.CustomControls.GTextBox();
            this.validatorRequiredText1 = new Grouper.CustomControls.ValidatorRequiredText();
            this.messageTextbox = new Grouper.CustomControls.GTextBox();
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.groupImageChangeButton = new Grouper.CustomControls.BitmapButton();
            this.addressPanel = new System.Windows.Forms.Panel();
            this.addressText = new Grouper.CustomControls.TextRegion();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.imagePlaceHolder = new System.Windows.Forms.Panel();
            this.validatorRequiredText2 = new Grouper.CustomControls.ValidatorRequiredText();
            this.membersContextMenu = new System.Windows.Forms.ContextMenu();
            this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
            this.clearSelectionsMenuItem = new System.Windows.Forms.MenuItem();
            this.memberListEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
            this.textValidator1 = new BriraRex.Controls.UI2.TextValidator(this.components);
            this.textValidator2 = new BriraRex.Controls.UI2.TextValidator(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.groupMemberArea = new Grouper.CustomControls.GrouperBox();
            this.membersList = new System.Windows.Forms.ListBox();
            this.label4 = new System.Windows.Forms.Label();
            this.linkMessage = new System.Windows.Forms.Label();
            this.grouperBox1.SuspendLayout();
            this.addressPanel.SuspendLayout();
            this.groupMemberArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // subjectTextbox
            // 
            this.subjectTextbox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.subjectTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.subjectTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.subjectTextbox.Location = new System.Drawing.Point(128, 92);
            this.subjectTextbox.MaxLength = 100;
            this.subjectTextbox.Name = "subjectTextbox";
            this.subjectTextbox.Size = new System.Drawing.Size(428, 21);
            this.subjectTextbox.TabIndex = 4;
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
            // messageTextbox
            // 
            this.messageTextbox.AcceptsReturn = true;
            this.messageTextbox.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.messageTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.messageTextbox.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.messageTextbox.Location = new System.Drawing.Point(127, 136);
            this.messageTextbox.MaxLength = WM_GROUPER_ACTIVATE_GDIALOG;
            this.messageTextbox.Multiline = true;
            this.messageTextbox.Name = "messageTextbox";
            this.messageTextbox.Size = new System.Drawing.Size(428, 56);
            this.messageTextbox.TabIndex = 6;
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
            // grouperBox1
            // 
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add(this.groupImageChangeButton);
            this.grouperBox1.Controls.Add(this.addressPanel);
            this.grouperBox1.Controls.Add(this.imagePlaceHolder);
            this.grouperBox1.Controls.Add(this.messageTextbox);
            this.grouperBox1.Controls.Add(this.label3);
            this.grouperBox1.Controls.Add(this.subjectTextbox);
            this.grouperBox1.Controls.Add(this.label2);
            this.grouperBox1.Controls.Add(this.label1);
            this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.grouperBox1.Location = new System.Drawing.Point(12, 12);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(570, 208);
            this.grouperBox1.TabIndex = 258;
            this.grouperBox1.Text = "Personal Message";
            // 
            // groupImageChangeButton
            // 
            this.groupImageChangeButton.BackColor = System.Drawing.Color.Transparent;
            this.groupImageChangeButton.CapInset = 2;
            this.groupImageChangeButton.ForceDown = false;
            this.groupImageChangeButton.Location = new System.Drawing.Point(16, 133);
            this.groupImageChangeButton.Name = "groupImageChangeButton";
            this.groupImageChangeButton.PictureID = "UbtnProfileArrow.png";
            this.groupImageChangeButton.Size = new System.Drawing.Size(18, 16);
            this.groupImageChangeButton.TabIndex = 9;
            this.groupImageChangeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int) (((byte) (105)))), ((int) (((byte) (105)))), ((int) (((byte) (105)))));
            this.groupImageChangeButton.UserClicked += new System.EventHandler(this.OnChangeGroupImage);
            // 
            // addressPanel
            // 
            this.addressPanel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.addressPanel.BackColor = System.Drawing.Color.White;
            this.addressPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.addressPanel.Controls.Add(this.addressText);
            this.addressPanel.Location = new System.Drawing.Point(129, 47);
            this.addressPanel.Name = "addressPanel";
            this.addressPanel.Size = new System.Drawing.Size(428, 21);
            this.addressPanel.TabIndex = 8;
            this.addressPanel.Tag = this.validatorRequiredText1;
            // 
            // addressText
            // 
            this.addressText.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (223)))), ((int) (((byte) (225)))), ((int) (((byte) (227)))));
            this.addressText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.addressText.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.addressText.HAlign = System.Drawing.StringAlignment.Near;
            this.addressText.HoverFont = null;
            this.addressText.ImageBorder = 2;
            this.addressText.ImageSize = new System.Drawing.Size(0, 0);
            this.addressText.Location = new System.Drawing.Point(0, 0);
            this.addressText.Name = "addressText";
            this.addressText.RollOver = false;
            this.addressText.Size = new System.Drawing.Size(426, 19);
            this.addressText.StringTrimming = System.Drawing.StringTrimming.Character;
            this.addressText.TabIndex = 259;
            this.addressText.Text = "";
            this.addressText.TextColor = System.Drawing.Color.Black;
            this.addressText.TextColorDisabled = System.Drawing.Color.LightGray;
            this.addressText.TextColorHover = System.Drawing.Color.White;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.label2.Location = new System.Drawing.Point(126, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "&Subject:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.label3.Location = new System.Drawing.Point(124, 119);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 17);
            this.label3.TabIndex = 5;
            this.label3.Text = "&Message:";
            // 
            // imagePlaceHolder
            // 
            this.imagePlaceHolder.BackColor = System.Drawing.Color.White;
            this.imagePlaceHolder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.imagePlaceHolder.Location = new System.Drawing.Point(15, 30);
            this.imagePlaceHolder.Name = "imagePlaceHolder";
            this.imagePlaceHolder.Size = new System.Drawing.Size(102, 102);
            this.imagePlaceHolder.TabIndex = 7;
            // 
            // textValidator1
            // 
            this.textValidator1.Validatee = this.subjectTextbox;
            // 
            // textValidator2
            // 
            this.textValidator2.Validatee = this.messageTextbox;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.label1.Location = new System.Drawing.Point(127, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(22, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "To:";
            // 
            // groupMemberArea
            // 
            this.groupMemberArea.BackColor = System.Drawing.Color.Transparent;
            this.groupMemberArea.Controls.Add(this.membersList);
            this.groupMemberArea.Controls.Add(this.label4);
            this.groupMemberArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupMemberArea.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.groupMemberArea.Location = new System.Drawing.Point(12, 220);
            this.groupMemberArea.Name = "groupMemberArea";
            this.groupMemberArea.Size = new System.Drawing.Size(570, 138);
            this.groupMemberArea.TabIndex = 9;
            this.groupMemberArea.Text = "Group Members";
            // 
            // membersList
            // 
            this.membersList.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.membersList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.membersList.ContextMenu = this.membersContextMenu;
            this.membersList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.membersList.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.membersList.ForeColor = System.Drawing.Color.Black;
            this.membersList.IntegralHeight = false;
            this.membersList.ItemHeight = 15;
            this.membersList.Location = new System.Drawing.Point(13, 37);
            this.membersList.Name = "membersList";
            this.membersList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.membersList.Size = new System.Drawing.Size(542, 88);
            this.membersList.TabIndex = 267;
            this.membersList.SelectedIndexChanged += new System.EventHandler(this.OnMemberSelectionsChanged);
            // 
            // membersContextMenu
            // 
            this.membersContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.selectAllMenuItem,
            this.clearSelectionsMenuItem});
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
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.label4.Location = new System.Drawing.Point(12, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(533, 17);
            this.label4.TabIndex = 266;
            this.label4.Text = "Select the members to receive this email message. ( Click a member to select or u" +
    "nselect them )";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // memberListEmbellisher
            // 
            this.memberListEmbellisher.ItemSize = new System.Drawing.Size(23, 23);
            this.memberListEmbellisher.ListControl = this.membersList;
            this.memberListEmbellisher.TextColor = System.Drawing.Color.Black;
            this.memberListEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.OnMembersListGetItem);
            // 
            // linkMessage
            // 
            this.linkMessage.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkMessage.AutoSize = true;
            this.linkMessage.BackColor = System.Drawing.Color.Transparent;
            this.linkMessage.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.linkMessage.Location = new System.Drawing.Point(24, 375);
            this.linkMessage.Name = "linkMessage";
            this.linkMessage.Size = new System.Drawing.Size(293, 17);
            this.linkMessage.TabIndex = 267;
            this.linkMessage.Text = "A link to the file(s) will be included with the message.";
            this.linkMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkMessage.Visible = false;
            // 
            // EmailForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(594, 406);
            this.Controls.Add(this.groupMemberArea);
            this.Controls.Add(this.linkMessage);
            this.Controls.Add(this.grouperBox1);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte) (0)));
            this.MinimumSize = new System.Drawing.Size(593, 426);
            this.Name = "EmailForm";
            this.Text = "Grouper Mini-Mail";
            this.Controls.SetChildIndex(this.grouperBox1, 0);
            this.Controls.SetChildIndex(this.linkMessage, 0);
            this.Controls.SetChildIndex(this.groupMemberArea, 0);
            this.grouperBox1.ResumeLayout(false);
            this.addressPanel.ResumeLayout(false);
            this.groupMemberArea.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


        #region Control Events
        private void OnMembersListGetItem(object sender, DrawItemEventArgs e, ref string s, ref Image i)
        {
            // The embellisher asks for each row's text and image while drawing, and e.Index
            // selects the list item being drawn.
            EmailMemberItem emi = membersList.Items[e.Index] as EmailMemberItem;

            s = emi.ToString();

            i = ((e.State & DrawItemState.Selected) != 0) ? checkedImage : uncheckedImage;
        }

        private void OnMemberSelectionsChanged(object sender, EventArgs e)
        {
            // Keeps the To line in step with every click, select all and clear.
            SetAddressBoxFromMembers();
        }

        private void OnPopupMembersContextMenu(object sender, EventArgs e)
        {
            // Select All is offered only while some member is unselected, and Clear only while at
            // least one is selected.
            selectAllMenuItem.Enabled = (membersList.SelectedItems.Count != membersList.Items.Count);
            clearSelectionsMenuItem.Enabled = (membersList.SelectedItems.Count > 0);
        }

        private void OnSelectAllMembers(object sender, EventArgs e)
        {
            // Each SetSelected call raises the selection event, so the address box is rebuilt once
            // per item.
            for (int i = 0; i < membersList.Items.Count; i++)
            {
                membersList.SetSelected(i, true);
            }
        }

        private void OnClearAllMembers(object sender, EventArgs e)
        {
            for (int i = 0; i < membersList.Items.Count; i++)
            {
                membersList.SetSelected(i, false);
            }
        }

        private void OnChangeGroupImage(object sender, EventArgs e)
        {
            // Opens the image selection at the centre of the group image selector; the button is
            // visible only to the group creator in group mode.
            groupImageSelector.RunSelection(groupImageSelector.ClientRectangle.Width/ 2, groupImageSelector.ClientRectangle.Height / 2);
        }

        private void groupImageSelector_OnSelectionChanged(ImageSelector sender)
        {
            // A newly picked image is saved to the group straight away, before and regardless of
            // whether the message is sent.
            groupImageSelector.PersistImage(group);
            BriraRex.Forms.PopupFormManager.Singleton.QueuePopup(new PopupRequest("Group Profile Image Updated."));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handler runs first, and if it cancels the close, nothing more is checked.
            base.OnClosing(e);

            if (e.Cancel)
            {
                return;
            }

            // Only an OK close is checked, so Cancel always closes.
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            // Only group mode needs a selection; in user mode the single recipient is fixed.
            if (group != null)
            {
                ICollection recipients = GetUsers();

                if (recipients.Count == 0)
                {
                    EWM.MessageBox("Please select one or more members from the list an try again.", "Can not send", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Cancelling keeps the dialog open so the user can pick members and press Send
                    // again.
                    e.Cancel = true;
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// Shared by the subject and message boxes; Ctrl with V, X, C or Z runs paste, cut, copy or
        /// undo on whichever box raised the event.
        /// </summary>
        private void DoKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.V)
                {
                    ((TextBox) sender).Paste();
                }
                if (e.KeyCode == System.Windows.Forms.Keys.X)
                {
                    ((TextBox) sender).Cut();
                }
                if (e.KeyCode == System.Windows.Forms.Keys.C)
                {
                    ((TextBox) sender).Copy();
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Z)
                {
                    ((TextBox) sender).Undo();
                }
            }
        }
    }
}
