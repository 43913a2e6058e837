/*
 * Holds the settings of a curved dimension line drawing tool in one shared object and moves them
 * to and from a pelnovel.Settings store. Scalar values such as the front view name, the reversed
 * section flag, the reference line counts, the dimension line setting and the start and step
 * distances sit in fields behind plain properties. Seven public lists hold values per index.
 * SaveToFile opens the store, writes the scalars and then the list entries under indexed keys, and
 * saves. ReadFromFile fills the same fields back, either loading the lists through GetDimList or
 * resetting each list to one default entry.
 */
using Tekla.Structures.Drawing;
using System;

using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures;
using Tms = Tekla.Structures.Model;
using Tmo = Tekla.Structures.Model.Operations;
using System.Resources;
using Tds = Tekla.Structures.Datatype;
using System.Collections.Generic;

using System.Windows.Forms;
using Drawings = Tekla.Structures.Drawing;         
 
namespace DrawTools
{
    /// <summary>
    /// Overrides the Settings property and ReadFromFile of DrawingDefinerDefBase, and adds
    /// SaveToFile, which writes the same values back.
    /// </summary>
    public class CurvedDimlinesDefs : DrawingDefinerDefBase
    {
        /// <summary>
        /// Program name and version come from the string table. Their properties discard
        /// assignments, and ReadFromFile never reloads them, so SaveToFile writes them but nothing
        /// here reads them back.
        /// </summary>
        private string programName = StringTable.GetString(26558);

        private string versionNumber = StringTable.GetString(26511);

        /// <summary>
        /// The shared instance, created lazily by GetInstance.
        /// </summary>
        private static CurvedDimlinesDefs curvedDimlinesDefs;

        private string nameOfFrontView;

        private double startDistanceVerticalDimensionLineLeft;

        private double stepDistanceHorizontalDimensionLine;

        private string dimLineSetting;

        private int numberReferenceLineOuter;

        private int numberReferenceLineCenter;

        private int numberReferenceLineInner;

        private bool reversedSectionview;

        /// <summary>
        /// Each lst list pairs with the _ts_ string on the next line, which is the key prefix for
        /// its entries: entry i is stored under that prefix followed by i, formatted with a format
        /// string from the table. ReadFromFile's default branch gives every list exactly one entry,
        /// so the lists line up by index. SaveToFile writes each list on its own and skips indexes
        /// that a shorter list lacks.
        /// </summary>
        public List<String> lstNameSecondaryProfile = new List<String>();
        private string _ts_NameSecondaryProfile = StringTable.GetString(26515);

        public List<int> lstNumberReferenceLineOuter = new List<int>();
        private string _ts_NumberReferenceLineOuter = StringTable.GetString(26597);

        public List<int> lstNumberReferenceLineCenter = new List<int>();
        private string _ts_NumberReferenceLineCenter = StringTable.GetString(26563);

        public List<int> lstNumberReferenceLineInner = new List<int>();
        private string _ts_NumberReferenceLineInner = StringTable.GetString(26584);

        public List<string> lstDimLineSetting = new List<string>();
        private string _ts_DimLineSetting = StringTable.GetString(26422);

        public List<double> lstStartDistanceVerticalDimensionLineLeft = new List<double>();
        private string _ts_StartDistanceVerticalDimensionLineLeft = StringTable.GetString(26374);

        public List<double> lstStepDistanceHorizontalDimensionLine = new List<double>();
        private string _ts_StepDistanceHorizontalDimensionLine = StringTable.GetString(26478);


        /// <summary>
        /// Creates the object on the first call and returns that same object afterwards, so values
        /// read or changed through it are seen by every caller that uses GetInstance.
        /// </summary>
        public static CurvedDimlinesDefs GetInstance()
        {
            if (curvedDimlinesDefs == null)
            {
                curvedDimlinesDefs = new CurvedDimlinesDefs();
            }
            return curvedDimlinesDefs;
        }

        /// <summary>
        /// Creates the store on first access, with a file name from the string table, and reuses it
        /// after that. SaveToFile and ReadFromFile both work through it.
        /// </summary>
        public override pelnovel.Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new pelnovel.Settings(StringTable.GetString(26245));
                }

