/*
 * Holds one shared set of dimensioning options for a concrete drawing view and loads them from a
 * settings file. GetInstance creates the object on first use, and the Settings property creates
 * the settings reader on first access, with a path looked up from the string table. ReadFromFile
 * then opens the reader and copies every scalar option into the inherited fields, each with its
 * own default. When a settings file was found, it also rebuilds the name lists from their stored
 * strings. Otherwise it resets those lists to built-in entries, so the lists are filled either
 * way.
 */
using Tekla.Structures.Drawing;
using System.Windows.Forms;
using pelnovel;

namespace DrawTools
{
    /// <summary>
    /// Contains information about dimensioning defs
    /// </summary>
    public class DimConcreteView2Defs : DimConcreteViewBaseDefs
    {
        /// <summary>
        /// The path is looked up once, when the type is first used, and is shared by every
        /// instance.
        /// </summary>
        static string geo4dimInpPath = StringTable.GetString(28442);
		// declare a singleton object of DimConcreteView2Defs
		static DimConcreteView2Defs instance = null;
		/// <summary>
        /// Get the instance to this singelton class
        /// </summary>
        public static DimConcreteView2Defs GetInstance()
        {
            // The first call creates the object and every later call returns that same object, so
            // all callers share one set of options.
            if (instance == null)
            {
                instance = new DimConcreteView2Defs();
            }
            return instance;
        }
        public override Settings Settings
        {
            get 
            {
                // Created on first access and then reused. ReadFromFile reaches the reader only
                // through this property, so it never sees a null reader.
                if (settings == null)
                {
                    settings = new Settings(geo4dimInpPath);
                }
                return settings;
            }
        }
        /// <summary>
        /// Read the settings from a settingsfile
        /// </summary>
        public override bool ReadFromFile(bool handleFile)
        {
            // Stays false when handleFile is false, so a call with false always takes the
            // default-list branch below.
            bool fileExists = false;
            if (handleFile) fileExists = HandleSettingFile();

            // The reader is opened before any Read call, and every value below is read through it.
            Settings.Open();
            // Read variables from the settings file
            nameOfFrontView = Settings.Read(StringTable.GetString(25990), StringTable.GetString(26062));
            // Each Read is given a default. The cast makes that default a double, so a missing key
            // still gives a double field (here 15).
            startDistanceHorizontalDimensionLineTop = Settings.Read(StringTable.GetString(25490), (double)15);
            startDistanceHorizontalDimensionLineBottom = Settings.Read(StringTable.GetString(25594), (double)17.5);
            stepDistanceHorizontalDimensionLine = Settings.Read(StringTable.GetString(26239), (double)10);
            startDistanceVerticalDimensionLineLeft = Settings.Read(StringTable.GetString(26134), (double)15);
            startDistanceVerticalDimensionLineRight = Settings.Read(StringTable.GetString(25383), (double)17.5);
            stepDistanceVerticalDimensionLine = Settings.Read(StringTable.GetString(25359), (double)10);
            // Integer literals give int defaults here, e.g. 25 when the key is absent.
            noDimLineIfDistanceSmallerThan = Settings.Read(StringTable.GetString(25453), 25);
            dimLineDimensionType = Settings.Read(StringTable.GetString(25422), 1);
            maxDistanceAnchorToOpening = Settings.Read(StringTable.GetString(27809), 100);
            distanceHorizontalDimensionLineOpeningAnchors = Settings.Read(StringTable.GetString(27838), 5);
            // The boolean defaults switch dimension lines on for the steel, concrete and other
            // material groups and for discontinuities and totals, but off for opening anchors.
            drawDimlinesMatSteel = Settings.Read(StringTable.GetString(27880), true);
            drawDimlinesMatConcrete = Settings.Read(StringTable.GetString(27843), true);
            drawDimlinesMatOthers = Settings.Read(StringTable.GetString(27867), true);
            drawDimlinesDiscontinuities = Settings.Read(StringTable.GetString(27693), true);
            drawDimlinesTotal = Settings.Read(StringTable.GetString(27657), true);
            drawDimlinesOpeningAnchors = Settings.Read(StringTable.GetString(27679), false);
            drawSubAssembliesInfo = Settings.Read(StringTable.GetString(27764), false);
            drawSubAssembliesName = Settings.Read(StringTable.GetString(27726), false);
            drawLabelForOpeningAnchors = Settings.Read(StringTable.GetString(28064),false);
            // An empty string is the default when no label attribute setting is stored.
            attributeSettingLabelForOpeningAnchors = Settings.Read(StringTable.GetString(28093), "");
            labelOpeningAnchorInsertionDeltaX = Settings.Read(StringTable.GetString(28134), (double)10);
            // Together with the line above, the default label offset is +10 in X and −10 in Y.
            labelOpeningAnchorInsertionDeltaY = Settings.Read(StringTable.GetString(28100), (double)-10);
            rankingDimLines = Settings.Read(StringTable.GetString(27946), StringTable.GetString(27962));
            drawOpeningDimensions = Settings.Read(StringTable.GetString(27914), false);
            drawHorTotalDimBottom = Settings.Read(StringTable.GetString(27932), true);
            drawVertTotalDimLeft = Settings.Read(StringTable.GetString(28022), true);
            drawSkewedDimlines = Settings.Read(StringTable.GetString(27977), false);
            // The skewed-dimension limit and the offsets below default to whole numbers (300, 100,
            // 15, 15).
            drawSkewedDimlinesLimit = Settings.Read(StringTable.GetString(27998), 300);
            skewedOffsetRange = Settings.Read(StringTable.GetString(28342), 100);
            startDistanceSkewedDimensionLine = Settings.Read(StringTable.GetString(28292), 15);
            stepDistanceSkewedDimensionLine = Settings.Read(StringTable.GetString(28395), 15);
            useSelectionfilterInsteadOfName = Settings.Read(StringTable.GetString(26006), false);
            linkDimensionLines = Settings.Read(StringTable.GetString(28363), false);
            linkConcreteDimensionLines = Settings.Read(StringTable.GetString(28376), false);
            dimlineTagSetting = Settings.Read(StringTable.GetString(28213), StringTable.GetString(28171));
            methodOfDimensionDiscontinues = Settings.Read(StringTable.GetString(28172),1);

            // The list strings are converted only when HandleSettingFile reported a file. The
            // scalar reads above run in both cases.
            if (fileExists == true)
            {
                // convert all strings to a list 
                GetDimList(dimIgnoreOrgStr, ref lstDimIgnore);
                // Each call passes a stored string and the target list by reference, so the list
                // field is filled in place from that string.
                GetDimList(dimTwoRefOrgStr, ref lstDimTwoRef);
                GetDimList(dimMiddleRefOrgStr, ref lstDimMiddleRef);
                GetDimList(dimOneRefOrgStr, ref lstDimOneRef);
                GetDimList(dimLastRefOrgStr, ref lstDimLastRef);
                GetDimList(nameOpeningAnchorsOrgStr, ref lstNameOpeningAnchors);
                // This call fills two lists at once, a prefix list and a sequence list, from one
                // stored string.
                GetDim2List(prefixForGroupingPartsOrgStr, ref lstPrefixForGroupingParts, ref lstSequenceForGroupingParts);
                GetDimList(dimLineSettingsOrgStr, ref lstDimLineSettings);
                GetDimList(nameGripprofileAboveOpeningStr, ref lstSequenceNameGripprofileAboveOpening);
                GetDimList(dimWeldedPartsStr, ref lstDimWeldedParts);
                GetDimList(notContinuingHorizontalDimlineStr, ref lstNotContinuingHorizontalDimline);
                GetDimList(notContinuingVerticalDimlineStr, ref lstNotContinuingVerticalDimline);
                GetDimList(horizontalDimlineInsideContourStr, ref lstHorizontalDimlineInsideContour);
                GetDimList(verticalDimlineInsideContourStr, ref lstVerticalDimlineInsideContour);
                GetDimList(dimIgnoreHorizontalStr, ref lstDimIgnoreHorizontal);
                GetDimList(dimIgnoreVerticalStr, ref lstDimIgnoreVertical);
            }
            else
            {
                // create default lists of names
                lstDimIgnore.Clear();
                lstDimTwoRef.Clear();
                lstDimMiddleRef.Clear();
                lstDimOneRef.Clear();
                lstDimLastRef.Clear();
                lstNameOpeningAnchors.Clear(); 
                lstPrefixForGroupingParts.Clear();
                lstSequenceForGroupingParts.Clear();
                lstDimLineSettings.Clear();
                lstSequenceNameGripprofileAboveOpening.Clear();
                lstDimWeldedParts.Clear();
                lstNotContinuingHorizontalDimline.Clear();
                lstNotContinuingVerticalDimline.Clear();
                lstHorizontalDimlineInsideContour.Clear();
                lstVerticalDimlineInsideContour.Clear();
                lstDimIgnoreHorizontal.Clear();
                lstDimIgnoreVertical.Clear();
                // create the standard lists of name
                lstDimIgnore.Add(StringTable.GetString(28606));
                lstDimIgnore.Add(StringTable.GetString(28270));

                lstDimTwoRef.Add(StringTable.GetString(28466));
                lstDimTwoRef.Add(StringTable.GetString(28470));

                lstDimMiddleRef.Add(StringTable.GetString(28419));
                lstDimMiddleRef.Add(StringTable.GetString(28583));

                lstDimOneRef.Add(StringTable.GetString(28593));
                lstDimOneRef.Add(StringTable.GetString(28429));
                
                lstDimLastRef.Add(StringTable.GetString(28606));

                lstNameOpeningAnchors.Add(StringTable.GetString(28544));
                
                // Prefixes and sequence numbers are added in pairs, so index 0 holds the first
                // prefix with sequence 0 and index 1 holds the second with sequence 1. The two
                // lists must stay the same length.
                lstPrefixForGroupingParts.Add(StringTable.GetString(28554));
                lstSequenceForGroupingParts.Add(0);

                lstPrefixForGroupingParts.Add(StringTable.GetString(28564));
                lstSequenceForGroupingParts.Add(1);

                lstDimLineSettings.Add(StringTable.GetString(28573));
                lstDimLineSettings.Add(StringTable.GetString(28660));

                // All eight lists from here on start with the same single string-table entry.
                lstSequenceNameGripprofileAboveOpening.Add(StringTable.GetString(26548));
                lstDimWeldedParts.Add(StringTable.GetString(26548));
                lstNotContinuingHorizontalDimline.Add(StringTable.GetString(26548));
                lstNotContinuingVerticalDimline.Add(StringTable.GetString(26548));
                lstHorizontalDimlineInsideContour.Add(StringTable.GetString(26548));
                lstVerticalDimlineInsideContour.Add(StringTable.GetString(26548));
                lstDimIgnoreHorizontal.Add(StringTable.GetString(26548));
                lstDimIgnoreVertical.Add(StringTable.GetString(26548));
            }
            // Returns true only when handleFile was true and HandleSettingFile found a file, which
            // tells the caller whether the lists came from the file or from the defaults.
            return fileExists;
        }
    }
}
