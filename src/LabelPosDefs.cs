using System;
using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Offers a way to access the settings file of the label positions.
    /// </summary>
    public class LabelPosDefs : DrawingDefinerDefBase
    {
        #region Variables
        //program name
        private string programName = "LabelPos";

        //version number
        private string versionNumber = "1.0";
        #endregion Variables

        #region Constructors
        public LabelPosDefs() { }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Gets the shared instance of the settings.
        /// </summary>
        private static LabelPosDefs instance = null;
        public static LabelPosDefs GetInstance()
        {
            if (instance == null) { instance = new LabelPosDefs(); }
            return instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new Settings("standard.labelpos");
                }
                return settings;
            }
        }
        #endregion Properties


        #region Methods

        /// <summary>
        /// Store and save all relevant settings
        /// </summary>
        /// <returns>
        /// A boolean indicating if saving was successful
        /// </returns>
        public bool SaveToFile()
        {
            Settings.Open();
            Settings.Write("ProgramName", programName);
            Settings.Write("VersionNumber", versionNumber);
            Settings.Save();

            return true;
        }

        /// <summary>
        /// Read & Store all relevant settings
        /// </summary>
        /// <returns>A boolean indicating if the setting file was found</returns>
        /// <param name="handleFile">A boolean indicating whether or not we need to handle our file system</param>
        public override bool ReadFromFile(Boolean handleFile)
        {
            Boolean settingFileFound = false;
            if (handleFile)
            {
                settingFileFound = HandleSettingFile();
            }

            Settings.Open();
            return settingFileFound;
        }

        #endregion Methods
    }
}
