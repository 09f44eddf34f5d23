using System;
using System.Drawing;

namespace BriraRex.Picture
{
	/// <summary>
	/// A simple class representing the ability to compare the given blob island by number of pixels
    /// The purpose is to allow us to sort a collection of BlobIslands so that the largest blobs appear
    /// first in the list... This is just making the task of eliminating all but the first blob island easier...
	/// </summary>
	public class BlobIsland : IComparable
	{
		public int index;
		public int pixelCount;
		public Point seedLocation;
        public bool edgeConnected;

		/// <summary>
		/// Returns the pixel count of the compared blob minus this one's...  Negative = this is larger, Positive = this is smaller, zero = equals
		/// </summary>
		public int CompareTo(Object obj) 
		{
			// This sorts descending. For example, this = 50 and other = 200 give 150, so this
			// comes after. obj must be a BlobIsland; anything else leaves the cast null and
			// throws.
			return (obj as BlobIsland).pixelCount - this.pixelCount;
		}
	}
}
