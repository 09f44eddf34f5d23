/*
 * Modal progress dialog shown while a slide show renders. A 50 ms timer polls the manager's
 * preview position against its duration and maps the ratio onto a 0–100 progress bar. The public
 * mSlideShowManager_RenderComplete handler stops polling, fills the bar and closes the dialog with
 * OK. The Cancel button is both AcceptButton and CancelButton, so Enter or Escape closes the
 * dialog with No.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.GroovieLib;
using Grouper.CustomControls;
using BriraRex.Controls;
using BriraRex.Controls.UI2;

namespace BriraRex.Forms
{
	public class GGroovieCreatingDialog : GDialog
	{
		private GrouperBox grouperBox1;
		private BitmapButton bitmapButton1;
		private TextRegion textRegion1;
		private System.Windows.Forms.Timer refreshPreviewPosTimer;
		private GProgress gProgress1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Source of Preview.Position and Preview.Duration for the progress poll, assigned only by
		/// the two-argument constructor.
		/// </summary>
		private SlideShowManager _manager;

		public GGroovieCreatingDialog()
		{
			InitializeComponent();
		}

        public GGroovieCreatingDialog(SlideShowManager manager):this()
        {
            _manager = manager;
        }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && null != components )
				components.Dispose();
			
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.bitmapButton1 = new Grouper.CustomControls.BitmapButton();
            this.refreshPreviewPosTimer = new System.Windows.Forms.Timer( this.components );
            this.gProgress1 = new BriraRex.Controls.UI2.GProgress();
            this.grouperBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grouperBox1
            // 
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add( this.gProgress1 );
            this.grouperBox1.Controls.Add( this.textRegion1 );
            this.grouperBox1.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (byte)( 0 ) ) );
            this.grouperBox1.Location = new System.Drawing.Point( 13, 8 );
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size( 409, 79 );
            this.grouperBox1.TabIndex = 3;
            this.grouperBox1.Text = "Creating your Groovie";
            // 
            // textRegion1
            // 
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font( "Microsoft Sans Serif", 10F );
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size( 0, 0 );
            this.textRegion1.Location = new System.Drawing.Point( 15, 49 );
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size( 380, 24 );
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 0;
            this.textRegion1.Text = "Creating your Groovie, press \'Cancel\' to cancel.";
            this.textRegion1.TextColorDisabled = System.Drawing.Color.LightGray;
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // bitmapButton1
            // 
            this.bitmapButton1.CapInset = 2;
            this.bitmapButton1.DialogResult = System.Windows.Forms.DialogResult.No;
            this.bitmapButton1.ForceDown = false;
            this.bitmapButton1.Location = new System.Drawing.Point( 311, 96 );
            this.bitmapButton1.Name = "bitmapButton1";
            this.bitmapButton1.Size = new System.Drawing.Size( 104, 32 );
            this.bitmapButton1.TabIndex = 0;
            this.bitmapButton1.Text = "Cancel";
            this.bitmapButton1.TextColorDisabled = System.Drawing.Color.FromArgb( ( (byte)( 105 ) ), ( (byte)( 105 ) ), ( (byte)( 105 ) ) );
            // 
            // refreshPreviewPosTimer
            // 
            this.refreshPreviewPosTimer.Interval = 50;
            // 
            // gProgress1
            // 
            this.gProgress1.BackColor = System.Drawing.Color.FromArgb( ( (byte)( 247 ) ), ( (byte)( 247 ) ), ( (byte)( 247 ) ) );
            this.gProgress1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.gProgress1.Location = new System.Drawing.Point( 15, 25 );
            this.gProgress1.Name = "gProgress1";
            this.gProgress1.Size = new System.Drawing.Size( 379, 16 );
            this.gProgress1.TabIndex = 1;
            this.gProgress1.TabStop = false;
            this.gProgress1.Text = "gProgress1";
            this.gProgress1.Maximum = 100;
            this.gProgress1.Minimum = 0;
            this.gProgress1.Value = 0;
            // 
            // GGroovieCreatingDialog
            // 
            this.AcceptButton = this.bitmapButton1;
            this.AutoScaleBaseSize = new System.Drawing.Size( 6, 15 );
            this.CancelButton = this.bitmapButton1;
            this.ClientSize = new System.Drawing.Size( 436, 134 );
            this.Controls.Add( this.bitmapButton1 );
            this.Controls.Add( this.grouperBox1 );
            this.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel );
            this.Location = new System.Drawing.Point( 0, 0 );
            this.Name = "GGroovieCreatingDialog";
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Creating your Groovie...";
            this.grouperBox1.ResumeLayout( false );
            this.ResumeLayout( false );

		}
		#endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            gProgress1.Maximum = 100;
            gProgress1.Minimum = 0;
            gProgress1.Animate = true;

            // The tick handler is attached here rather than in InitializeComponent, so polling
            // begins only once the form loads.
            refreshPreviewPosTimer.Tick += new EventHandler(refreshPreviewPosTimer_Tick);
            refreshPreviewPosTimer.Enabled = true;
        }

        public void mSlideShowManager_RenderComplete(object sender, EventArgs e)
        {
            // The timer is stopped before the bar is forced to 100, so a later tick cannot
            // overwrite the final value.
            refreshPreviewPosTimer.Enabled = false;
            gProgress1.Value = 100;
            gProgress1.Animate = false;
            this.DialogResult = DialogResult.OK;
        }

        void refreshPreviewPosTimer_Tick(object sender, EventArgs e)
        {
            // Animate doubles as the running flag, and the render-complete handler clears it.
            if (!gProgress1.Animate)
                return;

            double pos = _manager.Preview.Position;
            double dur = _manager.Preview.Duration;

            double dVal = 0;
            // A zero or negative duration leaves the bar at 0 instead of dividing by zero.
            if (dur > 0)
            {
                dVal = (pos / dur);
            }
            // Position 12.5 of duration 50 gives 0.25, so the bar shows 25. The cast truncates, so
            // 0.999 shows 99.
            gProgress1.Value = (int)(dVal * 100);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }
	}
}
