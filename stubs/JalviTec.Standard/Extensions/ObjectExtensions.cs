// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// values as text and JSON.
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace JalviTec.Standard.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToEmptyString(this object value)
        {
            return value?.ToString() ?? string.Empty;
        }

        public static string ToEmptyString(this DateTime? value, string format)
        {
            return value?.ToString(format, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        public static string ToJsonString(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Reads JSON as T; an empty text gives default, and so does a text that is no such JSON unless throwOnError.
        /// </summary>
        public static T ToObject<T>(this string json, bool throwOnError = false, bool ignoreNullValue = true)
        {
            if (string.IsNullOrWhiteSpace(json))
                return default;
            try
            {
                var settings = new JsonSerializerSettings { NullValueHandling = ignoreNullValue ? NullValueHandling.Ignore : NullValueHandling.Include };
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonException) when (!throwOnError)
            {
                return default;
            }
        }
    }
}
