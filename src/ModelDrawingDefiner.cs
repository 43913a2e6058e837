/*
 * Finds the definition file paths configured for a drawing's name and the lowercase extensions of
 * those files. DoIt takes the drawing name, clears both lists, then looks the name up in the
 * shared WizardDefs table and splits the matching configuration into paths, from which the
 * extensions are derived. Results are read afterwards through FilePaths and Extensions, which
 * return the live lists that the next DoIt call clears.
 */
using System;
using Tekla.Structures.Drawing;
using DrawTools;
using DrawTools.Core;
using Tekla.Structures.Model;
using System.Collections.Generic;

using System.Windows.Forms;

internal sealed class ModelDrawingDefiner : DrawingDefinerBase
{
    private string drawingName;
    private List<string> extensions = new List<string>();
    private List<string> fromDefFolderPath = new List<string>();

    public ModelDrawingDefiner()
    {
        udaProgramNameValue = WizardDefs.ProgramName;
        // Loads the table from settings and writes it straight back, so the file holds the current
        // values before any lookup.
        WizardDefs.ReadFromFile();
        WizardDefs.SaveToFile();
    }
    
    private WizardDefs WizardDefs
    {
        get { return WizardDefs.GetInstance(); }
    }

    public List<string> Extensions
    {
        get { return this.extensions; }
    }
    public List<string> FilePaths
    {
        get { return this.fromDefFolderPath; }
    }

    public override void DoIt(Tekla.Structures.Drawing.Drawing drw, bool saveWorkInTool)
    {
        if (new Tekla.Structures.Model.Model() != null)
        {
            // A null drawing or one with an empty name leaves both lists holding the results of
            // the previous call.
            if (drw != null && drw.Name.Length > 0)
            {
                this.drawingName = drw.Name;

                this.fromDefFolderPath.Clear();
                this.extensions.Clear();

                FindExactDefFile();
                GetDefExtensions();
            }
        }
    }


    private void FindExactDefFile()
    {
        bool found = false;
        string configuration = string.Empty;
        // Row i of lstNameOfDrawing holds semicolon-separated drawing names and pairs with row i
        // of lstConfiguration; the first row with a trimmed, case-sensitive match wins and later
        // rows are skipped.
        for (int i = 0; i < WizardDefs.lstNameOfDrawing.Count; i++)
        {
            if (found)
                continue;

            string[] drawingNames = WizardDefs.lstNameOfDrawing[i].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < drawingNames.Length; j++)
            {
                if (this.drawingName.Equals(drawingNames[j].Trim()))
                {
                    // If lstConfiguration has fewer rows than lstNameOfDrawing, the indexing
                    // throws and a warning is logged instead; found stays false, so later rows are
                    // still searched.
                    try
                    {
                        configuration = WizardDefs.lstConfiguration[i];
                        found = true;
                    }
                    catch
                    {
                        InformationLog.AddWarning("No configuration for drawing " + this.drawingName + " in " + WizardDefs.Settings.FileName, LogItemInformationType.NOTHING);
                    }
                }
            }
        }

        if (found)
        {
            // Example: configuration "C:\defs\a.dim; b.vd" gives the paths "C:\defs\a.dim" and
            // "b.vd".
            string[] defPaths = configuration.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < defPaths.Length; j++)
            {
                this.fromDefFolderPath.Add(defPaths[j].Trim());
            }
        }
    }
    
    private void GetDefExtensions()
    {
        foreach (string path in this.fromDefFolderPath)
        {
            // The text after the last backslash is the file name and the text after its last dot
            // is the extension, so "C:\defs\Beam.DIM" gives "dim". A name with no dot yields the
            // whole name ("AllFit" gives "allfit"), and a name ending in a dot gives an empty
            // string, which is skipped.
            string[] pathParts = path.Split(new char[] { '\\' });
            string[] nameParts = pathParts[pathParts.Length - 1].Split(new char[] {'.'});
            string str = nameParts[nameParts.Length - 1];
            if (str.Length > 0)
            {
                str = str.ToLower();
                this.extensions.Add(str);
            }
        }
    }
}
