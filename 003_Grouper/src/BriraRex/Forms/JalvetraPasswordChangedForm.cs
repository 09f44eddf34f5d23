/*
 * Prompts for the password the user last logged in with and checks it when the dialog is closed
 * with anything but Cancel. The email given to the constructor is used both for that login and for
 * the forgotten-password link. OnClosing hashes the typed text, calls the connection manager's
 * login, and exposes the outcome through Result, User and Settings. A wrong password keeps the
 * dialog open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.CustomControls;
using Grouper.Sharing;
using Grouper.WebServiceClientUtils;
using BriraRex.Core;

namespace BriraRex.Forms
{
	public class JalvetraPasswordChangedForm : Grouper.CustomControls.GButtonDialog
	{
		private System.Windows.Forms.LinkLabel readviseLink;
		private Grouper.CustomControls.TextRegion textRegion1;
		private System.Windows.Forms.TextBox oldPassword;
		private System.Windows.Forms.Label label3;

		public User User
		{
			get
			{
				return _user;
			}
		}

		public UserSettings Settings
		{
			get
			{
				return _settings;
			}
		}
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string _email = null;
		private User _user;
		private UserSettings _settings;

		public JalvetraPasswordChangedForm()
		{
			App.FixFPU();
			InitializeComponent();
		}

		public JalvetraPasswordChangedForm(string email)
			: this()
		{
			_email = email;
			EnableOK();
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
			this.oldPassword = new System.Windows.Forms.TextBox();
			this.readviseLink = new System.Windows.Forms.LinkLabel();
			this.textRegion1 = new Grouper.CustomControls.TextRegion();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// oldPassword
			// 
			this.oldPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.oldPassword.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.oldPassword.ForeColor = System.Drawing.Color.Black;
			this.oldPassword.Location = new System.Drawing.Point(131, 87);
			this.oldPassword.MaxLength = 100;
			this.oldPassword.Name = "oldPassword";
			this.oldPassword.PasswordChar = '*';
			this.oldPassword.Size = new System.Drawing.Size(288, 21);
			this.oldPassword.TabIndex = 259;
			this.oldPassword.Text = "";
			// 
			// readviseLink
			// 
			this.readviseLink.BackColor = System.Drawing.Color.Transparent;
			this.readviseLink.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.readviseLink.Location = new System.Drawing.Point(24, 135);
			this.readviseLink.Name = "readviseLink";
			this.readviseLink.Size = new System.Drawing.Size(144, 16);
			this.readviseLink.TabIndex = 5;
			this.readviseLink.TabStop = true;
			this.readviseLink.Text = "I forgot my old password";
			this.readviseLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.readviseLink_LinkClicked);
			// 
			// textRegion1
			// 
			this.textRegion1.BackColor = System.Drawing.Color.Transparent;
			this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
			this.textRegion1.HoverFont = null;
			this.textRegion1.ImageBorder = 2;
			this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
			this.textRegion1.Location = new System.Drawing.Point(26, 14);
			this.textRegion1.Name = "textRegion1";
			this.textRegion1.RollOver = false;
			this.textRegion1.Size = new System.Drawing.Size(421, 68);
			this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
			this.textRegion1.TabIndex = 258;
			this.textRegion1.Text = "It looks like you changed your Jalvetra password since you last logged into Gr" +
				"ouper. Before we can make this change we need you to type the password you last" +
				" used to log in to Grouper with.\r\nThank you!";
			this.textRegion1.TextColor = System.Drawing.Color.Black;
			this.textRegion1.TextColorDisabled = System.Drawing.Color.LightGray;
			this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(11, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(113, 19);
			this.label3.TabIndex = 260;
			this.label3.Text = "&Old Password";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// JalvetraPasswordChangedForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(473, 174);
			this.Controls.Add(this.oldPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textRegion1);
			this.Controls.Add(this.readviseLink);
			this.MaximumSize = new System.Drawing.Size(485, 206);
			this.MinimumSize = new System.Drawing.Size(485, 206);
			this.Name = "JalvetraPasswordChangedForm";
			this.Resizable = false;
			this.Text = "Change Your Password";
			this.Controls.SetChildIndex(this.readviseLink, 0);
			this.Controls.SetChildIndex(this.textRegion1, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.oldPassword, 0);
			this.ResumeLayout(false);

		}
		#endregion

		public LoginValidAccountResCode Result
		{
			get
			{
				return _res;
			}
		}

		public string OldPassword
		{
			get
			{
				return oldPassword.Text;
			}
		}

		private LoginValidAccountResCode _res;

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);

			// The login runs only if no base handler has already cancelled the close and the user
			// did not choose Cancel.
			if( e.Cancel ) return;
			if( DialogResult == DialogResult.Cancel ) return;

			// We failed at Jalvetra, check against the old password
			UserEmailsInfo emails;
			short max_groups=Int16.MaxValue;
			short max_members=1;
			
			// Only the hash of the typed password is sent. The result code is stored for the
			// caller to read through Result.
			_res= App.AppInstance.ConnManager.LoginAccount( _email, HashUtils.GetPasswordHash(OldPassword), out _user, out emails, out max_groups, out max_members);
			
			// On an internal error the dialog still closes, but Settings is not filled, so callers
			// must check Result first.
			if( _res==LoginValidAccountResCode.loginvalidaccount_InternalError )
			{
				return;
			}

			// Wrong password
			if( _user==null )
			{
				EWM.MessageBox("The old password you have entered is not your old password. Please re-enter your old password.\r\n\r\nIf you forgot it, please click the 'I forgot my Password' link and Grouper will email it to you.", "Wrong Old Password", MessageBoxButtons.OK, MessageBoxIcon.Error);
				oldPassword.SelectAll();
				oldPassword.Focus();
				e.Cancel=true;
				return;
			}

			// Copies the email list and the group and member limits returned by the login into
			// this user's settings.
			_settings = App.AppInstance.SharingManager.GetUserSettings(_user);
			_settings.SetEmailAddresses(emails);
			_settings.FirstRun = false;
			_settings.MaxGroups=max_groups;
			_settings.MaxMembers=max_members;

		}

		private void readviseLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Uses the address passed to the constructor, which is null if the parameterless
			// constructor was used.
			App.AppInstance.Commands.EmailPassword(_email, true);
		}
	}
}
