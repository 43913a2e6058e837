/*
 * Provides a base class for drawing routines that work on Tekla Structures drawings. Subclasses
 * override DoIt to do the work and FillDrawingObjectsRemoveList to choose which kinds of drawing
 * objects get deleted. RemoveExistingDrawingObjects combines those choices with a user property
 * that stamps each object with a program name, and deletes matching objects from a view. The other
 * protected helpers are independent of one another and share no state. They cover view-name masks,
 * zeroing one coordinate of a point, shoelace polygon area and vector classification. They also
 * load drawing parts with their model objects, slice a beam solid with a plane to get contour
 * points, turn points into segments, find contour points whose removal grows the area, and match
 * parts by name or selection filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Model = Tekla.Structures.Model.Model;
using Tekla.Structures.Filtering.Categories;
using DrawTools.Core;
using pelnovel;

using Part = Tekla.Structures.Model.Part;
using ModelObject = Tekla.Structures.Model.ModelObject;

namespace DrawTools
{
    public class DrawingDefinerBase
    {
        /// <summary>
        /// Name of the user property read from every text, symbol, dimension and mark in
        /// RemoveExistingDrawingObjects; it is read once from the settings singleton when the
        /// instance is created.
        /// </summary>
        protected string udaProgramName = DefaultSetting.GetInstance().InternalProgramCodeName;
        /// <summary>
        /// RemoveExistingDrawingObjects takes a parameter with this same name, so inside that
        /// method the parameter is used and this field is not.
        /// </summary>
        protected string udaProgramNameValue;

        /// <summary>
        /// Applies to objects whose program-name property equals the given value, i.e. objects
        /// written by this module.
        /// </summary>
        protected List<Core.Constants.DrawingObjectTypes> drawingObjectsModuleRemoveList; // List of drawing objects to be removed from the drawing when a new of the same type is created
        /// <summary>
        /// Applies to objects whose program-name property is empty, i.e. objects that carry no
        /// program stamp at all.
        /// </summary>
        protected List<Core.Constants.DrawingObjectTypes> drawingObjectsTeklaRemoveList; // List of drawing objects to be removed from the drawing when a new of the same type is created

        public DrawingDefinerBase()
        {
            this.drawingObjectsModuleRemoveList = new List<Core.Constants.DrawingObjectTypes>();
            this.drawingObjectsTeklaRemoveList = new List<Core.Constants.DrawingObjectTypes>();
            // The virtual hook runs from the base constructor, so a subclass override executes
            // before the subclass constructor body and before materialRegister is assigned;
            // overrides must only add to the two lists created just above.
            FillDrawingObjectsRemoveList();

            materialRegister = new MaterialRegister();
        }


        /// <summary>
        /// Created in the constructor after the remove lists are filled, so it is null while
        /// FillDrawingObjectsRemoveList runs.
        /// </summary>
        protected MaterialRegister materialRegister;


        /// <summary>
        /// Entry point for subclasses; the base version does nothing with the drawing or the
        /// saveWork flag.
        /// </summary>
        public virtual void DoIt(Drawing drw, Boolean saveWork)
        {
        }


        /// <summary>
        /// Base version leaves both lists empty, so RemoveExistingDrawingObjects deletes nothing
        /// unless a subclass adds object types here.
        /// </summary>
        protected virtual void FillDrawingObjectsRemoveList()
        {
        }


        /// <summary>
        /// Each access calls GetInstance again; the getter's DefaultSetting refers to the type, not
        /// to this property, so it does not recurse.
        /// </summary>
        protected DefaultSetting DefaultSetting
        {
            get
            {
                return DefaultSetting.GetInstance();
            }
        }


        /// <summary>
        /// Returns the shared file handler instance on every access; nothing is cached in this
        /// class.
        /// </summary>
        public FileHandler FileHandler
        {
            get
            {
                return FileHandler.GetInstance();
            }
        }

        /// <summary>
        /// Returns the shared logger instance on every access.
        /// </summary>
        public Logger InformationLog
        {
            get
            {
                return Logger.GetInstance();
            }
        }


        /// <summary>
        /// This method return True if "0" in wild card, and all views...
        /// </summary>
        protected bool HandleThisView(View view, String nameList)
        {
            // Masks are ';'-separated and empty entries are dropped, so "SEC*;;0" yields two
            // masks; a null nameList throws here.
            String[] largeListOfNameMasks = nameList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            String viewName = view.Name.Trim();

            int index = -1;
            foreach (String nameMask in largeListOfNameMasks)
            {
                String trimmed = nameMask.Trim();
                // Only the first '*' counts and anything after it is ignored, so "A*B" matches
                // every view whose name starts with "A".
                index = trimmed.IndexOf('*');
                // index is the index of the '*'. Compare only 0 to (index-1) for inequality!
                if (index > -1)
                {
                    // A mask that starts with '*' matches every view, including views with an
                    // empty name.
                    if (index == 0)
                        return true;

                    // Example: mask "SEC*" gives prefix "SEC", so a view named "Section A" matches
                    // because the comparison ignores case.
                    if (viewName.StartsWith(trimmed.Substring(0, index), StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    // A wildcard mask that fails never falls through to the exact-match test
                    // below.
                    continue;
                }
                // exact match
                if (String.Compare(trimmed, viewName, true) == 0)
                    return true;

                // The mask "0" also matches a view whose trimmed name is empty; a view literally
                // named "0" is already caught by the exact match above.
                if (String.Compare(trimmed, "0", true) == 0)
                {
                    if (viewName.Length == 0)
                        return true;
                }
            }
            return false;
        }

        
        /// <summary>
        /// Shorthand that zeroes Z, projecting the point onto the XY plane.
        /// </summary>
        protected void Trim(ref Point point)
        {
            Trim(ref point, "z");
        }

        /// <summary>
        /// Assigns a new Point to the reference instead of changing the existing object, so other
        /// holders of the old Point keep their coordinates; the axis letter ignores case and an
        /// unknown letter leaves the point unchanged.
        /// </summary>
        protected void Trim(ref Point point, string axis)
        {
            if (point == null)
                return;

            if (axis == null)
                return;

            switch (axis.ToLower())
            {
                case "x":
                    point = new Point(0, point.Y, point.Z);
                    break;
                case "y":
                    point = new Point(point.X, 0, point.Z);
                    break;
                case "z":
                    point = new Point(point.X, point.Y, 0);
                    break;
                default:
                    break;
            }



        }

        /// <summary>
        /// Works on its own copy of the reference, so it returns a new point with Z set to 0 while
        /// the caller's argument still points to the original object.
        /// </summary>
        protected Point Trim(Point point)
        {
            if (point == null)
                return null;

            Trim(ref point);

            return point;
        }

        /// <summary>
        /// Formule Shoelance (http://fr.wikipedia.org/wiki/Formule_de_Shoelace)
        /// </summary>
        public double GetPolygonArea(List<LineSegment> inputListOfSegments)
        {
            // Only Point1 of each segment is used, so the segments must run head to tail around
            // the polygon; X and Y are used and Z is ignored.
            List<Point> listOfPoint = new List<Point>();

            foreach (LineSegment lineSegment in inputListOfSegments)
            {
                listOfPoint.Add(lineSegment.Point1);
            }

            double area = 0;
            // Example: a square with corners (0,0),(10,0),(10,10),(0,10) gives cross terms
            // 0+100+100+0=200, halved to 100; an empty list skips the loop and returns 0.
            for (int i = 0; i < listOfPoint.Count; i++)
            {
                Point p1 = listOfPoint[i];
                Point p2 = listOfPoint[(i + 1) % listOfPoint.Count];
                area += p1.X * p2.Y;
                area -= p1.Y * p2.X;
            }

            area /= 2;
            // The absolute value makes the result the same for clockwise and counter-clockwise
            // point order.
            return Math.Abs(area);
        }


        public DL_PlacingVectorType GetVectorPlacingType(Vector vector)
        {
            DL_PlacingVectorType placingType = DL_PlacingVectorType.NONE;

            // The cast to Point is used so the null test checks the reference.
            if ((Point)vector == null)
                return placingType;

            // All tests use exact equality on doubles, and Z is never read, so (0,0,5) is NONE and
            // (3,0.0001,0) is SKEWED.
            if (vector.X == 0)
            {
                if (vector.Y == 0)
                {
                    placingType = DL_PlacingVectorType.NONE;
                    return placingType;
                }
            }

            // A vector along X only, such as (3,0,0), is returned as VERTICAL.
            if (vector.X != 0 && vector.Y == 0)
            {
                placingType = DL_PlacingVectorType.VERTICAL;
                return placingType;
            }

            // A vector along Y only, such as (0,-2,0), is returned as HORIZONTAL.
            if (vector.X == 0 && vector.Y != 0)
            {
                placingType = DL_PlacingVectorType.HORIZONTAL;
                return placingType;
            }

            placingType = DL_PlacingVectorType.SKEWED;
            return placingType;


        }

        /// <summary>
        /// This routine removes all drawing objects in this view that correspond to the 
        /// preferences that are set in this instance.
        /// </summary>
        public bool RemoveExistingDrawingObjects(DrawingObjectEnumerator viewObjectEnum, String udaProgramNameValue)
        {
            // Stays false unless at least one object in the view is deleted.
            Boolean result = false;

            // Rewinds the enumerator so the whole view is scanned even if the caller already used
            // it.
            viewObjectEnum.Reset();

            while (viewObjectEnum.MoveNext())
            {
                // Reset for every object; each type block below can only set it to true.
                Boolean removeObject = false;

                #region TEXT

                Text myText = viewObjectEnum.Current as Text;
                if (myText != null)
                {
                    // With an empty program value nothing is removed for any type, not even
                    // objects in the unstamped list; a null value throws here.
                    if (udaProgramNameValue.Length > 0)
                    {
                        String progName = String.Empty;
                        myText.GetUserProperty(udaProgramName, ref progName);
                        // An object stamped with a different program name matches neither branch
                        // and is kept.
                        if (progName.Length > 0)
                        {
                            if (progName.Equals(udaProgramNameValue))
                            {
                                if (drawingObjectsModuleRemoveList.Contains(Core.Constants.DrawingObjectTypes.TEXT))
                                    removeObject = true;
                            }
                        }
                        else
                        {
                            if (drawingObjectsTeklaRemoveList.Contains(Core.Constants.DrawingObjectTypes.TEXT))
                                removeObject = true;
                        }
                    }

                    if (removeObject)
                    {
                        myText.Delete();
                        result = true;
                        // Skips the remaining type casts once the current object is gone.
                        continue;
                    }
                }

                #endregion

                #region SYMBOL

                // The same three-way rule repeats for every type: stamped with this value and
                // listed in the module list, unstamped and listed in the unstamped list, or kept.
                Symbol mySymbol = viewObjectEnum.Current as Symbol;
                if (mySymbol != null)
                {
                    if (udaProgramNameValue.Length > 0)
                    {
                        String progName = String.Empty;
                        mySymbol.GetUserProperty(udaProgramName, ref progName);
                        if (progName.Length > 0)
                        {
                            if (progName.Equals(udaProgramNameValue))
                            {
                                if (drawingObjectsModuleRemoveList.Contains(Core.Constants.DrawingObjectTypes.SYMBOL))
                                    removeObject = true;
                            }
                        }
                        else
                        {
                            if (drawingObjectsTeklaRemoveList.Contains(Core.Constants.DrawingObjectTypes.SYMBOL))
                                removeObject = true;
                        }
                    }

                    if (removeObject)
                    {
                        mySymbol.Delete();
                        result = true;
                        continue;
                    }
                }

                #endregion

                #region CURVED DIMENSION RADIAL

                // Radial curved dimensions follow the same stamped, unstamped or kept rule,
                // checked against the CURVEDDIMENSIONRADIAL entry of each list.
                CurvedDimensionRadial myCurvedRadialDimension = viewObjectEnum.Current as CurvedDimensionRadial;
                if (myCurvedRadialDimension != null)
                {
                    if (udaProgramNameValue.Length > 0)
                    {
                        String progName = String.Empty;
                        myCurvedRadialDimension.GetUserProperty(udaProgramName, ref progName);
                        if (progName.Length > 0)
                        {
                            if (progName.Equals(udaProgramNameValue))
                            {
                                if (drawingObjectsModuleRemoveList.Contains(Core.Constants.DrawingObjectTypes.CURVEDDIMENSIONRADIAL))
                                    removeObject = true;
                            }
                        }
                        else
                        {
                            if (drawingObjectsTeklaRemoveList.Contains(Core.Constants.DrawingObjectTypes.CURVEDDIMENSIONRADIAL))
                                removeObject = true;
                        }
                    }

                    if (removeObject)
                    {
                        myCurvedRadialDimension.Delete();
                        result = true;
                        continue;
                    }
                }

                #endregion

                #region STRAIGHT DIMENSION

                // Single straight dimensions use the STRAIGHTDIMENSION entry, separate from the
                // STRAIGHTDIMENSIONSET entry checked for dimension sets below.
                StraightDimension mySDim = viewObjectEnum.Current as StraightDimension;
                if (mySDim != null)
                {
                    if (udaProgramNameValue.Length > 0)
                    {
                        String progName = String.Empty;
                        mySDim.GetUserProperty(udaProgramName, ref progName);
                        if (progName.Length > 0)
                        {
                            if (progName.Equals(udaProgramNameValue))
                            {
                                if (drawingObjectsModuleRemoveList.Contains(Core.Constants.DrawingObjectTypes.STRAIGHTDIMENSION))
                                    removeObject = true;
                            }
                        }
                        else
                        {
                            if (drawingObjectsTeklaRemoveList.Contains(Core.Constants.DrawingObjectTypes.STRAIGHTDIMENSION))
                                removeObject = true;
                        }
                    }

                    if (removeObject)
                    {
                        mySDim.Delete();
                        result = true;
                        continue;
                    }
                }

                #endregion

                #region STRAIGHT DIMENSON SET

                // Dimension sets are tested under the STRAIGHTDIMENSIONSET entry; being placed
                // after the single dimension block, they are only reached when that block did not
                // delete the object.
                StraightDimensionSet mySDimSet = viewObjectEnum.Current as StraightDimensionSet;
                if (mySDimSet != null)
                {
                    if (udaProgramNameValue.Length > 0)
                    {
                        String progName = String.Empty;
                        int cnt1 = mySDimSet.Attributes.RightUpperTag.Count;
                        mySDimSet.GetUserProperty(udaProgramName, ref progName);
                        if (progName.Length > 0)
                        {
                            if (progName.Equals(udaProgramNameValue))
                            {
                                if (drawingObjectsModuleRemoveList.Contains(Core.Constants.DrawingObjectTypes.STRAIGHTDIMENSIONSET))
                                    removeObject = true;
                            }
                        }
                        else
                        {
                            if (drawingObjectsTeklaRemoveList.Contains(Core.Constants.DrawingObjectTypes.STRAIGHTDIMENSIONSET))
                                removeObject = true;
                        }
                    }

                    if (removeObject)
                    {
                        mySDimSet.Delete();
                        result = true;
                        continue;
                    }
                }

                #endregion

                #region NOTE ASSOC.

                // Any object that is none of the handled types ends its iteration here and is
                // never deleted.
                Mark myMark = viewObjectEnum.Current as Mark;
                if (myMark == null)
                    continue;

                if (udaProgramNameValue.Length > 0)
                {
                    String progName = String.Empty;
                    myMark.GetUserProperty(udaProgramName, ref progName);
                    if (progName.Length > 0)
                    {
                        if (progName.Equals(udaProgramNameValue))
                        {
                            if (drawingObjectsModuleRemoveList.Contains(Core.Constants.DrawingObjectTypes.ASSOCIATIVE_NOTE))
                                removeObject = true;
                        }
                    }
                    else
                    {
                        if (drawingObjectsTeklaRemoveList.Contains(Core.Constants.DrawingObjectTypes.ASSOCIATIVE_NOTE))
                            removeObject = true;
                    }
                }

                // Marks are matched against the ASSOCIATIVE_NOTE entry of the remove lists.
                if (!removeObject)
                    continue;

                myMark.Delete();
                result = true;

                #endregion

            }

            return result;
        }

                    
        
        /// <summary>
        /// Gets list of parts in view from model
        /// </summary>
        /// <param name="myModel">model</param>
        /// <param name="viewObjectEnum"> enumerator of parts in view</param>
        /// <param name="listDrawingParts"> list which is get </param>
        protected void LoadDrawingPartsFromModel(ref List<DrawingPart> listDrawingParts, Model myModel, DrawingObjectEnumerator viewObjectEnum)
        {
            // Appends to the caller's list without clearing it, so the list must already exist and
            // calling twice adds every part twice.
            viewObjectEnum.Reset();
           
            while (viewObjectEnum.MoveNext())
            {
                // Part 
                Tekla.Structures.Drawing.Part myPart = viewObjectEnum.Current as Tekla.Structures.Drawing.Part;
                if (myPart == null) 
                    continue;

                DrawingPart drawingPart = new DrawingPart();
                // The model identifier of the drawing part is what links it to the model object
                // selected just below.
                drawingPart.DrawingId = myPart.ModelIdentifier;
                drawingPart.isConcrete = false;

                ModelObject modelObj = null;
                modelObj = myModel.SelectModelObject(drawingPart.DrawingId);


                // Only beams are tested for concrete; other model objects keep isConcrete false
                // and modelPart unset.
                if (modelObj is Beam)
                {
                   
                    Beam beamConcrete = (Beam)modelObj;
                    String profileType = "";
                   
                    beamConcrete.GetReportProperty("PROFILE.PLATE_TYPE", ref profileType);
                 
                    // Exact, case-sensitive comparison of the report property, which stays empty
                    // if it cannot be read.
                    if (profileType == "CONCRETE")
                    {
                       drawingPart.isConcrete = true;
                       drawingPart.modelPart = modelObj;
                    }
                       
                }

                // Set for every drawing part; it is null when the selected model object is not a
                // Part.
                drawingPart.modelP = modelObj as Part;
                listDrawingParts.Add(drawingPart);
            }
            
        }


        protected void GetSolidContourScan(Model model, Beam mainBeam, ref List<Point> solidContourPointList, String axe)
        {
            if (model == null)
                return;
            if (mainBeam == null)
                return;

            ArrayList pointList = new ArrayList();
            // The caller's list is replaced by a new one only after both null checks pass; on a
            // null model or beam the caller's list is left as it was.
            solidContourPointList = new List<Point>();

            GetSolidScanBeam(model, mainBeam, ref pointList, axe);
            if (pointList != null)
            {
                if (pointList.Count > 0)
                {
                    // Only the first entry of the intersection result is read, as a list of
                    // points; any further entries are ignored and non-Point items are skipped.
                    ArrayList subPoint = pointList[0] as ArrayList;
                    for (int i = 0; i < subPoint.Count; i++)
                    {
                        Point point = subPoint[i] as Point;
                        if (point != null)
                            solidContourPointList.Add(point);

                    }
                }
            }
        }

        /// <summary>
        /// Scans with the "X" choice, which cuts the solid with a plane parallel to the beam's
        /// local XY plane.
        /// </summary>
        protected void GetSolidContourScan(Model model, Beam mainBeam, ref List<Point> solidContourPointList)
        {
            GetSolidContourScan(model, mainBeam, ref solidContourPointList, "X");
        }

        protected void GetSolidScanBeam(Model model, Beam mainBeam, ref ArrayList solidIntersectPointList, String axe)
        {
            if (model == null)
                return;
            if (mainBeam == null)
                return;

            String defaultValue = "X";
            // The axis string is passed by reference with "X" as the default before it is compared
            // below.
            Input.Def(ref axe, defaultValue);

            int direction = 1;
            // Comparison ignores case; any value other than X, Y or Z falls back to direction 1.
            if (String.Compare(axe, "X", true) == 0)
                direction = 1;
            else if (String.Compare(axe, "Y", true) == 0)
                direction = 2;
            else if (String.Compare(axe, "Z", true) == 0)
                direction = 3;
            else direction = 1; // default to x-direction

            // Solid and coordinate system are read before Begin is called on the plane helper.
            Solid mainPartBeamSolid = mainBeam.GetSolid();
            CoordinateSystem mainPartBeamSolidCoord = mainBeam.GetCoordinateSystem();

            SetPlane setmainPartBeamSolidCoord = new SetPlane(model);
            setmainPartBeamSolidCoord.AddModelObjects(new ModelObject[] { mainBeam });
            // The helper is started with the beam's own origin and axes; the beam is registered
            // first and the points are added before End closes it, so keep Begin and End paired in
            // this order.
            setmainPartBeamSolidCoord.Begin(mainPartBeamSolidCoord.Origin, mainPartBeamSolidCoord.AxisX, mainPartBeamSolidCoord.AxisY);
            Point originP;
            Point xP;
            Point yP;
            // Each branch gives three points that define the cutting plane; the 100 offsets only
            // fix the plane's direction, not its size.
            if (direction == 1)
            {
                originP = mainPartBeamSolidCoord.Origin;
                xP = new Point(mainPartBeamSolidCoord.Origin.X + 100, mainPartBeamSolidCoord.Origin.Y, mainPartBeamSolidCoord.Origin.Z);
                yP = new Point(mainPartBeamSolidCoord.Origin.X, mainPartBeamSolidCoord.Origin.Y + 100, mainPartBeamSolidCoord.Origin.Z);
            }
            else if (direction == 2)
            {
                // Offsetting X and Z gives a plane parallel to XZ through the coordinate system
                // origin.
                originP = mainPartBeamSolidCoord.Origin;
                xP = new Point(mainPartBeamSolidCoord.Origin.X + 100, mainPartBeamSolidCoord.Origin.Y, mainPartBeamSolidCoord.Origin.Z);
                yP = new Point(mainPartBeamSolidCoord.Origin.X, mainPartBeamSolidCoord.Origin.Y, mainPartBeamSolidCoord.Origin.Z + 100);
            }
            else
            {
                // Example: a 6000-long beam with origin at its start and AxisX along global X
                // gives a midpoint 3000 along X, and the plane through it spans Z and Y, cutting
                // across the beam at mid-length.
                Point midPoint = mainPartBeamSolidCoord.Origin + (Point)(mainPartBeamSolidCoord.AxisX.GetNormal() * (0.5 * Distance.PointToPoint(mainBeam.StartPoint, mainBeam.EndPoint)));
                originP = midPoint;
                xP = new Point(midPoint.X, midPoint.Y, midPoint.Z + 100);
                yP = new Point(midPoint.X, midPoint.Y + 100, midPoint.Z);
            }

            // The result replaces the caller's list; GetSolidContourScan reads it as a list whose
            // entries are point lists.
            solidIntersectPointList = Intersect.IntersectAllFaces(mainPartBeamSolid, originP, xP, yP);
          
            setmainPartBeamSolidCoord.AddArrayList(solidIntersectPointList);
            setmainPartBeamSolidCoord.RemoveModelObjects(new ModelObject[] { mainBeam });
            setmainPartBeamSolidCoord.End();
        }


        /// <summary>
        /// Always scans with "X"; the view argument is not used.
        /// </summary>
        protected void GetSolidScanBeam(Model model, View view, Beam mainBeam, ref ArrayList solidIntersectPointList)
        {
            GetSolidScanBeam(model, mainBeam, ref solidIntersectPointList, "X");
        }

        protected List<LineSegment> GetLinesFromContourPoints(List<Point> pointList)
        {
            // Produces a closed contour, the last segment joining the last point back to the
            // first.
            return GetLinesFromContourPoints(pointList, true);
        }

        protected List<LineSegment> GetLinesFromContourPoints(List<Point> pointList, bool closed)
        {
            List<LineSegment> contourLines = new List<LineSegment>();
            int count = pointList.Count;
            // Example: four points give four segments when closed, the last from point 3 to point
            // 0, and three when open; an empty list gives none in both cases.
            for (int i = 0; i < (count - (closed ? 0 : 1)); i++)
            {
                Point tpStart = pointList[i];
                // The modulo only wraps on the final closed segment; a single point closed gives
                // one segment from the point to itself.
                Point tpEnd = pointList[(i + 1) % pointList.Count];

                LineSegment ls = new LineSegment(tpStart, tpEnd);
                contourLines.Add(ls);
            }

            return contourLines;
        }

        protected List<LineSegment> GetLinesFromContourPoints(ArrayList aList)
        {
            return GetLinesFromContourPoints(aList, true);
        }

        protected List<LineSegment> GetLinesFromContourPoints(ArrayList aList, bool closed)
        {
            List<Point> pointList = new List<Point>();
            foreach (Object ob in aList)
            {
                // Items that are not Point are silently dropped, so the segments join the
                // remaining points directly.
                Point p = ob as Point;
                if (p != null)
                    pointList.Add(p);
            }

            return GetLinesFromContourPoints(pointList, closed);
        }

        protected List<Point> GetCutOutsPointsInContour(List<Point> contourList)
        {
            List<Point> cutoutList = new List<Point>();

            // Builds a closed contour, so the first and last points are joined when computing the
            // area.
            List<LineSegment> lineListAll = GetLinesFromContourPoints(contourList);

            // to save lots of time we calculate the area with all points
            double areaAll = GetPolygonArea(lineListAll);

            int count = contourList.Count;
            for (int i = 0; i < count; i++)
            {
                // Each pass copies the whole contour and drops one point, so the method does n+1
                // area computations of O(n) each.
                List<Point> subsetPoints = new List<Point>();
                subsetPoints.AddRange(contourList);
                subsetPoints.RemoveAt(i);
                List<LineSegment> lineListSubSet = GetLinesFromContourPoints(subsetPoints);
                double area = GetPolygonArea(lineListSubSet);
                // A point whose removal enlarges the area lies inward. Example: for
                // (0,0),(10,0),(10,10),(5,5),(0,10) the area is 75. Dropping (5,5) gives 100, so
                // it is reported, while dropping (10,0) gives 25.
                if (area > areaAll)
                {
                    // A copy of the point is stored, so changing the result does not alter the
                    // input contour.
                    cutoutList.Add(new Point(contourList[i]));
                }
            }

            return cutoutList;
        }

        protected bool IsPartInSelectionFilter(Model model, Part part, string selectionFilterName)
        {
            bool answer = false;

            // An empty filter name gives false without touching the cache; a null name throws
            // here.
            if (selectionFilterName.Length <= 0)
                return answer;

            if (model == null)
                return false;

            // Object IDs come from a cache held per model, keyed by filter name.
            List<int> idList = ModelObjectSelectionFilterCache.GetInstance(model).GetData(selectionFilterName);

            // The loop keeps going after a match; only whether any ID equals the part's ID affects
            // the result.
            foreach (int id in idList)
            {
                if (part.Identifier.ID.Equals(id))
                {
                    answer = true;
                }
            }

            return answer;
        }


        /// <summary>
        /// The name is either a selection filter name or a part name, compared ignoring case; a
        /// null part always gives false.
        /// </summary>
        protected bool IsPartSameByCriteria(Model model, Part part, string name, bool useSelectionFilter)
        {
            bool answer = false;

            if (part != null)
            {
                if (useSelectionFilter)
                {
                    answer = IsPartInSelectionFilter(model, part, name);
                }
                else
                {

                    if (String.Compare(part.Name, name, true) == 0)
                    {
                        answer = true;
                    }
                }

              
            }

            return answer;
        }
        
        protected bool IsValueInStringList(String stringList, String value)
        {
            bool answer = false;
           
            // Entries are trimmed and compared ignoring case, so "BEAM; column" contains "COLUMN";
            // the value itself is not trimmed.
            String[] strList = stringList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (String str in strList)
            {
                String s = str.Trim();
                if (String.Compare(s, value, true) == 0)
                {
                    answer = true;
                    break;
                }

            }

            return answer;
        }

        public bool IsPartnameInCollection(Model model, Part part, List<String> collection, bool useSelectionFilter, bool includeAsterisk)
        {
            bool answer = false;

            if (part == null)
                return answer;

            if (model == null)
                return answer;

            if (collection == null)
                return answer;

            // Each collection entry may hold several ';'-separated names; a null part, model or
            // collection gives false.
            foreach (String s in collection)
            {
                String[] strList = s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (String str in strList)
                {
                    // Entries are not trimmed here, so " BEAM" does not match a part named "BEAM"
                    // by name.
                    String s2 = str;
                    if (includeAsterisk)
                    {
                        // "*" counts as a wildcard only when includeAsterisk is set; otherwise it
                        // is passed on as a name or filter name.
                        if (s2 == "*")
                        {
                            answer = true;
                            // The break only leaves the inner loop; the outer loop keeps running,
                            // but answer is never reset to false.
                            break;
                        }
                    }
                    if (IsPartSameByCriteria(model, part, s2, useSelectionFilter))
                    {
                        answer = true;
                        break;
                    }
                }

            }

            return answer;
        }

        /// <summary>
        /// Unlike the Part overload, nothing is checked for null; model is only used when
        /// useSelectionFilter is true.
        /// </summary>
        public bool IsPartnameInCollection(Model model, String partName, List<String> collection, bool useSelectionFilter, bool includeAsterisk)
        {
            bool answer = false;

            foreach (String s in collection)
            {
                String[] strList = s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (String str in strList)
                {
                    String s2 = str;
                    if (!useSelectionFilter)
                    {
                        // Without a selection filter the name compare ignores case and the first
                        // match returns at once.
                        if (includeAsterisk && s2 == "*")
                            return true;
                        if (String.Compare(partName, s2, true) != 0)
                            continue;
                        return true;
                    }
                    else if (useSelectionFilter)
                    {
                        
                        // Each entry is used as a selection filter name and the model objects it
                        // yields are enumerated.
                        Tekla.Structures.Model.ModelObjectEnumerator ienum = model.GetModelObjectSelector().GetObjectsByFilterName(s2);
                        // With SelectInstances off, the enumerator's objects are not filled in, so
                        // each part is loaded by Select before its name is read.
                        ienum.SelectInstances = false;
                        while (ienum.MoveNext())
                        {
                            Part p = ienum.Current as Part;
                            if (p != null)
                            {
                                p.Select();

                                // This comparison is case-sensitive, unlike the name comparison
                                // without a filter, and includeAsterisk has no effect in this
                                // branch.
                                if (String.Compare(p.Name, partName) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

            }

            // Reached only when no entry matched, so the result is always false here.
            return answer;
        }

      
    }
}
