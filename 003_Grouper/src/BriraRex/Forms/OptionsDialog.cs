/*
 * Shows a settings dialog with an owner-drawn category list on the left and six settings panels
 * stacked in one placeholder area, with one visible at a time. The parameterless constructor
 * builds and hides the panels, fills the list and opens the Account panel. The four-argument
 * constructor then stores the app, user and settings objects and hands the dialog to each panel's
 * Init. Picking a list entry first validates the visible panel, then either switches panels
 * through ShowTab or puts the selection back. Closing with OK validates the visible panel, and
 * Help opens a support page instead of closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Sharing;
using Grouper.Network;

namespace BriraRex.Forms
{
    public class OptionsDialog : GButtonDialog
    {
        /// <summary>
        /// Height in pixels given to every category row by the measure handler, and also the left
        /// indent of the row text so it clears the icon.
        /// </summary>
        private const int kIMAGE_SIZE = 27;

        // The images used in the ownerdraw for the categories
        private const int kIMAGE_WIDTH  = 23;
        /// <summary>
        /// Height of the selection bar drawn behind a selected row, 4 pixels less than the 27-pixel
        /// row.
        /// </summary>
        private const int kIMAGE_HEIGHT = 23;

        private App _app;
        private User _user;
        private UserSettings _userSettings;
        private HostSettings _hostSettings;

        private OptionsControl optionsControl;
        private ConnectionControl connectionControl;
        private EmailControl emailControl;
        private AccountControl accountControl;
        private DownloadControl downloadControl;
        private UploadControl uploadControl;

        /// <summary>
        /// Fill-docked host that holds all six settings panels on top of each other.
        /// </summary>
        private Panel panelPlaceholder;
        private Grouper.CustomControls.GrouperBox categoryGroupBox;
        private ListBox categoryList;
        /// <summary>
        /// A 6-pixel strip docked left between the category box and the panel area, keeping the two
        /// apart.
        /// </summary>
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// The panel currently shown; ShowPanel sets it, and the Show helpers compare against it to
        /// avoid reshowing the same panel.
        /// </summary>
        private Control _visibleControl;
        /// <summary>
        /// Index of the last category actually shown, set only by ShowTab, and used to restore the
        /// list selection when validation blocks a switch.
        /// </summary>
        private int previousCategory;

        /// <summary>
        /// Each panel is created once in the parameterless constructor and never replaced, so these
        /// getters keep returning the same instance.
        /// </summary>
        public ConnectionControl ConnectionControl
        {
            get {return connectionControl;}
        }

        public EmailControl EmailControl
        {
            get {return emailControl;}
        }

        public AccountControl AccountControl
        {
            get {return accountControl;}
        }

        public OptionsControl OptionsControl
        {
            get {return optionsControl;}
        }

        public DownloadControl DownloadControl
        {
            get { return this.downloadControl; }
        }

        public UploadControl UploadControl
        {
            get { return uploadControl; }
        }

        public App App 
        { 
            get { return _app; }
        }

        public User User 
        { 
            get { return _user; }
        }

        public UserSettings UserSettings
        {
            get { return _userSettings; }
        }

        public HostSettings HostSettings
        {
            get { return _hostSettings; }
        }

        public Control VisibleControl
        {
            get { return _visibleControl; }
        }


        // CONSTRUCTOR(S)
        //----------------------------------------------------------------------

        public OptionsDialog(App app, User user, UserSettings us, HostSettings hs) : this()
        {
            // The fields are stored before the Init calls, so a panel reading App, User or the
            // settings from the dialog during Init gets these objects rather than null.
            this._app        = app;
            this._user       = user;
            this._userSettings     = us;
            this._hostSettings     = hs;

            optionsControl.Init(this);
            connectionControl.Init(this);
            emailControl.Init(this);
            accountControl.Init(this);
            downloadControl.Init(this);
            uploadControl.Init(this);
        }

        private System.ComponentModel.IContainer components = null;

		public OptionsDialog()
        {
            InitializeComponent();

            EnableOK();
            // The left button closes with DialogResult.Yes, which OnClosing treats as the Help
            // request rather than a real close.
            EnableButton(Buttons.Left, "&Help", DialogResult.Yes);

            if (!DesignMode)
            {
                this.optionsControl = new OptionsControl();
                this.connectionControl = new ConnectionControl();
                this.emailControl = new EmailControl();
                this.accountControl = new AccountControl();
                this.downloadControl = new DownloadControl();
                this.uploadControl = new UploadControl();

                // Every panel is added hidden and docked to fill the placeholder, so all six
                // overlap and only ShowPanel decides which one shows.
                this.InitPanel(this.optionsControl);
                this.InitPanel(this.connectionControl);
                this.InitPanel(this.emailControl);
                this.InitPanel(this.accountControl);
                this.InitPanel(this.downloadControl);
                this.InitPanel(this.uploadControl);
                // The list must be filled before ShowTab runs, because ShowTab sets SelectedIndex
                // from the enum value and that index has to exist.
                this.PopulateCategories();
                // ShowTab shows the Account panel and then sets SelectedIndex to 0; the resulting
                // SelectedIndexChanged reaches OnCategoryChanged, which finds Account already
                // visible and stops in ShowAccount.
                this.ShowTab(Tab.account);
            }
        }

        protected void PopulateCategories()
        {
            categoryList.BeginUpdate();
         
            // Items are added in the enum's order: Account 0, Email 1, Alerts for options 2,
            // Advanced for connection 3, Downloads 4, Uploads 5. Casting between list index and
            // Tab depends on this, so a new category needs matching enum value and list position.
            CategoryClass cc = new CategoryClass();     
            
            cc.displayText = "Account";   
            cc.Category = Tab.account;          
            cc.image = Resources.Manager.GetBitmap("ButtonsCATaccount.png");
            this.categoryList.Items.Add(cc);

            cc = new CategoryClass();     
            cc.displayText = "Email";   
            cc.Category = Tab.email;          
            cc.image = Resources.Manager.GetBitmap("ButtonsCATemail.png");
            this.categoryList.Items.Add(cc);

            cc = new CategoryClass();     
            cc.displayText = "Alerts";   
            cc.Category = Tab.options;          
            cc.image = Resources.Manager.GetBitmap("ButtonsCATalerts.png");
            this.categoryList.Items.Add(cc);

            cc = new CategoryClass();     
            cc.displayText = "Advanced";   
            cc.Category = Tab.connection;          
            cc.image = Resources.Manager.GetBitmap("ButtonsCATadvanced.png");
            this.categoryList.Items.Add(cc);

            cc = new CategoryClass();     
            cc.displayText = "Downloads";   
            cc.Category = Tab.downloads;          
            cc.image = Resources.Manager.GetBitmap("ButtonsCATdown.png");
            this.categoryList.Items.Add(cc);

            cc = new CategoryClass();     
            cc.displayText = "Uploads";   
            cc.Category = Tab.upload;          
            cc.image = Resources.Manager.GetBitmap("ButtonsCATupload.png");
            this.categoryList.Items.Add(cc);

            categoryList.EndUpdate();
        }

        // Public Members
        //----------------------------------------------------------------------

        public void ShowTab(Tab tab)
        {
            switch (tab)
            {
                case Tab.account:
                    ShowPanel(accountControl);
                    break;
                case Tab.options:
                    ShowPanel(optionsControl);
                    break;
                case Tab.connection:
                    ShowPanel(connectionControl);
                    break;
                case Tab.email:
                    ShowPanel(emailControl);
                    break;
                case Tab.downloads:
                    ShowPanel(this.downloadControl);
                    break;
                case Tab.upload:
                    ShowPanel(uploadControl);
                    break;
            }

            // The panel is shown before the selection changes, so when this raises
            // SelectedIndexChanged, _visibleControl already matches and the Show helper returns
            // without calling ShowTab again.
            categoryList.SelectedIndex = (int)tab;
            // Records this tab as the last good selection for OnCategoryChanged to fall back to.
            previousCategory = ((int)tab);
        }

        void InitPanel(Control c)
        {
            c.Visible = false;
            this.panelPlaceholder.Controls.Add(c);
            c.Dock = DockStyle.Fill;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
        
        protected void ShowPanel(Control c)
        {
            // Layout is suspended on both the form and the placeholder so the six Visible changes
            // are laid out once on resume rather than after each one.
            SuspendLayout();
            this.panelPlaceholder.SuspendLayout();

            // When c is one of the six panels exactly one ends up visible; any other control would
            // leave all six hidden.
            this.optionsControl.Visible          = (c == this.optionsControl);
            this.connectionControl.Visible       = (c == this.connectionControl);
            this.emailControl.Visible            = (c == this.emailControl);
            this.accountControl.Visible          = (c == this.accountControl);
            this.uploadControl.Visible           = (c == this.uploadControl);
            this.DownloadControl.Visible         = (c == this.DownloadControl);
            _visibleControl = c;

            this.panelPlaceholder.ResumeLayout();
            ResumeLayout();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.panelPlaceholder = new Panel();
            this.categoryGroupBox = new Grouper.CustomControls.GrouperBox();
            this.categoryList = new ListBox();
            this.label3 = new Label();
            this.categoryGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPlaceholder
            // 
            this.panelPlaceholder.BackColor = Color.Transparent;
            this.panelPlaceholder.Dock = DockStyle.Fill;
            this.panelPlaceholder.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((Byte)(0)));
            this.panelPlaceholder.Location = new Point(149, 12);
            this.panelPlaceholder.Name = "panelPlaceholder";
            this.panelPlaceholder.Size = new Size(325, 449);
            this.panelPlaceholder.TabIndex = 5;
            this.panelPlaceholder.TabStop = true;
            // 
            // categoryGroupBox
            // 
            this.categoryGroupBox.BackColor = Color.Transparent;
            this.categoryGroupBox.BorderColor = Color.FromArgb(28, 49, 92);
            this.categoryGroupBox.Controls.Add(this.categoryList);
            this.categoryGroupBox.Dock = DockStyle.Left;
            this.categoryGroupBox.Font = new Font("Arial", 13F, FontStyle.Bold, GraphicsUnit.Pixel, ((Byte)(0)));
            this.categoryGroupBox.ForeColor = Color.FromArgb(28, 49, 92);
            this.categoryGroupBox.Location = new Point(12, 12);
            this.categoryGroupBox.Name = "categoryGroupBox";
            this.categoryGroupBox.Size = new Size(131, 449);
            this.categoryGroupBox.TabIndex = 256;
            this.categoryGroupBox.Text = "Category";
            // 
            // categoryList
            // 
            this.categoryList.BackColor = Color.White;
            this.categoryList.BorderStyle = BorderStyle.None;
            this.categoryList.DrawMode = DrawMode.OwnerDrawVariable;
            this.categoryList.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((Byte)(0)));
            this.categoryList.ForeColor = Color.FromArgb(28, 49, 92);
            this.categoryList.ItemHeight = 25;
            this.categoryList.Location = new Point(7, 28);
            this.categoryList.Name = "categoryList";
            this.categoryList.Size = new Size(117, 244);
            this.categoryList.TabIndex = 7;
            this.categoryList.MeasureItem += new MeasureItemEventHandler(this.OnMeasureItemCategories);
            this.categoryList.DrawItem += new DrawItemEventHandler(this.OnDrawItemCategories);
            this.categoryList.SelectedIndexChanged += new EventHandler(this.OnCategoryChanged);
            // 
            // label3
            // 
            this.label3.Dock = DockStyle.Left;
            this.label3.Location = new Point(143, 12);
            this.label3.Name = "label3";
            this.label3.Size = new Size(6, 449);
            this.label3.TabIndex = 1005;
            // 
            // OptionsDialog
            //             
            this.AutoScaleBaseSize = new Size(7, 15);
            this.ClientSize = new Size(486, 509);
            this.Controls.Add(this.panelPlaceholder);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.categoryGroupBox);
            this.Font = new Font("Arial", 13F, FontStyle.Bold, GraphicsUnit.Pixel, ((Byte)(0)));
            this.ForeColor = Color.FromArgb(28, 49, 92);
            this.MaximizeBox = false;
            this.MaximumSize = new Size(504, 520);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(504, 520);
            this.Name = "OptionsDialog";
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "Grouper Options";
            this.Controls.SetChildIndex(this.categoryGroupBox, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.panelPlaceholder, 0);
            this.categoryGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        #region Overrides

        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handler runs first so a cancel set by other Closing handlers is honoured
            // before the checks here.
            base.OnClosing (e);
            if (e.Cancel == true) return;
            
            // Cancel always kills the form, no validation
            if (DialogResult == DialogResult.Cancel) return;

            // Help button should open the browser and stop the form from closing
            if (DialogResult == DialogResult.Yes)
            {
                App.AppInstance.Commands.BrowseSiteCommand("support/faq.aspx#optionsinfo");
                // Cancelling keeps the dialog open after the support page has been requested.
                e.Cancel = true;
                return;
            }
            
            // must be OK, validate
            e.Cancel = !ValidateCurrentPanel();     
        }


        /// <summary>
        /// Only the visible panel is checked: any panel the user moved away from passed this same
        /// check then, because OnCategoryChanged refuses to switch otherwise.
        /// </summary>
        bool ValidateCurrentPanel()
        {
            // there may not be a visible panel yet...
            if (_visibleControl == null) return true;
            
            // return true if no controls were invalid.  false otherwise            
            Validator result = Validator.AllValid(this._visibleControl, true);
            // A null result means no invalid control was found in the panel.
            return (result == null);
        }

        #endregion
        
        #region Helpers
        
        /// <summary>
        /// OwnerDrawVariable makes the list ask for each row's size; every row gets the full list
        /// width and 27 pixels of height.
        /// </summary>
        void OnMeasureItemCategories(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            e.ItemWidth = this.categoryList.Width;
            e.ItemHeight = kIMAGE_SIZE;
        }

        void OnDrawItemCategories(object sender, DrawItemEventArgs e)
        {
            // this draws the background color if we dont return
            if ((e.Index < 0) ||
                (e.Index >= this.categoryList.Items.Count))
                return;

            // Grab the Item
            CategoryClass item = this.categoryList.Items[e.Index] as CategoryClass;

            // Text Pad is Bounds Shifted to the right by the height of the icon
            Rectangle r2 = new Rectangle(e.Bounds.Left + kIMAGE_SIZE, e.Bounds.Top, e.Bounds.Width - kIMAGE_SIZE, e.Bounds.Height);

            // Draw normal background
            using (SolidBrush b = new SolidBrush(categoryList.BackColor))
                e.Graphics.FillRectangle(b, e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);

            // Top of the icon so it sits vertically centred, one pixel low: for a 27-pixel row and
            // a 23-pixel icon, y = Top + 13 - 11 + 1 = Top + 3.
            int y = (e.Bounds.Y + (e.Bounds.Height / 2) - (item.image.Height / 2)) + 1;

            if((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                // The bar spans the full row width but only 23 pixels high from y, so with y = Top
                // + 3 it covers Top + 3 to Top + 26; angle 0 makes the gradient run left to right
                // from the list background to the orange selection colour.
                Rectangle r = new Rectangle(e.Bounds.X, y, e.Bounds.Width, (kIMAGE_HEIGHT));
                using (LinearGradientBrush b = new LinearGradientBrush(r, categoryList.BackColor, UIPalette.Singleton.OrangeSelection, (float)0.0, false))
                    e.Graphics.FillRectangle(b, r);
            }


            // Draw the Icon if available
            // While Select extends the full item WIDTH, the icon gets centered vertically
            if(item.image != null)
            {
                // Drawn one pixel in from the left at its own size, with the same vertical
                // centring used for y above.
                e.Graphics.DrawImageUnscaled(item.image,
                    e.Bounds.X + 1,
                    (e.Bounds.Y) + (e.Bounds.Height / 2) - (item.image.Height / 2) + 1);
            }

            // Rock the text to the new Back Color
            using (StringFormat format = StringFormat.GenericTypographic.Clone() as StringFormat)
            {
                // Centres the text vertically in r2, which starts 27 pixels in: for a
                // 117-pixel-wide row the text gets the remaining 90 pixels.
                format.LineAlignment = StringAlignment.Center;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                e.Graphics.DrawString(item.displayText, this.categoryList.Font, Brushes.Black, r2, format);
            }
        }

        void OnCategoryChanged(object sender, EventArgs e)
        {
            // A negative index means nothing is selected, so there is no panel to switch to.
            if (categoryList.SelectedIndex < 0) return;

            // Kill it if there is an error
            if (!ValidateCurrentPanel())
            {
                // Restoring the previous index keeps the highlight on the panel that is still
                // shown, so the user can correct its invalid entries.
                categoryList.SelectedIndex = previousCategory;
                return;
            }
            
            // The selected index is cast straight to Tab, which depends on the list order set in
            // PopulateCategories.
            switch((Tab)categoryList.SelectedIndex)
            {
                case Tab.account:    
                    this.ShowAccount();
                    break;              
                case Tab.connection: 
                    this.ShowConnection();
                    break;
                case Tab.options:    
                    this.ShowOptions();
                    break;
                case Tab.downloads:  
                    this.ShowDownload();
                    break;
                case Tab.email:      
                    this.ShowEmail();
                    break;
                case Tab.upload:     
                    this.ShowUpload();
                    break;
            }
        }

        /// <summary>
        /// Each Show helper returns early when its panel is already visible; this is what ends the
        /// cycle when ShowTab's own SelectedIndex change re-enters OnCategoryChanged.
        /// </summary>
        void ShowOptions()
        {
            if (this._visibleControl == this.optionsControl)
                return;
            
            this.ShowTab(Tab.options);
        } 

        void ShowEmail()
        {
            if (this._visibleControl == this.emailControl)
                return;
           
            this.ShowTab(Tab.email);
        } 

        void ShowDownload()
        {
            if (this._visibleControl == this.downloadControl)
                return;
           
            this.ShowTab(Tab.downloads);
        }

        void ShowUpload()
        {
            if (this._visibleControl == this.uploadControl)
                return;
           
            this.ShowTab(Tab.upload);
        }

        void ShowConnection()
        {
            if (this._visibleControl == this.connectionControl)
                return;
            
            this.ShowTab(Tab.connection);
        }

        void ShowAccount()
        {
            if (this._visibleControl == this.accountControl)
                return;
            
            this.ShowTab(Tab.account);
        }
        #endregion
        
        #region Public Enums

        /// <summary>
        /// The numeric values, 0 to 5 in this order, are used as list indexes by ShowTab and
        /// OnCategoryChanged.
        /// </summary>
        public enum Tab
        {
            account, email, options, connection, downloads, upload
        }

        #endregion
    }

    /// <summary>
    /// One entry of the category list: the tab it selects, its label and its icon.
    /// </summary>
    public class CategoryClass 
    {
        public OptionsDialog.Tab Category;
        public string displayText;
        public Image image;      

        /// <summary>
        /// Gives the ListBox the label as the item's text wherever the list shows items through
        /// ToString rather than the owner-draw handler.
        /// </summary>
        public override string ToString()
        {
            return this.displayText;
        }
    }
}
