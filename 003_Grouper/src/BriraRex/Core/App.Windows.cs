using System;
using System.Windows.Forms;

using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// The screens: the start (splash, sign-in, main window), the primary window, the command
	/// object and the status popups.
	/// </summary>
	public partial class App
	{
		/// <summary>
		/// A screen that must not be closed yet (unsaved work) returns itself; null lets the
		/// program close.
		/// </summary>
		public delegate GDialog CanCloseDelegate(object sender);

		public event CanCloseDelegate OnCanClose;

		private GMain _primaryWindow = null;
		private Commands _commands = null;

		public GMain PrimaryWindow
		{
			get { return _primaryWindow; }
			set { _primaryWindow = value; }
		}

		public Commands Commands
		{
			get { return _commands; }
		}

		partial void QueuePopup(string strText, PopupFlags flags)
		{
			PopupFormManager.Singleton.QueuePopup(strText, flags);
		}

		/// <summary>
		/// Asks each screen registered on OnCanClose; the first that is not ready to close is
		/// returned, or null when all are.
		/// </summary>
		public GDialog CanClose()
		{
			if (OnCanClose == null)
				return null;
			foreach (CanCloseDelegate d in OnCanClose.GetInvocationList())
			{
				GDialog dlg = d(this);
				if (dlg != null)
					return dlg;
			}
			return null;
		}

		/// <summary>
		/// Splash while the saved sign-in is tried, the sign-in screen when there is none, then
		/// the main window until the program is shut down.
		/// </summary>
		partial void RunWindows()
		{
			_commands = new Commands(this);
			PopupFormManager.Singleton.Initialize();

			GSplash splash = GSplash.Start();
			bool fLoggedIn = TryAutoLogin();
			splash.ReallyClose();

			if (!fLoggedIn)
				_commands.LoginCommand(LoginType.AttemptManualLogin);
			if (_currentUser == null)
				return;

			GrouperMain main = new GrouperMain();
			_primaryWindow = main.gmain;
			if (_fMinimized)
				main.WindowState = FormWindowState.Minimized;
			Application.Run(main);
		}
	}
}
