/*
 * A two-step wizard page. The first Next press validates the e-mail box and asks the connection
 * manager to verify the address. On success it stores the address in the shared
 * NewAccountWizardObject, locks the e-mail box and shows the code field. CodeSent reads that
 * field's visibility as the page's state. The second press hands the trimmed code to the server
 * message manager and moves to NewAccount3 when it is accepted. An existing account, or the link,
 * leads to LoginControl instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network.UsersService;

namespace BriraRex.Wizards
{
	/// <summary>
	/// First page of the new account wizard: the users service mails a code to the e-mail
	/// address typed here; the code typed back proves the address (an e-mail server message)
	/// and the account details page (NewAccount3) follows.
	/// </summary>
	public class NewAccount1 : WizardControl
	{
		private Label _lblInfo;
		private TextBox _tboxEmail;
		private Label _lblCode;
		private TextBox _tboxCode;
		private LinkLabel _lblLogin;
		private ValidatorEmail validatorEmail;

		public NewAccount1(App app) : base(app)
		{
			App.FixFPU();

			InitializeComponent();

			Resizable = false;
			MaxSize = PreferredSize = new Size(515, 385);
			CaptionID = "HdrCNA.png";
			Title = "Create a Grouper Account";
		}

		public override WizardWindow WizardWindow
		{
			set
			{
				base.WizardWindow = value;
				value.ConfigureWizardButtons(new WizardButtonConfig[] {
					new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false),
					new WizardButtonConfig(true, true, DialogResult.None, "&Next", true, true, false),
					new WizardButtonConfig(true, true, DialogResult.Cancel, "Cancel", false, false, true) });
				// The object is created only when the window has none, so one set earlier is kept;
				// the click handler later casts it to NewAccountWizardObject.
				if (value.WizardObject == null)
					value.WizardObject = new NewAccountWizardObject();
			}
		}

		/// <summary>
		/// True once a code was mailed and the page waits for it.
		/// </summary>
		public bool CodeSent
		{
			get { return _tboxCode.Visible; }
		}

		protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
		{
			// Only the second button, configured as Next, is handled here.
			if (e.DialogButtons != WizardWindow.DialogButtons.B2)
				return;
			// The page changes itself; the window never closes from here.
			e.Cancel = true;
			if (!CodeSent)
			{
				// A non-null result means a validator on the page failed (the e-mail validator
				// rejects a blank box), so nothing is sent.
				if (Validator.AllValid(this, true) != null)
					return;
				bool fAccountExists;
				VerifyEmailResCode res = App.ConnManager.VerifyEmailAddress(_tboxEmail.Text, false, out fAccountExists);
				// The existing-account case is tested before the result code, so it offers a
				// sign-in instead of an error; answering No leaves the page at the first step.
				if (fAccountExists)
				{
					if (EWM.MessageBox("There is already a Grouper user account for " + _tboxEmail.Text + ".\r\n\r\nWould you like to sign in to it?",
						"Email Address In Use", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						WizardWindow.PageControl = new LoginControl(App, _tboxEmail.Text, "");
					return;
				}
				if (res != VerifyEmailResCode.Success)
				{
					EWM.MessageBox("Grouper could not send the verification e-mail (" + res + "). The Grouper server may be down. Please try again later.",
						"Error Creating Account", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				((NewAccountWizardObject) WizardWindow.WizardObject).Email = _tboxEmail.Text;
				_lblInfo.Text = "Grouper has sent a verification code to " + _tboxEmail.Text + ". Please type the code from that e-mail below.";
				_tboxEmail.Enabled = false;
				// Showing the code box makes CodeSent true, so the next press takes the code path;
				// the e-mail box is disabled so the stored address stays the one the code went to.
				_lblCode.Visible = _tboxCode.Visible = true;
				_tboxCode.Focus();
				return;
			}
			string strCode = _tboxCode.Text.Trim();
			// A blank code is rejected without calling the manager, and a null return from
			// AddServerMsg also counts as an invalid code.
			if (strCode.Length == 0 || App.ServerMsgsManager.AddServerMsg("t=" + strCode, Guid.Empty) == null)
			{
				EWM.MessageBox("The code you have typed is invalid. Please type the code from the verification e-mail.",
					"Invalid Code", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			WizardWindow.PageControl = new NewAccount3(App);
		}

		private void _lblLogin_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			WizardWindow.PageControl = new LoginControl(App);
		}

		private void InitializeComponent()
		{
			this._lblInfo = new Label();
			this._tboxEmail = new TextBox();
			this._lblCode = new Label();
			this._tboxCode = new TextBox();
			this._lblLogin = new LinkLabel();
			this.validatorEmail = new ValidatorEmail();
			this.SuspendLayout();
			this._lblInfo.Location = new Point(20, 20);
			this._lblInfo.Size = new Size(470, 48);
			this._lblInfo.Text = "Type your e-mail address. It will be your Grouper user name; Grouper sends a code to it to verify it.";
			this._tboxEmail.Location = new Point(20, 76);
			this._tboxEmail.Size = new Size(300, 20);
			this._tboxEmail.Name = "_tboxEmail";
			this._tboxEmail.TabIndex = 0;
			this.validatorEmail.AcceptBlank = false;
			this.validatorEmail.Validatee = this._tboxEmail;
			this._lblCode.Location = new Point(20, 112);
			this._lblCode.Size = new Size(300, 18);
			this._lblCode.Text = "Verification code:";
			this._lblCode.Visible = false;
			this._tboxCode.Location = new Point(20, 132);
			this._tboxCode.Size = new Size(300, 20);
			this._tboxCode.Name = "_tboxCode";
			this._tboxCode.TabIndex = 1;
			this._tboxCode.Visible = false;
			this._lblLogin.Location = new Point(20, 180);
			this._lblLogin.Size = new Size(300, 18);
			this._lblLogin.Text = "I already have a Grouper account";
			this._lblLogin.LinkClicked += new LinkLabelLinkClickedEventHandler(this._lblLogin_LinkClicked);
			this.Controls.AddRange(new Control[] { this._lblInfo, this._tboxEmail, this._lblCode, this._tboxCode, this._lblLogin });
			this.Name = "NewAccount1";
			this.Size = new Size(515, 385);
			this.ResumeLayout(false);
		}
	}
}
