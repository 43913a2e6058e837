/*
 * Holds the configuration that controls dimension lines, and writes it to a settings store. The
 * configuration covers the start and step offsets of horizontal, vertical and skewed dimension
 * lines, switches for which line groups are drawn, opening-anchor labelling, and sixteen string
 * lists. Protected fields sit behind plain get/set properties with no validation, so callers set
 * an instance freely and then call SaveToFile. SaveToFile opens Settings, writes each scalar under
 * a key, writes list elements under a prefix plus a formatted index, and then saves. The program
 * name and version come from StringTable and cannot be changed through their properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DrawTools
{
    /// <summary>
    /// Uses the Settings object and the numDimRefs count, neither of which this class assigns, so
    /// both must be usable before SaveToFile is called.
    /// </summary>
    public class DimConcreteViewBaseDefs : DrawingDefinerDefBase
    {
        /// <summary>
        /// Each scalar field is written under its own identifier through nameof, so renaming a
        /// field also renames its key in the saved settings.
        /// </summary>
        protected String nameOfFrontView;
        
        /// <summary>
        /// Start offsets for the top and bottom horizontal dimension lines and the step between
        /// lines; these are plain doubles with no range check, so negative or zero values pass
        /// through unchanged.
        /// </summary>
        protected double startDistanceHorizontalDimensionLineTop;
        protected double startDistanceHorizontalDimensionLineBottom;
        protected double stepDistanceHorizontalDimensionLine;

        /// <summary>
        /// Same start/step scheme as the horizontal group, but for the left and right vertical
        /// dimension lines.
        /// </summary>
        protected double startDistanceVerticalDimensionLineLeft;
        protected double startDistanceVerticalDimensionLineRight;
        protected double stepDistanceVerticalDimensionLine;

        /// <summary>
        /// Offset used for the dimension line of opening anchors; it is stored and saved but not
        /// read by this class.
        /// </summary>
        protected double distanceHorizontalDimensionLineOpeningAnchors;
        
        /// <summary>
        /// Stored and saved as an int; nothing in this class compares it against a distance.
        /// </summary>
        protected int noDimLineIfDistanceSmallerThan;
        /// <summary>
        /// Numeric code that is saved as it stands; this class gives its values no meaning and does
        /// not check them.
        /// </summary>
        protected int dimLineDimensionType;

        /// <summary>
        /// Integer limit that is saved under its field name; no conversion or bounds check is
        /// applied here.
        /// </summary>
        protected int maxDistanceAnchorToOpening;

        /// <summary>
        /// Switches for the groups of dimension lines; each one is saved as its own boolean key.
        /// </summary>
        protected bool drawDimlinesMatSteel;
        protected bool drawDimlinesMatConcrete;
        protected bool drawDimlinesMatOthers;
        protected bool drawDimlinesDiscontinuities;
        protected bool drawDimlinesTotal;
        protected bool drawDimlinesOpeningAnchors;

        protected bool drawSubAssembliesInfo;
        protected bool drawSubAssembliesName;

        protected bool drawLabelForOpeningAnchors;

        /// <summary>
        /// X and Y offsets for placing an opening-anchor label; both are saved as doubles.
        /// </summary>
        protected double labelOpeningAnchorInsertionDeltaX;
        protected double labelOpeningAnchorInsertionDeltaY;

        /// <summary>
        /// Free-form string that is saved verbatim; the ranking text is not parsed or validated
        /// here.
        /// </summary>
        protected String rankingDimLines;

        protected bool drawOpeningDimensions;

        protected bool drawHorTotalDimBottom;
        protected bool drawVertTotalDimLeft;

        protected String attributeSettingLabelForOpeningAnchors;

        /// <summary>
        /// The skewed dimension-line settings use the same start/step pattern as the horizontal and
        /// vertical groups, plus a limit and an offset range.
        /// </summary>
        protected bool drawSkewedDimlines;
        protected double drawSkewedDimlinesLimit;
        protected double startDistanceSkewedDimensionLine;
        protected double stepDistanceSkewedDimensionLine;
        protected double skewedOffsetRange;

        protected bool useSelectionfilterInsteadOfName;

        protected bool linkDimensionLines;

        protected bool linkConcreteDimensionLines;

        protected String dimlineTagSetting;

        /// <summary>
        /// Integer mode selector that is saved as it stands; this class defines no valid set of
        /// values for it.
        /// </summary>
        protected int methodOfDimensionDiscontinues;

        /// <summary>
        /// Set once from StringTable ids and saved under the fixed key DrawingDefinerName rather
        /// than its field name; because the ProgramName setter discards values, only code in this
        /// class or a subclass can change it.
        /// </summary>
        protected String programName = StringTable.GetString(28536);
        /// <summary>
        /// Saved under the fixed key VersionNumber; the VersionNumber setter discards assignments,
        /// just as ProgramName does.
        /// </summary>
        protected String versionNumber = StringTable.GetString(28488);

        /// <summary>
        /// Public list paired with a protected key prefix: SaveToFile writes element i under prefix
        /// + formatted i, for example lstDimIgnore element 0 goes under a key that starts with
        /// lstDimIgnore. Most of the lists below follow this pattern.
        /// </summary>
        public List<String> lstDimIgnore = new List<String>();
        protected String dimIgnoreOrgStr = "lstDimIgnore";
        public List<String> lstDimTwoRef = new List<String>();
        protected String dimTwoRefOrgStr = "lstDimTwoRef";
        public List<String> lstDimOneRef = new List<String>();
        protected String dimOneRefOrgStr = "lstDimOneRef";
        public List<String> lstDimMiddleRef = new List<String>();
        protected String dimMiddleRefOrgStr = "lstDimMiddleRef";
        public List<String> lstDimLastRef = new List<String>();
        protected String dimLastRefOrgStr = "lstDimLastRef";
        public List<String> lstNameOpeningAnchors = new List<String>();
        protected String nameOpeningAnchorsOrgStr = "lstNameOpeningAnchors";
        /// <summary>
        /// Parallel to lstSequenceForGroupingParts: element i of this list is saved under a key
        /// built from lstSequenceForGroupingParts[i] and not from i, so the two lists must stay
        /// aligned by index.
        /// </summary>
        public List<String> lstPrefixForGroupingParts = new List<String>();
        public List<int> lstSequenceForGroupingParts = new List<int>();
        protected String prefixForGroupingPartsOrgStr = "lstPrefixForGroupingParts";
        public List<String> lstDimLineSettings = new List<String>();
        protected String dimLineSettingsOrgStr = "lstDimLineSettings";
        public List<String> lstSequenceNameGripprofileAboveOpening = new List<String>();
        /// <summary>
        /// This key prefix is lstSeqNameGripprofileAboveOpening, which differs from the list's
        /// identifier, so the stored keys do not share the field name.
        /// </summary>
        protected String nameGripprofileAboveOpeningStr = "lstSeqNameGripprofileAboveOpening";
        public List<String> lstDimWeldedParts = new List<String>();
        protected String dimWeldedPartsStr = "lstDimWeldedParts";

        /// <summary>
        /// Separate horizontal and vertical lists, each with its own key prefix; they are saved
        /// independently, so their lengths may differ.
        /// </summary>
        public List<String> lstNotContinuingHorizontalDimline = new List<String>();
        protected String notContinuingHorizontalDimlineStr = "lstNotContinuingHorizontalDimline";
        public List<String> lstNotContinuingVerticalDimline = new List<String>();
        protected String notContinuingVerticalDimlineStr = "lstNotContinuingVerticalDimline";

        public List<String> lstHorizontalDimlineInsideContour = new List<String>();
        protected String horizontalDimlineInsideContourStr = "lstHorizontalDimlineInsideContour";
        public List<String> lstVerticalDimlineInsideContour = new List<String>();
        protected String verticalDimlineInsideContourStr = "lstVerticalDimlineInsideContour";

        public List<String> lstDimIgnoreVertical = new List<String>();
        protected String dimIgnoreVerticalStr = "lstDimIgnoreVertical";
        public List<String> lstDimIgnoreHorizontal = new List<String>();
        protected String dimIgnoreHorizontalStr = "lstDimIgnoreHorizontal";

        /// <summary>
        /// The properties below are plain pass-throughs to the protected fields, with no validation
        /// or change notification.
        /// </summary>
        public String NameOfFrontView
        {
            get { return nameOfFrontView; }
            set { nameOfFrontView = value; }
        }

        public double StartDistanceHorizontalDimensionLineTop
        {
            get { return startDistanceHorizontalDimensionLineTop; }
            set { startDistanceHorizontalDimensionLineTop = value; }
        }
        public double StartDistanceHorizontalDimensionLineBottom
        {
            get { return startDistanceHorizontalDimensionLineBottom; }
            set { startDistanceHorizontalDimensionLineBottom = value; }
        }
        public double StepDistanceHorizontalDimensionLine
        {
            get { return stepDistanceHorizontalDimensionLine; }
            set { stepDistanceHorizontalDimensionLine = value; }
        }

        public double StartDistanceVerticalDimensionLineLeft
        {
            get { return startDistanceVerticalDimensionLineLeft; }
            set { startDistanceVerticalDimensionLineLeft = value; }
        }
        public double StartDistanceVerticalDimensionLineRight
        {
            get { return startDistanceVerticalDimensionLineRight; }
            set { startDistanceVerticalDimensionLineRight = value; }
        }
        public double StepDistanceVerticalDimensionLine
        {
            get { return stepDistanceVerticalDimensionLine; }
            set { stepDistanceVerticalDimensionLine = value; }
        }

        public double DistanceHorizontalDimensionLineOpeningAnchors
        {
            get { return distanceHorizontalDimensionLineOpeningAnchors; }
            set { distanceHorizontalDimensionLineOpeningAnchors = value; }
        }

        public int NoDimLineIfDistanceSmallerThan
        {
            get { return noDimLineIfDistanceSmallerThan; }
            set { noDimLineIfDistanceSmallerThan = value; }
        }

        public int DimLineDimensionType
        {
            get { return dimLineDimensionType; }
            set { dimLineDimensionType = value; }
        }

        public int MaxDistanceAnchorToOpening
        {
            get { return maxDistanceAnchorToOpening; }
            set { maxDistanceAnchorToOpening = value; }
        }


        public bool DrawDimlinesMatSteel
        {
            get { return drawDimlinesMatSteel; }
            set { drawDimlinesMatSteel = value; }
        }
        public bool DrawDimlinesMatConcrete
        {
            get { return drawDimlinesMatConcrete; }
            set { drawDimlinesMatConcrete = value; }
        }
        public bool DrawDimlinesMatOthers
        {
            get { return drawDimlinesMatOthers; }
            set { drawDimlinesMatOthers = value; }
        }
        public bool DrawDimlinesDiscontinuities
        {
            get { return drawDimlinesDiscontinuities; }
            set { drawDimlinesDiscontinuities = value; }
        }
        public bool DrawDimlinesTotal
        {
            get { return drawDimlinesTotal; }
            set { drawDimlinesTotal = value; }
        }

        public bool DrawDimlinesOpeningAnchors
        {
            get { return drawDimlinesOpeningAnchors; }
            set { drawDimlinesOpeningAnchors = value; }
        }

        public bool DrawSubAssembliesInfo
        {
            get { return drawSubAssembliesInfo; }
            set { drawSubAssembliesInfo = value; }
        }

        public bool DrawSubAssembliesName
        {
            get { return drawSubAssembliesName; }
            set { drawSubAssembliesName = value; }
        }


        public bool DrawLabelForOpeningAnchors
        {
            get { return drawLabelForOpeningAnchors; }
            set { drawLabelForOpeningAnchors = value; }
        }

        public double LabelOpeningAnchorInsertionDeltaX
        {
            get { return labelOpeningAnchorInsertionDeltaX; }
            set { labelOpeningAnchorInsertionDeltaX = value; }
        }
        public double LabelOpeningAnchorInsertionDeltaY
        {
            get { return labelOpeningAnchorInsertionDeltaY; }
            set { labelOpeningAnchorInsertionDeltaY = value; }
        }

        public String RankingDimLines
        {
            get { return rankingDimLines; }
            set { rankingDimLines = value; }
        }

        public bool DrawOpeningDimensions
        {
            get { return drawOpeningDimensions; }
            set { drawOpeningDimensions = value; }
        }

        public bool DrawHorTotalDimBottom
        {
            get { return drawHorTotalDimBottom; }
            set { drawHorTotalDimBottom = value; }
        }

        public bool DrawVertTotalDimLeft
        {
            get { return drawVertTotalDimLeft; }
            set { drawVertTotalDimLeft = value; }
        }

        public String AttributeSettingLabelForOpeningAnchors
        {
            get { return attributeSettingLabelForOpeningAnchors; }
            set { attributeSettingLabelForOpeningAnchors = value; }
        }

        public bool DrawSkewedDimlines
        {
            get { return drawSkewedDimlines; }
            set { drawSkewedDimlines = value; }
        }

        public double DrawSkewedDimlinesLimit
        {
            get { return drawSkewedDimlinesLimit; }
            set { drawSkewedDimlinesLimit = value; }
        }

        public double StartDistanceSkewedDimensionLine
        {
            get { return startDistanceSkewedDimensionLine; }
            set { startDistanceSkewedDimensionLine = value; }
        }

        public double StepDistanceSkewedDimensionLine
        {
            get { return stepDistanceSkewedDimensionLine; }
            set { stepDistanceSkewedDimensionLine = value; }
        }

        public double SkewedOffsetRange
        {
            get { return skewedOffsetRange; }
            set { skewedOffsetRange = value; }
        }

        public bool UseSelectionfilterInsteadOfName
        {
            get { return useSelectionfilterInsteadOfName; }
            set { useSelectionfilterInsteadOfName = value; }
        }

        public bool LinkDimensionLines
        {
            get { return linkDimensionLines; }
            set { linkDimensionLines = value; }
        }

        public bool LinkConcreteDimensionLines
        {
            get { return linkConcreteDimensionLines; }
            set { linkConcreteDimensionLines = value; }
        }

        public String DimlineTagSetting
        {
            get { return dimlineTagSetting; }
            set { dimlineTagSetting = value; }
        }

        public int MethodOfDimensionDiscontinues
        {
            get { return methodOfDimensionDiscontinues; }
            set { methodOfDimensionDiscontinues = value; }
        }

        

        /// <summary>
        /// The empty setter silently discards any assignment, so the property can be set in syntax
        /// while its value never changes.
        /// </summary>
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
        /// Has no backing field: reads and writes go straight to Settings.FileName, so setting it
        /// changes the same Settings object that SaveToFile opens and saves.
        /// </summary>
        public String SettingFilename
        {
            get { return Settings.FileName; }
            set { Settings.FileName = value; }
        }


        /// <summary>
        /// Writes every field of this class into Settings and then saves. It returns true after
        /// Save; exceptions from Open, Write or Save are not caught here and reach the caller, so
        /// the method never returns false.
        /// </summary>
        public bool SaveToFile()
        {


            // Open comes before any Write, and every write below relies on the store having been
            // opened first.
            Settings.Open();
            // Write Settings to File
            //------------------------

            Settings.Write("DrawingDefinerName", programName);

            Settings.Write("VersionNumber", versionNumber);

            // From here on each key is the field identifier as text, for example
            // nameof(stepDistanceVerticalDimensionLine) yields
            // "stepDistanceVerticalDimensionLine".
            Settings.Write(nameof(nameOfFrontView), nameOfFrontView);

            Settings.Write(nameof(startDistanceHorizontalDimensionLineTop), startDistanceHorizontalDimensionLineTop);
            Settings.Write(nameof(startDistanceHorizontalDimensionLineBottom), startDistanceHorizontalDimensionLineBottom);
            Settings.Write(nameof(stepDistanceHorizontalDimensionLine), stepDistanceHorizontalDimensionLine);

            Settings.Write(nameof(startDistanceVerticalDimensionLineLeft), startDistanceVerticalDimensionLineLeft);
            Settings.Write(nameof(startDistanceVerticalDimensionLineRight), startDistanceVerticalDimensionLineRight);
            Settings.Write(nameof(stepDistanceVerticalDimensionLine), stepDistanceVerticalDimensionLine);

            Settings.Write(nameof(noDimLineIfDistanceSmallerThan), noDimLineIfDistanceSmallerThan);

            Settings.Write(nameof(dimLineDimensionType), dimLineDimensionType);

            Settings.Write(nameof(maxDistanceAnchorToOpening), maxDistanceAnchorToOpening);

            Settings.Write(nameof(distanceHorizontalDimensionLineOpeningAnchors), distanceHorizontalDimensionLineOpeningAnchors);

            Settings.Write(nameof(drawDimlinesMatSteel), drawDimlinesMatSteel);

            Settings.Write(nameof(drawDimlinesMatConcrete), drawDimlinesMatConcrete);

            Settings.Write(nameof(drawDimlinesMatOthers), drawDimlinesMatOthers);

            Settings.Write(nameof(drawDimlinesDiscontinuities), drawDimlinesDiscontinuities);

            Settings.Write(nameof(drawDimlinesTotal), drawDimlinesTotal);

            Settings.Write(nameof(drawDimlinesOpeningAnchors), drawDimlinesOpeningAnchors);

            Settings.Write(nameof(drawSubAssembliesInfo), drawSubAssembliesInfo);

            Settings.Write(nameof(drawSubAssembliesName), drawSubAssembliesName);

            Settings.Write(nameof(drawLabelForOpeningAnchors), drawLabelForOpeningAnchors);

            Settings.Write(nameof(attributeSettingLabelForOpeningAnchors), attributeSettingLabelForOpeningAnchors);

            Settings.Write(nameof(labelOpeningAnchorInsertionDeltaX), labelOpeningAnchorInsertionDeltaX);

            Settings.Write(nameof(labelOpeningAnchorInsertionDeltaY), labelOpeningAnchorInsertionDeltaY);

            Settings.Write(nameof(rankingDimLines), rankingDimLines);

            Settings.Write(nameof(drawOpeningDimensions), drawOpeningDimensions);

            Settings.Write(nameof(drawHorTotalDimBottom), drawHorTotalDimBottom);

            Settings.Write(nameof(drawVertTotalDimLeft), drawVertTotalDimLeft);

            Settings.Write(nameof(drawSkewedDimlines), drawSkewedDimlines);

            Settings.Write(nameof(drawSkewedDimlinesLimit), drawSkewedDimlinesLimit);

            Settings.Write(nameof(skewedOffsetRange), skewedOffsetRange);

            Settings.Write(nameof(startDistanceSkewedDimensionLine), startDistanceSkewedDimensionLine);

            Settings.Write(nameof(stepDistanceSkewedDimensionLine), stepDistanceSkewedDimensionLine);

            Settings.Write(nameof(useSelectionfilterInsteadOfName), useSelectionfilterInsteadOfName);

            Settings.Write(nameof(linkDimensionLines), linkDimensionLines);

            Settings.Write(nameof(linkConcreteDimensionLines), linkConcreteDimensionLines);

            Settings.Write(nameof(dimlineTagSetting), dimlineTagSetting);

            Settings.Write(nameof(methodOfDimensionDiscontinues), methodOfDimensionDiscontinues);

            
            

            // A single variable is reused for every list key; its initial empty value is always
            // overwritten before any write.
            String entry = "";
            // Each list loop runs numDimRefs times but writes only indices that exist. With
            // numDimRefs 10 and three elements, keys for 0, 1 and 2 are written and the other
            // seven passes do nothing. Elements at index numDimRefs or higher are never written,
            // and if numDimRefs is zero or negative no list entries are saved.
            for (int i = 0; i < numDimRefs; i++)
            {
                
                if (lstSequenceNameGripprofileAboveOpening.Count > i)
                {
                    // The index is formatted with a format string taken from StringTable, so the
                    // exact key text depends on that entry.
                    entry = nameGripprofileAboveOpeningStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstSequenceNameGripprofileAboveOpening[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                // The Count check keeps the indexer in range; without it a list shorter than
                // numDimRefs would throw ArgumentOutOfRangeException.
                if (lstDimIgnore.Count > i)
                {
                    entry = dimIgnoreOrgStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimIgnore[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstDimTwoRef.Count > i)
                {
                    entry = dimTwoRefOrgStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimTwoRef[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstDimMiddleRef.Count > i)
                {
                    entry = dimMiddleRefOrgStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimMiddleRef[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstDimOneRef.Count > i)
                {
                    entry = dimOneRefOrgStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimOneRef[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstDimLastRef.Count > i)
                {
                    entry = dimLastRefOrgStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimLastRef[i]);
                }
            }
            
            


            // These loops use var instead of int; the behaviour is identical to the other loops.
            for (var i = 0; i < numDimRefs; i++)
            {

                if (lstNameOpeningAnchors.Count > i)
                {
                    entry = nameOpeningAnchorsOrgStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstNameOpeningAnchors[i]);
                }
            }

            for (var i = 0; i < numDimRefs; i++)
            {
                    
                // Both parallel lists must have an element at i. If lstPrefixForGroupingParts has
                // 4 items and lstSequenceForGroupingParts has 3, only i = 0..2 are written.
                if (lstPrefixForGroupingParts.Count > i && lstSequenceForGroupingParts.Count > i)
                {
                    // The key suffix is the stored sequence number, so two equal sequence values
                    // produce the same key, and the later write goes to that same key.
                    entry = prefixForGroupingPartsOrgStr + lstSequenceForGroupingParts[i].ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstPrefixForGroupingParts[i]);
                }
            }

            for (var i = 0; i < numDimRefs; i++)
            {

                if (lstDimLineSettings.Count > i)
                {
                    entry = dimLineSettingsOrgStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimLineSettings[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstDimWeldedParts.Count > i)
                {
                    entry = dimWeldedPartsStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimWeldedParts[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstNotContinuingHorizontalDimline.Count > i)
                {
                    entry = notContinuingHorizontalDimlineStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstNotContinuingHorizontalDimline[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstNotContinuingVerticalDimline.Count > i)
                {
                    entry = notContinuingVerticalDimlineStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstNotContinuingVerticalDimline[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstHorizontalDimlineInsideContour.Count > i)
                {
                    entry = horizontalDimlineInsideContourStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstHorizontalDimlineInsideContour[i]);
                }
            }
            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstVerticalDimlineInsideContour.Count > i)
                {
                    entry = verticalDimlineInsideContourStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstVerticalDimlineInsideContour[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstDimIgnoreVertical.Count > i)
                {
                    entry = dimIgnoreVerticalStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimIgnoreVertical[i]);
                }
            }

            for (int i = 0; i < numDimRefs; i++)
            {

                if (lstDimIgnoreHorizontal.Count > i)
                {
                    entry = dimIgnoreHorizontalStr + i.ToString(StringTable.GetString(26057));
                    Settings.Write(entry, lstDimIgnoreHorizontal[i]);
                }
            }



            // Save runs only after all writes have finished; an exception in any earlier write
            // skips it.
            Settings.Save();


            // The only exit is this unconditional true; failures show up as exceptions instead.
            return true;
        }
    }//cl
}
