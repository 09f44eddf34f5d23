using System.Collections;
using Grouper.History;

namespace Grouper.CustomControls {
    /// <summary>
    /// a GPanel must implement this interface
    /// </summary>
    public interface IView {
        /// <summary>
        /// when the tool bar is initialized by the TopToolBar, the GPanel fills items with buttons and commands
        /// </summary>
        /// <returns></returns>
        ArrayList GetToolBarItems();

        /// <summary>
        /// does the action needed when a treenode of type VNode is activated
        /// the normal action is to generate a new GView
        /// </summary>
        /// <param name="view">the current GView</param>
        void DoNodeAction(GView view);
        /// <summary>
        /// returns what view type this is
        /// </summary>
        GView.ViewTypes ViewType { get; }
        /// <summary>
        /// returns the current history item associated with this GView
        /// </summary>
        GHistoryItem HistoryItem { get; }
        /// <summary>
        /// starts a search with the new searchText
        /// </summary>
        /// <param name="searchText"></param>
        void StartSearch(string searchText);
        /// <summary>
        /// A search text can be started
        /// </summary>
        bool AllowSearch { get; }
        /// <summary>
        /// gets the curent search text displayed in the gview
        /// </summary>
        string SearchText { get; }

    }
}
