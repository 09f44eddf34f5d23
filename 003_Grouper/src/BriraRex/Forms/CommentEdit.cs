using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using BriraRex.Glog;

namespace BriraRex.Forms
{
	/// <summary>
	/// Edits the description (comment) of the selected shared items. When all items are in one
	/// group the comment may also be posted to that group's log.
	/// </summary>
	public class CommentEdit : GButtonDialog
	{
		private System.Windows.Forms.TextBox commentText;
		private System.Windows.Forms.CheckBox glogCheck;

		public CommentEdit(string comment, bool single)
		{
			InitializeComponent();
			EnableOK();
			EnableButton(Buttons.Right, "&Cancel", DialogResult.Cancel);
			commentText.Text = comment == null ? "" : comment;
			// Posting to a log needs one group for all the items.
			glogCheck.Enabled = glogCheck.Visible = single;
			ModalTracker.Singleton.AddForm(this);
		}

		/// <summary>
		/// The comment typed; null when the box was left empty, which removes the comment.
		/// </summary>
		public string Comment
		{
			get { return commentText.Text.Trim().Length == 0 ? null : commentText.Text; }
		}

		/// <summary>
		/// True when the user asked to post the comment to the group's log too.
		/// </summary>
		public bool Glog
		{
			get { return glogCheck.Enabled && glogCheck.Checked; }
		}

		/// <summary>
		/// A new log entry by the current user holding the comment and the commented items.
		/// </summary>
		public GlogItem GetGlogItem(ICollection items)
		{
			GlogItem item = new GlogItem(BriraRex.Core.App.AppInstance.CurrentUser, Comment == null ? String.Empty : Comment,
				"Comment", BriraRex.Core.App.AppInstance.ConnManager.ServerTime, null);
			foreach (Grouper.Sharing.IBrowseItem bi in items)
			{
				ItemReference ir = new ItemReference();
				ir.item = bi;
				item.sharedItems.Add(ir);
			}
			return item;
		}

		private void InitializeComponent()
		{
			this.commentText = new System.Windows.Forms.TextBox();
			this.glogCheck = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// commentText
			// 
			this.commentText.Location = new System.Drawing.Point(24, 44);
			this.commentText.MaxLength = 128;
			this.commentText.Multiline = true;
			this.commentText.Size = new System.Drawing.Size(392, 80);
			this.commentText.TabIndex = 1;
			// 
			// glogCheck
			// 
			this.glogCheck.BackColor = System.Drawing.Color.Transparent;
			this.glogCheck.Location = new System.Drawing.Point(24, 132);
			this.glogCheck.Size = new System.Drawing.Size(300, 20);
			this.glogCheck.TabIndex = 2;
			this.glogCheck.Text = "Also post this comment to the group's &Glog";
			// 
			// CommentEdit
			// 
			this.ClientSize = new System.Drawing.Size(440, 210);
			this.Controls.Add(this.commentText);
			this.Controls.Add(this.glogCheck);
			this.Name = "CommentEdit";
			this.Text = "Description";
			this.ResumeLayout(false);
		}
	}
}
