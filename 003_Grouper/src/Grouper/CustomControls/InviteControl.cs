/*
 * Collects e-mail addresses and a message on a wizard page and passes them, with the current user,
 * the stored password hash and the group ID, to ConnManager.Invite. Setting WizardWindow
 * configures three buttons and names the second Skip or Cancel by flow. Clicks arrive in
 * Wizard_ButtonClickEvent, which either sends through SendInvitations or closes the wizard with a
 * result chosen by the flow. The dialog stays open whenever sending fails.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Wizards;
using Grouper.Network;
using Grouper.Network.UsersService;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Wizard page that invites people to a group by e-mail: the addresses (separated by
	/// commas, semicolons or lines) and a message go to the users service, which mails the
	/// invitations. Right after a group was created the page can be skipped.
	/// </summary>
	public class InviteControl : WizardControl
	{
		public enum InviteFlow
		{
			FromGroupCreation,
			FromGroup
		}

		private InviteFlow _flow;
		private Label addressLabel;
		private TextBox addressBox;
		private Label messageLabel;
		private TextBox messageBox;

		public InviteControl(Group group, InviteFlow flow)
			: base(App.AppInstance, App.AppInstance.CurrentUser, group)
		{
			InitializeComponent();
			_flow = flow;
			this.Title = "Invite Members";
			MaxSize = PreferredSize = new Size(515, 385);
			// A null group leaves empty quotes in the default message, but sending itself reads
			// Group.Name and Group.ID, so it needs a group.
			messageBox.Text = "Please join my group \"" + (group == null ? "" : group.Name) + "\" on Grouper.";
		}

		public override WizardWindow WizardWindow
		{
			set
			{
				base.WizardWindow = value;
				bool creation = _flow == InviteFlow.FromGroupCreation;
				value.ConfigureWizardButtons(new WizardButtonConfig[] {
					new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false),
					new WizardButtonConfig(true, true, DialogResult.None, creation ? "Skip" : "Cancel", false, false, true),
					new WizardButtonConfig(true, true, DialogResult.None, "Invite", true, true, false) });
			}
		}

		/// <summary>
		/// The addresses typed, one per entry, empty entries dropped.
		/// </summary>
		public string[] Addresses
		{
			get
			{
				ArrayList a = new ArrayList();
				foreach (string s in addressBox.Text.Split(new char[] { ',', ';', '\r', '\n', ' ', '\t' }))
					if (s.Trim().Length > 0)
						a.Add(s.Trim());
				return (string[])a.ToArray(typeof(string));
			}
		}

		protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
		{
			// Every click is marked cancelled; the page ends the wizard only by setting
			// DialogResult below, so a failed send leaves it open.
			e.Cancel = true;
			if (e.DialogButtons == WizardWindow.DialogButtons.B3)
			{
				if (SendInvitations())
					this.WizardWindow.DialogResult = DialogResult.OK;
			}
			else
				this.WizardWindow.DialogResult = _flow == InviteFlow.FromGroupCreation ? DialogResult.OK : DialogResult.Cancel;
		}

		/// <summary>
		/// Sends the invitations; warns and returns false when no address is given or the
		/// service refuses.
		/// </summary>
		protected bool SendInvitations()
		{
			string[] emails = Addresses;
			if (emails.Length == 0)
			{
				EWM.ShowWarning("Please type the e-mail addresses of the people you want to invite.", "Invite Members");
				return false;
			}
			string subject = "Invitation to the group " + Group.Name;
			GroupOpResCode res = App.AppInstance.ConnManager.Invite(User, App.AppInstance.CurrUserPwordHash, Group.ID, emails, messageBox.Text, subject);
			if (res != GroupOpResCode.OK)
			{
				// The result code's enum name goes into the warning, and returning false keeps the
				// page open for another try.
				EWM.ShowWarning("The invitations could not be sent (" + res.ToString() + ").", "Invite Members");
				return false;
			}
			return true;
		}

		private void InitializeComponent()
		{
			this.addressLabel = new Label();
			this.addressBox = new TextBox();
			this.messageLabel = new Label();
			this.messageBox = new TextBox();
			this.SuspendLayout();
			this.addressLabel.Text = "E-mail addresses of the people to invite:";
			this.addressLabel.BackColor = Color.Transparent;
			this.addressLabel.Location = new Point(8, 8);
			this.addressLabel.Size = new Size(420, 18);
			this.addressBox.Multiline = true;
			this.addressBox.ScrollBars = ScrollBars.Vertical;
			this.addressBox.Location = new Point(8, 28);
			this.addressBox.Size = new Size(430, 90);
			this.addressBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.messageLabel.Text = "Message:";
			this.messageLabel.BackColor = Color.Transparent;
			this.messageLabel.Location = new Point(8, 126);
			this.messageLabel.Size = new Size(420, 18);
			this.messageBox.Multiline = true;
			this.messageBox.ScrollBars = ScrollBars.Vertical;
			this.messageBox.Location = new Point(8, 146);
			this.messageBox.Size = new Size(430, 110);
			this.messageBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.Add(this.addressLabel);
			this.Controls.Add(this.addressBox);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.messageBox);
			this.Name = "InviteControl";
			this.Size = new Size(451, 272);
			this.ResumeLayout(false);
		}
	}
}
