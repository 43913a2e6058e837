/*
 * Locates a curved beam or polybeam on its arc and collects points on its inner and outer curved
 * faces, plus their midpoints, for use as radius or diameter dimension points in a drawing view.
 * Draw is the entry point. ComputeArcGeometry fixes the arc centre, chord midpoint and end points,
 * and a chain of SetPlane objects then leads to a system whose origin is the arc centre. In that
 * system Draw works out the angle range covered by the part's bounding box and the part's radial
 * thickness. CollectDimensionPoints then sweeps short chords along the arc against the part solid.
 * Results go into the public point lists, which keep growing until Reset runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using pelnovel;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Model = Tekla.Structures.Model.Model;
using Tekla.Structures.Solid;

/// <summary>
/// Holds per-part arc state between the geometry step and the sweeps. Call Reset before reusing an
/// instance for another part, because Draw only appends to the end-point and arc-point lists.
/// </summary>
internal class DimensionDrawer
{
    /// <summary>
    /// Arc radius. It is either read signed from a report property or set positive from polybeam
    /// geometry. The sweeps and the margin take Math.Abs of it, so its sign does not change them.
    /// </summary>
    private double radius;

    /// <summary>
    /// Filled from a report property. IsHeightAlongZ compares it with the solid's Z extent, and
    /// Draw uses it to size the radial overshoot.
    /// </summary>
    private double height;

    private double width;

    /// <summary>
    /// Segment count read from a report property. ComputeLabelMargin divides the arc angle by it,
    /// except for polybeams, which use a fixed 300.
    /// </summary>
    private int arcDivisor;

    /// <summary>
    /// Defaults to 2 in Reset and is replaced by ComputeLabelMargin at the start of every sweep. It
    /// pulls the scan radius off a face towards the centreline.
    /// </summary>
    private double labelMargin;

    /// <summary>
    /// Sweep step in degrees. Draw converts it to radians in angleStep.
    /// </summary>
    private double angleStepDegrees;

    /// <summary>
    /// Set by ComputeArcGeometry. Draw later overwrites its Z with the shifted display origin Z.
    /// </summary>
    private Point arcCenter;

    /// <summary>
    /// Midpoint of the chord between startPoint and endPoint. It also supplies the Y direction of
    /// the arc-centred planes opened in Draw.
    /// </summary>
    private Point chordMidPoint;

    private Point startPoint;

    private Point endPoint;

    /// <summary>
    /// Angles follow the scheme in CollectDimensionPoints: 90 degrees points from the centre
    /// straight along +Y, smaller angles lie on the -X side and larger angles on the +X side.
    /// </summary>
    private double startAngleOffset;

    private double startAngle;

    private double endAngleOffset;

    private double endAngle;

    private double angleStep;

    /// <summary>
    /// Taken in Draw only after the last arc-centred plane is opened. Both the sweep intersections
    /// and the vertex snapping use this solid.
    /// </summary>
    private Solid partSolid;

    public string Label;

    /// <summary>
    /// Read by LoadReportProperties, IsHeightAlongZ and the Beam branch of ComputeArcGeometry. Draw
    /// receives its part as an argument and does not assign this field, so the caller must set it
    /// for those reads.
    /// </summary>
    public Part Part;

    /// <summary>
    /// Filled in pairs by CollectDimensionPoints: the first and last hit of the outer sweep, each
    /// snapped to the nearest solid vertex when one is found.
    /// </summary>
    public List<Point> OuterEndPoints;

    public List<Point> InnerEndPoints;

    /// <summary>
    /// Filled only when bothDiameters is set. Each entry is the midpoint of the inner and outer end
    /// points at the same index.
    /// </summary>
    public List<Point> InnerCenterPoints;

    /// <summary>
    /// Three points at one quarter, one half and three quarters of the angle range, lying on the
    /// outer face radius without the margin.
    /// </summary>
    public List<Point> OuterArcPoints;

    public List<Point> InnerArcPoints;

    /// <summary>
    /// Filled only when bothDiameters is set. Each entry is the midpoint of the inner and outer arc
    /// points at the same index.
    /// </summary>
    public List<Point> OuterCenterPoints;

    public DimensionDrawer()
    {
        this.Reset();
    }

    /// <summary>
    /// Restores every field to its starting value and allocates fresh lists, so callers still
    /// holding the old lists keep their contents. The 2 for labelMargin and 0.5 for
    /// angleStepDegrees are the only non-zero defaults.
    /// </summary>
    public void Reset()
    {
        this.Label = string.Empty;
        this.radius = 0d;
        this.height = 0d;
        this.width = 0d;
        this.Part = null;
        this.OuterEndPoints = new List<Point>();
        this.InnerEndPoints = new List<Point>();
        this.InnerCenterPoints = new List<Point>();
        this.OuterArcPoints = new List<Point>();
        this.InnerArcPoints = new List<Point>();
        this.OuterCenterPoints = new List<Point>();
        this.arcDivisor = 0;
        this.labelMargin = 2;
        this.arcCenter = null;
        this.chordMidPoint = null;
        this.startPoint = null;
        this.endPoint = null;
        this.angleStepDegrees = 0.5;
        this.startAngleOffset = 0;
        this.startAngle = 0;
        this.endAngleOffset = 0;
        this.endAngle = 0;
        this.angleStep = 0;
        this.partSolid = null;
    }

    /// <summary>
    /// Does nothing without Part. Otherwise it reads height, width, arc divisor and radius through
    /// GetReportProperty, using property names fetched from StringTable. The int overload is used
    /// for arcDivisor and the double overload for the rest.
    /// </summary>
    public void LoadReportProperties()
    {
        if (this.Part != null)
        {
            this.radius *= -1;

            this.Part.GetReportProperty(StringTable.GetString(16521), ref height);
            this.Part.GetReportProperty(StringTable.GetString(16539), ref width);
            this.Part.GetReportProperty(StringTable.GetString(16612), ref arcDivisor);
            this.Part.GetReportProperty(StringTable.GetString(16628), ref radius);
        }
    }

    /// <summary>
    /// Sets labelMargin to the sagitta of one arc segment plus 0.26. Example: radius 5000, arc
    /// angle 0.6 rad and 300 segments give half a segment angle of 0.001 rad. That gives cos times
    /// radius of about 4999.9975, a sagitta of about 0.0025, and a margin of about 0.2625. It needs
    /// startAngle and endAngle, so it is only meaningful after Draw has set them.
    /// </summary>
    public void ComputeLabelMargin()
    {
        double absRadius = this.radius;
        if (absRadius < 0.0)
        {
            absRadius *= -1.0;
        }
        double arcAngle = this.endAngle - this.startAngle;
        int segmentCount = this.arcDivisor;
        if (this.Part is PolyBeam)
        {
            segmentCount = 300;
        }
        // Distance from the centre to the chord of one segment, because cosine of half the
        // segment's angle times the radius gives the chord's distance along the bisector.
        double chordDistance = Math.Cos(arcAngle / (double)segmentCount / 2.0) * absRadius;
        double sagitta = Math.Abs(absRadius) - Math.Abs(chordDistance);
        this.labelMargin = sagitta + 0.26;
    }

    /// <summary>
    /// Sets startPoint, endPoint, chordMidPoint, arcCenter and, for polybeams, radius. If model or
    /// part is null, or no branch applies, arcCenter stays as it was, and Draw skips everything
    /// when it is null.
    /// </summary>
    private void ComputeArcGeometry(Model model, Part part)
    {
        Point firstBisectorStart;
        Point firstBisectorEnd;
        if (model != null && part != null)
        {
            Point lastBisectorStart;
            LineSegment line;
            PolyBeam polyBeam = part as PolyBeam;
            SetPlane setPlane;
            if (polyBeam != null)
            {
                PolyBeam polyBeam2 = (part as PolyBeam);
                // At least three contour points are needed so that the first and last segments are
                // distinct. With fewer points the method falls through to the Beam test.
                if (polyBeam2.Contour.ContourPoints.Count >= 3)
                {
                    setPlane = new SetPlane(model);
                    setPlane.AddModelObjects(new ModelObject[]
                {
                    polyBeam2
                });
                    // Origin at the first contour point, X towards the second and Y towards the
                    // last, so the first segment lies on the local X axis.
                    setPlane.Begin((Point)polyBeam2.Contour.ContourPoints[0], new Vector((Point)polyBeam2.Contour.ContourPoints[1] - (Point)polyBeam2.Contour.ContourPoints[0]), new Vector((Point)polyBeam2.Contour.ContourPoints[polyBeam2.Contour.ContourPoints.Count - 1] - (Point)polyBeam2.Contour.ContourPoints[0]));
                    // Half the X of the second point is the first segment's midpoint. A line
                    // parallel to local Y through it is the perpendicular bisector of that segment
                    // in this plane. The ±5000 ends only give that line its direction.
                    double firstSegmentMidX = ((Point)polyBeam2.Contour.ContourPoints[1]).X / 2;
                    firstBisectorStart = new Point(firstSegmentMidX, -5000.0, 0.0);
                    firstBisectorEnd = new Point(firstSegmentMidX, 5000.0, 0.0);
                    setPlane.AddPoints(new Point[]
                {
                    firstBisectorStart
                });
                    setPlane.AddPoints(new Point[]
                {
                    firstBisectorEnd
                });
                    setPlane.End();
                    SetPlane setPlane2 = new SetPlane(model);
                    setPlane2.AddModelObjects(new ModelObject[]
                {
                    polyBeam2
                });
                    // Mirrors the first plane from the other end: origin at the last point, X
                    // towards the second-to-last and Y towards the first.
                    setPlane2.Begin((Point)polyBeam2.Contour.ContourPoints[polyBeam2.Contour.ContourPoints.Count - 1], new Vector((Point)polyBeam2.Contour.ContourPoints[polyBeam2.Contour.ContourPoints.Count - 2] - (Point)polyBeam2.Contour.ContourPoints[polyBeam2.Contour.ContourPoints.Count - 1]), new Vector((Point)polyBeam2.Contour.ContourPoints[0] - (Point)polyBeam2.Contour.ContourPoints[polyBeam2.Contour.ContourPoints.Count - 1]));
                    // The bisector of the last segment, built the same way as the first.
                    double lastSegmentMidX = ((Point)polyBeam2.Contour.ContourPoints[polyBeam2.Contour.ContourPoints.Count - 2]).X / 2.0;
                    lastBisectorStart = new Point(lastSegmentMidX, -5000.0, 0.0);
                    Point lastBisectorEnd = new Point(lastSegmentMidX, 5000.0, 0.0);
                    setPlane2.AddPoints(new Point[]
                {
                    lastBisectorStart
                });
                    setPlane2.AddPoints(new Point[]
                {
                    lastBisectorEnd
                });
                    setPlane2.End();
                    line = null;
                    // Both bisectors hold points equidistant from their segment ends, so where
                    // they meet is the centre of a circle through those contour points. Point1 of
                    // the returned segment is taken as arcCenter.
                    line = Intersection.LineToLine(new Line(firstBisectorStart, firstBisectorEnd), new Line(lastBisectorStart, lastBisectorEnd));
                    if (line != null)
                    {
                        this.startPoint = new Point((Point)polyBeam2.Contour.ContourPoints[0]);
                        this.endPoint = new Point((Point)polyBeam2.Contour.ContourPoints[polyBeam2.Contour.ContourPoints.Count - 1]);
                        // Component-wise midpoint of start and end. Example: start (0,0,0) and end
                        // (4000,1000,0) give (2000,500,0).
                        this.chordMidPoint = new Point(this.startPoint.X + (this.endPoint.X - this.startPoint.X) / 2.0, this.startPoint.Y + (this.endPoint.Y - this.startPoint.Y) / 2.0, this.startPoint.Z + (this.endPoint.Z - this.startPoint.Z) / 2.0);
                        this.arcCenter = new Point(line.Point1);
                        // For polybeams the radius comes from geometry, always non-negative,
                        // replacing any value read from report properties.
                        this.radius = Distance.PointToPoint(this.startPoint, this.arcCenter);
                    }
                    // Returns whether or not the bisectors met. A null intersection leaves the arc
                    // fields unset, so Draw does nothing.
                    return;
                }
            }
                    Beam beam = part as Beam;
            if (beam != null)
            {
                Point beamStart;
                Point beamEnd;
                // Decides whether the arc centre is offset along local Z or local Y below.
                bool heightAlongZ = this.IsHeightAlongZ(model);
                double signedRadius = 0.0;
                // Uses the Part field, not the argument. The sign of this value decides which beam
                // end becomes startPoint.
                this.Part.GetReportProperty(StringTable.GetString(16628), ref signedRadius);
                SetPlane setPlane3 = new SetPlane(model);
                setPlane3.AddModelObjects(new ModelObject[]
            {
                beam
            });
                CoordinateSystem coordinateSystem = beam.GetCoordinateSystem();
                // The X component of the coordinate system's X axis is used below as the far end's
                // local X, so the chord runs from 0 to x on local X.
                double x = coordinateSystem.AxisX.X;
                beamStart = new Point(0.0, 0.0, 0.0);
                beamEnd = new Point(0.0, 0.0, 0.0);
                setPlane3.AddPoints(new Point[]
            {
                beamStart
            });
                setPlane3.AddPoints(new Point[]
            {
                beamEnd
            });
                // Origin and axes come from the beam's own coordinate system, so beamStart sits at
                // the origin and beamEnd at (x,0,0).
                setPlane3.Begin(coordinateSystem.Origin, coordinateSystem.AxisX, coordinateSystem.AxisY);
                beamStart = new Point(0.0, 0.0, 0.0);
                beamEnd = new Point(x, 0.0, 0.0);
                this.chordMidPoint = new Point(x / 2.0, 0.0, 0.0);
                setPlane3.AddPoints(new Point[]
            {
                this.chordMidPoint
            });
                // A negative signed radius keeps the natural order, start then end. A positive one
                // swaps the two ends.
                if (signedRadius < 0.0)
                {
                    this.startPoint = beamStart;
                }
                else
                {
                    this.startPoint = beamEnd;
                }
                setPlane3.AddPoints(new Point[]
            {
                this.startPoint
            });
                if (signedRadius < 0.0)
                {
                    this.endPoint = beamEnd;
                }
                else
                {
                    this.endPoint = beamStart;
                }
                setPlane3.AddPoints(new Point[]
            {
                this.endPoint
            });
                // The sign is flipped so that the centre falls on the opposite side from the
                // stored sign. Example: a stored radius of 2000 with x = 2400 gives signedRadius
                // -2000 and halfChord 1200. That gives sqrt(4,000,000 - 1,440,000) = 1600, negated
                // to -1600, so the centre is at (1200,-1600,0) or (1200,0,-1600).
                signedRadius *= -1.0;
                double halfChord = beamEnd.X / 2.0;
                // If half the chord is longer than the radius, the square root gets a negative
                // argument and Math.Sqrt returns NaN.
                double chordDistance = Math.Sqrt(signedRadius * signedRadius - halfChord * halfChord);
                if (signedRadius < 0.0)
                {
                    chordDistance *= -1.0;
                }
                if (heightAlongZ)
                {
                    this.arcCenter = new Point(halfChord, 0.0, chordDistance);
                }
                else
                {
                    this.arcCenter = new Point(halfChord, chordDistance, 0.0);
                }
                setPlane3.AddPoints(new Point[]
            {
                this.arcCenter
            });
                setPlane3.End();
            }
        }
    }

    /// <summary>
    /// Walks every vertex of every loop of every face and returns the one with the smallest
    /// Distance.PointToPoint to the given point. On ties the first one met wins. Returns null when
    /// either argument is null or the solid has no vertices.
    /// </summary>
    private Point FindNearestVertex(Point point, Solid solid)
    {
        Point result = null;
        if (solid != null)
        {
            if (!(point == null))
            {
                double minDistance = double.MaxValue;
                FaceEnumerator faceEnumerator = solid.GetFaceEnumerator();
                while (faceEnumerator.MoveNext())
                {
                    Face face = faceEnumerator.Current;
                    if (face != null)
                    {
                        LoopEnumerator loopEnumerator = face.GetLoopEnumerator();
                        while (loopEnumerator.MoveNext())
                        {
                            Loop loop = loopEnumerator.Current;
                            if (loop != null)
                            {
                                VertexEnumerator vertexEnumerator = loop.GetVertexEnumerator();
                                while (vertexEnumerator.MoveNext())
                                {
                                    Point vertex = vertexEnumerator.Current;
                                    if (vertex != null)
                                    {
                                        double distance = Distance.PointToPoint(vertex, point);
                                        if (distance < minDistance)
                                        {
                                            minDistance = distance;
                                            result = vertex;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false only when the part's local Z extent matches height within Compare.EQ
    /// tolerance; every other outcome, including no Part or a zero radius, returns true. It reloads
    /// the report properties first so that height and width are current.
    /// </summary>
    private bool IsHeightAlongZ(Model model)
    {
        bool result = true;
        if (this.Part != null)
        {
            if (this.radius != 0.0)
            {
                this.LoadReportProperties();
                SetPlane setPlane = new SetPlane(model);
                setPlane.AddModelObjects(new ModelObject[]
                {
                    this.Part
                });
                CoordinateSystem coordinateSystem = this.Part.GetCoordinateSystem();
                // Measures the solid in the part's own coordinate system so its Y and Z extents
                // line up with the section's width and height.
                setPlane.Begin(coordinateSystem.Origin, coordinateSystem.AxisX, coordinateSystem.AxisY);
                Solid solid = this.Part.GetSolid();
                double extentZ = System.Math.Abs(solid.MaximumPoint.Z - solid.MinimumPoint.Z);
                double extentY = System.Math.Abs(solid.MaximumPoint.Y - solid.MinimumPoint.Y);
                if (Compare.EQ(extentZ, this.height))
                {
                    result = false;
                }
                else
                {
                    // This branch returns true, the same value as the default, so only the
                    // Z-extent test changes the result.
                    if (Compare.EQ(extentY, this.width))
                    {
                        result = true;
                    }
                }
                // The part is removed from the plane before End.
                setPlane.RemoveModelObjects(new ModelObject[]
                {
                    this.Part
                });
                setPlane.End();
            }
        }
        return result;
    }

    /// <summary>
    /// Sweeps chords around the arc at a radius chosen for the side, collects the first and last
    /// points where they cut partSolid, then adds three evenly spaced points on that side's face.
    /// Every point it keeps is also registered with the plane passed in. Needs arcCenter, partSolid
    /// and the angle fields, all of which Draw sets first.
    /// </summary>
    private void CollectDimensionPoints(DrawTools.CDG_DimensionLineSide diameterLineSide, double thickness, ref SetPlane plane)
    {
        Point firstEndPoint = null;
        Point lastEndPoint = null;
        bool hitFound = false;
        ArrayList hitPoints = new ArrayList();
        // Refreshes labelMargin from the current angle range before the scan radius is chosen.
        this.ComputeLabelMargin();
        double scanRadius;
        // INNER scans just outside the inner face towards the centreline, and OUTER just inside
        // the outer face. Example: radius 3000, thickness 200 and margin 0.2625 give 2900.2625 for
        // inner and 3099.7375 for outer. Any other side scans the centreline radius.
        if (diameterLineSide == DrawTools.CDG_DimensionLineSide.INNER)
        {
            scanRadius = System.Math.Abs(this.radius) - thickness / 2.0 + this.labelMargin;
        }
        else
        {
            if (diameterLineSide == DrawTools.CDG_DimensionLineSide.OUTER)
            {
                scanRadius = System.Math.Abs(this.radius) + thickness / 2.0 - this.labelMargin;
            }
            else
            {
                scanRadius = System.Math.Abs(this.radius);
            }
        }
        // Runs one step past endAngle, so the last chord reaches beyond the range. With the
        // default 0.5 degrees each step is about 0.008727 rad.
        for (double scanAngle = this.startAngle; scanAngle < this.endAngle + this.angleStep; scanAngle += this.angleStep)
        {
            double offsetX = scanRadius * System.Math.Cos(scanAngle);
            double offsetY = scanRadius * System.Math.Sin(scanAngle);
            // X is measured back from the centre by the cosine and Y forward by the sine, so 90
            // degrees is straight up +Y. Z is 0 in the arc-centred plane.
            Point segmentStart = new Point(this.arcCenter.X - offsetX, this.arcCenter.Y + offsetY, 0.0);
            offsetX = scanRadius * System.Math.Cos(scanAngle + this.angleStep);
            offsetY = scanRadius * System.Math.Sin(scanAngle + this.angleStep);
            Point segmentEnd = new Point(this.arcCenter.X - offsetX, this.arcCenter.Y + offsetY, 0.0);
            LineSegment lineSegment = new LineSegment(segmentStart, segmentEnd);
            hitPoints.Clear();
            hitPoints = this.partSolid.Intersect(lineSegment);
            if (hitPoints.Count > 0)
            {
                // The first chord that hits sets both ends. Later hits move only the last end,
                // taking the final intersection of that chord, so the pair spans the first and
                // last contact along the sweep.
                if (!hitFound)
                {
                    firstEndPoint = (Point)hitPoints[0];
                    hitFound = true;
                    lastEndPoint = (Point)hitPoints[0];
                }
                else
                {
                    lastEndPoint = (Point)hitPoints[hitPoints.Count - 1];
                }
            }
        }
        // Nothing is stored when no chord hit the solid. Draw then logs a warning for that side.
        if (firstEndPoint != null)
        {
            if (lastEndPoint != null)
            {
                // Snapping to the nearest solid vertex is done for the inner and outer sides only,
                // so the end points land on real corners of the part.
                if (diameterLineSide == DrawTools.CDG_DimensionLineSide.INNER || diameterLineSide == DrawTools.CDG_DimensionLineSide.OUTER)
                {
                    Point firstVertex = this.FindNearestVertex(firstEndPoint, this.partSolid);
                    Point lastVertex = this.FindNearestVertex(lastEndPoint, this.partSolid);
                    if (firstVertex != null)
                    {
                        firstEndPoint = firstVertex;
                    }
                    if (lastVertex != null)
                    {
                        lastEndPoint = lastVertex;
                    }
                    plane.AddPoints(new Point[]
                    {
                        firstEndPoint
                    });
                    plane.AddPoints(new Point[]
                    {
                        lastEndPoint
                    });
                }
                if (diameterLineSide == DrawTools.CDG_DimensionLineSide.INNER)
                {
                    this.InnerEndPoints.Add(firstEndPoint);
                    this.InnerEndPoints.Add(lastEndPoint);
                }
                if (diameterLineSide == DrawTools.CDG_DimensionLineSide.OUTER)
                {
                    this.OuterEndPoints.Add(firstEndPoint);
                    this.OuterEndPoints.Add(lastEndPoint);
                }
                // The face points below sit on the face radius itself, without the margin used for
                // hit-finding.
                if (diameterLineSide == DrawTools.CDG_DimensionLineSide.INNER)
                {
                    scanRadius = System.Math.Abs(this.radius) - thickness / 2.0;
                }
                else
                {
                    if (diameterLineSide == DrawTools.CDG_DimensionLineSide.OUTER)
                    {
                        scanRadius = System.Math.Abs(this.radius) + thickness / 2.0;
                    }
                    else
                    {
                        scanRadius = System.Math.Abs(this.radius);
                    }
                }
                Point arcPoint = null;
                Point arcPoint2 = null;
                Point arcPoint3 = null;
                // Splits the range into quarters and places points at 1/4, 2/4 and 3/4. Example:
                // 60 to 120 degrees gives points at 75, 90 and 105 degrees.
                double quarterAngle = System.Math.Abs(this.endAngle - this.startAngle) / 4.0;
                double angle = this.startAngle + quarterAngle;
                double offsetX = scanRadius * System.Math.Cos(angle);
                double offsetY = scanRadius * System.Math.Sin(angle);
                arcPoint = new Point(this.arcCenter.X - offsetX, this.arcCenter.Y + offsetY, 0.0);
                plane.AddPoints(new Point[]
                {
                    arcPoint
                });
                angle = this.startAngle + quarterAngle * 2.0;
                offsetX = scanRadius * System.Math.Cos(angle);
                offsetY = scanRadius * System.Math.Sin(angle);
                arcPoint2 = new Point(this.arcCenter.X - offsetX, this.arcCenter.Y + offsetY, 0.0);
                plane.AddPoints(new Point[]
                {
                    arcPoint2
                });
                angle = this.startAngle + quarterAngle * 3.0;
                offsetX = scanRadius * System.Math.Cos(angle);
                offsetY = scanRadius * System.Math.Sin(angle);
                arcPoint3 = new Point(this.arcCenter.X - offsetX, this.arcCenter.Y + offsetY, 0.0);
                plane.AddPoints(new Point[]
                {
                    arcPoint3
                });
                // Arc points are stored only for the inner and outer sides, always three per call,
                // so the lists grow by three each time.
                if (diameterLineSide == DrawTools.CDG_DimensionLineSide.INNER)
                {
                    this.InnerArcPoints.Add(arcPoint);
                    this.InnerArcPoints.Add(arcPoint2);
                    this.InnerArcPoints.Add(arcPoint3);
                }
                else
                {
                    if (diameterLineSide == DrawTools.CDG_DimensionLineSide.OUTER)
                    {
                        this.OuterArcPoints.Add(arcPoint);
                        this.OuterArcPoints.Add(arcPoint2);
                        this.OuterArcPoints.Add(arcPoint3);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds all geometry for one part in one view. Each diameter flag above zero turns on its
    /// side. bothDiameters turns on both sides and also the midpoints between them. Nothing happens
    /// when model, view or part is null, or when ComputeArcGeometry leaves the centre or the chord
    /// midpoint unset.
    /// </summary>
    public void Draw(Model model, Tekla.Structures.Drawing.View view, Part part, int innerDiameter, int outerDiameter, int bothDiameters)
    {
        if (model != null && view != null && part != null)
        {
            this.ComputeArcGeometry(model, part);
            if (this.arcCenter != null)
            {
                if (this.chordMidPoint != null)
                {
                    // Registered with every plane so the same origin can be compared with the
                    // solid's Z range in the arc-centred system.
                    Point displayOrigin = view.DisplayCoordinateSystem.Origin;
                    SetPlane setPlane = new SetPlane(model);
                    setPlane.AddPoints(new Point[]
                    {
                        this.arcCenter
                    });
                    setPlane.AddPoints(new Point[]
                    {
                        this.chordMidPoint
                    });
                    setPlane.AddPoints(new Point[]
                    {
                        this.startPoint
                    });
                    setPlane.AddPoints(new Point[]
                    {
                        this.endPoint
                    });
                    setPlane.AddPoints(new Point[]
                    {
                        displayOrigin
                    });
                    // First plane: the view's own coordinate system.
                    setPlane.Begin(view.ViewCoordinateSystem.Origin, view.ViewCoordinateSystem.AxisX, view.ViewCoordinateSystem.AxisY);
                    SetPlane setPlane2 = new SetPlane(model);
                    setPlane2.AddPoints(new Point[]
                    {
                        this.arcCenter
                    });
                    setPlane2.AddPoints(new Point[]
                    {
                        this.chordMidPoint
                    });
                    setPlane2.AddPoints(new Point[]
                    {
                        this.startPoint
                    });
                    setPlane2.AddPoints(new Point[]
                    {
                        this.endPoint
                    });
                    setPlane2.AddPoints(new Point[]
                    {
                        displayOrigin
                    });
                    // Next plane: origin at the arc centre, X towards the chord midpoint, Y
                    // towards the end point.
                    setPlane2.Begin(this.arcCenter, new Vector(this.chordMidPoint - this.arcCenter), new Vector(this.endPoint - this.arcCenter));
                    Solid solid = part.GetSolid();
                    // Distance from the display origin to the nearer Z face of the solid, plus
                    // 0.26. Example: origin Z 0 with a solid spanning Z 200 to 400 gives 200.26,
                    // moving the origin to 0.26 inside the near face. If the origin already lies
                    // inside the Z range, it stays put.
                    double zOffset = System.Math.Min(System.Math.Abs(displayOrigin.Z - solid.MinimumPoint.Z), System.Math.Abs(displayOrigin.Z - solid.MaximumPoint.Z));
                    zOffset += 0.26;
                    if (solid.MinimumPoint.Z < displayOrigin.Z && solid.MaximumPoint.Z < displayOrigin.Z)
                    {
                        displayOrigin.Z -= zOffset;
                    }
                    else
                    {
                        if (solid.MinimumPoint.Z > displayOrigin.Z && solid.MaximumPoint.Z > displayOrigin.Z)
                        {
                            displayOrigin.Z += zOffset;
                        }
                    }
                    // Flattens the four arc points onto that Z so the sweeps and later planes work
                    // on one level.
                    this.arcCenter.Z = displayOrigin.Z;
                    this.chordMidPoint.Z = displayOrigin.Z;
                    this.startPoint.Z = displayOrigin.Z;
                    this.endPoint.Z = displayOrigin.Z;
                    SetPlane setPlane3 = new SetPlane(model);
                    setPlane3.AddPoints(new Point[]
                    {
                        this.arcCenter
                    });
                    setPlane3.AddPoints(new Point[]
                    {
                        this.chordMidPoint
                    });
                    setPlane3.AddPoints(new Point[]
                    {
                        this.startPoint
                    });
                    setPlane3.AddPoints(new Point[]
                    {
                        this.endPoint
                    });
                    setPlane3.AddPoints(new Point[]
                    {
                        displayOrigin
                    });
                    // Same axes as the previous plane, with the origin lifted to the shifted Z.
                    setPlane3.Begin(new Point(this.arcCenter.X, this.arcCenter.Y, displayOrigin.Z), new Vector(this.chordMidPoint - this.arcCenter), new Vector(this.endPoint - this.arcCenter));
                    Vector chordDirection = new Vector(new Point(this.endPoint - this.startPoint));
                    Vector startToCenter = new Vector(new Point(this.arcCenter - this.startPoint));
                    SetPlane setPlane4 = new SetPlane(model);
                    setPlane4.AddPoints(new Point[]
                    {
                        this.arcCenter
                    });
                    setPlane4.AddPoints(new Point[]
                    {
                        this.startPoint
                    });
                    setPlane4.AddPoints(new Point[]
                    {
                        this.endPoint
                    });
                    setPlane4.AddPoints(new Point[]
                    {
                        this.chordMidPoint
                    });
                    // Origin at the start point, X along the chord, Y towards the arc centre.
                    setPlane4.Begin(this.startPoint, chordDirection, startToCenter);
                    // Direction of +X in the current system. The 1000 only gives the vector a
                    // length.
                    Vector xDirection = new Vector(new Point(new Point(this.arcCenter.X + 1000.0, this.arcCenter.Y, this.arcCenter.Z) - this.arcCenter));
                    Vector centerToChordMid = new Vector(new Point(this.chordMidPoint - this.arcCenter));
                    SetPlane setPlane5 = new SetPlane(model);
                    setPlane5.AddPoints(new Point[]
                    {
                        this.arcCenter
                    });
                    setPlane5.AddPoints(new Point[]
                    {
                        this.startPoint
                    });
                    setPlane5.AddPoints(new Point[]
                    {
                        this.endPoint
                    });
                    setPlane5.AddPoints(new Point[]
                    {
                        this.chordMidPoint
                    });
                    // Final working plane: origin at the arc centre, X along the previous X and Y
                    // towards the chord midpoint. The sweeps run in this plane, and
                    // CollectDimensionPoints registers its points with it.
                    setPlane5.Begin(this.arcCenter, xDirection, centerToChordMid);
                    this.partSolid = part.GetSolid();
                    // Lower corners of the solid's box, pushed out by 10 on X and Y, so the angle
                    // range reaches slightly beyond the part.
                    Point lowerLeft = new Point(this.partSolid.MinimumPoint.X, this.partSolid.MinimumPoint.Y, 0.0);
                    Point lowerRight = new Point(this.partSolid.MaximumPoint.X, this.partSolid.MinimumPoint.Y, 0.0);
                    lowerLeft.X -= 10.0;
                    lowerLeft.Y -= 10.0;
                    lowerRight.X += 10.0;
                    lowerRight.Y -= 10.0;
                    double leftDistanceX = System.Math.Abs(this.arcCenter.X - lowerLeft.X);
                    double leftDistanceY = System.Math.Abs(lowerLeft.Y - this.arcCenter.Y);
                    // Angle of the corner from the +Y axis. Example: centre at the origin and
                    // corner (-1010,4790) give atan(1010/4790) ≈ 0.2078 rad, so startAngle ≈ 90° −
                    // 11.9° ≈ 78.1°. The right corner mirrors this above 90°.
                    this.startAngleOffset = System.Math.Atan(leftDistanceX / leftDistanceY);
                    this.startAngle = Constants.DEG_TO_RAD * 90.0 - this.startAngleOffset;
                    double rightDistanceX = System.Math.Abs(this.arcCenter.X - lowerRight.X);
                    double rightDistanceY = System.Math.Abs(lowerRight.Y - this.arcCenter.Y);
                    this.endAngleOffset = System.Math.Atan(rightDistanceX / rightDistanceY);
                    this.endAngle = Constants.DEG_TO_RAD * 90.0 + this.endAngleOffset;
                    this.angleStep = this.angleStepDegrees * Constants.DEG_TO_RAD;
                    double midAngle = this.startAngle + (this.endAngle - this.startAngle) / 2.0;
                    // Extends the radial line past the radius by the larger section size plus 100,
                    // so it reaches beyond the part.
                    double overshoot = System.Math.Max(this.height, this.width) + 100.0;
                    double offsetX = (System.Math.Abs(this.radius) + overshoot) * System.Math.Cos(midAngle);
                    double offsetY = (System.Math.Abs(this.radius) + overshoot) * System.Math.Sin(midAngle);
                    // radialPoint and radialPointAbove differ only in Z, so together with the
                    // centre they define a vertical cutting plane through the middle of the arc.
                    Point radialPoint = new Point(this.arcCenter.X - offsetX, this.arcCenter.Y + offsetY, 0.0);
                    Point radialPointAbove = new Point(this.arcCenter.X - offsetX, this.arcCenter.Y + offsetY, 100.0);
                    SetPlane setPlane6 = new SetPlane(model);
                    setPlane6.AddPoints(new Point[]
                    {
                        this.arcCenter
                    });
                    setPlane6.AddPoints(new Point[]
                    {
                        radialPoint
                    });
                    setPlane6.AddPoints(new Point[]
                    {
                        radialPointAbove
                    });
                    // X runs from the centre along the mid-angle radius, so X values in this plane
                    // measure radial distance.
                    setPlane6.Begin(this.arcCenter, new Vector(radialPoint - this.arcCenter), new Vector(radialPointAbove - this.arcCenter));
                    // Cuts the solid with the plane through the three points. Only the first
                    // returned contour is used below, and it is cast to an ArrayList of points.
                    ArrayList contours = pelnovel.Intersect.IntersectAllFaces(this.partSolid, this.arcCenter, radialPoint, radialPointAbove);
                    setPlane6.End();
                    double minX = double.MaxValue;
                    double maxX = double.MinValue;
                    if (contours.Count > 0)
                    {
                        foreach (Point item in (contours[0] as ArrayList))
                        {
                            if (item != null)
                            {
                                if (item.X < minX)
                                {
                                    minX = item.X;
                                }
                                if (item.X > maxX)
                                {
                                    maxX = item.X;
                                }
                            }
                        }
                    }
                    // The X spread of that contour is taken as the radial thickness. With no
                    // contour, minX stays above maxX and the thickness becomes 0.
                    double thickness = maxX >= minX ? System.Math.Abs(maxX - minX) : 0.0;
                    if (innerDiameter > 0 || bothDiameters > 0)
                    {
                        this.CollectDimensionPoints(DrawTools.CDG_DimensionLineSide.INNER, thickness, ref setPlane5);
                        // The warning text comes from StringTable. It is logged when the sweep
                        // found no hit or no arc points were stored.
                        if (this.InnerEndPoints.Count == 0 || this.InnerArcPoints.Count == 0)
                        {
                            DrawTools.Core.Logger.GetInstance().AddWarning(StringTable.GetString(16637), DrawTools.Core.LogItemInformationType.NOTHING);
                        }
                        // Each point is registered with every other open plane as well, since
                        // setPlane5 already received it inside CollectDimensionPoints.
                        for (int i = 0; i < this.InnerEndPoints.Count; i++)
                        {
                            setPlane4.AddPoints(new Point[]
                            {
                                this.InnerEndPoints[i]
                            });
                            setPlane3.AddPoints(new Point[]
                            {
                                this.InnerEndPoints[i]
                            });
                            setPlane2.AddPoints(new Point[]
                            {
                                this.InnerEndPoints[i]
                            });
                            setPlane.AddPoints(new Point[]
                            {
                                this.InnerEndPoints[i]
                            });
                        }
                        for (int i = 0; i < this.InnerArcPoints.Count; i++)
                        {
                            setPlane4.AddPoints(new Point[]
                            {
                                this.InnerArcPoints[i]
                            });
                            setPlane3.AddPoints(new Point[]
                            {
                                this.InnerArcPoints[i]
                            });
                            setPlane2.AddPoints(new Point[]
                            {
                                this.InnerArcPoints[i]
                            });
                            setPlane.AddPoints(new Point[]
                            {
                                this.InnerArcPoints[i]
                            });
                        }
                    }
                    if (outerDiameter > 0 || bothDiameters > 0)
                    {
                        this.CollectDimensionPoints(DrawTools.CDG_DimensionLineSide.OUTER, thickness, ref setPlane5);
                        if (this.OuterEndPoints.Count == 0 || this.OuterArcPoints.Count == 0)
                        {
                            DrawTools.Core.Logger.GetInstance().AddWarning(StringTable.GetString(16423), DrawTools.Core.LogItemInformationType.NOTHING);
                        }
                        for (int i = 0; i < this.OuterEndPoints.Count; i++)
                        {
                            setPlane4.AddPoints(new Point[]
                            {
                                this.OuterEndPoints[i]
                            });
                            setPlane3.AddPoints(new Point[]
                            {
                                this.OuterEndPoints[i]
                            });
                            setPlane2.AddPoints(new Point[]
                            {
                                this.OuterEndPoints[i]
                            });
                            setPlane.AddPoints(new Point[]
                            {
                                this.OuterEndPoints[i]
                            });
                        }
                        for (int i = 0; i < this.OuterArcPoints.Count; i++)
                        {
                            setPlane4.AddPoints(new Point[]
                            {
                                this.OuterArcPoints[i]
                            });
                            setPlane3.AddPoints(new Point[]
                            {
                                this.OuterArcPoints[i]
                            });
                            setPlane2.AddPoints(new Point[]
                            {
                                this.OuterArcPoints[i]
                            });
                            setPlane.AddPoints(new Point[]
                            {
                                this.OuterArcPoints[i]
                            });
                        }
                    }
                    // Midpoints are rebuilt from scratch on each call because both centre lists
                    // are cleared first.
                    if (bothDiameters > 0)
                    {
                        this.InnerCenterPoints.Clear();
                        this.OuterCenterPoints.Clear();
                        // Pairing by index needs non-empty inner lists whose counts match the
                        // outer lists. Otherwise no midpoints are made and a warning is logged.
                        if (this.InnerEndPoints.Count > 0 && this.InnerEndPoints.Count == this.OuterEndPoints.Count && this.InnerArcPoints.Count > 0 && this.InnerArcPoints.Count == this.OuterArcPoints.Count)
                        {
                            for (int i = 0; i < this.InnerEndPoints.Count; i++)
                            {
                                Point innerEndPoint = this.InnerEndPoints[i];
                                Point outerEndPoint = this.OuterEndPoints[i];
                                double halfDx = (outerEndPoint.X - innerEndPoint.X) / 2.0;
                                double halfDy = (outerEndPoint.Y - innerEndPoint.Y) / 2.0;
                                double halfDz = (outerEndPoint.Z - innerEndPoint.Z) / 2.0;
                                // Midpoint by half differences. Example: inner (0,2900,0) and
                                // outer (0,3100,0) give (0,3000,0).
                                Point centerPoint = new Point(innerEndPoint.X + halfDx, innerEndPoint.Y + halfDy, innerEndPoint.Z + halfDz);
                                this.InnerCenterPoints.Add(centerPoint);
                            }
                            for (int i = 0; i < this.InnerArcPoints.Count; i++)
                            {
                                Point innerArcPoint = this.InnerArcPoints[i];
                                Point outerArcPoint = this.OuterArcPoints[i];
                                double halfDx = (outerArcPoint.X - innerArcPoint.X) / 2.0;
                                double halfDy = (outerArcPoint.Y - innerArcPoint.Y) / 2.0;
                                double halfDz = (outerArcPoint.Z - innerArcPoint.Z) / 2.0;
                                Point centerPoint = new Point(innerArcPoint.X + halfDx, innerArcPoint.Y + halfDy, innerArcPoint.Z + halfDz);
                                this.OuterCenterPoints.Add(centerPoint);
                            }
                        }
                        else
                        {
                            DrawTools.Core.Logger.GetInstance().AddWarning(StringTable.GetString(16393), DrawTools.Core.LogItemInformationType.NOTHING);
                        }
                        // Unlike end and arc points, centre points are registered here with
                        // setPlane5 too, because CollectDimensionPoints never saw them.
                        for (int i = 0; i < this.InnerCenterPoints.Count; i++)
                        {
                            setPlane5.AddPoints(new Point[]
                            {
                                this.InnerCenterPoints[i]
                            });
                            setPlane4.AddPoints(new Point[]
                            {
                                this.InnerCenterPoints[i]
                            });
                            setPlane3.AddPoints(new Point[]
                            {
                                this.InnerCenterPoints[i]
                            });
                            setPlane2.AddPoints(new Point[]
                            {
                                this.InnerCenterPoints[i]
                            });
                            setPlane.AddPoints(new Point[]
                            {
                                this.InnerCenterPoints[i]
                            });
                        }
                        for (int i = 0; i < this.OuterCenterPoints.Count; i++)
                        {
                            setPlane5.AddPoints(new Point[]
                            {
                                this.OuterCenterPoints[i]
                            });
                            setPlane4.AddPoints(new Point[]
                            {
                                this.OuterCenterPoints[i]
                            });
                            setPlane3.AddPoints(new Point[]
                            {
                                this.OuterCenterPoints[i]
                            });
                            setPlane2.AddPoints(new Point[]
                            {
                                this.OuterCenterPoints[i]
                            });
                            setPlane.AddPoints(new Point[]
                            {
                                this.OuterCenterPoints[i]
                            });
                        }
                    }
                    // Closes the planes in reverse of the order they were opened, from the
                    // arc-centred plane back to the view plane.
                    setPlane5.End();
                    setPlane4.End();
                    setPlane3.End();
                    setPlane2.End();
                    setPlane.End();
                }
            }
        }
    }
}
