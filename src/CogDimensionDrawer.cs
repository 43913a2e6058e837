/*
 * Marks the centre of gravity of an assembly or cast unit in the drawing's top view. It places a
 * symbol, a circled text giving the horizontal offset from the main part's leftmost top vertex,
 * and, when enabled, a straight dimension to that point. DoIt checks the drawing type and walks
 * the sheet views. For each accepted view it switches the model work plane to the view's display
 * system, removes earlier tagged output and calls DrawDImCog, which uses GetCogInView for the
 * centre of gravity. All settings come from the shared DimCogDefs instance.
 */
using System;

using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Solid;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Drawing;
using DrawTools;
using DrawTools.Core;
using Constants = DrawTools.Core.Constants;
using DrawingsView = DrawTools.Core.TeklaComponentHandler.Drawings.View;

internal sealed class CogDimensionDrawer : global::DrawTools.DrawingDefinerBase
{
    /// <summary>
    /// Every access returns the same shared DimCogDefs instance, so values loaded in the
    /// constructor are the ones DrawDImCog reads later.
    /// </summary>
    private DimCogDefs definiedValues
    {
        get { return DimCogDefs.GetInstance(); }
    }
    Tekla.Structures.Drawing.DrawingHandler myDrawingHandler;
    public CogDimensionDrawer(DrawingHandler aDrawingHandler)
    {
        myDrawingHandler = aDrawingHandler;
        // The program name becomes the tag value set on every inserted object; settings are then
        // loaded and written straight back to the settings file.
        udaProgramNameValue = definiedValues.ProgramName;
        definiedValues.ReadFromFile();
        definiedValues.SaveToFile();
    }

    /// <summary>
    /// Fills the drawing objects remove list.
    /// </summary>
    protected override void FillDrawingObjectsRemoveList()
    {
        // These are exactly the three kinds DrawDImCog inserts: text, symbol and straight
        // dimension.
        drawingObjectsModuleRemoveList.Add(Constants.DrawingObjectTypes.TEXT);
        drawingObjectsModuleRemoveList.Add(Constants.DrawingObjectTypes.SYMBOL);
        drawingObjectsModuleRemoveList.Add(Constants.DrawingObjectTypes.STRAIGHTDIMENSION);

    }
    public override void DoIt(Drawing drw, bool saveWorkInTool)
    {
        // Only these two drawing types expose the identifier read below; any other drawing is
        // logged and left unchanged.
        switch (drw)
        {
            case CastUnitDrawing _:
            case AssemblyDrawing _: break;
            default:
                InformationLog.AddError("Action is just handled for Assembly Drawing or Cast Unit Drawing", LogItemInformationType.NOTHING);
                return;
        }
        bool doSaveDrawing = false;
        Model model1 = new Model();
        // The caller's work plane is kept so it can be restored after the view loop and also in
        // the catch block.
        TransformationPlane transformationPlaneOld = model1.GetWorkPlaneHandler().GetCurrentTransformationPlane();
        try
        {
            model1.GetWorkPlaneHandler().SetCurrentTransformationPlane(
                new TransformationPlane()); //global Modell CS
            TransformationPlane trafoModelSystem = model1.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            DrawingObjectEnumerator dre1 = drw.GetSheet().GetViews();
            while (dre1.MoveNext())
            {
                // Views not accepted for the configured top view name are skipped; for the rest
                // the work plane becomes the view's display system, so solid vertices come back in
                // view coordinates.
                if (!(dre1.Current is View dView) || !HandleThisView(dView, definiedValues.NameOfTopView)) continue;
                model1.GetWorkPlaneHandler().SetCurrentTransformationPlane(
                    new TransformationPlane(dView.DisplayCoordinateSystem));
                Identifier id;
                if (drw is CastUnitDrawing)
                { id = (drw as CastUnitDrawing).CastUnitIdentifier; }
                else
                { id = (drw as AssemblyDrawing).AssemblyIdentifier; }

                Assembly masterAssembly = (model1.SelectModelObject(id) as Assembly);
                Beam masterPart = masterAssembly.GetMainPart() as Beam;
                // Main parts that are not beams are skipped with no log entry.
                if (masterPart != null)
                {
                    DrawingObjectEnumerator dObjs = dView.GetAllObjects();

                    // Removal runs for every accepted view, and the result is ORed in so that a
                    // change in an earlier view keeps the flag true.
                    doSaveDrawing = RemoveExistingDrawingObjects(dObjs, udaProgramNameValue) | doSaveDrawing;
                    DrawDImCog(dView, masterAssembly, masterPart, ref doSaveDrawing);
                }
                // Views are re-placed only when something changed and the caller asked for the
                // work to be saved.
                if (doSaveDrawing && saveWorkInTool) drw.PlaceViews();
                model1.GetWorkPlaneHandler().SetCurrentTransformationPlane(trafoModelSystem);
            }

            model1.GetWorkPlaneHandler().SetCurrentTransformationPlane(
                transformationPlaneOld);
        }
        catch (Exception Exc)
        {
            // Any exception, such as one from a symbol setting without '@', restores the caller's
            // work plane and is logged rather than rethrown; a flag set before the failure still
            // leads to a save below.
            model1.GetWorkPlaneHandler().SetCurrentTransformationPlane(
                transformationPlaneOld);
            InformationLog.AddException(Exc.ToString(), LogItemInformationType.NOTHING);
        }
        if (doSaveDrawing && saveWorkInTool)
        {
            if (!myDrawingHandler.SaveActiveDrawing())
                InformationLog.AddError("Couldn't save drawing", LogItemInformationType.NOTHING);
        }
    }


