using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace pelnovel
{
    /// <summary>
    /// Texts of a form's controls in another language, from a localization file beside the program:
    /// &lt;Localization&gt;&lt;Text Name="controlName"&gt;text&lt;/Text&gt;…&lt;/Localization&gt;.
    /// </summary>
    public class CSLocalization
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>
        /// Reads the localization file; without the file nothing is localized.
        /// </summary>
        /// <param name="fileName">name of the localization file beside the program</param>
        public CSLocalization(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!File.Exists(path))
                return;

            XmlDocument document = new XmlDocument();
            document.Load(path);
            foreach (XmlElement element in document.GetElementsByTagName("Text"))
            {
                string name = element.GetAttribute("Name");
                if (name.Length > 0)
                    texts[name] = element.InnerText;
            }
        }

        /// <summary>
        /// Gives the form, its controls and their tool strip items the texts named in the file.
        /// </summary>
        public void Localize(Form form)
        {
            if (form != null && texts.Count > 0)
                Localize((Control)form);
        }

        private void Localize(Control control)
        {
            Apply(control.Name, text => control.Text = text);

            ToolStrip strip = control as ToolStrip;
            if (strip != null)
                Localize(strip.Items);

            foreach (Control child in control.Controls)
                Localize(child);
        }

        private void Localize(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                Apply(item.Name, text => item.Text = text);

                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    Localize(dropDown.DropDownItems);
            }
        }

        private void Apply(string name, Action<string> setText)
        {
            string text;
            if (!string.IsNullOrEmpty(name) && texts.TryGetValue(name, out text))
                setText(text);
        }
    }
}
