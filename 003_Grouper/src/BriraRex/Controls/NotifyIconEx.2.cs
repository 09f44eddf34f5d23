using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Controls
{
	/// <summary>
	/// The rest of NotifyIconEx: opening the icon's context menu where the icon was clicked.
	/// </summary>
	public partial class NotifyIconEx
	{
		/// <summary>
		/// Shows the context menu at menuPos (where the left button went down) or, when none was
		/// recorded, at the mouse; the recorded point is used once.
		/// </summary>
		private void ShowContextMenu()
		{
			if(m_contextMenu == null)
				return;

			Point pos = menuPos.IsEmpty ? Control.MousePosition : menuPos;
			menuPos = Point.Empty;

			m_contextMenu.Show(m_messageSink, m_messageSink.PointToClient(pos));
		}
	}
}
