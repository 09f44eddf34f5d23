using System;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// A title of the ClientMenu bar: its text, the menu it opens and the key that opens it.
	/// </summary>
	public class ClientMenuItem
	{
		public string text;
		public ContextMenu subMenu;
		public Keys accelerator = Keys.None;
	}
}
