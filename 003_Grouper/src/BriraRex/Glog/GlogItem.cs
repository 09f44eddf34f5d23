/*
 * Draws one glog entry, which is a titled message with the poster's picture, a reply count with an
 * expand toggle, a time stamp and a scrollable strip of shared items, and turns mouse clicks on it
 * into actions for the owning view. GetRequiredHeight and GetComponentRects lay out the item,
 * Render paints it at an offset, and the mouse handlers hit-test against the same layout using the
 * size stored in bounds. The shared-item strip keeps its scroll position in firstItem and
 * maxFirstItem, and each ItemReference carries its own selected flag, which the click, selection
 * and activation methods read and change. Fonts, string formats, button images and file-type icons
 * are static lazy caches shared by every item.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BriraRex.Browsing;
using BriraRex.ProfileCache;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Core;
using Grouper.CustomControls;
using BriraRex.Picture;
using static BriraRex.Utils.FileImagesManager;

namespace BriraRex.Glog {
  public partial class GlogItem: IComparer {
    /// <summary>
    /// Source entry; set only by the entry-based constructor and InitializeFrom, so it stays null
    /// for items built from a plain message.
    /// </summary>
    public Grouper.Sharing.GlogEntry glogEntry;
    public readonly Grouper.Network.User user;

    public string text;
    public string title;
    public DateTime time;
    public Rectangle bounds;

    /// <summary>
    /// Indexes into the rectangle array that GetComponentRects returns; Render and the mouse
    /// handlers use the same indexes, so they must agree with that method's order.
    /// </summary>
    protected const int kP_RECT = 0;
    protected const int kE_RECT = 1;
    protected const int kT_RECT = 2;
    protected const int kU_RECT = 3;
    protected const int kB_RECT = 4;
    protected const int kF_RECT = 5;

    public GlogItem parent;
    /// <summary>
    /// Holds the entry's Children value as given; nothing else in this file reads it.
    /// </summary>
    private object _refChildren = null;
    public  SortedList children = new SortedList(new GlogItemComparer());
    public ArrayList sharedItems = new ArrayList();
    public bool selected = false;

    private bool _expanded = false;

    public  GlogViewer view;

    /// <summary>
    /// Index of the first shared item shown in the strip; RenderSharedItems clamps it to
    /// maxFirstItem, and the arrow clicks move it by one.
    /// </summary>
    public int firstItem = 0;
    public int maxFirstItem = 0;

    /// <summary>
    /// Reply count reported by ChildCount until real children are loaded into the children list.
    /// </summary>
    private int _childCount;
    protected const int kMAX_LINES_internal = 5;
    private const int kFILES_internal = 80;
    private const int kFILES_SMALL_internal = 46;
    public  const int kMAX_REFERENCED_ITEMS = 20;
    private const int kARROW_WIDTH = 16;
    private const int kARROW_HEIGHT = 22;
    private const int kITEM_WIDTH = 92;
    private const int kIMAGE_SIZE = 50;
    private const int kIMAGE_SIZE_SMALL = 18;
    private const int kGAP = 8;
    private const int kPROFILE_SIZE = 50;
    private const int kTIME = 90;
    public const int kOFFSET = 25;
    public const int kEXPAND = 12;
    /// <summary>
    /// Per-instance colours: background for top-level items (thread) and for replies, plus the
    /// outline drawn when the item is not selected.
    /// </summary>
    protected Color kUNSELECTED_BACK = UIPalette.Singleton.LightStripe;
    protected Color kSELECTED_BACK   = Color.FromArgb(216, 203, 203);
    protected Color kTHREAD_COLOR    = Color.FromArgb(247, 248, 252);
    protected Color kREPLY_COLOR     = Color.FromArgb(222, 229, 247);
    protected Color kOUTLINE_COLOR   = Color.FromArgb(200, 200, 200);

    protected static StringFormat textFormat;
    protected static StringFormat shareItemFormat;
    protected static StringFormat timeFormat;
    protected static Font headerFont;
    protected static Font bodyFont;
    protected static Font bodyFontOffline;

    protected static Image offlineImage;
    protected static Image plusImage;
    protected static Image minusImage;
    protected static Image lArrowImage;
    protected static Image rArrowImage;

    /// <summary>
    /// Icon caches keyed by lower-cased file extension, one for each display size, filled on first
    /// use by GetSharedItemImage and shared across all items.
    /// </summary>
    protected static Hashtable iconHash = new Hashtable();
    protected static Image localFolder = Resources.Manager.GetBitmap("EbtnLocal32.png");
    protected static Image remoteFolderOnline = Resources.Manager.GetBitmap("EbtnRemote32.png");
    protected static Image remoteFolderOffline = Resources.Manager.GetBitmap("EbtnRemote32Offline.png");

    protected static Hashtable iconHashSmall = new Hashtable();
    protected static Image localFolderSmall = Resources.Manager.GetBitmap("EbtnLocal16.png");
    protected static Image remoteFolderOnlineSmall = Resources.Manager.GetBitmap("EbtnRemote16.png");
    protected static Image remoteFolderOfflineSmall = Resources.Manager.GetBitmap("EbtnRemoteFolder16Off.png");

    /// <summary>
    /// Static switch between large thumbnails with 50-pixel item faces and small 18-pixel icons; it
    /// changes the strip height and the cache each lookup uses.
    /// </summary>
    public static bool largeMode = true;

    /// <summary>
    /// Current hover region; when it is set, Render and RenderSharedItems pick the hover frame of
    /// the matching button image.
    /// </summary>
    protected MouseArea mouseArea = MouseArea.None;

    /// <summary>
    /// Flags returned by the mouse handlers so the view can combine them, for example Redraw |
    /// Expand when the toggle is pressed.
    /// </summary>
    [Flags]
    public enum MouseAction {
      None = 0,
      Redraw = 1,
      Expand = 2,
      ActivateItems = 4,
      IM = 8,
      Reply = 16,
    };

    protected enum MouseArea {
      None,
      ExpandArea,
      LeftArrow,
      RightArrow,
      Title,
    };
    
    // ---------------------------------------------------------------------
    public GlogItem(Grouper.Network.User u, string message, string title, DateTime t, GlogItem p) {
      time = t;
      user = u;
      text = message;
      this.title = title;
      parent = p;
      // Setting ChildCount stores a count of zero until the view reports replies or loads
      // children.
      ChildCount = 0;
    }

    // ---------------------------------------------------------------------
    public GlogItem(Grouper.Network.User user, Grouper.Sharing.GlogEntry entry, GlogItem parent)
      : this(user, entry.Description, entry.Name, entry.DateCreated, parent) {
      this.glogEntry = entry;
      // Keeps the entry's Children value alongside the fields copied by the chained constructor.
      this._refChildren = entry.Children;
    }

    // ---------------------------------------------------------------------
    public void InitializeFrom(Grouper.Sharing.GlogEntry entry) {
      text = entry.Description;
      title = entry.Name;
      time = entry.DateCreated;
      this.glogEntry = entry;
      this._refChildren = entry.Children;
    }

    // ---------------------------------------------------------------------
    public bool expanded {
      get {
        return _expanded;
      }
      set {
        _expanded = value;
        // Lazy load: only on expanding, only when replies are expected and none are loaded yet, so
        // collapsing and expanding again does not reload. It requires view to be set.
        if (_expanded && ChildCount > 0 && children.Count == 0)
          view.LoadGlogChildren(glogEntry);
      }
    }

    // ---------------------------------------------------------------------
    public int ChildCount {
      get {
        // Loaded children take priority over the stored count, so once replies arrive the
        // displayed number follows the real list.
        if (children.Count > 0)
          return children.Count;
        return _childCount;
      }
      set {
        lock (this) {
          int ccc = this.children.Count;
          _childCount = value;
        }
      }
    } // ---------------------------------------------------------------------
    public static string GetTimeText(DateTime time) {
      // Today shows only the clock time, an earlier day of the current year shows weekday and
      // month/day, and any other year adds the year; the comparison uses local time.
      DateTime ltime = time.ToLocalTime();
      if (ltime.Date == DateTime.Now.Date)
        return ltime.ToString("h:mm tt");
      else if (ltime.Year == DateTime.Now.Year)
        return ltime.ToString("ddd MM/dd");
      else
        return ltime.ToString("ddd MM/dd yyyy");
    }

    // ---------------------------------------------------------------------
    public string GetTitleText() {
      // Nickname and title joined by a spaced dash; needs a non-null user.
      return string.Format("{0} -  {1}", user.Nickname, title);
    }

    // ---------------------------------------------------------------------
    public Image GetProfileImage() {
      return ProfileCache.ProfileCache.Singleton.GetLoadedProfileImage(user);
    }

    // ---------------------------------------------------------------------
    public int GetRequiredHeight(Graphics g, int width) {
      // Top-level items reserve the 50-pixel profile column on the left, while replies indent by
      // only kOFFSET (25).
      int offset = this.parent == null ? kPROFILE_SIZE : kOFFSET;

      // Figure out the text
      g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
      g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

      // The available text width removes three gaps and the left column; with a top-level item 500
      // pixels wide that leaves 500 - (24 + 50) = 426 pixels.
      SizeF textBounds = g.MeasureString(text, GetBodyFont(), width - (3 * kGAP + offset), GetTextFormat());

      // Clamps the measured height to kMAX_LINES() lines of body font, which is 10000, so in
      // practice the whole message is kept.
      textBounds.Height = Math.Min(textBounds.Height, GetBodyFont().Height * kMAX_LINES()); // Don't want extra line height

      // kARROW_WIDTH (16) serves here as top padding above the header line and the body text; the
      // body height is rounded to the nearest pixel.
      int contentHeight =
        kARROW_WIDTH +
        GetHeaderFont().Height +
          (int)(textBounds.Height + 0.5f);
      
      int fh = 0;
      if (sharedItems.Count > 0)
        fh = this.kFILES() + kGAP;
      
      contentHeight += fh;

      // Minimum height so the left column fits: 16 + 50 = 66 for a top-level item, plus 20 more
      // when it has replies, giving 86; the final height is the larger of this and the content
      // height.
      int expandHeight =
        kARROW_WIDTH +
          offset +
          (ChildCount > 0 ? kMAX_REFERENCED_ITEMS : 0);

      int height = Math.Max(contentHeight, expandHeight);
      return height;
    }

    // ---------------------------------------------------------------------
    public int Render(Graphics g, int x, int y, int w) {
      // Saves the caller's transform and replaces it with a pure translation to (x, y), so every
      // rectangle below is relative to the item's own corner; the saved transform is put back
      // before returning.
      Matrix m = g.Transform;
      Matrix m2 = new Matrix();
      m2.Translate(x, y);
      g.Transform = m2;

      int required = GetRequiredHeight(g, w);
      // The layout is recomputed on each paint from the given width, so it follows any resize; the
      // returned height lets the caller step down to the next item.
      Rectangle[] r = this.GetComponentRects(g, w, required);

      g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

      // The rounded panel starts half a gap down and is 5 pixels shorter than the required height,
      // which leaves space between stacked items.
      using (GraphicsPath p = UIUtility.Singleton.GetRoundedRect(new RectangleF(0, kGAP / 2, w - 1, required - 5), 6 /*kRADIUS*/)) {
        Color backClr = this.parent != null ? kREPLY_COLOR : kTHREAD_COLOR;
        using (SolidBrush b = new SolidBrush(backClr)) {
          // SourceCopy makes the fill replace the pixels underneath instead of blending with them.
          g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
          g.FillPath(b, p);
        }

        if (this.selected) {
          // Selection is a translucent orange wash (alpha 80) blended over the base colour, and
          // the outline then turns orange and 2 pixels wide.
          using (SolidBrush b = new SolidBrush(Color.FromArgb(80, UIPalette.Singleton.OrangeSelection))) {
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            g.FillPath(b, p);
          }
        }

        using (Pen b = new Pen(this.selected ? UIPalette.Singleton.OrangeSelection : kOUTLINE_COLOR, 2)) {
          g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
          g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
          g.DrawPath(b, p);
        }
      }

      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
      g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

      // User Image
      {
        Image img = GetProfileImage();
        // When no profile picture is loaded, the viewer's shared placeholder image is used; the
        // block draws nothing if both are null.
        if(img == null)
          img = GlogViewer.ShadowImage;
        
        if (img != null) {
          using (GraphicsPath p = UIUtility.Singleton.GetRoundedRect(r[kP_RECT], 4)) {
            GraphicsState s = g.Save();
            // The picture is clipped to a rounded rectangle and the graphics state is restored
            // afterwards, so the clip does not affect later drawing.
            g.SetClip(p);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            ImageUtility.DrawImageWithCorrectAspectRatio(g, img, r[kP_RECT], Color.White, false);    
            g.Restore(s);

            using (Pen b = new Pen(Color.Black, 1)) {
              b.LineJoin = LineJoin.Round;
              g.DrawPath(b, p);
            }
          }
        }
      }

      if (ChildCount > 0) {
        // The plus and minus images hold four frames stacked vertically; the source rectangle
        // takes one quarter of the height, and the third frame (offset two quarters) is shown
        // while the expand area is hovered.
        Image img = this.expanded ? this.GetMinusImage() : GetPlusImage();
        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

        int dy = 0;
        if (this.mouseArea == MouseArea.ExpandArea)
          dy = (img.Height / 4) * 2;

        g.DrawImage(img, r[kE_RECT], new Rectangle(0, dy, img.Width, img.Height / 4), GraphicsUnit.Pixel);

        float y1 = r[kE_RECT].Y - 2;
        float x1 = r[kE_RECT].Right + 2;

        // Reply count in parentheses, placed just right of the toggle and 2 pixels higher.
        g.DrawString("(" + ChildCount.ToString() + ")", GetBodyFont(), UIPalette.Singleton.ItemTextBrush, x1, y1, GetTextFormat());
      }
    
      // The time stamp is drawn only when the item is wider than 180 pixels, which leaves room for
      // the title on narrow views.
      if (w > 180)
        g.DrawString(GetTimeText(this.time), GetHeaderFont(), UIPalette.Singleton.ItemTextBrush, r[kT_RECT], GetTimeFormat());

      g.DrawString(GetTitleText(), GetHeaderFont(), UIPalette.Singleton.ItemTextBrush, r[kU_RECT], GetTextFormat());
      g.DrawString(text, GetBodyFont(), UIPalette.Singleton.ItemTextBrush, r[kB_RECT], GetTextFormat());

      RenderSharedItems(g, r[kF_RECT], x, y);
      g.Transform = m;
      return required;
    }

    /// <summary>
    /// Arrow buttons are 16 by 22 pixels, centred vertically (11 is half of 22) and placed at the
    /// left or right edge of the strip.
    /// </summary>
    protected Rectangle GetLeftArrow(Rectangle r) {
      return new Rectangle(r.X, r.Y + r.Height / 2 - 11, kARROW_WIDTH, kARROW_HEIGHT);
    }

    protected Rectangle GetRightArrow(Rectangle r) {
      return new Rectangle(r.Right - kARROW_WIDTH, r.Y + r.Height / 2 - 11, kARROW_WIDTH, kARROW_HEIGHT);
    }

    // ---------------------------------------------------------------------
    protected void RenderSharedItems(Graphics g, Rectangle r, int kX, int kY) {
      // The strip needs no drawing and no scroll state when there are no shared items.
      if (this.sharedItems.Count == 0)
        return;

      g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

      Rectangle left = Rectangle.Empty, right = Rectangle.Empty;
      Rectangle middle = r;

      int canFit = 0;
      // Scrolling is needed only when all items at 92 pixels each are wider than the strip. For
      // example, 5 items in a 400-pixel strip need 460 pixels; after the two arrows, (400 - 32) /
      // 92 = 4 fit, so maxFirstItem becomes 1.
      if (sharedItems.Count * kITEM_WIDTH > r.Width) {
        canFit = (r.Width - kARROW_WIDTH * 2) / kITEM_WIDTH;
        left = GetLeftArrow(r);
        right = GetRightArrow(r);
        middle = new Rectangle(r.X + kARROW_WIDTH, r.Top, r.Width - 2*kARROW_WIDTH, r.Height);

        this.maxFirstItem = this.sharedItems.Count - canFit;
        // Clamping here keeps the scroll position valid after a resize or after items are removed.
        this.firstItem = Math.Min(this.firstItem, this.maxFirstItem);
      }
      else {
        // When everything fits, the scroll position is reset so the strip always starts at the
        // first item.
        this.firstItem = this.maxFirstItem = 0;
      }

      if (!left.IsEmpty) {
        Image img = GetLeftArrowImage();
        int dy = 0;
        // Arrow images use the same four-frame layout as the toggle: frame 0 normal, frame 2
        // hovered, and frame 1 when no further scrolling is possible in that direction, which
        // overrides hover.
        if (this.mouseArea == MouseArea.LeftArrow)
          dy = (img.Height / 4) * 2;

        if (this.firstItem == 0)
          dy = img.Height / 4;

        Rectangle src = new Rectangle(0, dy, kARROW_WIDTH, kARROW_HEIGHT);

        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        g.DrawImage(img, left, src, GraphicsUnit.Pixel);
      }

      if (!right.IsEmpty) {
        Image img = GetRightArrowImage();
        int dy = 0;
        
        if (this.mouseArea == MouseArea.RightArrow)
          dy = (img.Height / 4) * 2;

        // The right arrow is at its end once the last canFit items are in view.
        if (this.firstItem >= this.sharedItems.Count - canFit)
          dy = img.Height / 4;

        Rectangle src = new Rectangle(0, dy, kARROW_WIDTH, kARROW_HEIGHT);

        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        g.DrawImage(img, right, src, GraphicsUnit.Pixel);
      }

      // drawnItems limits the loop to whole 92-pixel cells inside the middle area, so a partial
      // cell is never drawn into the arrow column.
      int drawnItems = middle.Width / kITEM_WIDTH;
      for (int i = firstItem, ix = middle.Left; i < this.sharedItems.Count && ix < r.Right && drawnItems > 0; ix += kITEM_WIDTH, ++i, --drawnItems) {
        // Each entry is treated as an ItemReference, and the loop reads its item directly.
        ItemReference reference = this.sharedItems[i] as ItemReference;
        IBrowseItem item = reference.item;

        Rectangle back = new Rectangle(ix, middle.Top, kITEM_WIDTH, middle.Height);
        Rectangle face = new Rectangle(back.X, back.Y, back.Width, GlogItem.largeMode ? GlogItem.kIMAGE_SIZE : kIMAGE_SIZE_SMALL);
        Rectangle text = Rectangle.FromLTRB(back.X + kGAP / 4, face.Bottom, back.Right - kGAP / 4, middle.Bottom - kGAP / 4);

        // GetSharedItemImage returns an Image (thumbnail or folder bitmap), an Icon, or null; an
        // Image is scaled into the face with a 2-pixel inset, an Icon is centred at its own size,
        // and null leaves the face empty.
        object img = this.GetSharedItemImage(i);
        if (img is Image) {
          Image realImg = img as Image;
          Rectangle realRect = new Rectangle(face.X + kGAP / 4, face.Y + kGAP / 4, face.Width - 2 * (kGAP / 4), face.Height - 2 * (kGAP / 4));
          ImageUtility.DrawImageWithCorrectAspectRatio(
            g,
            realImg,
            realRect,
            Color.Transparent,
            false);
        }
        else if (img is Icon) {
          Icon icon = img as Icon;
          Rectangle realRect = new Rectangle(face.X + face.Width / 2 - icon.Width / 2, face.Y + face.Height / 2 - icon.Height / 2, icon.Width, icon.Height);
          g.DrawIcon(icon, realRect);
        }

        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

        User fileOwner = null;
        Font font = GetBodyFont();
        // The owner of a shared-item reference is looked up by its target owner ID; any other
        // browse item reports its owner itself.
        if(item is Grouper.Sharing.SharedItemReference)
          fileOwner = Core.App.AppInstance.SharingManager.GetUser((item as Grouper.Sharing.SharedItemReference).TargetOwnerID);
        else
          fileOwner = item.Owner;

        // Presence is checked in the view's group; items whose owner is offline get the italic
        // font and an offline badge.
        bool memberOnline = Core.App.AppInstance.IsOnlineIn(fileOwner, this.view.Group);

        if (!memberOnline) {
          font = GetBodyFontOffline();
        }

        g.DrawString(item.Name, font, UIPalette.Singleton.ItemTextBrush, text, GetShareItemFormat());

        // Selected items get a 3-pixel orange outline, all others a 1-pixel outline in the item
        // text colour.
        using (Pen b = new Pen(reference.selected ? UIPalette.Singleton.OrangeSelection : UIPalette.Singleton.ItemText, reference.selected ? 3 : 1)) {
          b.LineJoin = LineJoin.Round;
          Rectangle outline = new Rectangle(back.X + kGAP / 4, back.Y, back.Width - kGAP / 4 * 2, back.Height);
          using (GraphicsPath p = UIUtility.Singleton.GetRoundedRect(outline, 6 /*kRADIUS*/)) {
            g.DrawPath(b, p);
          }
        }

        if (!memberOnline) {
          Image img1 = GetOfflineImage();
          // The badge sits near the cell's left edge, centred vertically and shifted down by a
          // quarter gap.
          Rectangle dest1 = new Rectangle(back.Left + kGAP / 2, back.Y + kGAP / 4 + (back.Height - img1.Height) / 2, img1.Width, img1.Height);
          Rectangle src1  = new Rectangle(0, 0, img1.Width, img1.Height);

          g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
          g.DrawImage(img1, dest1, src1, GraphicsUnit.Pixel);
        }
      }
    }

    /// <summary>
    /// Walks the parent links to count nesting depth: 0 for a top-level item and 1 for a direct
    /// reply.
    /// </summary>
    public int CountParents() {
      int c = 0;
      GlogItem p = this;

      while (p.parent != null) {
        p = p.parent;
        ++c;
      }

      return c;
    }

    // ---------------------------------------------------------------------
    protected int kMAX_LINES()
    {
      // Line cap applied to the measured body height in GetRequiredHeight.
      return 10000;
    }

    private int kFILES()
    {
       if (!GlogItem.largeMode)
         return kFILES_SMALL_internal;

       return kFILES_internal;
    }

    // ---------------------------------------------------------------------
    protected StringFormat GetTextFormat() {
      if (textFormat == null) {
        // Each format is cloned from GenericTypographic once and cached statically; the text
        // format trims overlong text with an ellipsis.
        textFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
        textFormat.Trimming = StringTrimming.EllipsisCharacter;
      }
      return textFormat;
    }

    // ---------------------------------------------------------------------
    protected StringFormat GetShareItemFormat() {
      if (shareItemFormat == null) {
        shareItemFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
        
        shareItemFormat.Trimming = StringTrimming.EllipsisCharacter;
        // Shared-item names are centred horizontally under the face and aligned to the top of
        // their text area.
        shareItemFormat.Alignment = StringAlignment.Center;
        shareItemFormat.LineAlignment = StringAlignment.Near;
      }
      return shareItemFormat;
    }

    // ---------------------------------------------------------------------
    protected StringFormat GetTimeFormat() {
      if (timeFormat == null) {
        timeFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
        // Far alignment puts the time stamp against the right edge of its rectangle.
        timeFormat.Alignment = StringAlignment.Far;
      }
      return timeFormat;
    }

    // ---------------------------------------------------------------------
    protected Font GetHeaderFont() {
      if (headerFont == null) {
        // Each font is created once in pixel units; if the constructor throws, the control default
        // font is cached instead, so the font getters always return a font.
        try {
          App.FixFPU();
          headerFont = new Font("Arial", 13, FontStyle.Bold, GraphicsUnit.Pixel, 0);
        }
        catch {
          headerFont = Control.DefaultFont;
        }
      }
      return headerFont;
    }

    // ---------------------------------------------------------------------
    protected Font GetBodyFont() {
      if (bodyFont == null) {
        try {
          App.FixFPU();
          bodyFont = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel, 0);
        }
        catch {
          bodyFont = Control.DefaultFont;
        }
      }
      return bodyFont;
    }
    // ---------------------------------------------------------------------
    protected Font GetBodyFontOffline() {
      if (bodyFontOffline == null) {
        try {
          App.FixFPU();
          bodyFontOffline = new Font("Arial", 11, FontStyle.Italic, GraphicsUnit.Pixel, 0);
        }
        catch {
          bodyFontOffline = Control.DefaultFont;
        }
      }
      return bodyFontOffline;
    }
    // ---------------------------------------------------------------------
    protected Image GetOfflineImage() {
      if (offlineImage == null) {
        // Button and badge bitmaps are loaded from resources on first use and kept for all items.
        offlineImage = Resources.Manager.GetBitmap("GlogUserOffline.png");
      }
      return offlineImage;
    }
    // ---------------------------------------------------------------------
    protected Image GetPlusImage() {
      if (plusImage == null) {
        plusImage = Resources.Manager.GetBitmap("AbtnOpenThread.png");
      }
      return plusImage;
    }

    // ---------------------------------------------------------------------
    protected Image GetMinusImage() {
      if (minusImage == null) {
        minusImage = Resources.Manager.GetBitmap("AbtnCloseThread.png");
      }
      return minusImage;
    }

    // ---------------------------------------------------------------------
    protected Image GetLeftArrowImage() {
      if (lArrowImage == null) {
        lArrowImage = Resources.Manager.GetBitmap("AbtnArrowThreadLeft.png");
      }
      return lArrowImage;
    }

    // ---------------------------------------------------------------------
    protected Image GetRightArrowImage() {
      if (rArrowImage == null) {
        rArrowImage = Resources.Manager.GetBitmap("AbtnArrowThreadRight.png");
      }
      return rArrowImage;
    }

    // ---------------------------------------------------------------------
    protected object GetSharedItemImage(int index) {
      // Entries that are not ItemReferences, or whose item is not a SharedItemReference, have no
      // image, so the face is left blank.
      ItemReference reference = this.sharedItems[index] as ItemReference;
      if (reference == null)
        return null;

      Grouper.Sharing.SharedItemReference itemRef = reference.item as Grouper.Sharing.SharedItemReference;
      if (itemRef == null)
        return null;

      if (itemRef is Grouper.Sharing.SharedFolderReference) {
        // A folder owned by the current user shows the local-folder bitmap. A folder owned by
        // someone else shows the online or offline remote bitmap when both owner and group are
        // known, and otherwise falls through to the thumbnail and icon lookup below.
        if (itemRef.TargetOwnerID == Core.App.AppInstance.CurrentUser.ID) {
          if (!GlogItem.largeMode)
            return localFolderSmall;
          else
            return localFolder;
        }
        else {
          Grouper.Network.User owner = Core.App.AppInstance.SharingManager.GetUser(itemRef.TargetOwnerID);
          Grouper.Network.Group group = itemRef.Group;
          if (owner != null && group != null) {
            if (Core.App.AppInstance.IsOnlineIn(owner, itemRef.Group)) {
              if (!GlogItem.largeMode)
                return remoteFolderOnlineSmall;
              else
                return remoteFolderOnline;
            }
            else {
              if (!GlogItem.largeMode)
                return remoteFolderOfflineSmall;
              else
                return remoteFolderOffline;
            }
          }
        }
      }

      // Thumbnails are tried only in large mode, and only when the owner is known and is a member
      // of the item's group; a null thumbnail falls through to the file-type icon.
      if (GlogItem.largeMode) {
        Grouper.Network.User owner = Core.App.AppInstance.SharingManager.GetUser(itemRef.TargetOwnerID);
        Grouper.Network.Group group = itemRef.Group;
        if (owner != null && itemRef.Group != null && owner.IsMemberOf(group)) {
          Image thumb = this.view.GetThumbnail(itemRef);
          if (thumb != null)
            return thumb;
        }
      }

      // The extension is lower-cased so that names differing only in case share one cache entry;
      // an item with no extension uses the empty extension as its key.
      string extension = System.IO.Path.GetExtension(itemRef.Name).ToLower();

      if (GlogItem.largeMode) {
        if (iconHash.ContainsKey(extension))
          return iconHash[extension];
      }
      else {
        if (iconHashSmall.ContainsKey(extension))
          return iconHashSmall[extension];
      }

      // On a cache miss the system icon is fetched at the size for the current mode and stored in
      // that mode's table.
      Icon icon = ImagesManager.GetIconForType(extension, !GlogItem.largeMode, false);

      if (GlogItem.largeMode)
        iconHash.Add(extension, icon);
      else
        iconHashSmall.Add(extension, icon);

      return icon;
    }

    // ---------------------------------------------------------------------
    public MouseAction MouseLeftDoubleClick(Graphics g, Point p) {
      // Hit testing rebuilds the layout from bounds, so bounds must already hold the size this
      // item was last drawn at.
      Rectangle[] r = this.GetComponentRects(g, this.bounds.Width, this.bounds.Height);
      if (r[GlogItem.kP_RECT].Contains(p)) {
        // Double-clicking the poster's picture asks the view to start an instant message; a
        // double-click on the toggle does nothing.
        return MouseAction.IM;
      }
      else if (r[GlogItem.kE_RECT].Contains(p)) {
        return GlogItem.MouseAction.None; // Do Nothing
      }
      else if (r[GlogItem.kF_RECT].Contains(p)) {
        bool bFit = false;

        // Double-clicks on the scroll arrows are swallowed so that fast arrow clicking does not
        // also open a reply.
        if (sharedItems.Count * kITEM_WIDTH > r[GlogItem.kF_RECT].Width) {
          bFit = true;
          Rectangle left = GetLeftArrow(r[GlogItem.kF_RECT]);
          if (left.Contains(p))
            return GlogItem.MouseAction.None;

          Rectangle right = GetRightArrow(r[GlogItem.kF_RECT]);
          if (right.Contains(p))
            return GlogItem.MouseAction.None;
        }
        Rectangle middle = r[GlogItem.kF_RECT];
        if (bFit)
          middle = Rectangle.FromLTRB(middle.X + kARROW_WIDTH, middle.Y, middle.Right - kARROW_WIDTH, middle.Bottom);

        if (middle.Contains(p)) {
          // The column is the horizontal offset divided by the cell width, plus the scroll
          // position. For example, 100 pixels into the middle area with firstItem 2 gives 2 + 100
          // / 92 = 3.
          int index = firstItem + (p.X - middle.X) / kITEM_WIDTH;
          if (index >= 0 && index < this.sharedItems.Count)
            return GlogItem.MouseAction.ActivateItems;
        }

        // Double-clicking empty space in the strip, or anywhere else on the item, means reply.
        return GlogItem.MouseAction.Reply;
      }

      return GlogItem.MouseAction.Reply;
    }

    // ---------------------------------------------------------------------
    public MouseAction MouseEnter() {
      return MouseAction.None;
    }

    // ---------------------------------------------------------------------
    public MouseAction MouseLeave() {
      // Clears any hover state and asks for a repaint only when something was highlighted.
      if (this.mouseArea != MouseArea.None) {
        this.mouseArea = MouseArea.None;
        return MouseAction.Redraw;
      }
      return MouseAction.None;
    }

    // ---------------------------------------------------------------------
    public MouseAction MouseLeftDown(Graphics g, Point p) {
      Rectangle[] r = this.GetComponentRects(g, this.bounds.Width, this.bounds.Height);
      // Pressing the toggle asks the view both to redraw and to expand or collapse; the expanded
      // state itself is not changed here.
      if (r[GlogItem.kE_RECT].Contains(p))
        return GlogItem.MouseAction.Redraw | GlogItem.MouseAction.Expand;
      else if (r[GlogItem.kF_RECT].Contains(p)) {
        bool bFit = false;

        if (sharedItems.Count * kITEM_WIDTH > r[GlogItem.kF_RECT].Width) {
          // canFit uses the same formula as RenderSharedItems, so the right arrow stops where the
          // painted strip ends.
          int canFit = (r[GlogItem.kF_RECT].Width - 2 * kARROW_WIDTH) / kITEM_WIDTH;
          bFit = true;
          Rectangle left = GetLeftArrow(r[GlogItem.kF_RECT]);
          if (left.Contains(p)) {
            // Each arrow press moves the strip by one item and asks for a redraw only when it
            // actually moved; at either end it returns None.
            if (firstItem > 0) {
              firstItem = Math.Max(0, firstItem - 1);
              return MouseAction.Redraw;
            }
            return GlogItem.MouseAction.None;
          }

          Rectangle right = GetRightArrow(r[GlogItem.kF_RECT]);
          if (right.Contains(p)) {
            if (firstItem < this.sharedItems.Count - canFit) {
              firstItem = Math.Min(this.sharedItems.Count - canFit, firstItem + 1);
              return MouseAction.Redraw;
            }
            return GlogItem.MouseAction.None;
          }
        }

        Rectangle middle = r[GlogItem.kF_RECT];
        if (bFit)
          middle = Rectangle.FromLTRB(middle.X + kARROW_WIDTH, middle.Y, middle.Right - kARROW_WIDTH, middle.Bottom);

        if (middle.Contains(p)) {
          int index = firstItem + (p.X - middle.X) / kITEM_WIDTH;
          if (index >= 0 && index < this.sharedItems.Count) {
            ItemReference item = this.sharedItems[index] as ItemReference;
            // A press selects only the clicked item, clearing every other selection; if that
            // item's owner is offline the follow-up pass clears it again, so the press can end
            // with nothing selected.
            this.UnSelectFiles();
            item.selected = true;
            this.SelectItemsForOnlineMembersOnly();
            return GlogItem.MouseAction.Redraw;
          }
          return GlogItem.MouseAction.None;
        }
      }

      return GlogItem.MouseAction.None;
    }

    // ---------------------------------------------------------------------
    public void SelectItemsForOnlineMembersOnly() {
      foreach(ItemReference r in this.sharedItems) {
        User owner = null;
        // Finds each item's owner the same way RenderSharedItems does, then deselects any item
        // whose owner is not online in the view's group.
        if (r.item as Grouper.Sharing.SharedItemReference != null)
          owner = Core.App.AppInstance.SharingManager.GetUser((r.item as Grouper.Sharing.SharedItemReference).TargetOwnerID);
        else
          owner = r.item.Owner;

        if (!Core.App.AppInstance.IsOnlineIn(owner, this.view.Group))
          r.selected = false;
      }
    }

    // ---------------------------------------------------------------------
    protected int FindShiftPartner(int index) {
      
      // Searches outward from index, checking the right neighbour before the left one at each
      // distance, so the nearest selected item wins and ties go right. For example, from index 3
      // with items 1 and 6 selected it checks 4, then 2, then 5, then 1, and returns 1. It returns
      // 0 when nothing is selected.
      int hitS1 = index + 1, hitS2 = index - 1;
      
      // Find the next item in the list that's selected. Start to the right, move left on fail
      while (hitS1 < this.sharedItems.Count || hitS2 >= 0) {
        if (hitS1 < this.sharedItems.Count) {
          if ((this.sharedItems[hitS1] as ItemReference).selected)
            return hitS1;
          ++hitS1;
        }
        if (hitS2 >= 0) {
          if ((this.sharedItems[hitS2] as ItemReference).selected)
            return hitS2;
          --hitS2;
        }
      }

      return 0;
    }

    // ---------------------------------------------------------------------
    public void ActivateItems() {
      BrowseManager m = Core.App.AppInstance.BrowseManager;
      // Selected shared-item references are collected by owner, group and target ID so that each
      // membership is activated in one call after the loop; other browse items are activated one
      // by one at once.
      BrowseManager.UserGroupFactorizer f = new BrowseManager.UserGroupFactorizer(m);

      foreach (ItemReference r in this.sharedItems) {
        if (r.selected) {
          if (r.item as Grouper.Sharing.SharedItemReference != null) {
            var item = r.item as Grouper.Sharing.SharedItemReference;
            f.Add(item.TargetOwnerID, item.TargetGroupID, item.TargetID);
            // The statistics counter goes up once for each selected shared link.
            Core.App.AppInstance.HostSettings.Stats.IncrGlogLinksActivated();
          }
          else {
            Core.App.AppInstance.PrimaryWindow.View.ShareBrowser.ActivateItem(r.item, false, null);
          }
        }
      }

      foreach (IBrowseMembership m1 in f.Memberships) {
        Grouper.CustomControls.GShareBrowser.ActivateItems(m1, f.GetTagsFor(m1));
      }
    }

    // ---------------------------------------------------------------------
    public void UnSelectFiles() {
      foreach (ItemReference r in this.sharedItems) {
        r.selected = false;
      }
    }
    /// <summary>
    /// Orders two entries by the Order of their SharedItemReference; both must be ItemReferences
    /// that wrap SharedItemReference items.
    /// </summary>
    public int Compare(object x, object y) {
      var o1 = (x as ItemReference).item as Grouper.Sharing.SharedItemReference;
      var o2 = (y as ItemReference).item as Grouper.Sharing.SharedItemReference;

      return o1.Order.CompareTo(o2.Order);
    }
  }
}
