/*
 * Holds the settings for cast-side, mold-side and around-element symbols in a top view, and moves
 * them between memory and a store named CS_SymCastMoldSideDefs. GetInstance hands out one lazily
 * created shared object, and the Settings store is itself created on first access. ReadFromFile
 * fills every field, passing a default value to each Read call. SaveToFile writes the same keys
 * plus the program name and version. Reading first gives the fields values; saving afterwards
 * writes them back.
 */
using System;
using Tekla.Structures;
using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Offers a way to access all common settings and preferences.
    /// </summary>
    public class SymCastMoldSideDefs : DrawingDefinerDefBase
    {
        #region Variables
        //program name
        private string programName = "ZALVETIA Drawing Definer (DR001)";

        //version number
        private string versionNumber = "1.5.3";
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Public, so separate instances can be made besides the shared one from GetInstance.
        /// </summary>
        public SymCastMoldSideDefs() { }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Gets the shared instance of the settings.
        /// </summary>
        private static SymCastMoldSideDefs instance = null;
        /// <summary>
        /// Creates the object on the first call and returns that same object on every later call.
        /// </summary>
        public static SymCastMoldSideDefs GetInstance()
        {
            if (instance == null) { instance = new SymCastMoldSideDefs(); }
            return instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                // settings is a field of the base class; it is created once with a fixed store
                // name and reused by every Open, Read, Write and Save.
                if (settings == null)
                {
                    settings = new Settings("CS_SymCastMoldSideDefs");
                }
                return settings;
            }
        }


        private string nameOfTopView;
        public string NameOfTopView
        {
            get { return nameOfTopView; }
            set { nameOfTopView = value; }
        }

        private bool drawSymbolOnCastside;
        public bool DrawSymbolOnCastside
        {
            get { return drawSymbolOnCastside; }
            set { drawSymbolOnCastside = value; }
        }

        private string symbolOfCastside;
        public string SymbolOfCastside
        {
            get { return symbolOfCastside; }
            set { symbolOfCastside = value; }
        }

        /// <summary>
        /// Heights and distances are stored as integers, so fractional values cannot be kept.
        /// </summary>
        private int symbolOfCastsideHeight;
        public int SymbolOfCastsideHeight
        {
            get { return symbolOfCastsideHeight; }
            set { symbolOfCastsideHeight = value; }
        }

        private bool drawSymbolOnMoldside;
        public bool DrawSymbolOnMoldside
        {
            get { return drawSymbolOnMoldside; }
            set { drawSymbolOnMoldside = value; }
        }

        private string symbolOfMoldside;
        public string SymbolOfMoldside
        {
            get { return symbolOfMoldside; }
            set { symbolOfMoldside = value; }
        }

        private int symbolOfMoldsideHeight;
        public int SymbolOfMoldsideHeight
        {
            get { return symbolOfMoldsideHeight; }
            set { symbolOfMoldsideHeight = value; }
        }

        private int borderDistanceOnMoldSide;
        public int BorderDistanceOnMoldSide
        {
            get { return borderDistanceOnMoldSide; }
            set { borderDistanceOnMoldSide = value; }
        }

        private int borderDistanceOnCastSide;
        public int BorderDistanceOnCastSide
        {
            get { return borderDistanceOnCastSide; }
            set { borderDistanceOnCastSide = value; }
        }

        private bool drawMoldSideSymbolAroundElement;
        public bool DrawMoldSideSymbolAroundElement
        {
            get { return drawMoldSideSymbolAroundElement; }
            set { drawMoldSideSymbolAroundElement = value; }
        }

        private string moldSideSymbolAroundElement;
        public string MoldSideSymbolAroundElement
        {
            get { return moldSideSymbolAroundElement; }
            set { moldSideSymbolAroundElement = value; }
        }

        private int symbolAroundSideHeight;
        public int SymbolAroundSideHeight
        {
            get { return symbolAroundSideHeight; }
            set { symbolAroundSideHeight = value; }
        }

        private int borderDistanceAroundSide;
        public int BorderDistanceAroundSide
        {
            get { return borderDistanceAroundSide; }
            set { borderDistanceAroundSide = value; }
        }

        /// <summary>
        /// The setter discards its value, so the name always comes from the field initializer;
        /// VersionNumber below works the same way.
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
            // ProgramName and VersionNumber are written but never read back by ReadFromFile.
            Settings.Write("ProgramName", this.ProgramName);
            Settings.Write("VersionNumber", this.VersionNumber);
            Settings.Write("NameOfTopView", nameOfTopView);
            Settings.Write("DrawSymbolOnCastside", drawSymbolOnCastside);
            Settings.Write("SymbolOfCastside", symbolOfCastside);
            Settings.Write("SymbolOfCastsideHeight", symbolOfCastsideHeight);
            Settings.Write("BorderDistanceOnCastSide", borderDistanceOnCastSide);
            Settings.Write("DrawSymbolOnMoldside", drawSymbolOnMoldside);
            Settings.Write("SymbolOfMoldside", symbolOfMoldside);
            Settings.Write("SymbolOfMoldsideHeight", symbolOfMoldsideHeight);
            Settings.Write("BorderDistanceOnMoldSide", borderDistanceOnMoldSide);
            Settings.Write("DrawMoldSideSymbolAroundElement", drawMoldSideSymbolAroundElement);
            Settings.Write("MoldSideSymbolAroundElement", moldSideSymbolAroundElement);
            Settings.Write("SymbolAroundSideHeight", symbolAroundSideHeight);
            Settings.Write("BorderDistanceAroundSide", borderDistanceAroundSide);
            Settings.Save();

            // Returns true in every case; this method itself never reports a failure.
            return true;
        }

        /// <summary>
        /// Read & Store all relevant settings
        /// </summary>
        /// <returns>A boolean indicating if reading/storing was successful</returns>
        /// <param name="handleFile">A boolean indicating whether or not we need to handle our file system</param>
        public override bool ReadFromFile(Boolean handleFile)
        {
            // With handleFile false, the store is read as it is, without the file handling step.
            if (handleFile)
            {
                // Its result is not used here; each key read below falls back to its own default.
                HandleSettingFile();
            }

            Settings.Open();
            // HTO is also the default top-view name in TopViewDepthDefs.
            nameOfTopView = Settings.Read("NameOfTopView", "HTO");
            drawSymbolOnCastside = Settings.Read("DrawSymbolOnCastside", true);
            symbolOfCastside = Settings.Read("SymbolOfCastside", "SYM_1001");
            // The default heights differ: 9 for the cast side and around-element symbols, 10 for
            // the mold side.
            symbolOfCastsideHeight = Settings.Read("SymbolOfCastsideHeight", 9);
            borderDistanceOnCastSide = Settings.Read("BorderDistanceOnCastSide", 50);
            drawSymbolOnMoldside = Settings.Read("DrawSymbolOnMoldside", false);
            symbolOfMoldside = Settings.Read("SymbolOfMoldside", "SYM_1002");
            symbolOfMoldsideHeight = Settings.Read("SymbolOfMoldsideHeight", 10);
            borderDistanceOnMoldSide = Settings.Read("BorderDistanceOnMoldSide", 50);
            drawMoldSideSymbolAroundElement = Settings.Read("DrawMoldSideSymbolAroundElement", false);
            moldSideSymbolAroundElement = Settings.Read("MoldSideSymbolAroundElement", "SYM_1003");
            symbolAroundSideHeight = Settings.Read("SymbolAroundSideHeight", 9);
            borderDistanceAroundSide = Settings.Read("BorderDistanceAroundSide", 50);

            return true;
        }
        #endregion Methods
    }
}
