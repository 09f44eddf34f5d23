using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Picture
{
  /// <summary>
  /// The rest of PictureControl: where the picture lies in the control, the grips of the
  /// selection, and starting a drag.
  /// </summary>
  public partial class PictureControl
  {
    private const int kGRIP = 4; // half the size of a grip square, in pixels

    /// <summary>
    /// Places the picture panel in the area left of the vertical bar and above the horizontal bar:
    /// centred when the scaled picture is smaller than that area, filling it otherwise.
    /// </summary>
    protected void SetupPicturePanel() {
      if (picture == null) {
        picturePanel = Rectangle.Empty;
        return;
      }
      int areaWidth = vScrollBar.Bounds.Left;
      int areaHeight = hScrollBar.Bounds.Top;
      int width = (int)Math.Ceiling(picture.Bounds.Width * scaleXY);
      int height = (int)Math.Ceiling(picture.Bounds.Height * scaleXY);

      picturePanel.X = (width < areaWidth) ? (areaWidth - width) / 2 : 0;
      picturePanel.Width = Math.Min(width, areaWidth);
      picturePanel.Y = (height < areaHeight) ? (areaHeight - height) / 2 : 0;
      picturePanel.Height = Math.Min(height, areaHeight);
    }

    /// <summary>
    /// The grips of the selection in screen coordinates, indexed as SelectionPart: the four
    /// corners, the four edges, then the inside (Move).
    /// </summary>
    protected RectangleF[] GetSelectionParts() {
      RectangleF r = NormalRectangle(ImageToScreen(selection));
      RectangleF[] parts = new RectangleF[9];
      float g = kGRIP;
      parts[(int)SelectionPart.TopLeft] = new RectangleF(r.Left - g, r.Top - g, 2 * g, 2 * g);
      parts[(int)SelectionPart.TopRight] = new RectangleF(r.Right - g, r.Top - g, 2 * g, 2 * g);
      parts[(int)SelectionPart.BottomRight] = new RectangleF(r.Right - g, r.Bottom - g, 2 * g, 2 * g);
      parts[(int)SelectionPart.BottomLeft] = new RectangleF(r.Left - g, r.Bottom - g, 2 * g, 2 * g);
      parts[(int)SelectionPart.Top] = new RectangleF(r.Left + g, r.Top - g, Math.Max(0, r.Width - 2 * g), 2 * g);
      parts[(int)SelectionPart.Right] = new RectangleF(r.Right - g, r.Top + g, 2 * g, Math.Max(0, r.Height - 2 * g));
      parts[(int)SelectionPart.Bottom] = new RectangleF(r.Left + g, r.Bottom - g, Math.Max(0, r.Width - 2 * g), 2 * g);
      parts[(int)SelectionPart.Left] = new RectangleF(r.Left - g, r.Top + g, 2 * g, Math.Max(0, r.Height - 2 * g));
      parts[(int)SelectionPart.Move] = RectangleF.Inflate(r, -g, -g);
      return parts;
    }

    /// <summary>
    /// A left press on a grip starts resizing, inside the selection starts moving it, and
    /// elsewhere on the picture starts a new selection at that point.
    /// </summary>
    private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
      if (e.Button != MouseButtons.Left || picture == null || !AllowSelection)
        return;

      SelectionPart = GetDragMode(e.X, e.Y);
      if (SelectionPart == SelectionPart.None) {
        if (!picturePanel.Contains(e.X, e.Y))
          return;
        InvalidateSelection();
        PointF p = ClampToImage(ScreenToImage(e.X, e.Y));
        selection = new RectangleF(p, SizeF.Empty);
        SelectionDefined = true;
        SelectionPart = SelectionPart.BottomRight;
      } else if (SelectionPart == SelectionPart.Move) {
        PointF p = ScreenToImage(e.X, e.Y);
        moveOffset = new PointF(p.X - selection.X, p.Y - selection.Y);
        return;
      }
      RectangleF s = NormalRectangle(selection);
      corners = new PointF[] {
                  new PointF(s.Left, s.Top), new PointF(s.Right, s.Top),
                  new PointF(s.Right, s.Bottom), new PointF(s.Left, s.Bottom)};
    }
  }
}
