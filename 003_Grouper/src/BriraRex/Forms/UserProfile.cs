/*
 * Shows the current user's profile for viewing and editing. The constructor hosts a
 * FullProfileControl in the scrollable area and fills the membership labels from the current user,
 * and OnLoad configures the image selector for that user. Picking an image saves it at once with
 * the user's password hash. When the dialog closes with OK, the profile control gets the closing
 * event and the feature checkbox state, and it may cancel the close.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using BriraRex.Core;
using BriraRex.Controls;
using Grouper.CustomControls;

namespace BriraRex.Forms
{
	public class UserProfile : Grouper.CustomControls.GButtonDialog
	{
		#region Fields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.LinkLabel advancedLabel;
		private Grouper.CustomControls.GRichText gRichText4;
		private System.Windows.Forms.CheckBox featureCheck;
		private System.Windows.Forms.Label memberSince;
		private System.Windows.Forms.Label memberOf;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label13;
		private Grouper.CustomControls.BitmapPanel profilePanel;
		private Grouper.CustomControls.UserImageSelector userImageSelector;
		private Grouper.CustomControls.GScrollable gScrollable1;
		private Grouper.CustomControls.GrouperBox gBox1;

		#endregion
		#region Constructors
		public UserProfile()
		{
			App.FixFPU();
			this.InitializeComponent();

			// The designer leaves ManagedControl null; OnClosing casts it back to
			// FullProfileControl, so it must stay that type.
			gScrollable1.ManagedControl = new FullProfileControl();

			memberOf.Text = App.AppInstance.CurrentUser.MembershipDisp;
			memberSince.Text = App.AppInstance.CurrentUser.MemberSince;
			EnableOK();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is never assigned in InitializeComponent, so this null check is what
				// keeps dispose from throwing.
				if ( components != null )
					components.Dispose();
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
			this.label7 = new System.Windows.Forms.Label();
			this.advancedLabel = new System.Windows.Forms.LinkLabel();
			this.gBox1 = new Grouper.CustomControls.GrouperBox();
			this.profilePanel = new Grouper.CustomControls.BitmapPanel();
			this.userImageSelector = new Grouper.CustomControls.UserImageSelector();
			this.featureCheck = new System.Windows.Forms.CheckBox();
			this.memberOf = new System.Windows.Forms.Label();
			this.memberSince = new System.Windows.Forms.Label();
			this.gScrollable1 = new Grouper.CustomControls.GScrollable();
			this.label13 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.gRichText4 = new Grouper.CustomControls.GRichText();
			this.gBox1.SuspendLayout();
			this.profilePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(0, 0);
			this.label7.Name = "label7";
			this.label7.TabIndex = 0;
			// 
			// advancedLabel
			// 
			this.advancedLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.advancedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.advancedLabel.AutoSize = true;
			this.advancedLabel.BackColor = System.Drawing.Color.Transparent;
			this.advancedLabel.DisabledLinkColor = System.Drawing.Color.DimGray;
			this.advancedLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.advancedLabel.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.advancedLabel.Location = new System.Drawing.Point(24, 569);
			this.advancedLabel.Name = "advancedLabel";
			this.advancedLabel.Size = new System.Drawing.Size(121, 18);
			this.advancedLabel.TabIndex = 2;
			this.advancedLabel.TabStop = true;
			this.advancedLabel.Text = "More Information ...";
			this.advancedLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
			this.advancedLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.advancedLabel_LinkClicked);
			// 
			// gBox1
			// 
			this.gBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gBox1.BackColor = System.Drawing.Color.Transparent;
			this.gBox1.Controls.Add(this.profilePanel);
			this.gBox1.Controls.Add(this.featureCheck);
			this.gBox1.Controls.Add(this.memberOf);
			this.gBox1.Controls.Add(this.memberSince);
			this.gBox1.Controls.Add(this.gScrollable1);
			this.gBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.gBox1.Location = new System.Drawing.Point(12, 12);
			this.gBox1.Name = "gBox1";
			this.gBox1.Size = new System.Drawing.Size(490, 537);
			this.gBox1.TabIndex = 0;
			this.gBox1.Text = "Profile";
			// 
			// profilePanel
			// 
			this.profilePanel.BackColor = System.Drawing.Color.Transparent;
			this.profilePanel.Controls.Add(this.userImageSelector);
			this.profilePanel.DisposeImage = true;
			this.profilePanel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.profilePanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
			this.profilePanel.Location = new System.Drawing.Point(26, 29);
			this.profilePanel.Name = "profilePanel";
			this.profilePanel.PictureID = "UserProfileWindow.png";
			this.profilePanel.RedrawOnFocusChange = false;
			this.profilePanel.Size = new System.Drawing.Size(62, 62);
			this.profilePanel.TabIndex = 57;
			this.profilePanel.Text = "";
			// 
			// userImageSelector
			// 
			this.userImageSelector.AllowBrowse = true;
			this.userImageSelector.AllowSelection = true;
			this.userImageSelector.BackColor = System.Drawing.Color.Transparent;
			this.userImageSelector.ImageSize = new System.Drawing.Size(50, 50);
			this.userImageSelector.Location = new System.Drawing.Point(6, 6);
			this.userImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
			this.userImageSelector.Name = "userImageSelector";
			this.userImageSelector.SelectedIndex = -1;
			this.userImageSelector.Size = new System.Drawing.Size(50, 50);
			this.userImageSelector.TabIndex = 0;
			this.userImageSelector.Text = "";
			this.userImageSelector.OnSelectionChanged += new Grouper.CustomControls.ImageSelector.SelectionChanged(this.userImageSelector_OnSelectionChanged);
			// 
			// featureCheck
			// 
			this.featureCheck.BackColor = System.Drawing.Color.Transparent;
			this.featureCheck.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.featureCheck.Location = new System.Drawing.Point(89, 74);
			this.featureCheck.Name = "featureCheck";
			this.featureCheck.Size = new System.Drawing.Size(251, 20);
			this.featureCheck.TabIndex = 8;
			this.featureCheck.Text = "Feature my profile on sharing-site.example";
			// 
			// memberOf
			// 
			this.memberOf.Location = new System.Drawing.Point(89, 52);
			this.memberOf.Name = "memberOf";
			this.memberOf.Size = new System.Drawing.Size(200, 20);
			this.memberOf.TabIndex = 0;
			// 
			// memberSince
			// 
			this.memberSince.Location = new System.Drawing.Point(89, 32);
			this.memberSince.Name = "memberSince";
			this.memberSince.Size = new System.Drawing.Size(200, 20);
			this.memberSince.TabIndex = 0;
			// 
			// gScrollable1
			// 
			this.gScrollable1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gScrollable1.Location = new System.Drawing.Point(4, 100);
			this.gScrollable1.ManagedControl = null;
			this.gScrollable1.Name = "gScrollable1";
			this.gScrollable1.Size = new System.Drawing.Size(480, 421);
			this.gScrollable1.TabIndex = 0;
			this.gScrollable1.Text = "";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(0, 0);
			this.label13.Name = "label13";
			this.label13.TabIndex = 0;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(0, 0);
			this.label11.Name = "label11";
			this.label11.TabIndex = 0;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(0, 0);
			this.label10.Name = "label10";
			this.label10.TabIndex = 0;
			// 
			// gRichText4
			// 
			this.gRichText4.HiglightColor = Grouper.CustomControls.RtfColor.White;
			this.gRichText4.Location = new System.Drawing.Point(0, 0);
			this.gRichText4.Name = "gRichText4";
			this.gRichText4.TabIndex = 0;
			this.gRichText4.Text = "";
			this.gRichText4.TextColor = Grouper.CustomControls.RtfColor.Black;
			// 
			// UserProfile
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(530, 600);
			this.Controls.Add(this.advancedLabel);
			this.Controls.Add(this.gBox1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.MinimumSize = new System.Drawing.Size(530, 500);
			this.Name = "UserProfile";
			this.Text = "Profile";
			this.Controls.SetChildIndex(this.gBox1, 0);
			this.Controls.SetChildIndex(this.advancedLabel, 0);
			this.gBox1.ResumeLayout(false);
			this.profilePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        private void advancedLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			App.AppInstance.Commands.BrowseSiteCommand("support/faq.aspx#profile");
		}

		protected override void OnLoad(EventArgs e) 
		{
			base.OnLoad (e);

			userImageSelector.ConfigureFor(App.AppInstance.CurrentUser);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);
			// A close already cancelled, or any result other than OK such as Cancel or the close
			// box, skips handing off to the profile control.
			if ( e.Cancel || DialogResult != DialogResult.OK )
				return;

			((this.gScrollable1.ManagedControl as FullProfileControl)).OnClosing(e, this.featureCheck.Checked);
			if ( e.Cancel )
				return;
		}
		#endregion
		#region Properties
		/// <summary>
		/// Write-only, so callers can preset the checkbox, whose value is only read when the dialog
		/// closes with OK.
		/// </summary>
		public bool Featured
		{
			set{ this.featureCheck.Checked = value; }
		}
		#endregion

		/// <summary>
		/// Each selection change is saved immediately, whether the dialog later closes with OK or
		/// is cancelled.
		/// </summary>
		private void userImageSelector_OnSelectionChanged(Grouper.CustomControls.ImageSelector sender)
		{
			userImageSelector.PersistImage(App.AppInstance.CurrentUser, 
				App.AppInstance.CurrUserPwordHash);
		}
	}
}
