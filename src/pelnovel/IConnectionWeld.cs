/*
 * Contract for types that return a list of Connection.weldStructureData entries.
 */
using System.Collections.Generic;

using Tekla.Structures.Model;

namespace pelnovel
{
    public interface IConnectionWeld
    {
        System.Collections.Generic.List<Connection.weldStructureData> GetWeldStructureList();
    }
}
