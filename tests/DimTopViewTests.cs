/*
 * Runs the top view dimension tool from the main form on the sample model. It compares every
 * dimension set of the top view, written as direction, distance and points, with the expected
 * chains and total. A second fact writes a settings file that groups parts by name prefix and
 * checks the merged chain.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class DimTopViewTests
    {
        [Fact]
        public void DimTopViewDimensionsWidthSecondariesInsertChainsAndTotal()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                // The tool runs twice; the count check below shows the second run replaced the
                // first run's sets instead of adding to them.
                model.Run(form, 0, "directionToolStripButton");
                model.Run(form, 0, "directionToolStripButton");

                XElement view = model.View("DimTopView", "Topview");
                Assert.Equal(view.Elements("dimset").Count(), SampleModel.Tagged(view, "dimset").Count());
                // Chains along -y step 130 apart, starting at 300. Each runs from the corner 0
                // -150 -250 to 6000 150 250, and the last one, at 690, is the total with only
                // those two ends.
                Assert.Equal(new[]
                {
                    "-1 0 0 400: 0 150 250; 0 -150 250; 1000 100 450; 1000 -100 450; 2500 100 450; 2500 -100 450; 4000 100 450; 4000 -100 450",
                    "-1 0 0 100: 5000 50 0; 5000 150 0",
                    "0 -1 0 300: 0 -150 -250; 1000 -100 0; 1600 100 0; 6000 150 250",
                    "0 -1 0 430: 0 -150 -250; 2500 -100 0; 3100 100 0; 6000 150 250",
                    "0 -1 0 560: 0 -150 -250; 4000 -100 0; 4600 100 0; 6000 150 250",
                    "0 -1 0 690: 0 -150 -250; 6000 150 250",
                }, Sets(view));
            }
        }

        [Fact]
        public void ChainsGroupByPrefixSkipIgnoredPartsTakeMiddlesAndDropPointsNearTheEnds()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                // The file name comes from the string table. Its lines group parts by the prefix
                // CORBEL, ignore CORBEL-A, dimension CORBEL-B by its middle, and set a limit of
                // 1500.
                File.WriteAllLines(Path.Combine(model.Attributes, StringTable.GetString(27118)), new[]
                {
                    "PrefixForGroupingParts_Dim_00=CORBEL",
                    "IgnoreDimName_Dim_00=CORBEL-A",
                    "MiddleRefDim_Dim_00=CORBEL-B",
                    "NoDimLineIfDistanceSmallerThan=1500",
                });

                model.Run(form, 0, "directionToolStripButton");

                // The three chains merge into one. 2800 is the middle of 2500 and 3100, and 4600
                // lies 1400 from the end at 6000, under the 1500 limit. The total moves up to 430.
                Assert.Equal(new[]
                {
                    "0 -1 0 300: 0 -150 -250; 2800 0 0; 4000 -100 0; 6000 150 250",
                    "0 -1 0 430: 0 -150 -250; 6000 150 250",
                }, Sets(model.View("DimTopView", "Topview")).Where(s => s.StartsWith("0 -1 0")));
            }
        }

        /// <summary>
        /// Formats each set as "up distance: points" so that a whole set can be compared as one
        /// string.
        /// </summary>
        private static string[] Sets(XElement view) =>
            view.Elements("dimset").Select(d => (string)d.Attribute("up") + " " + (string)d.Attribute("distance") + ": " + (string)d.Attribute("points")).ToArray();
    }
}
