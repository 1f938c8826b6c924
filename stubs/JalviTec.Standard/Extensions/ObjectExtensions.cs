// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// values as text and JSON.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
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
        /// Reads JSON as T (dates "yyyy-MM-dd HH:mm:ss", camelCase names when asked); an empty text gives default.
        /// </summary>
        public static T ToObject<T>(this string json, bool camelCase = false, bool indented = false)
        {
            if (string.IsNullOrWhiteSpace(json))
                return default;
            var settings = new JsonSerializerSettings();
            if (camelCase)
                settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            settings.Converters.Add(new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" });
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
