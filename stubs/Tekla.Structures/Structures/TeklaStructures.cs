// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): the host application and its settings.
using System.Windows.Forms;

namespace Tekla.Structures
{
    public static class TeklaStructures
    {
        /// <summary>The host's main window; null because the host window is not rebuilt (a form shown with a null owner has none).</summary>
        public static IWin32Window MainWindow
        {
            get { return null; }
        }
    }

    public static class TeklaStructuresSettings
    {
        /// <summary>Reads an advanced option from &lt;options&gt; of model.xml; false (value unchanged) when unknown or not connected.</summary>
        public static bool GetAdvancedOption(string variableName, ref string value)
        {
            string found = ModelStore.GetOption(variableName);
            if (found == null) return false;
            value = found;
            return true;
        }
    }
}
