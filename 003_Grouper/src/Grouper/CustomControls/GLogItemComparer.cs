/*
 * Orders GlogItem objects for sorting: items without a parent come before items with one,
 * parentless items run newest first, child items run oldest first, and equal times fall back to
 * ascending entry ID.
 */
using System;
using System.Collections;
using BriraRex.Glog;

namespace Grouper.CustomControls
{
    /// <summary>
    /// compares SharedItem on the date created.
    /// </summary>
    public class GlogItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
			GlogItem e1 = x as GlogItem;
			GlogItem e2 = y as GlogItem;

			int compare;

			if ((e1.parent == null) && (e2.parent == null))
			{
				compare = DateTime.Compare(e2.time, e1.time);
			}
			else
			{
				// A parentless item always sorts ahead of one that has a parent.
				if (e1.parent == null)
					return -1;
				else if (e2.parent == null)
					return 1;
				else
					compare = DateTime.Compare(e1.time, e2.time);
			}


			if (compare == 0)
			{
				compare = e1.glogEntry.ID.CompareTo(e2.glogEntry.ID);
			}
			return compare;
        }
    }
}
