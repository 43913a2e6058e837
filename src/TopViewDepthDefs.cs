/*
 * Holds the top-view depth settings and moves them between memory and a store named
 * CS_TopViewDepthDefs. GetInstance hands out one lazily created shared object, and the store is
 * created on first access to Settings. ReadFromFile fills each field, passing a default to each
 * Read call, and SaveToFile writes the same keys back. TopViewDepthDrawer reads and then saves
 * this object in its constructor.
 */
using System;
using System.Windows.Forms;
using Tekla.Structures;
using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Offers a way to access all common settings and preferences.
    /// </summary>
    public class TopViewDepthDefs : DrawingDefinerDefBase
    {
        #region Variables
        //program name
        private string programName = "ZALVETIA Drawing Definer (DR001)";

        //version number
        private string versionNumber = "1.5.1";
        #endregion Variables

        #region Constructors
        public TopViewDepthDefs() { }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Gets the shared instance of the settings.
        /// </summary>
        private static TopViewDepthDefs instance = null;
        public static TopViewDepthDefs GetInstance() 
        {
            // Creates the object on the first call and returns that same object afterwards.
            if (instance == null) { instance = new TopViewDepthDefs(); }
            return instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    // Created once with a fixed store name and reused by every later Open, Read,
                    // Write and Save.
                    settings = new Settings("CS_TopViewDepthDefs");
                }
                return settings;
            }
        }


        /// <summary>
        /// TopViewDepthDrawer subtracts this from half the main part height to get the lower Z
        /// limit of the view.
        /// </summary>
        private int topViewDepthValue;
        public int TopViewDepthValue
        {
            get { return topViewDepthValue; }
            set { topViewDepthValue = value; }
        }

        private string nameOfTopView;
        public string NameOfTopView
        {
            get { return nameOfTopView; }
            set { nameOfTopView = value; }
        }

        /// <summary>
        /// When true, the drawer turns off both hidden-line options on every part in the top view.
        /// </summary>
        private bool hideParts;
        public bool HideParts
        {
            get { return hideParts; }
            set { hideParts = value; }
        }

        private bool setTopViewDepthUp;
        public bool SetTopViewDepthUp
        {
            get { return setTopViewDepthUp; }
            set { setTopViewDepthUp = value; }
        }

        /// <summary>
        /// Applied only when SetTopViewDepthUp is true, and then used directly as the upper Z limit
        /// of the view.
        /// </summary>
        private int depthUpValue;
        public int DepthUpValue
        {
            get { return depthUpValue; }
            set { depthUpValue = value; }
        }



        /// <summary>
        /// The setter discards its value, so the name always comes from the field initializer.
        /// </summary>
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
            // The store is opened before any Write and saved once after the last one.
            Settings.Open();
            Settings.Write("ProgramName", this.ProgramName);
            Settings.Write("VersionNumber", this.VersionNumber);
            Settings.Write("TopViewDepthValue", topViewDepthValue);
            Settings.Write("NameOfTopView", nameOfTopView);
            Settings.Write("HideParts", hideParts);
            Settings.Write("SetTopViewDepthUp", setTopViewDepthUp);
            Settings.Write("DepthUpValue", depthUpValue);
            Settings.Save();

            // Returns true in every case.
            return true;
        }

        /// <summary>
        /// Read & Store all relevant settings
        /// </summary>
        /// <returns>A boolean indicating if reading/storing was successful</returns>
        /// <param name="handleFile">A boolean indicating whether or not we need to handle our file system</param>
        public override bool ReadFromFile(Boolean handleFile)
        {
            if (handleFile)
            {
                // Its result is not used here; each key below falls back to its own default.
                HandleSettingFile();
            }

            Settings.Open();
            // Defaults: depth 400, view HTO, hidden lines off, no upper limit, upper value 1000.
            topViewDepthValue = Settings.Read("TopViewDepthValue",400);
            nameOfTopView = Settings.Read("NameOfTopView", "HTO");
            hideParts = Settings.Read("HideParts", true);
            setTopViewDepthUp = Settings.Read("SetTopViewDepthUp", false);
            depthUpValue = Settings.Read("DepthUpValue", 1000);
            return true;
        }

        #endregion Methods
    }
}
