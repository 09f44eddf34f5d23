/*
 * Asks whether to install a newly available version, in one of two modes chosen by the constructor
 * flag. In forced mode a timer waits through a quiet delay, then counts down once a second on the
 * red label and closes the dialog when the countdown runs out. In optional mode the timer stays
 * off and the dialog offers Yes and No. The help button opens release notes through the app's
 * command set.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using BriraRex.Core;
using BriraRex;
using Grouper.CustomControls;
using BriraRex.Controls;
using BriraRex.Forms;

namespace BriraRex.Forms
{
	public class UpdaterQueryDialog : Grouper.CustomControls.GButtonDialog
	{
		#region Fields

		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.Timer timer1;
		private Grouper.CustomControls.GrouperBox grouperBox1;
		private Grouper.CustomControls.BitmapButton noButton;
		private Grouper.CustomControls.TextRegion mText;
		private Grouper.CustomControls.BitmapButton helpButton;

		/// <summary>
		/// Quiet period before any countdown appears; the constructor uses it as the timer's first
		/// interval.
		/// </summary>
		private System.TimeSpan _tsDelay = TimeSpan.FromMinutes(10.0f);
		/// <summary>
		/// Length of the visible countdown, measured from _dateCountStarted.
		/// </summary>
		private System.TimeSpan _tsCount = TimeSpan.FromMinutes(5.0f);
		/// <summary>
		/// MinValue means the countdown has not started yet, and the first tick replaces it.
		/// </summary>
		private System.DateTime _dateCountStarted = DateTime.MinValue;

		#endregion
		#region Constructor

		public UpdaterQueryDialog(string versionInfo, bool isForced)
		{
			InitializeComponent();	
			timer1.Interval = (int)_tsDelay.TotalMilliseconds;
			if ( isForced )
			{
				mText.Text = "A new version of Grouper is available." + versionInfo + "\n\nYou must install it to continue using Grouper.\n\nClick 'OK' to update. Click 'Cancel' to exit Grouper now.";			
				// Only the forced path starts the timer, so the optional prompt never closes
				// itself.
				timer1.Enabled = true;
				EnableOK();
			}
			else
			{
				mText.Text = "A new version of Grouper is available." + versionInfo + "\n\nWould you like to download and install the update now?";			
				EnableOK("&Yes");
				EnableButton(Grouper.CustomControls.GButtonDialog.Buttons.Right, "&No");
			}
		}
		#endregion

        #region Windows forms designer code

        private System.ComponentModel.IContainer components;
        #endregion

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.mText = new Grouper.CustomControls.TextRegion();
            this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
            this.noButton = new Grouper.CustomControls.BitmapButton();
            this.helpButton = new Grouper.CustomControls.BitmapButton();
            this.grouperBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTimeout
            // 
            this.lblTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimeout.BackColor = System.Drawing.Color.Transparent;
            this.lblTimeout.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblTimeout.ForeColor = System.Drawing.Color.Red;
            this.lblTimeout.Location = new System.Drawing.Point(24, 140);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Size = new System.Drawing.Size(362, 17);
            this.lblTimeout.TabIndex = 261;
            this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // mText
            // 
            this.mText.BackColor = System.Drawing.Color.Transparent;
            this.mText.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.mText.HAlign = System.Drawing.StringAlignment.Near;
            this.mText.HoverFont = null;
            this.mText.ImageBorder = 2;
            this.mText.ImageSize = new System.Drawing.Size(0, 0);
            this.mText.Location = new System.Drawing.Point(32, 32);
            this.mText.Name = "mText";
            this.mText.RollOver = false;
            this.mText.Size = new System.Drawing.Size(344, 80);
            this.mText.StringTrimming = System.Drawing.StringTrimming.Character;
            this.mText.TabIndex = 262;
            this.mText.Text = "";
            this.mText.TextColorDisabled = System.Drawing.Color.LightGray;
            this.mText.TextColorHover = System.Drawing.Color.White;
            this.mText.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // grouperBox1
            // 
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add(this.mText);
            this.grouperBox1.Controls.Add(this.lblTimeout);
            this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.grouperBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.grouperBox1.Location = new System.Drawing.Point(12, 12);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(418, 180);
            this.grouperBox1.TabIndex = 263;
            this.grouperBox1.Text = "Grouper Updater";
            // 
            // noButton
            // 
            this.noButton.BackColor = System.Drawing.Color.Transparent;
            this.noButton.CapInset = 2;
            this.noButton.ForceDown = false;
            this.noButton.Location = new System.Drawing.Point(0, 0);
            this.noButton.Name = "noButton";
            this.noButton.TabIndex = 0;
            this.noButton.TextColorDisabled = System.Drawing.Color.FromArgb(((byte)(105)), ((byte)(105)), ((byte)(105)));
            // 
            // helpButton
            // 
            this.helpButton.BackColor = System.Drawing.Color.Transparent;
            this.helpButton.CapInset = 2;
            this.helpButton.ForceDown = false;
            this.helpButton.Location = new System.Drawing.Point(424, 5);
            this.helpButton.Name = "helpButton";
            this.helpButton.PictureID = "ButtonsQuestion.png";
            this.helpButton.Size = new System.Drawing.Size(15, 15);
            this.helpButton.TabIndex = 266;
            this.helpButton.TextColorDisabled = System.Drawing.Color.FromArgb(((byte)(105)), ((byte)(105)), ((byte)(105)));
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // UpdaterQueryDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(442, 240);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.grouperBox1);
            this.Name = "UpdaterQueryDialog";
            this.Resizable = false;
            this.Text = "Grouper Updater";
            this.Controls.SetChildIndex(this.grouperBox1, 0);
            this.Controls.SetChildIndex(this.helpButton, 0);
            this.grouperBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region Events

        private void timer1_Tick(object sender, EventArgs e)
		{
			// The first tick arrives after _tsDelay; it switches to one-second ticks and starts
			// the countdown clock.
			if (_dateCountStarted == DateTime.MinValue)
			{
				timer1.Interval = 1000;
				_dateCountStarted = DateTime.Now;
			}
            
			TimeSpan countdown = _tsCount - (DateTime.Now - this._dateCountStarted);
			// The cast truncates, so with 2.5 s elapsed the remaining 297.5 s shows as 297.
			int seconds = (int)countdown.TotalSeconds;
			if (seconds <= 0)
			{
				this.Close();
				return;
			}

			lblTimeout.Text = "Grouper will close in " + seconds.ToString() + " seconds...";

		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			App.AppInstance.Commands.BrowseReleaseNotes();
		}

		#endregion
	}

}
