/*
 * Collects contacts from an external address-book service into the current user's Contacts
 * collection, running each import on a background thread. ImportContacts stops any earlier import,
 * sets up an importer and starts it. The importer's completion event arrives in
 * _importer_ImportCompleteEvent, which moves itself onto the wizard window's UI thread before
 * touching the page. The wizard window must be assigned, and its current page must be a
 * ProgressControl when the import finishes; otherwise the handler stops the thread and shows
 * nothing. Repeated imports through the same instance add to one collection.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;

using Grouper.WebClientUtils;

using Grouper.Sharing;
using BriraRex.Core;
using Grouper.CustomControls;
using BriraRex.Wizards;

namespace BriraRex.ContactsImporter
{
	public class ContactsWizardObject : IWizardObject
	{
		///////////////////////////////////////////////////////////////////////////
		#region Members

		private WizardWindow _ww;
		#endregion

		#region Private

		/// <summary>
		/// Only one import thread is tracked; ImportContacts sets it and only
		/// AbortContactImportThread clears it.
		/// </summary>
		private Thread _threadImport;
		private Contacts _contacts;

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Properties

		public WizardWindow WizardWindow
		{
			get { return this._ww; }
			set { this._ww = value; }
		}

		public bool ContactsImported
		{
			// True once any contact is held, whichever import added it.
			get { return ( this._contacts.Count > 0 ); }
		}

		public Contacts Contacts
		{
			get { return this._contacts; }
		}
		#endregion

		#region Private
		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Constructors

		public ContactsWizardObject()
		{
			this._contacts = new Contacts(App.AppInstance.CurrentUser);
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Methods

		#region Private

		#endregion

		#region Public

		public bool AbortContactImportThread( bool fVerbose )
		{
			// With no thread tracked this returns true without asking.
			if ( this._threadImport != null )
			{
				// When fVerbose is set and the user answers anything but Yes, the thread keeps
				// running and false tells the caller to stay.
				if ( fVerbose 
					&& EWM.MessageBox( "Are you sure you want to cancel the contact importing operation?",
												"Contact Importing In Progress", 
												MessageBoxButtons.YesNo, 
												MessageBoxIcon.Question ) != DialogResult.Yes )
				return false;
				// Exceptions from Abort are swallowed so the reference is still cleared.
				try
				{
					this._threadImport.Abort();
				}
				catch {}
				this._threadImport = null;
			}
			return true;
		}

		public void ImportContacts( ContactsService service, bool fUseDefProfile, string strEmail, string strPassword )
		{
			// Stops any earlier import silently so two importers never report into the same page.
			this.AbortContactImportThread(false);
			try
			{
				Grouper.WebClientUtils.ContactsImporter importer = Grouper.WebClientUtils.ContactsImporter.CreateImporter(service);
				importer.UseDefProfile = fUseDefProfile;
				importer.Email = strEmail;
				importer.Password = strPassword;
				// The handler is attached before the thread starts, so even a fast import reports
				// its result.
				importer.ImportCompleteEvent += this._importer_ImportCompleteEvent;
			
				this._threadImport = new Thread(new ThreadStart( importer.Import ));
				this._threadImport.Name = "Contacts Importer";
				this._threadImport.Priority = ThreadPriority.BelowNormal;
				this._threadImport.Start();
			}
			catch ( Exception )
			{
				// Any failure while setting up or starting the import clears the thread reference.
				this.AbortContactImportThread(false);
			}
		}

		#endregion

		#endregion

		///////////////////////////////////////////////////////////////////////////
		#region Event Handlers

		private void _importer_ImportCompleteEvent( object sender, Hashtable mapContacts, bool fError, string strError )
		{
			// The event comes from the import thread; the handler re-enters itself through Invoke
			// on the window's thread and returns.
			if ( this.WizardWindow.InvokeRequired )
			{
				this.WizardWindow.Invoke( new MethodInvoker( delegate { this._importer_ImportCompleteEvent( sender, mapContacts, fError, strError ); } ) );
				return;
			}
			ProgressControl pc = this.WizardWindow.PageControl as ProgressControl;
			// The progress page is no longer shown, so the result is dropped and the thread
			// stopped.
			if ( pc == null )
			{
				this.AbortContactImportThread(false);
				return;
			}

			pc.HideBusyControl();
			if ( fError )
			{
                // strError gets a period and a retry hint appended; the busy indicator is already
                // hidden.
                pc.SetMessage(strError + ".\r\nYou may have entered a wrong email or a password.\r\nClick 'Back' to try again with different email address or password.");
				return;
			}

			// After a successful import the user is no longer asked to import contacts.
			App.AppInstance.CurrentUserSetting.AskToImportContacts = false;
			int iCount = 0;
			foreach ( DictionaryEntry de in mapContacts )
			{
				// Keys become lower-case, trimmed addresses; entries that fail validation are
				// skipped.
				string strEmail = ((string)de.Key).ToLower().Trim();
				if ( ValidatorEmail.ValidateEmailAddress(strEmail) )
				{
					string strDescription = ((string)de.Value).Trim();
					// Blank descriptions are stored as null.
					if ( strDescription.Length == 0 )
						strDescription = null;
					// Only entries that Add reports as added are counted.
					if ( this._contacts.Add(strEmail,strDescription) )
						++iCount;
				}
			}
            // For example, iCount 1 gives "Imported 1 new contact …", while 0 or 3 give
            // "contacts".
            string strContacts = ( iCount == 1 ) ? "contact" : "contacts";
            string strMesg = "Imported " + iCount + " new " + strContacts + " to Grouper. Click on 'Next' to import from another service.";

            pc.SetMessage(strMesg); 
            pc.ConfigureButtons(true);
		}

		#endregion
	}
}
