/*
 * Modal prompt that turns the user's sharing choice into a DialogResult. The public option yields
 * Yes, the private-group option yields No, and the Close button yields OK. Close is also the
 * CancelButton, so Escape also gives OK. Each option can be picked by clicking either its image
 * button or its text, because both controls are wired to the same handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grouper.GroovieLib;
using Grouper.CustomControls;
using BriraRex.Controls;
using BriraRex.Controls.UI2;

using BriraRex.Utils;



namespace BriraRex.Forms
{
	/// <summary>
	/// Asks the user whether a newly created Groovie should be shared publicly or in a private group.
	/// </summary>
	public class GAskShareGroovieDialog : GDialog
	{
		private GrouperBox grouperBox1;
		private BitmapButton bitmapButton3;
		private TextRegion textRegion1;
		private BitmapButton bitmapButton1;
		private BitmapButton bitmapButton2;
		private TextRegion textRegion2;
		private TextRegion textRegion3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public GAskShareGroovieDialog()
		{
			InitializeComponent();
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
			this.grouperBox1 = new Grouper.CustomControls.GrouperBox();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.bitmapButton3 = new Grouper.CustomControls.BitmapButton();
			this.bitmapButton1 = new Grouper.CustomControls.BitmapButton();
			this.bitmapButton2 = new Grouper.CustomControls.BitmapButton();
			this.textRegion2 = new Grouper.CustomControls.TextRegion();
			this.textRegion3 = new Grouper.CustomControls.TextRegion();
			this.grouperBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// grouperBox1
			// 
			this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
			this.grouperBox1.Controls.Add(this.textRegion2);
			this.grouperBox1.Controls.Add(this.bitmapButton2);
			this.grouperBox1.Controls.Add(this.bitmapButton1);
			this.grouperBox1.Controls.Add(this.textRegion1);
			this.grouperBox1.Controls.Add(this.textRegion3);
			this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.grouperBox1.Location = new System.Drawing.Point(13, 8);
			this.grouperBox1.Name = "grouperBox1";
			this.grouperBox1.Size = new System.Drawing.Size(409, 152);
			this.grouperBox1.TabIndex = 3;
			this.grouperBox1.Text = "Share Your Groovie?";
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(15, 26);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(380, 24);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 0;
			this.textRegion1.Text = "Now that you have created a Groovie would you like to share it?";
			this.textRegion1.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// bitmapButton3
			// 
			this.bitmapButton3.BackColor = System.Drawing.Color.Transparent;
			this.bitmapButton3.CapInset = 2;
			this.bitmapButton3.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bitmapButton3.ForceDown = false;
			this.bitmapButton3.Location = new System.Drawing.Point(319, 165);
			this.bitmapButton3.Name = "bitmapButton3";
			this.bitmapButton3.Size = new System.Drawing.Size(103, 32);
			this.bitmapButton3.TabIndex = 2;
			this.bitmapButton3.Text = "Close";
			this.bitmapButton3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			// 
			// bitmapButton1
			// 
			this.bitmapButton1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.bitmapButton1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapButton1.CapInset = 2;
			this.bitmapButton1.ForceDown = false;
			this.bitmapButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bitmapButton1.Location = new System.Drawing.Point(24, 49);
			this.bitmapButton1.Name = "bitmapButton1";
			this.bitmapButton1.PictureID = "MainWindowNavButton02.png";
			this.bitmapButton1.Size = new System.Drawing.Size(50, 42);
			this.bitmapButton1.TabIndex = 7;
			this.bitmapButton1.Text = "Share these files publicly";
			this.bitmapButton1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.bitmapButton1.Click += new System.EventHandler(this.PublicClick);
			// 
			// bitmapButton2
			// 
			this.bitmapButton2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.bitmapButton2.BackColor = System.Drawing.Color.Transparent;
			this.bitmapButton2.CapInset = 2;
			this.bitmapButton2.ForceDown = false;
			this.bitmapButton2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bitmapButton2.Location = new System.Drawing.Point(24, 97);
			this.bitmapButton2.Name = "bitmapButton2";
			this.bitmapButton2.PictureID = "MainWindowNavButton03.png";
			this.bitmapButton2.Size = new System.Drawing.Size(50, 42);
			this.bitmapButton2.TabIndex = 8;
			this.bitmapButton2.Text = "Share these files publicly";
			this.bitmapButton2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.bitmapButton2.Click += new System.EventHandler(this.PrivateClick);
			// 
			// textRegion2
			// 
			this.textRegion2.BackColor = System.Drawing.Color.Transparent;
			this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion2.HoverFont = null;
			this.textRegion2.ImageBorder = 2;
			this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion2.Location = new System.Drawing.Point(77, 55);
			this.textRegion2.Name = "textRegion2";
			this.textRegion2.Size = new System.Drawing.Size(201, 31);
			this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion2.TabIndex = 9;
			this.textRegion2.Text = "Share this groovie publicly.";
			this.textRegion2.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion2.Click += new System.EventHandler(this.PublicClick);
			// 
			// textRegion3
			// 
			this.textRegion3.BackColor = System.Drawing.Color.Transparent;
			this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion3.HoverFont = null;
			this.textRegion3.ImageBorder = 2;
			this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion3.Location = new System.Drawing.Point(77, 103);
			this.textRegion3.Name = "textRegion3";
			this.textRegion3.Size = new System.Drawing.Size(230, 31);
			this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion3.TabIndex = 10;
			this.textRegion3.Text = "Share this groovie in a private group.";
			this.textRegion3.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion3.Click += new System.EventHandler(this.PrivateClick);
			// 
			// GAskShareGroovieDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.bitmapButton3;
			this.ClientSize = new System.Drawing.Size(436, 207);
			this.Controls.Add(this.bitmapButton3);
			this.Controls.Add(this.grouperBox1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "GAskShareGroovieDialog";
			this.Resizable = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Groovie Creator";
			this.grouperBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void PublicClick(object sender, EventArgs e)
		{
			// On a form shown with ShowDialog, setting DialogResult closes it, so the caller reads
			// Yes as the public choice.
			DialogResult=DialogResult.Yes;
		}

		private void PrivateClick(object sender, EventArgs e)
		{
			// No marks the private-group choice, which is distinct from the OK that Close returns.
			DialogResult=DialogResult.No;
		}
		#endregion
	}
}
