/*
 * Names kinds of cached data; NONE is zero, so it is the default.
 */
using System.Windows.Forms;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace DrawTools.Core
{
    public enum CacheDataType
    { 
        NONE,
        MODELOBJECTSELECTIONFILTER,
    }
}
