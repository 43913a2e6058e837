// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): drawing objects and their XML form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    /// <summary>Base of everything a view holds. An inserted object is an element of its drawing's working copy.</summary>
    public abstract class DrawingObject
    {
        /// <summary>The element in the working copy; null until inserted.</summary>
        internal XElement Node;
        /// <summary>The view the object is in (null for views).</summary>
        internal View OwnerView;
        private readonly Dictionary<string, string> pendingUserProperties = new Dictionary<string, string>();

        internal DrawingObject() { }

        /// <summary>Element name of the object's kind in model.xml.</summary>
        internal virtual string Tag
        {
            get { return null; }
        }

        /// <summary>Writes the object's attributes (and owned child elements) into its element.</summary>
        internal virtual void Write(XElement element) { }

        /// <summary>Inserted and not deleted: the element still hangs in a drawing's working copy.</summary>
        internal bool IsAlive
        {
            get { return Node != null && Node.AncestorsAndSelf().Last().Name == "drawing"; }
        }

        /// <summary>
        /// In this stub, Insert only adds an element under the view's element in the drawing's
        /// in-memory working copy, and model.xml changes only when SaveActiveDrawing writes that
        /// copy back; in Tekla Structures, Insert creates the object in the drawing open in the
        /// running application.
        /// </summary>
        public virtual bool Insert()
        {
            if (Node != null || Tag == null || OwnerView == null || !OwnerView.IsAlive) return false;
            XElement element = new XElement(Tag);
            Write(element);
            OwnerView.Node.Add(element);
            Attach(element);
            return true;
        }

        /// <summary>Makes the element the object's node and moves the user properties set before insertion there.</summary>
        internal void Attach(XElement element)
        {
            Node = element;
            foreach (KeyValuePair<string, string> property in pendingUserProperties)
                DrawingXml.SetUserProperty(element, property.Key, property.Value);
            pendingUserProperties.Clear();
        }

        public bool Modify()
        {
            if (!IsAlive) return false;
            Write(Node);
            return true;
        }

        public virtual bool Delete()
        {
            if (!IsAlive) return false;
            Node.Remove();
            return true;
        }

        /// <summary>The objects directly in this one (a view's objects, a dimension set's dimensions, a grid's lines).</summary>
        public DrawingObjectEnumerator GetObjects()
        {
            return new DrawingObjectEnumerator(Children(false));
        }

        internal IEnumerable<DrawingObject> Children(bool recursive)
        {
            if (Node == null) yield break;
            foreach (XElement child in Node.Elements())
            {
                DrawingObject drawingObject = DrawingXml.Create(child, this as View ?? OwnerView);
                if (drawingObject == null) continue;
                yield return drawingObject;
                if (!recursive) continue;
                foreach (DrawingObject grandChild in drawingObject.Children(true))
                    yield return grandChild;
            }
        }

        public bool GetUserProperty(string name, ref string value)
        {
            string found;
            if (Node != null)
            {
                XElement property = Node.Elements("uda").FirstOrDefault(u => (string)u.Attribute("name") == name);
                if (property == null) return false;
                value = (string)property.Attribute("value") ?? string.Empty;
                return true;
            }
            if (!pendingUserProperties.TryGetValue(name, out found)) return false;
            value = found;
            return true;
        }

        public bool SetUserProperty(string name, string value)
        {
            if (Node != null)
                DrawingXml.SetUserProperty(Node, name, value);
            else
                pendingUserProperties[name] = value;
            return true;
        }
    }

    /// <summary>A snapshot of drawing objects; objects deleted meanwhile are skipped.</summary>
    public class DrawingObjectEnumerator
    {
        private readonly List<DrawingObject> objects;
        private int index = -1;

        internal DrawingObjectEnumerator(IEnumerable<DrawingObject> objects)
        {
            this.objects = objects.ToList();
        }

        public DrawingObject Current
        {
            get { return index >= 0 && index < objects.Count ? objects[index] : null; }
        }

        public bool MoveNext()
        {
            do
            {
                if (index < objects.Count) index++;
            }
            while (index < objects.Count && !objects[index].IsAlive);
            return index < objects.Count;
        }

        public void Reset()
        {
            index = -1;
        }
    }

    /// <summary>Reading and writing the drawing part of model.xml.</summary>
    internal static class DrawingXml
    {
        /// <summary>A proxy for a drawing object element (null for elements that are not drawing objects).</summary>
        internal static DrawingObject Create(XElement element, View view)
        {
            DrawingObject drawingObject;
            switch (element.Name.LocalName)
            {
                case "part": drawingObject = new Part(element); break;
                case "grid": drawingObject = new Grid(element); break;
                case "gridline": drawingObject = new GridLine(element); break;
                case "mark": drawingObject = new Mark(element); break;
                case "text": drawingObject = new Text(element); break;
                case "symbol": drawingObject = new Symbol(element); break;
                case "dimset": drawingObject = new StraightDimensionSet(element); break;
                case "dim": drawingObject = new StraightDimension(element); break;
                case "curveddim": drawingObject = new CurvedDimensionRadial(element); break;
                default: return null;
            }
            drawingObject.Node = element;
            drawingObject.OwnerView = view;
            return drawingObject;
        }

        internal static void SetUserProperty(XElement element, string name, string value)
        {
            XElement property = element.Elements("uda").FirstOrDefault(u => (string)u.Attribute("name") == name);
            if (property == null)
                element.Add(new XElement("uda", new XAttribute("name", name), new XAttribute("value", value ?? string.Empty)));
            else
                property.SetAttributeValue("value", value ?? string.Empty);
        }

        internal static string Format(double value)
        {
            return (Math.Round(value, 6) + 0.0).ToString("0.######", CultureInfo.InvariantCulture);
        }

        internal static string Format(Point point)
        {
            return point == null ? null : Format(point.X) + " " + Format(point.Y) + " " + Format(point.Z);
        }

        internal static string Format(IEnumerable<Point> points)
        {
            return string.Join("; ", points.Select(Format));
        }

        internal static Point ParsePoint(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            double[] values = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Point(values[0], values.Length > 1 ? values[1] : 0.0, values.Length > 2 ? values[2] : 0.0);
        }

        internal static List<Point> ParsePoints(string text)
        {
            return (text ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(ParsePoint).Where(p => p != null).ToList();
        }

        internal static Point GetPoint(XElement element, string name)
        {
            return ParsePoint((string)element.Attribute(name));
        }

        internal static double GetDouble(XElement element, string name, double defaultValue)
        {
            string text = (string)element.Attribute(name);
            return string.IsNullOrWhiteSpace(text) ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static bool GetBool(XElement element, string name, bool defaultValue)
        {
            string text = ((string)element.Attribute(name) ?? string.Empty).Trim();
            bool value;
            if (bool.TryParse(text, out value)) return value;
            return text == "1" || (text != "0" && defaultValue);
        }

        internal static T GetEnum<T>(XElement element, string name, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse((string)element.Attribute(name), true, out value) ? value : defaultValue;
        }

        internal static void Set(XElement element, string name, double value)
        {
            element.SetAttributeValue(name, Format(value));
        }

        internal static void Set(XElement element, string name, Point point)
        {
            element.SetAttributeValue(name, Format(point));
        }

        internal static Vector ToVector(Point point)
        {
            return point == null ? null : new Vector(point);
        }

        /// <summary>
        /// Reads an attribute file (plain "key=value" lines) from the model's attributes folder, by its name or its
        /// name plus the given extension; the keys are lower case. Null when the file is missing.
        /// </summary>
        internal static Dictionary<string, string> ReadAttributeFile(string name, string extension)
        {
            if (string.IsNullOrWhiteSpace(name) || ModelStore.Folder == null) return null;
            string folder = Path.Combine(ModelStore.Folder, "attributes");
            string file = new[] { name, name + extension }
                .Select(n => Path.IsPathRooted(n) ? n : Path.Combine(folder, n))
                .FirstOrDefault(File.Exists);
            if (file == null) return null;
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(file))
            {
                int equals = line.IndexOf('=');
                if (equals > 0) values[line.Substring(0, equals).Trim().ToLowerInvariant()] = line.Substring(equals + 1).Trim();
            }
            return values;
        }
    }
}
