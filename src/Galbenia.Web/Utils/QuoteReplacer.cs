/*
 * Cleans request input by replacing quotes, angle brackets, percent, ampersand and similar ASCII
 * characters with full-width or look-alike characters. ReplaceSingleQuotes copies a dictionary
 * into a new instance of the same type and passes each value through ProcessValue. ProcessValue
 * recurses into strings, nested dictionaries, collections and the public members of class objects.
 * Uploaded files and listed keys pass through unchanged. ReverseReplaceStringChars maps the
 * replacements back, and RefreshIsGalbenia3RequestQuote sets a shared static flag from a sample
 * string.
 */
using Galbenia.Logging;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Galbenia.Web.Utils
{
    public class QuoteReplacer
    {
        /// <summary>
        /// Values whose exact runtime type appears here are copied unprocessed.
        /// </summary>
        internal static Type[] NotQuoteType = new Type[] { typeof(FormFile), typeof(IFormFile), typeof(IFormFile[]) };

        /// <summary>
        /// Empty, so by default no key is exempt.
        /// </summary>
        internal static string[] NotQuoteKey = new string[] { };

        /// <summary>
        /// ReplaceStringChars turns each key into its value, and ReverseReplaceStringChars turns
        /// each value back into its key, including full-width characters that were already in the
        /// input.
        /// </summary>
        internal static Dictionary<string, string> QuoteDic = new()
        {
            {"\'", "＇"},
            {"\"", "”"},
            {"%", "％"},
            {"<", "＜"},
            {">", "＞"},
            {"|", "丨"},
            {"&", "＆"},
            {"[", "［"},
            {"]", "］"},
            {"^", "＾"},
            {"`", "｀"},
        };
        /// <summary>
        /// 请求是否是采用Carpa3.0进行的
        /// </summary>
        public static bool IsGalbenia3RequestQuote = false;

        /// <summary>
        /// The flag becomes true when the input lacks at least one of the eleven keys, and false
        /// only when it contains all of them. Example: "abc" gives true. A null input throws.
        /// </summary>
        public static void RefreshIsGalbenia3RequestQuote(string input)
        {
            var replaceValues = input.ToArray().Select(a => a.ToString());
            if (QuoteDic.Any(a => !replaceValues.Contains(a.Key)))
            {
                IsGalbenia3RequestQuote = true;
                return;
            }
            IsGalbenia3RequestQuote = false;
        }
        public static IDictionary<string, object> ReplaceSingleQuotes(IDictionary<string, object> input)
        {
            if (input == null)
            {
                return null;
            }

            // The copy is a new instance of the input's runtime type, so that type needs a public
            // parameterless constructor or Activator throws.
            var result = (IDictionary<string, object>)Activator.CreateInstance(input.GetType());
 
            foreach (var item in input)
            {
                var value = item.Value;
                // For a null value, value?.GetType() is null and matches no listed type, so the
                // value goes to ProcessValue and stays null.
                if (NotQuoteType.Contains(value?.GetType()))
                {
                    result[item.Key] = value;
                } 
                else if (NotQuoteKey.Contains(item.Key))
                {
                    result[item.Key] = value;
                }
                else
                {
                    result[item.Key] = ProcessValue(value);
                }
            }
            return result;
        }

        public static string ReplaceStringChars(string input)
        {
            if (String.IsNullOrEmpty(input))
            {
                return input;
            }
            //不是处理该请求
            if (input.Contains(@"R.axd"))
            {
                // Text containing R.axd is returned whole, still encoded.
                return input;
            }
            //解码
            input = WebUtility.HtmlDecode(Uri.UnescapeDataString(input));
            // Decoding runs first, so an encoded character is caught as well: "&lt;" decodes to
            // "<" and then becomes "＜".
            return QuoteDic.Aggregate(input, (current, replacement) => current.Replace(replacement.Key, replacement.Value));
        }
        public static string ReverseReplaceStringChars(string input)
        {
            if (String.IsNullOrEmpty(input))
            {
                return input;
            }
            //解码
            input = WebUtility.HtmlDecode(Uri.UnescapeDataString(input));
            // This also decodes first, so the output is not re-encoded.
            return QuoteDic.Aggregate(input, (current, replacement) => current.Replace(replacement.Value, replacement.Key));
        }

        private static object ProcessValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            // 处理字符串
            if (value is string)
            {
                // Strings are tested first, so they never take the collection path below.
                return ReplaceStringChars(value as string);
            }

            // 处理嵌套的IDictionary<string, object>
            if (value is IDictionary<string, object>)
            {
                // Nested dictionaries are tested before collections, so they keep their own type
                // instead of becoming lists.
                return ReplaceSingleQuotes(value as IDictionary<string, object>);
            }

             
            // 处理数组或集合
            if (value is IEnumerable && !(value is string))
            {
                var enumerable = value as IEnumerable;
                var list = new List<object>();

                foreach (var item in enumerable)
                {
                    list.Add(ProcessValue(item));
                }

                if (value.GetType().IsArray)
                {
                    // Arrays keep their element type and length.
                    var array = Array.CreateInstance(value.GetType().GetElementType(), list.Count);
                    for (int i = 0; i < list.Count; i++)
                    {
                        array.SetValue(list[i], i);
                    }
                    return array;
                }

                // Other IList types with a public parameterless constructor are rebuilt as the
                // same type; any other enumerable, such as a HashSet<string>, comes back as
                // List<object>.
                if (value is IList && value.GetType().GetConstructor(Type.EmptyTypes) != null)
                {
                    var typedList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        typedList.Add(item);
                    }
                    return typedList;
                }

                return list;
            }

            // 处理单一对象（非字符串、数组、IDictionary<string, object>）
            var type = value.GetType();
            // Any class other than a bare object has its members processed; value types such as
            // int or DateTime are returned unchanged.
            if (type.IsClass && type != typeof(object))
            {
                return ProcessObjectProperties(value);
            }

            // 返回默认值
            return value;
        }
        private static object ProcessObjectProperties(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            var type = obj.GetType();

            // 如果是值类型或字符串，直接返回（不需要处理属性）
            if (type.IsValueType || type == typeof(string))
            {
                return ProcessValue(obj); // 递归调用 ProcessValue 处理字符串
            }

            // 创建新的对象实例以避免修改原对象
            var newObj = type.GetConstructor(Type.EmptyTypes) != null
                ? Activator.CreateInstance(type)
                : typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(obj, null);

            // 处理具体的字符串类型属性
            var properties = type.GetProperties(); // 获取所有属性
            foreach (var prop in properties)
            {
                // Only public properties that can be both read and written are copied; all other
                // state stays at the new instance's defaults, or is copied from the original when
                // the type has no public parameterless constructor.
                if (prop.CanRead && prop.CanWrite)
                {
                    var propValue = prop.GetValue(obj);
                    prop.SetValue(newObj, ProcessValue(propValue)); // 递归处理字符串属性
                }
            }

            // GetFields() returns only public fields, so private fields keep their defaults, or
            // their copied values on the clone path.
            var fields = type.GetFields(); // 获取所有字段
            foreach (var field in fields)
            {
                var fieldValue = field.GetValue(obj);
                field.SetValue(newObj, ProcessValue(fieldValue)); // 递归处理字符串字段
            }

            return newObj;
        }
    }
}
