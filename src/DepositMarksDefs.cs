/*
 * Holds the settings for placing marks in a named view as one shared instance, created on first
 * GetInstance call. ReadFromFile fills the fields from the settings object, using a default for
 * each missing key. SaveToFile writes the program name, version and every field back and saves.
 * The settings object is created lazily with a name from the string table. The key strings in the
 * two methods must match, or stored values are not read back.
 */
using System.Windows.Forms;

namespace DrawTools
{
    public class DepositMarksDefs : DrawingDefinerDefBase
    {
        /// <summary>
        /// Shared instance; the constructor is not called anywhere else in this file, so every user
        /// of GetInstance sees the same values.
        /// </summary>
        private static DepositMarksDefs m_Instance;
        private string m_nameOfView;
        private double m_offsetRange;
        private int m_markBorderDistance;
        private double m_pairMarkEmbedDistanceTolerance;
        private string m_attributeSettingLabel;
        private bool m_DeleteMarks;

        public static DepositMarksDefs GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new DepositMarksDefs();

            }
            return m_Instance;
        }

        public override pelnovel.Settings Settings
        {
            get
            {
                // Created once on first access and reused by both read and write.
                if (settings == null)
                {
                    settings = new pelnovel.Settings(StringTable.GetString(24975));

                }
                return settings;
            }

        }
        //Private Variables

        #region member vaariables

        private string m_ProgramName = StringTable.GetString(24854);
        /// <summary>
        /// Both name and version come from the string table at construction and are only written,
        /// never read back from the settings file.
        /// </summary>
        private string m_VersionNumber = StringTable.GetString(26511);

        #endregion
        #region public properties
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
        public string NameOfView
        {
            get
            {
                return m_nameOfView;
            }
            set
            {
                m_nameOfView = value;
            }
        }
        public double OffsetRange
        {
            get
            {
                return m_offsetRange;
            }
            set
            {
                m_offsetRange = value;
            }
        }
        public int MarkBorderDistance
        {
            get
            {
                return m_markBorderDistance;
            }
            set
            {
                m_markBorderDistance = value;
            }
        }

        public double PairMarkEmbedDistanceTolerance
        {
            get
            {
                return m_pairMarkEmbedDistanceTolerance;
            }
            set
            {
                m_pairMarkEmbedDistanceTolerance = value;
            }
        }

      
        public string AttributeSettingLabel
        {
            get
            {
                return m_attributeSettingLabel;
            }
            set
            {
                m_attributeSettingLabel = value;
            }
        }

        public bool DeleteMarks
        {
            get
            {
                return m_DeleteMarks;
            }
            set
            {

                m_DeleteMarks = value;
            }
        }
        
        #endregion
        public bool SaveToFile()
        {
            // Program name and version are written ahead of the user values; the method always
            // returns true.
            Settings.Open();
            Settings.Write(StringTable.GetString(26034), ProgramName);
            Settings.Write(StringTable.GetString(26046), VersionNumber);
            {
                Settings.Write("NameOfView", m_nameOfView);
                Settings.Write("OffsetRange", m_offsetRange);
                Settings.Write("MarkBorderDistance", m_markBorderDistance);
                Settings.Write("PairMarkEmbedDistanceTolerance", m_pairMarkEmbedDistanceTolerance);
                Settings.Write("AttributeSettingLabel", m_attributeSettingLabel);
                Settings.Write("DeleteMarks", m_DeleteMarks);
            }

            Settings.Save();
            return true;
        }


        public override bool ReadFromFile(bool handleFile)
        {
            if (handleFile)
            {
                // Optional preparation of the settings file before it is opened and read.
                HandleSettingFile();
            }
            Settings.Open();
            // Defaults apply per key: view "test", offset range 200, border distance 100, pair
            // tolerance 200, empty label setting, marks not deleted.
            m_nameOfView = Settings.Read("NameOfView", "test");
            m_offsetRange = Settings.Read("OffsetRange", 200.00);
            m_markBorderDistance = Settings.Read("MarkBorderDistance", 100);
            m_pairMarkEmbedDistanceTolerance = Settings.Read("PairMarkEmbedDistanceTolerance", 200.00);
            m_attributeSettingLabel = Settings.Read("AttributeSettingLabel", "");
            m_DeleteMarks = Settings.Read("DeleteMarks", false);
            // Always reports success, whatever was found in the file.
            return true;
        }
    }
}
