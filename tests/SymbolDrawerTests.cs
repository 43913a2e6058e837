/*
 * Checks the symbol tools through the main window, on a fresh model copy per test, by comparing
 * the tagged symbols of one view after each run. Symbols turns each symbol into sortable text, so
 * the order in the saved file does not matter.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which is needed because each SampleModel
    /// sets the process-wide DR001_MODEL variable.
    /// </summary>
    [Collection("DR001 shared state")]
    public class SymbolDrawerTests
    {
        /// <summary>
        /// Formats file@index point hheight, so a symbol with file Pfeil, index 1, point 2000 0 0
        /// and height 6 gives Pfeil@1 2000 0 0 h6; sorting makes arrays comparable whatever the
        /// file's order.
        /// </summary>
        private static string[] Symbols(XElement view) =>
            SampleModel.Tagged(view, "symbol").Select(s => $"{s.Attribute("file").Value}@{s.Attribute("index").Value} {s.Attribute("point").Value} h{s.Attribute("height").Value}").OrderBy(s => s).ToArray();

        [Fact]
        public void CreateSymbolsMarksTheCastAndMoldSidesWhereTheEmbedPiercesTheElementAndReplacesThemOnARerun()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 0, "invisibleLinesToolStripButton");
                string[] first = Symbols(model.View("CreateSymbols", "Assembly_A,Single_A"));
                // A second run on the same form must replace the symbols rather than add to them,
                // otherwise the last assert would see each symbol twice.
                model.Run(form, 0, "invisibleLinesToolStripButton");

                // the embed at x = 2000 pierces the top face (view y = 500, cast side) and the bottom face (y = 0, mold side)
                Assert.Equal(new[] { "Pfeil@1 2000 0 0 h6", "Punkt Gerade@1 2000 500 0 h6" }, first);
                Assert.Equal(first, Symbols(model.View("CreateSymbols", "Assembly_A,Single_A")));
            }
        }

        [Theory]
        [InlineData(false, "SYMBOL@1 0 -8000 0 h7", "-8000")]
        // seen from above, the first pile raked to its foot at x = 500
        [InlineData(true, "SYMBOL@1 500 0 0 h7", "0")]
        public void SymFoundationPilesMarksTheLowerEndOfEachPileWithTheSymbolOfItsProfile(bool plan, string raked, string y)
        {
            using (SampleModel model = new SampleModel())
            {
                if (plan)
                {
                    // Sets the view's y axis to 0 1 0 and moves the end of beam 81, then saves
                    // before the form is opened so the run reads the edited model.
                    XDocument xml = model.Saved;
                    xml.Descendants("view").Single(v => (string)v.Attribute("name") == "ELEVATIONVIEW").SetAttributeValue("axisy", "0 1 0");
                    xml.Descendants("beam").Single(b => (string)b.Attribute("id") == "81").SetAttributeValue("end", "500 70000 -8000");
                    xml.Save(Path.Combine(model.Folder, "model.xml"));
                }
                MainForm form = model.Form();
                model.Run(form, 0, "stampToolStripButton");

                // height = profile height / view scale 50; KASS_400 has no symbol in the list
                Assert.Equal(new[] { raked, $"SYMBOL@2 3000 {y} 0 h7", $"SYMBOL_UND@1 6000 {y} 0 h8" },
                    Symbols(model.View("SymFoundationPiles", "ELEVATIONVIEW")));
            }
        }
    }
}
