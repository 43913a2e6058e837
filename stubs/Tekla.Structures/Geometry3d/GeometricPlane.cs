// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): planes.
namespace Tekla.Structures.Geometry3d
{
    /// <summary>A plane through Origin with the given normal; the default is the global XY plane.</summary>
    public class GeometricPlane
    {
        /// <summary>
        /// Tekla exposes Origin as a public property.
        /// </summary>
        internal Point Origin;

        public Vector Normal { get; set; }

        public GeometricPlane()
        {
            Origin = new Point();
            Normal = new Vector(0, 0, 1);
        }

        public GeometricPlane(Point origin, Vector normal)
        {
            Origin = new Point(origin);
            Normal = new Vector(normal);
        }

        public GeometricPlane(Point origin, Vector axisX, Vector axisY)
            : this(origin, axisX.Cross(axisY)) { }
    }
}
