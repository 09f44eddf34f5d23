/*
 * Displays a Picture in a user control with zooming, scroll bars and an editable selection
 * rectangle. The scale scaleXY maps image pixels to screen pixels, and the scroll bar values are
 * offsets in image pixels. ScreenToImage, ImageToScreen, GetUpdateRectangle and PositionImage
 * therefore share one transform: screen = (image - scroll) * scale + panel offset. Changes of
 * picture, size or zoom go through SetScaleXY or SetupScrollbars and then a repaint. Callers that
 * chain several steps set DrawEnabled false first, so intermediate states are not painted, and
 * setting it true again repaints once. Mouse moves edit the selection in image coordinates, and
 * releasing the left button raises SelectionChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper.CustomControls;

namespace BriraRex.Picture
{
  public partial class PictureControl : System.Windows.Forms.UserControl
  {
    #region Const vars
    /// <summary>
    /// Scale limits. SetScaleXY clamps to these, and they are the first and last entries of the
    /// trackbar scale table.
    /// </summary>
    public static readonly float kMAX_SCALE          = 100.0f;
    public static readonly float kMIN_SCALE          = 0.01f;
    /// <summary>
    /// Digits kept when SetScaleXY rounds a scale, so the smallest step is 0.01.
    /// </summary>
    public static readonly int   kSCALE_PRECISION     = 2; // 2 digits
    /// <summary>
    /// Ratio between neighbouring trackbar scales in the table built by SetupScaleTracker.
    /// </summary>
    public static readonly float kSCALE_COEFFECIENT  = 1.05f;
    public static readonly float kMOUSE_SCALE_COEFFECIENT = 1.05f;
    /// <summary>
    /// Gap in pixels kept around the image when GetPreferredScale fits it to the visible area.
    /// </summary>
    private const int kMARGIN = 8; // In pixels
    #endregion
    #region Delegates
    public delegate void OnSelectionChange();
    #endregion
    #region Controls vars
    private System.Windows.Forms.HScrollBar hScrollBar;
    private System.Windows.Forms.VScrollBar vScrollBar;
    /// <summary>
    /// Delegate chain behind the SelectionChanged event. It is invoked by OnMouseUp and
    /// ResetSelection only when it is non-null.
    /// </summary>
    private PictureControl.OnSelectionChange ip;
    private System.ComponentModel.Container components = null;
    #endregion
    #region Member vars
    /// <summary>
    /// Image shown by the control. Most methods return early or hide the scroll bars while it is
    /// null.
    /// </summary>
    protected Picture            picture;
    protected PictureScaleMode   pictureScaleMode = PictureScaleMode.BestFit;
    protected bool               allowSelection   = true;
    protected SelectionPart      selectionPart    = SelectionPart.None;
    protected bool               SelectionDefined = false;
    /// <summary>
    /// Selection in image coordinates, not screen coordinates. It only counts while
    /// SelectionDefined is true.
    /// </summary>
    protected RectangleF         selection        = RectangleF.Empty;
    /// <summary>
    /// Horizontal scroll range before SetupScrollbars pads Maximum with LargeChange. PositionImage
    /// clamps to this value rather than to Maximum.
    /// </summary>
    private int          hScrollBarMax;
    protected float               scaleXY          = 1.0f;
    private System.Windows.Forms.TrackBar scaleTracker;
    private System.Windows.Forms.ContextMenu pictureContextMenu;
    private System.Windows.Forms.MenuItem menuItem15;
    private System.Windows.Forms.MenuItem menuItem16;
    private System.Windows.Forms.MenuItem menuItem17;
    private System.Windows.Forms.MenuItem menuItem18;
    private System.Windows.Forms.MenuItem menuItem19;
    private System.Windows.Forms.MenuItem menuItem20;
    private System.Windows.Forms.MenuItem menuItem21;
    private System.Windows.Forms.MenuItem menuItem22;
    private System.Windows.Forms.MenuItem menuItem23;
    private System.Windows.Forms.MenuItem menuItem24;
    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.MenuItem zoomBestFitMenuItem;
    /// <summary>
    /// Vertical counterpart of hScrollBarMax.
    /// </summary>
    private int vScrollBarMax;
    /// <summary>
    /// While false, Redraw and OnPaint do nothing, so multi-step layout changes do not paint
    /// half-updated states.
    /// </summary>
    private bool                  drawEnabled      = true;
    /// <summary>
    /// Area of the control where the image is drawn. Its X and Y are added in ImageToScreen and
    /// OnPaint and subtracted in ScreenToImage.
    /// </summary>
    private Rectangle            picturePanel     = Rectangle.Empty;
    /// <summary>
    /// Indexed by the integer value of a SelectionPart, so the order must follow that enum.
    /// GetDragMode tests parts 0 to 8, entry 8 is the same SizeAll cursor used for a move drag, and
    /// the tenth entry is the plain arrow.
    /// </summary>
    private static Cursor[] cursors = new Cursor[] {
                                     Cursors.SizeNWSE, Cursors.SizeNESW,
                                     Cursors.SizeNWSE, Cursors.SizeNESW,
                                     Cursors.SizeNS, Cursors.SizeWE,
                                     Cursors.SizeNS, Cursors.SizeWE,
                                     Cursors.SizeAll, Cursors.Default};
    /// <summary>
    /// Sorted table of zoom factors. The trackbar position is an index into it.
    /// </summary>
    protected ArrayList scales = new ArrayList();
    /// <summary>
    /// Four selection corners in image coordinates. The resize switch in OnMouseMove treats them as
    /// 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left.
    /// </summary>
    private PointF[] corners = null;
    /// <summary>
    /// Distance from the selection's top-left corner to the grabbed point, subtracted during a move
    /// drag so the selection does not jump to the pointer.
    /// </summary>
    private PointF moveOffset;
    #endregion
    #region Constructors & destructor
    /// <summary>
    /// The styles make the control paint itself fully in OnPaint, with double buffering, and
    /// without a separate background erase.
    /// </summary>
    public PictureControl()
    {
      // Setup defaults
      SetStyle(ControlStyles.Opaque, true);
      SetStyle(ControlStyles.SupportsTransparentBackColor, false);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.DoubleBuffer, true);

      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Lays out the zoom trackbar at the bottom left, the horizontal bar to its right up to the
      // vertical bar, and the vertical bar on the right edge above the horizontal bar. Other
      // layout code reads these bounds to find the visible area.
      int hScrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
      int vScrollBarWidth = SystemInformation.VerticalScrollBarWidth;

      scaleTracker.SetBounds(0, ClientRectangle.Height - hScrollBarHeight,
                             scaleTracker.Width, hScrollBarHeight);

      hScrollBar.SetBounds(scaleTracker.Width,
                           ClientRectangle.Height - hScrollBarHeight,
                           ClientRectangle.Width - vScrollBarWidth - scaleTracker.Width,
                           hScrollBarHeight);

      vScrollBar.SetBounds(ClientRectangle.Width - vScrollBarWidth,
                           0,
                           vScrollBarWidth,
                           ClientRectangle.Height - hScrollBarHeight);

      // The scale table must exist before SetScaleTracker can pick the index closest to the
      // current scale.
      SetupScaleTracker();
      SetScaleTracker();
      ResetSelection();
    }

    #endregion
    #region Public properties

    /// <summary>
    /// Occurs when the user commits a selection to the control.
    /// </summary>
    [Category("Grouper")]
    [Description("The selection rectangle was changed. ( might be empty )")]
    [DefaultValueAttribute((string)null)]
    public event PictureControl.OnSelectionChange SelectionChanged
    {
      // The add and remove accessors are synchronized on the instance, so concurrent subscriptions
      // do not lose handlers from the ip chain.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        ip += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        ip -= value;
      }
    }
    /// <summary>
    /// Switching to BestFit recomputes the scale right away. Manual keeps the current scale and
    /// only refreshes the layout.
    /// </summary>
    public PictureScaleMode PictureScaleMode {
      get {
        return pictureScaleMode;
      } set {
        DrawEnabled = false;
        pictureScaleMode = value;
        if (pictureScaleMode == PictureScaleMode.BestFit)
          ScaleAndCenter();
        SetupScrollbars();
        SetupPicturePanel();
        DrawEnabled = true;
      }
    }
    /// <summary>
    /// A new picture always gets a best-fit scale, whatever PictureScaleMode is. Drawing is
    /// suspended until scroll bars, panel and scale are all updated.
    /// </summary>
    public Picture Picture {
      get { return picture; }
      set {
        picture = value;
        DrawEnabled = false;
        SetupScrollbars();
        SetupPicturePanel();
        ScaleAndCenter();
        DrawEnabled = true;
      }
    }
    /// <summary>
    /// When the flag changes, the area of the old selection is invalidated before the selection is
    /// cleared, so its overlay is erased. ResetSelection also raises SelectionChanged.
    /// </summary>
    public bool AllowSelection {
      get { return allowSelection; }
      set {
        if (allowSelection != value) {
          allowSelection = value;
          InvalidateSelection();
          ResetSelection();
          Update();
        }
      }
    }
    public SelectionPart SelectionPart {
      get { return selectionPart; }
      set { selectionPart = value; }
    }
    /// <summary>
    /// Returns RectangleF.Empty while no selection is defined, even if the stored rectangle still
    /// holds old values.
    /// </summary>
    public RectangleF Selection {
      get { return SelectionDefined ? selection : RectangleF.Empty; }
    }
    public float ScaleXY {
      get { return scaleXY; }
      set { SetScaleXY(value); }
    }
    public bool DrawEnabled {
      get { return drawEnabled; }
      set { SetDrawEnable(value); }
    }
    #endregion
    #region Public methods
    /// <summary>
    /// Setting true recomputes the picture panel and repaints synchronously. Setting false only
    /// stops painting.
    /// </summary>
    protected void SetDrawEnable(bool b) {
      drawEnabled = b;
      if (drawEnabled) {
        SetupPicturePanel();
        Redraw(true);
      }
    }
    /// <summary>
    /// Invalidates just the image area and skips the call when there is no picture or the panel has
    /// no positive size.
    /// </summary>
    public void RefreshPicture() {
      if (picture == null || picturePanel.Width <= 0 ||
          picturePanel.Height <= 0)
        return;
      Invalidate(picturePanel);
    }
    /// <summary>
    /// Largest scale at which the whole image fits left of the vertical bar and above the
    /// horizontal bar, less the margin. Example: bars at 266 and 232 give 258 by 224, and a 1000 by
    /// 500 picture gives min(0.258, 0.448) = 0.258, which SetScaleXY rounds to 0.26.
    /// </summary>
    public float GetPreferredScale() {
      if (picture == null) return 1;
      float width = vScrollBar.Bounds.Left - kMARGIN;
      float height = hScrollBar.Bounds.Top - kMARGIN;
      float wt = width / (float)(picture.Bounds.Width);
      float ht = height / (float)(picture.Bounds.Height);
      float i = Math.Min(wt, ht);
      // The result is clamped to the scale limits, so very large or tiny images still get a valid
      // scale.
      i = Math.Max(kMIN_SCALE, Math.Min(kMAX_SCALE, i));

      return i;
    }

    /// <summary>
    /// Only applies the preferred scale. The scroll position is not changed here.
    /// </summary>
    public void ScaleAndCenter() {
      SetScaleXY(GetPreferredScale());
    }
    /// <summary>
    /// Invalidate(true) repaints the child scroll bars and trackbar too. When immediate is set,
    /// Update paints before returning instead of waiting for the message loop.
    /// </summary>
    public void Redraw(bool immediate) {
      if (!DrawEnabled)
        return;
      Invalidate(true);
      if (immediate)
        Update();
    }
    #endregion
    #region Protected Helper methods

    /// <summary>
    /// Builds geometric zoom steps from kMIN_SCALE, each 1.05 times the previous one, capped at
    /// kMAX_SCALE. From 0.01 to 100 this gives about 190 entries. The trackbar range is then set to
    /// those indices, one step per tick.
    /// </summary>
    protected void SetupScaleTracker() {
      float i = kMIN_SCALE;
      do {
        scales.Add(i);
        i = Math.Min(kMAX_SCALE, i * kSCALE_COEFFECIENT);
      }
      while (i < kMAX_SCALE);
      // The loop stops before adding the capped value, so the maximum scale is appended here
      // unless it is already last.
      if ((float)scales[scales.Count-1] != kMAX_SCALE)
        scales.Add(kMAX_SCALE);

      scaleTracker.Minimum = 0;
      scaleTracker.Maximum = scales.Count-1;
      scaleTracker.SmallChange = scaleTracker.LargeChange = 1;
      ToolTip toolTip = new ToolTip();
      toolTip.SetToolTip(this.scaleTracker, "Use this to zoom in or out of the picture");
    }

    #endregion
    #region Component Designer generated code
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing ) {
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Calculates the scroll bar values from the scaleXY, picture and window size
    /// </summary>
    protected void SetupScrollbars() {
      if (this.Picture == null || FindForm().WindowState ==
          FormWindowState.Minimized) {
        vScrollBar.Enabled = vScrollBar.Visible = false;
        hScrollBar.Enabled = hScrollBar.Visible = false;
        return;
      }
      // Size of the image at the current scale in screen pixels, compared with the visible width
      // and height to decide which bars are needed.
      float xExtra = this.Picture.Bounds.Width  * scaleXY;
      float yExtra = this.Picture.Bounds.Height * scaleXY;

      float showXextra = vScrollBar.Bounds.Left;
      float showYextra = hScrollBar.Bounds.Top;

      bool vertical = yExtra > showYextra;
      bool horizontal = xExtra > showXextra;

      if (horizontal) {
        hScrollBar.Minimum = 0;
        // Range and page are stored in image pixels. Example: a 1000-wide picture at scale 0.5 is
        // 500 wide against 266 visible, so the range is 468 and LargeChange is 266. Maximum grows
        // to 734, because a WinForms scroll bar can only reach Maximum - LargeChange + 1.
        hScrollBar.Maximum = (int)((xExtra-showXextra) / scaleXY);
        hScrollBarMax = hScrollBar.Maximum;
        hScrollBar.LargeChange = (int)(showXextra / 2 / scaleXY);
        hScrollBar.Maximum += hScrollBar.LargeChange;
      }
      if (vertical) {
        vScrollBar.Minimum = 0;
        vScrollBar.Maximum = (int)((yExtra-showYextra) / scaleXY);
        vScrollBarMax = vScrollBar.Maximum;
        vScrollBar.LargeChange = (int)(showYextra / 2 / scaleXY);
        vScrollBar.Maximum += vScrollBar.LargeChange;
      }

      // A bar that is not needed is disabled as well as hidden. The conversion methods read a
      // disabled bar as offset 0.
      hScrollBar.Enabled = hScrollBar.Visible = horizontal;
      vScrollBar.Enabled = vScrollBar.Visible = vertical;
    }
    /// <summary>
    /// The scale is rounded to two digits, then clamped. For example 0.2583 becomes 0.26.
    /// Afterwards the scroll bars, panel, trackbar position and display are brought up to date in
    /// that order.
    /// </summary>
    public void SetScaleXY(float newScale) {
      scaleXY = (float)Math.Round(newScale, kSCALE_PRECISION);
      scaleXY = Math.Max(kMIN_SCALE, scaleXY);
      scaleXY = Math.Min(kMAX_SCALE, scaleXY);
      SetupScrollbars();
      SetupPicturePanel();
      SetScaleTracker();
      Redraw(true);
    }
    /// <summary>
    /// Overrides paint background to prevent processing
    /// </summary>
    protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent) {
    }
    /// <summary>
    /// Draws the picture on the control
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      // The clip rectangle is first made relative to the picture panel. GetUpdateRectangle turns
      // it into the image area to read and the panel area to draw, and the destination is shifted
      // back into control coordinates.
      if (!DrawEnabled) return;

      // Draw background
      using (SolidBrush brush = new SolidBrush(this.BackColor))
        e.Graphics.FillRectangle(brush, e.ClipRectangle);

      if (picture == null) return;

      RectangleF source, destination;
      RectangleF clip = e.Graphics.ClipBounds;
      clip.Location = new PointF(clip.X - picturePanel.X, clip.Y - picturePanel.Y);
      GetUpdateRectangle(clip, out source, out destination);
      destination.Location = new PointF(destination.X + picturePanel.X, destination.Y + picturePanel.Y);

      picture.Render(e.Graphics, source, destination);

      // Outside the selection, the visible image area is washed with half-transparent white.
      // Inside, the image stays unchanged, and the outline is drawn afterwards with the clip reset
      // so it is not cut off.
      if (SelectionDefined && AllowSelection) {
        e.Graphics.SmoothingMode = SmoothingMode.None;
        RectangleF imageArea = RectangleF.Intersect(
                                 new RectangleF(picturePanel.X, picturePanel.Y,picturePanel.Width,picturePanel.Height),
                                 e.Graphics.Clip.GetBounds(e.Graphics));
        RectangleF r = ImageToScreen(selection);
        // Exclude the selection area
        Region clipRegion = e.Graphics.Clip;
        clipRegion.Exclude(r);
        // White out the background off image area
        e.Graphics.SetClip(clipRegion, CombineMode.Replace);
        using (SolidBrush brush = new SolidBrush(Color.FromArgb(128,255,255,255)))
          e.Graphics.FillRectangle(brush, imageArea);
        // Reset clip for remainder of drawing
        e.Graphics.ResetClip();
        // Draw red selection rectangle
        e.Graphics.DrawRectangle(UIPalette.Singleton.SelectionPen, r.X, r.Y, r.Width, r.Height);
      }
    }
    /// <summary>
    /// Sets the tracker to the current mag.
    /// </summary>
    protected void SetScaleTracker() {
      float diff = kMAX_SCALE;
      int best = -1;
      for (int i=0; i<scales.Count; i++) {
        if (Math.Abs(scaleXY - (float)scales[i]) < diff) {
          diff = Math.Abs(scaleXY - (float)scales[i]);
          best = i;
        }
      }
      if (best != -1) {
        scaleTracker.Value = best;
      }
    }
    /// <summary>
    /// Given the clip rectangle, find out how to draw it by setting the source
    /// and destination
    /// </summary>
    protected void GetUpdateRectangle(RectangleF _clip, out RectangleF source, out RectangleF destination) {
      // Clip rectangle has negative coordinates
      RectangleF clip = RectangleF.FromLTRB((float)Math.Max(0,_clip.X),
                                            (float)Math.Max(0,_clip.Y),
                                            (float)Math.Min(picturePanel.Width, _clip.Right),
                                            (float)Math.Min(picturePanel.Height, _clip.Bottom));

      int sbX = hScrollBar.Enabled ? hScrollBar.Value : 0;
      int sbY = vScrollBar.Enabled ? vScrollBar.Value : 0;

      source = new RectangleF();
      source.X = sbX + clip.X / scaleXY;
      source.Y = sbY + clip.Y / scaleXY;
      source.Width = clip.Width / scaleXY;
      source.Height = clip.Height / scaleXY;
      source.Inflate(1, 1);
      if (picture != null)
        source = RectangleF.Intersect(source, (RectangleF)picture.Bounds);

      destination = new RectangleF();
      destination.Location =
        new PointF((source.X * scaleXY),
                   (source.Y * scaleXY));
      // The destination is relative to the picture panel. OnPaint adds the panel offset
      // afterwards.
      destination.X = destination.X - (hScrollBar.Enabled ? hScrollBar.Value * scaleXY : 0);
      destination.Y = destination.Y - (vScrollBar.Enabled ? vScrollBar.Value * scaleXY : 0);
      destination.Size =
        new SizeF(source.Width * scaleXY, source.Height * scaleXY);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.hScrollBar = new System.Windows.Forms.HScrollBar();
      this.vScrollBar = new System.Windows.Forms.VScrollBar();
      this.scaleTracker = new System.Windows.Forms.TrackBar();
      this.pictureContextMenu = new System.Windows.Forms.ContextMenu();
      this.menuItem15 = new System.Windows.Forms.MenuItem();
      this.menuItem16 = new System.Windows.Forms.MenuItem();
      this.menuItem17 = new System.Windows.Forms.MenuItem();
      this.menuItem18 = new System.Windows.Forms.MenuItem();
      this.menuItem19 = new System.Windows.Forms.MenuItem();
      this.menuItem20 = new System.Windows.Forms.MenuItem();
      this.menuItem21 = new System.Windows.Forms.MenuItem();
      this.menuItem22 = new System.Windows.Forms.MenuItem();
      this.menuItem23 = new System.Windows.Forms.MenuItem();
      this.menuItem24 = new System.Windows.Forms.MenuItem();
      this.zoomBestFitMenuItem = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.scaleTracker)).BeginInit();
      this.SuspendLayout();
      // 
      // hScrollBar
      // 
      this.hScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.hScrollBar.Location = new System.Drawing.Point(134, 232);
      this.hScrollBar.Name = "hScrollBar";
      this.hScrollBar.Size = new System.Drawing.Size(132, 19);
      this.hScrollBar.TabIndex = 0;
      this.hScrollBar.ValueChanged += new System.EventHandler(this.OnHScroll);
      // 
      // vScrollBar
      // 
      this.vScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right) 
        | System.Windows.Forms.AnchorStyles.Bottom)));
      this.vScrollBar.Location = new System.Drawing.Point(266, 0);
      this.vScrollBar.Name = "vScrollBar";
      this.vScrollBar.Size = new System.Drawing.Size(19, 233);
      this.vScrollBar.TabIndex = 1;
      this.vScrollBar.ValueChanged += new System.EventHandler(this.OnVScroll);
      // 
      // scaleTracker
      // 
      this.scaleTracker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.scaleTracker.AutoSize = false;
      this.scaleTracker.Location = new System.Drawing.Point(0, 233);
      this.scaleTracker.Minimum = -10;
      this.scaleTracker.Name = "scaleTracker";
      this.scaleTracker.Size = new System.Drawing.Size(126, 19);
      this.scaleTracker.TabIndex = 3;
      this.scaleTracker.TickStyle = System.Windows.Forms.TickStyle.None;
      this.scaleTracker.Visible = false;
      this.scaleTracker.Scroll += new System.EventHandler(this.OnScaleTrackerChanged);
      // 
      // pictureContextMenu
      // 
      this.pictureContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                        this.menuItem15,
                                                                                        this.menuItem1,
                                                                                        this.menuItem2});
      this.pictureContextMenu.Popup += new System.EventHandler(this.OnPopupZoomContextMenu);
      // 
      // menuItem15
      // 
      this.menuItem15.Index = 0;
      this.menuItem15.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                this.menuItem16,
                                                                                this.menuItem17,
                                                                                this.menuItem18,
                                                                                this.menuItem19,
                                                                                this.menuItem20,
                                                                                this.menuItem21,
                                                                                this.menuItem22,
                                                                                this.menuItem23,
                                                                                this.menuItem24,
                                                                                this.zoomBestFitMenuItem});
      this.menuItem15.Text = "Zoom";
      // 
      // menuItem16
      // 
      this.menuItem16.Index = 0;
      this.menuItem16.Text = "500%";
      this.menuItem16.Click += new System.EventHandler(this.OnZoom500);
      // 
      // menuItem17
      // 
      this.menuItem17.Index = 1;
      this.menuItem17.Text = "200%";
      this.menuItem17.Click += new System.EventHandler(this.OnZoom200);
      // 
      // menuItem18
      // 
      this.menuItem18.Index = 2;
      this.menuItem18.Text = "150%";
      this.menuItem18.Click += new System.EventHandler(this.OnZoom150);
      // 
      // menuItem19
      // 
      this.menuItem19.Index = 3;
      this.menuItem19.Text = "100%";
      this.menuItem19.Click += new System.EventHandler(this.OnZoom100);
      // 
      // menuItem20
      // 
      this.menuItem20.Index = 4;
      this.menuItem20.Text = "75%";
      this.menuItem20.Click += new System.EventHandler(this.OnZoom75);
      // 
      // menuItem21
      // 
      this.menuItem21.Index = 5;
      this.menuItem21.Text = "50%";
      this.menuItem21.Click += new System.EventHandler(this.OnZoom50);
      // 
      // menuItem22
      // 
      this.menuItem22.Index = 6;
      this.menuItem22.Text = "25%";
      this.menuItem22.Click += new System.EventHandler(this.OnZoom25);
      // 
      // menuItem23
      // 
      this.menuItem23.Index = 7;
      this.menuItem23.Text = "10%";
      this.menuItem23.Click += new System.EventHandler(this.OnZoom10);
      // 
      // menuItem24
      // 
      this.menuItem24.Index = 8;
      this.menuItem24.Text = "-";
      // 
      // zoomBestFitMenuItem
      // 
      this.zoomBestFitMenuItem.Index = 9;
      this.zoomBestFitMenuItem.Text = "Best Fit";
      this.zoomBestFitMenuItem.Click += new System.EventHandler(this.OnZoomBestFit);
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 1;
      this.menuItem1.Text = "-";
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 2;
      this.menuItem2.Text = "Clear Selection";
      this.menuItem2.Click += new System.EventHandler(this.OnClearSelection);
      // 
      // PictureControl
      // 
      this.BackColor = System.Drawing.Color.White;
      this.ContextMenu = this.pictureContextMenu;
      this.Controls.Add(this.scaleTracker);
      this.Controls.Add(this.vScrollBar);
      this.Controls.Add(this.hScrollBar);
      this.Name = "PictureControl";
      this.Size = new System.Drawing.Size(285, 252);
      this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
      ((System.ComponentModel.ISupportInitialize)(this.scaleTracker)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
    #region Events
    /// <summary>
    /// In BestFit mode a resize rescales the image. In Manual mode only the scroll bars and panel
    /// are recomputed for the new size. In both cases drawing stays off until everything is
    /// updated.
    /// </summary>
    private void OnSizeChanged(object sender, EventArgs e) {
      DrawEnabled = false;
      if (pictureScaleMode == PictureScaleMode.BestFit)
        ScaleAndCenter();
      else {
        SetupScrollbars();
        SetupPicturePanel();
      }
      DrawEnabled = true;
    }
    private void OnVScroll(object sender, System.EventArgs e) {
      Redraw(true);
    }
    private void OnHScroll(object sender, System.EventArgs e) {
      Redraw(true);
    }
    /// <summary>
    /// Keeps the image point at the panel centre fixed while zooming. The centre is converted to
    /// image coordinates with the old scale, the new scale is applied, and PositionImage scrolls
    /// that point back to the centre. While DrawEnabled is false, the scroll events raised by
    /// PositionImage do not repaint.
    /// </summary>
    private void OnScaleTrackerChanged(object sender, System.EventArgs e) {
      DrawEnabled = false;
      pictureScaleMode = PictureScaleMode.Manual;
      float x = (hScrollBar.Enabled ? hScrollBar.Value : 0)
                + (float)(picturePanel.Width/2f) / scaleXY;
      float y = (vScrollBar.Enabled ? vScrollBar.Value : 0)
                + (float)(picturePanel.Height/2f) / scaleXY;
      SetScaleXY((float)scales[scaleTracker.Value]);
      PositionImage(new PointF(x, y), new Point(picturePanel.Width/2, picturePanel.Height/2));
      DrawEnabled = true;
    }
    /// <summary>
    ///  Positions the image so that point p falls at point pi (the screen position)
    /// </summary>
    public void PositionImage(PointF p, Point pi) {
      if (picture == null || p.X < 0 || p.Y < 0)
        return;
      if (p.X >= picture.Bounds.Width)
        return;
      if (p.Y >= picture.Bounds.Height)
        return;
      int i;
      if (hScrollBar.Enabled) {
        // Each component is truncated to an integer separately, because scroll bar values are
        // whole image pixels.
        i = (int)p.X - (int)(pi.X/scaleXY);
        i = Math.Max(0, i);
        i = Math.Min(hScrollBarMax, i);
        hScrollBar.Value = i;
      }
      if (vScrollBar.Enabled) {
        i = (int)p.Y - (int)(pi.Y/scaleXY);
        i = Math.Max(0, i);
        i = Math.Min(vScrollBarMax, i);
        vScrollBar.Value = i;
      }
    }
    /// <summary>
    /// Top-level menu items are enabled only while a picture is loaded. Best Fit is checked to
    /// reflect the current mode.
    /// </summary>
    private void OnPopupZoomContextMenu(object sender, System.EventArgs e) {
      bool b = picture != null;
      foreach (MenuItem m in pictureContextMenu.MenuItems)
        m.Enabled = b;
      zoomBestFitMenuItem.Checked = (pictureScaleMode == PictureScaleMode.BestFit);
    }
    private void OnZoom500(object sender, System.EventArgs e) {
      // Every fixed zoom first switches to Manual mode, so a later resize does not override the
      // chosen scale.
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(500 / 100.0f);
    }
    private void OnZoom200(object sender, System.EventArgs e) {
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(200 / 100.0f);
    }
    private void OnZoom150(object sender, System.EventArgs e) {
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(150 / 100.0f);
    }
    private void OnZoom100(object sender, System.EventArgs e) {
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(100 / 100.0f);
    }
    private void OnZoom75(object sender, System.EventArgs e) {
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(75 / 100.0f);
    }
    private void OnZoom50(object sender, System.EventArgs e) {
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(50 / 100.0f);
    }
    private void OnZoom25(object sender, System.EventArgs e) {
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(25 / 100.0f);
    }
    private void OnZoom10(object sender, System.EventArgs e) {
      pictureScaleMode = PictureScaleMode.Manual;
      SetScaleXY(10 / 100.0f);
    }
    /// <summary>
    /// Restores BestFit mode and fits at once, with a single repaint when drawing is turned back
    /// on.
    /// </summary>
    private void OnZoomBestFit(object sender, System.EventArgs e) {
      DrawEnabled = false;
      pictureScaleMode = PictureScaleMode.BestFit;
      ScaleAndCenter();
      DrawEnabled = true;
    }

    #endregion
    #region Selection methods
    // Requires image coords
    public void InvalidateSelection() {
      // Inflates the selection by the pen width and rounds outward, so the whole outline is
      // repainted. Without a selection, the whole picture panel is invalidated.
      if (SelectionDefined) {
        RectangleF r = ImageToScreen(selection);
        r = NormalRectangle(r);
        r.Inflate(UIPalette.Singleton.SelectionPen.Width, UIPalette.Singleton.SelectionPen.Width);
        Rectangle r2 = RoundRectangleF(r);
        Invalidate(r2);
      } else
        Invalidate(picturePanel);
    }
    // Requires screen coords
    protected SelectionPart GetDragMode(int x, int y)
    {
      // Returns the first of the nine selection parts whose rectangle contains the screen point.
      // Parts are tested in enum order, which decides which one wins where they overlap.
      if (SelectionDefined) {
        RectangleF[] r = GetSelectionParts();
        for (int i=0; i<9; i++)
          if (r[i].Contains(x,y))
            return (SelectionPart)i;
      }
      return SelectionPart.None;
    }

    /// <summary>
    /// Three cases: with no drag active, only the hover cursor is updated. During a move, the whole
    /// rectangle is shifted. Otherwise the dragged corner or edge follows the pointer.
    /// </summary>
    private void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
      if (SelectionPart == SelectionPart.None) {
        Cursor = cursors[(int)GetDragMode(e.X, e.Y)];
        return;
      }
      if (SelectionPart == SelectionPart.Move) {
        Cursor = Cursors.SizeAll;
        // The old and new positions are both invalidated, so the overlay left at the old position
        // is erased.
        InvalidateSelection();
        PointF p = ScreenToImage(e.X,e.Y);
        selection.Location = new PointF(p.X-moveOffset.X,
                                        p.Y-moveOffset.Y);
        // The move is clamped so the selection stays inside the picture. The left and top limits
        // are applied first, then the right and bottom.
        selection.Location = new PointF(Math.Max(0,selection.X),
                                        Math.Max(0,selection.Y));
        selection.Location = new PointF(Math.Min(picture.Bounds.Width-selection.Width, selection.X),
                                        Math.Min(picture.Bounds.Height-selection.Height, selection.Y));
        InvalidateSelection();
        Update();
        return;
      }

      // The pointer is clamped to the image before it moves a corner, so a resize cannot extend
      // past the picture.
      PointF clickPoint = ScreenToImage(e.X, e.Y);
      clickPoint = ClampToImage(clickPoint);

      InvalidateSelection();
      Cursor = cursors[(int)SelectionPart];
      // A corner drag also moves one coordinate of each neighbouring corner, which keeps the four
      // points a rectangle. An edge drag moves the two corners on that edge.
      switch (SelectionPart) {
        case SelectionPart.TopLeft:
          corners[0] = clickPoint;
          corners[1].Y = clickPoint.Y;
          corners[3].X = clickPoint.X;
          break;
        case SelectionPart.TopRight:
          corners[1] = clickPoint;
          corners[2].X = clickPoint.X;
          corners[0].Y = clickPoint.Y;
          break;
        case SelectionPart.BottomRight:
          corners[2] = clickPoint;
          corners[1].X = clickPoint.X;
          corners[3].Y = clickPoint.Y;
          break;
        case SelectionPart.BottomLeft:
          corners[3] = clickPoint;
          corners[0].X = clickPoint.X;
          corners[2].Y = clickPoint.Y;
          break;
        case SelectionPart.Top:
          corners[0].Y = corners[1].Y = clickPoint.Y;
          break;
        case SelectionPart.Right:
          corners[1].X = corners[2].X = clickPoint.X;
          break;
        case SelectionPart.Bottom:
          corners[2].Y = corners[3].Y = clickPoint.Y;
          break;
        case SelectionPart.Left:
          corners[0].X = corners[3].X = clickPoint.X;
          break;
      }
      // The selection is the bounding box of the corners, so dragging an edge past the opposite
      // one swaps them without producing a negative size.
      selection = GetBounds(corners);
      InvalidateSelection();
      // The cursor is replaced only when the pointer lies over a selection part, so it does not
      // flicker back to the arrow while dragging off the handles.
      Cursor tmp = cursors[(int)GetDragMode(e.X, e.Y)];
      if (tmp != Cursors.Default) Cursor = tmp;
      Update();
    }
    /// <summary>
    /// Releasing the left button ends any drag and raises SelectionChanged. Other buttons are
    /// ignored.
    /// </summary>
    private void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
      if (e.Button == MouseButtons.Left) {
        SelectionPart = SelectionPart.None;
        if (ip != null) ip();
        return;
      }
    }
    /// <summary>
    /// Clamps to the last valid pixel, 0 through width-1 and height-1. Without a picture, the point
    /// is returned unchanged.
    /// </summary>
    public PointF ClampToImage(PointF p) {
      if (picture == null) return p;
      return new PointF(
               Math.Min(
                 Math.Max(0,p.X), picture.Bounds.Width-1),
               Math.Min(
                 Math.Max(0,p.Y), picture.Bounds.Height-1));
    }
    /// <summary>
    /// Inverse of ImageToScreen. Example: scale 2, horizontal offset 100 and panel X 8 map screen x
    /// 48 to 100 - 4 + 24 = 120.
    /// </summary>
    public PointF ScreenToImage(float x, float y) {
      float sbX = hScrollBar.Enabled ? hScrollBar.Value : 0;
      float sbY = vScrollBar.Enabled ? vScrollBar.Value : 0;
      sbX -= picturePanel.X/scaleXY;
      sbY -= picturePanel.Y/scaleXY;
      return new PointF(sbX + x / scaleXY,
                        sbY + y / scaleXY);
    }
    /// <summary>
    /// Example: scale 2, offset 100, panel X 8 map image x 120 to 240 - 200 + 8 = 48.
    /// </summary>
    public PointF ImageToScreen(float x, float y) {
      PointF p = new PointF(x * scaleXY, y * scaleXY);
      p.X = p.X - (hScrollBar.Enabled ? hScrollBar.Value * scaleXY : 0);
      p.Y = p.Y - (vScrollBar.Enabled ? vScrollBar.Value * scaleXY : 0);
      p.X += picturePanel.X;
      p.Y += picturePanel.Y;
      return p;
    }
    /// <summary>
    /// Converts the two opposite corners separately, so the rectangle scales with the zoom.
    /// </summary>
    public RectangleF ImageToScreen(RectangleF r) {
      PointF p = ImageToScreen(r.Left, r.Top);
      PointF q = ImageToScreen(r.Right, r.Bottom);
      return RectangleF.FromLTRB(p.X, p.Y, q.X, q.Y);
    }
    /// <summary>
    /// Rounds outward, with floor for the left and top and ceiling for the right and bottom, so the
    /// integer rectangle covers every partly touched pixel.
    /// </summary>
    public Rectangle RoundRectangleF(RectangleF r) {
      return Rectangle.FromLTRB(
               (int)Math.Floor(r.X), (int)Math.Floor(r.Y),
               (int)Math.Ceiling(r.Right), (int)Math.Ceiling(r.Bottom));
    }
    /// <summary>
    /// Returns the same area with non-negative width and height, whichever way the rectangle was
    /// stored.
    /// </summary>
    public RectangleF NormalRectangle(RectangleF r) {
      return RectangleF.FromLTRB(
               Math.Min(r.X, r.X+r.Width), Math.Min(r.Y, r.Y+r.Height),
               Math.Max(r.X, r.X+r.Width), Math.Max(r.Y, r.Y+r.Height));
    }
    /// <summary>
    /// Smallest rectangle holding all points. A null or empty array gives RectangleF.Empty.
    /// </summary>
    public RectangleF GetBounds(PointF[] p) {
      if (p == null || p.Length == 0)
        return RectangleF.Empty;
      float minX = p[0].X;
      float maxX = p[0].X;
      float minY = p[0].Y;
      float maxY = p[0].Y;
      foreach (PointF P in p) {
        minX = Math.Min(minX, P.X);
        maxX = Math.Max(maxX, P.X);
        minY = Math.Min(minY, P.Y);
        maxY = Math.Max(maxY, P.Y);
      }
      return new RectangleF(minX, minY, maxX - minX, maxY - minY);
    }
    private void OnClearSelection(object sender, System.EventArgs e) {
      ResetSelection();
    }
    /// <summary>
    /// Clears the selection, repaints the whole control synchronously to remove the overlay, and
    /// raises SelectionChanged even when no selection existed.
    /// </summary>
    public void ResetSelection() {
      selection = RectangleF.Empty;
      SelectionDefined = false;
      Invalidate();
      Update();
      if (ip != null) ip();
    }
    #endregion
  }
}
