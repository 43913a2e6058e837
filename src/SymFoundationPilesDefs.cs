/*
 * Holds the foundation-pile symbol settings: view name, pile criteria name, placement method,
 * fallback symbol, and four pairs of parallel lists. Each pair maps a profile, cast unit position,
 * design group mark or criteria name to a symbol string. GetInstance gives one shared object whose
 * Settings store is created on first use under defSettingFilename. SaveToFile writes the scalar
 * values and each list entry under a prefix plus a two-digit index. ReadFromFile loads the lists
 * only when the setting file is found and otherwise replaces them with built-in pairs.
 * FoundationPilesDrawer reads and saves this object and uses the lists in GetSymbolOfPile.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Offers a way to access all common settings and preferences.
    /// </summary>
    public class SymFoundationPilesDefs : DrawingDefinerDefBase
    {
        #region Variables
        //program name
        private String programName = "ZALVETIA Drawing Definer (DR001)";

        //version number
        private String versionNumber = "1.5.2";

        /// <summary>
        /// Used only when the Settings store is first created; changing it later does not rename an
        /// existing store, whereas SettingFilename sets the store's FileName directly.
        /// </summary>
        public string defSettingFilename = "CS_FoundationPilesDefs";

        /// <summary>
        /// Each list pairs by index with the one declared after it: entry i of lstProfiles maps to
        /// entry i of lstSymbols. The key strings are the prefixes under which entries are stored.
        /// </summary>
        public List<string> lstProfiles = new List<string>();
        private string keyProfiles = "lstProfiles";

        public List<string> lstSymbols = new List<string>();
        private string keySymbols = "lstSymbols";

        public List<string> lstCastUnitPos = new List<string>();
        private string keyCastUnitPos = "lstCastUnitPos";

        public List<string> lstCastUnitPosSymbols = new List<string>();
        private string keyCastUnitPosSymbols = "lstCastUnitPosSymbols";

        public List<string> lstDesignGroupMark = new List<string>();
        private string keyDesignGroupMark = "lstDesignGroupMark";

        public List<string> lstDesignGroupMarkSymbols = new List<string>();
        private string keyDesignGroupMarkSymbols = "lstDesignGroupMarkSymbols";

        public List<string> lstSelectionFilter = new List<string>();
        private string keySelectionFilter = "lstSelectionFilter";

        public List<string> lstSelectionFilterSymbols = new List<string>();
        private string keySelectionFilterSymbols = "lstSelectionFilterSymbols";
        #endregion Variables

        #region Constructors
        public SymFoundationPilesDefs() { }
        #endregion Constructors


        #region Properties

        /// <summary>
        /// Gets the shared instance of the settings.
        /// </summary>
        private static SymFoundationPilesDefs instance = null;
        /// <summary>
        /// Creates the object on the first call and returns that same object afterwards, so all
        /// list edits are shared.
        /// </summary>
        public static SymFoundationPilesDefs GetInstance() 
        {
            if (instance == null) { instance = new SymFoundationPilesDefs(); }
            return instance;
        }

        public override Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new Settings(defSettingFilename);
                }
                return settings;
            }
        }


        private string nameOfView;
        public string NameOfView
        {
            get { return nameOfView; }
            set { nameOfView = value; }
        }

        private string nameOfFoundationpiles;
        public string NameOfFoundationpiles
        {
            get { return nameOfFoundationpiles; }
            set { nameOfFoundationpiles = value; }
        }

        private string symbolForUndefinedPiles;
        public string SymbolForUndefinedPiles
        {
            get { return symbolForUndefinedPiles; }
            set { symbolForUndefinedPiles = value; }
        }

        /// <summary>
        /// Values other than 1 to 4 leave GetSymbolOfPile with no lists, so every pile gets
        /// SymbolForUndefinedPiles.
        /// </summary>
        private int methodOfSymbolPlacement;
        public int MethodOfSymbolPlacement
        {
            get { return methodOfSymbolPlacement; }
            set { methodOfSymbolPlacement = value; }
        }


        public String ProgramName
        {
            get { return programName; }
            set { }
        }

        public String VersionNumber
        {
            get { return versionNumber; }
            set { }
        }

        /// <summary>
        /// Reads and writes the store's own FileName, creating the store first if needed;
        /// FoundationPilesDrawer shows it in its warning text.
        /// </summary>
        public string SettingFilename
        {
            get { return Settings.FileName;}
            set {Settings.FileName = value;}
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
            Settings.Write("ProgramName",       this.ProgramName);
            Settings.Write("VersionNumber",     this.VersionNumber);
            Settings.Write("NameOfView",        nameOfView);
            Settings.Write("MethodOfSymbolPlacement", methodOfSymbolPlacement);
            Settings.Write("NameOfFoundationpiles", nameOfFoundationpiles);
            Settings.Write("SymbolForUndefinedPiles", symbolForUndefinedPiles);
            
            // numDimRefs from the base class caps how many entries of each list are written;
            // entries at higher indexes are not saved.
            string sttNr = "";
            for (int i = 0; i < this.numDimRefs; i++)
            {
                if (lstProfiles.Count > i)
                {
                    // The key is the prefix plus the index padded to two digits: index 3 gives
                    // lstProfiles03, and index 12 gives lstProfiles12.
                    sttNr = this.keyProfiles + i.ToString("00");
                    Settings.Write(sttNr, this.lstProfiles[i]);
                }
                // Keys and symbols are written independently, so lists of unequal length are saved
                // as they are.
                if (lstSymbols.Count > i)
                {
                    sttNr = this.keySymbols + i.ToString("00");
                    Settings.Write(sttNr, this.lstSymbols[i]);
                }
            }
            for (int i = 0; i < this.numDimRefs; i++)
            {
                if (lstCastUnitPos.Count > i)
                {
                    sttNr = this.keyCastUnitPos + i.ToString("00");
                    Settings.Write(sttNr, this.lstCastUnitPos[i]);
                }
                if (lstCastUnitPosSymbols.Count > i)
                {
                    sttNr = this.keyCastUnitPosSymbols + i.ToString("00");
                    Settings.Write(sttNr, this.lstCastUnitPosSymbols[i]);
                }
            }
            for (int i = 0; i < this.numDimRefs; i++)
            {
                if (lstDesignGroupMark.Count > i)
                {
                    sttNr = this.keyDesignGroupMark + i.ToString("00");
                    Settings.Write(sttNr, this.lstDesignGroupMark[i]);
                }
                if (lstDesignGroupMarkSymbols.Count > i)
                {
                    sttNr = this.keyDesignGroupMarkSymbols + i.ToString("00");
                    Settings.Write(sttNr, this.lstDesignGroupMarkSymbols[i]);
                }

            }
            for (int i = 0; i < this.numDimRefs; i++)
            {
                if (lstSelectionFilter.Count > i)
                {
                    sttNr = this.keySelectionFilter + i.ToString("00");
                    Settings.Write(sttNr, this.lstSelectionFilter[i]);
                }
                if (lstSelectionFilterSymbols.Count > i)
                {
                    sttNr = this.keySelectionFilterSymbols + i.ToString("00");
                    Settings.Write(sttNr, this.lstSelectionFilterSymbols[i]);
                }
            }
            // One Save after all writes commits the scalars and every list together.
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
            // Stays false when handleFile is false, and in that case the built-in lists below
            // replace the ones in memory.
            Boolean settingFileFound = false;
            if (handleFile)
            {
                settingFileFound = HandleSettingFile();
            }

            Settings.Open();
            // Each Read passes a default, e.g. placement method 1 and fallback symbol
            // SYMBOL_UND@1.
            nameOfView = Settings.Read("NameOfView", "ELEVATIONVIEW");
            methodOfSymbolPlacement = Settings.Read("MethodOfSymbolPlacement", 1);
            nameOfFoundationpiles = Settings.Read("NameOfFoundationpiles", "CS_Paeledel_Filter");
            symbolForUndefinedPiles = Settings.Read("SymbolForUndefinedPiles", "SYMBOL_UND@1");


            if (settingFileFound)
            {
                // GetDimList from the base class fills each list through its key prefix; the list
                // is passed by ref.
                GetDimList(keyProfiles, ref lstProfiles);
                GetDimList(keySymbols, ref lstSymbols);
                GetDimList(keyCastUnitPos, ref lstCastUnitPos);
                GetDimList(keyCastUnitPosSymbols, ref lstCastUnitPosSymbols);
                GetDimList(keyDesignGroupMark, ref lstDesignGroupMark);
                GetDimList(keyDesignGroupMarkSymbols, ref lstDesignGroupMarkSymbols);
                GetDimList(keySelectionFilter, ref lstSelectionFilter);
                GetDimList(keySelectionFilterSymbols, ref lstSelectionFilterSymbols);
            }
            else
            {
                // Clearing first keeps the built-in pairs from being appended to earlier entries.
                lstProfiles.Clear();
                lstSymbols.Clear();
                lstCastUnitPos.Clear();
                lstCastUnitPosSymbols.Clear();
                lstDesignGroupMark.Clear();
                lstDesignGroupMarkSymbols.Clear();
                lstSelectionFilter.Clear();
                lstSelectionFilterSymbols.Clear();

                // Profiles and symbols are added in pairs so their indexes line up. Symbol numbers
                // do not follow profile order; for example, KASS_350_ME16 maps to SYMBOL@6.
                lstProfiles.Add("KASS_350");
                lstSymbols.Add("SYMBOL@1");
                lstProfiles.Add("KASS_350_ME6");
                lstSymbols.Add("SYMBOL@2");
                lstProfiles.Add("KASS_350_ME10");
                lstSymbols.Add("SYMBOL@3");
                lstProfiles.Add("KASS_350_ME12");
                lstSymbols.Add("SYMBOL@4");
                lstProfiles.Add("KASS_350_ME16");
                lstSymbols.Add("SYMBOL@6");
                lstProfiles.Add("KASS_350_AN6");
                lstSymbols.Add("SYMBOL@5");
                lstProfiles.Add("KASS_350_AN10");
                lstSymbols.Add("SYMBOL@7");
                lstProfiles.Add("KASS_350_AN16");
                lstSymbols.Add("SYMBOL@9");
                lstProfiles.Add("KASS_350_AN12");
                lstSymbols.Add("SYMBOL@8");
                lstProfiles.Add("MAN_MTA12");
                lstSymbols.Add("SYMBOL@10");
                lstProfiles.Add("PROFILE11");
                lstSymbols.Add("SYMBOL@11");
                lstProfiles.Add("PROFILE12");
                lstSymbols.Add("SYMBOL@12");

                // Cast unit positions and design group marks get the same eight names and symbols,
                // so methods 2 and 3 behave alike until the lists are edited.
                lstCastUnitPos.Add("Pos001");
                lstCastUnitPosSymbols.Add("SYMBOL@1");
                lstCastUnitPos.Add("Pos002");
                lstCastUnitPosSymbols.Add("SYMBOL@2");
                lstCastUnitPos.Add("Pos003");
                lstCastUnitPosSymbols.Add("SYMBOL@3");
                lstCastUnitPos.Add("Pos004");
                lstCastUnitPosSymbols.Add("SYMBOL@4");
                lstCastUnitPos.Add("Pos005");
                lstCastUnitPosSymbols.Add("SYMBOL@5");
                lstCastUnitPos.Add("Pos006");
                lstCastUnitPosSymbols.Add("SYMBOL@6");
                lstCastUnitPos.Add("Pos007");
                lstCastUnitPosSymbols.Add("SYMBOL@7");
                lstCastUnitPos.Add("Pos008");
                lstCastUnitPosSymbols.Add("SYMBOL@8");

                lstDesignGroupMark.Add("Pos001");
                lstDesignGroupMarkSymbols.Add("SYMBOL@1");
                lstDesignGroupMark.Add("Pos002");
                lstDesignGroupMarkSymbols.Add("SYMBOL@2");
                lstDesignGroupMark.Add("Pos003");
                lstDesignGroupMarkSymbols.Add("SYMBOL@3");
                lstDesignGroupMark.Add("Pos004");
                lstDesignGroupMarkSymbols.Add("SYMBOL@4");
                lstDesignGroupMark.Add("Pos005");
                lstDesignGroupMarkSymbols.Add("SYMBOL@5");
                lstDesignGroupMark.Add("Pos006");
                lstDesignGroupMarkSymbols.Add("SYMBOL@6");
                lstDesignGroupMark.Add("Pos007");
                lstDesignGroupMarkSymbols.Add("SYMBOL@7");
                lstDesignGroupMark.Add("Pos008");
                lstDesignGroupMarkSymbols.Add("SYMBOL@8");

                // Entries for method 4 are criteria names that GetSymbolOfPile passes to
                // IsPartSameByCriteria.
                lstSelectionFilter.Add("KASS_350");
                lstSelectionFilterSymbols.Add("SYMBOL@1");

                lstSelectionFilter.Add("CS_Paeledel_Verbalk");
                lstSelectionFilterSymbols.Add("SYMBOL@2");
            }
            // Returned so callers can tell lists loaded from the file from built-in ones.
            return settingFileFound;
        }

        #endregion Methods
    }
}
