// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): reading model objects from model.xml.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    internal static class ModelXml
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The model object for an element of &lt;objects&gt;, read into the current plane; null for unknown elements.</summary>
        internal static ModelObject Create(XElement element)
        {
            if (element == null) return null;
            ModelObject obj;
            switch (element.Name.LocalName)
            {
                case "beam": obj = new Beam(); break;
                case "polybeam": obj = new PolyBeam(); break;
                case "brep": obj = new Brep(); break;
                case "assembly": obj = new Assembly(); break;
                case "component": obj = new Component(); break;
                default: return null;
            }
            obj.Load(element);
            return obj;
        }

        internal static ModelObject Select(int id)
        {
            return Create(ModelStore.FindObject(id));
        }

        internal static double Number(string text, double fallback)
        {
            return double.TryParse(text, NumberStyles.Float, Inv, out double value) ? value : fallback;
        }

        /// <summary>"x y z" (also "x,y,z" or "x y") -> Point; null when absent.</summary>
        internal static Point ParsePoint(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            string[] parts = text.Split(new[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            double[] v = parts.Select(p => Number(p, 0.0)).ToArray();
            return new Point(v.Length > 0 ? v[0] : 0.0, v.Length > 1 ? v[1] : 0.0, v.Length > 2 ? v[2] : 0.0);
        }

        internal static string Format(Point p)
        {
            return string.Format(Inv, "{0:R} {1:R} {2:R}", p.X, p.Y, p.Z);
        }

        /// <summary>Profile "H*W" ("500*300", "RECT500*300", "PL20*300") or "D500" (round) -> height, width.</summary>
        internal static void ParseProfile(string profile, out double height, out double width)
        {
            // Only the first two numbers in the name count here; Tekla takes profile dimensions
            // from its profile catalog.
            height = width = 0.0;
            if (string.IsNullOrWhiteSpace(profile)) return;
            MatchCollection numbers = Regex.Matches(profile, @"\d+(\.\d+)?");
            if (numbers.Count == 0) return;
            height = Number(numbers[0].Value, 0.0);
            width = numbers.Count > 1 ? Number(numbers[1].Value, 0.0) : height;
        }

        /// <summary>A stored value of the element: &lt;report name=".." value=".."/&gt; or &lt;uda .../&gt;.</summary>
        internal static string Stored(XElement element, string kind, string name, StringComparison comparison)
        {
            XElement found = element?.Elements(kind).FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, comparison));
            return (string)found?.Attribute("value");
        }
    }
}
