using System;
using System.Drawing;
using Grouper.Sharing;

namespace BriraRex.Glog
{
  // The rest of GlogItem: where the parts of an entry lie, and what the mouse is over.
  public partial class GlogItem
  {
    // ---------------------------------------------------------------------
    // The parts of an entry of width w and height h, in the entry's own coordinates, indexed
    // by kP_RECT (picture), kE_RECT (expand arrow), kT_RECT (time), kU_RECT (title),
    // kB_RECT (body text), kF_RECT (shared files) - the layout GetRequiredHeight measures.
    protected Rectangle[] GetComponentRects(Graphics g, int w, int h) {
      int offset = this.parent == null ? kPROFILE_SIZE : kOFFSET;
      int header = GetHeaderFont().Height;
      int x0 = offset + 2 * kGAP;
      int cw = Math.Max(0, w - (3 * kGAP + offset));

      SizeF textBounds = g.MeasureString(text, GetBodyFont(), cw, GetTextFormat());
      int textHeight = (int)(Math.Min(textBounds.Height, GetBodyFont().Height * kMAX_LINES()) + 0.5f);

      Rectangle[] r = new Rectangle[6];
      r[kP_RECT] = new Rectangle(kGAP, kGAP, offset - kGAP / 2, offset - kGAP / 2);
      r[kE_RECT] = new Rectangle(kGAP, r[kP_RECT].Bottom + kGAP / 2, kEXPAND, kEXPAND);
      r[kT_RECT] = new Rectangle(w - kGAP - kTIME, kGAP, kTIME, header);
      r[kU_RECT] = new Rectangle(x0, kGAP, Math.Max(0, cw - kTIME), header);
      r[kB_RECT] = new Rectangle(x0, r[kU_RECT].Bottom, cw, textHeight);
      int fh = this.sharedItems.Count > 0 ? kFILES() : 0;
      r[kF_RECT] = new Rectangle(x0, r[kB_RECT].Bottom + kGAP, cw, Math.Min(fh, Math.Max(0, h - r[kB_RECT].Bottom - kGAP)));
      return r;
    }

    // ---------------------------------------------------------------------
    // Hover: tracks the area under the mouse (Redraw when it changes); over a shared file it
    // hands back the file and its place, over the title the title text as a tool tip.
    public MouseAction MouseMove(Graphics g, Point p, ref IBrowseItem item, ref Rectangle coords, ref string toolTip) {
      Rectangle[] r = this.GetComponentRects(g, this.bounds.Width, this.bounds.Height);
      MouseArea area = MouseArea.None;

      if (r[kE_RECT].Contains(p) && ChildCount > 0)
        area = MouseArea.ExpandArea;
      else if (r[kU_RECT].Contains(p)) {
        area = MouseArea.Title;
        toolTip = GetTitleText();
      }
      else if (r[kF_RECT].Contains(p)) {
        Rectangle middle = r[kF_RECT];
        if (sharedItems.Count * kITEM_WIDTH > middle.Width) {
          if (GetLeftArrow(middle).Contains(p))
            area = MouseArea.LeftArrow;
          else if (GetRightArrow(middle).Contains(p))
            area = MouseArea.RightArrow;
          middle = Rectangle.FromLTRB(middle.X + kARROW_WIDTH, middle.Y, middle.Right - kARROW_WIDTH, middle.Bottom);
        }
        if (area == MouseArea.None && middle.Contains(p)) {
          int index = firstItem + (p.X - middle.X) / kITEM_WIDTH;
          if (index >= 0 && index < this.sharedItems.Count) {
            item = (this.sharedItems[index] as ItemReference).item;
            coords = new Rectangle(middle.X + (index - firstItem) * kITEM_WIDTH, middle.Y, kITEM_WIDTH, middle.Height);
          }
        }
      }

      if (area != this.mouseArea) {
        this.mouseArea = area;
        return MouseAction.Redraw;
      }
      return MouseAction.None;
    }
  }
}
