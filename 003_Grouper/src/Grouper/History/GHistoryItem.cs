/*
 * Holds a history entry's display text and client object; IsSameAs returns false here, so plain
 * entries never match unless a subclass overrides it.
 */
using System.Windows.Forms;

namespace Grouper.History
{
	public class GHistoryItem
	{
		protected string text;
		protected object tag;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}
		public virtual bool IsSameAs(GHistoryItem item)
		{
			return false;
		}

		public GHistoryItem()
		{
		}
		public GHistoryItem(string s, object o) : this ()
		{
			text = s;
			tag = o;
		}

	}
}
