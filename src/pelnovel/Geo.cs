using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace pelnovel
{
    /// <summary>
    /// Point and contour geometry; the "2D" methods work in the XY plane of the current work plane.
    /// </summary>
    public static class Geo
    {
        /// <summary>
        /// Replaces the points by their convex hull in the XY plane: the corner points in order,
        /// without duplicate points and points on the hull's edges.
        /// </summary>
        /// <param name="points">the points; afterwards the hull's corners</param>
        /// <param name="counterClockwise">true: counter-clockwise order; false: clockwise</param>
        public static void ConvexHull(ref List<Point> points, bool counterClockwise)
        {
            if (points == null)
                return;

            List<Point> sorted = new List<Point>();
            foreach (Point point in points)
            {
                if (point != null && !sorted.Exists(p => Compare.EQ(p.X, point.X) && Compare.EQ(p.Y, point.Y)))
                    sorted.Add(point);
            }
            sorted.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));

            if (sorted.Count < 3)
            {
                points = sorted;
                return;
            }

            List<Point> hull = new List<Point>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (Point point in sorted)
                {
                    while (hull.Count >= start + 2 && Cross2D(hull[hull.Count - 2], hull[hull.Count - 1], point) <= Compare.Tolerance)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(point);
                }
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }

            if (!counterClockwise)
                hull.Reverse();
            points = hull;
        }

        /// <summary>
        /// Copies the coordinates of the source point into the target point.
        /// </summary>
        public static void CopyPointPosition(Point target, Point source)
        {
            target.X = source.X;
            target.Y = source.Y;
            target.Z = source.Z;
        }

        /// <summary>
        /// Tells whether the point lies on the segment from start to end (XY plane, within <see cref="Compare.Tolerance"/>).
        /// </summary>
        public static bool IsPointInLineSegment2D(Point start, Point end, Point point)
        {
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared > 0.0 ? ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared : 0.0;
            t = Math.Max(0.0, Math.Min(1.0, t));
            double distanceX = point.X - (start.X + t * dx);
            double distanceY = point.Y - (start.Y + t * dy);
            return Compare.LE(Math.Sqrt(distanceX * distanceX + distanceY * distanceY), 0.0);
        }

        /// <summary>
        /// Tells whether the point lies inside the closed polygon (XY plane; points on the edges are not
        /// reliably inside, test them with <see cref="IsPointInLineSegment2D"/>).
        /// </summary>
        public static bool IsPointInsidePolygon2D(Tekla.Structures.Model.Polygon polygon, Point point)
        {
            if (polygon == null || point == null)
                return false;

            bool inside = false;
            int count = polygon.Points.Count;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                Point a = polygon.Points[i] as Point;
                Point b = polygon.Points[j] as Point;
                if (a == null || b == null)
                    continue;
                if ((a.Y > point.Y) != (b.Y > point.Y)
                    && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Tells whether the point lies inside the box given by two opposite corners (borders included).
        /// </summary>
        public static bool IsPointInsideBoundingBox(Point point, Point minimum, Point maximum)
        {
            return IsBetween(point.X, minimum.X, maximum.X)
                && IsBetween(point.Y, minimum.Y, maximum.Y)
                && IsBetween(point.Z, minimum.Z, maximum.Z);
        }

        private static bool IsBetween(double value, double limit1, double limit2)
        {
            return Compare.GE(value, Math.Min(limit1, limit2)) && Compare.LE(value, Math.Max(limit1, limit2));
        }

        private static double Cross2D(Point origin, Point a, Point b)
        {
            return (a.X - origin.X) * (b.Y - origin.Y) - (a.Y - origin.Y) * (b.X - origin.X);
        }
    }
}
