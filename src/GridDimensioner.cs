/*
 * Adds grid dimensions to the front view of a drawing, set up from the GridDimDefs singleton. For
 * each view that HandleThisView accepts under the configured front view name, it switches the
 * model work plane to the view's display coordinates. It then finds the outermost assembly of a
 * beam shown there and takes the bounding box of that assembly's main part. Against the first grid
 * in the view it sets the grid label offset and widens the view's restriction box around the part.
 * It then builds one dimension set for the vertical grid lines and one for the horizontal grid
 * lines, each closed by the part's extents. The work plane is restored afterwards, and the drawing
 * is saved only when something changed and saving was requested.
 */
using System;
using Tekla.Structures.Drawing;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Drawing.UI;
using DrawTools;
using DrawTools.Core;

/// <summary>
/// Applies the grid-dimension settings to a drawing through the DoIt override.
/// </summary>
sealed class GridDimensioner : DrawingDefinerBase
{
    /// <summary>
    /// Handler used only to save the active drawing at the end of DoIt.
    /// </summary>
    private DrawingHandler m_dHandler;

    public GridDimensioner(DrawingHandler dh)
    {
        // The definitions are read with ReadFromFile() and written straight back with SaveToFile,
        // so their file exists before DoIt runs.
        m_dHandler = dh;

        this.udaProgramNameValue = udaGridDim.ProgramName;
        udaGridDim.ReadFromFile();
        udaGridDim.SaveToFile();
    }

    private GridDimDefs udaGridDim
    {
        get
        {
            return GridDimDefs.GetInstance();
        }
    }

