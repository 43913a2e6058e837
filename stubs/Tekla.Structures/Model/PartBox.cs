// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): the box geometry of parts.
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>
    /// A box: corner Origin and three perpendicular edges Ex (along the part), Ey (height), Ez (width). An end of it
    /// (0 start, 1 end) may be cut on a plane (Mitred), as the segments of a poly beam are where they join.
    /// </summary>
    internal class PartBox
    {
        /// <summary>
        /// Parts here are only boxes like this one, mitred where poly beam segments meet; Tekla's
        /// solids follow the true profile shape.
        /// </summary>
        internal readonly Point Origin;
        internal readonly Vector Ex, Ey, Ez;
        internal readonly double[][] Ends;   // per end null (square) or {k0, kb, kc}: the end at k0 + kb b + kc c (fractions of Ex, Ey, Ez) past the square end

        internal PartBox(Point origin, Vector ex, Vector ey, Vector ez, double[] startCut = null, double[] endCut = null)
        {
            Origin = origin;
            Ex = ex;
            Ey = ey;
            Ez = ez;
            Ends = new[] { startCut, endCut };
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

        /// <summary>This box with one end (0 start, 1 end) on the plane through a point with the given normal.</summary>
        internal PartBox Mitred(int end, Point at, Vector normal)
        {
            double ex = Ex.Dot(normal);
            double[] cut = { new Vector(at - Origin).Dot(normal) / ex - end, -Ey.Dot(normal) / ex, -Ez.Dot(normal) / ex };
            return new PartBox(Origin, Ex, Ey, Ez, end == 0 ? cut : Ends[0], end == 1 ? cut : Ends[1]);
        }

        internal PartBox Transformed(Matrix m)
        {
            return new PartBox(m.Transform(Origin), m.TransformVector(Ex), m.TransformVector(Ey), m.TransformVector(Ez), Ends[0], Ends[1]);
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
            return Origin + Ex * EndAt(a, b, c) + Ey * b + Ez * c;
        }

        // Where the end a (0 start, 1 end) is at the fractions b of the height and c of the width, as a fraction of Ex.
        private double EndAt(int a, double b, double c)
        {
            double[] cut = Ends[a];
            return cut == null ? a : a + cut[0] + cut[1] * b + cut[2] * c;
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
            int[][] steps = { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 0, 1 } };
            List<Point[]> faces = new List<Point[]>();
            for (int k = 0; k < 3; k++)
            {
                for (int side = 0; side < 2; side++)
                {
                    Point[] quad = new Point[4];
                    for (int q = 0; q < 4; q++)
                    {
                        int[] at = new int[3];
                        at[k] = side;
                        at[(k + 1) % 3] = steps[q][0];
                        at[(k + 2) % 3] = steps[q][1];
                        quad[q] = Corner(at[0], at[1], at[2]);
                    }
                    Vector outward = edges[k] * (side == 0 ? -1.0 : 1.0);
                    Vector normal = new Vector(quad[1] - quad[0]).Cross(new Vector(quad[2] - quad[0]));
                    if (normal.Dot(outward) < 0) Array.Reverse(quad);
                    faces.Add(quad);
                }
            }
            return faces;
        }

        // How far a point is inside the start and end, the two height and the two width faces, in mm along the edges.
        private bool Margins(Point p, out double[] margins)
        {
            Vector[] edges = { Ex, Ey, Ez };
            double[] c = new double[3], l = new double[3];
            margins = null;
            Vector d = new Vector(p - Origin);
            for (int i = 0; i < 3; i++)
            {
                l[i] = edges[i].Length();
                if (l[i] < 1e-9) return false;
                c[i] = d.Dot(edges[i]) / l[i];
            }
            double b = c[1] / l[1], w = c[2] / l[2];
            margins = new[] { c[0] - l[0] * EndAt(0, b, w), l[0] * EndAt(1, b, w) - c[0], c[1], l[1] - c[1], c[2], l[2] - c[2] };
            return true;
        }

        /// <summary>True when the point lies strictly inside the box (more than tol from its surface; a cut end, where the next segment goes on, counts as inside).</summary>
        internal bool StrictlyContains(Point p, double tol)
        {
            if (!Margins(p, out double[] m)) return false;
            for (int i = 0; i < 6; i++)
                if (m[i] <= (i < 2 && Ends[i] != null ? -tol : tol)) return false;
            return true;
        }

        /// <summary>Parameters t in [0, 1] where the segment p1 + t (p2 - p1) enters or leaves the box surface.</summary>
        internal List<double> SegmentHits(Point p1, Point p2)
        {
            List<double> hits = new List<double>();
            if (!Margins(p1, out double[] m1)) return hits;
            Margins(p2, out double[] m2);
            const double tol = 1e-7;
            double tEnter = double.NegativeInfinity, tExit = double.PositiveInfinity;
            for (int i = 0; i < 6; i++)
            {
                double d = m2[i] - m1[i];
                if (Math.Abs(d) < 1e-12)
                {
                    if (m1[i] < -tol) return hits;
                    continue;
                }
                if (d > 0) tEnter = Math.Max(tEnter, -m1[i] / d);
                else tExit = Math.Min(tExit, -m1[i] / d);
            }
            if (tEnter > tExit + 1e-12) return hits;
            if (!double.IsInfinity(tEnter) && tEnter >= -tol && tEnter <= 1.0 + tol) hits.Add(Math.Max(0.0, Math.Min(1.0, tEnter)));
            if (!double.IsInfinity(tExit) && tExit >= -tol && tExit <= 1.0 + tol && tExit - tEnter > 1e-12)
                hits.Add(Math.Max(0.0, Math.Min(1.0, tExit)));
            return hits;
        }
    }
}
