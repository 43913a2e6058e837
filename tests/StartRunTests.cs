using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class StartRunTests
    {
        /// <summary>
        /// The third value of the box's min point, the view depth, e.g. "0 0 -1000" gives "-1000".
        /// </summary>
        private static string Depth(SampleModel model, string drawing) =>
            model.View(drawing, "HTO").Element("box").Attribute("min").Value.Split(' ')[2];

        [Fact]
        public void StartRunsTheCheckedToolOverTheChosenDrawingsAndWritesTheLog()
        {
            using (SampleModel model = new SampleModel())
            {
                MainForm form = model.Form();
                string modelFile = Path.Combine(model.Folder, "model.xml");
                ToolStripStatusLabel status = SampleModel.Field<ToolStripStatusLabel>(form, "statusLabelSetMessages");

                // A run on choice 2 ends with status 30432 + 30456 and leaves TopViewDepth at
                // -1000.
                model.Run(form, 2, "dimensionToolStripButton");
                Assert.Equal(StringTable.GetString(30432) + StringTable.GetString(30456), status.Text);
                Assert.Equal("-1000", Depth(model, "TopViewDepth"));

                string before = File.ReadAllText(modelFile);
                string otherBox = model.View("DimTopView", "Topview").Element("box").ToString();
                // A one-shot handler: the first status change unchecks start, which cancels the
                // run, and then removes itself.
                EventHandler stop = null;
                stop = (s, e) =>
                {
                    status.TextChanged -= stop;
                    SampleModel.Field<ToolStripButton>(form, "startToolStripButton").Checked = false;
                };
                status.TextChanged += stop;
                model.Run(form, 0, "dimensionToolStripButton");
                // A cancelled run must leave the model file byte for byte unchanged.
                Assert.Equal(before, File.ReadAllText(modelFile));

                model.Run(form, 0, "dimensionToolStripButton");
                Assert.Equal(StringTable.GetString(30432) + StringTable.GetString(30441), status.Text);
                Assert.Equal("-150", Depth(model, "TopViewDepth"));
                Assert.All(model.View("TopViewDepth", "HTO").Elements("part"), p => Assert.Equal("false", (string)p.Attribute("hiddenlines")));
                Assert.Equal("-150", Depth(model, "W1"));
                // Another drawing's view keeps its box.
                Assert.Equal(otherBox, model.View("DimTopView", "Topview").Element("box").ToString());
                string log = File.ReadAllText(model.Folder + StringTable.GetString(30169));
                // The log has one "Drawing: " line per drawing in the model.
                Assert.Equal(model.Saved.Descendants("drawing").Count(), log.Split('\n').Count(l => l.StartsWith("Drawing: ")));
                Assert.Empty(model.Messages);

                ToolStripItem open = MainFormTests.RightClick(form, "startToolStripButton").Single();
                Assert.Equal(StringTable.GetString(30127), open.Text);
                // While the log exists, opening it fails with native error 5, wrapped by the
                // reflection call.
                Exception opened = Assert.Throws<TargetInvocationException>(() => MainFormTests.MouseDown(open, MouseButtons.Left)).InnerException;
                Assert.Equal(5, Assert.IsType<Win32Exception>(opened).NativeErrorCode);
                File.Delete(model.Folder + StringTable.GetString(30169));
                // Once the log is deleted, the same click throws nothing.
                MainFormTests.MouseDown(open, MouseButtons.Left);
            }
        }

        [Fact]
        public void EachRefusalShowsItsMessageAndChangesNothing()
        {
            using (SampleModel model = new SampleModel())
            {
                string modelFile = Path.Combine(model.Folder, "model.xml");
                XDocument xml = model.Saved;
                // Every drawing is unselected and closed, so each of the four runs below must be
                // refused.
                foreach (XElement drawing in xml.Descendants("drawing"))
                {
                    drawing.SetAttributeValue("selected", "false");
                    drawing.SetAttributeValue("open", "false");
                }
                xml.Save(modelFile);
                string before = File.ReadAllText(modelFile);

                MainForm form = model.Form();
                // No tool is checked.
                model.Run(form, 0);
                model.Run(form, 1, "dimensionToolStripButton");
                model.Run(form, 2, "dimensionToolStripButton");
                model.Run(form, 2, "modelDefinitionToolStripButton");
                // The refusals leave start unchecked.
                Assert.False(SampleModel.Field<ToolStripButton>(form, "startToolStripButton").Checked);

                // One message per run, in the order of the runs.
                Assert.Equal(new[] { StringTable.GetString(30336), StringTable.GetString(30382), StringTable.GetString(29970), StringTable.GetString(29970) + StringTable.GetString(30063) }, model.Messages);
                Assert.Equal(before, File.ReadAllText(modelFile));
                // A refused run writes no log.
                Assert.False(File.Exists(model.Folder + StringTable.GetString(30169)));
            }
        }
    }
}
