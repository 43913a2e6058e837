/*
 * Holds the settings for dimensioning a top view and moves them between its fields and a
 * pelnovel.Settings store. GetInstance hands out one shared instance, and the Settings getter
 * builds the store object on first use and reuses it afterwards. ReadFromFile fills the scalar
 * fields from stored values or defaults. It then either loads the four string lists from indexed
 * keys or resets them to two built-in entries each. SaveToFile opens the store, writes the fixed
 * program name and version, every scalar and up to numDimRefs entries of each list, then saves;
 * callers change values through the properties and public lists between these calls.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

namespace DrawTools
{


    public class DimTopViewDefs : DrawingDefinerDefBase
    {

        // Implementing the Singleton Pattern

        static private DimTopViewDefs instance = null;

        // Static method GetInstance. All variables
        //  and functions that use "static" belong
        //  to the entire class, not necessarily
        //  any particular instance.
        static public DimTopViewDefs GetInstance()
        {
            // The first call builds the instance and every later call returns that same object, so
            // values read or changed through one caller are seen by all others.
            if (instance == null)
                instance = new DimTopViewDefs();
            return instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                // The store is created once, named by string-table entry 27118, and kept in the
                // inherited settings field; SaveToFile and ReadFromFile both go through this
                // getter and so work on that one object.
                if (settings == null)
                    settings = new pelnovel.Settings(StringTable.GetString(27118));

                return settings;
            }
        }

        /// <summary>
        /// Has no field of its own in this class; ReadFromFile gives it the default Topview when
        /// the store holds no value.
        /// </summary>
        public string NameOfTopView { get; set; }
        private double distanceDimLinePrimary;
        private double distanceDimLineSecondary;
        private double distanceDimLineInsert;
        private bool dimAllInserts;
        private bool dimInsertIfInMiddleOfTopView;
        private bool dimInsertToCastAndMoldSide;
        private bool drawDimlinesMatSteel;
        private bool drawDimlinesMatOthers;
        private bool drawDimlinesMatConcrete;
        private bool drawDimlinesTotal;

        private double startDistHorLineBottom;
        private double stepDistHorLine;
        private Int32 noDimLineIfDistSmallerThan;
        private Int32 dimLineDimensionType;
        protected bool useSelectionfilterInsteadOfName;

        public double DistanceDimLinePrimary
        {
            get { return distanceDimLinePrimary; }
            set { distanceDimLinePrimary = value; }
        }

        public double DistanceDimLineSecondary
        {
            get { return distanceDimLineSecondary; }
            set { distanceDimLineSecondary = value; }
        }

        public double DistanceDimLineInsert
        {
            get { return distanceDimLineInsert; }
            set { distanceDimLineInsert = value; }
        }

        public bool DimAllInserts
        {
            get { return dimAllInserts; }
            set { dimAllInserts = value; }
        }

        public bool DimInsertIfInMiddleOfTopView
        {
            get { return dimInsertIfInMiddleOfTopView; }
            set { dimInsertIfInMiddleOfTopView = value; }
        }

        public bool DimInsertToCastAndMoldSide
        {
            get { return dimInsertToCastAndMoldSide; }
            set { dimInsertToCastAndMoldSide = value; }
        }

        public bool DrawDimlinesMatSteel
        {
            get { return drawDimlinesMatSteel; }
            set { drawDimlinesMatSteel = value; }
        }

        public bool DrawDimlinesMatOthers
        {
            get { return drawDimlinesMatOthers; }
            set { drawDimlinesMatOthers = value; }
        }

        public bool DrawDimlinesMatConcrete
        {
            get { return drawDimlinesMatConcrete; }
            set { drawDimlinesMatConcrete = value; }
        }

        public bool DrawDimlinesTotal
        {
            get { return drawDimlinesTotal; }
            set { drawDimlinesTotal = value; }
        }

        public double StartDistanceHorizontalDimensionLineBottom
        {
            get { return startDistHorLineBottom; }
            set { startDistHorLineBottom = value; }
        }

        public double StepDistanceHorizontalDimensionLine
        {
            get { return stepDistHorLine; }
            set { stepDistHorLine = value; }
        }

        public Int32 NoDimLineIfDistanceSmallerThan
        {
            get { return noDimLineIfDistSmallerThan; }
            set { noDimLineIfDistSmallerThan = value; }
        }

        public Int32 DimLineDimensionType
        {
            get { return dimLineDimensionType; }
            set { dimLineDimensionType = value; }
        }
        public bool UseSelectionfilterInsteadOfName
        {
            get { return useSelectionfilterInsteadOfName; }
            set { useSelectionfilterInsteadOfName = value; }
        }

        public string ProgramName
        {
            get { return programName; }
            // The setter discards the value, so the name stays the one set by its initializer,
            // which is what SaveToFile writes.
            set { }
        }

        public string VersionNumber
        {
            get { return versionNumber; }
            // Assignments are discarded here too, so the saved version is always the initializer's
            // value.
            set { }
        }

        private string programName = "Dimensions: Version number odd in filename" + "!!";
        private string versionNumber = "V.4.16.1";
        /// <summary>
        /// Each of the four lists is persisted under keys built from its matching key prefix plus
        /// an index; the lists are public so callers edit entries directly between a read and a
        /// save.
        /// </summary>
        public List<string> lstDimIgnore = new List<string>();
        private string keyIgnoreDimName = "IgnoreDimName" + "_Dim_";
        public List<string> lstDimMiddleRef = new List<string>();
        private string keyMiddleRefDim = "MiddleRefDim" + "_Dim_";
        public List<string> lstPrefixForGroupingParts = new List<string>();
        private string keyPrefixForGroupingParts = "PrefixForGroupingParts" + "_Dim_";
        public List<string> lstDimLineSettings = new List<string>();
        private string keyDimLineSettings = "DimLineSettings" + "_Dim_";

        public bool SaveToFile()
        {
            pelnovel.Settings objSettings;
            // objSettings and the Settings property refer to the same cached store, so the Open
            // here prepares the object that all the following Write calls use.
            objSettings = Settings;
            objSettings.Open();
            Settings.Write("ProgramName", programName);
            Settings.Write("VersionNumber", versionNumber);
            Settings.Write("NameOfTopView", NameOfTopView);
            Settings.Write("DistanceDimLinePrimary", distanceDimLinePrimary);
            Settings.Write("DistanceDimLineSecondary", distanceDimLineSecondary);
            Settings.Write("DistanceDimLineInsert", distanceDimLineInsert);
            Settings.Write("DimAllInserts", dimAllInserts);
            Settings.Write("DimInsertIfInMiddleOfTopView", dimInsertIfInMiddleOfTopView);
            Settings.Write("DimInsertToCastAndMoldSide", dimInsertToCastAndMoldSide);
            Settings.Write("DrawDimlinesMatSteel", drawDimlinesMatSteel);
            Settings.Write("DrawDimlinesMatOthers", drawDimlinesMatOthers);
            Settings.Write("DrawDimlinesMatConcrete", drawDimlinesMatConcrete);
            Settings.Write("DrawDimlinesTotal", drawDimlinesTotal);
            Settings.Write("StartDistanceHorizontalDimensionLineBottom", startDistHorLineBottom);
            Settings.Write("StepDistanceHorizontalDimensionLine", stepDistHorLine);
            Settings.Write("NoDimLineIfDistanceSmallerThan", noDimLineIfDistSmallerThan);
            Settings.Write("DimLineDimensionType", dimLineDimensionType);
            Settings.Write("UseSelectionfilterInsteadOfName", useSelectionfilterInsteadOfName);
            string keyValue = "";
            // numDimRefs bounds the index and the Count check skips indexes past the list's end.
            // For a list of 2 entries and numDimRefs of 5, only the keys for indexes 0 and 1 are
            // written; entries at or beyond numDimRefs are never written.
            for (int ii = 0; ii < numDimRefs; ii++)
            {
                if (lstDimIgnore.Count > ii)
                {
                    // The key is the prefix, for example IgnoreDimName_Dim_, followed by the index
                    // formatted with the pattern from string-table entry 26057; ReadFromFile
                    // passes the same prefix to GetDimList.
                    keyValue = keyIgnoreDimName + ii.ToString(StringTable.GetString(26057));
                    Settings.Write(keyValue, lstDimIgnore[ii]);
                }
            }
            for (int ii = 0; ii < numDimRefs; ii++)
            {
                if (lstDimMiddleRef.Count > ii)
                {
                    keyValue = keyMiddleRefDim + ii.ToString(StringTable.GetString(26057));
                    Settings.Write(keyValue, lstDimMiddleRef[ii]);
                }
            }
            for (int ii = 0; ii < numDimRefs; ii++)
            {
                if (lstPrefixForGroupingParts.Count > ii)
                {
                    keyValue = keyPrefixForGroupingParts + ii.ToString(StringTable.GetString(26057));
                    Settings.Write(keyValue, lstPrefixForGroupingParts[ii]);
                }
            }


            for (int ii = 0; ii < numDimRefs; ii++)
            {
                if (lstDimLineSettings.Count > ii)
                {
                    keyValue = keyDimLineSettings + ii.ToString(StringTable.GetString(26057));
                    Settings.Write(keyValue, lstDimLineSettings[ii]);
                }
            }



            // Nothing reaches the store until this call; once Save returns, the method returns
            // true unconditionally.
            Settings.Save();

            return true;
        }

        /// <summary>
        /// Reads the settings, optionally handling the settings file first.
        /// </summary>
        /// <param name="handleFile">Bool data to say if the settings file is handled and the lists are loaded from it.</param>
        /// <returns>Always true.</returns>

        public override bool ReadFromFile(bool handleFile)
        {
            bool retVal = false;
            // When handleFile is false, retVal stays false, so the lists further down are reset to
            // defaults instead of being loaded.
            if (handleFile)
            {
                retVal = HandleSettingFile();
            }
            Settings.Open();

            // Each scalar falls back to the given default when the store has no value for its key;
            // these reads run whether or not the setting file was handled.
            NameOfTopView = Settings.Read("NameOfTopView", "Topview");
            distanceDimLinePrimary = Settings.Read("DistanceDimLinePrimary", 20);
            distanceDimLineSecondary = Settings.Read("DistanceDimLineSecondary", 5);
            distanceDimLineInsert = Settings.Read("DistanceDimLineInsert", 5);
            dimAllInserts = Settings.Read("DimAllInserts", true);
            dimInsertIfInMiddleOfTopView = Settings.Read("DimInsertIfInMiddleOfTopView", true);
            dimInsertToCastAndMoldSide = Settings.Read("DimInsertToCastAndMoldSide", false);
            drawDimlinesMatSteel = Settings.Read("DrawDimlinesMatSteel", true);
            drawDimlinesMatOthers = Settings.Read("DrawDimlinesMatOthers", true);
            drawDimlinesMatConcrete = Settings.Read("DrawDimlinesMatConcrete", true);
            drawDimlinesTotal = Settings.Read("DrawDimlinesTotal", true);
            // With defaults, the bottom horizontal line starts at 15 and each further line adds
            // 6.5, so the third line would sit at 15 + 2 × 6.5 = 28 if the step is applied per
            // line.
            startDistHorLineBottom = Settings.Read("StartDistanceHorizontalDimensionLineBottom", 15);
            stepDistHorLine = Settings.Read("StepDistanceHorizontalDimensionLine", 6.5);
            // Default threshold is 36 and the default dimension type is 0; both are stored as
            // Int32.
            noDimLineIfDistSmallerThan = Settings.Read("NoDimLineIfDistanceSmallerThan", 36);
            dimLineDimensionType = Settings.Read("DimLineDimensionType", 0);
            useSelectionfilterInsteadOfName = Settings.Read("UseSelectionfilterInsteadOfName", false);

                if (retVal)
                {
                    // The lists are loaded by prefix only when HandleSettingFile reported success;
                    // the same prefixes are the ones SaveToFile writes under.
                    GetDimList(keyIgnoreDimName, ref lstDimIgnore);
                    GetDimList(keyMiddleRefDim, ref lstDimMiddleRef);
                    GetDimList(keyPrefixForGroupingParts, ref lstPrefixForGroupingParts);
                    GetDimList(keyDimLineSettings, ref lstDimLineSettings);

                }
                else
                {
                    // Clearing first keeps repeated calls from appending the defaults again, so
                    // each list ends with exactly two entries.
                    lstDimIgnore.Clear();
                    lstDimMiddleRef.Clear();
                    lstPrefixForGroupingParts.Clear();
                    lstDimLineSettings.Clear();

                    lstDimIgnore.Add("_DimFromTo_");
                    lstDimIgnore.Add("_NoDim_");

                    lstDimMiddleRef.Add("_DimAll_");
                    lstDimMiddleRef.Add("_DimpartsInside");

                    lstPrefixForGroupingParts.Add("_GROUPERxStartx");
                    lstPrefixForGroupingParts.Add("_GROUPERx");

                    lstDimLineSettings.Add("_DimNoLine_");
                    lstDimLineSettings.Add("_DimDrawLine_");
                }
                // The result of HandleSettingFile only chooses where the lists come from; it is
                // not passed back to the caller.
                return true;
        }
    }
}