    /// <summary>
    /// Finds the face loop of the part's solid with the highest mean Z in view coordinates. Its
    /// leftmost vertex becomes the dimension start, and its lowest Y becomes the symbol's height in
    /// the view. The method then inserts the optional dimension, the symbol and the offset label,
    /// tagging each one it inserts.
    /// </summary>
    private void DrawDImCog(View actView, Assembly assembly1, Beam part1, ref bool doSaveDrawing)
    {
        FaceEnumerator faceInPart1 = part1.GetSolid().GetFaceEnumerator();
        bool foundTopLoop = false;
        // Both buffers hold at most 20 vertices; pnt keeps the best loop so far, and mypnt holds
        // the loop being read.
        const int cVertxesCount = 20;
        Point[] pnt = new Point[cVertxesCount];
        int iPointCount = 0;
        const int cMaxPoints = 20;
        Point[] mypnt = new Point[cMaxPoints];
        int iPointCountMy = 0;
        // Start value below any expected mean Z, so the first loop read becomes the top loop.
        double maxZ = -100000.0;
        while (faceInPart1.MoveNext())
        {
            Tekla.Structures.Solid.Face currentFace = faceInPart1.Current;
            LoopEnumerator le = currentFace.GetLoopEnumerator();
            while (le.MoveNext())
            {
                iPointCountMy = 0;
                VertexEnumerator fc = le.Current.GetVertexEnumerator();

                double sumMyZ = 0;
                while (fc.MoveNext())
                {
                    mypnt[iPointCountMy] = fc.Current;
                    sumMyZ += mypnt[iPointCountMy].Z;
                    iPointCountMy++;
                    // After 20 vertices the rest of the loop is not read, so the mean uses only
                    // the first 20.
                    if (iPointCountMy > cMaxPoints - 1) break;
                }
                double myZ = sumMyZ / iPointCountMy;
                // A loop replaces the kept one only if its mean Z beats every earlier loop; the
                // first loop of a face that does not do this ends the scan of that face's loops.
                if (!(myZ > maxZ)) break;
                maxZ = myZ;
                foundTopLoop = true;
                for (int xyz = 0; xyz < iPointCountMy; xyz++) pnt[xyz] = mypnt[xyz];
                iPointCount = iPointCountMy;
            }
        }
        if (!foundTopLoop) return;

        // The X start value is a sentinel, so the first vertex always wins. For a top loop
        // (0,0),(500,0),(500,300),(0,300), currPnt becomes (0,0), since ties keep the earlier
        // vertex, and miny becomes 0.
        Point currPnt = new Point(100000, 0, 0);

        double miny = 100000;
        for (int i = 0; i < iPointCount; i++)
        {
            if (pnt[i].X < currPnt.X) currPnt = pnt[i];
            if (pnt[i].Y < miny) miny = pnt[i].Y;
        }
        Point pntCog = GetCogInView(actView, assembly1);
        if (definiedValues.DrawDimLineToCOG)
        {
            double deltaUser = definiedValues.DistanceDimLineSymbol * DrawingsView.GetView(ref actView).Scale;
            Tekla.Structures.Drawing.StraightDimensionSet.StraightDimensionSetAttributes dimesionAttribute =
                new Tekla.Structures.Drawing.StraightDimensionSet.StraightDimensionSetAttributes(null);
            dimesionAttribute.DimensionType = DimensionSetBaseAttributes.DimensionTypes.Relative;
            dimesionAttribute.Placing.Placing = DimensionSetBaseAttributes.Placings.Fixed;

            StraightDimension dimension1 = new StraightDimension(actView, currPnt, pntCog,
                new Tekla.Structures.Geometry3d.Vector(0, -1, 0), deltaUser, dimesionAttribute);
            if (dimension1.Insert())
            {
                // The tag lets a later run find and remove this object before redrawing.
                dimension1.SetUserProperty(udaProgramName, udaProgramNameValue);
            }
        }

        // now write der Symbol of COG
        Point pntSymbol = new Point(pntCog.X, miny);
        // The setting must read name@number; without '@' the index below throws, and DoIt catches
        // and logs it.
        string[] teiles = (definiedValues.SymbolOfCOG).Split('@');
        int SymbolNumber = Convert.ToInt32(teiles[1]);
        Symbol symbol1 = new Symbol(actView, pntSymbol, new SymbolInfo(teiles[0], SymbolNumber));
        // The height is used as configured and is not multiplied by the view scale, unlike the
        // distances.
        symbol1.Attributes.Height = definiedValues.SymbolHeight;

        if (symbol1.Insert())
        {
            symbol1.SetUserProperty(udaProgramName, udaProgramNameValue);
        }


        //last but not least, place the label

        Point labelPoint = new Point(pntSymbol.X + definiedValues.LabelInsertionDeltaX * DrawingsView.GetView(ref actView).Scale,
            pntSymbol.Y - definiedValues.LabelInsertionDeltaY * DrawingsView.GetView(ref actView).Scale);

        // Horizontal distance from the leftmost top vertex to the centre of gravity, rounded to a
        // whole number; a COG at X 249.6 with the vertex at 0 gives the label "250".
        int Offset = (int)Math.Round(pntCog.X - currPnt.X);

        Tekla.Structures.Drawing.Text.TextAttributes tAtt = new Tekla.Structures.Drawing.Text.TextAttributes();

        tAtt.PreferredPlacing = PreferredTextPlacingTypes.PointPlacingType();

        Tekla.Structures.Drawing.Text lab = new Tekla.Structures.Drawing.Text(actView, labelPoint, Offset.ToString(), tAtt);
        lab.Attributes.Frame.Type = Tekla.Structures.Drawing.FrameTypes.Circle;


        if (lab.Insert())
        {
            lab.SetUserProperty(udaProgramName, udaProgramNameValue);
        }

        // Set even when no insert succeeded, so the caller treats the drawing as changed.
        doSaveDrawing = true;
    }

    /// <summary>
    /// Reads the three centre-of-gravity report properties into a point and transforms it into the
    /// view's display coordinate system. The doubles start at 0, so any value that is not filled in
    /// stays 0.
    /// </summary>
    private Point GetCogInView(View actView, Assembly assembly1)
    {
        double cogX = 0;
        double cogY = 0;
        double cogZ = 0;
        assembly1.GetReportProperty(StringTable.GetString(24929), ref cogX);
        assembly1.GetReportProperty(StringTable.GetString(24939), ref cogY);
        assembly1.GetReportProperty(StringTable.GetString(24941), ref cogZ);
        return MatrixFactory.ToCoordinateSystem(actView.DisplayCoordinateSystem).Transform(new Point(cogX, cogY, cogZ));
    }
}
