/*
 * A wizard page shows fixed upload terms in a read-only scrolling text box and lets the user
 * accept or decline them before the upload page. The constructor builds the controls, keeps the
 * video search and shared file it was given, fills in the terms text and fixes the page size and
 * heading. When a wizard window is assigned, the setter configures its three buttons. The click
 * handler acts only on B2, where it replaces the window's page with an UploadVideo page that gets
 * the same app, group, search and file.
 */
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network;
using Grouper.Sharing;


namespace BriraRex.Wizards
{
    /// <summary>
    /// Middle step of the upload wizard: it holds no state of its own beyond the two values it
    /// passes on to the next page.
    /// </summary>
    public class UploadVideoLegal : WizardControl
    {
        private Grouper.CustomControls.TextRegion textRegion1;
        private Grouper.CustomControls.TextRegion textRegion2;
        private Grouper.CustomControls.GTextBox gTextBox1;
        private Grouper.CustomControls.TextRegion textRegion3;
        /// <summary>
        /// Not read by this page; kept only so it can be handed unchanged to UploadVideo when B2 is
        /// clicked.
        /// </summary>
        private VideoSearch vs;
        /// <summary>
        /// Passed through to UploadVideo as given, which may be null, since UploadVideoSearch
        /// builds this page with a null file.
        /// </summary>
        private SharedFile file;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The base constructor gets null as its second argument, and the remaining arguments are
        /// stored for the next page.
        /// </summary>
        public UploadVideoLegal(App app, Group group, VideoSearch _vs, SharedFile _file)
            : base(app, null, group)
        {
            // Called before InitializeComponent, so it runs before any child control is created.
            App.FixFPU();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // These fields are read only in the click handler, so storing them after
            // InitializeComponent is early enough.
            this.vs = _vs;
            this.file = _file;

            // The terms are set here in code, because the designer leaves gTextBox1.Text empty.
            // Paragraphs are split with \r\n\r\n because a multiline Windows Forms TextBox breaks
            // lines on CRLF pairs.
            gTextBox1.Text = "Your use of the Priteren Network is governed by Priteren’s Terms of Service, "
                             + "available at http://videoportal.example/v1/service.aspx. In addition to the terms "
                             + "and conditions set forth therein, please review the following additional "
                             + "terms and conditions (the “Upload Terms”) which apply to any content you "
                             + "upload to Priteren (“Content”). By uploading Content to Priteren, you "
                             + "irrevocably agree to these Upload Terms. Any capitalized term used, but not "
                             + "defined, in these Upload Terms shall have the meaning ascribed to such term "
                             + "in Priteren’s Terms of Service. \r\n\r\nYou grant to Priteren and Priteren’s affiliates, "
                             + "representatives, assigns, and licensees an irrevocable, perpetual, "
                             + "non-exclusive, fully-paid, world-wide, royalty-free license to publicly "
                             + "display, publicly perform, distribute, store, transcode, syndicate, "
                             + "broadcast, reproduce, edit, modify, create derivative works, and otherwise "
                             + "use and reuse your Content (or any portions or derivative works thereof) in "
                             + "any manner, in any medium, for any purpose.\r\n\r\nPriteren reserves the right "
                             + "to display advertisements in connection with your Content and to use your "
                             + "Content for advertising and promotional purposes. Priteren is not required to host "
                             + "or display any Content, and may remove or refuse any Content. Priteren is not "
                             + "responsible for any loss, theft or damage of any kind to any Content.\r\n\r\n"
                             + "Notwithstanding the provisions of Priteren’s Privacy Policy, available at "
                             + "http://videoportal.example/support/privacy.aspx, Priteren may use and display any "
                             + "information about you (including but not limited to your Priteren username, "
                             + "profile, and names of your listed groups) in the Priteren directory or in "
                             + "connection with the Content. \r\n\r\n"
                             + "You represent and warrant that: (a) you are at least 18 years of age; (b) the "
                             + "Content is not, in whole or in part, pornographic, offensive or obscene and "
                             + "does not libel, defame, or invade the privacy of any third party; (c) all "
                             + "information you provide to Priteren is correct and current; (d) you have read "
                             + "and agree to abide by Priteren’s Terms of Service as posted on the Site and as "
                             + "updated from time to time; (e) you have paid and will pay in full all license "
                             + "fees, clearance fees, and other obligations, of any kind, arising from any use "
                             + "or commercial exploitation of the Content; (f) you own all rights and title to "
                             + "the Content including, without limitation, the video or digital recording, and "
                             + "the performance contained in the Content; (g) you are the individual pictured "
                             + "and/or heard in the Content, or, alternatively, that you have obtained "
                             + "permission from each person (including consent from parents or guardians for "
                             + "any individual under the age of eighteen (18)) who appears in the Content to "
                             + "grant the rights to Priteren described herein, and will make such permissions "
                             + "available to Priteren upon request; and (h) your Content is original and has "
                             + "been legally obtained and created, and does not infringe the intellectual "
                             + "property rights, privacy, or any other legal or moral rights of any third "
                             + "party.\r\n\r\nYou agree to indemnify and hold Priteren and its affiliates, licensees "
                             + "and other partners, and any of their officers, directors, employees, agents "
                             + "or consultants, harmless from any and all claims, damages, expenses, costs "
                             + "(including reasonable attorneys' fees) and liabilities (including settlements) "
                             + "brought or asserted by any third party arising out of or relating to the "
                             + "Content or your violation of these Upload Terms.\r\n\r\nYou agree to keep all "
                             + "records relating to your submission of Content, including those records "
                             + "necessary to establish that your Content does not violate any of the "
                             + "representations and warranties you make in these Upload Terms. Priteren reserves "
                             + "the right, at its sole discretion, to deliver notices and disclosures to you "
                             + "by electronic or other means such as email.\r\n\r\nIf you do not accept and "
                             + "agree with any provision of these Upload Terms, do not submit the Content to "
                             + "Priteren because any submission of the Content to Priteren constitutes your "
                             + "full and complete acceptance of these Upload Terms.";

            // The chained assignment gives MaxSize and PreferredSize the same 515 by 405 value,
            // and with Resizable false this keeps the page at one size.
            Resizable = false;
            MaxSize = PreferredSize = new Size(515, 405);
            // Uses the same CaptionID as UploadVideoSearch, so both steps show the same header.
            CaptionID = "HdrUSV.png";
            Title = "Submit Your Video";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed children are released only on an explicit Dispose. components is never
            // created by InitializeComponent, so the null check keeps this from throwing.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            // Runs whether or not disposing is true, so the base class can release its own
            // resources in both cases.
            base.Dispose( disposing );
        }

