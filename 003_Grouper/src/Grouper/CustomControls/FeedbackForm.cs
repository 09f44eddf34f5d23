/*
 * Abstract base for share progress dialogs: a busy indicator, a message label and a graphic inside
 * a group box. The right dialog button starts hidden and disabled until a subclass enables it.
 * UpdateFeedback sets the label and pumps pending window messages, so the text can repaint while
 * the caller is busy on the UI thread. The window answers 0 to session-end queries, which objects
 * to logoff or shutdown while it is open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	public abstract class FeedbackForm : Grouper.CustomControls.GButtonDialog, IShareFeedback
	{    
		private const int WM_QUERYENDSESSION = 0x11;
		protected System.Windows.Forms.Label infoText;
		protected BusyControl busyControl;
		private BitmapPanel imagePanel;
		private GrouperBox grouperBox1;
		private System.ComponentModel.IContainer components = null;

		public FeedbackForm()
		{
			BriraRex.Core.App.FixFPU();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Skip runtime setup when hosted in the designer.
			if (DesignMode) return;

			busyControl.Busy = true;

			this.Icon = BriraRex.Core.App.AppInstance.Icon;
			GetButton(GButtonDialog.Buttons.Right).Visible = GetButton(GButtonDialog.Buttons.Right).Enabled = false;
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
			this.infoText = new System.Windows.Forms.Label();
			this.busyControl = new Grouper.CustomControls.BusyControl();
			this.imagePanel = new Grouper.CustomControls.BitmapPanel();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// infoText
			// 
			this.infoText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.infoText.BackColor = System.Drawing.Color.Transparent;
			this.infoText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.infoText.Location = new System.Drawing.Point(15, 63);
			this.infoText.Name = "infoText";
			this.infoText.Size = new System.Drawing.Size(418, 46);
			this.infoText.TabIndex = 5;
			// 
			// busyControl
			// 
			this.busyControl.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.busyControl.Location = new System.Drawing.Point(15, 38);
			this.busyControl.Name = "busyControl";
			this.busyControl.Size = new System.Drawing.Size(416, 14);
			this.busyControl.TabIndex = 7;
			this.busyControl.Text = "busyControl1";
			// 
			// imagePanel
			// 
			this.imagePanel.BackColor = System.Drawing.Color.Transparent;
			this.imagePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.imagePanel.Location = new System.Drawing.Point(13, 113);
			this.imagePanel.Name = "imagePanel";
			this.imagePanel.PictureID = "DialogShareGraphic.png";
			this.imagePanel.RedrawOnFocusChange = false;
			this.imagePanel.Size = new System.Drawing.Size(205, 83);
			this.imagePanel.TabIndex = 260;
			this.imagePanel.TabStop = false;
			this.imagePanel.Text = "bitmapPanel1";
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.busyControl);
			this.grouperBox1.Controls.Add(this.imagePanel);
			this.grouperBox1.Controls.Add(this.infoText);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(445, 211);
			this.grouperBox1.TabIndex = 261;
			this.grouperBox1.Text = "Please Wait";
			// 
			// FeedbackForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.ClientSize = new System.Drawing.Size(469, 271);
			this.ControlBox = false;
			this.Controls.Add(this.grouperBox1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FeedbackForm";
			this.Resizable = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Controls.SetChildIndex(this.grouperBox1, 0);
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		public void UpdateFeedback(string text)
		{
			try
			{
				infoText.Text = text;
				// DoEvents processes pending messages so the new text paints; any exception from
				// either step is swallowed.
				Application.DoEvents();
			}
			catch (Exception)
			{
			
			}
		}

		#region IShareFeedback Members

		public virtual bool CancelSharing()
		{
			// The default never reports cancellation; subclasses may override this.
			return false;
		}
		#endregion

		protected override void WndProc(ref Message m) {
			if(m.Msg == WM_QUERYENDSESSION) {
				// Returning 0 for this message tells Windows the window objects to ending the
				// session.
				m.Result = (System.IntPtr)0;
			} else {
				base.WndProc (ref m);
			}
		}

		#region IShareFeedback Members


		public virtual bool WasCanceled()
		{
			return false;
		}

		#endregion
	}
}
