/*
 * Keeps DataTables in memory under string keys for the whole process. Add inserts or replaces,
 * GetData returns an empty table for an unknown key, and DeleteData ignores one.
 */
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    /// <summary>
    /// Process-wide static store shared by all requests; every use of the Dictionary holds SyncRoot,
    /// so concurrent requests don't corrupt it.
    /// </summary>
    public class ExcelDataCache
    {
        private static Dictionary<string, DataTable> CacheDictionary = new Dictionary<string, DataTable>();
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Throws ArgumentException for a key that is already present; Add checks for the key
        /// first.
        /// </summary>
        public static void Insert(string key, DataTable value)
        {
            lock (SyncRoot)
                CacheDictionary.Add(key, value);
        }

        public static void Update(string key,DataTable value)
        {
            lock (SyncRoot)
            {
                CacheDictionary.Remove(key);
                CacheDictionary.Add(key, value);
            }
        }


        /// <summary>
        /// Takes no lock and throws KeyNotFoundException for a missing key; it is called only from
        /// GetData while SyncRoot is held.
        /// </summary>
        private static DataTable Get(string key)
        {
            return CacheDictionary[key];
        }
        public static bool Exsits(string key)
        {
            lock (SyncRoot)
                return CacheDictionary.ContainsKey(key);
        }
        public static void Add(string key, DataTable value)
        {
            // The nested calls take SyncRoot again, which works because Monitor locks are
            // reentrant. Holding the lock across the check and the write keeps the two steps
            // atomic.
            lock (SyncRoot)
            if (Exsits(key))
            {
                Update(key, value);
            }
            else
            {
                Insert(key, value);
            }
        }
        public static DataTable GetData(string key)
        {
            lock (SyncRoot)
            if (Exsits(key))
            {
                return Get(key);
            }
            else {
                return new DataTable();
            }

          
        }
        public static void DeleteData(string key) {
            lock (SyncRoot)
            if (Exsits(key))
            {
                CacheDictionary.Remove(key);
            }
        }
    }
}
