using System;
using System.Collections.Generic;
using DrawTools;
using DrawTools.Core;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

/// <summary>
/// Dimensions the contour of the main part of a cast unit or assembly in its front view,
/// together with the points of the other parts shown in that view.
/// </summary>
internal sealed class ContourDimensioner : DrawingDefinerBase
{
    /// <summary>
    /// Side indices into distances and steps; the loops run Bottom..Right, so the values must stay
    /// 0 to 3.
    /// </summary>
    private const int Bottom = 0;
    private const int Top = 1;
    private const int Left = 2;
    private const int Right = 3;

    /// <summary>
    /// Positions closer than this count as the same in sorting, deduplication and visibility tests.
    /// </summary>
    private const double Tolerance = 0.1;

    private DrawingHandler drawingHandler;
    private int mode;

    /// <summary>
    /// Current offset per side; each created line moves it outwards, and DimensionContour resets
    /// it.
    /// </summary>
    private double[] distances = new double[4];
    private double[] steps = new double[4];

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="drawingHandler">The <see cref="DrawingHandler"/> used by the <see cref="MainForm"/></param>
    /// <param name="mode">1 uses the settings of <see cref="DimConcreteView1Defs"/>, 2 those of <see cref="DimConcreteView2Defs"/></param>
    public ContourDimensioner(DrawingHandler drawingHandler, int mode)
    {
        this.drawingHandler = drawingHandler;
        this.mode = mode;
        // The mode is appended so mode 1 and mode 2 objects carry different tag values.
        this.udaProgramNameValue = this.Defs.ProgramName + mode.ToString();

        this.Defs.ReadFromFile();
        this.Defs.SaveToFile();
    }

    /// <summary>
    /// Gets the settings of the selected mode.
    /// </summary>
    private DimConcreteViewBaseDefs Defs
    {
        get
        {
            // Any mode other than 1 uses the mode 2 settings.
            if (this.mode == 1)
            {
                return DimConcreteView1Defs.GetInstance();
            }
            return DimConcreteView2Defs.GetInstance();
        }
    }

    /// <summary>
    /// Implements method of DrawingDefinerBase.
    /// </summary>
    protected override void FillDrawingObjectsRemoveList()
    {
        // Only dimension sets are created by this tool.
        this.drawingObjectsModuleRemoveList.Add(Constants.DrawingObjectTypes.STRAIGHTDIMENSIONSET);
    }

