// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): marks, placings, frames and colours.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    public enum DrawingColors
    {
        Black = 1,
        Color162 = 162
    }

    /// <summary>
    /// Only None, Sharpened and Circle exist in this stub, whereas the Tekla enum has further frame
    /// types, such as Rectangular.
    /// </summary>
    public enum FrameTypes
    {
        None,
        Sharpened,
        Circle
    }

    public class Frame
    {
        internal Frame(FrameTypes type, DrawingColors color)
        {
            Type = type;
            Color = color;
        }

        public FrameTypes Type { get; set; }
        public DrawingColors Color { get; set; }

        internal static Frame Read(XElement element)
        {
            return new Frame(DrawingXml.GetEnum(element, "frame", FrameTypes.None), DrawingXml.GetEnum(element, "framecolor", DrawingColors.Black));
        }

        internal void Write(XElement element)
        {
            element.SetAttributeValue("frame", Type.ToString());
            element.SetAttributeValue("framecolor", Color.ToString());
        }
    }

    public class FontAttributes
    {
        internal FontAttributes() { }

        public DrawingColors Color { get; set; }
    }

    public class RectangleBoundingBox
    {
        internal RectangleBoundingBox(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; private set; }
        public double Height { get; private set; }
    }

    /// <summary>A mark of a model object shown in a view.</summary>
    public class Mark : DrawingObject
    {
        /// <summary>Paper height of a mark's text in mm; its characters are 0.8 of it wide.</summary>
        private const double TextHeight = 2.5;

        private readonly Identifier modelIdentifier;

        public Mark(ModelObject modelObject)
        {
            if (modelObject != null)
            {
                OwnerView = modelObject.OwnerView;
                modelIdentifier = modelObject.ModelIdentifier;
            }
            Attributes = new MarkAttributes();
            InsertionPoint = new Point();
            Placing = new PointPlacing();
        }

        internal Mark(XElement element)
        {
            modelIdentifier = new Identifier((int?)element.Attribute("of") ?? 0);
            InsertionPoint = DrawingXml.GetPoint(element, "insertion") ?? new Point();
            Placing = PlacingBase.Read(element) ?? new PointPlacing();
            Attributes = new MarkAttributes { Frame = Frame.Read(element) };
            foreach (XElement content in element.Elements("content"))
            {
                PropertyElement property = new PropertyElement(new PropertyElement.PropertyElementType((string)content.Attribute("type") ?? string.Empty));
                property.Font.Color = DrawingXml.GetEnum(content, "color", DrawingColors.Black);
                property.StoredValue = (string)content.Attribute("value");
                Attributes.Content.Add(property);
            }
        }

        public MarkAttributes Attributes { get; set; }
        public Point InsertionPoint { get; set; }
        public PlacingBase Placing { get; set; }

        internal override string Tag
        {
            get { return "mark"; }
        }

        /// <summary>The size of the mark's text in view units: one line, as wide as its characters.</summary>
        public RectangleBoundingBox GetObjectAlignedBoundingBox()
        {
            // Unlike Tekla, which measures the mark as drawn, this stub estimates the box from its
            // text: the content values that are not empty, joined by spaces, sized from the 2.5 mm
            // text height. For example, "E1" in a view of scale 20 gives 2 × 0.8 × 2.5 × 20 = 80
            // wide and 2.5 × 20 = 50 high, and a mark with no text gives 0 by 0.
            string text = string.Join(" ", Attributes.Content.OfType<PropertyElement>().Select(p => p.ValueFor(modelIdentifier)).Where(v => v.Length > 0));
            double scale = OwnerView == null ? 1.0 : OwnerView.Attributes.Scale;
            if (text.Length == 0) return new RectangleBoundingBox(0.0, 0.0);
            return new RectangleBoundingBox(text.Length * 0.8 * TextHeight * scale, TextHeight * scale);
        }

        internal override void Write(XElement element)
        {
            element.SetAttributeValue("of", modelIdentifier == null ? 0 : modelIdentifier.ID);
            DrawingXml.Set(element, "insertion", InsertionPoint);
            PlacingBase.Write(Placing, element);
            Attributes.Frame.Write(element);
            element.Elements("content").Remove();
            foreach (PropertyElement property in Attributes.Content.OfType<PropertyElement>())
            {
                element.Add(new XElement("content",
                    new XAttribute("type", property.Type.Name),
                    new XAttribute("color", property.Font.Color.ToString()),
                    new XAttribute("value", property.ValueFor(modelIdentifier))));
            }
        }

        public class MarkAttributes
        {
            internal MarkAttributes()
            {
                Content = new ContainerElement();
                Frame = new Frame(FrameTypes.None, DrawingColors.Black);
            }

            public ContainerElement Content { get; private set; }
            public Frame Frame { get; internal set; }
        }
    }

    /// <summary>A list of content elements (of a mark, of a dimension tag).</summary>
    public class ContainerElement : IEnumerable
    {
        private readonly List<object> elements = new List<object>();

        internal ContainerElement() { }

        public int Count
        {
            get { return elements.Count; }
        }

        public void Add(object element)
        {
            elements.Add(element);
        }

        public void Clear()
        {
            elements.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return elements.GetEnumerator();
        }
    }

    /// <summary>A content element that shows a report property of the marked model object.</summary>
    public class PropertyElement
    {
        public PropertyElement(PropertyElementType type)
        {
            Type = type;
            Font = new FontAttributes { Color = DrawingColors.Black };
        }

        public FontAttributes Font { get; private set; }

        internal PropertyElementType Type { get; private set; }

        /// <summary>The value model.xml held for the element.</summary>
        internal string StoredValue;

        /// <summary>The report property of the model object; the stored value when the object cannot tell.</summary>
        internal string ValueFor(Identifier modelIdentifier)
        {
            string value = string.Empty;
            if (modelIdentifier != null && modelIdentifier.ID != 0)
            {
                global::Tekla.Structures.Model.ModelObject modelObject =
                    new global::Tekla.Structures.Model.Model().SelectModelObject(modelIdentifier);
                if (modelObject != null) modelObject.GetReportProperty(Type.ReportProperty, ref value);
            }
            return string.IsNullOrEmpty(value) ? StoredValue ?? string.Empty : value;
        }

        public class PropertyElementType
        {
            internal PropertyElementType(string name)
            {
                Name = name;
            }

            /// <summary>The element's name in model.xml, e.g. "AssemblyPosition".</summary>
            internal string Name { get; private set; }

            /// <summary>The report property it shows ("AssemblyPosition": ASSEMBLY_POS; other names are report properties).</summary>
            internal string ReportProperty
            {
                get { return Name == "AssemblyPosition" ? "ASSEMBLY_POS" : Name; }
            }

            public static class PartMarkPropertyElementTypes
            {
                public static PropertyElementType AssemblyPosition()
                {
                    return new PropertyElementType("AssemblyPosition");
                }
            }
        }
    }

    /// <summary>How a mark or text is placed: placing="leaderline|alongline|baseline|point" with start/end points.</summary>
    public abstract class PlacingBase
    {
        internal PlacingBase() { }

        internal abstract string Kind { get; }
        internal virtual Point Start { get { return null; } }
        internal virtual Point End { get { return null; } }

        internal static PlacingBase Read(XElement element)
        {
            Point start = DrawingXml.GetPoint(element, "start") ?? new Point();
            Point end = DrawingXml.GetPoint(element, "end") ?? new Point();
            switch ((string)element.Attribute("placing"))
            {
                case "leaderline": return new LeaderLinePlacing(start);
                case "alongline": return new AlongLinePlacing(start, end);
                case "baseline": return new BaseLinePlacing(start, end);
                case "point": return new PointPlacing();
                default: return null;
            }
        }

        internal static void Write(PlacingBase placing, XElement element)
        {
            element.SetAttributeValue("placing", placing == null ? null : placing.Kind);
            DrawingXml.Set(element, "start", placing == null ? null : placing.Start);
            DrawingXml.Set(element, "end", placing == null ? null : placing.End);
        }
    }

    public class LeaderLinePlacing : PlacingBase
    {
        public LeaderLinePlacing(Point startPoint)
        {
            StartPoint = startPoint;
        }

        public Point StartPoint { get; private set; }

        internal override string Kind { get { return "leaderline"; } }
        internal override Point Start { get { return StartPoint; } }
    }

    public class AlongLinePlacing : PlacingBase
    {
        public AlongLinePlacing(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        internal override string Kind { get { return "alongline"; } }
        internal override Point Start { get { return StartPoint; } }
        internal override Point End { get { return EndPoint; } }
    }

    public class BaseLinePlacing : PlacingBase
    {
        internal BaseLinePlacing(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        internal override string Kind { get { return "baseline"; } }
        internal override Point Start { get { return StartPoint; } }
        internal override Point End { get { return EndPoint; } }
    }

    /// <summary>Placed at the insertion point.</summary>
    public class PointPlacing : PlacingBase
    {
        internal PointPlacing() { }

        internal override string Kind { get { return "point"; } }
    }

    /// <summary>The placing Tekla prefers for a new text, symbol or mark; kept as its name.</summary>
    public class PreferredPlacingType
    {
        internal PreferredPlacingType(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    public static class PreferredTextPlacingTypes
    {
        public static PreferredPlacingType PointPlacingType()
        {
            return new PreferredPlacingType("PointPlacing");
        }
    }

    public static class PreferredSymbolPlacingTypes
    {
        public static PreferredPlacingType PointPlacingType()
        {
            return new PreferredPlacingType("PointPlacing");
        }
    }

    public static class PreferredMarkPlacingTypes
    {
        public static PreferredPlacingType AlongLineOrWithLeaderLineAndParentObjectAlongPartPlacingType()
        {
            return new PreferredPlacingType("AlongLineOrWithLeaderLineAndParentObjectAlongPartPlacing");
        }
    }
}
