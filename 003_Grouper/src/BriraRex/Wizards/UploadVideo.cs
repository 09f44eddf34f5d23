/*
 * A wizard page that lists candidate video paths, preselects the first, and on Submit turns the
 * chosen one into a shared file in the user's public membership. FindVideos supplies the
 * candidates: only the file passed in when there is one, else a recursive walk of the user's
 * membership in the group that keeps video files. For VideoSearch.RecentlyShared the walk is
 * filtered to the last day. The Submit button carries DialogResult.OK, and the click handler
 * resets it when Submit fails so the page stays open.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Sharing;
using Grouper.Sharing.Utils;

namespace BriraRex.Wizards
{
	/// <summary>
	/// Last page of the video submission wizard: the video to submit (the given file, or one of
	/// the videos the user shares in the group: those shared in the last day, or all of them), its
	/// description and tags. Submit puts it in the user's public shares, which uploads it.
	/// </summary>
	public class UploadVideo : WizardControl
	{
		/// <summary>
		/// How far back "recently shared" reaches.
		/// </summary>
		public static readonly TimeSpan kRECENT = TimeSpan.FromDays(1);

		private Grouper.CustomControls.TextRegion textRegion1;
		private System.Windows.Forms.ListBox _videoList;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox _description;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox _tags;

		/// <summary>
		/// Chooses between recent-only and all shared videos when no file is given.
		/// </summary>
		private VideoSearch vs;
		/// <summary>
		/// When set, it is the only video offered.
		/// </summary>
		private SharedFile file;

		private System.ComponentModel.IContainer components = null;

		public UploadVideo(App app, Group group, VideoSearch _vs, SharedFile _file)
			: base(app, null, group)
		{
			App.FixFPU();

			InitializeComponent();

			this.vs = _vs;
			this.file = _file;

			Resizable = false;
			MaxSize = PreferredSize = new Size(515, 330);
			CaptionID = "HdrUSV.png";
			Title = "Submit Your Video!";

			// FindVideos reads vs and file, so the list is filled only after both are assigned
			// above.
			foreach (string path in FindVideos())
				_videoList.Items.Add(path);
			if (_videoList.Items.Count > 0)
				_videoList.SelectedIndex = 0;
		}

		/// <summary>
		/// The paths of the videos offered: the given file, else the user's shared videos in the
		/// group (only the recent ones for VideoSearch.RecentlyShared).
		/// </summary>
		public ArrayList FindVideos()
		{
			ArrayList paths = new ArrayList();
			if (file != null)
			{
				paths.Add(file.LocalPath);
				return paths;
			}

			// A missing app instance, user setting or group gives an empty list, and Submit then
			// asks the user to choose a video.
			if (App.AppInstance == null || App.AppInstance.CurrentUserSetting == null || Group == null)
				return paths;
			Membership ms = App.AppInstance.CurrentUserSetting.GetMembership(Group);
			if (ms == null)
				return paths;

			// A null query means no filter, so any other VideoSearch value lists every shared
			// video.
			ISearchQuery recent = (vs == VideoSearch.RecentlyShared) ? new RecentlySharedQuery(kRECENT) : null;
			AddVideos(ms, recent, paths);
			return paths;
		}

		private static void AddVideos(ContainerItem folder, ISearchQuery query, ArrayList paths)
		{
			foreach (SharedItem item in folder.Children)
			{
				// Folders are walked depth-first, so a nested folder's videos appear in place
				// among their siblings.
				if (item is ContainerItem)
					AddVideos((ContainerItem)item, query, paths);
				else if (item is SharedFile && ThumbnailCreator.IsVideoFile(((SharedFile)item).LocalPath)
					&& (query == null || query.Matches(item)))
					paths.Add(((SharedFile)item).LocalPath);
			}
		}

		/// <summary>
		/// Puts the chosen video in the user's public shares with its description and tags; false
		/// (and a message) when the choice or the words are not enough for the public site.
		/// </summary>
		public bool Submit()
		{
			// Null when the list is empty or nothing is selected.
			string path = _videoList.SelectedItem as string;
			if (path == null)
			{
				EWM.MessageBox("Please choose the video to submit.");
				return false;
			}

			PublicMembership pub = App.AppInstance.CurrentUserSetting.PublicMembership;
			// No public membership returns false with no message.
			if (pub == null)
				return false;

			using (DBCon connection = DBCon.GetConnection())
			{
				// A null result from CreateFromPath ends the submit with no message and nothing
				// added.
				SharedFile f = SharedFile.CreateFromPath(connection, pub, null, path);
				if (f == null)
					return false;
				f.Description = _description.Text;
				f.Tags = _tags.Text;

				// Description and tags are set on the file first because IsValid checks them on
				// the file; a file that fails is never added.
				if (!PublicMembership.RequiredMetadata.IsValid(f))
				{
					EWM.MessageBox("Please give a description of at least " + PublicMembership.RequiredMetadata.kMIN_DESCRIPTION
						+ " characters and at least two tags.");
					return false;
				}
				pub.AddChild(f);
			}
			// Shown only after AddChild, once the connection block has closed.
			App.StatusText("Your video will be submitted to Priteren.", PopupFlags.SmartTip);
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this._videoList = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this._description = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this._tags = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.Location = new System.Drawing.Point(24, 8);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.Size = new System.Drawing.Size(400, 20);
			this.textRegion1.TabIndex = 0;
			this.textRegion1.Text = "Choose the video to submit:";
			this.textRegion1.TextColor = System.Drawing.Color.Black;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// _videoList
			// 
			this._videoList.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._videoList.Location = new System.Drawing.Point(24, 32);
			this._videoList.Name = "_videoList";
			this._videoList.Size = new System.Drawing.Size(400, 80);
			this._videoList.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.label1.Location = new System.Drawing.Point(24, 120);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Description:";
			// 
			// _description
			// 
			this._description.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._description.Location = new System.Drawing.Point(24, 138);
			this._description.Multiline = true;
			this._description.Name = "_description";
			this._description.Size = new System.Drawing.Size(400, 48);
			this._description.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.label2.Location = new System.Drawing.Point(24, 194);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(400, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Tags (at least two words):";
			// 
			// _tags
			// 
			this._tags.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._tags.Location = new System.Drawing.Point(24, 212);
			this._tags.Name = "_tags";
			this._tags.Size = new System.Drawing.Size(400, 20);
			this._tags.TabIndex = 5;
			// 
			// UploadVideo
			// 
			this.Controls.Add(this._tags);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._description);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._videoList);
			this.Controls.Add(this.textRegion1);
			this.Name = "UploadVideo";
			this.Size = new System.Drawing.Size(451, 240);
			this.ResumeLayout(false);
		}
		#endregion

		#region WizardControl inherited
		public override WizardWindow WizardWindow
		{
			set
			{
				base.WizardWindow = value;

				WizardButtonConfig[] buttonConfigs = new WizardButtonConfig[3];
				buttonConfigs[0] = new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false);
				buttonConfigs[1] = new WizardButtonConfig(true, true, DialogResult.OK, "Submit", true, true, false);
				buttonConfigs[2] = new WizardButtonConfig(true, true, DialogResult.Cancel, "Cancel", false, false, true);

				value.ConfigureWizardButtons(buttonConfigs);
			}
		}

		/// <summary>
		/// Submit closes the wizard only when the video went in; otherwise the page stays.
		/// </summary>
		protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
		{
			switch (e.DialogButtons)
			{
				case WizardWindow.DialogButtons.B2:
					// Setting None after a failed Submit undoes the button's OK result so the page
					// stays.
					if (!Submit())
						WizardWindow.DialogResult = DialogResult.None;
					break;
			}
		}
		#endregion
	}
}
