namespace BriraRex.Wizards
{
	/// <summary>
	/// The wizard object of the video upload wizard (set by UploadVideoSearch); it keeps the window
	/// it belongs to.
	/// </summary>
	public class UploadVideoObject : IWizardObject
	{
		private WizardWindow _wizardWindow;

		public WizardWindow WizardWindow
		{
			get { return _wizardWindow; }
			set { _wizardWindow = value; }
		}
	}
}
