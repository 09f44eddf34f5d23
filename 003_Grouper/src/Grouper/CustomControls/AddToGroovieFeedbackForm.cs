/*
 * A progress dialog for adding files to a Groovie, with a Stop button and a confirmation prompt
 * when the user tries to close it. When the user confirms, CancelShare is set and the close goes
 * ahead. The owner can set CanClose to close the form without the prompt.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public class AddToGroovieFeedbackForm : FeedbackForm
	{    
		private System.ComponentModel.IContainer components = null;
		public bool CancelShare = false;
		public bool CanClose = false;

		public AddToGroovieFeedbackForm()
		{
			BriraRex.Core.App.FixFPU();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The base constructor hid and disabled the right button, so it is turned back on here
			// as Stop, and Enter triggers it.
			EnableButton(GButtonDialog.Buttons.Right, "&Stop");
			AcceptButton = GetButton(GButtonDialog.Buttons.Right);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// infoText
			// 
			this.infoText.Location = new System.Drawing.Point(15, 67);
			this.infoText.Name = "infoText";
			this.infoText.Size = new System.Drawing.Size(444, 50);
			// 
			// busyControl
			// 
			this.busyControl.Location = new System.Drawing.Point(15, 41);
			this.busyControl.Name = "busyControl";
			this.busyControl.Size = new System.Drawing.Size(444, 15);
			// 
			// AddToGroovieFeedbackForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(515, 257);
			this.Name = "AddToGroovieFeedbackForm";
			this.Text = "Adding to Groovie...";
			this.ResumeLayout(false);

		}
		#endregion

		public bool Finished
		{
			set
			{ 
				// Setting true stops the busy indicator and false restarts it; both clear the
				// message.
				busyControl.Busy = !value;
				infoText.Text = "";
			}
		}

		public string Message 
		{
			set { this.infoText.Text = value; }
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			// Respect a cancel already made by the base class or by another handler.
			if (e.Cancel) return;
			if (CanClose)
			{
				return;
			}
			// Pause the busy indicator while the question is shown.
			busyControl.Busy = false;
			if (EWM.MessageBox("Are you sure you want to stop adding files to the Groovie?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// Confirmed: the indicator runs again and Stop is disabled so it cannot be pressed
				// twice; the close is not cancelled.
				busyControl.Busy = true;
				GetButton(GButtonDialog.Buttons.Right).Enabled = false;
				CancelShare = true;
			}
			else
			{
				// Declined: keep the dialog open.
				e.Cancel = true;
			}
		}
	}
}
