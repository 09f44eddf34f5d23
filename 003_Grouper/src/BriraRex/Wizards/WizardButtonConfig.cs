/*
 * Holds one wizard button's visibility, enabled state, dialog result, caption and default, accept
 * or cancel flags, which WizardWindow.ConfigureButton copies onto a button.
 */
using System.Windows.Forms;

namespace BriraRex.Wizards
{
	/// <summary>
	/// Summary description for WizardButtonConfig.
	/// </summary>
	public class WizardButtonConfig
	{
		public bool Visible = true;
		public bool Enabled = true;
		public DialogResult DialogResult = DialogResult.None;
		public string Text = string.Empty;
		public bool IsDefault = false;
		public bool IsAccept = false;
		public bool IsCancel = false;

		public WizardButtonConfig(bool visible, bool enabled, 
			DialogResult result, 
			string text, 
			bool isDefault, bool isAccept, bool isCancel)
		{
			Visible = visible;
			Enabled = enabled;
			DialogResult = result;
			Text = text;
			this.IsDefault = isDefault;
			this.IsAccept = isAccept;
			this.IsCancel = isCancel;
		}
		
		/// <summary>
		/// Only Visible is set here; every other field keeps its initializer: enabled,
		/// DialogResult.None, empty text and all flags false.
		/// </summary>
		public WizardButtonConfig(bool visible)
		{
			Visible = visible;
		}
	}
}
