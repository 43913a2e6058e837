// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): transformation matrices.
namespace Tekla.Structures.Geometry3d
{
    /// <summary>An affine transformation: p' = R p + T (R row-major 3x3, T translation).</summary>
    public class Matrix
    {
        internal readonly double[,] R = new double[3, 3];
        internal readonly double[] T = new double[3];

        internal Matrix()
        {
            R[0, 0] = R[1, 1] = R[2, 2] = 1.0;
        }

        public Point Transform(Point point)
        {
            return new Point(
                R[0, 0] * point.X + R[0, 1] * point.Y + R[0, 2] * point.Z + T[0],
                R[1, 0] * point.X + R[1, 1] * point.Y + R[1, 2] * point.Z + T[1],
                R[2, 0] * point.X + R[2, 1] * point.Y + R[2, 2] * point.Z + T[2]);
        }

        /// <summary>Transforms a direction (no translation).</summary>
        internal Vector TransformVector(Vector vector)
        {
            return new Vector(
                R[0, 0] * vector.X + R[0, 1] * vector.Y + R[0, 2] * vector.Z,
                R[1, 0] * vector.X + R[1, 1] * vector.Y + R[1, 2] * vector.Z,
                R[2, 0] * vector.X + R[2, 1] * vector.Y + R[2, 2] * vector.Z);
        }

        /// <summary>this after first: p -> this(first(p)).</summary>
        internal Matrix Compose(Matrix first)
        {
            Matrix result = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    result.R[i, j] = R[i, 0] * first.R[0, j] + R[i, 1] * first.R[1, j] + R[i, 2] * first.R[2, j];
                result.T[i] = R[i, 0] * first.T[0] + R[i, 1] * first.T[1] + R[i, 2] * first.T[2] + T[i];
            }
            return result;
        }
    }

    public static class MatrixFactory
    {
        // Orthonormal axes of a coordinate system (X, Y made perpendicular to X, Z = X x Y).
        internal static void Axes(CoordinateSystem cs, out Vector x, out Vector y, out Vector z)
        {
            x = cs.AxisX.GetNormal();
            z = x.Cross(cs.AxisY).GetNormal();
            y = z.Cross(x).GetNormal();
        }

        /// <summary>Transforms points given in the current system into the local system <paramref name="cs"/>.</summary>
        public static Matrix ToCoordinateSystem(CoordinateSystem cs)
        {
            Axes(cs, out Vector x, out Vector y, out Vector z);
            Vector[] axes = { x, y, z };
            Matrix m = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                m.R[i, 0] = axes[i].X;
                m.R[i, 1] = axes[i].Y;
                m.R[i, 2] = axes[i].Z;
                m.T[i] = -(axes[i].X * cs.Origin.X + axes[i].Y * cs.Origin.Y + axes[i].Z * cs.Origin.Z);
            }
            return m;
        }

        /// <summary>Transforms points given in the local system <paramref name="cs"/> into the current system.</summary>
        internal static Matrix FromCoordinateSystem(CoordinateSystem cs)
        {
            // This is internal in this stub, while Tekla's MatrixFactory.FromCoordinateSystem is
            // public.
            Axes(cs, out Vector x, out Vector y, out Vector z);
            Vector[] axes = { x, y, z };
            Matrix m = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                m.R[0, i] = axes[i].X;
                m.R[1, i] = axes[i].Y;
                m.R[2, i] = axes[i].Z;
            }
            m.T[0] = cs.Origin.X;
            m.T[1] = cs.Origin.Y;
            m.T[2] = cs.Origin.Z;
            return m;
        }
    }
}
