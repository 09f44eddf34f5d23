using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Progress dialog for a share; the right button is relabelled "&amp;Stop" and closing the form
	/// asks whether to stop the share.
	/// </summary>
	public class ShareFeedbackForm : FeedbackForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public bool CancelShare = false;
		public bool CanClose = false;
		/// <summary>
		/// True while files are being added; the form closes without asking only when it is false.
		/// </summary>
		public bool running
		{
			get { return !CanClose; }
			set { CanClose = !value; }
		}

		public ShareFeedbackForm()
		{
			Client.Core.App.FixFPU();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			EnableButton(GButtonDialog.Buttons.Right, "&Stop" );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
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
			// ShareFeedbackForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(515, 257);
			this.Name = "ShareFeedbackForm";
			this.Text = "Sharing...";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The adding is over: the form may now close without asking.
		/// </summary>
		public void EndFeedback()
		{
			running = false;
		}

		public override bool CancelSharing()
		{
			return CancelShare;
		}

		public override bool WasCanceled()
		{
			return CancelShare;
		}

		/// <summary>
		/// CanClose lets the owner close without the prompt; otherwise a Yes only sets CancelShare
		/// and disables Stop, and a No cancels the close.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing( e );

			// A close already refused by the base class must not prompt the user again.
			if (e.Cancel)
				return;

			if (CanClose)
				return;

			// The busy animation is paused while the confirmation box is up and resumed only if
			// the user agrees to stop.
			busyControl.Busy = false;
			if (EWM.MessageBox("Are you sure you want to stop this share operation ?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				busyControl.Busy = true;
				GetButton(GButtonDialog.Buttons.Right).Enabled = false;
				CancelShare = true;
			}
			else
				e.Cancel = true;
		}
	}
}