		#region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.textRegion2 = new Grouper.CustomControls.TextRegion();
            this.gTextBox1 = new Grouper.CustomControls.GTextBox();
            this.textRegion3 = new Grouper.CustomControls.TextRegion();
            this.SuspendLayout();
            // 
            // textRegion1
            // 
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.IsTextBitmapped = false;
            this.textRegion1.Location = new System.Drawing.Point(16, 16);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(416, 48);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 0;
            this.textRegion1.Text = "Please read the Upload Terms and Conditions below and click \"Accept\" if you agree.";
            this.textRegion1.TextColor = System.Drawing.Color.Black;
            this.textRegion1.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion1.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion2
            // 
            this.textRegion2.BackColor = System.Drawing.Color.Transparent;
            this.textRegion2.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion2.HoverFont = null;
            this.textRegion2.ImageBorder = 2;
            this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion2.IsTextBitmapped = false;
            this.textRegion2.Location = new System.Drawing.Point(136, 56);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.RollOver = false;
            this.textRegion2.Size = new System.Drawing.Size(256, 24);
            this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion2.TabIndex = 1;
            this.textRegion2.Text = "Upload Terms and Conditions";
            this.textRegion2.TextColor = System.Drawing.Color.Black;
            this.textRegion2.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion2.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            // 
            // gTextBox1
            // 
            this.gTextBox1.AutoCompleteText = "";
            this.gTextBox1.DefaultTextColor = System.Drawing.Color.Empty;
            this.gTextBox1.Location = new System.Drawing.Point(8, 88);
            this.gTextBox1.Multiline = true;
            this.gTextBox1.Name = "gTextBox1";
            this.gTextBox1.ReadOnly = true;
            this.gTextBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.gTextBox1.Size = new System.Drawing.Size(440, 176);
            this.gTextBox1.TabIndex = 0;
            this.gTextBox1.Text = "";
            this.gTextBox1.TextColor = System.Drawing.Color.Empty;
            // 
            // textRegion3
            // 
            this.textRegion3.BackColor = System.Drawing.Color.Transparent;
            this.textRegion3.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textRegion3.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion3.HoverFont = null;
            this.textRegion3.ImageBorder = 2;
            this.textRegion3.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion3.IsTextBitmapped = false;
            this.textRegion3.Location = new System.Drawing.Point(8, 272);
            this.textRegion3.Name = "textRegion3";
            this.textRegion3.RollOver = false;
            this.textRegion3.Size = new System.Drawing.Size(416, 16);
            this.textRegion3.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion3.TabIndex = 2;
            this.textRegion3.Text = "Priteren does not accept copyrighted or pornographic videos.";
            this.textRegion3.TextColor = System.Drawing.Color.Black;
            this.textRegion3.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion3.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion3.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // UploadVideoLegal
            // 
            this.Controls.Add(this.textRegion3);
            this.Controls.Add(this.gTextBox1);
            this.Controls.Add(this.textRegion2);
            this.Controls.Add(this.textRegion1);
            this.Name = "UploadVideoLegal";
            this.Size = new System.Drawing.Size(451, 304);
            this.ResumeLayout(false);
        }
        #endregion

        #region WizardControl inherited
        // Listener for the Wizard Events
        public override WizardWindow WizardWindow
        {
            // The base setter runs first, so the base WizardWindow is already assigned when the
            // buttons are configured on value.
            set
            {
                base.WizardWindow = value;

                // There is one config per button slot. The first slot gets all-false flags and no
                // label, and the other two are labeled Accept and Decline, with only Decline
                // carrying DialogResult.Cancel.
                WizardButtonConfig[] buttonConfigs = new WizardButtonConfig[3];
                buttonConfigs[0] = new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false);
                buttonConfigs[1] = new WizardButtonConfig(true, true, DialogResult.None, "Accept", true, true, false);
                buttonConfigs[2] = new WizardButtonConfig(true, true, DialogResult.Cancel, "Decline", false, false, true);

                // Sent to each window as it is assigned, so a window that receives this page shows
                // these labels and not the previous page's.
                value.ConfigureWizardButtons(buttonConfigs);
            }
        }

        /// <summary>
        /// Only B2 does anything here. B1 and any other button value leave the page unchanged.
        /// </summary>
        protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e)
        {
            switch (e.DialogButtons)
            {
                case WizardWindow.DialogButtons.B1:
                    break;

                case WizardWindow.DialogButtons.B2:
                    // Assigning PageControl swaps this page for the upload page. App and Group
                    // come from the base class, and vs and file are the values stored by the
                    // constructor.
                    WizardWindow.PageControl = new UploadVideo(App, Group, vs, file);
                    break;
            }
        }
        #endregion
    }
}
