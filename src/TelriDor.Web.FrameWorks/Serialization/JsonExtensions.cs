using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace TelriDor.Web.FrameWorks.Serialization
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Serializes the specified object
        /// </summary>
        /// <param name="obj">The object instance to serialize</param>
        /// <param name="type">The type used for inspection and generation of the JSON string</param>
        /// <param name="camelCase">If true, property names are converted to camel-case</param>
        /// <param name="indented">If true, the JSON string will be indented and consist of multiple lines</param>
        public static String ToJsonString(this Object obj
            , Type type = null
            , Boolean camelCase = false
            , Boolean indented = false)
        {
            // A new settings object on every call, so options never leak between callers.
            var jsonSerializerSettings = new JsonSerializerSettings();
            if (camelCase)
            {
                jsonSerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }
            if (indented)
            {
                jsonSerializerSettings.Formatting = Formatting.Indented;
            }
            var dateTimeConverter = new IsoDateTimeConverter();
            // Fixed format with no time-zone suffix or fraction, so 2020-01-05 at 14:03:09 is
            // written as "2020-01-05 14:03:09".
            dateTimeConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            // Table support is added only when the caller passes typeof(DataTable) explicitly; the
            // object's runtime type is not checked.
            if (type == typeof(DataTable))
            {
                var dataTableConverter = new DataTableConverter();
                jsonSerializerSettings.Converters.Insert(0, dataTableConverter);
            }
            // Inserted at index 0 after any DataTable converter, so the date converter is
            // consulted first and DataTableConverter second, ahead of any built-in converters.
            jsonSerializerSettings.Converters.Insert(0, dateTimeConverter);
            var jsonString = JsonConvert.SerializeObject(obj, jsonSerializerSettings);
            return jsonString;
        }
    }
}
