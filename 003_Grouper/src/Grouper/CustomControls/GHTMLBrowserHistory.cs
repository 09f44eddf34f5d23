/*
 * Stores a browser visit as a history entry holding a view node and its URL as text, and detects
 * duplicate entries.
 */
using Grouper.History;

namespace Grouper.CustomControls
{
    class GHTMLBrowserHistory : GNodeHistory
    {
        public GHTMLBrowserHistory() { }
        public GHTMLBrowserHistory(GViewNode n, string url) : base(n) { text = url; }

        public override bool IsSameAs(GHistoryItem item)
        {
            // Equal only if type, text and node all match; the object casts make the node test a
            // reference comparison, ignoring any overloaded == operator.
            return item is GHTMLBrowserHistory && 
                   item.Text == Text &&
                   (object)(item as GNodeHistory).Node == (object)Node;
        }
    }
}
