using System;
using System.Windows.Forms;

using BriraRex.Forms;
using Grouper.CustomControls;
using Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// The screens: the start (splash, sign-in, main window), the primary window and the
	/// status popups.
	/// </summary>
	public partial class App
	{
		private GMain _primaryWindow = null;
		private BriraRex.Controls.NotifyIconEx _notifyIcon = null;

		public GMain PrimaryWindow
		{
			get { return _primaryWindow; }
			set { _primaryWindow = value; }
		}

		partial void QueuePopup(string strText, PopupFlags flags)
		{
			PopupFormManager.Singleton.QueuePopup(strText, flags);
		}

		/// <summary>
		/// The main window is made first, hidden (its panels hear the sign-in through
		/// LocalUserLoginEvent); then the saved sign-in under the splash, the sign-in screen when
		/// there is none, then the main window until the program is shut down.
		/// </summary>
		partial void RunWindows()
		{
			PopupFormManager.Singleton.Initialize();

			GrouperMain main = new GrouperMain();
			_primaryWindow = main.gmain;

			// The tray icon is there from the start: its menu signs in, shows the main window and
			// runs the music player.
			_notifyIcon = new BriraRex.Controls.NotifyIconEx();
			_notifyIcon.Text = "Grouper";
			_notifyIcon.Icon = Icon;
			_notifyIcon.Visible = true;

			bool fLoggedIn = TryAutoLogin();
			CloseSplash();

			if (!fLoggedIn)
				Commands.LoginCommand(LoginType.AttemptManualLogin);
			if (_currentUser == null)
			{
				main.Dispose();
				return;
			}
			// The player takes a playlist given on the command line when it is made; it opens
			// from the message loop, once the main window shows, so that it is in front.
			if (_strCmdLinePlaylistFile != null)
				_invokeForm.BeginInvoke(new MethodInvoker(delegate { Commands.ShowMediaPlayer(System.Drawing.Rectangle.Empty); }));

			if (_fMinimized)
				main.WindowState = FormWindowState.Minimized;
			Application.Run(main);
		}
	}
}
