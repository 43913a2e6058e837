/*
 * Adds straight dimensions to the top view of a cast-unit or assembly drawing, reading model
 * geometry in the view's own coordinate system. DoIt makes one pass per handled view. It removes
 * earlier dimensions, measures the highest face of the main part and of same-material secondaries,
 * gathers insert and concrete-part points into labelled horizontal lines, sorts them, flags
 * repeated lines, and draws the rest followed by a total dimension. The main part must be measured
 * first because it sets minYOfMainPart and maxYOfMainPart, which the insert dimensions read.
 * distanceCounter moves each horizontal line one step further out.
 */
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
    /// <summary>
    /// Label compared in prefixCheckPartName. A part name equal to it skips prefix grouping and
    /// keeps its own name as the line label.
    /// </summary>
    private static string NAME_TOTAL = StringTable.GetString(27028);

    // ======================================================================
    // Private Felder
    // ======================================================================
    private DrawingHandler m_drawingHandler;
    /// <summary>
    /// Offset of the next horizontal dimension line, already multiplied by the view scale. Each
    /// drawn horizontal line adds distanceCounterStep, so start 10, step 8 and scale 20 place the
    /// lines at 200, 360, 520 and so on.
    /// </summary>
    private double distanceCounter;
    private double distanceCounterStep;
    /// <summary>
    /// Material handed to RegisterTextPoint. It is set to CONCRETE for each concrete part and may
    /// then be replaced by the material a prefix group was first bound to.
    /// </summary>
    private DL_Material currentMaterial;
    /// <summary>
    /// Y extent of the main part's highest face. It is written only when AddDimensionsForAssembly
    /// runs with isMainPart true and is read by AddDimensionsForFullU, so in each view the main
    /// part must be processed before any inserts.
    /// </summary>
    private double minYOfMainPart;
    private double maxYOfMainPart;
    /// <summary>
    /// Depth limit in view coordinates, taken from the restriction box. Parts whose solid top lies
    /// more than 0.01 below it are left out.
    /// </summary>
    private double zTopPlaneOfCastUnitMainPart;
    /// <summary>
    /// Holds DimensionLineLayout entries, one per group label. A position in this list is the index
    /// returned by prefixCheckPartName and passed to AddDimensionPoint.
    /// </summary>
    private ArrayList primaryPartsDimList = new ArrayList();
    /// <summary>
    /// Holds NamedCount entries, one per configured prefix string. Each entry's Material stays -1
    /// until the first matching part binds it.
    /// </summary>
    private ArrayList prefixGroups = new ArrayList();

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
        // The handler is kept only to save the active drawing at the end of DoIt. The program-name
        // value assigned next tags every created dimension set and is passed to
        // RemoveExistingDrawingObjects. Settings are then read and written straight back through
        // the shared instance.
        this.m_drawingHandler = drawingHandler;

        // Zuweisung des User Defined Attribute 'Program Name'
        this.udaProgramNameValue = this.TeklaToolSettings.ProgramName;

        // Read parameters from file
        this.TeklaToolSettings.ReadFromFile();

        // Save parameters to file
        this.TeklaToolSettings.SaveToFile();
    }

    /// <summary>
    /// Each access returns DimTopViewDefs.GetInstance(), so every read in this class sees the same
    /// settings object, including the values loaded in the constructor.
    /// </summary>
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
        // Both inherited lists receive the same two types, which match the straight dimension sets
        // this class creates.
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
        // Only cast-unit and assembly drawings are handled. Any other drawing kind is logged and
        // left unchanged.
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

        // drawingChanged collects results across all handled views and decides both PlaceViews and
        // the final save.
        bool isMainPart = true;
        bool drawingChanged = false;
        Model mdl = new Model();
        // The current work plane is saved so it can be restored both after normal completion and
        // in the catch block.
        TransformationPlane originalTransformationPlane = mdl.GetWorkPlaneHandler().GetCurrentTransformationPlane();
        try
        {
            // Set to global
            mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
            // The captured global plane resets the work plane after each handled view, before the
            // next view is examined.
            TransformationPlane transformationPlaneGlobal = mdl.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            DrawingObjectEnumerator viewEnum = drw.GetSheet().GetViews();
            View topView;
            while (viewEnum.MoveNext())
            {
                topView = viewEnum.Current as View;
                if (topView != null)
                {
                    // Views are selected by HandleThisView using the configured top-view name.
                    // Every view that passes gets its own full pass.
                    if (this.HandleThisView(topView, this.TeklaToolSettings.NameOfTopView))
                    {
                        // Set workplane to View-cos
                        mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(topView.DisplayCoordinateSystem));
                        // The work plane was just set to the view's display coordinate system, so
                        // model geometry read from here on (solids, beam points) comes in view
                        // coordinates. X and Y then lie in the sheet and Z is depth.
                        Tekla.Structures.Identifier identifier = drw is CastUnitDrawing ? ((CastUnitDrawing)drw).CastUnitIdentifier : ((AssemblyDrawing)drw).AssemblyIdentifier;
                        Assembly assembly = (Assembly)mdl.SelectModelObject(identifier);
                        // Only a Beam main part is dimensioned. For any other main part the view
                        // gets no dimensions, but the work plane is still reset.
                        Beam assemblyMainPart = assembly.GetMainPart() as Beam;
                        if (assemblyMainPart != null)
                        {
                            // This same enumerator is reset and walked again later by
                            // AddTotalMonitorEntrys.
                            DrawingObjectEnumerator topViewAllObjects = topView.GetAllObjects();

                            // The non-short-circuit | makes the removal run even when
                            // drawingChanged is already true from an earlier view.
                            drawingChanged = this.RemoveExistingDrawingObjects(topViewAllObjects, this.udaProgramNameValue) | drawingChanged;

                            // Settings are in paper units and are multiplied by the view scale to
                            // give view units. For example, a start distance of 10 at scale 20
                            // gives 200.
                            this.distanceCounter = this.TeklaToolSettings.StartDistanceHorizontalDimensionLineBottom * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;
                            this.distanceCounterStep = this.TeklaToolSettings.StepDistanceHorizontalDimensionLine * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;

                            Solid ass_solid = assemblyMainPart.GetSolid();

                            // The solid's minimum and maximum points, in view coordinates, are the
                            // ends of the total dimension. They are also the start and end markers
                            // registered on every labelled line.
                            Point p0 = new Point(ass_solid.MinimumPoint);
                            Point p1 = new Point(ass_solid.MaximumPoint);

                            // Reset for each view so the depth tests use this view's restriction
                            // box.
                            this.zTopPlaneOfCastUnitMainPart = topView.RestrictionBox.MinPoint.Z;

                            // Cleared for each view so lines gathered in another view are never
                            // redrawn here.
                            this.primaryPartsDimList.Clear();

                            // Prepare Material depending prefix parts list
                            this.prefixGroups.Clear();
                            // Each prefix entry becomes a fresh group with Material -1, so
                            // material bindings never carry over from a previous view.
                            foreach (string ss in this.TeklaToolSettings.lstPrefixForGroupingParts)
                            {
                                NamedCount newEntry = new NamedCount();
                                newEntry.Label = ss;
                                newEntry.Material = -1;
                                this.prefixGroups.Add(newEntry);
                            }

                            isMainPart = true;
                            // The main part goes first. It creates a dimension set that the
                            // secondary runs can append to, and it sets the Y extent that the
                            // inserts use.
                            this.AddDimensionsForAssembly(mdl, topView, assemblyMainPart, isMainPart, ref drawingChanged);

                            // Sekundäre Balken mit gleichem Material wie das Hauptbauteil
                            ArrayList assemblySecondaries = assembly.GetSecondaries();
                            for (int secondaryIndex = 0; secondaryIndex < assemblySecondaries.Count; secondaryIndex++)
                            {
                                Beam secondaryBeam = assemblySecondaries[secondaryIndex] as Beam;
                                // A secondary is measured only if it is a Beam whose material
                                // string matches the main part's exactly. All other secondaries
                                // are skipped.
                                if (secondaryBeam != null && assemblyMainPart.Material.MaterialString == secondaryBeam.Material.MaterialString)
                                {
                                    isMainPart = false;
                                    this.AddDimensionsForAssembly(mdl, topView, secondaryBeam, isMainPart, ref drawingChanged);
                                }
                            }

                            // Inserts and concrete points are gathered in one walk over the view's
                            // parts, so the walk runs if either setting is on.
                            if (this.TeklaToolSettings.DimAllInserts || this.TeklaToolSettings.DrawDimlinesMatConcrete)
                            {
                                this.AddTotalMonitorEntrys(mdl, topView, p0, p1, topViewAllObjects);
                            }

                            if (this.TeklaToolSettings.DrawDimlinesMatConcrete)
                            {
                                // Order matters here. Text points are sorted before
                                // AddMainMonitorEntrys thins near-equal X values, so that such
                                // values sit next to each other. Lines are flagged before
                                // addDimlineListsOfMaterialPrimary, which skips the flagged ones.
                                this.sortDimlineListsOfMaterial();
                                this.AddMainMonitorEntrys();
                                this.addDimlineListsOfMaterialPrimary(topView, ref drawingChanged);
                            }

                            // Gesamtbemaßung
                            if (this.TeklaToolSettings.DrawDimlinesTotal)
                            {
                                // The main part's name selects an attributes file. If none is
                                // found, default attributes get the configured relative or
                                // absolute type and extension lines.
                                string totalAttributesFile = this.GetDimensionAttributesFile(mdl, assemblyMainPart.Name);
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
                                // The total dimension spans the two solid corners and is offset in
                                // the -Y direction by the current distanceCounter. The counter
                                // then steps, so this line sits beyond any material lines drawn
                                // before it.
                                StraightDimensionSet totalDimension = new StraightDimensionSetHandler().CreateDimensionSet(topView, totalPoints, new Vector(0, -1, 0), this.distanceCounter, totalAttributes);
                                this.distanceCounter += this.distanceCounterStep;
                                totalDimension.SetUserProperty(this.udaProgramName, this.udaProgramNameValue);
                                drawingChanged = true;
                            }

                            if (drawingChanged && saveWorkInTool)
                            {
                                // PlaceViews runs for each handled view that leaves drawingChanged
                                // true, but only when saving is requested.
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
        catch (Exception ex)
        {
            // An exception from any view ends processing of all remaining views. The original work
            // plane is restored and the exception text is logged, but changes made so far still
            // count toward the save below.
            mdl.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalTransformationPlane);
            InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);
        }

        if (drawingChanged && saveWorkInTool)
        {
            // A failed save is logged, not thrown.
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
        // First pass: for each material in the sequence, every line's text points are thinned so
        // no two neighbours are closer than 0.0001 in X. sortDimlineListsOfMaterial runs before
        // this in DoIt, which puts near-equal X values next to each other.
        foreach (DL_Material dLMaterial in this.materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(27013), true, false))
        {
            int lineIndex = 0;
            DL_Material firstMainDimensionLineMaterial = dLMaterial;
            while (lineIndex < this.primaryPartsDimList.Count)
            {
                PointList dl_x = ((DimensionLineLayout)this.primaryPartsDimList[lineIndex]).GetTextPoints(firstMainDimensionLineMaterial);
                this.RemoveDuplicateX(ref dl_x);

                lineIndex++;
            }
        }

        // Second pass: every line is compared, material by material, with other lines using
        // text-point X values. A match sets ShowArc on the compared line, and
        // addDimlineListsOfMaterialPrimary then skips that line.
        foreach (DL_Material dLMaterial in this.materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(27013), true, false))
        {
            for (int lineIndex = 0; lineIndex < this.primaryPartsDimList.Count; lineIndex++)
            {
                this.drawingMainLineMarkingFromXY((int)dLMaterial, lineIndex, Quadrant.Y);
            }
        }
    }

    /// <summary>
    /// Compares one line's points for one material against other lines, coordinate by coordinate
    /// within 0.0001, and sets a flag on each line found equal. markerPointsTag selects the list
    /// and flag: X uses mid points and ShowDiagonal; Y uses text points and ShowArc; MaxX compares
    /// start points by Y and sets ShowHorizontal; MaxY compares end points by Y and sets
    /// ShowVertical. Only Y is passed in this class.
    /// </summary>
    private void drawingMainLineMarkingFromXY(int firstMainDimensionLineMaterialInt, int lineIndex, Quadrant markerPointsTag)
    {
        DimensionLineLayout dimLine = (DimensionLineLayout)this.primaryPartsDimList[lineIndex];
        // The material arrives as an int and is cast back to DL_Material for the point getters.
        DL_Material firstMainDimensionLineMaterial = (DL_Material)firstMainDimensionLineMaterialInt;

        int compareCount = 0;
        switch (markerPointsTag)
        {
            case Quadrant.X:
                compareCount = dimLine.GetMidPoints(firstMainDimensionLineMaterial).Count;
                break;
            case Quadrant.Y:
                compareCount = dimLine.GetTextPoints(firstMainDimensionLineMaterial).Count;
                break;
            case Quadrant.MaxX:
                compareCount = dimLine.GetStartPoints(firstMainDimensionLineMaterial).Count;
                break;
            case Quadrant.MaxY:
                compareCount = dimLine.GetEndPoints(firstMainDimensionLineMaterial).Count;
                break;
        }

        // Only lists with more than two points are compared. addDimlineListsOfMaterialPrimary
        // likewise draws nothing for lines with two or fewer.
        if (compareCount > 2)
        {
            double tolerance = 0.0001;
            int startIndex = 0;
            int otherCount = 0;
            double coordinate = 0.0;
            double otherCoordinate = 0.0;
            bool firstMaterialPassed = false;

            // Bemaßungen miteinander vergleichen:
            foreach (DL_Material dLMaterial in this.materialRegister.GetSequencedDimlinesMaterials(StringTable.GetString(27013), true, false))
            {
                int materialIndex = (int)dLMaterial;
                if (dLMaterial == firstMainDimensionLineMaterial)
                {
                    startIndex = lineIndex + 1;
                    firstMaterialPassed = true;
                }
                else
                {
                    startIndex = firstMaterialPassed ? 0 : this.primaryPartsDimList.Count;
                }

                for (int otherIndex = startIndex; otherIndex < this.primaryPartsDimList.Count; otherIndex++)
                {
                    DimensionLineLayout otherDimLine = (DimensionLineLayout)this.primaryPartsDimList[otherIndex];
                    switch (markerPointsTag)
                    {
                        case Quadrant.X:
                            otherCount = otherDimLine.GetMidPoints(dLMaterial).Count;
                            break;
                        case Quadrant.Y:
                            otherCount = otherDimLine.GetTextPoints(dLMaterial).Count;
                            break;
                        case Quadrant.MaxX:
                            otherCount = otherDimLine.GetStartPoints(dLMaterial).Count;
                            break;
                        case Quadrant.MaxY:
                            otherCount = otherDimLine.GetEndPoints(dLMaterial).Count;
                            break;
                    }

                    // Lists of different length cannot be equal, so only lists with equal counts
                    // are compared, point by point and in list order.
                    if (compareCount != otherCount)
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
                                    coordinate = dimLine.GetMidPoints(firstMainDimensionLineMaterial)[linePointsCounter].X;
                                    otherCoordinate = otherDimLine.GetMidPoints(dLMaterial)[linePointsCounter].X;
                                    break;
                                case Quadrant.Y:
                                    coordinate = dimLine.GetTextPoints(firstMainDimensionLineMaterial)[linePointsCounter].X;
                                    otherCoordinate = otherDimLine.GetTextPoints(dLMaterial)[linePointsCounter].X;
                                    break;
                                case Quadrant.MaxX:
                                    coordinate = dimLine.GetStartPoints(firstMainDimensionLineMaterial)[linePointsCounter].Y;
                                    otherCoordinate = otherDimLine.GetStartPoints(dLMaterial)[linePointsCounter].Y;
                                    break;
                                case Quadrant.MaxY:
                                    coordinate = dimLine.GetEndPoints(firstMainDimensionLineMaterial)[linePointsCounter].Y;
                                    otherCoordinate = otherDimLine.GetEndPoints(dLMaterial)[linePointsCounter].Y;
                                    break;
                            }

                            // A single coordinate that differs by more than 0.0001 ends the
                            // comparison for this pair. For example, 1200.00005 and 1200.0 count
                            // as equal; 1200.001 and 1200.0 do not.
                            if (Math.Abs(coordinate - otherCoordinate) > tolerance)
                            {
                                triggerForEqual = false;
                                break;
                            }
                        }

                        // The flag goes to the compared line, at the index of the material it was
                        // compared under.
                        if (triggerForEqual)
                        {
                            switch (markerPointsTag)
                            {
                                case Quadrant.X:
                                    otherDimLine.ShowDiagonal[materialIndex] = true;
                                    break;
                                case Quadrant.Y:
                                    otherDimLine.ShowArc[materialIndex] = true;
                                    break;
                                case Quadrant.MaxX:
                                    otherDimLine.ShowHorizontal[materialIndex] = true;
                                    break;
                                case Quadrant.MaxY:
                                    otherDimLine.ShowVertical[materialIndex] = true;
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
        // Reset lets the enumerator already used for removing old objects be walked again from the
        // start.
        allViewObjects.Reset();
        // Records assembly IDs already searched for inserts, so other parts of the same assembly
        // do not repeat the sub-assembly search.
        ArrayList handledAssemblyIds = new ArrayList();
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
                    Assembly partAssembly = modelPart.GetAssembly();
                    if (!handledAssemblyIds.Contains(partAssembly.Identifier.ID))
                    {
                        handledAssemblyIds.Add(partAssembly.Identifier.ID);

                        ArrayList subAssemblies = partAssembly.GetSubAssemblies();
                        // The insert search runs only for assemblies that have sub-assemblies. A
                        // part whose assembly has none adds no insert dimensions.
                        if (subAssemblies.Count > 0)
                        {
                            ArrayList handledSubAssemblyIds = new ArrayList();

                            // find assemblies/beams using the same material as castunitmain part going inside fullu contour elements.
                            foreach (Assembly assemblyEntry in subAssemblies)
                            {
                                // IDs of the sub-assembly's secondaries, used to recognise which
                                // component children belong to it.
                                ArrayList ct_assemblySecondaries = assemblyEntry.GetSecondaries();

                                ArrayList ct_assemblySecondariesID = new ArrayList();
                                foreach (Tekla.Structures.Model.ModelObject assemblyMOEntry in ct_assemblySecondaries)
                                {
                                    ct_assemblySecondariesID.Add(assemblyMOEntry.Identifier.ID);
                                }

                                Tekla.Structures.Model.Part assemblyFullUMainPart = assemblyEntry.GetMainPart() as Tekla.Structures.Model.Part;
                                Solid mainPartSolid = assemblyFullUMainPart.GetSolid();
                                // Objects inside the bounding box of the sub-assembly's main part
                                // are scanned for a Component. That component's children are
                                // matched against the sub-assembly's main part and secondaries.
                                ModelObjectEnumerator moe = mdl.GetModelObjectSelector().GetObjectsByBoundingBox(mainPartSolid.MinimumPoint, mainPartSolid.MaximumPoint);
                                moe.SelectInstances = false;

                                // suchen des Fundamentblock - Contour
                                bool foundContour = false;
                                // foundContour stops the scan at the first component child that
                                // belongs to the sub-assembly, whether or not that child was
                                // dimensioned.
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
                                                        string partMaterialType = string.Empty;
                                                        fullUSecondary.GetReportProperty(StringTable.GetString(25014), ref partMaterialType);
                                                        bool include = false;
                                                        // The sub-assembly is marked handled, and its
                                                        // vertical beam dimensioned, only when the steel
                                                        // setting is on and the child's material type is one
                                                        // of the two tested here. Otherwise the second pass
                                                        // gets another chance at it.
                                                        if (this.TeklaToolSettings.DrawDimlinesMatSteel)
                                                        {
                                                            if (partMaterialType == StringTable.GetString(25092) || partMaterialType == StringTable.GetString(25102))
                                                            {
                                                                include = true;
                                                            }
                                                        }

                                                        if (include)
                                                        {
                                                            handledSubAssemblyIds.Add(assemblyEntry.Identifier.ID);
                                                            if (fullUSecondary is Beam)
                                                            {
                                                                // A beam counts as vertical when its start and end
                                                                // differ by less than 0.01 in X and Y but by more
                                                                // than 0.01 in Z, in view coordinates. For example,
                                                                // start (500, 200, 0) and end (500, 200, 300)
                                                                // qualifies. Its solid top must also reach to within
                                                                // 0.01 of the depth limit.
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
                            foreach (Assembly assemblyEntry in subAssemblies)
                            {
                                // The second pass covers sub-assemblies not handled above and
                                // filters each main part by material type. The two steel types
                                // need the steel setting; any other type needs the others setting.
                                if (!handledSubAssemblyIds.Contains(assemblyEntry.Identifier.ID))
                                {
                                    Tekla.Structures.Model.Part assemblyEntryMainPart = assemblyEntry.GetMainPart() as Tekla.Structures.Model.Part;

                                    string mainPartMaterialType = string.Empty;
                                    assemblyEntryMainPart.GetReportProperty(StringTable.GetString(25014), ref mainPartMaterialType);
                                    if (mainPartMaterialType == StringTable.GetString(25092) || mainPartMaterialType == StringTable.GetString(25102))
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

                                    // Same vertical and depth tests as in the first pass. The
                                    // entry is marked handled whether or not it was dimensioned.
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

                                    handledSubAssemblyIds.Add(assemblyEntry.Identifier.ID);
                                }
                            }
                        }
                    }
                }
            }

            // From here on the code deals with concrete parts. It runs for each view part
            // regardless of the insert handling above.
            if (!this.TeklaToolSettings.DrawDimlinesMatConcrete)
            {
                continue;
            }

            // Only beams whose material-type report property equals the string tested below are
            // used, and they are registered under CONCRETE.
            Tekla.Structures.Model.ModelObject modelObject = mdl.SelectModelObject(viewPart.ModelIdentifier);
            if (!(modelObject is Beam))
            {
                continue;
            }

            Beam beam = (Beam)modelObject;
            string materialType = string.Empty;
            beam.GetReportProperty(StringTable.GetString(25014), ref materialType);
            if (materialType != StringTable.GetString(24960))
            {
                continue;
            }

            this.currentMaterial = DL_Material.CONCRETE;
            Solid beamSolid = beam.GetSolid();

            // Parts whose top lies 0.01 or more below the depth limit are skipped. For example,
            // with a limit of 0, a top at -0.005 is kept and a top at -0.02 is not.
            if (!(beamSolid.MaximumPoint.Z - this.zTopPlaneOfCastUnitMainPart > -0.01))
            {
                continue;
            }

            // Centre of the solid's bounding box in X and Y, with Z left at zero.
            Point centerPoint = new Point((beamSolid.MinimumPoint.X + beamSolid.MaximumPoint.X) / 2, (beamSolid.MinimumPoint.Y + beamSolid.MaximumPoint.Y) / 2);
            // Finds or creates the labelled line for this part. The call may replace
            // currentMaterial with a prefix group's bound material, so it must run after
            // currentMaterial is set to CONCRETE.
            int indexByPartsName = this.prefixCheckPartName(mdl, beam.Name, beam.Name, topLineMarkingStart, topLineMarkingEnd);

            Tekla.Structures.Model.Part partModelObject = (Tekla.Structures.Model.Part)modelObject;
            // IGNORE still creates the labelled line but adds no point. MIDDLE_REF adds the
            // centre. Every other type adds both bounding-box corners. Each added point is subject
            // to the distance check in AddDimensionPoint.
            switch (this.GetDimensionType(mdl, partModelObject))
            {
                case DL_DimensionType.IGNORE:
                    break;

                case DL_DimensionType.MIDDLE_REF:
                    this.AddDimensionPoint(centerPoint, centerPoint, topLineMarkingStart, topLineMarkingEnd, indexByPartsName);
                    break;
                default:
                    this.AddDimensionPoint(beamSolid.MinimumPoint, centerPoint, topLineMarkingStart, topLineMarkingEnd, indexByPartsName);
                    this.AddDimensionPoint(beamSolid.MaximumPoint, centerPoint, topLineMarkingStart, topLineMarkingEnd, indexByPartsName);
                    break;
            }
        }
    }

    /// <summary>
    /// Legt die Bemaßung eines senkrechten Einbauteils an.
    /// </summary>
    private void AddDimensionsForFullU(Model mdl, View topViewMain, Beam fullUBeam)
    {
        // The distances from the insert's start Y to both edges of the main part's top face decide
        // whether the insert sits in the middle. Example: minY 0, maxY 2000 and start Y 1000 give
        // 1000 and 1000, a difference below 0.001, so the insert is dropped unless
        // DimInsertIfInMiddleOfTopView is set.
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

        // Attributes come from the file configured for the beam name. Otherwise defaults are built
        // with the configured dimension type and extension lines. Placing is free in both cases.
        string attributesFile = this.GetDimensionAttributesFile(mdl, fullUBeam.Name);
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

        // All points share the insert's X. They run from the optional cast and mold edge at minY,
        // through the insert, to maxY, forming a dimension along Y that is placed toward -X at the
        // scaled insert distance.
        double insertDistance = this.TeklaToolSettings.DistanceDimLineInsert * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topViewMain).Scale;
        PointList insertPoints = new PointList();
        if (this.TeklaToolSettings.DimInsertToCastAndMoldSide)
        {
            insertPoints.Add(new Point(fullUBeam.StartPoint.X, this.minYOfMainPart));
        }

        insertPoints.Add(new Point(fullUBeam.StartPoint.X, fullUBeam.StartPoint.Y));
        insertPoints.Add(new Point(fullUBeam.StartPoint.X, this.maxYOfMainPart));
        StraightDimensionSet insertDimension = new StraightDimensionSetHandler().CreateDimensionSet(topViewMain, insertPoints, new Vector(-1, 0, 0), insertDistance, attributes);
        // Only a created set is tagged; a null result is passed over.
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
        // Beams whose solid top lies more than 0.01 below the depth limit are not measured.
        Solid solid = assemblymainBeam.GetSolid();
        if (solid.MaximumPoint.Z - this.zTopPlaneOfCastUnitMainPart < -0.01)
        {
            return;
        }

        FaceEnumerator faceEnumerator = solid.GetFaceEnumerator();
        bool foundBestFace = false;
        // Each loop's vertices are copied into fixed 20-slot arrays, so a loop with more vertices
        // keeps only its first 20.
        Point[] bestPointList = new Point[20];
        int bestPointCount = 0;
        Point[] currentPointList = new Point[20];
        int currentPointCount = 0;
        // zAverage holds the highest average vertex Z seen so far, starting at -100000. The loop
        // with the highest average becomes the outline that is measured.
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

                // A loop with no vertices gives 0/0, which is NaN and fails the comparison below.
                currentZAverage = zsum / currentPointCount;

                // This break leaves only the current face's loop enumeration. Once a loop fails to
                // beat the best average, that face's remaining loops are skipped and the next face
                // is tried.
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
            // The Y extent is reset and recomputed only for the main part, so secondary parts
            // never change it.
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

        // Main and secondary parts use separate configured offsets, each scaled by the view.
        double dimensionDistance;
        if (isMainPart)
        {
            dimensionDistance = this.TeklaToolSettings.DistanceDimLinePrimary * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;
        }
        else
        {
            dimensionDistance = this.TeklaToolSettings.DistanceDimLineSecondary * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref topView).Scale;
        }

        string attributesFile = this.GetDimensionAttributesFile(mdl, assemblymainBeam.Name);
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

        // The main part always gets a new set from its two points, offset toward -X.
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

    /// <summary>
    /// Walks the list once and drops each point whose X lies within 0.0001 of the last kept point's
    /// X. After a removal the index steps back so the shifted next point is examined. Because of
    /// the final break the outer while runs at most once, so lists of two or fewer points are left
    /// as they are. Example: X values 0, 500, 500.00005, 1200 become 0, 500, 1200.
    /// </summary>
    private void RemoveDuplicateX(ref PointList ListOfPoints)
    {
        int pointCount = ListOfPoints.Count;
        while (pointCount > 2)
        {
            double minCompare = 0.0001;
            double previousX = 0;
            int index = 0;
            for (index = 0; index < ListOfPoints.Count; index++)
            {
                if (index == 0)
                {
                    previousX = ListOfPoints[index].X;
                    continue;
                }

                if (Math.Abs(previousX - ListOfPoints[index].X) < minCompare)
                {
                    ListOfPoints.RemoveAt(index);
                    index--;
                    continue;
                }

                previousX = ListOfPoints[index].X;
            }

            break;
        }
    }

    /// <summary>
    /// Sorts each line's text points, per material, by X and then Y. Lists of two or fewer points
    /// are left unsorted.
    /// </summary>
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
    /// <summary>
    /// In-place quicksort of the r points starting at offset p, ordered by X and then by Y. Each
    /// round partitions around the middle element, recurses into the smaller side and loops on the
    /// larger. Example: X values 3, 1, 2 with pivot 1 become 1, 3, 2; the right part 3, 2 is then
    /// partitioned to 2, 3, giving 1, 2, 3.
    /// </summary>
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
                // Strict comparisons stop each scan at an element equal to the pivot, which keeps
                // i and j inside the range.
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

            // j + 1 is the size of the left part and r - i the size of the right part. The smaller
            // part is sorted by recursion, the larger by the next round of the while loop.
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

    /// <summary>
    /// Draws one horizontal dimension set per line and registered material, in register order. All
    /// lines of one material therefore come out together, each placed one step further out.
    /// </summary>
    private void addDimlineListsOfMaterialPrimary(View topViewMain, ref bool drawingChanged)
    {
        // Von .. bis: Beginn alle Bauteilabmessungsdaten
        foreach (DL_Material dLMaterial in this.materialRegister.GetRegisterdMaterialsSequence())
        {
            int currentDLMaterial = (int)dLMaterial;

            foreach (DimensionLineLayout ff in this.primaryPartsDimList)
            {
                StraightDimensionSet.StraightDimensionSetAttributes attributes;
                // Description holds the attributes file chosen when the line was created; an empty
                // value means defaults are used.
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

                // Lines with two or fewer points are not drawn. Lines that AddMainMonitorEntrys
                // flagged with ShowArc are skipped as well.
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

    /// <summary>
    /// The ignore list is checked first, so a part matching both lists is ignored. A part matching
    /// neither list gets two reference points.
    /// </summary>
    private DL_DimensionType GetDimensionType(Model mdl, Tekla.Structures.Model.Part part)
    {
        foreach (string partName in this.TeklaToolSettings.lstDimIgnore)
        {
            if (IsPartSameByCriteria(mdl, part, partName, this.TeklaToolSettings.UseSelectionfilterInsteadOfName))
            {
                return DL_DimensionType.IGNORE;
            }
            else
            {
                continue;
            }
        }

        foreach (string partName in this.TeklaToolSettings.lstDimMiddleRef)
        {
            if (IsPartSameByCriteria(mdl, part, partName, this.TeklaToolSettings.UseSelectionfilterInsteadOfName))
            {
                return DL_DimensionType.MIDDLE_REF;
            }
            else
            {
                continue;
            }
        }

        return DL_DimensionType.TWO_REF;
    }

    /// <summary>
    /// Returns the index of the labelled line for the part, creating the line on first use.
    /// </summary>
    private int prefixCheckPartName(Model mdl, string partsName, string partMaterialOrMainName, Point lineStart, Point lineEnd)
    {
        bool foundBefore = false;
        int indexByPartsName = -1;
        string groupName = partMaterialOrMainName;
        // A name equal to NAME_TOTAL keeps its own name as the label. Any other name takes the
        // label of the first prefix group with a semicolon-separated prefix that starts the name,
        // ignoring case. For example, label "ST;SK" groups "SK12" under "ST;SK". An empty segment,
        // such as one after a trailing semicolon, matches every name.
        if (partMaterialOrMainName != NAME_TOTAL)
        {
            bool prefixFound = false;
            foreach (NamedCount prefixGroup in this.prefixGroups)
            {
                foreach (string prefix in prefixGroup.Label.Split(new char[] { ';' }))
                {
                    if (partMaterialOrMainName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        prefixFound = true;
                        groupName = prefixGroup.Label;
                        // The first part to reach a group binds the group to currentMaterial.
                        // Later parts of that group take the bound material instead of their own.
                        if (prefixGroup.Material == -1)
                        {
                            prefixGroup.Material = (int)this.currentMaterial;
                            break;
                        }

                        this.currentMaterial = (DL_Material)prefixGroup.Material;

                        break;
                    }
                }

                if (prefixFound)
                {
                    break;
                }
            }
        }

        // Lines are found by exact label. A hit returns at once without registering anything.
        foreach (DimensionLineLayout dimLine in this.primaryPartsDimList)
        {
            if (dimLine.Label == groupName)
            {
                foundBefore = true;
                indexByPartsName = this.primaryPartsDimList.IndexOf(dimLine);
                break;
            }
        }

        if (foundBefore)
        {
            return indexByPartsName;
        }

        // A new line is seeded with the start and end markers of the main part extent under the
        // current material. Its attributes file is looked up by the part's own name, not by the
        // group label. ArrayList.Add returns the new index.
        DimensionLineLayout primaryDimLineEntryList = new DimensionLineLayout(this.materialRegister);
        primaryDimLineEntryList.Label = groupName;
        primaryDimLineEntryList.Description = this.GetDimensionAttributesFile(mdl, partsName);

        primaryDimLineEntryList.RegisterTextPoint(lineStart, this.currentMaterial, false, false);
        primaryDimLineEntryList.RegisterTextPoint(lineEnd, this.currentMaterial, false, false);

        return this.primaryPartsDimList.Add(primaryDimLineEntryList);
    }

    /// <summary>
    /// Liefert die Bemaßungseinstellungsdatei für den Bauteilnamen oder einen leeren Text.
    /// </summary>
    private string GetDimensionAttributesFile(Model mdl, string partName)
    {
        // Each setting has the form name;file. Entries without a semicolon are skipped, and names
        // are compared case-insensitively. The first entry whose file passes
        // FileHandler.CheckFileExistence wins. An empty result tells callers to build default
        // attributes.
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
    private void AddDimensionPoint(Point m, Point n, Point distanceMarkingStart, Point distanceMarkingEnd, int indexByPartsName)
    {
        // indexByPartsName comes from prefixCheckPartName, which returns either a found index or
        // the index of a newly added line, so the entry exists.
        DimensionLineLayout dimLine = (DimensionLineLayout)this.primaryPartsDimList[indexByPartsName];

        // A point is kept only if its X lies more than NoDimLineIfDistanceSmallerThan from both
        // extent markers. For example, with a threshold of 50 and markers at X 0 and 6000, X 30 is
        // dropped and X 80 is registered.
        if (Math.Abs(m.X - distanceMarkingStart.X) > this.TeklaToolSettings.NoDimLineIfDistanceSmallerThan)
        {
            if (Math.Abs(m.X - distanceMarkingEnd.X) > this.TeklaToolSettings.NoDimLineIfDistanceSmallerThan)
            {
                dimLine.RegisterTextPoint(m, this.currentMaterial, true, true);
            }
        }
    }
}
