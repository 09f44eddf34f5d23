/*
 * Stores four corner points in texture coordinates. It can be copied from another instance, tested
 * for the unit square, printed, and compared for equality.
 */
using System;
using System.Drawing;

namespace Grouper.CustomControls.Geometry
{
	/// <summary>
	/// UV representing the corners of a 2d target square in u,v euclidean coordinates (texture coordinates)
	/// </summary>
	public class
		WarpUV : IComparable
	{
		public WarpUV(WarpUV w) {
			this.topLeft = w.topLeft;
			this.topRight = w.topRight;
			this.bottomRight = w.bottomRight;
			this.bottomLeft = w.bottomLeft;
		}

		public PointF
			topLeft,
			topRight,
			bottomLeft,
			bottomRight;

		/// <summary>
		/// True only for exactly TL (0,0), TR (1,0), BL (0,1) and BR (1,1), using exact float
		/// comparison.
		/// </summary>
		public bool
			IsIdentity() {
			if ((topLeft.X == 0) &&
				(topLeft.Y == 0) &&
				(topRight.X == 1) &&
				(topRight.Y == 0) &&
				(bottomLeft.X == 0) &&
				(bottomLeft.Y == 1) &&
				(bottomRight.X == 1) &&
				(bottomRight.Y == 1)
				)
				return true;

			return false;
		}

		public override string
			ToString() {
			return "TL:" + topLeft +
				" TR:" + topRight +
				" BL:" + bottomLeft +
				" BR:" + bottomRight;
		}

		/// <summary>
		/// Returns 0 only when all four corners match exactly and 1 otherwise, so it gives equality
		/// only, not an ordering.
		/// </summary>
		public int CompareTo(object obj) {
			WarpUV w = obj as WarpUV;

			if (w.topRight != topRight)
				return 1;
			if (w.topLeft != topLeft)
				return 1;
			if (w.bottomRight != bottomRight)
				return 1;
			if (w.bottomLeft != bottomLeft)
				return 1;

			return 0;
		}
	}
}
