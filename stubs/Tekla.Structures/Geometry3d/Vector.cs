// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): 3D vectors.
using System;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>A direction; a Vector is a Point (as in Tekla), so point + vector is a point.</summary>
    public class Vector : Point
    {
        public Vector() { }

        public Vector(double x, double y, double z) : base(x, y, z) { }

        public Vector(Point point) : base(point) { }

        /// <summary>
        /// This is internal in this stub. Tekla's Vector offers the length through the public
        /// GetLength().
        /// </summary>
        internal double Length()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public double Dot(Vector vector)
        {
            return X * vector.X + Y * vector.Y + Z * vector.Z;
        }

        public Vector Cross(Vector vector)
        {
            return new Vector(Y * vector.Z - Z * vector.Y, Z * vector.X - X * vector.Z, X * vector.Y - Y * vector.X);
        }

        /// <summary>The angle to the given vector in radians (0..PI); 0 when either vector has no length.</summary>
        public double GetAngleBetween(Vector vector)
        {
            double lengths = Length() * vector.Length();
            if (lengths < 1e-12) return 0.0;
            double cos = Dot(vector) / lengths;
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
        }

        /// <summary>A new vector of length 1 in the same direction (a zero vector stays zero).</summary>
        public Vector GetNormal()
        {
            Vector normal = new Vector(this);
            normal.Normalize();
            return normal;
        }

        /// <summary>Scales this vector to length 1; returns the new length.</summary>
        public double Normalize()
        {
            return Normalize(1.0);
        }

        /// <summary>Scales this vector to the given length; returns the new length (0 for a zero vector).</summary>
        public double Normalize(double newLength)
        {
            double length = Length();
            if (length < 1e-12) return 0.0;
            double factor = newLength / length;
            X *= factor;
            Y *= factor;
            Z *= factor;
            return Length();
        }

        public static Vector operator *(Vector vector, double multiplier)
        {
            return new Vector(vector.X * multiplier, vector.Y * multiplier, vector.Z * multiplier);
        }

        public static Vector operator *(double multiplier, Vector vector)
        {
            return vector * multiplier;
        }
    }
}
