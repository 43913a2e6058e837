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

        [Fact]
        public void CurvedDimlinesDimensionsTheOuterAndInnerEdgeOfTheArchAndReplacesItsDimensionsOnARerun()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                for (int run = 0; run < 2; run++)
                {
                    model.Run(form, 0, "endLineToolStripButton");

                    XElement view = model.View("CurvedDimlines", "Frontview");
                    Assert.Equal(4, view.Elements("curveddim").Count());
                    XElement[] dims = SampleModel.Tagged(view, "curveddim").ToArray();
                    Assert.Equal(new[] { 16.0, 26.0, -16.0, -26.0 }, dims.Select(d => (double)d.Attribute("distance")));
                    foreach (XElement dim in dims)
                    {
                        double[][] points = Points(dim);
                        double edge = (double)dim.Attribute("distance") > 0 ? Radius + HalfHeight : Radius - HalfHeight;
                        Assert.All(points, p => Assert.Equal(edge, Math.Sqrt(Math.Pow(p[0] - CentreX, 2) + Math.Pow(p[1] - CentreY, 2)), 0.5));
                        Assert.InRange(points[3][0], -41.0, 41.0);
                        Assert.InRange(points[4][0], 5959.0, 6041.0);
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
                File.WriteAllText(Path.Combine(model.Attributes, "standard.curveddimlines"),
                    "NumberReferenceLineOuter=0\nNumberReferenceLineCenter=1\nNumberReferenceLineInner=0\n");
                model.Run(form, 0, "endLineToolStripButton");

                XElement dim = Assert.Single(SampleModel.Tagged(model.View("CurvedDimlines", "Frontview"), "curveddim"));
                Assert.Equal(16.0, (double)dim.Attribute("distance"));
                Assert.All(Points(dim), p => Assert.Equal(Radius, Math.Sqrt(Math.Pow(p[0] - CentreX, 2) + Math.Pow(p[1] - CentreY, 2)), 0.5));
            }
        }

        private static double[][] Points(XElement dim) =>
            ((string)dim.Attribute("points")).Split(';')
                .Select(p => p.Trim().Split(' ').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
    }
}
