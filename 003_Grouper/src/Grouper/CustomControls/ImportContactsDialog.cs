/*
 * Lets the user pick a contact source (Outlook, MSN, Yahoo or Gmail), enter credentials when the
 * source needs them, and import that address book on a background thread. The Import button closes
 * the dialog with DialogResult.Yes, but OnClosing cancels that close. It then starts an import, or
 * asks to cancel the one already running. The radio buttons are read and set through
 * SelectedService, and OnServiceChosen refreshes the example text and credential fields to match.
 * When the importer reports completion, the handler moves to the UI thread, restores the button
 * and animation, and adds each valid address to the current user's contacts. The `importing` flag
 * and `_threadImport` are the state shared by starting, aborting and completing an import.
 */
namespace Grouper.CustomControls
{
	using System;
	using System.Collections;
	using System.Linq;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	using Grouper;
	using BriraRex.Core;
	using Grouper.WebClientUtils;

	public class ImportContactsDialog : Grouper.CustomControls.GButtonDialog
	{
		#region GUI Controls
		private System.Windows.Forms.RadioButton _rbYahoo;
		private System.Windows.Forms.RadioButton _rbMSN;
		private System.Windows.Forms.RadioButton _rbOutlook;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.RadioButton _rButGmail;
		private Grouper.CustomControls.BitmapPanel bitmapPanel1;
		private Grouper.CustomControls.BitmapPanel bitmapPanel2;
		private Grouper.CustomControls.BitmapPanel bitmapPanel3;
		private Grouper.CustomControls.BitmapPanel bitmapPanel4;
		private System.Windows.Forms.TextBox tboxPassword;
		private System.Windows.Forms.Label labelExample;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblEmailAddress;
		private System.Windows.Forms.TextBox tboxEmailAddress;
		private System.Windows.Forms.Label lblInstructions;
		private Grouper.CustomControls.ValidatorEmail validatorEmail1;
		private Grouper.CustomControls.ValidatorRequiredText validatorRequiredText1;
		private GBalls gBalls1;
		private Grouper.CustomControls.GrouperBox gboxImport;
		#endregion

		/// <summary>
		/// The running importer thread, or null when none runs; AbortContactImportThread does
		/// nothing while this is null.
		/// </summary>
		private System.Threading.Thread _threadImport;

		/// <summary>
		/// The getter checks the radio buttons in the order Yahoo, MSN, Outlook, Gmail and falls
		/// back to CONTACTS_NONE. The setter clears all four, checks the matching one, and returns
		/// early for any other value, leaving none checked and the labels untouched.
		/// </summary>
		private Grouper.WebClientUtils.ContactsService SelectedService
		{
			get
			{
			    return _rbYahoo.Checked ? Grouper.WebClientUtils.ContactsService.CONTACTS_YAHOO :			    
						_rbMSN.Checked ? Grouper.WebClientUtils.ContactsService.CONTACTS_MSN :
						_rbOutlook.Checked ? Grouper.WebClientUtils.ContactsService.CONTACTS_OUTLOOK :
						_rButGmail.Checked ? Grouper.WebClientUtils.ContactsService.CONTACTS_GMAIL :
						                     Grouper.WebClientUtils.ContactsService.CONTACTS_NONE;
			}
			set
			{
				_rbYahoo.Checked = _rbMSN.Checked = _rbOutlook.Checked = _rButGmail.Checked = false;
				
				switch ( value )
				{
					case ContactsService.CONTACTS_YAHOO:	_rbYahoo.Checked = true;	break;
					case ContactsService.CONTACTS_MSN:		_rbMSN.Checked = true;	break;
					case ContactsService.CONTACTS_OUTLOOK:	_rbOutlook.Checked = true;	break;
					case ContactsService.CONTACTS_GMAIL:	_rButGmail.Checked = true;	break;
					default:
						return;
				}
				
				// Setting Checked from code does not raise Click, which is the event
				// OnServiceChosen is wired to, so the labels and fields are refreshed here.
				OnServiceChosen(null, EventArgs.Empty);
			}
		}

		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// True from a successful thread start until completion or abort; OnClosing uses it to
        /// choose between starting and cancelling.
        /// </summary>
        protected bool importing = false;

