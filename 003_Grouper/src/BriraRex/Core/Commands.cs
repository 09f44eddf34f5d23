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
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace BriraRex.Core
{
	/// <summary>
	/// What the user can ask the program to do, from menus, links, the tray icon and server
	/// messages (App.AppInstance.Commands). Each command opens its screen or calls its manager.
	/// </summary>
	public class Commands
	{
		public delegate bool CheckForUpdatesCommandDelegate(bool fInteractive, bool fExitOnCancel);

		private const string AutoStartKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
		private const string AutoStartValue = "Grouper";

		private App _app;
		private bool _fClosing = false;

		public Commands(App app)
		{
			_app = app;
		}

		/// <summary>
		/// True once the program has started shutting down.
		/// </summary>
		public bool GrouperClosing
		{
			get { return _fClosing; }
		}

		private Form Owner
		{
			get { return _app.PrimaryWindow != null ? _app.PrimaryWindow.Form : null; }
		}

		private DialogResult ShowDialog(Form dlg)
		{
			return UIUtility.Singleton.ShowDialogSmart(dlg);
		}

		private DialogResult RunWizard(WizardControl control)
		{
			using (WizardWindow wiz = new WizardWindow(_app, control))
				return ShowDialog(wiz);
		}

		/// <summary>
		/// Runs a command by its name with the given arguments (strings are turned into the
		/// parameter types); used by the What's New links and server instructions.
		/// </summary>
		public object Invoke(string strCommand, object[] args)
		{
			int nArgs = args != null ? args.Length : 0;
			foreach (MethodInfo mi in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (mi.Name != strCommand || mi.GetParameters().Length != nArgs)
					continue;

				ParameterInfo[] rgParams = mi.GetParameters();
				object[] rgValues = new object[nArgs];
				for (int i = 0; i < nArgs; i++)
				{
					Type t = rgParams[i].ParameterType;
					object o = args[i];
					if (o is string && t != typeof(string))
					{
						if (t.IsEnum)
							o = Enum.Parse(t, (string) o, true);
						else
							o = Convert.ChangeType(o, t);
					}
					rgValues[i] = o;
				}
				return mi.Invoke(this, rgValues);
			}
			throw new ArgumentException("No command " + strCommand + " taking " + nArgs + " arguments");
		}

		/// <summary>
		/// A GURL instruction: the command name, then its arguments, separated by commas.
		/// </summary>
		public void GInvoke(string strInstruction)
		{
			if (strInstruction == null || strInstruction.Length == 0)
				return;
			string[] rgParts = strInstruction.Split(',');
			object[] args = null;
			if (rgParts.Length > 1)
			{
				args = new object[rgParts.Length - 1];
				Array.Copy(rgParts, 1, args, 0, args.Length);
			}
			Invoke(rgParts[0].Trim(), args);
		}

		#region Sign in and out, shut down
		/// <summary>
		/// Signs in: first with the saved password when asked to, then with the sign-in screen
		/// until the user is signed in or cancels. A new account or a host transfer chosen there
		/// opens its screen and comes back to sign-in.
		/// </summary>
		public void LoginCommand(LoginType type)
		{
			if (_app.CurrentUser != null)
				return;
			if ((type & LoginType.AttemptAutoLogin) != 0 && _app.TryAutoLogin())
			{
				if (_app.PrimaryWindow != null)
					ShowPrimaryWindowCommand(true);
				return;
			}
			if ((type & LoginType.AttemptManualLogin) == 0)
				return;

			string strEmail = null;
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
					NewAccountCommand(strEmail);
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

		public void NewAccountCommand()
		{
			NewAccountCommand(null);
		}

		/// <summary>
		/// The new account screen; it signs the new account in when it is made.
		/// </summary>
		public void NewAccountCommand(string strEmail)
		{
			using (GNewAccount dlg = new GNewAccount(strEmail))
				ShowDialog(dlg);
		}

		/// <summary>
		/// Asks the service to mail the password to the address.
		/// </summary>
		public bool EmailPassword(string strEmail, bool fInteractive)
		{
			if (strEmail == null || strEmail.Trim().Length == 0)
			{
				if (fInteractive)
					MessageBox.Show(Owner, "Please enter the e-mail address of your account first.", "Grouper", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			GroupOpResCode res = _app.ConnManager.EmailPassword(strEmail.Trim());
			if (fInteractive)
			{
				if (res == GroupOpResCode.OK)
					App.StatusText("Your password has been sent to " + strEmail + ".", PopupFlags.SignInOut);
				else
					MessageBox.Show(Owner, "Your password could not be sent (" + res + ").", "Grouper", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return res == GroupOpResCode.OK;
		}

		/// <summary>
		/// The account is hosted on another computer: offers to move it to this one.
		/// </summary>
		public void HostMismatchCommand()
		{
			DialogResult dr = MessageBox.Show(Owner,
				"Your Grouper account is set up on another computer. Do you want to move it to this computer?",
				"Grouper", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dr != DialogResult.Yes)
				return;
			RunWizard(new TransferHostControl(_app, _app.CurrentEmail, null));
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

		public void GetAutoStartOptionCommand(out bool fAutoStart)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AutoStartKey))
				fAutoStart = key.GetValue(AutoStartValue) != null;
		}

		public void SetAutoStartOptionCommand(bool fAutoStart)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AutoStartKey))
			{
				if (fAutoStart)
					key.SetValue(AutoStartValue, "\"" + Application.ExecutablePath + "\" -minimized");
				else
					key.DeleteValue(AutoStartValue, false);
			}
		}

		public bool CheckForUpdatesCommand(bool fInteractive, bool fExitOnCancel)
		{
			return UpdatesManager.StartUpdate(fInteractive, fExitOnCancel);
		}
		#endregion

		#region Windows
		public void ShowPrimaryWindowCommand(bool fActivate)
		{
			if (_app.PrimaryWindow == null)
				return;
			Form f = _app.PrimaryWindow.Form;
			if (!f.Visible)
				f.Show();
			if (f.WindowState == FormWindowState.Minimized)
				f.WindowState = FormWindowState.Normal;
			if (fActivate)
				f.Activate();
		}

		public void HidePrimaryWindow()
		{
			if (_app.PrimaryWindow != null)
				_app.PrimaryWindow.Form.Hide();
		}

		public void ShowAboutCommand()
		{
			using (GAboutDialog dlg = new GAboutDialog())
				ShowDialog(dlg);
		}

		public void ShowOptionsCommand()
		{
			ShowOptionsCommand(OptionsDialog.Tab.account);
		}

		public void ShowOptionsCommand(OptionsDialog.Tab tab)
		{
			using (OptionsDialog dlg = new OptionsDialog(_app, _app.CurrentUser, _app.CurrentUserSetting, _app.HostSettings))
			{
				dlg.ShowTab(tab);
				ShowDialog(dlg);
			}
		}

		/// <summary>
		/// The network dump: connections, hosts and the callback log.
		/// </summary>
		public void ShowDiagCommand()
		{
			Dump dlg = new Dump();
			dlg.Show();
		}

		public void FeedbackCommand()
		{
			using (FeedbackForm dlg = new FeedbackForm())
				ShowDialog(dlg);
		}

		/// <summary>
		/// The getting started screen; the choice made there is run as a command.
		/// </summary>
		public void OutOfBoxCommand(Rectangle r)
		{
			string strChoice = null;
			using (GGettingStartedDialog dlg = new GGettingStartedDialog(r))
			{
				if (ShowDialog(dlg) == DialogResult.OK)
					strChoice = dlg.ChoiceFunction;
			}
			if (strChoice != null && strChoice.Length > 0)
				GInvoke(strChoice);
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

		public void ImportContactsCommand()
		{
			using (ImportContactsDialog dlg = new ImportContactsDialog())
				ShowDialog(dlg);
		}

		public void EditMyProfileCommand()
		{
			using (UserProfile dlg = new UserProfile())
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

		public void ShowWebMediaDetailsExternal(IBrowseItem item)
		{
			BrowseSiteCommand("GlobalMedia/MediaDetails.aspx?id=" + item.ID.ID);
		}
		#endregion

		#region Web and files
		public void BrowseUrlCommand(string strUrl)
		{
			try
			{
				Process.Start(strUrl);
			}
			catch (System.ComponentModel.Win32Exception excp)
			{
				App.SendErrorReport("Could not open " + strUrl, excp, true);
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

		public void BrowseUrl(string strUrl)
		{
			BrowseUrlCommand(strUrl);
		}

		public void BrowseSiteCommand(string strRelative)
		{
			BrowseUrlCommand(_app.PublicSiteURL + strRelative);
		}

		public void BrowseReleaseNotes()
		{
			BrowseSiteCommand("releasenotes/");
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

		public void ExploreDownloadsFolder()
		{
			ExplorerFolder(App.DownloadedFilesFolder);
		}

		public void ExplorerFolder(string strPath)
		{
			if (strPath != null && Directory.Exists(strPath))
				Process.Start(strPath);
		}

		/// <summary>
		/// Shows the folder holding the file.
		/// </summary>
		public void ExplorerFile(string strPath)
		{
			if (strPath == null)
				return;
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				Process.Start("explorer.exe", "/select,\"" + strPath + "\"");
			else
				ExplorerFolder(Path.GetDirectoryName(strPath));
		}

		public void ActivateFileSystemItem(string strPath)
		{
			if (strPath != null && (File.Exists(strPath) || Directory.Exists(strPath)))
				Process.Start(strPath);
		}

		/// <summary>
		/// The system's "open with" chooser for the file.
		/// </summary>
		public void OpenWith(string strPath)
		{
			if (strPath == null || !File.Exists(strPath))
				return;
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				Process.Start("rundll32.exe", "shell32.dll,OpenAs_RunDLL " + strPath);
			else
				Process.Start(strPath);
		}
		#endregion

		#region Groups
		public void NewGroupCommand()
		{
			NewGroup1Command(true);
		}

		public void NewGroup()
		{
			NewGroup1Command(true);
		}

		public void CreateNewGroup()
		{
			NewGroup1Command(true);
		}

		/// <summary>
		/// The create group wizard; returns the group made, or null.
		/// </summary>
		public Group NewGroup1Command(bool fShowClose)
		{
			if (_app.CurrentUser == null)
				return null;
			CreateGroupControl control = new CreateGroupControl(_app, _app.CurrentUser, fShowClose);
			RunWizard(control);
			return control.Group;
		}

		public void CreateJalvetraGroup(bool fShowQuestion)
		{
			using (JalvetraGroupCreationForm dlg = new JalvetraGroupCreationForm(fShowQuestion))
				ShowDialog(dlg);
		}

		public void EditGroupProfile(int idGroup)
		{
			Group group = _app.ConnManager.GetGroup(new GroupID(idGroup));
			if (group == null)
				return;
			using (GEditGroup dlg = new GEditGroup(group))
				ShowDialog(dlg);
		}

		/// <summary>
		/// Sends the group's new profile; on success the group takes it and the screens hear of
		/// it.
		/// </summary>
		public bool UpdateGroupProfile(Group group, GroupInfo gi)
		{
			GroupOpResCode res = _app.ConnManager.UpdateGroupProfile(_app.CurrentUser, _app.CurrUserPwordHash, gi);
			if (res != GroupOpResCode.OK)
			{
				App.StatusText("The group profile of " + group.Name + " could not be saved (" + res + ").", PopupFlags.ProfileChanges);
				return false;
			}
			group.UpdateProfile(gi);
			_app.FireGroupProfileChanged(group, null);
			return true;
		}

		/// <summary>
		/// Makes every member of the group a leader (fAllLead) or only its creator.
		/// </summary>
		public bool ChangeMembershipLeaders(Group group, bool fAllLead)
		{
			ArrayList members = new ArrayList();
			foreach (User member in group.Users)
			{
				if (!member.IsCreatorOf(group))
					members.Add(member);
			}
			if (members.Count == 0)
				return true;
			GroupOpResCode res = _app.ConnManager.ChangeMembershipLeaders(group, _app.CurrentUser, _app.CurrUserPwordHash, members, fAllLead);
			if (res == GroupOpResCode.OK)
				_app.FireGroupLeaderChanged(group, null);
			return res == GroupOpResCode.OK;
		}

		public bool ChangeMembershipLeader(Group group, User user, bool fLeader)
		{
			GroupOpResCode res = _app.ConnManager.ChangeMembershipLeaders(group, _app.CurrentUser, _app.CurrUserPwordHash, new User[] { user }, fLeader);
			if (res == GroupOpResCode.OK)
				_app.FireGroupLeaderChanged(group, null);
			return res == GroupOpResCode.OK;
		}

		public void DeleteGroupCommand(Group group)
		{
			if (group != null && RunWizard(new DeleteGroupControl(_app.CurrentUser, group)) == DialogResult.OK)
				_app.FireGroupDeletedEvent(group);
		}

		public void LeaveGroupCommand(Group group)
		{
			if (group != null && RunWizard(new LeaveGroupControl(_app.CurrentUser, group)) == DialogResult.OK)
				_app.FireUserLeaveGroupEvent(_app.CurrentUser, group);
		}

		public void RemoveMembersCommand(ICollection users, Group group)
		{
			RunWizard(new RemoveControl(_app.CurrentUser, group, users));
		}

		public void InviteCommand()
		{
			InviteCommand(null);
		}

		/// <summary>
		/// The invite wizard for the group (or for a group the user picks there).
		/// </summary>
		public void InviteCommand(Group group)
		{
			RunWizard(new OpenInviteControl(group, InviteControl.InviteFlow.FromGroupCreation));
		}

		/// <summary>
		/// Invites the people dropped on a group: e-mail addresses and Grouper users.
		/// </summary>
		public void InviteFriendsToGroupCommand(ICollection items, Group group)
		{
			ArrayList emails = new ArrayList();
			foreach (object o in items)
			{
				if (o is User)
				{
					string strEmail = _app.GetUserEmail(((User) o).ID);
					if (strEmail != null)
						emails.Add(strEmail);
				}
				else if (o != null)
				{
					emails.Add(o.ToString());
				}
			}
			if (emails.Count == 0)
				return;

			GroupOpResCode res = _app.ConnManager.Invite(_app.CurrentUser, _app.CurrUserPwordHash, group.ID,
				(string[]) emails.ToArray(typeof(string)), "", "Join my group " + group.Name + " on Grouper");
			if (res == GroupOpResCode.OK)
				App.StatusText("Invitations to " + group.Name + " were sent to " + emails.Count + " people.", PopupFlags.Invites);
			else
				App.StatusText("The invitations to " + group.Name + " could not be sent (" + res + ").", PopupFlags.Invites);
		}

		public void CheckForInvitesCommand()
		{
			_app.InviteManager.CheckServerInvites(false);
		}

		/// <summary>
		/// Shows each pending invitation in turn.
		/// </summary>
		public void RunInvitesDialog()
		{
			foreach (InviteInfo info in new ArrayList(_app.InviteManager.Invites))
			{
				if (!_app.InviteManager.ShowInviteDetails(info))
					break;
			}
		}

		public void PasteInviteCodeCommand()
		{
			using (PasteInviteCodeForm dlg = new PasteInviteCodeForm())
				ShowDialog(dlg);
		}

		/// <summary>
		/// An e-mail verification or invitation code pasted by the user; without one the paste
		/// screen asks for it.
		/// </summary>
		public void PasteEmailCodeCommand(string strCode)
		{
			if (strCode == null)
			{
				PasteInviteCodeCommand();
				return;
			}
			if (_app.ServerMsgsManager.AddServerMsg("t=" + strCode, Guid.Empty) == null)
				App.StatusText("The code you have pasted is invalid.", PopupFlags.Invites);
		}

		public void SendGroupEmail(Group group, ICollection recipients, string strSubject, string strMessage, int nFlags)
		{
			int[] rgIds = new int[recipients.Count];
			int i = 0;
			foreach (User u in recipients)
				rgIds[i++] = u.ID.Value;
			GroupOpResCode res = _app.ConnManager.SendGroupEmail(_app.CurrentUser, _app.CurrUserPwordHash, strSubject, strMessage, group, rgIds, nFlags);
			if (res == GroupOpResCode.OK)
				App.StatusText("Your message was sent.", PopupFlags.Groups);
			else
				App.StatusText("Your message could not be sent (" + res + ").", PopupFlags.Groups);
		}

		public void SendGroupEmail(Group group, User user, string strSubject, string strMessage, int nFlags)
		{
			SendGroupEmail(group, new User[] { user }, strSubject, strMessage, nFlags);
		}

		public bool CanMiniMailUser(User user)
		{
			return user != null && _app.CurrentUser != null && user != _app.CurrentUser;
		}

		public void MiniMailUser(User user)
		{
			using (EmailForm dlg = new EmailForm())
			{
				dlg.EmailUser(user);
				ShowDialog(dlg);
			}
		}

		public void MiniMailGroup(int idGroup)
		{
			Group group = _app.ConnManager.GetGroup(new GroupID(idGroup));
			if (group == null)
				return;
			using (EmailForm dlg = new EmailForm())
			{
				dlg.EmailGroup(group, _app.CurrentUser, EmailForm.GroupCommunicationType.MiniMail);
				ShowDialog(dlg);
			}
		}
		#endregion

		#region Sharing
		public void ShareCommand()
		{
			RunWizard(new ShareControl(_app, _app.CurrentUser, null, true));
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
		#endregion

		#region Chat
		/// <summary>
		/// A user can be chatted with when signed in somewhere in a group shared with the current
		/// user.
		/// </summary>
		public bool CanIMUser(User user)
		{
			if (user == null || _app.CurrentUser == null || user == _app.CurrentUser)
				return false;
			foreach (Group group in user.GetCommonGroups(_app.CurrentUser))
			{
				if (_app.IsOnlineIn(user, group))
					return true;
			}
			return false;
		}

		public void IMUser(User user)
		{
			_app.IMManager.OpenConversation(user);
		}

		/// <summary>
		/// Opens the chat with the user and sends the items as links.
		/// </summary>
		public void IMUser(User user, ICollection items)
		{
			IMForm form = _app.IMManager.OpenConversation(user);
			if (form != null && items != null && items.Count > 0)
				form.AppendFileList(new ArrayList(items));
		}

		public void JoinGroupConversation(int idGroup)
		{
			Group group = _app.ConnManager.GetGroup(new GroupID(idGroup));
			if (group != null)
				_app.IMManager.JoinGroupConversation(group);
		}

		public void SendChatText(Group group, User userTo, string strText, UserIMStatus status)
		{
			if (userTo != null)
				_app.IMManager.SendChatRtfText(userTo, strText);
			else
				_app.IMManager.SendChatRtfText(group, strText);
		}

		/// <summary>
		/// The user's chat status, kept in the user's settings and sent to every group.
		/// </summary>
		public void SetChatAvailability(UserIMStatus status)
		{
			if (_app.CurrentUserSetting == null)
				return;
			_app.CurrentUserSetting.IMStatus = status;
			foreach (Group group in _app.CurrentUser.Groups)
				_app.IMManager.SendStatusMessage(group, status);
		}
		#endregion

		#region Music
		public bool CanPlay()
		{
			return GMediaPlayer.Exists && !GMediaPlayer.MediaPlayer.CanPlay();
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
		#endregion
	}
}
