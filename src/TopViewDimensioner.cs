using System;
using System.Collections;
using DrawTools;
using DrawTools.Core;
using static DrawTools.Core.Constants;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Solid;

/// <summary>
/// Legt die Bemaßungen in der Draufsicht einer Bauteilzeichnung an.
/// </summary>
internal sealed class TopViewDimensioner : DrawingDefinerBase
{
    private static string NAME_TOTAL = StringTable.GetString(27028);

    // ======================================================================
    // Private Felder
    // ======================================================================
    private DrawingHandler m_drawingHandler;
    private double distanceCounter;
    private double distanceCounterStep;
    private DL_Material k_keepMaterial;
    private double minYOfMainPart;
    private double maxYOfMainPart;
    private double zTopPlaneOfCastUnitMainPart;
    private ArrayList primaryPartsDimList = new ArrayList();
    private ArrayList dependingpartnamesmaterial2Dimlines = new ArrayList();

    // ======================================================================
    // Konstruktor
    // ======================================================================
    /// <summary>
    /// Initializes a new instance of the <see cref="TopViewDimensioner" /> class.
    /// </summary>
    /// <param name="drawingHandler">
    /// Zeichnungshandler
    /// </param>
    public TopViewDimensioner(DrawingHandler drawingHandler)
    {
        this.m_drawingHandler = drawingHandler;

        // Zuweisung des User Defined Attribute 'Program Name'
        this.udaProgramNameValue = this.TeklaToolSettings.ProgramName;

        // Read parameters from file
        this.TeklaToolSettings.ReadFromFile();

        // Save parameters to file
        this.TeklaToolSettings.SaveToFile();
    }

    private DimTopViewDefs TeklaToolSettings
    {
        get { return DimTopViewDefs.GetInstance(); }
    }

    /// <summary>
    /// Diese Funktion füllt die Listen der zu entfernenden Zeichnungsobjekte.
    /// Alle von diesem Zeichnungsplugin anzulegenden Bemaßungen sind hier aufgelistet
    ///  - STRAIGHTDIMENSION
    ///  - STRAIGHTDIMENSIONSET
    /// </summary>
    protected override void FillDrawingObjectsRemoveList()
    {
        this.drawingObjectsModuleRemoveList.Add(DrawingObjectTypes.STRAIGHTDIMENSION);
        this.drawingObjectsModuleRemoveList.Add(DrawingObjectTypes.STRAIGHTDIMENSIONSET);
        this.drawingObjectsTeklaRemoveList.Add(DrawingObjectTypes.STRAIGHTDIMENSION);
        this.drawingObjectsTeklaRemoveList.Add(DrawingObjectTypes.STRAIGHTDIMENSIONSET);
    }