		public ImportContactsDialog()
		{
			App.FixFPU();

			InitializeComponent();

			Resizable = false;

			// The middle button returns Yes, which OnClosing intercepts so the dialog stays open;
			// it is also the AcceptButton, so Enter starts an import. Close returns OK and closes
			// normally.
			AcceptButton = EnableButton( Buttons.Middle, "&Import", DialogResult.Yes );
			EnableButton( Buttons.Right, "&Close", DialogResult.OK );


			string strEmail = App.AppInstance.CurrentEmail;
			
			if ( strEmail.IndexOf( "@hotmail.com" ) != -1 || strEmail.IndexOf( "@passport.com" ) != -1 )
				this.SelectedService = ContactsService.CONTACTS_MSN;

			else
			if ( strEmail.IndexOf( "@yahoo.com" ) != -1 )
				this.SelectedService = ContactsService.CONTACTS_YAHOO;

			else
			if ( strEmail.IndexOf( "@gmail.com" ) != -1 )
				this.SelectedService = ContactsService.CONTACTS_GMAIL;
			
			else
				this.SelectedService = ContactsService.CONTACTS_OUTLOOK;
		}
		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
            this.gboxImport = new Grouper.CustomControls.GrouperBox();
            this.gBalls1 = new Grouper.CustomControls.GBalls();
            this.tboxPassword = new System.Windows.Forms.TextBox();
            this.labelExample = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblEmailAddress = new System.Windows.Forms.Label();
            this.tboxEmailAddress = new System.Windows.Forms.TextBox();
            this.validatorEmail1 = new Grouper.CustomControls.ValidatorEmail();
            this.lblInstructions = new System.Windows.Forms.Label();
            this.bitmapPanel4 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel3 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this._rButGmail = new System.Windows.Forms.RadioButton();
            this._rbYahoo = new System.Windows.Forms.RadioButton();
            this._rbMSN = new System.Windows.Forms.RadioButton();
            this._rbOutlook = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.validatorRequiredText1 = new Grouper.CustomControls.ValidatorRequiredText();
            this.gboxImport.SuspendLayout();
            this.SuspendLayout();
            // 
            // gboxImport
            // 
            this.gboxImport.BackColor = System.Drawing.Color.Transparent;
            this.gboxImport.Controls.Add(this.gBalls1);
            this.gboxImport.Controls.Add(this.tboxPassword);
            this.gboxImport.Controls.Add(this.labelExample);
            this.gboxImport.Controls.Add(this.lblPassword);
            this.gboxImport.Controls.Add(this.lblEmailAddress);
            this.gboxImport.Controls.Add(this.tboxEmailAddress);
            this.gboxImport.Controls.Add(this.lblInstructions);
            this.gboxImport.Controls.Add(this.bitmapPanel4);
            this.gboxImport.Controls.Add(this.bitmapPanel3);
            this.gboxImport.Controls.Add(this.bitmapPanel2);
            this.gboxImport.Controls.Add(this.bitmapPanel1);
            this.gboxImport.Controls.Add(this._rButGmail);
            this.gboxImport.Controls.Add(this._rbYahoo);
            this.gboxImport.Controls.Add(this._rbMSN);
            this.gboxImport.Controls.Add(this._rbOutlook);
            this.gboxImport.Controls.Add(this.label8);
            this.gboxImport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gboxImport.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.gboxImport.Location = new System.Drawing.Point(12, 12);
            this.gboxImport.Name = "gboxImport";
            this.gboxImport.Size = new System.Drawing.Size(462, 304);
            this.gboxImport.TabIndex = 0;
            this.gboxImport.Text = "Contact List Selection";
            // 
            // gBalls1
            // 
            this.gBalls1.BackColor = System.Drawing.Color.White;
            this.gBalls1.Location = new System.Drawing.Point(32, 175);
            this.gBalls1.Name = "gBalls1";
            this.gBalls1.Size = new System.Drawing.Size(32, 32);
            this.gBalls1.TabIndex = 12;
            this.gBalls1.TabStop = false;
            this.gBalls1.Text = "gBalls1";
            this.gBalls1.Visible = false;
            // 
            // tboxPassword
            // 
            this.tboxPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tboxPassword.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tboxPassword.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.tboxPassword.Location = new System.Drawing.Point(251, 253);
            this.tboxPassword.Name = "tboxPassword";
            this.tboxPassword.PasswordChar = '*';
            this.tboxPassword.Size = new System.Drawing.Size(177, 22);
            this.tboxPassword.TabIndex = 8;
            this.tboxPassword.Text = "";
            // 
            // labelExample
            // 
            this.labelExample.AutoSize = true;
            this.labelExample.BackColor = System.Drawing.Color.Transparent;
            this.labelExample.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelExample.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.labelExample.Location = new System.Drawing.Point(34, 277);
            this.labelExample.Name = "labelExample";
            this.labelExample.Size = new System.Drawing.Size(145, 16);
            this.labelExample.TabIndex = 9;
            this.labelExample.Text = "e.g. someone@hotmail.com";
            this.labelExample.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.BackColor = System.Drawing.Color.Transparent;
            this.lblPassword.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblPassword.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.lblPassword.Location = new System.Drawing.Point(250, 235);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(59, 17);
            this.lblPassword.TabIndex = 7;
            this.lblPassword.Text = "&Password";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEmailAddress
            // 
            this.lblEmailAddress.AutoSize = true;
            this.lblEmailAddress.BackColor = System.Drawing.Color.Transparent;
            this.lblEmailAddress.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblEmailAddress.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.lblEmailAddress.Location = new System.Drawing.Point(32, 234);
            this.lblEmailAddress.Name = "lblEmailAddress";
            this.lblEmailAddress.Size = new System.Drawing.Size(84, 17);
            this.lblEmailAddress.TabIndex = 5;
            this.lblEmailAddress.Text = "&Email Address";
            this.lblEmailAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tboxEmailAddress
            // 
            this.tboxEmailAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tboxEmailAddress.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tboxEmailAddress.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.tboxEmailAddress.Location = new System.Drawing.Point(31, 253);
            this.tboxEmailAddress.Name = "tboxEmailAddress";
            this.tboxEmailAddress.Size = new System.Drawing.Size(208, 22);
            this.tboxEmailAddress.TabIndex = 6;
            this.tboxEmailAddress.Tag = this.validatorEmail1;
            this.tboxEmailAddress.Text = "";
            // 
            // validatorEmail1
            // 
            this.validatorEmail1.AcceptBlank = false;
            this.validatorEmail1.Enabled = true;
            this.validatorEmail1.Validatee = this.tboxEmailAddress;
            // 
            // lblInstructions
            // 
            this.lblInstructions.BackColor = System.Drawing.Color.Transparent;
            this.lblInstructions.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblInstructions.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.lblInstructions.Location = new System.Drawing.Point(69, 169);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(343, 93);
            this.lblInstructions.TabIndex = 11;
            this.lblInstructions.Text = "Please enter your account information. It will only be used to import your contac" +
                "ts and will not be transfered to Fabrikam Labs.";
            // 
            // bitmapPanel4
            // 
            this.bitmapPanel4.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel4.Enabled = false;
            this.bitmapPanel4.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel4.Location = new System.Drawing.Point(32, 106);
            this.bitmapPanel4.Name = "bitmapPanel4";
            this.bitmapPanel4.PictureID = "IC_MSN.png";
            this.bitmapPanel4.RedrawOnFocusChange = false;
            this.bitmapPanel4.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel4.TabIndex = 9;
            this.bitmapPanel4.TabStop = false;
            this.bitmapPanel4.Text = "";
            // 
            // bitmapPanel3
            // 
            this.bitmapPanel3.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel3.Enabled = false;
            this.bitmapPanel3.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel3.Location = new System.Drawing.Point(32, 131);
            this.bitmapPanel3.Name = "bitmapPanel3";
            this.bitmapPanel3.PictureID = "IC_Gmail.png";
            this.bitmapPanel3.RedrawOnFocusChange = false;
            this.bitmapPanel3.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel3.TabIndex = 10;
            this.bitmapPanel3.TabStop = false;
            this.bitmapPanel3.Text = "";
            // 
            // bitmapPanel2
            // 
            this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel2.Enabled = false;
            this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel2.Location = new System.Drawing.Point(32, 81);
            this.bitmapPanel2.Name = "bitmapPanel2";
            this.bitmapPanel2.PictureID = "IC_Yahoo.png";
            this.bitmapPanel2.RedrawOnFocusChange = false;
            this.bitmapPanel2.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel2.TabIndex = 8;
            this.bitmapPanel2.TabStop = false;
            this.bitmapPanel2.Text = "";
            // 
            // bitmapPanel1
            // 
            this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel1.Enabled = false;
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel1.Location = new System.Drawing.Point(32, 56);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.PictureID = "IC_Outlook.png";
            this.bitmapPanel1.RedrawOnFocusChange = false;
            this.bitmapPanel1.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel1.TabIndex = 7;
            this.bitmapPanel1.TabStop = false;
            this.bitmapPanel1.Text = "";
            // 
            // _rButGmail
            // 
            this._rButGmail.BackColor = System.Drawing.Color.Transparent;
            this._rButGmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._rButGmail.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._rButGmail.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._rButGmail.Location = new System.Drawing.Point(59, 129);
            this._rButGmail.Name = "_rButGmail";
            this._rButGmail.Size = new System.Drawing.Size(325, 24);
            this._rButGmail.TabIndex = 4;
            this._rButGmail.TabStop = true;
            this._rButGmail.Text = "&Gmail Address Book";
            this._rButGmail.Click += new System.EventHandler(this.OnServiceChosen);
            // 
            // _rbYahoo
            // 
            this._rbYahoo.BackColor = System.Drawing.Color.Transparent;
            this._rbYahoo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._rbYahoo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._rbYahoo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._rbYahoo.Location = new System.Drawing.Point(59, 79);
            this._rbYahoo.Name = "_rbYahoo";
            this._rbYahoo.Size = new System.Drawing.Size(325, 24);
            this._rbYahoo.TabIndex = 2;
            this._rbYahoo.TabStop = true;
            this._rbYahoo.Text = "&Yahoo! IM and Yahoo! Address Book";
            this._rbYahoo.Click += new System.EventHandler(this.OnServiceChosen);
            // 
            // _rbMSN
            // 
            this._rbMSN.BackColor = System.Drawing.Color.Transparent;
            this._rbMSN.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._rbMSN.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._rbMSN.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._rbMSN.Location = new System.Drawing.Point(59, 104);
            this._rbMSN.Name = "_rbMSN";
            this._rbMSN.Size = new System.Drawing.Size(325, 24);
            this._rbMSN.TabIndex = 3;
            this._rbMSN.TabStop = true;
            this._rbMSN.Text = "MSN Messenger and &Hotmail Address Book";
            this._rbMSN.Click += new System.EventHandler(this.OnServiceChosen);
            // 
            // _rbOutlook
            // 
            this._rbOutlook.BackColor = System.Drawing.Color.Transparent;
            this._rbOutlook.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._rbOutlook.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._rbOutlook.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this._rbOutlook.Location = new System.Drawing.Point(59, 54);
            this._rbOutlook.Name = "_rbOutlook";
            this._rbOutlook.Size = new System.Drawing.Size(325, 24);
            this._rbOutlook.TabIndex = 1;
            this._rbOutlook.TabStop = true;
            this._rbOutlook.Text = "Microsoft &Outlook";
            this._rbOutlook.Click += new System.EventHandler(this.OnServiceChosen);
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label8.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(49)))), ((int)(((byte)(92)))));
            this.label8.Location = new System.Drawing.Point(24, 27);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(392, 23);
            this.label8.TabIndex = 0;
            this.label8.Text = "Please choose a service to import contacts from:";
            // 
            // validatorRequiredText1
            // 
            this.validatorRequiredText1.AcceptBlank = true;
            this.validatorRequiredText1.Enabled = true;
            this.validatorRequiredText1.ValidationErrorMessage = "Please enter text";
            this.validatorRequiredText1.ValidationErrorTitle = "Text Required";
            // 
            // ImportContactsDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(486, 364);
            this.Controls.Add(this.gboxImport);
            this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "ImportContactsDialog";
            this.Resizable = false;
            this.Text = "Import Contacts";
            this.Controls.SetChildIndex(this.gboxImport, 0);
            this.gboxImport.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		#region Overrides

		/// <summary>
		/// Catches the Import button and starts or cancels the contact import thread
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Only the middle Import/Cancel button produces Yes here, and the close is always
			// cancelled for it.
			if ( DialogResult == DialogResult.Yes )
			{
				e.Cancel = true;

				if ( importing )
				{
					AbortContactImportThread(true);
				}
				else
				{
					// Outlook reads the default profile, so no email or password is passed.
					if ( SelectedService == ContactsService.CONTACTS_OUTLOOK )
					{
						ImportContacts( true, null, null );
					}
					else
					{
						ImportContacts( false, tboxEmailAddress.Text, tboxPassword.Text );
					}
				}
			}
		}
		#endregion

        private void OnServiceChosen(Object sender, EventArgs e)
		{
			// A null example clears the label rather than showing "e.g ".
			string str = Grouper.WebClientUtils.ContactsImporter.GetExampleEmail( this.SelectedService );

			if ( str != null )
			{
				this.labelExample.Text = "e.g " + str;
			}
			else
			{
				this.labelExample.Text = "";
			}

			
			string email = App.AppInstance.CurrentEmail;
			
			// Reset every time because ImportContacts and SetMessage overwrite this label; the
			// Outlook case replaces it again.
			lblInstructions.Text = "Please enter your account information. It will only be used to import your contacts and will not be transfered to Fabrikam Labs.";

			// CONTACTS_NONE matches no case, so the credential fields keep their previous state.
			switch ( this.SelectedService )
			{
				case ContactsService.CONTACTS_OUTLOOK:
					NeedsCredentials( false, "" );					
					lblInstructions.Text = "Please click 'Import' to import your outlook contacts.";
					break;

				case ContactsService.CONTACTS_MSN:
					// The current address is prefilled only when its domain fits the chosen
					// service; otherwise the field starts blank.
					if ( email.IndexOf( "@hotmail.com" ) == -1 && email.IndexOf( "@passport.com" ) == -1 )
						email = string.Empty;

					NeedsCredentials( true, email );
					break;

				case ContactsService.CONTACTS_YAHOO:
					if ( email.IndexOf( "@yahoo.com" ) == -1 )
						email = string.Empty;

					NeedsCredentials( true, email );
					break;

				case ContactsService.CONTACTS_GMAIL:
					if ( email.IndexOf( "@gmail.com" ) == -1 )
						email = string.Empty;

					NeedsCredentials( true, email );
					break;
			}
		}

		/// <summary>
		/// Shows or hides the four credential controls together, always clears the password, fills
		/// in the given email, and switches both validators on or off to match.
		/// </summary>
		private void NeedsCredentials( bool _needsCredentials, string _email )
		{
			this.tboxPassword.Visible = 
			this.tboxEmailAddress.Visible = 
			this.lblEmailAddress.Visible = 			
			this.lblPassword.Visible =			
			_needsCredentials;

			this.tboxPassword.Text = "";
			this.tboxEmailAddress.Text = _email;			

			this.validatorEmail1.Enabled = _needsCredentials;
			this.validatorRequiredText1.Enabled = _needsCredentials;
		}

		/// <summary>
		/// With fVerbose, the user is asked first and anything other than Yes leaves the import
		/// running. Abort exceptions are ignored, then the flag, animation and Import label are
		/// reset.
		/// </summary>
		private void AbortContactImportThread( bool fVerbose )
		{
			if ( _threadImport != null )
			{
				if ( fVerbose )
					if ( EWM.MessageBox( "Are you sure you want to cancel the contact importing operation?", "Contact Importing In Progress", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) != DialogResult.Yes )
						return;

				try { _threadImport.Abort(); }
				catch {}
				
				_threadImport = null;

				importing = false;
				gBalls1.EndBalls();
				gBalls1.Visible = false;
				EnableButton(Buttons.Middle, "Import", DialogResult.Yes);
			}
		}

		private void ImportContacts( bool fUseDefProfile, string strEmail, string strPassword )
		{
			// Silently stops any earlier thread so only one importer runs at a time.
			AbortContactImportThread(false);

			switch ( this.SelectedService )
			{
				case ContactsService.CONTACTS_GMAIL:
					lblInstructions.Text = "Please wait, importing your Gmail contacts...";						
					break;

				case ContactsService.CONTACTS_OUTLOOK:
					lblInstructions.Text = "Accessing your Outlook Contacts...\r\n" +
									   " \r\n" +
									   "Outlook may now display a security dialog box, " +
									   "Check the 'Allow Access' check-box, Select '10 Minutes' from the drop-down and" +
									   " click 'Yes' to allow Grouper to access your contacts.";
					break;
				
				case ContactsService.CONTACTS_MSN:
					lblInstructions.Text = "Please wait, importing your MSN Messenger contacts...";						
					break;

				case ContactsService.CONTACTS_YAHOO:
					lblInstructions.Text = "Please wait, importing your Yahoo! IM contacts...";
					break;
			}
            

			try
			{
				// The importer is configured and its completion handler attached before Start, so
				// even a very fast import is reported.
				Grouper.WebClientUtils.ContactsImporter importer =
							Grouper.WebClientUtils.ContactsImporter.CreateImporter( this.SelectedService );
				

				importer.UseDefProfile = fUseDefProfile;
				importer.Email = strEmail;
				importer.Password = strPassword;

				importer.ImportCompleteEvent += 
					new Grouper.WebClientUtils.ContactsImporter.ImportCompleteDelegate( _importer_ImportCompleteEvent );

				_threadImport = new Thread( new ThreadStart( importer.Import ) );
				_threadImport.Name = "Contacts Importer";
				_threadImport.Priority = ThreadPriority.BelowNormal;
				_threadImport.Start();

                importing = true;
				gBalls1.Visible = true;
				gBalls1.BeginBalls();

                // The button now reads Cancel but still returns Yes, so the next click reaches
                // OnClosing with importing true and asks to abort.
                EnableButton(Buttons.Middle, "Cancel", DialogResult.Yes );
			}
			catch ( Exception ) { AbortContactImportThread(false); }
		}

        private void _importer_ImportCompleteEvent(Object sender, Hashtable mapContacts, bool fError, string strError)
		{
			// The completion event comes from the importer thread, so it is reposted to the UI
			// thread with the same arguments before any control is touched.
			if ( InvokeRequired )
			{
				BeginInvoke( new Grouper.WebClientUtils.ContactsImporter.ImportCompleteDelegate( _importer_ImportCompleteEvent ),
							 new object[] { sender, mapContacts, fError, strError } );
				return;
			}

            importing = false;
			gBalls1.EndBalls();
            gBalls1.Visible = false;

            EnableButton(Buttons.Middle, "Import", DialogResult.Yes);
			
			if ( fError )
			{
				SetMessage( strError + ".\r\nYou may have entered a wrong email or a password.\r\nClick 'Back' to "+
							"try again with different email address or password." );
			}
			else
			{
				int nResult = 0;
				
				// Keys are lowercased and trimmed, and invalid addresses are skipped. An empty
				// value becomes a null ID, and only Add returning true is counted. For example,
				// three entries with one invalid and one already known report "Imported 1 new
				// contact".
				foreach ( DictionaryEntry de in mapContacts )
				{
					string email = ((string)de.Key).ToLower().Trim();
					
					if ( !ValidatorEmail.ValidateEmailAddress( email ) )
						continue;
					
					string strID = ((string)de.Value).Trim();
					if ( strID.Length == 0 )
						strID = null;

					if ( App.AppInstance.CurrentUserSetting.Contacts.Add( email, strID ) )
						nResult++;                    
				}

				SetMessage( "Imported " + nResult + " new " + (nResult == 1 ? "contact" : "contacts") +
							" to Grouper. Choose another account to import from, or click 'Close' to exit." );
			}
		}


		protected delegate void MessageDelegate( string strMsg );

		/// <summary>
		/// Off the UI thread the call is reposted via BeginInvoke, so the label is changed only on
		/// the thread that owns it.
		/// </summary>
		private void SetMessage( string strMsg )
		{
			if ( InvokeRequired )
			{
				MessageDelegate md = new MessageDelegate( SetMessage );
				
                object[] args = new object[] { strMsg };
				BeginInvoke( md, args );
			}
			else
			{
				lblInstructions.Text = strMsg;
			}
		}
	}
}
