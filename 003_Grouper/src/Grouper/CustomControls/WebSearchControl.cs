/*
 * A bordered control with a label, a text box, a button and a logo panel for entering a web
 * search. Clicking the button raises OnWebSearchClick with the text box's current contents. The
 * constructor sets owner-drawn, double-buffered styles and builds the child controls, then shows
 * the logo when the branded parameter "Search" reads true. OnPaint fills the whole control white
 * and draws a one-pixel border that is white on the top and left and dark blue on the right and
 * bottom.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using BriraRex.Core;

namespace Grouper.CustomControls {
	/// <summary>
    /// Control for entering a web search.
	/// </summary>
    public class WebSearchControl : UIBaseControl {
        // search text box
		private TextBox searchText;
        // search button
		private BitmapButton searchButton;
		private BitmapPanel bitmapPanel1;
		private System.Windows.Forms.Label label2;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        // for border color
        private Color kTOP_EDGE = Color.FromArgb(255, 255, 255);
        // for border color
        private Color kRIGHT_EDGE = Color.FromArgb(0, 14, 128);
        // for border color
        private Color kBOTTOM_EDGE = Color.FromArgb(0, 14, 128);
        // for border color
        private Color kLEFT_EDGE = Color.FromArgb(255, 255, 255);

        // ----------------------------------------------------------------------
        // Control Constructor.
        // ----------------------------------------------------------------------
		public WebSearchControl() {
			// With Opaque and AllPaintingInWmPaint the background is not erased separately, so
			// OnPaint must cover the full area itself.
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, false);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, true);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			if(DesignMode) {
				return;
			}
			// Only when the branded "Search" parameter reads true does the panel get the logo;
			// otherwise bitmapPanel1 keeps no picture.
			if (App.AppInstance.GetBrandedParameterAsBool("Search")) {
                bitmapPanel1.PictureID =
                    "SearchLogo.png";
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.label2 = new System.Windows.Forms.Label();
            this.searchText = new System.Windows.Forms.TextBox();
            this.searchButton = new Grouper.CustomControls.BitmapButton();
            this.bitmapPanel1 = new Grouper.CustomControls.BitmapPanel();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(6, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(169, 23);
            this.label2.TabIndex = 0;
            this.label2.Text = "Search the web for:";
            // 
            // searchText
            // 
            this.searchText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.searchText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.searchText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.searchText.Location = new System.Drawing.Point(6, 28);
            this.searchText.Name = "searchText";
            this.searchText.Size = new System.Drawing.Size(336, 22);
            this.searchText.TabIndex = 1;
            this.searchText.Text = "";
            // 
            // searchButton
            // 
            this.searchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchButton.BackColor = System.Drawing.Color.Transparent;
            this.searchButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.searchButton.Location = new System.Drawing.Point(348, 28);
            this.searchButton.Name = "searchButton";
            this.searchButton.TabIndex = 2;
            this.searchButton.Text = "Search";
            this.searchButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
            this.searchButton.Click += new System.EventHandler(this.searchClick);
            // 
            // bitmapPanel1
            // 
            this.bitmapPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bitmapPanel1.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Centered;
            this.bitmapPanel1.Location = new System.Drawing.Point(430, 7);
            this.bitmapPanel1.Name = "bitmapPanel1";
            this.bitmapPanel1.Size = new System.Drawing.Size(106, 44);
            this.bitmapPanel1.TabIndex = 3;
            // 
            // WebSearchControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.bitmapPanel1);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.searchText);
            this.Controls.Add(this.label2);
            this.Name = "WebSearchControl";
            this.Size = new System.Drawing.Size(543, 58);
            this.ResumeLayout(false);

        }
		#endregion

        // ----------------------------------------------------------------------
        /// <summary>
        /// Paint override
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e) {
            using (Brush b = new SolidBrush(Color.White)) {
                // Fills the whole control rather than only the clip rectangle, since no background
                // is painted beneath it.
                e.Graphics.FillRectangle(b, new Rectangle(0, 0, this.Width, this.Height));
            }

            using (Pen p = new Pen(kTOP_EDGE, 1.0f)) {
                // Lines end at Width-1 and Height-1 so each one-pixel edge falls on the last
                // visible row or column.
                e.Graphics.DrawLine(p, 0, 0, this.Width - 1, 0);
            }
            using (Pen p = new Pen(kRIGHT_EDGE, 1.0f)) {
                e.Graphics.DrawLine(p, this.Width - 1, 0, this.Width - 1, this.Height - 1);
            }
            using (Pen p = new Pen(kBOTTOM_EDGE, 1.0f)) {
                e.Graphics.DrawLine(p, 0, this.Height - 1, this.Width - 1, this.Height - 1);
            }
            using (Pen p = new Pen(kLEFT_EDGE, 1.0f)) {
                e.Graphics.DrawLine(p, 0, 0, 0, this.Height - 1);
            }

		}

        // ----------------------------------------------------------------------
        /// <summary>
        /// delegated used when click search
        /// </summary>
		public delegate void WebSearchClickDelegate(string searchText);
        /// <summary>
        /// delegate invokved when click search
        /// </summary>
		public event WebSearchClickDelegate OnWebSearchClick;
		private void searchClick(object sender, EventArgs e) {
                        // The event is null while nothing has subscribed; the text is read at
                        // click time, so handlers get whatever is typed right then.
                        if (OnWebSearchClick != null) {
                                OnWebSearchClick(searchText.Text);
                        }
		}

        // ----------------------------------------------------------------------
        /// <summary>
        /// returns the current string in the text box
        /// </summary>
		public string SearchText {
			// Reads and writes the text box directly, so setting this replaces anything the user
			// has typed.
			get { return searchText.Text; }
			set { searchText.Text = value; }
		}
	}
}
