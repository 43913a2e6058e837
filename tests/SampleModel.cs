/*
 * Sets up each test on a private copy of the sample model and drives the main window through its
 * private controls. The constructor copies the stub folder into a fresh temp folder and points
 * DR001_MODEL there before any window is opened through Form. Run and WithDialogsClosed then press
 * toolbar buttons and dismiss dialogs, while Saved, View and Tagged read back what the run wrote.
 * Dispose undoes all of it: open windows are closed, the variable is cleared and the copy is
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DrawTools.Tests
{
    /// <summary>
    /// A copy of stubs/sample-model that DR001_MODEL points at, and a MainForm driven as a user drives it.
    /// </summary>
    internal sealed class SampleModel : IDisposable
    {
        /// <summary>
        /// A Guid in hex digits gives each instance its own folder, so two models do not write into
        /// the same copy.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "dr001-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Texts of the dialogs closed by WithDialogsClosed, in the order they were closed,
        /// collected over every run on this model.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        private readonly List<MainForm> forms = new List<MainForm>();

        public SampleModel()
        {
            // Starts at the folder of the test assembly and climbs one parent at a time until a
            // folder holding stubs/sample-model is found, so the stubs are found from any build
            // output depth.
            string source = Path.GetDirectoryName(typeof(SampleModel).Assembly.Location);
            while (!Directory.Exists(Path.Combine(source, "stubs", "sample-model")))
                source = Path.GetDirectoryName(source);
            Copy(Path.Combine(source, "stubs", "sample-model"), Folder);
            Environment.SetEnvironmentVariable("DR001_MODEL", Folder);
        }

        public string Attributes => Path.Combine(Folder, "attributes");

        /// <summary>
        /// Reloaded from disk on each access, so it reflects the latest save, including one a run
        /// just made; edits to the returned document stay in memory until saved.
        /// </summary>
        public XDocument Saved => XDocument.Load(Path.Combine(Folder, "model.xml"));

        /// <summary>
        /// Single throws if no drawing or view has the name, or if more than one does, so a missing
        /// or duplicated view fails the test.
        /// </summary>
        public XElement View(string drawing, string view) =>
            Saved.Descendants("drawing").Single(d => (string)d.Attribute("name") == drawing)
                .Elements("view").Single(v => (string)v.Attribute("name") == view);

        /// <summary>
        /// Keeps only elements of the given name that carry a uda child whose name equals string
        /// table entry 24742; untagged elements of the same kind are left out.
        /// </summary>
        public static IEnumerable<XElement> Tagged(XElement view, string element) =>
            view.Elements(element).Where(e => e.Elements("uda").Any(u => (string)u.Attribute("name") == StringTable.GetString(24742)));

        /// <summary>
        /// Reads a private instance field by name; a misspelled name makes GetField return null and
        /// the call throw NullReferenceException, and a wrong T throws InvalidCastException.
        /// </summary>
        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>Opens the main window on the model; it is closed, as a user closes it, when the model is disposed.</summary>
        public MainForm Form()
        {
            MainForm form = new MainForm();
            form.Show();
            forms.Add(form);
            return form;
        }

        /// <summary>Checks exactly the named tool buttons, picks the drawings and clicks start; message boxes are read and closed.</summary>
        public void Run(MainForm form, int whichDrawings, params string[] buttons)
        {
            // Unchecks every private ToolStripButton except the start button first, so buttons
            // left checked by an earlier Run on the same form do not carry over.
            foreach (FieldInfo field in typeof(MainForm).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(ToolStripButton) && field.Name != "startToolStripButton")
                    ((ToolStripButton)field.GetValue(form)).Checked = false;
            }
            foreach (string button in buttons)
                Field<ToolStripButton>(form, button).Checked = true;
            // whichDrawings is the index picked in the driver combo box, for example 0 for its
            // first entry.
            Field<ToolStripComboBox>(form, "driverComboBox").SelectedIndex = whichDrawings;
            WithDialogsClosed(() => Field<ToolStripButton>(form, "startToolStripButton").PerformClick());
        }

        /// <summary>Runs an action; any modal dialog it opens is recorded in Messages and closed.</summary>
        public void WithDialogsClosed(Action action)
        {
            // The Windows Forms timer ticks through the thread's message loop, so while action
            // blocks inside a modal dialog, that dialog's own loop fires Tick and lets the handler
            // close it.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot first, because closing a form changes
                // Application.OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Records the private msgbox_text field when the dialog's type has one,
                    // otherwise the dialog's title.
                    Messages.Add(text != null ? (string)text.GetValue(open) : open.Text);
                    open.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Disposed in finally so the timer stops even when action throws.
                timer.Dispose();
            }
        }

        public void Dispose()
        {
            forms.ForEach(f => f.Close());
            Environment.SetEnvironmentVariable("DR001_MODEL", null);
            // An IOException while deleting leaves the copy behind instead of failing the test.
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        private static void Copy(string from, string to)
        {
            // Copies files, then recurses into each subfolder; File.Copy does not overwrite, which
            // a newly made Folder does not need.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
