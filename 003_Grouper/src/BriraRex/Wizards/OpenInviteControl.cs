/*
 * Shows a group's public invite URL on a wizard page and lets the user copy it, view listing HTML,
 * preview the page, or open related site pages. The constructor fills the read-only link box from
 * the group's PublicUrl, and the copy and preview actions read that box rather than the group.
 * Setting WizardWindow configures three wizard buttons, the third labelled Done. Pressing B3
 * replaces this page with a new InviteControl built from the same group and the stored flow.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper;
using BriraRex.Core;
using BriraRex.Forms;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.CustomControls;

namespace BriraRex.Wizards
{
    public class OpenInviteControl : BriraRex.Wizards.WizardControl
    {
        private Grouper.CustomControls.BitmapPanel bitmapPanel1;
        private Grouper.CustomControls.GrouperBox grouperBox2;
        private Grouper.CustomControls.GroupImageSelector groupImageSelector;
        private System.Windows.Forms.Label label4;
        private Grouper.CustomControls.TextRegion textRegion1;
        private Grouper.CustomControls.TextRegion textRegion3;
        private Grouper.CustomControls.TextRegion textRegion2;
        private System.Windows.Forms.TextBox groupLink;
        private Grouper.Network.UsersService.GroupInfo gi;
        private System.Windows.Forms.Label label1;
        private Grouper.CustomControls.TextRegion textRegion4;
        private Grouper.CustomControls.BitmapButton copyButton;
        private Grouper.CustomControls.BitmapButton viewButton;
        private Grouper.CustomControls.BitmapButton previewButton;
        /// <summary>
        /// Flow from the caller, kept only so it can be handed on to the InviteControl opened when
        /// B3 is pressed.
        /// </summary>
        private InviteControl.InviteFlow _flow;

		private System.ComponentModel.IContainer components = null;

		public OpenInviteControl(Group group, InviteControl.InviteFlow flow)
			: base(App.AppInstance, App.AppInstance.CurrentUser, group)
		{
			BriraRex.Core.App.FixFPU();
			
			InitializeComponent();

			// Must come after InitializeComponent, which creates groupLink and sets its Text to
			// empty.
			groupLink.Text = Group.PublicUrl;

			_flow = flow;

			gi = this.Group.GetGroupInfo();

			this.CaptionID = "HdrOIL.png";
			this.Title = "Open Invite";
			this.Resizable = true;
			this.MaxSize = new Size(0,0);
		}

		public override BriraRex.Wizards.WizardWindow WizardWindow
		{
			set
			{
				// The base setter runs first so the window is attached before its buttons are
				// configured.
				base.WizardWindow = value;
				value.ConfigureWizardButtons(new BriraRex.Wizards.WizardButtonConfig[] {
					new BriraRex.Wizards.WizardButtonConfig(false, false, DialogResult.None, null, false, false, false),
					new BriraRex.Wizards.WizardButtonConfig(false, false, DialogResult.None, null, true, false, false),
					new BriraRex.Wizards.WizardButtonConfig(true, true, DialogResult.None, "Done", true, true, false) });
			}
		}


		protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
		{
			switch (e.DialogButtons)
			{
				case WizardWindow.DialogButtons.B3:

					// Only B3 is handled; other buttons do nothing on this page.
					this.WizardWindow.PageControl = new InviteControl(this.Group,_flow);

					break;
			}
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
            this.previewButton = new Grouper.CustomControls.BitmapButton();
            this.viewButton = new Grouper.CustomControls.BitmapButton();
            this.copyButton = new Grouper.CustomControls.BitmapButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupLink = new System.Windows.Forms.TextBox();
            this.textRegion4 = new Grouper.CustomControls.TextRegion();
            this.groupImageSelector = new Grouper.CustomControls.GroupImageSelector();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.textRegion3 = new Grouper.CustomControls.TextRegion();
            this.textRegion2 = new Grouper.CustomControls.TextRegion();
            this.grouperBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // bitmapPanel1
            // 
            this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel1.Location = new System.Drawing.Point(16, 0);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.PictureID = "DialogOILGraphic.png";
            this.bitmapPanel1.Size = new System.Drawing.Size(150, 84);
            this.bitmapPanel1.TabIndex = 4;
            this.bitmapPanel1.TabStop = false;
            this.bitmapPanel1.Text = "";
            // 
            // grouperBox2
            // 
            this.grouperBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grouperBox2.Controls.Add(this.previewButton);
            this.grouperBox2.Controls.Add(this.viewButton);
            this.grouperBox2.Controls.Add(this.copyButton);
            this.grouperBox2.Controls.Add(this.label1);
            this.grouperBox2.Controls.Add(this.label4);
            this.grouperBox2.Controls.Add(this.groupLink);
            this.grouperBox2.Controls.Add(this.textRegion4);
            this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.grouperBox2.ForeColor = System.Drawing.Color.Black;
            this.grouperBox2.Location = new System.Drawing.Point(193, 40);
            this.grouperBox2.Name = "grouperBox2";
            this.grouperBox2.OutlineColor = System.Drawing.Color.FromArgb(((System.Byte)(127)), ((System.Byte)(127)), ((System.Byte)(127)));
            this.grouperBox2.OutlineWidth = 1F;
            this.grouperBox2.Radius = 6;
            this.grouperBox2.Size = new System.Drawing.Size(384, 232);
            this.grouperBox2.TabIndex = 0;
            this.grouperBox2.Text = "Open Invite Link";
            // 
            // previewButton
            // 
            this.previewButton.BackColor = System.Drawing.Color.Transparent;
            this.previewButton.ForceDown = false;
            this.previewButton.Location = new System.Drawing.Point(264, 104);
            this.previewButton.Name = "previewButton";
            this.previewButton.Size = new System.Drawing.Size(96, 23);
            this.previewButton.TabIndex = 4;
            this.previewButton.Text = "Preview Page";
            this.previewButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.previewButton.Click += new System.EventHandler(this.previewClick);
            // 
            // viewButton
            // 
            this.viewButton.BackColor = System.Drawing.Color.Transparent;
            this.viewButton.ForceDown = false;
            this.viewButton.Location = new System.Drawing.Point(144, 104);
            this.viewButton.Name = "viewButton";
            this.viewButton.Size = new System.Drawing.Size(96, 23);
            this.viewButton.TabIndex = 3;
            this.viewButton.Text = "View HTML";
            this.viewButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.viewButton.Click += new System.EventHandler(this.viewClick);
            // 
            // copyButton
            // 
            this.copyButton.BackColor = System.Drawing.Color.Transparent;
            this.copyButton.ForceDown = false;
            this.copyButton.Location = new System.Drawing.Point(24, 104);
            this.copyButton.Name = "copyButton";
            this.copyButton.Size = new System.Drawing.Size(96, 23);
            this.copyButton.TabIndex = 2;
            this.copyButton.Text = "Copy Link";
            this.copyButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.copyButton.Click += new System.EventHandler(this.copyClick);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(20, 144);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(344, 51);
            this.label1.TabIndex = 5;
            this.label1.Text = "We have created several images that you can use along with the Open Invite Link " +
                "to help make your invitation more attractive. Click here:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(24, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(344, 30);
            this.label4.TabIndex = 0;
            this.label4.Text = "Posting this URL to your blog, website or email allows others to request an invite to your group.";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupLink
            // 
            this.groupLink.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupLink.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.groupLink.ForeColor = System.Drawing.Color.Black;
            this.groupLink.HideSelection = false;
            this.groupLink.Location = new System.Drawing.Point(24, 72);
            this.groupLink.MaxLength = 300;
            this.groupLink.Name = "groupLink";
            this.groupLink.ReadOnly = true;
            this.groupLink.Size = new System.Drawing.Size(344, 22);
            this.groupLink.TabIndex = 1;
            this.groupLink.Text = "";
            // 
            // textRegion4
            // 
            this.textRegion4.BackColor = System.Drawing.Color.Transparent;
            this.textRegion4.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.textRegion4.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion4.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion4.HoverFont = null;
            this.textRegion4.ImageBorder = 2;
            this.textRegion4.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion4.IsTextBitmapped = false;
            this.textRegion4.Location = new System.Drawing.Point(24, 200);
            this.textRegion4.Name = "textRegion4";
            this.textRegion4.Size = new System.Drawing.Size(288, 20);
            this.textRegion4.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion4.TabIndex = 6;
            this.textRegion4.TabStop = false;
            this.textRegion4.Text = "http://share-site.example/support/promo.aspx";
            this.textRegion4.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion4.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion4.TextColorHover = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion4.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion4.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion4.VAlign = System.Drawing.StringAlignment.Near;
            this.textRegion4.Click += new System.EventHandler(this.linkClick);
            // 
            // groupImageSelector
            // 
            this.groupImageSelector.AllowBrowse = true;
            this.groupImageSelector.AllowSelection = true;
            this.groupImageSelector.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupImageSelector.BackColor = System.Drawing.Color.Transparent;
            this.groupImageSelector.ImageSize = new System.Drawing.Size(100, 100);
            this.groupImageSelector.Location = new System.Drawing.Point(9, 9);
            this.groupImageSelector.MenuItemSize = new System.Drawing.Size(0, 0);
            this.groupImageSelector.Name = "groupImageSelector";
            this.groupImageSelector.SelectedIndex = -1;
            this.groupImageSelector.Size = new System.Drawing.Size(100, 51);
            this.groupImageSelector.TabIndex = 0;
            this.groupImageSelector.Text = "";
            // 
            // textRegion1
            // 
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.IsTextBitmapped = false;
            this.textRegion1.Location = new System.Drawing.Point(6, 112);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(170, 185);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 2;
            this.textRegion1.TabStop = false;
            this.textRegion1.Text = "This link gives anyone who sees it the ability to request an invitation to your gr" +
                "oup. You still have to approve their request before they can join. Cut and past" +
                "e this link onto your blog, website, or email. To make things really snazzy you" +
                " can use one of our promo images along with the link. Now that is super sexy.";
            this.textRegion1.TextColor = System.Drawing.Color.Black;
            this.textRegion1.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion1.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion3
            // 
            this.textRegion3.BackColor = System.Drawing.Color.Transparent;
            this.textRegion3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.textRegion3.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion3.HoverFont = null;
            this.textRegion3.ImageBorder = 2;
            this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion3.IsTextBitmapped = false;
            this.textRegion3.Location = new System.Drawing.Point(6, 308);
            this.textRegion3.Name = "textRegion3";
            this.textRegion3.Size = new System.Drawing.Size(152, 20);
            this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion3.TabIndex = 1;
            this.textRegion3.TabStop = false;
            this.textRegion3.Text = "More Information";
            this.textRegion3.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion3.TextColorHover = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(121)), ((System.Byte)(226)));
            this.textRegion3.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion3.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion3.VAlign = System.Drawing.StringAlignment.Near;
            this.textRegion3.Click += new System.EventHandler(this.informationClick);
            // 
            // textRegion2
            // 
            this.textRegion2.BackColor = System.Drawing.Color.Transparent;
            this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion2.HoverFont = null;
            this.textRegion2.ImageBorder = 2;
            this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion2.IsTextBitmapped = false;
            this.textRegion2.Location = new System.Drawing.Point(6, 88);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.RollOver = false;
            this.textRegion2.Size = new System.Drawing.Size(178, 20);
            this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion2.TabIndex = 3;
            this.textRegion2.TabStop = false;
            this.textRegion2.Text = "What is an Open Invite Link?";
            this.textRegion2.TextColor = System.Drawing.Color.Black;
            this.textRegion2.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion2.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // OpenInviteControl
            // 
            this.Controls.Add(this.textRegion1);
            this.Controls.Add(this.grouperBox2);
            this.Controls.Add(this.bitmapPanel1);
            this.Controls.Add(this.textRegion3);
            this.Controls.Add(this.textRegion2);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "OpenInviteControl";
            this.RequestedSize = new System.Drawing.Size(650, 450);
            this.Resizable = true;
            this.Size = new System.Drawing.Size(585, 334);
            this.grouperBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void informationClick(object sender, EventArgs e)
		{
			// Both link handlers pass site-relative paths, so the site root comes from the
			// command.
			App.AppInstance.Commands.BrowseSiteCommand("support/DirectoryLove.aspx");
		}

		private void linkClick(object sender, EventArgs e)
		{
			App.AppInstance.Commands.BrowseSiteCommand("support/promo.aspx");
		}	

		private void copyClick(object sender, EventArgs e)
		{
			try
			{
				groupLink.SelectAll();
				groupLink.Copy();
				// SetDataObject runs after Copy, so the plain link text is what ends up on the
				// clipboard. Any exception from either call is caught and dropped, so a failed
				// copy shows no message.
				Clipboard.SetDataObject(groupLink.Text);
			}
			catch (Exception)
			{

			}
		}	
		
		private void viewClick(object sender, EventArgs e)
		{
			using (GroupListingHtmlForm form = new GroupListingHtmlForm(this.Group))
			{
				// The using block disposes the form once the dialog returns.
				UIUtility.Singleton.ShowDialogSmart(form);
			}
		}

		private void previewClick(object sender, EventArgs e)
		{
			// Opens whatever URL the link box holds, which is the group's PublicUrl set in the
			// constructor.
			App.AppInstance.Commands.BrowseUrlCommand(((Control)groupLink).Text);
		}
	}
}
