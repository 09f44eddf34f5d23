/*
 * Paints a skinned navigation strip across the top of the panel from zones read from
 * ShareNavBarBckgrnd.xml, and keeps a GToolBar in the strip's right-hand part. The strip is built
 * from left, center and right zones whose sizes are read once in the constructor. OnPaint and
 * OnSizeChanged both use FindRightSize, so the stretched right zone and the toolbar cover the same
 * area.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GenericPanel.
	/// </summary>
	public class GenericPanel : UIBaseControl
  {
    /// <summary>
    /// Upper limit on the width of the right zone and the toolbar.
    /// </summary>
    protected const int kMAX_TOOLBAR_WIDTH = 245;

    protected GToolBar toolbar;
    
    protected ArrayList zones;
    protected Bitmap skin;

    /// <summary>
    /// Filled from zone bounds in the constructor; this is the height of the painted strip and of
    /// the toolbar.
    /// </summary>
    protected int kNAV_HEIGHT;

    protected int kMIN_LEFT;
    protected int kMIN_RIGHT;
    protected int kCENTER;

    private System.ComponentModel.Container components = null;

    public GenericPanel()
		{
      SetStyle(ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
      // Opaque together with the empty OnPaintBackground means OnPaint alone paints the whole
      // surface.
      SetStyle(ControlStyles.Opaque, true);

      InitializeComponent();

      bool gotSkin = Zone.ReadZones("ShareNavBarBckgrnd.xml", ref zones, ref skin);

      Zone left = Zone.FindZone(zones, "ShareNavLeft");
      // The left zone supplies the strip height and its minimum width.
      kNAV_HEIGHT = left.Bounds.Height;
      kMIN_LEFT = left.Bounds.Width;

      Zone right = Zone.FindZone(zones, "ShareNavRight");
      kMIN_RIGHT = right.Bounds.Width; 

      Zone center = Zone.FindZone(zones, "ShareNavCenter");
      kCENTER = center.Bounds.Width;       
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}		

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      using (SolidBrush brush = new SolidBrush(UIPalette.Singleton.kLIGHT_STRIPE))
      {
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
        // Fills the visible area with the light stripe colour first; the skin is then drawn over
        // the strip.
        e.Graphics.FillRectangle(brush, e.Graphics.VisibleClipBounds);
      }

      e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
      e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
      e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
      
      // Below the combined minimum width the right zone is stretched over the full width. For
      // example, left 100, right 50 and center 20 switch to this case below 170 px.
      if (ClientRectangle.Width < kMIN_LEFT + kMIN_RIGHT + kCENTER)
      {
        // Just draw the right part stretched over the whole width
        Zone right = Zone.FindZone(zones, "ShareNavRight");
        Zone.StretchZone(e.Graphics, skin, right, new Rectangle(0, 0, ClientRectangle.Width, kNAV_HEIGHT));        
      }
      else
      {
        // Determine how much to stretch the right part and then stetch it
        int toolbarWidth = FindRightSize();
        Zone right = Zone.FindZone(zones, "ShareNavRight");
        Zone.StretchZone(e.Graphics, skin, right, new Rectangle(ClientRectangle.Width - toolbarWidth, 0, toolbarWidth, kNAV_HEIGHT));

        // Draw the center, then the left
        Zone center = Zone.FindZone(zones, "ShareNavCenter");
        Zone.DrawZone(e.Graphics, skin, center, ClientRectangle.Width - toolbarWidth - center.Bounds.Width, 0);

        Zone left = Zone.FindZone(zones, "ShareNavLeft");
        Zone.DrawZone(e.Graphics, skin, left,  new Rectangle(0, 0, ClientRectangle.Width - toolbarWidth - center.Bounds.Width, kNAV_HEIGHT));
      }
      // SourceOver again: a transparent child's fill, painted after this, would wipe the skin (see ProfileImageProvider).
      e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
    }

    protected int FindRightSize()
    {
      // The right part takes whatever width remains after the left and center minimums, capped at
      // kMAX_TOOLBAR_WIDTH.
      return Math.Min(kMAX_TOOLBAR_WIDTH, ClientRectangle.Width - (kMIN_LEFT + kCENTER));
    }

    /// <summary>
    /// Title area
    /// </summary>
    protected Rectangle GetTitleArea()
    {
      return new Rectangle(0, 0, ClientRectangle.Width, kNAV_HEIGHT);      
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      int toolbarWidth = FindRightSize();
      // The toolbar gets exactly the rectangle in which OnPaint stretches the right zone.
      toolbar.Bounds = new Rectangle(ClientRectangle.Width - toolbarWidth,
        0, 
        toolbarWidth,
        kNAV_HEIGHT);      

      base.OnSizeChanged(e);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.toolbar = new Grouper.CustomControls.GToolBar();
      this.SuspendLayout();
      // 
      // toolbar
      // 
      this.toolbar.Anchor = 0;
      this.toolbar.BackColor = System.Drawing.Color.Transparent;
      this.toolbar.Location = new System.Drawing.Point(136, 8);
      this.toolbar.Name = "toolbar";
      this.toolbar.Size = new System.Drawing.Size(272, 24);
      this.toolbar.TabIndex = 0;
      this.toolbar.Text = "";
      // 
      // GenericPanel
      // 
      this.Controls.Add(toolbar);
      this.Name = "GenericPanel";
      this.Size = new System.Drawing.Size(416, 144);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
