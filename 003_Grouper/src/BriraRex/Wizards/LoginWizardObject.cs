namespace BriraRex.Wizards
{
	/// <summary>
	/// The wizard object of the sign-in page (LoginControl): the e-mail of the account signed in,
	/// for the caller of the wizard.
	/// </summary>
	public class LoginWizardObject : IWizardObject
	{
		private WizardWindow _wizardWindow;
		private string _strEmail;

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
	}
}
