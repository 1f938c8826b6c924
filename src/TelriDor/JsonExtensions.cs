/*
 * Serializes any object to a JSON string with Json.NET, building fresh settings on each call from
 * the flags: a property-naming resolver, optional indentation, a fixed date format with optional
 * UTC adjustment and, only when the caller passes typeof(DataTable), a DataTableConverter.
 */
using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace TelriDor
{
    public static class JsonExtensions
    {
        public static string ToJsonString(this object obj, Type type = null, bool camelCase = false, bool indented = false, bool lowerproperty = false, bool useUtcTime = false)
        {
            // A null object yields a null string, not the JSON text null.
            if (obj == null)
            {
                return null;
            }
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
            
            // lowerproperty takes precedence, so camelCase is ignored when both are true.
            if (lowerproperty)
            {
                jsonSerializerSettings.ContractResolver = new LowerPropertyNamesContractResolver();
            }
            else if (camelCase)
            {
                jsonSerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }
            if (indented)
            {
                jsonSerializerSettings.Formatting = Formatting.Indented;
            }
            IsoDateTimeConverter isoDateTimeConverter = new IsoDateTimeConverter();
            // Fractional seconds and offsets are dropped, e.g. 14:05:09.750 is written as
            // 14:05:09.
            isoDateTimeConverter.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            if (useUtcTime)
            {
                isoDateTimeConverter.DateTimeStyles = System.Globalization.DateTimeStyles.AdjustToUniversal;
            }

            if (type == typeof(DataTable))
            {
                DataTableConverter converter = new DataTableConverter();
                jsonSerializerSettings.Converters.Insert(0, converter);
            }
            // Inserted last at index 0, so it sits ahead of the DataTableConverter in the list.
            jsonSerializerSettings.Converters.Insert(0, isoDateTimeConverter);
            return JsonConvert.SerializeObject(obj, jsonSerializerSettings);
        }
    }
}
