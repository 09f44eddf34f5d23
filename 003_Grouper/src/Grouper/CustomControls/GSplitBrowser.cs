/*
 * A browser control stacks an optional preview viewer above a horizontal splitter. Below the
 * splitter sits a skinned navigation stripe holding a location drop-down and a toolbar, and a list
 * fills the rest. The stripe's height and the widths of its three parts come from zones read from
 * a skin file in the constructor, and OnPaint draws the stripe at the splitter's bottom, or at the
 * top when the preview is hidden. Layout is manual: OnLayout does nothing, and DoSizeChange,
 * OnSplitterMoved and PositionToolbar assign every child's bounds. ShowPreview toggles the
 * splitter and viewer and feeds the list's selection to the viewer. The toolbar holds up, preview
 * and view buttons plus a slider that sets the list's image size.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;

using Grouper.CustomControls;

namespace Grouper.CustomControls
{
	public class GSplitBrowser : UIBaseControl	{
		protected GUIElement  guiNavUp;
		protected GUIElement  guiSwitchView;
		protected GList       list;
		private	  HSplitter   hSplitter;
		protected GToolBar    toolbar;
		protected GObjectViewer  objectViewer;
		protected GUIElement  guiTogglePreview;
		protected GCombo      locationDropDown;

		/// <summary>
		/// Stripe metrics taken from the skin zones in the constructor; they stay zero until then.
		/// </summary>
		protected int kNAV_HEIGHT;
		protected int kMIN_LEFT;
		protected int kMIN_RIGHT;
		protected int kCENTER;
		/// <summary>
		/// Upper limit, in pixels, on the width of the stripe's right part, which is also the
		/// toolbar's width.
		/// </summary>
		protected const int kMAX_TOOLBAR_WIDTH = 190;

		protected ArrayList zones;
		protected Bitmap skin;

		protected System.Random random;

		protected SliderControl sc;

		private Container components = null;

		[Browsable(false)]
		public GObjectViewer ObjectViewer {
			get {
				return objectViewer;
			}
		}

		public GList List {
			get { return list; }
		}

		[DefaultValue(false)]
		[Category("Grouper")]
		[Description("If false the preview area is hidden")]
		public bool ShowPreview {
			get { return showPreview; }
				set {
				SetShowPreview (value);
			}
		}

		/// <summary>
		/// Declared after its property; it starts false, so the preview is hidden until ShowPreview
		/// is set.
		/// </summary>
		protected bool showPreview = false;

		[Description("Show / Hide the Location drop down")]
		[DefaultValue(true)]
		[Category("Grouper")]
		public bool ShowLocator {
			get { return showLocator; }
			set {
				// Stores the flag and applies it to the drop-down in one step; it relies on
				// InitializeComponent having created the drop-down.
				locationDropDown.Visible = showLocator = value;
			}
		}

		protected bool showLocator = true;



		#region constructor & destructor
		public GSplitBrowser() {
			SetStyle (ControlStyles.ResizeRedraw, false);
			// The control is opaque and paints everything in OnPaint without erasing. ResizeRedraw
			// is off, so after a resize only areas invalidated by DoSizeChange are repainted.
			SetStyle (ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);

			InitializeComponent ();

			// bckgrnd
			bool bOk = Zone.ReadZones ("ShareNavBarBckgrnd.xml", ref zones, ref skin);
			Zone z;
			z = Zone.FindZone (zones, "ShareNavLeft");
			// The left zone sets both the stripe height and the left part's minimum width.
			kNAV_HEIGHT = z.Bounds.Height;
			kMIN_LEFT = z.Bounds.Width;
			z = Zone.FindZone (zones, "ShareNavRight");
			kMIN_RIGHT = z.Bounds.Width;
			z = Zone.FindZone (zones, "ShareNavCenter");
			kCENTER = z.Bounds.Width;

			// Must run after InitializeComponent, because it wires the list, toolbar and GUI
			// elements that method creates.
			InitializeToolBar ();

			// For some odd reason we have to post this to layout after the the rest
			// is initialized... no other logical order.
			SetShowPreview (showPreview);
		}

		protected override void Dispose(bool disposing) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion


		/// <summary>
		/// The viewer gets the current preview visibility, but its bounds are assigned only when
		/// OnSplitterMoved runs.
		/// </summary>
		public void SetObjectViewer (GObjectViewer gov) {
			objectViewer = gov;
			objectViewer.Visible = showPreview;
			Controls.Add (objectViewer);
		}

		protected override void OnPaint (PaintEventArgs e) {

			// Clears the visible area to the stripe colour with SourceCopy before the skin is
			// drawn over it.
			using (SolidBrush br = new SolidBrush (UIPalette.Singleton.kLIGHT_STRIPE)) {
				e.Graphics.SmoothingMode = SmoothingMode.None;
				e.Graphics.CompositingMode = CompositingMode.SourceCopy;
				e.Graphics.FillRectangle (br, e.Graphics.VisibleClipBounds);
			}

			e.Graphics.SmoothingMode = SmoothingMode.None;
			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			e.Graphics.CompositingMode = CompositingMode.SourceCopy;
			e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

			// With the preview shown, the stripe sits directly under the splitter; otherwise it
			// sits at the top.
			int offsetY = showPreview ? hSplitter.Bottom : 0;

			// stripes
			if (ClientRectangle.Width < kMIN_LEFT + kMIN_RIGHT + kCENTER) {
				// Draw a stretched version of the right.
				Zone rz = Zone.FindZone (zones, "ShareNavRight");
				Zone.StretchZone (e.Graphics, skin, rz, new Rectangle (0, offsetY, ClientRectangle.Width, kNAV_HEIGHT));
			}
			else {
				// In the wide case the right part is drawn at the right edge and the centre zone
				// at its natural width just left of it. The left zone then fills everything that
				// remains.
				int rightSize = FindRightSize ();

				// Right
				Zone rz = Zone.FindZone (zones, "ShareNavRight");
				Zone.StretchZone (e.Graphics, skin, rz, new Rectangle (ClientRectangle.Width - rightSize, offsetY, rightSize, kNAV_HEIGHT));

				// Center
				Zone cz = Zone.FindZone (zones, "ShareNavCenter");
				Zone.DrawZone (e.Graphics, skin, cz, ClientRectangle.Width - rightSize - cz.Bounds.Width, offsetY);

				// Left
				Zone lz = Zone.FindZone (zones, "ShareNavLeft");
				Zone.DrawZone (e.Graphics, skin, lz, new Rectangle (0, offsetY, ClientRectangle.Width - rightSize - cz.Bounds.Width, kNAV_HEIGHT));
				
			}
			// SourceOver again: a transparent child's fill, painted after this, would wipe the skin (see ProfileImageProvider).
			e.Graphics.CompositingMode = CompositingMode.SourceOver;
		}

		protected int FindRightSize () {
			// Gives the right part at most 190 pixels but never more than the left and centre
			// minima leave, e.g. width 600 with left 100 and centre 20 gives 190, and width 250
			// gives 130.
			return Math.Min (kMAX_TOOLBAR_WIDTH, ClientRectangle.Width - (kMIN_LEFT + kCENTER));
		}

		protected Rectangle GetTitleArea () {
			// Always measured from the splitter's bottom, whether or not the preview is shown.
			return new Rectangle (0, hSplitter.Bottom, ClientRectangle.Width, kNAV_HEIGHT);
		}

		public void RemoveUpOption () {
			guiNavUp.Visible = false;
		}

		public void RemovePreviewOption () {
			guiTogglePreview.Visible = false;
		}

		/// <summary>
		/// The generator is seeded once from the current millisecond. Next picks a row from 0 up to
		/// Ymax minus one, and the result is raised to Ymin when it falls below it.
		/// </summary>
		public void RandomizeSplitter () {
			if (random == null) {
				random = new Random (DateTime.Now.Millisecond);
			}

			int y = random.Next (hSplitter.Ymax);
			// respect the min bound
			y = Math.Max (y, hSplitter.Ymin);

			hSplitter.Bounds = new Rectangle (hSplitter.Left, y, hSplitter.Width, hSplitter.Height);
			// Lets the splitter apply its new position to the layout.
			hSplitter.ContainerResized ();
		}

		private void OnTogglePreviewClicked(object sender, EventArgs e) {
			ShowPreview = !showPreview;
		}

		/// <summary>
		/// Visibility must be set before DoSizeChange, because that method lays out the splitter
		/// only while showPreview is true. The viewer gets the list selection when shown and null
		/// when hidden. Invalidate(true) repaints the children too.
		/// </summary>
		protected void SetShowPreview (bool b) {
			showPreview = b;

			hSplitter.Visible = showPreview;	// if we don't show the preview, don't show the splitter either
			if (objectViewer != null)
				objectViewer.Visible = showPreview;

			DoSizeChange ();

			if (objectViewer != null)
				objectViewer.Items = showPreview ? list.SelectedItems : null;
			Invalidate (true);
		}


		/// <summary>
		/// Each click steps a four-state cycle: small details, large details, thumbnails, thumbnail
		/// gallery, then back to small details. Any mode other than Details counts as the thumbnail
		/// side. The update context groups the property changes into one update.
		/// </summary>
		private void OnViewClicked(object sender, EventArgs e) {
			using (list.GetUpdateContext ()) {
				if (list.ViewMode == GList.ViewModes.Details) {
					if (!list.LargeDetails) {
						list.LargeDetails = true;
					}
					else {
						list.Gallery = false;
						list.ViewMode = GList.ViewModes.Thumbnail;
					}
				}
				else {
					if (!list.Gallery) {
						list.Gallery = true;
					}
					else {
						list.LargeDetails = false;
						list.ViewMode = GList.ViewModes.Details;
					}
				}
			}
		}

		protected void InitializeToolBar () {
			GToolBarItem ti1;
			ti1 = ti1 = new GToolBarItem ();
			ti1.ButtonImageID = "ButtonsUpLevel.png";
			ti1.Element = guiNavUp;
			toolbar.AddItem (ti1);

			ti1 = new GToolBarItem ();
			ti1.ButtonImageID = "ButtonsSelectAll.png";
			ti1.Element = guiTogglePreview;
			toolbar.AddItem (ti1);

			ti1 = new GToolBarItem ();
			ti1.ButtonImageID = "ButtonsView.png";
			ti1.Element = guiSwitchView;
			toolbar.AddItem (ti1);


			//add our slider control to the toolbar control.
			sc = new SliderControl ();
			sc.Text = "Slider";
			sc.Size = new System.Drawing.Size (105, 13);
			// The slider is shown only in Thumbnail mode; OnListViewModeChanged keeps this in step
			// later.
			sc.Visible = list.ViewMode == GList.ViewModes.Thumbnail;


			// Runs before the handler is attached, so setting the slider's starting value does not
			// call sc_ValueChanged.
			SetSliderFromImageSize ();
			sc.ValueChanged += new SliderControl.OnValueChanged (sc_ValueChanged);

			GToolBarItem ti2 = new GToolBarItem ();
			ti2.Control = sc;
			toolbar.AddItem (ti2);
		}

		protected override void OnSizeChanged (EventArgs e) {
			// Children are repositioned before the base class raises SizeChanged to listeners.
			DoSizeChange ();
			base.OnSizeChanged (e);
		}

		protected void DoSizeChange () {
			if (hSplitter != null && showPreview) {
				hSplitter.Width = ClientRectangle.Width;
				// Keeps the splitter at least 100 pixels from the top and bottom, e.g. a height of
				// 381 gives a range of 100 to 281.
				hSplitter.Ymin = 100;
				hSplitter.Ymax = ClientRectangle.Height - 100;
				hSplitter.ContainerResized ();
			}

			// With the preview hidden, the list fills everything below the stripe; with it shown,
			// the list is placed by OnSplitterMoved.
			if (!showPreview)
				list.Bounds = new Rectangle (0, kNAV_HEIGHT, ClientRectangle.Width, ClientRectangle.Height - kNAV_HEIGHT);

			PositionToolbar ();

			int offsetY = showPreview ? hSplitter.Bottom : 0;
			// Because ResizeRedraw is off, only the stripe is invalidated here so its skin is
			// redrawn at the new width.
			Invalidate (new Rectangle (0, offsetY, ClientRectangle.Width, kNAV_HEIGHT));
		}

		protected void PositionToolbar () {
			// Position the toolbar on the right in the stripe area
			int rightSize = FindRightSize ();

			if (showPreview) {
				// The toolbar always covers the stripe's right part, matching the area OnPaint
				// draws from the right zone.
				toolbar.Bounds = new Rectangle (ClientRectangle.Width - rightSize, hSplitter.Bottom, rightSize, kNAV_HEIGHT);
			}
			else {
				toolbar.Bounds = new Rectangle (ClientRectangle.Width - rightSize, 0, rightSize, kNAV_HEIGHT);
			}

			int offsetY = showPreview ? hSplitter.Bottom + 3 : 3;
			// The drop-down is inset 3 pixels and stops 36 pixels short of the toolbar, e.g. width
			// 520 with a right part of 190 gives it 294 pixels.
			locationDropDown.Bounds = new Rectangle (3, offsetY, ClientRectangle.Width - rightSize - 36, locationDropDown.Height);
		}

		/// <summary>
		/// Left empty so the base layout logic does not move children; all bounds are set by this
		/// class.
		/// </summary>
		protected override void OnLayout (LayoutEventArgs levent) {
		}

		/// <summary>
		/// The list starts below the stripe under the splitter, and the viewer fills the area above
		/// it. With no viewer, that area is only repainted.
		/// </summary>
		private void OnSplitterMoved (object sender, Rectangle above, Rectangle below) {
			// Layout the list
			if (list != null)
				list.Bounds = Rectangle.FromLTRB (0, below.Y + kNAV_HEIGHT, ClientRectangle.Width, ClientRectangle.Bottom);

			// Layout the object view
			Rectangle previewRegion = Rectangle.FromLTRB (0, 0, ClientRectangle.Width, above.Bottom);
			if (objectViewer != null)
				objectViewer.Bounds = previewRegion;
			else
				Invalidate (previewRegion);

			PositionToolbar ();

			int offsetY = showPreview ? hSplitter.Bottom : 0;
			Invalidate (new Rectangle (0, offsetY, ClientRectangle.Width, kNAV_HEIGHT));
		}

		private void sc_ValueChanged (float v) {
			// Maps the slider's 0 to 1 range onto image sizes from 60 to 200 pixels, e.g. 0.5
			// gives 130. Update repaints the list at once.
			list.ImageSize = (int) (60 + Math.Round (140 * v));
			list.Update ();
		}

		protected void SetSliderFromImageSize () {
			// The inverse of sc_ValueChanged, e.g. the designer's size of 75 gives about 0.107.
			float rng = (float) (list.ImageSize - 60);
			sc.SliderValue = rng / 140.0f; 
		}

		private void OnListViewModeChanged (GList.ViewModes m) {
			sc.Visible = list.ViewMode == GList.ViewModes.Thumbnail;
		}

		private void OnListSelectionChanged () {
			// The viewer follows the selection only while the preview is shown; SetShowPreview
			// refreshes it when the preview is turned back on.
			if (ObjectViewer != null && ShowPreview)
				ObjectViewer.Items = list.SelectedItems;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent () {
			this.list = new GList();
			this.guiNavUp = new GUIElement();
			this.guiTogglePreview = new GUIElement();
			this.guiSwitchView = new GUIElement();
			this.hSplitter = new HSplitter();
			this.toolbar = new GToolBar();
			this.locationDropDown = new GCombo();
			this.SuspendLayout();
			// 
			// list
			// 
			this.list.AllowColumnReorder = true;
			this.list.AllowContextMenu = true;
			this.list.AllowDrop = true;
			this.list.Anchor = AnchorStyles.None;
			this.list.BorderStyle = BorderStyle.None;
			this.list.ComboSelect = false;
			this.list.CustomComparer = null;
			this.list.DrawSubItemImageMoreDetails = true;
			this.list.EnableInsertCursor = false;
			this.list.GridStyle = Grouper.CustomControls.GList.GridStyles.Vertical;
			this.list.HeaderHeight = 20;
			this.list.ImageSize = 75;
			this.list.InsertCursorId = -1;
			this.list.ItemHeight = 20;
			this.list.KeepOne = false;
			this.list.Location = new Point(16, 256);
			this.list.MultiSelect = true;
			this.list.Name = "list";
			this.list.ScrollBarFlag = Grouper.CustomControls.GList.ScrollBarFlags.Both;
			this.list.ShowColumnHeaders = true;
			this.list.ShowSelection = false;
			this.list.Size = new Size(482, 104);
			this.list.SortColumn = -1;
			this.list.SortDirection = Grouper.CustomControls.GList.SortDirections.None;
			this.list.SubItemRenderer = null;
			this.list.TabIndex = 33;
			this.list.ViewMode = Grouper.CustomControls.GList.ViewModes.Details;
			// These handlers keep the slider's visibility and the preview contents in step with
			// the list.
			this.list.OnViewModeChanged += new Grouper.CustomControls.GList.GList_ViewModeChanged(OnListViewModeChanged);
			this.list.SelectionChanged += new Grouper.CustomControls.GList.GList_SelectionChangedDelegate(OnListSelectionChanged);
			// 
			// guiNavUp
			// 
			this.guiNavUp.Description = null;
			this.guiNavUp.DrawOnlyTextRegionIcon = false;
			this.guiNavUp.ImageBorder = 0;
			this.guiNavUp.Region = null;
			this.guiNavUp.RollOver = false;
			this.guiNavUp.Shortcut = Shortcut.None;
			this.guiNavUp.Tag = null;
			this.guiNavUp.Text = "";
			this.guiNavUp.TextRegionSize = new Size(0, 0);
			this.guiNavUp.TooltipText = "Up to parent folder";
			// 
			// guiTogglePreview
			// 
			this.guiTogglePreview.Description = null;
			this.guiTogglePreview.DrawOnlyTextRegionIcon = false;
			this.guiTogglePreview.ImageBorder = 0;
			this.guiTogglePreview.Region = null;
			this.guiTogglePreview.RollOver = false;
			this.guiTogglePreview.Shortcut = Shortcut.None;
			this.guiTogglePreview.Tag = null;
			this.guiTogglePreview.Text = "Toggle Preview";
			this.guiTogglePreview.TextRegionSize = new Size(0, 0);
			this.guiTogglePreview.TooltipText = "Toggle display of previews for items";
			this.guiTogglePreview.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(OnTogglePreviewClicked);
			// 
			// guiSwitchView
			// 
			this.guiSwitchView.Description = null;
			this.guiSwitchView.DrawOnlyTextRegionIcon = false;
			this.guiSwitchView.ImageBorder = 0;
			this.guiSwitchView.Region = null;
			this.guiSwitchView.RollOver = false;
			this.guiSwitchView.Shortcut = Shortcut.None;
			this.guiSwitchView.Tag = null;
			this.guiSwitchView.Text = "Switch View";
			this.guiSwitchView.TextRegionSize = new Size(0, 0);
			this.guiSwitchView.TooltipText = "Switch between details and thumbnail mode";
			this.guiSwitchView.ElementClicked += new Grouper.CustomControls.GUIElement.ClickDelegate(OnViewClicked);
			// 
			// hSplitter
			// 
			this.hSplitter.BackColor = Color.DarkGray;
			this.hSplitter.Cursor = Cursors.HSplit;
			this.hSplitter.DragEvents = true;
			this.hSplitter.Location = new Point(0, 208);
			this.hSplitter.Name = "hSplitter";
			this.hSplitter.Size = new Size(520, 4);
			this.hSplitter.Skin = "hsplit.xml";
			this.hSplitter.Split = 208;
			this.hSplitter.TabIndex = 35;
			this.hSplitter.Text = "";
			// A placeholder limit, replaced by DoSizeChange once the preview is shown.
			this.hSplitter.Ymax = 2000;
			this.hSplitter.Ymin = 0;
			// Every splitter move re-lays out the list, viewer, toolbar and drop-down through
			// OnSplitterMoved.
			this.hSplitter.OnHSplitMove += new HSplitter.OnHSplitMoved(OnSplitterMoved);
			// 
			// toolbar
			// 
			this.toolbar.Anchor = AnchorStyles.None;
			this.toolbar.BackColor = Color.Transparent;
			this.toolbar.Location = new Point(216, 224);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new Size(280, 24);
			this.toolbar.TabIndex = 36;
			this.toolbar.Text = "";
			// 
			// locationDropDown
			// 
			this.locationDropDown.BackColor = Color.White;
			this.locationDropDown.BorderStyle = BorderStyle.FixedSingle;
			this.locationDropDown.ForeColor = Color.FromArgb(28, 49, 92);
			this.locationDropDown.Location = new Point(4, 218);
			this.locationDropDown.Mode = Grouper.CustomControls.GCombo.Modes.DropDownEdit;
			this.locationDropDown.Name = "locationDropDown";
			this.locationDropDown.ReadOnly = true;
			this.locationDropDown.SelectedIndex = -1;
			this.locationDropDown.Size = new Size(172, 20);
			this.locationDropDown.TabIndex = 0;
			this.locationDropDown.Text = "";
			// 
			// GSplitBrowser
			// 
			this.BackColor = Color.FromArgb(247, 247, 247);
			// Controls added first sit on top, so the drop-down and toolbar stay above the
			// splitter and the list.
			this.Controls.Add(this.locationDropDown);
			this.Controls.Add(this.toolbar);
			this.Controls.Add(this.hSplitter);
			this.Controls.Add(this.list);
			this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
			this.Name = "GSplitBrowser";
			this.Size = new Size(520, 381);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
