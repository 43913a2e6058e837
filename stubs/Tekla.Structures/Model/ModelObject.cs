// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): model objects.
using System;
using System.Collections;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>
    /// An object of the model (an element of &lt;objects&gt; in model.xml). Its points are read into the work plane
    /// that is current when it is selected; Select() reads it again (into the plane current then).
    /// </summary>
    public abstract class ModelObject
    {
        internal XElement Element;

        public Identifier Identifier { get; internal set; } = new Identifier(0);

        internal ModelObject() { }

        /// <summary>The element name of this kind of object in model.xml.</summary>
        internal abstract string ElementName { get; }

        internal virtual void Load(XElement element)
        {
            Element = element;
            Identifier = new Identifier((int?)element.Attribute("id") ?? 0);
        }

        /// <summary>Reads the object again from the model (into the current plane); false when it is not in the model.</summary>
        public bool Select()
        {
            if (Identifier == null || Identifier.ID == 0) return false;
            XElement element = ModelStore.FindObject(Identifier.ID);
            if (element == null || element.Name.LocalName != ElementName) return false;
            Load(element);
            return true;
        }

        /// <summary>Adds a new object to the in-memory model (it is not written to model.xml) and gives it an id.</summary>
        public bool Insert()
        {
            if (ModelStore.Document == null) return false;
            if (Identifier.ID != 0 && ModelStore.FindObject(Identifier.ID) != null) return false;
            XElement element = ToElement();
            if (element == null) return false;
            element.SetAttributeValue("id", ModelStore.NewId());
            ModelStore.AddTransient(element);
            Load(element);
            return true;
        }

        /// <summary>Removes the object from the in-memory model.</summary>
        public bool Delete()
        {
            if (Identifier.ID == 0 || ModelStore.Document == null) return false;
            if (!ModelStore.RemoveTransient(Identifier.ID))
            {
                XElement element = ModelStore.FindObject(Identifier.ID);
                if (element == null) return false;
                element.Remove();
            }
            Element = null;
            return true;
        }

        /// <summary>The element that Insert() adds for a new object; null when this kind cannot be inserted.</summary>
        internal virtual XElement ToElement()
        {
            return null;
        }

        /// <summary>The object's coordinate system in the current plane (for objects without own axes: the global system).</summary>
        public virtual CoordinateSystem GetCoordinateSystem()
        {
            return new CoordinateSystem(WorkPlaneHandler.ToCurrent(new Point()),
                WorkPlaneHandler.ToCurrent(new Vector(1, 0, 0)), WorkPlaneHandler.ToCurrent(new Vector(0, 1, 0)));
        }

        public bool GetReportProperty(string name, ref string value)
        {
            if (!TryReport(name, out object found)) return false;
            value = found is double d ? d.ToString("0.###", ModelXml.Inv) : Convert.ToString(found, ModelXml.Inv);
            return true;
        }

        public bool GetReportProperty(string name, ref double value)
        {
            if (!TryReport(name, out object found)) return false;
            if (found is double d) { value = d; return true; }
            if (double.TryParse(found as string, System.Globalization.NumberStyles.Float, ModelXml.Inv, out d)) { value = d; return true; }
            return false;
        }

        public bool GetReportProperty(string name, ref int value)
        {
            if (!TryReport(name, out object found)) return false;
            double d;
            if (found is double number) d = number;
            else if (!double.TryParse(found as string, System.Globalization.NumberStyles.Float, ModelXml.Inv, out d)) return false;
            value = (int)Math.Round(d);
            return true;
        }

        /// <summary>An integer user-defined attribute (&lt;uda name=".." value=".."/&gt;).</summary>
        public bool GetUserProperty(string name, ref int value)
        {
            string stored = ModelXml.Stored(Element, "uda", name, StringComparison.Ordinal);
            if (!int.TryParse(stored, System.Globalization.NumberStyles.Integer, ModelXml.Inv, out int found)) return false;
            value = found;
            return true;
        }

        // Computed properties first, then <report> of the object, then its UDAs.
        private bool TryReport(string name, out object value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(name)) return false;
            if (TryComputeReport(name.Trim().ToUpperInvariant(), out value) && value != null) return true;
            string stored = ModelXml.Stored(Element, "report", name.Trim(), StringComparison.OrdinalIgnoreCase)
                            ?? ModelXml.Stored(Element, "uda", name.Trim(), StringComparison.Ordinal);
            value = stored;
            return stored != null;
        }

        /// <summary>Report properties derived from the object (name in upper case); a double or a string.</summary>
        internal virtual bool TryComputeReport(string name, out object value)
        {
            value = null;
            return false;
        }
    }

    public class Profile
    {
        public string ProfileString { get; set; }

        internal Profile(string profileString)
        {
            ProfileString = profileString ?? "";
        }
    }

    public class Material
    {
        public string MaterialString { get; set; }

        internal Material(string materialString)
        {
            MaterialString = materialString ?? "";
        }
    }

    public class Position
    {
        public enum DepthEnum
        {
            MIDDLE = 0,
            FRONT = 1,
            BEHIND = 2,
        }

        public enum PlaneEnum
        {
            MIDDLE = 0,
            LEFT = 1,
            RIGHT = 2,
        }

        public enum RotationEnum
        {
            FRONT = 0,
            TOP = 1,
            BACK = 2,
            BELOW = 3,
        }

        /// <summary>Where the profile lies along its height direction: MIDDLE (centred), FRONT (above), BEHIND (below).</summary>
        public DepthEnum Depth { get; set; } = DepthEnum.MIDDLE;

        /// <summary>Where the profile lies across its width: MIDDLE (centred), LEFT or RIGHT of the reference line.</summary>
        public PlaneEnum Plane { get; set; } = PlaneEnum.MIDDLE;

        /// <summary>Turn of the profile about the axis in steps of 90 degrees; TOP keeps its height along "up".</summary>
        public RotationEnum Rotation { get; set; } = RotationEnum.TOP;

        internal Position() { }
    }

    public class Contour
    {
        public ArrayList ContourPoints { get; internal set; } = new ArrayList();

        internal Contour() { }
    }

    public class Polygon
    {
        public ArrayList Points { get; } = new ArrayList();

        public Polygon() { }
    }
}
