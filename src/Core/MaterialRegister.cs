using System;
using System.Collections.Generic;

namespace DrawTools.Core
{
    /// <summary>
    /// The materials that dimension lines were registered for, in the order of registration,
    /// and their order after a ranking.
    /// </summary>
    public class MaterialRegister
    {
        private readonly List<DL_Material> registered = new List<DL_Material>();

        /// <summary>
        /// Registers a material (once).
        /// </summary>
        public void RegisterMaterial(DL_Material material)
        {
            // Repeats are ignored, so the order of first registration is kept.
            if (!registered.Contains(material))
                registered.Add(material);
        }

        /// <summary>
        /// Tells whether the material is registered.
        /// </summary>
        public bool IsRegistered(DL_Material material)
        {
            return registered.Contains(material);
        }

        /// <summary>
        /// Gets the order of the materials' dimension lines from a ranking: the names of
        /// <see cref="DL_Material"/> separated by ';' or ',' (case ignored; unknown names and repeats are skipped).
        /// </summary>
        /// <param name="ranking">the ranking, e.g. "CONCRETE;STEEL;TOTALS"</param>
        /// <param name="onlyRegistered">true: only the registered materials</param>
        /// <param name="appendUnranked">true: the materials the ranking does not name follow, in their enum order</param>
        public IEnumerable<DL_Material> GetSequencedDimlinesMaterials(string ranking, bool onlyRegistered, bool appendUnranked)
        {
            List<DL_Material> sequence = new List<DL_Material>();
            foreach (string name in (ranking ?? string.Empty).Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DL_Material material;
                // TryParse also accepts numbers; IsDefined drops those that name no member, such
                // as "99".
                if (Enum.TryParse(name.Trim(), true, out material) && Enum.IsDefined(typeof(DL_Material), material) && !sequence.Contains(material))
                    sequence.Add(material);
            }

            if (appendUnranked)
            {
                foreach (DL_Material material in Enum.GetValues(typeof(DL_Material)))
                {
                    if (!sequence.Contains(material))
                        sequence.Add(material);
                }
            }

            if (onlyRegistered)
                sequence.RemoveAll(material => !registered.Contains(material));
            return sequence;
        }

        /// <summary>
        /// Gets the registered materials in the order of registration.
        /// </summary>
        public IEnumerable<DL_Material> GetRegisterdMaterialsSequence()
        {
            // A copy, so callers cannot change the register.
            return new List<DL_Material>(registered);
        }
    }
}
