// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): coordinate systems.
namespace Tekla.Structures.Geometry3d
{
    /// <summary>Origin and the X and Y axes; the Z axis is AxisX x AxisY. The default is the global system.</summary>
    public class CoordinateSystem
    {
        public Point Origin { get; set; }
        public Vector AxisX { get; set; }
        public Vector AxisY { get; set; }

        public CoordinateSystem()
        {
            Origin = new Point();
            AxisX = new Vector(1, 0, 0);
            AxisY = new Vector(0, 1, 0);
        }

        internal CoordinateSystem(Point origin, Vector axisX, Vector axisY)
        {
            Origin = new Point(origin);
            AxisX = new Vector(axisX);
            AxisY = new Vector(axisY);
        }
    }
}
