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
	/// The commands that open the program's dialogs and wizards.
	/// </summary>
	public partial class Commands
	{
		private DialogResult RunWizard(WizardControl control)
		{
			using (WizardWindow wiz = new WizardWindow(_app, control))
				return ShowDialog(wiz);
		}

		public void NewAccountCommand()
		{
			NewAccountCommand(null);
		}

		/// <summary>
		/// The new account screen; it signs the new account in when it is made. Signing in to
		/// an address in use (or "Sign in as Existing User") opens the sign-in screen for that
		/// address, as it comes back from the sign-in screen's own "Create a New Account".
		/// </summary>
		public void NewAccountCommand(string strEmail)
		{
			if (ShowNewAccount(ref strEmail) != GNewAccount.ResultLogin)
				return;
			_app.Logoff();
			LoginCommand(LoginType.AttemptManualLogin, strEmail);
			if (_app.CurrentUser == null)
				HidePrimaryWindow();
		}

		/// <summary>
		/// The new account screen; strEmail becomes the address it ends with.
		/// </summary>
		private DialogResult ShowNewAccount(ref string strEmail)
		{
			using (GNewAccount dlg = new GNewAccount(strEmail))
			{
				DialogResult dr = ShowDialog(dlg);
				strEmail = dlg.Email;
				return dr;
			}
		}

		/// <summary>
		/// The account is hosted on another computer: offers to move it to this one.
		/// </summary>
		public void HostMismatchCommand()
		{
			DialogResult dr = EWM.MessageBox(
				"Your Grouper account is set up on another computer. Do you want to move it to this computer?",
				"Grouper", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dr != DialogResult.Yes)
				return;
			// The move needs the password, which only the sign-in page asks for: signing in there
			// again is refused as hosted elsewhere and the page hands on to TransferHostControl.
			string strEmail = _app.CurrentEmail;
			_app.Logoff();
			LoginControl control = strEmail != null ? new LoginControl(_app, strEmail, "") : new LoginControl(_app);
			if (RunWizard(control) == DialogResult.OK && _app.PrimaryWindow != null)
				ShowPrimaryWindowCommand(true);
		}

		/// <summary>
		/// Updates when the site has a build newer than this one: asked for (fInteractive) or
		/// forced. Asked for with nothing new, says so; on the timer, does nothing.
		/// </summary>
		public bool CheckForUpdatesCommand(bool fInteractive, bool fExitOnCancel)
		{
			bool fForced;
			int nVersion;
			if (UpdatesManager.UpdateAvailable(out fForced, out nVersion) && (fInteractive || fForced))
				return UpdatesManager.StartUpdate(fInteractive, fExitOnCancel);
			if (fInteractive)
				EWM.MessageBox("You have the latest version of Grouper.", "Grouper Updater", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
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
				if (ShowDialog(dlg) == DialogResult.OK)
					ApplyOptions(dlg);
			}
		}

		/// <summary>
		/// Keeps what OK closed the options with: each page's changes go to the host's and the
		/// user's settings (saved), the auto start to the registry, the e-mail settings to the service.
		/// </summary>
		private void ApplyOptions(OptionsDialog dlg)
		{
			HostSettings hs = dlg.HostSettings;
			UserSettings us = dlg.UserSettings;
			if (dlg.OptionsControl.OptionsChanged())
				dlg.OptionsControl.UpdateUserSettings();

			ConnectionControl cc = dlg.ConnectionControl;
			if (cc.AutoStartChanged())
				SetAutoStartOptionCommand(cc.AutoStart);
			if (cc.UserSettingsChanged())
			{
				us.TransfersSwitch = cc.TransfersSwitch;
				us.TimeStampChat = cc.TimeStampChat;
				us.ShowDistributedUploads = cc.ShowDistributedUploads;
				us.SearchMyMusic = cc.SearchMyMusic;
				us.Persist();
			}
			bool fHostChanged = cc.HostSettingsChanged() || dlg.UploadControl.HostSettingsChanged();
			if (cc.HostSettingsChanged())
			{
				hs.PortListen = int.Parse(cc.PortNumber);
				hs.ReportStats = cc.ReportStats;
				hs.AutoLogin = cc.AutoLogin;
				hs.AutoConfigFirewall = cc.AutoConfigXPSP2Firewall;
			}
			if (dlg.UploadControl.HostSettingsChanged())
			{
				hs.UpstreamConnection = dlg.UploadControl.ConnectionType;
				hs.UpstreamConnectionSpeed = dlg.UploadControl.ConnectionSpeed();
				hs.UpstreamConnectionAllocation = dlg.UploadControl.ConnectionAllocation;
			}
			if (fHostChanged)
				hs.Persist();
			if (dlg.DownloadControl.OptionsChanged())
			{
				dlg.DownloadControl.UpdateHostSettings();
				us.Persist();
			}

			if (dlg.EmailControl.ProfileChanged())
			{
				dlg.EmailControl.UpdateEmailSettings();
				OpResCode res = _app.ConnManager.UpdateUserProfile(dlg.User, _app.CurrUserPwordHash, dlg.User.GetUserInfo(), _app.CurrentEmail);
				if (res != OpResCode.OK)
					App.StatusText("Your e-mail settings could not be saved (" + res + ").", PopupFlags.ProfileChanges);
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

		/// <summary>
		/// The user's feedback, sent to the service's client feedback mail bin.
		/// </summary>
		public void FeedbackCommand()
		{
			using (GFeedbackDialog dlg = new GFeedbackDialog())
			{
				if (ShowDialog(dlg) != DialogResult.OK)
					return;
				User user = _app.CurrentUser;
				if (_app.ConnManager.NewFeedback(user.ID, _app.CurrentEmail, user.FirstName + " " + user.LastName, dlg.Subject, dlg.Feedback, TargetMailBin.ClientFeedback))
					App.StatusText("Thank you: your feedback has been sent.", PopupFlags.DoNotTrack);
				else
					App.StatusText("Your feedback could not be sent. Please try again later.", PopupFlags.DoNotTrack);
			}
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

		public void NewGroupCommand()
		{
			NewGroup1Command(false);
		}

		public void NewGroup()
		{
			NewGroup1Command(false);
		}

		public void CreateNewGroup()
		{
			NewGroup1Command(false);
		}

		/// <summary>
		/// The create group wizard; returns the group made, or null. fShowClose closes it once the
		/// group is made; otherwise the group's profile and the invitations follow.
		/// </summary>
		public Group NewGroup1Command(bool fShowClose)
		{
			if (_app.CurrentUser == null)
				return null;
			CreateGroupControl control = new CreateGroupControl(_app, _app.CurrentUser, fShowClose);
			RunWizard(control);
			return control.Group;
		}

		public Group CreateJalvetraGroup(bool fShowQuestion)
		{
			using (JalvetraGroupCreationForm dlg = new JalvetraGroupCreationForm(fShowQuestion))
			{
				ShowDialog(dlg);
				return dlg.Group;
			}
		}

		public void EditGroupProfile(GroupID idGroup)
		{
			Group group = _app.ConnManager.GetGroup(idGroup);
			if (group == null)
				return;
			using (GEditGroup dlg = new GEditGroup(group))
				ShowDialog(dlg);
		}

		public void DeleteGroupCommand(Group group)
		{
			if (group != null && ShowDialog(new DeleteGroupControl(_app.CurrentUser, group)) == DialogResult.OK)
				_app.FireGroupDeletedEvent(group);
		}

		public void LeaveGroupCommand(Group group)
		{
			if (group != null && ShowDialog(new LeaveGroupControl(_app.CurrentUser, group)) == DialogResult.OK)
				_app.FireUserLeaveGroupEvent(_app.CurrentUser, group);
		}

		public void RemoveMembersCommand(ICollection users, Group group)
		{
			ShowDialog(new RemoveControl(_app.CurrentUser, group, users));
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
			if (group == null && _app.CurrentUser != null)
			{
				// No group at hand: the user's first group, or a new one when there is none.
				foreach (Group g in _app.CurrentUser.Groups)
				{
					group = g;
					break;
				}
				if (group == null)
					group = NewGroup1Command(true);
			}
			if (group != null)
				RunWizard(new OpenInviteControl(group, InviteControl.InviteFlow.FromGroup));
		}

		public void CheckForInvitesCommand()
		{
			_app.InviteManager.CheckServerInvites(false);
			RunInvitesDialog();
		}

		/// <summary>
		/// Shows each pending invitation in turn, then each request to invite someone to a group
		/// the user leads.
		/// </summary>
		public void RunInvitesDialog()
		{
			// The housekeeping thread runs it after its check: the screens open on the start thread,
			// unless a dialog has opened there since (the user's own Incoming Invitations).
			if (_app.InvokeForm != null && _app.InvokeForm.InvokeRequired)
			{
				_app.InvokeForm.Invoke(new MethodInvoker(delegate { if (!UIUtility.Singleton.IsModal()) RunInvitesDialog(); }));
				return;
			}
			foreach (InviteInfo info in new ArrayList(_app.InviteManager.Invites))
			{
				if (!_app.InviteManager.ShowInviteDetails(info))
					return;
			}
			foreach (InviteRequestInfo info in new ArrayList(_app.InviteManager.InviteRequests))
			{
				if (!_app.InviteManager.ShowRequestDetails(info))
					break;
			}
		}

		public void PasteInviteCodeCommand()
		{
			using (PasteInviteCodeForm dlg = new PasteInviteCodeForm())
				if (ShowDialog(dlg) == DialogResult.OK)
					_app.ServerMsgsManager.ProcServerMessages(_app.CurrentUser);
		}

		/// <summary>
		/// The paste screen, which takes an e-mail verification code as well as an invitation's
		/// (the menu, its one caller, hands no code).
		/// </summary>
		public void PasteEmailCodeCommand(string strCode)
		{
			PasteInviteCodeCommand();
		}

		public void MiniMailUser(User user)
		{
			using (EmailForm dlg = new EmailForm())
			{
				dlg.EmailUser(user);
				if (ShowDialog(dlg) == DialogResult.OK)
					dlg.SendEmail();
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
				if (ShowDialog(dlg) == DialogResult.OK)
					dlg.SendEmail();
			}
		}

		public void ShareCommand()
		{
			RunWizard(new ShareControl(_app, _app.CurrentUser, null, true));
		}
	}
}
