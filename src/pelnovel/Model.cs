using TSM = Tekla.Structures.Model;

namespace pelnovel
{
    /// <summary>
    /// Helpers for model objects.
    /// </summary>
    public static class Model
    {
        /// <summary>
        /// Copies the part data (name, profile, material and position) of the source part into the
        /// target part; the target's own geometry (its points) is kept.
        /// </summary>
        public static void CopyPartData(TSM.Part target, TSM.Part source)
        {
            if (target == null || source == null)
                return;

            target.Name = source.Name;
            target.Profile.ProfileString = source.Profile.ProfileString;
            target.Material.MaterialString = source.Material.MaterialString;
            target.Position.Plane = source.Position.Plane;
            target.Position.Rotation = source.Position.Rotation;
            target.Position.Depth = source.Position.Depth;
        }
    }
}
