/*
 * Modal sign-in dialog that collects a user name (an email address) and a password, then signs the
 * account in while the dialog is closing with OK. The constructor fills the email combo from
 * stored server-message addresses, the passed email and local user names, and preselects one of
 * them. OnClosing calls Login, which takes the co-branded path (TryJalvetraLogin) when the current
 * co-branded user is a JalvetraUser and TryGrouperLogin otherwise. Both paths call
 * ConnManager.LoginAccount and, on success, persist UserSettings before calling
 * App.OnLoginSucceeded. Other outcomes are reported by setting DialogResult to ResultLogin,
 * ResultNewAccount or ResultTransfer, while failures set e.Cancel so the dialog stays open.
 */
using System;
using System.Windows.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Network.UsersService;
using BriraRex.Core;
using Grouper.Sharing;
using Grouper.WebServiceClientUtils;
using System.Drawing;
using System.ComponentModel;

namespace BriraRex.Forms
{
    /// <summary>
    /// Summary description for Login.
    /// </summary>
    public class GLoginDialog : GButtonDialog
    {
        /// <summary>
        /// Standard DialogResult values reused as this dialog's own outcome codes, so callers
        /// compare the returned DialogResult against these constants rather than the underlying
        /// enum values. ResultLogin (Abort) makes OnClosing reshow the dialog and cancel the close.
        /// </summary>
        public const DialogResult ResultLogin = DialogResult.Abort;
        public const DialogResult ResultNewAccount = DialogResult.No;
        public const DialogResult ResultTransfer = DialogResult.Ignore;
        
        private Grouper.CustomControls.ValidatorPassword validatorPassword;
        private Grouper.CustomControls.GText _passwordText;
        private Grouper.CustomControls.ValidatorUserName validatorUserName;
        private TextRegion reminderLink;
        private TextRegion newAccountLink;
        private GrouperBox singinGroupBox;
        private TextRegion textRegion1;
        private TextRegion textRegion2;
        private GCombo _emailCombo;
        private Grouper.CustomControls.TextRegion tr2;
        private GCheckBox _autoLogin;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The signed-in or newly created account. It is filled by LoginAccount's out parameter, by
        /// CreateNewUserAccount or by PasswordChanged, and then read by the success steps that
        /// persist settings and call OnLoginSucceeded.
        /// </summary>
        User _user = null;

