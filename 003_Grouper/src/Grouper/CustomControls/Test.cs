/*
 * Borderless form that shows the current user's groups and their members in a tree, and browses
 * the selected node's content in a ShareBrowser panel. OnLoad builds the tree from App.AppInstance
 * and tags each TreeNode with a T_Node wrapper, so selection and status handlers can map nodes
 * back to groups, users and folders. Host and user status events from App.AppInstance update the
 * online icons until the form closes. The window's shape is the union of its visible panels.
 * DefWndProc answers non-client hit tests so that panel edges resize the window and every other
 * point drags it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.ComponentModel;
using System.Collections;
using BriraRex.Core;
using BriraRex.Browsing;
using Grouper.Network;
using Grouper.Sharing;
using Grouper.Sharing.Utils;
using Grouper.CustomControls;
using Grouper.CustomControls.GHTML;

namespace Grouper.CustomControls
{
	public class Test : System.Windows.Forms.Form, GICompare
	{
        /// <summary>
        /// Positions in timagelist; they hold only because OnLoad adds the five bitmaps in exactly
        /// this order.
        /// </summary>
        public const int kUSER_ONLINE_INDEX = 0;
        public const int kUSER_OFFLINE_INDEX = 1;
        public const int kGROUP_ONLINE_INDEX = 2;
        public const int kGROUP_OFFLINE_INDEX = 3;
        public const int kFOLDER_INDEX = 4;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList timagelist;
        private System.Windows.Forms.TreeView tree;
        private ShareBrowser browser;
        private TestControl tc_tree;
        private TestControl tc_1;
        private TestControl tc_2;
        private TestControl tc_3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private TestControl tc_view;

        // Data
        protected Hashtable groups = new Hashtable();

        /// <summary>
        /// Win32 window message identifiers; of these, only WM_NCHITTEST is handled, in DefWndProc.
        /// </summary>
        private const int WM_NCLBUTTONDBLCLK    = 0xA3;
		private const int WM_NCHITTEST	           =132;
		private const int WM_PAINT				   = 15;
		private const int WM_ERASEBKGND			   = 20;
	
		

		/// <summary>
		/// Win32 hit-test codes, returned for WM_NCHITTEST to tell the system which part of the
		/// window the cursor is over.
		/// </summary>
		private const int HTERROR                    =-2;
		private const int HTTRANSPARENT              =-1;
		private const int HTNOWHERE                  = 0;
		private const int HTCLIENT	                 = 1;
		private const int HTCAPTION                  = 2;
		private const int HTSYSMENU                  = 3;
		private const int HTGROWBOX                  = 4;
		private const int HTSIZE                     = HTGROWBOX;
		private const int HTMENU                     = 5;
		private const int HTHSCROLL                  = 6;
		private const int HTVSCROLL                  = 7;
		private const int HTMINBUTTON                = 8;
		private const int HTMAXBUTTON                = 9;
		private const int HTLEFT 	                 =10;
		private const int HTRIGHT		             =11;
		private const int HTTOP 		             =12;
		private const int HTTOPLEFT 	             =13;
		private const int HTTOPRIGHT 	             =14;
		private const int HTBOTTOM 	                 =15;
		private const int HTBOTTOMLEFT 	             =16;
		private const int HTBOTTOMRIGHT              =17;
		private const int HTBORDER 	                 =18;
		private const int HTREDUCE                   =HTMINBUTTON;
		private const int HTZOOM                     =HTMAXBUTTON;
		private const int HTSIZEFIRST                =HTLEFT;
		private const int HTSIZELAST                 =HTBOTTOMRIGHT;
		private const int HTOBJECT                   =19;
		private const int HTCLOSE                    =20;
		private const int HTHELP                     =21;

		private const int kLEFT_WIDTH			=10;
		private const int kRIGHT_WIDTH			=10;
		private const int kTOP_CAPTION			=43;
		private const int kTOP_RESIZE			=10;
		private const int kBOTTOM_HEIGHT		=9;

		/// <summary>
		/// WM_PRINTCLIENT and its PRF_ flags ask a window to draw its client area and its children
		/// into a given device context.
		/// </summary>
		private const int WM_PRINTCLIENT		=0x0318;
		private const long PRF_CLIENT         =0x00000004L;
		private const long PRF_CHILDREN       =0x00000010L;

        public Test()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Only the controls added by InitializeComponent are hooked, so showing or hiding any
			// of the five panels recomputes the window region.
			foreach ( Control c in this.Controls )	
			{
				c.VisibleChanged += new EventHandler( c_VisibleChanged );
			}
        }

        /// <summary>
        /// OnLoad
        /// </summary>
        protected override void OnLoad( EventArgs e )
        {
            // Skips tree building and event subscription at design time.
            if ( this.DesignMode )
                return;

            browser.ShowSearch = false;
            browser.ShowGlog = false;

            // The order must match kUSER_ONLINE_INDEX through kFOLDER_INDEX (0 to 4), since nodes
            // refer to images by index.
            timagelist.Images.Add( Resources.Manager.GetBitmap("user_online.png") );
            timagelist.Images.Add( Resources.Manager.GetBitmap("user_offline.png") );
            timagelist.Images.Add( Resources.Manager.GetBitmap("group_online.png") );
            timagelist.Images.Add( Resources.Manager.GetBitmap("group_offline.png") );
            timagelist.Images.Add( Resources.Manager.GetBitmap("folder.png") );

            // Root node for the current user; the constructor already sets user, so the next line
            // assigns the same value again.
            T_CurrentUser r = new T_CurrentUser( App.AppInstance.CurrentUser );
            r.user = App.AppInstance.CurrentUser;
            tree.Nodes.Add( r.node );

            T_Group g; T_GroupMember n;
            // Builds three levels: the current user, each of their groups, and each member of that
            // group. Each group node is stored in groups so the status handlers can find it by
            // Group.
            foreach ( Group group in r.user.Groups )
            {
                g = new T_Group( group );
                r.node.Nodes.Add( g.node );
                // Hashtable.Add throws ArgumentException if the same Group occurs twice in
                // r.user.Groups.
                this.groups.Add( group, g );

                foreach ( User user in group.Users )
                {
                    n = new T_GroupMember( group, user );
                    g.node.Nodes.Add( n.node );
                    // Membership folder for this user in this group; only its direct children are
                    // scanned here.
                    IBrowseFolder m = App.BrowseMgr.GetMembership( user, group );
                    if ( m.Children.Count > 0 )
                        foreach ( IBrowseItem f in m.Children )
                        {
                            // The first subfolder is enough: a single placeholder child gives the
                            // member node an expand button, and the break keeps it to at most one
                            // dummy per member.
                            if ( f is IBrowseFolder )
                            {
                                T_Dummy d = new T_Dummy( m );
                                n.node.Nodes.Add( d.node );
                                // Each dummy listens to BeforeExpand for the whole tree and
                                // filters by its own parent node, so folder contents load only on
                                // first expansion.
                                tree.BeforeExpand += new TreeViewCancelEventHandler( d.TreeView_BeforeExpand );
                                break;
                            }
                        }
                }
            }

            // Subscribed only after the tree and the groups table, which both handlers read, are
            // filled.
            App.AppInstance.HostOnlineStatusChangedEvent += new HostOnlineStatusChangedEventHandler( AppInstance_HostOnlineStatusChangedEvent );
            App.AppInstance.UserStatusChangedEvent += new UserStatusChangedEventHandler( App_UserStatusChangedEvent );

            base.OnLoad( e );
        }

        /// <summary>
        /// OnClosed
        /// </summary>
        protected override void OnClosed( EventArgs e )
        {
            // Removing a new delegate instance works because delegates with the same target and
            // method compare equal.
            App.AppInstance.HostOnlineStatusChangedEvent -= new HostOnlineStatusChangedEventHandler( AppInstance_HostOnlineStatusChangedEvent );
            App.AppInstance.UserStatusChangedEvent -= new UserStatusChangedEventHandler( App_UserStatusChangedEvent );

            base.OnClosed (e);
        }

		
        /// <summary>
        /// Resizing moves the anchored panels' bounds, so the region is rebuilt after the base
        /// layout has run.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged (e);
            this.SetRegion();
        }

        private void c_VisibleChanged(object sender, System.EventArgs e)
        {
            this.SetRegion();
        }

        /// <summary>
        /// Clips the window to the union of its visible top-level controls' bounds. For example,
        /// with only tc_tree (2,0,218x406) and tc_view (2,416,218x110) visible, the gap at y 406 to
        /// 415 and everything right of x 220 fall outside the window and get neither paint nor
        /// input.
        /// </summary>
        protected void SetRegion()
        {
            using ( System.Drawing.Drawing2D.GraphicsPath g = new System.Drawing.Drawing2D.GraphicsPath() )
            {
                using ( Graphics f = this.CreateGraphics() )
                {
                    foreach ( Control c in this.Controls )
                        if ( c.Visible )
                            g.AddRectangle( c.Bounds );
                }

                this.Region = new Region( g );
            }
        }

        /// <summary>
        /// Recomputes the online icon of each member node, under any group node, whose user belongs
        /// to the given group. Each result is read from that node's own group, so a user listed
        /// under two groups gets a separate answer for each. The user argument is only
        /// null-checked, and fLogin is not read.
        /// </summary>
        private void App_UserStatusChangedEvent( object sender, User user, Group group, bool fLogin )
        {
            // Any null input or a missing current user ends the handler with no change.
            if ( group == null )
                return;

            if ( App.AppInstance == null )
                return;

            User me = App.AppInstance.CurrentUser;
            if ( me == null )
                return;

            if ( user == null )
                return;

            foreach ( T_Group g in this.groups.Values )
            {
                foreach ( TreeNode n in g.node.Nodes )
                {
                    // In OnLoad, group nodes get only T_GroupMember children, so this cast is
                    // expected to succeed.
                    T_GroupMember t = n.Tag as T_GroupMember;
                    // A member whose user.Host is null is set offline.
                    if ( t.user.IsMemberOf(group) )
                        t.OnLine = ( t.user.Host != null && t.user.Host.IsOnlineIn(t.group) );
                }
            }
        }


        /// <summary>
        /// Acts only when both the current user and the host belong to the group. It then updates
        /// that group's icon and re-evaluates the host's users in it.
        /// </summary>
        private void AppInstance_HostOnlineStatusChangedEvent(object sender, Host host, Group group, bool fOnline)
        {
            if ( host == null || group == null )
                return;

            User me = App.AppInstance.CurrentUser;
            if ( me == null )
                return;

            if ( !me.IsMemberOf(group) )
                return;

            if ( !host.IsMemberOf(group) )
                return;

            // if it's my group
            T_Group t = this.groups[group] as T_Group;
            // Null when the group has no node, that is, it was not among the current user's groups
            // when the tree was built.
            if ( t != null )
                t.OnLine = fOnline;

            // Iterates a copy of host.Users, so the loop does not enumerate the host's own
            // collection.
            ArrayList users = new ArrayList( host.Users );
            foreach ( User user in users )
            {
                // Reuses the user-status handler for each of the host's users in the group. Since
                // that handler rescans the whole tree, a host with three such users causes three
                // full passes.
                if ( user.IsMemberOf(group) )
                    this.App_UserStatusChangedEvent( null, user, group, fOnline );
            }
        }

        /// <summary>
        /// Returns 0 for every pair, so any two items compare as equal.
        /// </summary>
        public int CompareGItems(GList list, GItem g1, GItem g2, int column)
		{
			return 0;
		}

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tree = new System.Windows.Forms.TreeView();
            this.timagelist = new System.Windows.Forms.ImageList(this.components);
            this.browser = new ShareBrowser();
            this.tc_tree = new Grouper.CustomControls.TestControl();
            this.tc_1 = new Grouper.CustomControls.TestControl();
            this.tc_view = new Grouper.CustomControls.TestControl();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.tc_2 = new Grouper.CustomControls.TestControl();
            this.tc_3 = new Grouper.CustomControls.TestControl();
            this.tc_tree.SuspendLayout();
            this.tc_1.SuspendLayout();
            this.tc_view.SuspendLayout();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.tree.BackColor = System.Drawing.Color.White;
            this.tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tree.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.tree.FullRowSelect = true;
            this.tree.HideSelection = false;
            this.tree.HotTracking = true;
            this.tree.ImageList = this.timagelist;
            this.tree.Location = new System.Drawing.Point(6, 18);
            this.tree.Name = "tree";
            this.tree.Size = new System.Drawing.Size(205, 382);
            this.tree.Sorted = true;
            this.tree.TabIndex = 11;
            this.tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnNodeSelected);
            // 
            // timagelist
            // 
            this.timagelist.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.timagelist.ImageSize = new System.Drawing.Size(24, 24);
            this.timagelist.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // browser
            // 
            this.browser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.browser.BackColor = System.Drawing.Color.Black;
            this.browser.CurrentFolder = null;
            this.browser.ForeColor = System.Drawing.Color.Black;
            this.browser.LeftMenuActive = false;
            this.browser.Location = new System.Drawing.Point(6, 16);
            this.browser.Name = "browser";
            this.browser.RollOver = false;
            this.browser.ShowGlog = false;
            this.browser.ShowSearch = true;
            this.browser.ShowWatermark = false;
            this.browser.Size = new System.Drawing.Size(495, 503);
            this.browser.SliderVisible = true;
            this.browser.TabIndex = 12;
            this.browser.TooltipText = "";
            // 
            // tc_tree
            // 
            this.tc_tree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.tc_tree.Controls.Add(this.tree);
            this.tc_tree.HtPassThrough = true;
            this.tc_tree.Location = new System.Drawing.Point(2, 0);
            this.tc_tree.Name = "tc_tree";
            this.tc_tree.ShowHide = false;
            this.tc_tree.Size = new System.Drawing.Size(218, 406);
            this.tc_tree.TabIndex = 13;
            // 
            // tc_1
            // 
            this.tc_1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tc_1.Controls.Add(this.browser);
            this.tc_1.HtPassThrough = true;
            this.tc_1.Location = new System.Drawing.Point(231, 0);
            this.tc_1.Name = "tc_1";
            this.tc_1.ShowHide = true;
            this.tc_1.Size = new System.Drawing.Size(507, 524);
            this.tc_1.TabIndex = 14;
            // 
            // tc_view
            // 
            this.tc_view.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tc_view.Controls.Add(this.button3);
            this.tc_view.Controls.Add(this.button2);
            this.tc_view.Controls.Add(this.button1);
            this.tc_view.HtPassThrough = true;
            this.tc_view.Location = new System.Drawing.Point(2, 416);
            this.tc_view.Name = "tc_view";
            this.tc_view.ShowHide = false;
            this.tc_view.Size = new System.Drawing.Size(218, 110);
            this.tc_view.TabIndex = 15;
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.Color.White;
            this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button3.Location = new System.Drawing.Point(13, 77);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(72, 21);
            this.button3.TabIndex = 6;
            this.button3.Text = "Show 3";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.White;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Location = new System.Drawing.Point(13, 50);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 21);
            this.button2.TabIndex = 5;
            this.button2.Text = "Show 2";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.White;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(13, 23);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(72, 21);
            this.button1.TabIndex = 4;
            this.button1.Text = "Show 1";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tc_2
            // 
            this.tc_2.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top 
                | System.Windows.Forms.AnchorStyles.Right));
            this.tc_2.HtPassThrough = true;
            this.tc_2.Location = new System.Drawing.Point(748, 0);
            this.tc_2.Name = "tc_2";
            this.tc_2.ShowHide = true;
            this.tc_2.Size = new System.Drawing.Size(159, 271);
            this.tc_2.TabIndex = 16;
            // 
            // tc_3
            // 
            this.tc_3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Top) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tc_3.HtPassThrough = true;
            this.tc_3.Location = new System.Drawing.Point(748, 285);
            this.tc_3.Name = "tc_3";
            this.tc_3.ShowHide = true;
            this.tc_3.Size = new System.Drawing.Size(159, 241);
            this.tc_3.TabIndex = 17;
            // 
            // Test
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(910, 526);
            this.Controls.Add(this.tc_3);
            this.Controls.Add(this.tc_2);
            this.Controls.Add(this.tc_view);
            this.Controls.Add(this.tc_1);
            this.Controls.Add(this.tc_tree);
            this.Font = new System.Drawing.Font("Arial", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "Test";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Test";
            this.tc_tree.ResumeLayout(false);
            this.tc_1.ResumeLayout(false);
            this.tc_view.ResumeLayout(false);
            this.ResumeLayout(false);

        }



        #region Events

        /// <summary>
        /// Picks what to show from the node's tag type: a group's members, one member's shared
        /// items, or a folder. Current-user and placeholder nodes load nothing.
        /// </summary>
        private void OnNodeSelected( object sender, TreeViewEventArgs e )
        {
            if ( e.Node == null )
                return;
            
            // BeginUpdate and EndUpdate hold back tree redraws while the browser loads.
            this.tree.BeginUpdate();
            T_Node tag = e.Node.Tag as T_Node;
            if ( tag is T_Group )
               browser.Browse( App.AppInstance.BrowseManager.GetGroupMembers((tag as T_Group).group) );
            
            if ( tag is T_GroupMember )
            {
                browser.BrowseMembership( (tag as T_GroupMember).user, (tag as T_GroupMember).group );
            }

            if ( tag is T_Folder )
            {
                browser.Browse( ( tag as T_Folder ).folder );
            }

            // Returns keyboard focus to the tree after the browser call.
            this.tree.Select();
            this.tree.Focus();
          
            this.tree.EndUpdate();
        }

        #endregion

        /// <summary>
        /// Each button only shows its panel; the VisibleChanged hook set in the constructor then
        /// adds that panel to the window region.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            this.tc_1.Visible = true;
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            this.tc_2.Visible = true;
        }

        private void button3_Click(object sender, System.EventArgs e)
        {
            this.tc_3.Visible = true;
        }

       
        /// <summary>
        /// Only WM_NCHITTEST is answered here; every other message gets default processing.
        /// </summary>
        protected override void DefWndProc( ref Message m )
		{
			switch (m.Msg)
			{
				case WM_NCHITTEST:

					// LParam packs screen coordinates, low word x and high word y, each a signed
					// 16-bit value. For example, 0x00C80064 gives x=100, y=200, and a low word of
					// 0xFFF6 gives x=-10.
					short xPos=(short) (((int)m.LParam.ToInt64()) & 0xFFFF);
					short yPos=(short) (((int)m.LParam.ToInt64()) >> 16);

					Point p=new Point(xPos,yPos);
					// Converted to client coordinates because control bounds are in client space.
					p=this.PointToClient(p);

					{
						// The default answer is caption, so pressing anywhere not on a panel edge
						// drags the borderless window.
						m.Result=(IntPtr)HTCAPTION;
						// Controls are tested in collection order, and the first match wins;
						// corners are tested before edges, so they take precedence. Example for
						// tc_tree at (2,0) 218x406: p=(4,10) lies in the 6x18 top-left box and
						// gives HTTOPLEFT, while p=(100,3) misses every corner and lands in the
						// top strip, giving HTTOP.
						foreach( Control c in this.Controls )
						{
							Rectangle r=new Rectangle(c.Location,new Size(6,18));
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTTOPLEFT;
								break;
							}
							r=new Rectangle(new Point(c.Right-6,c.Top),new Size(6,18));
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTTOPRIGHT;
								break;
							}
							r=new Rectangle(new Point(c.Right-6,c.Bottom-6),new Size(6,6));
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTBOTTOMRIGHT;
								break;
							}
							r=new Rectangle(new Point(c.Left,c.Bottom-6),new Size(6,6));
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTBOTTOMLEFT;
								break;
							}
							// Edge strips are 6 pixels deep and span the whole side, so they only
							// receive points that no corner box caught.
							r=new Rectangle(c.Left,c.Top,c.Width,6);
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTTOP;
								break;
							}
							r=new Rectangle(c.Right-6,c.Top,6,c.Height);
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTRIGHT;
								break;
							}
							r=new Rectangle(c.Left,c.Bottom-6,c.Width,6);
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTBOTTOM;
								break;
							}
							r=new Rectangle(c.Left,c.Top,6,c.Height);
							if (r.Contains(p))
							{
								m.Result=(IntPtr) HTLEFT;
								break;
							}
						}
					}
					break;
		
				default:
					base.DefWndProc(ref m);
					break;
			}
		}

		
    }

    /// <summary>
    /// Wrapper stored in its own TreeNode's Tag, which links node and data both ways; handlers get
    /// it back with Tag as T_Node.
    /// </summary>
    public class T_Node
    {
        public TreeNode node;
        public T_Node()
        {
            node = new TreeNode();
            node.Tag = this;
            // -1 until a subclass assigns an index; T_Dummy never assigns one.
            node.ImageIndex = node.SelectedImageIndex = -1;
        }
    }

    public class T_CurrentUser : T_Node
    {
        public User user;
        public T_CurrentUser( User u )
        {
            this.user = u;
            this.node.Text = u.Nickname;
            // The current user's node keeps the online icon; the status handlers do not update it.
            this.node.ImageIndex = this.node.SelectedImageIndex = Test.kUSER_ONLINE_INDEX;
        }
    }

    public class T_Group : T_Node
    {
        public Group group;

        protected bool online = false;
        /// <summary>
        /// Setting the flag also swaps both image indexes, keeping the icon in step with the state.
        /// </summary>
        public bool OnLine
        {
            get { return online; }
            set
            {
                online = value;
                if ( online )
                    this.node.ImageIndex = this.node.SelectedImageIndex = Test.kGROUP_ONLINE_INDEX;
                else
                    this.node.ImageIndex = this.node.SelectedImageIndex = Test.kGROUP_OFFLINE_INDEX;
            }
        }

        public T_Group( Group g )
        {
            group = g;
            this.node.Text = g.Name;
            // Reads CurrentUser.Host without a null check, so a current user and its host must
            // exist before group nodes are built.
            this.OnLine = App.AppInstance.CurrentUser.Host.IsOnlineIn(this.group);
        }
    }

    public class T_GroupMember : T_Node
    {
        public Group group;
        public User user;

        protected bool online = false;
        public bool OnLine
        {
            get { return online; }
            set
            {
                online = value;
                if ( online )
                    this.node.ImageIndex = this.node.SelectedImageIndex = Test.kUSER_ONLINE_INDEX;
                else
                    this.node.ImageIndex = this.node.SelectedImageIndex = Test.kUSER_OFFLINE_INDEX;
            }
        }

        public T_GroupMember( Group g, User u )
        {
            group = g;
            user = u;
            
            this.node.Text = u.Nickname;
            // A user with no host is shown offline.
            this.OnLine = ( user.Host != null && user.Host.IsOnlineIn(g) );
        }

    }

    /// <summary>
    /// Placeholder child that makes a member node expandable; it holds the membership folder until
    /// the parent is first expanded.
    /// </summary>
    public class T_Dummy : T_Node
    {
        public IBrowseFolder folder;

        public T_Dummy( IBrowseFolder f )
        {
            folder = f;
            this.node.Text = folder.Name;
        }

        /// <summary>
        /// Runs for every BeforeExpand in the tree, and only the expansion of this dummy's parent
        /// gets past the check. It adds one T_Folder sibling per subfolder child, skipping Glog
        /// items, then removes itself. For example, if the only subfolder is a Glog, the member
        /// ends up with no children. After removal node.Parent is null, so later calls return at
        /// the first check.
        /// </summary>
        public void TreeView_BeforeExpand( object sender, TreeViewCancelEventArgs e )
        {
            if ( e.Node != this.node.Parent )
                return;

            foreach ( IBrowseItem item in this.folder.Children )
                if ( item is IBrowseFolder && !(item is Glog) )
                {
                    T_Folder f = new T_Folder( item as IBrowseFolder );
                    node.Parent.Nodes.Add( f.node );
                }

            this.node.Parent.Nodes.Remove( this.node );
        }

    }

    /// <summary>
    /// Folder node with the folder icon; selecting it makes OnNodeSelected browse its folder. It
    /// gets no placeholder of its own, so deeper subfolders never appear in the tree.
    /// </summary>
    public class T_Folder : T_Node
    {
        public IBrowseFolder folder;

        public T_Folder( IBrowseFolder f )
        {
            folder = f;
            this.node.Text = folder.Name;
            this.node.ImageIndex = this.node.SelectedImageIndex = Test.kFOLDER_INDEX;
        }
    }

}

namespace Grouper.CustomControls.GHTML
{
    /// <summary>
    /// MSG
    /// </summary>
    public struct tagMSG
    {
        /// <summary>
        /// Fields follow the order of the Win32 MSG structure; pt is the cursor position when the
        /// message was posted.
        /// </summary>
        public IntPtr           hwnd;
        public uint             message;
        public uint             wParam;
        public int              lParam;
        public uint             time;
        public Win32.POINT      pt;
    }
}
