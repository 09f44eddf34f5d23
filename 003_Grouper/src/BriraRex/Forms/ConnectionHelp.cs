/*
 * Shows a help dialog explaining why the program may fail to reach the network, with fixed
 * rich-text advice and a link to a firewall support page. The constructor calls App.FixFPU, builds
 * the controls, loads the advice as RTF into a read-only box and then enables the base dialog's OK
 * button. The box sits in a bordered panel inside a group box that fills the form. The link below
 * the box hands a relative path to the app's browse command.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Grouper.CustomControls;
using Grouper.Network;
using BriraRex.Core;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;

namespace BriraRex.Forms
{
	public class ConnectionHelp : GButtonDialog
	{
		private Grouper.CustomControls.GrouperBox gBoxListing;
		private System.Windows.Forms.LinkLabel advancedLabel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label1;
		private RichTextBox richTextBox1;
		private Panel panel1;
		private LinkLabel linkLabel1;
		private Label label7;



		public ConnectionHelp()
		{
			// FixFPU runs before InitializeComponent, so it takes effect before any control here
			// is created.
			Core.App.FixFPU();
			InitializeComponent();
			
			// This is assigned after InitializeComponent because richTextBox1 exists only once
			// that method has run. Setting Rtf rather than Text makes the control read the control
			// words instead of showing them as text.
			richTextBox1.Rtf = @"{\rtf1\fbidis\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}{\f1\fnil\fcharset0 Microsoft Sans Serif;}}{\colortbl ;\red0\green0\blue255;}\viewkind4\uc1\pard\ltrpar\sb100\sa100\b\f0\fs18 Why Does Grouper Fail to Connect to the Internet?\b0\par\fs16 Grouper is an Internet enabled software application that, in order to function properly, needs to be able to connect to the Internet.\par\fs16 Here are a few of the common problems that might stop Grouper from connecting: \par\b\fs16 Personal Firewall Silent Blocking\line\b0 Problem: You may be running a firewall that blocks Grouper from connecting to the Internet without letting you know about it.\par Solution: Configure your firewall to allow Grouper to connect to the Internet. If using Grouper in an office environment please contact your system administrator regarding firewall configuration\par \b Grouper Starts Before Your Internet Connection is Ready\line\b0 Problem: When starting Windows, Grouper may attempt to connect to the Internet before your Internet connection is ready. \line\line Solution: Try waiting a minute or two for your Internet connection to initialize and click on 'Retry' in the error dialog box.\par\b Using an HTTP Proxy\line\b0 Problem: Your computer is connected to the Internet using an HTTP proxy server. (This is most common in an office environment and much less common at home.)\par Solution: Grouper requires a direct connection to the Internet and can not work when using an HTTP proxy server. If Grouper will not connect from your work computer, try running it from home.\par\b Advanced Technical Information\line\b0 Grouper needs to be able to establish a TCP/IP connection with a remote network server that is listening on an arbitrary TCP/IP port (Typically 8038).\par\pard\ltrpar\f1\fs16\par";

			EnableOK();

		}


		private void InitializeComponent()
		{
			this.label7 = new System.Windows.Forms.Label();
			this.gBoxListing = new Grouper.CustomControls.GrouperBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.advancedLabel = new System.Windows.Forms.LinkLabel();
			this.label8 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.gBoxListing.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(0, 0);
			this.label7.Name = "label7";
			this.label7.TabIndex = 0;
			// 
			// gBoxListing
			// 
			this.gBoxListing.BackColor = System.Drawing.Color.Transparent;
			this.gBoxListing.Controls.Add(this.panel1);
			this.gBoxListing.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gBoxListing.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.gBoxListing.ForeColor = System.Drawing.Color.Black;
			this.gBoxListing.Location = new System.Drawing.Point(12, 12);
			this.gBoxListing.Name = "gBoxListing";
			this.gBoxListing.Size = new System.Drawing.Size(604, 448);
			this.gBoxListing.TabIndex = 261;
			this.gBoxListing.Text = "Fixing Connectivity Problems";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.richTextBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(12, 22);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(580, 414);
			this.panel1.TabIndex = 1;
			// 
			// richTextBox1
			// 
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.richTextBox1.Location = new System.Drawing.Point(0, 0);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.richTextBox1.Size = new System.Drawing.Size(578, 412);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";
			// 
			// advancedLabel
			// 
			this.advancedLabel.Location = new System.Drawing.Point(0, 0);
			this.advancedLabel.Name = "advancedLabel";
			this.advancedLabel.TabIndex = 0;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(0, 0);
			this.label8.Name = "label8";
			this.label8.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 0);
			this.label3.Name = "label3";
			this.label3.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			// 
			// linkLabel1
			// 
			this.linkLabel1.ActiveLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel1.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.linkLabel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.linkLabel1.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.linkLabel1.Location = new System.Drawing.Point(16, 476);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(184, 17);
			this.linkLabel1.TabIndex = 287;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Help Me Configure My Firewall";
			this.linkLabel1.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// ConnectionHelp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(628, 508);
			this.Controls.Add(this.gBoxListing);
			this.Controls.Add(this.linkLabel1);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "ConnectionHelp";
			this.gBoxListing.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Passes only a site-relative path; turning it into a full address is left to
		/// BrowseSiteCommand.
		/// </summary>
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Core.App.AppInstance.Commands.BrowseSiteCommand("support/firewalls.aspx");
		}

	}
}
