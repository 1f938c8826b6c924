/*
 * Parses a JSON object string into a HashObject whose keys are lower-cased at every nesting level.
 * ConvertJObjectKeysToLower and ProcessJValue first rename keys in place, recursing into child
 * objects and into objects held in arrays. JObjectToHashObject then copies the top-level
 * properties into the result.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor;
using Newtonsoft.Json.Linq;

namespace TelriDor.Web.Api.OtherParameterTask
{
    /// <summary>
    /// JSON转小写Key的HashObject解析工具类
    /// </summary>
    public static class JsonLowerKeyHelper
    {
        /// <summary>
        /// 将JSON字符串转为所有key转小写后的HashObject（适配字典格式）
        /// </summary>
        /// <param name="jsonStr">待转换的JSON字符串（支持字典格式）</param>
        /// <returns>所有Key转小写后的HashObject（和字典格式一致）</returns>
        public static HashObject ParseJsonToLowerKeyHashObject(string jsonStr)
        {
            // Null or empty input returns null without parsing; text that is not a JSON object
            // makes JObject.Parse throw.
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            JObject root = JObject.Parse(jsonStr);
            ConvertJObjectKeysToLower(root);
            return JObjectToHashObject(root);
        }
        /// <summary>
        /// Only objects, and objects that sit directly inside an array, are recursed into; scalars
        /// and nulls are left as they are.
        /// </summary>
        private static void ProcessJValue(JToken value)
        {
            if (value == null || value.Type == JTokenType.Null)
                return;

            if (value is JObject subJObj)
            {
                ConvertJObjectKeysToLower(subJObj);
            }
            else if (value is JArray jArray)
            {
                foreach (var item in jArray)
                {
                    if (item is JObject itemJObj)
                    {
                        ConvertJObjectKeysToLower(itemJObj);
                    }
                }
            }
        }
        private static void ConvertJObjectKeysToLower(JObject jObj)
        {
            if (jObj == null) return;
            // The properties are copied to a list first because the loop removes and re-adds
            // properties on the object it iterates.
            var properties = new List<JProperty>(jObj.Properties());
            foreach (var property in properties)
            {
                string originalKey = property.Name;
                string lowerKey = originalKey.ToLowerInvariant();

                // A renamed property is removed and appended under its lower-case key, so it moves
                // to the end. Keys that differ only in case, such as "Qty" and "qty", make
                // JObject.Add throw on the duplicate name.
                if (originalKey != lowerKey)
                {
                    var propertyValue = property.Value;
                    property.Remove();
                    jObj.Add(new JProperty(lowerKey, propertyValue));
                    ProcessJValue(jObj[lowerKey]);
                }
                else
                {
                    ProcessJValue(property.Value);
                }
            }
        }

        private static HashObject JObjectToHashObject(JObject jObj)
        {
            HashObject hashObject = new HashObject();

            foreach (var property in jObj.Properties())
            {
                // 核心：无论值类型（列表/对象/基础类型）
                object value = property.Value.ToObject<object>();

                // 只有集合类型才转换成HashObject列表
                if (value is System.Collections.IEnumerable enumerable && !(value is string))
                {
                    // Any enumerable value other than a string goes through
                    // ToHashObjectList(false); a string is itself enumerable, so the check keeps
                    // it as a single value.
                    value = enumerable.ToHashObjectList(false);
                }
                hashObject.Add(property.Name, value);
            }

            return hashObject;
        }
    }
}
