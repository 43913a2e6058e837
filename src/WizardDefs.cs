/*
 * Holds one shared table of drawing-name lists and matching configuration strings, along with a
 * fixed program name and version, and stores them in an XML settings file. GetInstance creates the
 * single instance on first use, and Settings creates its settings object on first access.
 * ReadFromFile fills the two lists from the file or, failing that, with built-in rows. SaveToFile
 * writes the name, the version and each row back under numbered keys.
 */
using System.Collections.Generic;
using System.Text;
using pelnovel;

namespace DrawTools
{
    public class WizardDefs : DrawingDefinerDefBase
    {
        private static WizardDefs instance = null;

        public static WizardDefs GetInstance()
        {
            if (instance == null)
                instance = new WizardDefs();

            return instance;
        }

        public override Settings Settings
        {
            get
            {
                if (settings == null) 
                    settings = new Settings("Wizard1DesignerProperties.xml");

                return settings;
            }
        }
        private string programNamevalue = "SaveDrawingsInCatalog";
        private string versioNumbervalue = "001";

        public string ProgramName
        {
            get { return this.programNamevalue; }
            // Both setters discard the value, so ProgramName and VersionNumber keep returning
            // their initial strings.
            set  {  }
        }

        public string VersionNumber
        {
            get { return this.versioNumbervalue; }
            set { }
        }
        /// <summary>
        /// Row i of this list belongs with row i of lstConfiguration; ModelDrawingDefiner splits
        /// each row at semicolons into drawing names.
        /// </summary>
        public List<string> lstNameOfDrawing = new List<string>();
        protected string nameOfDrawingStr = "NameOfDrawing";
        public List<string> lstConfiguration = new List<string>();
        protected string configurationStr = "Configuration";


        public bool SaveToFile()
        {
            Settings.Open();

            Settings.Write(StringTable.GetString(26034), ProgramName);
            Settings.Write(StringTable.GetString(26046), VersionNumber);
            

            string tmpStr = "";
            // Keys get a two-digit index, so i = 3 gives "NameOfDrawing03" and "Configuration03".
            // Only rows below numDimRefs are written, and a shorter list writes just its own rows.
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstNameOfDrawing.Count > i)
                {
                    tmpStr = nameOfDrawingStr + i.ToString("d2");
                    Settings.Write(tmpStr, lstNameOfDrawing[i]);
                }
                if (lstConfiguration.Count > i)
                {
                    tmpStr = configurationStr + i.ToString("d2");
                    Settings.Write(tmpStr, lstConfiguration[i]);
                }
            }
            Settings.Save();
            return true;
        }

        public override bool ReadFromFile(bool handleFile)
        {
            bool returnValue = false;
            // Without handleFile, returnValue stays false and the lists are reset to the defaults
            // below.
            if (handleFile)
                returnValue = HandleSettingFile();
            Settings.Open();

            if (returnValue)
            {
                // Reads the rows stored under the same key prefixes that SaveToFile writes.
                GetDimList(nameOfDrawingStr, ref lstNameOfDrawing);
                GetDimList(configurationStr, ref lstConfiguration);
            }
            else
            {
                // Clearing first stops the defaults from piling onto rows already in memory; names
                // and configurations are added in pairs so their indexes stay aligned.
                lstNameOfDrawing.Clear();
                lstConfiguration.Clear();
                lstNameOfDrawing.Add("Channel, IPE, HEA, HEB, HEM, UNP, UNB");
                lstConfiguration.Add("AllFit");
                lstNameOfDrawing.Add("IPE orthogonals");
                lstConfiguration.Add("AllFit");
                lstNameOfDrawing.Add("HEA truncs");
                lstConfiguration.Add("AllFit");
                lstNameOfDrawing.Add("HEB truncs");
                lstConfiguration.Add("AllFit");
            }
            // Returns true whether the file was used or the defaults were applied.
            return true;
        }

    }
}
