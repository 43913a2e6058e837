// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): work planes (transformation planes).
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>A work plane: a coordinate system given in GLOBAL coordinates (the default is the global system).</summary>
    public class TransformationPlane
    {
        internal readonly Matrix ToGlobal;
        internal readonly Matrix ToLocal;
        internal readonly bool Valid;

        public TransformationPlane() : this(new CoordinateSystem()) { }

        /// <summary>Transforms points of this plane into global coordinates.</summary>
        public Matrix TransformationMatrixToGlobal
        {
            get { return ToGlobal; }
        }

        public TransformationPlane(CoordinateSystem coordinateSystem)
        {
            CoordinateSystem cs = coordinateSystem ?? new CoordinateSystem();
            Vector x = new Vector(cs.AxisX ?? new Vector(1, 0, 0));
            Vector y = new Vector(cs.AxisY ?? new Vector(0, 1, 0));
            Valid = cs.Origin != null && x.GetNormal().Cross(y.GetNormal()).Length() > 1e-9;
            if (!Valid) cs = new CoordinateSystem();
            ToGlobal = MatrixFactory.FromCoordinateSystem(cs);
            ToLocal = MatrixFactory.ToCoordinateSystem(cs);
        }
    }

    /// <summary>The current work plane, one for the whole session (shared by all Model instances).</summary>
    public class WorkPlaneHandler
    {
        private static TransformationPlane current = new TransformationPlane();

        static WorkPlaneHandler()
        {
            // Another model was opened: it starts in the global system.
            ModelStore.Reloaded += () => current = new TransformationPlane();
        }

        internal WorkPlaneHandler() { }

        internal static TransformationPlane Current
        {
            get { return current; }
        }

        public TransformationPlane GetCurrentTransformationPlane()
        {
            return current;
        }

        /// <summary>Makes the plane current; false when not connected or the plane's axes are degenerate.</summary>
        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            if (plane == null || !plane.Valid || ModelStore.Document == null) return false;
            current = plane;
            return true;
        }

        /// <summary>A global point expressed in the current plane.</summary>
        internal static Point ToCurrent(Point global)
        {
            return current.ToLocal.Transform(global);
        }

        internal static Vector ToCurrent(Vector global)
        {
            return current.ToLocal.TransformVector(global);
        }

        /// <summary>A point of the current plane expressed in global coordinates.</summary>
        internal static Point ToGlobal(Point local)
        {
            return current.ToGlobal.Transform(local);
        }
    }
}
