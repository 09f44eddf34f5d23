/*
 * Base class for the action behind an activity row: Action names it for menus and cursors, and a
 * false result from TakeAction tells ActivityItem to fall back to its own handling. ActivateItems
 * starts an asynchronous item search in a membership, and its callback brings the main window
 * forward and opens what was found.
 */
using System;
using System.Collections;
using Grouper;
using Grouper.Sharing;
using Grouper.Network;
using Grouper.Network.UsersService;
using BriraRex.Core;
using Grouper.GroovieLib;

using User = Grouper.Network.User;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Describes the action behind an activity item and carries it out.
	/// </summary>
	[Serializable]
	public abstract class ActivityParameters
	{
		public abstract ActivityItem.Actions Action
		{
			get;
		}
		
		public virtual GroupID GroupID
		{
			get { return GroupID.Invalid; }
		}
		
		/// <summary>
		/// The default handles nothing, so a subclass without an override keeps ActivityItem's own
		/// title behavior.
		/// </summary>
		public virtual bool TakeAction(ActivityItem.ActionArea area, int index)
		{
			return false;
		}
		
		protected void ActivateItems(IBrowseMembership ibm, ArrayList items)
		{
			if (App.AppInstance != null && App.AppInstance.BrowseManager != null && App.AppInstance.BrowseManager.ItemFinder != null)
			{
				App.AppInstance.BrowseManager.ItemFinder.BeginFind(ibm, items, new AsyncCallback(OnFindItemsForActivation), null);
			}
		}
		
		protected void OnFindItemsForActivation(IAsyncResult iar)
		{
			ICollection ic = App.AppInstance.BrowseManager.ItemFinder.EndFind(iar);
			
			if (ic == null)
				return;
			
			foreach (IBrowseItem ib in ic)
			{
				//Change Window Focus
				App.AppInstance.Commands.ShowPrimaryWindowCommand(true);
				
				if (ib is IBrowseFolder)
				{
					IBrowseFolder ifi = ib as IBrowseFolder;
					App.AppInstance.PrimaryWindow.BrowseGroupUserFolder(ifi.Group, ifi.Owner, ifi);
					
				}
				// A music item opens its parent folder and is then queued on the player.
				if (ib is IMusicItem)
				{
					App.AppInstance.PrimaryWindow.BrowseGroupUserFolder(ib.Group, ib.Owner, ib.ParentFolder);
					
					ArrayList ial = new ArrayList();
					ial.Add(ib);
					GMediaPlayer.MediaPlayer.AddMusicItems(ial, true, true, true);					
				}
			}
		}
	}
}
