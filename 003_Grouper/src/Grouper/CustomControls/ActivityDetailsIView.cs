/*
 * Provides an IView for the activity view type that offers nothing else: no toolbar items, no
 * history item, no node action, and search turned off.
 */
namespace Grouper.CustomControls
{
	using System.Collections;
	using Grouper.History;

	public class ActivityDetailsIView : IView
	{
		public ArrayList GetToolBarItems( ) { return null; }
		public void DoNodeAction(GView view) {}
		public GView.ViewTypes ViewType { get { return GView.ViewTypes.Activity; } }
		public GHistoryItem HistoryItem { get { return null; } }

		public void StartSearch( string searchText ) {}
		public bool AllowSearch { get { return false; } }
		public string SearchText { get { return null; } }
	}
}
