/*
 * Places curved radial dimension lines on the selected views of cast-unit, assembly and
 * single-part drawings. It does this for the drawing's main part and for beams whose names appear
 * in the secondary-profile list of the shared CurvedDimlinesDefs settings. DoIt switches the model
 * work plane to each view's display coordinate system, removes objects this tool tagged before,
 * loads the view's parts, and then calls FillDimList and CreateCurvedDimlines for each part.
 * FillDimList turns the point sets computed by DimensionDrawer into five-point layouts in dimPos,
 * and CreateCurvedDimlines inserts one radial dimension per layout. DoIt sets the two distances
 * and the step from the settings before each part is drawn.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model;
using DrawTools;
using Part = Tekla.Structures.Model.Part;

internal sealed class CurvedDimlinesDrawer : DrawingDefinerBase
{
    Tekla.Structures.Drawing.DrawingHandler drawingHandler;

    // Start distance left side of girder from casting side
    private double currDistance = 0.0;
    // Start distance right side of girder from mold side
    private double currDistanceMirr = 0.0;
    /// <summary>
    /// Amount added to currDistance, or taken from currDistanceMirr, after each inserted dimension,
    /// so consecutive lines do not overlap.
    /// </summary>
    private double distanceStep = 0.0;

    /// <summary>
    /// Drawing parts loaded for the current view. FillSecondaryPartsFromModel searches this list
    /// for secondary beams.
    /// </summary>
    private List<DrawTools.Core.DrawingPart> dp = new List<DrawTools.Core.DrawingPart>();
    /// <summary>
    /// Five-point layouts waiting to be drawn. The same layout object can appear several times,
    /// once per requested reference line.
    /// </summary>
    private List<DimensionLineLayout> dimPos = new List<DimensionLineLayout>();
    private List<DimensionDrawer> lstDimInfo = new List<DimensionDrawer>();
    /// <summary>
    /// Beams of the current view whose names match an entry of the secondary-profile list.
    /// </summary>
    private List<Beam> secondaryBeams = new List<Beam>();

    public CurvedDimlinesDrawer(Tekla.Structures.Drawing.DrawingHandler drfh)
    {
        // The constructor tags everything it creates with the program name from the settings.
        // Reading and then saving the settings writes the current values, defaults included, back
        // to the store.
        this.drawingHandler = drfh; 
        udaProgramNameValue = def.ProgramName;
        def.ReadFromFile();
        def.SaveToFile();
    }

    private DrawTools.CurvedDimlinesDefs def
    {
        // Every access returns the shared settings instance, so values read in the constructor are
        // the ones DoIt uses.
        get { return DrawTools.CurvedDimlinesDefs.GetInstance(); }
    }
    protected override void FillDrawingObjectsRemoveList()
    {
        // Registers the two kinds of drawing object this class inserts: radial dimensions, and the
        // texts placed in test mode.
        drawingObjectsModuleRemoveList.Add((DrawTools.Core.Constants.DrawingObjectTypes.TEXT)); 
        drawingObjectsModuleRemoveList.Add((DrawTools.Core.Constants.DrawingObjectTypes.CURVEDDIMENSIONRADIAL)); 
    }

    public override void DoIt(Drawing drw, Boolean saveWorkInTool)
    {
        #region switch drw
        // Only the three handled drawing types pass. Any other drawing is logged and left
        // untouched.
        switch (drw)
        {
            case CastUnitDrawing ca:
                break;
            case AssemblyDrawing aD:
                break;
            case SinglePartDrawing sPD:
                break;
            default:
                InformationLog.AddError("Unknown type of drawing!", DrawTools.Core.LogItemInformationType.NOTHING);
                return;
        }
        #endregion
        bool handledDrawing = false;
        Model model = new Model();

        // Koordinatensystem vor der Transformierung des Modells auf die jeweiligen Drawings speichern
        TransformationPlane currentTransformationPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

        try
        {
            // Switching to the global plane first means toModelTransformationPlane holds the
            // model's own coordinate system. This lets each view pass return to it.
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());

            TransformationPlane toModelTransformationPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            DrawingObjectEnumerator viewEnum = drw.GetSheet().GetViews();
            while (viewEnum.MoveNext())
            {
                View view = viewEnum.Current as View;
                if (view != null && HandleThisView(view, def.NameOfFrontView))
                {
                    // From here on, model coordinates come back in the view's display coordinate
                    // system. The dimension points can therefore be used directly in this view.
                    model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(view.DisplayCoordinateSystem));
                    Tekla.Structures.Identifier partIdentifier; 
                    switch (drw)
                    {
                        case CastUnitDrawing c:
                            partIdentifier = c.CastUnitIdentifier; 
                            break;
                        case AssemblyDrawing a:
                            partIdentifier = a.AssemblyIdentifier; 
                            break;
                        default:
                            partIdentifier = (drw as SinglePartDrawing).PartIdentifier;
                            break;
                    }
                    Part rootPart; 
                    // For cast-unit and assembly drawings the dimensioned part is the assembly's
                    // main part. A single-part drawing uses its own part.
                    if (drw is CastUnitDrawing || drw is AssemblyDrawing)
                        rootPart = (model.SelectModelObject(partIdentifier) as Assembly).GetMainPart() as Part; 
                    else
                        rootPart = (Part)model.SelectModelObject(partIdentifier);
                    if (null != rootPart)
                    {
                        DrawingObjectEnumerator allObjInViewEnum = view.GetAllObjects();

                        dp.Clear();
                        dimPos.Clear();
                        lstDimInfo.Clear();

                        // Objects carrying this tool's tag are removed first, so rerunning the
                        // tool replaces its dimensions instead of adding more. A removal alone
                        // already marks the drawing as changed.
                        if (RemoveExistingDrawingObjects(allObjInViewEnum, udaProgramNameValue))
                            handledDrawing = true;

                        LoadDrawingPartsFromModel(ref dp, model, allObjInViewEnum);

                        // The offsets start at the left start distance and its negative.
                        // CreateCurvedDimlines moves them apart by distanceStep on each insert.
                        currDistance = def.StartDistanceVerticalDimensionLineLeft;
                        currDistanceMirr = -def.StartDistanceVerticalDimensionLineLeft;
                        distanceStep = def.StepDistanceHorizontalDimensionLine; 
                        // DimensionDrawer is only run when at least one reference-line count is
                        // positive.
                        if (def.NumberReferenceLineCenter > 0 || def.NumberReferenceLineOuter > 0 || def.NumberReferenceLineInner > 0)
                        {
                            FillDimList(model, view, rootPart,
                                def.NumberReferenceLineInner, def.NumberReferenceLineOuter, def.NumberReferenceLineCenter);
                        }

                        CreateCurvedDimlines(view, ref handledDrawing, def.DimLineSetting);

                        if ((handledDrawing) && (saveWorkInTool))
                        {
                            drw.PlaceViews();
                        }
                    }

                    // For Second profile from List <SecondaryProfile Name: 
                    secondaryBeams.Clear();
                    // This must run before dp is cleared below, because it reads the parts loaded
                    // for this view.
                    FillSecondaryPartsFromModel(); 
                    dp.Clear();
                    dimPos.Clear();
                    lstDimInfo.Clear();


                    for (int idx = 0; idx < secondaryBeams.Count; idx++)
                    {
                        // FillSecondaryPartsFromModel only collects beams whose name is in
                        // lstNameSecondaryProfile, so nameIdx is the first matching index. The
                        // settings lists are read at that index. If a name appears twice in the
                        // list, the beam is collected twice and both passes use the settings at
                        // the first index.
                        int nameIdx = def.lstNameSecondaryProfile.IndexOf(secondaryBeams[idx].Name);
                        currDistance = def.lstStartDistanceVerticalDimensionLineLeft[nameIdx];
                        currDistanceMirr = -def.lstStartDistanceVerticalDimensionLineLeft[nameIdx];
                        distanceStep = def.lstStepDistanceHorizontalDimensionLine[nameIdx];
                        if (def.lstNumberReferenceLineCenter[nameIdx] > 0 || def.lstNumberReferenceLineOuter[nameIdx] > 0 || def.lstNumberReferenceLineInner[nameIdx] > 0)
                        {
                            FillDimList(model, view, secondaryBeams[idx],
                                def.lstNumberReferenceLineInner[nameIdx], def.lstNumberReferenceLineOuter[nameIdx], def.lstNumberReferenceLineCenter[nameIdx]);
                        }

                        CreateCurvedDimlines(view, ref handledDrawing, def.lstDimLineSetting[nameIdx]); 

                        if ((handledDrawing) && (saveWorkInTool))
                        {
                            drw.PlaceViews();
                        }
                    }
                    // The model plane is reset before the next view sets its own display
                    // coordinate system.
                    model.GetWorkPlaneHandler().SetCurrentTransformationPlane(toModelTransformationPlane);

                }
            }
            // Koordinatensystem zurück im Modell setzen
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(currentTransformationPlane);
        }
        catch (Exception ex)
        {
            // The caller's plane is restored here too, so a failure in one view still leaves the
            // model in its prior coordinate system.
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(currentTransformationPlane);
            InformationLog.AddException(ex.ToString(), DrawTools.Core.LogItemInformationType.NOTHING);
        }
        
        if ((handledDrawing) && (saveWorkInTool))
        {
            // The drawing is saved only when something was removed or inserted and the caller
            // asked for the work to be kept.
            if (!drawingHandler.SaveActiveDrawing())
            {
                InformationLog.AddError("Saving not possible!", DrawTools.Core.LogItemInformationType.NOTHING);
            }
        }
    }

    private void FillSecondaryPartsFromModel()
    {
        // For each loaded part that is a Beam, the beam is added once for every entry of the
        // secondary-profile list equal to its name.
        foreach (DrawTools.Core.DrawingPart dr in dp)
        {
            Part p = dr.modelP;
            switch (p)
            {
                case Part testP:
                    switch (p)
                    {
                        case Beam be: // Part.testP ist ein Beam? dann Beam be. 
                                    // vergleich Beamnamen mit liste der Namen der secondaryProfiles.
                            for (int i = 0; i < def.lstNameSecondaryProfile.Count; i++)
                            {
                                if (p.Name.Equals(def.lstNameSecondaryProfile[i]))
                                {
                                    switch (p)
                                    {
                                        case Beam beam: // Wenn der Name des Beams von Part testP gleich dem Namen eines secondaryProfiles ist, 
                                                        // dann lasse dir den beam von testP ausgeben. Beam be. 
                                            if (beam != null)
                                            {
                                                secondaryBeams.Add(beam);
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }
        }
    }

    private void FillDimList(Model model, View dv, Part prt, int numInner, int numOuter, int numCenter)
    {
        Part mainPart = prt;

        if (model != null && dv != null && mainPart != null)
        {
            // DimensionDrawer computes the arc, centre and end points for the part. The layouts
            // below only copy points from it.
            DimensionDrawer dimRadial = new DimensionDrawer();
            dimRadial.Reset();
            dimRadial.Part = mainPart;
            dimRadial.LoadReportProperties();
            dimRadial.Draw(model, dv, mainPart, numInner, numOuter, numCenter);

            if (numCenter > 0)
            {
                DimensionLineLayout radialCenter = new DimensionLineLayout(materialRegister);

                PointList tempPts = new PointList();

                // The centre layout takes the first three outer centre points and then the first
                // two inner centre points. If either set is too short its points are skipped, and
                // CreateCurvedDimlines will not draw a layout with fewer than five points. For
                // example, two outer and two inner points give four.
                if (dimRadial.OuterCenterPoints.Count >= 3)
                {
                    tempPts.Add(dimRadial.OuterCenterPoints[0]);
                    tempPts.Add(dimRadial.OuterCenterPoints[1]);
                    tempPts.Add(dimRadial.OuterCenterPoints[2]);
                }
                if (dimRadial.InnerCenterPoints.Count >= 2)
                {
                    tempPts.Add(dimRadial.InnerCenterPoints[0]);
                    tempPts.Add(dimRadial.InnerCenterPoints[1]);
                }
                // Points are registered under TOTALS as mid points, which CreateCurvedDimlines
                // draws on the currDistance side.
                radialCenter.GetMidPoints(DrawTools.Core.DL_Material.TOTALS).Clear();
                foreach (Point refP in tempPts)
                {
                    radialCenter.RegisterMidPoint(refP, DrawTools.Core.DL_Material.TOTALS, true, true);
                }

                // set format of dimlines as multi radial 

                radialCenter.TickLineTypes[(int)DrawTools.Core.DL_Material.TOTALS] = DrawTools.Core.DL_DimensionLineType.CURVED_DIMENSION_RADIAL;
                // add dimline:

                for (int i = 0; i < numCenter; i++)
                    dimPos.Add(radialCenter);
            }
            if (numOuter > 0)
            {
                DimensionLineLayout radialOuter = new DimensionLineLayout(materialRegister);

                PointList tempPts = new PointList();

                // The outer layout is built the same way from the three outer arc points and the
                // two outer end points.
                if (dimRadial.OuterArcPoints.Count >= 3)
                {
                    tempPts.Add(dimRadial.OuterArcPoints[0]);
                    tempPts.Add(dimRadial.OuterArcPoints[1]);
                    tempPts.Add(dimRadial.OuterArcPoints[2]);
                }
                if (dimRadial.OuterEndPoints.Count >= 2)
                {
                    tempPts.Add(dimRadial.OuterEndPoints[0]);
                    tempPts.Add(dimRadial.OuterEndPoints[1]);
                }
                radialOuter.GetMidPoints(DrawTools.Core.DL_Material.TOTALS).Clear();
                foreach (Point refP in tempPts)
                {
                    radialOuter.RegisterMidPoint(refP, DrawTools.Core.DL_Material.TOTALS, true, true);
                }

                // set format of dimline as multi radial 

                radialOuter.TickLineTypes[(int)DrawTools.Core.DL_Material.TOTALS] = DrawTools.Core.DL_DimensionLineType.CURVED_DIMENSION_RADIAL;
                // add dimline: 
                for (int i = 0; i < numOuter; i++)
                    dimPos.Add(radialOuter);
            }
            if (numInner > 0)
            {
                DimensionLineLayout radialInner = new DimensionLineLayout(materialRegister);

                PointList tempPts = new PointList();

                // The inner layout uses the inner arc and end points. It registers them as text
                // points, so CreateCurvedDimlines draws it on the mirrored, negative-offset side.
                if (dimRadial.InnerArcPoints.Count >= 3)
                {
                    tempPts.Add(dimRadial.InnerArcPoints[0]);
                    tempPts.Add(dimRadial.InnerArcPoints[1]);
                    tempPts.Add(dimRadial.InnerArcPoints[2]);
                }
                if (dimRadial.InnerEndPoints.Count >= 2)
                {
                    tempPts.Add(dimRadial.InnerEndPoints[0]);
                    tempPts.Add(dimRadial.InnerEndPoints[1]);
                }

                radialInner.GetTextPoints(DrawTools.Core.DL_Material.TOTALS).Clear();
                foreach (Point refP in tempPts)
                {
                    radialInner.RegisterTextPoint(refP, DrawTools.Core.DL_Material.TOTALS, true, true);
                }

                // set format of dimline as multi radial

                radialInner.ArrowLineTypes[(int)DrawTools.Core.DL_Material.TOTALS] = DrawTools.Core.DL_DimensionLineType.CURVED_DIMENSION_RADIAL;
                // add dimline: 
                for (int i = 0; i < numInner; i++)
                    dimPos.Add(radialInner);
            }
        }
    }

    private void CreateCurvedDimlines(View view, ref Boolean handledDrawing, string dimLineSetting)
    {
        CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes radialAtt;
        // A named setting is loaded when given. If loading fails, plain default attributes are
        // used without the radial, curved and free settings of the else branch.
        if (0 < dimLineSetting.Length)
        {
            radialAtt = new CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes();
            if (!radialAtt.LoadAttributes(dimLineSetting))
                radialAtt = new CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes();
        }
        else
        {
            radialAtt = new CurvedDimensionSetRadial.CurvedDimensionSetRadialAttributes();
            radialAtt.CurvedDimensionType = DimensionSetBaseAttributes.CurvedDimensionTypes.Radial;
            radialAtt.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Curved;
            radialAtt.Placing.Placing = DimensionSetBaseAttributes.Placings.Free;
        }

        // Create dimensionlines material 
        foreach (DrawTools.Core.DL_Material materialTyp in materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(26302), true, true))
        {
            foreach (DimensionLineLayout dimEntry in dimPos)
            {
                if (dimEntry.GetMidPoints(materialTyp).Count >= 5)
                {
                    //fix Z coordinates
                    for (int j = 0; j < dimEntry.GetMidPoints(materialTyp).Count; j++)
                    {
                        // This sets Z to zero on the stored points, flattening them onto the view
                        // plane before use.
                        dimEntry.GetMidPoints(materialTyp)[j].Z = 0.0;
                    }
                    CurvedDimensionRadial cRD0 = null;
                    if (!def.ReversedSectionview)
                    {
                        // The points go in their stored order: the three arc points, then the two
                        // end points. Reversed section views swap the first and third point and
                        // the last two.
                        cRD0 = new CurvedDimensionRadial((ViewBase)view, dimEntry.GetMidPoints(materialTyp)[0], dimEntry.GetMidPoints(materialTyp)[1], dimEntry.GetMidPoints(materialTyp)[2], dimEntry.GetMidPoints(materialTyp)[3], dimEntry.GetMidPoints(materialTyp)[4], currDistance, radialAtt);
                    }
                    else
                    {
                        cRD0 = new CurvedDimensionRadial((ViewBase)view, dimEntry.GetMidPoints(materialTyp)[2], dimEntry.GetMidPoints(materialTyp)[1], dimEntry.GetMidPoints(materialTyp)[0], dimEntry.GetMidPoints(materialTyp)[4], dimEntry.GetMidPoints(materialTyp)[3], currDistance, radialAtt);

                    }
                    cRD0.Attributes = radialAtt;


                    if (cRD0.Insert())
                    {
                        cRD0.SetUserProperty(udaProgramName, udaProgramNameValue);
                    }
                    // The drawing counts as changed even if Insert fails, and the offset still
                    // moves on.
                    handledDrawing = true;
                    // Each mid-point dimension moves outward by the step. With start 50 and step
                    // 20 they land at 50, 70, 90.
                    currDistance = currDistance + distanceStep;
                    if (def.TestMode)
                    {
                        for (int z = 0; z < dimEntry.GetMidPoints(materialTyp).Count; z++)
                        {
                            Point CTP = dimEntry.GetMidPoints(materialTyp)[z];
                            LeaderLinePlacing cLLP = new LeaderLinePlacing(new Point(CTP));
                            string cTextString = "CDimRadial_P_" + z.ToString();
                            // Test mode labels each point with its index, offset by 300 in X and
                            // Y, with a leader line to the point. The labels carry the tool's tag
                            // so the next run removes them.
                            Text cText = new Text((ViewBase)view, new Point(CTP.X + 300, CTP.Y + 300, CTP.Z), cTextString, cLLP);
                            cText.Attributes.Frame.Type = FrameTypes.None;
                            if (cText.Insert())
                            {
                                cText.SetUserProperty(udaProgramName, udaProgramNameValue);
                            }
                        }
                    }
                }

                if (dimEntry.GetTextPoints(materialTyp).Count >= 5)
                {
                    //fix Z coordinates
                    for (int j = 0; j < dimEntry.GetTextPoints(materialTyp).Count; j++)
                    {
                        dimEntry.GetTextPoints(materialTyp)[j].Z = 0.0;
                    }
                    CurvedDimensionRadial CRD = null;
                    if (!def.ReversedSectionview)
                    {
                        // Text-point layouts use currDistanceMirr, which starts at the negative
                        // start distance and decreases. With start 50 and step 20 that gives -50,
                        // -70, -90.
                        CRD = new CurvedDimensionRadial((ViewBase)view, dimEntry.GetTextPoints(materialTyp)[0], dimEntry.GetTextPoints(materialTyp)[1], dimEntry.GetTextPoints(materialTyp)[2], dimEntry.GetTextPoints(materialTyp)[3], dimEntry.GetTextPoints(materialTyp)[4], currDistanceMirr, radialAtt);
                    }
                    else
                    {
                        CRD = new CurvedDimensionRadial((ViewBase)view, dimEntry.GetTextPoints(materialTyp)[2], dimEntry.GetTextPoints(materialTyp)[1], dimEntry.GetTextPoints(materialTyp)[0], dimEntry.GetTextPoints(materialTyp)[4], dimEntry.GetTextPoints(materialTyp)[3], currDistanceMirr, radialAtt);
                    }
                    CRD.Attributes = radialAtt;

                    if (CRD.Insert())
                    {
                        CRD.SetUserProperty(udaProgramName, udaProgramNameValue);
                    }
                    handledDrawing = true;
                    currDistanceMirr = currDistanceMirr - distanceStep;
                    if (def.TestMode && dimEntry.GetTextPoints(materialTyp).Count >= 5)
                    {
                        for (int indy = 0; indy < dimEntry.GetTextPoints(materialTyp).Count; indy++)
                        {
                            Point MTP = dimEntry.GetTextPoints(materialTyp)[indy];
                            LeaderLinePlacing myLLP = new LeaderLinePlacing(new Point(MTP));
                            string mTextString = "CDimRadial_" + indy.ToString();
                            // Test labels on this side are offset by -300 in X and Y, so they fall
                            // on the opposite side from the mid-point labels.
                            Text mText = new Text((ViewBase)view, new Point(MTP.X - 300, MTP.Y - 300, MTP.Z), mTextString, myLLP);
                            mText.Attributes.Frame.Type = FrameTypes.None;
                            if (mText.Insert())
                            {
                                mText.SetUserProperty(udaProgramName, udaProgramNameValue);
                            }
                        }
                    }
                }
            }
        }
    }

    private enum PlacementKind : int { Default = 0, Secondary = 1, Tertiary = 2 }; 
}
