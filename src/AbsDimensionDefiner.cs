/*
 * Rewrites the absolute straight dimension sets in the drawing's front view so that each one
 * starts from the minimum point of the main part's solid. DoIt walks the sheet's views and, for
 * each view matched by HandleThisView against the configured front-view name, switches the work
 * plane to the view's display coordinate system. It then finds the main part, rebuilds every
 * absolute set with that point prepended, and restores the work plane. Settings come from the
 * SetAbsDimDefs singleton, which the constructor loads and writes back. The drawing is saved only
 * when a set was replaced and saving was requested.
 */
using System;
using System.Text;

using Tekla.Structures.Drawing;
using Tekla.Structures.Model;

using DrawTools;
using DrawTools.Core;

using _Point = Tekla.Structures.Geometry3d.Point;
using _Vector = Tekla.Structures.Geometry3d.Vector;

/// <summary>
/// Rebuilds the absolute dimension sets of the front view so that they start at the main part's minimum point.
/// </summary>
internal sealed class AbsDimensionDefiner : DrawingDefinerBase
{
    DrawingHandler drawingHandler = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="drawingHandlerP">The <see cref="DrawingHandler"/> used by the <see cref="MainForm"/></param>
    public AbsDimensionDefiner(DrawingHandler drawingHandlerP)
    {
        // The handler is kept so DoIt can save the active drawing after a change.
        this.drawingHandler = drawingHandlerP;
        this.udaProgramNameValue = this.DefinerDefs.ProgramName;

        // Reading and then saving at once writes the loaded values, with the front-view default
        // "B1" when none was stored, back to the settings file.
        this.DefinerDefs.ReadFromFile();
        this.DefinerDefs.SaveToFile();
    }

    /// <summary>
    /// Gets the DefinerDefs for the AbsDimensionDefiner-class. 
    /// </summary>
    private SetAbsDimDefs DefinerDefs
    {
        get
        {
            return SetAbsDimDefs.GetInstance();
        }
    }

    /// <summary>
    /// Implements method of DrawingDefinerBase.
    /// </summary>
    protected override void FillDrawingObjectsRemoveList()
    {
        // Marks straight dimension sets as the object type this module handles for removal.
        drawingObjectsModuleRemoveList.Add(Constants.DrawingObjectTypes.STRAIGHTDIMENSIONSET);
    }

