// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): drawing views.
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    public abstract class ViewBase : DrawingObject
    {
        internal ViewBase() { }
    }

    /// <summary>A view of a drawing: coordinate systems, restriction box, scale and the objects it holds.</summary>
    public class View : ViewBase
    {
        internal View(XElement element)
        {
            Node = element;
            Name = (string)element.Attribute("name") ?? string.Empty;
            ViewCoordinateSystem = ReadCoordinateSystem(element, "");
            DisplayCoordinateSystem = element.Attribute("displayorigin") != null
                ? ReadCoordinateSystem(element, "display")
                : ReadCoordinateSystem(element, "");
            XElement box = element.Element("box");
            RestrictionBox = box == null
                ? new AABB(new Point(-1e6, -1e6, -1e6), new Point(1e6, 1e6, 1e6))
                : new AABB(DrawingXml.GetPoint(box, "min"), DrawingXml.GetPoint(box, "max"));
            Attributes = new ViewAttributes { Scale = DrawingXml.GetDouble(element, "scale", 1.0) };
        }

        private static CoordinateSystem ReadCoordinateSystem(XElement element, string prefix)
        {
            return new CoordinateSystem(
                DrawingXml.GetPoint(element, prefix + "origin") ?? new Point(),
                DrawingXml.ToVector(DrawingXml.GetPoint(element, prefix + "axisx")) ?? new Vector(1, 0, 0),
                DrawingXml.ToVector(DrawingXml.GetPoint(element, prefix + "axisy")) ?? new Vector(0, 1, 0));
        }

        public string Name { get; private set; }

        /// <summary>In global coordinates.</summary>
        public CoordinateSystem ViewCoordinateSystem { get; private set; }

        /// <summary>In global coordinates; the objects of the view are in its local coordinates.</summary>
        public CoordinateSystem DisplayCoordinateSystem { get; private set; }

        /// <summary>In view coordinates; change it in place, then call Modify().</summary>
        public AABB RestrictionBox { get; private set; }

        public ViewAttributes Attributes { get; private set; }

        /// <summary>All objects of the view, including the dimensions of dimension sets and the lines of grids.</summary>
        public DrawingObjectEnumerator GetAllObjects()
        {
            return new DrawingObjectEnumerator(Children(true));
        }

        internal override void Write(XElement element)
        {
            DrawingXml.Set(element, "scale", Attributes.Scale);
            XElement box = element.Element("box");
            if (box == null)
            {
                box = new XElement("box");
                element.AddFirst(box);
            }
            DrawingXml.Set(box, "min", RestrictionBox.MinPoint);
            DrawingXml.Set(box, "max", RestrictionBox.MaxPoint);
        }

        public class ViewAttributes
        {
            internal ViewAttributes() { }

            public double Scale { get; set; }

            /// <summary>
            /// Loads a view attribute file of the model's attributes folder (name or name + ".vi"; "key=value" lines;
            /// the key "scale" is applied). False when the file is missing.
            /// </summary>
            public bool LoadAttributes(string attributesFile)
            {
                Dictionary<string, string> values = DrawingXml.ReadAttributeFile(attributesFile, ".vi");
                if (values == null) return false;
                string scale;
                if (values.TryGetValue("scale", out scale)) Scale = double.Parse(scale, CultureInfo.InvariantCulture);
                return true;
            }
        }
    }
}
