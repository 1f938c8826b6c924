/*
 * Holds DataTables in one static, string-keyed map shared across the process; Add stores or
 * replaces, GetData reads with an empty-table fallback, DeleteData removes, and every public call
 * takes the same lock.
 */
using System.Data;
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    public class ExcelDataCache
    {
        /// <summary>
        /// One process-wide table shared by every caller. Plain Dictionary guarded by SyncRoot, so
        /// concurrent imports touching it at once are coordinated.
        /// </summary>
        static Dictionary<string, DataTable> CacheDictionary = new Dictionary<string, DataTable>();

        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Dictionary.Add throws on an existing key; Add avoids this by checking first.
        /// </summary>
        public static void Insert(string key, DataTable value) { lock (SyncRoot) { CacheDictionary.Add(key, value); } }

        public static void Update(string key, DataTable value)
        {
            lock (SyncRoot)
            {
                // Remove on an absent key just returns false, so Update also inserts.
                CacheDictionary.Remove(key);
                CacheDictionary.Add(key, value);
            }
        }

        private static DataTable Get(string key) { lock (SyncRoot) { return CacheDictionary[key]; } }

        public static bool Exsits(string key) { lock (SyncRoot) { return CacheDictionary.ContainsKey(key); } }

        public static void Add(string key, DataTable value)
        {
            // The lock is re-entrant, so the nested locks in the called methods don't deadlock,
            // and the check and write happen with no other thread in between.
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
            if (Exsits(key)) {
                return Get(key);
            }
            
            // A miss, including after DeleteData, returns a new empty table, not null.
            return new DataTable();
        }
        public static void DeleteData(string key)
        {
            lock (SyncRoot)
            if (Exsits(key))
            {
                CacheDictionary.Remove(key);
            }
        }

    }
}
