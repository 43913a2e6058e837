/*
 * Sets how far the top view of a cast unit or assembly drawing reaches below the view plane, based
 * on the height of the assembly's main part, and turns hidden lines of the parts in that view on
 * or off. DoIt accepts only those two drawing types. For each view accepted for the configured
 * name, it switches the model work plane to the view's display system. It then changes the view's
 * restriction box and the attributes of each part in the view. Settings come from the shared
 * TopViewDepthDefs instance, which the constructor reads and writes back once. The caller's work
 * plane is restored at the end, also after an exception.
 */
using System;
using DrawTools;
using Drawings = Tekla.Structures.Drawing;
using Tekla.Structures.Drawing;
using Tekla.Structures;
using DrawTools.Core;

using Tek = Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;

internal sealed class TopViewDepthDrawer : DrawingDefinerBase
{
    #region Variables
    /// <summary>
    /// Used only to save the active drawing after all views are handled.
    /// </summary>
    private DrawingHandler drwHndl;

    #endregion Variables

    #region Properties

    private TopViewDepthDefs defs
    {
        get
        {
            return TopViewDepthDefs.GetInstance();
        }
    }
    #endregion Properties

    #region Constructors
    public TopViewDepthDrawer(DrawingHandler drwHndl)
    {
        this.drwHndl = drwHndl;
        // Reading before saving leaves the store holding whatever ReadFromFile loaded or filled
        // in.
        udaProgramNameValue = defs.ProgramName;
        defs.ReadFromFile();
        defs.SaveToFile();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Sets the depth of the top view from the height of the main part
    /// and shows or hides the hidden lines of the parts in that view.
    /// </summary>
    /// <param name="drw">The cast unit or assembly drawing</param>
    /// <param name="saveWorkInTool">Whether the drawing is arranged and saved afterwards</param>
    public override void DoIt(Drawings.Drawing drw, bool saveWorkInTool)
    {
        // Other drawing types have no cast unit or assembly identifier to find the main part from,
        // so they are rejected before anything changes.
        if (!(drw is CastUnitDrawing) && !(drw is AssemblyDrawing))
        {
            InformationLog.AddError("Drawing is neither a cast unit drawing nor an assembly drawing", LogItemInformationType.NOTHING);
            return;
        }

        bool modified = false;
        Tek.Model model = new Tek.Model();
        // Kept so the caller's work plane can be restored both after the loop and in the catch
        // block.
        Tek.TransformationPlane originalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
        try
        {
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new Tek.TransformationPlane());
            Tek.TransformationPlane globalPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            DrawingObjectEnumerator views = drw.GetSheet().GetViews();
            while (views.MoveNext())
            {
                View view = views.Current as View;
                if (view != null && HandleThisView(view, defs.NameOfTopView))
                {
                    // The main part's solid below is then measured in the view's display system,
                    // so its Z extent is the depth across the view plane.
                    model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new Tek.TransformationPlane(view.DisplayCoordinateSystem));

                    Identifier mainIdentifier;
                    if (drw is CastUnitDrawing)
                    {
                        mainIdentifier = (drw as CastUnitDrawing).CastUnitIdentifier;
                    }
                    else
                    {
                        mainIdentifier = (drw as AssemblyDrawing).AssemblyIdentifier;
                    }

                    // If the main part is not a Beam, the cast gives null and this view is left
                    // unchanged.
                    Tek.Beam mainPart = ((Tek.Assembly)model.SelectModelObject(mainIdentifier)).GetMainPart() as Tek.Beam;
                    if (mainPart != null)
                    {
                        Tek.Solid solid = mainPart.GetSolid();
                        // Height is the Z extent of the solid's bounding points in the current
                        // work plane.
                        double partHeight = solid.MaximumPoint.Z - solid.MinimumPoint.Z;

                        // This equals half the height minus the configured depth: a 600-high part
                        // with depth 400 gives 300 - 400 = -100.
                        view.RestrictionBox.MinPoint.Z = -1.0 * (-0.5 * partHeight + defs.TopViewDepthValue);
                        if (defs.SetTopViewDepthUp)
                        {
                            // Only the upper limit is replaced; otherwise the view keeps its
                            // current MaxPoint.Z.
                            view.RestrictionBox.MaxPoint.Z = defs.DepthUpValue;
                        }
                        // Restriction box changes take effect only through Modify.
                        view.Modify();

                        DrawingObjectEnumerator viewObjects = view.GetAllObjects();
                        while (viewObjects.MoveNext())
                        {
                            Drawings.Part drawingPart = viewObjects.Current as Drawings.Part;
                            if (drawingPart != null)
                            {
                                // Both options take the inverse of HideParts, so HideParts true
                                // turns both off.
                                drawingPart.Attributes.DrawHiddenLines = !defs.HideParts;
                                drawingPart.Attributes.DrawOwnHiddenLines = !defs.HideParts;
                                drawingPart.Modify();
                            }
                        }

                        modified = true;
                        // modified was just set, so only saveWorkInTool decides here, and views
                        // are placed once for each view handled.
                        if (modified && saveWorkInTool)
                        {
                            drw.PlaceViews();
                        }
                    }
                    // Returns to the global plane before the next view sets its own.
                    model.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);
                }
            }
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
        }
        catch (Exception ex)
        {
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(originalPlane);
            InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);
        }

        // Saving happens once, after all views, and also after an exception if a view was already
        // changed.
        if (modified && saveWorkInTool)
        {
            if (!drwHndl.SaveActiveDrawing())
            {
                InformationLog.AddError("Active drawing could not be saved", LogItemInformationType.NOTHING);
            }
        }
    }
    #endregion Methods
}
