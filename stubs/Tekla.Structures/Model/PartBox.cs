// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): the box geometry of parts.
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>A box: corner Origin and three perpendicular edges Ex (along the part), Ey (height), Ez (width).</summary>
    internal class PartBox
    {
        internal readonly Point Origin;
        internal readonly Vector Ex, Ey, Ez;

        internal PartBox(Point origin, Vector ex, Vector ey, Vector ez)
        {
            Origin = origin;
            Ex = ex;
            Ey = ey;
            Ez = ez;
        }

        /// <summary>The box of a part between two points (global): x from start to end, y = up, z = x * y.</summary>
        internal static PartBox Along(Point start, Point end, Vector up, double rotationDegrees, double height, double width,
                                      Position.DepthEnum depth, Position.PlaneEnum plane)
        {
            Vector ex = new Vector(end - start);
            Frame(ex, up, rotationDegrees, out Vector y, out Vector z);
            double y0 = depth == Position.DepthEnum.FRONT ? 0.0 : depth == Position.DepthEnum.BEHIND ? -height : -height / 2.0;
            double z0 = plane == Position.PlaneEnum.LEFT ? -width : plane == Position.PlaneEnum.RIGHT ? 0.0 : -width / 2.0;
            return new PartBox(start + y * y0 + z * z0, ex, y * height, z * width);
        }

        /// <summary>Unit y (up, made perpendicular to x and turned about x) and z = x * y of a part along x.</summary>
        internal static void Frame(Vector x, Vector up, double rotationDegrees, out Vector y, out Vector z)
        {
            Vector xn = x.GetNormal();
            if (xn.Length() < 1e-9) xn = new Vector(1, 0, 0);
            Vector u = up != null ? new Vector(up) : new Vector(0, 0, 1);
            Vector yy = new Vector(u - xn * xn.Dot(u));
            if (yy.Length() < 1e-6 * Math.Max(1.0, u.Length()))
            {
                // up along the part (default for vertical parts): take global X, else global Y
                u = Math.Abs(xn.X) < 0.9 ? new Vector(1, 0, 0) : new Vector(0, 1, 0);
                yy = new Vector(u - xn * xn.Dot(u));
            }
            yy.Normalize();
            Vector zz = xn.Cross(yy);
            if (Math.Abs(rotationDegrees) > 1e-12)
            {
                double a = rotationDegrees * Math.PI / 180.0;
                Vector yr = new Vector(yy * Math.Cos(a) + zz * Math.Sin(a));
                zz = xn.Cross(yr).GetNormal();
                yy = yr.GetNormal();
            }
            y = yy;
            z = zz;
        }

        internal PartBox Transformed(Matrix m)
        {
            return new PartBox(m.Transform(Origin), m.TransformVector(Ex), m.TransformVector(Ey), m.TransformVector(Ez));
        }

        internal PartBox ToCurrentPlane()
        {
            return Transformed(WorkPlaneHandler.Current.ToLocal);
        }

        internal double Volume
        {
            get { return Ex.Length() * Ey.Length() * Ez.Length(); }
        }

        internal Point Center
        {
            get { return Origin + new Vector(Ex + Ey + Ez) * 0.5; }
        }

        internal Point Corner(int a, int b, int c)
        {
            return Origin + Ex * a + Ey * b + Ez * c;
        }

        internal IEnumerable<Point> Corners()
        {
            for (int a = 0; a < 2; a++)
                for (int b = 0; b < 2; b++)
                    for (int c = 0; c < 2; c++)
                        yield return Corner(a, b, c);
        }

        /// <summary>The 6 faces, each 4 corners counter-clockwise seen from outside.</summary>
        internal List<Point[]> Faces()
        {
            Vector[] edges = { Ex, Ey, Ez };
            List<Point[]> faces = new List<Point[]>();
            for (int k = 0; k < 3; k++)
            {
                Vector e1 = edges[(k + 1) % 3], e2 = edges[(k + 2) % 3];
                for (int side = 0; side < 2; side++)
                {
                    Point o = Origin + edges[k] * side;
                    Point[] quad = { new Point(o), o + e1, o + e1 + e2, o + e2 };
                    Vector outward = edges[k] * (side == 0 ? -1.0 : 1.0);
                    Vector normal = new Vector(quad[1] - quad[0]).Cross(new Vector(quad[2] - quad[0]));
                    if (normal.Dot(outward) < 0) Array.Reverse(quad);
                    faces.Add(quad);
                }
            }
            return faces;
        }

        // Distances of a point from the corner along the three edges, in mm.
        private bool Local(Point p, out double[] coords, out double[] lengths)
        {
            Vector[] edges = { Ex, Ey, Ez };
            coords = new double[3];
            lengths = new double[3];
            Vector d = new Vector(p - Origin);
            for (int i = 0; i < 3; i++)
            {
                lengths[i] = edges[i].Length();
                if (lengths[i] < 1e-9) return false;
                coords[i] = d.Dot(edges[i]) / lengths[i];
            }
            return true;
        }

        /// <summary>True when the point lies strictly inside the box (more than tol from its surface).</summary>
        internal bool StrictlyContains(Point p, double tol)
        {
            if (!Local(p, out double[] c, out double[] l)) return false;
            for (int i = 0; i < 3; i++)
                if (c[i] <= tol || c[i] >= l[i] - tol) return false;
            return true;
        }

        /// <summary>Parameters t in [0, 1] where the segment p1 + t (p2 - p1) enters or leaves the box surface.</summary>
        internal List<double> SegmentHits(Point p1, Point p2)
        {
            List<double> hits = new List<double>();
            if (!Local(p1, out double[] c1, out double[] l)) return hits;
            Local(p2, out double[] c2, out _);
            const double tol = 1e-7;
            double tEnter = double.NegativeInfinity, tExit = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double d = c2[i] - c1[i];
                if (Math.Abs(d) < 1e-12)
                {
                    if (c1[i] < -tol || c1[i] > l[i] + tol) return hits;
                    continue;
                }
                double ta = (0.0 - c1[i]) / d, tb = (l[i] - c1[i]) / d;
                tEnter = Math.Max(tEnter, Math.Min(ta, tb));
                tExit = Math.Min(tExit, Math.Max(ta, tb));
            }
            if (tEnter > tExit + 1e-12) return hits;
            if (!double.IsInfinity(tEnter) && tEnter >= -tol && tEnter <= 1.0 + tol) hits.Add(Math.Max(0.0, Math.Min(1.0, tEnter)));
            if (!double.IsInfinity(tExit) && tExit >= -tol && tExit <= 1.0 + tol && tExit - tEnter > 1e-12)
                hits.Add(Math.Max(0.0, Math.Min(1.0, tExit)));
            return hits;
        }
    }
}
