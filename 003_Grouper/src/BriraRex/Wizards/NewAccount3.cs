/*
 * Collects the password, nickname and email addresses for a new account as one wizard page, then
 * creates the account on the server and signs in. Setting WizardWindow configures the buttons and
 * creates or reuses the shared NewAccountWizardObject. It also fills the email check list, and
 * checking emails in turn fills the account-name drop-down, whose selection seeds the nickname.
 * The create button validates the form, checks that the passwords match and calls Create, which
 * gathers a token for each chosen email, creates the account and logs in; on success, user
 * settings and the profile image are saved. Email server messages arriving while this page is
 * active extend the list, and the subscription is dropped when the wizard window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Forms;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Sharing;
using Grouper.WebClientUtils;
using Grouper.Network.UsersService;
using Grouper.CustomControls;

namespace BriraRex.Wizards {	
	public class NewAccount3 : WizardControl {
		private LinkLabel linkLabel1;
		public TextBox _repasswordTBox;
		public TextBox _passwordTBox;
		private Label label2;
		private Label label3;
		private Label label7;
		private Label label8;
		private ComboBox _cboxAccountName;
		private CheckedListBox _cboxEmails;
		private CheckBox _cboxAutoLogin;
		private TextBox _tboxNickname;
		private Label label5;
		private CheckBox _cboxMailList;
		private LinkLabel _lblAnotherEmail;
		private GrouperBox grouperBox1;
		private GrouperBox _gboxEmails;
		private ValidatorPassword vp1, vp2;		
		private ValidatorNickName validatorNickName;
		private Label _lblTitle;

		public override WizardWindow WizardWindow {
			set {
				base.WizardWindow = value;

				WizardButtonConfig[] buttonConfigs = new WizardButtonConfig[]{
					new WizardButtonConfig(
						false, false, DialogResult.None, null,
						false, false, false
					),
					new WizardButtonConfig (
						true, true, DialogResult.None, "&Create",
						true, true, false
					),
					new WizardButtonConfig (
						true, true, DialogResult.Cancel, "Cancel",
						false, false, true
					)
				};
				value.ConfigureWizardButtons(buttonConfigs);
				
				// Stays true when the wizard object already exists, for example when the user
				// comes back to this page, so the checked state is restored from its stored Email
				// instead of the default.
				bool fOldAccount = true;
				// create the new account object, if necessary
				if(base.WizardWindow.WizardObject == null) {
					base.WizardWindow.WizardObject = new NewAccountWizardObject();					
					fOldAccount = false;
				}

				// Pairs with the subscription made in the constructor; Wizard_Closed removes it so
				// the manager stops calling into this page once the window is gone.
				value.Closed += new EventHandler(Wizard_Closed);

				// Setup the email list and account name information
				ICollection emailList = App.ServerMsgsManager.GetUniqueEmailList();
				int nFirstIndex = 0;
				// For a fresh object, only the first email is checked: with emails a, b and c,
				// only a starts checked. For a reused object, only an email equal to the stored
				// Email is checked.
				foreach(string email in emailList) {
					bool fChecked;
					if(fOldAccount) {
						fChecked = ((NewAccountWizardObject)base.WizardWindow.WizardObject).Email == email;						
					}
					else {
						fChecked = nFirstIndex == 0 ? true : false;
					}
					this._cboxEmails.Items.Add(email, fChecked);
					nFirstIndex++;
				}

				// The email group is shown only when there is a choice to make: one address keeps
				// it hidden, two or more show it.
				this.ShowEmailsUI((this._cboxEmails.Items.Count > 1) ? true : false);
			}
		}

		public void SelectFirstPasswordBox() {
			this._passwordTBox.Select(); this._passwordTBox.Focus();
		}

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// From construction on, the page listens for new server messages, even before it is placed
		/// in a window.
		/// </summary>
		public NewAccount3(App app) : base(app) {
			// Fix FPU flags.
			App.FixFPU();

			InitializeComponent();

			Resizable = false;
			MaxSize = PreferredSize = new Size(515, 385);
			CaptionID = "HdrCNA.png";
			
			// Starts the check list empty so it holds only addresses added by the WizardWindow
			// setter and the message handler.
			this._cboxEmails.Items.Clear();

			// Register for the new server message event
			App.ServerMsgsManager.NewServerMsgEvent += new ServerMsgsManager.NewServerMsgEventHandler(ServerMsgsManager_NewServerMsgEvent);

			Title = "Grouper Account Details";
		}
		#region Events		
		protected override void Wizard_ButtonClickEvent(object sender, 
			WizardWindow.ButtonClickEventArgs e) {	
			switch(e.DialogButtons) {
				case WizardWindow.DialogButtons.B2: {
					// A non-null result ends the handler before any server call. The password and
					// nickname boxes carry their validators in Tag.
					if(Grouper.CustomControls.Validator.AllValid(e.Control, true) != null) return;
					NewAccount3 na3 = (NewAccount3)this;

					if(na3._passwordTBox.Text != na3._repasswordTBox.Text) {
						Grouper.CustomControls.EWM.MessageBox("Passwords do no match, please "
											+ "ensure that both password boxes are "
											+ "identical.",
										"Passwords do match",
										MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}		

					// Reset any previously logged in user.
					this.User = null;							
					string strPwordHash;
					int nInvites;
					UserEmailsInfo uei;
					short nMaxGroups;
					short nMaxMembers;
					// On success, Create has already set User, and its out values feed the user
					// settings and the sign-in below.
					CreateAccountResCode iRetCode = Create(na3, out strPwordHash,
						out nInvites, out uei, out nMaxGroups, out nMaxMembers);
					switch(iRetCode) {
						case CreateAccountResCode.CreateAccountSuccess: {
							// The account was successfully created.	
							App.StatusText("Your Grouper account was successfully created. Your "
											+ "user name is " + this.AccountName + ".",
											PopupFlags.Success);

							// Mark the account as created.
							((NewAccountWizardObject)this.WizardWindow.WizardObject).AccountCreated = true;

							// Delete any email map tokens.
							ArrayList accountEmails = new ArrayList();
							// The account name plus every other checked email; their stored
							// messages are deleted because their tokens were consumed by the
							// creation.
							accountEmails.Add(this.AccountName);
							accountEmails.AddRange(na3.CheckedOtherEmails);
							App.ServerMsgsManager.DeleteMessages(accountEmails, false);

							// Update user settings information and save it out.
							UserSettings us = App.SharingManager.GetUserSettings(User);
							us.FirstRun = true;
							us.SetEmailAddresses(uei);
							us.MaxGroups = nMaxGroups;
							us.MaxMembers = nMaxMembers;							
							us.Persist();
							// Auto sign-in, the password hash and the e-mail are the host's settings: signing in keeps them.
							App.OnLoginSucceeded(User, AccountName, true, na3.AutoLogin, strPwordHash, null);

							// Save out our profile image
							try {
								// Any exception from saving the image is discarded, so the wizard
								// still finishes with OK.
								this.PersistUserImage(this.User);
							}
							catch {
								;
							}

							this.WizardWindow.DialogResult = DialogResult.OK;
							break;
						}

						case CreateAccountResCode.CreateAccountAlreadyExists: {
							// Error
							Grouper.CustomControls.EWM.MessageBox("There is already a grouper user account "
												+ "with this email. Please sign in to your account.",
											"Email Address In User",
											MessageBoxButtons.OK, MessageBoxIcon.Information);
							break;
						}

						// Also receives the BadToken and NetworkError codes that Create produces
						// itself.
						default: {
							Grouper.CustomControls.EWM.MessageBox("Grouper failed to create a new account. The "
												+ "Grouper server may be down. Please try again later.",
											"Error Creating Account",
											MessageBoxButtons.OK, MessageBoxIcon.Error);
							break;
						}
					}
					break;
				}
			}
		}

		// Our NewAccount3 wizard code persists the user image in the NewAccountWizardObject
		// during creation time (because we don't have a user to save it to yet).
		// After the user actually creates an account and signs in, we call this method
		// again to save the image out (the first time this method gets called).
		public void PersistUserImage(User u) {
			((NewAccountWizardObject)this.WizardWindow.WizardObject).UserImage.PersistImage(u);
		}
		#endregion		
		#region Convenience
		/// <summary>
		/// The wait popup is cancelled in finally, so it goes away on every early return and on any
		/// exception.
		/// </summary>
		private CreateAccountResCode Create(NewAccount3 na3, out string strPwordHash,
							out int nInvites, out UserEmailsInfo uei,
							out short nMaxGroups, out short nMaxMembers) {
			PopupRequest form = null;
			try {
				form = new PopupRequest("Creating New Account.\n\nPlease Wait.", true);
				form.Priority = 1073741823;
				PopupFormManager.Singleton.QueuePopup(form, PopupFlags.None);

				User u = null;
				uei = null;
				strPwordHash = null;
				nInvites = 0;
				// These defaults are what the caller receives when creation fails before login; a
				// successful login overwrites them.
				nMaxGroups = 255;
				nMaxMembers = 1;

				string strEmail = na3.AccountName;
				Guid tok = Guid.Empty;

				// The account name needs a token from a matching EmailServerMsg. Without one,
				// BadToken is returned and the server is never contacted.
				ServerMsg sm = App.ServerMsgsManager.GetMatch(strEmail);
				if(sm != null) {
					tok = ((EmailServerMsg)sm).GetToken();
				}
				if(tok == Guid.Empty) {
					return CreateAccountResCode.CreateAccountBadToken;
				}

				ICollection checkedOtherEmails = na3.CheckedOtherEmails;
				ArrayList alOtherTokens = new ArrayList();
				if(checkedOtherEmails.Count > 0) {
					// An email with no matching message still contributes Guid.Empty, so Tokens
					// keeps one entry per checked other email, in the same order.
					foreach(string otherEmails in checkedOtherEmails) {
						Guid otherTok = Guid.Empty;
						ServerMsg otherSm = App.ServerMsgsManager.GetMatch(otherEmails);
						if (otherSm != null) {
							otherTok = ((EmailServerMsg)otherSm).GetToken();
						}
						alOtherTokens.Add(otherTok);
					}
				}

				// Stays null rather than an empty array when no other emails are checked.
				Guid[] otherEmailIds = null;
				if(alOtherTokens.Count > 0) {
					otherEmailIds = new Guid[alOtherTokens.Count];
					alOtherTokens.CopyTo(otherEmailIds);
				}
				
				// The hash is computed once, sent with the account info, reused for the login
				// below and handed back to the caller for sign-in.
				strPwordHash = Grouper.WebServiceClientUtils.HashUtils.GetPasswordHash(na3.Password);

				AccountCreationInfo info = new AccountCreationInfo();
				info.FirstName = "";
				info.LastName = "";
				info.Nickname = na3.Nickname;
				info.Password = na3.Password;
				info.PwordHash = strPwordHash;
				info.EmailList = na3.JoinEmailList;
				info.IdToken = tok;
				info.Tokens = otherEmailIds;
				
				CreateAccountResCode od = App.ConnManager.CreateAccount(info, out u, out nInvites);
				switch(od) {
					case CreateAccountResCode.CreateAccountSuccess:
						// Logs in right after creation to obtain the User object, the email
						// information and the group limits.
						LoginValidAccountResCode lod = App.ConnManager.LoginAccount(
							this.AccountName,
							strPwordHash,
							out u,
							out uei,
							out nMaxGroups,
							out nMaxMembers);
	
						switch(lod) {
							case LoginValidAccountResCode.Success:
								User = u;
								return od;
							// Login failures after a successful creation are reported as a network
							// error, and so is any other login code after the switch.
							case LoginValidAccountResCode.InvalidUser:
							case LoginValidAccountResCode.InvalidPassword:
								return CreateAccountResCode.CreateAccountNetworkError;
						}
						// Should never reach here.
						return CreateAccountResCode.CreateAccountNetworkError;
					default:
						return od;
				}
			}
			finally {
				PopupFormManager.Singleton.CancelPopup(form);
			}
		}
		private void ShowEmailsUI(bool fShow) {
			SuspendLayout();
			this._gboxEmails.Visible = fShow;
			ResumeLayout();
		}
		#endregion
		#region Properties
		public string AccountName {
			get {
				return this._cboxAccountName.Text;
			}
		}
		/// <summary>
		/// Checked emails other than the one chosen as account name. With a and b checked and a as
		/// the account, the result is [b].
		/// </summary>
		public ICollection CheckedOtherEmails {
			get {
				string strPrimaryEmail = this._cboxAccountName.Text;
				ArrayList retArr = new ArrayList();
				foreach(string email in this._cboxEmails.CheckedItems) {
					if(!email.Equals(strPrimaryEmail)) {
						retArr.Add(email);
					}
				}
				
				return retArr;
			}
		}
		public string Nickname {
			get {
				return this._tboxNickname.Text;
			}
		}
		public string Password {
			get {
				return this._passwordTBox.Text;
			}
		}
		public bool AutoLogin {
			get {
				return this._cboxAutoLogin.Checked;
			}
		}
		public bool JoinEmailList {
			get {
				return this._cboxMailList.Checked;
			}
		}
		#endregion
				
		#region Event Handlers				
		/// <summary>
		/// Ignored unless this page is the wizard's current page, and only email messages with a
		/// non-blank address are handled.
		/// </summary>
		private void ServerMsgsManager_NewServerMsgEvent(object sender, NewServerMsgEventArgs
															args) {
			// Only deal with this if this is the active page
			if(base._ww.PageControl != (Control)this) return;
			
			// Check the validity of the new server message first
			if(!(args.Message is EmailServerMsg)) return;
			EmailServerMsg esm = args.Message as EmailServerMsg;
			string sAddr = esm.EmailAddress;
			
			// Empty messages mean that there have been no new messages since we last checked.
			if(sAddr == "") {
				return;
			}
					
			// Bring window to focus			
			base._ww.Activate();			

			// Add this email to my email list, if it doesn't exist already
			int nIndex = this._cboxEmails.FindStringExact(sAddr);
			if(nIndex == -1) {
				this._cboxEmails.Items.Add(sAddr, false);				
			}
			
			// Possibly make full UI appear if not already visible
			this.ShowEmailsUI((this._cboxEmails.Items.Count > 1) ? true : false);
		}
		#endregion
		#region Windows Form Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this._repasswordTBox = new System.Windows.Forms.TextBox();
			this.vp2 = new Grouper.CustomControls.ValidatorPassword();
			this._passwordTBox = new System.Windows.Forms.TextBox();
			this.vp1 = new Grouper.CustomControls.ValidatorPassword();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this._cboxAccountName = new System.Windows.Forms.ComboBox();
			this._cboxEmails = new System.Windows.Forms.CheckedListBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this._cboxAutoLogin = new System.Windows.Forms.CheckBox();
			this._tboxNickname = new System.Windows.Forms.TextBox();
			this.validatorNickName = new Grouper.CustomControls.ValidatorNickName();
			this.label5 = new System.Windows.Forms.Label();
			this._cboxMailList = new System.Windows.Forms.CheckBox();
			this._lblAnotherEmail = new System.Windows.Forms.LinkLabel();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this._lblTitle = new System.Windows.Forms.Label();
			this._gboxEmails = new Grouper.CustomControls.GrouperBox();
			this.grouperBox1.SuspendLayout();
			this._gboxEmails.SuspendLayout();
			this.SuspendLayout();
			// 
			// linkLabel1
			// 
			this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.linkLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.linkLabel1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.linkLabel1.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(2)), ((System.Byte)(58)), ((System.Byte)(217)));
			this.linkLabel1.Location = new System.Drawing.Point(13, 255);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(198, 15);
			this.linkLabel1.TabIndex = 2;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Existing Member Sign In Here";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lblLogin_LinkClicked);
			// 
			// _repasswordTBox
			// 
			this._repasswordTBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._repasswordTBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this._repasswordTBox.ForeColor = System.Drawing.Color.Black;
			this._repasswordTBox.Location = new System.Drawing.Point(241, 108);
			this._repasswordTBox.MaxLength = 50;
			this._repasswordTBox.Name = "_repasswordTBox";
			this._repasswordTBox.PasswordChar = '*';
			this._repasswordTBox.Size = new System.Drawing.Size(190, 22);
			this._repasswordTBox.TabIndex = 8;
			this._repasswordTBox.Tag = this.vp2;
			this._repasswordTBox.Text = "";
			// 
			// vp2
			// 
			this.vp2.AcceptBlank = false;
			this.vp2.Validatee = this._repasswordTBox;
			// 
			// _passwordTBox
			// 
			this._passwordTBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._passwordTBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this._passwordTBox.ForeColor = System.Drawing.Color.Black;
			this._passwordTBox.Location = new System.Drawing.Point(241, 66);
			this._passwordTBox.MaxLength = 50;
			this._passwordTBox.Name = "_passwordTBox";
			this._passwordTBox.PasswordChar = '*';
			this._passwordTBox.Size = new System.Drawing.Size(190, 22);
			this._passwordTBox.TabIndex = 6;
			this._passwordTBox.Tag = this.vp1;
			this._passwordTBox.Text = "";
			// 
			// vp1
			// 
			this.vp1.AcceptBlank = false;
			this.vp1.Validatee = this._passwordTBox;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(239, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(108, 18);
			this.label2.TabIndex = 5;
			this.label2.Text = "Create &Password";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(239, 90);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(114, 18);
			this.label3.TabIndex = 7;
			this.label3.Text = "&Re-type Password";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _cboxAccountName
			// 
			this._cboxAccountName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cboxAccountName.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this._cboxAccountName.ForeColor = System.Drawing.Color.Black;
			this._cboxAccountName.Location = new System.Drawing.Point(24, 66);
			this._cboxAccountName.Name = "_cboxAccountName";
			this._cboxAccountName.Size = new System.Drawing.Size(198, 24);
			this._cboxAccountName.TabIndex = 2;
			this._cboxAccountName.SelectedIndexChanged += new System.EventHandler(this._cboxAccountName_SelectedIndexChanged);
			// 
			// _cboxEmails
			// 
			this._cboxEmails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._cboxEmails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._cboxEmails.CheckOnClick = true;
			this._cboxEmails.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._cboxEmails.ForeColor = System.Drawing.Color.Black;
			this._cboxEmails.Location = new System.Drawing.Point(24, 33);
			this._cboxEmails.Name = "_cboxEmails";
			this._cboxEmails.ScrollAlwaysVisible = true;
			this._cboxEmails.Size = new System.Drawing.Size(407, 36);
			this._cboxEmails.TabIndex = 1;
			this._cboxEmails.ThreeDCheckBoxes = true;
			this._cboxEmails.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._cboxEmails_ItemCheck);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.BackColor = System.Drawing.Color.Transparent;
			this.label7.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.label7.ForeColor = System.Drawing.Color.Black;
			this.label7.Location = new System.Drawing.Point(21, 48);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(125, 18);
			this.label7.TabIndex = 1;
			this.label7.Text = "&Grouper User Name";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label8
			// 
			this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label8.AutoSize = true;
			this.label8.BackColor = System.Drawing.Color.Transparent;
			this.label8.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label8.ForeColor = System.Drawing.Color.Black;
			this.label8.Location = new System.Drawing.Point(24, 15);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(293, 18);
			this.label8.TabIndex = 0;
			this.label8.Text = "A&ssociate one or more emails with your account:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _cboxAutoLogin
			// 
			this._cboxAutoLogin.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
			this._cboxAutoLogin.Checked = true;
			this._cboxAutoLogin.CheckState = System.Windows.Forms.CheckState.Checked;
			this._cboxAutoLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._cboxAutoLogin.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._cboxAutoLogin.ForeColor = System.Drawing.Color.Black;
			this._cboxAutoLogin.Location = new System.Drawing.Point(24, 141);
			this._cboxAutoLogin.Name = "_cboxAutoLogin";
			this._cboxAutoLogin.Size = new System.Drawing.Size(146, 18);
			this._cboxAutoLogin.TabIndex = 9;
			this._cboxAutoLogin.Text = "&Automatic Sign-in";
			// 
			// _tboxNickname
			// 
			this._tboxNickname.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._tboxNickname.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this._tboxNickname.ForeColor = System.Drawing.Color.Black;
			this._tboxNickname.Location = new System.Drawing.Point(24, 108);
			this._tboxNickname.MaxLength = 20;
			this._tboxNickname.Name = "_tboxNickname";
			this._tboxNickname.Size = new System.Drawing.Size(198, 22);
			this._tboxNickname.TabIndex = 4;
			this._tboxNickname.Tag = this.validatorNickName;
			this._tboxNickname.Text = "";
			// 
			// validatorNickName
			// 
			this.validatorNickName.AcceptBlank = false;
			this.validatorNickName.Validatee = this._tboxNickname;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.label5.ForeColor = System.Drawing.Color.Black;
			this.label5.Location = new System.Drawing.Point(22, 90);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 18);
			this.label5.TabIndex = 3;
			this.label5.Text = "&Nickname";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _cboxMailList
			// 
			this._cboxMailList.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
			this._cboxMailList.Checked = true;
			this._cboxMailList.CheckState = System.Windows.Forms.CheckState.Checked;
			this._cboxMailList.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._cboxMailList.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._cboxMailList.ForeColor = System.Drawing.Color.Black;
			this._cboxMailList.Location = new System.Drawing.Point(181, 141);
			this._cboxMailList.Name = "_cboxMailList";
			this._cboxMailList.Size = new System.Drawing.Size(245, 18);
			this._cboxMailList.TabIndex = 10;
			this._cboxMailList.Text = "&Join the Grouper Mailing List";
			// 
			// _lblAnotherEmail
			// 
			this._lblAnotherEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._lblAnotherEmail.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._lblAnotherEmail.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(2)), ((System.Byte)(58)), ((System.Byte)(217)));
			this._lblAnotherEmail.Location = new System.Drawing.Point(219, 255);
			this._lblAnotherEmail.Name = "_lblAnotherEmail";
			this._lblAnotherEmail.Size = new System.Drawing.Size(222, 16);
			this._lblAnotherEmail.TabIndex = 3;
			this._lblAnotherEmail.TabStop = true;
			this._lblAnotherEmail.Text = "Use a different email address";
			this._lblAnotherEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lblAnotherEmail_LinkClicked);
			// 
			// grouperBox1
			// 
			this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grouperBox1.Controls.Add(this._lblTitle);
			this.grouperBox1.Controls.Add(this.label7);
			this.grouperBox1.Controls.Add(this.label2);
			this.grouperBox1.Controls.Add(this._tboxNickname);
			this.grouperBox1.Controls.Add(this._repasswordTBox);
			this.grouperBox1.Controls.Add(this.label3);
			this.grouperBox1.Controls.Add(this._passwordTBox);
			this.grouperBox1.Controls.Add(this._cboxAccountName);
			this.grouperBox1.Controls.Add(this.label5);
			this.grouperBox1.Controls.Add(this._cboxMailList);
			this.grouperBox1.Controls.Add(this._cboxAutoLogin);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.grouperBox1.Location = new System.Drawing.Point(0, 0);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this.grouperBox1.OutlineWidth = 1F;
			this.grouperBox1.Radius = 6;
			this.grouperBox1.Size = new System.Drawing.Size(451, 171);
			this.grouperBox1.TabIndex = 0;
			this.grouperBox1.Text = "Create a New Grouper Account";
			// 
			// _lblTitle
			// 
			this._lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._lblTitle.BackColor = System.Drawing.Color.Transparent;
			this._lblTitle.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._lblTitle.ForeColor = System.Drawing.Color.Black;
			this._lblTitle.Location = new System.Drawing.Point(21, 20);
			this._lblTitle.Name = "_lblTitle";
			this._lblTitle.Size = new System.Drawing.Size(409, 31);
			this._lblTitle.TabIndex = 0;
			this._lblTitle.Text = "Finish creating your account by entering a password.";
			// 
			// _gboxEmails
			// 
			this._gboxEmails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._gboxEmails.Controls.Add(this.label8);
			this._gboxEmails.Controls.Add(this._cboxEmails);
			this._gboxEmails.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this._gboxEmails.ForeColor = System.Drawing.Color.Black;
			this._gboxEmails.Location = new System.Drawing.Point(0, 178);
			this._gboxEmails.Name = "_gboxEmails";
			this._gboxEmails.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this._gboxEmails.OutlineWidth = 1F;
			this._gboxEmails.Radius = 6;
			this._gboxEmails.Size = new System.Drawing.Size(451, 77);
			this._gboxEmails.TabIndex = 1;
			this._gboxEmails.Text = "Account Emails";
			// 
			// NewAccount3
			// 
			this.Controls.Add(this.grouperBox1);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this._lblAnotherEmail);
			this.Controls.Add(this._gboxEmails);
			this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.Name = "NewAccount3";
			this.grouperBox1.ResumeLayout(false);
			this._gboxEmails.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Keeps the account-name drop-down equal to the set of checked emails. Checking an email
		/// adds it, and the first one added becomes the selection. Unchecking removes it, except
		/// that unchecking the only remaining one is reverted.
		/// </summary>
		private void _cboxEmails_ItemCheck(object sender, ItemCheckEventArgs e) {			
			// Convenient variable names
			string emailStr = (string)this._cboxEmails.Items[e.Index];
			if(e.NewValue == CheckState.Checked) {
				// Exit if new value has already been checked				
				if(this._cboxAccountName.Items.Contains(emailStr)) return;
				
				// Otherwise add it to the list of valid account names
				this._cboxAccountName.Items.Add(emailStr);
				
				// No other options were previously there, so set this item as the default
				if(this._cboxAccountName.Items.Count == 1) {
					this._cboxAccountName.SelectedItem = emailStr;
				}
			}
			else if(e.NewValue == CheckState.Unchecked) {
				if(!this._cboxAccountName.Items.Contains(emailStr)) return;

				// Cannot uncheck last available account name
				if(this._cboxAccountName.Items.Count == 1) {
					// Setting NewValue back to CurrentValue cancels the uncheck before the list
					// applies it.
					e.NewValue = e.CurrentValue;
					Grouper.CustomControls.EWM.MessageBox("You must associate at least one verified email address"
								+ " with your account. Please check another email "
								+ "address and try again",						
		                "Can not uncheck address",
		                MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				this._cboxAccountName.Items.Remove(emailStr);				
			}
		}
		#endregion
		#region EventHandlers
		private void _cboxAccountName_SelectedIndexChanged(object sender, EventArgs e) {
			string s = (string)this._cboxAccountName.SelectedItem;
			
			if(s != null && s.Length > 0) {
				// The nickname becomes the text before the '@', so 'abc@def' gives 'abc'; this
				// overwrites anything typed earlier.
				this._tboxNickname.Text = s.Substring(0, s.IndexOf("@"));
			}
			// Deferred through BeginInvoke, which needs a window handle, so it runs only once the
			// control has been created.
			if(this.Created) BeginInvoke(new NewAccount3.UpdateUIDelegate(this.UpdateUI));
		}
		private delegate void UpdateUIDelegate();
		private void UpdateUI() {
			string email = (string)this._cboxAccountName.SelectedItem;
			string pass = this._passwordTBox.Text;
			string repass = this._repasswordTBox.Text;
		}
		private void _lblLogin_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// Replaces this page with the sign-in page; account creation is abandoned.
			this.WizardWindow.PageControl = new LoginControl(App);
		}
		private void _lblAnotherEmail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// Returns to the first new-account page so another address can be entered.
			this.WizardWindow.PageControl = new NewAccount1(App);
		}
		#endregion
		/// <summary>	
		/// Called when the object is closed by any means
		/// </summary>
		private void Wizard_Closed(object sender, EventArgs e) {
			// A new delegate instance removes the earlier one because delegates compare equal by
			// target and method.
			App.ServerMsgsManager.NewServerMsgEvent -= new ServerMsgsManager.NewServerMsgEventHandler(ServerMsgsManager_NewServerMsgEvent);
		}
	}
}
