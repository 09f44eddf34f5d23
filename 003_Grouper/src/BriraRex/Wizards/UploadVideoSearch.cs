/*
 * A first wizard page asks whether the just-shared video should be featured, with a checkbox to
 * stop the prompt and a link to instructions. Assigning a wizard window configures Yes and No
 * buttons and attaches a new UploadVideoObject to the window. Any button click first saves the
 * checkbox into the current user setting, and B2 then opens UploadVideoLegal with
 * VideoSearch.RecentlyShared and no file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Core;
using BriraRex.Wizards;
using Grouper.Network;
using Grouper.CustomControls;

namespace BriraRex.Wizards {
    public class UploadVideoSearch : WizardControl {
        private System.Windows.Forms.CheckBox _showVideoUploadDialogCheckbox;
        private Grouper.CustomControls.TextRegion textRegion1;
        private System.Windows.Forms.LinkLabel moreInformationLabel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Takes no search or file. The next page gets them later from VideoSearch.RecentlyShared
        /// and a null file.
        /// </summary>
        public UploadVideoSearch(App app, Group group)
            : base(app, null, group) {
            App.FixFPU();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            Resizable = false;
            MaxSize = PreferredSize = new Size(515, 230);
            CaptionID = "HdrUSV.png";
            Title = "Submit Your Video!";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this._showVideoUploadDialogCheckbox = new System.Windows.Forms.CheckBox();
            this.moreInformationLabel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // textRegion1
            // 
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.IsTextBitmapped = false;
            this.textRegion1.Location = new System.Drawing.Point(24, 8);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(400, 32);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 0;
            this.textRegion1.Text = "Would you like Priteren to feature the video you just shared?";
            this.textRegion1.TextColor = System.Drawing.Color.Black;
            this.textRegion1.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion1.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // _showVideoUploadDialogCheckbox
            // 
            this._showVideoUploadDialogCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this._showVideoUploadDialogCheckbox.Location = new System.Drawing.Point(32, 56);
            this._showVideoUploadDialogCheckbox.Name = "_showVideoUploadDialogCheckbox";
            this._showVideoUploadDialogCheckbox.Size = new System.Drawing.Size(320, 24);
            this._showVideoUploadDialogCheckbox.TabIndex = 2;
            this._showVideoUploadDialogCheckbox.Text = "Please don\'t show me this again.";
            // 
            // moreInformationLabel
            // 
            this.moreInformationLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(223)))), ((int)(((byte)(223)))));
            this.moreInformationLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.moreInformationLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.moreInformationLabel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(58)))), ((int)(((byte)(217)))));
            this.moreInformationLabel.Location = new System.Drawing.Point(32, 96);
            this.moreInformationLabel.Name = "moreInformationLabel";
            this.moreInformationLabel.Size = new System.Drawing.Size(112, 16);
            this.moreInformationLabel.TabIndex = 3;
            this.moreInformationLabel.TabStop = true;
            this.moreInformationLabel.Text = "More Information";
            this.moreInformationLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.MoreInformationNeeded);
            // 
            // UploadVideoSearch
            // 
            this.Controls.Add(this.moreInformationLabel);
            this.Controls.Add(this._showVideoUploadDialogCheckbox);
            this.Controls.Add(this.textRegion1);
            this.Name = "UploadVideoSearch";
            this.Size = new System.Drawing.Size(451, 128);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Wired to LinkClicked in InitializeComponent. It hands a site-relative path to
        /// BrowseSiteCommand.
        /// </summary>
        void MoreInformationNeeded(Object sender, LinkLabelLinkClickedEventArgs e) {
            App.Commands.BrowseSiteCommand("v1/usv_instructions.aspx");
        }
        #endregion

        #region WizardControl inherited
        // Listener for the Wizard Events
        public override WizardWindow WizardWindow {
            set {
                base.WizardWindow = value;

                WizardButtonConfig[] buttonConfigs = new WizardButtonConfig[3];
                buttonConfigs[0] = new WizardButtonConfig(false, false, DialogResult.None, null, false, false, false);
                buttonConfigs[1] = new WizardButtonConfig(true, true, DialogResult.None, "Yes", true, true, false);
                buttonConfigs[2] = new WizardButtonConfig(true, true, DialogResult.Cancel, "No", false, false, true);

                value.ConfigureWizardButtons(buttonConfigs);
                // Each assigned window gets a fresh UploadVideoObject, set after the buttons are
                // configured.
                base.WizardWindow.WizardObject = new UploadVideoObject();
            }
        }

        protected override void Wizard_ButtonClickEvent(object sender, WizardWindow.ButtonClickEventArgs e) {
            // Runs before the switch, so every button that reaches this handler saves the setting.
            // A checked box stores false, for example, so the prompt is not shown again.
            App.AppInstance.CurrentUserSetting.ShowVideoUploadDialog = !_showVideoUploadDialogCheckbox.Checked;
            switch (e.DialogButtons) {
                case WizardWindow.DialogButtons.B1:
                    break;

                case WizardWindow.DialogButtons.B2:
                    // Reads App.AppInstance directly rather than the page's App property. It
                    // passes a null file, which the legal page forwards to UploadVideo.
                    WizardWindow.PageControl = new UploadVideoLegal(App.AppInstance, Group, VideoSearch.RecentlyShared, null);
                    break;
            }
        }
        #endregion
    }
}
