using System;
using System.Windows.Forms;
using BriraRex.Core;

namespace BriraRex.Wizards {

	/// <summary>
	/// Displays an invite message
	/// </summary>
	public class InviteDetailsControl : WizardControl {
        private Label label2;
        private Grouper.CustomControls.GroupImageSelector groupImageSelector;
        private Grouper.CustomControls.UserImageSelector userImageSelector;
        private Grouper.CustomControls.GrouperBox senderBox;
        private Grouper.CustomControls.GrouperBox groupInfoBox;
        private Label senderInfo;
        private Label senderMessage;
        private Label groupName;
        private Label groupDescription;
        private Grouper.CustomControls.GrouperBox priterenBox1;
        private ToolTip messageToolTip;
        private ToolTip descToolTip;
        private bool _fDisplayLaterButton;

        private bool _fAccepted       = false;
        private Label allMembersLead;
        private bool  _fDeclined      = false;
        private System.ComponentModel.IContainer components = null;
		
        /// <summary>
        /// The third button's label reads _fDisplayLaterButton when the window is assigned. The
        /// constructor sets that flag, so it is settled before any window can be assigned.
        /// </summary>
        public override WizardWindow WizardWindow {
            set {  base.WizardWindow = value;

                value.ConfigureWizardButtons( new WizardButtonConfig[] { 
                                                              new WizardButtonConfig( false, false, DialogResult.None, null,   false, false, false ),
                                                              new WizardButtonConfig(  true,  true, DialogResult.None, "&Join", true, true , false),
                                                              new WizardButtonConfig(  true,  true, DialogResult.None, _fDisplayLaterButton ? "&Maybe Later" : "&Decline", false, false , true)
                                                          } );
            }
        }

        public bool Accepted {
            get { return _fAccepted; }
        }

        public bool Declined {
            get { return _fDeclined; }
        }

        /// <summary>
        /// Join is B2 and the third button is B3. Both set DialogResult.OK, so callers must read
        /// Accepted or Declined to tell them apart.
        /// </summary>
        protected override void Wizard_ButtonClickEvent( object sender, WizardWindow.ButtonClickEventArgs e ) {
            switch ( e.DialogButtons ) {
                case WizardWindow.DialogButtons.B2:
                    _fAccepted = true;
                    WizardWindow.DialogResult = DialogResult.OK;
                break;
                case WizardWindow.DialogButtons.B3:
                    // Set for "Maybe Later" as well as for "Decline", since both labels belong to
                    // the same button.
                    _fDeclined = true;
                    WizardWindow.DialogResult = DialogResult.OK;
                break;
            }
        }

