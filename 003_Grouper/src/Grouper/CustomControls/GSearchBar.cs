/*
 * A search box made of a text field and a button that forwards searches to an ISearchBar. Pressing
 * the button or activating the text both go through searchButton_Click, which starts a search with
 * the typed text or stops the running one. The running state is set only from outside, through
 * SearchStarted, which also switches the button caption. Assigning SearchBar hides the control
 * when it is null and otherwise takes its default prompt text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Grouper.Sharing;
using BriraRex.Core;
using Grouper;

namespace Grouper.CustomControls
{
	/// <summary>
	/// GSearchBar control.
	/// </summary>
	public class GSearchBar : UIBaseControl
	{
		private BitmapPanel bitmapPanel1;
		private Grouper.CustomControls.BitmapButton searchButton;
		private Grouper.CustomControls.GText searchText;
		private System.ComponentModel.Container components = null;

		private ISearchBar _searchBar;
		private bool isSearchActive = false;

		public GSearchBar()
		{
			this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.bitmapPanel1 = new BitmapPanel();
			this.searchText = new Grouper.CustomControls.GText();
			this.searchButton = new Grouper.CustomControls.BitmapButton();
			this.bitmapPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// bitmapPanel1
			// 
			this.bitmapPanel1.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel1.Controls.Add(this.searchText);
			this.bitmapPanel1.ForwardFocus = true;
			this.bitmapPanel1.ImageMode = BitmapPanel.ImageModes.TopLeft;
			this.bitmapPanel1.Location = new System.Drawing.Point(1, 2);
			this.bitmapPanel1.Name = "bitmapPanel1";
			this.bitmapPanel1.PictureID = "DTB_Search.png";
			this.bitmapPanel1.RedrawOnFocusChange = false;
			this.bitmapPanel1.RollOver = false;
			this.bitmapPanel1.Size = new System.Drawing.Size(143, 27);
			this.bitmapPanel1.TabIndex = 0;
			this.bitmapPanel1.Text = "bitmapPanel1";
			// 
			// searchText
			// 
			this.searchText.AcceptReturn = true;
			this.searchText.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.searchText.EmptyText = "Search Grouper";
			this.searchText.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.searchText.Location = new System.Drawing.Point(10, 5);
			this.searchText.MaxText = 1024;
			this.searchText.Name = "searchText";
			this.searchText.Size = new System.Drawing.Size(118, 17);
			this.searchText.TabIndex = 0;
			this.searchText.Text = "";
			this.searchText.OnTextActivated += new EventHandler(this.OnSearchTextActivated);
			// 
			// searchButton
			// 
			this.searchButton.BackColor = System.Drawing.Color.Transparent;
			this.searchButton.CapInset = 2;
			this.searchButton.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.searchButton.ForceDown = false;
			this.searchButton.Location = new System.Drawing.Point(144, 2);
			this.searchButton.Name = "searchButton";
			this.searchButton.PictureID = "DTB_Go.png";
			this.searchButton.Size = new System.Drawing.Size(54, 27);
			this.searchButton.TabIndex = 1;
			this.searchButton.Text = "Search";
			this.searchButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.searchButton.TooltipText = "Start a search";
			this.searchButton.Click += new EventHandler(this.searchButton_Click);
			// 
			// GSearchBar
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.searchButton);
			this.Controls.Add(this.bitmapPanel1);
			this.Name = "GSearchBar";
			this.Size = new System.Drawing.Size(198, 29);
			this.bitmapPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public bool SearchStarted
		{
			set
			{
				isSearchActive = value;
				if (isSearchActive)
					searchButton.Text = "Stop";
				else
					searchButton.Text = "Search";
			}
		}

		public ISearchBar SearchBar
		{
			set
			{
				_searchBar = value;
				this.Visible = _searchBar != null;
				if (_searchBar != null)
					searchText.EmptyText = _searchBar.DefaultSearchText;
			}
		}

		private void searchButton_Click(object sender, EventArgs e)
		{
			// Two fixed search texts are handled before any search: the first enables debugging
			// and shows the debug console, the second throws an exception.
			if (searchText.Text == "asdpokqwepok")
			{
				App.AppInstance.EnableDebugging();
				DebugManager.DebugManager.Singleton.ShowConsole();
				return;
			}
			else if (searchText.Text == "asdpokqwepok2")
			{
				throw new Exception();
			}

			// The click does not change isSearchActive itself, so the caller has to set
			// SearchStarted after starting or stopping, or every click will try to start a search.
			if (!isSearchActive)
			{
				_searchBar.StartSearch(searchText.Text, null);
			}
			else
			{
				_searchBar.StopSearch();
			}
		}

		//to maintain transparency
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// With a transparent BackColor, the base background painting is used so the parent
			// shows through; otherwise a plain gray fill is drawn.
			if (this.BackColor == Color.Transparent)
			{ // Support TransparentBackColor
				base.OnPaintBackground(e);
				return;
			}

			e.Graphics.FillRectangle(Brushes.Gainsboro, this.ClientRectangle);
		}

		#region BrowseManager events
		private void BrowseManager_RefreshCompleteEvent(IBrowseFolder folder)
		{
			// Only refreshes of search-result folders toggle the search; other folders are
			// ignored.
			if (folder is ISearchResults)
			{
				searchButton_Click(null, EventArgs.Empty);
			}
		}

		#endregion
		#region Search Results event handlers
		private void searchResults_OnSearchStopped()
		{
			searchButton_Click(null, EventArgs.Empty);
		}
		#endregion

		private void OnSearchTextActivated(object sender, EventArgs e)
		{
			searchButton_Click(this, EventArgs.Empty);
		}
	}
}
