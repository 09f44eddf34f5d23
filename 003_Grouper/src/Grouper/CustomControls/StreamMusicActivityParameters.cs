/*
 * Holds a user, a group and two item IDs for a music-streaming activity entry and exposes the
 * group through GroupID. A click on the icon area opens the fid item, and a click on the message
 * area opens the pid item. Both look up the user's browse membership in the group and hand
 * ActivateItems a one-element list. Icon failures are shown as a warning, while message failures
 * propagate to the caller.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Web;

using Grouper;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Network.UsersService;
using Grouper.Sharing;
using Grouper.CustomControls;
using Grouper.GroovieLib;
using Microsoft.Win32;
using Shell32;
using SHDocVw;
using IWshRuntimeLibrary;
using System.Net.Sockets;

namespace Grouper.CustomControls
{
	[Serializable]
	public class StreamMusicActivityParameters : ActivityParameters
	{
		Network.UsersService.UserID uid;
		Network.UsersService.GroupID gid;
		ItemLUID fid;
		ItemLUID pid;

		public StreamMusicActivityParameters(UserID _uid, GroupID _gid, ItemLUID _pid, ItemLUID _fid)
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
			get { return ActivityItem.Actions.StreamMusic; }
		}

		public override bool TakeAction(ActivityItem.ActionArea area, int index) 
		{
			switch(area)
			{
				case (ActivityItem.ActionArea.Icon):
					try
					{
						// With an index of 0 or less, nothing is opened and the click falls
						// through to the base handling.
						if (index > 0) 
						{
							IBrowseMembership membership = App.AppInstance.BrowseManager.GetMembership(uid, gid);
							ArrayList luids = new ArrayList();
							luids.Add(fid);
							
							ActivateItems(membership, luids);

							return true;
						}
					}
					catch
					{
						// After the warning, control falls through to the base handling instead of
						// returning true.
						EWM.MessageBox("Error trying to open item", "File Open Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

					break;
				case (ActivityItem.ActionArea.Message):
					// There is no try block here, so lookup or activation errors go to the caller.
					IBrowseMembership membershipmsg = App.AppInstance.BrowseManager.GetMembership(uid, gid);
					ArrayList arraylist = new ArrayList();
					arraylist.Add(pid);
					ActivateItems(membershipmsg, arraylist);
					return true;
			}
					
			return base.TakeAction(area,index);
		}
	}
}
