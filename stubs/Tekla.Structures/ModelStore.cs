// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): the model file behind the stand-in.
//
// The stand-in is "connected" when the environment variable DR001_MODEL names a folder that holds model.xml.
// model.xml is plain XML written by hand (numbers use '.' as decimal separator, lengths in mm, points as "x y z"
// in GLOBAL coordinates):
//
// <model>
//   <options>                                   advanced options (TeklaStructuresSettings.GetAdvancedOption)
//     <option name="XS_FIRM" value="C:\firm"/>
//   </options>
//   <objects>                                   model objects; every object has a unique integer id
//     <beam id="101" name="COLUMN" profile="500*300" material="C30/37" class="3"
//           start="0 0 0" end="0 0 3000" depth="MIDDLE" plane="MIDDLE" rotation="TOP" up="1 0 0">
//       <uda name="AXIS" value="1"/>            user-defined attribute (GetUserProperty / GetReportProperty)
//       <report name="MATERIAL_TYPE" value="CONCRETE"/>   stored report property (when not computed)
//     </beam>
//     <polybeam id="102" name="ARC" profile="300*200" material="C30/37">
//       <point at="0 0 0"/> <point at="1000 500 0"/> <point at="2000 0 0"/>      contour points
//     </polybeam>
//     <brep id="103" name="BOX" start="0 0 0" end="1000 0 0" profile="200*200"/>
//     <brep id="104" name="SHAPE" start="0 0 0" end="1000 0 0"> <point at=".."/> ... </brep>  (box of the points)
//     <assembly id="1" name="CU1" type="castunit" main="101" secondaries="102 103"
//               subassemblies="2" position="C1"/>   type: castunit or assembly
//     <component id="500" name="Embed" children="103 104"/>
//   </objects>
//   <filters>                                   named selection filters (ModelObjectSelector.GetObjectsByFilterName)
//     <filter name="EMBEDS" ids="103 104"/>
//   </filters>
//   <drawings> ... </drawings>                  the drawings (written and read by the Drawing stand-in)
// </model>
//
// Parts: profile "H*W" with optional letters in front ("500*300", "RECT500*300", "PL20*300" -> height 500/20,
// width 300) or a single number for round profiles ("D500"); explicit height="" width="" attributes win.
// The box of a part: local x from start to end; local y (the height direction) = `up` made perpendicular to x
// (default: global Z; global X for vertical parts), turned about x by `rotation` (TOP 0 = default, BACK 90,
// BELOW 180, FRONT -90 degrees); local z = x * y (the width direction).
// depth: MIDDLE (default, y from -H/2 to H/2), FRONT (0..H), BEHIND (-H..0);
// plane: MIDDLE (default, z from -W/2 to W/2), LEFT (-W..0, left of start->end seen with y up), RIGHT (0..W).
// Report properties: LENGTH/PART_LENGTH, HEIGHT/PART_HEIGHT, WIDTH/PART_WIDTH, VOLUME, COG_X/Y/Z (global, volume
// weighted) are computed, as are NAME, PROFILE, MATERIAL, CLASS, ASSEMBLY_POS; any other name is read from the
// object's <report> elements, then from its <uda> elements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tekla.Structures
{
    internal static class ModelStore
    {
        private static readonly object Sync = new object();
        private static string loadedFolder;
        private static XDocument document;
        private static readonly List<XElement> transient = new List<XElement>();

        /// <summary>Raised (under the store's lock) after another model folder was loaded.</summary>
        internal static event Action Reloaded;

        /// <summary>The model folder named by DR001_MODEL when it holds model.xml, else null (not connected).</summary>
        public static string Folder
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("DR001_MODEL");
                if (string.IsNullOrWhiteSpace(value)) return null;
                try
                {
                    string folder = Path.GetFullPath(value.Trim());
                    if (folder.Length > 1) folder = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    return File.Exists(Path.Combine(folder, "model.xml")) ? folder : null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>model.xml of the connected model (loaded again whenever DR001_MODEL names another folder), or null.</summary>
        public static XDocument Document
        {
            get
            {
                string folder = Folder;
                if (folder == null) return null;
                lock (Sync)
                {
                    if (document == null || !string.Equals(folder, loadedFolder, StringComparison.Ordinal))
                    {
                        document = XDocument.Load(Path.Combine(folder, "model.xml"));
                        loadedFolder = folder;
                        transient.Clear();
                        Reloaded?.Invoke();
                    }
                    return document;
                }
            }
        }

        /// <summary>Writes Document back to model.xml of its folder.</summary>
        public static void Save()
        {
            lock (Sync)
            {
                if (document == null || loadedFolder == null) return;
                document.Save(Path.Combine(loadedFolder, "model.xml"));
            }
        }

        /// <summary>The value of an advanced option of model.xml, or null.</summary>
        public static string GetOption(string name)
        {
            XElement option = Document?.Root?.Element("options")?.Elements("option")
                .FirstOrDefault(o => (string)o.Attribute("name") == name);
            return (string)option?.Attribute("value");
        }

        /// <summary>All model object elements: those of &lt;objects&gt; and those inserted at run time.</summary>
        public static IEnumerable<XElement> Objects()
        {
            XDocument doc = Document;
            if (doc == null) return Enumerable.Empty<XElement>();
            IEnumerable<XElement> stored = doc.Root?.Element("objects")?.Elements() ?? Enumerable.Empty<XElement>();
            lock (Sync) return stored.Concat(transient.ToList()).ToList();
        }

        /// <summary>The model object element with this id, or null.</summary>
        public static XElement FindObject(int id)
        {
            return Objects().FirstOrDefault(e => (int?)e.Attribute("id") == id);
        }

        /// <summary>The object ids of a named selection filter, or null when there is no such filter.</summary>
        public static List<int> FilterIds(string name)
        {
            XElement filter = Document?.Root?.Element("filters")?.Elements("filter")
                .FirstOrDefault(f => string.Equals((string)f.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
            return filter == null ? null : ParseIds((string)filter.Attribute("ids"));
        }

        /// <summary>A new id, larger than every id in model.xml and among the inserted objects.</summary>
        public static int NewId()
        {
            XDocument doc = Document;
            if (doc == null) return 0;
            lock (Sync)
            {
                int max = doc.Descendants().Concat(transient)
                    .Select(e => int.TryParse((string)e.Attribute("id"), out int v) ? v : 0)
                    .DefaultIfEmpty(0).Max();
                return max + 1;
            }
        }

        /// <summary>Adds an object element to the in-memory model (not written to model.xml).</summary>
        public static void AddTransient(XElement element)
        {
            if (Document == null) return;
            lock (Sync) transient.Add(element);
        }

        /// <summary>Removes an object inserted at run time; false if it is not one.</summary>
        public static bool RemoveTransient(int id)
        {
            lock (Sync) return transient.RemoveAll(e => (int?)e.Attribute("id") == id) > 0;
        }

        /// <summary>Space-separated integers ("1 2 3"); empty for null.</summary>
        public static List<int> ParseIds(string text)
        {
            List<int> ids = new List<int>();
            if (string.IsNullOrWhiteSpace(text)) return ids;
            foreach (string part in text.Split(new[] { ' ', ',', ';', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                if (int.TryParse(part, out int id)) ids.Add(id);
            return ids;
        }
    }
}
