/*
 * Shows the application's about box. The constructor fills labels with the app version and credits
 * text. It then reads the .NET Framework service pack and the Windows product name from the local
 * machine registry, quietly falling back when a read fails. Clicking the dialog background with
 * Ctrl or Ctrl+Alt held opens one of two test dialogs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using Microsoft.Win32;
using BriraRex.Core;
using BriraRex.Forms;

namespace BriraRex.Forms
{
	/// <summary>
	/// Summary description for GAboutDialog.
	/// </summary>
	public class GAboutDialog : Grouper.CustomControls.GButtonDialog
	{
		private Grouper.CustomControls.TextRegion tr2;
		private Grouper.CustomControls.TextRegion tr1;
		private Grouper.CustomControls.BitmapPanel bitmapPanel1;
		private Grouper.CustomControls.GrouperBox priterenBox1;
		private Grouper.CustomControls.TextRegion tr4;
		private Grouper.CustomControls.TextRegion netVersion;
		private Grouper.CustomControls.TextRegion osVersion;
		private System.ComponentModel.Container components = null;

		public GAboutDialog()
		{
			App.FixFPU();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The right button is labelled OK and also becomes the AcceptButton, so pressing Enter
			// presses it.
			EnableButton(Grouper.CustomControls.GButtonDialog.Buttons.Right, "&OK");
			this.AcceptButton = GetButton(Grouper.CustomControls.GButtonDialog.Buttons.Right);

			if(!DesignMode)
			{
				tr1.Text = BriraRex.Core.App.AppInstance.ShortVersion;
				tr4.Text = BriraRex.Core.App.AppInstance.GlobalSettings.CastOfThousands;
			}

			// Any other failure while building these strings is ignored, and the labels keep the
			// designer's empty text.
			try
			{
				// Stays 0 if the key or the SP value is missing or is not an int, because the null
				// key or the bad cast throws into the empty catch.
				int sp = 0;
				try
				{
					using(RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v1.1.4322"))
					{
						sp = (int)key.GetValue("SP");
					}
				}
				catch{}
				netVersion.Text = String.Format("Microsoft .NET Framework 1.1 v1.1.4322, Service Pack {0}", sp);

				string osName = string.Empty;
				string osSP = string.Empty;
				try
				{
					using(RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
					{
						osName = key.GetValue("ProductName") as string;
						osSP = key.GetValue("CSDVersion") as string;
					}
				}
				catch{}
				// An empty CSDVersion drops the ", " suffix. A null ProductName still leaves a
				// leading space before the version number.
				osVersion.Text = osName + " " + System.Environment.OSVersion.Version.ToString() + (string.IsNullOrEmpty(osSP) ? string.Empty : ", " + osSP);
			}
			catch{}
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
			this.tr2 = new Grouper.CustomControls.TextRegion();
			this.tr1 = new Grouper.CustomControls.TextRegion();
			this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
			this.priterenBox1 = new Grouper.CustomControls.GrouperBox();
			this.tr4 = new Grouper.CustomControls.TextRegion();
			this.netVersion = new Grouper.CustomControls.TextRegion();
			this.osVersion = new Grouper.CustomControls.TextRegion();
			this.priterenBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tr2
			// 
			this.tr2.BackColor = System.Drawing.Color.Transparent;
			this.tr2.Enabled = false;
			this.tr2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.tr2.HAlign = System.Drawing.StringAlignment.Near;
			this.tr2.HoverFont = null;
			this.tr2.ImageBorder = 2;
			this.tr2.ImageSize = new System.Drawing.Size(0, 0);
			this.tr2.Location = new System.Drawing.Point(123, 45);
			this.tr2.Name = "tr2";
			this.tr2.Size = new System.Drawing.Size(274, 16);
			this.tr2.StringTrimming = System.Drawing.StringTrimming.None;
			this.tr2.TabIndex = 7;
			this.tr2.Text = "Copyright 2006, Priteren Networks, Inc";
			this.tr2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.tr2.TextColorHover = System.Drawing.Color.White;
			this.tr2.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// tr1
			// 
			this.tr1.BackColor = System.Drawing.Color.Transparent;
			this.tr1.Enabled = false;
			this.tr1.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
			this.tr1.HAlign = System.Drawing.StringAlignment.Near;
			this.tr1.HoverFont = null;
			this.tr1.ImageBorder = 2;
			this.tr1.ImageSize = new System.Drawing.Size(0, 0);
			this.tr1.Location = new System.Drawing.Point(123, 20);
			this.tr1.Name = "tr1";
			this.tr1.Size = new System.Drawing.Size(323, 17);
			this.tr1.StringTrimming = System.Drawing.StringTrimming.None;
			this.tr1.TabIndex = 6;
			this.tr1.Text = "Alex Sample";
			this.tr1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.tr1.TextColorHover = System.Drawing.Color.White;
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.DisposeImage = true;
			this.bitmapPanel1.Enabled = false;
			this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Stretched;
			this.bitmapPanel1.Location = new System.Drawing.Point(19, 12);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "Splash.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(82, 109);
			this.bitmapPanel1.TabIndex = 4;
			this.bitmapPanel1.Text = "bitmapPanel1";
			// 
			// priterenBox1
			// 
			this.priterenBox1.BackColor = System.Drawing.Color.Transparent;
			this.priterenBox1.Controls.Add(this.tr4);
			this.priterenBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.priterenBox1.Enabled = false;
			this.priterenBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.priterenBox1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.priterenBox1.Location = new System.Drawing.Point(12, 119);
			this.priterenBox1.Name = "priterenBox1";
			this.priterenBox1.Size = new System.Drawing.Size(440, 125);
			this.priterenBox1.TabIndex = 1;
			this.priterenBox1.Text = "We Made This!";
			// 
			// tr4
			// 
			this.tr4.BackColor = System.Drawing.Color.Transparent;
			this.tr4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tr4.Enabled = false;
			this.tr4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.tr4.HAlign = System.Drawing.StringAlignment.Near;
			this.tr4.HoverFont = null;
			this.tr4.ImageBorder = 2;
			this.tr4.ImageSize = new System.Drawing.Size(0, 0);
			this.tr4.Location = new System.Drawing.Point(12, 22);
			this.tr4.Name = "tr4";
			this.tr4.Size = new System.Drawing.Size(416, 91);
			this.tr4.StringTrimming = System.Drawing.StringTrimming.None;
			this.tr4.TabIndex = 4;
			this.tr4.Text = "";
			this.tr4.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.tr4.TextColorHover = System.Drawing.Color.White;
			this.tr4.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// netVersion
			// 
			this.netVersion.BackColor = System.Drawing.Color.Transparent;
			this.netVersion.Enabled = false;
			this.netVersion.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.netVersion.HAlign = System.Drawing.StringAlignment.Near;
			this.netVersion.HoverFont = null;
			this.netVersion.ImageBorder = 2;
			this.netVersion.ImageSize = new System.Drawing.Size(0, 0);
			this.netVersion.Location = new System.Drawing.Point(123, 93);
			this.netVersion.Name = "netVersion";
			this.netVersion.Size = new System.Drawing.Size(323, 17);
			this.netVersion.StringTrimming = System.Drawing.StringTrimming.None;
			this.netVersion.TabIndex = 1005;
			this.netVersion.Text = "";
			this.netVersion.TextColor = System.Drawing.Color.Gray;
			this.netVersion.TextColorDisabled = System.Drawing.Color.Gray;
			this.netVersion.TextColorHover = System.Drawing.Color.White;
			// 
			// osVersion
			// 
			this.osVersion.BackColor = System.Drawing.Color.Transparent;
			this.osVersion.Enabled = false;
			this.osVersion.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.osVersion.HAlign = System.Drawing.StringAlignment.Near;
			this.osVersion.HoverFont = null;
			this.osVersion.ImageBorder = 2;
			this.osVersion.ImageSize = new System.Drawing.Size(0, 0);
			this.osVersion.Location = new System.Drawing.Point(123, 69);
			this.osVersion.Name = "osVersion";
			this.osVersion.Size = new System.Drawing.Size(323, 17);
			this.osVersion.StringTrimming = System.Drawing.StringTrimming.None;
			this.osVersion.TabIndex = 1006;
			this.osVersion.Text = "";
			this.osVersion.TextColor = System.Drawing.Color.Gray;
			this.osVersion.TextColorDisabled = System.Drawing.Color.Gray;
			this.osVersion.TextColorHover = System.Drawing.Color.White;
			// 
			// GAboutDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = null;
			this.ClientSize = new System.Drawing.Size(464, 292);
			this.Controls.Add(this.netVersion);
			this.Controls.Add(this.priterenBox1);
			this.Controls.Add(this.tr2);
			this.Controls.Add(this.tr1);
			this.Controls.Add(this.bitmapPanel1);
			this.Controls.Add(this.osVersion);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "GAboutDialog";
			this.Resizable = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "";
			this.Click += new System.EventHandler(this.OnClickAbout);
			this.Controls.SetChildIndex(this.osVersion, 0);
			this.Controls.SetChildIndex(this.bitmapPanel1, 0);
			this.Controls.SetChildIndex(this.tr1, 0);
			this.Controls.SetChildIndex(this.tr2, 0);
			this.Controls.SetChildIndex(this.priterenBox1, 0);
			this.Controls.SetChildIndex(this.netVersion, 0);
			this.priterenBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Hidden test dialogs for the browse and thumbnail windows
		/// </summary>
		private void OnClickAbout(object sender, System.EventArgs e)
		{
			// The modifiers must match exactly: Ctrl alone opens the browse test and Ctrl+Alt the
			// thumbnail test, while any other combination, such as Ctrl+Shift, does nothing.
			if(Control.ModifierKeys == Keys.Control)
			{
				using(Grouper.CustomControls.GBrowseTest dlg = new Grouper.CustomControls.GBrowseTest())
				{
					Grouper.CustomControls.UIUtility.Singleton.ShowDialogSmart(dlg);
				}
			}
			else if(Control.ModifierKeys == (Keys.Alt | Keys.Control))
			{
				using(Grouper.CustomControls.GThumbnailTest dlg = new Grouper.CustomControls.GThumbnailTest())
				{
					Grouper.CustomControls.UIUtility.Singleton.ShowDialogSmart(dlg);
				}
			}
		}
	}
}
