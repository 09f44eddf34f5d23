/*
 * Read-only dialog that shows a comment in a scrolling multiline box, with one Close button, and
 * registers itself with ModalTracker.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;

namespace BriraRex.Forms
{
	/// <summary>
	/// Shows an item's description (comment), read only.
	/// </summary>
	public class CommentView : GButtonDialog
	{
		private System.Windows.Forms.TextBox commentText;

		public CommentView(string comment)
		{
			InitializeComponent();
			EnableButton(Buttons.Right, "&Close", DialogResult.OK);
			commentText.Text = comment;
			ModalTracker.Singleton.AddForm(this);
		}

		private void InitializeComponent()
		{
			this.commentText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// commentText
			// 
			this.commentText.Location = new System.Drawing.Point(24, 44);
			this.commentText.Multiline = true;
			this.commentText.ReadOnly = true;
			this.commentText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.commentText.Size = new System.Drawing.Size(392, 100);
			this.commentText.TabIndex = 1;
			// 
			// CommentView
			// 
			this.ClientSize = new System.Drawing.Size(440, 210);
			this.Controls.Add(this.commentText);
			this.Name = "CommentView";
			this.Text = "Description";
			this.ResumeLayout(false);
		}
	}
}
