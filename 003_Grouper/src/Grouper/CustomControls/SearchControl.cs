/*
 * Search strip that combines a text box with a recent-search list, a go/stop button and a
 * media-type dropdown, and reports the user's actions through its own events. OnLoad subscribes to
 * login changes, fills the media dropdown from the current user's settings and hooks the inner
 * search box, whose Enter key or list pick starts a search. The go/stop button flips the shared
 * searching flag through StartSearch and StopSearch, which swap the button image and tooltip and
 * raise OnStartSearch or OnStopSearch. Media choices raise OnMediaTypeChanged with the chosen
 * MediaType, or null for all types.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grouper;
using Grouper.Sharing;
using BriraRex.Core;
using BriraRex.Forms;


namespace Grouper.CustomControls
{
	public class SearchControl : UIBaseControl
    {
        #region Fields

        private SearchDropDown sd;
        private TextRegion tr1;
        private BitmapButton goStopButton;
        private GDropDown mtDropDown;
        /// <summary>
        /// True between StartSearch and StopSearch; OnGoStopClicked reads it to decide which of the
        /// two the button triggers.
        /// </summary>
        protected bool searching = false;

        #endregion
        #region Delegates

        public delegate void MediaTypeChangedDelegate(MediaType mt);

		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Category("Grouper"), System.ComponentModel.Description("Media Type Changed")]
		public event MediaTypeChangedDelegate OnMediaTypeChanged;

        public delegate void StartSearchDelegate();

		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Category("Grouper"), System.ComponentModel.Description("Users wants to start a search")]
		public event StartSearchDelegate OnStartSearch;

		public delegate void StopSearchDelegate();

		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Category("Grouper"), System.ComponentModel.Description("User wants to stop a search")]
		public event StopSearchDelegate OnStopSearch;

		public delegate void TextChangedDelegate( string s );

		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Category("Grouper"), System.ComponentModel.Description("User changed search text")]
		public event TextChangedDelegate OnTextChangedInSearchBox;

        #endregion
        #region Properties
        /// <summary>
        /// Read straight from the inner search box, so it always reflects what is typed or picked
        /// from the recent list.
        /// </summary>
        public string SearchString { get { return sd.SearchString; } }

        #endregion

        #region Constructor/Destructor

        public SearchControl()
        {
            // The control is opaque and OnPaint fills every pixel, so OnPaintBackground can safely
            // do nothing.
            SetStyle(System.Windows.Forms.ControlStyles.Opaque, true);
            SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, false);
            SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.UserMouse, true);
            SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            SetStyle(System.Windows.Forms.ControlStyles.Selectable, true);
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Methods
        /// <summary>
        /// In the designer this returns before touching the app instance, so no events are hooked
        /// and the media list stays empty.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (DesignMode)
                return;

            App.AppInstance.LocalUserLoginEvent += new BriraRex.Core.App.LocalUserLoginEventHandler(AppInstance_LocalUserLoginEvent);

            SetupMediaDropDown(App.AppInstance.CurrentUser);
            sd.OnSearch += new Grouper.CustomControls.SearchDropDown.SearchDelegate(sd_OnSearch);
            sd.textbox.TextChanged += new EventHandler( textbox_TextChanged );

            base.OnLoad(e);
        }

        /// <summary>
        /// Forwards the full current search text rather than the sender, so listeners get the same
        /// value as SearchString.
        /// </summary>
        private void textbox_TextChanged(object sender, EventArgs e)
        {
            if( OnTextChangedInSearchBox != null )
                OnTextChangedInSearchBox(sd.SearchString);
        }

        /// <summary>
        /// Setting the text box to empty raises its TextChanged when text was present, so
        /// OnTextChangedInSearchBox fires with an empty string.
        /// </summary>
        public void ResetSearchText()
        {
            sd.SearchString = string.Empty;
        }

		/// <summary>
		/// Maps the selected item's MediaType name to a search kind, for example "Images" gives
		/// Pictures; the untagged "All File Types" item and any other name fall through to Default.
		/// </summary>
		public BriraRex.Forms.SearchTypes SearchType
		{
			get
			{
				if (mtDropDown.GetSelectedItem().Tag != null)
				{
					switch (((mtDropDown.GetSelectedItem().Tag as MediaType).Name))
					{
						case ("Audio"):
							return SearchTypes.Music;
						case ("Images"):
							return SearchTypes.Pictures;
						case ("Videos"):
							return SearchTypes.Videos;
						case ("Documents"):
							return SearchTypes.Documents;
					}
				}

				return SearchTypes.Default;
			}
		}

		/// <summary>
		/// Selects the entry whose MediaType has the same name as mt, or the first entry when mt is
		/// null, which relies on SetupMediaDropDown adding "All File Types" first. Names are
		/// compared because items hold the MediaType objects from the user's settings, not the
		/// caller's. OnMediaTypeChanged is raised even when no entry matched.
		/// </summary>
		public void SelectMediaType(Grouper.Sharing.MediaType mt)
		{
			if (mt == null)
			{
				// All file types was selected
				mtDropDown.SelectItem(mtDropDown.Items[0], false);
			}
			else
			{
				// Match
				foreach (GUIElement e in mtDropDown.Items)
				{
					// Only the "All File Types" entry has a null Tag, so it is skipped here and
					// reached only through the null branch.
					if (e.Tag != null
						&& (e.Tag as MediaType).Name == mt.Name)
					{
						mtDropDown.SelectItem(e, false);
						break;
					}
				}
			}

			//fire event
			if (OnMediaTypeChanged != null)
				OnMediaTypeChanged(mt);
		}
		#endregion

        #region UI stuff

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // do nothing...
        }

        /// <summary>
        /// Fills with the flat color, then draws a one-pixel bevel: light top and left, dark right
        /// and bottom. Lines run to Width - 1 and Height - 1 so they fall on the last visible pixel
        /// row and column.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush b = new SolidBrush(this.kFLAT))
                e.Graphics.FillRectangle(b, new Rectangle(0, 0, this.Width, this.Height));
            using (Pen p = new Pen(this.kTOP_EDGE, 1f))
                e.Graphics.DrawLine(p, 0, 0, this.Width - 1, 0);
            using (Pen p = new Pen(this.kRIGHT_EDGE, 1f))
                e.Graphics.DrawLine(p, this.Width - 1, 0, this.Width - 1, this.Height - 1);
            using (Pen p = new Pen(this.kBOTTOM_EDGE, 1f))
                e.Graphics.DrawLine(p, 0, this.Height - 1, this.Width - 1, this.Height - 1);
            using (Pen p = new Pen(this.kLEFT_EDGE, 1f))
                e.Graphics.DrawLine(p, 0, 0, 0, this.Height - 1);
        }

        /// <summary>
        /// The current text goes into the recent list before the state change, so the dropdown
        /// offers it next time. Passing false updates the button and flag without raising
        /// OnStartSearch, for callers that already know a search began.
        /// </summary>
        public void StartSearch(bool fireEvent)
        {
            sd.AddToMRU(sd.SearchString);
            goStopButton.PictureID = "SearchSTOP.png";
            goStopButton.TooltipText = "Click to stop in-progress search.";

            searching = true;
            
            if (fireEvent &&
                OnStartSearch != null)
                    OnStartSearch();
        }

        /// <summary>
        /// Mirror of StartSearch: restores the go image and tooltip and clears the flag, raising
        /// OnStopSearch only when fireEvent is true.
        /// </summary>
        public void StopSearch(bool fireEvent)
        {
            goStopButton.PictureID = "SearchGO.png";
            goStopButton.TooltipText = "Click to start searching the currently selected Groups and Members for files matching your search criteria.";

            searching = false;

            if (fireEvent &&
                OnStopSearch != null)
                    OnStopSearch();
        }

        /// <summary>
        /// Same button acts as go or stop depending on the searching flag, and both paths raise the
        /// matching event.
        /// </summary>
        private void OnGoStopClicked(object sender, EventArgs e)
        {
            // Do search here after adding search string to mru
            if (searching)
                StopSearch(true);
            else
                StartSearch(true);
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised by the search box on Enter or on picking a non-empty recent entry; it starts a
        /// search without checking the searching flag.
        /// </summary>
        private void sd_OnSearch()
        {
            this.StartSearch(true);
        }

		/// <summary>
		/// A null Tag marks the "All File Types" entry, so mt stays null and listeners read null as
		/// all types.
		/// </summary>
		private void MTW_ElementClicked( object sender, EventArgs e )
		{
            GUIElement g = sender as GUIElement;
            
            MediaType mt = null;
            if( g.Tag != null )
                mt = g.Tag as MediaType;

			//fire event
			if (OnMediaTypeChanged != null)
				OnMediaTypeChanged(mt);
		}

        /// <summary>
        /// Login rebuilds the list for the user who logged in; logout leaves the media dropdown
        /// empty.
        /// </summary>
        private void AppInstance_LocalUserLoginEvent(object sender, BriraRex.Core.App.LocalUserLoginEventArgs args)
        {
            if (args.Login)
                this.SetupMediaDropDown(args.User);
            else
            {
                mtDropDown.ClearItems();
            }


        }
        #endregion

        #region Aux methods
        /// <summary>
        /// Same color as the BackColor set in InitializeComponent, so the painted fill matches the
        /// designer background.
        /// </summary>
        private Color kFLAT = Color.FromArgb(221, 226, 246);
        private Color kTOP_EDGE = Color.FromArgb(255, 255, 255);
        /// <summary>
        /// Dark edge color equals the label text color set on tr1.
        /// </summary>
        private Color kRIGHT_EDGE = Color.FromArgb(000, 014, 128);
        private Color kBOTTOM_EDGE = Color.FromArgb(000, 014, 128);
        private Color kLEFT_EDGE = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Clears first so repeated logins never stack duplicate entries; with no user or no
        /// settings the list is left empty. Entry order matters: "All File Types" goes first with
        /// no Tag, then one entry per configured media type, with an icon only for the four known
        /// names. Finally the all entry is selected.
        /// </summary>
        protected void SetupMediaDropDown(Grouper.Network.User user)
        {
            mtDropDown.ClearItems();

            if (user == null)
                return;

            UserSettings settings = App.AppInstance.SharingManager.GetUserSettings(user);

            if (settings == null)
                return;

            // add "all types"
            MediaTypeWrapper mtw_all = new MediaTypeWrapper("(all)", null, null);
            GUIElement all = new GUIElement("All File Types");
            all.ElementClicked += new GUIElement.ClickDelegate(MTW_ElementClicked);
            mtDropDown.AddItem(all);

            foreach (MediaType m in settings.MediaTypes.Types)
            {
                GUIElement g = new GUIElement(m.Name);
                switch (m.Name)
                {
                    case "Audio":
                        g.MenuItemPictureID = "AiconMusic.png";
                        break;
                    case "Images":
                        g.MenuItemPictureID = "AiconPhoto.png";
                        break;
                    case "Videos":
                        g.MenuItemPictureID = "AiconVideo.png";
                        break;
                    case "Documents":
                        g.MenuItemPictureID = "AiconDocument.png";
                        break;
                    default:
                        break;
                }
                
                // SearchType, SelectMediaType and MTW_ElementClicked all read this Tag to recover
                // the MediaType.
                g.Tag = m; // Important we keep track of which media type this is
                g.ElementClicked += new GUIElement.ClickDelegate(MTW_ElementClicked);
                mtDropDown.AddItem(g);
            }

            mtDropDown.SelectItem(all, true);
        }
        #endregion
        #region Component Designer generated code
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Layout places the search box at x 57 to 385, the go/stop button at 384 and the media
        /// dropdown at 444, with the last two anchored right so they move together when the strip
        /// is resized. The go/stop click handler is hooked here, not in OnLoad.
        /// </summary>
        private void InitializeComponent()
        {
            this.sd = new SearchDropDown();
            this.mtDropDown = new GDropDown();
            this.goStopButton = new BitmapButton();
            this.tr1 = new TextRegion();
            this.SuspendLayout();
            // 
            // sd
            // 
            this.sd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.sd.BackColor = System.Drawing.Color.Transparent;
            this.sd.Location = new System.Drawing.Point(57, 2);
            this.sd.Name = "sd";
            this.sd.SearchString = "";
            this.sd.Size = new System.Drawing.Size(328, 19);
            this.sd.TabIndex = 7;
            // 
            // mtDropDown
            // 
            this.mtDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mtDropDown.BackColor = System.Drawing.Color.Transparent;
            this.mtDropDown.Location = new System.Drawing.Point(444, 2);
            this.mtDropDown.Name = "mtDropDown";
            this.mtDropDown.Size = new System.Drawing.Size(129, 19);
            this.mtDropDown.TabIndex = 6;
            // 
            // goStopButton
            // 
            this.goStopButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.goStopButton.BackColor = System.Drawing.Color.Transparent;
            this.goStopButton.Location = new System.Drawing.Point(384, 2);
            this.goStopButton.Name = "goStopButton";
            this.goStopButton.PictureID = "SearchGO.png";
            this.goStopButton.Size = new System.Drawing.Size(32, 20);
            this.goStopButton.TabIndex = 8;
            this.goStopButton.TooltipText = "Click to start searching the currently selected Groups and Members for files matc" +
                "hing your search criteria.";
            this.goStopButton.UserClicked += new System.EventHandler(OnGoStopClicked);
            // 
            // tr1
            // 
            this.tr1.BackColor = System.Drawing.Color.Transparent;
            this.tr1.Enabled = false;
            this.tr1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.tr1.HoverFont = null;
            this.tr1.ImageBorder = 2;
            this.tr1.ImageSize = new System.Drawing.Size(0, 0);
            this.tr1.IsTextBitmapped = false;
            this.tr1.Location = new System.Drawing.Point(6, 3);
            this.tr1.Name = "tr1";
            this.tr1.Size = new System.Drawing.Size(44, 16);
            this.tr1.StringTrimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.tr1.TabIndex = 9;
            this.tr1.TextColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(14)), ((System.Byte)(128)));
            this.tr1.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(14)), ((System.Byte)(128)));
            this.tr1.TextColorHover = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(14)), ((System.Byte)(128)));
            this.tr1.TextColorShadow = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.tr1.TextColorShadowHover = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.tr1.Text = "Search";
            // 
            // SearchControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(221)), ((System.Byte)(226)), ((System.Byte)(246)));
            this.Controls.Add(this.tr1);
            this.Controls.Add(this.sd);
            this.Controls.Add(this.mtDropDown);
            this.Controls.Add(this.goStopButton);
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.Name = "SearchControl";
            this.Size = new System.Drawing.Size(581, 23);
            this.ResumeLayout(false);
        }
        #endregion
    } // end class SearchControl
} // end namespace Grouper.CustomControls
