using System;
using Grouper.Network;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Chooses a user's picture: the built-in user pictures, the user's uploaded picture, and one
	/// from the disk; PersistImage saves the choice for the user.
	/// </summary>
	public class UserImageSelector : ImageSelector
	{
		/// <summary>
		/// Number of built-in user pictures.
		/// </summary>
		public const int kBUILTIN_COUNT = 12;

		public void ConfigureFor(User u)
		{
			ClearItems();
			AddBrowseItem();
			for (int i = 0; i < kBUILTIN_COUNT; i++)
				AddProfileImage(new UserBuiltinImage(i), i);
			if (u == null)
				return;
			if (u.ImageType == -1)
			{
				AddProfileImage(ProfileImage.Create(u), u);
				SelectedIndex = Items.Count - 1;
			}
			else
				SelectedIndex = 1 + u.ImageType;
		}

		/// <summary>
		/// The choices for the sender of an invitation, the sender's picture selected.
		/// </summary>
		public void ConfigureFor(InviteInfo info)
		{
			ClearItems();
			AddBrowseItem();
			for (int i = 0; i < kBUILTIN_COUNT; i++)
				AddProfileImage(new UserBuiltinImage(i), i);
			if (info == null)
				return;
			if (info.SenderImageType == -1)
			{
				AddProfileImage(ProfileImage.Create(-1, info.SenderId, info.SenderProfilePath), info);
				SelectedIndex = Items.Count - 1;
			}
			else
				SelectedIndex = 1 + info.SenderImageType;
		}

		/// <summary>
		/// Saves the chosen picture as u's picture; false when nothing is chosen or the service
		/// refuses.
		/// </summary>
		public bool PersistImage(User u)
		{
			return PersistImage(u, App.AppInstance.CurrUserPwordHash);
		}

		public bool PersistImage(User u, string strPwordHash)
		{
			ImageItem item = SelectedItem;
			if (item == null || u == null)
				return false;
			ProfileImage p = item.ItemType == ImageItem.ImageItemType.Browse
				? (item.Image == null ? null : new UserDiskImage(item.Image))
				: item.ProfileImage;
			if (p == null || p is ServerImage)
				return p != null;
			return p.Persist(u, null, strPwordHash);
		}
	}
}
