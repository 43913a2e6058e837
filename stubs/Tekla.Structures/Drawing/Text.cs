// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): texts and symbols.
using System.Collections.Generic;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    /// <summary>A text: &lt;text value=".." point="x y z" placing=".." start=".." end=".." frame=".." preferredplacing=".."/&gt;.</summary>
    public class Text : DrawingObject
    {
        /// <summary>
        /// Text, position and placing are fixed at construction in this stub, unlike Tekla, where
        /// TextString, InsertionPoint and Placing are public properties that can be changed before
        /// Modify().
        /// </summary>
        private readonly Point insertionPoint;
        private readonly string textString;
        private readonly PlacingBase placing;

        public Text(ViewBase view, Point insertionPoint, string textString, PlacingBase placing)
            : this(view, insertionPoint, textString, placing, new TextAttributes()) { }

        public Text(ViewBase view, Point insertionPoint, string textString, TextAttributes attributes)
            : this(view, insertionPoint, textString, null, attributes) { }

        public Text(ViewBase view, Point insertionPoint, string textString, PlacingBase placing, TextAttributes attributes)
        {
            OwnerView = view as View;
            this.insertionPoint = insertionPoint;
            this.textString = textString ?? string.Empty;
            this.placing = placing;
            Attributes = attributes ?? new TextAttributes();
        }

        internal Text(XElement element)
        {
            insertionPoint = DrawingXml.GetPoint(element, "point") ?? new Point();
            textString = (string)element.Attribute("value") ?? string.Empty;
            placing = PlacingBase.Read(element);
            Attributes = new TextAttributes { Frame = Frame.Read(element) };
            string preferred = (string)element.Attribute("preferredplacing");
            if (preferred != null) Attributes.PreferredPlacing = new PreferredPlacingType(preferred);
        }

        public TextAttributes Attributes { get; private set; }

        internal override string Tag
        {
            get { return "text"; }
        }

        internal override void Write(XElement element)
        {
            element.SetAttributeValue("value", textString);
            DrawingXml.Set(element, "point", insertionPoint);
            PlacingBase.Write(placing, element);
            Attributes.Frame.Write(element);
            element.SetAttributeValue("preferredplacing", Attributes.PreferredPlacing == null ? null : Attributes.PreferredPlacing.Name);
        }

        public class TextAttributes
        {
            public TextAttributes()
            {
                Frame = new Frame(FrameTypes.None, DrawingColors.Black);
            }

            public Frame Frame { get; internal set; }

            public PreferredPlacingType PreferredPlacing { internal get; set; }

            /// <summary>
            /// Loads a text attribute file of the model's attributes folder (name or name + ".tx"; "key=value" lines;
            /// the key "frame" (None, Sharpened, Circle) is applied). False when the file is missing.
            /// </summary>
            public bool LoadAttributes(string attributesFile)
            {
                Dictionary<string, string> values = DrawingXml.ReadAttributeFile(attributesFile, ".tx");
                if (values == null) return false;
                string frame;
                FrameTypes type;
                // Unlike Tekla, which loads every setting of the file, only the frame type is
                // applied here; a frame name that does not parse is ignored, and the file still
                // counts as loaded.
                if (values.TryGetValue("frame", out frame) && System.Enum.TryParse(frame, true, out type)) Frame.Type = type;
                return true;
            }
        }
    }

    public class SymbolInfo
    {
        public SymbolInfo(string symbolFile, int symbolIndex)
        {
            SymbolFile = symbolFile;
            SymbolIndex = symbolIndex;
        }

        internal string SymbolFile { get; private set; }
        internal int SymbolIndex { get; private set; }
    }

    /// <summary>A symbol: &lt;symbol file="SYM" index="1" point="x y z" height=".." angle=".." color=".." frame=".."/&gt;.</summary>
    public class Symbol : DrawingObject
    {
        private readonly SymbolInfo symbolInfo;

        public Symbol(ViewBase view, Point insertionPoint, SymbolInfo symbolInfo)
        {
            OwnerView = view as View;
            InsertionPoint = insertionPoint;
            this.symbolInfo = symbolInfo;
            Attributes = new SymbolAttributes();
        }

        internal Symbol(XElement element)
        {
            InsertionPoint = DrawingXml.GetPoint(element, "point") ?? new Point();
            symbolInfo = new SymbolInfo((string)element.Attribute("file") ?? string.Empty, (int?)element.Attribute("index") ?? 0);
            Attributes = new SymbolAttributes
            {
                Height = DrawingXml.GetDouble(element, "height", 2.5),
                Angle = DrawingXml.GetDouble(element, "angle", 0.0),
                Color = DrawingXml.GetEnum(element, "color", DrawingColors.Black),
                Frame = Frame.Read(element)
            };
            string preferred = (string)element.Attribute("preferredplacing");
            if (preferred != null) Attributes.PreferredPlacing = new PreferredPlacingType(preferred);
        }

        public SymbolAttributes Attributes { get; private set; }
        /// <summary>
        /// The getter is internal in this stub, so callers outside the library cannot read the
        /// point, unlike Tekla, where InsertionPoint is public to read; the attribute getters below
        /// are internal in the same way.
        /// </summary>
        public Point InsertionPoint { internal get; set; }

        internal override string Tag
        {
            get { return "symbol"; }
        }

        internal override void Write(XElement element)
        {
            element.SetAttributeValue("file", symbolInfo.SymbolFile);
            element.SetAttributeValue("index", symbolInfo.SymbolIndex);
            DrawingXml.Set(element, "point", InsertionPoint);
            DrawingXml.Set(element, "height", Attributes.Height);
            DrawingXml.Set(element, "angle", Attributes.Angle);
            element.SetAttributeValue("color", Attributes.Color.ToString());
            Attributes.Frame.Write(element);
            element.SetAttributeValue("preferredplacing", Attributes.PreferredPlacing == null ? null : Attributes.PreferredPlacing.Name);
        }

        public class SymbolAttributes
        {
            internal SymbolAttributes()
            {
                Height = 2.5;
                Color = DrawingColors.Black;
                Frame = new Frame(FrameTypes.None, DrawingColors.Black);
            }

            /// <summary>In degrees.</summary>
            public double Angle { internal get; set; }
            public DrawingColors Color { internal get; set; }
            public Frame Frame { get; internal set; }
            /// <summary>Paper height in mm.</summary>
            public double Height { internal get; set; }
            public PreferredPlacingType PreferredPlacing { internal get; set; }
        }
    }
}
