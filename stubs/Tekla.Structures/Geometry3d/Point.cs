// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): 3D points.
using System;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>A point in millimetres. Two points are equal when their coordinates agree to 1/1000 mm.</summary>
    public class Point
    {
        public double X;
        public double Y;
        public double Z;

        public Point() { }

        public Point(double x, double y) : this(x, y, 0.0) { }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point point) : this(point.X, point.Y, point.Z) { }

        public static Point operator +(Point p1, Point p2)
        {
            return new Point(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
        }

        public static Point operator -(Point p1, Point p2)
        {
            return new Point(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
        }

        // Rounded to 1/1000 mm; adding 0.0 turns -0.0 into 0.0 so that equal points hash alike.
        private static double Key(double value)
        {
            return Math.Round(value, 3) + 0.0;
        }

        public override bool Equals(object obj)
        {
            return obj is Point p && Key(X) == Key(p.X) && Key(Y) == Key(p.Y) && Key(Z) == Key(p.Z);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = Key(X).GetHashCode();
                hash = hash * 397 ^ Key(Y).GetHashCode();
                return hash * 397 ^ Key(Z).GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.000}, {1:0.000}, {2:0.000})", X, Y, Z);
        }
    }
}