        /// <summary>
        /// The email argument may be null. When it is given, it is added to the list if it is
        /// missing and it takes precedence over the last-used address in choosing which entry is
        /// selected.
        /// </summary>
        public GLoginDialog(string email)
        {
            BriraRex.Core.App.FixFPU();

            InitializeComponent();

            // For a co-branded JalvetraUser the password validator is switched off and the "Create
            // a New Account" link is hidden, because new accounts on that path are made by
            // CreateJalvetraGrouperUser instead.
            if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
            {
                validatorPassword.Enabled = false;
                newAccountLink.Enabled = newAccountLink.Visible = false;
            }

            EnableOK("&Sign In");

            // Null or empty entries are skipped. The passed email and the local user names below
            // are added only when FindItem does not already find them, so those additions never
            // duplicate an entry already in the list.
            System.Collections.ArrayList sc = App.AppInstance.ServerMsgsManager.GetUniqueEmailList();

            foreach (string str in sc)
            {
                if (str != null && str.Length > 0)
                {
                    _emailCombo.AddItem(str);
                }
            }

            if (email != null && _emailCombo.FindItem(email) == null)
            {
                _emailCombo.AddItem(email);
            }
            if (App.AppInstance.SharingManager.GetLocalUserNames() != null)
            {
                foreach (string name in App.AppInstance.SharingManager.GetLocalUserNames())
                {
                    if (_emailCombo.FindItem(name) == null)
                    {
                        _emailCombo.AddItem(name);
                    }
                }
            }

            // Selection rule: with exactly one entry it is selected; with several, the email
            // argument wins, otherwise SharingManager.LastLoginEmail is used. Example: entries {a,
            // b}, email null and last login b selects b. With no entries nothing is selected.
            int count = _emailCombo.Items.Count;

            if (count == 1)
            {
                _emailCombo.List.SelectItem(0);
            }
            else if (count > 1)
            {

                string currentSelectedEmail = BriraRex.Core.App.AppInstance.SharingManager.LastLoginEmail;

                if (email != null)
                {
                    currentSelectedEmail = email;
                }
                
                if (currentSelectedEmail != null)
                {
                    _emailCombo.List.SelectItem(_emailCombo.FindItem(currentSelectedEmail));
                }
            }

            // Email trims the combo text, so a preselected address moves the focus straight to the
            // password box, while an empty combo leaves the focus where it is.
            if (this.Email != "")
            {
                _passwordText.Focus();
            }

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class handles the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.validatorPassword = new Grouper.CustomControls.ValidatorPassword();
            this._passwordText = new Grouper.CustomControls.GText();
            this.validatorUserName = new Grouper.CustomControls.ValidatorUserName();
            this._emailCombo = new Grouper.CustomControls.GCombo();
            this.reminderLink = new Grouper.CustomControls.TextRegion();
            this.newAccountLink = new Grouper.CustomControls.TextRegion();
            this.singinGroupBox = new Grouper.CustomControls.GrouperBox();
            this._autoLogin = new Grouper.CustomControls.GCheckBox();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.textRegion2 = new Grouper.CustomControls.TextRegion();
            this.tr2 = new Grouper.CustomControls.TextRegion();
            this.singinGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // validatorPassword
            // 
            this.validatorPassword.AcceptBlank = false;
            this.validatorPassword.Enabled = true;
            this.validatorPassword.Validatee = this._passwordText;
            // 
            // _passwordText
            // 
            this._passwordText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._passwordText.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this._passwordText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._passwordText.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._passwordText.EmptyText = "";
            this._passwordText.Font = new System.Drawing.Font("Arial", 23F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._passwordText.Location = new System.Drawing.Point(27, 96);
            this._passwordText.MaxText = 20;
            this._passwordText.Name = "_passwordText";
            this._passwordText.Password = true;
            this._passwordText.Size = new System.Drawing.Size(510, 22);
            this._passwordText.TabIndex = 3;
            this._passwordText.Tag = this.validatorPassword;
            this._passwordText.Text = "";
            // 
            // validatorUserName
            // 
            this.validatorUserName.AcceptBlank = false;
            this.validatorUserName.Enabled = true;
            this.validatorUserName.Validatee = this._emailCombo;
            // 
            // _emailCombo
            // 
            this._emailCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._emailCombo.BackColor = System.Drawing.Color.White;
            this._emailCombo.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this._emailCombo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._emailCombo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._emailCombo.Location = new System.Drawing.Point(27, 49);
            this._emailCombo.Mode = Grouper.CustomControls.GCombo.Modes.DropDownEdit;
            this._emailCombo.Name = "_emailCombo";
            this._emailCombo.SelectedIndex = -1;
            this._emailCombo.Size = new System.Drawing.Size(510, 22);
            this._emailCombo.TabIndex = 1;
            this._emailCombo.Tag = this.validatorUserName;
            this._emailCombo.Text = "";
            // 
            // reminderLink
            // 
            this.reminderLink.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;  
            this.reminderLink.BackColor = System.Drawing.Color.Transparent;
            this.reminderLink.Font = new System.Drawing.Font("Arial", 13F, FontStyle.Underline, GraphicsUnit.Pixel);
            this.reminderLink.HAlign = System.Drawing.StringAlignment.Near;
            this.reminderLink.HoverFont = null;
            this.reminderLink.ImageBorder = 2;
            this.reminderLink.Location = new System.Drawing.Point(164, 227);
            this.reminderLink.Name = "reminderLink";
            this.reminderLink.ImageSize = new System.Drawing.Size(0, 0);
            this.reminderLink.Size = new System.Drawing.Size(148, 17);
            this.reminderLink.StringTrimming = System.Drawing.StringTrimming.None;
            this.reminderLink.TabIndex = 3;
            this.reminderLink.Text = "Forgot Your Password?";
            this.reminderLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.reminderLink.VAlign = System.Drawing.StringAlignment.Near;
            this.reminderLink.Click += new System.EventHandler(this.ForgotPassword);
            // 
            // newAccountLink
            // 
            this.newAccountLink.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;  
            this.newAccountLink.BackColor = System.Drawing.Color.Transparent;
            this.newAccountLink.Font = new System.Drawing.Font("Arial", 13F, FontStyle.Underline, GraphicsUnit.Pixel);
            this.newAccountLink.HAlign = System.Drawing.StringAlignment.Near;
            this.newAccountLink.HoverFont = null;
            this.newAccountLink.ImageBorder = 2;
            this.newAccountLink.Location = new System.Drawing.Point(15, 227);
            this.newAccountLink.Name = "newAccountLink";
            this.newAccountLink.ImageSize = new System.Drawing.Size(0, 0);
            this.newAccountLink.Size = new System.Drawing.Size(137, 17);
            this.newAccountLink.StringTrimming = System.Drawing.StringTrimming.None;
            this.newAccountLink.TabIndex = 2;
            this.newAccountLink.Text = "Create a New Account";
            this.newAccountLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.newAccountLink.VAlign = System.Drawing.StringAlignment.Near;
            this.newAccountLink.Click += new System.EventHandler(this.CreateNewAccount);
            // 
            // singinGroupBox
            // 
            this.singinGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.singinGroupBox.Controls.Add(this._autoLogin);
            this.singinGroupBox.Controls.Add(this._passwordText);
            this.singinGroupBox.Controls.Add(this.textRegion1);
            this.singinGroupBox.Controls.Add(this.textRegion2);
            this.singinGroupBox.Controls.Add(this._emailCombo);
            this.singinGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.singinGroupBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.singinGroupBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.singinGroupBox.Location = new System.Drawing.Point(12, 35);
            this.singinGroupBox.Name = "singinGroupBox";
            this.singinGroupBox.Size = new System.Drawing.Size(562, 177);
            this.singinGroupBox.TabIndex = 1;
            this.singinGroupBox.Tag = this.validatorUserName;
            this.singinGroupBox.Text = "Sign In";
            // 
            // _autoLogin
            // 
            this._autoLogin.Checked = false;
            this._autoLogin.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._autoLogin.Location = new System.Drawing.Point(27, 133);
            this._autoLogin.Name = "_autoLogin";
            this._autoLogin.Size = new System.Drawing.Size(235, 19);
            this._autoLogin.TabIndex = 4;
            this._autoLogin.Text = "&Automatically sign me into Grouper";
            this._autoLogin.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this._autoLogin.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
            // 
            // textRegion1
            // 
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion1.ForwardFocus = true;
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.Location = new System.Drawing.Point(27, 31);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(213, 17);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.None;
            this.textRegion1.TabIndex = 0;
            this.textRegion1.TabStop = false;
            this.textRegion1.Text = "&User Name ( your email address )";
            this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion2
            // 
            this.textRegion2.BackColor = System.Drawing.Color.Transparent;
            this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion2.ForwardFocus = true;
            this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion2.HoverFont = null;
            this.textRegion2.ImageBorder = 2;
            this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion2.Location = new System.Drawing.Point(27, 78);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.RollOver = false;
            this.textRegion2.Size = new System.Drawing.Size(71, 15);
            this.textRegion2.StringTrimming = System.Drawing.StringTrimming.None;
            this.textRegion2.TabIndex = 2;
            this.textRegion2.TabStop = false;
            this.textRegion2.Text = "&Password";
            this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // tr2
            // 
            this.tr2.BackColor = Color.Transparent;
            this.tr2.Dock = DockStyle.Top;
            this.tr2.Enabled = false;
            this.tr2.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.tr2.HAlign = StringAlignment.Near;
            this.tr2.HoverFont = null;
            this.tr2.ImageBorder = 2;
            this.tr2.ImageSize = new Size(0, 0);
            this.tr2.Location = new Point(12, 12);
            this.tr2.Name = "tr2";
            this.tr2.Size = new Size(562, 23);
            this.tr2.StringTrimming = StringTrimming.None;
            this.tr2.TabIndex = 0;
            this.tr2.Text = "Please provide your Grouper account user name and password and click on 'Sign In' below.";
            this.tr2.TextColorDisabled = Color.FromArgb(28, 49, 92);
            this.tr2.VAlign = StringAlignment.Near;
            // 
            // GLoginDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(586, 260);
            this.Controls.Add(this.singinGroupBox);
            this.Controls.Add(this.reminderLink);
            this.Controls.Add(this.newAccountLink);
            this.Controls.Add(tr2);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.Name = "GLoginDialog";
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Grouper Login";
            this.Controls.SetChildIndex(this.tr2, 0);
            this.Controls.SetChildIndex(this.newAccountLink, 0);
            this.Controls.SetChildIndex(this.reminderLink, 0);
            this.Controls.SetChildIndex(this.singinGroupBox, 0);
            this.singinGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Recomputed from the current password text on every read, so it always matches what is
        /// typed at that moment. This is the form sent to ConnManager for server logins, transfers
        /// and password changes.
        /// </summary>
        public string PasswordHash
        {
            get {
                return HashUtils.GetPasswordHash(_passwordText.Text);
            }
        }

        /// <summary>
        /// A second hash form of the same text, produced by GetPasswordHashAsciiAsHex. It is used
        /// for the co-branded login and is stored in HostSettings and passed to OnLoginSucceeded
        /// alongside PasswordHash.
        /// </summary>
        private string JalvetraPasswordHash
        {
            get
            {
                return HashUtils.GetPasswordHashAsciiAsHex(_passwordText.Text); 
            }
        }

        /// <summary>
        /// Reads and writes are both trimmed. Assigning null throws, because Trim is called on the
        /// value.
        /// </summary>
        public string Email
        {
            get
            {
                return _emailCombo.Text.Trim();
            }
            set
            {
                _emailCombo.Text = value.Trim();
            }
        }

        public string Password
        {
            get
            {
                return _passwordText.Text;
            }
        }

        /// <summary>
        /// Checkbox state handed to OnLoginSucceeded at every success point.
        /// </summary>
        private bool AutoLogin
        {
            get
            {
                return _autoLogin.Checked;
            }
        }

        /// <summary>
        /// Setting DialogResult on the modal form closes it. OnClosing then returns early because
        /// the result is not OK, so no login is attempted.
        /// </summary>
        void CreateNewAccount(Object sender, EventArgs e)
        {
            this.DialogResult = ResultNewAccount;
        }

        /// <summary>
        /// Co-branded users are sent to the partner's web page. Everyone else must first pass the
        /// user-name validator, since the reminder is mailed to the typed address.
        /// </summary>
        void ForgotPassword(Object sender, EventArgs e)
        {
            if (BriraRex.Core.App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
            {
                BriraRex.Core.App.AppInstance.Commands.BrowseUrlCommand("http://www.jalvetra.com/forgotpassword.php");
                return;
            }

            // A non-null result from AllValid means the combo failed validation, so no reminder
            // request is sent.
            if (Validator.AllValid(_emailCombo, true) != null)
                return;

            BriraRex.Core.App.AppInstance.Commands.EmailPassword(Email, true);
        }

        /// <summary>
        /// Login runs only for an OK close. Any other result, including the custom codes set by the
        /// link handlers, closes the dialog without signing in.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
                return;

            // The base handlers run first, so a close they cancel never reaches the network login.
            base.OnClosing(e);
            if (e.Cancel)
                return;

            // Login may cancel the close through e or may replace DialogResult with one of the
            // custom codes. The caller then receives that code instead of OK.
            Login(e, false);

            // hack for transfer account popup. for what ever reason that popup re-enables top level window
            if (this.DialogResult == ResultLogin)
            {
                // ResultLogin comes only from the email-verification dialog's Abort. The dialog is
                // made visible again and the close is cancelled so the user can sign in here.
                this.Visible = true;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs the same login outside a closing event with a fresh CancelEventArgs. firstTime is
        /// true, so a default group is created on success; whether the attempt was cancelled is not
        /// reported to the caller.
        /// </summary>
        public void FirstTimeLogin()
        {
            Login(new CancelEventArgs(), true); 
        }

        /// <summary>
        /// The name and description come from the nickname: nickname "Ann" gives "Ann's Group" and
        /// "Ann's Private Group". The group returned through the out parameter is discarded. Null
        /// user, app instance or connection manager makes this a no-op.
        /// </summary>
        protected void CreateDefaultGroup(User u, string passwordHash)
        {
            if (u == null)
                return;
            if (App.AppInstance == null)
                return;
            if (App.AppInstance.ConnManager == null)
                return;
            Grouper.Network.Group ret1;
            App.AppInstance.ConnManager.CreateGroup(u, passwordHash, u.Nickname + "'s Group", u.Nickname + "'s Private Group", false, out ret1);
        }

        /// <summary>
        /// Routes to one of the two login paths based on the current co-branded user's type. Each
        /// path reports failure through e.Cancel and other outcomes through DialogResult.
        /// </summary>
        void Login(CancelEventArgs e, bool firstTime)
        {
            if (App.AppInstance.CurrentCoBrandedUser is JalvetraUser)
            {
                TryJalvetraLogin(e, firstTime);
                return;
            }

            TryGrouperLogin(e, firstTime);
        }

        /// <summary>
        /// The loop runs again only when the transfer dialog returns OK. Every other case returns,
        /// so each pass is one LoginAccount call followed by exactly one decision.
        /// </summary>
        void TryGrouperLogin(CancelEventArgs e, bool firstTime)
        {
            LoginValidAccountResCode res = LoginValidAccountResCode.InvalidPassword;

            while (true)
            {
                UserEmailsInfo uei = null;
                // Placeholder values that LoginAccount overwrites through its out parameters.
                short nMaxGroups = 32767;
                short nMaxMembers = 1;

                res = App.AppInstance.ConnManager.LoginAccount(Email, this.PasswordHash, out _user, out uei, out nMaxGroups, out nMaxMembers);

                switch (res)
                {
                    case LoginValidAccountResCode.Success:
                    {
                        // we need to record all the info the user provided us in the settings

                        UserSettings up = App.AppInstance.SharingManager.GetUserSettings(_user);
                        // The settings are persisted before the default group is created and
                        // before OnLoginSucceeded, so the stored email list and limits are already
                        // current when the rest of the app reacts to the login.
                        up.SetEmailAddresses(uei);
                        
                        // lets save this information locally.

                        up.FirstRun = false;
                        up.MaxGroups = nMaxGroups;
                        up.MaxMembers = nMaxMembers;
                        up.Persist();
                        
                        // Only the first-time login creates the default group; the group name is
                        // built from the user's nickname.
                        if (firstTime)
                            CreateDefaultGroup(_user, this.PasswordHash);
                        
                        App.AppInstance.OnLoginSucceeded(_user, Email, false, AutoLogin, PasswordHash, JalvetraPasswordHash);
                        return;
                    }

                    case LoginValidAccountResCode.EmailNotVerified:
                    {
                        // When the verification dialog has already chosen a result, this dialog
                        // keeps that DialogResult and closes. Otherwise the dialog is shown again
                        // and e.Cancel is set, so it stays open because the login did not complete.
                        if (ValidateUnvalidatedAccount())
                            return;

                        this.Visible = true;
                        e.Cancel = true;
                        return;
                    }

                    // Resync closes the dialog without cancelling, so the caller receives
                    // ResultTransfer instead of OK.
                    case LoginValidAccountResCode.Resync:
                    {
                        this.DialogResult = ResultTransfer;
                        return;
                    }

                    // Any result code that has no case of its own lands here and is reported as a
                    // connection problem.
                    default:
                    {
                        // tell the user something bad happened
                        EWM.MessageBox("Grouper is having problems connecting to the internet at the moment.\r\n\r\n" +
                                        "Please check your internet connection, and try again in a moment.",
                            "Internet Problem",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        // Cancelling keeps the dialog open with its contents, so the user can
                        // correct the input and try again.
                        e.Cancel = true;
                        return;
                    }

                    case LoginValidAccountResCode.InvalidPassword:
                    {
                        // tell the user something bad happened
                        EWM.MessageBox("The password you have typed is incorrect. Please type the correct password\n" +
                                        "in the password field.\n\n" +
                                        "If you have forgotten your password, then click 'Forgot Your Password?'\n" +
                                        "and Grouper will email you your password.\n",
                            "Incorrect Password",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        e.Cancel = true;
                        return;
                    }

                    case LoginValidAccountResCode.InvalidUser:
                    {
                        // tell the user something bad happened
                        EWM.MessageBox("There is no Grouper user account for the email address you have provided.\r\n\r\n" +
                                        "Please type the email address you used to create your Grouper user account, or create a new Grouper user account.",
                            "Unrecognized User Name",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        e.Cancel = true;
                        return;
                    }

                    case LoginValidAccountResCode.AccountLoggedIn:
                    {
                        // someone has logged into another machine, and we want to transfer
                        // their account to this machine

                        if (App.AppInstance.AllowAccountTransfer)
                        {
                            // The transfer dialog is given the same email and server hash so it
                            // can act on this account.
                            using (GTransferDialog gtd = new GTransferDialog(this.Email, this.PasswordHash))
                            {
                                DialogResult dr = UIUtility.Singleton.ShowDialogSmart(gtd);
                                // Repaints this dialog after the modal transfer dialog has closed
                                // over it.
                                this.Update();
                                switch (dr)
                                {
                                    // Returns to the top of the while loop and calls LoginAccount
                                    // again.
                                    case DialogResult.OK:
                                        // sign in again
                                        continue;

                                    // Abort is the transfer dialog's "Create a New Account"
                                    // link: the sign-in closes for the new account screen.
                                    case DialogResult.Abort:
                                        this.DialogResult = ResultNewAccount;
                                        return;

                                    case DialogResult.Cancel:
                                    default:
                                        e.Cancel = true;
                                        return;
                                }
                            }
                        }
                        else
                        {
                            // Account transfers are switched off in this app instance, so signing
                            // in while the account is active on another copy is refused outright.
                            EWM.MessageBox("You have already signed-in to Grouper using another copy of the Grouper software.\r\n\r\n" +
                                "You can only use Grouper from one computer. Please create a new account to use Grouper on this computer.",
                            "Can Not Sign In",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        
                            e.Cancel = true;
                        }

                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when the verification dialog produced one of the mapped results and
        /// DialogResult has been set. This dialog is hidden first so the verification dialog stands
        /// alone; on true it stays hidden as it closes.
        /// </summary>
        bool ValidateUnvalidatedAccount()
        {
            this.Visible = false;

            bool na;
            // Only an Unvalidated answer leads to the verification dialog; any other code returns
            // false at once.
            VerifyEmailResCode res = App.AppInstance.ConnManager.VerifyEmailAddress(Email,
                false,
                out na);

            // A false return covers both "not unvalidated" and "dialog dismissed". The caller then
            // shows the dialog again and cancels the close.
            if (res != VerifyEmailResCode.Unvalidated)
                return false;

            DialogResult gisdResult;
            // The verification dialog receives the raw password, not a hash.
            using (GNewAccountEmailVerification dlg = new GNewAccountEmailVerification(Email, Password))
            {
                gisdResult = UIUtility.Singleton.ShowDialogSmart (dlg);

                switch (gisdResult)
                {
                    // The verification dialog's own results are mapped onto this dialog's result
                    // codes. OK (and Ignore, an account made and signed in through "Change it
                    // here.") becomes ResultTransfer, No becomes ResultNewAccount and Abort
                    // becomes ResultLogin.
                    case DialogResult.OK:
                    case DialogResult.Ignore:
                        this.DialogResult = ResultTransfer;
                        return true;
                    case DialogResult.No:
                        this.DialogResult = ResultNewAccount;
                        return true;
                    case DialogResult.Abort:
                        this.DialogResult = ResultLogin;
                        return true;
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the same success sequence as the Success case in TryGrouperLogin, using the _user
        /// filled in by the preceding LoginAccount call or by PasswordChanged.
        /// </summary>
        void JalvetraLoginSucceeded(bool firstTime, UserEmailsInfo uei, short nMaxGroups, short nMaxMembers)
        {
            // we need to record all the info the user provided us in the settings

            UserSettings up = App.AppInstance.SharingManager.GetUserSettings(_user);
            up.SetEmailAddresses(uei);

            // lets save this information locally.

            up.FirstRun = false;
            up.MaxGroups = nMaxGroups;
            up.MaxMembers = nMaxMembers;
            up.Persist();

            if (firstTime)
                CreateDefaultGroup(_user, this.PasswordHash);

            App.AppInstance.OnLoginSucceeded(_user, Email, false, AutoLogin, PasswordHash, JalvetraPasswordHash);
        }

        /// <summary>
        /// Two stages. First the co-branded user's own Login is called with the hex hash. Only if
        /// it produces no error message, and the close was not already cancelled, is the account
        /// then signed in to the Grouper server with PasswordHash.
        /// </summary>
        void TryJalvetraLogin(CancelEventArgs e, bool firstTime)
        {
            LoginValidAccountResCode res = LoginValidAccountResCode.InvalidPassword;
            UserEmailsInfo uei;
            // Placeholders overwritten by LoginAccount's out parameters.
            short nMaxGroups = 32767;
            short nMaxMembers = 1;

            // see if this account exists and is the right password
            res = App.AppInstance.CurrentCoBrandedUser.Login(this.Email, this.JalvetraPasswordHash);

            // tell the user something bad happened
            string message = null;
            string title = null;

            // Only InvalidUser, InvalidPassword and TimeOut produce a message. Success, Resync and
            // every other code fall through silently, so the second stage runs.
            switch (res)
            {
                case LoginValidAccountResCode.InvalidUser:
                    title = "Unrecognized User Name";
                    message = "There is no Jalvetra user account for the email address you have provided.\r\n\r\n" +
                                    "Please type the email address you used to create your Jalvetra user account.";

                    break;

                case LoginValidAccountResCode.InvalidPassword:
                    title = "Incorrect Password";
                    message = "The password you have typed is incorrect. Please type the correct password\nin the Password field.\n\nIf you have forgotten your password, then click 'Forgot your Password?'\nso Jalvetra can email it to you.\n";

                    break;

                case LoginValidAccountResCode.TimeOut:
                    title = "Jalvetra Server Error";
                    message = "Grouper is having a problem connecting to the Jalvetra servers.\r\n\r\nPlease try again in a little while.";

                    break;

                // success :-)
                case LoginValidAccountResCode.Success:
                case LoginValidAccountResCode.Resync:
                default:
                    break;
            }

            if (message != null)
            {
                EWM.MessageBox(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
            }

            // e.Cancel may already be true on entry, for example when a base closing handler
            // cancelled. In that case the server login is skipped too.
            if (e.Cancel == true)
                return;

            // Second stage: the Grouper server login, using the same email with the server-form
            // hash.
            res = App.AppInstance.ConnManager.LoginAccount(
                        Email, 
                        this.PasswordHash,
                        out _user,
                        out uei,
                        out nMaxGroups,
                        out nMaxMembers);

            switch (res)
            {
                case LoginValidAccountResCode.Success:
                    JalvetraLoginSucceeded(firstTime, uei, nMaxGroups, nMaxMembers);
                    break;

                // The partner accepted the password but the Grouper server did not.
                // PasswordChanged decides the outcome: true lets the close proceed, and false
                // cancels it.
                case LoginValidAccountResCode.InvalidPassword:
                    if (PasswordChanged())
                        break;
                    else
                    {
                        e.Cancel = true;
                        return;
                    }

                // The partner account has no Grouper account yet. CreateJalvetraGrouperUser
                // decides on its own whether to cancel the close.
                case LoginValidAccountResCode.InvalidUser:
                    // this is a remote user - create a new account for them
                    CreateJalvetraGrouperUser(e);
                    return;

                case LoginValidAccountResCode.AccountLoggedIn:
                    
                    // Same transfer handling as the Grouper path, except that the retry below
                    // happens only once instead of looping.
                    if (App.AppInstance.AllowAccountTransfer)
                    {
                        using (GTransferDialog gtd = new GTransferDialog(this.Email, this.PasswordHash))
                        {
                            DialogResult dr = UIUtility.Singleton.ShowDialogSmart(gtd);
                            switch (dr)
                            {
                                case DialogResult.OK:
                                // After a transfer the login is retried once. Success handling
                                // runs only when that retry succeeds; otherwise the close is
                                // cancelled.
                                res = App.AppInstance.ConnManager.LoginAccount(
                                    Email, 
                                    this.PasswordHash,
                                    out _user,
                                    out uei,
                                    out nMaxGroups,
                                    out nMaxMembers);

                                    if (res == LoginValidAccountResCode.Success)
                                        JalvetraLoginSucceeded(firstTime, uei, nMaxGroups, nMaxMembers);
                                    else
                                        e.Cancel = true;
                                    break;

                                case DialogResult.Abort:
                                    // no closing
                                    return;

                                case DialogResult.Cancel:
                                default:
                                    e.Cancel = true;
                                    break;
                            }
                        }
                    }
                    else
                    { 
                        EWM.MessageBox("You have already signed-in to Grouper using another copy of the Grouper software.\r\n\r\n" +
                            "You can only use Grouper from one computer. Please create a new account to use Grouper on this computer.",
                        "Can Not Sign In",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        // Cancels the close, so the dialog stays open after the message.
                        e.Cancel = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Creates a Grouper account for a partner user who has none yet. The verification dialog
        /// must be completed first, because its Token is required to create the account.
        /// </summary>
        private void CreateJalvetraGrouperUser(CancelEventArgs e)
        {
            bool emailAddressExists;
            VerifyEmailResCode verifyRes = App.AppInstance.ConnManager.VerifyEmailAddress(this.Email, false, out emailAddressExists);

            // Account creation continues only if the email is reported as Unvalidated. Any other
            // verification result cancels the close and returns.
            if (verifyRes != VerifyEmailResCode.Unvalidated)
            {
                e.Cancel = true;
                return;
            }

            using (GNewAccountEmailVerification gfcad = new GNewAccountEmailVerification(Email, Password))
            {
                DialogResult dr = UIUtility.Singleton.ShowDialogSmart (gfcad);
                switch (dr)
                {
                    // The token produced by the verification dialog authorises the account
                    // creation. If creation fails, the close is cancelled.
                    case DialogResult.OK:
                        // create account
                        if (!CreateNewUserAccount(gfcad.Token))
                            e.Cancel = true;
                        break;

                    // This mapping is the same as ValidateUnvalidatedAccount's. No becomes
                    // ResultNewAccount and Abort becomes ResultLogin.
                    case DialogResult.No:
                        this.DialogResult = ResultNewAccount;
                        break;

                    case DialogResult.Abort:
                        this.DialogResult = ResultLogin;
                        break;

                    case DialogResult.Cancel:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true only when the account was created and the follow-up login came back as
        /// Success or EmailNotVerified. The wait popup is queued first and is always cancelled in
        /// finally, even when a call throws.
        /// </summary>
        bool CreateNewUserAccount(Guid token)
        {
            PopupRequest prequest = null;

            try
            {
                prequest = new PopupRequest("Creating New Account.\n\nPlease Wait.", true);
                prequest.Priority = 1073741823;
                PopupFormManager.Singleton.QueuePopup(prequest, PopupFlags.Default);

                UserEmailsInfo uei = null;

                int nTimeCorrection = 0;
                short nMaxGroups = 255;
                short nMaxMembers = 1;

                // Cleared first so that no earlier user carries over; it is assigned again only
                // when the follow-up login returns Success.
                this._user = null;

                // Both hash forms are built from the raw password. The remote form is sent to the
                // server, and both are handed to OnLoginSucceeded.
                string passwordHash = HashUtils.GetPasswordHashAsciiAsHex(this.Password);
                string passwordHashRemote = HashUtils.GetPasswordHash(this.Password);

                AccountCreationInfo accountInfo = new AccountCreationInfo();
                accountInfo.FirstName = "";
                accountInfo.LastName = "";
                // The cast assumes the current co-branded user is a JalvetraUser. This method is
                // reached only from the partner login path.
                accountInfo.Nickname = (App.AppInstance.CurrentCoBrandedUser as JalvetraUser).Nickname;
                // The account record carries both the raw password and the server-form hash.
                accountInfo.Password = this.Password;
                accountInfo.PwordHash = passwordHashRemote;
                accountInfo.EmailList = true;
                accountInfo.IdToken = token;
                accountInfo.Listed = true;

                User createdUser;
                // nTimeCorrection is filled by CreateAccount but nothing here reads it afterwards.
                CreateAccountResCode res = 
                    App.AppInstance.ConnManager.CreateAccount(accountInfo, out createdUser, out nTimeCorrection);

                switch (res)
                {
                    case CreateAccountResCode.Success:
                        // log them in
                        User u;
                        // The new account is signed in with the remote hash so the rest of the app
                        // receives limits and the email list from the server.
                        LoginValidAccountResCode lvaRes = App.AppInstance.ConnManager.LoginAccount(this.Email,
                            passwordHashRemote, 
                            out u, 
                            out uei, 
                            out nMaxGroups,
                            out nMaxMembers);

                        switch (lvaRes)
                        {
                            case LoginValidAccountResCode.Success:
                            case LoginValidAccountResCode.EmailNotVerified:
                            {
                                if (lvaRes == LoginValidAccountResCode.Success)
                                    _user = createdUser;

                                BriraRex.Core.App.StatusText("Your Grouper account was successfully created. Your user name is " + Email + ".", PopupFlags.Popup);
                                UserSettings up = App.AppInstance.SharingManager.GetUserSettings(_user);
                                // FirstRun is set to true here, while the plain login paths set it
                                // to false.
                                up.FirstRun = true;
                                up.SetEmailAddresses(uei);
                                up.MaxGroups = nMaxGroups;
                                up.MaxMembers = nMaxMembers;
                                up.Persist();

                                // The default group is always created here, without checking
                                // firstTime.
                                CreateDefaultGroup(_user, passwordHashRemote);
                                
                                // Hidden before OnLoginSucceeded; this call passes true as the
                                // third argument, where the login paths pass false.
                                this.Visible = false;

                                App.AppInstance.OnLoginSucceeded(_user, Email, true, AutoLogin, passwordHashRemote, passwordHash);
                        		
                                return true;
                            }
                            default:
                                return false;
                        }

                    // Both error cases show a message and fall through to the final return false,
                    // which makes the caller cancel the close.
                    case CreateAccountResCode.EmailExists:
                        EWM.MessageBox("There is already a grouper user account with this email. Please sign in to your account.",
                            "Email Address In User",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        break;

                    default:
                        EWM.MessageBox("Grouper failed to create a new account. The Grouper server may be down. Please try again later.",
                            "Error Creating Account",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        break;
                }
            }
            finally
            {
                // Runs on every exit path. prequest is null only if the PopupRequest constructor
                // itself threw.
                PopupFormManager.Singleton.CancelPopup(prequest);
            }

            return false;
        }

        /// <summary>
        /// Returns true when the close should proceed: either the password change succeeded, or the
        /// user cancelled the transfer dialog. Returns false when the form is dismissed, the
        /// transfer dialog returns Abort, transfers are disallowed, or no user came back.
        /// </summary>
        bool PasswordChanged()
        {
            // ok - we need to show a password change dialog to the user
            JalvetraPasswordChangedForm fpcf = new JalvetraPasswordChangedForm(Email);
            // Only OK uses the form's User, Settings and Result; any other result falls to the
            // final return false.
            if (UIUtility.Singleton.ShowDialogSmart(fpcf) == DialogResult.OK)
            {
                this._user = fpcf.User;
                UserSettings up = fpcf.Settings; 

                LoginValidAccountResCode res = fpcf.Result; 
                // The account is active on another copy, so the transfer question must be settled
                // before the password can be changed.
                if (res == LoginValidAccountResCode.AccountLoggedIn)
                {
                    if (App.AppInstance.AllowAccountTransfer)
                    {
                        // ok, if logged in from another copy, we need to ask the user if they 
                        // want to force close the other account, or cancel this one.
                        using (GTransferDialog gtd = new GTransferDialog(this.Email, 
                            this.PasswordHash))
                        {
                            switch (UIUtility.Singleton.ShowDialogSmart(gtd))
                            {
                                case DialogResult.Abort:
                                    // no closing
                                    return false;

                                case DialogResult.OK:
                                    // A completed transfer continues on to the password change
                                    // below.
                                    break;

                                case DialogResult.Cancel:
                                default:
                                    return true;
                            }
                        }
                    }
                    else
                    {
                        EWM.MessageBox("You have already signed-in to Grouper using another copy of the Grouper software.\r\n\r\n" +
                            "You can only use Grouper from one computer. Please create a new account to use Grouper on this computer.",
                            "Can Not Sign In",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);

                        return false;
                    }
                }

                if (_user != null)
                {
                    // The old hash comes from HostSettings and the new one from the current text,
                    // so the server record is updated to the password that was just typed.
                    App.AppInstance.ConnManager.ChangePassword(_user.ID, // User
                        App.AppInstance.HostSettings.PasswordHash, // Old Password Hash
                        _passwordText.Text, // New Password
                        this.PasswordHash // New Password Hash
                        );

                    // Change password hashes
                    App.AppInstance.HostSettings.PasswordHash = this.PasswordHash;
                    App.AppInstance.HostSettings.JalvetraPasswordHash = JalvetraPasswordHash;
                    App.AppInstance.HostSettings.Persist(false);

                    return true; 
                }
            }
            return false;

        }
    }
}
