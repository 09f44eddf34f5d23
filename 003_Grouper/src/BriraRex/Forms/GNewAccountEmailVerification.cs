/*
 * The dialog waits for an e-mail verification to reach it by one of two routes: a server message
 * handled by OnServerMsgEvent, or a code in the text box that the Next handler or OnClosing
 * submits to the server messages manager as "t=<code>". The constructor subscribes to that
 * manager's event, and OnClosing or correctLink_Click unsubscribes, so the handler is live only
 * while the dialog is up. _emailVerified is shared by these paths so that a code already accepted
 * is not submitted again when the dialog closes.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Grouper.Sharing;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.CustomControls;
using BriraRex.Core;
using BriraRex.Controls;

namespace BriraRex.Forms
{
	/// <summary>
	/// Sign-up dialog that waits for the e-mail verification, either as a server message after the
	/// link is clicked or as a code typed into the box. It ends with OK when verified, Abort or the
	/// nested dialog's result when the address is changed (Ignore for its OK, the account made
	/// and signed in), and Cancel otherwise.
	/// </summary>
	public class GNewAccountEmailVerification : GButtonDialog
	{
		private Grouper.CustomControls.ValidatorValidationCode validatorValidationCode;
		private Grouper.CustomControls.GrouperBox grouperBox2;
		private Grouper.CustomControls.TextRegion correctLink;
		private Grouper.CustomControls.TextRegion textRegion1;
		private Grouper.CustomControls.TextRegion _emailLabel;
		private Grouper.CustomControls.TextRegion textRegion2;
		private Grouper.CustomControls.TextRegion textRegion3;
		private Grouper.CustomControls.TextRegion wrongAddressLabel;
		private Grouper.CustomControls.GText _validationCode;
		private Grouper.CustomControls.TextRegion textRegion6;
		private Grouper.CustomControls.BitmapPanel iconPanel;
		private Grouper.CustomControls.TextRegion resendLabel;
		private string Password;
		private Grouper.CustomControls.TextRegion textRegion5;
		private Grouper.CustomControls.TextRegion unfoundLabel;
		private Grouper.CustomControls.TextRegion manualLabel;
		/// <summary>
		/// Set true once a code is accepted, either from a server message or from a non-null
		/// AddServerMsg result; OnClosing checks it to skip its own submission.
		/// </summary>
		private bool _emailVerified = false;
		private System.ComponentModel.IContainer components = null;

		public GNewAccountEmailVerification(string email, string password)
		{
			App.FixFPU();
			InitializeComponent();

			this.EnableOK("&OK");

			// you need to register to avoid losing server messages
			App.AppInstance.ServerMsgsManager.NewServerMsgEvent += new ServerMsgsManager.NewServerMsgEventHandler(this.OnServerMsgEvent);

			// The address is held only as the label's text, so this has to come after
			// InitializeComponent has created the label.
			Email = email;
			Password = password;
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

		private void InitializeComponent()
		{
			this.validatorValidationCode = new Grouper.CustomControls.ValidatorValidationCode();
			this._validationCode = new Grouper.CustomControls.GText();
			this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
			this.manualLabel = new Grouper.CustomControls.TextRegion();
			this.unfoundLabel = new Grouper.CustomControls.TextRegion();
			this.correctLink = new Grouper.CustomControls.TextRegion();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this._emailLabel = new Grouper.CustomControls.TextRegion();
			this.textRegion2 = new Grouper.CustomControls.TextRegion();
			this.textRegion3 = new Grouper.CustomControls.TextRegion();
			this.wrongAddressLabel = new Grouper.CustomControls.TextRegion();
			this.iconPanel = new Grouper.CustomControls.BitmapPanel();
			this.textRegion6 = new Grouper.CustomControls.TextRegion();
			this.resendLabel = new Grouper.CustomControls.TextRegion();
			this.textRegion5 = new Grouper.CustomControls.TextRegion();
			this.grouperBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// validatorValidationCode
			// 
			this.validatorValidationCode.AcceptBlank = false;
			this.validatorValidationCode.Enabled = true;
			this.validatorValidationCode.Validatee = this._validationCode;
			// 
			// _validationCode
			// 
			this._validationCode.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._validationCode.BackColor = System.Drawing.Color.White;
			this._validationCode.BorderColor = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this._validationCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._validationCode.Cursor = System.Windows.Forms.Cursors.IBeam;
			this._validationCode.EmptyText = "< Paste your validation code here >";
			this._validationCode.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._validationCode.Location = new System.Drawing.Point(198, 196);
			this._validationCode.Name = "_validationCode";
			this._validationCode.Size = new System.Drawing.Size(357, 22);
			this._validationCode.TabIndex = 0x0B;
			this._validationCode.Tag = this.validatorValidationCode;
			this._validationCode.Text = "";
			// 
			// grouperBox2
			// 
			this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox2.Controls.Add(this.manualLabel);
			this.grouperBox2.Controls.Add(this.unfoundLabel);
			this.grouperBox2.Controls.Add(this.correctLink);
			this.grouperBox2.Controls.Add(this.textRegion1);
			this.grouperBox2.Controls.Add(this._emailLabel);
			this.grouperBox2.Controls.Add(this.textRegion2);
			this.grouperBox2.Controls.Add(this.textRegion3);
			this.grouperBox2.Controls.Add(this.wrongAddressLabel);
			this.grouperBox2.Controls.Add(this.iconPanel);
			this.grouperBox2.Controls.Add(this.textRegion6);
			this.grouperBox2.Controls.Add(this._validationCode);
			this.grouperBox2.Controls.Add(this.resendLabel);
			this.grouperBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte) (0)));
			this.grouperBox2.ForeColor = System.Drawing.Color.Black;
			this.grouperBox2.Location = new System.Drawing.Point(12, 12);
			this.grouperBox2.Name = "grouperBox2";
			this.grouperBox2.Size = new System.Drawing.Size(575, 237);
			this.grouperBox2.TabIndex = 0;
			this.grouperBox2.Text = "Please Check Your Email Inbox";
			// 
			// manualLabel
			// 
			this.manualLabel.BackColor = System.Drawing.Color.Transparent;
			this.manualLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.manualLabel.ForwardFocus = true;
			this.manualLabel.HAlign = System.Drawing.StringAlignment.Near;
			this.manualLabel.HoverFont = null;
			this.manualLabel.ImageBorder = 2;
			this.manualLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.manualLabel.Location = new System.Drawing.Point(51, 172);
			this.manualLabel.Name = "manualLabel";
			this.manualLabel.RollOver = false;
			this.manualLabel.Size = new System.Drawing.Size(106, 19);
			this.manualLabel.StringTrimming = System.Drawing.StringTrimming.Character;
			this.manualLabel.TabIndex = 8;
			this.manualLabel.TabStop = false;
			this.manualLabel.Text = "Do it Manually";
			this.manualLabel.TextColor = System.Drawing.Color.FromArgb(((System.Byte) (156)), ((System.Byte) (172)), ((System.Byte) (197)));
			this.manualLabel.TextColorDisabled = System.Drawing.Color.LightGray;
			this.manualLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// unfoundLabel
			// 
			this.unfoundLabel.BackColor = System.Drawing.Color.Transparent;
			this.unfoundLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.unfoundLabel.ForwardFocus = true;
			this.unfoundLabel.HAlign = System.Drawing.StringAlignment.Near;
			this.unfoundLabel.HoverFont = null;
			this.unfoundLabel.ImageBorder = 2;
			this.unfoundLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.unfoundLabel.Location = new System.Drawing.Point(51, 126);
			this.unfoundLabel.Name = "unfoundLabel";
			this.unfoundLabel.RollOver = false;
			this.unfoundLabel.Size = new System.Drawing.Size(90, 21);
			this.unfoundLabel.StringTrimming = System.Drawing.StringTrimming.Character;
			this.unfoundLabel.TabIndex = 5;
			this.unfoundLabel.TabStop = false;
			this.unfoundLabel.Text = "Can\'t Find it?";
			this.unfoundLabel.TextColor = System.Drawing.Color.FromArgb(((System.Byte) (156)), ((System.Byte) (172)), ((System.Byte) (197)));
			this.unfoundLabel.TextColorDisabled = System.Drawing.Color.LightGray;
			this.unfoundLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// correctLink
			// 
			this.correctLink.BackColor = System.Drawing.Color.Transparent;
			this.correctLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.correctLink.HAlign = System.Drawing.StringAlignment.Near;
			this.correctLink.HoverFont = null;
			this.correctLink.ImageBorder = 2;
			this.correctLink.ImageSize = new System.Drawing.Size(0, 0);
			this.correctLink.Location = new System.Drawing.Point(172, 102);
			this.correctLink.Name = "correctLink";
			this.correctLink.Size = new System.Drawing.Size(189, 21);
			this.correctLink.StringTrimming = System.Drawing.StringTrimming.None;
			this.correctLink.TabIndex = 4;
			this.correctLink.Text = "C&hange it here.";
			this.correctLink.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this.correctLink.VAlign = System.Drawing.StringAlignment.Near;
			this.correctLink.Click += new System.EventHandler(this.correctLink_Click);
			// 
			// textRegion1
			// 
			this.textRegion1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Enabled = false;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(17, 52);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(544, 21);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 1;
			this.textRegion1.TabStop = false;
			this.textRegion1.Text = "A verification email has been sent to the address above.";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this.textRegion1.TextColorHover = System.Drawing.Color.White;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// _emailLabel
			// 
			this._emailLabel.BackColor = System.Drawing.Color.Transparent;
			this._emailLabel.Enabled = false;
			this._emailLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this._emailLabel.HAlign = System.Drawing.StringAlignment.Near;
			this._emailLabel.HoverFont = null;
			this._emailLabel.ImageBorder = 2;
			this._emailLabel.ImageSize = new System.Drawing.Size(0, 0);
			this._emailLabel.Location = new System.Drawing.Point(17, 26);
			this._emailLabel.Name = "_emailLabel";
			this._emailLabel.RollOver = false;
			this._emailLabel.Size = new System.Drawing.Size(422, 21);
			this._emailLabel.StringTrimming = System.Drawing.StringTrimming.Character;
			this._emailLabel.TabIndex = 0;
			this._emailLabel.TabStop = false;
			this._emailLabel.Text = "";
			this._emailLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this._emailLabel.TextColorHover = System.Drawing.Color.White;
			this._emailLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// textRegion2
			// 
			this.textRegion2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.textRegion2.BackColor = System.Drawing.Color.Transparent;
			this.textRegion2.Enabled = false;
			this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion2.HoverFont = null;
			this.textRegion2.ImageBorder = 2;
			this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion2.Location = new System.Drawing.Point(16, 75);
			this.textRegion2.Name = "textRegion2";
			this.textRegion2.RollOver = false;
			this.textRegion2.Size = new System.Drawing.Size(544, 24);
			this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion2.TabIndex = 2;
			this.textRegion2.TabStop = false;
			this.textRegion2.Text = "Click the link in that email to complete your registration.";
			this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this.textRegion2.TextColorHover = System.Drawing.Color.White;
			this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// textRegion3
			// 
			this.textRegion3.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.textRegion3.BackColor = System.Drawing.Color.Transparent;
			this.textRegion3.Enabled = false;
			this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion3.ForwardFocus = true;
			this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion3.HoverFont = null;
			this.textRegion3.ImageBorder = 2;
			this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion3.Location = new System.Drawing.Point(172, 126);
			this.textRegion3.Name = "textRegion3";
			this.textRegion3.RollOver = false;
			this.textRegion3.Size = new System.Drawing.Size(381, 21);
			this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion3.TabIndex = 6;
			this.textRegion3.TabStop = false;
			this.textRegion3.Text = "Check your spam folder for mail from mailer@videoshare.example, or ";
			this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this.textRegion3.TextColorHover = System.Drawing.Color.White;
			this.textRegion3.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// wrongAddressLabel
			// 
			this.wrongAddressLabel.BackColor = System.Drawing.Color.Transparent;
			this.wrongAddressLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.wrongAddressLabel.ForwardFocus = true;
			this.wrongAddressLabel.HAlign = System.Drawing.StringAlignment.Near;
			this.wrongAddressLabel.HoverFont = null;
			this.wrongAddressLabel.ImageBorder = 2;
			this.wrongAddressLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.wrongAddressLabel.Location = new System.Drawing.Point(51, 102);
			this.wrongAddressLabel.Name = "wrongAddressLabel";
			this.wrongAddressLabel.RollOver = false;
			this.wrongAddressLabel.Size = new System.Drawing.Size(102, 21);
			this.wrongAddressLabel.StringTrimming = System.Drawing.StringTrimming.Character;
			this.wrongAddressLabel.TabIndex = 3;
			this.wrongAddressLabel.TabStop = false;
			this.wrongAddressLabel.Text = "Wrong address?";
			this.wrongAddressLabel.TextColor = System.Drawing.Color.FromArgb(((System.Byte) (156)), ((System.Byte) (172)), ((System.Byte) (197)));
			this.wrongAddressLabel.TextColorDisabled = System.Drawing.Color.LightGray;
			this.wrongAddressLabel.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// iconPanel
			// 
			this.iconPanel.BackColor = System.Drawing.Color.Transparent;
			this.iconPanel.DisposeImage = true;
			this.iconPanel.Enabled = false;
			this.iconPanel.ForwardFocus = true;
			this.iconPanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.iconPanel.Location = new System.Drawing.Point(172, 198);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.PictureID = "Key1.png";
			this.iconPanel.RedrawOnFocusChange = false;
			this.iconPanel.Size = new System.Drawing.Size(18, 18);
			this.iconPanel.TabIndex = 10;
			this.iconPanel.TabStop = false;
			this.iconPanel.Text = "";
			// 
			// textRegion6
			// 
			this.textRegion6.BackColor = System.Drawing.Color.Transparent;
			this.textRegion6.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion6.ForwardFocus = true;
			this.textRegion6.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion6.HoverFont = null;
			this.textRegion6.ImageBorder = 2;
			this.textRegion6.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion6.Location = new System.Drawing.Point(175, 172);
			this.textRegion6.Name = "textRegion6";
			this.textRegion6.RollOver = false;
			this.textRegion6.Size = new System.Drawing.Size(287, 19);
			this.textRegion6.StringTrimming = System.Drawing.StringTrimming.None;
			this.textRegion6.TabIndex = 9;
			this.textRegion6.TabStop = false;
			this.textRegion6.Text = "&Enter your verification code manually here:";
			this.textRegion6.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this.textRegion6.TextColorHover = System.Drawing.Color.Red;
			this.textRegion6.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// resendLabel
			// 
			this.resendLabel.BackColor = System.Drawing.Color.Transparent;
			this.resendLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Pixel);
			this.resendLabel.HAlign = System.Drawing.StringAlignment.Near;
			this.resendLabel.HoverFont = null;
			this.resendLabel.ImageBorder = 2;
			this.resendLabel.ImageSize = new System.Drawing.Size(0, 0);
			this.resendLabel.Location = new System.Drawing.Point(172, 147);
			this.resendLabel.Name = "resendLabel";
			this.resendLabel.Size = new System.Drawing.Size(206, 21);
			this.resendLabel.StringTrimming = System.Drawing.StringTrimming.None;
			this.resendLabel.TabIndex = 7;
			this.resendLabel.Text = "&Resend verification email";
			this.resendLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte) (28)), ((System.Byte) (49)), ((System.Byte) (92)));
			this.resendLabel.VAlign = System.Drawing.StringAlignment.Near;
			this.resendLabel.Click += new System.EventHandler(this.resendLabel_Click);
			// 
			// textRegion5
			// 
			this.textRegion5.BackColor = System.Drawing.Color.Transparent;
			this.textRegion5.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.textRegion5.HoverFont = null;
			this.textRegion5.ImageBorder = 2;
			this.textRegion5.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion5.Location = new System.Drawing.Point(0, 0);
			this.textRegion5.Name = "textRegion5";
			this.textRegion5.Size = new System.Drawing.Size(152, 144);
			this.textRegion5.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion5.TabIndex = 0;
			this.textRegion5.Text = "";
			this.textRegion5.TextColorDisabled = System.Drawing.Color.LightGray;
			// 
			// GNewAccountEmailVerification
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(599, 296);
			this.Controls.Add(this.grouperBox2);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "GNewAccountEmailVerification";
			this.Resizable = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Email Verification";
			this.Controls.SetChildIndex(this.grouperBox2, 0);
			this.grouperBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public string Email
		{
			get {return _emailLabel.Text;}
			set {_emailLabel.Text = value;}
		}

		public Guid Token
		{
			// Parses the box text on every read; text that is not in a Guid form, such as an empty
			// box, makes the Guid constructor throw.
			get {return new Guid(_validationCode.Text);}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);
			// A cancelled close returns before the unsubscribe at the end, so the dialog keeps
			// receiving server messages while it stays open.
			if(e.Cancel)
				return;

			if(DialogResult==DialogResult.OK)
			{
				// An OK that was not reached through a verified path submits the typed code here;
				// a null result cancels the close and leaves the dialog open for another try.
				if(!_emailVerified)
				{
					if( App.AppInstance.ServerMsgsManager.AddServerMsg("t="+_validationCode.Text, Guid.Empty)==null )
					{
						EWM.ShowWarning("The Code you have pasted is not a valid email verification code. Please use the code sent to you via email from Grouper. The email message subject is 'Complete your Grouper Account Creation'.",
							"Can not verify email");
						e.Cancel = true;
						return;
					}
					_emailVerified = true;
					
				}
				this.Visible = false;
			}

			// you need to unregister to avoid losing server messages
			App.AppInstance.ServerMsgsManager.NewServerMsgEvent -= new ServerMsgsManager.NewServerMsgEventHandler(this.OnServerMsgEvent);
		}

		private void OnServerMsgEvent( object sender, NewServerMsgEventArgs args ) 
		{ 
			// Only EmailServerMsg is handled; other message types pass through untouched.
			if(!(args.Message is EmailServerMsg))
				return;
			
			EmailServerMsg m = args.Message as EmailServerMsg;
			this.BringToFront();
			// An empty address means the message verified nothing, so a notice is shown and the
			// dialog stays open.
			if(m.EmailAddress=="")
			{
				EWM.MessageBox("The Code you have pasted is not a valid email verification code. Please use the code sent to you via email from Grouper. The email message subject is 'Complete your Grouper Account Creation'.",
					"Can not Verify Email", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			App.StatusText("Your email address ("+m.EmailAddress+") was successfully verified.", PopupFlags.logoMessage);

			// When the server verified a different address, the user chooses: No leaves Email and
			// the dialog unchanged, and Yes makes the verified address the one the account uses.
			if(Email!=m.EmailAddress)
			{
				if(EWM.MessageBox("You are creating an account using "+Email+" but you have verified "+m.EmailAddress+"."+
					"\r\n\r\nWould you like to use "+m.EmailAddress+" as your Grouper user name?",
					"Another Email Verified", MessageBoxButtons.YesNo, MessageBoxIcon.Information)==DialogResult.No)
					return;

				Email = m.EmailAddress;
			}
			_emailVerified = true;
			// The token is written in "N" form, 32 hex digits with no hyphens, so Token can parse
			// it back. Setting DialogResult closes the modal dialog, and because _emailVerified is
			// already true, OnClosing does not submit the code again.
			_validationCode.Text = m.GetToken().ToString("N");
			this.DialogResult = DialogResult.OK;
		}

		private void pasteClicked(object sender, System.EventArgs e)
		{
			PasteEmailVerification();
		}

		/// <summary>
		/// Any error reading the clipboard is treated as no data. Text that parses as a Guid is
		/// rewritten in "N" form, so "0f8fad5b-d9cb-469f-a165-70867728950e" becomes
		/// "0f8fad5bd9cb469fa16570867728950e". Anything else falls through to the message.
		/// </summary>
		private void PasteEmailVerification()
		{
			IDataObject cdata = null;
			try
			{
				cdata = Clipboard.GetDataObject();
			}
			catch
			{	cdata = null;
			}

			if(cdata!=null && cdata.GetDataPresent(DataFormats.Text))
			{
				try
				{
					Guid token = new System.Guid((string) cdata.GetData(DataFormats.Text));
					_validationCode.Text = token.ToString("N");
					return;
				}
				catch
				{	}
			}

			EWM.MessageBox("Please copy a valid email verification code and try to paste again",
				"Invalid Verification Code", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void OnLoginClicked(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void OnNextClicked(object sender, System.EventArgs e)
		{
			// A non-null result means validation failed, and the box's validator does not accept
			// blank text.
			if( Grouper.CustomControls.Validator.AllValid(_validationCode, true)!=null )
				return;

			// now check that the verification code is valid
			//	( probably not required as it will be checked by the server upon attempted login, but good to check ourselves)
			Console.WriteLine("About to validate the verification code");
			if( App.AppInstance.ServerMsgsManager.AddServerMsg("t="+_validationCode.Text, Guid.Empty)==null )
			{
				EWM.ShowWarning("The Code you have pasted is not a valid email verification code. Please use the code sent to you via email from Grouper. The email message subject is 'Complete your Grouper Account Creation'.",
							"Can not verify email");
				return;
			}
			// Setting this before DialogResult stops OnClosing from submitting the same code a
			// second time.
			_emailVerified = true;
			DialogResult = DialogResult.OK;
		}

		private void correctLink_Click(object sender, System.EventArgs e)
		{
			// Abort is overwritten below by the result of the nested dialog once it closes. Its OK
			// (the account made and signed in) goes on as Ignore: nothing is left to create here.
			DialogResult = DialogResult.Abort;
			// The dialog is hidden rather than closed while the nested new-account dialog runs in
			// its place.
			this.Visible = false;
			// you need to unregister to avoid losing server messages
			App.AppInstance.ServerMsgsManager.NewServerMsgEvent -= new ServerMsgsManager.NewServerMsgEventHandler(this.OnServerMsgEvent);

			// go back to start screen to retype email
			using(GDialog dlg = new GNewAccount(Email))
			{
				DialogResult dr = UIUtility.Singleton.ShowDialogSmart(dlg);
				DialogResult = dr == DialogResult.OK ? DialogResult.Ignore : dr;
			}
		}

		private void resendLabel_Click(object sender, System.EventArgs e)
		{
			ConnectionManagerProxy cm = App.AppInstance.ConnManager;
			string email = Email;
			bool fAdditionalEmail = false;
			bool fAccountExists = false;
			// Asks the server to send the verification again to the current Email, not as an
			// additional address; any result code other than success shows nothing.
			VerifyEmailResCode vcode = cm.VerifyEmailAddress(email, fAdditionalEmail, out fAccountExists);

			if(vcode == VerifyEmailResCode.success)
				App.StatusText("Please check your inbox for the verification email.", PopupFlags.logoMessage);
		}
	}
}
