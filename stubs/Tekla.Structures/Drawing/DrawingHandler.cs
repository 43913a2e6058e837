// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): drawings.
//
// The drawings are the <drawings> element of model.xml (ModelStore.Document), written by hand:
//
//   <drawings>
//     <drawing name="TopViewDepth" type="castunit" of="100" selected="true" open="false">
//         type: castunit | assembly | singlepart (any other value: a drawing of no special kind);
//         of: the model id of the cast unit / assembly / part the drawing documents.
//       <view name="HTO" scale="20" origin="x y z" axisx="x y z" axisy="x y z"
//             displayorigin="x y z" displayaxisx="x y z" displayaxisy="x y z">
//           View and display coordinate systems in global model coordinates (display = view when omitted).
//           Everything inside a view is in VIEW coordinates: the local coordinates of the display system.
//         <box min="x y z" max="x y z"/>                    the restriction box
//         <part model="101" hiddenlines="true" ownhiddenlines="true"/>
//         <grid offset="0"><gridline label="A" start="x y z" end="x y z"/></grid>   start/end: the label points
//         <mark of="102" insertion="x y z" placing="leaderline|alongline|baseline|point" start="x y z" end="x y z"
//               frame="None" framecolor="Black">
//           <content type="AssemblyPosition" color="Black" value="E1"/>   (value is written by the stand-in)
//         </mark>
//         <text value="1250" point="x y z" placing=".." start=".." end=".." frame="Circle" preferredplacing="PointPlacing"/>
//         <symbol file="SYM" index="1" point="x y z" height="9" angle="90" color="Black" frame="None"/>
//         <dimset type="Absolute|Relative" placing="Free|Fixed" extensionline="No|Yes" mindistance="0"
//                 up="0 -1 0" distance="200" points="x y z; x y z; ...">
//           <dim start="x y z" end="x y z" up="0 -1 0" distance="200"/>   (derived from points when absent)
//         </dimset>
//         <curveddim type="Curved" curvedtype="Radial" placing="Free" distance="16" points="p1; p2; p3; p4; p5"/>
//       </view>
//     </drawing>
//   </drawings>
//
// Any drawing object may hold <uda name=".." value=".."/> children: its user properties.
// Insert, Modify, Delete and SetUserProperty change a working copy of the drawing; SaveActiveDrawing() writes the
// working copy of the active drawing back into model.xml (ModelStore.Save()); CloseActiveDrawing() drops it.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Tekla.Structures.Drawing
{
    public class DrawingHandler
    {
        public DrawingHandler() { }

        public bool GetConnectionStatus()
        {
            return ModelStore.Folder != null;
        }

        public DrawingEnumerator GetDrawings()
        {
            return new DrawingEnumerator(DrawingStore.Drawings());
        }

        public DrawingSelector GetDrawingSelector()
        {
            return new DrawingSelector();
        }

        /// <summary>The open drawing, or null.</summary>
        public Drawing GetActiveDrawing()
        {
            XElement active = DrawingStore.Active;
            return active == null ? null : Drawing.Create(active);
        }

        /// <summary>Opens the drawing; a drawing open before is closed without saving.</summary>
        public bool SetActiveDrawing(Drawing drawing, bool showDrawing)
        {
            return drawing != null && DrawingStore.Activate(drawing.Element);
        }

        public bool SaveActiveDrawing()
        {
            return DrawingStore.SaveActive();
        }

        public bool CloseActiveDrawing()
        {
            return DrawingStore.CloseActive();
        }
    }

    public class DrawingSelector
    {
        internal DrawingSelector() { }

        /// <summary>The drawings marked selected="true" in model.xml.</summary>
        public DrawingEnumerator GetSelected()
        {
            return new DrawingEnumerator(DrawingStore.Drawings().Where(d => DrawingXml.GetBool(d, "selected", false)));
        }
    }

    public class DrawingEnumerator
    {
        private readonly List<Drawing> drawings;
        private int index = -1;

        internal DrawingEnumerator(IEnumerable<XElement> elements)
        {
            drawings = elements.Select(Drawing.Create).ToList();
        }

        public Drawing Current
        {
            get { return index >= 0 && index < drawings.Count ? drawings[index] : null; }
        }

        public bool MoveNext()
        {
            if (index < drawings.Count) index++;
            return index < drawings.Count;
        }

        public int GetSize()
        {
            return drawings.Count;
        }
    }

    public class Drawing
    {
        /// <summary>The drawing's element in ModelStore.Document.</summary>
        internal readonly XElement Element;

        internal Drawing(XElement element)
        {
            Element = element;
        }

        internal static Drawing Create(XElement element)
        {
            switch ((string)element.Attribute("type"))
            {
                case "castunit": return new CastUnitDrawing(element);
                case "assembly": return new AssemblyDrawing(element);
                case "singlepart": return new SinglePartDrawing(element);
                default: return new Drawing(element);
            }
        }

        public string Name
        {
            get { return (string)Element.Attribute("name") ?? string.Empty; }
        }

        public Sheet GetSheet()
        {
            return new Sheet(this);
        }

        /// <summary>Views have no sheet position in the stand-in; only an open drawing can be arranged.</summary>
        public bool PlaceViews()
        {
            return DrawingStore.Active == Element;
        }

        /// <summary>The model object the drawing documents.</summary>
        internal Identifier Documented
        {
            get { return new Identifier((int?)Element.Attribute("of") ?? 0); }
        }
    }

    public class CastUnitDrawing : Drawing
    {
        internal CastUnitDrawing(XElement element) : base(element) { }

        public Identifier CastUnitIdentifier
        {
            get { return Documented; }
        }
    }

    public class AssemblyDrawing : Drawing
    {
        internal AssemblyDrawing(XElement element) : base(element) { }

        public Identifier AssemblyIdentifier
        {
            get { return Documented; }
        }
    }

    public class SinglePartDrawing : Drawing
    {
        internal SinglePartDrawing(XElement element) : base(element) { }

        public Identifier PartIdentifier
        {
            get { return Documented; }
        }
    }

    public class Sheet
    {
        private readonly Drawing drawing;

        internal Sheet(Drawing drawing)
        {
            this.drawing = drawing;
        }

        public DrawingObjectEnumerator GetViews()
        {
            XElement copy = DrawingStore.WorkingCopy(drawing.Element);
            return new DrawingObjectEnumerator(copy.Elements("view").Select(v => (DrawingObject)new View(v)));
        }
    }

    /// <summary>The open drawing and the working copies of the drawings of the current model.xml.</summary>
    internal static class DrawingStore
    {
        private static XDocument document;
        private static readonly Dictionary<XElement, XElement> workingCopies = new Dictionary<XElement, XElement>();
        private static XElement active;

        // Forgets everything when model.xml was (re)loaded; the drawing marked open="true" is then the open one.
        private static void Sync()
        {
            XDocument current = ModelStore.Document;
            if (current == document) return;
            document = current;
            workingCopies.Clear();
            active = DrawingElements().FirstOrDefault(d => DrawingXml.GetBool(d, "open", false));
        }

        private static IEnumerable<XElement> DrawingElements()
        {
            XElement drawings = document == null || document.Root == null ? null : document.Root.Element("drawings");
            return drawings == null ? Enumerable.Empty<XElement>() : drawings.Elements("drawing");
        }

        internal static List<XElement> Drawings()
        {
            Sync();
            return DrawingElements().ToList();
        }

        internal static XElement Active
        {
            get
            {
                Sync();
                return active;
            }
        }

        internal static XElement WorkingCopy(XElement drawing)
        {
            Sync();
            XElement copy;
            if (!workingCopies.TryGetValue(drawing, out copy))
            {
                copy = new XElement(drawing);
                StraightDimensionSet.AddMissingDimensions(copy);
                workingCopies[drawing] = copy;
            }
            return copy;
        }

        internal static bool Activate(XElement drawing)
        {
            Sync();
            if (drawing.Document != document) return false;
            if (active != null && active != drawing) workingCopies.Remove(active);
            active = drawing;
            return true;
        }

        internal static bool SaveActive()
        {
            Sync();
            if (active == null) return false;
            XElement copy = WorkingCopy(active);
            active.ReplaceAll(copy.Attributes(), copy.Nodes());
            ModelStore.Save();
            return true;
        }

        internal static bool CloseActive()
        {
            Sync();
            if (active == null) return false;
            workingCopies.Remove(active);
            active = null;
            return true;
        }
    }
}
