using System;
using System.Collections.Generic;
using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Offers a way to access the view names and the view attribute files loaded into these views.
    /// </summary>
    public class LoadViewSettingDefs : DrawingDefinerDefBase
    {
        #region Variables
        //program name
        private string programName = "LoadViewSetting";

        //version number
        private string versionNumber = "1.0";

        public List<string> lstNameOfView = new List<string>();
        public List<int> lstSequenceOfView = new List<int>();
        private string keyNameOfView = "lstNameOfView";

        public List<string> lstViewAttributeFile = new List<string>();
        private string keyViewAttributeFile = "lstViewAttributeFile";
        #endregion Variables

        #region Constructors
        public LoadViewSettingDefs() { }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Gets the shared instance of the settings.
        /// </summary>
        private static LoadViewSettingDefs instance = null;
        public static LoadViewSettingDefs GetInstance()
        {
            if (instance == null) { instance = new LoadViewSettingDefs(); }
            return instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new Settings("standard.loadviewsetting");
                }
                return settings;
            }
        }

        public string ProgramName
        {
            get { return programName; }
            set { }
        }

        public string VersionNumber
        {
            get { return versionNumber; }
            set { }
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
            Settings.Write("ProgramName", this.ProgramName);
            Settings.Write("VersionNumber", this.VersionNumber);

            for (int i = 0; i < lstNameOfView.Count && i < lstSequenceOfView.Count && i < lstViewAttributeFile.Count; i++)
            {
                string number = lstSequenceOfView[i].ToString("d2");
                Settings.Write(keyNameOfView + number, lstNameOfView[i]);
                Settings.Write(keyViewAttributeFile + number, lstViewAttributeFile[i]);
            }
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
            lstViewAttributeFile.Clear();
            if (settingFileFound)
            {
                GetDim2List(keyNameOfView, ref lstNameOfView, ref lstSequenceOfView);
                foreach (int number in lstSequenceOfView)
                {
                    lstViewAttributeFile.Add(Settings.Read(keyViewAttributeFile + number.ToString("d2"), ""));
                }
            }
            else
            {
                lstNameOfView.Clear();
                lstSequenceOfView.Clear();

                lstNameOfView.Add("Frontview");
                lstSequenceOfView.Add(0);
                lstViewAttributeFile.Add("standard");
            }
            return settingFileFound;
        }

        #endregion Methods
    }
}
