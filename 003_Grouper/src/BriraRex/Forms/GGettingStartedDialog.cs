/*
 * Shows a startup dialog with three choices whose captions, descriptions and commands are read
 * from App.AppInstance.GlobalSettings Choice1 to Choice3. The designer code lays out fixed
 * controls, then OnLoad replaces the button pictures and description texts with the settings
 * values and may animate the window open from a rectangle the caller supplies. Clicking a choice
 * button stores that choice's command and sets DialogResult to OK, so the caller reads
 * ChoiceFunction after the dialog closes. OnClosing plays the closing animation toward the same
 * rectangle unless the close is cancelled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Grouper.CustomControls;
using BriraRex.Core;
using BriraRex.Forms;

namespace BriraRex.Forms
{
    public class GGettingStartedDialog : Grouper.CustomControls.GDialog
    {
        /// <summary>
        /// Chains to the parameterless constructor first so the controls exist, then records the
        /// rectangle that OnLoad animates from and OnClosing animates to.
        /// </summary>
        public GGettingStartedDialog(Rectangle r) : this()
        {
            _r = r;
        }

        private Grouper.CustomControls.GrouperBox grouperBox1;
        private Grouper.CustomControls.BitmapButton helpButton;
        private Grouper.CustomControls.BitmapButton button1;
        private Grouper.CustomControls.BitmapButton button2;
        private Grouper.CustomControls.BitmapButton button3;
        private Grouper.CustomControls.GrouperBox grouperBox2;
        private Grouper.CustomControls.GCheckBox noShowCheck;
        private Grouper.CustomControls.BitmapPanel bitmapPanel1;
        private Grouper.CustomControls.BitmapPanel bitmapPanel4;
        private Grouper.CustomControls.BitmapPanel bitmapPanel5;
        private Grouper.CustomControls.TextRegion textRegion1;
        private Grouper.CustomControls.TextRegion choiceDescription1;
        private Grouper.CustomControls.TextRegion choiceDescription2;
        private Grouper.CustomControls.TextRegion choiceDescription3;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Left as Rectangle.Empty by the parameterless constructor, which makes OnLoad skip its
        /// opening animation.
        /// </summary>
        Rectangle _r = Rectangle.Empty;

        /// <summary>
        /// Stays null until a choice button is clicked.
        /// </summary>
        private string    _choiceFunction = null;
        
        public GGettingStartedDialog()
        {
            // Fix the FPU
            App.FixFPU();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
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
            this.choiceDescription1 = new Grouper.CustomControls.TextRegion();
            this.bitmapPanel5 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel4 = new Grouper.CustomControls.BitmapPanel();
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this.button3 = new Grouper.CustomControls.BitmapButton();
            this.button2 = new Grouper.CustomControls.BitmapButton();
            this.button1 = new Grouper.CustomControls.BitmapButton();
            this.choiceDescription2 = new Grouper.CustomControls.TextRegion();
            this.choiceDescription3 = new Grouper.CustomControls.TextRegion();
            this.helpButton = new Grouper.CustomControls.BitmapButton();
            this.grouperBox2 = new Grouper.CustomControls.GrouperBox();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.noShowCheck = new Grouper.CustomControls.GCheckBox();
            this.grouperBox1.SuspendLayout();
            this.grouperBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grouperBox1
            // 
            this.grouperBox1.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox1.Controls.Add(this.choiceDescription1);
            this.grouperBox1.Controls.Add(this.bitmapPanel5);
            this.grouperBox1.Controls.Add(this.bitmapPanel4);
            this.grouperBox1.Controls.Add(this.bitmapPanel1);
            this.grouperBox1.Controls.Add(this.button3);
            this.grouperBox1.Controls.Add(this.button2);
            this.grouperBox1.Controls.Add(this.button1);
            this.grouperBox1.Controls.Add(this.choiceDescription2);
            this.grouperBox1.Controls.Add(this.choiceDescription3);
            this.grouperBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.grouperBox1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.grouperBox1.Location = new System.Drawing.Point(12, 12);
            this.grouperBox1.Name = "grouperBox1";
            this.grouperBox1.Size = new System.Drawing.Size(531, 300);
            this.grouperBox1.TabIndex = 0;
            this.grouperBox1.Text = "What would you like to do?";
            // 
            // choiceDescription1
            // 
            this.choiceDescription1.BackColor = System.Drawing.Color.Transparent;
            this.choiceDescription1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.choiceDescription1.HAlign = System.Drawing.StringAlignment.Near;
            this.choiceDescription1.HoverFont = null;
            this.choiceDescription1.ImageBorder = 2;
            this.choiceDescription1.ImageSize = new System.Drawing.Size(0, 0);
            this.choiceDescription1.Location = new System.Drawing.Point(89, 79);
            this.choiceDescription1.Name = "choiceDescription1";
            this.choiceDescription1.RollOver = false;
            this.choiceDescription1.Size = new System.Drawing.Size(404, 32);
            this.choiceDescription1.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.choiceDescription1.TabIndex = 6;
            this.choiceDescription1.TabStop = false;
            this.choiceDescription1.Text = "Learn more about Grouper: Take a guided tour of Grouper\'s most important features";
            this.choiceDescription1.TextColorDisabled = System.Drawing.Color.LightGray;
            this.choiceDescription1.TextColorHover = System.Drawing.Color.White;
            this.choiceDescription1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // bitmapPanel5
            // 
            this.bitmapPanel5.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel5.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel5.Location = new System.Drawing.Point(17, 213);
            this.bitmapPanel5.Name = "bitmapPanel5";
            this.bitmapPanel5.PictureID = "OOBIcon02.png";
            this.bitmapPanel5.RedrawOnFocusChange = false;
            this.bitmapPanel5.Size = new System.Drawing.Size(59, 36);
            this.bitmapPanel5.TabIndex = 5;
            this.bitmapPanel5.TabStop = false;
            this.bitmapPanel5.Text = "bitmapPanel5";
            // 
            // bitmapPanel4
            // 
            this.bitmapPanel4.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel4.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel4.Location = new System.Drawing.Point(17, 123);
            this.bitmapPanel4.Name = "bitmapPanel4";
            this.bitmapPanel4.PictureID = "OOBIcon03.png";
            this.bitmapPanel4.RedrawOnFocusChange = false;
            this.bitmapPanel4.Size = new System.Drawing.Size(59, 36);
            this.bitmapPanel4.TabIndex = 4;
            this.bitmapPanel4.TabStop = false;
            this.bitmapPanel4.Text = "bitmapPanel4";
            // 
            // bitmapPanel1
            // 
            this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel1.Location = new System.Drawing.Point(17, 36);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.PictureID = "OOBIcon01.png";
            this.bitmapPanel1.RedrawOnFocusChange = false;
            this.bitmapPanel1.Size = new System.Drawing.Size(59, 36);
            this.bitmapPanel1.TabIndex = 3;
            this.bitmapPanel1.TabStop = false;
            this.bitmapPanel1.Text = "bitmapPanel1";
            // 
            // button3
            // 
            this.button3.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button3.BackColor = System.Drawing.Color.Transparent;
            this.button3.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button3.Location = new System.Drawing.Point(80, 210);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(438, 42);
            this.button3.TabIndex = 3;
            this.button3.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.button3.Click += new System.EventHandler(this.OnChoice3);
            // 
            // button2
            // 
            this.button2.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button2.BackColor = System.Drawing.Color.Transparent;
            this.button2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button2.Location = new System.Drawing.Point(80, 120);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(438, 42);
            this.button2.TabIndex = 2;
            this.button2.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.button2.Click += new System.EventHandler(this.OnChoice2);
            // 
            // button1
            // 
            this.button1.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.button1.BackColor = System.Drawing.Color.Transparent;
            this.button1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button1.Location = new System.Drawing.Point(80, 30);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(438, 42);
            this.button1.TabIndex = 1;
            this.button1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.button1.Click += new System.EventHandler(this.OnChoice1);
            // 
            // choiceDescription2
            // 
            this.choiceDescription2.BackColor = System.Drawing.Color.Transparent;
            this.choiceDescription2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.choiceDescription2.HAlign = System.Drawing.StringAlignment.Near;
            this.choiceDescription2.HoverFont = null;
            this.choiceDescription2.ImageBorder = 2;
            this.choiceDescription2.ImageSize = new System.Drawing.Size(0, 0);
            this.choiceDescription2.Location = new System.Drawing.Point(88, 169);
            this.choiceDescription2.Name = "choiceDescription2";
            this.choiceDescription2.RollOver = false;
            this.choiceDescription2.Size = new System.Drawing.Size(404, 32);
            this.choiceDescription2.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.choiceDescription2.TabIndex = 7;
            this.choiceDescription2.TabStop = false;
            this.choiceDescription2.Text = "Explore Public Shares: Browse through tons of videos shared in the Grouper Commun" +
                "ity";
            this.choiceDescription2.TextColorDisabled = System.Drawing.Color.LightGray;
            this.choiceDescription2.TextColorHover = System.Drawing.Color.White;
            this.choiceDescription2.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // choiceDescription3
            // 
            this.choiceDescription3.BackColor = System.Drawing.Color.Transparent;
            this.choiceDescription3.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.choiceDescription3.HAlign = System.Drawing.StringAlignment.Near;
            this.choiceDescription3.HoverFont = null;
            this.choiceDescription3.ImageBorder = 2;
            this.choiceDescription3.ImageSize = new System.Drawing.Size(0, 0);
            this.choiceDescription3.Location = new System.Drawing.Point(88, 259);
            this.choiceDescription3.Name = "choiceDescription3";
            this.choiceDescription3.RollOver = false;
            this.choiceDescription3.Size = new System.Drawing.Size(404, 32);
            this.choiceDescription3.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.choiceDescription3.TabIndex = 8;
            this.choiceDescription3.TabStop = false;
            this.choiceDescription3.Text = "Begin Sharing: Share your own files with other Grouper members";
            this.choiceDescription3.TextColorDisabled = System.Drawing.Color.LightGray;
            this.choiceDescription3.TextColorHover = System.Drawing.Color.White;
            this.choiceDescription3.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // helpButton
            // 
            this.helpButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.helpButton.BackColor = System.Drawing.Color.Transparent;
            this.helpButton.Location = new System.Drawing.Point(536, 4);
            this.helpButton.Name = "helpButton";
            this.helpButton.PictureID = "ButtonsQuestion.png";
            this.helpButton.Size = new System.Drawing.Size(15, 15);
            this.helpButton.TabIndex = 5;
            this.helpButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            // 
            // grouperBox2
            // 
            this.grouperBox2.BackColor = System.Drawing.Color.Transparent;
            this.grouperBox2.Controls.Add(this.textRegion1);
            this.grouperBox2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grouperBox2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.grouperBox2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.grouperBox2.InsideColor = System.Drawing.Color.FromArgb(((System.Byte)(204)), ((System.Byte)(203)), ((System.Byte)(217)));
            this.grouperBox2.Location = new System.Drawing.Point(12, 323);
            this.grouperBox2.Name = "grouperBox2";
            this.grouperBox2.Size = new System.Drawing.Size(531, 83);
            this.grouperBox2.TabIndex = 6;
            this.grouperBox2.TabStop = false;
            this.grouperBox2.Text = "";
            // 
            // textRegion1
            // 
            this.textRegion1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.Location = new System.Drawing.Point(31, 24);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(466, 31);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.textRegion1.TabIndex = 0;
            this.textRegion1.TabStop = false;
            this.textRegion1.Text = "Welcome to the Grouper community. The links above will help you become familiar w" +
                "ith Grouper’s key features. Enjoy. We look forward to sharing with you.";
            this.textRegion1.TextColorDisabled = System.Drawing.Color.LightGray;
            this.textRegion1.TextColorHover = System.Drawing.Color.White;
            this.textRegion1.VAlign = System.Drawing.StringAlignment.Near;
            // 
            // noShowCheck
            // 
            this.noShowCheck.Checked = false;
            this.noShowCheck.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.noShowCheck.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.noShowCheck.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.noShowCheck.Location = new System.Drawing.Point(12, 406);
            this.noShowCheck.Name = "noShowCheck";
            this.noShowCheck.Size = new System.Drawing.Size(531, 25);
            this.noShowCheck.TabIndex = 1;
            this.noShowCheck.Text = "Please don\'t show on startup.";
            this.noShowCheck.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
            this.noShowCheck.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(136)), ((System.Byte)(162)));
            // 
            // GGettingStartedDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(555, 443);
            this.Controls.Add(this.grouperBox2);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.grouperBox1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "GGettingStartedDialog";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Getting Started";
            this.grouperBox1.ResumeLayout(false);
            this.grouperBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Null when the dialog was closed without clicking any of the three choice buttons.
        /// </summary>
        public string ChoiceFunction
        {
            get {
                return _choiceFunction;
            }
        }

        /// <summary>
        /// Reads the command at click time and sets DialogResult only after it is stored, so a
        /// caller of ShowDialog already sees ChoiceFunction filled when the call returns; the other
        /// two handlers work the same way.
        /// </summary>
        private void OnChoice1(object sender, System.EventArgs e)
        {
            _choiceFunction = App.AppInstance.GlobalSettings.Choice1.Command;
            DialogResult = DialogResult.OK;
        }

        private void OnChoice2(object sender, System.EventArgs e)
        {
            _choiceFunction = App.AppInstance.GlobalSettings.Choice2.Command;
            DialogResult = DialogResult.OK;
        }

        private void OnChoice3(object sender, System.EventArgs e)
        {
            _choiceFunction = App.AppInstance.GlobalSettings.Choice3.Command;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Loads immediately before the form is shown for the first time. 
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            // The base call comes first so the Load event is raised before the settings-driven
            // content is applied.
            base.OnLoad(e);

            // Setup buttons
            button1.SetPicture(UIUtility.Singleton.MakeButtonImage(
                UIPalette.Singleton.kCAPTION_FONT_BOLD, App.AppInstance.GlobalSettings.Choice1.Text, 
                Color.White, Color.FromArgb(255,199,124), Color.FromArgb(204,203,207), Color.White, Color.FromArgb(28,49,92),5));

            // All three buttons share the same font, colours and final argument; only the caption
            // changes, taken from the matching choice in GlobalSettings.
            button2.SetPicture(UIUtility.Singleton.MakeButtonImage(
                UIPalette.Singleton.kCAPTION_FONT_BOLD, App.AppInstance.GlobalSettings.Choice2.Text, 
                Color.White, Color.FromArgb(255,199,124), Color.FromArgb(204,203,207), Color.White, Color.FromArgb(28,49,92),5));

            button3.SetPicture(UIUtility.Singleton.MakeButtonImage(
                UIPalette.Singleton.kCAPTION_FONT_BOLD, App.AppInstance.GlobalSettings.Choice3.Text, 
                Color.White, Color.FromArgb(255,199,124), Color.FromArgb(204,203,207), Color.White, Color.FromArgb(28,49,92),5));

            // These replace the designer's placeholder descriptions, so what the user sees comes
            // from the settings.
            choiceDescription1.Text = App.AppInstance.GlobalSettings.Choice1.Description;
            choiceDescription2.Text = App.AppInstance.GlobalSettings.Choice2.Description;
            choiceDescription3.Text = App.AppInstance.GlobalSettings.Choice3.Description;
            
            // Runs only when the rectangle constructor supplied a non-empty rectangle.
            if(_r != Rectangle.Empty)
                UIUtility.Singleton.AnimateFrom(Handle, _r);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call lets Closing handlers set e.Cancel; the check after it skips the
            // closing animation when the dialog will stay open.
            base.OnClosing(e);

            if(e.Cancel)
                return;

            UIUtility.Singleton.AnimateTo(Handle, _r);
        }
    }
}
