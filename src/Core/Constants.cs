/*
 * Holds shared constants: a nested enum gives drawing object types fixed integer codes, with NONE
 * as zero.
 */
namespace DrawTools.Core
{
    public static class Constants
    {
        public enum DrawingObjectTypes
        {
            NONE = 0,
            TEXT = 1,
            SYMBOL = 2,
            CURVEDDIMENSIONRADIAL = 3,
            STRAIGHTDIMENSION = 4,
            STRAIGHTDIMENSIONSET = 5,
            ASSOCIATIVE_NOTE = 6
        };
    }
}
