/*
 * An options page that shows the signed-in user's nickname and e-mail and changes the password.
 * Init takes the user from the options dialog and disables the change button when there is none.
 * On click, the hash of the current entry must equal the stored host hash, and the new entry must
 * be non-blank and match the confirmation. The connection manager is then given the old hash, the
 * new plain text and the new hash. Only an OK result replaces and persists the stored hash and
 * clears the boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.WebServiceClientUtils;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The Account page of the options: the user's nickname and e-mail address, and a password
	/// change (current password, new password twice) made on the users service.
	/// </summary>
	public class AccountControl : BaseControl
	{
		private GrouperBox accountBox;
		private Label nicknameLabel;
		private Label emailLabel;
		private GrouperBox passwordBox;
		private GText currentPassword;
		private GText newPassword;
		private GText confirmPassword;
		private BitmapButton changeButton;
		private User user;

		public AccountControl()
		{
			InitializeComponent();
		}

		public override void Init(OptionsDialog od)
		{
			base.Init(od);
			user = od.User;
			nicknameLabel.Text = "Nickname: " + (user == null ? "" : user.Nickname);
			// The address comes from the app instance by user ID, not from the User object.
			emailLabel.Text = "E-mail: " + (user == null ? "" : App.AppInstance.GetUserEmail(user.ID));
			changeButton.Enabled = user != null;
		}

		/// <summary>
		/// Checks the entries and changes the password: the current one must match the one
		/// signed in with, the new one must be given twice alike. The stored hash follows.
		/// </summary>
		private void OnChangeClicked(object sender, EventArgs e)
		{
			if (user == null)
				return;
			// Comparing with the locally stored hash first means a wrong current password never
			// reaches the service.
			string oldHash = HashUtils.GetPasswordHash(currentPassword.Text);
			if (oldHash != App.AppInstance.HostSettings.PasswordHash)
			{
				EWM.ShowWarning("The current password is not correct.", "Change Password");
				return;
			}
			if (newPassword.Text.Length == 0 || newPassword.Text != confirmPassword.Text)
			{
				EWM.ShowWarning("Please type the new password twice, the same both times.", "Change Password");
				return;
			}
			string newHash = HashUtils.GetPasswordHash(newPassword.Text);
			OpResCode res = App.AppInstance.ConnManager.ChangePassword(user.ID, oldHash, newPassword.Text, newHash);
			if (res != OpResCode.OK)
			{
				EWM.ShowWarning("The password could not be changed (" + res.ToString() + ").", "Change Password");
				return;
			}
			// The stored hash changes only after the service accepts, so a failed change leaves
			// the old hash that later checks compare against.
			App.AppInstance.HostSettings.PasswordHash = newHash;
			App.AppInstance.HostSettings.Persist(false);
			currentPassword.Text = newPassword.Text = confirmPassword.Text = "";
			EWM.MessageBox("Your password has been changed.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// All three boxes share x 150 and width 180; their y values 30, 58 and 86 sit two pixels
		/// above the labels at 32, 60 and 88.
		/// </summary>
		private GText MakePasswordBox(int y)
		{
			GText t = new GText();
			t.Password = true;
			t.Location = new Point(150, y);
			t.Size = new Size(180, 22);
			return t;
		}

		private Label MakeLabel(string text, int x, int y, int w)
		{
			Label l = new Label();
			l.Text = text;
			l.BackColor = Color.Transparent;
			l.Location = new Point(x, y);
			l.Size = new Size(w, 20);
			return l;
		}

		private void InitializeComponent()
		{
			this.accountBox = new GrouperBox();
			this.passwordBox = new GrouperBox();
			this.nicknameLabel = MakeLabel("", 16, 30, 320);
			this.emailLabel = MakeLabel("", 16, 54, 320);
			this.currentPassword = MakePasswordBox(30);
			this.newPassword = MakePasswordBox(58);
			this.confirmPassword = MakePasswordBox(86);
			this.changeButton = new BitmapButton();
			this.SuspendLayout();
			//
			// accountBox
			//
			this.accountBox.Text = "Account";
			this.accountBox.Location = new Point(8, 8);
			this.accountBox.Size = new Size(360, 86);
			this.accountBox.Controls.Add(this.nicknameLabel);
			this.accountBox.Controls.Add(this.emailLabel);
			//
			// passwordBox
			//
			this.passwordBox.Text = "Change Password";
			this.passwordBox.Location = new Point(8, 104);
			this.passwordBox.Size = new Size(360, 160);
			this.passwordBox.Controls.Add(MakeLabel("Current password:", 16, 32, 130));
			this.passwordBox.Controls.Add(MakeLabel("New password:", 16, 60, 130));
			this.passwordBox.Controls.Add(MakeLabel("Confirm password:", 16, 88, 130));
			this.passwordBox.Controls.Add(this.currentPassword);
			this.passwordBox.Controls.Add(this.newPassword);
			this.passwordBox.Controls.Add(this.confirmPassword);
			this.passwordBox.Controls.Add(this.changeButton);
			//
			// changeButton
			//
			this.changeButton.Text = "C&hange Password";
			this.changeButton.Location = new Point(200, 118);
			this.changeButton.Size = new Size(130, 29);
			this.changeButton.UserClicked += new EventHandler(OnChangeClicked);
			//
			// AccountControl
			//
			this.Controls.Add(this.accountBox);
			this.Controls.Add(this.passwordBox);
			this.Name = "AccountControl";
			this.Size = new Size(380, 280);
			this.ResumeLayout(false);
		}
	}
}
