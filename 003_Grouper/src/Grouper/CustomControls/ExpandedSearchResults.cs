/*
 * Search results view: a coloured SearchResultsPanel strip on top and a ResultsFileBrowser below,
 * whose GList shows Name, Size, Type and Date Modified columns. A toolbar inside the browser
 * switches between details and thumbnail view and selects all or none. In thumbnail mode it also
 * shows a slider that scales thumbnails from 75 to 200 pixels. The control is itself the list's
 * comparer, so sorting by a column goes through CompareGItems. Any view change, from the button or
 * elsewhere, comes back through OnViewModeChanged into SetView, which keeps the button icon,
 * tooltip and slider visibility in step with the list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for ExpandedSearchResults.
	/// </summary>
	public class ExpandedSearchResults : UIBaseControl, GICompare
	{
		protected const int kNAME = 0;
		protected const int kSIZE = 1;
		protected const int kTYPE = 2;
		protected const int kMODIFIED = 3;
		private System.Windows.Forms.Panel panel;
		public SearchResultsPanel srp;
		public ResultsFileBrowser list;		
		private BitmapButton browserModeButton;
		private SliderControl sliderControl;
		private BitmapButton selectAllButton;
		private BitmapPanel bitmapPanel2;
		private BitmapButton selectNoneButton;
		public GList List { get { return list.list; } }

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExpandedSearchResults()
		{
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Column order must match kNAME, kSIZE, kTYPE and kMODIFIED, because CompareGItems
			// uses the sort column index to pick the subitem.
			List.Columns.Add(new GColumn("Name"));
			List.Columns[0].Width = ClientRectangle.Width/2;
			List.Columns.Add(new GColumn("Size"));
			List.Columns.Add(new GColumn("Type"));
			List.Columns.Add(new GColumn("Date Modified"));

			List.ViewMode = GList.ViewModes.Details;
			list.list.CustomComparer = this;
			list.list.SortDirection = GList.SortDirections.Up;
			list.list.SortColumn = kNAME;
			List.OnViewModeChanged += new GList.GList_ViewModeChanged(List_OnViewModeChanged);
			// Run once here because the view-mode handler only fires on later changes, and the
			// slider otherwise keeps the designer's 0.5 instead of the list's image size.
			SetView();
			SetSliderFromImageSize();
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
		#region Component Designer generated code
		/**
		 * function SetSliderFromImageSize
		 * 
		 * overview: takes the current image size from the property and correctly sets
		 *           the value of the slider.  
		 *
		 * usage: Call any time you change the image size from not within the slider
		 *        and want the slider to follow.
		 * 
		 */ 
		protected void SetSliderFromImageSize()
		{
			// Inverse of OnSliderMoved: an image size of 75 maps to 0 and 200 to 1; for example,
			// 100 gives 25 / 125 = 0.2, with float division keeping the fraction.
			float value = (List.ImageSize - 75);
			sliderControl.SliderValue = (value / 125);
		}

		protected void SetView()
		{
			if(DesignMode)
				return;
			switch(List.ViewMode)
			{
				case GList.ViewModes.Details :
					browserModeButton.PictureID = "DbtnIconview.png";
					browserModeButton.TooltipText = "Show files in thumbnail mode";
					sliderControl.Visible = false;
					break;
				case GList.ViewModes.Thumbnail :
					browserModeButton.PictureID = "DbtnListview.png";
					browserModeButton.TooltipText = "Show files in details mode";
					sliderControl.Visible = true;
					break;
			}
		}


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel = new System.Windows.Forms.Panel();
			this.list = new ResultsFileBrowser();
			this.selectNoneButton = new BitmapButton();
			this.bitmapPanel2 = new BitmapPanel();
			this.selectAllButton = new BitmapButton();
			this.sliderControl = new SliderControl();
			this.browserModeButton = new BitmapButton();
			this.srp = new SearchResultsPanel();
			this.panel.SuspendLayout();
			this.list.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel.Controls.Add(this.list);
			this.panel.Controls.Add(this.srp);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(295, 229);
			this.panel.TabIndex = 0;
			// 
			// list
			// 
			this.list.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.list.Controls.Add(this.selectNoneButton);
			this.list.Controls.Add(this.bitmapPanel2);
			this.list.Controls.Add(this.selectAllButton);
			this.list.Controls.Add(this.sliderControl);
			this.list.Controls.Add(this.browserModeButton);
			this.list.ForeColor = System.Drawing.Color.Black;
			this.list.Location = new System.Drawing.Point(-1, 70);
			this.list.Name = "list";
			this.list.Size = new System.Drawing.Size(295, 156);
			this.list.TabIndex = 1;
			// 
			// selectNoneButton
			// 
			this.selectNoneButton.BackColor = System.Drawing.Color.Transparent;
			this.selectNoneButton.ForceDown = false;
			this.selectNoneButton.Location = new System.Drawing.Point(54, 3);
			this.selectNoneButton.Name = "selectNoneButton";
			this.selectNoneButton.PictureID = "DbtnUnSelectAll.png";
			this.selectNoneButton.Size = new System.Drawing.Size(14, 14);
			this.selectNoneButton.TabIndex = 24;
			this.selectNoneButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.selectNoneButton.TooltipText = "";
			this.selectNoneButton.UserClicked += new System.EventHandler(this.OnSelectNoneClicked);
			// 
			// bitmapPanel2
			// 
			this.bitmapPanel2.BackColor = System.Drawing.Color.Transparent;
			this.bitmapPanel2.ImageMode = Grouper.CustomControls.BitmapPanel.ImageModes.Tiled;
			this.bitmapPanel2.Location = new System.Drawing.Point(28, 3);
			this.bitmapPanel2.Name = "bitmapPanel2";
			this.bitmapPanel2.PictureID = "DbtnTransDiv.png";
			this.bitmapPanel2.Size = new System.Drawing.Size(2, 13);
			this.bitmapPanel2.TabIndex = 23;
			// 
			// selectAllButton
			// 
			this.selectAllButton.BackColor = System.Drawing.Color.Transparent;
			this.selectAllButton.ForceDown = false;
			this.selectAllButton.Location = new System.Drawing.Point(37, 3);
			this.selectAllButton.Name = "selectAllButton";
			this.selectAllButton.PictureID = "DbtnAll.png";
			this.selectAllButton.Size = new System.Drawing.Size(14, 14);
			this.selectAllButton.TabIndex = 22;
			this.selectAllButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.selectAllButton.TooltipText = "";
			this.selectAllButton.UserClicked += new System.EventHandler(this.OnSelectAllClicked);
			// 
			// sliderControl
			// 
			this.sliderControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top)));
			this.sliderControl.BackColor = System.Drawing.Color.Transparent;
			this.sliderControl.Location = new System.Drawing.Point(176, 4);
			this.sliderControl.Name = "sliderControl";
			this.sliderControl.Size = new System.Drawing.Size(113, 13);
			this.sliderControl.SliderValue = 0.5F;
			this.sliderControl.TabIndex = 21;
			this.sliderControl.TooltipText = "Slide to increase and decrease thumbnail size in share browser";
			this.sliderControl.ValueChanged += new Grouper.CustomControls.SliderControl.OnValueChanged(this.OnSliderMoved);
			// 
			// browserModeButton
			// 
			this.browserModeButton.BackColor = System.Drawing.Color.Transparent;
			this.browserModeButton.ForceDown = false;
			this.browserModeButton.Location = new System.Drawing.Point(8, 3);
			this.browserModeButton.Name = "browserModeButton";
			this.browserModeButton.PictureID = "DbtnListview.png";
			this.browserModeButton.Size = new System.Drawing.Size(14, 14);
			this.browserModeButton.TabIndex = 18;
			this.browserModeButton.TextColorDisabled = System.Drawing.Color.FromArgb(((System.Byte)(105)), ((System.Byte)(105)), ((System.Byte)(105)));
			this.browserModeButton.TooltipText = "";
			this.browserModeButton.UserClicked += new System.EventHandler(this.OnViewModeClicked);
			// 
			// srp
			// 
			this.srp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.srp.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(233)), ((System.Byte)(170)), ((System.Byte)(97)));
			this.srp.FilesList = null;
			this.srp.Location = new System.Drawing.Point(0, 0);
			this.srp.Name = "srp";
			this.srp.Size = new System.Drawing.Size(293, 70);
			this.srp.TabIndex = 0;
			// 
			// ExpandedSearchResults
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panel);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Name = "ExpandedSearchResults";
			this.Size = new System.Drawing.Size(295, 229);
			this.panel.ResumeLayout(false);
			this.list.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnViewModeClicked(object sender, System.EventArgs e)
		{
			if(List.ViewMode == GList.ViewModes.Details)
				this.List.ViewMode = GList.ViewModes.Thumbnail;
			else
				this.List.ViewMode = GList.ViewModes.Details;
		}

		private void OnSliderMoved(float v)
		{			
			// A slider value between 0 and 1 gives 75 to 200 pixels; for example, 0.2 gives 75 +
			// 25 = 100.
			List.ImageSize = 75 + (int) Math.Round(125f * v);
			list.Update();
		}

		private void OnSelectAllClicked(object sender, System.EventArgs e)
		{
			List.SelectAll();
		}

		private void OnSelectNoneClicked(object sender, System.EventArgs e)
		{
			List.ClearSelections();
		}

		protected override void OnSizeChanged(EventArgs e) 
		{
			base.OnSizeChanged(e);

			// Keeps the browser below the 70-pixel search panel strip, filling the rest; the inner
			// GList then fills the browser below its own top, leaving the toolbar row visible.
			list.SetBounds(-1, 70, ClientRectangle.Width, ClientRectangle.Height-70);
			list.list.Size = new System.Drawing.Size(list.ClientRectangle.Width, list.ClientRectangle.Height-list.list.Top);
		}

		#region GICompare Members

		public int CompareGItems(GList list, GItem g1, GItem g2, int column)
		{
			switch(column)
			{
				case kNAME :
					// Name compares the item text; the other columns use subitems, with size and
					// date read from Tag, which must hold a boxed long and a DateTime or the cast
					// throws.
					return String.Compare(g1.Text, g2.Text);
					
				case kTYPE :
					return String.Compare(g1.SubItems[kTYPE].Text, g2.SubItems[kTYPE].Text);

				case kMODIFIED :
					return System.DateTime.Compare((System.DateTime)g1.SubItems[kMODIFIED].Tag, (System.DateTime)g2.SubItems[kMODIFIED].Tag);
					
				case kSIZE :
					return ((long)g1.SubItems[kSIZE].Tag).CompareTo((long)g2.SubItems[kSIZE].Tag);
			}

			// Any other column compares as equal.
			return 0;
		}

		#endregion

		private void List_OnViewModeChanged(GList.ViewModes m)
		{
			SetView();
		}

	}
}
