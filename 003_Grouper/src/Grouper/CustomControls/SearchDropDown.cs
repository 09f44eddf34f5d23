/*
 * Search text box drawn over a skinned background, with an arrow that opens a list of recent
 * searches. Enter in the box, or picking a non-empty list entry, raises OnSearch; the owner adds
 * entries to the list with AddToMRU. The list is kept newest first with no exact duplicates and at
 * most kMAX_MRU strings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	public class SearchDropDown : Grouper.CustomControls.UIBaseControl
	{
		#region fields
        private ArrowControl downArrow;
		private ContextMenu cMenu;
		/// <summary>
		/// Public so the owning control can hook its TextChanged directly.
		/// </summary>
		public System.Windows.Forms.TextBox textbox;
		/// <summary>
		/// Recent search strings, newest at index 0, holding no two case-sensitively equal strings
		/// and at most kMAX_MRU entries.
		/// </summary>
		protected ArrayList mru = new ArrayList();
		protected const int kMAX_MRU = 10;
        private GUIElement noItemsElement;
		#endregion
		#region delegates
        public delegate void SearchDelegate();

        public event SearchDelegate OnSearch;

        protected void FireSearch()
        {
            if (OnSearch != null)
                OnSearch();
        }
		#endregion

		#region Constructor / Destructor
		/// <summary>
		/// The background image is loaded and the text box font and color replaced after
		/// InitializeComponent, overriding the designer values.
		/// </summary>
		public SearchDropDown()
		{
			// Set styles to create buffered paint
			SetStyle(System.Windows.Forms.ControlStyles.Opaque, false);
			SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
			SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, false);
			SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);

            InitializeComponent();

            backImage = Resources.Manager.GetBitmap("SearchBox.png");
			
            textbox.ForeColor = UIPalette.Singleton.ItemText;
			textbox.Font = GUIElement.MF();
		}
		
		protected override void Dispose( bool disposing )
		{
			if (disposing)
				if (components != null)
					components.Dispose();
			base.Dispose( disposing );
		}
		#endregion
		
		#region Properties

		public string SearchString
		{
			get { return this.textbox.Text;}
            set { this.textbox.Text = value; }
		}
		#endregion
		
		#region Drawing
        /// <summary>
        /// Three-slice drawing: the image is cut into thirds, the left third drawn at the left
        /// edge, the right third flush with the right edge, and the middle third tiled between
        /// them. For example, a 30-pixel image on a 312-pixel control gives caps at 0 to 10 and 302
        /// to 312 and a tiled body from 10, 292 wide.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Draw Left Cap
            Rectangle srcRectBitmap = new Rectangle(0, 0, backImage.Width / 3, backImage.Height);
            Rectangle destRectGraphics = new Rectangle(0, 0, backImage.Width / 3, backImage.Height);
            
			e.Graphics.DrawImage( backImage, destRectGraphics, srcRectBitmap, GraphicsUnit.Pixel );

            // Draw Right Cap
            srcRectBitmap = new Rectangle(backImage.Width - backImage.Width / 3,
				0,
				backImage.Width / 3,
				backImage.Height);
            destRectGraphics = new Rectangle(this.Width - backImage.Width / 3,
				0,
				backImage.Width / 3,
				backImage.Height);
            e.Graphics.DrawImage(backImage, destRectGraphics, srcRectBitmap, GraphicsUnit.Pixel);

            // Draw Tiled Body
            destRectGraphics = new Rectangle(backImage.Width / 3,
				0,
				this.Width - (backImage.Width / 3 * 2),
				backImage.Height);
            srcRectBitmap = new Rectangle(backImage.Width / 3,
				0,
				backImage.Width / 3,
				backImage.Height);
            using (Image rectOnlyToTile = Client.Picture.ImageUtility.CreateImage(backImage, srcRectBitmap))
                UIUtility.Singleton.TileImage(e.Graphics, rectOnlyToTile, destRectGraphics);
        }

        /// <summary>
        /// ResizeRedraw is off for this control, so this repaint is what stretches the tiled body
        /// after a resize.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
		#endregion
		
		#region Public Methods

		/// <summary>
		/// Null or empty strings are ignored. Every case-sensitively equal entry is removed, the
		/// list is trimmed to kMAX_MRU - 1, and s is inserted at the front. For example, adding "a"
		/// to ["b", "a"] gives ["a", "b"], and adding a new string to a full list of 10 drops the
		/// oldest and keeps 10.
		/// </summary>
		public void AddToMRU( string s )
		{
            if (s == null || s.Length == 0)
                return;

			int i = 0;
			while( i < mru.Count)
			{
				if(string.Compare(mru[i] as string, s, false)==0)
				{
					mru.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}

			while(mru.Count>=kMAX_MRU)
			{
				mru.RemoveAt(mru.Count-1);
			}

			mru.Insert(0, s);
		}
		#endregion
		
		#region Private methods
        /// <summary>
        /// The menu is rebuilt on each open so it reflects the current list, showing the
        /// placeholder element when the list is empty. The static item width is set to the control
        /// width minus 17 while the menu items are created and shown below the control, then reset
        /// to 0 so other GUIElement menus use their normal width.
        /// </summary>
        protected void RunDropDown()
        {
            cMenu.MenuItems.Clear();

            GUIElement.MenuItemWidthOverload = this.Width - 17;

            if (mru.Count == 0)
                cMenu.MenuItems.Add(noItemsElement.GetMenuItem());
            else
            {
                foreach (string s in mru)
                {
                    GUIElement g = new GUIElement(s);
                    g.ElementClicked += new GUIElement.ClickDelegate(g_ElementClicked);
                    cMenu.MenuItems.Add(g.GetMenuItem());
                }
            }

            cMenu.Show(this, new Point(0, this.Height));
            GUIElement.MenuItemWidthOverload = 0;
        }
        #endregion
        #region UI Stuff
		protected Image backImage;
        #endregion

		#region Component Designer generated code
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
            this.downArrow = new ArrowControl();
            this.cMenu = new System.Windows.Forms.ContextMenu();
            this.textbox = new System.Windows.Forms.TextBox();
            this.noItemsElement = new GUIElement();
            this.SuspendLayout();
            // 
            // downArrow
            // 
            this.downArrow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.downArrow.ArrowColor = System.Drawing.Color.FromArgb(((System.Byte)(8)), ((System.Byte)(21)), ((System.Byte)(74)));
            this.downArrow.ArrowColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(47)), ((System.Byte)(60)), ((System.Byte)(113)));
            this.downArrow.ArrowColorHover = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
            this.downArrow.ArrowStyle = Grouper.CustomControls.ArrowControl.ArrowStyles.South;
            this.downArrow.BackColor = System.Drawing.Color.Transparent;
            this.downArrow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.downArrow.Location = new System.Drawing.Point(290, 4);
            this.downArrow.Name = "downArrow";
            this.downArrow.Size = new System.Drawing.Size(15, 11);
            this.downArrow.TabIndex = 0;
            this.downArrow.ArrowClicked += new Grouper.CustomControls.ArrowControl.OnArrowClicked(this.OnArrowClicked);
            // 
            // textbox
            // 
            this.textbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textbox.AutoSize = false;
            this.textbox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textbox.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.textbox.Location = new System.Drawing.Point(6, 2);
            this.textbox.Name = "textbox";
            this.textbox.Size = new System.Drawing.Size(282, 16);
            this.textbox.TabIndex = 1;
            this.textbox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDownInUrlBox);
            this.textbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPressInUrlBox);
            // 
            // noItemsElement
            // 
            this.noItemsElement.Description = "";
            this.noItemsElement.ImageBorder = 0;
            this.noItemsElement.Region = null;
            this.noItemsElement.RollOver = false;
            this.noItemsElement.Tag = null;
            this.noItemsElement.TextRegionSize = new System.Drawing.Size(0, 0);
            // 
            // SearchDropDown
            // 
            this.Controls.Add(this.textbox);
            this.Controls.Add(this.downArrow);
            this.Name = "SearchDropDown";
            this.Size = new System.Drawing.Size(312, 19);
            this.ResumeLayout(false);

		}
		#endregion

        #region Events

		private void OnArrowClicked(object sender, EventArgs e)
		{
			this.RunDropDown();
		}

        /// <summary>
        /// On Enter, either of two fixed phrases, compared in lower case, turns on diagnostics and
        /// opens the debug console, then clears the box without searching; any other text raises
        /// OnSearch.
        /// </summary>
        private void OnKeyDownInUrlBox(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                string s = textbox.Text.ToLower();
                if (s == "the doer alone learneth" || s == "asdpokqwepok")
                {
                    BriraRex.Core.App.AppInstance.ShowDiagnostics = true;
                    Grouper.DebugManager.DebugManager.Singleton.ShowConsole();
                    textbox.Clear();
                    return;
                }

                FireSearch();
            }
        }

		/// <summary>
		/// Marks the carriage return handled so the text box does not process the Enter character;
		/// the search itself is handled in KeyDown.
		/// </summary>
		private void OnKeyPressInUrlBox(object sender, KeyPressEventArgs e)
		{
			if(e.KeyChar==13)
				e.Handled=true;
		}

		/// <summary>
		/// Copying the entry into the box raises the text box's TextChanged before the search, and
		/// an empty entry fills the box without raising OnSearch.
		/// </summary>
		private void g_ElementClicked( object sender, EventArgs e )
		{
			GUIElement g = sender as GUIElement;
            textbox.Text = g.Text;
			
            if(g.Text.Length > 0 )
                FireSearch();
		}
        #endregion
    } // end class SearchDropDown
} // end namespace Grouper.CustomControls
