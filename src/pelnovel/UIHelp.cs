using System;
using System.IO;
using System.Windows.Forms;

namespace pelnovel
{
    /// <summary>
    /// Connects a form to its help file beside the program: F1 and the form's help requests show it.
    /// </summary>
    public class UIHelp
    {
        private const string HelpExtension = ".html";

        private readonly Form form;
        private readonly HelpProvider provider;

        /// <summary>
        /// Sets the help file of the provider and shows it on the form's help requests.
        /// </summary>
        /// <param name="form">the form whose help is requested</param>
        /// <param name="provider">the form's help provider</param>
        /// <param name="helpName">name of the help file beside the program (".html" when it has no extension)</param>
        public UIHelp(Form form, HelpProvider provider, string helpName)
        {
            this.form = form;
            this.provider = provider;
            if (form == null || provider == null || string.IsNullOrEmpty(helpName))
                return;

            string fileName = Path.HasExtension(helpName) ? helpName : helpName + HelpExtension;
            provider.HelpNamespace = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            form.HelpRequested += OnHelpRequested;
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (File.Exists(provider.HelpNamespace))
                Help.ShowHelp(form, provider.HelpNamespace);
            hlpevent.Handled = true;
        }
    }
}
