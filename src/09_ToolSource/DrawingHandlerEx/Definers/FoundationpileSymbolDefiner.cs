using System;
using System.Collections;
using DrawTools;
using Drawings=Tekla.Structures.Drawing;
using Tekla.Structures.Drawing;
using pelnovel;
using Tekla.Structures;
using DrawTools.Core;

using Tek = Tekla.Structures.Model;
using Tekla.Structures.Model;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Geometry3d;

internal sealed class FoundationPilesDrawer : DrawingDefinerBase
{
    #region Variables
    private DrawingHandler drwHndl;

    #endregion Variables

    #region Properties

    private SymFoundationPilesDefs defs
    {
        get
        {
            return SymFoundationPilesDefs.GetInstance();
        }
    }
    #endregion Properties

    #region Constructors
    public FoundationPilesDrawer(DrawingHandler drwHndl)
    {
    	this.drwHndl = drwHndl;
    	udaProgramNameValue = defs.ProgramName;
        defs.ReadFromFile();
    	defs.SaveToFile();
    }
   
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Indicates which drawing object types are removed by this tool.
    /// </summary>
    protected override void FillDrawingObjectsRemoveList()
    {
        drawingObjectsModuleRemoveList.Add(DrawTools.Core.Constants.DrawingObjectTypes.SYMBOL);
    }

    /// <summary>
    /// Inserts a cast mark symbol at the lower end point of the beam.
    /// </summary>
    /// <param name="curBeam"></param>
    private bool AddCastMarkToView(View mainView, String strSymbol, Tekla.Structures.Model.Beam curBeam, String markName, double angle)
    {
        bool success = false;

        //mirror the picture of -angle for top views
        angle *= -1;

        ArrayList arrPoints = curBeam.GetCenterLine(false);
        Point pTempBeamP1 = arrPoints[0] as Point;
        Point pTempBeamP2 = arrPoints[arrPoints.Count - 1] as Point;

        if (pTempBeamP1 == null || pTempBeamP2 == null)
            return false;

        //which point ist lower, takes it 
        double xInsert;
        double yInsert;
        if (pTempBeamP1.Z > pTempBeamP2.Z)
        {
            xInsert = pTempBeamP1.X;
            yInsert = pTempBeamP1.Y;
        }
        else
        {
            xInsert = pTempBeamP2.X;
            yInsert = pTempBeamP2.Y;
        }

        double partWidth = 0.0;
        double partHeight = 0.0;
        if (!curBeam.GetReportProperty("PART_WIDTH", ref partWidth))
        {
            InformationLog.AddError("Width of Beam for Castmark on " + markName + " could not be calculated", LogItemInformationType.NOTHING);
        }

        if (!curBeam.GetReportProperty("PART_HEIGHT", ref partHeight))
        {
            InformationLog.AddError("Height of Beam for Castmark on" + markName + " could not be calculated", LogItemInformationType.NOTHING);
        }

        Point pInsert = new Point(xInsert, yInsert);
        string[] symAttsAndMark = strSymbol.Split('@');
        if (symAttsAndMark.GetLength(0) > 1)
        {
            Int32 mark = Convert.ToInt32(symAttsAndMark[1]);
            SymbolInfo TempSymInfo = new SymbolInfo(symAttsAndMark[0], mark);
            Symbol symCastmark = new Symbol(mainView, pInsert, TempSymInfo);

            symCastmark.Attributes.Height = partHeight / TeklaComponentHandler.Drawings.View.GetView(ref mainView).Scale;
            symCastmark.Attributes.Angle = angle;
            if (symCastmark.Insert())
            {
                symCastmark.SetUserProperty(udaProgramName, udaProgramNameValue);
            }
            success = true;
        }
        else
        {
            InformationLog.AddWarning("Symbol ("+strSymbol+") do not contain any symbol number or symbol attributes, please define symbol accordantly to: " + defs.SettingFilename + ".", LogItemInformationType.NOTHING);
        }
        return success;
    }
    #endregion Methods
}
