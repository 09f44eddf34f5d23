/*
 * Shows a modal, fixed-size busy dialog with a title and message until a caller-supplied wait
 * handle is signaled, then closes it with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Grouper.CustomControls;



namespace BriraRex.Forms
{
	public class GBusyDialog : GDialog
	{
		#region Fields
		private System.Windows.Forms.Label label2;
		private Grouper.CustomControls.BusyControl busyControl1;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private Grouper.CustomControls.GrouperBox grouperBox1;
		private WaitHandle _handle;
		#endregion

		#region Public Methods
		public GBusyDialog ()
        {
            BriraRex.Core.App.FixFPU();
			InitializeComponent ();
			this.Resizable = false;
        }

		/// <summary>
		/// The handle must be non-null before the designer-enabled timer ticks during the modal
		/// loop, because the tick handler calls WaitOne on it.
		/// </summary>
		public DialogResult ShowDialog(string strTitle, string strMessage, WaitHandle handle, IWin32Window parent)
		{
			this.Text = strTitle;
			this.label2.Text = strMessage;
			this._handle = handle;

			return base.ShowDialog(parent);
		}
		#endregion

		#region Windows Form Code
		#region Designer Code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.label2 = new System.Windows.Forms.Label();
			this.busyControl1 = new Grouper.CustomControls.BusyControl();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.label2);
			this.grouperBox1.Controls.Add(this.busyControl1);
			this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, 0);
			this.grouperBox1.Location = new System.Drawing.Point(12, 12);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(372, 115);
			this.grouperBox1.TabIndex = 1004;
			this.grouperBox1.Text = "";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Location = new System.Drawing.Point(12, 26);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(348, 60);
			this.label2.TabIndex = 2;
			// 
			// busyControl1
			// 
			this.busyControl1.Busy = true;
			this.busyControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.busyControl1.Location = new System.Drawing.Point(12, 86);
			this.busyControl1.Name = "busyControl1";
			this.busyControl1.Size = new System.Drawing.Size(348, 17);
			this.busyControl1.TabIndex = 3;
			this.busyControl1.Text = "busyControl1";
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// GBusyDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(396, 139);
			this.Controls.Add(this.grouperBox1);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "GBusyDialog";
			this.Resizable = false;
			this.Text = "Exit Grouper?";
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// A zero timeout tests the handle without blocking the UI thread; setting DialogResult
			// on the modal form makes ShowDialog return OK.
			if(this._handle.WaitOne(0,false))
				this.DialogResult = DialogResult.OK;

		}
		#endregion
		#endregion

	}
}
