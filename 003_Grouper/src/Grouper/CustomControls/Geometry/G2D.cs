using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Grouper.CustomControls.Geometry
{

	/// <summary>
	/// Static collection of 2D Geometry functions.
	/// 
	/// Minimalist, extremely selective. I didn't grab every 2D library to find a specific function, in the 
	/// interest of space and efficiency, I just grabbed what works :)
	/// </summary>
	public class G2D
	{
		private G2D() { }

		/// <summary>
		/// Static-only helper class; the private constructor stops it from being created.
		/// </summary>
		public static Point
			Add(Point p1, Point p2) {
			return new Point(p1.X + p2.X, p1.Y + p2.Y);
		}

		public static Point
			Subtract(Point p1, Point p2) {
			return new Point(p1.X - p2.X, p1.Y - p2.Y);
		}

		public static Point
			Multiply(Point p1, int v) {
			return new Point(p1.X * v, p1.Y * v);
		}

		public static PointF
			Multiply(PointF p1, float v) {
			return new PointF(p1.X * v, p1.Y * v);
		}

		public static float Length(Point p) {
			// Integer products are squared before the conversion, so very large coordinates can
			// overflow int.
			return (float)Math.Sqrt((p.X * p.X) + (p.Y * p.Y));
		}

		public static Point Negate(Point p) {
			return new Point(-p.X, -p.Y);
		}

		public static PointF
			Add(PointF p1, PointF p2) {
			return new PointF(p1.X + p2.X, p1.Y + p2.Y);
		}

		public static PointF
			Subtract(PointF p1, PointF p2) {
			return new PointF(p1.X - p2.X, p1.Y - p2.Y);
		}

		public static float Length(PointF p) {
			return (float)Math.Sqrt((p.X * p.X) + (p.Y * p.Y));
		}


		public static PointF Negate(PointF p) {
			return new PointF(-p.X, -p.Y);
		}


		public static PointF
			Normalize(Point p) {
			PointF n = new PointF(p.X, p.Y);
			float len = (float)Length(p);
			// A zero-length vector comes back unchanged as (0, 0) instead of dividing by zero.
			if (len != 0.0) {
				n.X /= len;
				n.Y /= len;
			}
			return n;
		}

		public static PointF
			Normalize(PointF p) {
			PointF n = new PointF(p.X, p.Y);
			float len = Length(p);
			if (len != 0.0f) {
				n.X /= len;
				n.Y /= len;
			}
			return n;
		}

		public static double DotProduct(Point p1,
			Point p2) {
			return (p1.X * p2.X) + (p1.Y * p2.Y);
		}

		public static double DotProduct(PointF p1,
			PointF p2) {
			return (p1.X * p2.X) + (p1.Y * p2.Y);
		}

		static double kPIT_EPSILON = 0.1;
		public static bool PointInTriangle(Point vtxPoint, Point[] p) {
			return PointInTriangle(vtxPoint, p[0], p[1], p[2]);
		}

		/// <summary>
		/// The point is inside when the angles it makes to the three corners add up to 2π, within
		/// kPIT_EPSILON radians. A point that lies on a corner gives a zero vector, and Acos of 0
		/// is π/2, so such a point is not counted as inside.
		/// </summary>
		public static bool
			PointInTriangle(Point vtxPoint,
			Point vtx0,
			Point vtx1,
			Point vtx2) {
			double angleSum;
			Point tmp;
			PointF a, b, c;

			tmp = G2D.Subtract(vtxPoint, vtx0);
			a = G2D.Normalize(tmp);

			tmp = G2D.Subtract(vtxPoint, vtx1);
			b = G2D.Normalize(tmp);

			tmp = G2D.Subtract(vtxPoint, vtx2);
			c = G2D.Normalize(tmp);

			// Rounding in float can push a dot product just past ±1, which makes Math.Acos return
			// NaN, and then the test is false.
			angleSum =
				Math.Acos(G2D.DotProduct(a, b)) +
				Math.Acos(G2D.DotProduct(b, c)) +
				Math.Acos(G2D.DotProduct(c, a));

			if (Math.Abs(angleSum - (2 * Math.PI)) <
				 kPIT_EPSILON)
				return true;

			return false;
		}

		public static Matrix kIDENTITY = new Matrix();

		public static PointF
			TransformPoint(PointF p, Matrix m) {
			PointF[] transformP = new PointF[1];
			transformP[0] = p;
			m.TransformPoints(transformP);
			return transformP[0];
		}

		public static PointF[]
			TransformPoints(PointF[] p, Matrix m) {
			PointF[] tP = new PointF[p.Length];
			p.CopyTo(tP, 0);
			m.TransformPoints(tP);
			return tP;
		}


		/// <summary>
		/// Transforms the four points of a Rectangle F via the provided Matrix.
		/// </summary>
		/// <param name="r"></param>
		/// <param name="m"></param>
		/// <returns></returns>
		public static RectangleF
			TransformRect(RectangleF r, Matrix m) {
			// Only the scale terms of the matrix (Elements[0] and [3]) are applied to the size, so
			// rotation and shear are left out of the width and height.
			RectangleF tR = new RectangleF(TransformPoint(r.Location, m),
				new
				SizeF(r.Width * m.Elements[0],
				r.Height * m.Elements[3])); //Note: Kind of a shortcut here.


			return tR;
		}

		public static Rectangle Union(Rectangle r1, Rectangle r2) {
			// Empty rectangles are skipped, so they do not pull the union out to the origin.
			if (r1.IsEmpty && r2.IsEmpty)
				return new Rectangle(0, 0, 0, 0);
			if (r1.IsEmpty)
				return r2;
			if (r2.IsEmpty)
				return r1;

			int left = Math.Min(r1.Left, r2.Left);
			int top = Math.Min(r1.Top, r2.Top);
			int right = Math.Max(r1.Right, r2.Right);
			int bottom = Math.Max(r1.Bottom, r2.Bottom);

			Rectangle u = new Rectangle(left, top,
				right - left,
				bottom - top);
			return u;
		}

		public static RectangleF
			Union(RectangleF r1, RectangleF r2) {
			if (r1.IsEmpty && r2.IsEmpty)
				return new RectangleF(0, 0, 0, 0);
			if (r1.IsEmpty)
				return r2;
			if (r2.IsEmpty)
				return r1;

			float left = Math.Min(r1.Left, r2.Left);
			float top = Math.Min(r1.Top, r2.Top);
			float right = Math.Max(r1.Right, r2.Right);
			float bottom = Math.Max(r1.Bottom, r2.Bottom);

			RectangleF u = new RectangleF(left, top,
				right - left,
				bottom - top);
			return u;
		}

		public static RectangleF
			GetBounds(PointF[] pa) {
			if (pa == null || pa.Length == 0)
				return new RectangleF(0, 0, 0, 0);

			float minx, maxx, miny, maxy;
			minx = maxx = pa[0].X;
			miny = maxy = pa[0].Y;

			foreach (PointF p in pa) {
				minx = Math.Min(minx, p.X);
				maxx = Math.Max(maxx, p.X);
				miny = Math.Min(miny, p.Y);
				maxy = Math.Max(maxy, p.Y);
			}

			return new RectangleF(minx, miny,
				maxx - minx, maxy - miny);
		}

		/// <summary>
		/// limit is the last index that is included, not a count, so it must be less than
		/// pa.Length.
		/// </summary>
		public static RectangleF
			GetBounds(PointF[] pa, int limit) {
			if (pa == null || pa.Length == 0)
				return RectangleF.Empty;

			float minx, maxx, miny, maxy;
			minx = maxx = pa[0].X;
			miny = maxy = pa[0].Y;
			for (int idx = 0; idx <= limit; idx++) {
				minx = Math.Min(minx, pa[idx].X);
				maxx = Math.Max(maxx, pa[idx].X);
				miny = Math.Min(miny, pa[idx].Y);
				maxy = Math.Max(maxy, pa[idx].Y);
			}

			return new RectangleF(minx, miny,
				maxx - minx, maxy - miny);
		}

		public static Rectangle GetBounds(Point[] pa) {
			if (pa == null || pa.Length == 0)
				return Rectangle.Empty;

			int minx, maxx, miny, maxy; PointF tP;
			minx = maxx = pa[0].X;
			miny = maxy = pa[0].Y;

			foreach (Point pp in pa) {
				tP = pp;
				minx = (int)Math.Min(minx, tP.X);
				maxx = (int)Math.Max(maxx, tP.X);
				miny = (int)Math.Min(miny, tP.Y);
				maxy = (int)Math.Max(maxy, tP.Y);
			}

			return new Rectangle(minx, miny,
				maxx - minx, maxy - miny);
		}

		public static Rectangle GetBounds(Point[] pa, int limit) {
			if (pa == null || pa.Length == 0)
				return Rectangle.Empty;

			int minx, maxx, miny, maxy;
			minx = maxx = pa[0].X;
			miny = maxy = pa[0].Y;
			for (int idx = 0; idx <= limit; idx++) {
				minx = Math.Min(minx, pa[idx].X);
				maxx = Math.Max(maxx, pa[idx].X);
				miny = Math.Min(miny, pa[idx].Y);
				maxy = Math.Max(maxy, pa[idx].Y);
			}

			return new Rectangle(minx, miny,
				maxx - minx, maxy - miny);
		}

		/// <summary>
		/// True when every point equals the first one, for example a shape that has collapsed to a
		/// single point; null and empty input return false.
		/// </summary>
		public static bool InfinitePoint(PointF[] pa) {
			if (pa == null)
				return false;
			if (pa.Length < 1)
				return false;
			PointF o = pa[0];
			for (int i = 1; i < pa.Length; i++) {
				if (pa[i] != o)
					return false;
			}
			return true;

		}

		/// <summary>
		/// Gets the distance from a point to the closest point in a line segment.
		/// </summary>
		/// <param name="p1">First point in Segment</param>
		/// <param name="p2">Second point in Segment</param>
		/// <param name="p">Point to find distance from</param>
		/// <returns>Distance of p in Line p1-p2</returns>
		public static float
			DistanceFromLine(PointF p1,
			PointF p2,
			PointF p) {
			PointF sub = G2D.Subtract(p2, p1);     // Vector v = p2 - p1;
			PointF ptp1 = G2D.Subtract(p, p1);     // Vector w = P - p1;

			// c1 <= 0 means the projection falls before p1 and c2 <= c1 means it falls past p2;
			// both cases measure to that endpoint. In between, b is in (0, 1) and gives the
			// nearest point on the segment.
			float c1 = (float)G2D.DotProduct(ptp1, sub);
			if (c1 <= 0)
				return G2D.Length(G2D.Subtract(p, p1));

			float c2 = (float)G2D.DotProduct(sub, sub);
			if (c2 <= c1)
				return G2D.Length(G2D.Subtract(p, p2));

			float b = c1 / c2;
			PointF Pb = new
				PointF(p1.X + (b * sub.X),
				p1.Y + (b * sub.Y));

			return G2D.Length(G2D.Subtract(p, Pb));
		}

		/// <summary>
		/// Gets the centroid of a collection of PointFs 
		/// </summary>
		/// <param name="pa">Array of Collection of Points</param>
		/// <returns>The Centroid of the points</returns>
		public static PointF
			GetCentroidOfPoints(PointF[] pa) {
			PointF result = new PointF(0.0f, 0.0f);

			if (pa == null || pa.Length == 0)
				return result;

			float xSum = 0.0f, ySum = 0.0f;
			foreach (PointF p in pa) {
				xSum += p.X;
				ySum += p.Y;
			}

			result.X = xSum / pa.Length;
			result.Y = ySum / pa.Length;

			return result;
		}

		/// <summary>
		/// Returns degrees, rotated by 90 so that straight up on the screen (dY &lt; 0) gives 0 and
		/// +X gives 90; the result lies in (0, 360]. 57.29577951308232 is 180/π.
		/// </summary>
		public static float
			AngleBetweenPoints(PointF origin, PointF other) {
			float dX = other.X - origin.X;
			float dY = other.Y - origin.Y;

			float returnInteger;
			if (dY >= 0) {
				returnInteger = (float)((Math.Atan2(dY, dX) * 57.29577951308232));
			}
			else {
				returnInteger = 360 + (float)((Math.Atan2(dY, dX) * 57.29577951308232));
			}

			returnInteger += 90;

			if (returnInteger > 360)
				returnInteger -= 360;

			return returnInteger;
		}

		public static RectangleF
			NormalRectangleF(RectangleF r) {
			// Flips negative widths or heights so that Left <= Right and Top <= Bottom.
			return RectangleF.FromLTRB(Math.Min(r.X, r.X + r.Width),
				Math.Min(r.Y, r.Y + r.Height),
				Math.Max(r.X, r.X + r.Width),
				Math.Max(r.Y, r.Y + r.Height));
		}

		/// <summary>
		/// Floors the left and top edges and takes the ceiling of the right and bottom edges, so
		/// the result covers the whole float rectangle: (0.5, 0.5, 1, 1) becomes (0, 0, 2, 2).
		/// </summary>
		public static Rectangle
			RoundRectangleF(RectangleF r) {
			RectangleF n = NormalRectangleF(r);
			return Rectangle.FromLTRB((int)n.X,
				(int)n.Y,
				(int)Math.Ceiling(n.Right),
				(int)Math.Ceiling(n.Bottom));
		}

		/// <summary>
		/// Returns a point located a % along the provided line segment
		/// </summary>
		/// <param name="origin">Start of the LineSegment</param>
		/// <param name="end">End of the LineSegment</param>
		/// <param name="d">% (0.0 - 1.0) along the LineSegment for the point to be </param>
		/// <returns>Point along LineSegment</returns>
		public static PointF
			PointOnSegment(PointF origin, PointF end, float d) {
			// If the start and end are the same point, Normalize leaves a zero vector and the
			// start point is returned.
			PointF u = G2D.Subtract(end,
				origin);
			PointF un =
				G2D.Normalize(u);

			return G2D.Add(origin, G2D.Multiply(un, G2D.Length(u) * d));
		}

		/// <summary>
		/// Wraps only once, so the result stays within [0, 360] only when v is between -360 and
		/// 360; 350 + 20 gives 10.
		/// </summary>
		public static float
			AddToAngle(float angle, float v) {
			float n = angle + v;
			if (n > 360)
				n -= 360;
			if (n < 0)
				n = 360 + n;
			return n;
		}

		/// <summary>
		/// Checks if a Point is inside a Circle Defined by Center and Radius
		/// </summary>
		/// <param name="center">Center of the Circle</param>
		/// <param name="radius">Radius of the Circle</param>
		/// <param name="p">Point to check</param>
		/// <returns>Whether the Point is in the Circle</returns>
		public static bool
			PointInCircle(PointF center, float radius, PointF p) {
			float l = G2D.Length(G2D.Subtract(p, center));
			return (l <= radius);
		}

		/// <summary>
		/// Returns the midpoint between two points 
		/// </summary>
		/// <param name="p0">First Point</param>
		/// <param name="p1">Second Point</param>
		/// <returns></returns>
		public static PointF
			GetMidpoint(PointF p0,
			PointF p1) {
			return new PointF((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2);
		}


		/// <summary>
		/// isLeft(): tests if a point is Left|On|Right of an infinite line.   
		///    Input:  three points P0, P1, and P2
		///    Return: >0 for P2 left of the line through P0 and P1
		///            =0 for P2  on the line
		///            &lt;0 for P2  right of the line
		/// </summary>
		/// <param name="P0"></param>
		/// <param name="P1"></param>
		/// <param name="P2"></param>
		/// <returns></returns>
		public static float
			IsLeft(PointF P0, PointF P1, PointF P2) {
			return ((P1.X - P0.X) * (P2.Y - P0.Y)
				- (P2.X - P0.X) * (P1.Y - P0.Y));
		}

		public static float TriangleOrientation(PointF V0, PointF V1, PointF V2) {
			return IsLeft(V0, V1, V2);
		}


		public static float kFLAT = 1e-3f;

	}
}
