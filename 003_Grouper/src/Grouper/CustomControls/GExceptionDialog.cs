using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Tells the user that an action failed: "Grouper could not {action}." with the exception's
	/// message. The full exception goes to the error log first (App.SendErrorReport).
	/// GVideoEditor calls it as GExceptionDialog.ShowDialog("create the Groovie", exception).
	/// </summary>
	public class GExceptionDialog : GNotifyDialog
	{
		public GExceptionDialog(string action, Exception exception)
			: base("Grouper", FormatMessage(action, exception), DialogResult.OK, SystemIcons.Error)
		{
		}

		private static string FormatMessage(string action, Exception exception)
		{
			string text = "Grouper could not " + action + ".";
			if (exception != null && exception.Message != null && exception.Message.Length > 0)
				text += "\r\n\r\n" + exception.Message;
			return text;
		}

		public static void ShowDialog(string action, Exception exception)
		{
			BriraRex.Core.App.SendErrorReport("Could not " + action, exception, false);
			using (GExceptionDialog dlg = new GExceptionDialog(action, exception))
				dlg.ShowDialog();
		}
	}
}