    /// <summary>
    /// Hier werden alle gesuchten Bemaßungstypen ausgeführt und in der Zeichnung angelegt
    /// </summary>
    /// <param name="drw">aktuell geöffnete Zeichnung</param>
    /// <param name="saveWorkInTool">ist der Wert 'true' wird die Zeichnung gespeichert, wenn Bemaßungen angelegt wurden</param>
    public override void DoIt(Tekla.Structures.Drawing.Drawing drw, bool saveWorkInTool)
    {
        CastUnitDrawing castUnitDrawing = drw as CastUnitDrawing;
        if (castUnitDrawing == null)
        {
            AssemblyDrawing assemblyDrawing = drw as AssemblyDrawing;
            if (assemblyDrawing == null)
            {
                // Zeichnung ist weder ein 'CastUnitDrawing' noch 'AssemblyDrawing'.
                InformationLog.AddError(StringTable.GetString(24584), LogItemInformationType.NOTHING);
                return;
            }
        }

        bool isMainPart = true;
        bool drawingChanged = false;
        Model mdl = new Model();
        TransformationPlane originalTransformationPlane = mdl.GetWorkPlaneHandler().GetCurrentTransformationPlane();
        try
        {
            // Set to global
            mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
            TransformationPlane transformationPlaneGlobal = mdl.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            DrawingObjectEnumerator viewEnum = drw.GetSheet().GetViews();
            View topView;
            while (viewEnum.MoveNext())
            {
                topView = viewEnum.Current as View;
                if (topView != null)
                {
                    if (this.HandleThisView(topView, this.TeklaToolSettings.NameOfTopView))
                    {
                        // Set workplane to View-cos
                        mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(topView.DisplayCoordinateSystem));
                        Tekla.Structures.Identifier identifier = drw is CastUnitDrawing ? ((CastUnitDrawing)drw).CastUnitIdentifier : ((AssemblyDrawing)drw).AssemblyIdentifier;
                        Assembly assembly = (Assembly)mdl.SelectModelObject(identifier);
                        Beam assemblyMainPart = assembly.GetMainPart() as Beam;
                        if (assemblyMainPart != null)
                        {
                            DrawingObjectEnumerator topViewAllObjects = topView.GetAllObjects();

                            drawingChanged = this.RemoveExistingDrawingObjects(topViewAllObjects, this.udaProgramNameValue) | drawingChanged;

                            this.distanceCounter = this.TeklaToolSettings.StartDistanceHorizontalDimensionLineBottom * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;
                            this.distanceCounterStep = this.TeklaToolSettings.StepDistanceHorizontalDimensionLine * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;

                            Solid ass_solid = assemblyMainPart.GetSolid();

                            Point p0 = new Point(ass_solid.MinimumPoint);
                            Point p1 = new Point(ass_solid.MaximumPoint);

                            this.zTopPlaneOfCastUnitMainPart = topView.RestrictionBox.MinPoint.Z;

                            this.primaryPartsDimList.Clear();

                            // Prepare Material depending prefix parts list
                            this.dependingpartnamesmaterial2Dimlines.Clear();
                            foreach (string ss in this.TeklaToolSettings.lstPrefixForGroupingParts)
                            {
                                NamedCount newEntry = new NamedCount();
                                newEntry.Label = ss;
                                newEntry.Count = -1;
                                this.dependingpartnamesmaterial2Dimlines.Add(newEntry);
                            }

                            isMainPart = true;
                            this.AddDimensionsForAssembly(mdl, topView, assemblyMainPart, isMainPart, ref drawingChanged);

                            // Sekundäre Balken mit gleichem Material wie das Hauptbauteil
                            ArrayList assemblySecondaries = assembly.GetSecondaries();
                            for (int secondaryIndex = 0; secondaryIndex < assemblySecondaries.Count; secondaryIndex++)
                            {
                                Beam secondaryBeam = assemblySecondaries[secondaryIndex] as Beam;
                                if (secondaryBeam != null && assemblyMainPart.Material.MaterialString == secondaryBeam.Material.MaterialString)
                                {
                                    isMainPart = false;
                                    this.AddDimensionsForAssembly(mdl, topView, secondaryBeam, isMainPart, ref drawingChanged);
                                }
                            }

                            if (this.TeklaToolSettings.DimAllInserts || this.TeklaToolSettings.DrawDimlinesMatConcrete)
                            {
                                this.AddTotalMonitorEntrys(mdl, topView, p0, p1, topViewAllObjects);
                            }

                            if (this.TeklaToolSettings.DrawDimlinesMatConcrete)
                            {
                                this.sortDimlineListsOfMaterial();
                                this.AddMainMonitorEntrys();
                                this.addDimlineListsOfMaterialPrimary(topView, ref drawingChanged);
                            }

                            // Gesamtbemaßung
                            if (this.TeklaToolSettings.DrawDimlinesTotal)
                            {
                                string totalAttributesFile = this.GetregisterFileLocationOrPartMarking(mdl, assemblyMainPart.Name);
                                StraightDimensionSet.StraightDimensionSetAttributes totalAttributes;
                                if (totalAttributesFile.Length > 0)
                                {
                                    totalAttributes = new StraightDimensionSet.StraightDimensionSetAttributes(null, totalAttributesFile);
                                }
                                else
                                {
                                    totalAttributes = new StraightDimensionSet.StraightDimensionSetAttributes((Tekla.Structures.Drawing.ModelObject)null);
                                    if (this.TeklaToolSettings.DimLineDimensionType == 0)
                                    {
                                        totalAttributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Relative;
                                    }
                                    else
                                    {
                                        totalAttributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Absolute;
                                    }

                                    totalAttributes.ExtensionLine = DimensionSetBaseAttributes.ExtensionLineTypes.Yes;
                                }

                                totalAttributes.Placing.Placing = DimensionSetBaseAttributes.Placings.Free;

                                PointList totalPoints = new PointList();
                                totalPoints.Add(p0);
                                totalPoints.Add(p1);
                                StraightDimensionSet totalDimension = new StraightDimensionSetHandler().CreateDimensionSet(topView, totalPoints, new Vector(0, -1, 0), this.distanceCounter, totalAttributes);
                                this.distanceCounter += this.distanceCounterStep;
                                totalDimension.SetUserProperty(this.udaProgramName, this.udaProgramNameValue);
                                drawingChanged = true;
                            }

                            if (drawingChanged && saveWorkInTool)
                            {
                                drw.PlaceViews();
                            }
                        }

                        mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(transformationPlaneGlobal);
                    }
                }
            }

            // Now settings are for origin TransformationPlan
            mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalTransformationPlane);
        }
        catch (Exception dddE)
        {
            mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalTransformationPlane);
            InformationLog.AddException(dddE.ToString(), LogItemInformationType.NOTHING);
        }

        if (drawingChanged && saveWorkInTool)
        {
            if (!this.m_drawingHandler.SaveActiveDrawing())
            {
                InformationLog.AddError(StringTable.GetString(25605), LogItemInformationType.NOTHING);
            }
        }
    }

    /// <summary>
    /// Entfernt doppelte Punkte und markiert gleiche Bemaßungslinien.
    /// </summary>
    private void AddMainMonitorEntrys()
    {
        foreach (DL_Material dLMaterial in this.materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(27013), true, false))
        {
            int rndMaterial1stLineCounter = 0;
            DL_Material firstMainDimensionLineMaterial = dLMaterial;
            while (rndMaterial1stLineCounter < this.primaryPartsDimList.Count)
            {
                PointList dl_x = ((DimensionLineLayout)this.primaryPartsDimList[rndMaterial1stLineCounter]).GetTextPoints(firstMainDimensionLineMaterial);
                this.DistanceByXorY(ref dl_x);

                rndMaterial1stLineCounter++;
            }
        }

        foreach (DL_Material dLMaterial in this.materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(27013), true, false))
        {
            for (int rndMaterial1stLineCounter = 0; rndMaterial1stLineCounter < this.primaryPartsDimList.Count; rndMaterial1stLineCounter++)
            {
                int firstMainDimensionLineMaterialInt = (int)dLMaterial;

                this.drawingMainLineMarkingFromXY(firstMainDimensionLineMaterialInt, rndMaterial1stLineCounter, Quadrant.Y);
            }
        }
    }

    private void drawingMainLineMarkingFromXY(int firstMainDimensionLineMaterialInt, int rndMaterial1stLineCounter, Quadrant markerPointsTag)
    {
        DimensionLineLayout unncompliantPointsDimLineCast = (DimensionLineLayout)this.primaryPartsDimList[rndMaterial1stLineCounter];
        DL_Material firstMainDimensionLineMaterial = (DL_Material)firstMainDimensionLineMaterialInt;

        int compareCount = 0;
        switch (markerPointsTag)
        {
            case Quadrant.X:
                compareCount = unncompliantPointsDimLineCast.GetMidPoints(firstMainDimensionLineMaterial).Count;
                break;
            case Quadrant.Y:
                compareCount = unncompliantPointsDimLineCast.GetTextPoints(firstMainDimensionLineMaterial).Count;
                break;
            case Quadrant.MaxX:
                compareCount = unncompliantPointsDimLineCast.GetStartPoints(firstMainDimensionLineMaterial).Count;
                break;
            case Quadrant.MaxY:
                compareCount = unncompliantPointsDimLineCast.GetEndPoints(firstMainDimensionLineMaterial).Count;
                break;
        }

        if (compareCount > 2)
        {
            double doubleminimumUniversaly = 0.0001;
            int similiarIndex = 0;
            int sqlLengh = 0;
            double minComparePointX = 0.0;
            double minComparePointY = 0.0;
            bool firstMaterialPassed = false;

            // Bemaßungen miteinander vergleichen:
            foreach (DL_Material dLMaterial in this.materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(27013), true, false))
            {
                int secondToFirstMainDimensionLineMaterialInt = (int)dLMaterial;
                if (dLMaterial == firstMainDimensionLineMaterial)
                {
                    similiarIndex = rndMaterial1stLineCounter + 1;
                    firstMaterialPassed = true;
                }
                else
                {
                    similiarIndex = firstMaterialPassed ? 0 : this.primaryPartsDimList.Count;
                }

                for (int secondAssemblyDimCounter = similiarIndex; secondAssemblyDimCounter < this.primaryPartsDimList.Count; secondAssemblyDimCounter++)
                {
                    DimensionLineLayout unncompliantPointsDimLineCastCompare = (DimensionLineLayout)this.primaryPartsDimList[secondAssemblyDimCounter];
                    switch (markerPointsTag)
                    {
                        case Quadrant.X:
                            sqlLengh = unncompliantPointsDimLineCastCompare.GetMidPoints(dLMaterial).Count;
                            break;
                        case Quadrant.Y:
                            sqlLengh = unncompliantPointsDimLineCastCompare.GetTextPoints(dLMaterial).Count;
                            break;
                        case Quadrant.MaxX:
                            sqlLengh = unncompliantPointsDimLineCastCompare.GetStartPoints(dLMaterial).Count;
                            break;
                        case Quadrant.MaxY:
                            sqlLengh = unncompliantPointsDimLineCastCompare.GetEndPoints(dLMaterial).Count;
                            break;
                    }

                    if (compareCount != sqlLengh)
                    {
                        continue;
                    }
                    else
                    {
                        bool triggerForEqual = true;
                        for (int linePointsCounter = 0; linePointsCounter < compareCount; linePointsCounter++)
                        {
                            switch (markerPointsTag)
                            {
                                case Quadrant.X:
                                    minComparePointX = unncompliantPointsDimLineCast.GetMidPoints(firstMainDimensionLineMaterial)[linePointsCounter].X;
                                    minComparePointY = unncompliantPointsDimLineCastCompare.GetMidPoints(dLMaterial)[linePointsCounter].X;
                                    break;
                                case Quadrant.Y:
                                    minComparePointX = unncompliantPointsDimLineCast.GetTextPoints(firstMainDimensionLineMaterial)[linePointsCounter].X;
                                    minComparePointY = unncompliantPointsDimLineCastCompare.GetTextPoints(dLMaterial)[linePointsCounter].X;
                                    break;
                                case Quadrant.MaxX:
                                    minComparePointX = unncompliantPointsDimLineCast.GetStartPoints(firstMainDimensionLineMaterial)[linePointsCounter].Y;
                                    minComparePointY = unncompliantPointsDimLineCastCompare.GetStartPoints(dLMaterial)[linePointsCounter].Y;
                                    break;
                                case Quadrant.MaxY:
                                    minComparePointX = unncompliantPointsDimLineCast.GetEndPoints(firstMainDimensionLineMaterial)[linePointsCounter].Y;
                                    minComparePointY = unncompliantPointsDimLineCastCompare.GetEndPoints(dLMaterial)[linePointsCounter].Y;
                                    break;
                            }

                            double linePointCompareSub = Math.Abs(minComparePointX - minComparePointY);

                            if (linePointCompareSub > doubleminimumUniversaly)
                            {
                                triggerForEqual = false;
                                break;
                            }
                        }

                        if (triggerForEqual)
                        {
                            switch (markerPointsTag)
                            {
                                case Quadrant.X:
                                    unncompliantPointsDimLineCastCompare.ShowDiagonal[secondToFirstMainDimensionLineMaterialInt] = true;
                                    break;
                                case Quadrant.Y:
                                    unncompliantPointsDimLineCastCompare.ShowArc[secondToFirstMainDimensionLineMaterialInt] = true;
                                    break;
                                case Quadrant.MaxX:
                                    unncompliantPointsDimLineCastCompare.ShowHorizontal[secondToFirstMainDimensionLineMaterialInt] = true;
                                    break;
                                case Quadrant.MaxY:
                                    unncompliantPointsDimLineCastCompare.ShowVertical[secondToFirstMainDimensionLineMaterialInt] = true;
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sammelt die Einbauteile und Betonbauteile der Ansicht und legt ihre Bemaßungspunkte an.
    /// </summary>
    private void AddTotalMonitorEntrys(Model mdl, View topViewMain, Point topLineMarkingStart, Point topLineMarkingEnd, DrawingObjectEnumerator allViewObjects)
    {
        allViewObjects.Reset();
        ArrayList insertedSolidTracker = new ArrayList();
        while (allViewObjects.MoveNext())
        {
            Tekla.Structures.Drawing.Part viewPart = allViewObjects.Current as Tekla.Structures.Drawing.Part;
            if (viewPart == null)
            {
                continue;
            }

            if (this.TeklaToolSettings.DimAllInserts)
            {
                Tekla.Structures.Model.Part modelPart = mdl.SelectModelObject(viewPart.ModelIdentifier) as Tekla.Structures.Model.Part;
                if (modelPart != null)
                {
                    Assembly regressAssembly = modelPart.GetAssembly();
                    if (!insertedSolidTracker.Contains(regressAssembly.Identifier.ID))
                    {
                        insertedSolidTracker.Add(regressAssembly.Identifier.ID);

                        ArrayList regressSecondAssemblies = regressAssembly.GetSubAssemblies();
                        if (regressSecondAssemblies.Count > 0)
                        {
                            ArrayList ct_assemblySecondaries2 = new ArrayList();

                            // find assemblies/beams using the same material as castunitmain part going inside fullu contour elements.
                            foreach (Assembly assemblyEntry in regressSecondAssemblies)
                            {
                                ArrayList ct_assemblySecondaries = assemblyEntry.GetSecondaries();

                                ArrayList ct_assemblySecondariesID = new ArrayList();
                                foreach (Tekla.Structures.Model.ModelObject assemblyMOEntry in ct_assemblySecondaries)
                                {
                                    ct_assemblySecondariesID.Add(assemblyMOEntry.Identifier.ID);
                                }

                                Tekla.Structures.Model.Part assemblyFullUMainPart = assemblyEntry.GetMainPart() as Tekla.Structures.Model.Part;
                                Solid assFUol_solid = assemblyFullUMainPart.GetSolid();
                                ModelObjectEnumerator moe = mdl.GetModelObjectSelector().GetObjectsByBoundingBox(assFUol_solid.MinimumPoint, assFUol_solid.MaximumPoint);
                                moe.SelectInstances = false;

                                // suchen des Fundamentblock - Contour
                                bool foundContour = false;
                                while (moe.MoveNext() && !foundContour)
                                {
                                    Component fullUStructure = moe.Current as Component;
                                    if (fullUStructure != null)
                                    {
                                        // Structure found
                                        fullUStructure.Select();

                                        // Alle in der Komponente enthaltenen Bauteile extrahieren
                                        ModelObjectEnumerator fullUSecondaries = fullUStructure.GetChildren();
                                        fullUSecondaries.SelectInstances = false;
                                        while (fullUSecondaries.MoveNext())
                                        {
                                            Tekla.Structures.Model.Part fullUSecondary = fullUSecondaries.Current as Tekla.Structures.Model.Part;
                                            if (fullUSecondary != null)
                                            {
                                                if (fullUSecondary.Select())
                                                {
                                                    // Contour gefunden
                                                    if (ct_assemblySecondariesID.Contains(fullUSecondary.Identifier.ID) || fullUSecondary.Identifier.ID == assemblyFullUMainPart.Identifier.ID)
                                                    {
                                                        string partMatModelObjectGetReportProperty = string.Empty;
                                                        fullUSecondary.GetReportProperty(StringTable.GetString(25014), ref partMatModelObjectGetReportProperty);
                                                        bool include = false;
                                                        if (this.TeklaToolSettings.DrawDimlinesMatSteel)
                                                        {
                                                            if (partMatModelObjectGetReportProperty == StringTable.GetString(25092) || partMatModelObjectGetReportProperty == StringTable.GetString(25102))
                                                            {
                                                                include = true;
                                                            }
                                                        }

                                                        if (include)
                                                        {
                                                            ct_assemblySecondaries2.Add(assemblyEntry.Identifier.ID);
                                                            if (fullUSecondary is Beam)
                                                            {
                                                                double beamXYModHalf = 0.01;
                                                                Beam fullUSecondaryBeam = fullUSecondary as Beam;
                                                                if (fullUSecondaryBeam != null)
                                                                {
                                                                    // Check end and start-point for secondary beam is the same
                                                                    if (Math.Abs(fullUSecondaryBeam.EndPoint.X - fullUSecondaryBeam.StartPoint.X) < beamXYModHalf
                                                                        && Math.Abs(fullUSecondaryBeam.EndPoint.Y - fullUSecondaryBeam.StartPoint.Y) < beamXYModHalf
                                                                        && Math.Abs(fullUSecondaryBeam.EndPoint.Z - fullUSecondaryBeam.StartPoint.Z) > beamXYModHalf)
                                                                    {
                                                                        // Check top of secondary beam against top plane
                                                                        if ((fullUSecondaryBeam.GetSolid().MaximumPoint.Z - this.zTopPlaneOfCastUnitMainPart) > (-1.0 * beamXYModHalf))
                                                                        {
                                                                            this.AddDimensionsForFullU(mdl, topViewMain, fullUSecondaryBeam);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        foundContour = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Now add other FUll U - Bars
                            foreach (Assembly assemblyEntry in regressSecondAssemblies)
                            {
                                if (!ct_assemblySecondaries2.Contains(assemblyEntry.Identifier.ID))
                                {
                                    Tekla.Structures.Model.Part assemblyEntryMainPart = assemblyEntry.GetMainPart() as Tekla.Structures.Model.Part;

                                    string assemblyEntryMainPartMatModelObjectGetReportProperty = string.Empty;
                                    assemblyEntryMainPart.GetReportProperty(StringTable.GetString(25014), ref assemblyEntryMainPartMatModelObjectGetReportProperty);
                                    if (assemblyEntryMainPartMatModelObjectGetReportProperty == StringTable.GetString(25092) || assemblyEntryMainPartMatModelObjectGetReportProperty == StringTable.GetString(25102))
                                    {
                                        if (!this.TeklaToolSettings.DrawDimlinesMatSteel)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (!this.TeklaToolSettings.DrawDimlinesMatOthers)
                                        {
                                            continue;
                                        }
                                    }

                                    if (assemblyEntryMainPart is Beam)
                                    {
                                        double beamXYModHalf = 0.01;
                                        Beam fullUSecondaryBeam = assemblyEntryMainPart as Beam;
                                        if (fullUSecondaryBeam != null)
                                        {
                                            // Check end and start-point for secondary beam is the same
                                            if (Math.Abs(fullUSecondaryBeam.EndPoint.X - fullUSecondaryBeam.StartPoint.X) < beamXYModHalf
                                                && Math.Abs(fullUSecondaryBeam.EndPoint.Y - fullUSecondaryBeam.StartPoint.Y) < beamXYModHalf
                                                && Math.Abs(fullUSecondaryBeam.EndPoint.Z - fullUSecondaryBeam.StartPoint.Z) > beamXYModHalf)
                                            {
                                                // Check top of secondary beam against top plane
                                                if ((fullUSecondaryBeam.GetSolid().MaximumPoint.Z - this.zTopPlaneOfCastUnitMainPart) > (-1.0 * beamXYModHalf))
                                                {
                                                    this.AddDimensionsForFullU(mdl, topViewMain, fullUSecondaryBeam);
                                                }
                                            }
                                        }
                                    }

                                    ct_assemblySecondaries2.Add(assemblyEntry.Identifier.ID);
                                }
                            }
                        }
                    }
                }
            }

            if (!this.TeklaToolSettings.DrawDimlinesMatConcrete)
            {
                continue;
            }

            Tekla.Structures.Model.ModelObject regressModelObject = mdl.SelectModelObject(viewPart.ModelIdentifier);
            if (!(regressModelObject is Beam))
            {
                continue;
            }

            Beam regressingPartBeam = (Beam)regressModelObject;
            string reportPropertyValMatLabKey = string.Empty;
            regressingPartBeam.GetReportProperty(StringTable.GetString(25014), ref reportPropertyValMatLabKey);
            if (reportPropertyValMatLabKey != StringTable.GetString(24960))
            {
                continue;
            }

            this.k_keepMaterial = DL_Material.CONCRETE;
            Solid composeRSolid = regressingPartBeam.GetSolid();

            if (!(composeRSolid.MaximumPoint.Z - this.zTopPlaneOfCastUnitMainPart > -0.01))
            {
                continue;
            }

            Point cellPointTop = new Point((composeRSolid.MinimumPoint.X + composeRSolid.MaximumPoint.X) / 2, (composeRSolid.MinimumPoint.Y + composeRSolid.MaximumPoint.Y) / 2);
            int indexByPartsName = this.prefixCheckPartName(mdl, regressingPartBeam.Name, regressingPartBeam.Name, topLineMarkingStart, topLineMarkingEnd);

            Tekla.Structures.Model.Part partModelObject = (Tekla.Structures.Model.Part)regressModelObject;
            int priorityIndicatorRp = this.PARTSELECTIONGetValueForReportProperty(mdl, partModelObject);
            switch (priorityIndicatorRp)
            {
                case 0:
                    break;

                case 11:
                    this.drawingpointer(cellPointTop, cellPointTop, topLineMarkingStart, topLineMarkingEnd, indexByPartsName);
                    break;
                default:
                    this.drawingpointer(composeRSolid.MinimumPoint, cellPointTop, topLineMarkingStart, topLineMarkingEnd, indexByPartsName);
                    this.drawingpointer(composeRSolid.MaximumPoint, cellPointTop, topLineMarkingStart, topLineMarkingEnd, indexByPartsName);
                    break;
            }
        }
    }

    /// <summary>
    /// Legt die Bemaßung eines senkrechten Einbauteils an.
    /// </summary>
    private void AddDimensionsForFullU(Model mdl, View topViewMain, Beam fullUBeam)
    {
        double distanceToMaxY = Math.Abs(this.maxYOfMainPart - fullUBeam.StartPoint.Y);
        double distanceToMinY = Math.Abs(this.minYOfMainPart - fullUBeam.StartPoint.Y);
        bool isInMiddle = false;
        double middleDifference = Math.Abs(distanceToMaxY - distanceToMinY);
        double middleTolerance = 0.001;
        if (middleDifference < middleTolerance)
        {
            isInMiddle = true;
        }

        if (!this.TeklaToolSettings.DimInsertIfInMiddleOfTopView && isInMiddle)
        {
            return;
        }

        string attributesFile = this.GetregisterFileLocationOrPartMarking(mdl, fullUBeam.Name);
        StraightDimensionSet.StraightDimensionSetAttributes attributes;
        if (attributesFile.Length > 0)
        {
            attributes = new StraightDimensionSet.StraightDimensionSetAttributes(null, attributesFile);
        }
        else
        {
            attributes = new StraightDimensionSet.StraightDimensionSetAttributes((Tekla.Structures.Drawing.ModelObject)null);
            if (this.TeklaToolSettings.DimLineDimensionType == 0)
            {
                attributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Relative;
            }
            else
            {
                attributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Absolute;
            }

            attributes.ExtensionLine = DimensionSetBaseAttributes.ExtensionLineTypes.Yes;
        }

        attributes.Placing.Placing = DimensionSetBaseAttributes.Placings.Free;

        double insertDistance = this.TeklaToolSettings.DistanceDimLineInsert * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topViewMain).Scale;
        PointList insertPoints = new PointList();
        if (this.TeklaToolSettings.DimInsertToCastAndMoldSide)
        {
            insertPoints.Add(new Point(fullUBeam.StartPoint.X, this.minYOfMainPart));
        }

        insertPoints.Add(new Point(fullUBeam.StartPoint.X, fullUBeam.StartPoint.Y));
        insertPoints.Add(new Point(fullUBeam.StartPoint.X, this.maxYOfMainPart));
        StraightDimensionSet insertDimension = new StraightDimensionSetHandler().CreateDimensionSet(topViewMain, insertPoints, new Vector(-1, 0, 0), insertDistance, attributes);
        if (insertDimension != null)
        {
            insertDimension.SetUserProperty(this.udaProgramName, this.udaProgramNameValue);
        }
    }

    /// <summary>
    /// Bemaßt die höchstgelegene Seite eines Balkens in der Draufsicht.
    /// </summary>
    private void AddDimensionsForAssembly(Model mdl, View topView, Beam assemblymainBeam, bool isMainPart, ref bool drawingChanged)
    {
        Solid solid = assemblymainBeam.GetSolid();
        if (solid.MaximumPoint.Z - this.zTopPlaneOfCastUnitMainPart < -0.01)
        {
            return;
        }

        FaceEnumerator faceEnumerator = solid.GetFaceEnumerator();
        bool foundBestFace = false;
        Point[] bestPointList = new Point[20];
        int bestPointCount = 0;
        Point[] currentPointList = new Point[20];
        int currentPointCount = 0;
        double zAverage = -100000.0;
        while (faceEnumerator.MoveNext())
        {
            Face face = faceEnumerator.Current;
            LoopEnumerator loopEnumerator = face.GetLoopEnumerator();
            while (loopEnumerator.MoveNext())
            {
                currentPointCount = 0;
                VertexEnumerator vertxEnumerator = loopEnumerator.Current.GetVertexEnumerator();
                double currentZAverage = -100000.0;
                double zsum = 0.0;
                while (vertxEnumerator.MoveNext())
                {
                    currentPointList[currentPointCount] = vertxEnumerator.Current;
                    zsum = zsum + currentPointList[currentPointCount].Z;
                    currentPointCount++;

                    if (currentPointCount > 19)
                    {
                        break;
                    }
                }

                currentZAverage = zsum / currentPointCount;

                if (!(currentZAverage > zAverage))
                {
                    break;
                }

                zAverage = currentZAverage;
                foundBestFace = true;
                for (int l = 0; l < currentPointCount; l++)
                {
                    bestPointList[l] = currentPointList[l];
                }

                bestPointCount = currentPointCount;
            }
        }

        if (!foundBestFace)
        {
            return;
        }

        // Die beiden Punkte mit dem kleinsten X ermitteln
        Point firstPoint = new Point(100000, 0, 0);
        Point secondPoint = new Point(100000, 0, 0);
        if (isMainPart)
        {
            this.minYOfMainPart = 100000;
            this.maxYOfMainPart = -100000;
        }

        for (int k = 0; k < bestPointCount; k++)
        {
            if (bestPointList[k].X < firstPoint.X)
            {
                secondPoint = firstPoint;
                firstPoint = bestPointList[k];
            }
            else if (bestPointList[k].X < secondPoint.X)
            {
                secondPoint = bestPointList[k];
            }

            if (isMainPart)
            {
                if (bestPointList[k].Y < this.minYOfMainPart)
                {
                    this.minYOfMainPart = bestPointList[k].Y;
                }

                if (bestPointList[k].Y > this.maxYOfMainPart)
                {
                    this.maxYOfMainPart = bestPointList[k].Y;
                }
            }
        }

        double dimensionDistance;
        if (isMainPart)
        {
            dimensionDistance = this.TeklaToolSettings.DistanceDimLinePrimary * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;
        }
        else
        {
            dimensionDistance = this.TeklaToolSettings.DistanceDimLineSecondary * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;
        }

        string attributesFile = this.GetregisterFileLocationOrPartMarking(mdl, assemblymainBeam.Name);
        StraightDimensionSet.StraightDimensionSetAttributes attributes;
        if (attributesFile.Length > 0)
        {
            attributes = new StraightDimensionSet.StraightDimensionSetAttributes(null, attributesFile);
        }
        else
        {
            attributes = new StraightDimensionSet.StraightDimensionSetAttributes((Tekla.Structures.Drawing.ModelObject)null);
            if (this.TeklaToolSettings.DimLineDimensionType == 0)
            {
                attributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Relative;
            }
            else
            {
                attributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Absolute;
            }

            attributes.ExtensionLine = DimensionSetBaseAttributes.ExtensionLineTypes.Yes;
        }

        attributes.Placing.Placing = DimensionSetBaseAttributes.Placings.Free;

        if (isMainPart)
        {
            PointList pl = new PointList();
            pl.Add(firstPoint);
            pl.Add(secondPoint);
            StraightDimensionSet sDS1 = new StraightDimensionSetHandler().CreateDimensionSet(topView, pl, new Vector(-1, 0, 0), dimensionDistance, attributes);
            sDS1.SetUserProperty(this.udaProgramName, this.udaProgramNameValue);
            drawingChanged = true;
            return;
        }

        // Sekundäre Bauteile an eine vorhandene Bemaßung anhängen
        DrawingObjectEnumerator viewObjects = topView.GetObjects();
        StraightDimensionSet existingDimensionSet = null;
        while (viewObjects.MoveNext())
        {
            if (viewObjects.Current is StraightDimensionSet)
            {
                existingDimensionSet = viewObjects.Current as StraightDimensionSet;
                break;
            }
        }

        if (existingDimensionSet != null)
        {
            PointList pl2 = new PointList();
            pl2.Add(firstPoint);
            pl2.Add(secondPoint);
            StraightDimensionSet sDS2 = new StraightDimensionSetHandler().CreateDimensionSet(topView, pl2, new Vector(-1, 0, 0), dimensionDistance, attributes);
            existingDimensionSet.AddToDimensionSet(sDS2);
            existingDimensionSet.Modify();
        }

        drawingChanged = true;
    }

    private void DistanceByXorY(ref PointList ListOfPoints)
    {
        int drawingItemsCounterMB = ListOfPoints.Count;
        while (drawingItemsCounterMB > 2)
        {
            double minCompare = 0.0001;
            double boundCounterMissRate = 0;
            int indexByMbKeyOfList = 0;
            for (indexByMbKeyOfList = 0; indexByMbKeyOfList < ListOfPoints.Count; indexByMbKeyOfList++)
            {
                if (indexByMbKeyOfList == 0)
                {
                    boundCounterMissRate = ListOfPoints[indexByMbKeyOfList].X;
                    continue;
                }

                if (Math.Abs(boundCounterMissRate - ListOfPoints[indexByMbKeyOfList].X) < minCompare)
                {
                    ListOfPoints.RemoveAt(indexByMbKeyOfList);
                    indexByMbKeyOfList--;
                    continue;
                }

                boundCounterMissRate = ListOfPoints[indexByMbKeyOfList].X;
            }

            break;
        }
    }

    private void sortDimlineListsOfMaterial()
    {
        foreach (DimensionLineLayout ff in this.primaryPartsDimList)
        {
            foreach (DL_Material dLMaterial in this.materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(27013), true, true))
            {
                if (ff.GetTextPoints(dLMaterial).Count > 2)
                {
                    PointList textPoints = ff.GetTextPoints(dLMaterial);
                    this.fastesortByXY(ref textPoints, 0, textPoints.Count);
                }
            }
        }
    }

    #region Methoden für Sortierung VERSION 2
    private void fastesortByXY(ref PointList A, int p, int r)
    {
        while (r > 1)
        {
            int i = 0;
            int j = r - 1;
            Point x = A[p + (j / 2)];
            Point w;
            Point d;

            while (true)
            {
                w = A[p + i];
                while (w.X < x.X || w.X == x.X && w.Y < x.Y)
                {
                    i++;
                    w = A[p + i];
                }

                w = A[p + j];
                while (w.X > x.X || w.X == x.X && w.Y > x.Y)
                {
                    j--;
                    w = A[p + j];
                }

                if (i > j)
                {
                    break;
                }

                d = A[p + i];
                A[p + i] = A[p + j];
                A[p + j] = d;
                i++;
                j--;
                if (i > j)
                {
                    break;
                }
            }

            if (j + 1 < r - i)
            {
                if (j > 0)
                {
                    this.fastesortByXY(ref A, p, j + 1);
                }

                p += i;
                r -= i;
            }
            else
            {
                if (i < r - 1)
                {
                    this.fastesortByXY(ref A, p + i, r - i);
                }

                r = j + 1;
            }
        }
    }
    #endregion

    private void addDimlineListsOfMaterialPrimary(View topViewMain, ref bool drawingChanged)
    {
        // Von .. bis: Beginn alle Bauteilabmessungsdaten
        foreach (DL_Material dLMaterial in this.materialRegister.GetRegisterdMaterialsSequence())
        {
            int currentDLMaterial = (int)dLMaterial;

            foreach (DimensionLineLayout ff in this.primaryPartsDimList)
            {
                StraightDimensionSet.StraightDimensionSetAttributes attributes;
                if (ff.Description.Length > 0)
                {
                    attributes = new StraightDimensionSet.StraightDimensionSetAttributes(null, ff.Description);
                }
                else
                {
                    attributes = new StraightDimensionSet.StraightDimensionSetAttributes((Tekla.Structures.Drawing.ModelObject)null);
                    if (this.TeklaToolSettings.DimLineDimensionType == 0)
                    {
                        attributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Relative;
                    }
                    else
                    {
                        attributes.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Absolute;
                    }

                    attributes.ExtensionLine = DimensionSetBaseAttributes.ExtensionLineTypes.Yes;
                }

                attributes.Placing.Placing = DimensionSetBaseAttributes.Placings.Free;

                if (ff.GetTextPoints(dLMaterial).Count <= 2)
                {
                    continue;
                }

                if (ff.ShowArc[currentDLMaterial])
                {
                    continue;
                }

                StraightDimensionSet sDS2 = new StraightDimensionSetHandler().CreateDimensionSet(topViewMain, ff.GetTextPoints(dLMaterial), new Vector(0, -1, 0), this.distanceCounter, attributes);
                this.distanceCounter += this.distanceCounterStep;

                sDS2.SetUserProperty(this.udaProgramName, this.udaProgramNameValue);
                drawingChanged = true;
            }
        }
    }

    private int PARTSELECTIONGetValueForReportProperty(Model mdl, Tekla.Structures.Model.Part fd)
    {
        foreach (string partName in this.TeklaToolSettings.lstDimIgnore)
        {
            if (IsPartSameByCriteria(mdl, fd, partName, this.TeklaToolSettings.UseSelectionfilterInsteadOfName))
            {
                return 0;
            }
            else
            {
                continue;
            }
        }

        foreach (string partName in this.TeklaToolSettings.lstDimMiddleRef)
        {
            if (IsPartSameByCriteria(mdl, fd, partName, this.TeklaToolSettings.UseSelectionfilterInsteadOfName))
            {
                return 11;
            }
            else
            {
                continue;
            }
        }

        return 2;
    }

    private int prefixCheckPartName(Model mdl, string partsName, string partMaterialOrMainName, Point cmpMainRight, Point cmpMainRightMax)
    {
        bool foundBefore = false;
        int indexByPartsName = -1;
        string groupName = partMaterialOrMainName;
        if (partMaterialOrMainName != NAME_TOTAL)
        {
            bool prefixFound = false;
            foreach (NamedCount sortListSlmlPFO in this.dependingpartnamesmaterial2Dimlines)
            {
                foreach (string prefix in sortListSlmlPFO.Label.Split(new char[] { ';' }))
                {
                    if (partMaterialOrMainName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        prefixFound = true;
                        groupName = sortListSlmlPFO.Label;
                        if (sortListSlmlPFO.Count == -1)
                        {
                            sortListSlmlPFO.Count = (int)this.k_keepMaterial;
                            break;
                        }

                        this.k_keepMaterial = (DL_Material)sortListSlmlPFO.Count;

                        break;
                    }
                }

                if (prefixFound)
                {
                    break;
                }
            }
        }

        foreach (DimensionLineLayout secondDimList in this.primaryPartsDimList)
        {
            if (secondDimList.Label == groupName)
            {
                foundBefore = true;
                indexByPartsName = this.primaryPartsDimList.IndexOf(secondDimList);
                break;
            }
        }

        if (foundBefore)
        {
            return indexByPartsName;
        }

        DimensionLineLayout primaryDimLineEntryList = new DimensionLineLayout(this.materialRegister);
        primaryDimLineEntryList.Label = groupName;
        primaryDimLineEntryList.Description = this.GetregisterFileLocationOrPartMarking(mdl, partsName);

        primaryDimLineEntryList.RegisterTextPoint(cmpMainRight, this.k_keepMaterial, false, false);
        primaryDimLineEntryList.RegisterTextPoint(cmpMainRightMax, this.k_keepMaterial, false, false);

        return this.primaryPartsDimList.Add(primaryDimLineEntryList);
    }

    /// <summary>
    /// Liefert die Bemaßungseinstellungsdatei für den Bauteilnamen oder einen leeren Text.
    /// </summary>
    private string GetregisterFileLocationOrPartMarking(Model mdl, string partName)
    {
        foreach (string dimLineSetting in this.TeklaToolSettings.lstDimLineSettings)
        {
            string[] settingParts = dimLineSetting.Split(new char[] { ';' });
            if (settingParts.GetLength(0) <= 1)
            {
                continue;
            }

            if (string.Compare(partName, settingParts[0], true) == 0)
            {
                if (FileHandler.CheckFileExistence(mdl, settingParts[1], StringTable.GetString(25206), true, StringTable.GetString(25210)))
                {
                    return settingParts[1];
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Fügt einen Bemaßungspunkt hinzu, wenn er weit genug von Anfang und Ende entfernt ist.
    /// </summary>
    /// <param name="m">Bemaßungspunkt</param>
    /// <param name="n">Mittelpunkt des Bauteils</param>
    private void drawingpointer(Point m, Point n, Point distanceMarkingStart, Point distanceMarkingEnd, int indexByPartsName)
    {
        DimensionLineLayout secondDimList = (DimensionLineLayout)this.primaryPartsDimList[indexByPartsName];

        if (Math.Abs(m.X - distanceMarkingStart.X) > this.TeklaToolSettings.NoDimLineIfDistanceSmallerThan)
        {
            if (Math.Abs(m.X - distanceMarkingEnd.X) > this.TeklaToolSettings.NoDimLineIfDistanceSmallerThan)
            {
                secondDimList.RegisterTextPoint(m, this.k_keepMaterial, true, true);
            }
        }
    }
}
