using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;
using Grouper.History;
using Grouper.Sharing;

namespace Grouper.CustomControls {
	/// <summary>
	/// a little class that provides text to draw a sub item
	/// </summary>
	public interface GIDrawSubItems {
		/// <summary>
		/// Returns whether the item drew the sub item itself; inList tells whether the drawing
		/// targets the list or another surface.
		/// </summary>
		bool DrawGListSubItem(GList list, int itemIndex, int subItemIndex, PaintEventArgs e, Rectangle r, bool inList);
		int GListSubItemWidth(GList list, int itemIndex, int subItemIndex);
	}
    /// <summary>
    /// This is the interface that any image provider needs to 
    /// implement to work with GImageList
    /// </summary>
    public interface GIImageProvider {
        /// <summary>
        /// The drawing method returns an int that the interface leaves undescribed; flags is an
        /// unsigned bit set passed through untouched.
        /// </summary>
        int DrawImage(Rectangle r, int index, Graphics g, StringAlignment h, bool gray, RotateFlipType rotate, uint flags);
        Image GetImage(int index, RotateFlipType rotate);
        Size ImageSize(int index, Rectangle r, RotateFlipType rotate);
        void ClearAll();
        bool Gallery();
    }
    /// <summary>
    /// returns minimum size of this item using this delta as reference
    /// </summary>
    public interface IScroll {
        /// <summary>
        /// Used by scrolling containers to size their content area.
        /// </summary>
        Size GetMinimizeSize();
    }
    public interface IMouseWheelConsumer {
        /// <summary>
        /// Lets a control that does not have focus receive wheel deltas forwarded to it.
        /// </summary>
        void ConsumeMouseWheel(int delta);
    }
    /// <summary>
    /// a simple text searching interface
    /// </summary>
    public interface ISearchBar {
        string DefaultSearchText { get; }
        /// <summary>
        /// The media type narrows the search so results are filtered by kind.
        /// </summary>
        void StartSearch(string searchText, MediaType type);
        void StopSearch();
    }
    public interface GICompare {
        /// <summary>
        /// Follows compare conventions, with negative, zero or positive results for ordering items
        /// by the given column.
        /// </summary>
        int CompareGItems(GList list, GItem g1, GItem g2, int column);
    }
}
