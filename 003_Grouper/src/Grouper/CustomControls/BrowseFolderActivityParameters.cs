/*
 * Action for rows about a shared folder; it stores the user, group, parent-folder id and item id.
 * An icon click opens the item, or the parent folder when the item id is invalid, and a message
 * click opens the parent folder; both go through ActivateItems.
 */
using System;
using System.Collections;
using Grouper;
using BriraRex.Core;
using BriraRex.Utils;
using Grouper.Sharing;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.GroovieLib;

using User = Grouper.Network.User;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Activity parameters that open a shared folder or one of its items.
	/// </summary>
	[Serializable]
	public class BrowseFolderActivityParameters : ActivityParameters
	{
		private ItemLUID	fid;
		private ItemLUID	pid;
		private UserID		uid;
		private GroupID		gid;
		
		public BrowseFolderActivityParameters(UserID _uid, GroupID _gid, ItemLUID _pid, ItemLUID _fid) : base()
		{
			uid = _uid;
			gid = _gid;
			fid = _fid;
			pid = _pid;
		}
		
		public override GroupID GroupID
		{
			get { return gid; }
		}
		
		public override ActivityItem.Actions Action
		{
			get { return ActivityItem.Actions.BrowseFolder; }
		}
		
		public override bool TakeAction(ActivityItem.ActionArea area, int index)
		{
			switch (area)
			{
				case ActivityItem.ActionArea.Icon:
				{
					try
					{
						// An index above 0 means the row shows a file icon; otherwise, or if
						// activation throws, control falls to the base, which returns false.
						if (index > 0)
						{
							IBrowseMembership ibm = App.AppInstance.BrowseManager.GetMembership(uid,
								gid);
							ArrayList itemsToActivate = new ArrayList();
							
							if(!fid.IsValid)
								itemsToActivate.Add(pid);
							else
								itemsToActivate.Add(fid);	
							
							ActivateItems(ibm, itemsToActivate);
							
							return true;
						}
					}
					catch
					{
					}
				}
					break;
				case ActivityItem.ActionArea.Message:
				{
					IBrowseMembership ibm = App.AppInstance.BrowseManager.GetMembership(uid, gid);
					ArrayList itemsToActivate = new ArrayList();
					itemsToActivate.Add(pid);
					// There is no return true here, so the base's false lets ActivityItem
					// continue, and it does nothing more for Message.
					ActivateItems(ibm, itemsToActivate);
				}
					break;
			}
			
			return base.TakeAction(area, index);
		}
	}
}
