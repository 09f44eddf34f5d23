using System;
using Grouper.Network;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Chooses a group's picture: the built-in group pictures, the group's own uploaded picture,
	/// and one from the disk; PersistImage saves the choice for the group.
	/// </summary>
	public class GroupImageSelector : ImageSelector
	{
		/// <summary>
		/// Number of built-in group pictures.
		/// </summary>
		public const int kBUILTIN_COUNT = 12;

		/// <summary>
		/// The choices for group g, its current picture selected.
		/// </summary>
		public void ConfigureFor(Group g)
		{
			ClearItems();
			AddBrowseAndDefaultImages();
			if (g == null)
				return;
			if (g.ImageType == -1)
			{
				AddProfileImage(ProfileImage.Create(g), g);
				SelectedIndex = Items.Count - 1;
			}
			else
				SelectedIndex = 1 + g.ImageType;
		}

		/// <summary>
		/// The choices for the group of an invitation, its picture selected.
		/// </summary>
		public void ConfigureFor(InviteInfo info)
		{
			ClearItems();
			AddBrowseAndDefaultImages();
			if (info == null)
				return;
			if (info.GroupImageType == -1)
			{
				AddProfileImage(ProfileImage.Create(-1, info.idGroup, info.GroupProfilePath), info);
				SelectedIndex = Items.Count - 1;
			}
			else
				SelectedIndex = 1 + info.GroupImageType;
		}

		/// <summary>
		/// Adds the browse entry and the built-in pictures.
		/// </summary>
		public void AddBrowseAndDefaultImages()
		{
			AddBrowseItem();
			for (int i = 0; i < kBUILTIN_COUNT; i++)
				AddProfileImage(new GroupBuiltinImage(i), i);
		}

		/// <summary>
		/// Saves the chosen picture as group g's picture; false when nothing is chosen or the
		/// service refuses.
		/// </summary>
		public bool PersistImage(Group g)
		{
			ImageItem item = SelectedItem;
			if (item == null || g == null)
				return false;
			ProfileImage p = item.ItemType == ImageItem.ImageItemType.Browse
				? (item.Image == null ? null : new GroupDiskImage(item.Image))
				: item.ProfileImage;
			if (p == null || p is ServerImage)
				return p != null;
			return p.Persist(App.AppInstance.CurrentUser, g, App.AppInstance.CurrUserPwordHash);
		}
	}
}
