using System;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Tells the user that the update found needs a newer .NET Framework than the one running.
	/// </summary>
	public class GNETServicePack
	{
		public static void ShowNETFrameworkUpdate()
		{
			EWM.MessageBox("The new version of Grouper needs a newer version of the .NET Framework than the one installed ("
				+ Environment.Version.ToString() + ").\n\nPlease install the latest .NET Framework service pack, then check for updates again.",
				"Framework Update Needed", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
