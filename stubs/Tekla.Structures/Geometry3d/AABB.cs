// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): axis-aligned boxes.
namespace Tekla.Structures.Geometry3d
{
    public class AABB
    {
        public Point MinPoint { get; set; }
        public Point MaxPoint { get; set; }

        public AABB(Point minPoint, Point maxPoint)
        {
            MinPoint = new Point(minPoint);
            MaxPoint = new Point(maxPoint);
        }

        public AABB(AABB box) : this(box.MinPoint, box.MaxPoint) { }

        /// <summary>True when the point lies in the box or on its boundary.</summary>
        public bool IsInside(Point point)
        {
            const double eps = 1e-6;
            return point.X >= MinPoint.X - eps && point.X <= MaxPoint.X + eps
                && point.Y >= MinPoint.Y - eps && point.Y <= MaxPoint.Y + eps
                && point.Z >= MinPoint.Z - eps && point.Z <= MaxPoint.Z + eps;
        }
    }
}
