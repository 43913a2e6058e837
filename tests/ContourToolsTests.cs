/*
 * Runs the grid, view setting and concrete contour tools through MainForm on a SampleModel and
 * checks the resulting views of the drawings: their scales, grid and box values, and the points of
 * their dimension sets. Two helpers turn dimsets into sorted values, so the assertions do not
 * depend on the order in which sets or points were written.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class ContourToolsTests
    {
        /// <summary>
        /// Takes the x of each "x y z" point of the semicolon-separated points attribute and sorts
        /// them ascending.
        /// </summary>
        private static double[] Xs(XElement dimset) =>
            ((string)dimset.Attribute("points")).Split(';').Select(p => double.Parse(p.Trim().Split(' ')[0])).OrderBy(x => x).ToArray();

        [Fact]
        public void GridDimDimensionsTheGridLinesAndTheBeamEnds()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 0, "topRightDirectionToolStripButton");

                XElement view = model.View("GridDim", "Frontview");
                Assert.Equal("15", (string)view.Element("grid").Attribute("offset"));
                Assert.Equal("-500 -500 -500", (string)view.Element("box").Attribute("min"));
                XElement[] sets = view.Elements("dimset").ToArray();
                Assert.Equal(2, sets.Length);
                // The set with up 0 -1 0 must hold exactly these five x positions.
                Assert.Equal(new[] { 0.0, 1000, 4000, 6000, 7000 }, Xs(sets.Single(s => (string)s.Attribute("up") == "0 -1 0")));
                // Only the number of points of the other set is checked.
                Assert.Equal(3, ((string)sets.Single(s => (string)s.Attribute("up") == "-1 0 0").Attribute("points")).Split(';').Length);
            }
        }

        [Fact]
        public void LoadViewSettingLoadsTheViewAttributeFile()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 0, "numbersToolStripButton");

                // Both views are checked after a single run of the button.
                Assert.Equal("25", (string)model.View("LoadViewSetting", "Frontview").Attribute("scale"));
                Assert.Equal("20", (string)model.View("TopViewDepth", "HTO").Attribute("scale"));
            }
        }

        /// <summary>
        /// Picks the Frontview sets of DimConcreteView that carry a uda whose value is the mode and
        /// that have the given up vector, and returns their points strings sorted.
        /// </summary>
        private static string[] SetsOf(SampleModel model, string mode, string up) =>
            model.View("DimConcreteView", "Frontview").Elements("dimset")
                .Where(s => s.Elements("uda").Any(u => (string)u.Attribute("value") == mode) && (string)s.Attribute("up") == up)
                .Select(s => (string)s.Attribute("points")).OrderBy(p => p).ToArray();

        [Fact]
        public void DimConcreteViewsDimensionContourAndPartsAndReplaceTheirOwnSetsOnARerun()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                model.Run(form, 0, "stairTreadTopToolStripButton", "stairTreadRearEdgeToolStripButton");
                // The second identical run must leave the same sets, so any sets it added next to
                // the first run's would break the exact arrays below.
                model.Run(form, 0, "stairTreadTopToolStripButton", "stairTreadRearEdgeToolStripButton");

                foreach (string mode in new[] { "DimConcreteView1", "DimConcreteView2" })
                {
                    Assert.Equal(new[] { "0 0 0; 1000 480 0; 1400 500 0; 2975 100 0; 3025 400 0; 6000 0 0", "0 0 0; 6000 0 0" }, SetsOf(model, mode, "0 -1 0"));
                    Assert.Equal(new[] { "0 0 0; 0 500 0", "0 0 0; 2975 100 0; 3025 400 0; 0 500 0" }, SetsOf(model, mode, "-1 0 0"));
                }
                // The TopViewDepth HTO view must get no dimset from these two buttons.
                Assert.Empty(model.View("TopViewDepth", "HTO").Elements("dimset"));
            }
        }

        [Fact]
        public void DimConcreteViewNameListsIgnoreAndTakeMiddlesAndDropPointsNearTheEnds()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                string file = Path.Combine(model.Attributes, "standard.dimconcreteview");
                // The file is read right after this click, so the click must leave
                // standard.dimconcreteview in the attributes folder.
                MainFormTests.MouseDown(MainFormTests.RightClick(form, "stairTreadTopToolStripButton").Single(i => i.Text == "standard.dimconcreteview"), MouseButtons.Right);
                // Totals are turned off and one entry is added to each of the two lists.
                File.WriteAllLines(file, File.ReadAllLines(file).Select(l => l.Replace("drawDimlinesTotal=True", "drawDimlinesTotal=False"))
                    .Concat(new[] { "lstDimIgnore00=SLEEVE", "lstDimMiddleRef00=PLATE" }));
                model.Run(form, 0, "stairTreadTopToolStripButton");

                // 1200 490 is the midpoint of 1000 480 and 1400 500 from the full run, the points
                // 2975 100 and 3025 400 are gone, and the 0 0 0; 6000 0 0 total is gone.
                Assert.Equal(new[] { "0 0 0; 1200 490 0; 6000 0 0" }, SetsOf(model, "DimConcreteView1", "0 -1 0"));
                Assert.Empty(SetsOf(model, "DimConcreteView1", "-1 0 0"));
            }
        }
    }
}
