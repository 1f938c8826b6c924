using System.Data;
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    public class ExcelDataCache
    {
        /// <summary>
        /// One process-wide table shared by every caller. Plain Dictionary with no locking, so
        /// concurrent imports touching it at once are not coordinated.
        /// </summary>
        static Dictionary<string, DataTable> CacheDictionary = new Dictionary<string, DataTable>();

        /// <summary>
        /// Throws if the key already exists; Add is the overwrite-tolerant entry point.
        /// </summary>
        public static void Insert(string key, DataTable value) => CacheDictionary.Add(key, value);

        public static void Update(string key, DataTable value)
        {
            CacheDictionary.Remove(key);
            CacheDictionary.Add(key, value);
        }

        private static DataTable Get(string key) => CacheDictionary[key];

        public static bool Exsits(string key) => CacheDictionary.ContainsKey(key);

        public static void Add(string key, DataTable value)
        {
            if (Exsits(key))
            {
                Update(key, value);
            }
            else
            {
                Insert(key, value);
            }
        }
        /// <summary>
        /// A missing key yields a new empty DataTable, never null, and nothing is stored for it.
        /// </summary>
        public static DataTable GetData(string key)
        {
            if (Exsits(key)) {
                return Get(key);
            }
            
            return new DataTable();
        }
        /// <summary>
        /// Deleting an absent key does nothing.
        /// </summary>
        public static void DeleteData(string key)
        {
            if (Exsits(key))
            {
                CacheDictionary.Remove(key);
            }
        }

    }
}
