/*
 * Shows the first page of the contact import wizard, where the user picks one of four address-book
 * services with radio buttons. Assigning the page to a wizard window configures its Back, Next and
 * Done buttons and creates the shared ContactsWizardObject if the window has none. On the
 * advancing button, Outlook is imported at once with the default profile and no credentials,
 * behind a ProgressControl page. Any other choice moves on to a CredentialsControl page, where the
 * user enters an email and password. Cancel stops a running import, and any other button stops it
 * too and closes the wizard with a Cancel result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper.Sharing;
using BriraRex.Core;
using Grouper.WebClientUtils;
using Grouper.CustomControls;
using BriraRex.Wizards;
using BriraRex.ContactsImporter;

namespace BriraRex.Wizards
{
	public class AccountChooserControl : WizardControl
	{
		///////////////////////////////////////////////////////////////////////////
		#region Members

		#region Controls

        private RadioButton _rbYahoo;
        private RadioButton _rbMSN;
        private RadioButton _rbOutlook;
        private Label label8;
        private RadioButton _rButGmail;
        private BitmapPanel bitmapPanel1;
        private BitmapPanel bitmapPanel2;
        private BitmapPanel bitmapPanel3;
        private BitmapPanel bitmapPanel4;
        private GrouperBox gboxImport;
		#endregion

        private System.ComponentModel.IContainer components = null;

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Properties

		public ContactsService SelectedService
		{
			// Checks the buttons in a fixed order and returns the first one checked; Unknown only
			// when none is checked. The designer starts with Outlook checked.
			get
			{
				if ( this._rbYahoo.Checked )
					return ContactsService.Yahoo;
				if ( this._rbMSN.Checked )
					return ContactsService.Msn;
				if ( this._rbOutlook.Checked )
					return ContactsService.Outlook;
				if ( this._rButGmail.Checked )
					return ContactsService.Gmail;
				return ContactsService.Unknown;
			}
			set
			{
				// All four are cleared first so the one set below is the only one checked;
				// Unknown, or any unmatched value, leaves none checked.
				this._rbYahoo.Checked = this._rbMSN.Checked = this._rbOutlook.Checked = false;
				this._rButGmail.Checked = false;
				switch ( value )
				{
					case ContactsService.Yahoo:
						this._rbYahoo.Checked = true;
						break;
					case ContactsService.Msn:
						this._rbMSN.Checked = true;
						break;
					case ContactsService.Outlook:
						this._rbOutlook.Checked = true;
						break;
					case ContactsService.Gmail:
						this._rButGmail.Checked = true;
						break;
				}
			}
		}

		public override WizardWindow WizardWindow
		{
			set
			{
				base.WizardWindow = value;
				this.WizardWindow.ConfigureWizardButtons
					(
						new WizardButtonConfig(false, false, DialogResult.None, "&Back", false, false, false),
						new WizardButtonConfig(true, true, DialogResult.None, "&Next", true, true, false),
						new WizardButtonConfig(true, true, DialogResult.None, "&Done", false, false, true)
					);

				// An existing wizard object is kept, so returning to this page does not discard
				// contacts already imported.
				if ( this.WizardWindow.WizardObject == null )
					this.WizardWindow.WizardObject = new ContactsWizardObject();
			}
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Constructors

		public AccountChooserControl( BriraRex.Core.App app, Grouper.Network.User user ) : base( app, user )
		{
			BriraRex.Core.App.FixFPU();
			//
			// Required for Windows Forms Designer support
			//
			InitializeComponent();

			// The page is fixed at 500x300 and cannot be resized.
			this.Resizable = false;
			this.MaxSize = this.PreferredSize = new Size( 500, 300 );
			this.Title = "Contact Importing";
			this.CaptionID = "HdrIC.png";
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Event Handlers

		protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
		{
			// Default handling is cancelled for every button; this handler does the navigation
			// itself.
			e.Cancel = true;
			if ( e.DialogButtons == WizardWindow.DialogButtons.Cancel )
			{
				( this.WizardWindow.WizardObject as ContactsWizardObject ).AbortContactImportThread(false);
			}
			else if ( e.DialogButtons == WizardWindow.DialogButtons.B2 )
			{
				AccountChooserControl acc = this;
				// Outlook needs no email or password, so it skips the credentials page and imports
				// with the default profile and null credentials.
				if ( acc.SelectedService == ContactsService.Outlook )
				{
					// The progress page is installed before the import starts because the
					// completion handler drops any result that arrives while the current page is
					// not a ProgressControl.
					this.WizardWindow.PageControl = new ProgressControl(App,ContactsService.Outlook,null,null);
					( this.WizardWindow.WizardObject as ContactsWizardObject ).ImportContacts( ContactsService.Outlook, true, null, null );
				}
				else
					this.WizardWindow.PageControl = new CredentialsControl(App, acc.SelectedService );			
			}
			else
			{
				// Any button other than Cancel and the advancing one stops the import and closes
				// the wizard window with a Cancel result.
				e.Cancel = true;
				( this.WizardWindow.WizardObject as ContactsWizardObject ).AbortContactImportThread(false);
				this.WizardWindow.DialogResult = DialogResult.Cancel;
			}
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Overrides

		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal, before the base control
			// cleans up.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Methods

		#region Private

		#endregion

		#region Public

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.gboxImport = new Grouper.CustomControls.GrouperBox();
            this.bitmapPanel4 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel3 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel2 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this._rButGmail = new System.Windows.Forms.RadioButton();
            this._rbYahoo = new System.Windows.Forms.RadioButton();
            this._rbMSN = new System.Windows.Forms.RadioButton();
            this._rbOutlook = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.gboxImport.SuspendLayout();
            this.SuspendLayout();
            // 
            // gboxImport
            // 
            this.gboxImport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gboxImport.Controls.Add(this.bitmapPanel4);
            this.gboxImport.Controls.Add(this.bitmapPanel3);
            this.gboxImport.Controls.Add(this.bitmapPanel2);
            this.gboxImport.Controls.Add(this.bitmapPanel1);
            this.gboxImport.Controls.Add(this._rButGmail);
            this.gboxImport.Controls.Add(this._rbYahoo);
            this.gboxImport.Controls.Add(this._rbMSN);
            this.gboxImport.Controls.Add(this._rbOutlook);
            this.gboxImport.Controls.Add(this.label8);
            this.gboxImport.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.gboxImport.Location = new System.Drawing.Point(0, 0);
            this.gboxImport.Name = "gboxImport";
            this.gboxImport.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
            this.gboxImport.OutlineWidth = 1F;
            this.gboxImport.Radius = 6;
            this.gboxImport.Size = new System.Drawing.Size(450, 176);
            this.gboxImport.TabIndex = 0;
            this.gboxImport.Text = "Contact List Selection";
            // 
            // bitmapPanel4
            // 
            this.bitmapPanel4.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel4.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel4.Location = new System.Drawing.Point(32, 106);
            this.bitmapPanel4.Name = "bitmapPanel4";
            this.bitmapPanel4.PictureID = "IC_MSN.png";
            this.bitmapPanel4.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel4.TabIndex = 6;
            this.bitmapPanel4.TabStop = false;
            // 
            // bitmapPanel3
            // 
            this.bitmapPanel3.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel3.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel3.Location = new System.Drawing.Point(32, 131);
            this.bitmapPanel3.Name = "bitmapPanel3";
            this.bitmapPanel3.PictureID = "IC_Gmail.png";
            this.bitmapPanel3.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel3.TabIndex = 7;
            this.bitmapPanel3.TabStop = false;
            // 
            // bitmapPanel2
            // 
            this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel2.Location = new System.Drawing.Point(32, 81);
            this.bitmapPanel2.Name = "bitmapPanel2";
            this.bitmapPanel2.PictureID = "IC_Yahoo.png";
            this.bitmapPanel2.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel2.TabIndex = 5;
            this.bitmapPanel2.TabStop = false;
            // 
            // bitmapPanel1
            // 
            this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel1.Location = new System.Drawing.Point(32, 56);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.PictureID = "IC_Outlook.png";
            this.bitmapPanel1.Size = new System.Drawing.Size(16, 16);
            this.bitmapPanel1.TabIndex = 4;
            this.bitmapPanel1.TabStop = false;
            // 
            // _rButGmail
            // 
            this._rButGmail.BackColor = System.Drawing.Color.Transparent;
            this._rButGmail.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this._rButGmail.Location = new System.Drawing.Point(59, 129);
            this._rButGmail.Name = "_rButGmail";
            this._rButGmail.Size = new System.Drawing.Size(325, 24);
            this._rButGmail.TabIndex = 3;
            this._rButGmail.TabStop = true;
            this._rButGmail.Text = "&Gmail Address Book";
            // 
            // _rbYahoo
            // 
            this._rbYahoo.BackColor = System.Drawing.Color.Transparent;
            this._rbYahoo.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this._rbYahoo.Location = new System.Drawing.Point(59, 79);
            this._rbYahoo.Name = "_rbYahoo";
            this._rbYahoo.Size = new System.Drawing.Size(325, 24);
            this._rbYahoo.TabIndex = 1;
            this._rbYahoo.TabStop = true;
            this._rbYahoo.Text = "&Yahoo! IM and Yahoo! Address Book";
            // 
            // _rbMSN
            // 
            this._rbMSN.BackColor = System.Drawing.Color.Transparent;
            this._rbMSN.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this._rbMSN.Location = new System.Drawing.Point(59, 104);
            this._rbMSN.Name = "_rbMSN";
            this._rbMSN.Size = new System.Drawing.Size(325, 24);
            this._rbMSN.TabIndex = 2;
            this._rbMSN.TabStop = true;
            this._rbMSN.Text = "MSN Messenger and &Hotmail Address Book";
            // 
            // _rbOutlook
            // 
            this._rbOutlook.BackColor = System.Drawing.Color.Transparent;
            this._rbOutlook.Checked = true;
            this._rbOutlook.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this._rbOutlook.Location = new System.Drawing.Point(59, 54);
            this._rbOutlook.Name = "_rbOutlook";
            this._rbOutlook.Size = new System.Drawing.Size(325, 24);
            this._rbOutlook.TabIndex = 0;
            this._rbOutlook.TabStop = true;
            this._rbOutlook.Text = "Microsoft &Outlook";
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label8.Location = new System.Drawing.Point(24, 27);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(392, 23);
            this.label8.TabIndex = 8;
            this.label8.Text = "Please choose a service to import contacts from:";
            // 
            // AccountChooserControl
            // 
            this.Controls.Add(this.gboxImport);
            this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "AccountChooserControl";
            this.Size = new System.Drawing.Size(451, 184);
            this.gboxImport.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion

		#endregion

		#endregion
	}
}
