/*
 * Loads view attribute files into a drawing's views, choosing each file by the view's name from
 * the index-paired name and file lists of LoadViewSettingDefs. The constructor stores the
 * settings' program name, then reads and rewrites the settings file before DoIt runs. DoIt
 * modifies the matching views, then, when asked, arranges the views and saves the active drawing
 * through the stored DrawingHandler.
 */
using System;
using DrawTools;
using Drawings = Tekla.Structures.Drawing;
using Tekla.Structures.Drawing;
using DrawTools.Core;

internal sealed class ContourTool : DrawingDefinerBase
{
    #region Variables
    private DrawingHandler drwHndl;

    #endregion Variables

    #region Properties

    private LoadViewSettingDefs defs
    {
        get
        {
            return LoadViewSettingDefs.GetInstance();
        }
    }
    #endregion Properties

    #region Constructors
    public ContourTool(DrawingHandler drwHndl)
    {
        this.drwHndl = drwHndl;
        udaProgramNameValue = defs.ProgramName;
        defs.ReadFromFile();
        defs.SaveToFile();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Loads the view attribute file named in the settings into each view whose name matches.
    /// </summary>
    /// <param name="drw">The drawing</param>
    /// <param name="saveWorkInTool">Whether the drawing is arranged and saved afterwards</param>
    public override void DoIt(Drawings.Drawing drw, bool saveWorkInTool)
    {
        bool modified = false;
        try
        {
            DrawingObjectEnumerator views = drw.GetSheet().GetViews();
            while (views.MoveNext())
            {
                View view = views.Current as View;
                if (view == null)
                {
                    continue;
                }

                // Names and files are paired by index, and the loop stops at the shorter list, so
                // with 3 names and 2 files the third name is never tried.
                for (int i = 0; i < defs.lstNameOfView.Count && i < defs.lstViewAttributeFile.Count; i++)
                {
                    if (HandleThisView(view, defs.lstNameOfView[i]))
                    {
                        string attributeFile = defs.lstViewAttributeFile[i];
                        // An empty file name skips LoadAttributes by short-circuit and is logged
                        // as a failure.
                        if (attributeFile.Length > 0 && view.Attributes.LoadAttributes(attributeFile))
                        {
                            view.Modify();
                            modified = true;
                        }
                        else
                        {
                            InformationLog.AddError("View attribute file \"" + attributeFile + "\" could not be loaded into view \"" + view.Name + "\"", LogItemInformationType.NOTHING);
                        }
                        // Only the first matching name counts for a view, whether or not its file
                        // loaded.
                        break;
                    }
                }
            }

            if (modified && saveWorkInTool)
            {
                drw.PlaceViews();
            }
        }
        catch (Exception ex)
        {
            InformationLog.AddException(ex.ToString(), LogItemInformationType.NOTHING);
        }

        // This sits outside the try, so views modified before an exception are still saved.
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
