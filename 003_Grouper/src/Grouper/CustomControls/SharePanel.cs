/*
 * A Windows Forms control that stacks two linked list panels, one of groups and one of members,
 * above a share browser, with a splitter between them. Selecting in the first panel repopulates
 * the second, and the combined selection decides what the browser shows: a group's members, a
 * user's groups, one user's membership in one group, or nothing. _rgPanels holds the two lists in
 * on-screen order, and SetGroupsFirst swaps it, so layout, selection handling and profile updates
 * all branch on GroupsFirst. The browser calls back to keep the lists in step with where it
 * navigated. Search-box events build a filter from the text plus a media-type query, and selection
 * handlers do nothing until HandleLogin has set _user.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriraRex.Forms;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using BriraRex.Browsing;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	public class SharePanel : UIBaseControl
	{
        #region Public
        // Snapshot state properties
        public SearchControl SearchControl { get { return Browser.SearchControl; } }

        public int Split
        {
            get { return hSplitter.Split; }
            set { hSplitter.Split = value; }
        }
        public bool GroupsFirst
        {
            get { return _fGroupsFirst; }
            set
            {
                // Returning early on an unchanged value matters because SetGroupsFirst repopulates
                // both panels, which would redo that work for no change.
                if (value == _fGroupsFirst)
                    return;
                SetGroupsFirst(value);
            }
        }

        public ShareBrowser Browser { get { return ctlBrowser; } }
        public MPanel MembersPanel { get { return ctlMembers; } }
        public Group SelectedGroup
        {
            // Returns null, and the setter ignores the value, while the groups panel does not
            // exist.
            get { return (ctlGroups == null) ? null : ctlGroups.SelectedGroup; }
            set
            {
                if (ctlGroups == null)
                    return;
                ctlGroups.SelectGroup(value);
            }
        }
        public User SelectedUser
        {
            get { return (ctlMembers == null) ? null : ctlMembers.SelectedUser; }
            set
            {
                if (ctlMembers == null)
                    return;
                ctlMembers.SelectUser(value);
            }
        }
        #endregion Public

        #region Private State

        /// <summary>
        /// Starts as groups-first; the constructor applies this through SetGroupsFirst(true).
        /// </summary>
        bool _fGroupsFirst = true;
        /// <summary>
        /// Index 0 is the left panel, whose selection drives the other; index 1 is the right one.
        /// Both entries are null until SetGroupsFirst first runs.
        /// </summary>
        private GMPanel[] _rgPanels;

        /// <summary>
        /// Last group passed to FireCurrGroupChangedEvent, so the selection handlers can raise that
        /// event only when the group object really changes.
        /// </summary>
        Group _groupSelected = null;

        /// <summary>
        /// Media-type query from the search panel; Query ANDs it in front of the text query.
        /// </summary>
        ISearchQuery _queryExtensions = null;

        /// <summary>
        /// Logged-in user, or null after logout; both selection handlers return at once while this
        /// is null.
        /// </summary>
        private User _user;
        #endregion Private State

        #region Public State Change
        //
        // state transition method
        //
        void SetGroupsFirst(bool fGroupsFirst)
        {
            _fGroupsFirst = fGroupsFirst;
            // Takes the item selected in the current right panel before the swap. That panel
            // becomes index 0, and the item is reselected there at the end. For example, with
            // groups first and member Bob selected, swapping puts members on the left with Bob
            // still selected. On the constructor's first call this is null.
            GItem gItemSaved = _rgPanels[1] == null ? null : _rgPanels[1].SingleSelectedItem;
            if (fGroupsFirst)
            {
                _rgPanels[0] = ctlGroups;
                _rgPanels[1] = ctlMembers;
                ctlGroups.TooltipText = "Displays your groups. Click on a group to display all group members in the next panel";
                ctlMembers.TooltipText = "Displays all members of the group selected in groups pane";
                swapButton.TooltipText = "Click here to swap the view to display members then groups";
            }
            else
            {
                _rgPanels[0] = ctlMembers;
                _rgPanels[1] = ctlGroups;
                ctlMembers.TooltipText = "Displays all the members that are in groups with you";
                ctlGroups.TooltipText = "Displays all the groups that you are in with the member selected in the member pane";
                swapButton.TooltipText = "Click here to swap the view to groups then members";
            }
            // In the designer the panels are ordered and given tooltips, but not populated.
            if (DesignMode)
                return;

            if (fGroupsFirst)
            {
                ctlMembers.ShowAll(true);
                // The groups list must be filled before SelectedGroup is read two lines below;
                // otherwise the members panel would be built from a stale or empty selection.
                ctlGroups.PopulateFromMember(_user);
                ctlGroups.ShowAll(false);
                ctlMembers.PopulateFromGroup(ctlGroups.SelectedGroup);
                ctlGroups.Text = "Your Groups";
                ctlMembers.Text = "Members";
            }
            else
            {
                ctlGroups.ShowAll(true);
                // Reverse of the branch above: the user list is built first, then the groups are
                // narrowed to those shared with whichever user ends up selected.
                ctlMembers.Initialize(_user);
                ctlMembers.ShowAll(false);
                ctlGroups.PopulateFromMember(ctlMembers.SelectedUser);
                ctlMembers.Text = "Grouper Users";
                ctlGroups.Text = "Mutual Groups";
            }
            _rgPanels[0].SelectOne(gItemSaved);
            // Calls the layout handler directly so the panels trade screen positions at once.
            OnLayoutTopPanel(null, null);
            ctlMembers.list.MakeFirstSelectedItemVisible();
            ctlGroups.list.MakeFirstSelectedItemVisible();
        }
        #endregion Public State Change


        #region Construction
        public SharePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            ctlBrowser.BrowseUpFromMembershipEvent += new ShareBrowser.BrowseUpFromMembershipDelegate(
                ctlBrowser_BrowseUpFromMembershipEvent);
            ctlBrowser.ConfigureForFolder  += new ShareBrowser.ConfigureForFolderDelegate(
            ctlBrowser_ConfigureForFolder);
            // Allocated before SetGroupsFirst, which indexes it and reads _rgPanels[1].
            _rgPanels = new GMPanel[2];

            if (DesignMode)
                return;

            ctlBrowser.Filter = null;

			// _user is still null at this point, so the lists are filled for real when HandleLogin
			// reapplies the order.
			SetGroupsFirst(true);
           
		    // Search events are wired only after the panels exist, because their handlers read the
		    // selected tags.
		    SearchControl.OnStartSearch += this.OnStartSearchInSearchPanel;
		    SearchControl.OnMediaTypeChanged += this.OnMediaTypeChangedInSearchPanel;
		    SearchControl.OnStopSearch += this.OnStopSearchInSearchPanel;
		    SearchControl.OnTextChangedInSearchBox += this.OnTextChangedInSearchPanel;
        }

        #region Component TestibleObject generated code
        private ShareBrowser ctlBrowser;
        private UIBaseControl topPanel;
        private MPanel ctlMembers;
        private GPanel ctlGroups;
        private HSplitter hSplitter;
        private BitmapButton swapButton;
        private BriraRex.Controls.UI2.TextValidator textValidator1;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ctlBrowser = new Grouper.CustomControls.ShareBrowser();
            this.topPanel = new Grouper.CustomControls.UIBaseControl();
            this.swapButton = new BitmapButton();
            this.ctlMembers = new Grouper.CustomControls.MPanel();
            this.ctlGroups = new Grouper.CustomControls.GPanel();
            this.hSplitter = new Grouper.CustomControls.HSplitter();
            this.textValidator1 = new BriraRex.Controls.UI2.TextValidator(this.components);
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctlBrowser
            // 
            this.ctlBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlBrowser.BackColor = System.Drawing.Color.White;
            this.ctlBrowser.CurrentFolder = null;
            this.ctlBrowser.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.ctlBrowser.ForeColor = System.Drawing.Color.Black;
            this.ctlBrowser.LeftMenuActive = true;
            this.ctlBrowser.Location = new System.Drawing.Point(0, 113);
            this.ctlBrowser.Name = "ctlBrowser";
            this.ctlBrowser.RollOver = false;
            this.ctlBrowser.ShowGlog = true;
            this.ctlBrowser.ShowSearch = true;
            this.ctlBrowser.ShowWatermark = true;
            this.ctlBrowser.Size = new System.Drawing.Size(635, 464);
            this.ctlBrowser.TabIndex = 26;
            this.ctlBrowser.TooltipText = "Shows files that you have shared along with files that other group members are sh" +
                "aring with you";
            this.ctlBrowser.Text = "Share Browser";
            this.ctlBrowser.BusyChanged += new Grouper.CustomControls.ShareBrowser.OnBusyChanged(this.OnBusyChanged);
            // 
            // topPanel
            // 
            this.topPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.topPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(116)), ((System.Byte)(116)), ((System.Byte)(116)));
            this.topPanel.Controls.Add(this.swapButton);
            this.topPanel.Controls.Add(this.ctlMembers);
            this.topPanel.Controls.Add(this.ctlGroups);
            this.topPanel.HtPassThrough = true;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(635, 106);
            this.topPanel.TabIndex = 25;
            this.topPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnLayoutTopPanel);
            // 
            // swapButton
            // 
            this.swapButton.BackColor = System.Drawing.Color.Transparent;
            this.swapButton.Location = new System.Drawing.Point(223, 29);
            this.swapButton.Name = "swapButton";
            this.swapButton.PictureID = "ViewOverlay.png";
            this.swapButton.Size = new System.Drawing.Size(101, 19);
            this.swapButton.TabIndex = 22;
            this.swapButton.UserClicked += new System.EventHandler(this.SwapButtonClicked);
            // 
            // ctlMembers
            // 
            this.ctlMembers.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.ctlMembers.ForeColor = System.Drawing.Color.Black;
            this.ctlMembers.Location = new System.Drawing.Point(104, 9);
            this.ctlMembers.Name = "ctlMembers";
            this.ctlMembers.Size = new System.Drawing.Size(130, 72);
            this.ctlMembers.TabIndex = 19;
            this.ctlMembers.Text = "Members";
            this.ctlMembers.list.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.OnMembersSelectionChange);
            // 
            // ctlGroups
            // 
            this.ctlGroups.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.ctlGroups.ForeColor = System.Drawing.Color.Black;
            this.ctlGroups.Location = new System.Drawing.Point(8, 6);
            this.ctlGroups.Name = "ctlGroups";
            this.ctlGroups.Size = new System.Drawing.Size(84, 88);
            this.ctlGroups.TabIndex = 18;
            this.ctlGroups.Text = "Groups";
            this.ctlGroups.list.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(this.OnGroupsSelectionChange);
            // 
            // hSplitter
            // 
            this.hSplitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hSplitter.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(116)), ((System.Byte)(116)), ((System.Byte)(116)));
            this.hSplitter.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.hSplitter.Location = new System.Drawing.Point(0, 107);
            this.hSplitter.Name = "hSplitter";
            this.hSplitter.ResID = "GrabH2.png";
            this.hSplitter.Size = new System.Drawing.Size(635, 7);
            this.hSplitter.TabIndex = 28;
            this.hSplitter.Ymax = 800;
            this.hSplitter.Ymin = 400;
            this.hSplitter.OnHSplitMove += new Grouper.CustomControls.HSplitter.OnHSplitMoved(this.OnSplitterMoved);
            // 
            // SharePanel
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(186)), ((System.Byte)(186)), ((System.Byte)(186)));
            this.Controls.Add(this.hSplitter);
            this.Controls.Add(this.ctlBrowser);
            this.Controls.Add(this.topPanel);
            this.ForeColor = System.Drawing.Color.Black;
            this.HtPassThrough = true;
            this.Name = "SharePanel";
            this.Size = new System.Drawing.Size(635, 577);
            this.topPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Splits the top strip into two equal panels separated by a gap of at least 5 px. With a
        /// width of 635, each panel is (635-5)/2 = 315 wide; the left one spans 0–315 and the right
        /// one starts at 635-315 = 320. With a width of 636 the right one starts at 321, so the gap
        /// is 6. Any exception is swallowed, for example while _rgPanels entries are still null.
        /// </summary>
        private void OnLayoutTopPanel(object sender, LayoutEventArgs e)
        {
            try
            {
                int separator = 5;
                int width = (topPanel.Width - separator) / 2;
                if (DesignMode)
                {
                    ctlGroups.SetBounds(0, 0, width, topPanel.Height);
                    ctlMembers.SetBounds(width + separator, 0, width, topPanel.Height);
                }
                else
                {
                    _rgPanels[0].SetBounds(0, 0, width, topPanel.Height);
                    _rgPanels[1].SetBounds(topPanel.Width - width, 0, width, topPanel.Height);
                }
                if (!DesignMode)
                {
                    // Centres the swap button on the gap: 315 + (320-315)/2 - 101/2 = 315 + 2 - 50
                    // = 267. The button is wider than the gap, so it overlaps both panels.
                    int x = (_rgPanels[0].Right + (_rgPanels[1].Left - _rgPanels[0].Right) / 2) - (swapButton.Width / 2);
                    swapButton.Location = new Point(x, _rgPanels[0].Top);
                    // Brought to the front so it draws over the panels it overlaps.
                    swapButton.BringToFront();
                }
            }
            catch (Exception)
            {
            }
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // These limits replace the designer's 400/800. The top strip keeps at least 110 px and
            // the browser at least 220 px; a 577 px tall control gives Ymax = 357.
            hSplitter.Ymin = 110;
            hSplitter.Ymax = ClientRectangle.Height - 220;
            hSplitter.ContainerResized();
        }

        private void OnSplitterMoved(object sender, Rectangle above, Rectangle below)
        {
            // The splitter reports the areas above and below itself; they are applied directly to
            // the top strip and the browser.
            topPanel.SetBounds(above.X, above.Y, above.Width, above.Height);
            ctlBrowser.SetBounds(below.X, below.Y, below.Width, below.Height);
        }
        #endregion Snapshot State Methods

        #region Selection
        /// <summary>
        /// Handles selection in the groups list. In groups-first mode it rebuilds the members list
        /// from the chosen group and then browses according to the member selection. In
        /// members-first mode it browses the chosen user's membership in the chosen group, or all
        /// of that user's groups. Whenever a SelectOne call returns true, the browser is left
        /// unchanged here.
        /// </summary>
        private void OnGroupsSelectionChange()
        {
            if (DesignMode)
                return;

            if (_user == null)
                return;

            // Clears the browser's busy state before any new browse starts.
            Browser.SetBusy(false);

            Group groupSelected = null;
            User user = _user;
            if (GroupsFirst)
            {
                groupSelected = ctlGroups.SelectedTag as Group;
                // The members panel and browser are emptied only when no group is selected and
                // SelectOne still returns false.
                if (groupSelected == null && !ctlGroups.SelectOne())
                {
                    ctlMembers.PopulateFromGroup(null);
                    ctlBrowser.Browse(null);
                }
                else
                {
                    groupSelected = ctlGroups.SelectedTag as Group;
                    ctlMembers.PopulateFromGroup(groupSelected);
                    // Browsing happens only when a group exists and the members SelectOne returns
                    // false. A null member tag means "all members", so the group's member list is
                    // shown.
                    if ((groupSelected != null) && !ctlMembers.SelectOne())
                    {
                        user = ctlMembers.SelectedTag as User;
                        if (user == null) // members not specified
                            ctlBrowser.Browse(App.BrowseMgr.GetGroupMembers(groupSelected));
                        else // members specified
                            ctlBrowser.BrowseMembership(user, groupSelected);
                    }
                }
            }
            else // members first
            {
                user = ctlMembers.SelectedTag as User;
                if (user == null) // members not specified
                {
                    if (!ctlMembers.SelectOne())
                        ctlBrowser.Browse(null);
                }
                else
                {
                    groupSelected = ctlGroups.SelectedTag as Group;
                    if (groupSelected == null)  // groups not specified
                        ctlBrowser.Browse(App.BrowseMgr.GetMemberGroups(user));
                    else
                        ctlBrowser.BrowseMembership(user, groupSelected);
                }
            }
            // Compared by reference through object casts, so any == defined on Group is bypassed.
            // A change to null also raises the event.
            if ((object)groupSelected != (object)_groupSelected)
            {
                _groupSelected = groupSelected;
                App.AppInstance.FireCurrGroupChangedEvent(groupSelected);
            }
            UpdateShareBrowserProfile();
        }
        /// <summary>
        /// Switches to groups-first, clears the member selection, selects the group that the ID
        /// resolves to, and shows the browser with the glog visible. It then runs the members
        /// handler, which with a group and no user browses that group's members.
        /// </summary>
        public void ViewGlog(GroupID groupID)
        {
            // Groups-first order is needed so the selected group's members are browsed.
            GroupsFirst = true;
            ctlMembers.SelectUser(null);
            ctlGroups.SelectGroup(App.AppInstance.ConnManager.GetGroup(groupID));
            App.AppInstance.PrimaryWindow.ShowBrowser();
            ctlBrowser.ShowGlog = true;
            OnMembersSelectionChange();
        }
        /// <summary>
        /// Returns silently if either ID does not resolve. It selects the group and then the user
        /// whatever the order, and raises the group-changed event itself before browsing the given
        /// folder.
        /// </summary>
        public void BrowseTo(UserID userID, GroupID groupID, IBrowseFolder folder)
        {

            User user = App.AppInstance.SharingManager.GetUser(userID);
            if (user == null)
                return;
            Group group = App.AppInstance.ConnManager.GetGroup(groupID);
            if (group == null)
                return;
            App.AppInstance.PrimaryWindow.ShowBrowser();
            ctlGroups.SelectGroup(group);
            ctlMembers.SelectUser(user);
            App.AppInstance.FireCurrGroupChangedEvent(group);
            Browser.Browse(folder);
        }
        /// <summary>
        /// Needs a folder with both an owner and a group, and returns otherwise. Selection follows
        /// the on-screen order, first panel before second, in the same order SetGroupsFirst
        /// populates them.
        /// </summary>
        public void BrowseTo(IBrowseFolder folder)
        {
            if (folder == null)
                return;
            User user = folder.Owner;
            if (user == null)
                return;
            Group group = folder.Group;
            if (group == null)
                return;
            App.AppInstance.PrimaryWindow.ShowBrowser();
            if (GroupsFirst)
            {
                ctlGroups.SelectGroup(group);
                ctlMembers.SelectUser(user);
            }
            else
            {
                ctlMembers.SelectUser(user);
                ctlGroups.SelectGroup(group);
            }
            App.AppInstance.FireCurrGroupChangedEvent(group);
            Browser.Browse(folder);
        }

        /// <summary>
        /// Clears the member selection and reruns the members handler. With groups first and a
        /// group selected this browses that group's members; with members first it empties the
        /// browser.
        /// </summary>
        public void BrowseToCurrentUserMemberRoot()
        {
            ctlMembers.SelectUser(null);
            OnMembersSelectionChange();
        }


        /// <summary>
        /// Handles selection in the members list. In groups-first mode, with no group it tries to
        /// select one and records it without browsing; with a group it browses either the group's
        /// members or one membership. In members-first mode it rebuilds the groups list for the
        /// chosen user, then browses that user's groups or a membership when the groups SelectOne
        /// returns false.
        /// </summary>
        private void OnMembersSelectionChange()
        {
            if (DesignMode)
                return;

            if (_user == null)
                return;

            Browser.SetBusy(false);

            Group groupSelected = null;
            User user = null;

            if (GroupsFirst)
            {
                groupSelected = ctlGroups.SelectedTag as Group;
                if (groupSelected == null)
                {
                    if (!ctlGroups.SelectOne())
                        ctlBrowser.Browse(null);
                    else
                        groupSelected = ctlGroups.SelectedTag as Group;

                }
                else
                {
                    user = ctlMembers.SelectedTag as User;
                    if (user == null) // members not specified
                        ctlBrowser.Browse(App.BrowseMgr.GetGroupMembers(groupSelected));
                    else // members specified
                        ctlBrowser.BrowseMembership(user, groupSelected);
                }
            }
            else // on members first
            {
                // A tag that is not a User, such as an "all" entry, leaves user null.
                if (ctlMembers.SelectedTag is User)
                    user = (User)ctlMembers.SelectedTag;

                // Refilled even when user is null, so the groups list always matches the current
                // member selection.
                ctlGroups.PopulateFromMember(user);
                if (user == null) // members not specified  / none selected
                    ctlBrowser.Browse(null);
                else
                {
                    if (!ctlGroups.SelectOne())
                    {
                        groupSelected = ctlGroups.SelectedTag as Group;
                        if (groupSelected == null)  // groups not specified
                        {
                            ctlBrowser.Browse(App.BrowseMgr.GetMemberGroups(user));
                        }
                        else // group specified
                        {
                            ctlBrowser.BrowseMembership(user, groupSelected);
                        }
                    }
                }

            }
            if ((object)groupSelected != (object)_groupSelected)
            {
                _groupSelected = groupSelected;
                App.AppInstance.FireCurrGroupChangedEvent(groupSelected);
            }
            UpdateShareBrowserProfile();
        }
        #endregion Selection - internal - certainly not public!

        #region User Triggered Actions
        /// <summary>
        /// This function swaps the position of the two panels
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwapButtonClicked(object sender, EventArgs e)
        {
            // Goes through the property, so SetGroupsFirst runs and the selected item carries
            // over; the browser profile is then refreshed for the new order.
            GroupsFirst = !GroupsFirst;
            UpdateShareBrowserProfile();
        }
        #endregion User Triggers

        #region ShareBrowser Updating
        /// <summary>
        /// Updates the share browser profile based on whether or not
        /// the ctlMember panel has a specific user selected
        /// </summary>
        private void UpdateShareBrowserProfile()
        {
            // Outside these two flags, the group is always taken from the groups panel and the
            // user only when a User is selected in groups-first mode; in members-first mode these
            // roles swap. For example, with groups first, group G selected and a non-User member
            // tag, the profile becomes group G with a null user.
            ctlBrowser.SuspendProfileUpdate = true;
            if (GroupsFirst)
            {
                if (ctlMembers.SelectedTag is User)
                {
                    ctlBrowser.ProfileGroup = ctlGroups.SelectedTag as Group;
                    ctlBrowser.ProfileUser = ctlMembers.SelectedTag as User;
                }
                else
                {
                    ctlBrowser.ProfileUser = null;
                    ctlBrowser.ProfileGroup = ctlGroups.SelectedTag as Group;
                }
            }
            else
            {
                if (ctlGroups.SelectedTag is Group)
                {
                    ctlBrowser.ProfileUser = ctlMembers.SelectedTag as User;
                    ctlBrowser.ProfileGroup = ctlGroups.SelectedTag as Group;
                }
                else
                {
                    ctlBrowser.ProfileGroup = null;
                    ctlBrowser.ProfileUser = ctlMembers.SelectedTag as User;
                }
            }
            ctlBrowser.SuspendProfileUpdate = false;
        }
        #endregion

        #region Search
		/// <summary>
		/// Trimmed, so a leading "$" is detected even after spaces.
		/// </summary>
		private string QueryString => SearchControl.SearchString.Trim();

        /// <summary>
        /// Builds the browser filter. Text starting with "$" becomes a regex over the rest.
        /// Otherwise the text is split on spaces into terms that must all match as substrings, and
        /// a term like "-x" must not match. "cat -dog" gives And(Sub("cat"), Not(Sub("dog"))). A
        /// lone "-" and empty terms from double spaces are skipped. Any exception returns null,
        /// meaning no filter.
        /// </summary>
        private ISearchQuery Query
		{
			get
			{
				try
				{
					string strSearch = this.QueryString;
					ISearchQuery query = null;
					if (strSearch.StartsWith("$"))
						query = new RegexQuery(strSearch.Substring(1));
					else if (strSearch != "")
					{
						AndQuery andQuery = new AndQuery();
						foreach (String str in strSearch.Split(' '))
						{
							if (str != "")
							{
								if (str[0] == '-')
								{
									if (str.Length > 1)
									{
										SubstringQuery sq = new SubstringQuery(str.Substring(1));
										andQuery.Add(new NotQuery(sq));
									}
								}
								else
									andQuery.Add(new SubstringQuery(str));
							}
						}
						// An AndQuery left empty, for example from the input "-", is dropped so
						// that no text query applies.
						if (andQuery.Queries.Count > 0)
							query = andQuery;
					}
					ISearchQuery queryRet = null;
					// The field is read once into a local, so both checks below use the same
					// value.
					ISearchQuery queryExtensions = _queryExtensions;
					if (queryExtensions != null)
					{
						if (query != null)
						{
							AndQuery q = new AndQuery();
							q.Add(queryExtensions);
							q.Add(query);
							queryRet = q;
						}
						else
							queryRet = queryExtensions;
					}
					else if (query != null)
						queryRet = query;
					else
						queryRet = null;
					return queryRet;
				}
				catch
				{
					return null;
				}
			}
		}
        /// <summary>
        /// Both tags must be a User and a Group, or null, since direct casts throw on any other
        /// type. The search control is passed only when searching in this panel's own browser.
        /// </summary>
        public void SearchUsingCurrentMembership(ISearchQuery q, String title, SearchResultTypes searchType, IBrowseFolder folder,
            ShareBrowser browser)
        {
            User user = (User)ctlMembers.SelectedTag;
            Group group = (Group)ctlGroups.SelectedTag;
            Search.StartSearch(q, searchType, title, user, group, folder,
                browser, (browser == Browser) ? SearchControl : null);
        }

		private void OnStopSearchClicked(object sender, EventArgs e)
		{
			Browser.SearchCancelled();
		}
		private void OnBusyChanged(object sender, bool b)
		{
			// When the browser stops being busy, the search panel leaves its searching state.
			if (!b)
			{
				SearchControl.StopSearch(false);
			}
		}

        #endregion Search

        #region Login/Logout
        /// <summary>
        /// Subscribes to login events, then, if a user is already logged in, runs the login handler
        /// directly so the panels fill without waiting for an event.
        /// </summary>
        protected override void OnLoad(EventArgs args)
        {
            base.OnLoad(args);

            if (DesignMode)
                return;
            ctlBrowser.LeftMenuActive = true;

            // register for a user changed event
            App.AppInstance.LocalUserLoginEvent += new BriraRex.Core.App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);
            User user = App.AppInstance.CurrentUser;
            if (user != null)
                AppInstance_LocalUserLoginEvent(null, new BriraRex.Core.App.LocalUserLoginEventArgs(user, true, false));

            App.AppInstance.GroupCreatedEvent += new GroupCreatedEventHandler(AppInstance_GroupCreatedEvent);
            App.AppInstance.InviteManager.InviteAcceptedEvent += new InvitesManager.InviteEventHandler(InviteManager_InviteAcceptedEvent);

            if (App.AppInstance.CurrentUser != null)
                HandleLogin(App.AppInstance.CurrentUser, true);
        }
        private void AppInstance_LocalUserLoginEvent(object sender, Client.Core.App.LocalUserLoginEventArgs args)
        {
            // History is reset before the lists change, so back and forward cannot reach the
            // previous user's folders.
            ctlBrowser.ResetBrowserHistory();
            HandleLogin(args.User, args.Login);
        }
        /// <summary>
        /// Selects the media type and clears the text before starting. Query then holds only the
        /// media type's query, so every file of that type matches.
        /// </summary>
        public void SearchForAllFiles(MediaType mediaType)
		{
			SearchControl.SelectMediaType(mediaType);
			SearchControl.ResetSearchText();
			SearchControl.StartSearch(true);
		}

		/// <summary>
		/// On login it stores the user and reapplies the current order, which repopulates both
		/// lists. On logout it clears both lists and sets _user to null, which turns the selection
		/// handlers into no-ops.
		/// </summary>
		void HandleLogin(User user, bool fLogin)
		{
			if (fLogin)
			{
				_user = user;
				SetGroupsFirst(_fGroupsFirst);
            }
			else
			{
				_user = null;
				_rgPanels[0].ClearItems();
				_rgPanels[1].ClearItems();
			}
		}
		#endregion Login/Logout

		#region Group status and membership events
		private void AppInstance_GroupConnectionChangeEvent(object sender, Group group, bool fConnected)
		{
		}
		private void InviteManager_InviteAcceptedEvent(object sender, InviteInfo lvi)
		{
			// Invites for groups that do not resolve are ignored. Otherwise the group is handled
			// like a newly created one, then a dialog runs and the share command starts if it
			// returns Yes.
			Group group = App.AppInstance.ConnManager.GetGroup(lvi.idGroup);
			if (group == null)
				return;
			AppInstance_GroupCreatedEvent(sender, group);

			if (Client.Forms.ImageQuery.RunDialog() == System.Windows.Forms.DialogResult.Yes)
				Client.Core.App.AppInstance.Commands.ShareCommand();
		}

		private void AppInstance_GroupCreatedEvent(object sender, Group group)
		{
			// Adds the group to the list, then selects the group and the current user in on-screen
			// order.
			ctlGroups.OnGroupCreated(group);
			if (GroupsFirst)
			{
				ctlGroups.SelectGroup(group);
				ctlMembers.SelectUser(App.AppInstance.CurrentUser);
			}
			else
			{
				ctlMembers.SelectUser(App.AppInstance.CurrentUser);
				ctlGroups.SelectGroup(group);
			}
		}
		private void AppInstance_GroupDeletedEvent(object sender, Group group)
		{
		}
		private void AppInstance_UserLeaveGroupEvent(object sender, User user, Group group)
		{
		}

		private void AppInstance_UserStatusChangedEvent(object sender, User user, Group group, bool fLogin)
		{
		}


        #endregion Group status and membership events

        #region EventHandlers
        /// <summary>
        /// This is a callback function for ShareBrowser to inform
        /// the SharePanel to browse up
        /// </summary>
        /// <param name="membership"></param>
        private void ctlBrowser_BrowseUpFromMembershipEvent(IBrowseMembership membership)
        {
            bool succeed;
            if (GroupsFirst)
            {
                succeed = ctlGroups.SelectGroup(membership.Group);
                succeed |= ctlMembers.SelectUser(null);
                if (!succeed)
                {
                    ctlBrowser.Browse(App.BrowseMgr.GetGroupMembers(membership.Group));
                }
            }
            else
            {
                succeed = ctlMembers.SelectUser(membership.Owner);
                succeed |= ctlGroups.SelectGroup(null);
                if (!succeed)
                {
                    ctlBrowser.Browse(App.BrowseMgr.GetMemberGroups(membership.Owner));
                }
            }
        }

        /// <summary>
        /// Brings the lists in line with the folder the browser opened. The type checks run in
        /// order, so a folder matching more than one takes the first branch. ContainerItem and
        /// RemoteFolder are handled the same way: select in the first panel, refill the second,
        /// then select the owner or group there.
        /// </summary>
        private void ctlBrowser_ConfigureForFolder(IBrowseFolder folder)
        {
            if (folder is ContainerItem)
            {
                if (GroupsFirst)
                {
                    ctlGroups.SelectGroup(folder.Group);
                    ctlMembers.PopulateFromGroup(folder.Group);
                    ctlMembers.SelectUser(folder.Owner);
                }
                else
                {
                    ctlMembers.SelectUser(folder.Owner);
                    ctlGroups.PopulateFromMember(folder.Owner);
                    ctlGroups.SelectGroup(folder.Group);
                }

            }
            else if (folder is RemoteFolder)
            {
                if (GroupsFirst)
                {
                    ctlGroups.SelectGroup(folder.Group);
                    ctlMembers.PopulateFromGroup(folder.Group);
                    ctlMembers.SelectUser(folder.Owner);
                }
                else
                {
                    ctlMembers.SelectUser(folder.Owner);
                    ctlGroups.PopulateFromMember(folder.Owner);
                    ctlGroups.SelectGroup(folder.Group);
                }

            }
            else if (folder is MemberGroups)
            {
                // Calls SetGroupsFirst directly rather than the property, so the lists are rebuilt
                // even when the order is already members-first. Group list folders below do the
                // same for groups-first.
                SetGroupsFirst(false);
                MemberGroups memberGroups = folder as MemberGroups;
                ctlMembers.SelectUser(memberGroups.Owner);
                ctlGroups.SelectGroup(null);
            }
            else if (folder is GroupMembers)
            {
                SetGroupsFirst(true);
                ctlGroups.SelectGroup(folder.Group);
                ctlMembers.PopulateFromGroup(folder.Group);
                ctlMembers.SelectUser(null);
            }
            else if (folder is IBrowseMembership)
            {
                // Other memberships keep the current order and select the level above: the group
                // alone or the owner alone.
                IBrowseMembership membership = folder as IBrowseMembership;
                if (GroupsFirst)
                {
                    ctlGroups.SelectGroup(membership.Group);
                    ctlMembers.SelectUser(null);
                }
                else
                {
                    ctlMembers.SelectUser(membership.Owner);
                    ctlGroups.SelectGroup(null);
                }
            }
        }
        #endregion EventHandlers

        #region Search
        void OnMediaTypeChangedInSearchPanel(MediaType type)
        {
            // A null media type removes the extension query; the browser filter is then rebuilt
            // from the text and the new query.
            _queryExtensions = null;
            ISearchQuery queryExtensions = null;
            if (type != null)
                queryExtensions = type.Query;
            _queryExtensions = queryExtensions;
            if (Browser != null)
                Browser.Filter = Query;
        }

        void OnStopSearchInSearchPanel()
        {
            Browser.SearchCancelled();
        }

        void OnStartSearchInSearchPanel()
        {
            App.AppInstance.HostSettings.Stats.IncrKeywordSearchesRequested();
            // Direct casts: the selected tags must be a User and a Group, or null. The trimmed
            // text is passed as the search title next to the built Query.
            User user = (User)ctlMembers.SelectedTag;
            Group group = (Group)ctlGroups.SelectedTag;
            Search.StartSearch(Query, SearchResultTypes.Browse, QueryString, user, group, null,
                Browser, SearchControl);
        }
        void OnTextChangedInSearchPanel(string s)
        {
            // Filters the browser live on every keystroke; null shows everything.
            ctlBrowser.Filter = Query;
        }
        #endregion Search

    }
}
