/*
 * Two side enums; CENTER and NONE come first, so they are zero defaults.
 */
namespace DrawTools
{
    public enum CDG_DimensionLineSide { CENTER, OUTER, INNER, };
    public enum CD_SideTypes { NONE, TOP, BACK, BOTTOM, START, END, FRONT };
}
