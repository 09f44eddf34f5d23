/*
 * Carries out commands by name for menus, links and server instructions, and talks to the shell,
 * the registry and the users service for the current user. Every command reads its state from the
 * App given to the constructor; only _fClosing is kept here, and it is set by ShutDownCommand.
 * Invoke finds a public instance method by name and argument count and converts string arguments
 * to its parameter types; GInvoke first splits a comma-separated instruction into those strings.
 * Group commands call ConnManager with the current user and password hash, and fire App events or
 * show status text only after the service answers OK.
 */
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
	public partial class Commands
	{
		public delegate bool CheckForUpdatesCommandDelegate(bool fInteractive, bool fExitOnCancel);

		/// <summary>
		/// A value under this per-user Run key makes Windows start the program at logon;
		/// AutoStartValue is the name of that value.
		/// </summary>
		private const string AutoStartKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
		private const string AutoStartValue = "Grouper";

		private App _app;
		/// <summary>
		/// Once true it is never set back to false in this class, so GrouperClosing stays true
		/// until the process ends.
		/// </summary>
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

		private DialogResult ShowDialog(Form dlg)
		{
			return UIUtility.Singleton.ShowDialogSmart(dlg);
		}

		/// <summary>
		/// Runs a command by its name with the given arguments (strings are turned into the
		/// parameter types); used by the What's New links and server instructions.
		/// </summary>
		public object Invoke(string strCommand, object[] args)
		{
			// A null args array counts as zero arguments and matches only parameterless methods.
			int nArgs = args != null ? args.Length : 0;
			// Overloads are told apart only by argument count; when two share the name and count,
			// whichever GetMethods lists first is run.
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
					// Only strings are converted; other argument objects must already fit the
					// parameter type. Example: "attemptmanuallogin" becomes
					// LoginType.AttemptManualLogin because Enum.Parse here ignores case, and "12"
					// becomes 12 for an int.
					if (o is string && t != typeof(string))
					{
						if (t.IsEnum)
							o = Enum.Parse(t, (string) o, true);
						else
							o = Convert.ChangeType(o, t);
					}
					rgValues[i] = o;
				}
				// For a void command MethodInfo.Invoke returns null.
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
			// Example: "ShowGroupProfileByID, 12" gives the name "ShowGroupProfileByID" and the
			// one argument " 12". Only the name is trimmed, and the int conversion accepts the
			// leading blank. No argument can contain a comma, so flag enums cannot be combined
			// this way.
			string[] rgParts = strInstruction.Split(',');
			object[] args = null;
			if (rgParts.Length > 1)
			{
				args = new object[rgParts.Length - 1];
				Array.Copy(rgParts, 1, args, 0, args.Length);
			}
			Invoke(rgParts[0].Trim(), args);
		}

		/// <summary>
		/// Asks the service to mail the password to the address.
		/// </summary>
		public bool EmailPassword(string strEmail, bool fInteractive)
		{
			// A blank or whitespace-only address is refused before any call to the service.
			if (strEmail == null || strEmail.Trim().Length == 0)
			{
				if (fInteractive)
					EWM.MessageBox("Please enter the e-mail address of your account first.", "Grouper", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			GroupOpResCode res = _app.ConnManager.EmailPassword(strEmail.Trim());
			if (fInteractive)
			{
				if (res == GroupOpResCode.OK)
					App.StatusText("Your password has been sent to " + strEmail + ".", PopupFlags.SignInOut);
				else
					EWM.MessageBox("Your password could not be sent (" + res + ").", "Grouper", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// The result does not depend on fInteractive; that flag only controls the messages.
			return res == GroupOpResCode.OK;
		}

		public void GetAutoStartOptionCommand(out bool fAutoStart)
		{
			// CreateSubKey opens the key or makes it, so the read never meets a missing key. The
			// option counts as on whenever the value exists, whatever it holds.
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

		public void ShowWebMediaDetailsExternal(IBrowseItem item)
		{
			BrowseSiteCommand("GlobalMedia/MediaDetails.aspx?id=" + item.ID.ID);
		}

		public void BrowseUrlCommand(string strUrl)
		{
			try
			{
				// The shell opens the URL with its default handler; when none can start it, a
				// Win32Exception is sent as an error report instead of being thrown.
				Process.Start(strUrl);
			}
			catch (System.ComponentModel.Win32Exception excp)
			{
				App.SendErrorReport("Could not open " + strUrl, excp, true);
			}
		}

		public void BrowseUrl(string strUrl)
		{
			BrowseUrlCommand(strUrl);
		}

		public void BrowseSiteCommand(string strRelative)
		{
			// The relative path is appended as it is, with no separator added.
			BrowseUrlCommand(_app.PublicSiteURL + strRelative);
		}

		public void BrowseReleaseNotes()
		{
			BrowseSiteCommand("releasenotes/");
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
			// On the NT family, explorer /select opens the folder with the file highlighted; other
			// platforms only open the parent folder. The file's existence is not checked.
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

		/// <summary>
		/// Sends the group's new profile; on success the group takes it, its other online members'
		/// programs are told, and the screens hear of it.
		/// </summary>
		public bool UpdateGroupProfile(Group group, GroupInfo gi)
		{
			// The service is asked first, and the local group and the screens change only after it
			// answers OK.
			GroupOpResCode res = _app.ConnManager.UpdateGroupProfile(_app.CurrentUser, _app.CurrUserPwordHash, gi);
			if (res != GroupOpResCode.OK)
			{
				App.StatusText("The group profile of " + group.Name + " could not be saved (" + res + ").", PopupFlags.ProfileChanges);
				return false;
			}
			_app.ConnManager.ConnectionManager.ChangeGroupProfile(_app.CurrentUser, group, gi, false);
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
			// A group holding only its creator returns true without calling the service.
			if (members.Count == 0)
				return true;
			GroupOpResCode res = _app.ConnManager.ChangeMembershipLeaders(group, _app.CurrentUser, _app.CurrUserPwordHash, members, fAllLead);
			if (res == GroupOpResCode.OK)
				_app.FireGroupLeaderChanged(group, null);
			return res == GroupOpResCode.OK;
		}

		public bool ChangeMembershipLeader(Group group, User user, bool fLeader)
		{
			// Unlike ChangeMembershipLeaders, the creator is not filtered out here.
			GroupOpResCode res = _app.ConnManager.ChangeMembershipLeaders(group, _app.CurrentUser, _app.CurrUserPwordHash, new User[] { user }, fLeader);
			if (res == GroupOpResCode.OK)
				_app.FireGroupLeaderChanged(group, null);
			return res == GroupOpResCode.OK;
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

		public void SendGroupEmail(Group group, ICollection recipients, string strSubject, string strMessage, int nFlags)
		{
			// Every recipient must be a User, since the array is sized by Count and filled by
			// casting each one.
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
			// Needs a signed-in user and another user; you cannot mini-mail yourself.
			return user != null && _app.CurrentUser != null && user != _app.CurrentUser;
		}
	}
}
