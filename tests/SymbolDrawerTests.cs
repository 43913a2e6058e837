using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class SymbolDrawerTests
    {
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
                model.Run(form, 0, "invisibleLinesToolStripButton");

                // the embed at x = 2000 pierces the top face (view y = 500, cast side) and the bottom face (y = 0, mold side)
                Assert.Equal(new[] { "Pfeil@1 2000 0 0 h6", "Punkt Gerade@1 2000 500 0 h6" }, first);
                Assert.Equal(first, Symbols(model.View("CreateSymbols", "Assembly_A,Single_A")));
            }
        }

        [Fact]
        public void SymFoundationPilesMarksTheLowerEndOfEachPileWithTheSymbolOfItsProfile()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 0, "stampToolStripButton");

                // height = profile height / view scale 50; KASS_400 has no symbol in the list
                Assert.Equal(new[] { "SYMBOL@1 0 -8000 0 h7", "SYMBOL@2 3000 -8000 0 h7", "SYMBOL_UND@1 6000 -8000 0 h8" },
                    Symbols(model.View("SymFoundationPiles", "ELEVATIONVIEW")));
            }
        }
    }
}
