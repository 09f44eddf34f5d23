/*
 * Runs the dialog that signs up a new account from an email address, nickname, password,
 * confirmation and two check boxes. The nickname tracks the part of the email before '@' until the
 * user types in the nickname box. Closing with OK runs all the checks in OnClosing: field
 * validators, password match, an email-in-use query and a verification dialog. After those it
 * calls CreateNewUserAccount, which creates the account on the server and logs in with it. It then
 * saves user settings, creates a default group and reports the login. Other results, including the
 * sign-in link's ResultLogin, close without any checks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grouper.Sharing;
using Grouper.Network;
using UsersService = Grouper.Network.UsersService;
using Grouper.WebServiceClientUtils;

using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms
{
	/// <summary>
	/// Dialog for creating a new user account.
	/// </summary>
	public class GNewAccount : GDialog
	{
		/// <summary>
		/// This is the result returned by the dialog when
		/// the user chooses the Login option
		/// </summary>
		public const DialogResult ResultLogin = DialogResult.Abort;

		/// <summary>
		/// This is the result returned by the dialog when
		/// the user chooses the new option
		/// </summary>
		public const DialogResult ResultNewAccount = DialogResult.No;

		#region main UI components

		/// <summary>
		/// Each validator is tied to one text box through Validatee in InitializeComponent, and
		/// that box's Tag points back to the same validator.
		/// </summary>
		private ValidatorPassword vp1 = null;
		private ValidatorPassword vp2 = null;
		private ValidatorNickName validatorNickName;
		private ValidatorEmail validatorEmail;
		private GrouperBox grouperBox1;
		private GText _tboxRepassword;
		private GText _tboxPassword;
		private GText _tboxNickname;
		private TextRegion textRegion4;
		private TextRegion textRegion3;
		private TextRegion textRegion2;
		private TextRegion textRegion5;
		private GText _tboxEmail;
		private TextRegion textRegion1;
		private GCheckBox _cboxAutoLogin;
		private GCheckBox _cboxMailList;
		private BitmapButton createButton;
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set only when both account creation and the following login succeed; otherwise it stays
		/// null.
		/// </summary>
		User _user = null;

		public GNewAccount( string email )
		{
            App.FixFPU();
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            if (email != null)
            {
                int index = email.IndexOf('@');
                if (index > 0)
                {
                    _tboxNickname.Text = email.Substring(0, index);
                }
                Email = email;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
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
            this.validatorNickName = new Grouper.CustomControls.ValidatorNickName();
            this._tboxNickname = new Grouper.CustomControls.GText();
            this.validatorEmail = new Grouper.CustomControls.ValidatorEmail();
            this._tboxEmail = new Grouper.CustomControls.GText();
            this.vp2 = new Grouper.CustomControls.ValidatorPassword();
            this._tboxRepassword = new Grouper.CustomControls.GText();
            this.vp1 = new Grouper.CustomControls.ValidatorPassword();
            this._tboxPassword = new Grouper.CustomControls.GText();
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this._cboxMailList = new Grouper.CustomControls.GCheckBox();
            this._cboxAutoLogin = new Grouper.CustomControls.GCheckBox();
            this.textRegion5 = new Grouper.CustomControls.TextRegion();
            this.textRegion4 = new Grouper.CustomControls.TextRegion();
            this.textRegion3 = new Grouper.CustomControls.TextRegion();
            this.textRegion2 = new Grouper.CustomControls.TextRegion();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.createButton = new Grouper.CustomControls.BitmapButton();
            this.grouperBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // validatorNickName
            // 
            this.validatorNickName.AcceptBlank = false;
            this.validatorNickName.Enabled = true;
            this.validatorNickName.Validatee = this._tboxNickname;
            // 
            // _tboxNickname
            // 
            this._tboxNickname.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._tboxNickname.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._tboxNickname.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._tboxNickname.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._tboxNickname.EmptyText = "";
            this._tboxNickname.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._tboxNickname.Location = new System.Drawing.Point(21, 96);
            this._tboxNickname.MaxText = 20;
            this._tboxNickname.Name = "_tboxNickname";
            this._tboxNickname.Size = new System.Drawing.Size(271, 22);
            this._tboxNickname.TabIndex = 3;
            this._tboxNickname.Tag = this.validatorNickName;
            this._tboxNickname.Text = "";
            this._tboxNickname.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnNicknameChanged);
            // 
            // validatorEmail
            // 
            this.validatorEmail.AcceptBlank = false;
            this.validatorEmail.Enabled = true;
            this.validatorEmail.Validatee = this._tboxEmail;
            // 
            // _tboxEmail
            // 
            this._tboxEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._tboxEmail.BackColor = System.Drawing.Color.White;
            this._tboxEmail.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._tboxEmail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._tboxEmail.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._tboxEmail.EmptyText = "< Enter your email address here >";
            this._tboxEmail.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._tboxEmail.Location = new System.Drawing.Point(21, 40);
            this._tboxEmail.Name = "_tboxEmail";
            this._tboxEmail.Size = new System.Drawing.Size(271, 22);
            this._tboxEmail.TabIndex = 1;
            this._tboxEmail.Tag = this.validatorEmail;
            this._tboxEmail.Text = "";
            this._tboxEmail.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // vp2
            // 
            this.vp2.AcceptBlank = false;
            this.vp2.Enabled = true;
            this.vp2.Validatee = this._tboxRepassword;
            // 
            // _tboxRepassword
            // 
            this._tboxRepassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._tboxRepassword.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._tboxRepassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._tboxRepassword.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._tboxRepassword.EmptyText = "";
            this._tboxRepassword.Font = new System.Drawing.Font("Arial", 23F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._tboxRepassword.Location = new System.Drawing.Point(21, 208);
            this._tboxRepassword.MaxText = 50;
            this._tboxRepassword.Name = "_tboxRepassword";
            this._tboxRepassword.Password = true;
            this._tboxRepassword.Size = new System.Drawing.Size(271, 22);
            this._tboxRepassword.TabIndex = 7;
            this._tboxRepassword.Tag = this.vp2;
            this._tboxRepassword.Text = "";
            // 
            // vp1
            // 
            this.vp1.AcceptBlank = false;
            this.vp1.Enabled = true;
            this.vp1.Validatee = this._tboxPassword;
            // 
            // _tboxPassword
            // 
            this._tboxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._tboxPassword.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._tboxPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._tboxPassword.Cursor = System.Windows.Forms.Cursors.IBeam;
            this._tboxPassword.EmptyText = "";
            this._tboxPassword.Font = new System.Drawing.Font("Arial", 23F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._tboxPassword.Location = new System.Drawing.Point(21, 152);
            this._tboxPassword.MaxText = 50;
            this._tboxPassword.Name = "_tboxPassword";
            this._tboxPassword.Password = true;
            this._tboxPassword.Size = new System.Drawing.Size(271, 22);
            this._tboxPassword.TabIndex = 5;
            this._tboxPassword.Tag = this.vp1;
            this._tboxPassword.Text = "";
            // 
            // grouperBox1
            // 
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add(this._cboxMailList);
            this.grouperBox1.Controls.Add(this._cboxAutoLogin);
            this.grouperBox1.Controls.Add(this._tboxEmail);
            this.grouperBox1.Controls.Add(this.textRegion5);
            this.grouperBox1.Controls.Add(this._tboxRepassword);
            this.grouperBox1.Controls.Add(this._tboxPassword);
            this.grouperBox1.Controls.Add(this._tboxNickname);
            this.grouperBox1.Controls.Add(this.textRegion4);
            this.grouperBox1.Controls.Add(this.textRegion3);
            this.grouperBox1.Controls.Add(this.textRegion2);
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.grouperBox1.Location = new System.Drawing.Point(12, 24);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(316, 296);
            this.grouperBox1.TabIndex = 0;
            this.grouperBox1.Text = "Create a New Grouper Account";
            // 
            // _cboxMailList
            // 
            this._cboxMailList.Checked = true;
            this._cboxMailList.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._cboxMailList.Location = new System.Drawing.Point(21, 269);
            this._cboxMailList.Name = "_cboxMailList";
            this._cboxMailList.Size = new System.Drawing.Size(194, 17);
            this._cboxMailList.TabIndex = 11;
            this._cboxMailList.Text = "&Join the Grouper Mailing List";
            this._cboxMailList.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._cboxMailList.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(124)))), ((int)(((byte)(136)))), ((int)(((byte)(162)))));
            // 
            // _cboxAutoLogin
            // 
            this._cboxAutoLogin.Checked = true;
            this._cboxAutoLogin.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._cboxAutoLogin.Location = new System.Drawing.Point(21, 245);
            this._cboxAutoLogin.Name = "_cboxAutoLogin";
            this._cboxAutoLogin.Size = new System.Drawing.Size(134, 17);
            this._cboxAutoLogin.TabIndex = 10;
            this._cboxAutoLogin.Text = "&Automatic Sign-in";
            this._cboxAutoLogin.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._cboxAutoLogin.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(124)))), ((int)(((byte)(136)))), ((int)(((byte)(162)))));
            // 
            // textRegion5
            // 
            this.textRegion5.BackColor = System.Drawing.Color.Transparent;
            this.textRegion5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion5.ForwardFocus = true;
            this.textRegion5.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion5.HoverFont = null;
            this.textRegion5.ImageBorder = 2;
            this.textRegion5.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion5.Location = new System.Drawing.Point(21, 24);
            this.textRegion5.Name = "textRegion5";
            this.textRegion5.RollOver = false;
            this.textRegion5.Size = new System.Drawing.Size(100, 17);
            this.textRegion5.StringTrimming = System.Drawing.StringTrimming.None;
            this.textRegion5.TabIndex = 0;
            this.textRegion5.TabStop = false;
            this.textRegion5.Text = "&Email Address";
            this.textRegion5.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.textRegion5.TextColorHover = System.Drawing.Color.Red;
            this.textRegion5.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion4
            // 
            this.textRegion4.BackColor = System.Drawing.Color.Transparent;
            this.textRegion4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion4.ForwardFocus = true;
            this.textRegion4.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion4.HoverFont = null;
            this.textRegion4.ImageBorder = 2;
            this.textRegion4.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion4.Location = new System.Drawing.Point(21, 192);
            this.textRegion4.Name = "textRegion4";
            this.textRegion4.RollOver = false;
            this.textRegion4.Size = new System.Drawing.Size(120, 17);
            this.textRegion4.StringTrimming = System.Drawing.StringTrimming.None;
            this.textRegion4.TabIndex = 6;
            this.textRegion4.TabStop = false;
            this.textRegion4.Text = "C&onfirm Password";
            this.textRegion4.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.textRegion4.TextColorHover = System.Drawing.Color.Red;
            this.textRegion4.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion3
            // 
            this.textRegion3.BackColor = System.Drawing.Color.Transparent;
            this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion3.ForwardFocus = true;
            this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion3.HoverFont = null;
            this.textRegion3.ImageBorder = 2;
            this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion3.Location = new System.Drawing.Point(21, 136);
            this.textRegion3.Name = "textRegion3";
            this.textRegion3.RollOver = false;
            this.textRegion3.Size = new System.Drawing.Size(120, 17);
            this.textRegion3.StringTrimming = System.Drawing.StringTrimming.None;
            this.textRegion3.TabIndex = 4;
            this.textRegion3.TabStop = false;
            this.textRegion3.Text = "Create &Password";
            this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.textRegion3.TextColorHover = System.Drawing.Color.Red;
            this.textRegion3.VAlign = System.Drawing.StringAlignment.Near;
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
            this.textRegion2.Location = new System.Drawing.Point(21, 80);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.RollOver = false;
            this.textRegion2.Size = new System.Drawing.Size(62, 17);
            this.textRegion2.StringTrimming = System.Drawing.StringTrimming.None;
            this.textRegion2.TabIndex = 2;
            this.textRegion2.TabStop = false;
            this.textRegion2.Text = "&Nickname";
            this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.textRegion2.TextColorHover = System.Drawing.Color.Red;
            this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion1
            // 
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.Location = new System.Drawing.Point(14, 335);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.Size = new System.Drawing.Size(144, 17);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 1;
            this.textRegion1.Text = "Sign in as Existing User";
            this.textRegion1.TextColorDisabled = System.Drawing.Color.LightGray;
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.Click += new System.EventHandler(this.OnSignInExisting);
            // 
            // createButton
            // 
            this.createButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.createButton.BackColor = System.Drawing.Color.Transparent;
            this.createButton.CapInset = 2;
            this.createButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.createButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.createButton.ForceDown = false;
            this.createButton.ForeColor = System.Drawing.Color.Black;
            this.createButton.Location = new System.Drawing.Point(249, 329);
            this.createButton.Name = "createButton";
            this.createButton.Size = new System.Drawing.Size(79, 28);
            this.createButton.TabIndex = 0;
            this.createButton.Text = "&Create";
            this.createButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            // 
            // GNewAccount
            // 
            this.AcceptButton = this.createButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(340, 368);
            this.Controls.Add(this.createButton);
            this.Controls.Add(this.grouperBox1);
            this.Controls.Add(this.textRegion1);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "GNewAccount";
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create New Member";
            this.grouperBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		string Nickname { get { return _tboxNickname.Text; } }

		bool AutoLogin { get { return _cboxAutoLogin.Checked; } }

		bool JoinEmailList { get { return _cboxMailList.Checked; } }

		/// <summary>
		/// Called whenever the user selects a different account in the DropDown
		/// </summary>
		void OnSelectedAccountChanged(GItem item)
		{
			// Takes the nickname from the text before the first '@'. Text without '@', or starting
			// with it, leaves the nickname unchanged.
			string savedText = item.Text;

			if (savedText != null && savedText.Length > 0 && savedText.IndexOf("@") > 0)
			{
				_tboxNickname.Text = savedText.Substring(0, savedText.IndexOf("@"));
			}

			// BeginInvoke needs a window handle, so the UI refresh is queued only once the form
			// has been created.
			if (Created) BeginInvoke(new UpdateUIDelegate(UpdateUI));
		}

		delegate void UpdateUIDelegate();

		/// <summary>
		/// Updates the UI based on the currently selected profile
		/// </summary>
		void UpdateUI()
		{
			string email = _tboxEmail.Text;
			string pw = _tboxPassword.Text;
			string prepw = _tboxRepassword.Text;
		}

		#region Passed Values

		/// <summary>
		/// The User that we created
		/// </summary>
		User User { get { return _user; } }

		#endregion

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			// Focus starts in the password box, since the email and nickname may already be filled
			// from the constructor.
			_tboxPassword.Select();
			_tboxPassword.Focus();
		}

		protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
		{
			// Only OK triggers validation, so Cancel and ResultLogin close immediately.
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}

			// Base handlers and the validators (nickname, e-mail, both passwords) run before the
			// password and server checks, so they can veto the close without any network call.
			base.OnClosing(e);
			// AllValid returning anything other than null counts as a failure here.
			if (e.Cancel || Validator.AllValid(this, true) != null)
			{
				e.Cancel = true;
				return;
			}

			// An exact, case-sensitive string comparison; any difference keeps the dialog open
			// with both boxes as typed.
			if (_tboxPassword.Text != _tboxRepassword.Text)
			{
				// Passwords do not match
				EWM.MessageBox("Passwords do no match, please ensure that both password boxes are identical.", "Passwords do match", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
				return;
			}

			// The dialog is hidden before the server calls. A non-Success result closes it with
			// Cancel, as no account was made.
			Visible = false;
			bool isInUse = false;
            // See if the email address is in use
            UsersService.VerifyEmailResCode resCode =
                App.AppInstance.ConnManager.VerifyEmailAddress(Email, false, out isInUse);
			if (resCode != UsersService.VerifyEmailResCode.Success)
			{
				DialogResult = DialogResult.Cancel;
				return;
			}
			// isInUse is read only after a Success result code. Yes closes with ResultLogin
			// (Abort) so the caller can offer a login; No closes with Cancel.
			if (isInUse)
			{
				// Email address is already in use - open a login window?
				if (EWM.MessageBox("There is already a Grouper user account for " + Email + ".\r\n\r\nWould you like to log in to this existing account?\r\n\r\n",
                    "Email Address In Use", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					DialogResult = ResultLogin;
				}
				else
				{
					DialogResult = DialogResult.Cancel;
				}
				return;
			}
			
			// Verify Email address is correct
			using (GNewAccountEmailVerification gemv = new GNewAccountEmailVerification(Email, Password))
			{
				// ResultNewAccount and ResultLogin from the verification dialog pass straight
				// through as this dialog's result. Cancel and any other value leave DialogResult
				// and e.Cancel as they are.
				DialogResult result = UIUtility.Singleton.ShowDialogSmart(gemv);
				switch (result)
				{
	                case DialogResult.OK:
					    // Create the new account
					    if (!CreateNewUserAccount(gemv.Token))
					    {
						    // A failed creation keeps the dialog alive so the user can retry. It
						    // was hidden for the server calls, so it is shown again.
						    e.Cancel = true;
						    Visible = true;
					    }
					    break;
				    case ResultNewAccount:
					    DialogResult = ResultNewAccount;
						break;
					case ResultLogin:
						DialogResult = ResultLogin;
						break;
					case DialogResult.Cancel:
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Does the actual work of creating a new user account by calling the core
		/// library.
		/// </summary>
		/// <returns>true if it should close the login window.</returns>
		bool CreateNewUserAccount(Guid token)
		{
			// Declared outside the try so the finally block can withdraw the wait popup on every
			// exit, including the successful return.
			PopupRequest req = null;
			try
			{
				// Show Status Message
				req = new PopupRequest("Creating New Account.\n\nPlease Wait.", true);
				req.Priority = 1073741823;
				PopupFormManager.Singleton.QueuePopup(req, PopupFlags.None);

				UsersService.UserEmailsInfo emails = null;
				int userId = 0;
				// variable to pass to login request
				short maxGroups = 255, maxMembers = 1;

				// Create a new User Profile
				_user = null;
				User newUser;
				User loginUser;
				string email = Email;
				// The ASCII-hex hash goes only to OnLoginSucceeded. The server calls for creation,
				// login and the default group all receive the strong hash.
				string passwordHash = HashUtils.GetPasswordHashAsciiAsHex(_tboxPassword.Text);
			    string stronglyHashedPasswordHash = HashUtils.GetPasswordHash(Password);
                UsersService.AccountCreationInfo createInfo = new UsersService.AccountCreationInfo();
				createInfo.FirstName = string.Empty;
				createInfo.LastName = string.Empty;
				createInfo.Nickname = this.Nickname;
				createInfo.Password = this.Password;
				createInfo.PwordHash = stronglyHashedPasswordHash;
				createInfo.EmailList = JoinEmailList;
				createInfo.IdToken = token;
				createInfo.Listed = true;

				// A successful create is followed at once by a login with the same email and
				// strong hash. The login supplies the email list and the group and member limits
				// saved below.
				switch (App.AppInstance.ConnManager.CreateAccount(createInfo, out newUser, out userId))
				{
					case UsersService.CreateAccountResCode.Success:
						switch (App.AppInstance.ConnManager.LoginAccount( Email, stronglyHashedPasswordHash,  out loginUser, out emails,
                            out maxGroups, out maxMembers))
						{
							case UsersService.LoginValidAccountResCode.UsernameValidPasswordInvalid:
								break;
							case UsersService.LoginValidAccountResCode.Success:
								_user = newUser;
								// Success records the created user, then goes on as the service's
								// one success code (OK; no separate AllValid code).
								App.StatusText("Your Grouper account was successfully created. Your user name is " + Email + ".", PopupFlags.Queue | PopupFlags.HighPriority);

								// Set emails based on the ones sent to the server
								UserSettings u = App.AppInstance.SharingManager.GetUserSettings(_user);
								// The settings are filled from the login's output values and
								// written with Persist before the default group is made.
								u.FirstRun = true;
								u.SetEmailAddresses(emails);
                                u.MaxGroups = maxGroups;
                                u.MaxMembers = maxMembers;
								u.Persist();
								
								// Create the default group
								CreateDefaultGroup(_user, stronglyHashedPasswordHash);

								// Now that we have waited for the database to respond
								// we are hopefully not visible and can close
								Visible = false;

								App.AppInstance.OnLoginSucceeded(_user, Email, true, AutoLogin,
									stronglyHashedPasswordHash, passwordHash);
								// Returning true leaves e.Cancel false in OnClosing, so the dialog
								// closes with OK.
								return true;
						}
						break;
					case UsersService.CreateAccountResCode.EmailAlreadyInUse:
						// After this message the method returns false, so the dialog stays open
						// and is shown again for another try.
						EWM.MessageBox("There is already a grouper user account with this email. Please sign in to your account.", "Email Address In Use", MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					default:
						EWM.MessageBox("Grouper failed to create a new account. The Grouper server may be down. Please try again later.", "Error Creating Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
				}
			}
			finally
			{
				PopupFormManager.Singleton.CancelPopup(req);
			}
			return false;
		}

		/// <summary>
		/// Forcibly create the default group for the user
		/// </summary>
		/// <param name="u"></param>
		protected void CreateDefaultGroup(User u, string passwordHash)
		{
			// Ignore problems creating the group
			if (u == null || App.AppInstance == null || App.AppInstance.ConnManager == null)
				return;

			BriraRex.Core.ConnectionManagerProxy connMgr = App.AppInstance.ConnManager;
			Group g = null;
			connMgr.CreateGroup(u, passwordHash, u.Nickname + "\'s Group", u.Nickname + "\'s Private Group", false, out g);
        }

		private void OnTextChanged(object sender, EventArgs e)
		{
			// A nickname that is empty or only whitespace resumes automatic filling from the
			// email.
			if (_tboxNickname.Text.Trim().Length == 0)
			{
				nicknameEdited = false;
			}
			if (nicknameEdited)
				return;

			string newValue = _tboxEmail.Text;
			int index = _tboxEmail.Text.IndexOf('@');
			if (index != -1)
				newValue = _tboxEmail.Text.Substring(0, index);
			_tboxNickname.Text = newValue;
		}

		/// <summary>
		/// Set by any KeyDown in the nickname box, including keys such as arrows that change no
		/// text.
		/// </summary>
		bool nicknameEdited = false;
		private void OnNicknameChanged(object sender, KeyEventArgs e)
		{
			nicknameEdited = true;
		}

		private void SignIn(object sender, EventArgs e)
		{
			DialogResult = ResultLogin;
		}

		/// <summary>
		/// Setting DialogResult closes the modal form. OnClosing then returns early because the
		/// result is not OK.
		/// </summary>
		private void OnSignInExisting(object sender, EventArgs e)
		{
			DialogResult = ResultLogin;
		}

		/// <summary>
		/// Reads and writes the email box directly. Writing it raises the box's TextChanged, which
		/// OnTextChanged handles.
		/// </summary>
		public string Email
		{
			get { return this._tboxEmail.Text; }
			set { this._tboxEmail.Text = value; }
		}

		public string Password { get { return _tboxPassword.Text;}}
	}
}
