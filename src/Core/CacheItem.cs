/*
 * Holds one cache entry: the request string and data type that identify it and the record list
 * built for them. CacheBase sets all three on a miss and compares DataType and Request on later
 * lookups.
 */
using System.Collections;

namespace DrawTools.Core
{
    public class CacheItem
    {
        private string request;
        private int dataType;
        private ArrayList dataRecord;
        public CacheItem()
        {

        }
        public string Request
        {
            get { return this.request; }
            set { this.request = value; }
        }
        public int DataType
        {
            get { return this.dataType; }
            set { this.dataType = value; }
        }
        public ArrayList DataRecord
        {
            get { return this.dataRecord; }
            set { this.dataRecord = value; }
        }
    }
}
