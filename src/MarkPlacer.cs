/*
 * Rebuilds part marks on cast unit and assembly drawings so that each mark sits just outside the
 * contour of the main part, next to where the marked part meets that contour. DoIt walks the
 * sheet's views and switches the model work plane to each handled view's display coordinate
 * system. It then runs a fixed pipeline over the per-view lists drawingParts, contourPoints and
 * marks: collect parts, read the main beam's contour and drop the beam from the parts, collect
 * marks, pair each mark with at most one part, drop pairings whose part ends are not near the
 * contour, then place new marks. A mark either crosses the contour where the part's reference axis
 * meets it, or runs alongside the nearest contour edge when the two are within a few degrees of
 * parallel. New objects get a program-name user property, the originals can be deleted, and the
 * drawing is saved only when something changed.
 */
using DrawTools;
using DrawTools.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using T3DGeo = Tekla.Structures.Geometry3d;
using TD = Tekla.Structures.Drawing;
using TDi = Tekla.Structures.Dialog;
using TM = Tekla.Structures.Model;
using TO = Tekla.Structures.Model.Operations;

/// <summary>
/// Work runs per drawing through DoIt, the DrawingDefinerBase entry point. All other members are
/// private helpers that DoIt calls in a fixed order, so the instance lists only hold valid data
/// during one view's pass.
/// </summary>
internal sealed class MarkPlacer : DrawingDefinerBase
{
    /// <summary>
    /// Distance in view coordinates between the contour and the start of a new mark's placing line.
    /// It is copied from MarkSettings.MarkBorderDistance for each view before placement.
    /// </summary>
    private double markBorderDistance;
    /// <summary>
    /// Tolerance in degrees under which a part's reference line and its nearest contour edge count
    /// as parallel. PlaceMarks converts it with DEG_TO_RAD, and DoIt sets it to 5.0 for each view.
    /// </summary>
    private double angleTolerance;
    private Tekla.Structures.Drawing.DrawingHandler drawingHandler;
    /// <summary>
    /// Chooses whether PlaceMarks creates Text objects instead of new marks. Only the constructor
    /// assigns it, and it sets it to false.
    /// </summary>
    private bool placeAsText;
    /// <summary>
    /// Drawing parts of the current view, excluding the main beam. PairMarksWithParts sets their
    /// mark field and PlaceMarks reads it.
    /// </summary>
    private System.Collections.Generic.List<DrawTools.Core.MarkDrawingPart> drawingParts = new System.Collections.Generic.List<DrawTools.Core.MarkDrawingPart>();
    /// <summary>
    /// Contour points of the main beam in the current view's coordinates. ReadMainPartContour fills
    /// it, and the code turns it into segments wherever a contour is needed.
    /// </summary>
    private System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point> contourPoints = new System.Collections.Generic.List<Tekla.Structures.Geometry3d.Point>();
    /// <summary>
    /// Marks in the current view whose aligned bounding box has a positive width and height.
    /// </summary>
    private System.Collections.Generic.List<Tekla.Structures.Drawing.Mark> marks = new System.Collections.Generic.List<Tekla.Structures.Drawing.Mark>();

    /// <summary>
    /// Keeps the handler that DoIt later uses to save the active drawing. udaProgramNameValue is
    /// taken from the settings before ReadFromFile runs, so it holds the ProgramName the settings
    /// instance had at that moment. The settings are then written straight back to file.
    /// </summary>
    public MarkPlacer(Tekla.Structures.Drawing.DrawingHandler drawingHandler)
    {
        this.drawingHandler = drawingHandler;
        udaProgramNameValue = MarkSettings.ProgramName;
        MarkSettings.ReadFromFile();
        MarkSettings.SaveToFile();
        placeAsText = false;
    }

    /// <summary>
    /// Returns DepositMarksDefs.GetInstance() on every access instead of caching a copy in a field.
    /// </summary>
    private DrawTools.DepositMarksDefs MarkSettings { get { return DrawTools.DepositMarksDefs.GetInstance(); } }

    /// <summary>
    /// Adds the text and associative-note types to the base-class list
    /// drawingObjectsModuleRemoveList. The objects this class places are Text or Mark objects.
    /// </summary>
    protected override void FillDrawingObjectsRemoveList()
    {
        drawingObjectsModuleRemoveList.Add(DrawTools.Core.Constants.DrawingObjectTypes.TEXT);
        drawingObjectsModuleRemoveList.Add(DrawTools.Core.Constants.DrawingObjectTypes.ASSOCIATIVE_NOTE);
    }

