/*
 * Final wizard page showing a message, a clickable folder path and three actions on the imported
 * files. Init must run first: it stores the path and file list that the click handlers pass to
 * App.AppInstance.Commands. The actions are enabled only while a user is logged in. Each action's
 * button and its link share one handler.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;
using BriraRex.Core;
using Microsoft;
using System.Web.Services;
using System.Drawing.Drawing2D;
using System.Xml.XPath;
using BriraRex.Forms;
using IWshRuntimeLibrary;

namespace Grouper.CustomControls.AutoPlay {
    public class ShareFinish : UIBaseControl {
        #region Fields
        protected ArrayList importedFiles;
        protected string localPath;

        private System.ComponentModel.Container components = null;
        private TextRegion infoLabel;
        private TextRegion textRegion2;
        private TextRegion pathLabel;
        private BitmapButton groovieButton;
        private BitmapButton sharePublicButton;
        private BitmapButton sharePrivateButton;
        private TextRegion groovieLink;
        private TextRegion publicLink;
        private TextRegion privateLink;
        #endregion

        #region Public Methods
        public ShareFinish() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if( components != null ) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Events
        /// <summary>
        /// The chained assignment gives all six action controls the same value, so they are enabled
        /// or disabled together.
        /// </summary>
        public void Init(string local, ArrayList files) {
            this.pathLabel.Text = local;
            this.importedFiles = files;
            this.localPath = local;

            //enable/disable various links based on if we're logged in
            this.groovieButton.Enabled = this.groovieLink.Enabled = this.sharePrivateButton.Enabled = this.privateLink.Enabled = this.sharePublicButton.Enabled = this.publicLink.Enabled = (App.AppInstance.CurrentUser != null);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.infoLabel = new Grouper.CustomControls.TextRegion();
            this.textRegion2 = new Grouper.CustomControls.TextRegion();
            this.pathLabel = new Grouper.CustomControls.TextRegion();
            this.groovieButton = new Grouper.CustomControls.BitmapButton();
            this.sharePublicButton = new Grouper.CustomControls.BitmapButton();
            this.sharePrivateButton = new Grouper.CustomControls.BitmapButton();
            this.groovieLink = new Grouper.CustomControls.TextRegion();
            this.publicLink = new Grouper.CustomControls.TextRegion();
            this.privateLink = new Grouper.CustomControls.TextRegion();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.BackColor = System.Drawing.Color.Transparent;
            this.infoLabel.Enabled = false;
            this.infoLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.infoLabel.HAlign = System.Drawing.StringAlignment.Near;
            this.infoLabel.HoverFont = null;
            this.infoLabel.ImageBorder = 2;
            this.infoLabel.ImageSize = new System.Drawing.Size(0, 0);
            this.infoLabel.Location = new System.Drawing.Point(14, 13);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(361, 34);
            this.infoLabel.StringTrimming = System.Drawing.StringTrimming.Word;
            this.infoLabel.TabIndex = 0;
            this.infoLabel.TabStop = false;
            this.infoLabel.Text = "Your files have been successfully copied to your computer. You can continue work" +
                "ing with these files or return to Grouper.";
            this.infoLabel.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.infoLabel.TextColorHover = System.Drawing.Color.White;
            this.infoLabel.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // textRegion2
            // 
            this.textRegion2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Bottom)));
            this.textRegion2.BackColor = System.Drawing.Color.Transparent;
            this.textRegion2.Enabled = false;
            this.textRegion2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion2.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion2.HoverFont = null;
            this.textRegion2.ImageBorder = 2;
            this.textRegion2.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion2.Location = new System.Drawing.Point(14, 235);
            this.textRegion2.Name = "textRegion2";
            this.textRegion2.Size = new System.Drawing.Size(370, 17);
            this.textRegion2.StringTrimming = System.Drawing.StringTrimming.Word;
            this.textRegion2.TabIndex = 7;
            this.textRegion2.TabStop = false;
            this.textRegion2.Text = "To close this wizard click Finish or to see your files click below.";
            this.textRegion2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.textRegion2.TextColorHover = System.Drawing.Color.White;
            this.textRegion2.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // pathLabel
            // 
            this.pathLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Bottom)));
            this.pathLabel.BackColor = System.Drawing.Color.Transparent;
            this.pathLabel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.pathLabel.HAlign = System.Drawing.StringAlignment.Near;
            this.pathLabel.HoverFont = null;
            this.pathLabel.ImageBorder = 2;
            this.pathLabel.ImageSize = new System.Drawing.Size(0, 0);
            this.pathLabel.Location = new System.Drawing.Point(14, 255);
            this.pathLabel.Name = "pathLabel";
            this.pathLabel.Size = new System.Drawing.Size(356, 19);
            this.pathLabel.StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
            this.pathLabel.TabIndex = 8;
            this.pathLabel.Text = "";
            this.pathLabel.TextColor = System.Drawing.Color.Blue;
            this.pathLabel.TextColorDisabled = System.Drawing.Color.LightGray;
            this.pathLabel.TextColorHover = System.Drawing.Color.Red;
            this.pathLabel.VAlign = System.Drawing.StringAlignment.Near;
            this.pathLabel.Click += new System.EventHandler(this.OnPathLabelClicked);
            // 
            // groovieButton
            // 
            this.groovieButton.BackColor = System.Drawing.Color.Transparent;
            this.groovieButton.CapInset = 2;
            this.groovieButton.ForceDown = false;
            this.groovieButton.Location = new System.Drawing.Point(33, 57);
            this.groovieButton.Name = "groovieButton";
            this.groovieButton.PictureID = "MainWindowNavButton01.png";
            this.groovieButton.Size = new System.Drawing.Size(45, 43);
            this.groovieButton.TabIndex = 1;
            this.groovieButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.groovieButton.Click += new System.EventHandler(this.OnCreateGroovie);
            // 
            // sharePublicButton
            // 
            this.sharePublicButton.BackColor = System.Drawing.Color.Transparent;
            this.sharePublicButton.CapInset = 2;
            this.sharePublicButton.ForceDown = false;
            this.sharePublicButton.Location = new System.Drawing.Point(37, 113);
            this.sharePublicButton.Name = "sharePublicButton";
            this.sharePublicButton.PictureID = "MainWindowNavButton02.png";
            this.sharePublicButton.Size = new System.Drawing.Size(38, 43);
            this.sharePublicButton.TabIndex = 3;
            this.sharePublicButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.sharePublicButton.Click += new System.EventHandler(this.OnSharePublic);
            // 
            // sharePrivateButton
            // 
            this.sharePrivateButton.BackColor = System.Drawing.Color.Transparent;
            this.sharePrivateButton.CapInset = 2;
            this.sharePrivateButton.ForceDown = false;
            this.sharePrivateButton.Location = new System.Drawing.Point(35, 170);
            this.sharePrivateButton.Name = "sharePrivateButton";
            this.sharePrivateButton.PictureID = "MainWindowNavButton03.png";
            this.sharePrivateButton.Size = new System.Drawing.Size(41, 45);
            this.sharePrivateButton.TabIndex = 5;
            this.sharePrivateButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.sharePrivateButton.Click += new System.EventHandler(this.OnSharePrivate);
            // 
            // groovieLink
            // 
            this.groovieLink.BackColor = System.Drawing.Color.Transparent;
            this.groovieLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.groovieLink.HAlign = System.Drawing.StringAlignment.Near;
            this.groovieLink.HoverFont = null;
            this.groovieLink.ImageBorder = 2;
            this.groovieLink.ImageSize = new System.Drawing.Size(0, 0);
            this.groovieLink.Location = new System.Drawing.Point(100, 73);
            this.groovieLink.Name = "groovieLink";
            this.groovieLink.Size = new System.Drawing.Size(198, 17);
            this.groovieLink.StringTrimming = System.Drawing.StringTrimming.Character;
            this.groovieLink.TabIndex = 2;
            this.groovieLink.Text = "Create a &Groovie with these files.";
            this.groovieLink.TextColorDisabled = System.Drawing.Color.Silver;
            this.groovieLink.VAlign = System.Drawing.StringAlignment.Near;
            this.groovieLink.Click += new System.EventHandler(this.OnCreateGroovie);
            // 
            // publicLink
            // 
            this.publicLink.BackColor = System.Drawing.Color.Transparent;
            this.publicLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.publicLink.HAlign = System.Drawing.StringAlignment.Near;
            this.publicLink.HoverFont = null;
            this.publicLink.ImageBorder = 2;
            this.publicLink.ImageSize = new System.Drawing.Size(0, 0);
            this.publicLink.Location = new System.Drawing.Point(100, 129);
            this.publicLink.Name = "publicLink";
            this.publicLink.Size = new System.Drawing.Size(153, 17);
            this.publicLink.StringTrimming = System.Drawing.StringTrimming.Character;
            this.publicLink.TabIndex = 4;
            this.publicLink.Text = "Share these files &publicly.";
            this.publicLink.TextColorDisabled = System.Drawing.Color.Silver;
            this.publicLink.VAlign = System.Drawing.StringAlignment.Near;
            this.publicLink.Click += new System.EventHandler(this.OnSharePublic);
            // 
            // privateLink
            // 
            this.privateLink.BackColor = System.Drawing.Color.Transparent;
            this.privateLink.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.privateLink.HAlign = System.Drawing.StringAlignment.Near;
            this.privateLink.HoverFont = null;
            this.privateLink.ImageBorder = 2;
            this.privateLink.ImageSize = new System.Drawing.Size(0, 0);
            this.privateLink.Location = new System.Drawing.Point(100, 185);
            this.privateLink.Name = "privateLink";
            this.privateLink.Size = new System.Drawing.Size(215, 17);
            this.privateLink.StringTrimming = System.Drawing.StringTrimming.Character;
            this.privateLink.TabIndex = 6;
            this.privateLink.Text = "Share these files in a pri&vate group.";
            this.privateLink.TextColorDisabled = System.Drawing.Color.Silver;
            this.privateLink.VAlign = System.Drawing.StringAlignment.Near;
            this.privateLink.Click += new System.EventHandler(this.OnSharePrivate);
            // 
            // ShareFinish
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));                 
            this.Controls.Add(this.privateLink);
            this.Controls.Add(this.publicLink);
            this.Controls.Add(this.groovieLink);
            this.Controls.Add(this.sharePrivateButton);
            this.Controls.Add(this.sharePublicButton);
            this.Controls.Add(this.groovieButton);
            this.Controls.Add(this.pathLabel);
            this.Controls.Add(this.textRegion2);
            this.Controls.Add(this.infoLabel);
            this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "ShareFinish";
            this.Size = new System.Drawing.Size(398, 343);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Passes pathLabel's text, which Init set to the same value as localPath.
        /// </summary>
        private void OnPathLabelClicked(object sender, EventArgs e) {
           App.AppInstance.Commands.ExplorerFolder(this.pathLabel.Text);
        }

        /// <summary>
        /// Both groovieButton and groovieLink raise this handler with the list Init stored.
        /// </summary>
        private void OnCreateGroovie(object sender, EventArgs e) {
            App.AppInstance.Commands.CreateVideoEditorCommand(this.importedFiles);
        }

        private void OnSharePublic(object sender, EventArgs e) {
            App.AppInstance.Commands.ShareFilesPublicCommand(this.importedFiles);
        }

        private void OnSharePrivate(object sender, EventArgs e) {
            App.AppInstance.Commands.ShareFilesPrivateCommand(this.importedFiles);
        }

        /// <summary>
        /// Close any open parent form
        /// </summary>
        protected void CloseForm() {
            // If TopLevelControl is null or not a Form, the check fails and nothing happens.
            // Otherwise, setting DialogResult closes a modally shown parent.
            if (this.TopLevelControl is Form) {
                (this.TopLevelControl as Form).DialogResult = DialogResult.OK;
            }
        }
        #endregion

    }
}
