/*
 * Runs drawing tools from MainForm against a SampleModel and checks the drawing XML that the model
 * holds afterwards. Some tests edit model.Saved and write it back to model.xml, or append lines to
 * an attribute file, before a toolbar button is run. Each test uses its own SampleModel inside a
 * using block, and the shared collection keeps these tests from running alongside others that use
 * the same state.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    /// <summary>The tools whose drawers are whole in the first commit: AbsDim, DimCOG, SymCastMoldside.</summary>
    [Collection("DR001 shared state")]
    public class CompleteToolsTests
    {
        /// <summary>
        /// Both cases expect 950: the old offset plus how far the old points lie from the girder,
        /// 700 + 250 below it and 800 + 150 left of it.
        /// </summary>
        [Theory]
        // below the girder, 700 below its minimum, beginning 1000 right of its start
        [InlineData("0 -1 0", 250, "1000 -700 0; 3000 -700 0; 6000 -700 0", 950)]
        // left of the girder, 800 left of its start, 100 above its minimum
        [InlineData("-1 0 0", 150, "-800 100 0; -800 300 0; -800 500 0", 950)]
        public void AbsDimRecreatesTheAbsoluteSetFromTheBeamMinimum(string up, double distance, string points, double newDistance)
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                XDocument xml = model.Saved;
                // The AbsDim drawing must hold exactly one dimset, or Single throws before the
                // run.
                XElement old = xml.Descendants("drawing").Single(d => (string)d.Attribute("name") == "AbsDim").Descendants("dimset").Single();
                old.SetAttributeValue("up", up);
                old.SetAttributeValue("distance", distance);
                old.SetAttributeValue("points", points);
                // The edited XML is written back to model.xml, so the run below reads the changed
                // set.
                xml.Save(Path.Combine(model.Folder, "model.xml"));
                model.Run(form, 0, "grindingDressingToolStripButton");

                XElement set = model.View("AbsDim", "B1").Elements("dimset").Single();
                Assert.Equal("Absolute", (string)set.Attribute("type"));
                // The new set keeps the old points in order, with one point, 0 0 -150, put in
                // front of them.
                Assert.Equal("0 0 -150; " + points, (string)set.Attribute("points"));
                Assert.Equal(newDistance, (double)set.Attribute("distance"));
            }
        }

        [Fact]
        public void DimCogPlacesSymbolAndCircledDistance()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                // Index 2 with this button is expected to act on the DimCOG drawing and its TOP
                // view.
                model.Run(form, 2, "paperSizeToolStripButton");

                XElement view = model.View("DimCOG", "TOP");
                Assert.Equal("3000 -150 0", (string)SampleModel.Tagged(view, "symbol").Single().Attribute("point"));
                XElement text = SampleModel.Tagged(view, "text").Single();
                Assert.Equal("3000", (string)text.Attribute("value"));
                // Only one text is expected, and it holds the 3000 of the symbol's x coordinate in
                // a circular frame.
                Assert.Equal("Circle", (string)text.Attribute("frame"));
            }
        }

        [Theory]
        [InlineData(null, false, "3000 209 0", "")]
        // the ends are outside by BorderDistanceAroundSide 100 + SymbolAroundSideHeight 7, the symbols 7 high
        [InlineData(null, true, "3000 209 0", "6107 0 0 7 90; -107 0 0 7 270")]
        // the view turned: the symbols at both ends stay half a turn apart
        [InlineData("0.8 -0.6 0", true, "2274.6 1967.2 0", "-85.6 -64.2 0 7 306.869898; 4885.6 3664.2 0 7 126.869898")]
        public void SymCastMoldsidePutsTheSymbolOutsideTheCastSide(string axisx, bool aroundElement, string castSide, string aroundSymbols)
        {
            using (SampleModel model = new SampleModel())
            {
                // The view axes are changed in model.xml before the form is made.
                if (axisx != null)
                {
                    XDocument xml = model.Saved;
                    XElement hto = xml.Descendants("drawing").Single(d => (string)d.Attribute("name") == "SymCastMoldside").Element("view");
                    hto.SetAttributeValue("axisx", axisx);
                    hto.SetAttributeValue("axisy", "0.6 0.8 0");
                    xml.Save(Path.Combine(model.Folder, "model.xml"));
                }
                MainForm form = model.Form();
                // The three settings are appended to the existing attribute file after the form
                // exists and before the run.
                if (aroundElement)
                    File.AppendAllLines(Path.Combine(model.Attributes, "CS_SymCastMoldSideDefs"),
                        new[] { "DrawMoldSideSymbolAroundElement=True", "SymbolAroundSideHeight=7", "BorderDistanceAroundSide=100" });
                model.Run(form, 0, "rebarHookToolStripButton");

                XElement[] symbols = SampleModel.Tagged(model.View("SymCastMoldside", "HTO"), "symbol").ToArray();
                Assert.Equal(castSide, (string)symbols.Single(s => (string)s.Attribute("file") == "SYM_1001").Attribute("point"));
                Assert.Equal(aroundSymbols, string.Join("; ", symbols.Where(s => (string)s.Attribute("file") == "SYM_1003")
                    .Select(s => s.Attribute("point").Value + " " + s.Attribute("height").Value + " " + s.Attribute("angle").Value)));
                // The count makes sure that no further symbols appear beyond SYM_1001 and the
                // SYM_1003 pair.
                Assert.Equal(aroundElement ? 3 : 1, symbols.Length);
            }
        }

        [Fact]
        public void DrawingOfTheWrongTypeIsRefusedAndLogged()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                XElement before = model.Saved.Descendants("drawing").Single(d => (string)d.Attribute("name") == "DimCOG");

                // The button of the SymCastMoldside test is run with index 2, the index that the
                // DimCOG test uses.
                model.Run(form, 2, "rebarHookToolStripButton");

                // The leading backslash is trimmed because Path.Combine drops the folder when its
                // second part starts with a separator.
                string log = File.ReadAllText(Path.Combine(model.Folder, StringTable.GetString(30169).TrimStart('\\')));
                Assert.Contains(StringTable.GetString(31180), log);
                // The DimCOG drawing taken before the run must be unchanged, compared node by
                // node.
                Assert.True(XNode.DeepEquals(before, model.Saved.Descendants("drawing").Single(d => (string)d.Attribute("name") == "DimCOG")));
            }
        }
    }
}
