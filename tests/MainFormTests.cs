/*
 * Drives the main form through reflection to check what it keeps between runs: window options
 * saved to the program's config file both on close and when the model goes away, a corrupt config
 * file rebuilt, the tool's context menu of settings files, localized text, the help page shown by
 * an external viewer, and the refusal to start without a licence. Private fields and handlers are
 * reached by name. The facts restore the config file, selected setting, environment variables and
 * files they change.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace DrawTools.Tests
{
    [Collection("DR001 shared state")]
    public class MainFormTests
    {
        /// <summary>
        /// This is the folder of the built assembly; the config, localization, help and licence
        /// files are looked for beside it.
        /// </summary>
        private static readonly string ProgramFolder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        private static string ConfigFile => Path.Combine(ProgramFolder, DefaultSetting.GetInstance().DefSettingFilename);

        private static string ShippedConfigFile
        {
            get
            {
                // Walks up from the program folder until it finds a folder that contains src; the
                // config file there is copied over the program's copy to reset it.
                string folder = ProgramFolder;
                while (!Directory.Exists(Path.Combine(folder, "src")))
                    folder = Path.GetDirectoryName(folder);
                return Path.Combine(folder, "src", DefaultSetting.GetInstance().DefSettingFilename);
            }
        }

        private static T Field<T>(object owner, string name) => SampleModel.Field<T>(owner, name);

        private static XElement UserRole() =>
            XDocument.Load(ConfigFile).Descendants("add").Single(a => (string)a.Attribute("UserRole") == DrawTools.Core.Session.GetTeklaActiveSessionRoleName());

        /// <summary>Right-clicks a button of the tool bar with the mouse on it; gives the entries of the context menu.</summary>
        internal static ToolStripItem[] RightClick(MainForm form, string button)
        {
            ToolStripItem item = Field<ToolStripItem>(form, button);
            // The cursor is put on the button's centre, then the form's private mouse-down handler
            // is called with a right click; the start button has a handler of its own.
            Cursor.Position = item.Owner.PointToScreen(new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2));
            string handler = button == "startToolStripButton" ? "OnStartToolStripButtonMouseDown" : "OnToolStripButtonMouseDown";
            typeof(MainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { item, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
            ContextMenuStrip menu = Field<ContextMenuStrip>(form, "contextMenuStrip1");
            // The menu is closed at once so it is not left open, and its items stay readable after
            // closing.
            menu.Close();
            return menu.Items.Cast<ToolStripItem>().ToArray();
        }

        /// <summary>
        /// Calls ToolStripItem's protected OnMouseDown with the given button, as a click on a menu
        /// entry would.
        /// </summary>
        internal static void MouseDown(ToolStripItem item, MouseButtons button) =>
            typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });

        [Fact]
        public void TheWindowKeepsItsSettingsWhenClosedAndWhenTeklaStructuresExits()
        {
            // The fact starts from the shipped config, so the first form reads the shipped
            // options; finally copies the shipped file back.
            File.Copy(ShippedConfigFile, ConfigFile, true);
            try
            {
                // With DR001_MODEL cleared, the form opens without the sample model, and the
                // status label shows string 29756; it no longer shows that text once the model is
                // open.
                Environment.SetEnvironmentVariable("DR001_MODEL", null);
                using (MainForm form = new MainForm())
                {
                    Assert.Equal(StringTable.GetString(29756), Field<ToolStripStatusLabel>(form, "statusLabelSetMessages").Text);
                    Assert.Equal(2, Field<ToolStripComboBox>(form, "driverComboBox").SelectedIndex);
                    Assert.False(Field<ToolStripButton>(form, "dimensionToolStripButton").Checked);
                    form.Show();
                    Field<ToolStripButton>(form, "dimensionToolStripButton").Checked = true;
                    Field<ToolStripComboBox>(form, "driverComboBox").SelectedIndex = 0;
                    form.Close();
                }
                XElement role = UserRole();
                // Closing wrote the options, including the checked button, and the chosen index 0
                // into this role's entry.
                Assert.Equal("00100000000000", (string)role.Attribute("Options"));
                Assert.Equal("0", (string)role.Attribute("WhichDrawings"));

                // The value is changed on disk so the next form shows that it reads WhichDrawings
                // back as index 1.
                role.SetAttributeValue("WhichDrawings", "1");
                role.Document.Save(ConfigFile);
                using (SampleModel model = new SampleModel())
                {
                    // The form has no using block: deleting the model file below must close and
                    // dispose it.
                    MainForm form = new MainForm();
                    Assert.True(Field<ToolStripButton>(form, "dimensionToolStripButton").Checked);
                    Assert.Equal(1, Field<ToolStripComboBox>(form, "driverComboBox").SelectedIndex);
                    Assert.NotEqual(StringTable.GetString(29756), Field<ToolStripStatusLabel>(form, "statusLabelSetMessages").Text);
                    form.Show();
                    int uiThread = Thread.CurrentThread.ManagedThreadId, closingThread = 0;
                    // Records which thread runs FormClosing, to check that the close runs on the
                    // UI thread.
                    form.FormClosing += (s, e) => closingThread = Thread.CurrentThread.ManagedThreadId;
                    Field<ToolStripComboBox>(form, "driverComboBox").SelectedIndex = 2;

                    // Once model.xml is deleted, the form must close itself; the loop pumps
                    // messages for up to 5 seconds (250 × 20 ms) until the form is disposed.
                    File.Delete(Path.Combine(model.Folder, "model.xml"));
                    for (int i = 0; i < 250 && !form.IsDisposed; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    Assert.True(form.IsDisposed);
                    Assert.Equal(uiThread, closingThread);
                    // The index set just before the exit, 2, was saved on this path too.
                    Assert.Equal("2", (string)UserRole().Attribute("WhichDrawings"));
                }
            }
            finally
            {
                File.Copy(ShippedConfigFile, ConfigFile, true);
            }
        }

        [Fact]
        public void ACorruptSettingsFileIsRebuiltOnItsFirstOpen()
        {
            string file = Path.Combine(Path.GetTempPath(), "dr001-" + Guid.NewGuid().ToString("N") + ".config");
            // The XML is truncated. The first open reports failure and rebuilds the file, so a
            // second open of the same path succeeds.
            File.WriteAllText(file, "<configuration><appSettings><add key=");
            try
            {
                Assert.False(new BaseSettingConfigurationHandler().OpenConfiguration(file));
                Assert.True(new BaseSettingConfigurationHandler().OpenConfiguration(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ToolMenuListsSelectsAndWritesTheSettingsFilesOfTheTool()
        {
            using (SampleModel model = new SampleModel())
            {
                string firm = Path.Combine(model.Folder, "firm");
                Directory.CreateDirectory(firm);
                // a.topviewdepth and f.topviewdepth go into the folder named by XS_FIRM, and
                // another f.topviewdepth goes into the one named by XS_ENVIRONMENT.
                File.WriteAllText(Path.Combine(firm, "f.topviewdepth"), "");
                File.WriteAllText(Path.Combine(firm, "a.topviewdepth"), "");
                // the environment's copy of f.topviewdepth gives way to the firm's
                string environment = Directory.CreateDirectory(Path.Combine(model.Folder, "environment")).FullName;
                File.WriteAllText(Path.Combine(environment, "f.topviewdepth"), "");
                XDocument xml = model.Saved;
                xml.Root.AddFirst(new XElement("options", new XElement("option", new XAttribute("name", "XS_FIRM"), new XAttribute("value", firm)),
                    new XElement("option", new XAttribute("name", "XS_ENVIRONMENT"), new XAttribute("value", environment))));
                xml.Save(Path.Combine(model.Folder, "model.xml"));
                // Menu entries are named by full path, with the attributes folder written with
                // backslashes; the comparison ignores order.
                string attributes = model.Folder + @"\attributes\";
                // The selected setting is saved here and restored in finally, because the
                // definitions object is shared with other facts.
                string selected = DrawingDefinerDefBase.GetSettingName("topviewdepth");
                try
                {
                    MainForm form = model.Form();
                    ToolStripItem[] items = RightClick(form, "dimensionToolStripButton");
                    // There are three entries: two from attributes and the firm's f, with the
                    // environment's f left out.
                    Assert.Equal(new[] { attributes + "a.topviewdepth", attributes + "standard.topviewdepth", firm + @"\f.topviewdepth" }.OrderBy(n => n),
                        items.Select(i => i.Name).OrderBy(n => n));
                    Assert.DoesNotContain(items, i => i.BackColor == Color.LightBlue);

                    // A left mouse-down on an entry selects it as the tool's setting, and the next
                    // menu highlights it in light blue.
                    MouseDown(items.Single(i => i.Text == "a.topviewdepth"), MouseButtons.Left);
                    Assert.Equal(attributes + "a.topviewdepth", DrawingDefinerDefBase.GetSettingName("topviewdepth"));
                    items = RightClick(form, "dimensionToolStripButton");
                    Assert.Equal(new[] { "a.topviewdepth" }, items.Where(i => i.BackColor == Color.LightBlue).Select(i => i.Text));

                    // A right mouse-down on an entry writes the tool's current values into that
                    // file in this key order, without adding a menu entry.
                    MouseDown(items.Single(i => i.Text == "standard.topviewdepth"), MouseButtons.Right);
                    Assert.Equal(new[] { "ProgramName", "VersionNumber", "TopViewDepthValue", "NameOfTopView", "HideParts", "SetTopViewDepthUp", "DepthUpValue" },
                        File.ReadAllLines(Path.Combine(model.Attributes, "standard.topviewdepth")).Select(l => l.Split('=')[0]));
                    Assert.Equal(3, RightClick(form, "dimensionToolStripButton").Length);
                }
                finally
                {
                    // TopViewDepthDefs is a singleton; putting its setting name back keeps the
                    // left-click choice from reaching later facts.
                    TopViewDepthDefs.GetInstance().SettingName = selected;
                }
            }
        }

        [Fact]
        public void HelpAndLocalizationComeFromFilesBesideTheProgram()
        {
            // A localization file beside the program renames button1. The viewer is a shell script
            // that writes its first argument into a .shown file next to itself.
            string localization = Path.Combine(ProgramFolder, StringTable.GetString(29800));
            string viewer = Path.Combine(Path.GetTempPath(), "dr001-viewer-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(localization, "<Localization><Text Name=\"button1\">Hilfe</Text></Localization>");
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > \"$0.shown\"\n");
            // chmod makes the script executable, and MONO_HELP_VIEWER names it as the program that
            // opens the help page.
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            try
            {
                using (MainForm form = new MainForm())
                {
                    form.Show();
                    Assert.Equal("Hilfe", Field<Button>(form, "button1").Text);
                    Field<Button>(form, "button1").PerformClick();
                }
                // The viewer runs in a separate process, so this waits up to 5 seconds for it to
                // write the path.
                for (int i = 0; i < 250 && !(File.Exists(viewer + ".shown") && new FileInfo(viewer + ".shown").Length > 0); i++)
                    Thread.Sleep(20);
                string shown = File.ReadAllText(viewer + ".shown").Trim();
                // The help page is DR001.html beside the program, and it contains the program's
                // heading.
                Assert.Equal(Path.Combine(ProgramFolder, "DR001.html"), shown);
                Assert.Contains("<h1>Drawing Definer (DR001)</h1>", File.ReadAllText(shown));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
                File.Delete(localization);
                File.Delete(viewer);
                File.Delete(viewer + ".shown");
            }
        }

        [Fact]
        public void TheStartWithoutALicenceIsRefused()
        {
            // The licence file named by string 31124 must be absent beside the program, so that
            // the refusal below is the expected one.
            string licence = Path.Combine(ProgramFolder, StringTable.GetString(31124) + ".lic");
            Assert.False(File.Exists(licence));
            using (SampleModel model = new SampleModel())
            {
                // Launcher.Main is private and static, so it is found and invoked by reflection
                // inside WithDialogsClosed; Messages must then hold only the missing-licence text.
                MethodInfo main = typeof(MainForm).Assembly.GetType("Launcher").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                model.WithDialogsClosed(() => main.Invoke(null, null));

                Assert.Equal(new[] { "No licence file was found: " + licence }, model.Messages);
                // No main form may be left open after the refusal.
                Assert.Empty(Application.OpenForms.OfType<MainForm>());
            }
        }
    }
}
