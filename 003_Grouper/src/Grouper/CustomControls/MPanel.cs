using System;
using System.Collections;
using Grouper.Network;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The members pane of the share panel: the members of a group, or every user who shares a
	/// group with a user, by display name; optionally an "All" row first (its tag is null).
	/// </summary>
	public class MPanel : GMPanel
	{
		protected bool showAll = false;
		protected ArrayList users = new ArrayList();

		public MPanel()
		{
		}

		public User SelectedUser
		{
			get { return list.SelectedTag as User; }
		}

		/// <summary>
		/// With show set, an "All" row (tag null) comes first.
		/// </summary>
		public void ShowAll(bool show)
		{
			showAll = show;
			Fill();
		}

		/// <summary>
		/// Lists the members of g (nobody when g is null).
		/// </summary>
		public void PopulateFromGroup(Group g)
		{
			users.Clear();
			if (g != null)
				foreach (User u in g.Users)
					users.Add(u);
			Fill();
		}

		/// <summary>
		/// Lists u and every user in one of u's groups.
		/// </summary>
		public void Initialize(User u)
		{
			users.Clear();
			if (u != null)
			{
				users.Add(u);
				foreach (Group g in u.Groups)
					foreach (User m in g.Users)
						if (!users.Contains(m))
							users.Add(m);
			}
			Fill();
		}

		/// <summary>
		/// Selects the row of u (the "All" row for null).
		/// </summary>
		/// <returns>true when the selection changed (SharePanel then relies on the selection
		/// handler; on false it browses by itself).</returns>
		public bool SelectUser(User u)
		{
			bool hadSelection = list.SelectedItems.Count > 0;
			object before = hadSelection ? list.SelectedTag : null;

			GItem i = list.FindTag(u);
			if (i != null)
				list.SelectItem(i);
			else
				list.ClearSelections();

			bool hasSelection = list.SelectedItems.Count > 0;
			object after = hasSelection ? list.SelectedTag : null;
			return hadSelection != hasSelection || !object.Equals(before, after);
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
				ArrayList sorted = new ArrayList(users);
				sorted.Sort(new UserDisplayNameSorter());
				foreach (User u in sorted)
					list.Items.Add(new GItem(u.DisplayName, u));
			}
			if (selected != this)
			{
				GItem i = list.FindTag(selected);
				if (i != null)
					i.Selected = true;
			}
		}
	}
}
