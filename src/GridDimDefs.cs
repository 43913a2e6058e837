/*
 * Holds the grid dimensioning settings in fields shown as properties and moves them to and from a
 * settings file. GetInstance gives a shared object, and Settings creates the file object named
 * standard.griddim on first use. ReadFromFile fills the fields and SaveToFile writes them back, so
 * the keys in the two methods must match or saved values are lost.
 */
using System;
using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Offers a way to access all settings of the grid dimensioning.
    /// </summary>
    public class GridDimDefs : DrawingDefinerDefBase
    {
        #region Variables
        //program name
        private string programName = "GridDim";

        //version number
        private string versionNumber = "1.0";
        #endregion Variables

        #region Constructors
        public GridDimDefs() { }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Gets the shared instance of the settings.
        /// </summary>
        private static GridDimDefs instance = null;
        /// <summary>
        /// Creates the shared object on the first call and returns that same object afterwards;
        /// objects made with the public constructor are separate and keep their own settings.
        /// </summary>
        public static GridDimDefs GetInstance()
        {
            if (instance == null) { instance = new GridDimDefs(); }
            return instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                // The settings object is built once for each GridDimDefs object, so Open, Read,
                // Write and Save all act on the same one.
                if (settings == null)
                {
                    settings = new Settings("standard.griddim");
                }
                return settings;
            }
        }


        private string nameOfFrontView;
        public string NameOfFrontView
        {
            get { return nameOfFrontView; }
            set { nameOfFrontView = value; }
        }

        private double distanceDimLineGrid;
        public double DistanceDimLineGrid
        {
            get { return distanceDimLineGrid; }
            set { distanceDimLineGrid = value; }
        }

        private double horDistanceVertDimLineGrid;
        public double HorDistanceVertDimLineGrid
        {
            get { return horDistanceVertDimLineGrid; }
            set { horDistanceVertDimLineGrid = value; }
        }

        private double offsetGridMark;
        public double OffsetGridMark
        {
            get { return offsetGridMark; }
            set { offsetGridMark = value; }
        }

        private double minFreeSpaceToGrid;
        public double MinFreeSpaceToGrid
        {
            get { return minFreeSpaceToGrid; }
            set { minFreeSpaceToGrid = value; }
        }

        private double minFreeSpaceToGridHor;
        public double MinFreeSpaceToGridHor
        {
            get { return minFreeSpaceToGridHor; }
            set { minFreeSpaceToGridHor = value; }
        }



        public string ProgramName
        {
            get { return programName; }
            // This setter and the one of VersionNumber ignore the value, so SaveToFile always
            // writes the initializer values.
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
            // The writes sit between Open and Save; ProgramName and VersionNumber are written here
            // but ReadFromFile never reads them back.
            Settings.Open();
            Settings.Write("ProgramName", this.ProgramName);
            Settings.Write("VersionNumber", this.VersionNumber);
            Settings.Write("NameOfFrontView", nameOfFrontView);
            Settings.Write("DistanceDimLineGrid", distanceDimLineGrid);
            Settings.Write("HorDistanceVertDimLineGrid", horDistanceVertDimLineGrid);
            Settings.Write("OffsetGridMark", offsetGridMark);
            Settings.Write("MinFreeSpaceToGrid", minFreeSpaceToGrid);
            Settings.Write("MinFreeSpaceToGridHor", minFreeSpaceToGridHor);
            Settings.Save();

            // The result is always true, because the calls above report no status to this method.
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
                // Its result is dropped, so this method returns true whether or not the file was
                // found.
                HandleSettingFile();
            }

            // Each Read passes a default with its key: Frontview for the front view name, 10.0 for
            // both dimension line distances, 5.0 for the grid mark offset and 500.0 for both free
            // spaces.
            Settings.Open();
            nameOfFrontView = Settings.Read("NameOfFrontView", "Frontview");
            distanceDimLineGrid = Settings.Read("DistanceDimLineGrid", 10.0);
            horDistanceVertDimLineGrid = Settings.Read("HorDistanceVertDimLineGrid", 10.0);
            offsetGridMark = Settings.Read("OffsetGridMark", 5.0);
            minFreeSpaceToGrid = Settings.Read("MinFreeSpaceToGrid", 500.0);
            minFreeSpaceToGridHor = Settings.Read("MinFreeSpaceToGridHor", 500.0);
            return true;
        }

        #endregion Methods
    }
}