    /// <summary>
    /// Any exception is logged and the original work plane is restored, but the save step after the
    /// catch still runs if drwChanged was already set.
    /// </summary>
    public override void DoIt(Drawing drw, bool saveWorkInTool)
    {
        bool drwChanged = false;

        Model mod = new Model();
        // Saved so the caller's work plane can be put back on both the normal path and the
        // exception path.
        Tekla.Structures.Model.TransformationPlane currTransformationPlane = mod.GetWorkPlaneHandler().GetCurrentTransformationPlane();

        try
        {
            // An empty TransformationPlane is the global model system; it is captured next as
            // modelPlane and restored after each front view is handled.
            bool status = mod.GetWorkPlaneHandler().SetCurrentTransformationPlane(new Tekla.Structures.Model.TransformationPlane());

            Tekla.Structures.Model.TransformationPlane modelPlane = mod.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            View frontView = null;

            DrawingObjectEnumerator viewEnum = drw.GetSheet().GetViews();

            //Iterate through the collection
            while (viewEnum.MoveNext())
            {
                frontView = viewEnum.Current as View;

                if ((frontView != null) && (HandleThisView(frontView, udaGridDim.NameOfFrontView)))
                {
                    // Solid extents and grid points below are compared in the view's display
                    // coordinate system, so this switch must come before GetSolid and the grid
                    // reads.
                    mod.GetWorkPlaneHandler().SetCurrentTransformationPlane(new Tekla.Structures.Model.TransformationPlane(frontView.DisplayCoordinateSystem));

                    DrawingObjectEnumerator partEnum = frontView.GetObjects();
                    // Declared outside the part loop, so a value found for an earlier part stays
                    // set for later parts.
                    Assembly assemblyBeam = null;
                    while (partEnum.MoveNext())
                    {
                        if (partEnum.Current is Tekla.Structures.Drawing.Part)
                        {
                            Tekla.Structures.Drawing.Part part = partEnum.Current as Tekla.Structures.Drawing.Part;
                            Tekla.Structures.Model.ModelObject modelBeam = mod.SelectModelObject(part.ModelIdentifier);

                            if (modelBeam is Tekla.Structures.Model.Beam)
                            {
                                // Walks up the assembly chain; the last non-null value is the
                                // outermost assembly, whose main part drives the dimensions.
                                for (Assembly assemblyTest = ((Beam)modelBeam).GetAssembly(); assemblyTest != null; assemblyTest = assemblyTest.GetAssembly())
                                {
                                    assemblyBeam = assemblyTest;
                                }

                                if (assemblyBeam != null)
                                {
                                    Tekla.Structures.Model.Beam mainBeam = assemblyBeam.GetMainPart() as Tekla.Structures.Model.Beam;
                                    if (mainBeam != null)
                                    {
                                        // The solid's MinimumPoint and MaximumPoint give the
                                        // part's axis-aligned extents in the current work plane.
                                        Solid solid = mainBeam.GetSolid();

                                        StraightDimensionSet.StraightDimensionSetAttributes attrModel =
                                            new StraightDimensionSet.StraightDimensionSetAttributes((Tekla.Structures.Drawing.ModelObject)null);

                                        attrModel.DimensionType = Tekla.Structures.Drawing.DimensionSetBaseAttributes.DimensionTypes.Relative;
                                        attrModel.Placing.Placing = Tekla.Structures.Drawing.DimensionSetBaseAttributes.Placings.Fixed;

                                        Tekla.Structures.Drawing.DrawingObjectEnumerator objectEnum = frontView.GetObjects();

                                        while (objectEnum.MoveNext())
                                        {
                                            // Only the first grid is used, because the break at
                                            // the end of this block ends the object scan.
                                            if (objectEnum.Current is Tekla.Structures.Drawing.Grid)
                                            {
                                                Tekla.Structures.Drawing.Grid grid = objectEnum.Current as Tekla.Structures.Drawing.Grid;

                                                // The label offset clears whichever dimension line
                                                // lies farther out; for example, distances of 300
                                                // and 500 with a mark offset of 100 give 600.
                                                double offset = Math.Max(udaGridDim.HorDistanceVertDimLineGrid, udaGridDim.DistanceDimLineGrid);
                                                offset += udaGridDim.OffsetGridMark;
                                                grid.Attributes.OffsetAtStartOfLine = offset;
                                                grid.Modify();

                                                // Moves a restriction box edge out to the free-space
                                                // distance when it lies within that distance of the
                                                // part on either side. For example, with part min X
                                                // at 0, box min X at -200 and a distance of 500, the
                                                // gap of 200 is under 500, so the box min becomes
                                                // -500. X uses MinFreeSpaceToGrid and Y uses
                                                // MinFreeSpaceToGridHor.
                                                if (Math.Abs(solid.MinimumPoint.X - frontView.RestrictionBox.MinPoint.X) < udaGridDim.MinFreeSpaceToGrid)
                                                {
                                                    frontView.RestrictionBox.MinPoint.X = solid.MinimumPoint.X - udaGridDim.MinFreeSpaceToGrid;
                                                    drwChanged = true;
                                                }
                                                if (Math.Abs(solid.MaximumPoint.X - frontView.RestrictionBox.MaxPoint.X) < udaGridDim.MinFreeSpaceToGrid)
                                                {
                                                    frontView.RestrictionBox.MaxPoint.X = solid.MaximumPoint.X + udaGridDim.MinFreeSpaceToGrid;
                                                    drwChanged = true;
                                                }
                                                if (Math.Abs(solid.MinimumPoint.Y - frontView.RestrictionBox.MinPoint.Y) < udaGridDim.MinFreeSpaceToGridHor)
                                                {
                                                    frontView.RestrictionBox.MinPoint.Y = solid.MinimumPoint.Y - udaGridDim.MinFreeSpaceToGridHor;
                                                    drwChanged = true;
                                                }
                                                if (Math.Abs(solid.MaximumPoint.Y - frontView.RestrictionBox.MaxPoint.Y) < udaGridDim.MinFreeSpaceToGridHor)
                                                {
                                                    frontView.RestrictionBox.MaxPoint.Y = solid.MaximumPoint.Y + udaGridDim.MinFreeSpaceToGridHor;
                                                    drwChanged = true;
                                                }
                                                // drwChanged is not reset for each view, so once it
                                                // is set, later views are also modified here.
                                                if (drwChanged)
                                                    frontView.Modify();

                                                PointList verts = new PointList();
                                                PointList horz = new PointList();

                                                DrawingObjectEnumerator gridEnum = grid.GetObjects();
                                                while (gridEnum.MoveNext())
                                                {
                                                    if (gridEnum.Current is Tekla.Structures.Drawing.GridLine)
                                                    {
                                                        Tekla.Structures.Drawing.GridLine gridLine = gridEnum.Current as Tekla.Structures.Drawing.GridLine;
                                                        // A grid line whose start and end X match within the
                                                        // tolerance is vertical. It contributes its start
                                                        // point with Y lowered to the smaller end, so every
                                                        // vertical line is measured from its bottom.
                                                        if (Math.Abs(gridLine.StartLabel.GridPoint.X - gridLine.EndLabel.GridPoint.X) < pelnovel.Compare.Tolerance)
                                                        {
                                                            Tekla.Structures.Geometry3d.Point p1 = new Tekla.Structures.Geometry3d.Point(gridLine.StartLabel.GridPoint);
                                                            if (gridLine.EndLabel.GridPoint.Y < p1.Y)
                                                                p1.Y = gridLine.EndLabel.GridPoint.Y;

                                                            verts.Add(p1);
                                                        }
                                                        else if (Math.Abs(gridLine.StartLabel.GridPoint.Y - gridLine.EndLabel.GridPoint.Y) < pelnovel.Compare.Tolerance)
                                                        {
                                                            Tekla.Structures.Geometry3d.Point p2 = new Tekla.Structures.Geometry3d.Point(gridLine.StartLabel.GridPoint);
                                                            if (gridLine.EndLabel.GridPoint.X < p2.X)
                                                                p2.X = gridLine.EndLabel.GridPoint.X;

                                                            horz.Add(p2);
                                                        }
                                                    }
                                                }

                                                bool start = false;
                                                bool end = false;
                                                foreach (Tekla.Structures.Geometry3d.Point p in verts)
                                                {
                                                    // The part's ends close the chain unless a grid line
                                                    // already lies within 0.1 of them, which avoids a
                                                    // near-zero segment.
                                                    if (Math.Abs(p.X - solid.MinimumPoint.X) < 0.1)
                                                        start = true;
                                                    if (Math.Abs(p.X - solid.MaximumPoint.X) < 0.1)
                                                        end = true;
                                                }
                                                if (!start)
                                                    verts.Add(solid.MinimumPoint);
                                                if (!end)
                                                    verts.Add(solid.MaximumPoint);

                                                // A dimension set needs more than two points, so a
                                                // grid with no vertical lines gives just the two
                                                // part ends and no set is made; one grid line plus
                                                // both ends gives three points and is dimensioned.
                                                if (verts.Count > 2)
                                                {
                                                    // The vertical grid lines are dimensioned along the
                                                    // direction (0,-1,0). The paper distance is
                                                    // multiplied by the view scale, so 10 at scale 20
                                                    // gives 200 model units.
                                                    new StraightDimensionSetHandler().CreateDimensionSet(frontView,
                                                        verts,
                                                        new Tekla.Structures.Geometry3d.Vector(0, -1, 0),
                                                        udaGridDim.DistanceDimLineGrid * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref frontView).Scale,
                                                        attrModel);
                                                    drwChanged = true;
                                                }

                                                start = end = false;
                                                foreach (Tekla.Structures.Geometry3d.Point p in horz)
                                                {
                                                    if (Math.Abs(p.Y - solid.MinimumPoint.Y) < 0.1)
                                                        start = true;
                                                    if (Math.Abs(p.Y - solid.MaximumPoint.Y) < 0.1)
                                                        end = true;
                                                }
                                                if (!start)
                                                    horz.Add(solid.MinimumPoint);
                                                if (!end)
                                                    horz.Add(solid.MaximumPoint);

                                                if (horz.Count > 2)
                                                {
                                                    // The horizontal grid lines are dimensioned along
                                                    // the direction (-1,0,0), with
                                                    // HorDistanceVertDimLineGrid scaled the same way.
                                                    new StraightDimensionSetHandler().CreateDimensionSet(frontView,
                                                        horz,
                                                        new Tekla.Structures.Geometry3d.Vector(-1, 0, 0),
                                                        udaGridDim.HorDistanceVertDimLineGrid * DrawTools.Core.TeklaComponentHandler.Drawings.View.GetView(ref frontView).Scale,
                                                        attrModel);
                                                    drwChanged = true;
                                                }
                                                break;
                                            }
                                        }

                                        if (drwChanged && saveWorkInTool)
                                        {
                                            frontView.Modify();
                                            // PlaceViews runs after the view is modified, so the
                                            // enlarged restriction box is taken into account when
                                            // views are placed on the sheet.
                                            drw.PlaceViews();
                                        } 
                                         
                                        // Stops the part scan after the first beam whose outermost
                                        // assembly has a beam main part, so each view is
                                        // dimensioned at most once.
                                        break;
                                    }  
                                }
                            }
                        }
                    }
                    mod.GetWorkPlaneHandler().SetCurrentTransformationPlane(modelPlane);
                }
            }
            // Restores the caller's plane on the normal path; the catch block does the same when
            // an exception occurs.
            mod.GetWorkPlaneHandler().SetCurrentTransformationPlane(currTransformationPlane);
        }
        catch (Exception e)
        {
            mod.GetWorkPlaneHandler().SetCurrentTransformationPlane(currTransformationPlane);
            InformationLog.AddException(e.ToString(), LogItemInformationType.NOTHING);
        }
        //Save the changes to the drawing
        if (drwChanged && saveWorkInTool)
        {
            // A failed save is recorded as an error in the information log and is not thrown to
            // the caller.
            if (m_dHandler.SaveActiveDrawing() == false)
            {
                InformationLog.AddError("Drawing generation unsuccessful, could not save the drawing.", LogItemInformationType.NOTHING);
            }
        }
    }

}
