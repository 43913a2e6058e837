/*
 * A mutable value type that pairs a column index with a row index.
 */
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

internal struct GridPoint
{
    public int Column;
    public int Row;
}
