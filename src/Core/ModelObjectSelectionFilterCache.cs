using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Model;

namespace DrawTools.Core
{
    /// <summary>
    /// Remembers, per selection filter name, the ids of the model objects the filter selects.
    /// </summary>
    public class ModelObjectSelectionFilterCache : CacheBase
    {
        /// <summary>
        /// One cache at a time; asking with another model path replaces it.
        /// </summary>
        private static ModelObjectSelectionFilterCache instance;

        private readonly Model model;
        private readonly string modelPath;

        private ModelObjectSelectionFilterCache(Model model, string modelPath)
        {
            this.model = model;
            this.modelPath = modelPath;
            dataType = (int)CacheDataType.MODELOBJECTSELECTIONFILTER;
        }

        /// <summary>
        /// Gets the cache of the model; another model gets a new, empty cache.
        /// </summary>
        public static ModelObjectSelectionFilterCache GetInstance(Model model)
        {
            // Without a connection the path is empty, so all unconnected calls share one cache.
            string modelPath = model.GetConnectionStatus() ? model.GetInfo().ModelPath : string.Empty;
            if (instance == null || instance.modelPath != modelPath)
                instance = new ModelObjectSelectionFilterCache(model, modelPath);
            return instance;
        }

        /// <summary>
        /// Gets the ids of the model objects the named selection filter selects.
        /// </summary>
        public new List<int> GetData(string filterName)
        {
            // The records hold the boxed ints added in CreateNewRecord, and Cast unboxes them.
            return base.GetData(filterName).Cast<int>().ToList();
        }

        protected override ArrayList CreateNewRecord(string filterName)
        {
            ArrayList ids = new ArrayList();
            ModelObjectEnumerator objects = model.GetModelObjectSelector().GetObjectsByFilterName(filterName);
            objects.SelectInstances = false;
            while (objects.MoveNext())
            {
                if (objects.Current != null)
                    ids.Add(objects.Current.Identifier.ID);
            }
            return ids;
        }

        protected override string GetWarningText(string filterName)
        {
            return "Selection filter " + filterName + " selects no object.";
        }
    }
}