    /// <summary>
    /// Only cast unit and assembly drawings pass the first switch; any other drawing logs an error
    /// and returns before the work plane is touched. The work plane in effect on entry is stored
    /// and restored both after the view loop and in the catch block, so callers see the same plane
    /// afterwards even when a view throws. Exceptions are logged, not rethrown, and the save step
    /// at the end still runs if earlier views changed the drawing.
    /// </summary>
    public override void DoIt(Tekla.Structures.Drawing.Drawing drw, bool saveWorkInTool)
    {

        switch (drw)
        {
            case Tekla.Structures.Drawing.CastUnitDrawing cudwg:
            case Tekla.Structures.Drawing.AssemblyDrawing adwg:
                break;
            default:
                InformationLog.AddError(StringTable.GetString(24584), DrawTools.Core.LogItemInformationType.NOTHING);
                return;
        }

        bool hasChanged = false;
        Tekla.Structures.Model.Model model = new Tekla.Structures.Model.Model();

        Tekla.Structures.Model.TransformationPlane initialWrkPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
        try
        {
            // Switching to the global plane first makes modelTransformationPlane the global plane,
            // which is restored after each view.
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TM.TransformationPlane());

            Tekla.Structures.Model.TransformationPlane modelTransformationPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            TD.DrawingObjectEnumerator viewEnum = drw.GetSheet().GetViews();

            while (viewEnum.MoveNext() == true)
            {
                switch (viewEnum.Current)
                {
                    // HandleThisView is a base-class check that takes the configured view name.
                    // Views that fail it, and objects that are not views, are skipped.
                    case TD.View view when HandleThisView(view, MarkSettings.NameOfView):

                        // From here on, model geometry such as solids, contour scans and reference
                        // lines is read in the view's display coordinate system. All distances and
                        // angles below are in view coordinates, with Z pointing out of the view
                        // plane.
                        model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TM.TransformationPlane(view.DisplayCoordinateSystem));

                        Tekla.Structures.Identifier cuId;
                        if (drw is Tekla.Structures.Drawing.CastUnitDrawing)
                        {
                            cuId = (drw as Tekla.Structures.Drawing.CastUnitDrawing).CastUnitIdentifier;
                        }
                        else
                        {
                            cuId = (drw as Tekla.Structures.Drawing.AssemblyDrawing).AssemblyIdentifier;
                        }

                        // For both drawing types the identifier is resolved and cast to an
                        // Assembly. A view is only processed when the assembly's main part is a
                        // Beam.
                        TM.Beam mainBeam = ((Tekla.Structures.Model.Assembly)model.SelectModelObject(cuId)).GetMainPart() as TM.Beam;
                        if (mainBeam != null)
                        {
                            drw.PlaceViews();
                            TD.DrawingObjectEnumerator doe = view.GetAllObjects();
                            // This call and the two collectors below share one enumerator, and
                            // each collector calls Reset before walking it.
                            hasChanged = RemoveExistingDrawingObjects(doe, udaProgramNameValue) | hasChanged;

                            // These lists carry state between the pipeline steps. They are emptied
                            // for each view so that parts and marks from one view do not leak into
                            // the next.
                            this.drawingParts.Clear();
                            this.contourPoints.Clear();
                            this.marks.Clear();

                            this.markBorderDistance = MarkSettings.MarkBorderDistance;
                            this.angleTolerance = 5.0;

                            // The order matters. ReadMainPartContour removes the main beam from
                            // drawingParts, so parts must be collected first. Pairing needs both
                            // parts and marks, the contour filter needs contourPoints, and
                            // placement only handles parts that still hold a mark.
                            this.CollectDrawingParts(model, doe);
                            this.ReadMainPartContour(model, view, mainBeam, doe);
                            this.CollectMarks(model, view, mainBeam, doe);
                            this.PairMarksWithParts();
                            this.RemoveMarksOutsideContour();
                            hasChanged = this.PlaceMarks(model, view) | hasChanged;


                            // When saving is requested and the view changed, the views are placed
                            // again after the new objects have been added.
                            if (hasChanged && saveWorkInTool)
                            {
                                drw.PlaceViews();
                            }
                        }
                        // Restores the global plane set before the loop, so the next view's
                        // display system is applied from a known state.
                        model.GetWorkPlaneHandler().SetCurrentTransformationPlane(modelTransformationPlane);
                        break;
                }
            }

            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(initialWrkPlane);
        }
        catch (System.Exception ex)
        {
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(initialWrkPlane);
            InformationLog.AddException(ex.ToString(), DrawTools.Core.LogItemInformationType.NOTHING);
        }


        // Saving happens once per drawing and only when some view reported a change. A failed save
        // is logged, not thrown.
        if (hasChanged && saveWorkInTool)
        {
            if (!drawingHandler.SaveActiveDrawing())
            {
                InformationLog.AddError(StringTable.GetString(25605), DrawTools.Core.LogItemInformationType.NOTHING);
            }
        }
    }

    /// <summary>
    /// The main beam's outline comes from the base-class GetSolidContourScan and goes into
    /// contourPoints. Any collected drawing part with the beam's model ID is then dropped, so the
    /// main part itself can never be paired with a mark. Iterating backwards keeps RemoveAt from
    /// skipping the element after a removed one.
    /// </summary>
    private void ReadMainPartContour(Tekla.Structures.Model.Model model, Tekla.Structures.Drawing.View view, Tekla.Structures.Model.Beam mainBeam, Tekla.Structures.Drawing.DrawingObjectEnumerator doe)
    {
        if (model == null || view == null || mainBeam == null) return;

        // get beam contour points 
        GetSolidContourScan(model, mainBeam, ref this.contourPoints);

        // remove beam from dwg list 
        for (int i = this.drawingParts.Count - 1; i >= 0; i--)
        {
            if (this.drawingParts[i].DrawingId.ID == mainBeam.Identifier.ID)
            {
                this.drawingParts.RemoveAt(i);
            }
        }

    }

    /// <summary>
    /// Keeps every Mark whose object-aligned bounding box has a strictly positive height and width.
    /// The negated comparisons also reject NaN sizes.
    /// </summary>
    private void CollectMarks(Tekla.Structures.Model.Model model, Tekla.Structures.Drawing.View view, Tekla.Structures.Model.Beam mainBeam, Tekla.Structures.Drawing.DrawingObjectEnumerator doe)
    {
        if (model == null || doe == null) return;

        // CollectDrawingParts has already walked this enumerator, so it must be rewound here.
        doe.Reset();

        while (doe.MoveNext())
        {
            if (!(doe.Current is Tekla.Structures.Drawing.Mark mark)) continue;
            Tekla.Structures.Drawing.RectangleBoundingBox boundary = mark.GetObjectAlignedBoundingBox();
            if (!(boundary.Height > 0)) continue;
            if (!(boundary.Width > 0)) continue;
            this.marks.Add(mark);
        }
    }

    /// <summary>
    /// Gives each mark at most one part and each part at most one mark. Marks are handled in list
    /// order, so an earlier mark takes a part before later marks can. A part whose solid is pierced
    /// by a line through the mark's start point wins outright. Otherwise the part whose nearer
    /// reference-line end is closest to the mark wins, provided that distance is under
    /// PairMarkEmbedDistanceTolerance. Parts without a reference line or a solid are never
    /// candidates.
    /// </summary>
    private void PairMarksWithParts()
    {
        // get mark Tekla points
        List<int> pairedPartIndices = new List<int>();
        foreach (Tekla.Structures.Drawing.Mark mark in this.marks)
        {
            bool paired = false;
            Tekla.Structures.Geometry3d.Point markPnt = DrawTools.Core.MarkDrawingPart.GetMarkStartPoint(mark);
            if (markPnt == null) continue; // next

            // distPair starts at the tolerance and shrinks to the best distance found. Example:
            // with a tolerance of 100 and candidate distances of 60 and then 40, the part at 40
            // wins, and a part at 120 is never picked.
            double distPair = MarkSettings.PairMarkEmbedDistanceTolerance;
            int iMarkPart = -1;

            for (int iPart = 0; iPart < this.drawingParts.Count; iPart++)
            {
                if (pairedPartIndices.Contains(iPart)) continue;

                DrawTools.Core.MarkDrawingPart markPrt = this.drawingParts[iPart];

                // Once a solid hit sets paired, later parts are not examined. The first part whose
                // solid the line crosses therefore wins, replacing any distance-based candidate
                // found before it.
                if (!paired && markPrt.ObjectReferenceLine != null)
                {
                    // A segment reaching 5000 units each way along the view's Z axis through the
                    // mark point, so a part lying under or over the mark in depth is hit.
                    Tekla.Structures.Geometry3d.LineSegment lineSeg = new Tekla.Structures.Geometry3d.LineSegment(
               new Tekla.Structures.Geometry3d.Point(markPnt.X, markPnt.Y, markPnt.Z - 5000.0),
               new Tekla.Structures.Geometry3d.Point(markPnt.X, markPnt.Y, markPnt.Z + 5000.0));

                    Tekla.Structures.Model.Solid solid = markPrt.modelP.GetSolid();

                    ArrayList tekIntersection = new ArrayList();
                    if (solid != null)
                    {

                        tekIntersection = solid.Intersect(lineSeg);

                        if (tekIntersection.Count > 0)
                        {
                            iMarkPart = iPart;
                            paired = true;
                        }
                        else
                        {
                            // Both ends of the reference line are measured, and the nearer one
                            // counts.
                            double dist1 = Tekla.Structures.Geometry3d.Distance.PointToPoint(Trim(markPrt.ObjectReferenceLine.Point1), Trim(markPnt));
                            double dist2 = Tekla.Structures.Geometry3d.Distance.PointToPoint(Trim(markPrt.ObjectReferenceLine.Point2), Trim(markPnt));
                            double cum_dist = System.Math.Min(dist1, dist2);
                            if (cum_dist < distPair)
                            {
                                distPair = cum_dist;
                                iMarkPart = iPart;
                            }
                        }
                    }
                }
            }
            // A mark with no solid hit and no part within tolerance stays unpaired and is not
            // moved.
            if (iMarkPart == -1) continue;
            this.drawingParts[iMarkPart].mark = mark;
            pairedPartIndices.Add(iMarkPart);
        }
    }

    /// <summary>
    /// Clears the pairing for a part unless one of its reference-line ends is inside or on the main
    /// contour and within OffsetRange of a contour segment. Parts without a reference line are left
    /// as they are, and PlaceMarks later skips them.
    /// </summary>
    private void RemoveMarksOutsideContour()
    {
        foreach (DrawTools.Core.MarkDrawingPart part in this.drawingParts)
        {
            if (part.ObjectReferenceLine == null) continue;
            bool nearContour1 = this.IsPointNearContour(part.ObjectReferenceLine.Point1, MarkSettings.OffsetRange);
            if (nearContour1) continue;
            bool nearContour2 = this.IsPointNearContour(part.ObjectReferenceLine.Point2, MarkSettings.OffsetRange);
            if (nearContour2) continue;
            part.mark = null;
        }
    }

    /// <summary>
    /// For each part that still holds a mark, finds the nearest contour edge. The angle between the
    /// part's reference line and that edge decides between two layouts. Returns true if any
    /// insertion reported a change.
    /// </summary>
    private bool PlaceMarks(Tekla.Structures.Model.Model model, Tekla.Structures.Drawing.View view)
    {
        bool changed = false;

        foreach (DrawTools.Core.MarkDrawingPart part in this.drawingParts)
        {

            bool useIntersection = true;
            if (part.mark == null)
            {
                continue;
            }

            Tekla.Structures.Geometry3d.LineSegment referenceLine = part.ObjectReferenceLine;
            if (referenceLine == null)
            {
                continue;
            }

            List<Tekla.Structures.Geometry3d.LineSegment> contourLines = new List<Tekla.Structures.Geometry3d.LineSegment>();
            // The segments are rebuilt from contourPoints for each part.
            contourLines = GetLinesFromContourPoints(this.contourPoints);
            Tekla.Structures.Geometry3d.LineSegment closestLine = this.GetClosestContourLine(part, contourLines);
            if (closestLine != null)
            {
                Tekla.Structures.Geometry3d.Vector referenceVector = new Tekla.Structures.Geometry3d.Vector(new Tekla.Structures.Geometry3d.Point(referenceLine.Point2 - referenceLine.Point1));
                Tekla.Structures.Geometry3d.Vector closestVector = new Tekla.Structures.Geometry3d.Vector(new Tekla.Structures.Geometry3d.Point(closestLine.Point2 - closestLine.Point1));
                double angle = referenceVector.GetAngleBetween(closestVector);
                // Angles within angleTolerance of 0 or PI count as parallel. With the default of 5
                // degrees, an angle of 178 degrees gives |180 - 178| = 2 < 5, so the alongside
                // layout is used, while 90 degrees keeps the intersection layout.
                if (System.Math.Abs(pelnovel.Constants.PI - angle) < angleTolerance * pelnovel.Constants.DEG_TO_RAD || angle < angleTolerance * pelnovel.Constants.DEG_TO_RAD || angle == pelnovel.Constants.PI)
                {
                    useIntersection = false;
                }
            }


            Tekla.Structures.Geometry3d.Point lineStart = null;
            Tekla.Structures.Geometry3d.Point insertionPoint = null;
            Tekla.Structures.Geometry3d.Point lineEnd = null;
            // Intersection layout: the mark line starts markBorderDistance off the contour, at the
            // point where the part's reference axis meets it, and runs perpendicular to the
            // nearest edge.
            if (useIntersection)
            {
                // Calculating the reference points for the mark.
                Tekla.Structures.Geometry3d.Point intersectionPoint = this.GetIntersectionPoint(part, contourLines);
                if (intersectionPoint != null)
                {
                    Tekla.Structures.Geometry3d.Vector offset = null;
                    Tekla.Structures.Geometry3d.LineSegment nearestLine = this.GetClosestContourLine(part, contourLines);
                    if (nearestLine != null)
                    {
                        Tekla.Structures.Geometry3d.Point out_c1 = nearestLine.Point1;
                        Tekla.Structures.Geometry3d.Point out_c2 = nearestLine.Point2;
                        Tekla.Structures.Geometry3d.Point out_pip = intersectionPoint;
                        Trim(ref out_c1);
                        Trim(ref out_c2);
                        Trim(ref out_pip);
                        Tekla.Structures.Geometry3d.Vector tref = new Tekla.Structures.Geometry3d.Vector(new Tekla.Structures.Geometry3d.Point(out_c2 - out_c1));
                        // Rotates the edge direction by +90 degrees in the view's XY plane,
                        // turning (X, Y) into (-Y, X), which gives the edge normal. Which side of
                        // the edge it points to depends on the order of the edge's points.
                        offset = new Tekla.Structures.Geometry3d.Vector(
                            -((Tekla.Structures.Geometry3d.Point)tref).Y,
                            ((Tekla.Structures.Geometry3d.Point)tref).X,
                            ((Tekla.Structures.Geometry3d.Point)tref).Z);
                        Tekla.Structures.Geometry3d.Vector tref2 = new Tekla.Structures.Geometry3d.Vector((Tekla.Structures.Geometry3d.Point)offset);
                        tref2.Normalize();
                        offset.Normalize();
                        // tref2 stays a unit normal and sets the direction of the line, while
                        // offset is scaled to markBorderDistance.
                        offset *= this.markBorderDistance;

                        // Calculating the reference points for the mark.
                        Tekla.Structures.Drawing.RectangleBoundingBox potential_size = part.mark.GetObjectAlignedBoundingBox();
                        // h is the larger side of the existing mark's box, and the placing line is
                        // twice that long. Example: edge from (0,0,0) to (1,0,0), intersection at
                        // (100,0,0), markBorderDistance 10 and h 20 give offset (0,10,0),
                        // lineStart (100,10,0), insertionPoint (100,10.5,0) and lineEnd
                        // (100,50,0).
                        double h = System.Math.Max(potential_size.Height, potential_size.Width);
                        lineStart = new Tekla.Structures.Geometry3d.Point(out_pip + (Tekla.Structures.Geometry3d.Point)offset);
                        insertionPoint = new Tekla.Structures.Geometry3d.Point(out_pip + (Tekla.Structures.Geometry3d.Point)(offset * 1.05));
                        lineEnd = new Tekla.Structures.Geometry3d.Point(out_pip + (Tekla.Structures.Geometry3d.Point)offset + (Tekla.Structures.Geometry3d.Point)(tref2 * (2 * h)));
                        if (!placeAsText)
                        {
                            changed |= this.InsertAssemblyMark(model, view, part,
                                lineStart,
                                lineEnd,
                                insertionPoint);
                        }
                        else
                        {
                            changed |= this.InsertText(model, view, part,
                                lineStart,
                                lineEnd,
                                insertionPoint);
                        }
                    }
                }
            }
            else if (closestLine != null)
            {

                // Alongside layout: both reference ends are projected onto the edge's infinite
                // line. They are then shifted by markBorderDistance in the direction from the
                // first reference end towards its projection, so the mark line runs parallel to
                // the edge on the side away from the part.
                Tekla.Structures.Geometry3d.Line closestAxis = new Tekla.Structures.Geometry3d.Line(closestLine);
                Tekla.Structures.Geometry3d.Point projected1 = Tekla.Structures.Geometry3d.Projection.PointToLine(part.ObjectReferenceLine.Point1, closestAxis);
                Tekla.Structures.Geometry3d.Point projected2 = Tekla.Structures.Geometry3d.Projection.PointToLine(part.ObjectReferenceLine.Point2, closestAxis);
                Tekla.Structures.Geometry3d.Vector offsetVector = new Tekla.Structures.Geometry3d.Vector(Trim(projected1) - Trim(part.ObjectReferenceLine.Point1));
                offsetVector.Normalize(markBorderDistance);
                lineStart = new Tekla.Structures.Geometry3d.Point(projected1 + (Tekla.Structures.Geometry3d.Point)offsetVector);
                lineEnd = new Tekla.Structures.Geometry3d.Point(projected2 + (Tekla.Structures.Geometry3d.Point)offsetVector);
                Tekla.Structures.Geometry3d.Vector lineVector = new Tekla.Structures.Geometry3d.Vector(lineEnd - lineStart);
                // The insertion point is the midpoint of the shifted line. Example: reference line
                // (0,-50) to (200,-50), edge on y = 0 and distance 10 give lineStart (0,10),
                // lineEnd (200,10) and insertion (100,10).
                insertionPoint = new Tekla.Structures.Geometry3d.Point(lineStart + (Tekla.Structures.Geometry3d.Point)(lineVector * 0.5));
                Trim(ref lineStart);
                Trim(ref lineEnd);
                Trim(ref insertionPoint);

                if (!placeAsText)
                {
                    changed |= this.InsertAssemblyMark(model, view, part,
                    lineStart,
                    lineEnd,
                    insertionPoint);
                }
                else
                {
                    changed |= this.InsertText(model, view, part,
                     lineStart,
                     lineEnd,
                     insertionPoint);
                }

            }
        }

        return changed;
    }

    /// <summary>
    /// Returns the font color of the first PropertyElement in the mark's content, skipping other
    /// element types. With no mark, or with no such element, the result stays black.
    /// </summary>
    private Tekla.Structures.Drawing.DrawingColors GetMarkColor(Tekla.Structures.Drawing.Mark mark)
    {
        Tekla.Structures.Drawing.DrawingColors color = Tekla.Structures.Drawing.DrawingColors.Black;

        if (mark != null)
        {

            IEnumerator contentEnum = mark.Attributes.Content.GetEnumerator();

            bool found = false;

            while (contentEnum.MoveNext() == true)
            {
                if (found == false)
                {
                    Tekla.Structures.Drawing.PropertyElement element = contentEnum.Current as Tekla.Structures.Drawing.PropertyElement;
                    if (element == null) continue;
                    color = element.Font.Color;

                    found = true;
                }
            }


        }

        return color;
    }

    /// <summary>
    /// Creates a new mark on the part's drawing object that reuses the old mark's attributes and
    /// shows only the assembly position. The mark lies along the line pip to p2, with its insertion
    /// point at p3. Returns true only after a successful Insert, and the old mark is then deleted
    /// when DeleteMarks is set.
    /// </summary>
    private bool InsertAssemblyMark(Tekla.Structures.Model.Model model, Tekla.Structures.Drawing.View view, DrawTools.Core.MarkDrawingPart part, Tekla.Structures.Geometry3d.Point pip,
        Tekla.Structures.Geometry3d.Point p2,
        Tekla.Structures.Geometry3d.Point p3)
    {
        bool hand = false;
        if (part == null) return hand;
        if (part.mark == null) return hand;
        if (part.drawingObject == null) return hand;

        Tekla.Structures.Drawing.Mark newMark = new Tekla.Structures.Drawing.Mark(part.drawingObject);
        newMark.Attributes = part.mark.Attributes;

        newMark.InsertionPoint = p3;
        newMark.Placing = new Tekla.Structures.Drawing.AlongLinePlacing(pip, p2);
        Tekla.Structures.Drawing.Frame frame = newMark.Attributes.Frame;
        // The color is read before Content.Clear below, because GetMarkColor scans the very
        // content that is about to be replaced.
        Tekla.Structures.Drawing.DrawingColors color = this.GetMarkColor(newMark);
        newMark.Attributes.Content.Clear();
        Tekla.Structures.Drawing.PropertyElement positionElement = new Tekla.Structures.Drawing.PropertyElement(Tekla.Structures.Drawing.PropertyElement.PropertyElementType.PartMarkPropertyElementTypes.AssemblyPosition());
        positionElement.Font.Color = color;
        newMark.Attributes.Content.Add(positionElement);
        newMark.Attributes.Frame.Color = frame.Color;

        if (newMark.Insert())
        {
            // Tags the new mark with udaProgramNameValue, the same value DoIt passes to
            // RemoveExistingDrawingObjects.
            newMark.SetUserProperty(udaProgramName, udaProgramNameValue);
            hand = true;
        }

        if (hand && MarkSettings.DeleteMarks)
        {
            hand |= part.mark.Delete();
        }
        return hand;
    }

    /// <summary>
    /// Writes the part's value as a Text in the view at p3, placed along p1 to p2, and tags it the
    /// same way as a new mark. When the text attributes load, the text is the report value for
    /// AttributeSettingLabel. If they do not load, or that value is empty, it falls back to a
    /// report property whose name comes from the string table. The original mark is deleted after a
    /// successful insert when DeleteMarks is set, and the return value reflects only the insertion.
    /// </summary>
    private bool InsertText(Tekla.Structures.Model.Model model, Tekla.Structures.Drawing.View view, DrawTools.Core.MarkDrawingPart prt, Tekla.Structures.Geometry3d.Point p1,
        Tekla.Structures.Geometry3d.Point p2,
        Tekla.Structures.Geometry3d.Point p3)
    {

        bool hand = false;
        if (prt == null) return hand;
        if (prt.mark == null) return hand;

        if (prt.modelP == null) return hand;
        string markText = string.Empty;
        Tekla.Structures.Drawing.Text.TextAttributes textAttributes = null;

        // The file existence check only runs when the label is non-empty.
        if (MarkSettings.AttributeSettingLabel.Length > 0)
            FileHandler.CheckFileExistence(model, MarkSettings.AttributeSettingLabel, StringTable.GetString(24644), true, StringTable.GetString(24654));

        bool attributesLoaded = ReportUtilities.LoadTextAttributes(ref textAttributes, MarkSettings.AttributeSettingLabel);
        Tekla.Structures.Drawing.AlongLinePlacing placing = new Tekla.Structures.Drawing.AlongLinePlacing(p1, p2);

        if (!attributesLoaded)
        {
            textAttributes.PreferredPlacing = Tekla.Structures.Drawing.PreferredMarkPlacingTypes.AlongLineOrWithLeaderLineAndParentObjectAlongPartPlacingType();
        }
        else
        {
            markText = ReportUtilities.GetPartReportValue(model, prt.modelP, MarkSettings.AttributeSettingLabel);
        }

        if (markText.Length == 0)
        {
            prt.modelP.GetReportProperty(StringTable.GetString(25003), ref markText);
        }

        Tekla.Structures.Drawing.Text text = new Tekla.Structures.Drawing.Text(view, p3, markText, placing, textAttributes);



        if (text.Insert())
        {
            text.SetUserProperty(udaProgramName, udaProgramNameValue);
            hand = true;
        }



        if (hand && MarkSettings.DeleteMarks)
        {
            if (prt.mark.Delete())
            {
                hand = true;
            }
        }


        return hand;
    }

    /// <summary>
    /// For a reference line of non-zero length, intersects its infinite axis with the axis of every
    /// contour segment. Across all segments it keeps the end point of the returned closest-approach
    /// segment that lies nearest to either reference end. closestPoint and minDistance persist
    /// across the loop, so the last assignment to result is the overall best. A reference line
    /// whose ends compare equal is instead projected onto the nearest contour edge. Returns null
    /// when nothing qualifies or the list is empty.
    /// </summary>
    private Tekla.Structures.Geometry3d.Point GetIntersectionPoint(DrawTools.Core.MarkDrawingPart part, List<Tekla.Structures.Geometry3d.LineSegment> contourLines)
    {
        Tekla.Structures.Geometry3d.Point result = null;

        if (part != null)
        {
            Tekla.Structures.Geometry3d.LineSegment referenceLine = part.ObjectReferenceLine;
            if (referenceLine != null)
            {
                Tekla.Structures.Geometry3d.LineSegment intersection = null;

                double minDistance = double.MaxValue;
                Tekla.Structures.Geometry3d.Point closestPoint = null;

                foreach (Tekla.Structures.Geometry3d.LineSegment line in contourLines)
                {
                    referenceLine.Point1 = Trim(referenceLine.Point1);
                    referenceLine.Point2 = Trim(referenceLine.Point2);

                    // The trimmed points are written back into the segment objects held in
                    // contourLines, so the caller's list carries these values afterwards.
                    line.Point1 = Trim(line.Point1);
                    line.Point2 = Trim(line.Point2);

                    if (pelnovel.Compare.EQ(referenceLine.Point1.X, referenceLine.Point2.X)
                        && pelnovel.Compare.EQ(referenceLine.Point1.Y, referenceLine.Point2.Y)
                        && pelnovel.Compare.EQ(referenceLine.Point1.Z, referenceLine.Point2.Z))
                    {
                        Tekla.Structures.Geometry3d.LineSegment stline = this.GetClosestContourLine(part, contourLines);
                        if (stline != null)
                        {
                            Tekla.Structures.Geometry3d.Line lstline = new Tekla.Structures.Geometry3d.Line(stline);
                            result = Tekla.Structures.Geometry3d.Projection.PointToLine(referenceLine.Point1, lstline);
                        }
                    }
                    else
                    {
                        Tekla.Structures.Geometry3d.Line referenceAxis = new Tekla.Structures.Geometry3d.Line(referenceLine);
                        Tekla.Structures.Geometry3d.Line contourAxis = new Tekla.Structures.Geometry3d.Line(line);
                        // LineToLine gives the shortest segment between the two lines and null for
                        // parallel lines, so a parallel edge contributes no candidate.
                        intersection = Tekla.Structures.Geometry3d.Intersection.LineToLine(referenceAxis, contourAxis);
                        if (intersection != null)
                        {
                            List<Tekla.Structures.Geometry3d.Point> intersectionPoints = new List<Tekla.Structures.Geometry3d.Point>();
                            List<Tekla.Structures.Geometry3d.Point> referencePoints = new List<Tekla.Structures.Geometry3d.Point>();
                            intersectionPoints.Add(intersection.Point1);
                            intersectionPoints.Add(intersection.Point2);
                            referencePoints.Add(referenceLine.Point1);
                            referencePoints.Add(referenceLine.Point2);

                            for (int a = 0; a < intersectionPoints.Count; a++)
                            {
                                for (int b = 0; b < referencePoints.Count; b++)
                                {
                                    double v = Tekla.Structures.Geometry3d.Distance.PointToPoint(intersectionPoints[a], referencePoints[b]);
                                    if (v < minDistance)
                                    {
                                        minDistance = v;
                                        closestPoint = intersectionPoints[a];
                                    }
                                }
                            }
                        }
                        result = closestPoint;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Measures both reference-line ends against every contour segment and returns the segment at
    /// the smallest distance; on a tie the earlier segment is kept. Returns null for a part without
    /// a reference line or for an empty list.
    /// </summary>
    private Tekla.Structures.Geometry3d.LineSegment GetClosestContourLine(DrawTools.Core.MarkDrawingPart part, System.Collections.Generic.List<Tekla.Structures.Geometry3d.LineSegment> contourLines)
    {
        Tekla.Structures.Geometry3d.LineSegment result = null;

        if (part != null)
        {
            Tekla.Structures.Geometry3d.LineSegment referenceLine = part.ObjectReferenceLine;

            if (referenceLine != null)
            {
                double minDistance = double.MaxValue;
                Tekla.Structures.Geometry3d.LineSegment closestLine = null;

                foreach (Tekla.Structures.Geometry3d.LineSegment line in contourLines)
                {
                    double distance = Tekla.Structures.Geometry3d.Distance.PointToLineSegment(referenceLine.Point1, line);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        closestLine = line;
                    }
                    distance = Tekla.Structures.Geometry3d.Distance.PointToLineSegment(referenceLine.Point2, line);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        closestLine = line;
                    }
                }

                result = closestLine;
            }
        }

        return result;
    }

    private Tekla.Structures.Geometry3d.LineSegment GetPerpendicularSegment(Tekla.Structures.Model.Model model, DrawTools.Core.MarkDrawingPart part, Tekla.Structures.Geometry3d.LineSegment target)
    {
        Tekla.Structures.Geometry3d.LineSegment result = null;

        if (part != null)
        {
            if (target != null)
            {
                Tekla.Structures.Geometry3d.LineSegment targetLine = new Tekla.Structures.Geometry3d.LineSegment(target.Point1, target.Point2);
                Tekla.Structures.Geometry3d.LineSegment line3d = part.ObjectReferenceLine;
                Tekla.Structures.Geometry3d.LineSegment intersection = null;

                if (line3d != null)
                {
                    Tekla.Structures.Geometry3d.Point origin3d = new Tekla.Structures.Geometry3d.Point(0.0, 0.0, 0.0);
                    Tekla.Structures.Geometry3d.Vector orgVect = new Tekla.Structures.Geometry3d.Vector(new Tekla.Structures.Geometry3d.Point(line3d.Point2 - line3d.Point1));
                    orgVect *= 0.5;
                    Tekla.Structures.Geometry3d.Point orgPoint = new Tekla.Structures.Geometry3d.Point(line3d.Point1 + (Tekla.Structures.Geometry3d.Point)orgVect);

                    Tekla.Structures.Geometry3d.Point referenceEnd = new Tekla.Structures.Geometry3d.Point(line3d.Point2);
                    Tekla.Structures.Geometry3d.Point targetEnd = new Tekla.Structures.Geometry3d.Point(targetLine.Point2);

                    pelnovel.SetPlane plane = new pelnovel.SetPlane(model);

                    plane.AddPoints(orgPoint);
                    plane.AddPoints(referenceEnd);
                    plane.AddPoints(targetEnd);
                    plane.AddPoints(origin3d);
                    plane.Begin(orgPoint,
                        new Tekla.Structures.Geometry3d.Vector(new Tekla.Structures.Geometry3d.Point(referenceEnd - orgPoint)),
                        new Tekla.Structures.Geometry3d.Vector(targetEnd - orgPoint));

                    origin3d.X = 0.0;
                    origin3d.Y = 5000.0; // 5m offset
                    origin3d.Z = 0.0;

                    plane.End();
                    Tekla.Structures.Geometry3d.Point targetStartPoint = new Tekla.Structures.Geometry3d.Point(targetLine.Point1);
                    Tekla.Structures.Geometry3d.Point targetEndPoint = new Tekla.Structures.Geometry3d.Point(targetLine.Point2);

                    Trim(ref orgPoint);
                    Trim(ref origin3d);
                    Trim(ref targetStartPoint);
                    Trim(ref targetEndPoint);

                    Tekla.Structures.Geometry3d.Line orgline3d = new Tekla.Structures.Geometry3d.Line(orgPoint, origin3d);
                    Tekla.Structures.Geometry3d.Line tarline3d = new Tekla.Structures.Geometry3d.Line(targetStartPoint, targetEndPoint);

                    intersection = Tekla.Structures.Geometry3d.Intersection.LineToLine(orgline3d, tarline3d);

                    if (intersection != null)
                    {
                        result = new Tekla.Structures.Geometry3d.LineSegment(orgPoint, intersection.Point1);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns true only when p lies inside or on the main contour, tested in 2D, and within d of
    /// some contour segment. A point just outside the contour gives false however close it is, and
    /// a negative d always gives false. Example: with d = 50, an inside point 30 from an edge gives
    /// true, and an inside point 80 from every edge gives false.
    /// </summary>
    private bool IsPointNearContour(Tekla.Structures.Geometry3d.Point p, double d)
    {
        bool result = false;

        if (d >= 0)
        {
            int i;

            Tekla.Structures.Model.Polygon contour = new Tekla.Structures.Model.Polygon();

            Tekla.Structures.Geometry3d.Point testPoint = new Tekla.Structures.Geometry3d.Point(p);
            Trim(ref testPoint);

            for (i = 0; i < this.contourPoints.Count; i++)
            {

                Tekla.Structures.Geometry3d.Point point = new Tekla.Structures.Geometry3d.Point(this.contourPoints[i]);
                Trim(ref point);
                contour.Points.Add(point);
            }

            bool onLine = false;
            List<Tekla.Structures.Geometry3d.LineSegment> contourLines = new List<Tekla.Structures.Geometry3d.LineSegment>();
            contourLines = GetLinesFromContourPoints(this.contourPoints);
            foreach (Tekla.Structures.Geometry3d.LineSegment line in contourLines)
            {
                if (pelnovel.Geo.IsPointInLineSegment2D(line.Point1, line.Point2, testPoint))
                    onLine = true;
            }

            if (pelnovel.Geo.IsPointInsidePolygon2D(contour, testPoint) || onLine)
            {

                foreach (Tekla.Structures.Geometry3d.LineSegment line in contourLines)
                {
                    double dist = Tekla.Structures.Geometry3d.Distance.PointToLineSegment(testPoint, line);
                    if (pelnovel.Compare.LE(dist, d))
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }

    private bool IsPointOnLineSegment(Tekla.Structures.Geometry3d.LineSegment line, Tekla.Structures.Geometry3d.Point p)
    {
        if (line == null) return false;
        if (p == null) return false;
        Tekla.Structures.Geometry3d.Point linePoint1 = line.Point1;
        Tekla.Structures.Geometry3d.Point linePoint2 = line.Point2;
        double t = Tekla.Structures.Geometry3d.Distance.PointToPoint(linePoint1, linePoint2);
        double px, py;



        if (linePoint2.Y - linePoint1.Y == 0)
        {
            if (linePoint2.X - linePoint1.X == 0)
            {
                if (linePoint1.Y == p.Y && linePoint1.X == p.X)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            px = t * (p.X - linePoint1.X) / (linePoint2.X - linePoint1.X);
            if (px >= 0 && px <= t)
            {
                if ((linePoint2.Y - linePoint1.Y) * px / t + linePoint1.Y - p.Y == 0)
                {
                    return true; //点在线段所在的直线上
                }
                else
                {
                    return false;//点不在线段所在的直线上
                }
            }
            else
            {
                return false;//点不在线段的两端点之间
            }
        }

        py = t * (p.Y - linePoint1.Y) / (linePoint2.Y - linePoint1.Y);
        if (py >= 0 && py <= t)
        {
            if ((linePoint2.X - linePoint1.X) * py / t + linePoint1.X - p.X == 0)
            {
                return true; //点在线段所在的直线上
            }
            else { return false; } //点不在线段所在的直线上
        }
        else
        {
            return false; //点不在线段的两端点之间
        }
    }

    /// <summary>
    /// Wraps every drawing Part in the enumerator in a MarkDrawingPart keyed by its model
    /// identifier. Only model objects whose type is exactly Beam or Brep are checked against a
    /// report property and value taken from the string table; Type.Equals matches no derived types.
    /// A match sets isConcrete and modelPart. modelP holds the model object as a Part, or null
    /// otherwise, and PairMarksWithParts and InsertText read it.
    /// </summary>
    private void CollectDrawingParts(Tekla.Structures.Model.Model model, Tekla.Structures.Drawing.DrawingObjectEnumerator doe)
    {
        doe.Reset();
        while (doe.MoveNext())
        {
            Tekla.Structures.Drawing.Part drawingPart = doe.Current as Tekla.Structures.Drawing.Part;
            if (drawingPart == null) continue;

            DrawTools.Core.MarkDrawingPart dt = new DrawTools.Core.MarkDrawingPart();
            dt.DrawingId = drawingPart.ModelIdentifier;
            dt.drawingObject = drawingPart;
            dt.isConcrete = false;
            Tekla.Structures.Model.ModelObject modelObject = model.SelectModelObject(dt.DrawingId);
            Type modelType = modelObject.GetType();
            if (modelType.Equals(typeof(Tekla.Structures.Model.Beam)) || modelType.Equals(typeof(Tekla.Structures.Model.Brep)))
            {
                string reportValue = "";
                modelObject.GetReportProperty(StringTable.GetString(25014), ref reportValue);
                if (reportValue == StringTable.GetString(24960))
                {
                    dt.isConcrete = true;
                    dt.modelPart = modelObject;
                }
            }
            dt.modelP = modelObject as Tekla.Structures.Model.Part;
            this.drawingParts.Add(dt);
        }
    }
}
