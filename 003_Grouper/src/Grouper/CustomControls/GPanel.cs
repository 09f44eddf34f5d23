using System;
using System.Collections;
using Grouper.Network;
using BriraRex.Core;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The groups pane of the share panel: the groups of the signed-in user, or the groups it
	/// shares with another user, by name; optionally an "All" row first (its tag is null).
	/// </summary>
	public class GPanel : GMPanel
	{
		protected bool showAll = false;
		protected ArrayList groups = new ArrayList();

		public GPanel()
		{
		}

		public Group SelectedGroup
		{
			get { return list.SelectedTag as Group; }
		}

		public void ShowAll(bool show)
		{
			showAll = show;
			Fill();
		}

		/// <summary>
		/// Lists u's groups when u is the signed-in user (or null), otherwise the groups u shares
		/// with the signed-in user.
		/// </summary>
		public void PopulateFromMember(User u)
		{
			groups.Clear();
			User me = App.AppInstance == null ? null : App.AppInstance.CurrentUser;
			ICollection c = null;
			if (u == null || u == me)
				c = me == null ? (u == null ? null : u.Groups) : me.Groups;
			else if (me != null)
				c = me.GetCommonGroups(u);
			else
				c = u.Groups;
			if (c != null)
				foreach (Group g in c)
					groups.Add(g);
			Fill();
		}

		/// <returns>true when the selection changed (SharePanel then relies on the selection
		/// handler; on false it browses by itself).</returns>
		public bool SelectGroup(Group g)
		{
			bool hadSelection = list.SelectedItems.Count > 0;
			object before = hadSelection ? list.SelectedTag : null;

			GItem i = list.FindTag(g);
			if (i != null)
				list.SelectItem(i);
			else
				list.ClearSelections();

			bool hasSelection = list.SelectedItems.Count > 0;
			object after = hasSelection ? list.SelectedTag : null;
			return hadSelection != hasSelection || !object.Equals(before, after);
		}

		/// <summary>
		/// A group the user created or joined joins the list.
		/// </summary>
		public void OnGroupCreated(Group g)
		{
			if (g == null || groups.Contains(g))
				return;
			groups.Add(g);
			Fill();
		}

		protected void Fill()
		{
			object selected = list.SelectedItems.Count > 0 ? list.SelectedTag : this;
			using (list.GetUpdateContext())
			{
				list.Clear();
				if (list.Columns.Count == 0)
					list.Columns.Add(new GColumn("Name", 200, System.Drawing.StringAlignment.Near));
				if (showAll)
					list.Items.Add(new GItem("All", null));
				ArrayList sorted = new ArrayList(groups);
				sorted.Sort(new GroupNameComparer());
				foreach (Group g in sorted)
					list.Items.Add(new GItem(g.Name, g));
			}
			if (selected != this)
			{
				GItem i = list.FindTag(selected);
				if (i != null)
					i.Selected = true;
			}
		}

		private class GroupNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return String.Compare(((Group)x).Name, ((Group)y).Name, true);
			}
		}
	}
}
