// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): dimensions and point lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    public class PointList : IEnumerable
    {
        private readonly List<Point> points = new List<Point>();

        public PointList() { }

        public int Count
        {
            get { return points.Count; }
        }

        public Point this[int index]
        {
            get { return points[index]; }
            set { points[index] = value; }
        }

        public int Add(Point point)
        {
            points.Add(point);
            return points.Count - 1;
        }

        public void Clear()
        {
            points.Clear();
        }

        /// <summary>True when an equal point (to 1/1000 mm) is in the list.</summary>
        public bool Contains(Point point)
        {
            return points.Contains(point);
        }

        public void RemoveAt(int index)
        {
            points.RemoveAt(index);
        }

        public IEnumerator GetEnumerator()
        {
            return points.GetEnumerator();
        }
    }

    /// <summary>Attributes shared by straight and curved dimension sets (type, placing, extension lines).</summary>
    public abstract class DimensionSetBaseAttributes
    {
        internal DimensionSetBaseAttributes()
        {
            DimensionType = DimensionTypes.Relative;
            ExtensionLine = ExtensionLineTypes.No;
            Placing = new DimensionPlacing();
        }

        public DimensionTypes DimensionType { get; set; }
        /// <summary>
        /// In this stub the getter is internal, so calling code can set the extension line type but
        /// cannot read it back. In the Tekla Open API, this property can be both read and set.
        /// </summary>
        public ExtensionLineTypes ExtensionLine { internal get; set; }
        public DimensionPlacing Placing { get; private set; }

        internal virtual void Read(XElement element)
        {
            DimensionType = DrawingXml.GetEnum(element, "type", DimensionTypes.Relative);
            ExtensionLine = DrawingXml.GetEnum(element, "extensionline", ExtensionLineTypes.No);
            Placing.Placing = DrawingXml.GetEnum(element, "placing", Placings.Free);
            Placing.Distance.MinimalDistance = DrawingXml.GetDouble(element, "mindistance", 0.0);
        }

        internal virtual void Write(XElement element)
        {
            element.SetAttributeValue("type", DimensionType.ToString());
            element.SetAttributeValue("extensionline", ExtensionLine.ToString());
            element.SetAttributeValue("placing", Placing.Placing.ToString());
            DrawingXml.Set(element, "mindistance", Placing.Distance.MinimalDistance);
        }

        /// <summary>
        /// Applies a dimension attribute file of the model's attributes folder (name or name + ".dim"; "key=value"
        /// lines with the keys type, extensionline, placing, mindistance). False when the file is missing.
        /// </summary>
        internal bool LoadFile(string attributesFile)
        {
            Dictionary<string, string> values = DrawingXml.ReadAttributeFile(attributesFile, ".dim");
            if (values == null) return false;
            XElement element = new XElement("attributes");
            Write(element);
            foreach (KeyValuePair<string, string> value in values)
                element.SetAttributeValue(value.Key, value.Value);
            Read(element);
            return true;
        }

        public enum DimensionTypes
        {
            Relative,
            Absolute,
            Curved
        }

        public enum CurvedDimensionTypes
        {
            Radial
        }

        public enum ExtensionLineTypes
        {
            No,
            Yes
        }

        public enum Placings
        {
            Fixed,
            Free
        }

        public class DimensionPlacing
        {
            internal DimensionPlacing()
            {
                Placing = Placings.Free;
                Distance = new DistanceAttr();
            }

            /// <summary>
            /// Here only the stub's own code can read this value, because the getter is internal.
            /// In Tekla the placing type has a public getter and setter.
            /// </summary>
            public Placings Placing { internal get; set; }
            public DistanceAttr Distance { get; private set; }
        }

        public class DistanceAttr
        {
            internal DistanceAttr() { }

            /// <summary>
            /// The getter is internal in this stub, so a program can set the minimal distance but
            /// never read it. The Tekla property can be both read and set.
            /// </summary>
            public double MinimalDistance { internal get; set; }
        }
    }

    /// <summary>
    /// A set of straight dimensions: &lt;dimset type=".." placing=".." up="x y z" distance=".." points=".."&gt; holding
    /// &lt;dim&gt; elements. Relative: between neighbouring points along the line; absolute: from the first point.
    /// </summary>
    public class StraightDimensionSet : DrawingObject
    {
        private readonly List<Point> points;
        private readonly Vector upDirection;
        private readonly double distance;

        internal StraightDimensionSet(View view, List<Point> points, Vector upDirection, double distance, StraightDimensionSetAttributes attributes)
        {
            OwnerView = view;
            this.points = points;
            this.upDirection = upDirection;
            this.distance = distance;
            Attributes = attributes;
        }

        internal StraightDimensionSet(XElement element)
        {
            points = DrawingXml.ParsePoints((string)element.Attribute("points"));
            upDirection = DrawingXml.ToVector(DrawingXml.GetPoint(element, "up")) ?? new Vector(0, 1, 0);
            distance = DrawingXml.GetDouble(element, "distance", 0.0);
            Attributes = new StraightDimensionSetAttributes((ModelObject)null);
            Attributes.Read(element);
        }

        public StraightDimensionSetAttributes Attributes { get; private set; }

        internal override string Tag
        {
            get { return "dimset"; }
        }

        internal override void Write(XElement element)
        {
            Attributes.Write(element);
            DrawingXml.Set(element, "up", upDirection);
            DrawingXml.Set(element, "distance", distance);
            element.SetAttributeValue("points", DrawingXml.Format(points));
            if (!element.Elements("dim").Any()) element.Add(Dimensions(points, upDirection, distance, Attributes.DimensionType));
        }

        /// <summary>Moves the dimensions of the other set into this one; the other set is gone afterwards.</summary>
        public bool AddToDimensionSet(StraightDimensionSet dimensionSet)
        {
            if (!IsAlive || dimensionSet == null || !dimensionSet.IsAlive || dimensionSet.Node == Node) return false;
            Node.Add(dimensionSet.Node.Elements("dim").ToList());
            points.AddRange(dimensionSet.points.Where(p => !points.Contains(p)).ToList());
            Node.SetAttributeValue("points", DrawingXml.Format(points));
            dimensionSet.Node.Remove();
            return true;
        }

        /// <summary>The dimension elements of the points: sorted along the dimension line (across the up direction).</summary>
        internal static List<XElement> Dimensions(List<Point> points, Vector up, double distance, DimensionSetBaseAttributes.DimensionTypes type)
        {
            Vector along = new Vector(-up.Y, up.X, 0.0);
            if (Math.Abs(along.X) >= Math.Abs(along.Y) ? along.X < 0 : along.Y < 0) along = new Vector(-along.X, -along.Y, 0.0);
            Func<Point, double> position = p => p.X * along.X + p.Y * along.Y;
            List<Point[]> pairs = new List<Point[]>();
            if (type == DimensionSetBaseAttributes.DimensionTypes.Absolute)
            {
                foreach (Point point in points.Skip(1).OrderBy(position))
                    if (!point.Equals(points[0])) pairs.Add(new[] { points[0], point });
            }
            else
            {
                List<Point> sorted = points.OrderBy(position).ToList();
                for (int i = 1; i < sorted.Count; i++)
                    if (!sorted[i].Equals(sorted[i - 1])) pairs.Add(new[] { sorted[i - 1], sorted[i] });
            }
            return pairs.Select(pair => new XElement("dim",
                new XAttribute("start", DrawingXml.Format(pair[0])),
                new XAttribute("end", DrawingXml.Format(pair[1])),
                new XAttribute("up", DrawingXml.Format(up)),
                new XAttribute("distance", DrawingXml.Format(distance)))).ToList();
        }

        /// <summary>Gives every hand-written set of a drawing (points only) its dimension elements.</summary>
        internal static void AddMissingDimensions(XElement drawing)
        {
            foreach (XElement set in drawing.Descendants("dimset").Where(s => !s.Elements("dim").Any()).ToList())
                new StraightDimensionSet(set).Write(set);
        }

        public class StraightDimensionSetAttributes : DimensionSetBaseAttributes
        {
            public StraightDimensionSetAttributes(ModelObject modelObject)
            {
                RightUpperTag = new ContainerElement();
            }

            /// <summary>Loads the named dimension attribute file; the defaults stay when it is missing.</summary>
            public StraightDimensionSetAttributes(ModelObject modelObject, string attributesFile) : this(modelObject)
            {
                LoadFile(attributesFile);
            }

            public ContainerElement RightUpperTag { get; private set; }
        }
    }

    public class StraightDimensionSetHandler
    {
        public StraightDimensionSetHandler() { }

        /// <summary>Inserts a dimension set through the points (view coordinates); null when fewer than 2 points.</summary>
        public StraightDimensionSet CreateDimensionSet(ViewBase view, PointList pointList, Vector upDirection, double distance,
            StraightDimensionSet.StraightDimensionSetAttributes attributes)
        {
            View targetView = view as View;
            if (targetView == null || pointList == null || pointList.Count < 2 || upDirection == null) return null;
            List<Point> points = pointList.Cast<Point>().Select(p => new Point(p)).ToList();
            StraightDimensionSet set = new StraightDimensionSet(targetView, points, new Vector(upDirection), distance,
                attributes ?? new StraightDimensionSet.StraightDimensionSetAttributes((ModelObject)null));
            return set.Insert() ? set : null;
        }
    }

    /// <summary>One dimension: &lt;dim start="x y z" end="x y z" up="x y z" distance=".."/&gt; inside a &lt;dimset&gt;.</summary>
    public class StraightDimension : DrawingObject
    {
        private readonly StraightDimensionSet.StraightDimensionSetAttributes attributes;

        public StraightDimension(ViewBase view, Point startPoint, Point endPoint, Vector upDirection, double distance,
            StraightDimensionSet.StraightDimensionSetAttributes attributes)
        {
            OwnerView = view as View;
            StartPoint = startPoint;
            EndPoint = endPoint;
            UpDirection = upDirection;
            Distance = distance;
            this.attributes = attributes ?? new StraightDimensionSet.StraightDimensionSetAttributes((ModelObject)null);
        }

        internal StraightDimension(XElement element)
        {
            XElement set = element.Parent ?? element;
            StartPoint = DrawingXml.GetPoint(element, "start") ?? new Point();
            EndPoint = DrawingXml.GetPoint(element, "end") ?? new Point();
            UpDirection = DrawingXml.ToVector(DrawingXml.GetPoint(element, "up") ?? DrawingXml.GetPoint(set, "up")) ?? new Vector(0, 1, 0);
            Distance = DrawingXml.GetDouble(element, "distance", DrawingXml.GetDouble(set, "distance", 0.0));
        }

        public Point StartPoint { get; private set; }
        public Point EndPoint { get; private set; }
        public Vector UpDirection { get; private set; }
        public double Distance { get; private set; }

        internal override string Tag
        {
            get { return "dim"; }
        }

        internal override void Write(XElement element)
        {
            DrawingXml.Set(element, "start", StartPoint);
            DrawingXml.Set(element, "end", EndPoint);
            DrawingXml.Set(element, "up", UpDirection);
            DrawingXml.Set(element, "distance", Distance);
        }

        /// <summary>A dimension inserted on its own gets a set of its own.</summary>
        public override bool Insert()
        {
            if (Node != null || OwnerView == null || !OwnerView.IsAlive || StartPoint == null || EndPoint == null || UpDirection == null) return false;
            XElement set = new XElement("dimset");
            attributes.Write(set);
            DrawingXml.Set(set, "up", UpDirection);
            DrawingXml.Set(set, "distance", Distance);
            set.SetAttributeValue("points", DrawingXml.Format(new[] { StartPoint, EndPoint }));
            XElement dimension = new XElement("dim");
            Write(dimension);
            set.Add(dimension);
            OwnerView.Node.Add(set);
            Attach(dimension);
            return true;
        }

        /// <summary>A set left without dimensions goes too.</summary>
        public override bool Delete()
        {
            XElement set = Node == null ? null : Node.Parent;
            if (!base.Delete()) return false;
            if (set != null && set.Name == "dimset" && !set.Elements("dim").Any()) set.Remove();
            return true;
        }
    }

    /// <summary>Holds the attributes of curved radial dimensions (a radial dimension is inserted on its own).</summary>
    public class CurvedDimensionSetRadial
    {
        private CurvedDimensionSetRadial() { }

        public class CurvedDimensionSetRadialAttributes : DimensionSetBaseAttributes
        {
            public CurvedDimensionSetRadialAttributes()
            {
                CurvedDimensionType = CurvedDimensionTypes.Radial;
            }

            /// <summary>
            /// In this stub the getter is internal, so outside code can only set the curved
            /// dimension type. In Tekla this property can be both read and set.
            /// </summary>
            public CurvedDimensionTypes CurvedDimensionType { internal get; set; }

            public bool LoadAttributes(string attributesFile)
            {
                return LoadFile(attributesFile);
            }

            internal override void Read(XElement element)
            {
                base.Read(element);
                CurvedDimensionType = DrawingXml.GetEnum(element, "curvedtype", CurvedDimensionTypes.Radial);
            }

            internal override void Write(XElement element)
            {
                base.Write(element);
                element.SetAttributeValue("curvedtype", CurvedDimensionType.ToString());
            }
        }
    }

    /// <summary>A curved radial dimension: &lt;curveddim points="p1; ..; p5" distance=".." type=".." curvedtype=".."/&gt;.</summary>
    public class CurvedDimensionRadial : DrawingObject
    {
        private readonly List<Point> points;
        private readonly double distance;

        public CurvedDimensionRadial(ViewBase view, Point point1, Point point2, Point point3, Point point4, Point point5, double distance,
            CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes attributes)
        {
            OwnerView = view as View;
            points = new List<Point> { point1, point2, point3, point4, point5 };
            this.distance = distance;
            Attributes = attributes ?? new CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes();
        }

        internal CurvedDimensionRadial(XElement element)
        {
            points = DrawingXml.ParsePoints((string)element.Attribute("points"));
            distance = DrawingXml.GetDouble(element, "distance", 0.0);
            Attributes = new CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes();
            Attributes.Read(element);
        }

        /// <summary>
        /// Here the attributes of a radial dimension can be replaced from outside but not read,
        /// because the getter is internal. The Tekla class lets a program both get and set them.
        /// </summary>
        public CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes Attributes { internal get; set; }

        internal override string Tag
        {
            get { return "curveddim"; }
        }

        internal override void Write(XElement element)
        {
            Attributes.Write(element);
            element.SetAttributeValue("points", DrawingXml.Format(points));
            DrawingXml.Set(element, "distance", distance);
        }
    }
}
