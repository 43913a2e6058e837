/*
 * Places cast-side, mold-side and around-element symbols on the views of a cast unit drawing. DoIt
 * walks the sheet's views and, for each view accepted by HandleThisView, switches the model work
 * plane to that view's display coordinate system. It then clears earlier objects through
 * RemoveExistingDrawingObjects and calls AddSymbolsAtPosition. That method takes two opposite
 * probe segments from DetermineContourPoints, crosses them with the contour of the main part's
 * solid cut by the work plane, and offsets the farthest hits outward before inserting symbols. The
 * drawing is saved only when something changed and saveWorkInTool is set, and the work plane is
 * restored after each view and on any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures;
using Tekla.Structures.Model;
using Model = Tekla.Structures.Model.Model;
using Tekla.Structures.Drawing;
using Point = Tekla.Structures.Geometry3d.Point;
using Tekla.Structures.Geometry3d;
using DrawTools;
using DrawTools.Core;
using static DrawTools.Core.Constants;
using pelnovel;

/// <summary>
/// Drawing definer that adds cast and mold side symbols, configured through the shared
/// SymCastMoldSideDefs settings.
/// </summary>
internal sealed class CastUnitSymbolDrawer : DrawingDefinerBase
{
  // Handler of the calling extension
  private DrawingHandler drwHandler;

  /// <summary>
  /// Takes the program name from the settings before reading the settings file, then writes the
  /// settings back to file.
  /// </summary>
  public CastUnitSymbolDrawer(DrawingHandler drwH)
  {
    drwHandler = drwH;
    udaProgramNameValue = this.SymCastMoldSideDefs.ProgramName;
    this.SymCastMoldSideDefs.ReadFromFile();
    this.SymCastMoldSideDefs.SaveToFile();
  }

  /// <summary>
  /// Gets the symbol definitions for cast and mold side symbols.
  /// </summary>
  /// <value>
  /// The sym cast mold side defs.
  /// </value>
  SymCastMoldSideDefs SymCastMoldSideDefs
  {
    get
    {
      // Each access calls GetInstance instead of keeping a reference in this class.
      return SymCastMoldSideDefs.GetInstance();
    }
  }

  /// <summary>
  /// This method does the actual change to the given drawing.
  /// </summary>
  /// <param name="drw"></param>
  public override void DoIt(Tekla.Structures.Drawing.Drawing drw, bool saveWorkInTool)
  {
    // Get CastunitDrawing to get Mainpart via cast unit identifier
    CastUnitDrawing castDrawing = drw as CastUnitDrawing;
    // Only cast unit drawings carry the cast unit identifier that leads to the main part, so any
    // other drawing is logged and skipped.
    if (castDrawing == null)
    {
      InformationLog.AddError(StringTable.GetString(31180), LogItemInformationType.NOTHING);
      return;
    }

    // Accumulates over all views, so once one view changes, every later handled view also triggers
    // PlaceViews.
    bool anyChangesMade = false;

    #region  Get model information
    // Get the model
    Tekla.Structures.Model.Model model = new Tekla.Structures.Model.Model();
    // Kept so that both the normal path and the catch block can return the model to the plane that
    // was active before the run.
    TransformationPlane existingTransformationPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
    #endregion

    #region Get drawing sheet and handle each view on it
    // Global coordinate system to handle position correctly.
    // Save existing transformation plane
    TransformationPlane initialPlane = existingTransformationPlane;
    try
    {
      // Set global plane to get the right orientation in Tekla just doing the draw, it will be reset to the actual view plane after
      bool planeSet = model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());

      // Get current plane
      TransformationPlane initialModelPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

      // Every view on the sheet is visited, and HandleThisView decides which ones get symbols.
      DrawingObjectEnumerator drawingViews = drw.GetSheet().GetViews();
      // Loop through the views of the drawing...
      while (drawingViews.MoveNext())
      {
        // Find a view
        View view = drawingViews.Current as View;
        // Clear the different views to avoid mixing the symbols between them during placement
        if (view != null && HandleThisView(view, this.SymCastMoldSideDefs.NameOfTopView))
        {
          // Geometry from GetSolid and GetCoordinateSystem is then expressed in this view's
          // display coordinates, which is where the symbols are placed.
          model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(view.DisplayCoordinateSystem));

          // Drawing associated with the drwHandler has the "correct" CastUnitIdentifier
          Identifier cuid = (drw as CastUnitDrawing).CastUnitIdentifier;

          // If the selected object is not an Assembly, the cast throws and the catch below
          // restores the plane and logs the exception.
          Assembly drawingmodel = (Assembly)model.SelectModelObject(cuid);
          // Only a Beam main part is handled, and any other kind leaves this view unchanged.
          Beam mainpart = drawingmodel.GetMainPart() as Beam;

          // Find the right cast-Unit...
          if (mainpart != null)
          {
            DrawingObjectEnumerator objEnum = view.GetAllObjects();
            // Remove symbols that previously added
            anyChangesMade = RemoveExistingDrawingObjects(objEnum, udaProgramNameValue) | anyChangesMade;

            AddSymbolsAtPosition(model, view, mainpart, ref anyChangesMade);
          }

          // Runs inside the loop after each handled view once any change exists, in addition to
          // the final PlaceViews below.
          if (anyChangesMade && saveWorkInTool)
            drw.PlaceViews();

          // Reset to advanced position
          model.GetWorkPlaneHandler().SetCurrentTransformationPlane(initialModelPlane);
        }
      }

      // Reset work plane
      model.GetWorkPlaneHandler().SetCurrentTransformationPlane(initialPlane);
    }
    catch (Exception ex)
    {
      // Reset work plane
      model.GetWorkPlaneHandler().SetCurrentTransformationPlane(initialPlane);
      // Exceptions from any view, including bad symbol definitions or casts, end the whole loop
      // but are logged rather than rethrown.
      InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);
    }

    // Saving happens only for changed drawings in tool mode, and a failed save is reported but not
    // retried.
    if (anyChangesMade && saveWorkInTool)
    {
      drw.PlaceViews();

      if (!drwHandler.SaveActiveDrawing())
      {
        InformationLog.AddError(StringTable.GetString(25605), LogItemInformationType.NOTHING);
      }
    }
    #endregion
  }

  protected override void FillDrawingObjectsRemoveList()
  {
    // Limits the base class removal to symbols.
    drawingObjectsModuleRemoveList.Add(DrawingObjectTypes.SYMBOL);
  }

  /// <summary>
  /// Builds the four corners of the box in the order min/min, min/max, max/max, max/min, with Z set
  /// to zero. A null box gives an empty list.
  /// </summary>
  List<Point> GetContourPointsFromAABB(AABB aabb)
  {
    List<Point> contourPoints = new List<Point>();
    if (aabb != null)
    {
      Point p0 = new Point(aabb.MinPoint.X, aabb.MinPoint.Y);
      Point p1 = new Point(aabb.MinPoint.X, aabb.MaxPoint.Y);
      Point p2 = new Point(aabb.MaxPoint.X, aabb.MaxPoint.Y);
      Point p3 = new Point(aabb.MaxPoint.X, aabb.MinPoint.Y);
      contourPoints.Add(p0);
      contourPoints.Add(p1);
      contourPoints.Add(p2);
      contourPoints.Add(p3);
    }
    return contourPoints;
  }

  /// <summary>
  /// Tolerance-based comparisons from Compare decide each bound, e.g. points (0,0), (200,50),
  /// (100,-20) give Min (0,-20) and Max (200,50). An empty list leaves Min at double.MaxValue and
  /// Max at double.MinValue.
  /// </summary>
  AABB GetAABBFromContourPoints(List<Point> contourPoints)
  {
    double minX = double.MaxValue;
    double maxX = double.MinValue;
    double minY = double.MaxValue;
    double maxY = double.MinValue;
    foreach (Point cnPoint in contourPoints)
    {
      if (Compare.LT(cnPoint.X, minX))
      {
        minX = cnPoint.X;
      }
      if (Compare.GT(cnPoint.X, maxX))
      {
        maxX = cnPoint.X;
      }
      if (Compare.LT(cnPoint.Y, minY))
      {
        minY = cnPoint.Y;
      }
      if (Compare.GT(cnPoint.Y, maxY))
      {
        maxY = cnPoint.Y;
      }
    }
    return new AABB(new Point(minX, minY), new Point(maxX, maxY));
  }

  /// <summary>
  /// Cuts the solid with the XY plane of the current work plane, given as the origin and points on
  /// X and Y. Only the first polygon of the result is kept, and entries that are not Point are
  /// dropped.
  /// </summary>
  List<Point> GetContourPointsAsList(Tekla.Structures.Model.Part mainpart)
  {
    List<Point> contourPoints = new List<Point>();
    Solid solid = mainpart.GetSolid();
    Point origin = new Point();
    Point hlpX = new Point(100, 0, 0);
    Point hlpY = new Point(0, 100, 0);
    ArrayList faceList = Intersect.IntersectAllFaces(solid, origin, hlpX, hlpY);
    if (faceList != null && faceList.Count > 0)
    {
      ArrayList arr = (faceList[0]) as ArrayList;
      for (int edgeIdx = 0; edgeIdx < arr.Count; edgeIdx ++)
      {
        Point p = arr[edgeIdx] as Point;
        if (p != null)
          contourPoints.Add(p);
      }
    }
    return contourPoints;
  }

  /// <summary>
  /// Returns a base point plus two points 10000 units from it in opposite directions.
  /// AddSymbolsAtPosition treats the second item as the cast-side end and the third as the
  /// mold-side end.
  /// </summary>
  Tuple<Point, Point, Point> DetermineContourPoints(Model model, Beam mainpart)
  {
    if (model == null)
      throw new ArgumentNullException();
    if (mainpart == null)
      throw new ArgumentNullException();

    SetPlane sp = new SetPlane(model);

    // Setup work plane
    // Get local coordinate system for the cut of the cast-Unit
    CoordinateSystem cs = mainpart.GetCoordinateSystem();
    // Put work-plan on the cut with zero, X and Y direction
    sp.Begin(cs.Origin, cs.AxisX, cs.AxisY);

    LineSegment line = new LineSegment();
    LineSegment normal = new LineSegment();

    Solid partSolid = mainpart.GetSolid();
    // Length is the X extent of the solid in the part's plane, e.g. X from 0 to 6000 gives 6000
    // and a base point at (3000,0,0).
    double length = Math.Abs(partSolid.MaximumPoint.X - partSolid.MinimumPoint.X);
    int axis = -1;
    // If the user property is not read, axis keeps -1 and the default case below applies.
    mainpart.GetUserProperty(StringTable.GetString(25705), ref axis);

    Point arrowBasePoint = new Point();
    Point positionPointOnLine = new Point();
    Point endPointOfLine = new Point();

    arrowBasePoint = new Point(length / 2d, 0, 0);
    // Each case puts the two points on opposite sides of the base point. For example, case 0 with
    // base (3000,0,0) gives (3000,10000,0) and (3000,-10000,0). The default case uses the same
    // points as case 0 and adds a warning.
    switch (axis)
    {
      case 0:
        positionPointOnLine = new Point(arrowBasePoint + new Vector(0, 10000, 0));
        endPointOfLine = new Point(arrowBasePoint + new Vector(0, -10000, 0));
        break; // X
      case 1:
        positionPointOnLine = new Point(arrowBasePoint + new Vector(0, 0, -10000));
        endPointOfLine = new Point(arrowBasePoint + new Vector(0, 0, 10000));
        break; // Z
      case 2:
        positionPointOnLine = new Point(arrowBasePoint + new Vector(0, -10000, 0));
        endPointOfLine = new Point(arrowBasePoint + new Vector(0, 10000, 0));
        break; // Y
      case 3:
        positionPointOnLine = new Point(arrowBasePoint + new Vector(-10000, 0, 0));
        endPointOfLine = new Point(arrowBasePoint + new Vector(10000, 0, 0));
        break; // -X
      case 4:
        positionPointOnLine = new Point(arrowBasePoint + new Vector(10000, 0, 0));
        endPointOfLine = new Point(arrowBasePoint + new Vector(-10000, 0, 0));
        break; // -Z
      case 5:
        positionPointOnLine = new Point(arrowBasePoint + new Vector(0, 0, 10000));
        endPointOfLine = new Point(arrowBasePoint + new Vector(0, 0, -10000));
        break; // -Y
      default:
        positionPointOnLine = new Point(arrowBasePoint + new Vector(0, 10000, 0));
        endPointOfLine = new Point(arrowBasePoint + new Vector(0, -10000, 0));
        InformationLog.AddWarning(StringTable.GetString(30980), LogItemInformationType.NOTHING);
        break;
    }

    // Work plan on the central point of the cast unit
    // The UDA of the cut points in direction of the cut
    // X = 0, Z = 1, Y = 2, -X = 3, -Z = 4, -Y = 5 
    sp.AddPoints(new Point[] { arrowBasePoint });
    sp.AddPoints(new Point[] { positionPointOnLine });

    sp.AddPoints(new Point[] { endPointOfLine });

    sp.End();

    // Item order is base, cast-side end, mold-side end.
    return new Tuple<Point, Point, Point>(arrowBasePoint, positionPointOnLine, endPointOfLine);
  }

  /// <summary>
  /// Finds where the two probe segments leave the part contour, pushes those points outward by
  /// border distance plus symbol height, and inserts up to two symbols there plus one per untouched
  /// contour edge. The ref flag is set only when an Insert succeeds.
  /// </summary>
  void AddSymbolsAtPosition(Model model, View view, Beam mainpart, ref bool anyChangesMade)
  {
    // Always true, so each |= below simply sets its flag once any intersection exists.
    bool pointSet = true;

    if (mainpart == null || view == null || model == null)
    {
      return;
    }

    Point moldSidePoint = null;
    Point castSidePoint = null;
    Point turnPoint = new Point();

    CoordinateSystem coordinateSystem = mainpart.GetCoordinateSystem();

    // Runs under the view plane set by DoIt, so the probe points and the contour below share one
    // coordinate system.
    Tuple<Point, Point, Point> basePoints = DetermineContourPoints(model, mainpart);
    Point origin = basePoints.Item1;
    Point legPoint = basePoints.Item2;
    Point endPoint = basePoints.Item3;
    Solid mainpartsolid = mainpart.GetSolid();
    Point solidOrigin = new Point();
    Point hlpX = new Point(100, 0, 0);
    Point hlpY = new Point(0, 100, 0);
    List<Point> contourPoints = DrawTools.Core.Intersection.ConsolidatedIntersectionAllFaces(mainpartsolid, solidOrigin, hlpX, hlpY).ToList();
    List<LineSegment> cLines = GetLinesFromContourPoints(contourPoints);
    AABB aabb = GetAABBFromContourPoints(contourPoints);
    double diagonalLength = Distance.PointToPoint(aabb.MaxPoint, aabb.MinPoint);
    // Midpoint of the box diagonal, e.g. Min (0,0) and Max (400,300) give a diagonal of 500 and a
    // center of (200,150).
    Point contourCenter = aabb.MinPoint + (new Vector(aabb.MaxPoint - aabb.MinPoint).GetNormal() * diagonalLength * 0.5);

    List<Point> castSideIntersectionPoints = new List<Point>();
    List<Point> moldSideIntersectionPoints = new List<Point>();
    List<Point> moldSideNotIntersectingContourPart = new List<Point>();

    // Determine contour for casting and cast-mold 
    LineSegment synchroLineCastSide = new LineSegment(origin, legPoint);
    LineSegment synchroLineMoldSide = new LineSegment(origin, endPoint);

    bool hasCastsideIntersection = false;
    bool hasMoldsideIntersection = false;
    // Each contour edge is tested in 2D against both probe segments. Edges that cross neither
    // contribute their midpoint as a candidate for the around-element symbols.
    foreach (LineSegment line in cLines)
    {
      bool hasIntersectionCastSide = false;
      bool hasIntersectionMoldSide = false;
      List<Point> intPtsCastSide = new List<Point>();
      List<Point> intPtsMoldSide = new List<Point>();
      Intersect.IntersectLineSegmentToLineSegment2D(line, synchroLineCastSide, ref intPtsCastSide, false);
      Intersect.IntersectLineSegmentToLineSegment2D(line, synchroLineMoldSide, ref intPtsMoldSide, false);
      if (intPtsCastSide.Count > 0)
      {
        foreach (Point ptIntCast in intPtsCastSide)
        {
          // Points already in the list by Point equality are not added again when adjacent edges
          // report the same hit.
          if (!castSideIntersectionPoints.Contains(ptIntCast))
            castSideIntersectionPoints.Add(ptIntCast);
        }
        hasIntersectionCastSide = true;
        hasCastsideIntersection |= pointSet;
      }
      if (intPtsMoldSide.Count > 0)
      {
        foreach (Point ptIntMold in intPtsMoldSide)
        {
          if (!moldSideIntersectionPoints.Contains(ptIntMold))
            moldSideIntersectionPoints.Add(ptIntMold);
        }
        hasIntersectionMoldSide = true;
        hasMoldsideIntersection |= pointSet;
      }
      if (!hasIntersectionCastSide && !hasIntersectionMoldSide)
      {
        double lineLength = Distance.PointToPoint(line.Point1, line.Point2);
        Point nextPt = line.Point1 + (new Vector(line.Point2 - line.Point1).GetNormal() * lineLength * 0.5);
        moldSideNotIntersectingContourPart.Add(nextPt);
      }
    }
    // With no hit on either side, both symbols fall back to the base point. If only one side has a
    // hit, the other point stays null and is reported below.
    if (!hasCastsideIntersection && !hasMoldsideIntersection)
    {
      castSidePoint = origin;
      moldSidePoint = origin;
    }

    // The hit farthest from the base point is the outermost crossing of the contour along each
    // probe.
    double intMaxDistCastSide = double.MinValue;
    double intMaxDistMoldSide = double.MinValue;
    foreach (Point pt in castSideIntersectionPoints)
    {
      double dist = Distance.PointToPoint(origin, pt);
      if (dist > intMaxDistCastSide)
      {
        castSidePoint = pt;
        intMaxDistCastSide = dist;
      }
    }
    foreach (Point pt in moldSideIntersectionPoints)
    {
      double dist = Distance.PointToPoint(origin, pt);
      if (dist > intMaxDistMoldSide)
      {
        moldSidePoint = pt;
        intMaxDistMoldSide = dist;
      }
    }
    // Manipulate Points here for the values of offset
    Vector elementCastSide = new Vector();
    if (castSidePoint != null)
    {
      // Moves the point outward along base-to-hit, e.g. hit (3000,400,0), base (3000,0,0), border
      // 10 and height 5 give (3000,415,0).
      elementCastSide = new Vector(new Point(castSidePoint - origin));
      elementCastSide.Normalize();
      castSidePoint = new Point(castSidePoint + (elementCastSide * (double)(this.SymCastMoldSideDefs.BorderDistanceOnCastSide + this.SymCastMoldSideDefs.SymbolOfCastsideHeight)));
    }
    Vector elementMoldSide = new Vector();
    if (moldSidePoint != null)
    {
      elementMoldSide = new Vector(new Point(moldSidePoint - origin));
      elementMoldSide.Normalize();
      moldSidePoint = new Point(moldSidePoint + (elementMoldSide * (double)(this.SymCastMoldSideDefs.BorderDistanceOnMoldSide + this.SymCastMoldSideDefs.SymbolOfMoldsideHeight)));
    }

    // Around-element points are pushed outward from the base point, not from contourCenter, by the
    // around-side distance plus symbol height.
    for (int i = 0; i < moldSideNotIntersectingContourPart.Count; i ++)
    {
      Point thisPt = moldSideNotIntersectingContourPart[i];
      Vector elementMoldSideAroundElement = new Vector(thisPt - origin);
      thisPt = thisPt + (elementMoldSideAroundElement.GetNormal() * (double)(this.SymCastMoldSideDefs.BorderDistanceAroundSide + this.SymCastMoldSideDefs.SymbolAroundSideHeight));
      moldSideNotIntersectingContourPart[i] = thisPt;
    }

    #region User message if something went wrong
    // Only one warning is written: a missing cast-side point hides a missing mold-side point.
    if (castSidePoint == null)
    {
      InformationLog.AddWarning(StringTable.GetString(31100), LogItemInformationType.NOTHING);
    }
    else if (moldSidePoint == null)
    {
      InformationLog.AddWarning(StringTable.GetString(31067), LogItemInformationType.NOTHING);
    }
    #endregion

    Vector rotation;
    Vector y_axis;
    Vector x_axis;
    double angleToGiven = 0;
    double angleToY = 0;
    double angleToX = 0;

    Trim(ref castSidePoint);
    Trim(ref moldSidePoint);

    // A missing point is replaced by the base point, so the vector runs from the mold-side point
    // to the cast-side point whenever both exist.
    rotation = new Vector(new Point((castSidePoint ?? origin) - (moldSidePoint ?? origin)));
    y_axis = new Vector(0, 1, 0);
    angleToY = (y_axis.GetAngleBetween(rotation));
    angleToY *= pelnovel.Constants.RAD_TO_DEG;
    x_axis = new Vector(1, 0, 0);
    angleToX = (x_axis.GetAngleBetween(rotation));
    angleToX *= pelnovel.Constants.RAD_TO_DEG;

    // A zero vector gives 0. A vector parallel to Y gives 0 or 180, +X gives 270, and -X gives 90.
    // Any other direction keeps 0. For example, cast (3000,415) and mold (3000,-415) give (0,830),
    // angleToY 0, and an angle of 0.
    if (rotation.Equals(new Vector(0, 0, 0)))
    {
      angleToGiven = 0;
    }
    else if (Compare.EQ(angleToY, 0) || Compare.EQ(angleToY, 180))
    {
      angleToGiven = angleToY;
    }
    else if (Compare.EQ(angleToX, 0))
    {
      angleToGiven = 270;
    }
    else if (Compare.EQ(angleToX, 180))
    {
      angleToGiven = 90;
    }

    #region CastSide
    // The definition is "name@number": the part before '@' goes to SymbolInfo and the part after
    // is parsed as an int. A missing '@' or a non-numeric number throws, which DoIt's catch
    // handles.
    if (this.SymCastMoldSideDefs.DrawSymbolOnCastside && castSidePoint != null)
    {
      string[] singleSymDef = this.SymCastMoldSideDefs.SymbolOfCastside.Split(new char[] { '@' });
      int symTekId = Convert.ToInt32(singleSymDef[1]);
      Symbol symCastSide = new Symbol(view, castSidePoint, new SymbolInfo(singleSymDef[0], symTekId));
      symCastSide.Attributes.Height = this.SymCastMoldSideDefs.SymbolOfCastsideHeight;
      symCastSide.Attributes.Angle = angleToGiven;
      symCastSide.Attributes.PreferredPlacing = PreferredSymbolPlacingTypes.PointPlacingType();

      // Only symbols that were actually inserted get the program name tag, the same value DoIt
      // passes to RemoveExistingDrawingObjects.
      if (symCastSide.Insert())
      {
        symCastSide.SetUserProperty(udaProgramName, udaProgramNameValue);
        anyChangesMade = true;
      }
    }
    #endregion
    #region MoldSide
    if (this.SymCastMoldSideDefs.DrawSymbolOnMoldside && moldSidePoint != null)
    {
      string[] singleSymDef = this.SymCastMoldSideDefs.SymbolOfMoldside.Split(new char[] { '@' });
      int symTekId = Convert.ToInt32(singleSymDef[1]);
      Symbol symMoldSide = new Symbol(view, moldSidePoint, new SymbolInfo(singleSymDef[0], symTekId));
      symMoldSide.Attributes.Height = this.SymCastMoldSideDefs.SymbolOfMoldsideHeight;
      symMoldSide.Attributes.Angle = angleToGiven;
      symMoldSide.Attributes.PreferredPlacing = PreferredSymbolPlacingTypes.PointPlacingType();

      if (symMoldSide.Insert())
      {
        symMoldSide.SetUserProperty(udaProgramName, udaProgramNameValue);
        anyChangesMade = true;
      }
    }
    #endregion
    #region MoldSideAroundElement
    // Every midpoint of an edge missed by both probes gets a symbol, turned according to its
    // offset from the contour center.
    if (this.SymCastMoldSideDefs.DrawMoldSideSymbolAroundElement && moldSideNotIntersectingContourPart != null)
    {
      for (int i = 0; i < moldSideNotIntersectingContourPart.Count; i ++)
      {
        Point thisPt = moldSideNotIntersectingContourPart[i];
        double angle = 0;
        Vector vectorOrigin = new Vector(thisPt - contourCenter);
        Vector y_axisMSAE = new Vector(0, 1, 0);
        double angleToYMSAE = (y_axisMSAE.GetAngleBetween(vectorOrigin)) * pelnovel.Constants.RAD_TO_DEG;
        // Both Y branches give the same result: 180 minus the angle to Y when X is not negative,
        // otherwise 180 plus it. For example, (1,0) gives 90, (-1,0) gives 270, (0,1) gives 180
        // and (0,-1) gives 0.
        if (Compare.GE(vectorOrigin.X, 0))
        {
          if (Compare.GE(vectorOrigin.Y, 0))
            angle = 180 + Math.Abs(angleToYMSAE) * (-1);
          else
            angle = 180 + Math.Abs(angleToYMSAE) * (-1);
        }
        else
        {
          if (Compare.GE(vectorOrigin.Y, 0))
            angle = 180 + Math.Abs(angleToYMSAE);
          else
            angle = 180 + Math.Abs(angleToYMSAE);
        }

        string[] singleSymDefM = this.SymCastMoldSideDefs.MoldSideSymbolAroundElement.Split(new char[] { '@' });
        int symTekIdM = Convert.ToInt32(singleSymDefM[1]);
        // Uses the point already pushed outward in the earlier loop.
        Symbol symMoldSide = new Symbol(view, moldSideNotIntersectingContourPart[i], new SymbolInfo(singleSymDefM[0], symTekIdM));
        symMoldSide.Attributes.Height = this.SymCastMoldSideDefs.SymbolAroundSideHeight;
        symMoldSide.Attributes.Angle = angle;

        symMoldSide.Attributes.PreferredPlacing = PreferredSymbolPlacingTypes.PointPlacingType();

        if (symMoldSide.Insert())
        {
          symMoldSide.SetUserProperty(udaProgramName, udaProgramNameValue);
          anyChangesMade = true;
        }
      }
    }
    #endregion
  }
   
  /// <summary>
  /// Inserts a frameless text symbol shifted by half its height truncated to an integer, e.g.
  /// height 3 moves it 1 unit left and down. Null or empty text returns null without inserting, and
  /// the returned symbol does not show whether Insert succeeded.
  /// </summary>
  Symbol AddSymbol(View mainview, Point pos, DrawingColors color = DrawingColors.Color162, string text = "COG", int fontId = 6, double height = 3.0, double angle = 0.0)
  {
    Symbol sym = null;
    if (text != null)
    {
      string txt = text;
      if (txt.Length > 0)
      {
        Point p = new Point(pos);
        p.X -= (int)(height / 2);
        p.Y -= (int)(height / 2);
        sym = new Symbol(mainview, p, new SymbolInfo(text, fontId));
        sym.InsertionPoint = p;
        sym.Attributes.Frame.Type = FrameTypes.None;
        sym.Attributes.Height = height;
        sym.Attributes.Color = color;
        sym.Attributes.PreferredPlacing = PreferredSymbolPlacingTypes.PointPlacingType();
        sym.Attributes.Angle = angle;
        sym.Insert();
      }
    }
    return sym;
  }
}
