using System.Text;
namespace DrawTools
{
    public class SetAbsDimDefs : DrawingDefinerDefBase
    {
        private static SetAbsDimDefs instance = null;

        private string nameOfFrontView;

        private string programName = StringTable.GetString(30325);

        private string versionNumber = StringTable.GetString(25300);

        /// <summary>
        /// Gets instance of the singelton.
        /// </summary>
        /// <returns>The instance of <see cref="SetAbsDimDefs"/></returns>
        public static SetAbsDimDefs GetInstance()
        {
            // Built on the first call; every later call returns that same object.
            if (instance == null)
                instance = new SetAbsDimDefs();
            return instance;
        }

        /// <summary>
        /// Gets and Sets Settings.
        /// </summary>
        public override pelnovel.Settings Settings
        {
            get
            {
                // Created on first access with the name "SetAbsDim" and reused afterwards, so
                // saving and reading share one object.
                if (this.settings == null)
                    this.settings = new pelnovel.Settings("SetAbsDim");
                return this.settings;
            }
        }

        /// <summary>
        /// Gets and Sets NameOfFrontView.
        /// </summary>
        public string NameOfFrontView
        {
            get
            {
                return nameOfFrontView;
            }
            set
            {
                this.nameOfFrontView = value;
            }
        }

        /// <summary>
        /// Gets and Sets ProgramName.
        /// This property is needed for the splash screen.
        /// </summary>
        public string ProgramName
        {
            get
            {
                return programName;
            }
            set
            {

            }
        }

        /// <summary>
        /// Gets and Sets VersionNumber.
        /// This property is needed for the splash screen.
        /// </summary>
        public string VersionNumber
        {
            get
            {
                return versionNumber;
            }
            set
            {
            }
        }

        /// <summary>
        /// Saves all default-values to a settings-file.
        /// </summary>
        public bool SaveToFile()
        {
            Settings.Open();
            // These two values come from the string table lookups made when the instance was
            // built.
            this.Settings.Write("ProgramName", this.programName);
            this.Settings.Write("VersionNumber", this.versionNumber);
            this.Settings.Write("NameOfFrontView", this.nameOfFrontView);
            this.Settings.Save();
            return true;
        }

        /// <summary>
        /// Reads all default-values from a settings-file.
        /// </summary>
        public override bool ReadFromFile(bool handleFile)
        {
            // Any file handling that is asked for runs before the settings are opened for reading.
            if (handleFile)
                HandleSettingFile();
            Settings.Open();
            // Only the front view name is read back. The program name and version keep the string
            // table values loaded when the instance was built.
            this.nameOfFrontView = this.Settings.Read("NameOfFrontView","B1");
            return true;
        }
    }
}
