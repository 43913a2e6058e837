/*
 * Holds the settings for CogDimensionDrawer as one shared instance, created on first GetInstance
 * call. ReadFromFile fills the fields with a default for each missing key, and SaveToFile writes
 * the program name, version and all fields back. CogDimensionDrawer reads and then saves these
 * values in its constructor and reads them again while drawing. The settings object is created
 * lazily with a name from the string table.
 */
using System.Windows.Forms;

namespace DrawTools
{
    public class DimCogDefs : DrawingDefinerDefBase
    {
        private static DimCogDefs m_Instance;
        private string m_nameOfTopView;
        /// <summary>
        /// Format is symbol name, '@', symbol number; CogDimensionDrawer splits on '@' and converts
        /// the second part to an integer.
        /// </summary>
        private string m_SymbolOfCOG;
        private int m_SymbolHeight;
        /// <summary>
        /// Paper distance from the part to the dimension line, multiplied by the view scale when
        /// used.
        /// </summary>
        private double m_DistanceDimLineSymbol;

        /// <summary>
        /// Label offsets from the symbol point in paper units; X is added and Y subtracted after
        /// scaling, so 0.05 and 8.5 at scale 20 shift the label by +1 and -170.
        /// </summary>
        private double m_LabelInsertionDeltaX;
        private double m_LabelInsertionDeltaY;

        /// <summary>
        /// When false, only the symbol and label are drawn and no dimension line is inserted.
        /// </summary>
        private bool m_DrawDimLineToCOG;

        public static DimCogDefs GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new DimCogDefs();

            }
            return m_Instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                // Created once on first access and shared by read and write.
                if (settings == null)
                {
                    settings = new pelnovel.Settings(StringTable.GetString(24951));

                }
                return settings;
            }

        }
        //Private Variables

        #region member vaariables

        private string m_ProgramName = StringTable.GetString(25299);
        private string m_VersionNumber = StringTable.GetString(25300);

        #endregion
        #region public properties

        public string NameOfTopView
        {
            get
            {
                return m_nameOfTopView;
            }
            set
            {
                m_nameOfTopView = value;
            }
        }
        public string SymbolOfCOG
        {
            get
            {
                return m_SymbolOfCOG;
            }
            set
            {
                m_SymbolOfCOG = value;
            }
        }
        public int SymbolHeight
        {
            get
            {
                return m_SymbolHeight;
            }
            set
            {
                m_SymbolHeight = value;
            }
        }
        public double DistanceDimLineSymbol
        {
            get
            {
                return m_DistanceDimLineSymbol;
            }
            set
            {
                m_DistanceDimLineSymbol = value;
            }
        }

        public double LabelInsertionDeltaX
        {
            get
            {
                return m_LabelInsertionDeltaX;
            }
            set
            {
                m_LabelInsertionDeltaX = value;
            }
        }
        public double LabelInsertionDeltaY
        {
            get
            {
                return m_LabelInsertionDeltaY;
            }
            set
            {
                m_LabelInsertionDeltaY = value;
            }
        }
        public bool DrawDimLineToCOG
        {

            get
            {
                return m_DrawDimLineToCOG;
            }
            set
            {
                m_DrawDimLineToCOG = value;
            }

        }
        public string ProgramName
        {
            get { return m_ProgramName; }
            // The setter discards the value, so the name always comes from the string table.
            set { }
        }
        public string VersionNumber
        {
            get { return m_VersionNumber; }
            set { }
        }
        #endregion
        public bool SaveToFile()
        {
            Settings.Open();
            // Program name and version precede the user values; the method always returns true.
            Settings.Write(StringTable.GetString(26034), ProgramName);
            Settings.Write(StringTable.GetString(26046), VersionNumber);
            {
                Settings.Write("NameOfTopView", m_nameOfTopView);
                Settings.Write("SymbolOfCOG", m_SymbolOfCOG);
                Settings.Write("SymbolHeight", m_SymbolHeight);
                Settings.Write("DistanceDimLineSymbol", m_DistanceDimLineSymbol);
                Settings.Write("LabelInsertionDeltaX", m_LabelInsertionDeltaX);
                Settings.Write("LabelInsertionDeltaY", m_LabelInsertionDeltaY);
                Settings.Write("DrawDimLineToCOG", m_DrawDimLineToCOG);
            }

            Settings.Save();
            return true;
        }


        public override bool ReadFromFile(bool handleFile)
        {
            if (handleFile)
            {
                HandleSettingFile();
            }
            Settings.Open();
            // Defaults: top view "TOP", symbol with number 0 after the '@', height 10, line
            // distance 10, label offsets 0.05 and 8.5, dimension line off.
            m_nameOfTopView = Settings.Read("NameOfTopView", "TOP");
            m_SymbolOfCOG = Settings.Read("SymbolOfCOG", "DR_COG_Schwerpunktspfeil@0");
            m_SymbolHeight = Settings.Read("SymbolHeight", 10);
            m_DistanceDimLineSymbol = Settings.Read("DistanceDimLineSymbol", 10.00);

            m_LabelInsertionDeltaX = Settings.Read("LabelInsertionDeltaX", 0.05);
            m_LabelInsertionDeltaY = Settings.Read("LabelInsertionDeltaY", 8.5);
            m_DrawDimLineToCOG = Settings.Read("DrawDimLineToCOG", false);
            return true;
        }
    }
}
