// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): parts (beams, poly beams, breps).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>A part: its geometry is kept in global coordinates and given out in the current plane.</summary>
    public abstract class Part : ModelObject
    {
        public string Name { get; set; } = "";
        public Profile Profile { get; internal set; } = new Profile("");
        public Material Material { get; internal set; } = new Material("");
        public string Class { get; set; } = "";
        public Position Position { get; internal set; } = new Position();

        internal double? ExplicitHeight;   // model.xml height="" / width="" (else from the profile string)
        internal double? ExplicitWidth;
        internal Vector Up;                // global "up" (height direction) or null for the default

        internal Part() { }

        internal override void Load(XElement element)
        {
            base.Load(element);
            Name = (string)element.Attribute("name") ?? "";
            Material = new Material((string)element.Attribute("material"));
            Profile = new Profile((string)element.Attribute("profile"));
            Class = (string)element.Attribute("class") ?? "";
            ExplicitHeight = element.Attribute("height") == null ? (double?)null : ModelXml.Number((string)element.Attribute("height"), 0.0);
            ExplicitWidth = element.Attribute("width") == null ? (double?)null : ModelXml.Number((string)element.Attribute("width"), 0.0);
            Point up = ModelXml.ParsePoint((string)element.Attribute("up"));
            Up = up == null ? null : new Vector(up);
            Position = new Position();
            if (Enum.TryParse((string)element.Attribute("depth") ?? "", true, out Position.DepthEnum depth)) Position.Depth = depth;
            if (Enum.TryParse((string)element.Attribute("plane") ?? "", true, out Position.PlaneEnum plane)) Position.Plane = plane;
            if (Enum.TryParse((string)element.Attribute("rotation") ?? "", true, out Position.RotationEnum rotation)) Position.Rotation = rotation;
            LoadGeometry(element);
        }

        /// <summary>Reads the global points of the element and gives them out in the current plane.</summary>
        internal abstract void LoadGeometry(XElement element);

        /// <summary>The boxes that make the solid, in global coordinates.</summary>
        internal abstract List<PartBox> GlobalBoxes();

        /// <summary>The points of the reference line (start, end or contour points), global.</summary>
        internal abstract List<Point> GlobalReferencePoints();

        public Solid GetSolid()
        {
            return new Solid(GlobalBoxes().Select(b => b.ToCurrentPlane()).ToList());
        }

        /// <summary>The axis through the middle of the profile, from start to end, in the current plane.</summary>
        public ArrayList GetCenterLine(bool withCutsFittings)
        {
            ArrayList points = new ArrayList();
            List<PartBox> boxes = GlobalBoxes();
            for (int i = 0; i < boxes.Count; i++)
            {
                Point start = boxes[i].Origin + new Vector(boxes[i].Ey + boxes[i].Ez) * 0.5;
                points.Add(WorkPlaneHandler.ToCurrent(start));
                if (i == boxes.Count - 1) points.Add(WorkPlaneHandler.ToCurrent(start + boxes[i].Ex));
            }
            return points;
        }

        /// <summary>The reference line (start and end point, or the contour points), in the current plane.</summary>
        public ArrayList GetReferenceLine(bool withCutsFittings)
        {
            return new ArrayList(GlobalReferencePoints().Select(WorkPlaneHandler.ToCurrent).ToList());
        }

        /// <summary>The assembly whose main part or secondary this part is, or null.</summary>
        public Assembly GetAssembly()
        {
            int id = Identifier.ID;
            if (id == 0) return null;
            XElement owner = ModelStore.Objects().Where(e => e.Name.LocalName == "assembly").FirstOrDefault(e =>
                (int?)e.Attribute("main") == id || ModelStore.ParseIds((string)e.Attribute("secondaries")).Contains(id));
            return ModelXml.Create(owner) as Assembly;
        }

        /// <summary>Origin at the start point, AxisX from start to end (full length), AxisY the unit height direction.</summary>
        public override CoordinateSystem GetCoordinateSystem()
        {
            List<Point> reference = GlobalReferencePoints();
            Point start = reference.Count > 0 ? reference[0] : new Point();
            Point end = reference.Count > 1 ? reference[1] : start + new Vector(1, 0, 0);
            Vector x = new Vector(end - start);
            PartBox.Frame(x, Up, RotationDegrees, out Vector y, out _);
            return new CoordinateSystem(WorkPlaneHandler.ToCurrent(start), WorkPlaneHandler.ToCurrent(x), WorkPlaneHandler.ToCurrent(y));
        }

        /// <summary>Profile height (model.xml height="" or the first number of the profile string).</summary>
        internal double ProfileHeight
        {
            get
            {
                ModelXml.ParseProfile(Profile?.ProfileString, out double height, out _);
                return ExplicitHeight ?? height;
            }
        }

        /// <summary>Profile width (model.xml width="" or the second number of the profile string).</summary>
        internal double ProfileWidth
        {
            get
            {
                ModelXml.ParseProfile(Profile?.ProfileString, out _, out double width);
                return ExplicitWidth ?? width;
            }
        }

        /// <summary>Turn of the profile about the part axis: TOP 0, BACK 90, BELOW 180, FRONT -90 degrees.</summary>
        internal double RotationDegrees
        {
            get { return ((int)Position.Rotation - (int)Position.RotationEnum.TOP) * 90.0; }
        }

        internal PartBox AlongBox(Point start, Point end)
        {
            return PartBox.Along(start, end, Up, RotationDegrees, ProfileHeight, ProfileWidth, Position.Depth, Position.Plane);
        }

        /// <summary>Volume-weighted centre of boxes (the plain mean of their centres when they have no volume).</summary>
        internal static Point CentreOfGravity(List<PartBox> boxes)
        {
            if (boxes.Count == 0) return null;
            double volume = boxes.Sum(b => b.Volume);
            Vector sum = new Vector();
            foreach (PartBox box in boxes)
            {
                double weight = volume > 0 ? box.Volume / volume : 1.0 / boxes.Count;
                sum = new Vector(sum + new Vector(box.Center) * weight);
            }
            return new Point(sum);
        }

        internal override bool TryComputeReport(string name, out object value)
        {
            value = null;
            List<PartBox> boxes = GlobalBoxes();
            switch (name)
            {
                case "LENGTH":
                case "PART_LENGTH":
                    value = boxes.Sum(b => b.Ex.Length());
                    break;
                case "HEIGHT":
                case "PART_HEIGHT":
                    if (boxes.Count > 0) value = boxes[0].Ey.Length();
                    break;
                case "WIDTH":
                case "PART_WIDTH":
                    if (boxes.Count > 0) value = boxes[0].Ez.Length();
                    break;
                case "VOLUME":
                    value = boxes.Sum(b => b.Volume);
                    break;
                case "COG_X":
                case "COG_Y":
                case "COG_Z":
                    Point cog = CentreOfGravity(boxes);
                    if (cog != null) value = name == "COG_X" ? cog.X : name == "COG_Y" ? cog.Y : cog.Z;
                    break;
                case "PROFILE":
                    if (!string.IsNullOrEmpty(Profile?.ProfileString)) value = Profile.ProfileString;
                    break;
                case "MATERIAL":
                    if (!string.IsNullOrEmpty(Material?.MaterialString)) value = Material.MaterialString;
                    break;
                case "NAME":
                    value = Name;
                    break;
                case "CLASS":
                    if (!string.IsNullOrEmpty(Class)) value = Class;
                    break;
                case "ASSEMBLY_POS":
                    value = GetAssembly()?.PositionNumber;
                    break;
            }
            return value != null;
        }

        /// <summary>The common attributes of a part for a new element (Insert).</summary>
        internal XElement PartElement()
        {
            XElement element = new XElement(ElementName,
                new XAttribute("name", Name ?? ""),
                new XAttribute("profile", Profile?.ProfileString ?? ""),
                new XAttribute("material", Material?.MaterialString ?? ""),
                new XAttribute("depth", Position.Depth.ToString()),
                new XAttribute("plane", Position.Plane.ToString()),
                new XAttribute("rotation", Position.Rotation.ToString()));
            if (ExplicitHeight.HasValue) element.SetAttributeValue("height", ExplicitHeight.Value.ToString("R", ModelXml.Inv));
            if (ExplicitWidth.HasValue) element.SetAttributeValue("width", ExplicitWidth.Value.ToString("R", ModelXml.Inv));
            if (!string.IsNullOrEmpty(Class)) element.SetAttributeValue("class", Class);
            if (Up != null) element.SetAttributeValue("up", ModelXml.Format(Up));
            return element;
        }
    }

    public class Beam : Part
    {
        internal Point GlobalStart = new Point();
        internal Point GlobalEnd = new Point();

        public Point StartPoint { get; internal set; } = new Point();
        public Point EndPoint { get; internal set; } = new Point();

        internal Beam() { }

        internal override string ElementName
        {
            get { return "beam"; }
        }

        internal override void LoadGeometry(XElement element)
        {
            GlobalStart = ModelXml.ParsePoint((string)element.Attribute("start")) ?? new Point();
            GlobalEnd = ModelXml.ParsePoint((string)element.Attribute("end")) ?? new Point();
            StartPoint = WorkPlaneHandler.ToCurrent(GlobalStart);
            EndPoint = WorkPlaneHandler.ToCurrent(GlobalEnd);
        }

        internal override List<PartBox> GlobalBoxes()
        {
            return new List<PartBox> { AlongBox(GlobalStart, GlobalEnd) };
        }

        internal override List<Point> GlobalReferencePoints()
        {
            return new List<Point> { GlobalStart, GlobalEnd };
        }

        internal override XElement ToElement()
        {
            XElement element = PartElement();
            element.SetAttributeValue("start", ModelXml.Format(GlobalStart));
            element.SetAttributeValue("end", ModelXml.Format(GlobalEnd));
            return element;
        }
    }

    /// <summary>A part along a polyline (its contour points); its solid is the boxes of its segments, joined on the bisector plane of each corner.</summary>
    public class PolyBeam : Part
    {
        internal List<Point> GlobalPoints = new List<Point>();

        public Contour Contour { get; internal set; } = new Contour();

        internal PolyBeam() { }

        internal override string ElementName
        {
            get { return "polybeam"; }
        }

        internal override void LoadGeometry(XElement element)
        {
            GlobalPoints = element.Elements("point").Select(p => ModelXml.ParsePoint((string)p.Attribute("at")))
                .Where(p => p != null).ToList();
            Contour = new Contour { ContourPoints = new ArrayList(GlobalPoints.Select(WorkPlaneHandler.ToCurrent).ToList()) };
        }

        internal override List<PartBox> GlobalBoxes()
        {
            List<Point> points = new List<Point>();
            foreach (Point p in GlobalPoints)
                if (points.Count == 0 || Distance.PointToPoint(points[points.Count - 1], p) > 1e-9) points.Add(p);
            List<PartBox> boxes = new List<PartBox>();
            for (int i = 0; i + 1 < points.Count; i++)
            {
                PartBox box = AlongBox(points[i], points[i + 1]);
                if (i > 0) box = box.Mitred(0, points[i], Bisector(points[i - 1], points[i], points[i + 1]));
                if (i + 2 < points.Count) box = box.Mitred(1, points[i + 1], Bisector(points[i], points[i + 1], points[i + 2]));
                boxes.Add(box);
            }
            return boxes;
        }

        // Normal of the plane that halves the corner at b between the segments a -> b and b -> c.
        private static Vector Bisector(Point a, Point b, Point c)
        {
            return new Vector(new Vector(b - a).GetNormal() + new Vector(c - b).GetNormal());
        }

        internal override List<Point> GlobalReferencePoints()
        {
            return GlobalPoints.ToList();
        }

        internal override XElement ToElement()
        {
            XElement element = PartElement();
            foreach (Point p in GlobalPoints) element.Add(new XElement("point", new XAttribute("at", ModelXml.Format(p))));
            return element;
        }
    }

    /// <summary>
    /// A part with a free shape between a start and an end point. Its solid is the box of its &lt;point&gt;s (in the
    /// frame of start -> end) when it has points, else the box of its profile along start -> end, like a beam.
    /// </summary>
    public class Brep : Part
    {
        internal Point GlobalStart = new Point();
        internal Point GlobalEnd = new Point();
        internal List<Point> GlobalPoints = new List<Point>();

        public Point StartPoint { get; internal set; } = new Point();
        public Point EndPoint { get; internal set; } = new Point();

        internal Brep() { }

        /// <summary>A new brep (not yet in the model) between two points of the current plane.</summary>
        public Brep(Point startPoint, Point endPoint)
        {
            StartPoint = new Point(startPoint);
            EndPoint = new Point(endPoint);
            GlobalStart = WorkPlaneHandler.ToGlobal(startPoint);
            GlobalEnd = WorkPlaneHandler.ToGlobal(endPoint);
        }

        internal override string ElementName
        {
            get { return "brep"; }
        }

        internal override void LoadGeometry(XElement element)
        {
            GlobalStart = ModelXml.ParsePoint((string)element.Attribute("start")) ?? new Point();
            GlobalEnd = ModelXml.ParsePoint((string)element.Attribute("end")) ?? new Point();
            GlobalPoints = element.Elements("point").Select(p => ModelXml.ParsePoint((string)p.Attribute("at")))
                .Where(p => p != null).ToList();
            StartPoint = WorkPlaneHandler.ToCurrent(GlobalStart);
            EndPoint = WorkPlaneHandler.ToCurrent(GlobalEnd);
        }

        internal override List<PartBox> GlobalBoxes()
        {
            if (GlobalPoints.Count == 0) return new List<PartBox> { AlongBox(GlobalStart, GlobalEnd) };
            Vector x = new Vector(GlobalEnd - GlobalStart).GetNormal();
            if (x.Length() < 1e-9) x = new Vector(1, 0, 0);
            PartBox.Frame(x, Up, RotationDegrees, out Vector y, out Vector z);
            Vector[] axes = { x, y, z };
            double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
            double[] max = { double.MinValue, double.MinValue, double.MinValue };
            foreach (Point p in GlobalPoints)
            {
                Vector d = new Vector(p - GlobalStart);
                for (int i = 0; i < 3; i++)
                {
                    double c = d.Dot(axes[i]);
                    min[i] = Math.Min(min[i], c);
                    max[i] = Math.Max(max[i], c);
                }
            }
            Point origin = GlobalStart + x * min[0] + y * min[1] + z * min[2];
            return new List<PartBox> { new PartBox(origin, x * (max[0] - min[0]), y * (max[1] - min[1]), z * (max[2] - min[2])) };
        }

        internal override List<Point> GlobalReferencePoints()
        {
            return new List<Point> { GlobalStart, GlobalEnd };
        }

        internal override XElement ToElement()
        {
            XElement element = PartElement();
            element.SetAttributeValue("start", ModelXml.Format(GlobalStart));
            element.SetAttributeValue("end", ModelXml.Format(GlobalEnd));
            foreach (Point p in GlobalPoints) element.Add(new XElement("point", new XAttribute("at", ModelXml.Format(p))));
            return element;
        }
    }
}
