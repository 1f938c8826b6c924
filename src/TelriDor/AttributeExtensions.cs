/*
 * Caches custom attributes found by reflection, either on a type or on one of its public methods,
 * properties or fields, in one process-wide ConcurrentDictionary. Each public overload builds a
 * string key from the type's full name, the attribute type's short name and an optional member
 * name. It then reads the cache or falls back to reflection through GetAttributeValue and
 * GetValue. Lookups that find nothing are never stored, so they repeat the reflection on every
 * call. The MethodInfo overload uses the same cache and key format but stores the single attribute
 * instead of an array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelriDor
{
    /// <summary>
    /// Manages attributes for a class type.
    /// </summary>
    public static class AttributeExtensions
    {
        /// <summary>
        /// Key format: type full name, attribute type name, then an optional member name, for
        /// example "TelriDor.Foo.IgnoreColumnAttribute.Name". Only found attributes are stored.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Cache = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Returns the T attributes of the type when name is null or empty, or of the named member
        /// otherwise, and null when there are none. Only non-empty results are written to the
        /// cache. The second ContainsKey inside the lock keeps the first stored array when two
        /// callers race to fill the same key.
        /// </summary>
        private static object[] GetAttributeValue<T>(Type sourceType, string name) where T : Attribute
        {
            var key = BuildKey(sourceType, typeof(T), name);

            if (!Cache.ContainsKey(key))
            {
                var result = GetValue<T>(sourceType, name, false);
                // An empty array is handled like a missing member: null is returned and nothing is
                // cached, so the next call reflects again.
                if (result == null || result.Count() <= 0)
                {
                    return null;
                }

                lock (key + "_attributeValueLockKey")
                {
                    if (!Cache.ContainsKey(key))
                    {
                        Cache[key] = result;
                    }
                }
            }

            var value = Cache[key];
            if (value == null)
            {
                return null;
            }

            return (object[])value;
        }

        /// <summary>
        /// Searches public members in a fixed order: method, then property, then field. It returns
        /// the attributes of the first match, so a method and a property with the same name resolve
        /// to the method. With no name it reads the type's own attributes, and with an unknown name
        /// it returns null. GetMethod(string) throws AmbiguousMatchException when the name has
        /// several public overloads. GetAttributeValue always passes inherit as false.
        /// </summary>
        private static object[] GetValue<T>(Type type, string fieldName, bool inherit = false)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                return type.GetCustomAttributes(typeof(T), inherit);
            }

            MethodInfo method = type.GetMethod(fieldName);
            if (method != null)
            {
                return method.GetCustomAttributes(typeof(T), inherit);
            }

            PropertyInfo property = type.GetProperty(fieldName);
            if (property != null)
            {
                return property.GetCustomAttributes(typeof(T), inherit);
            }

            FieldInfo field = type.GetField(fieldName);
            if (field != null)
            {
                return field.GetCustomAttributes(typeof(T), inherit);
            }

            return null;
        }

        /// <summary>
        /// A null or empty member name yields the type-level key, so those two cases share one
        /// cache entry.
        /// </summary>
        private static string BuildKey(Type type, Type attrType, string fieldName)
        {
            string key = string.Format("{0}.{1}", type.FullName, attrType.Name);
            if (string.IsNullOrEmpty(fieldName))
            {
                return key;
            }

            return key + "." + fieldName;
        }

        /// <summary>
        /// 获取缓存中的属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="sourceType">反射类型</param>
        /// <returns></returns>
        public static T GetCacheCustomAttribute<T>(this Type sourceType) where T : Attribute
        {
            // Type-level lookup that returns the first T attribute on the type, or null (the
            // default of a class) when there is none.
            var result = GetAttributeValue<T>(sourceType, null);

            if (result == null)
            {
                return default(T);
            }
            return (T)(result.FirstOrDefault());
        }

        /// <summary>
        /// 获取缓存中的属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="sourceType">反射类型</param>
        /// <param name="name">方法名</param>
        /// <returns></returns>
        public static T GetCacheCustomAttribute<T>(this Type sourceType, string name) where T : Attribute
        {
            // Member-level lookup by name; when several members share the name, the method wins
            // over the property and the field, as ordered in GetValue.
            var result = GetAttributeValue<T>(sourceType, name);

            if (result == null)
            {
                return null;
            }
            return (T)result.FirstOrDefault();
        }

        /// <summary>
        /// 获取缓存中的属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="sourceType">反射类型</param>
        /// <returns></returns>
        public static object[] GetCacheCustomAttributeObject<T>(this Type sourceType) where T : Attribute
        {
            // Returns the whole cached array of type-level attributes, not only the first one.
            var result = GetAttributeValue<T>(sourceType, null);

            if (result == null)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// 获取缓存中的属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="sourceType">反射类型</param>
        /// <param name="name">方法名</param>
        /// <returns></returns>
        public static object[] GetCacheCustomAttributeObject<T>(this Type sourceType, string name) where T : Attribute
        {
            // Passes the result straight through; null means the member was not found or carries
            // no T attribute.
            return GetAttributeValue<T>(sourceType, name);
        }




        /// <summary>
        /// 获取缓存中的属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="methodInfo">反射类型</param>
        /// <returns></returns>
        public static T GetCacheCustomAttribute<T>(this MethodInfo methodInfo, bool inherit = false) where T : Attribute
        {
            // The key uses only DeclaringType and Name, so overloads of one method name share a
            // single entry, and whichever overload first yields an attribute is what later calls
            // receive.
            var key = BuildKey(methodInfo.DeclaringType, typeof(T), methodInfo.Name);
            if (!Cache.ContainsKey(key))
            {
                // GetCustomAttribute<T> returns one instance or null; as in GetAttributeValue, a
                // miss is not cached.
                var result = methodInfo.GetCustomAttribute<T>(inherit);

                if (result == null)
                {
                    return null;
                }

                lock (key + "_attributeValueLockKey")
                {
                    if (!Cache.ContainsKey(key))
                    {
                        Cache[key] = result;
                    }
                }
            }

            var value = Cache[key];
            if (value == null)
            {
                return null;
            }

            return (T)value;
        }
    }
}
