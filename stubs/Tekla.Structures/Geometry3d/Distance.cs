// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): distances, projections, intersections.
using System;

namespace Tekla.Structures.Geometry3d
{
    public static class Distance
    {
        public static double PointToPoint(Point point1, Point point2)
        {
            return new Vector(point2 - point1).Length();
        }

        /// <summary>The shortest distance from the point to any point of the segment.</summary>
        public static double PointToLineSegment(Point point, LineSegment lineSegment)
        {
            Vector d = new Vector(lineSegment.Point2 - lineSegment.Point1);
            double len2 = d.Dot(d);
            if (len2 < 1e-12) return PointToPoint(point, lineSegment.Point1);
            double t = new Vector(point - lineSegment.Point1).Dot(d) / len2;
            t = Math.Max(0.0, Math.Min(1.0, t));
            return PointToPoint(point, lineSegment.Point1 + d * t);
        }
    }

    public static class Projection
    {
        /// <summary>The foot of the perpendicular from the point to the line (the line's origin if it has no direction).</summary>
        public static Point PointToLine(Point point, Line line)
        {
            double len2 = line.Direction.Dot(line.Direction);
            if (len2 < 1e-12) return new Point(line.Origin);
            double t = new Vector(point - line.Origin).Dot(line.Direction) / len2;
            return line.Origin + line.Direction * t;
        }

        public static Point PointToPlane(Point point, GeometricPlane plane)
        {
            Vector n = plane.Normal.GetNormal();
            double d = new Vector(point - plane.Origin).Dot(n);
            return point - n * d;
        }
    }

    public static class Intersection
    {
        /// <summary>The point where the segment crosses the plane, or null when it does not (or lies parallel to it).</summary>
        public static Point LineSegmentToPlane(LineSegment lineSegment, GeometricPlane plane)
        {
            Vector n = plane.Normal.GetNormal();
            Vector d = new Vector(lineSegment.Point2 - lineSegment.Point1);
            double denom = n.Dot(d);
            if (Math.Abs(denom) < 1e-12) return null;
            double t = new Vector(plane.Origin - lineSegment.Point1).Dot(n) / denom;
            double tol = 1e-9 + 1e-6 / Math.Max(1e-6, d.Length());
            if (t < -tol || t > 1.0 + tol) return null;
            return lineSegment.Point1 + d * t;
        }

        /// <summary>The shortest segment between two lines (Point1 on line1, Point2 on line2); null for parallel lines.</summary>
        public static LineSegment LineToLine(Line line1, Line line2)
        {
            Vector d1 = line1.Direction, d2 = line2.Direction;
            Vector w = new Vector(line1.Origin - line2.Origin);
            double a = d1.Dot(d1), b = d1.Dot(d2), c = d2.Dot(d2), d = d1.Dot(w), e = d2.Dot(w);
            double denom = a * c - b * b;
            if (a < 1e-12 || c < 1e-12 || Math.Abs(denom) <= 1e-10 * a * c) return null;
            double s = (b * e - c * d) / denom;
            double t = (a * e - b * d) / denom;
            return new LineSegment(line1.Origin + d1 * s, line2.Origin + d2 * t);
        }
    }
}
