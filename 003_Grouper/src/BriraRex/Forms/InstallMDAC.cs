/*
 * Modal dialog that explains that extra database components are needed before the application can
 * continue. Its link hands a site-relative page path to the application's browse command, and its
 * middle button closes the dialog with DialogResult.Retry for the caller to act on.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Grouper.CustomControls;
using BriraRex.Core;

namespace BriraRex.Forms {

	/// <summary>Summary description for InstallMDAC.</summary>
	public class InstallMDAC : GButtonDialog	{
		private System.Windows.Forms.Label label1;
		private ValidatorValidationCode validatorValidationCode;
		private System.Windows.Forms.LinkLabel infoLabel;
		private GrouperBox box1;

		/// <summary>Displays an error and reference to installing MDAC</summary>
		public InstallMDAC()	{
			App.FixFPU();
			
			InitializeComponent();

			// Making Retry the AcceptButton lets the Enter key close the dialog with
			// DialogResult.Retry.
			AcceptButton = EnableButton( Buttons.Middle, "&Retry", DialogResult.Retry );
		}	// end constructor

		#region InitializeComponent

		/// <summary>This method is called from the constructor to initialize the components.</summary>
		private void InitializeComponent() {
			this.validatorValidationCode = new Grouper.CustomControls.ValidatorValidationCode();
			this.label1 = new System.Windows.Forms.Label();
			this.infoLabel = new System.Windows.Forms.LinkLabel();
			this.box1 = new Grouper.CustomControls.GrouperBox();
			this.box1.SuspendLayout();
			this.SuspendLayout();
			// 
			// validatorValidationCode
			// 
			this.validatorValidationCode.AcceptBlank = false;
			this.validatorValidationCode.Enabled = true;
			// 
			// label1
			// 
			this.label1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
			this.label1.ForeColor = System.Drawing.Color.FromArgb( 28, 49, 92 );
			this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label1.Location = new System.Drawing.Point( 12, 26 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 408, 151 );
			this.label1.TabIndex = 244;
			this.label1.Text = "This version of Grouper requires some additional database components from Microso" +
				"ft to be installed on your machine.\r\n\r\nPlease click the link below for instructi" +
				"ons on how to download and install these components.\r\n\r\nOnce the components hav" +
				"e been installed, you can click \'Retry\' to continue, or \'Cancel\' to exit Grouper" +
				".";
			// 
			// infoLabel
			// 
			this.infoLabel.ActiveLinkColor = System.Drawing.Color.FromArgb( 233, 170, 97 );
			this.infoLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.infoLabel.AutoSize = true;
			this.infoLabel.BackColor = System.Drawing.Color.Transparent;
			this.infoLabel.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.infoLabel.Font = new System.Drawing.Font( "Arial", 12F, System.Drawing.FontStyle.Bold ,System.Drawing.GraphicsUnit.Pixel ,( ( System.Byte ) ( 0 ) ) );
			this.infoLabel.LinkColor = System.Drawing.Color.FromArgb( 94, 121, 226 );
			this.infoLabel.Location = new System.Drawing.Point( 17, 221 );
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size( 189, 17 );
			this.infoLabel.TabIndex = 286;
			this.infoLabel.TabStop = true;
			this.infoLabel.Text = "Click here for more information";
			this.infoLabel.VisitedLinkColor = System.Drawing.Color.FromArgb( 94, 121, 226 );
			this.infoLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.infoLabel_LinkClicked );
			// 
			// box1
			// 
			this.box1.BackColor = System.Drawing.Color.Transparent;
			this.box1.Controls.Add( this.label1 );
			this.box1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.box1.Font = new System.Drawing.Font( "Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
			this.box1.Location = new System.Drawing.Point( 12, 12 );
			this.box1.Name = "box1";
			this.box1.Size = new System.Drawing.Size( 432, 190 );
			this.box1.TabIndex = 1005;
			this.box1.Text = "";
			// 
			// InstallMDAC
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 456, 250 );
			this.ControlBox = false;
			this.Controls.Add( this.box1 );
			this.Controls.Add( this.infoLabel );
			this.Font = new System.Drawing.Font( "Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ( (System.Byte)( 0 ) ) );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InstallMDAC";
			this.Resizable = false;
			this.ShowInTaskbar = false;
			this.Text = "Invalid MDAC installation";
			this.Controls.SetChildIndex( this.infoLabel, 0 );
			this.Controls.SetChildIndex( this.box1, 0 );
			this.box1.ResumeLayout( false );
			this.ResumeLayout( false );

		}	// end InitializeComponent

		#endregion

		#region Link Label
		private void infoLabel_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )	{
			// The path is relative, so BrowseSiteCommand decides which site it is opened against.
			App.AppInstance.Commands.BrowseSiteCommand( "installer/mdac.aspx" );
		}	// end infoLabel_LinkClicked

		#endregion

	}	// end InstallMDAC
}	// end BriraRex.Forms
