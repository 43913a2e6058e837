/*
 * Declares the enums that describe a dimension line: reference kind, line kind, placing direction,
 * discontinuity grouping, point alignment, line position, material grouping and usage.
 */
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace DrawTools.Core
{
    /// <summary>
    /// Values are explicit and out of declaration order: ONE_REF is 1, TWO_REF is 2 and NONE is -1,
    /// so default(DL_DimensionType) is IGNORE, not NONE.
    /// </summary>
    public enum DL_DimensionType
    {
        NONE = -1,
        IGNORE = 0,
        TWO_REF = 2,
        ONE_REF = 1,
        /// <summary>
        /// MIDDLE_REF and LAST_REF use 11 and 12, kept apart from the one- and two-reference codes.
        /// </summary>
        MIDDLE_REF = 11,
        LAST_REF = 12
    }

    public enum DL_DimensionLineType
    {
        NONE,
        STRAIGHT_DIMENSION,
        ANGLE_DIMENSION,
        RADIUS_DIMENSION,
        CURVED_DIMENSION_ORTHOGONAL,
        CURVED_DIMENSION_RADIAL
    };

    public enum DL_PlacingVectorType
    {
        NONE,
        HORIZONTAL,
        VERTICAL,
        SKEWED
    };

    public enum DL_PlacingDiscontinues
    {
        ALL_TOGETHER,
        CONTOUR_AND_HOLES,
        CONTOUR_AND_EACH_HOLE
    };

    public enum DL_PointsAlignment
    {
        NONE,
        BY_FIRST_POINT,
        BY_ALL_POINTS
    };

    public enum DL_PosOfDimline
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        CUSTOM_X,
        CUSTOM_Y
    };

    public enum DL_Material
    {
        STEEL,
        STEEL_GROUP,
        CONCRETE,
        CONCRETE_GROUP,
        OTHER,
        OTHER_GROUP,
        DISCONTINUITIES,
        TOTALS,
        OPENING_1,
        OPENING_2,
        OPENING_3,
        OPENING_4,
        OPENING_5,
        OPENING_6,
        OPENING_7,
        OPENING_8,
        OPENING_9
    };

    public enum DL_UsageType
    {
        EMBED,
        CONTOUR_BASE,
        CONTOUR_SKEW
    };
}
