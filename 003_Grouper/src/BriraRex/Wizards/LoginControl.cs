/*
 * Runs the sign-in page of a wizard. It fills an editable account-name combo box from server
 * e-mail messages, local user names and the last login e-mail, preselects one entry, and puts
 * focus on the password when any name is listed. Assigning WizardWindow sets up the buttons, a
 * LoginWizardObject and a close hook. The sign-in button hashes the typed password and calls the
 * connection manager; on success it saves settings and limits, reports the login and sets the
 * dialog result to OK, while failure codes show a message or move to a transfer page. The
 * server-message subscription made in the constructor is removed when the wizard closes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;


namespace BriraRex.Wizards
{
		/// <summary>
		/// Summary description for Login.
		/// </summary>
		public class LoginControl : WizardControl
		{
				#region Fields
				private System.Windows.Forms.TextBox _passwordTBox;
				private System.Windows.Forms.Label label1;
				private System.Windows.Forms.Label label2;
				private System.Windows.Forms.ComboBox _tboxUserName;
				private System.Windows.Forms.CheckBox _cboxAutoLogin;
				private System.Windows.Forms.LinkLabel _newAccountLabel;
				private System.Windows.Forms.LinkLabel _lblEmailPword;
				private System.Windows.Forms.Label _lblTitle;
				private System.Windows.Forms.Label label3;
				private GrouperBox grouperBox1;
				private GrouperBox grouperBox2;
				private ValidatorPassword validatorPassword;
				private ValidatorUserName validatorUserName;
				/// <summary>
				/// Required designer variable.
				/// </summary>
				private System.ComponentModel.Container components = null;

				Hashtable _mapGroups = new Hashtable();
				#endregion Fields

				#region Properties

				public string AccountName
				{
						get
						{
								return _tboxUserName.Text;
						}
				}
				public string Password
				{
						get
						{
								return _passwordTBox.Text;
						}
				}
				public bool AutoLogin
				{
						get
						{
								return _cboxAutoLogin.Checked;
						}
				}

				/// <summary>
				/// Setting the window configures three buttons in order: the first with all flags
				/// false, the second labelled Sign In, the third Cancel returning
				/// DialogResult.Cancel. It also hooks Closed to drop the server-message handler,
				/// and installs the LoginWizardObject that the sign-in handler later casts back to
				/// store the e-mail.
				/// </summary>
				public override WizardWindow WizardWindow
				{
						set
						{
								base.WizardWindow = value;
								// The user cannot go back from this page
								base.WizardWindow.ConfigureWizardButtons(new WizardButtonConfig[] {
										new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false),
										new WizardButtonConfig(true, true, DialogResult.None, "&Sign In", true, true, false),
										new WizardButtonConfig(true, true, DialogResult.Cancel, "Cancel", false, false, true) });
								base.WizardWindow.Closed += new EventHandler(Wizard_Closed);
								base.WizardWindow.WizardObject = new LoginWizardObject();
						}
				}
				#endregion Properties

				#region Constructors

				/// <summary>
				/// The one-argument constructor runs first, so the list is already filled and a
				/// name may already be selected; the given name is then appended and selected,
				/// replacing that choice, and the password box is prefilled.
				/// </summary>
				public LoginControl(App app, string accountName, string password)
						: this(app)
				{
						int ii = _tboxUserName.Items.Add(accountName);
						_tboxUserName.SelectedIndex = ii;
						_passwordTBox.Text = password;
				}

				public LoginControl(App app)
						: base(app)
				{

						App.FixFPU();
						InitializeComponent();

						Resizable = false;
						MaxSize = PreferredSize = new System.Drawing.Size(515, 385);						
						Title = "Grouper Login";
						CaptionID = "HdrLGA.png";

						_tboxUserName.Items.Clear();

						App = app;

						// Subscribed here and removed in Wizard_Closed; without that removal the
						// manager's event would keep a reference to this page and call into it
						// after the wizard closes.
						App.ServerMsgsManager.NewServerMsgEvent += new ServerMsgsManager.NewServerMsgEventHandler(ServerMsgsManager_NewServerMsgEvent);

						// loops through both the secondary emaila account and locals accounts
						// and adds them to the Email combo box.
						ICollection setUserEmail = App.ServerMsgsManager.GetUniqueEmailList();
						foreach (string userEmail in setUserEmail)
						{

								// Server e-mails skip null and empty entries but are not checked
								// against each other here; the later sources are only added when
								// FindStringExact, which ignores case, finds no match.
								if (userEmail != null && userEmail.Length > 0)
								{
										_tboxUserName.Items.Add(userEmail);
								}
						}

						setUserEmail = App.SharingManager.GetLocalUserNames();
						foreach (string userEmail in setUserEmail)
						{
								if (_tboxUserName.FindStringExact(userEmail) == -1)
								{
										_tboxUserName.Items.Add(userEmail);
								}
						}

						// load the last login user name into the TextControl.
						if (App.SharingManager.LastLoginEmail != null &&
								 _tboxUserName.FindStringExact(App.SharingManager.LastLoginEmail) == -1)
						{
								_tboxUserName.Items.Add(App.SharingManager.LastLoginEmail);
						}

						// Example: one server e-mail, one different local name and a last-login
						// e-mail matching neither give three items, so the last-login entry at
						// index 2 is selected. With zero items nothing is selected.
						int numAccounts = _tboxUserName.Items.Count;

						// fill the User Name text control with the last log in user, or
						// just use the first entry if there is only one.	
						if (numAccounts == 1)
						{
								// there is only one account -- use it.
								_tboxUserName.SelectedIndex = 0;
						}
						else if (numAccounts > 1)
						{
								// there are multiple anccounts, use the last email address
								// the user logged in with
								string lastLoginEmail = App.SharingManager.LastLoginEmail;
								// A non-null last-login e-mail was added above when missing, so
								// iFind is a valid index here; when it is null no item is selected
								// and the box stays blank.
								if (lastLoginEmail != null)
								{
										int iFind = _tboxUserName.FindStringExact(lastLoginEmail);
										_tboxUserName.SelectedIndex = iFind;
								}
						}
				}

				private void ServerMsgsManager_NewServerMsgEvent(object sender, NewServerMsgEventArgs args)
				{
						// Only e-mail messages carry an address to offer; other message types and
						// empty addresses leave the list unchanged.
						if (!(args.Message is EmailServerMsg))
						{
								return;
						}

						EmailServerMsg msg = args.Message as EmailServerMsg;
						string emailServerMsg = msg.EmailAddress;

						if (emailServerMsg == "")
						{
								return;
						}

						// if the email server msg's email is not in the list, add it.
						if (_tboxUserName.FindStringExact(emailServerMsg) == -1)
						{
								_tboxUserName.Items.Add(emailServerMsg);
						}
				}

				#endregion Constructor

				#region Utilities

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

				#region Web Designer generated code
				/// <summary>
				/// Required method for Designer support - do not modify
				/// the contents of this method with the code editor.
				/// </summary>
				private void InitializeComponent()
				{
						this._passwordTBox = new System.Windows.Forms.TextBox();
						this.validatorPassword = new Grouper.CustomControls.ValidatorPassword();
						this.label1 = new System.Windows.Forms.Label();
						this.label2 = new System.Windows.Forms.Label();
						this._tboxUserName = new System.Windows.Forms.ComboBox();
						this.validatorUserName = new Grouper.CustomControls.ValidatorUserName();
						this._cboxAutoLogin = new System.Windows.Forms.CheckBox();
						this._newAccountLabel = new System.Windows.Forms.LinkLabel();
						this._lblEmailPword = new System.Windows.Forms.LinkLabel();
						this.label3 = new System.Windows.Forms.Label();
						this._lblTitle = new System.Windows.Forms.Label();
						this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
						this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
						this.grouperBox1.SuspendLayout();
						this.grouperBox2.SuspendLayout();
						this.SuspendLayout();
						// 
						// _passwordTBox
						// 
						this._passwordTBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this._passwordTBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
						this._passwordTBox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this._passwordTBox.ForeColor = System.Drawing.Color.Black;
						this._passwordTBox.Location = new System.Drawing.Point(24, 84);
						this._passwordTBox.Name = "_passwordTBox";
						this._passwordTBox.PasswordChar = '*';
						this._passwordTBox.Size = new System.Drawing.Size(403, 22);
						this._passwordTBox.TabIndex = 3;
						this._passwordTBox.Tag = this.validatorPassword;
						// 
						// validatorPassword
						// 
						this.validatorPassword.AcceptBlank = false;
						this.validatorPassword.Validatee = this._passwordTBox;
						// 
						// label1
						// 
						this.label1.AutoSize = true;
						this.label1.BackColor = System.Drawing.Color.Transparent;
						this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this.label1.ForeColor = System.Drawing.Color.Black;
						this.label1.Location = new System.Drawing.Point(24, 20);
						this.label1.Name = "label1";
						this.label1.Size = new System.Drawing.Size(190, 17);
						this.label1.TabIndex = 0;
						this.label1.Text = "&User Name ( your email address )";
						this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
						// 
						// label2
						// 
						this.label2.AutoSize = true;
						this.label2.BackColor = System.Drawing.Color.Transparent;
						this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this.label2.ForeColor = System.Drawing.Color.Black;
						this.label2.Location = new System.Drawing.Point(24, 68);
						this.label2.Name = "label2";
						this.label2.Size = new System.Drawing.Size(59, 17);
						this.label2.TabIndex = 2;
						this.label2.Text = "&Password";
						this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
						// 
						// _tboxUserName
						// 
						this._tboxUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this._tboxUserName.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this._tboxUserName.ForeColor = System.Drawing.Color.Black;
						this._tboxUserName.Location = new System.Drawing.Point(24, 36);
						this._tboxUserName.Name = "_tboxUserName";
						this._tboxUserName.Size = new System.Drawing.Size(403, 24);
						this._tboxUserName.TabIndex = 1;
						this._tboxUserName.Tag = this.validatorUserName;
						// 
						// validatorUserName
						// 
						this.validatorUserName.AcceptBlank = true;
						this.validatorUserName.Validatee = this._tboxUserName;
						// 
						// _cboxAutoLogin
						// 
						this._cboxAutoLogin.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
						this._cboxAutoLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
						this._cboxAutoLogin.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this._cboxAutoLogin.ForeColor = System.Drawing.Color.Black;
						this._cboxAutoLogin.Location = new System.Drawing.Point(24, 115);
						this._cboxAutoLogin.Name = "_cboxAutoLogin";
						this._cboxAutoLogin.Size = new System.Drawing.Size(279, 24);
						this._cboxAutoLogin.TabIndex = 4;
						this._cboxAutoLogin.Text = "&Automatically sign me into Grouper";
						// 
						// _newAccountLabel
						// 
						this._newAccountLabel.Cursor = System.Windows.Forms.Cursors.Hand;
						this._newAccountLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this._newAccountLabel.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(2)), ((System.Byte)(58)), ((System.Byte)(217)));
						this._newAccountLabel.Location = new System.Drawing.Point(24, 240);
						this._newAccountLabel.Name = "_newAccountLabel";
						this._newAccountLabel.Size = new System.Drawing.Size(136, 16);
						this._newAccountLabel.TabIndex = 2;
						this._newAccountLabel.TabStop = true;
						this._newAccountLabel.Text = "&Create a New Account";
						this._newAccountLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._newAccountLabel_LinkClicked);
						// 
						// _lblEmailPword
						// 
						this._lblEmailPword.Cursor = System.Windows.Forms.Cursors.Hand;
						this._lblEmailPword.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this._lblEmailPword.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(2)), ((System.Byte)(58)), ((System.Byte)(217)));
						this._lblEmailPword.Location = new System.Drawing.Point(176, 240);
						this._lblEmailPword.Name = "_lblEmailPword";
						this._lblEmailPword.Size = new System.Drawing.Size(144, 16);
						this._lblEmailPword.TabIndex = 3;
						this._lblEmailPword.TabStop = true;
						this._lblEmailPword.Text = "&I forgot my password";
						this._lblEmailPword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lblEmailPword_LinkClicked);
						// 
						// label3
						// 
						this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this.label3.BackColor = System.Drawing.Color.Transparent;
						this.label3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this.label3.ForeColor = System.Drawing.Color.Black;
						this.label3.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
						this.label3.Location = new System.Drawing.Point(24, 19);
						this.label3.Name = "label3";
						this.label3.Size = new System.Drawing.Size(411, 37);
						this.label3.TabIndex = 0;
						this.label3.Text = "Please provide your Grouper account user name and password and click on \'Sign In\' " +
							"below.";
						this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
						// 
						// _lblTitle
						// 
						this._lblTitle.Location = new System.Drawing.Point(0, 0);
						this._lblTitle.Name = "_lblTitle";
						this._lblTitle.TabIndex = 0;
						// 
						// grouperBox1
						// 
						this.grouperBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this.grouperBox1.Controls.Add(this._passwordTBox);
						this.grouperBox1.Controls.Add(this._cboxAutoLogin);
						this.grouperBox1.Controls.Add(this._tboxUserName);
						this.grouperBox1.Controls.Add(this.label2);
						this.grouperBox1.Controls.Add(this.label1);
						this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this.grouperBox1.ForeColor = System.Drawing.Color.Black;
						this.grouperBox1.Location = new System.Drawing.Point(0, 80);
						this.grouperBox1.Name = "grouperBox1";
						this.grouperBox1.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
						this.grouperBox1.OutlineWidth = 1F;
						this.grouperBox1.Radius = 6;
						this.grouperBox1.Size = new System.Drawing.Size(451, 152);
						this.grouperBox1.TabIndex = 1;
						this.grouperBox1.Text = "Sign In";
						// 
						// grouperBox2
						// 
						this.grouperBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this.grouperBox2.Controls.Add(this.label3);
						this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this.grouperBox2.ForeColor = System.Drawing.Color.Black;
						this.grouperBox2.Location = new System.Drawing.Point(0, 0);
						this.grouperBox2.Name = "grouperBox2";
						this.grouperBox2.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
						this.grouperBox2.OutlineWidth = 1F;
						this.grouperBox2.Radius = 6;
						this.grouperBox2.Size = new System.Drawing.Size(451, 72);
						this.grouperBox2.TabIndex = 0;
						this.grouperBox2.Text = "Welcome To Grouper";
						// 
						// LoginControl
						// 
						this.Controls.Add(this.grouperBox2);
						this.Controls.Add(this.grouperBox1);
						this.Controls.Add(this._lblEmailPword);
						this.Controls.Add(this._newAccountLabel);
						this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
						this.Name = "LoginControl";
						this.grouperBox1.ResumeLayout(false);
						this.grouperBox2.ResumeLayout(false);
						this.ResumeLayout(false);

				}
				#endregion

				private void _lblEmailPword_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
				{
						// Only the user-name box is checked; a non-null result from AllValid means
						// it failed, and no e-mail request is made.
						if (Validator.AllValid(_tboxUserName, true) != null)
								return;

						App.Commands.EmailPassword(_tboxUserName.Text, true);
				}

				private void _newAccountLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
				{
						WizardWindow.PageControl = new NewAccount1(App);
				}

				protected override void OnLoad(EventArgs args)
				{
						base.OnLoad(args);
						// The control may not be on a form yet, hence the null check before
						// bringing the form to the front.
						System.Windows.Forms.Form ctrl = FindForm();
						if (ctrl != null)
								ctrl.Activate();

						// Any listed name means one may already be chosen, so focus goes to the
						// password; an empty list puts focus on the name.
						if (_tboxUserName.Items.Count > 0)
								SelectPassword();
						else
								SelectUserName();
				}

				#endregion Utilities

				#region Public methods
				// fill in the password.
		
				public void SelectPassword()
				{
						_passwordTBox.Focus();
						_passwordTBox.Select();
				}
				public void SelectUserName()
				{
						_tboxUserName.Focus();
						_tboxUserName.Select();
				}

				// fill in the email address.
				public void SetEmail(string strEmail)
				{
						// Overwrites the typed name without adding a list item, then moves focus
						// to the password box.
						_tboxUserName.Text = strEmail;

						SelectPassword();
				}
				#endregion Public methods

				private void Wizard_Closed(object sender, EventArgs e)
				{
						// Removing a newly built delegate works because delegates compare equal by
						// target and method, matching the one added in the constructor.
						App.ServerMsgsManager.NewServerMsgEvent -= new ServerMsgsManager.NewServerMsgEventHandler(ServerMsgsManager_NewServerMsgEvent);
				}

				#region Event Handlers

				protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
				{
						WizardWindow.DialogButtons button = e.DialogButtons;

						switch (button)
						{
								// B2 is the Sign In button configured in the WizardWindow setter.
								case WizardWindow.DialogButtons.B2:
										// Every validator under e.Control must pass; otherwise the
										// handler returns before any network call.
										if (Validator.AllValid(e.Control, true) != null)
												return;

										// Only the hash of the password goes to LoginAccount and
										// OnLoginSucceeded.
										string passwordHash = Grouper.WebServiceClientUtils.HashUtils.GetPasswordHash(Password);
										User = null;
										UserEmailsInfo userEmailsInfo;
										Grouper.Network.User user;
										// These starting values are replaced, since LoginAccount
										// must assign all its out parameters before returning.
										short maxGroups = Int16.MaxValue;
										LoginValidAccountResCode loginResCode;
										short maxMembers = 1;
										loginResCode = App.ConnManager.LoginAccount(AccountName, 
												passwordHash, 
												out user, 
												out userEmailsInfo, 
                        out maxGroups, out maxMembers);
										User = user;

										UserSettings asettings;
										// On success the user's settings take the e-mail list and
										// the server's group and member limits, are marked past
										// first run and saved before the app is told of the login.
										if (loginResCode == LoginValidAccountResCode.OK)
										{
												asettings = App.SharingManager.GetUserSettings(User);

												asettings.SetEmailAddresses(userEmailsInfo);

												asettings.FirstRun = false;

												asettings.MaxGroups = maxGroups;
												asettings.MaxMembers = maxMembers;

												// Persist the settings.
												asettings.Persist();
												// Auto sign-in, the password hash and the e-mail are the host's settings: signing in keeps them.
												App.OnLoginSucceeded(User, AccountName, false, AutoLogin, passwordHash, null);

												// set the Email attribute of the wizard object so the caller of the
												// wizard can get it.
												((LoginWizardObject)WizardWindow.WizardObject).Email = AccountName;
												// Reached only for the OK code; none of the failure
												// cases below set a dialog result.
												WizardWindow.DialogResult = DialogResult.OK;
										}

										// Failure codes are handled here; OK and any unlisted code
										// fall through with no message.
										switch (loginResCode)
										{

												case LoginValidAccountResCode.InvalidPassword:
														EWM.MessageBox(
																"The password you have typed is incorrect. Please type your correct password in the Password field.\r\n\r\nIf you have forgotten your password, then click 'I Forgot my password' and Grouper will email you your password.",
																"Incorrect Password",
																MessageBoxButtons.OK, MessageBoxIcon.Information);
														break;

												case LoginValidAccountResCode.InvalidUser:
														EWM.MessageBox(
																"There is no Grouper user account for the email address you have provided.\r\n\r\nPlease type the email address you used to create your Grouper user account, or create a new Grouper user account.",
																"Unrecognized User Name",
																MessageBoxButtons.OK, MessageBoxIcon.Information);
														break;

												case LoginValidAccountResCode.AccountLoggedIn:
														// Both branches set e.Cancel; when transfer is
														// allowed the page is swapped for the transfer page,
														// which is handed the plain password rather than the
														// hash.
														if (App.AllowAccountTransfer)
														{
																// user didnt logged out, so let them work on this new computer
																e.Cancel = true;
																WizardWindow.PageControl = new TransferHostControl(App, AccountName, Password);
														}
														else
														{
																EWM.MessageBox(
																		"You have already signed-in to Grouper using another copy of the Grouper software.\r\n\r\nYou can only use Grouper from one computer. Please create a new account to use Grouper on this computer.",
																		"Can Not Sign In",
																		MessageBoxButtons.OK, MessageBoxIcon.Warning);
																e.Cancel = true;
														}
														break;
										}
										break;

								// Cancel needs no work here; its DialogResult.Cancel comes from
								// the button configuration.
								case WizardWindow.DialogButtons.B3:
										break;
						}
				}
				#endregion Event Handlers
		}
}
