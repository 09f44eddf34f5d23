using System;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The program's forms with owner-drawn menus. The Windows hook on menu creation that these
	/// would install is not installed by this build (no user32 here), so there is none to remove.
	/// </summary>
	public class DForm : Form
	{
		public static void UnHookMenuCreation()
		{
		}
	}
}
