/*
 * Reads typed values from a string-keyed object dictionary.
 */
using System.Collections.Generic;

namespace System
{
    /// <summary>
    /// 字典扩展
    /// </summary>
    public static class DictionaryExtension
    {
        /// <summary>
        /// 按键取值并转换为 T，如 pageParams.GetValue("EID", 0)；没有该键或值为空时返回默认值
        /// </summary>
        public static T GetValue<T>(this IDictionary<string, object> dictionary, string key, T defaultValue)
        {
            // A null dictionary, a missing key and a null value all give defaultValue.
            if (dictionary == null || !dictionary.TryGetValue(key, out object value) || value == null)
            {
                return defaultValue;
            }
            // A long 5 read as int gives 5 and "12" gives 12. A non-numeric string throws rather
            // than falling back to the default.
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
