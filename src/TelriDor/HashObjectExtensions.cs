/*
 * Extension methods for IHashObject key-value objects. They cover shallow copying, conversion to a
 * typed entity through the library's JavaScriptSerializer, lookup with a lowercase fallback, and
 * two methods that clear chosen fields. ConvertDBNull and ConvertNull apply the same test,
 * replacing a listed field with DBNull.Value or with null respectively.
 */
using Galbenia.Web.Script;

namespace TelriDor
{
    public static class HashObjectExtensions
    {
        /// <summary>
        /// 复制一份(键值浅拷贝)
        /// </summary>
        public static IHashObject Clone(this IHashObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            // The copy is always a new HashObject, whatever concrete type the source has.
            var copy = new HashObject();
            foreach (var item in obj)
            {
                copy[item.Key] = item.Value;
            }
            return copy;
        }

        /// <summary>
        /// 按键名(不分大小写)转为实体 T; obj 为 null 时为 default(T)
        /// </summary>
        public static T ToEntity<T>(this IHashObject obj)
        {
            return obj == null ? default(T) : Galbenia.Web.Ajax.JavaScriptSerializer.CreateInstance().ConvertToType<T>(obj);
        }

        /// <summary>
        /// Converts to dbnull.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <param name="findValue">Find value.</param>
        /// <param name="fieldNames">Field names.</param>
        public static void ConvertDBNull(this IHashObject obj, decimal findValue, params string[] fieldNames)
        {

            // For each listed field, a value that is blank as a string is cleared first; otherwise
            // the value read as a decimal is compared with findValue. With findValue 0, a Price of
            // 0 becomes DBNull.Value, while 12.5 is left unchanged.
            foreach (var item in fieldNames)
            {
                if (obj.GetValue<string>(item, string.Empty).IsNullOrWhiteSpace())
                {
                    obj[item] = System.DBNull.Value;
                    continue;
                }

                if (obj.GetValue<decimal>(item) == findValue)
                {
                    obj[item] = System.DBNull.Value;
                    continue;
                }

            }
        }

        /// <summary>
        /// Gets the value lower.
        /// </summary>
        /// <returns>The value lower.</returns>
        /// <param name="obj">Object.</param>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T GetValueLower<T>(this IHashObject obj, string key, T defaultValue)
        {
            // Tries the key exactly as given, then its lowercase form. If "UserName" is missing,
            // the value under "username" is used. defaultValue is passed to both lookups.
            if (obj.ContainsKey(key))
            {
                return obj.GetValue<T>(key, defaultValue);
            }
            return obj.GetValue<T>(key.ToLower(), defaultValue);
        }

        /// <summary>
        /// Same tests as ConvertDBNull, but cleared fields are set to a null reference instead of
        /// DBNull.Value.
        /// </summary>
        public static void ConvertNull(this IHashObject obj, decimal findValue, params string[] fieldNames)
        {
            foreach (var item in fieldNames)
            {
                if (obj.GetValue<string>(item, string.Empty).IsNullOrWhiteSpace())
                {
                    obj[item] = null;
                    continue;
                }

                if (obj.GetValue<decimal>(item) == findValue)
                {
                    obj[item] = null;
                    continue;
                }
            }
        }
    }
}
