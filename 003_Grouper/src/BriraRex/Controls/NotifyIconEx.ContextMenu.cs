using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Controls
{
	/// <summary>
	/// The rest of NotifyIconEx: its construction, and opening the icon's context menu where the
	/// icon was clicked.
	/// </summary>
	public partial class NotifyIconEx
	{
		/// <summary>
		/// Builds the icon's menu and joins a double-click and a balloon click to their handlers;
		/// the icon reaches the shell once its Icon is set.
		/// </summary>
		public NotifyIconEx()
		{
			InitializeComponents();
			DoubleClick += new EventHandler(NotifyIcon_DoubleClick);
			BalloonClick += new EventHandler(NotifyIcon_Balloon_Click);
		}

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
