using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Notices shown by number (GDownloadPanel passes GNotifyTypes.NothingToBeDownloaded).
	/// </summary>
	public enum GNotifyTypes
	{
		NothingToBeDownloaded = 10
	}

	/// <summary>
	/// Small modal notice with an icon, a message and either an OK button or Yes/No buttons.
	/// Callers pick a stored notice by number (GMediaScribe 14, AutoPlayFileSelector 15) or by one of
	/// the enums below, or pass title, text, buttons and icon themselves. ShowNotification returns
	/// the button pressed: OK, Yes or No (Escape gives No for a question and OK for a notice).
	/// </summary>
	public class GNotifyDialog : GButtonDialog
	{
		/// <summary>Questions asked by the media importer.</summary>
		public enum NotifyType
		{
			Exit = 12
		}

		/// <summary>Questions asked by the tree nodes.</summary>
		public enum NotificationType
		{
			removeFolder = 13
		}

		/// <summary>
		/// A stored notice. Buttons is DialogResult.OK for a notice with OK only and
		/// DialogResult.Yes for a Yes/No question.
		/// </summary>
		public class Notification
		{
			public readonly string Title;
			public readonly string Text;
			public readonly DialogResult Buttons;
			public readonly Icon Icon;

			public Notification(string title, string text, DialogResult buttons, Icon icon)
			{
				Title = title;
				Text = text;
				Buttons = buttons;
				Icon = icon;
			}
		}

		private static readonly Hashtable notifications = new Hashtable();

		static GNotifyDialog()
		{
			notifications[(int)GNotifyTypes.NothingToBeDownloaded] = new Notification("Nothing To Download",
				"Some of the dropped items cannot be downloaded.\r\nOnly files and folders shared by other members can be downloaded.",
				DialogResult.OK, SystemIcons.Information);
			notifications[(int)NotifyType.Exit] = new Notification("Stop Importing",
				"Your media has not been shared yet.\r\nDo you want to stop importing and close?",
				DialogResult.Yes, SystemIcons.Question);
			notifications[(int)NotificationType.removeFolder] = new Notification("Remove Folder",
				"Remove this folder from My Computer in Grouper?\r\nThe folder and its files stay on your disk.",
				DialogResult.Yes, SystemIcons.Question);
			notifications[14] = new Notification("Skip File",
				"Leave this file out of the share?",
				DialogResult.Yes, SystemIcons.Question);
			notifications[15] = new Notification("Reset Rotations",
				"Undo the rotation of all pictures?",
				DialogResult.Yes, SystemIcons.Question);
		}

		/// <summary>
		/// The stored notice with that number, or null.
		/// </summary>
		public static Notification GetNotification(int id)
		{
			return notifications[id] as Notification;
		}

		private PictureBox iconBox;
		private Label messageLabel;

		public GNotifyDialog(string title, string text, DialogResult buttons, Icon icon)
		{
			this.Text = title;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;

			iconBox = new PictureBox();
			iconBox.Location = new Point(16, 16);
			iconBox.Size = new Size(32, 32);
			iconBox.SizeMode = PictureBoxSizeMode.CenterImage;
			if (icon != null)
				iconBox.Image = icon.ToBitmap();

			messageLabel = new Label();
			messageLabel.Location = new Point(60, 16);
			messageLabel.Size = new Size(this.ClientSize.Width - 76, 64);
			messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			messageLabel.Text = text;

			this.Controls.Add(iconBox);
			this.Controls.Add(messageLabel);

			if (buttons == DialogResult.Yes)
			{
				AcceptButton = EnableButton(Buttons.Middle, "&Yes", DialogResult.Yes);
				BitmapButton no = EnableButton(Buttons.Right, "&No", DialogResult.No);
				CancelButton = no;
			}
			else
			{
				EnableOK();
				GetButton(Buttons.Right).Visible = GetButton(Buttons.Right).Enabled = false;
				CancelButton = GetButton(Buttons.Middle);
			}
		}

		public GNotifyDialog(Notification n) : this(n.Title, n.Text, n.Buttons, n.Icon)
		{
		}

		public static DialogResult ShowNotification(string title, string text, DialogResult buttons, Icon icon)
		{
			using (GNotifyDialog dlg = new GNotifyDialog(title, text, buttons, icon))
				return dlg.ShowDialog();
		}

		/// <summary>
		/// An unknown number shows nothing and answers No, so a confirmation is not taken as given.
		/// </summary>
		public static DialogResult ShowNotification(int id)
		{
			Notification n = GetNotification(id);
			if (n == null)
				return DialogResult.No;
			using (GNotifyDialog dlg = new GNotifyDialog(n))
				return dlg.ShowDialog();
		}

		public static DialogResult ShowNotification(GNotifyTypes type)
		{
			return ShowNotification((int)type);
		}

		public static DialogResult ShowNotification(NotifyType type)
		{
			return ShowNotification((int)type);
		}

		public static DialogResult ShowNotification(NotificationType type)
		{
			return ShowNotification((int)type);
		}
	}
}
