using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Common.Excel
{
    /// <summary>
    /// Process-wide static store shared by all requests; the Dictionary has no locking, so
    /// concurrent writes to it are not guarded.
    /// </summary>
    public class ExcelDataCache
    {
        private static Dictionary<string, DataTable> CacheDictionary = new Dictionary<string, DataTable>();
        public static void Insert(string key, DataTable value)
        {
            // Throws if the key already exists; Add replaces instead.
            CacheDictionary.Add(key, value);
        }

        public static void Update(string key,DataTable value)
        {
            CacheDictionary.Remove(key);
            CacheDictionary.Add(key, value);
        }


        private static DataTable Get(string key)
        {
            return CacheDictionary[key];
        }
        public static bool Exsits(string key)
        {
            return CacheDictionary.ContainsKey(key);
        }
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
        public static DataTable GetData(string key)
        {
            if (Exsits(key))
            {
                return Get(key);
            }
            else {
                // A missing key yields a new empty table, so callers cannot tell it apart from a
                // cached empty one.
                return new DataTable();
            }

          
        }
        public static void DeleteData(string key) {
            if (Exsits(key))
            {
                CacheDictionary.Remove(key);
            }
        }
    }
}
