/*
 * Shows one ResultsFolder as a row with its icon, its path, a count of selected matching files, an
 * Include checkbox and an expand button. Initialize binds the folder and must run before painting
 * or counting, since both read it. The FilesList setter hooks a GList whose selection is written
 * back into each ResultsFile's Include flag. The checkbox writes the folder's Include flag, which
 * greys the row and makes the count zero. Expand clicks and file selection changes are passed on
 * through the ExpandClicked and OnFileSelectionsChanged events.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Grouper.Network;
using BriraRex.Core;
using BriraRex.Forms;

namespace Grouper.CustomControls
{
	public class SearchResultsPanel : System.Windows.Forms.UserControl
	{
		//[ Members ]---------------------------------------------------

		public BitmapButton	expandButton;
		public TextRegion	pathText;

		private Panel			iconPanel;
		private TextRegion		selectionText;
		public CheckBox		includeCheckbox;

		public delegate void	OnExpandClickedDelegate(SearchResultsPanel srp);
		private OnExpandClickedDelegate	expandClicked;
		protected GList			filesList = null;

		public delegate void	SelectionsChangedDelegate();

		protected ResultsFolder folder;
		public	int				iconIndex = -1;
		public	SysImageList	imageList = null;

		/// <summary>
		/// Each assignment of a non-null list subscribes filesList_SelectionChange to that list's
		/// SelectionChanged.
		/// </summary>
		public GList FilesList{ get{ return filesList; }  set{ filesList = value;
			if(filesList != null )
				filesList.SelectionChanged += new GList.GList_SelectionChangedDelegate(filesList_SelectionChange);
		} }

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private SelectionsChangedDelegate		fileSelectionsChanged;

		public SearchResultsPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
			base.Dispose( disposing );
		}

		/// <summary>
		/// Setting Checked at the end raises OnIncludeChanged only when the value differs from the
		/// checkbox's current state, and that handler then recolours the row.
		/// </summary>
		public void Initialize(ResultsFolder rf, int ii, SysImageList il)
		{
			folder = rf;
			iconIndex = ii;
			imageList = il;
			pathText.Text = rf.Path;
			UpdateSelectedText();
			includeCheckbox.Checked=folder.Include;
		}

		public void UpdateSelectedText()
		{
			selectionText.Text = String.Format("{0} of {1} matching files in folder selected.", GetSelectedCount(), folder.Files.Count );
			selectionText.Refresh();
		}

		public ResultsFolder Folder
		{
			get{ return folder; }
		}

		public int GetSelectedCount()
		{
			// An excluded folder reports 0 whatever its files' own flags, so a folder of 5 files
			// with 3 selected reads "0 of 5 matching files in folder selected."
			if( folder.Include == false )
				return 0;
			return folder.SelectedFileCount();
		}


		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.iconPanel = new System.Windows.Forms.Panel();
			this.expandButton = new BitmapButton();
			this.pathText = new TextRegion();
			this.includeCheckbox = new System.Windows.Forms.CheckBox();
			this.selectionText = new TextRegion();
			this.SuspendLayout();
			//
			// iconPanel
			//
			this.iconPanel.BackColor = Color.Transparent;
			this.iconPanel.Location = new System.Drawing.Point(5, 4);
			this.iconPanel.Name = "iconPanel";
			this.iconPanel.Size = new System.Drawing.Size(32, 32);
			this.iconPanel.TabIndex = 1;
			this.iconPanel.Paint += new PaintEventHandler(OnPaintIconPanel);
			this.iconPanel.DoubleClick += OnPathClicked;

			//
			// expandButton
			//
			this.expandButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))); 
			this.expandButton.BackColor = Color.Transparent;
			this.expandButton.Location = new System.Drawing.Point(296, 41);
			this.expandButton.Name = "expandButton";
			this.expandButton.PictureID = "DialogBtnFolderOpen.png";
			this.expandButton.Size = new System.Drawing.Size(68, 25);
			this.expandButton.TabIndex = 11;
			this.expandButton.UserClicked += new EventHandler(this.OnExpandClicked);

			//
			// pathText
			//
			this.pathText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))); 
			this.pathText.BackColor = Color.Transparent;
			this.pathText.Font = new System.Drawing.Font("Arial", 12F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.pathText.HAlign = System.Drawing.StringAlignment.Near;
			this.pathText.Location = new System.Drawing.Point(44, 0);
			this.pathText.Name = "pathText";
			this.pathText.Size = new System.Drawing.Size(247, 20);
			this.pathText.StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
			this.pathText.TabIndex = 7;
			this.pathText.TextColor = System.Drawing.Color.FromArgb(50, 65, 115);
			this.pathText.TextColorDisabled = System.Drawing.Color.DarkGray;
			this.pathText.TextColorHover = System.Drawing.Color.FromArgb(233, 170, 97);
			this.pathText.TextColorShadow = System.Drawing.Color.FromArgb(64, 0, 0, 0);
			this.pathText.TextColorShadowHover = System.Drawing.Color.Black;
			this.pathText.Text = "# Path";
			this.pathText.UserClicked += OnPathClicked;

			//
			// checkbox
			//
			this.includeCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))); 
			this.includeCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.includeCheckbox.Font = new System.Drawing.Font("Arial", 12F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.includeCheckbox.ForeColor = System.Drawing.Color.FromArgb(50, 65, 115);
			this.includeCheckbox.Location = new System.Drawing.Point(6, 49);
			this.includeCheckbox.Name = "includeCheckbox";
			this.includeCheckbox.Size = new System.Drawing.Size(124, 15);
			this.includeCheckbox.TabIndex = 9;
			this.includeCheckbox.Text = "Include Folder";
			this.includeCheckbox.CheckedChanged += new EventHandler(this.OnIncludeChanged);

			//
			// selectionText
			//
			this.selectionText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))); 
			this.selectionText.BackColor = Color.Transparent;
			this.selectionText.Font = new System.Drawing.Font("Arial", 12F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.selectionText.HAlign = System.Drawing.StringAlignment.Near;
			this.selectionText.Location = new System.Drawing.Point(44, 20);
			this.selectionText.Name = "selectionText";
			this.selectionText.RollOver = false;
			this.selectionText.Size = new System.Drawing.Size(318, 18);
			this.selectionText.StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
			this.selectionText.TabIndex = 10;
			this.selectionText.TextColor = System.Drawing.Color.FromArgb(50, 65, 115);
			this.selectionText.TextColorDisabled = System.Drawing.Color.DarkGray;
			this.selectionText.TextColorShadow = System.Drawing.Color.FromArgb(64, 0, 0, 0);
			this.selectionText.TextColorShadowHover = System.Drawing.Color.FromArgb(64, 0, 0, 0); 
			this.selectionText.Text = "# Selected";

			//
			// SearchResultsPanel
			//
			this.BackColor = System.Drawing.Color.FromArgb(235, 238, 245);
			this.Controls.Add(this.selectionText);
			this.Controls.Add(this.includeCheckbox);
			this.Controls.Add(this.pathText);
			this.Controls.Add(this.expandButton);
			this.Controls.Add(this.iconPanel);
			this.Name = "SearchResultsPanel";
			this.Size = new System.Drawing.Size(371, 69);
			this.ResumeLayout(false);
		}
		private void OnPaintIconPanel(object sender, PaintEventArgs e)
		{
			// An index of -1 means no icon was assigned, so nothing is drawn.
			if( iconIndex != -1 )
			{
				// On XP an excluded or disabled folder's icon is drawn saturated through a raw
				// device context, which must be released before returning. On other systems it
				// falls through to the normal draw.
				if( folder.Include==false || this.Enabled==false )
				{
					if (UIUtility.Singleton.IsXP())
					{
						IntPtr hdc = e.Graphics.GetHdc();
						imageList.DrawImage( hdc, iconIndex, 0, 0, ImageListDrawItemConstants.ILD_SELECTED | ImageListDrawItemConstants.ILD_SCALE, 32, 32, Color.Black, ImageListDrawStateConstants.ILS_SATURATE, Color.Black, Color.Black);
						e.Graphics.ReleaseHdc(hdc);
						return;
					}
				}
				imageList.DrawIcon( e.Graphics, iconIndex, 0, 0);
			}
		}
		
		public event OnExpandClickedDelegate ExpandClicked
		{
			add
			{
				// Both events lock on the panel while they add or remove handlers.
				lock (this)
				{
					expandClicked += value;
				}
			}
			remove
			{
				lock (this)
				{
					expandClicked -= value;
				}
			}
		}
		
		private void OnExpandClicked(object sender, EventArgs e)
		{
			if( expandClicked != null )
				expandClicked(this);
		}
		
		private void OnIncludeChanged(object sender, EventArgs e)
		{
			// The icon panel is repainted so the dimmed or normal icon matches the new flag.
			folder.Include = includeCheckbox.Checked;
			iconPanel.Refresh();
			Color textColor = (folder.Include)? UIPalette.Singleton.ItemText : Color.Gray;
			selectionText.TextColor = pathText.TextColor = textColor;
			this.expandButton.Enabled = folder.Include;
			UpdateSelectedText();
		}

		private void filesList_SelectionChange()
		{
			ArrayList al = filesList.SelectedTags;
			// A file counts as selected when its object is among the list's selected tags.
			foreach( ResultsFile res in folder.Files )
			{
				res.Include = al.Contains(res);
			}
			UpdateSelectedText();
			if( fileSelectionsChanged != null )
				fileSelectionsChanged();
		}

		private void OnPathClicked(object sender, EventArgs e)
		{
			// Reached from a click on the path text and from a double-click on the icon.
			App.AppInstance.Commands.ExplorerFolder( Folder.Path );
		}

		public event SelectionsChangedDelegate OnFileSelectionsChanged
		{
			add
			{
				lock (this)
				{
					fileSelectionsChanged += value;
				}
			}
			remove
			{
				lock (this)
				{
					fileSelectionsChanged -= value;
				}
			}
		}
		
		/// <summary>
		/// Only the button image changes; the caller keeps track of whether the folder is expanded.
		/// </summary>
		public void ShowExpand()
		{
			expandButton.PictureID = "DialogBtnFolderOpen.png";
		}

		public void ShowClose()
		{
			expandButton.PictureID = "DialogBtnFolderClose.png";
		}

	}
}
