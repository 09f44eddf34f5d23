/*
 * Wizard page that collects an email address and password for a web mail contacts import and
 * passes them on to the next step. The service-specific constructor sets the group box title and
 * example line from the service. It also pre-fills the address from the app's current email when
 * that address contains the service's domain. Clicking Next runs the page's validators, replaces
 * the page with a ProgressControl and starts the import on the wizard object, while Back and Done
 * first abort any running import thread. ProgressControl reads the Email and Password properties
 * back to rebuild this page when the user steps back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.ContactsImporter;
using Grouper.CustomControls;
using Grouper.WebClientUtils;

namespace BriraRex.Wizards
{
	/// <summary>
	/// Wizard page asking for the login of the account to import contacts from.
	/// </summary>
	public class CredentialsControl : WizardControl
	{
		private Label lblEmailAddress;
		private TextBox tBoxPassword;
		private TextBox tboxEmailAddress;
		private Label lblExample;
		private GrouperBox gboxImport;
		private Label lblPassword;
		private Label lblInstructions;
		private Label labelExample;
		private ValidatorRequiredText validatorRequiredText1;
		private ValidatorEmail validatorEmail1;

		/// <summary>
		/// Service chosen on the previous page; set once by the service constructor and read back
		/// by Back to preselect it in the account chooser.
		/// </summary>
		ContactsService _service;

		/// <summary>
		/// Wraps the text box directly, so setting it after construction replaces any address
		/// pre-filled from the app's current email.
		/// </summary>
		public string Email
		{
			get
			{
				return tboxEmailAddress.Text;
			}
			set
			{
				tboxEmailAddress.Text = value;
			}
		}

		public string Password
		{
			get
			{
				return tBoxPassword.Text;
			}
			set
			{
				tBoxPassword.Text = value;
			}
		}

		/// <summary>
		/// Chains through CredentialsControl(App) to the parameterless constructor, so
		/// InitializeComponent has created every control before the lines below set their text.
		/// </summary>
		public CredentialsControl(App app, ContactsService service)
			: this(app)	// automatically invoke InitializeComponent
		{
			_service = service;

			gboxImport.Text = Grouper.WebClientUtils.ContactsImporter.GetServiceName(service);
			labelExample.Text = "e.g " + Grouper.WebClientUtils.ContactsImporter.GetExampleEmail(service);
			string strEmail = app.CurrentEmail;
			switch (service)
			{
				case ContactsService.Hotmail:
					if (strEmail.IndexOf("@hotmail.com") != -1 || strEmail.IndexOf("@passport.com") != -1)	// hotmail
					{
						tboxEmailAddress.Text = strEmail;
					}
					break;
				case ContactsService.Yahoo:
					if (strEmail.IndexOf("@yahoo.com") != -1)	// yahoo
					{
						tboxEmailAddress.Text = strEmail;
					}
					break;
				case ContactsService.Gmail:
					if (strEmail.IndexOf("@gmail.com") != -1)	// gmail
					{
						tboxEmailAddress.Text = strEmail;
					}
					break;
				default:
					break;
			}
		}

		public ContactsService ContactsService
		{
			get
			{
				return _service;
			}
		}

		public override WizardWindow WizardWindow
		{
			set
			{
				base.WizardWindow = value;
				// Runs after the base setter has taken the window; the three configs are for Back,
				// Next and Done, in that order.
				value.ConfigureWizardButtons(new WizardButtonConfig(true, true, DialogResult.None, "&Back", false, false, false),
					new WizardButtonConfig(true, true, DialogResult.None, "&Next", false, false, false),
					new WizardButtonConfig(true, true, DialogResult.None, "&Done", false, false, true));
			}
		}

		protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
		{
			// Cancel is set on every path so the click never closes the wizard by itself; each
			// branch then decides whether to switch the page or set the dialog result.
			e.Cancel = true;		// don't close this window
			if (e.DialogButtons == WizardWindow.DialogButtons.B1)		// back
			{
				ContactsWizardObject wizard = (ContactsWizardObject)this.WizardWindow.WizardObject;
				// Any import started from this page is aborted before the account chooser replaces
				// it.
				wizard.AbortContactImportThread(false);
				AccountChooserControl chooser = new AccountChooserControl(App, User);
				chooser.SelectedService = ContactsService;
				this.WizardWindow.PageControl = chooser;
			}
			else if (e.DialogButtons == WizardWindow.DialogButtons.B2)	// next
			{
				e.Cancel = true;		// don't close this window
				// A non-null result stops here and leaves the page in place; the validators are
				// tied to the email and password boxes through Tag and Validatee, and neither
				// accepts blank text.
				if (Validator.AllValid(this, true) != null)
					return;
				// The progress page is installed before the import starts, and it keeps the email
				// and password so its Back button can restore this page.
				this.WizardWindow.PageControl = new ProgressControl(App, ContactsService, Email, Password);
				((ContactsWizardObject)this.WizardWindow.WizardObject).ImportContacts(ContactsService, false, Email, Password);
			}
			else	// done/cancel	
			{
				e.Cancel = true;	// keep this window open to show results
				ContactsWizardObject wizard = (ContactsWizardObject)this.WizardWindow.WizardObject;
				// Cancel is reported as the wizard's result only after the import has been
				// aborted.
				wizard.AbortContactImportThread(false);
				this.WizardWindow.DialogResult = DialogResult.Cancel;
			}
		}

		#region Constructors
		/// <summary>
		/// Constructors
		/// </summary>
		public CredentialsControl() 
		{
			// Work around for Dot Net BCL bug where on some systems certain
			// operations permanently corrupt the FPU, causing 25% CPU usage
			// even when the app is minimised
			App.FixFPU();

			InitializeComponent();

			// this = the WizardControl not app
			Resizable = false;
			MaxSize = PreferredSize = new Size(500, 300);
			Title = "Contacts Importing";
			CaptionID = "HdrIC.png";
		}

		public CredentialsControl(App app)
			: this()	// automatically invoke InitializeComponent
		{
			App = app;
		}

		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Win FX Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tBoxPassword = new System.Windows.Forms.TextBox();
			this.validatorRequiredText1 = new Grouper.CustomControls.ValidatorRequiredText();
			this.tboxEmailAddress = new System.Windows.Forms.TextBox();
			this.validatorEmail1 = new Grouper.CustomControls.ValidatorEmail();
			this.gboxImport = new GrouperBox();
			this.labelExample = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblEmailAddress = new System.Windows.Forms.Label();
			this.lblInstructions = new System.Windows.Forms.Label();
			this.lblExample = new System.Windows.Forms.Label();
			this.gboxImport.SuspendLayout();
			this.SuspendLayout();
			// 
			// tBoxPassword
			// 
			this.tBoxPassword.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.tBoxPassword.Location = new System.Drawing.Point(40, 147);
			this.tBoxPassword.Name = "tBoxPassword";
			this.tBoxPassword.PasswordChar = '*';
			this.tBoxPassword.Size = new System.Drawing.Size(208, 22);
			this.tBoxPassword.TabIndex = 1;
			this.tBoxPassword.Tag = this.validatorRequiredText1;
			this.tBoxPassword.Text = "";
			// 
			// validatorRequiredText1
			// 
			this.validatorRequiredText1.AcceptBlank = false;
			this.validatorRequiredText1.Validatee = this.tBoxPassword;
			// 
			// tboxEmailAddress
			// 
			this.tboxEmailAddress.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.tboxEmailAddress.Location = new System.Drawing.Point(40, 80);
			this.tboxEmailAddress.Name = "tboxEmailAddress";
			this.tboxEmailAddress.Size = new System.Drawing.Size(208, 22);
			this.tboxEmailAddress.TabIndex = 0;
			this.tboxEmailAddress.Tag = this.validatorEmail1;
			this.tboxEmailAddress.Text = "";
			// 
			// validatorEmail1
			// 
			this.validatorEmail1.AcceptBlank = false;
			this.validatorEmail1.Validatee = this.tboxEmailAddress;
			// 
			// gboxImport
			// 
			this.gboxImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.gboxImport.Controls.Add(this.labelExample);
			this.gboxImport.Controls.Add(this.lblPassword);
			this.gboxImport.Controls.Add(this.lblEmailAddress);
			this.gboxImport.Controls.Add(this.tBoxPassword);
			this.gboxImport.Controls.Add(this.tboxEmailAddress);
			this.gboxImport.Controls.Add(this.lblInstructions);
			this.gboxImport.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.gboxImport.Location = new System.Drawing.Point(0, 0);
			this.gboxImport.Name = "gboxImport";
			this.gboxImport.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this.gboxImport.OutlineWidth = 1F;
			this.gboxImport.Radius = 6;
			this.gboxImport.Size = new System.Drawing.Size(450, 176);
			this.gboxImport.TabIndex = 0;
			this.gboxImport.Text = "[Account Name]";
			// 
			// labelExample
			// 
			this.labelExample.AutoSize = true;
			this.labelExample.BackColor = System.Drawing.Color.Transparent;
			this.labelExample.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.labelExample.ForeColor = System.Drawing.Color.Black;
			this.labelExample.Location = new System.Drawing.Point(96, 104);
			this.labelExample.Name = "labelExample";
			this.labelExample.Size = new System.Drawing.Size(145, 16);
			this.labelExample.TabIndex = 4;
			this.labelExample.Text = "e.g. someone@hotmail.com";
			this.labelExample.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPassword
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.BackColor = System.Drawing.Color.Transparent;
			this.lblPassword.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblPassword.ForeColor = System.Drawing.Color.Black;
			this.lblPassword.Location = new System.Drawing.Point(40, 129);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(59, 17);
			this.lblPassword.TabIndex = 5;
			this.lblPassword.Tag = this.validatorRequiredText1;
			this.lblPassword.Text = "&Password";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblEmailAddress
			// 
			this.lblEmailAddress.AutoSize = true;
			this.lblEmailAddress.BackColor = System.Drawing.Color.Transparent;
			this.lblEmailAddress.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblEmailAddress.ForeColor = System.Drawing.Color.Black;
			this.lblEmailAddress.Location = new System.Drawing.Point(40, 63);
			this.lblEmailAddress.Name = "lblEmailAddress";
			this.lblEmailAddress.Size = new System.Drawing.Size(84, 17);
			this.lblEmailAddress.TabIndex = 3;
			this.lblEmailAddress.Text = "&Email Address";
			this.lblEmailAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblInstructions
			// 
			this.lblInstructions.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
			this.lblInstructions.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblInstructions.ForeColor = System.Drawing.Color.Black;
			this.lblInstructions.Location = new System.Drawing.Point(16, 24);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(408, 32);
			this.lblInstructions.TabIndex = 2;
			this.lblInstructions.Text = "Please enter your account information. It will only be used to import your contac" +
				"ts and will not be transfered to Northwind Labs.";
			// 
			// lblExample
			// 
			this.lblExample.Location = new System.Drawing.Point(0, 0);
			this.lblExample.Name = "lblExample";
			this.lblExample.TabIndex = 0;
			// 
			// CredentialsControl
			// 
			this.Controls.Add(this.gboxImport);
			this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "CredentialsControl";
			this.Size = new System.Drawing.Size(451, 184);
			this.gboxImport.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnLoad(EventArgs args)
		{
			base.OnLoad(args);
			// FindForm returns null while the control is not on a form, so the host form is
			// activated only when one exists; focus then goes to the email box, first in tab
			// order.
			if (FindForm() != null)
				FindForm().Activate();
			tboxEmailAddress.Focus();
			tboxEmailAddress.Select();
		}
	}
}
