/*
 * Feedback dialog with a one-line subject and a multiline body, whose OK button reads "Send". The
 * subject is returned trimmed and the body as typed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grouper.CustomControls;

namespace BriraRex.Forms
{
	/// <summary>
	/// Help > Feedback: the subject and the text of the user's feedback, which the feedback command
	/// sends to the Grouper team through the users service.
	/// </summary>
	public class GFeedbackDialog : GButtonDialog
	{
		private TextBox subjectBox;
		private TextBox feedbackBox;

		public GFeedbackDialog()
		{
			InitializeComponent();
			Text = "Feedback";
			EnableOK("&Send");
		}

		public string Subject
		{
			get { return subjectBox.Text.Trim(); }
		}

		public string Feedback
		{
			get { return feedbackBox.Text; }
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			// Closing with OK while the body is blank shows a warning and cancels the close, so
			// the dialog stays open. Closing any other way is not checked.
			if (DialogResult == DialogResult.OK && feedbackBox.Text.Trim().Length == 0)
			{
				EWM.ShowWarning("Please type your feedback.", "Feedback");
				e.Cancel = true;
			}
		}

		private void InitializeComponent()
		{
			Label subjectLabel = new Label();
			Label feedbackLabel = new Label();
			this.subjectBox = new TextBox();
			this.feedbackBox = new TextBox();
			this.SuspendLayout();
			subjectLabel.Text = "Subject:";
			subjectLabel.BackColor = Color.Transparent;
			subjectLabel.Location = new Point(16, 40);
			subjectLabel.Size = new Size(400, 18);
			this.subjectBox.Location = new Point(16, 60);
			this.subjectBox.Size = new Size(420, 22);
			this.subjectBox.MaxLength = 100;
			feedbackLabel.Text = "Your feedback:";
			feedbackLabel.BackColor = Color.Transparent;
			feedbackLabel.Location = new Point(16, 90);
			feedbackLabel.Size = new Size(400, 18);
			this.feedbackBox.Multiline = true;
			this.feedbackBox.ScrollBars = ScrollBars.Vertical;
			this.feedbackBox.Location = new Point(16, 110);
			this.feedbackBox.Size = new Size(420, 170);
			this.Controls.Add(subjectLabel);
			this.Controls.Add(this.subjectBox);
			this.Controls.Add(feedbackLabel);
			this.Controls.Add(this.feedbackBox);
			this.ClientSize = new Size(452, 340);
			this.ResumeLayout(false);
		}
	}
}
