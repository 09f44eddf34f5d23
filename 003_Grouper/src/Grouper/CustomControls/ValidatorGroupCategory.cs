/*
 * Checks a group category picker: a disabled or hidden control passes, as does a ComboBox with a
 * selected item. Anything else, including a control that is not a ComboBox, gets null instead of
 * true.
 */
using BriraRex.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for ValidatorGroupCategory.
	/// </summary>
	public class ValidatorGroupCategory : Validator
	{
		protected override object Validate()
		{
			if ( !validatee.Enabled || !validatee.Visible ) return true;
			
			if ( validatee is System.Windows.Forms.ComboBox &&
				(validatee as System.Windows.Forms.ComboBox).SelectedIndex != -1 ) return true;

			return null;
		}

		protected override string ErrorMessage
		{
			get { return string.Format( "Please select a category for your group."); }
		}

		protected override string ErrorTitle
		{
			get { return "Invalid Group Category"; }
		}
	}
}
