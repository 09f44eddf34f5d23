using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

using BriraRex.Forms;
using BriraRex.Wizards;
using Grouper.CustomControls;
using Grouper.CustomControls.AutoPlay;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// The commands that work through the main window (browsing, sharing, the media player),
	/// and the sign-in and shut down that bring it up or close it.
	/// </summary>
	public partial class Commands
	{
		/// <summary>
		/// Signs in: first with the saved password when asked to, then with the sign-in screen
		/// until the user is signed in or cancels. A new account or a host transfer chosen there
		/// opens its screen and comes back to sign-in.
		/// </summary>
		public void LoginCommand(LoginType type)
		{
			LoginCommand(type, null);
		}

		/// <summary>
		/// Signs in as LoginCommand(type) does; the sign-in screen opens with strEmail.
		/// </summary>
		public void LoginCommand(LoginType type, string strEmail)
		{
			if (_app.CurrentUser != null)
			{
				// Signed in already: a manual sign-in is a switch to another user.
				if ((type & LoginType.AttemptManualLogin) != 0)
					LogoffCommand(true);
				return;
			}
			if ((type & LoginType.AttemptAutoLogin) != 0 && _app.TryAutoLogin())
			{
				if (_app.PrimaryWindow != null)
					ShowPrimaryWindowCommand(true);
				return;
			}
			if ((type & LoginType.AttemptManualLogin) == 0)
				return;

			while (_app.CurrentUser == null)
			{
				DialogResult dr;
				using (GLoginDialog dlg = new GLoginDialog(strEmail))
				{
					dr = ShowDialog(dlg);
					strEmail = dlg.Email;
				}

				if (dr == GLoginDialog.ResultNewAccount)
				{
					ShowNewAccount(ref strEmail);
				}
				else if (dr == GLoginDialog.ResultLogin || dr == GLoginDialog.ResultTransfer)
				{
					continue;
				}
				else
				{
					break;
				}
			}

			if (_app.CurrentUser != null && _app.PrimaryWindow != null)
				ShowPrimaryWindowCommand(true);
		}

		/// <summary>
		/// Signs the user out; fShowLogin shows the sign-in screen again (switching users).
		/// </summary>
		public void LogoffCommand(bool fShowLogin)
		{
			if (_app.CurrentUser == null)
				return;
			_app.Logoff();
			if (fShowLogin)
			{
				LoginCommand(LoginType.AttemptManualLogin);
				if (_app.CurrentUser == null)
					HidePrimaryWindow();
			}
		}

		/// <summary>
		/// Closes the program. fConfirm asks first when transfers are running; a screen with
		/// unsaved work (OnCanClose) stops the shut down and is brought forward.
		/// </summary>
		public void ShutDownCommand(bool fConfirm)
		{
			GDialog dlgBusy = _app.CanClose();
			if (dlgBusy != null)
			{
				dlgBusy.Activate();
				return;
			}

			if (fConfirm && _app.HostSettings != null && _app.HostSettings.GetTotalDownloadsInProgress() > 0)
			{
				using (GExitDialog dlg = new GExitDialog())
				{
					if (ShowDialog(dlg) != DialogResult.OK)
						return;
				}
			}

			_fClosing = true;
			if (_app.PrimaryWindow != null && _app.PrimaryWindow.Form != null)
				_app.PrimaryWindow.Form.Close();
			_app.Shutdown();
		}

		public void ShowPrimaryWindowCommand(bool fShow)
		{
			if (_app.PrimaryWindow == null)
				return;
			Form f = _app.PrimaryWindow.Form;
			f.Visible = fShow;
			if (f.WindowState == FormWindowState.Minimized)
				f.WindowState = FormWindowState.Normal;
			if (fShow)
				f.Activate();
		}

		public void HidePrimaryWindow()
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.Form.Hide();
		}

		public void ShowMediaPlayer(Rectangle r)
		{
			GMediaPlayer player = GMediaPlayer.MediaPlayer;
			if (r != Rectangle.Empty)
				player.Bounds = r;
			player.Show();
		}

		/// <summary>
		/// The slide show editor, with the files given (if any) already in it.
		/// </summary>
		public void CreateVideoEditorCommand(Rectangle r, ArrayList files)
		{
			if (GVideoEditor.Running)
			{
				GVideoEditor.ActivateMe();
				return;
			}
			GVideoEditor editor = r != Rectangle.Empty ? new GVideoEditor(r) : new GVideoEditor();
			if (files != null && files.Count > 0)
				editor.ImportFiles(files);
			editor.Show();
		}

		public void CreateVideoEditorCommand(ArrayList files)
		{
			CreateVideoEditorCommand(Rectangle.Empty, files);
		}

		/// <summary>
		/// The import screen for a camera or card put into the given drive.
		/// </summary>
		public void RunMediaImporter(string strPath)
		{
			if (_app.CurrentUser == null)
				LoginCommand(LoginType.AttemptManualLogin);
			if (_app.CurrentUser == null)
				return;
			using (AutoPlayImporter dlg = new AutoPlayImporter(strPath))
				ShowDialog(dlg);
		}

		public void ShowProfileCommand()
		{
			ShowUserProfile(_app.CurrentUser);
		}

		public void ShowUserProfile(User user)
		{
			if (user == null || _app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.ViewUserHomepage(user);
		}

		public void ShowGroupProfile(Group group)
		{
			if (group == null || _app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.ViewGroupHomepage(group);
		}

		public void ShowGroupProfileByID(int idGroup)
		{
			if (_app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.ShowGroupProfile(new GroupID(idGroup));
		}

		public void ShowGroupDirectories()
		{
			if (_app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.BrowseGroups();
		}

		public void ShowUserWebMedia(User user)
		{
			if (user == null || _app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.ShowUserMedia(user.ID);
		}

		public void ShowUserWebProfile(int idUser)
		{
			User user = _app.ConnManager.GetUser(new UserID(idUser));
			if (user != null && _app.PrimaryWindow != null)
			{
				ShowPrimaryWindowCommand(true);
				_app.PrimaryWindow.ShowUserWebProfile(user);
			}
			else
			{
				BrowseSiteCommand("Members/Profile/" + idUser);
			}
		}

		/// <summary>
		/// fInternal opens the page inside the main window, otherwise in the user's browser.
		/// </summary>
		public void BrowseUrl1Command(string strUrl, bool fInternal)
		{
			if (!strUrl.StartsWith("http://") && !strUrl.StartsWith("https://"))
				strUrl = "http://" + strUrl;
			if (fInternal && _app.PrimaryWindow != null)
			{
				ShowPrimaryWindowCommand(true);
				_app.PrimaryWindow.Navigate(strUrl, null);
			}
			else
			{
				BrowseUrlCommand(strUrl);
			}
		}

		public void BrowsePublicMedia()
		{
			if (_app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.BrowsePublicMedia();
		}

		public void BrowsePublicMediaById(int idMedia)
		{
			if (_app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.BrowsePublicMediaById(idMedia);
		}

		public void BrowseMyPublicSharesCommand()
		{
			if (_app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.ShowMyPublicShares();
		}

		public void BrowseDownloadedFolder()
		{
			if (_app.PrimaryWindow == null)
				return;
			ShowPrimaryWindowCommand(true);
			_app.PrimaryWindow.BrowseCompletedDownloads();
		}

		public void SharePrivateCommand()
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.SharePrivateCommand();
		}

		public void SharePrivateCommand(Group group)
		{
			if (_app.PrimaryWindow == null)
				return;
			ArrayList groups = new ArrayList();
			if (group != null)
				groups.Add(group);
			_app.PrimaryWindow.SharePrivateCommand(groups);
		}

		public void SharePublicCommand()
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.SharePublicCommand();
		}

		public void ShareFilesPrivateCommand(ArrayList files)
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.ShareFilesPrivateCommand(files);
		}

		public void ShareFilesPublicCommand(ArrayList files)
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.ShareFilesPublicCommand(files);
		}

		public void SharePrivateGroovieCommand(string strPath)
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.SharePrivateGroovieCommand(strPath);
		}

		public void SharePublicGroovieCommand(string strPath)
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.SharePublicGroovieCommand(strPath);
		}

		public void ChooseSignatureVideo()
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.ChooseSignatureVideo();
		}

		public bool CanPlay()
		{
			return GMediaPlayer.Exists && GMediaPlayer.MediaPlayer.CanPlay();
		}

		public bool IsMusicPlaying()
		{
			return GMediaPlayer.Exists && GMediaPlayer.MediaPlayer.IsMusicPlaying();
		}

		public void PlayMusic()
		{
			GMediaPlayer.MediaPlayer.PlayMusic();
		}

		public void PauseMusic()
		{
			GMediaPlayer.MediaPlayer.PauseMusic();
		}

		public void NextMusicTrack()
		{
			GMediaPlayer.MediaPlayer.NextMusicTrack();
		}

		public void PreviousMusicTrack()
		{
			GMediaPlayer.MediaPlayer.PreviousMusicTrack();
		}

		public void PlayMusicItem(IMusicItem item)
		{
			GMediaPlayer.MediaPlayer.PlayMusicItem(item);
		}
	}
}
