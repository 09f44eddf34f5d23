namespace BriraRex.Wizards
{
	/// <summary>
	/// Summary description for IWizardObject.
	/// </summary>
	public interface IWizardObject
	{
		/// <summary>
		/// WizardWindow sets this to itself when the object is assigned to it.
		/// </summary>
		WizardWindow WizardWindow{get;set;}
	}
}
