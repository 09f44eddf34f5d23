/*
 * Wizard page shown while contacts are imported; it holds the chosen service, email and password
 * so that Back can rebuild the credentials page. The constructor picks a status message for the
 * service, and the page starts with Next disabled. SetMessage, HideBusyControl and
 * ConfigureButtons may be called from a non-UI thread. Each checks InvokeRequired and reposts
 * itself with BeginInvoke, so the change happens later on the UI thread while the call returns at
 * once. The button handler aborts the import on Back or Cancel, and sends Back to the account
 * chooser for Outlook or to a pre-filled CredentialsControl otherwise.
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
	/// Wizard page showing the progress of a contacts import.
	/// </summary>
	public class ProgressControl : WizardControl
	{
		/// <summary>
		/// Service, email and password are set only by the four-argument constructor and never
		/// change afterwards; Back uses them to recreate the previous page.
		/// </summary>
		ContactsService _service;
		private GrouperBox gboxImport;
		private Label _lblMsg;
		private BusyControl _busyControl;
		string _strEmail;
		string _strPassword;

		public void SetMessage(string strMsg)
		{
			// Called from another thread, the method queues itself through MessageDelegate with
			// BeginInvoke and returns before the label changes; on the UI thread it sets the text
			// directly.
			if (InvokeRequired)
			{
				MessageDelegate md = new MessageDelegate(SetMessage);
				BeginInvoke(md, new object[] {strMsg});
				return;
			}
			_lblMsg.Text = strMsg;
		}

		/// <summary>
		/// Unlike the methods around it, this setter writes to the busy control without checking
		/// InvokeRequired.
		/// </summary>
		public bool Animate
		{
			set
			{
				_busyControl.Busy = value;
			}
		}

		public void HideBusyControl()
		{
			// Off the UI thread the call is queued and returns at once; the animation is stopped
			// before the control is hidden.
			if (InvokeRequired)
			{
				BeginInvoke(new HideBusyControlDelegate(HideBusyControl));
				return;
			}
			_busyControl.Busy = false;
			_busyControl.Visible = false;
		}

		public string Email
		{
			get
			{
				return _strEmail;
			}
		}

		public string Password
		{
			get
			{
				return _strPassword;
			}
		}

		#region Constructors

		public ProgressControl(App app, ContactsService service, string strEmail, string strPassword)
			: this(app)	// automatically invoke InitializeComponent
		{
			_service = service;
			_strEmail = strEmail;
			_strPassword = strPassword;

			switch (service)
			{
				case ContactsService.Gmail:
					_lblMsg.Text = "Please wait, importing your Gmail contacts...";
					break;
				case ContactsService.MsOutlook:
				   {
						_lblMsg.Text = "Accessing your Outlook Contacts...\r\n \r\nOutlook may now display a security dialog" +
							" box, Check the \'Allow Access\' check-box, Select \'10 Minutes\' from the drop-down" +
							" and click \'Yes\' to allow Grouper to access your contacts.";
						break;
				   }
				case ContactsService.Hotmail:
					_lblMsg.Text = "Please wait, importing your MSN Messenger contacts...";
					break;
				case ContactsService.Yahoo:
					_lblMsg.Text = "Please wait, importing your Yahoo! IM contacts...";
					break;
				// Services without a case keep the designer text, which is the Outlook
				// security-dialog message.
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
				// Next starts disabled on every new window; enabling it needs a later
				// ConfigureButtons(true) call.
				ConfigureButtons(false);
			}
		}

		/// <summary>
		/// Only the Next button's enabled flag varies; Back and Done are always configured the same
		/// way. Off the UI thread the call is reposted through ConfigureButtonsDelegate and takes
		/// effect later.
		/// </summary>
		public void ConfigureButtons(bool fNextEnabled)
		{
			if (InvokeRequired)
			{
				ConfigureButtonsDelegate cbd = new ConfigureButtonsDelegate(ConfigureButtons);
				BeginInvoke(cbd, new object[] { fNextEnabled });
				return;
			}

			_ww.ConfigureWizardButtons(new WizardButtonConfig(true, true, DialogResult.None, "&Back", false, false, false),
				new WizardButtonConfig(true, fNextEnabled, DialogResult.None, "&Next", true, true, false),
				new WizardButtonConfig(true, true, DialogResult.None, "&Done", false, false, true));
		}

		protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
		{
			e.Cancel = true;		// don't close this window
			if (e.DialogButtons == WizardWindow.DialogButtons.B1)		// back
			{
				ContactsWizardObject wizard = (ContactsWizardObject)this.WizardWindow.WizardObject;
				wizard.AbortContactImportThread(false);
				ContactsService service = this.ContactsService;
				// The service decides which page Back returns to.
				switch (service)
				{
					case ContactsService.MsOutlook:	// outlook needs no credentials, go back to the account list
					   {
							AccountChooserControl chooser = new AccountChooserControl(App, User);
							chooser.SelectedService = service;
							this.WizardWindow.PageControl = chooser;
							break;
					   }
					default:	// web mail accounts
					   {
							// The service comes from the control that raised the event, and the
							// stored email and password then overwrite whatever the
							// CredentialsControl constructor pre-filled from the app's current
							// email.
							CredentialsControl cc = new CredentialsControl(App, ((ProgressControl)e.Control).ContactsService);
							cc.Email = Email;
							cc.Password = Password;
							this.WizardWindow.PageControl = cc;
							break;
					   }
				}
			}
			else if (e.DialogButtons == WizardWindow.DialogButtons.B2)	// next
			{
				e.Cancel = true;		// don't close this window
				// Next opens a new account chooser with no service preselected.
				this.WizardWindow.PageControl = new AccountChooserControl(App, User);
			}
			else	// cancel	
			{
				e.Cancel = true;	// keep this window open to show results
				ContactsWizardObject wizard = (ContactsWizardObject)this.WizardWindow.WizardObject;
				wizard.AbortContactImportThread(false);
				this.WizardWindow.DialogResult = DialogResult.Cancel;
			}
		}

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Constructors
		/// </summary>
		public ProgressControl() 
		{
			// Work around for Dot Net BCL bug where on some systems certain
			// operations permanently corrupt the FPU, causing 25% CPU usage
			// even when the app is minimised
			App.FixFPU();

			InitializeComponent();
			
			// this = the WizardControl not app
			Resizable = false;
			MaxSize = PreferredSize = new Size(500, 300);

			Title = "Create Account";

			CaptionID = "HdrIC.png";
		}

		public ProgressControl(App app)
			: this()	// automatically invoke InitializeComponent
		{
			App = app;
		}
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
			this.gboxImport = new GrouperBox();
			this._lblMsg = new System.Windows.Forms.Label();
			this._busyControl = new BusyControl();
			this.gboxImport.SuspendLayout();
			this.SuspendLayout();
			// 
			// gboxImport
			// 
			this.gboxImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.gboxImport.Controls.Add(this._lblMsg);
			this.gboxImport.Controls.Add(this._busyControl);
			this.gboxImport.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.gboxImport.Location = new System.Drawing.Point(0, 0);
			this.gboxImport.Name = "gboxImport";
			this.gboxImport.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
			this.gboxImport.OutlineWidth = 1F;
			this.gboxImport.Radius = 6;
			this.gboxImport.Size = new System.Drawing.Size(450, 176);
			this.gboxImport.TabIndex = 1;
			this.gboxImport.Text = "Import Progress";
			// 
			// _lblMsg
			// 
			this._lblMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._lblMsg.BackColor = System.Drawing.Color.Transparent;
			this._lblMsg.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this._lblMsg.ForeColor = System.Drawing.Color.Black;
			this._lblMsg.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._lblMsg.Location = new System.Drawing.Point(17, 24);
			this._lblMsg.Name = "_lblMsg";
			this._lblMsg.Size = new System.Drawing.Size(399, 80);
			this._lblMsg.TabIndex = 270;
			this._lblMsg.Text = "Accessing your Outlook Contacts...\r\n \r\nOutlook may now display a security dialog" +
				" box, Check the \'Allow Access\' check-box, Select \'10 Minutes\' from the drop-down" +
				" and click \'Yes\' to allow Grouper to access your contacts.";
			this._lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _busyControl
			// 
			this._busyControl.Busy = true;
			this._busyControl.Location = new System.Drawing.Point(21, 144);
			this._busyControl.Name = "_busyControl";
			this._busyControl.Size = new System.Drawing.Size(394, 16);
			this._busyControl.TabIndex = 0;
			// 
			// ProgressControl
			// 
			this.Controls.Add(this.gboxImport);
			this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "ProgressControl";
			this.Size = new System.Drawing.Size(451, 184);
			this.gboxImport.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Signatures match ConfigureButtons, HideBusyControl and SetMessage, so each method can be
		/// wrapped and passed to BeginInvoke as itself.
		/// </summary>
		private delegate void ConfigureButtonsDelegate(bool fNextEnabled);
		protected delegate void HideBusyControlDelegate();
		protected delegate void MessageDelegate(string strMsg);
	}
}
