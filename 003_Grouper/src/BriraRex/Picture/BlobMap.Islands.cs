using System;
using System.Drawing;

namespace BriraRex.Picture
{
	/// <summary>
	/// The rest of BlobMap: starting an island at a seed pixel.
	/// </summary>
	public partial class BlobMap
	{
		/// <summary>
		/// Creates the island with the given index, seeded at (x, y), and takes every 4-connected
		/// non-black pixel of b into it.
		/// </summary>
		protected BlobIsland CreateIsland(int x, int y, int index, Bitmap b)
		{
			BlobIsland island = new BlobIsland();
			island.index = index;
			island.pixelCount = 0;
			island.seedLocation = new Point(x, y);
			island.edgeConnected = false;

			FindNeighborsStack.Clear();
			FindNeighborsStack.Push(island.seedLocation);
			FindNeighbors(b, island);

			return island;
		}
	}
}