    /// <summary>
    /// See base-method.
    /// </summary>
    public override void DoIt(Drawing drw, bool saveWorkInTool)
    {
        bool somethingChanged = false;
        Model myModel = new Model();
        // The caller's work plane is captured so both the normal path and the catch block can
        // restore it.
        TransformationPlane oldTransPlane = myModel.GetWorkPlaneHandler().GetCurrentTransformationPlane();

        try
        {
            myModel.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());

            TransformationPlane globalPlane = myModel.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            Sheet sheet = drw.GetSheet();
            DrawingObjectEnumerator allViews = sheet.GetViews();
            // Declared outside the view loop, so a view where no main part is found keeps the
            // point from an earlier view or this new one.
            _Point minPoint = new _Point();
            while (allViews.MoveNext())
            {
                View view = allViews.Current as View;
                if (view != null && HandleThisView(view, this.DefinerDefs.NameOfFrontView))
                {

                    // Model geometry read from here on is in the view's display coordinates, the
                    // same system as the dimension points.
                    myModel.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane(view.DisplayCoordinateSystem));

                    DrawingObjectEnumerator enumerator = view.GetObjects();

                    Assembly mainAssembly = null;

                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current is Tekla.Structures.Drawing.Part)
                        {
                            Tekla.Structures.Model.ModelObject modelObject = myModel.SelectModelObject((enumerator.Current as Tekla.Structures.Drawing.Part).ModelIdentifier);
                            if (modelObject is Beam)
                            {
                                // Climbs the assembly chain so mainAssembly ends as the outermost
                                // assembly.
                                for (Assembly assembly = (modelObject as Beam).GetAssembly(); assembly != null; assembly = assembly.GetAssembly())
                                    mainAssembly = assembly;
                                if (mainAssembly != null)
                                {
                                    Beam beam = mainAssembly.GetMainPart() as Beam;
                                    if (beam != null)
                                    {
                                        minPoint = beam.GetSolid().MinimumPoint;
                                        // Only the first drawing part whose outermost assembly has
                                        // a beam as main part sets minPoint.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // The same objects are enumerated a second time, now looking for dimension
                    // sets.
                    enumerator.Reset();

                    while (enumerator.MoveNext())
                    {
                        StraightDimensionSet sDimSet = enumerator.Current as StraightDimensionSet;
                        if (sDimSet != null)
                        {
                            bool first = true;
                            if (sDimSet.Attributes.DimensionType == DimensionSetBaseAttributes.DimensionTypes.Absolute)
                            {
                                StraightDimensionSetHandler sDimHandler = new StraightDimensionSetHandler();
                                PointList pointList = new PointList();
                                _Vector upDir = new _Vector();
                                double newDistToGrid = 10000;
                                double axeValue = 100000;
                                DrawingObjectEnumerator dimEnum = sDimSet.GetObjects();
                                while (dimEnum.MoveNext())
                                {
                                    StraightDimension sDim = dimEnum.Current as StraightDimension;
                                    if (sDim != null)
                                    {
                                        if (first)
                                        {
                                            // minPoint goes in first so the rebuilt set measures
                                            // from the main part; the Contains checks keep
                                            // duplicate points out of the list.
                                            if (!pointList.Contains(minPoint))
                                                pointList.Add(minPoint);
                                            if (!pointList.Contains(sDim.StartPoint))
                                                pointList.Add(sDim.StartPoint);
                                            upDir = sDim.UpDirection;
                                            first = false;
                                        }
                                        // An up direction near (-1,0) picks the dimension with the
                                        // smallest start Y; for example Distance 200, start X 50
                                        // and minPoint X 0 give newDistToGrid 250.
                                        if (upDir.X < -0.9 && upDir.Y > -0.1)
                                        {
                                            if (sDim.StartPoint.Y < axeValue)
                                            {
                                                axeValue = sDim.StartPoint.Y;
                                                newDistToGrid = sDim.Distance + Math.Abs(sDim.StartPoint.X - minPoint.X);
                                            }
                                        }
                                        else if (upDir.X > -0.1 && upDir.Y < -0.9)
                                        {
                                            if (sDim.StartPoint.X < axeValue)
                                            {
                                                axeValue = sDim.StartPoint.X;
                                                newDistToGrid = sDim.Distance + Math.Abs(sDim.StartPoint.Y - minPoint.Y);
                                            }
                                        }
                                        if (!pointList.Contains(sDim.EndPoint))
                                            pointList.Add(sDim.EndPoint);
                                    }
                                }
                                // first is still true when the set held no StraightDimension, and
                                // such a set is left untouched.
                                if (!first)
                                {
                                    StraightDimensionSet.StraightDimensionSetAttributes attr = new StraightDimensionSet.StraightDimensionSetAttributes((Tekla.Structures.Drawing.ModelObject)null);
                                    // The old set's attributes replace the new object, so its
                                    // style is kept and only type and placing change.
                                    attr = sDimSet.Attributes;
                                    attr.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Absolute;
                                    attr.Placing.Placing = DimensionSetBaseAttributes.Placings.Free;
                                    attr.Placing.Distance.MinimalDistance = newDistToGrid;
                                    // The old set is deleted before its replacement is created
                                    // from the collected points.
                                    sDimSet.Delete();
                                    sDimHandler.CreateDimensionSet(view, pointList, upDir, newDistToGrid, attr);
                                    somethingChanged = true;
                                }
                            }
                        }
                    }
                    // somethingChanged is shared across views, so once any set is replaced every
                    // later matching view is also modified.
                    if (somethingChanged && saveWorkInTool)
                    {
                        view.Modify();
                        drw.PlaceViews();
                    }
                    // The global plane is set back before the next view is checked.
                    myModel.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);
                }
            }
            myModel.GetWorkPlaneHandler().SetCurrentTransformationPlane(oldTransPlane);
        }
        catch (Exception exc)
        {
            myModel.GetWorkPlaneHandler().SetCurrentTransformationPlane(oldTransPlane);

            InformationLog.AddException(exc.ToString(), LogItemInformationType.NOTHING);
        }
        if (somethingChanged && saveWorkInTool)
        {
            // The save happens after the work plane is restored; a failed save is logged, not
            // thrown.
            if (!drawingHandler.SaveActiveDrawing())
                InformationLog.AddError(StringTable.GetString(25605), LogItemInformationType.NOTHING);
        }
    }
}