                return settings;
            }
        }

        private bool testMode = false;

        public bool TestMode
        {
            get { return testMode; }
            set { testMode = value; }
        }

        public string ProgramName
        {
            get { return programName; }
            // The assignment is discarded, so programName keeps its string-table value.
            set { }
        }

        public string VersionNumber
        {
            get { return versionNumber; }
            set { }
        }

        public string NameOfFrontView
        {
            get { return nameOfFrontView; }
            set { nameOfFrontView = value; }
        }

        public double StartDistanceVerticalDimensionLineLeft
        {
            get { return startDistanceVerticalDimensionLineLeft; }
            set { startDistanceVerticalDimensionLineLeft = value; }
        }

        public double StepDistanceHorizontalDimensionLine
        {
            get { return stepDistanceHorizontalDimensionLine; }
            set { stepDistanceHorizontalDimensionLine = value; }
        }

        public string DimLineSetting
        {
            get { return dimLineSetting; }
            set { dimLineSetting = value; }
        }

        public int NumberReferenceLineOuter
        {
            get { return numberReferenceLineOuter; }
            set { numberReferenceLineOuter = value; }
        }

        public int NumberReferenceLineCenter
        {
            get { return numberReferenceLineCenter; }
            set { numberReferenceLineCenter = value; }
        }

        public int NumberReferenceLineInner
        {
            get { return numberReferenceLineInner; }
            set { numberReferenceLineInner = value; }
        }

        public bool ReversedSectionview
        {
            get { return reversedSectionview; }
            set { reversedSectionview = value; }
        }

        public bool SaveToFile()
        {

            // Open is called before any Write, and Save only after the last one.
            Settings.Open();

            Settings.Write(StringTable.GetString(26034), programName);
            Settings.Write(StringTable.GetString(26046), versionNumber);
            Settings.Write(StringTable.GetString(25990), nameOfFrontView);
            Settings.Write(StringTable.GetString(26341), reversedSectionview);
            Settings.Write(StringTable.GetString(26361), numberReferenceLineOuter);
            Settings.Write(StringTable.GetString(26320), numberReferenceLineCenter);
            Settings.Write(StringTable.GetString(26158), numberReferenceLineInner);
            Settings.Write(StringTable.GetString(26117), dimLineSetting);
            Settings.Write(StringTable.GetString(26134), startDistanceVerticalDimensionLineLeft);
            Settings.Write(StringTable.GetString(26239), stepDistanceHorizontalDimensionLine);
            
            string sindex;
            // Index i is written only when the list has more than i entries. A list shorter than
            // numDimRefs leaves the higher indexes unwritten, and entries at numDimRefs or beyond
            // are not written. Example: with numDimRefs 5 and three secondary profile names, only
            // indexes 0, 1 and 2 are written.
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstNameSecondaryProfile.Count > i)
                {
                    sindex = _ts_NameSecondaryProfile + i.ToString(StringTable.GetString(26057));
                    Settings.Write(sindex, lstNameSecondaryProfile[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstNumberReferenceLineOuter.Count > i)
                {
                    sindex = _ts_NumberReferenceLineOuter + i.ToString(StringTable.GetString(26057));
                    Settings.Write(sindex, lstNumberReferenceLineOuter[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstNumberReferenceLineCenter.Count > i)
                {
                    sindex = _ts_NumberReferenceLineCenter + i.ToString(StringTable.GetString(26057));
                    Settings.Write(sindex, lstNumberReferenceLineCenter[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstNumberReferenceLineInner.Count > i)
                {
                    sindex = _ts_NumberReferenceLineInner + i.ToString(StringTable.GetString(26057));
                    Settings.Write(sindex, lstNumberReferenceLineInner[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstDimLineSetting.Count > i)
                {
                    sindex = _ts_DimLineSetting + i.ToString(StringTable.GetString(26057));
                    Settings.Write(sindex, lstDimLineSetting[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstStartDistanceVerticalDimensionLineLeft.Count > i)
                {
                    sindex = _ts_StartDistanceVerticalDimensionLineLeft + i.ToString(StringTable.GetString(26057));
                    Settings.Write(sindex, lstStartDistanceVerticalDimensionLineLeft[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {
                if (lstStepDistanceHorizontalDimensionLine.Count > i)
                {
                    sindex = _ts_StepDistanceHorizontalDimensionLine + i.ToString(StringTable.GetString(26057));
                    Settings.Write(sindex, lstStepDistanceHorizontalDimensionLine[i]);
                }
            }
           
            Settings.Save();

            // Returns true in every case.
            return true;
        }

        public override bool ReadFromFile(bool handleFile)
        {
            bool settingFileHandled = false;
            // HandleSettingFile runs only when handleFile is true. Otherwise settingFileHandled
            // stays false, and the lists take the default branch below.
            if (handleFile)
                settingFileHandled = HandleSettingFile();

            Settings.Open();
            // Scalars are read whether or not the setting file was handled. The second argument of
            // each Read is the default passed in: false for the reversed flag, 16 for the start
            // distance, 10 for the step, and 2, 0 and 2 for the outer, center and inner reference
            // line counts.
            nameOfFrontView = Settings.Read(StringTable.GetString(25990), StringTable.GetString(26531));
            reversedSectionview = Settings.Read(StringTable.GetString(26341), false);
            startDistanceVerticalDimensionLineLeft = Settings.Read(StringTable.GetString(26134), 16);
            stepDistanceHorizontalDimensionLine = Settings.Read(StringTable.GetString(26239), 10);
            dimLineSetting = Settings.Read(StringTable.GetString(26117), StringTable.GetString(26541));
            numberReferenceLineOuter = Settings.Read(StringTable.GetString(26361), 2);
            numberReferenceLineCenter = Settings.Read(StringTable.GetString(26320), 0);
            numberReferenceLineInner = Settings.Read(StringTable.GetString(26158), 2);

            if (settingFileHandled)
            {    
                // Each list is filled through GetDimList from keys with its own _ts_ prefix. The
                // list is passed by ref, so the field itself can be replaced.
                GetDimList(_ts_NameSecondaryProfile, ref lstNameSecondaryProfile);
                GetDimList(_ts_NumberReferenceLineOuter, ref lstNumberReferenceLineOuter);
                GetDimList(_ts_NumberReferenceLineCenter, ref lstNumberReferenceLineCenter);
                GetDimList(_ts_NumberReferenceLineInner, ref lstNumberReferenceLineInner);
                GetDimList(_ts_DimLineSetting, ref lstDimLineSetting);
                GetDimList(_ts_StartDistanceVerticalDimensionLineLeft, ref lstStartDistanceVerticalDimensionLineLeft);
                GetDimList(_ts_StepDistanceHorizontalDimensionLine, ref lstStepDistanceHorizontalDimensionLine);
            }
            else
            {
                // Without a handled setting file, every list is cleared and given one entry, so
                // index 0 exists in each. The outer and inner reference line defaults here are 1
                // and 1, against the 2 and 2 used for the scalars above. The distances use the
                // same 16 and 10.
                lstNameSecondaryProfile.Clear();
                lstNumberReferenceLineOuter.Clear();
                lstNumberReferenceLineInner.Clear();
                lstNumberReferenceLineCenter.Clear();
                lstDimLineSetting.Clear();
                lstStartDistanceVerticalDimensionLineLeft.Clear();
                lstStepDistanceHorizontalDimensionLine.Clear();
                lstNameSecondaryProfile.Add(StringTable.GetString(26548));
                lstNumberReferenceLineOuter.Add(1);
                lstNumberReferenceLineCenter.Add(0);
                lstNumberReferenceLineInner.Add(1);
                lstDimLineSetting.Add("");
                lstStartDistanceVerticalDimensionLineLeft.Add(16);
                lstStepDistanceHorizontalDimensionLine.Add(10);
            }            

            // Returns true in every path. The result of HandleSettingFile only chooses which list
            // branch runs.
            return true;
        }    
    }
}
