/*
 * Places a symbol at one end of each foundation pile shown in the configured views of a drawing,
 * choosing the symbol from settings. DoIt walks the sheet's views and switches the model work
 * plane to the display coordinate system of each view it handles. It then removes the objects an
 * earlier run left in that view. For each drawing part whose model object is a beam that meets the
 * pile criteria, it asks GetSymbolOfPile for a symbol string and hands that string to
 * AddCastMarkToView. All settings come from the shared SymFoundationPilesDefs instance, which the
 * constructor reads and writes back once. The work plane in force before the call is put back at
 * the end, also after an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DrawTools;
using Drawings=Tekla.Structures.Drawing;
using Tekla.Structures.Drawing;
using pelnovel;
using Tekla.Structures;
using DrawTools.Core;

using Tek = Tekla.Structures.Model;
using Tekla.Structures.Model;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Geometry3d;

internal sealed class FoundationPilesDrawer : DrawingDefinerBase
{
    #region Variables
    /// <summary>
    /// Used only to save the active drawing at the end of DoIt.
    /// </summary>
    private DrawingHandler drwHndl;

    #endregion Variables

    #region Properties

    /// <summary>
    /// Each access returns the shared settings object, so this drawer sees the same lists and
    /// values as any other caller of SymFoundationPilesDefs.GetInstance.
    /// </summary>
    private SymFoundationPilesDefs defs
    {
        get
        {
            return SymFoundationPilesDefs.GetInstance();
        }
    }
    #endregion Properties

    #region Constructors
    public FoundationPilesDrawer(DrawingHandler drwHndl)
    {
    	this.drwHndl = drwHndl;
    	// This value is what DoIt passes to RemoveExistingDrawingObjects and what
    	// AddCastMarkToView writes onto each new symbol.
    	udaProgramNameValue = defs.ProgramName;
        // Reading before saving leaves the store holding whatever ReadFromFile loaded or filled
        // in.
        defs.ReadFromFile();
    	defs.SaveToFile();
    }
   
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Places a symbol at the lower end of every foundation pile in the views.
    /// </summary>
    /// <param name="drw">The drawing</param>
    /// <param name="saveWorkInTool">Whether the drawing is arranged and saved afterwards</param>
    public override void DoIt(Drawings.Drawing drw, bool saveWorkInTool)
    {
        bool modified = false;
        Tek.Model model = new Tek.Model();
        // Kept so the caller's work plane can be restored both after the loop and in the catch
        // block.
        Tek.TransformationPlane originalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
        try
        {
            // An empty TransformationPlane is the global one; it is captured next so each view can
            // return to it.
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new Tek.TransformationPlane());
            Tek.TransformationPlane globalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            DrawingObjectEnumerator views = drw.GetSheet().GetViews();
            while (views.MoveNext())
            {
                View view = views.Current as View;
                if (view != null && HandleThisView(view, defs.NameOfView))
                {
                    // From here model coordinates are read in the view's display system, so the
                    // centre-line points used by AddCastMarkToView are in view coordinates.
                    model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new Tek.TransformationPlane(view.DisplayCoordinateSystem));
                    // Removal comes before any new symbol is added to this view. The
                    // non-short-circuit | keeps modified true once any view has set it.
                    modified = RemoveExistingDrawingObjects(view.GetAllObjects(), udaProgramNameValue) | modified;

                    // A second enumerator is taken because the first was handed to the removal
                    // call.
                    DrawingObjectEnumerator viewObjects = view.GetAllObjects();
                    while (viewObjects.MoveNext())
                    {
                        Drawings.Part drawingPart = viewObjects.Current as Drawings.Part;
                        // Parts whose model object is not a Beam give null and are skipped.
                        Tek.Beam pile = drawingPart == null ? null : model.SelectModelObject(drawingPart.ModelIdentifier) as Tek.Beam;
                        // A beam counts as a pile if IsPartSameByCriteria matches the configured
                        // pile name with either value of its last argument.
                        if (pile != null && (IsPartSameByCriteria(model, pile, defs.NameOfFoundationpiles, false) || IsPartSameByCriteria(model, pile, defs.NameOfFoundationpiles, true)))
                        {
                            string position = "";
                            // position stays empty if the report property is not found. It is the
                            // match key for placement method 2 and the name used in log messages.
                            pile.GetReportProperty(StringTable.GetString(25003), ref position);
                            // Angle 0 is passed, so the negation inside AddCastMarkToView leaves
                            // it at 0.
                            modified = AddCastMarkToView(view, GetSymbolOfPile(model, pile, position), pile, position, 0.0) | modified;
                        }
                    }
                    // Returns to the global plane before the next view sets its own.
                    model.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);
                }
            }
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
        }
        catch (Exception ex)
        {
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
            // After this, no further views are handled, but symbols already inserted stay and
            // modified keeps its value.
            InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);
        }

        // This also runs after an exception if something was already changed, so partial work is
        // arranged and saved.
        if (modified && saveWorkInTool)
        {
            drw.PlaceViews();
            if (!drwHndl.SaveActiveDrawing())
            {
                InformationLog.AddError("Active drawing could not be saved", LogItemInformationType.NOTHING);
            }
        }
    }

    /// <summary>
    /// Gives the symbol of the pile by the method of symbol placement: 1 profile, 2 cast unit position,
    /// 3 design group mark, 4 selection filter; the symbol for undefined piles when nothing matches.
    /// </summary>
    private string GetSymbolOfPile(Tek.Model model, Tek.Beam pile, string position)
    {
        List<string> keys = new List<string>();
        List<string> symbols = new List<string>();
        string value = "";
        // Each method picks a pair of parallel lists and, except for method 4, the pile value to
        // compare. Any other method value leaves both lists empty, so the undefined-pile symbol is
        // returned.
        switch (defs.MethodOfSymbolPlacement)
        {
            case 1:
                keys = defs.lstProfiles;
                symbols = defs.lstSymbols;
                value = pile.Profile.ProfileString;
                break;
            case 2:
                keys = defs.lstCastUnitPos;
                symbols = defs.lstCastUnitPosSymbols;
                value = position;
                break;
            case 3:
                keys = defs.lstDesignGroupMark;
                symbols = defs.lstDesignGroupMarkSymbols;
                // If the property cannot be read, value stays empty.
                pile.GetReportProperty("DESIGN_GROUP_MARK", ref value);
                break;
            case 4:
                keys = defs.lstSelectionFilter;
                symbols = defs.lstSelectionFilterSymbols;
                break;
        }

        // Stops at the shorter list, so a key with no symbol at its index is never matched. The
        // first match wins.
        for (int i = 0; i < keys.Count && i < symbols.Count; i++)
        {
            // Method 4 tests each key as a criteria name against the pile. The others compare
            // case-insensitively: profile kass_350 matches key KASS_350 and, with the built-in
            // lists, gives SYMBOL@1.
            if (defs.MethodOfSymbolPlacement == 4 ? IsPartSameByCriteria(model, pile, keys[i], true) : String.Compare(keys[i], value, true) == 0)
            {
                return symbols[i];
            }
        }
        return defs.SymbolForUndefinedPiles;
    }

    /// <summary>
    /// Indicates which drawing object types are removed by this tool.
    /// </summary>
    protected override void FillDrawingObjectsRemoveList()
    {
        // Registers symbols as the object type this tool lists for removal in the base class.
        drawingObjectsModuleRemoveList.Add(DrawTools.Core.Constants.DrawingObjectTypes.SYMBOL);
    }

    /// <summary>
    /// Inserts a cast mark symbol at the lower end point of the beam.
    /// </summary>
    /// <param name="curBeam"></param>
    private bool AddCastMarkToView(View mainView, String strSymbol, Tekla.Structures.Model.Beam curBeam, String markName, double angle)
    {
        bool success = false;

        //mirror the picture of -angle for top views
        angle *= -1;

        // GetCenterLine(false) returns points in the current work plane; the first and last
        // entries are the two ends.
        ArrayList arrPoints = curBeam.GetCenterLine(false);
        Point pTempBeamP1 = arrPoints[0] as Point;
        Point pTempBeamP2 = arrPoints[arrPoints.Count - 1] as Point;

        if (pTempBeamP1 == null || pTempBeamP2 == null)
            return false;

        //which point ist lower, takes it 
        double xInsert;
        double yInsert;
        // The end with the smaller Z in the view's display system is taken; on equal Z the last
        // point is used.
        if (pTempBeamP1.Z < pTempBeamP2.Z)
        {
            xInsert = pTempBeamP1.X;
            yInsert = pTempBeamP1.Y;
        }
        else
        {
            xInsert = pTempBeamP2.X;
            yInsert = pTempBeamP2.Y;
        }

        double partWidth = 0.0;
        double partHeight = 0.0;
        // A failed read is only logged. The height then stays 0, and the symbol below is given
        // height 0.
        if (!curBeam.GetReportProperty("PART_WIDTH", ref partWidth))
        {
            InformationLog.AddError("Width of Beam for Castmark on " + markName + " could not be calculated", LogItemInformationType.NOTHING);
        }

        if (!curBeam.GetReportProperty("PART_HEIGHT", ref partHeight))
        {
            InformationLog.AddError("Height of Beam for Castmark on" + markName + " could not be calculated", LogItemInformationType.NOTHING);
        }

        // Z is dropped, so the symbol lies on the view plane at the chosen end.
        Point pInsert = new Point(xInsert, yInsert);
        // Symbol strings have the form file@index. For example, SYMBOL@3 gives file SYMBOL and
        // index 3, and any part after a second @ is ignored.
        string[] symAttsAndMark = strSymbol.Split('@');
        if (symAttsAndMark.GetLength(0) > 1)
        {
            // A non-numeric index makes Convert.ToInt32 throw; the exception reaches the catch in
            // DoIt.
            Int32 mark = Convert.ToInt32(symAttsAndMark[1]);
            SymbolInfo TempSymInfo = new SymbolInfo(symAttsAndMark[0], mark);
            Symbol symCastmark = new Symbol(mainView, pInsert, TempSymInfo);

            // Part height divided by the view scale: for example, 350 at scale 20 gives 17.5 on
            // the sheet.
            symCastmark.Attributes.Height = partHeight / TeklaComponentHandler.Drawings.View.GetView(ref mainView).Scale;
            symCastmark.Attributes.Angle = angle;
            if (symCastmark.Insert())
            {
                // The tag is set only after a successful Insert, so a symbol that failed to insert
                // gets no tag and the method returns false.
                symCastmark.SetUserProperty(udaProgramName, udaProgramNameValue);
                success = true;
            }
        }
        else
        {
            // Without an @ there is no index, so nothing is inserted and false is returned.
            InformationLog.AddWarning("Symbol ("+strSymbol+") do not contain any symbol number or symbol attributes, please define symbol accordantly to: " + defs.SettingFilename + ".", LogItemInformationType.NOTHING);
        }
        return success;
    }
    #endregion Methods
}
