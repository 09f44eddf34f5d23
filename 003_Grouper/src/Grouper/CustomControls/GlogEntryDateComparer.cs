/*
 * Two comparers for GlogEntry objects: top-level entries sort newest first, and replies sort
 * oldest first. Both break equal creation dates by ascending ID, so the order is deterministic.
 */
using System;
using System.Collections;
using Grouper.Sharing;

namespace Grouper.CustomControls
{
    /// <summary>
    /// compares SharedItem on the date created.
    /// </summary>
    public class GlogEntryDateComparer : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
			GlogEntry e1 = x as GlogEntry;
			GlogEntry e2 = y as GlogEntry;
            // The arguments are swapped here to get descending date order.
            int retVal = e2.DateCreated.CompareTo(e1.DateCreated);
            if (retVal == 0)
            {
                retVal = e1.ID.CompareTo(e2.ID);
            }
            return retVal;
        }
    }

	/// <summary>
	/// Summary description for GlogReplyDateComparer.
	/// </summary>
	public class GlogReplyDateComparer : IComparer
	{
		public GlogReplyDateComparer()
		{
		}

		int IComparer.Compare(object x, object y)
		{
			GlogEntry e1 = x as GlogEntry;
			GlogEntry e2 = y as GlogEntry;
			// The arguments are in normal order, so replies read chronologically.
			int retVal = e1.DateCreated.CompareTo(e2.DateCreated);
			if (retVal == 0)
			{
				retVal = e1.ID.CompareTo(e2.ID);
			}
			return retVal;
		}
	}
}
