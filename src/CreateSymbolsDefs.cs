/*
 * Holds the settings of a symbol-creating drawing tool in one shared instance and moves them
 * between its fields and a settings store named "CreateSymbols". ReadFromFile fills the scalar
 * fields from stored values or built-in defaults. It then either loads the three string lists or
 * resets each one to a single default entry. SaveToFile writes the scalars and the list entries
 * back under indexed keys, so callers change the fields and lists between a read and a save.
 */
using System;
using Tekla.Structures.Model;
using System.Collections.Generic;
using System.Text;

namespace DrawTools
{
    public class CreateSymbolsDefs : DrawingDefinerDefBase
    {
        private string myProgramName = "DR001";
        private string myVersionNumber = "1.0.0.0";

        /// <summary>
        /// Shared instance created lazily by GetInstance, so every caller reads and edits the same
        /// settings and lists.
        /// </summary>
        private static CreateSymbolsDefs instance;

		public static CreateSymbolsDefs GetInstance()
		{
            if (instance == null)
            {
                instance = new CreateSymbolsDefs();
            }
            return instance;
		}
        public override pelnovel.Settings Settings
        {
            get
            {
                // The store is created on first access, so the Open, Read, Write and Save calls in
                // this class all act on the same object.
                if (settings == null)
                {
                    settings = new pelnovel.Settings("CreateSymbols");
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
        public string ProgramName
        {
            get { return myProgramName; }
            set { }
        }
        public string VersionNumber
        {
            get { return myVersionNumber; }
            set { }
        }
        private bool useSelectionfilterInsteadOfName;

        public bool UseSelectionfilterInsteadOfName
        {
            get { return useSelectionfilterInsteadOfName; }
            set { useSelectionfilterInsteadOfName = value; }
        }
        private int symbolSize;

        public int SymbolSize
        {
            get { return symbolSize; }
            set { symbolSize = value; }
        }

        protected double scanDepth;

        public double ScanDepth
        {
            get { return scanDepth; }
            set { scanDepth = value; }
        }
        
        /// <summary>
        /// Each list is stored entry by entry under its prefix field followed by a formatted index.
        /// The prefixes must stay unchanged for saved entries to be found again by GetDimList.
        /// </summary>
        public List<string> lstEmbedName = new List<string>();
        protected string embedNameStr = "EmbedName";

        public List<string> lstSymbolCastSide = new List<string>();
        protected string symbolCastSideStr = "SymbolCastSide";

        public List<string> lstSymbolMoldSide = new List<string>();
        protected string symbolMoldSideStr = "SymbolMoldSide";

        public bool SaveToFile()
        {
            Settings.Open();
            Settings.Write(StringTable.GetString(26034), myProgramName);
            Settings.Write(StringTable.GetString(26046), myVersionNumber);
            Settings.Write("NameOfFrontView", nameOfFrontView);
            Settings.Write("UseSelectionfilterInsteadOfName", useSelectionfilterInsteadOfName);
            Settings.Write("SymbolSize", symbolSize);
            Settings.Write("ScanDepth", scanDepth);

            string key = "";
            // At most numDimRefs entries are written per list, and a shorter list writes only the
            // entries it has. For example, with numDimRefs 5 and two embed names, only indices 0
            // and 1 are written.
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstEmbedName.Count > i)
                {
                    key = embedNameStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(key, lstEmbedName[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstSymbolCastSide.Count > i)
                {
                    key = symbolCastSideStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(key, lstSymbolCastSide[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstSymbolMoldSide.Count > i)
                {
                    key = symbolMoldSideStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(key, lstSymbolMoldSide[i]);
                }
            }

            // Nothing is persisted until Save. The method returns true whenever it runs to the
            // end.
            Settings.Save();
            return true;
        }
        public override Boolean ReadFromFile(Boolean handleFile)
        {
            Boolean existed = false;
            // existed stays false unless the setting file is handled here, so a call with
            // handleFile false always ends in the default lists below.
            if (handleFile)
            {
                existed = HandleSettingFile();
            }
            Settings.Open();
            // Each Read returns the given default when the key is absent, for example SymbolSize 6
            // and ScanDepth 100 on a fresh store.
            nameOfFrontView = Settings.Read("NameOfFrontView", "Assembly_A,Single_A");
            useSelectionfilterInsteadOfName = Settings.Read("UseSelectionfilterInsteadOfName", false);
            symbolSize = Settings.Read("SymbolSize", 6);
            scanDepth = Settings.Read("ScanDepth", 100);
            if (existed)
            {
                // Stored list entries are loaded only when HandleSettingFile reported an existing
                // file.
                GetDimList(embedNameStr, ref lstEmbedName);
                GetDimList(symbolCastSideStr, ref lstSymbolCastSide);
                GetDimList(symbolMoldSideStr, ref lstSymbolMoldSide);
            }
            else
            {
                // Clearing first leaves each list with exactly one default entry, even if this
                // instance already held values from an earlier read.
                lstEmbedName.Clear();
                lstSymbolCastSide.Clear();
                lstSymbolMoldSide.Clear();
                lstEmbedName.Add("Spinder1");
                lstSymbolCastSide.Add("Punkt Gerade");
                lstSymbolMoldSide.Add("Pfeil");
            }
            return existed;
        }
    }
}
