using Grouper.CustomControls;

namespace BriraRex.Wizards
{
	/// <summary>
	/// The wizard object of the new account pages (NewAccount1, NewAccount3): the e-mail being
	/// verified, the picture chosen before the account exists, and whether the account was made.
	/// </summary>
	public class NewAccountWizardObject : IWizardObject
	{
		private WizardWindow _wizardWindow;
		private string _strEmail;
		private bool _fAccountCreated;
		private UserImageSelector _userImage = new UserImageSelector();

		public WizardWindow WizardWindow
		{
			get { return _wizardWindow; }
			set { _wizardWindow = value; }
		}

		public string Email
		{
			get { return _strEmail; }
			set { _strEmail = value; }
		}

		public bool AccountCreated
		{
			get { return _fAccountCreated; }
			set { _fAccountCreated = value; }
		}

		/// <summary>
		/// Saved for the new user once the account exists (NewAccount3.PersistUserImage); nothing
		/// is saved while no picture is chosen.
		/// </summary>
		public UserImageSelector UserImage
		{
			get { return _userImage; }
		}
	}
}
