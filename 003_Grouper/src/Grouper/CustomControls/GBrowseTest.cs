/*
 * A debug dialog that repeatedly puts the local browser control through random changes. Select
 * Folder points the browser at a chosen folder, and Run / Stop toggles a timer. On each tick the
 * timer selects a random list item, resizes the dialog on a random screen and centres it there,
 * randomizes the browser's splitter and plays video. The trackbar sets the tick period in seconds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using Client = BriraRex;
namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GBrowseTest.
	/// </summary>
	public class GBrowseTest : Grouper.CustomControls.GDialog
	{
		private Grouper.CustomControls.BitmapButton closeButton;
		private Grouper.CustomControls.GLocalBrowser browser;
		private Grouper.CustomControls.BitmapButton browserButton;
		private Grouper.CustomControls.BitmapButton runStop;
		private System.Windows.Forms.Timer testTimer;
		private System.Windows.Forms.TrackBar intervalTrack;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The seed is the current millisecond, so it always falls between 0 and 999.
		/// </summary>
		protected System.Random random = new System.Random( DateTime.Now.Millisecond );
		public GBrowseTest()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.closeButton = new Grouper.CustomControls.BitmapButton();
			this.browser = new Grouper.CustomControls.GLocalBrowser();
			this.browserButton = new Grouper.CustomControls.BitmapButton();
			this.runStop = new Grouper.CustomControls.BitmapButton();
			this.testTimer = new System.Windows.Forms.Timer(this.components);
			this.intervalTrack = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.intervalTrack)).BeginInit();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.closeButton.BackColor = System.Drawing.Color.Transparent;
			this.closeButton.CapInset = 2;
			this.closeButton.ForceDown = false;
			this.closeButton.Location = new System.Drawing.Point(392, 8);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(80, 32);
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "&Close";
			this.closeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// browser
			// 
			this.browser.AllowActivation = true;
			this.browser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.browser.AutoSelect = false;
			this.browser.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.browser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.browser.EnableShareCommands = false;
			this.browser.FlexibleSmartTips = true;
			this.browser.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.browser.IgnoreNetwork = true;
			this.browser.IgnoreRemovable = true;
			this.browser.Location = new System.Drawing.Point(16, 48);
			this.browser.Name = "browser";
			this.browser.ShowCheckBoxes = false;
			this.browser.ShowPreview = false;
			this.browser.Size = new System.Drawing.Size(454, 402);
			this.browser.TabIndex = 1;
			this.browser.Text = "";
			this.browser.UseTypeIcons = false;
			// 
			// browserButton
			// 
			this.browserButton.BackColor = System.Drawing.Color.Transparent;
			this.browserButton.CapInset = 2;
			this.browserButton.ForceDown = false;
			this.browserButton.Location = new System.Drawing.Point(14, 8);
			this.browserButton.Name = "browserButton";
			this.browserButton.Size = new System.Drawing.Size(101, 32);
			this.browserButton.TabIndex = 2;
			this.browserButton.Text = "&Select Folder";
			this.browserButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.browserButton.Click += new System.EventHandler(this.browserButton_Click);
			// 
			// runStop
			// 
			this.runStop.BackColor = System.Drawing.Color.Transparent;
			this.runStop.CapInset = 2;
			this.runStop.ForceDown = false;
			this.runStop.Location = new System.Drawing.Point(122, 8);
			this.runStop.Name = "runStop";
			this.runStop.Size = new System.Drawing.Size(101, 32);
			this.runStop.TabIndex = 3;
			this.runStop.Text = "&Run / Stop";
			this.runStop.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.runStop.Click += new System.EventHandler(this.runStop_Click);
			// 
			// testTimer
			// 
			this.testTimer.Interval = 1000;
			this.testTimer.Tick += new System.EventHandler(this.OnTestTimer);
			// 
			// intervalTrack
			// 
			this.intervalTrack.AutoSize = false;
			this.intervalTrack.Location = new System.Drawing.Point(230, 8);
			this.intervalTrack.Minimum = 1;
			this.intervalTrack.Name = "intervalTrack";
			this.intervalTrack.Size = new System.Drawing.Size(146, 36);
			this.intervalTrack.TabIndex = 4;
			this.intervalTrack.Value = 5;
			// 
			// GBrowseTest
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(247)), ((System.Byte)(247)));
			this.ClientSize = new System.Drawing.Size(488, 468);
			this.Controls.Add(this.intervalTrack);
			this.Controls.Add(this.browser);
			this.Controls.Add(this.runStop);
			this.Controls.Add(this.browserButton);
			this.Controls.Add(this.closeButton);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Location = new System.Drawing.Point(0, 0);
			this.MaximumSize = new System.Drawing.Size(2048, 2048);
			this.MinimumSize = new System.Drawing.Size(500, 500);
			this.Name = "GBrowseTest";
			this.Text = "Debug Test Dialog";
			((System.ComponentModel.ISupportInitialize)(this.intervalTrack)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void browserButton_Click(object sender, System.EventArgs e)
		{
			using( Client.Forms.GFolderBrowser folders = new BriraRex.Forms.GFolderBrowser() )
			{
				if( folders.ShowDialog( this ) == DialogResult.OK ) 
				{
					browser.BrowseTo( folders.SelectedPath );
				}
			}
		}

		private void runStop_Click(object sender, System.EventArgs e)
		{
			if( testTimer.Enabled ) 
			{
				testTimer.Enabled = false;
			}
			else 
			{
				// The trackbar has a minimum of 1 and starts at 5, so the default period is 5 ×
				// 1000 = 5000 ms. The value is read only when the timer starts, so moving the
				// trackbar while it runs has no effect until it is stopped and restarted.
				testTimer.Interval = intervalTrack.Value * 1000;
				testTimer.Enabled = true;
			}
		}

		private void OnTestTimer(object sender, System.EventArgs e)
		{
			// Pick a random screen here FORCE IT to go there
			if( browser.List.Items.Count > 0 ) 
			{
				browser.List.ClearSelections();
				// Next(count) returns a value from 0 to count − 1, which is always a valid index
				// because count is greater than zero here.
				int choice = random.Next( browser.List.Items.Count );
				browser.List.Items[ choice ].Selected = true;
				browser.List.MakeVisible( choice );
			}
			// Next() never returns a negative number, so the modulo always gives an index inside
			// AllScreens.
			Screen screen = Screen.AllScreens[ random.Next() % Screen.AllScreens.Length ];

			int width = random.Next( Math.Min( this.MaximumSize.Width,screen.WorkingArea.Width ));
			// The random width is below the smaller of the maximum and the working-area width, and
			// is then raised to at least the minimum. For example, a random 300 becomes 500.
			width = Math.Max( this.MinimumSize.Width, width );
			int height = random.Next( Math.Min( this.MaximumSize.Height,screen.WorkingArea.Height));
			height = Math.Max( this.MinimumSize.Height, height );

			// This centres the window on the chosen working area. For example, with Left 0, Width
			// 1280 and width 600, x = 0 + 640 − 300 = 340.
			int x = screen.WorkingArea.Left +  screen.WorkingArea.Width / 2 - width / 2;
			int y = screen.WorkingArea.Top + screen.WorkingArea.Height / 2 - height / 2;

			this.SetBounds(x,y,width,height);

			browser.RandomizeSplitter(  ); 

			browser.DebugPlayVideo();
		}

	}
}
