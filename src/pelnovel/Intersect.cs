using System;
using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace pelnovel
{
    /// <summary>
    /// Intersections of solids and line segments.
    /// </summary>
    public static class Intersect
    {
        /// <summary>
        /// Lines count as parallel when the sine of their angle is at most this, since |r x s| =
        /// |r||s| sin(angle).
        /// </summary>
        private const double ParallelSine = 1e-9;

        /// <summary>
        /// Cuts the solid with the plane through three points and joins the cut lines of its faces into
        /// contours.
        /// </summary>
        /// <returns>the contours, each an ArrayList of Points in contour order, clockwise seen against the
        /// plane's normal (point2 - point1) x (point3 - point1), the largest first; empty when the plane misses the solid</returns>
        public static ArrayList IntersectAllFaces(Tekla.Structures.Model.Solid solid, Point point1, Point point2, Point point3)
        {
            List<Point[]> edges = new List<Point[]>();
            if (solid != null)
            {
                IEnumerator faces = solid.IntersectAllFaces(point1, point2, point3);
                while (faces.MoveNext())
                {
                    ArrayList face = faces.Current as ArrayList;
                    // Only the first point list of each face is used; faces without one are
                    // skipped.
                    ArrayList cut = face != null && face.Count > 0 ? face[0] as ArrayList : null;
                    if (cut == null)
                        continue;

                    // Two points make one edge; otherwise the list wraps last to first, so 4
                    // points give 4 edges.
                    int count = cut.Count == 2 ? 1 : cut.Count;
                    for (int i = 0; i < count; i++)
                        AddEdge(edges, cut[i] as Point, cut[(i + 1) % cut.Count] as Point);
                }
            }

            List<ArrayList> contours = new List<ArrayList>();
            while (edges.Count > 0)
            {
                ArrayList contour = new ArrayList { edges[0][0], edges[0][1] };
                Point first = edges[0][0];
                Point last = edges[0][1];
                edges.RemoveAt(0);

                int next;
                // Edges match at either end because their direction is arbitrary. An open chain
                // stops when no edge touches its end.
                while (!IsSamePoint(last, first) && (next = edges.FindIndex(e => IsSamePoint(e[0], last) || IsSamePoint(e[1], last))) >= 0)
                {
                    last = IsSamePoint(edges[next][0], last) ? edges[next][1] : edges[next][0];
                    edges.RemoveAt(next);
                    // The closing point is not repeated in the contour.
                    if (!IsSamePoint(last, first))
                        contour.Add(last);
                }
                // Reversed when its Newell normal points along the plane normal, so all contours
                // wind the same way.
                if (Normal(contour).Dot(new Vector(point2 - point1).Cross(new Vector(point3 - point1))) > 0.0)
                    contour.Reverse();
                contours.Add(contour);
            }

            contours.Sort((a, b) => Area(b).CompareTo(Area(a)));
            return new ArrayList(contours);
        }

        /// <summary>
        /// Intersects two line segments in the XY plane and adds the intersection points that are not yet
        /// in the list (Z taken on the first segment); overlapping parallel segments give their shared end points.
        /// </summary>
        /// <param name="segment1">the first segment</param>
        /// <param name="segment2">the second segment</param>
        /// <param name="points">list the intersection points are added to</param>
        /// <param name="asLines">true: the segments count as endless lines</param>
        /// <returns>true when the segments intersect</returns>
        public static bool IntersectLineSegmentToLineSegment2D(LineSegment segment1, LineSegment segment2, ref List<Point> points, bool asLines)
        {
            if (segment1 == null || segment2 == null)
                return false;
            if (points == null)
                points = new List<Point>();

            Point p = segment1.Point1;
            Point q = segment2.Point1;
            double rx = segment1.Point2.X - p.X;
            double ry = segment1.Point2.Y - p.Y;
            double sx = segment2.Point2.X - q.X;
            double sy = segment2.Point2.Y - q.Y;
            double rLength = Math.Sqrt(rx * rx + ry * ry);
            double sLength = Math.Sqrt(sx * sx + sy * sy);
            if (Compare.EQ(rLength, 0.0) || Compare.EQ(sLength, 0.0))
                return false;

            double denominator = rx * sy - ry * sx;
            double qpx = q.X - p.X;
            double qpy = q.Y - p.Y;
            List<Point> found = new List<Point>();

            // Scaling by both lengths makes the test independent of segment length.
            if (Math.Abs(denominator) <= ParallelSine * rLength * sLength)
            {
                // (qp x r) / |r| is the distance of segment2 from segment1's line. Separate
                // parallel lines, or any parallel pair with asLines, give no point.
                if (asLines || !Compare.EQ((qpx * ry - qpy * rx) / rLength, 0.0))
                    return false;

                foreach (Point end in new Point[] { segment2.Point1, segment2.Point2 })
                {
                    if (Geo.IsPointInLineSegment2D(segment1.Point1, segment1.Point2, end))
                        found.Add(new Point(end.X, end.Y, p.Z + ((end.X - p.X) * rx + (end.Y - p.Y) * ry) / (rLength * rLength) * (segment1.Point2.Z - p.Z)));
                }
                foreach (Point end in new Point[] { segment1.Point1, segment1.Point2 })
                {
                    if (Geo.IsPointInLineSegment2D(segment2.Point1, segment2.Point2, end))
                        found.Add(new Point(end));
                }
            }
            else
            {
                // t and u are fractions along each segment. For example, r = (2,0) from the origin
                // and s from (1,-1) to (1,1) give denominator 4 and t = u = 0.5, which is the
                // point (1,0).
                double t = (qpx * sy - qpy * sx) / denominator;
                double u = (qpx * ry - qpy * rx) / denominator;
                if (!asLines && !(IsOnSegment(t, rLength) && IsOnSegment(u, sLength)))
                    return false;

                found.Add(new Point(p.X + t * rx, p.Y + t * ry, p.Z + t * (segment1.Point2.Z - p.Z)));
            }

            foreach (Point point in found)
            {
                // Returns true even when every point found was already in the list.
                if (!points.Contains(point))
                    points.Add(point);
            }
            return found.Count > 0;
        }

        /// <summary>
        /// Drops zero-length edges and duplicates in either direction, so an edge shared by two
        /// faces is kept once.
        /// </summary>
        private static void AddEdge(List<Point[]> edges, Point start, Point end)
        {
            if (start == null || end == null || IsSamePoint(start, end))
                return;
            if (edges.Exists(e => (IsSamePoint(e[0], start) && IsSamePoint(e[1], end)) || (IsSamePoint(e[0], end) && IsSamePoint(e[1], start))))
                return;
            edges.Add(new Point[] { start, end });
        }

        private static bool IsSamePoint(Point a, Point b)
        {
            return Compare.EQ(a.X, b.X) && Compare.EQ(a.Y, b.Y) && Compare.EQ(a.Z, b.Z);
        }

        private static double Area(ArrayList contour)
        {
            Vector normal = Normal(contour);
            // Half the length of the Newell normal is the area of a planar contour.
            return Math.Sqrt(normal.Dot(normal)) / 2.0;
        }

        /// <summary>
        /// Newell's normal of the contour: twice its area, pointing to where it is seen counter-clockwise.
        /// </summary>
        private static Vector Normal(ArrayList contour)
        {
            Vector normal = new Vector();
            for (int i = 0; i < contour.Count; i++)
            {
                Point a = (Point)contour[i];
                Point b = (Point)contour[(i + 1) % contour.Count];
                normal.X += (a.Y - b.Y) * (a.Z + b.Z);
                normal.Y += (a.Z - b.Z) * (a.X + b.X);
                normal.Z += (a.X - b.X) * (a.Y + b.Y);
            }
            return normal;
        }

        private static bool IsOnSegment(double parameter, double length)
        {
            // The parameter is scaled to length so the Compare tolerance applies in length units,
            // not as a fraction.
            return Compare.GE(parameter * length, 0.0) && Compare.LE(parameter * length, length);
        }
    }
}
