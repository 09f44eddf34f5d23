/*
 * Hosts a two-pane wizard page for sharing files with a group. The left pane browses the local
 * computer, the right pane browses one group's shares, and a combo box picks that group. The Share
 * button passes the left pane's selected paths to the right-pane browser. Changing the group
 * re-browses its membership and decides whether the Tell Your Friends button appears. `_mapGroups`
 * links each combo entry's text back to its Group object; the selected-group property, the item
 * drawing and the group change all read it. The third wizard button either advances to another
 * page or closes the dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Grouper.Sharing;
using Grouper.Sharing.Utils;
using BriraRex.Forms;
using BriraRex.Core;
using Grouper.CustomControls;
using Grouper.Network;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.IO;
using IWshRuntimeLibrary;

namespace BriraRex.Wizards
{
	public class ShareControl : BriraRex.Wizards.WizardControl
    {
        [DllImport("shell32", EntryPoint = "SHFindFiles")]
        internal static extern int SHFindFiles(IntPtr p1, IntPtr p2);

        private Grouper.CustomControls.ShareBrowser shareBrowser;
        private Grouper.CustomControls.PrimaryPanel primaryPanel1;
        private Grouper.CustomControls.MyComputerBrowser localBrowser;
        private Grouper.CustomControls.GrouperBox localPanel;
        private Grouper.CustomControls.TextRegion textRegion1;
        private Grouper.CustomControls.GrouperBox sharePanel;
        private Grouper.CustomControls.BitmapButton bitmapButton1;
        private Grouper.CustomControls.BitmapButton bitmapButton2;
        private System.Windows.Forms.ComboBox _cboxGroups;
        private Grouper.CustomControls.VSplitter vSplitter;
        private System.Windows.Forms.CheckBox filterCheckbox;
        private System.Windows.Forms.CheckBox smallCheckbox;
        private BitmapButton clearAllButton;
        private ListControlEmbellisher groupNameEmbellisher;
        /// <summary>
        /// Looks up the combo's current text in `_mapGroups`. A Hashtable returns null for a key it
        /// doesn't hold, so callers must allow for a null group.
        /// </summary>
        public Grouper.Network.Group SelectedGroup { get { return (Grouper.Network.Group)_mapGroups[_cboxGroups.SelectedItem]; } }
        private BitmapButton announceButton;
        private BitmapPanel sPanel;
        private LinkLabel advancedLabel;
        private RoundPanelBase roundPanelBase1;
        private RoundPanelBase roundPanelBase2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Maps a group name, which is the text shown in `_cboxGroups`, to its Group.
        /// `ConfigureGroups` rebuilds it along with the combo items.
        /// </summary>
        private Hashtable _mapGroups = new Hashtable();

        public ShareControl(App app, User me, Group defGroup, bool showClose)
            : base(app, me, defGroup)
		{		
            // Protect us from stupid FPU errors
            App.FixFPU();

			// Required for Windows Form Designer support
			InitializeComponent();

            Resizable = true;
            MaxSize = Size.Empty;
            CaptionID = "HdrSYF.png";

            App = app;
            User = me;
            _showClose = showClose;

			// call local function to setup group boxes
			ConfigureGroups( defGroup );

            filterCheckbox.Checked = localBrowser.Filtering;

            Title = "Share Browser";

            // These images are read by `OnGetItemForGroupName` when combo items are drawn, and are
            // disposed in `Dispose`.
            groupImage = Resources.Manager.GetBitmap("EbtnGroupOnline.png");
            groupOwnerImage = Resources.Manager.GetBitmap("EbtnGroupLeaderOn.png");

            shareBrowser.ConfigureButtons(ShareBrowser.ButtonMode.Minimal);
		}

        protected override void Wizard_ButtonClickEvent(object sender, BriraRex.Wizards.WizardWindow.ButtonClickEventArgs e)
        {
            switch(e.DialogButtons)
            {
                // B3 is the third button, the one `WizardWindow` configures as Close or Next.
                // Cancel is set first, so the page stays open when `OkToClose` declines.
                case WizardWindow.DialogButtons.B3:
                    e.Cancel = true;
                    if (!OkToClose())
                        break;

                    Group selectedGroup = this.SelectedGroup;
                    Grouper.Sharing.UserSettings settings = App.SharingManager.GetUserSettings(User);

                    // A shared video takes priority: if the user's settings allow the upload
                    // dialog, the next page is the video upload search. Otherwise it is the group
                    // profile, or the dialog closes when the page was opened with a Close button.
                    if (shareBrowser.SharedVideo && settings.ShowVideoUploadDialog)
                        this.WizardWindow.PageControl = new UploadVideoSearch(App.AppInstance, selectedGroup);
                    else
                    {
                        if (ShowClose == false)
                            this.WizardWindow.PageControl = new GroupProfileControl(selectedGroup);
                        else
                            this.WizardWindow.DialogResult = System.Windows.Forms.DialogResult.OK;
                    }

                    break;
            }
        }

        private bool _showClose = false;
        public bool ShowClose
        {
            get { return _showClose; }
        }

        public override WizardWindow WizardWindow
        {
            set
            {
                base.WizardWindow = value;
                // Only the third slot is enabled and labelled. The first two are given the same
                // all-off configuration.
                WizardButtonConfig[] cfg = new WizardButtonConfig[3];
                cfg[0] = new WizardButtonConfig(false, false, 0, null, false, false, false);
                cfg[1] = new WizardButtonConfig(false, false, 0, null, false, false, false);

                if(_showClose == true)
                    cfg[2] = new WizardButtonConfig(true, true, System.Windows.Forms.DialogResult.None, "&Close", true, true, false);
                else
                    cfg[2] = new WizardButtonConfig(true, true, System.Windows.Forms.DialogResult.None, "&Next", false, true, false);

                value.ConfigureWizardButtons(cfg);
            }
        }        
        
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

            // The two bitmaps are released whatever `disposing` is, after the container's
            // components.
            if (groupImage != null) groupImage.Dispose();
            if (groupOwnerImage != null) groupOwnerImage.Dispose();

			base.Dispose( disposing );
		}

        protected void ConfigureGroups(Group defGroup)
        {
            // configure available groups
            _mapGroups = new Hashtable();
            _cboxGroups.Items.Clear();
            _cboxGroups.Sorted = true;

            foreach (Group group in User.Groups)
            {
                _mapGroups[group.Name] = group;
                int sel = _cboxGroups.Items.Add(group.Name);
                // Setting `SelectedIndex` raises `SelectedIndexChanged`, which also resets history
                // and browses the group.
                if (defGroup != null && defGroup.ID == group.ID)
                    _cboxGroups.SelectedIndex = sel;
            }

            // now that we have addded controls, we want to 
            // position and search
            if (_mapGroups.Count > 0)
            {
                // With no default group, the first sorted entry is chosen. With a default that
                // isn't among the user's groups, nothing is preselected before browsing.
                if (defGroup == null)
                    _cboxGroups.SelectedIndex = 0;

                shareBrowser.BrowseMembership(User, SelectedGroup);
            }
        }

        protected PointF NormalizePoint(Control c, Point p)
        {
            // Converts `p` from `c`'s coordinates to a fraction of the top-level client area. For
            // example, a point at client (300,150) in a 600x300 window gives (0.5, 0.5).
            Point pc = TopLevelControl.PointToClient(c.PointToScreen(p));
            return new PointF((float)pc.X / TopLevelControl.ClientRectangle.Width, (float)pc.Y / TopLevelControl.ClientRectangle.Height);
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.shareBrowser = new Grouper.CustomControls.ShareBrowser();
            this.primaryPanel1 = new Grouper.CustomControls.PrimaryPanel();
            this.clearAllButton = new Grouper.CustomControls.BitmapButton();
            this.localBrowser = new Grouper.CustomControls.MyComputerBrowser();
            this.localPanel = new Grouper.CustomControls.GrouperBox();
            this.smallCheckbox = new System.Windows.Forms.CheckBox();
            this.filterCheckbox = new System.Windows.Forms.CheckBox();
            this.textRegion1 = new Grouper.CustomControls.TextRegion();
            this.roundPanelBase1 = new Grouper.CustomControls.RoundPanelBase();
            this.bitmapButton1 = new Grouper.CustomControls.BitmapButton();
            this.sharePanel = new Grouper.CustomControls.GrouperBox();
            this.roundPanelBase2 = new Grouper.CustomControls.RoundPanelBase();
            this.bitmapButton2 = new Grouper.CustomControls.BitmapButton();
            this.announceButton = new Grouper.CustomControls.BitmapButton();
            this._cboxGroups = new System.Windows.Forms.ComboBox();
            this.vSplitter = new Grouper.CustomControls.VSplitter();
            this.groupNameEmbellisher = new Grouper.CustomControls.ListControlEmbellisher(this.components);
            this.sPanel = new Grouper.CustomControls.BitmapPanel();
            this.advancedLabel = new System.Windows.Forms.LinkLabel();
            this.primaryPanel1.SuspendLayout();
            this.localPanel.SuspendLayout();
            this.roundPanelBase1.SuspendLayout();
            this.sharePanel.SuspendLayout();
            this.roundPanelBase2.SuspendLayout();
            this.SuspendLayout();
            //
            // shareBrowser
            //
            this.shareBrowser.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.shareBrowser.BackColor = Color.Black;
            this.shareBrowser.CurrentFolder = null;
            this.shareBrowser.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shareBrowser.ForeColor = System.Drawing.Color.Black;
            this.shareBrowser.LeftMenuActive = false;
            this.shareBrowser.Location = new System.Drawing.Point(8, 58);
            this.shareBrowser.Name = "shareBrowser";
            this.shareBrowser.RollOver = false;
            this.shareBrowser.ShowGlog = false;
            this.shareBrowser.ShowSearch = false;
            this.shareBrowser.ShowWatermark = false;
            this.shareBrowser.Size = new System.Drawing.Size(274, 204);
            this.shareBrowser.SliderVisible = true;
            this.shareBrowser.TabIndex = 1;
            this.shareBrowser.Text = "Share Browser";
            this.shareBrowser.TooltipText = "";
            //
            // primaryPanel1
            //
            this.primaryPanel1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.primaryPanel1.Controls.Add(this.clearAllButton);
            this.primaryPanel1.Controls.Add(this.localBrowser);
            this.primaryPanel1.Location = new System.Drawing.Point(8, 58);
            this.primaryPanel1.Name = "primaryPanel1";
            this.primaryPanel1.Size = new System.Drawing.Size(266, 206);
            this.primaryPanel1.TabIndex = 1;
            this.primaryPanel1.Text = "My Computer";
            //
            // clearAllButton
            //
            this.clearAllButton.BackColor = System.Drawing.Color.Transparent;
            this.clearAllButton.ForceDown = false;
            this.clearAllButton.Location = new System.Drawing.Point(7, 3);
            this.clearAllButton.Name = "clearAllButton";
            this.clearAllButton.PictureID = "DbtnUnSelectAll.png";
            this.clearAllButton.Size = new System.Drawing.Size(14, 14);
            this.clearAllButton.TabIndex = 0;
            this.clearAllButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.clearAllButton.TooltipText = "Clear Selections";
            this.clearAllButton.UserClicked += new System.EventHandler(this.OnClearAllSelectionsOnMyComputer);
            //
            // localBrowser
            //
            this.localBrowser.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.localBrowser.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(248)))), ((int)(((byte)(252)))));
            this.localBrowser.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.localBrowser.Filtering = true;
            this.localBrowser.FoldersOnly = false;
            this.localBrowser.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.localBrowser.ForeColor = System.Drawing.Color.Black;
            this.localBrowser.Indent = 1;
            this.localBrowser.Location = new System.Drawing.Point(2, 18);
            this.localBrowser.MultiSelect = true;
            this.localBrowser.Name = "localBrowser";
            this.localBrowser.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
                                                                                      new System.Windows.Forms.TreeNode("Desktop", 2, 0, new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                new System.Windows.Forms.TreeNode("My Computer", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                         new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("My Documents", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                          new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("1.6.diff"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("clv", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                 new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("CustDrawListView_src", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                              new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("Dream Factory"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("Grouper", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                     new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("grouper com on H1 seems to be broken.msg"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("gscroll.diff"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("I.D.M. Tranceponder"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("jpegsrc.v6b", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                         new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("logo[1].gif"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("Pat Example\' Weblog - TargetingEverettWithWhidbey"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("MasterPages", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                        new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("philosomatika"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("PowerCollections", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                          new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("stats.aspx"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("The SDP Multimedia website for ASF download and MMS protocol specification"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("virtuallistview", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                        new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("web.diff"),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("XmlSerializerPreCompiler", new System.Windows.Forms.TreeNode[] {
                                                                                                                                                                                                                                                                                     new System.Windows.Forms.TreeNode("DUMMYNODE")}),
                                                                                                                                                                                new System.Windows.Forms.TreeNode("XP Pro SP1 Hard Disk.vhd")})});
            this.localBrowser.ShowLines = false;
            this.localBrowser.ShowRootLines = false;
            this.localBrowser.Size = new System.Drawing.Size(262, 185);
            this.localBrowser.SmallIcons = true;
            this.localBrowser.TabIndex = 1;
            //
            // localPanel
            //
            this.localPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left);
            this.localPanel.Controls.Add(this.smallCheckbox);
            this.localPanel.Controls.Add(this.filterCheckbox);
            this.localPanel.Controls.Add(this.textRegion1);
            this.localPanel.Controls.Add(this.primaryPanel1);
            this.localPanel.Controls.Add(this.roundPanelBase1);
            this.localPanel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.localPanel.ForeColor = System.Drawing.Color.Black;
            this.localPanel.Location = new System.Drawing.Point(0, 0);
            this.localPanel.Name = "localPanel";
            this.localPanel.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.localPanel.OutlineWidth = 1F;
            this.localPanel.Radius = 6;
            this.localPanel.Size = new System.Drawing.Size(282, 307);
            this.localPanel.TabIndex = 0;
            this.localPanel.Text = "My Computer";
            //
            // smallCheckbox
            //
            this.smallCheckbox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.smallCheckbox.BackColor = Color.FromArgb(248, 248, 248);
            this.smallCheckbox.Checked = true;
            this.smallCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.smallCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.smallCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.smallCheckbox.ForeColor = System.Drawing.Color.Black;
            this.smallCheckbox.Location = new System.Drawing.Point(9, 285);
            this.smallCheckbox.Name = "smallCheckbox";
            this.smallCheckbox.Size = new System.Drawing.Size(95, 16);
            this.smallCheckbox.TabIndex = 3;
            this.smallCheckbox.Text = "Small Icons";
            this.smallCheckbox.CheckedChanged += new System.EventHandler(this.OnSmallIconChange);
            //
            // filterCheckbox
            //
            this.filterCheckbox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.filterCheckbox.BackColor = Color.FromArgb(248, 248, 248);
            this.filterCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.filterCheckbox.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.filterCheckbox.ForeColor = System.Drawing.Color.Black;
            this.filterCheckbox.Location = new System.Drawing.Point(9, 269);
            this.filterCheckbox.Name = "filterCheckbox";
            this.filterCheckbox.Size = new System.Drawing.Size(64, 15);
            this.filterCheckbox.TabIndex = 2;
            this.filterCheckbox.Text = "Filter";
            this.filterCheckbox.CheckedChanged += new System.EventHandler(this.OnFilterChange);
            //
            // textRegion1
            //
            this.textRegion1.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.textRegion1.BackColor = System.Drawing.Color.Transparent;
            this.textRegion1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.textRegion1.ForeColor = System.Drawing.Color.Black;
            this.textRegion1.HAlign = System.Drawing.StringAlignment.Near;
            this.textRegion1.HoverFont = null;
            this.textRegion1.ImageBorder = 2;
            this.textRegion1.ImageSize = new System.Drawing.Size(0, 0);
            this.textRegion1.IsTextBitmapped = false;
            this.textRegion1.Location = new System.Drawing.Point(8, 20);
            this.textRegion1.Name = "textRegion1";
            this.textRegion1.RollOver = false;
            this.textRegion1.Size = new System.Drawing.Size(266, 33);
            this.textRegion1.StringTrimming = System.Drawing.StringTrimming.Character;
            this.textRegion1.TabIndex = 0;
            this.textRegion1.TabStop = false;
            this.textRegion1.Text = "Select the files you wish to share and then click the Share button";
            this.textRegion1.TextColor = System.Drawing.Color.Black;
            this.textRegion1.TextColorShadow = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.textRegion1.TextColorShadowHover = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            //
            // roundPanelBase1
            //
            this.roundPanelBase1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.roundPanelBase1.BackColor = System.Drawing.Color.Transparent;
            this.roundPanelBase1.Controls.Add(this.bitmapButton1);
            this.roundPanelBase1.ForeColor = Color.FromArgb(94, 121, 226);
            this.roundPanelBase1.Location = new Point(181, 267);
            this.roundPanelBase1.Name = "roundPanelBase1";
            this.roundPanelBase1.Radius = 6;
            this.roundPanelBase1.Size = new Size(94, 35);
            this.roundPanelBase1.TabIndex = 4;
            this.roundPanelBase1.TabStop = false;
            this.roundPanelBase1.Text = "";
            //
            // bitmapButton1
            //
            this.bitmapButton1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.bitmapButton1.BackColor = Color.Transparent;
            this.bitmapButton1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.bitmapButton1.ForceDown = false;
            this.bitmapButton1.ForeColor = System.Drawing.Color.Black;
            this.bitmapButton1.Location = new Point(4, 5);
            this.bitmapButton1.Name = "bitmapButton1";
            this.bitmapButton1.Size = new Size(84, 26);
            this.bitmapButton1.TabIndex = 0;
            this.bitmapButton1.Text = "&Share";
            this.bitmapButton1.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.bitmapButton1.TooltipText = "Share the selected items in the tree above";
            this.bitmapButton1.UserClicked += new System.EventHandler(this.OnShare);
            //
            // sharePanel
            //
            this.sharePanel.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.sharePanel.Controls.Add(this.roundPanelBase2);
            this.sharePanel.Controls.Add(this.announceButton);
            this.sharePanel.Controls.Add(this._cboxGroups);
            this.sharePanel.Controls.Add(this.shareBrowser);
            this.sharePanel.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.sharePanel.ForeColor = System.Drawing.Color.Black;
            this.sharePanel.Location = new System.Drawing.Point(293, 0);
            this.sharePanel.Name = "sharePanel";
            this.sharePanel.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.sharePanel.OutlineWidth = 1F;
            this.sharePanel.Radius = 6;
            this.sharePanel.Size = new System.Drawing.Size(291, 307);
            this.sharePanel.TabIndex = 1;
            this.sharePanel.Text = "Group";
            //
            // roundPanelBase2
            //
            this.roundPanelBase2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.roundPanelBase2.BackColor = System.Drawing.Color.Transparent;
            this.roundPanelBase2.Controls.Add(this.bitmapButton2);
            this.roundPanelBase2.ForeColor = Color.FromArgb(233, 170, 97);
            this.roundPanelBase2.Location = new Point(191, 267);
            this.roundPanelBase2.Name = "roundPanelBase2";
            this.roundPanelBase2.Radius = 6;
            this.roundPanelBase2.Size = new Size(94, 35);
            this.roundPanelBase2.TabIndex = 3;
            this.roundPanelBase2.TabStop = false;
            this.roundPanelBase2.Text = "";
            //
            // bitmapButton2
            //
            this.bitmapButton2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.bitmapButton2.BackColor = System.Drawing.Color.Transparent;
            this.bitmapButton2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.bitmapButton2.ForceDown = false;
            this.bitmapButton2.ForeColor = System.Drawing.Color.Black;
            this.bitmapButton2.Location = new Point(4, 5);
            this.bitmapButton2.Name = "bitmapButton2";
            this.bitmapButton2.Size = new Size(84, 26);
            this.bitmapButton2.TabIndex = 0;
            this.bitmapButton2.Text = "&UnShare";
            this.bitmapButton2.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.bitmapButton2.TooltipText = "Unshare the selected items";
            this.bitmapButton2.UserClicked += new System.EventHandler(this.OnUnshare);
            //
            // announceButton
            //
            this.announceButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.announceButton.BackColor = System.Drawing.Color.Transparent;
            this.announceButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.announceButton.ForceDown = false;
            this.announceButton.ForeColor = System.Drawing.Color.Black;
            this.announceButton.Location = new Point(6, 271);
            this.announceButton.Name = "announceButton";
            this.announceButton.Size = new Size(125, 26);
            this.announceButton.TabIndex = 2;
            this.announceButton.Text = "&Tell Your Friends";
            this.announceButton.TextColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.announceButton.UserClicked += new System.EventHandler(this.OnAnnounce);
            //
            // _cboxGroups
            //
            this._cboxGroups.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this._cboxGroups.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this._cboxGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboxGroups.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this._cboxGroups.ForeColor = System.Drawing.Color.Black;
            this._cboxGroups.Location = new System.Drawing.Point(8, 27);
            this._cboxGroups.Name = "_cboxGroups";
            this._cboxGroups.Size = new System.Drawing.Size(275, 23);
            this._cboxGroups.TabIndex = 0;
            this._cboxGroups.SelectedIndexChanged += new System.EventHandler(this._cboxGroups_SelectedIndexChanged);
            //
            // vSplitter
            //
            this.vSplitter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.vSplitter.Cursor = Cursors.VSplit;
            this.vSplitter.Location = new System.Drawing.Point(283, 9);
            this.vSplitter.Name = "vSplitter";
            this.vSplitter.Size = new System.Drawing.Size(10, 296);
            this.vSplitter.Split = 283;
            this.vSplitter.TabIndex = 2;
            this.vSplitter.Text = "";
            this.vSplitter.Xmax = 2000;
            this.vSplitter.Xmin = 270;
            this.vSplitter.OnVSplitMove += new Grouper.CustomControls.VSplitter.OnVSplitMoved(this.OnVSplitMoved);
            //
            // groupNameEmbellisher
            //
            groupNameEmbellisher.ItemSize = new Size(23, 23);
            groupNameEmbellisher.ListControl = this._cboxGroups;
            groupNameEmbellisher.TextColor = System.Drawing.Color.Black;
            groupNameEmbellisher.GetItem += new Grouper.CustomControls.ListControlEmbellisher.OnGetItem(this.OnGetItemForGroupName);
            //
            // sPanel
            //
            this.sPanel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.sPanel.BackColor = System.Drawing.Color.Transparent;
            this.sPanel.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.TopLeft;
            this.sPanel.Location = new Point(8, 309);
            this.sPanel.Name = "sPanel";
            this.sPanel.PictureID = "DbtnSearchFinderIcon.png";
            this.sPanel.Size = new Size(29, 25);
            this.sPanel.TabIndex = 3;
            this.sPanel.TabStop = false;
            this.sPanel.Text = "";
            //
            // advancedLabel
            //
            this.advancedLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(170)))), ((int)(((byte)(97)))));
            this.advancedLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.advancedLabel.AutoSize = true;
            this.advancedLabel.BackColor = System.Drawing.Color.Transparent;
            this.advancedLabel.DisabledLinkColor = System.Drawing.Color.DimGray;
            this.advancedLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.advancedLabel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.advancedLabel.Location = new System.Drawing.Point(39, 313);
            this.advancedLabel.Name = "advancedLabel";
            this.advancedLabel.Size = new System.Drawing.Size(378, 17);
            this.advancedLabel.TabIndex = 4;
            this.advancedLabel.TabStop = true;
            this.advancedLabel.Text = "Need assistance tracking down your files (music, photos, etc.)?";
            this.advancedLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(94)))), ((int)(((byte)(121)))), ((int)(((byte)(226)))));
            this.advancedLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnShareFinderClicked);
            //
            // ShareControl
            //
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(223)))), ((int)(((byte)(223)))));
            this.Controls.Add(this.advancedLabel);
            this.Controls.Add(this.sPanel);
            this.Controls.Add(this.vSplitter);
            this.Controls.Add(this.localPanel);
            this.Controls.Add(this.sharePanel);
            this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "ShareControl";
            this.RequestedSize = new System.Drawing.Size(650, 450);
            this.Size = new System.Drawing.Size(585, 334);
            this.primaryPanel1.ResumeLayout(false);
            this.localPanel.ResumeLayout(false);
            this.roundPanelBase1.ResumeLayout(false);
            this.sharePanel.ResumeLayout(false);
            this.roundPanelBase2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Bounds are skipped while the form is minimized. At a width of 900, the splitter may
            // move between 270 and 480.
            if (TopLevelControl != null && (TopLevelControl as Form).WindowState != FormWindowState.Minimized)
            {
                vSplitter.Xmin = 270;
                vSplitter.Xmax = ClientRectangle.Width - 420;
                vSplitter.ContainerResized();
            }
        }

        protected override void OnLoad(EventArgs args)
		{
			base.OnLoad( args );

            try
            {
                this.Title = "Share Your Files";
                this.CaptionID = "HdrSYF.png";
                localBrowser.InitFolderTreeView();
            }
            catch (Exception)
            {
            }
		}

        private void OnUnshare(object sender, EventArgs e)
        {
            shareBrowser.UnshareSelection();
        }

        private void OnShare(object sender, System.EventArgs e)
        {
            if (localBrowser.SelectedTreeNodes.Count == 0)
            {
                EWM.MessageBox("Please select some files or folders to share first", "Selection Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The count of file items below the selected nodes is passed the limit 100. Reaching
            // 100 triggers the confirmation and is also passed on to `ShareFiles`.
            int wouldHaveAddedCount = Grouper.CustomControls.MyComputerBrowser.CountFileItemsRecursive(this.localBrowser.SelectedTreeNodes, 100);

            // Count files in subdir, sharing expands all directory shares...
            bool warned = (wouldHaveAddedCount >= 100);
            if (warned == true)
            {
                if (Grouper.CustomControls.EWM.MessageBox("You are about to share 100 or more items. Are you sure you want to proceed ?", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Cancel)
                    return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // Repaints the main window and this form before the share call, so the dialog's area
            // is redrawn while the wait cursor shows.
            BriraRex.Core.App.AppInstance.PrimaryWindow.Update();
            if (this.FindForm() != null)
                this.FindForm().Update();

            shareBrowser.ShareFiles(this.localBrowser.SelectedPaths, warned);
            // Selections are cleared after sharing, so `OkToClose` no longer warns about them.
            this.localBrowser.UnselectAllTreeNodes();

            Cursor.Current = Cursors.Default;
        }

        private void _cboxGroups_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // History is reset before browsing, so navigation doesn't return into the previous
            // group's folders.
            this.shareBrowser.ResetBrowserHistory();
            this.shareBrowser.BrowseMembership(User, SelectedGroup);

            announceButton.Visible = false;

            Group g = this.SelectedGroup;
            if (g == null)
                return;
            // A group with only one member hides the announce button.
            if (g.Users.Count == 1)
                return;

            // announcable?
            foreach (User u in g.Users)
            {
                // Another member qualifies only when both the CanReceive and GroupAnnounce flags
                // are set in their email settings. One such member is enough.
                if (u != User && (u.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.CanReceive) == Grouper.WebServiceClientUtils.EmailFlags.CanReceive &&
                    (u.EmailSettings & Grouper.WebServiceClientUtils.EmailFlags.GroupAnnounce) == Grouper.WebServiceClientUtils.EmailFlags.GroupAnnounce)
                {
                    announceButton.Visible = true;
                    break;
                }
            }
        }

        private void OnVSplitMoved(object sender, Rectangle left, Rectangle right)
        {
            // Only the X position and width follow the splitter; each panel keeps its top and
            // height.
            this.localPanel.SetBounds(left.X, this.localPanel.Top, left.Width, this.localPanel.Height, BoundsSpecified.All);
            this.sharePanel.SetBounds(right.X, this.sharePanel.Top, right.Width, this.sharePanel.Height, BoundsSpecified.All);

            Update();
        }

        private void OnFilterChange(object sender, EventArgs e)
        {
            this.localBrowser.Filtering = this.filterCheckbox.Checked;
        }

        private void OnSmallIconChange(object sender, EventArgs e)
        {
            this.localBrowser.SmallIcons = this.smallCheckbox.Checked;
        }

        private void OnClearAllSelectionsOnMyComputer(object sender, EventArgs e)
        {
            this.localBrowser.UnselectAllTreeNodes();
        }

        public bool OkToClose()
        {
            // Returns true when nothing is selected on the left. Otherwise the user must confirm
            // with OK to leave unshared selections behind.
            if (this.localBrowser.SelectedTreeNodes.Count > 0)
            {
                DialogResult res = Grouper.CustomControls.EWM.MessageBox("You have files selected in the 'My Computer' browser but those files will not be shared unless you click 'Share' button before closing this dialog.\nClick Ok to continue or Cancel to return to the Share Browser.", "Selected Files not Shared", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (res == System.Windows.Forms.DialogResult.OK)
                    return true;
                else
                    return false;
            }

            return true;
        }

        protected Bitmap groupImage;
        protected Bitmap groupOwnerImage;
        private void OnGetItemForGroupName(object sender, DrawItemEventArgs e, ref string s, ref Image i)
        {
            s = _cboxGroups.Items[e.Index].ToString();

            // The drawn item's text is the map key. A creator of the group gets the leader image;
            // every other case, including a missing group, gets the plain group image.
            Group g = _mapGroups[s] as Group;
            if (g != null && BriraRex.Core.App.AppInstance.CurrentUser.IsCreatorOf(g))
                i = groupOwnerImage;
            else
                i = groupImage;
        }

        private void OnAnnounce(object sender, EventArgs e)
        {
            EmailForm frm = new EmailForm();
            try
            {
                frm.EmailGroup(SelectedGroup, User, EmailForm.GroupCommunicationType.NewFilesShared);

                if (UIUtility.Singleton.ShowDialogSmart(frm) == DialogResult.OK)
                {
                    // Ticks are 100 ns, so 3,000,000,000 ticks is 300 seconds. The query starts
                    // five minutes back and is given a ten-minute span, and its link is appended
                    // only after the user confirms the email dialog.
                    DateTime telltime = new DateTime(DateTime.UtcNow.Ticks - 3000000000 /* go back 5 min */);
                    frm.Message = frm.Message + "\r\n\r\n" + GURLHelper.Create(new SharedBetweenQuery(telltime, new TimeSpan(0,10,0)), BriraRex.Core.App.AppInstance.CurrentUser, this.SelectedGroup, null);

                    frm.SendEmail();
                }
            }
            finally
            {
                // The form is disposed even if composing or sending throws.
                frm.Dispose();
            }
        }

        private void OnShareFinderClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SearchTypes searchType = SearchTypes.Pictures;

            Searcher ss = new Searcher(searchType, this.SelectedGroup);
            try
            {
                UIUtility.Singleton.ShowDialogSmart(ss);
                // Rebuilds the group list after the search dialog closes. It preselects the group
                // the searcher last shared to, or else keeps the current group.
                this.ConfigureGroups(ss.lastShareGroup == null ? this.SelectedGroup : ss.lastShareGroup);
            }
            finally
            {
                ss.Dispose();
            }
        }
	}
}
