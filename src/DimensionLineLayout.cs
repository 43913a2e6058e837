/*
 * Collects points for dimension lines, split by kind (start, end, mid, text, leader) and by
 * material, along with per-material flags, line types and dimension set slots. Callers add points
 * through the Register methods, and each of these also records the material in the
 * MaterialRegister shared through the constructor. The Get methods later hand back a material's
 * list only if that register knows the material. Every per-material array has 17 slots indexed by
 * the integer value of DL_Material, so each material must cast to a value from 0 to 16.
 * DimLineProperties carries only a name.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Solid;
using Point = Tekla.Structures.Geometry3d.Point;
using Line = Tekla.Structures.Geometry3d.Line;
using TSD = Tekla.Structures.Drawing;
using TSDT = Tekla.Structures.Datatype;
using DrawTools.Core;


internal class DimensionLineLayout
{
    // Private variables
    private MaterialRegister registerMaterials;

    // Public variables
    public DimLineProperties dimLineProperties;

    public string Label;
    public string Description;
    /// <summary>
    /// Starts at -1 in the constructor.
    /// </summary>
    public int SelectedIndex;
    /// <summary>
    /// ReferenceLine and Direction both start null and are never assigned inside this class.
    /// </summary>
    public LineSegment ReferenceLine;
    public Vector Direction;
    /// <summary>
    /// Each point array holds one list per material slot. The constructor fills all 17 slots, so
    /// the Register and Get methods never meet a null list.
    /// </summary>
    private TSD.PointList[] startPoints;
    private TSD.PointList[] endPoints;
    private TSD.PointList[] midPoints;
    private TSD.PointList[] textPoints;
    private TSD.PointList[] leaderPoints;

    /// <summary>
    /// Per-material display flags, all false at construction.
    /// </summary>
    public bool[] ShowHorizontal;
    public bool[] ShowVertical;
    public bool[] ShowDiagonal;
    public bool[] ShowArc;
    public bool[] ShowLeader;

    /// <summary>
    /// Per-material line types; every slot starts at the enum's zero value.
    /// </summary>
    public DL_DimensionLineType[] StartLineTypes;
    public DL_DimensionLineType[] EndLineTypes;
    public DL_DimensionLineType[] TickLineTypes;
    public DL_DimensionLineType[] ArrowLineTypes;
    public DL_DimensionLineType[] TextLineTypes;

    public List<DL_UsageType> UsageTypes;

    /// <summary>
    /// Per-material mark flags, all false until set by a caller.
    /// </summary>
    public bool[] HasStartMark;
    public bool[] HasEndMark;
    public bool[] HasTickMark;
    public bool[] HasArrowMark;
    public bool[] HasTextMark;
    //
    public Tekla.Structures.Drawing.StraightDimensionSet[] HorizontalDimensionSets;
    /// <summary>
    /// Like the horizontal array, each slot of these dimension set arrays stays null until a caller
    /// stores a set.
    /// </summary>
    public Tekla.Structures.Drawing.StraightDimensionSet[] VerticalDimensionSets;
    public Tekla.Structures.Drawing.StraightDimensionSet[] DiagonalDimensionSets;
    public Tekla.Structures.Drawing.StraightDimensionSet[] ArcDimensionSets;

    /// <summary>
    /// The register is held, not copied, so materials recorded here show up in the caller's object
    /// too. It must not be null, because every Register and Get call uses it.
    /// </summary>
    public DimensionLineLayout(MaterialRegister materialList)
    {
        this.registerMaterials = materialList;
        this.dimLineProperties = new DimLineProperties();
        this.Label = "";
        this.Description = "";
        this.SelectedIndex = -1;
        this.ReferenceLine = null;
        this.Direction = null;

        // All five point arrays are built with 17 separate lists. They must keep the same length
        // as the flag and type arrays below, since all of them are indexed by the same material
        // value.
        this.startPoints = new TSD.PointList[] { 
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),  new TSD.PointList(), new TSD.PointList(), 
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList()
        };

        this.endPoints = new TSD.PointList[] {
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),  new TSD.PointList(), new TSD.PointList(), 
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList()
        };

        this.midPoints = new TSD.PointList[] {
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),  new TSD.PointList(), new TSD.PointList(), 
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList()
        };

        this.textPoints = new TSD.PointList[] {
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),  new TSD.PointList(), new TSD.PointList(), 
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList()
        };

        this.leaderPoints = new TSD.PointList[] {
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),  new TSD.PointList(), new TSD.PointList(), 
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(), new TSD.PointList(),
            new TSD.PointList(), new TSD.PointList()
        };

        this.ShowHorizontal = new bool[17];
        this.ShowVertical = new bool[17];
        this.ShowDiagonal = new bool[17];
        this.ShowArc = new bool[17];
        this.ShowLeader = new bool[17];

        //
        this.HasStartMark = new bool[17];
        this.HasEndMark = new bool[17];
        this.HasTickMark = new bool[17];
        this.HasArrowMark = new bool[17];
        this.HasTextMark = new bool[17];
        //
        this.HorizontalDimensionSets = new TSD.StraightDimensionSet[17];
        this.VerticalDimensionSets = new TSD.StraightDimensionSet[17];
        this.DiagonalDimensionSets = new TSD.StraightDimensionSet[17];
        this.ArcDimensionSets = new TSD.StraightDimensionSet[17];

        this.StartLineTypes = new DL_DimensionLineType[17];
        this.EndLineTypes = new DL_DimensionLineType[17];
        this.TickLineTypes = new DL_DimensionLineType[17];
        this.ArrowLineTypes = new DL_DimensionLineType[17];
        this.TextLineTypes = new DL_DimensionLineType[17];
        this.UsageTypes = new List<DL_UsageType>();
    }

    /// <summary>
    /// Adds p to its material's start list and returns true only when it is appended. A null point
    /// returns false and records nothing. With forceXY, Z on the passed point is set to 0 before it
    /// is checked and stored. With addUnique and forceXY, p is skipped if a stored point has
    /// exactly equal X and Y: (100, 200, 50) against a stored (100, 200, 0) counts as a duplicate.
    /// With addUnique alone, the list's own Contains decides.
    /// </summary>
    public bool RegisterStartPoint(Point p, DL_Material mat, bool addUnique, bool forceXY)
    {
        if (p != null)
        {
            // Register material, if not already included
            registerMaterials.RegisterMaterial(mat);

            bool addNew = false;

            if (forceXY)
                p.Z = 0.0;

            if (addUnique)
            {
                if (forceXY)
                {
                    bool isIn = false;
                    // The whole list is scanned with exact double equality and no tolerance, so
                    // 100.0 and 100.0000001 count as different points.
                    foreach (Point po in this.startPoints[(int)mat])
                    {
                        if (p.X.Equals(po.X) && p.Y.Equals(po.Y))
                            isIn = true;
                    }
                    if (!isIn)
                    {
                        addNew = true;
                    }
                }
                else
                {
                    if(!this.startPoints[(int)mat].Contains(p))
                        addNew = true;
                }
            }
            else
            {
                addNew = true;
            }

            // This is the only path that returns true; duplicates and null points fall through to
            // false.
            if(addNew)
            {
                this.startPoints[(int)mat].Add(p);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same rules as RegisterStartPoint, applied to the end point list of the material.
    /// </summary>
    public bool RegisterEndPoint(Point p, DL_Material mat, bool addUnique, bool forceXY)
    {
        if (p != null)
        {
            // Register material, if not already included
            registerMaterials.RegisterMaterial(mat);

            bool addNew = false;

            if (forceXY)
                p.Z = 0.0;

            if (addUnique)
            {
                if (forceXY)
                {
                    bool isIn = false;
                    foreach (Point po in this.endPoints[(int)mat])
                    {
                        if (p.X.Equals(po.X) && p.Y.Equals(po.Y))
                            isIn = true;
                    }
                    if (!isIn)
                    {
                        addNew = true;
                    }
                }
                else
                {
                    if (!this.endPoints[(int)mat].Contains(p))
                        addNew = true;
                }
            }
            else
            {
                addNew = true;
            }

            if (addNew)
            {
                this.endPoints[(int)mat].Add(p);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same rules as RegisterStartPoint, applied to the mid point list of the material.
    /// </summary>
    public bool RegisterMidPoint(Point p, DL_Material mat, bool addUnique, bool forceXY)
    {
        if (p != null)
        {
            // Register material, if not already included
            registerMaterials.RegisterMaterial(mat);

            bool addNew = false;

            if (forceXY)
                p.Z = 0.0;

            if (addUnique)
            {
                if (forceXY)
                {
                    bool isIn = false;
                    foreach (Point po in this.midPoints[(int)mat])
                    {
                        if (p.X.Equals(po.X) && p.Y.Equals(po.Y))
                            isIn = true;
                    }
                    if (!isIn)
                    {
                        addNew = true;
                    }
                }
                else
                {
                    if (!this.midPoints[(int)mat].Contains(p))
                        addNew = true;
                }
            }
            else
            {
                addNew = true;
            }

            if (addNew)
            {
                this.midPoints[(int)mat].Add(p);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same rules as RegisterStartPoint, applied to the text point list of the material.
    /// </summary>
    public bool RegisterTextPoint(Point p, DL_Material mat, bool addUnique, bool forceXY)
    {
        if (p != null)
        {
            // Register material, if not already included
            registerMaterials.RegisterMaterial(mat);

            bool addNew = false;

            if (forceXY)
                p.Z = 0.0;

            if (addUnique)
            {
                if (forceXY)
                {
                    bool isIn = false;
                    foreach (Point po in this.textPoints[(int)mat])
                    {
                        if (p.X.Equals(po.X) && p.Y.Equals(po.Y))
                            isIn = true;
                    }
                    if (!isIn)
                    {
                        addNew = true;
                    }
                }
                else
                {
                    if (!this.textPoints[(int)mat].Contains(p))
                        addNew = true;
                }
            }
            else
            {
                addNew = true;
            }

            if (addNew)
            {
                this.textPoints[(int)mat].Add(p);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same rules as RegisterStartPoint, applied to the leader point list of the material.
    /// </summary>
    public bool RegisterLeaderPoint(Point p, DL_Material mat, bool addUnique, bool forceXY)
    {
        if (p != null)
        {
            // Register material, if not already included
            registerMaterials.RegisterMaterial(mat);

            bool addNew = false;

            if (forceXY)
                p.Z = 0.0;

            if (addUnique)
            {
                if (forceXY)
                {
                    bool isIn = false;
                    foreach (Point po in this.leaderPoints[(int)mat])
                    {
                        if (p.X.Equals(po.X) && p.Y.Equals(po.Y))
                            isIn = true;
                    }
                    if (!isIn)
                    {
                        addNew = true;
                    }
                }
                else
                {
                    if (!this.leaderPoints[(int)mat].Contains(p))
                        addNew = true;
                }
            }
            else
            {
                addNew = true;
            }

            if (addNew)
            {
                this.leaderPoints[(int)mat].Add(p);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the stored list object itself, so adding to the result changes this layout. For a
    /// material that was never registered, it returns a fresh empty list that is not tied to the
    /// layout.
    /// </summary>
    public TSD.PointList GetStartPoints(DL_Material mt)
    {
        TSD.PointList returnList = new TSD.PointList();
        if (registerMaterials.IsRegistered(mt))
            returnList = startPoints[(int)mt];
        return returnList;
    }
    /// <summary>
    /// Same lookup as GetStartPoints, over the end point lists.
    /// </summary>
    public TSD.PointList GetEndPoints(DL_Material mt)
    {
        TSD.PointList returnList = new TSD.PointList();
        if (registerMaterials.IsRegistered(mt))
            returnList = endPoints[(int)mt];
        return returnList;
    }
    /// <summary>
    /// Same lookup as GetStartPoints, over the mid point lists.
    /// </summary>
    public TSD.PointList GetMidPoints(DL_Material mt)
    {
        TSD.PointList returnList = new TSD.PointList();
        if (registerMaterials.IsRegistered(mt))
            returnList = midPoints[(int)mt];
        return returnList;
    }
    /// <summary>
    /// Same lookup as GetStartPoints, over the text point lists.
    /// </summary>
    public TSD.PointList GetTextPoints(DL_Material mt)
    {
        TSD.PointList returnList = new TSD.PointList();
        if (registerMaterials.IsRegistered(mt))
            returnList = textPoints[(int)mt];
        return returnList;
    }
    /// <summary>
    /// Same lookup as GetStartPoints, over the leader point lists.
    /// </summary>
    public TSD.PointList GetLeaderPoints(DL_Material mt)
    {
        TSD.PointList returnList = new TSD.PointList();
        if (registerMaterials.IsRegistered(mt))
            returnList = leaderPoints[(int)mt];
        return returnList;
    }
}

namespace DrawTools.Core
{
    /// <summary>
    /// Holds only a name; Name stays null until assigned, since the constructor sets nothing.
    /// </summary>
    public class DimLineProperties
    {
        private string m_name;

        public DimLineProperties()
        {
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }
    }
}
