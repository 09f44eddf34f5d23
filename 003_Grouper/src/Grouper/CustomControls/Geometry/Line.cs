/*
 * Holds a segment as two endpoints o and p; comparison treats the same endpoints, in either order,
 * as equal.
 */
using System;
using System.Drawing;

namespace Grouper.CustomControls.Geometry
{
	public struct Line : IComparable
	{
		#region Members And Properties

		public PointF o, p;

		#endregion

		public Line(PointF _o, PointF _p) {
			o = _o; p = _p;
		}

		/// <summary>
		/// Returns 0 for equal segments and 1 otherwise, so it gives equality only, not an
		/// ordering.
		/// </summary>
		public int CompareTo(object obj) {
			Line l = (Line)obj;
			if (o == l.o && p == l.p)
				return 0;
			if (o == l.p && p == l.o)
				return 0;

			return 1;
		}

	}
}
