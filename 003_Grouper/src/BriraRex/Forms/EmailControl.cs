/*
 * Shows a user's email notification settings as checkboxes and converts between the boxes and an
 * EmailFlags bit set. Init loads the user's EmailSettings into the boxes. GetFlags builds a bit
 * set back from the boxes, and ProfileChanged and UpdateEmailSettings use it to compare with the
 * stored value or write it back while keeping the stored Valid bits. The receive-email box decides
 * whether the other notification boxes are enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using Grouper.WebServiceClientUtils;

namespace BriraRex.Forms
{
    public class EmailControl : BriraRex.Forms.BaseControl
    {
        private Grouper.CustomControls.GrouperBox grouperBox1;
        private System.Windows.Forms.CheckBox personalTextCheckbox;
        private System.Windows.Forms.CheckBox memberReceiveJoinCheckbox;
        private System.Windows.Forms.CheckBox canReceiveCheckbox;
        private System.Windows.Forms.CheckBox groupTextCheckbox;
        private System.Windows.Forms.CheckBox ownerReceiveJoinCheckbox;
        private CheckBox webInviteBox;
        private TextRegion textRegion1;
        private GrouperBox grouperBox2;
        private CheckBox groupAnnounceCheckbox;
        private System.ComponentModel.Container components = null;

        public EmailControl()
        {
            InitializeComponent();
        }

        public override void Init(OptionsDialog optionsDialog)
        {
            base.Init(optionsDialog);

            EmailFlags flags = optionsDialog.User.EmailSettings;

            this.personalTextCheckbox.Checked = ((flags & EmailFlags.PersonalText) != 0);
            this.ownerReceiveJoinCheckbox.Checked = ((flags & EmailFlags.OwnerReceiveLeaveJoin) != 0);
            this.memberReceiveJoinCheckbox.Checked = ((flags & EmailFlags.MemberReceiveLeaveJoin) != 0);
            this.groupTextCheckbox.Checked = ((flags & EmailFlags.GroupText) != 0);
            this.groupAnnounceCheckbox.Checked = ((flags & EmailFlags.GroupAnnounce) != 0);
            this.canReceiveCheckbox.Checked = ((flags & EmailFlags.CanReceive) != 0);
            // The web invite box is inverted: a stored DisallowWebInvite bit leaves it unchecked,
            // and GetFlags sets that bit again only when the box is unchecked.
            this.webInviteBox.Checked = ((flags & EmailFlags.DisallowWebInvite) == 0);

            // Setting Checked raises CheckedChanged only when the value actually changes, so
            // enabled states are synced here explicitly for the case where canReceiveCheckbox
            // keeps its default.
            EnableEmailOptions();
        }

        /// <summary>
        /// Starts from None and ORs in one bit per checked box, so Valid is never produced here.
        /// Disabled or hidden boxes still contribute their Checked state.
        /// </summary>
        protected EmailFlags GetFlags()
        {
            EmailFlags flags = EmailFlags.None;

            if (this.groupAnnounceCheckbox.Checked)
            {
                flags |= EmailFlags.GroupAnnounce;
            }

            if (this.groupTextCheckbox.Checked)
            {
                flags |= EmailFlags.GroupText;
            }

            if (this.memberReceiveJoinCheckbox.Checked)
            {
                flags |= EmailFlags.MemberReceiveLeaveJoin;
            }

            if (this.ownerReceiveJoinCheckbox.Checked)
            {
                flags |= EmailFlags.OwnerReceiveLeaveJoin;
            }

            if (this.personalTextCheckbox.Checked)
            {
                flags |= EmailFlags.PersonalText;
            }

            if (this.canReceiveCheckbox.Checked)
            {
                flags |= EmailFlags.CanReceive;
            }

            if (!this.webInviteBox.Checked)
            {
                flags |= EmailFlags.DisallowWebInvite;
            }

            return flags;
        }

        public EmailFlags EmailSettings
        {
            get
            {
                return GetFlags();
            }
        }

        public bool ProfileChanged()
        {
            // Valid is masked off the stored value because GetFlags cannot produce it. For
            // example, stored CanReceive|Valid with only the receive box checked gives CanReceive
            // on both sides, so nothing has changed.
            return (GetFlags() != (this._optionsDialog.User.EmailSettings & ~EmailFlags.Valid));
        }

        public void UpdateEmailSettings()
        {
            // Only the stored Valid bits survive; every other bit is replaced by the checkbox
            // state.
            this._optionsDialog.User.EmailSettings = GetFlags() | (this._optionsDialog.User.EmailSettings & EmailFlags.Valid);
        }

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

        private void InitializeComponent()
        {
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.webInviteBox = new System.Windows.Forms.CheckBox();
            this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
            this.memberReceiveJoinCheckbox = new System.Windows.Forms.CheckBox();
            this.groupAnnounceCheckbox = new System.Windows.Forms.CheckBox();
            this.groupTextCheckbox = new System.Windows.Forms.CheckBox();
            this.personalTextCheckbox = new System.Windows.Forms.CheckBox();
            this.ownerReceiveJoinCheckbox = new System.Windows.Forms.CheckBox();
            this.canReceiveCheckbox = new System.Windows.Forms.CheckBox();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.grouperBox1.SuspendLayout();
            this.grouperBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grouperBox1
            // 
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add(this.webInviteBox);
            this.grouperBox1.Controls.Add(this.grouperBox2);
            this.grouperBox1.Controls.Add(this.canReceiveCheckbox);
            this.grouperBox1.Controls.Add(this.textRegion1);
            this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.grouperBox1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.grouperBox1.Location = new System.Drawing.Point(0, 0);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(393, 448);
            this.grouperBox1.TabIndex = 0;
            this.grouperBox1.Text = "Email";
            // 
            // webInviteBox
            // 
            this.webInviteBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.webInviteBox.BackColor = System.Drawing.Color.White;
            this.webInviteBox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.webInviteBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.webInviteBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.webInviteBox.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.webInviteBox.Location = new System.Drawing.Point(12, 86);
            this.webInviteBox.Name = "webInviteBox";
            this.webInviteBox.Size = new System.Drawing.Size(369, 38);
            this.webInviteBox.TabIndex = 20;
            this.webInviteBox.Text = "Allow people viewing my profile on the web to invite me to a group.";
            this.webInviteBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // grouperBox2
            // 
            this.grouperBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox2.Controls.Add(this.memberReceiveJoinCheckbox);
            this.grouperBox2.Controls.Add(this.groupAnnounceCheckbox);
            this.grouperBox2.Controls.Add(this.groupTextCheckbox);
            this.grouperBox2.Controls.Add(this.personalTextCheckbox);
            this.grouperBox2.Controls.Add(this.ownerReceiveJoinCheckbox);
            this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.grouperBox2.Location = new System.Drawing.Point(12, 126);
            this.grouperBox2.Name = "grouperBox2";
            this.grouperBox2.Size = new System.Drawing.Size(369, 161);
            this.grouperBox2.TabIndex = 19;
            this.grouperBox2.Text = "Email me when a member:";
            // 
            // memberReceiveJoinCheckbox
            // 
            this.memberReceiveJoinCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.memberReceiveJoinCheckbox.BackColor = System.Drawing.Color.White;
            this.memberReceiveJoinCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.memberReceiveJoinCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.memberReceiveJoinCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.memberReceiveJoinCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.memberReceiveJoinCheckbox.Location = new System.Drawing.Point(12, 129);
            this.memberReceiveJoinCheckbox.Name = "memberReceiveJoinCheckbox";
            this.memberReceiveJoinCheckbox.Size = new System.Drawing.Size(339, 26);
            this.memberReceiveJoinCheckbox.TabIndex = 2;
            this.memberReceiveJoinCheckbox.Text = "Joins or leaves a group I am a member of.";
            this.memberReceiveJoinCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.memberReceiveJoinCheckbox.Visible = false;
            // 
            // groupAnnounceCheckbox
            // 
            this.groupAnnounceCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.groupAnnounceCheckbox.BackColor = System.Drawing.Color.White;
            this.groupAnnounceCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.groupAnnounceCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupAnnounceCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.groupAnnounceCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.groupAnnounceCheckbox.Location = new System.Drawing.Point(12, 103);
            this.groupAnnounceCheckbox.Name = "groupAnnounceCheckbox";
            this.groupAnnounceCheckbox.Size = new System.Drawing.Size(339, 26);
            this.groupAnnounceCheckbox.TabIndex = 5;
            this.groupAnnounceCheckbox.Text = "Announces new content in one of my groups";
            this.groupAnnounceCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // groupTextCheckbox
            // 
            this.groupTextCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.groupTextCheckbox.BackColor = System.Drawing.Color.White;
            this.groupTextCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.groupTextCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupTextCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.groupTextCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.groupTextCheckbox.Location = new System.Drawing.Point(12, 77);
            this.groupTextCheckbox.Name = "groupTextCheckbox";
            this.groupTextCheckbox.Size = new System.Drawing.Size(339, 26);
            this.groupTextCheckbox.TabIndex = 4;
            this.groupTextCheckbox.Text = "Sends a mini-mail to one of my groups";
            this.groupTextCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // personalTextCheckbox
            // 
            this.personalTextCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.personalTextCheckbox.BackColor = System.Drawing.Color.White;
            this.personalTextCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.personalTextCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.personalTextCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.personalTextCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.personalTextCheckbox.Location = new System.Drawing.Point(12, 51);
            this.personalTextCheckbox.Name = "personalTextCheckbox";
            this.personalTextCheckbox.Size = new System.Drawing.Size(339, 26);
            this.personalTextCheckbox.TabIndex = 3;
            this.personalTextCheckbox.Text = "Sends me a mini-mail";
            this.personalTextCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // ownerReceiveJoinCheckbox
            // 
            this.ownerReceiveJoinCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.ownerReceiveJoinCheckbox.BackColor = System.Drawing.Color.White;
            this.ownerReceiveJoinCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ownerReceiveJoinCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ownerReceiveJoinCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.ownerReceiveJoinCheckbox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.ownerReceiveJoinCheckbox.Location = new System.Drawing.Point(12, 25);
            this.ownerReceiveJoinCheckbox.Name = "ownerReceiveJoinCheckbox";
            this.ownerReceiveJoinCheckbox.Size = new System.Drawing.Size(345, 26);
            this.ownerReceiveJoinCheckbox.TabIndex = 1;
            this.ownerReceiveJoinCheckbox.Text = "Joins or leaves a group I created.";
            this.ownerReceiveJoinCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // canReceiveCheckbox
            // 
            this.canReceiveCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.canReceiveCheckbox.BackColor = System.Drawing.Color.White;
            this.canReceiveCheckbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.canReceiveCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.canReceiveCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.canReceiveCheckbox.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.canReceiveCheckbox.Location = new System.Drawing.Point(12, 55);
            this.canReceiveCheckbox.Name = "canReceiveCheckbox";
            this.canReceiveCheckbox.Size = new System.Drawing.Size(339, 22);
            this.canReceiveCheckbox.TabIndex = 0;
            this.canReceiveCheckbox.Text = "Receive emails from Grouper";
            this.canReceiveCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.canReceiveCheckbox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            // 
            // textRegion1
            // 
            this.textRegion1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Bottom)));
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Enabled = false;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.Location = new System.Drawing.Point(12, 22);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.Size = new System.Drawing.Size(369, 33);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Word;
            this.textRegion1.TabIndex = 18;
            this.textRegion1.Text = "Grouper sends you email to enhance your experience.";
            this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // EmailControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.Controls.Add(this.grouperBox1);
            this.Name = "EmailControl";
            this.Size = new System.Drawing.Size(393, 448);
            this.grouperBox1.ResumeLayout(false);
            this.grouperBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Only toggles Enabled and leaves Checked alone, so unticking receive keeps the
        /// sub-options' bits in GetFlags. SuspendLayout and ResumeLayout batch the layout passes
        /// for these changes.
        /// </summary>
        private void EnableEmailOptions()
        {
            this.SuspendLayout();

            if (this.canReceiveCheckbox.Checked == false)
            {
                // Disable all children
                this.personalTextCheckbox.Enabled = false;
                this.groupTextCheckbox.Enabled = false;
                this.memberReceiveJoinCheckbox.Enabled = false;
                this.ownerReceiveJoinCheckbox.Enabled = false;
                this.ownerReceiveJoinCheckbox.Enabled = false;
                this.groupAnnounceCheckbox.Enabled = false;
            }
            else
            {
                this.personalTextCheckbox.Enabled = true;
                this.groupTextCheckbox.Enabled = true;
                this.memberReceiveJoinCheckbox.Enabled = true;
                this.ownerReceiveJoinCheckbox.Enabled = true;
                this.ownerReceiveJoinCheckbox.Enabled = true;
                this.groupAnnounceCheckbox.Enabled = true;
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Only canReceiveCheckbox is wired to this handler, and the sender test ignores any other
        /// box.
        /// </summary>
        private void OnOptionChanged(object sender, EventArgs e)
        {
            if (sender as CheckBox == this.canReceiveCheckbox)
            {
                EnableEmailOptions();
            }
        }

    }
}
