/*
 * Dialog that mails friends a list of shared items: the constructor copies the items and fills the
 * message from ComposeBody, and closing with OK sends the addresses, message and item ids through
 * the connection manager's TellFriends call. An empty address box or a failed send cancels the
 * close, so the user can correct and retry. The show-again choice is saved on every close of a
 * dialog opened after new shares.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.Network.UsersService;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Tells friends about shared public media: lists the items with their links, takes the
	/// friends' addresses and a note, and has the users service mail them. After new shares it
	/// can be turned off for the future.
	/// </summary>
	public class GTellFriends : GButtonDialog
	{
		protected ArrayList items;
		protected bool newlyShared;
		private TextBox toBox;
		private TextBox messageBox;
		private CheckBox showAgainBox;

		public GTellFriends(ArrayList items, bool newlyShared)
		{
			// A copy, so later changes to the caller's list do not change what is listed or sent;
			// null gives an empty list.
			this.items = items == null ? new ArrayList() : new ArrayList(items);
			this.newlyShared = newlyShared;
			InitializeComponent();
			Text = "Tell Your Friends";
			messageBox.Text = ComposeBody();
			showAgainBox.Visible = newlyShared;
			showAgainBox.Checked = true;
			EnableOK("&Send");
		}

		/// <summary>
		/// The message: a line for each item, its name and link.
		/// </summary>
		public string ComposeBody()
		{
			StringBuilder sb = new StringBuilder("I am sharing these on Grouper:\r\n\r\n");
			foreach (object o in items)
			{
				IBrowseItem item = o as IBrowseItem;
				if (item == null)
					continue;
				sb.Append(item.Name);
				if (item.GURL != null && item.GURL.Length > 0)
					sb.Append("  ").Append(item.GURL);
				sb.Append("\r\n");
			}
			return sb.ToString();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			// Saved before the DialogResult check, so a cancelled dialog still records the choice.
			if (newlyShared && App.AppInstance != null && App.AppInstance.CurrentUserSetting != null)
				App.AppInstance.CurrentUserSetting.AutoShowTellFriends = showAgainBox.Checked;
			if (DialogResult != DialogResult.OK)
				return;
			if (toBox.Text.Trim().Length == 0)
			{
				EWM.ShowWarning("Please type the e-mail addresses of your friends.", "Tell Your Friends");
				e.Cancel = true;
				return;
			}
			ArrayList fileIds = new ArrayList();
			// Only IBrowseItem entries give ids, matching the items ComposeBody lists; other
			// entries are skipped.
			foreach (object o in items)
			{
				if (o is IBrowseItem)
					fileIds.Add((int) ((IBrowseItem) o).ID.ID);
			}
			GroupOpResCode res;
			try
			{
				// Addresses are split on commas and semicolons only, so "a@x, b@y" gives "a@x" and
				// " b@y" with the space kept.
				res = App.AppInstance.ConnManager.ConnectionManager.TellFriends(App.AppInstance.CurrentUser.ID, App.AppInstance.CurrUserPwordHash,
					"Have a look at what I share on Grouper", messageBox.Text, toBox.Text.Split(',', ';'), (int[]) fileIds.ToArray(typeof(int)));
			}
			catch (Exception)
			{
				// Any exception counts as a network error, so the dialog stays open with the
				// warning below.
				res = GroupOpResCode.NetworkError;
			}
			if (res != GroupOpResCode.OK)
			{
				EWM.ShowWarning("Your message could not be sent (" + res + ").", "Tell Your Friends");
				e.Cancel = true;
			}
		}

		private void InitializeComponent()
		{
			Label toLabel = new Label();
			Label messageLabel = new Label();
			this.toBox = new TextBox();
			this.messageBox = new TextBox();
			this.showAgainBox = new CheckBox();
			this.SuspendLayout();
			toLabel.Text = "To (separate addresses with commas):";
			toLabel.BackColor = Color.Transparent;
			toLabel.Location = new Point(16, 40);
			toLabel.Size = new Size(400, 18);
			this.toBox.Location = new Point(16, 60);
			this.toBox.Size = new Size(420, 22);
			messageLabel.Text = "Message:";
			messageLabel.BackColor = Color.Transparent;
			messageLabel.Location = new Point(16, 90);
			messageLabel.Size = new Size(400, 18);
			this.messageBox.Multiline = true;
			this.messageBox.ScrollBars = ScrollBars.Vertical;
			this.messageBox.Location = new Point(16, 110);
			this.messageBox.Size = new Size(420, 150);
			this.showAgainBox.Text = "Show this after I share new public media";
			this.showAgainBox.BackColor = Color.Transparent;
			this.showAgainBox.Location = new Point(16, 266);
			this.showAgainBox.Size = new Size(420, 20);
			this.Controls.Add(toLabel);
			this.Controls.Add(this.toBox);
			this.Controls.Add(messageLabel);
			this.Controls.Add(this.messageBox);
			this.Controls.Add(this.showAgainBox);
			this.ClientSize = new Size(452, 340);
			this.ResumeLayout(false);
		}
	}
}
