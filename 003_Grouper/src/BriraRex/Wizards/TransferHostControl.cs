/*
 * Shows a wizard page for an account that was last used on another computer, and offers to move
 * that account to this machine. The constructor keeps the account name and password, fixes the
 * page size, caption and text, and subscribes to the page's own button events. When the page is
 * attached to a wizard window it sets up three buttons, labelled Transfer and Cancel on the second
 * and third. The B2 handler calls the connection manager's TransferHost in a loop, then moves on
 * to login, offers a retry, or reports failure. The link switches the wizard to account creation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;

using Grouper.Network.UsersService;
using Grouper.WebClientUtils;
using Grouper.CustomControls;


namespace BriraRex.Wizards
{
    public class TransferHostControl : WizardControl
    {
        private HostID _oldHostID;
        private LinkLabel _newAccountLabel;
        private Label msg;
        private GrouperBox grouperBox1;

        public HostID OldHostID
        {
            get
            {
                return _oldHostID;
            }
            set
            {
                _oldHostID = value;
            }
        }

        /// <summary>
        /// Credentials given to the constructor; the password is hashed before it goes to
        /// TransferHost but is passed unhashed to the LoginControl after a successful transfer.
        /// </summary>
        private String AccountName;
        private String Password;

        //------------------------------------------------------------------

        private System.ComponentModel.IContainer components = null;

        //------------------------------------------------------------------
        public TransferHostControl(BriraRex.Core.App app, String _accountName, String _password) : base(app)
        {
            Core.App.FixFPU();

            InitializeComponent();

            AccountName = _accountName;
            Password = _password;

            // Routes events raised through this page's own FireButtonClickEvent, such as the
            // new-account link, to Control_ButtonClickEvent.
            this.ButtonClickEvent += new ButtonClickEventHandler(Control_ButtonClickEvent);

            Resizable = false;
            // The chained assignment gives MaxSize and PreferredSize the same 515x385, and
            // Resizable is false, so the page keeps that size.
            MaxSize = PreferredSize = new Size(515, 385);
            CaptionID = "HdrTPC.png";
            Title = "Transfer Account";
            msg.Text = "You previously used your Grouper account on another computer.\n\nThe files you shared and downloaded on that computer will not be available on this machine.\n\nYou can only login to your Grouper account from one computer at a time.\n\nClick on 'Transfer' to transfer your Grouper account to this computer.";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer generated code
        /// </summary>
        private void InitializeComponent()
        {
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.msg = new System.Windows.Forms.Label();
            this._newAccountLabel = new System.Windows.Forms.LinkLabel();
            this.grouperBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grouperBox1
            // 
            this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grouperBox1.Controls.Add(this.msg);
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.grouperBox1.ForeColor = System.Drawing.Color.Black;
            this.grouperBox1.Location = new System.Drawing.Point(0, 1);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.grouperBox1.Radius = 6;
            this.grouperBox1.Size = new System.Drawing.Size(450, 228);
            this.grouperBox1.TabIndex = 0;
            this.grouperBox1.Text = "Transfer Grouper Account";
            // 
            // msg
            // 
            this.msg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.msg.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.msg.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.msg.ForeColor = System.Drawing.Color.Black;
            this.msg.Location = new System.Drawing.Point(16, 32);
            this.msg.Name = "msg";
            this.msg.Size = new System.Drawing.Size(419, 183);
            this.msg.TabIndex = 0;
            // 
            // _newAccountLabel
            // 
            this._newAccountLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(223)))), ((int)(((byte)(223)))));
            this._newAccountLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this._newAccountLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this._newAccountLabel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(58)))), ((int)(((byte)(217)))));
            this._newAccountLabel.Location = new System.Drawing.Point(32, 241);
            this._newAccountLabel.Name = "_newAccountLabel";
            this._newAccountLabel.Size = new System.Drawing.Size(162, 16);
            this._newAccountLabel.TabIndex = 1;
            this._newAccountLabel.TabStop = true;
            this._newAccountLabel.Text = "Create a New Account...";
            this._newAccountLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._newAccountLabel_LinkClicked);
            // 
            // TransferHostControl
            // 
            this.Controls.Add(this.grouperBox1);
            this.Controls.Add(this._newAccountLabel);
            this.Name = "TransferHost";
            this.grouperBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void _newAccountLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Raises SWITCH_CREATE_ACCOUNT, which Control_ButtonClickEvent handles by replacing
            // this page with NewAccount1.
            this.FireButtonClickEvent(new ButtonClickEventArgs(this, ButtonTypes.SWITCH_CREATE_ACCOUNT));
        }

        private void linkLabelMoreInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.App.Commands.BrowseSiteCommand("support/transfer.htm");
        }

        public override WizardWindow WizardWindow
        {
            set
            {
                // The base setter runs first, so the window is stored before its buttons are
                // configured.
                base.WizardWindow = value;

                // Button settings in order: the first has no label and false leading flags, the
                // second is labelled Transfer, and the third is labelled Cancel with
                // DialogResult.Cancel.
                value.ConfigureWizardButtons(new WizardButtonConfig[] {
                    new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false),
                    new WizardButtonConfig(true, true, DialogResult.None, "Transfer", true, true, false),
                    new WizardButtonConfig(true, true, DialogResult.Cancel, "Cancel", false, false, true) });
            }
        }

        protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
        {
            HostID oldHostID;
            Grouper.Network.UsersService.AccountOpResCode loginRes;
            switch (e.DialogButtons)
            {
                case WizardWindow.DialogButtons.B2:
                    // retry is reset on every branch, so the loop repeats only when the user picks
                    // Retry in the "signed in elsewhere" box.
                    bool retry = false;
                    do
                    {
                        // The cursor is restored in finally, so an exception from TransferHost
                        // cannot leave the wait cursor showing.
                        Cursor oldCursor = Cursor;
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            // Sends the account name, the password hash, and this host's ID and
                            // key from HostSettings.
                            loginRes = App.ConnManager.TransferHost(AccountName, Grouper.WebServiceClientUtils.HashUtils.GetPasswordHash(Password),
                              App.HostSettings.Host.ID, App.HostSettings.Key, out oldHostID);
                        }
                        finally
                        {
                            Cursor = oldCursor;
                        }
                        switch (loginRes)
                        {
                            case Grouper.Network.UsersService.AccountOpResCode.OK:
                                // Replaces the page with a LoginControl that carries the
                                // credentials, then fires B2 on it at once so the login starts
                                // without a second click.
                                WizardWindow.PageControl = new LoginControl(App, AccountName, Password);
                                WizardWindow.FireButtonClickEvent(new WizardWindow.ButtonClickEventArgs(WizardWindow.PageControl, WizardWindow.DialogButtons.B2));
                                retry = false;
                                break;
                            case Grouper.Network.UsersService.AccountOpResCode.HOSTID_AND_ACCOUNT_NOT_ASSOC:

                                // Retry sends the same request again; any other answer ends the
                                // loop and returns to a LoginControl with no credentials.
                                if (EWM.MessageBox("Grouper detected that you are currently signed in from another computer.\r\n\r\nYou can not use your account from more than one computer at the same time with this version of Grouper.\r\n\r\nPlease exit Grouper on the other computer and click 'Retry'.\r\n",
                                  "Signed in from another PC", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information) == DialogResult.Retry)
                                {
                                    retry = true;
                                }
                                else
                                {
                                    WizardWindow.PageControl = new LoginControl(App);
                                    retry = false;
                                }
                                break;
                            default:
                                // Any other result code shows this error once, ends the loop and
                                // leaves this page in place.
                                EWM.MessageBox("Grouper failed to transfer your user account to this computer.\r\n\r\nPlease click 'Cancel' to sign in to Grouper using a different account or create a new user account.", "Problem Transferring your User Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                retry = false;
                                break;
                        }
                    } while (retry);
                    break;
                case WizardWindow.DialogButtons.B1:
                    // cancel
                    e.Cancel = true;
                    WizardWindow.PageControl = new LoginControl(App);
                    break;
                default:
                    break;
            }
        }

        private void Control_ButtonClickEvent(object sender, WizardControl.ButtonClickEventArgs e)
        {
            // Only SWITCH_CREATE_ACCOUNT changes the page; every other button type is ignored
            // here.
            switch (e.ButtonTypes)
            {
                case ButtonTypes.SWITCH_CREATE_ACCOUNT:
                    WizardWindow.PageControl = new NewAccount1(App);
                    break;
                default:
                    break;
            }
        }
    }
}