    /// <summary>
    /// See base-method.
    /// </summary>
    public override void DoIt(Drawing drw, bool saveWorkInTool)
    {
        if (!(drw is CastUnitDrawing) && !(drw is AssemblyDrawing))
        {
            InformationLog.AddError(StringTable.GetString(24584), LogItemInformationType.NOTHING);
            return;
        }

        bool drawingChanged = false;
        Model model = new Model();
        TransformationPlane originalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
        try
        {
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
            TransformationPlane globalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            DrawingObjectEnumerator views = drw.GetSheet().GetViews();
            while (views.MoveNext())
            {
                View view = views.Current as View;
                if (view == null || !HandleThisView(view, this.Defs.NameOfFrontView))
                {
                    continue;
                }

                model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(view.DisplayCoordinateSystem));

                Tekla.Structures.Identifier identifier = drw is CastUnitDrawing ? ((CastUnitDrawing)drw).CastUnitIdentifier : ((AssemblyDrawing)drw).AssemblyIdentifier;
                Assembly assembly = model.SelectModelObject(identifier) as Assembly;
                // A missing assembly or a main part that is not a Beam skips the view.
                Beam mainPart = assembly != null ? assembly.GetMainPart() as Beam : null;
                if (mainPart != null)
                {
                    if (this.RemoveExistingDrawingObjects(view.GetAllObjects(), this.udaProgramNameValue))
                    {
                        drawingChanged = true;
                    }

                    if (this.DimensionContour(model, view, mainPart))
                    {
                        drawingChanged = true;
                    }

                    // Views are arranged after each changed view, not once at the end.
                    if (drawingChanged && saveWorkInTool)
                    {
                        drw.PlaceViews();
                    }
                }

                model.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);
            }

            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
        }
        catch (Exception ex)
        {
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
            InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);
        }

        if (drawingChanged && saveWorkInTool)
        {
            if (!this.drawingHandler.SaveActiveDrawing())
            {
                InformationLog.AddError(StringTable.GetString(25605), LogItemInformationType.NOTHING);
            }
        }
    }

    /// <summary>
    /// Creates the contour, part and total dimension lines of the main part in the view.
    /// The lines of a side start at the side's start distance and step outwards.
    /// </summary>
    private bool DimensionContour(Model model, View view, Beam mainPart)
    {
        bool changed = false;
        double scale = DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref view).Scale;
        // Paper distances become view distances, e.g. 10 at scale 20 gives 200.
        this.distances[Bottom] = this.Defs.StartDistanceHorizontalDimensionLineBottom * scale;
        this.distances[Top] = this.Defs.StartDistanceHorizontalDimensionLineTop * scale;
        this.distances[Left] = this.Defs.StartDistanceVerticalDimensionLineLeft * scale;
        this.distances[Right] = this.Defs.StartDistanceVerticalDimensionLineRight * scale;
        this.steps[Bottom] = this.steps[Top] = this.Defs.StepDistanceHorizontalDimensionLine * scale;
        this.steps[Left] = this.steps[Right] = this.Defs.StepDistanceVerticalDimensionLine * scale;

        List<Point> contour = this.GetContour(model, mainPart);
        List<LineSegment> contourLines = GetLinesFromContourPoints(contour);
        // GetContour always returns at least three points, so contour[0] exists.
        Point min = new Point(contour[0].X, contour[0].Y, 0);
        Point max = new Point(contour[0].X, contour[0].Y, 0);
        foreach (Point point in contour)
        {
            min.X = Math.Min(min.X, point.X);
            min.Y = Math.Min(min.Y, point.Y);
            max.X = Math.Max(max.X, point.X);
            max.Y = Math.Max(max.Y, point.Y);
        }

        // Contour: the vertices seen from each side, where they add more than the two extremes
        for (int side = Bottom; side <= Right; side++)
        {
            // Two points would only repeat the extremes, which the totals already show.
            PointList points = GetSortedPoints(contour.FindAll(point => IsVisibleFromSide(point, side, contourLines)), side);
            if (points.Count > 2)
            {
                changed |= this.CreateDimensionLine(view, points, side);
            }
        }

        // Parts: one line below and one line left for each material, measured from the contour extremes
        if (this.Defs.DrawDimlinesMatSteel || this.Defs.DrawDimlinesMatConcrete || this.Defs.DrawDimlinesMatOthers)
        {
            DimensionLineLayout horizontalLayout = new DimensionLineLayout(this.materialRegister);
            DimensionLineLayout verticalLayout = new DimensionLineLayout(this.materialRegister);
            this.RegisterPartPoints(model, view, mainPart, min, max, horizontalLayout, verticalLayout);

            // Each material adds one line per side, so the side distances advance in the ranking
            // order.
            foreach (DL_Material material in this.materialRegister.GetSequencedDimlinesMaterials(this.Defs.RankingDimLines, true, true))
            {
                changed |= this.CreatePartDimensionLine(view, horizontalLayout.GetTextPoints(material), new Point(min.X, min.Y, 0), new Point(max.X, min.Y, 0), Bottom);
                changed |= this.CreatePartDimensionLine(view, verticalLayout.GetTextPoints(material), new Point(min.X, min.Y, 0), new Point(min.X, max.Y, 0), Left);
            }
        }

        // Totals
        if (this.Defs.DrawDimlinesTotal)
        {
            int horizontalSide = this.Defs.DrawHorTotalDimBottom ? Bottom : Top;
            double y = horizontalSide == Bottom ? min.Y : max.Y;
            changed |= this.CreateDimensionLine(view, GetSortedPoints(new List<Point> { new Point(min.X, y, 0), new Point(max.X, y, 0) }, horizontalSide), horizontalSide);

            int verticalSide = this.Defs.DrawVertTotalDimLeft ? Left : Right;
            double x = verticalSide == Left ? min.X : max.X;
            changed |= this.CreateDimensionLine(view, GetSortedPoints(new List<Point> { new Point(x, min.Y, 0), new Point(x, max.Y, 0) }, verticalSide), verticalSide);
        }

        return changed;
    }

    /// <summary>
    /// Gets the outline of the main part's section in the plane of the view,
    /// or the outline of its solid when there is no section.
    /// </summary>
    private List<Point> GetContour(Model model, Beam mainPart)
    {
        List<Point> contour = new List<Point>();
        GetSolidContourScan(model, mainPart, ref contour);
        // With fewer than three scanned points the solid's bounding rectangle is used instead.
        if (contour.Count < 3)
        {
            Solid solid = mainPart.GetSolid();
            contour = new List<Point>
            {
                new Point(solid.MinimumPoint.X, solid.MinimumPoint.Y, 0),
                new Point(solid.MaximumPoint.X, solid.MinimumPoint.Y, 0),
                new Point(solid.MaximumPoint.X, solid.MaximumPoint.Y, 0),
                new Point(solid.MinimumPoint.X, solid.MaximumPoint.Y, 0)
            };
        }

        // Z is set to 0 so all later comparisons work in the view plane.
        return contour.ConvertAll(point => new Point(point.X, point.Y, 0));
    }

    /// <summary>
    /// Registers the points of the other parts of the view by material (steel, concrete, others)
    /// and by the part-name lists (ignore, one-ref, middle-ref, last-ref, otherwise two-ref).
    /// </summary>
    private void RegisterPartPoints(Model model, View view, Beam mainPart, Point min, Point max, DimensionLineLayout horizontalLayout, DimensionLineLayout verticalLayout)
    {
        DrawingObjectEnumerator viewObjects = view.GetAllObjects();
        while (viewObjects.MoveNext())
        {
            Tekla.Structures.Drawing.Part drawingPart = viewObjects.Current as Tekla.Structures.Drawing.Part;
            if (drawingPart == null)
            {
                continue;
            }

            Tekla.Structures.Model.Part part = model.SelectModelObject(drawingPart.ModelIdentifier) as Tekla.Structures.Model.Part;
            // The main part is dimensioned by its contour, not as a part point.
            if (part == null || part.Identifier.ID == mainPart.Identifier.ID)
            {
                continue;
            }

            DL_Material material;
            if (!this.GetMaterial(part, out material))
            {
                continue;
            }

            Solid solid = part.GetSolid();
            List<Point> points = new List<Point>();
            switch (this.GetDimensionType(model, part))
            {
                case DL_DimensionType.IGNORE:
                    break;
                case DL_DimensionType.ONE_REF:
                    points.Add(solid.MinimumPoint);
                    break;
                case DL_DimensionType.LAST_REF:
                    points.Add(solid.MaximumPoint);
                    break;
                case DL_DimensionType.MIDDLE_REF:
                    // The midpoint of the part's bounding box, with Z set to 0.
                    points.Add(new Point((solid.MinimumPoint.X + solid.MaximumPoint.X) / 2, (solid.MinimumPoint.Y + solid.MaximumPoint.Y) / 2, 0));
                    break;
                default:
                    points.Add(solid.MinimumPoint);
                    points.Add(solid.MaximumPoint);
                    break;
            }

            foreach (Point point in points)
            {
                // A point within the threshold of either extreme is not registered. With threshold
                // 50, min 0 and max 1000, X 30 is dropped and X 500 kept; a distance exactly equal
                // to the threshold is also dropped.
                if (this.IsAwayFromEnds(point.X, min.X, max.X))
                {
                    horizontalLayout.RegisterTextPoint(new Point(point.X, point.Y, 0), material, true, true);
                }
                if (this.IsAwayFromEnds(point.Y, min.Y, max.Y))
                {
                    verticalLayout.RegisterTextPoint(new Point(point.X, point.Y, 0), material, true, true);
                }
            }
        }
    }

    /// <summary>
    /// Gets the material group of a part by its material type; false when that group is not dimensioned.
    /// </summary>
    private bool GetMaterial(Tekla.Structures.Model.Part part, out DL_Material material)
    {
        string materialType = string.Empty;
        part.GetReportProperty(StringTable.GetString(25014), ref materialType);

        // Steel is matched by either of two material types; anything neither steel nor concrete
        // counts as other.
        if (materialType == StringTable.GetString(25092) || materialType == StringTable.GetString(25102))
        {
            material = DL_Material.STEEL;
            return this.Defs.DrawDimlinesMatSteel;
        }
        if (materialType == StringTable.GetString(24960))
        {
            material = DL_Material.CONCRETE;
            return this.Defs.DrawDimlinesMatConcrete;
        }
        material = DL_Material.OTHER;
        return this.Defs.DrawDimlinesMatOthers;
    }

    /// <summary>
    /// Gets how a part is dimensioned from the part-name lists of the settings.
    /// </summary>
    private DL_DimensionType GetDimensionType(Model model, Tekla.Structures.Model.Part part)
    {
        // The first matching list wins: ignore, then middle, one, last; a part in none of them
        // gets two points.
        bool useSelectionFilter = this.Defs.UseSelectionfilterInsteadOfName;
        if (IsPartnameInCollection(model, part, this.Defs.lstDimIgnore, useSelectionFilter, true))
            return DL_DimensionType.IGNORE;
        if (IsPartnameInCollection(model, part, this.Defs.lstDimMiddleRef, useSelectionFilter, true))
            return DL_DimensionType.MIDDLE_REF;
        if (IsPartnameInCollection(model, part, this.Defs.lstDimOneRef, useSelectionFilter, true))
            return DL_DimensionType.ONE_REF;
        if (IsPartnameInCollection(model, part, this.Defs.lstDimLastRef, useSelectionFilter, true))
            return DL_DimensionType.LAST_REF;
        return DL_DimensionType.TWO_REF;
    }

    private bool IsAwayFromEnds(double value, double start, double end)
    {
        return Math.Abs(value - start) > this.Defs.NoDimLineIfDistanceSmallerThan
            && Math.Abs(value - end) > this.Defs.NoDimLineIfDistanceSmallerThan;
    }

    /// <summary>
    /// Creates a part dimension line from the two contour extremes and the registered part points.
    /// </summary>
    private bool CreatePartDimensionLine(View view, PointList partPoints, Point start, Point end, int side)
    {
        if (partPoints.Count == 0)
        {
            return false;
        }

        List<Point> points = new List<Point> { start, end };
        foreach (Point point in partPoints)
        {
            points.Add(point);
        }
        return this.CreateDimensionLine(view, GetSortedPoints(points, side), side);
    }

    /// <summary>
    /// Creates a tagged dimension set on a side at the side's current distance and moves that distance one step outwards.
    /// </summary>
    private bool CreateDimensionLine(View view, PointList points, int side)
    {
        // Fewer than two points creates nothing and leaves the side's distance unchanged.
        if (points.Count < 2)
        {
            return false;
        }

        StraightDimensionSet.StraightDimensionSetAttributes attributes = new StraightDimensionSet.StraightDimensionSetAttributes((Tekla.Structures.Drawing.ModelObject)null);
        attributes.DimensionType = this.Defs.DimLineDimensionType == 0 ? DimensionSetBaseAttributes.DimensionTypes.Relative : DimensionSetBaseAttributes.DimensionTypes.Absolute;
        attributes.ExtensionLine = DimensionSetBaseAttributes.ExtensionLineTypes.Yes;
        attributes.Placing.Placing = DimensionSetBaseAttributes.Placings.Free;

        // Points away from the contour: Left (-1,0), Right (1,0), Bottom (0,-1), Top (0,1).
        Vector upDirection = new Vector(side == Left ? -1 : (side == Right ? 1 : 0), side == Bottom ? -1 : (side == Top ? 1 : 0), 0);
        StraightDimensionSet dimensionSet = new StraightDimensionSetHandler().CreateDimensionSet(view, points, upDirection, this.distances[side], attributes);
        // The distance advances even if creation fails, so later lines keep their place.
        this.distances[side] += this.steps[side];
        if (dimensionSet == null)
        {
            return false;
        }

        dimensionSet.SetUserProperty(this.udaProgramName, this.udaProgramNameValue);
        return true;
    }

    /// <summary>
    /// Sorts points along the dimension line of a side (X for bottom and top, Y for left and right)
    /// and keeps the outermost point for each position.
    /// </summary>
    private static PointList GetSortedPoints(List<Point> points, int side)
    {
        List<Point> sorted = new List<Point>(points);
        // Ties on position put the outermost point first, so deduplication keeps it.
        sorted.Sort((a, b) =>
        {
            int order = GetAlong(a, side).CompareTo(GetAlong(b, side));
            return order != 0 ? order : GetDepth(b, side).CompareTo(GetDepth(a, side));
        });

        PointList result = new PointList();
        Point last = null;
        foreach (Point point in sorted)
        {
            // Compares with the last kept point: X 0, 0.06 and 0.12 keep 0 and 0.12.
            if (last == null || GetAlong(point, side) - GetAlong(last, side) > Tolerance)
            {
                result.Add(new Point(point.X, point.Y, 0));
                last = point;
            }
        }
        return result;
    }

    /// <summary>
    /// True when no contour line crosses the line from the point outwards to the side.
    /// </summary>
    private static bool IsVisibleFromSide(Point point, int side, List<LineSegment> contourLines)
    {
        double along = GetAlong(point, side);
        double depth = GetDepth(point, side);
        foreach (LineSegment line in contourLines)
        {
            double along1 = GetAlong(line.Point1, side);
            double along2 = GetAlong(line.Point2, side);
            // Segments running straight outwards, and segments whose span does not contain the
            // point by more than the tolerance, cannot block it.
            if (Math.Abs(along2 - along1) < Tolerance
                || along <= Math.Min(along1, along2) + Tolerance
                || along >= Math.Max(along1, along2) - Tolerance)
            {
                continue;
            }

            double depth1 = GetDepth(line.Point1, side);
            double depth2 = GetDepth(line.Point2, side);
            // Interpolates the segment's depth at the point. For Top, a segment from (0,10) to
            // (100,20) gives depth 15 at X 50, which hides a point of depth 12.
            if (depth1 + (depth2 - depth1) * (along - along1) / (along2 - along1) > depth + Tolerance)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gets the coordinate of a point along the dimension line of a side.
    /// </summary>
    private static double GetAlong(Point point, int side)
    {
        return (side == Bottom || side == Top) ? point.X : point.Y;
    }

    /// <summary>
    /// Gets the coordinate of a point towards a side; larger is further out.
    /// </summary>
    private static double GetDepth(Point point, int side)
    {
        double coordinate = (side == Bottom || side == Top) ? point.Y : point.X;
        // Bottom and left are negated so larger always means further out.
        return (side == Top || side == Right) ? coordinate : -coordinate;
    }
}
