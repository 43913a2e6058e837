/*
 * Runs the curved dimension line tool from the main form on copies of the sample model and checks,
 * from the dimensions left in the saved view, that each line follows the outer, inner or reference
 * edge of the arch. For the theory, the arch is rebuilt from a given number of chords. Other facts
 * write settings files before the run to ask for centre lines only, or to give a secondary profile
 * its own list row.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class CurvedDimlinesTests
    {
        // The sample arch (part 1200) in view coordinates: centre of its arc, radius of its reference line, half its height.
        private const double CentreX = 3000.0, CentreY = -9539.392, Radius = 10000.0, HalfHeight = 150.0;

        // The sample arch, and the arch rebuilt as a 120 degree arc of radius 4500 in 10 chords of 12 degrees. The corners of
        // coarse chords stand off the arc; the outer search meets the outer face only at the joints, so the outer lines of the
        // wide arch reach from the first to the last joint (ends up to 442 from the ends of the arch).
        [Theory]
        [InlineData(Radius, 6000.0, 9, 41.0)]
        [InlineData(4500.0, 7794.229, 10, 442.0)]
        public void CurvedDimlinesDimensionsTheOuterAndInnerEdgeOfTheArchAndReplacesItsDimensionsOnARerun(double radius, double span, int chords, double ends)
        {
            using (SampleModel model = new SampleModel())
            {
                // half is half the arch's angle, for example asin(3000/10000) = 17.46 degrees for
                // the sample. A chord's face stands off the arc by up to
                // HalfHeight/cos(half/chords) - HalfHeight: for 10 chords of 12 degrees that is
                // 150/cos(6°) - 150 = 0.83, and adding 0.5 for rounding gives 1.33.
                double half = Math.Asin(span / 2.0 / radius), tolerance = HalfHeight / Math.Cos(half / chords) - HalfHeight + 0.5;
                XDocument doc = model.Saved;
                XElement arch = doc.Descendants("polybeam").Single(p => (int)p.Attribute("id") == 1200);
                arch.Elements("point").Remove();
                // The points run from angle -half to +half, so the arch starts at x 0 and ends at
                // x span, both at height 0. Its centre lies at (span/2, -radius*cos(half)), which
                // for the sample is (3000, -9539.392).
                for (int i = 0; i <= chords; i++)
                {
                    double a = half * (2.0 * i / chords - 1.0);
                    // Invariant formatting keeps the decimal point whatever the thread culture is.
                    arch.Add(new XElement("point", new XAttribute("at", FormattableString.Invariant($"{span / 2.0 + radius * Math.Sin(a):F3} 50000 {radius * (Math.Cos(a) - Math.Cos(half)):F3}"))));
                }
                doc.Save(Path.Combine(model.Folder, "model.xml"));
                MainForm form = model.Form();
                // There are two runs on the same form; the second must replace the first run's
                // dimensions, so the counts below hold both times.
                for (int run = 0; run < 2; run++)
                {
                    model.Run(form, 0, "endLineToolStripButton");

                    XElement view = model.View("CurvedDimlines", "Frontview");
                    // Every curveddim of the view is counted, so any left over from the first run
                    // would show up here.
                    Assert.Equal(4, view.Elements("curveddim").Count());
                    XElement[] dims = SampleModel.Tagged(view, "curveddim").ToArray();
                    // Positive distances are the outer lines and negative ones the inner lines, at
                    // 16 and 26 on each side.
                    Assert.Equal(new[] { 16.0, 26.0, -16.0, -26.0 }, dims.Select(d => (double)d.Attribute("distance")));
                    foreach (XElement dim in dims)
                    {
                        double[][] points = Points(dim);
                        // Every point must lie on the outer face (radius + 150) or the inner face
                        // (radius - 150) around the arc's centre, within the chord tolerance.
                        double edge = (double)dim.Attribute("distance") > 0 ? radius + HalfHeight : radius - HalfHeight;
                        Assert.All(points, p => Assert.Equal(edge, Math.Sqrt(Math.Pow(p[0] - span / 2.0, 2) + Math.Pow(p[1] + radius * Math.Cos(half), 2)), tolerance));
                        // The fourth and fifth points must come within ends of the arch's start at
                        // x 0 and its end at x span.
                        Assert.InRange(points[3][0], -ends, ends);
                        Assert.InRange(points[4][0], span - ends, span + ends);
                    }
                }
            }
        }

        [Fact]
        public void CurvedDimlinesDimensionsTheReferenceLineOfTheArchWhenCentreLinesAreAskedFor()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                // Asking for one centre line and no outer or inner line gives a single dimension
                // on the reference radius: 10000 around the sample's centre, within 0.5.
                File.WriteAllText(Path.Combine(model.Attributes, "standard.curveddimlines"),
                    "NumberReferenceLineOuter=0\nNumberReferenceLineCenter=1\nNumberReferenceLineInner=0\n");
                model.Run(form, 0, "endLineToolStripButton");

                XElement dim = Assert.Single(SampleModel.Tagged(model.View("CurvedDimlines", "Frontview"), "curveddim"));
                Assert.Equal(16.0, (double)dim.Attribute("distance"));
                Assert.All(Points(dim), p => Assert.Equal(Radius, Math.Sqrt(Math.Pow(p[0] - CentreX, 2) + Math.Pow(p[1] - CentreY, 2)), 0.5));
            }
        }

        [Fact]
        public void CurvedDimlinesTakesTheSettingsOfASecondaryProfileByItsName()
        {
            using (SampleModel model = new SampleModel())
            {
                // two straight beams of the one secondary profile name in the list; no lines asked for on them
                XDocument doc = model.Saved;
                // Beams 1210 and 1211, each 1000 long, start at x 1001 and 1002 at height 600;
                // they go into the model after the arch and into the view's part list.
                XElement view = doc.Descendants("drawing").Single(d => (string)d.Attribute("name") == "CurvedDimlines").Element("view");
                for (int id = 1210; id < 1212; id++)
                {
                    doc.Descendants("polybeam").Single().AddAfterSelf(new XElement("beam", new XAttribute("id", id), new XAttribute("name", "SEC"), new XAttribute("profile", "100*100"),
                        new XAttribute("material", "S235JR"), new XAttribute("start", $"{id - 209} 50000 600"), new XAttribute("end", $"{id + 791} 50000 600")));
                    view.Add(new XElement("part", new XAttribute("model", id)));
                }
                doc.Save(Path.Combine(model.Folder, "model.xml"));
                // Row 00 of the list gives the profile name SEC its own settings with no lines
                // asked for. The run must then raise no exception and still leave only the arch's
                // four dimensions.
                File.WriteAllLines(Path.Combine(model.Attributes, "standard.curveddimlines"), new[] { "lstNameSecondaryProfile00=SEC", "lstNumberReferenceLineOuter00=0",
                    "lstNumberReferenceLineCenter00=0", "lstNumberReferenceLineInner00=0", "lstDimLineSetting00=", "lstStartDistanceVerticalDimensionLineLeft00=16",
                    "lstStepDistanceHorizontalDimensionLine00=10" });
                model.Run(model.Form(), 0, "endLineToolStripButton");

                Assert.Equal(0, DrawTools.Core.Logger.GetInstance().NumberExceptions);
                Assert.Equal(4, SampleModel.Tagged(model.View("CurvedDimlines", "Frontview"), "curveddim").Count());
            }
        }

        /// <summary>
        /// Splits the points attribute "x y z; x y z; ..." into arrays of three doubles, read with
        /// the invariant culture.
        /// </summary>
        private static double[][] Points(XElement dim) =>
            ((string)dim.Attribute("points")).Split(';')
                .Select(p => p.Trim().Split(' ').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
    }
}
