// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): drawing parts and grids.
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    /// <summary>A drawing object that shows a model object.</summary>
    public abstract class ModelObject : DrawingObject
    {
        internal ModelObject() { }

        /// <summary>The id of the model object shown.</summary>
        public Identifier ModelIdentifier { get; internal set; }
    }

    /// <summary>A model part shown in a view: &lt;part model="id" hiddenlines=".." ownhiddenlines=".."/&gt;.</summary>
    public class Part : ModelObject
    {
        internal Part(XElement element)
        {
            ModelIdentifier = new Identifier((int?)element.Attribute("model") ?? 0);
            Attributes = new PartAttributes
            {
                DrawHiddenLines = DrawingXml.GetBool(element, "hiddenlines", false),
                DrawOwnHiddenLines = DrawingXml.GetBool(element, "ownhiddenlines", false)
            };
        }

        public PartAttributes Attributes { get; private set; }

        internal override string Tag
        {
            get { return "part"; }
        }

        internal override void Write(XElement element)
        {
            element.SetAttributeValue("model", ModelIdentifier.ID);
            element.SetAttributeValue("hiddenlines", Attributes.DrawHiddenLines ? "true" : "false");
            element.SetAttributeValue("ownhiddenlines", Attributes.DrawOwnHiddenLines ? "true" : "false");
        }

        public class PartAttributes
        {
            internal PartAttributes() { }

            public bool DrawHiddenLines { get; set; }
            public bool DrawOwnHiddenLines { get; set; }
        }
    }

    /// <summary>A grid shown in a view: &lt;grid offset=".."&gt; with &lt;gridline&gt; children.</summary>
    public class Grid : DrawingObject
    {
        internal Grid(XElement element)
        {
            Attributes = new GridAttributes { OffsetAtStartOfLine = DrawingXml.GetDouble(element, "offset", 0.0) };
        }

        public GridAttributes Attributes { get; private set; }

        internal override string Tag
        {
            get { return "grid"; }
        }

        internal override void Write(XElement element)
        {
            DrawingXml.Set(element, "offset", Attributes.OffsetAtStartOfLine);
        }

        public class GridAttributes
        {
            internal GridAttributes() { }

            public double OffsetAtStartOfLine { get; set; }
        }
    }

    /// <summary>A line of a grid: &lt;gridline label="A" start="x y z" end="x y z"/&gt; (the points of its two labels).</summary>
    public class GridLine : DrawingObject
    {
        internal GridLine(XElement element)
        {
            StartLabel = new GridLabel(DrawingXml.GetPoint(element, "start") ?? new Point());
            EndLabel = new GridLabel(DrawingXml.GetPoint(element, "end") ?? new Point());
        }

        public GridLabel StartLabel { get; private set; }
        public GridLabel EndLabel { get; private set; }

        internal override string Tag
        {
            get { return "gridline"; }
        }

        internal override void Write(XElement element)
        {
            DrawingXml.Set(element, "start", StartLabel.GridPoint);
            DrawingXml.Set(element, "end", EndLabel.GridPoint);
        }
    }

    public class GridLabel
    {
        internal GridLabel(Point gridPoint)
        {
            GridPoint = gridPoint;
        }

        /// <summary>Where the grid line ends at this label, in view coordinates.</summary>
        public Point GridPoint { get; private set; }
    }
}