		public InviteDetailsControl(BriraRex.Core.App app,
									  BriraRex.Core.InviteInfo info) : base(app) {
            App.FixFPU( );
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            Resizable = false;

            // Matches RequestedSize and Size set in InitializeComponent. Resizable is off, so the
            // layout assumes exactly 515x420.
            MaxSize = PreferredSize = new System.Drawing.Size(515,420);

            groupImageSelector.ConfigureFor( info );
            CaptionID = "HdrYI.png";
            userImageSelector.ConfigureFor( info );            
            string message = string.Format( "{0} has invited you to join the Group '{1}'. Click 'Join' to accept the invitation.", info.SenderNickname, info.GroupName  );
            senderInfo.Text = message;

            // A null, empty or whitespace-only message hides both the label and the box around it,
            // leaving no empty bubble. The tooltip repeats the full text because the 348x59 label
            // can clip it.
            if( info.Message != null && info.Message.Trim().Length > 0 ) {
                senderMessage.Text = info.Message;
                messageToolTip.SetToolTip( this.senderMessage, info.Message );
            }
            else {
                senderMessage.Visible = false;
                this.priterenBox1.Visible = false;
            }

            groupName.Text = info.GroupName;

            // When false, the label keeps the empty text it was created with.
            if( info.AllMembersLead ) {
                this.allMembersLead.Text = "All group members can invite new members to this group";
            }

            groupDescription.Text = info.GroupDescription;
            // The description label is 351x59, so a longer description is only readable in full
            // through the tooltip.
            this.descToolTip.SetToolTip( this.groupDescription, info.GroupDescription );

            // If the details have not been shown before, the third button offers "Maybe Later"
            // instead of "Decline".
            if( !info.DetailsDisplayed ) {
                _fDisplayLaterButton = true;
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.label2 = new System.Windows.Forms.Label();
            this.userImageSelector = new Grouper.CustomControls.UserImageSelector();
            this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
            this.senderBox = new Grouper.CustomControls.GrouperBox();
            this.priterenBox1 = new Grouper.CustomControls.GrouperBox();
            this.senderMessage = new System.Windows.Forms.Label();
            this.senderInfo = new System.Windows.Forms.Label();
            this.groupInfoBox = new Grouper.CustomControls.GrouperBox();
            this.allMembersLead = new System.Windows.Forms.Label();
            this.groupDescription = new System.Windows.Forms.Label();
            this.groupName = new System.Windows.Forms.Label();
            this.messageToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.descToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.senderBox.SuspendLayout();
            this.priterenBox1.SuspendLayout();
            this.groupInfoBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.TabIndex = 0;
            // 
            // userImageSelector
            // 
            this.userImageSelector.AllowBrowse = false;
            this.userImageSelector.AllowSelection = false;
            this.userImageSelector.BackColor = System.Drawing.Color.White;
            this.userImageSelector.ImageSize = new System.Drawing.Size(100, 100);
            this.userImageSelector.Location = new System.Drawing.Point(8, 22);
            this.userImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
            this.userImageSelector.Name = "userImageSelector";
            this.userImageSelector.SelectedIndex = -1;
            this.userImageSelector.Size = new System.Drawing.Size(75, 75);
            this.userImageSelector.TabIndex = 0;
            this.userImageSelector.Text = "userImageSelector";
            // 
            // groupImageSelector
            // 
            this.groupImageSelector.AllowBrowse = false;
            this.groupImageSelector.AllowSelection = false;
            this.groupImageSelector.BackColor = System.Drawing.Color.White;
            this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
            this.groupImageSelector.Location = new System.Drawing.Point(8, 24);
            this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
            this.groupImageSelector.Name = "groupImageSelector";
            this.groupImageSelector.SelectedIndex = -1;
            this.groupImageSelector.Size = new System.Drawing.Size(75, 75);
            this.groupImageSelector.TabIndex = 0;
            this.groupImageSelector.Text = "groupImageSelector";
            // 
            // senderBox
            // 
            this.senderBox.Controls.Add(this.priterenBox1);
            this.senderBox.Controls.Add(this.senderInfo);
            this.senderBox.Controls.Add(this.userImageSelector);
            this.senderBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.senderBox.ForeColor = System.Drawing.Color.Black;
            this.senderBox.InsideColor = System.Drawing.Color.White;
            this.senderBox.Location = new System.Drawing.Point(0, 0);
            this.senderBox.Name = "senderBox";
            this.senderBox.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
            this.senderBox.OutlineWidth = 1F;
            this.senderBox.Radius = 6;
            this.senderBox.Size = new System.Drawing.Size(451, 160);
            this.senderBox.TabIndex = 0;
            this.senderBox.Text = "Sender Information";
            // 
            // priterenBox1
            // 
            this.priterenBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right) | AnchorStyles.Left)));
            this.priterenBox1.Controls.Add(this.senderMessage);
            this.priterenBox1.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(201)), ((System.Byte)(212)), ((System.Byte)(230)));
            this.priterenBox1.Location = new System.Drawing.Point(90, 15);
            this.priterenBox1.Name = "priterenBox1";
            this.priterenBox1.OutlineColor = System.Drawing.Color.Black;
            this.priterenBox1.OutlineWidth = 1F;
            this.priterenBox1.OutsideColor = System.Drawing.Color.White;
            this.priterenBox1.Radius = 6;
            this.priterenBox1.Size = new System.Drawing.Size(353, 82);
            this.priterenBox1.TabIndex = 1;
            this.priterenBox1.Text = "";
            // 
            // senderMessage
            // 
            this.senderMessage.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.senderMessage.BackColor = System.Drawing.Color.Transparent;
            this.senderMessage.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.senderMessage.ForeColor = System.Drawing.Color.Black;
            this.senderMessage.Location = new System.Drawing.Point(2, 13);
            this.senderMessage.Name = "senderMessage";
            this.senderMessage.Size = new System.Drawing.Size(348, 59);
            this.senderMessage.TabIndex = 0;
            // 
            // senderInfo
            // 
            this.senderInfo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right) | AnchorStyles.Left)));
            this.senderInfo.BackColor = System.Drawing.Color.Transparent;
            this.senderInfo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.senderInfo.ForeColor = System.Drawing.Color.Black;
            this.senderInfo.Location = new System.Drawing.Point(8, 104);
            this.senderInfo.Name = "senderInfo";
            this.senderInfo.Size = new System.Drawing.Size(432, 44);
            this.senderInfo.TabIndex = 2;
            // 
            // groupInfoBox
            // 
            this.groupInfoBox.Controls.Add(this.allMembersLead);
            this.groupInfoBox.Controls.Add(this.groupDescription);
            this.groupInfoBox.Controls.Add(this.groupName);
            this.groupInfoBox.Controls.Add(this.groupImageSelector);
            this.groupInfoBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.groupInfoBox.ForeColor = System.Drawing.Color.Black;
            this.groupInfoBox.InsideColor = System.Drawing.Color.White;
            this.groupInfoBox.Location = new System.Drawing.Point(0, 164);
            this.groupInfoBox.Name = "groupInfoBox";
            this.groupInfoBox.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
            this.groupInfoBox.OutlineWidth = 1F;
            this.groupInfoBox.Radius = 6;
            this.groupInfoBox.Size = new System.Drawing.Size(451, 140);
            this.groupInfoBox.TabIndex = 1;
            this.groupInfoBox.Text = "Group Information";
            // 
            // allMembersLead
            // 
            this.allMembersLead.BackColor = System.Drawing.Color.Transparent;
            this.allMembersLead.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.allMembersLead.Location = new System.Drawing.Point(90, 111);
            this.allMembersLead.Name = "allMembersLead";
            this.allMembersLead.Size = new System.Drawing.Size(351, 18);
            this.allMembersLead.TabIndex = 3;
            // 
            // groupDescription
            // 
            this.groupDescription.BackColor = System.Drawing.Color.Transparent;
            this.groupDescription.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.groupDescription.Location = new System.Drawing.Point(90, 39);
            this.groupDescription.Name = "groupDescription";
            this.groupDescription.Size = new System.Drawing.Size(351, 59);
            this.groupDescription.TabIndex = 2;
            // 
            // groupName
            // 
            this.groupName.BackColor = System.Drawing.Color.Transparent;
            this.groupName.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.groupName.Location = new System.Drawing.Point(90, 18);
            this.groupName.Name = "groupName";
            this.groupName.Size = new System.Drawing.Size(351, 18);
            this.groupName.TabIndex = 1;
            // 
            // InviteDetailsControl
            // 
            this.Controls.Add(this.groupInfoBox);
            this.Controls.Add(this.senderBox);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.Name = "InviteDetailsControl";
            this.RequestedSize = new System.Drawing.Size(515, 420);
            this.Size = new System.Drawing.Size(515, 420);
            this.senderBox.ResumeLayout(false);
            this.priterenBox1.ResumeLayout(false);
            this.groupInfoBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
	}

}
