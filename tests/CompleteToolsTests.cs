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
        [Fact]
        public void AbsDimRecreatesTheAbsoluteSetFromTheBeamMinimum()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 0, "grindingDressingToolStripButton");

                XElement set = model.View("AbsDim", "B1").Elements("dimset").Single();
                Assert.Equal("Absolute", (string)set.Attribute("type"));
                Assert.Equal("0 0 -150; 500 0 0; 2000 0 0; 6000 0 0", (string)set.Attribute("points"));
            }
        }

        [Fact]
        public void DimCogPlacesSymbolAndCircledDistance()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 2, "paperSizeToolStripButton");

                XElement view = model.View("DimCOG", "TOP");
                Assert.Equal("3000 -150 0", (string)SampleModel.Tagged(view, "symbol").Single().Attribute("point"));
                XElement text = SampleModel.Tagged(view, "text").Single();
                Assert.Equal("3000", (string)text.Attribute("value"));
                Assert.Equal("Circle", (string)text.Attribute("frame"));
            }
        }

        [Fact]
        public void SymCastMoldsidePutsTheSymbolOutsideTheCastSide()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 0, "rebarHookToolStripButton");

                XElement symbol = SampleModel.Tagged(model.View("SymCastMoldside", "HTO"), "symbol").Single();
                Assert.Equal("SYM_1001", (string)symbol.Attribute("file"));
                Assert.Equal("3000 209 0", (string)symbol.Attribute("point"));
            }
        }

        [Fact]
        public void DrawingOfTheWrongTypeIsRefusedAndLogged()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                XElement before = model.Saved.Descendants("drawing").Single(d => (string)d.Attribute("name") == "DimCOG");

                model.Run(form, 2, "rebarHookToolStripButton");

                string log = File.ReadAllText(Path.Combine(model.Folder, StringTable.GetString(30169).TrimStart('\\')));
                Assert.Contains(StringTable.GetString(31180), log);
                Assert.True(XNode.DeepEquals(before, model.Saved.Descendants("drawing").Single(d => (string)d.Attribute("name") == "DimCOG")));
            }
        }
    }
}
