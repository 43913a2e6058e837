// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): solids of parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>
    /// The solid of a part in the plane current at GetSolid(): a union of boxes. Like Tekla's, Intersect and
    /// IntersectAllFaces answer in the plane current when they are called.
    /// </summary>
    public class Solid
    {
        internal readonly List<PartBox> Boxes;
        private readonly Matrix toGlobal = WorkPlaneHandler.Current.ToGlobal;

        internal Solid(List<PartBox> boxes)
        {
            Boxes = boxes;
        }

        public Point MinimumPoint
        {
            get { return Bound(Math.Min); }
        }

        public Point MaximumPoint
        {
            get { return Bound(Math.Max); }
        }

        private Point Bound(Func<double, double, double> pick)
        {
            List<Point> corners = Boxes.SelectMany(b => b.Corners()).ToList();
            if (corners.Count == 0) return new Point();
            Point result = new Point(corners[0]);
            foreach (Point c in corners)
            {
                result.X = pick(result.X, c.X);
                result.Y = pick(result.Y, c.Y);
                result.Z = pick(result.Z, c.Z);
            }
            return result;
        }

        /// <summary>The faces (one loop of 4 vertices each) of all boxes.</summary>
        public global::Tekla.Structures.Solid.FaceEnumerator GetFaceEnumerator()
        {
            return new global::Tekla.Structures.Solid.FaceEnumerator(
                Boxes.SelectMany(b => b.Faces()).Select(f => new global::Tekla.Structures.Solid.Face(f)).ToList());
        }

        public ArrayList Intersect(LineSegment lineSegment)
        {
            return Intersect(lineSegment.Point1, lineSegment.Point2);
        }

        /// <summary>The points where the segment crosses the surface of the solid, ordered from point1 to point2.</summary>
        public ArrayList Intersect(Point point1, Point point2)
        {
            List<PartBox> boxes = InCurrentPlane();
            List<double> hits = new List<double>();
            for (int i = 0; i < boxes.Count; i++)
            {
                foreach (double t in boxes[i].SegmentHits(point1, point2))
                {
                    Point p = At(point1, point2, t);
                    bool inside = false;
                    for (int j = 0; j < boxes.Count && !inside; j++)
                        inside = j != i && boxes[j].StrictlyContains(p, 1e-4);
                    if (!inside) hits.Add(t);
                }
            }
            hits.Sort();
            ArrayList points = new ArrayList();
            Point last = null;
            foreach (double t in hits)
            {
                Point p = At(point1, point2, t);
                if (last != null && Distance.PointToPoint(p, last) < 1e-6) continue;
                points.Add(p);
                last = p;
            }
            return points;
        }

        private static Point At(Point p1, Point p2, double t)
        {
            return p1 + new Vector(p2 - p1) * t;
        }

        /// <summary>
        /// The cut of the solid by the plane through three points: for every face the plane crosses, an ArrayList whose
        /// [0] is an ArrayList of the Points where the plane cuts that face (the whole face when it lies in the plane).
        /// </summary>
        public IEnumerator IntersectAllFaces(Point point1, Point point2, Point point3)
        {
            List<ArrayList> results = new List<ArrayList>();
            Vector normal = new Vector(point2 - point1).Cross(new Vector(point3 - point1));
            if (normal.Length() < 1e-9) return results.GetEnumerator();
            normal.Normalize();
            const double tol = 1e-6;
            foreach (Point[] face in InCurrentPlane().SelectMany(b => b.Faces()))
            {
                double[] d = face.Select(v => new Vector(v - point1).Dot(normal)).ToArray();
                List<Point> cut = new List<Point>();
                for (int i = 0; i < face.Length; i++)
                {
                    int j = (i + 1) % face.Length;
                    if (Math.Abs(d[i]) <= tol) AddDistinct(cut, new Point(face[i]));
                    else if (Math.Abs(d[j]) > tol && d[i] * d[j] < 0)
                        AddDistinct(cut, face[i] + new Vector(face[j] - face[i]) * (d[i] / (d[i] - d[j])));
                }
                if (cut.Count >= 2) results.Add(new ArrayList { new ArrayList(cut) });
            }
            return results.GetEnumerator();
        }

        private List<PartBox> InCurrentPlane()
        {
            return Boxes.Select(b => b.Transformed(toGlobal).ToCurrentPlane()).ToList();
        }

        private static void AddDistinct(List<Point> points, Point p)
        {
            if (!points.Any(q => Distance.PointToPoint(p, q) < 1e-6)) points.Add(p);
        }
    }
}
