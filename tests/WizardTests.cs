/*
 * Checks the wizard run and the saving of its file. The first test runs twice, with drawing
 * choices 2 and 0, and compares the W1 view against the TopViewDepth drawing; the second writes
 * lists to the wizard file and reads them back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class WizardTests
    {
        [Fact]
        public void WizardRunsTheListedToolWithItsFileOnTheListedDrawingOnly()
        {
            // Keeps the setting name from before the run and writes it back to TopViewDepthDefs in
            // finally, since that singleton outlives the test and later tests in the collection
            // would see whatever the runs left.
            string selected = DrawingDefinerDefBase.GetSettingName(StringTable.GetString(27157));
            try
            {
                using (SampleModel model = new SampleModel())
                {
                    MainForm form = model.Form();
                    model.Run(form, 2, "modelDefinitionToolStripButton");
                    model.Run(form, 0, "modelDefinitionToolStripButton");

                    XElement w1 = model.View("W1", "HTO");
                    // Takes the third space-separated value of the box minimum and compares it as
                    // text.
                    Assert.Equal("-50", w1.Element("box").Attribute("min").Value.Split(' ')[2]);
                    Assert.All(w1.Elements("part"), p => Assert.Equal("false", (string)p.Attribute("hiddenlines")));
                    XElement other = model.View("TopViewDepth", "HTO");
                    Assert.Equal("-1000", other.Element("box").Attribute("min").Value.Split(' ')[2]);
                    Assert.All(other.Elements("part"), p => Assert.Equal("true", (string)p.Attribute("hiddenlines")));
                    // Messages accumulates over both runs, so exactly one dialog was closed in
                    // all, with the text of string table entry 30063.
                    Assert.Equal(new[] { StringTable.GetString(30063) }, model.Messages);
                }
            }
            finally
            {
                TopViewDepthDefs.GetInstance().SettingName = selected;
            }
        }

        [Fact]
        public void SavedWizardFileIsReadBack()
        {
            using (SampleModel model = new SampleModel())
            {
                WizardDefs defs = WizardDefs.GetInstance();
                // Read first so that fields not set below hold the file's values when it is saved
                // again.
                defs.ReadFromFile();
                // Entries holding ';' and '; ' check that a separator inside a value survives the
                // save and read unchanged.
                defs.lstNameOfDrawing = new List<string> { "W1", "W2; W3" };
                defs.lstConfiguration = new List<string> { "a.topviewdepth", "b.dimtopview;c.dimcog" };
                defs.SaveToFile();

                defs.ReadFromFile();

                Assert.Equal(new[] { "W1", "W2; W3" }, defs.lstNameOfDrawing);
                Assert.Equal(new[] { "a.topviewdepth", "b.dimtopview;c.dimcog" }, defs.lstConfiguration);
            }
        }
    }
}
