// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): assemblies, cast units and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>An assembly or cast unit: a main part, secondaries and sub-assemblies (ids in model.xml).</summary>
    public class Assembly : ModelObject
    {
        internal string Name = "";
        internal string AssemblyType = "";
        internal string PositionNumber = "";
        internal int MainId;
        internal List<int> SecondaryIds = new List<int>();
        internal List<int> SubAssemblyIds = new List<int>();

        internal Assembly() { }

        internal override string ElementName
        {
            get { return "assembly"; }
        }

        internal override void Load(XElement element)
        {
            base.Load(element);
            Name = (string)element.Attribute("name") ?? "";
            AssemblyType = (string)element.Attribute("type") ?? "";
            PositionNumber = (string)element.Attribute("position") ?? "";
            MainId = (int?)element.Attribute("main") ?? 0;
            SecondaryIds = ModelStore.ParseIds((string)element.Attribute("secondaries"));
            SubAssemblyIds = ModelStore.ParseIds((string)element.Attribute("subassemblies"));
        }

        public ModelObject GetMainPart()
        {
            return MainId == 0 ? null : ModelXml.Select(MainId);
        }

        /// <summary>The secondary parts (model objects, in the current plane).</summary>
        public ArrayList GetSecondaries()
        {
            return new ArrayList(SecondaryIds.Select(ModelXml.Select).Where(o => o != null).ToList());
        }

        /// <summary>The sub-assemblies (Assembly objects).</summary>
        public ArrayList GetSubAssemblies()
        {
            return new ArrayList(SubAssemblyIds.Select(ModelXml.Select).OfType<Assembly>().ToList());
        }

        /// <summary>The assembly that holds this one as a sub-assembly, or null.</summary>
        public Assembly GetAssembly()
        {
            int id = Identifier.ID;
            if (id == 0) return null;
            XElement father = ModelStore.Objects().Where(e => e.Name.LocalName == "assembly")
                .FirstOrDefault(e => ModelStore.ParseIds((string)e.Attribute("subassemblies")).Contains(id));
            return ModelXml.Create(father) as Assembly;
        }

        /// <summary>The main part's coordinate system (the global system without a main part).</summary>
        public override CoordinateSystem GetCoordinateSystem()
        {
            return GetMainPart() is Part main ? main.GetCoordinateSystem() : base.GetCoordinateSystem();
        }

        /// <summary>All parts of the assembly and of its sub-assemblies.</summary>
        internal List<Part> AllParts()
        {
            List<Part> parts = new List<Part>();
            HashSet<int> seen = new HashSet<int>();
            CollectParts(this, parts, seen);
            return parts;
        }

        private static void CollectParts(Assembly assembly, List<Part> parts, HashSet<int> seen)
        {
            if (!seen.Add(assembly.Identifier.ID)) return;
            foreach (int id in new[] { assembly.MainId }.Concat(assembly.SecondaryIds))
                if (id != 0 && !parts.Any(p => p.Identifier.ID == id) && ModelXml.Select(id) is Part part) parts.Add(part);
            foreach (Assembly sub in assembly.GetSubAssemblies().OfType<Assembly>()) CollectParts(sub, parts, seen);
        }

        /// <summary>
        /// Every report value here is worked out from the parts' boxes, so the volume and centre of
        /// gravity ignore cuts and count overlapping boxes twice; Tekla Structures reports these
        /// from the parts' real solids.
        /// </summary>
        internal override bool TryComputeReport(string name, out object value)
        {
            value = null;
            switch (name)
            {
                case "NAME":
                case "ASSEMBLY_NAME":
                    value = Name;
                    break;
                case "ASSEMBLY_POS":
                    value = PositionNumber;
                    break;
                case "COG_X":
                case "COG_Y":
                case "COG_Z":
                    Point cog = Part.CentreOfGravity(AllParts().SelectMany(p => p.GlobalBoxes()).ToList());
                    if (cog != null) value = name == "COG_X" ? cog.X : name == "COG_Y" ? cog.Y : cog.Z;
                    break;
                case "VOLUME":
                    value = AllParts().SelectMany(p => p.GlobalBoxes()).Sum(b => b.Volume);
                    break;
                case "LENGTH":
                case "HEIGHT":
                case "WIDTH":
                    value = Extent(name);
                    break;
                case "MATERIAL":
                case "PROFILE":
                    if (GetMainPart() is Part main) main.TryComputeReport(name, out value);
                    break;
            }
            return value != null;
        }

        // Size of all parts' boxes along the main part's axes: LENGTH along x, HEIGHT along y (up), WIDTH along z.
        private object Extent(string name)
        {
            if (!(GetMainPart() is Part main)) return null;
            List<Point> reference = main.GlobalReferencePoints();
            if (reference.Count < 2) return null;
            Vector x = new Vector(reference[1] - reference[0]).GetNormal();
            PartBox.Frame(x, main.Up, main.RotationDegrees, out Vector y, out Vector z);
            Vector axis = name == "LENGTH" ? x : name == "HEIGHT" ? y : z;
            List<double> values = AllParts().SelectMany(p => p.GlobalBoxes()).SelectMany(b => b.Corners())
                .Select(c => new Vector(c).Dot(axis)).ToList();
            return values.Count == 0 ? (object)null : values.Max() - values.Min();
        }
    }

    /// <summary>A component (connection, detail, ...) with its child objects.</summary>
    public class Component : ModelObject
    {
        internal string Name = "";
        internal List<int> ChildIds = new List<int>();

        internal Component() { }

        internal override string ElementName
        {
            get { return "component"; }
        }

        internal override void Load(XElement element)
        {
            base.Load(element);
            Name = (string)element.Attribute("name") ?? "";
            ChildIds = ModelStore.ParseIds((string)element.Attribute("children"));
        }

        public ModelObjectEnumerator GetChildren()
        {
            return new ModelObjectEnumerator(ChildIds);
        }

        /// <summary>
        /// Only NAME is reported here; any other property name gives false, unlike Tekla
        /// Structures, where a component has more report properties.
        /// </summary>
        internal override bool TryComputeReport(string name, out object value)
        {
            value = name == "NAME" ? Name : null;
            return value != null;
        }
    }
}
