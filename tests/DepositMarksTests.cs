/*
 * Runs the deposit marks tool from the main form on edited copies of the sample model and checks
 * the marks it leaves in the view. Each fact moves the embed or the old mark, or writes settings
 * lines, through the Run helper. It then reads back the new mark's content, placing, start and
 * end, and whether the old mark stays.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class DepositMarksTests
    {
        /// <summary>Runs DepositMarks from MainForm on a copy of the sample model, after the edits and with the settings lines given.</summary>
        private static XElement Run(Action<XDocument> edit, params string[] settings)
        {
            // The form is created before model.xml is overwritten with the edits. The settings
            // file is written only when lines are given, so an empty list leaves the sample's
            // settings as they are.
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                XDocument xml = model.Saved;
                edit?.Invoke(xml);
                xml.Save(Path.Combine(model.Folder, "model.xml"));
                if (settings.Length > 0)
                    File.WriteAllLines(Path.Combine(model.Attributes, "standard.depositmarks"), settings);
                model.Run(form, 0, "cutLineToolStripButton");
                // The view element stays readable after the sample model is disposed, because the
                // XML is already loaded in memory.
                return model.View("DepositMarks", "test");
            }
        }

        /// <summary>
        /// Finds the one element of that name whose id matches; elements without an id never match.
        /// </summary>
        private static XElement Element(XDocument xml, string name, int id) =>
            xml.Descendants(name).Single(e => (int?)e.Attribute("id") == id);

        /// <summary>
        /// The mark with no uda child is taken as the mark that was in the view before the run;
        /// Single fails unless there is exactly one.
        /// </summary>
        private static XElement OldMark(XElement view) => view.Elements("mark").Single(m => !m.Elements("uda").Any());

        [Fact]
        public void PlacesAnAssemblyPositionMarkOutsideTheEdgeTheEmbedCrosses()
        {
            XElement view = Run(null);

            XElement mark = SampleModel.Tagged(view, "mark").Single();
            Assert.Equal("E1", mark.Element("content").Attribute("value").Value);
            Assert.Equal("AssemblyPosition", mark.Element("content").Attribute("type").Value);
            Assert.Equal("alongline", (string)mark.Attribute("placing"));
            // edge y = -500, MarkBorderDistance 100, outwards and perpendicular to the edge
            Assert.Equal("1500 -600 0", (string)mark.Attribute("start"));
            // The end keeps x 1500 and lies further out than -600, so the mark points
            // perpendicular, away from the edge.
            Assert.Equal("1500", ((string)mark.Attribute("end")).Split(' ')[0]);
            Assert.True(double.Parse(((string)mark.Attribute("end")).Split(' ')[1]) < -600);
            // The old mark is left where it was.
            Assert.Equal("1500 -450 0", (string)OldMark(view).Attribute("start"));
        }

        [Theory]
        [InlineData("1000 59582.5 100", "2000 59617.5 100")] // 2 degrees off the edge, drawn left to right
        [InlineData("2000 59617.5 100", "1000 59582.5 100")] // and right to left
        [InlineData("1000 59600 180", "2000 59600 180")] // 80 above the outline's plane
        public void PlacesTheMarkParallelToTheEdgeAlongAParallelEmbed(string start, string end)
        {
            // The embed, beam 72, is laid along the edge's direction and the old mark is moved
            // onto it at (1500,-400). The new mark's start and end take the x of the embed's start
            // and end, so drawing the embed right to left swaps them.
            XElement view = Run(xml =>
            {
                Element(xml, "beam", 72).SetAttributeValue("start", start);
                Element(xml, "beam", 72).SetAttributeValue("end", end);
                xml.Descendants("drawing").Single(d => (string)d.Attribute("name") == "DepositMarks")
                    .Descendants("mark").Single().SetAttributeValue("start", "1500 -400 0");
            });

            // edge y = -500, MarkBorderDistance 100, beside the embed's ends
            XElement mark = SampleModel.Tagged(view, "mark").Single();
            Assert.Equal(start.Split(' ')[0] + " -600 0", (string)mark.Attribute("start"));
            Assert.Equal(end.Split(' ')[0] + " -600 0", (string)mark.Attribute("end"));
        }

        [Theory]
        [InlineData(200.0, 1)]
        [InlineData(100.0, 0)]
        public void PairsAMarkBesideTheEmbedOnlyWithinTheTolerance(double tolerance, int placed)
        {
            // the mark's start is 150 from the embed's end, not over the embed
            XElement view = Run(xml => xml.Descendants("drawing").Single(d => (string)d.Attribute("name") == "DepositMarks")
                .Descendants("mark").Single().SetAttributeValue("start", "1500 -150 0"),
                "PairMarkEmbedDistanceTolerance=" + tolerance.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // The mark lies 150 from the embed, so a tolerance of 200 pairs them and places one
            // new mark, while 100 places none; either way the old mark stays where it was.
            Assert.Equal(placed, SampleModel.Tagged(view, "mark").Count());
            Assert.Equal("1500 -150 0", (string)OldMark(view).Attribute("start"));
        }

        [Fact]
        public void DeleteMarksRemovesTheOldMark()
        {
            // With DeleteMarks set, only the new mark is left in the view.
            XElement view = Run(null, "DeleteMarks=True");

            Assert.Single(SampleModel.Tagged(view, "mark"));
            Assert.Single(view.Elements("mark"));
        }
    }
}
