/*
 * Caches records per data type and request string, building a record through the subclass only on
 * the first request and returning the stored one afterwards. GetData looks up the shared list,
 * creates and stores the record on a miss, and logs a subclass-written warning when the result is
 * empty and warnings are allowed. Subclasses supply record creation and warning text, and set
 * dataType to choose which key group their requests use.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DrawTools.Core
{
    public abstract class CacheBase
    {
        /// <summary>
        /// Entries are keyed by DataType plus Request, and an entry is added only on a miss, so
        /// each pair appears at most once.
        /// </summary>
        private List<CacheItem> cacheList;
        /// <summary>
        /// Part of the lookup key; it stays 0 unless a subclass sets it.
        /// </summary>
        protected int dataType;
        protected bool allowWarning;

        public CacheBase()
        {
            cacheList = new List<CacheItem>();
            allowWarning = true;
        }

        public void Clear()
        {
            cacheList.Clear();
        }

        public ArrayList GetData(string requestString)
        {
            ArrayList cacheRecord = new ArrayList();
            cacheRecord = ExistingDataType(dataType, requestString);
            // Empty records are cached too, so each later request for the same string warns again
            // without calling CreateNewRecord.
            if (cacheRecord.Count == 0 && allowWarning)
            {
                string warning = GetWarningText(requestString);
                Logger.GetInstance().AddWarning(warning, LogItemInformationType.NOTHING);
            }
            // The returned list is the instance held in the cache, so changes a caller makes to it
            // show up in later calls.
            return cacheRecord;
        }

        private ArrayList ExistingDataType(int dataType, string text)
        {
            bool find = false;
            ArrayList cacheRecord = new ArrayList();
            // The continue only moves to the next item, so the scan runs through the whole list;
            // at most one item can match.
            foreach (CacheItem item in cacheList)
            {
                if (item.DataType == dataType)
                    if (item.Request.Equals(text))
                    {
                        cacheRecord = item.DataRecord;
                        find = true;
                        continue;
                    }
            }
            // On a miss the record from CreateNewRecord is stored even if it is empty.
            if (!find)
            {
                cacheRecord = CreateNewRecord(text);
                CacheItem recordTmp = new CacheItem();
                recordTmp.DataType = dataType;
                recordTmp.Request = text;
                recordTmp.DataRecord = cacheRecord;
                cacheList.Add(recordTmp);
            }
            return cacheRecord;
        }

        protected abstract ArrayList CreateNewRecord(string requestString);
        protected abstract string GetWarningText(string requestString);
    }
}
