/*
 * Defines history entries that record which view node was shown, so the history system can tell a
 * repeated visit from a new one through IsSameAs. GNodeHistory keeps the node and the
 * NodeHistoryState it reports when the entry is made, and each subclass decides equality its own
 * way.
 */
using System.Windows.Forms;

using BriraRex.Core;
using BriraRex.Browsing;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
	//////////////////////////////////////////////////////////////////////////////
	// History support classes

	class GNodeHistory : Grouper.History.GHistoryItem
	{
		protected GViewNode node; 
		protected GNodeHistoryState state;

		public GViewNode Node
		{
			get { return node; }
			set { node = value; }
		}

		public GNodeHistoryState State
		{
			get { return state; }
			set { state = value; }
		}

		public GNodeHistory() : base()
		{
		}
		/// <summary>
		/// Reads NodeHistoryState once, when the entry is created.
		/// </summary>
		public GNodeHistory(GViewNode n) : this()
		{
			node = n;
			state = n.NodeHistoryState;
		}
	}

	class GLocalBrowserHistory : GNodeHistory
	{
		public GLocalBrowserHistory() : base()
		{
		}
		/// <summary>
		/// Does not chain to GNodeHistory(n), so state stays null; the path is kept in the
		/// inherited text field instead.
		/// </summary>
		public GLocalBrowserHistory(GViewNode n, string path)
		{
			node = n;
			text = path;
		}

		public override bool IsSameAs(Grouper.History.GHistoryItem item)
		{
			// Matches only another local entry that has the same path text and the same node
			// instance.
			return item is GLocalBrowserHistory ?
				(this.Text == item.Text && this.Node == (item as GNodeHistory).Node) : false;
		}
	}

	class GShareBrowserHistory : GNodeHistory
	{
		private IBrowseFolder folder;
		public IBrowseFolder Folder
		{
			get { return folder; }
		}

		public GShareBrowserHistory() : base()
		{
		}
		public GShareBrowserHistory(GViewNode n, IBrowseFolder f) : base(n)
		{
			folder = f;
		}
		public override bool IsSameAs(Grouper.History.GHistoryItem item)
		{
			// Compares only the folder reference and ignores the node, so a null folder matches
			// another null folder.
			return item is GShareBrowserHistory ? (item as GShareBrowserHistory).Folder == this.Folder : false;
		}
	}

	class GPublicShareBrowserHistory : GNodeHistory
	{
		private IBrowseFolder folder;
		public IBrowseFolder Folder
		{
			get { return folder; }
		}

		public GPublicShareBrowserHistory() : base()
		{
		}
		public GPublicShareBrowserHistory(GViewNode n, IBrowseFolder f) : base(n)
		{
			folder = f;
		}
		public override bool IsSameAs(Grouper.History.GHistoryItem item)
		{
			return item is GPublicShareBrowserHistory ? (item as GPublicShareBrowserHistory).Folder == this.Folder : false;
		}
	}

	class GActivityHistory : Grouper.History.GHistoryItem
	{
		public GActivityHistory()
		{
		}
	}
}
