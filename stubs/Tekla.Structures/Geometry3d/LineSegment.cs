// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): line segments and infinite lines.
namespace Tekla.Structures.Geometry3d
{
    public class LineSegment
    {
        public Point Point1 { get; set; }
        public Point Point2 { get; set; }

        public LineSegment()
        {
            Point1 = new Point();
            Point2 = new Point();
        }

        public LineSegment(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
        }
    }

    /// <summary>An infinite line through Origin along Direction.</summary>
    public class Line
    {
        /// <summary>
        /// Tekla's Line has public Origin and Direction properties.
        /// </summary>
        internal Point Origin;
        internal Vector Direction;

        public Line(Point point1, Point point2)
        {
            Origin = new Point(point1);
            Direction = new Vector(point2 - point1);
        }

        public Line(LineSegment lineSegment) : this(lineSegment.Point1, lineSegment.Point2) { }
    }
}
