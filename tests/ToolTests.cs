using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class ToolTests
    {
        [Fact]
        public void TopViewDepthSetsTheDepthAndHidesHiddenLines()
        {
            using (SampleModel model = new SampleModel())
            using (MainForm form = new MainForm())
            {
                model.Run(form, 0, "dimensionToolStripButton");

                XElement view = model.View("TopViewDepth", "HTO");
                Assert.Equal("-150", view.Element("box").Attribute("min").Value.Split(' ')[2]);
                Assert.All(view.Elements("part"), p => Assert.Equal("false", (string)p.Attribute("hiddenlines")));
            }
        }
    }
}
