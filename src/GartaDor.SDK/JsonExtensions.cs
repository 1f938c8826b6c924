/*
 * Newtonsoft.Json helpers that turn JSON text into a typed object and an object into JSON text,
 * building fresh settings on each call. Both follow one recipe: optional camel-case property
 * names, optional indentation, a DataTable converter when the target is DataTable, and a date
 * converter placed first with the pattern yyyy-MM-dd HH:mm:ss.
 */
using Galbenia;

using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

using System;
using System.Data;

#nullable disable
namespace GartaDor.SDK
{
    /// <summary>
    /// Json类型处理扩展
    /// </summary>
    internal static class JsonExtensions
    {
        /// <summary>
        /// Json对象转换为指定类型的实例
        /// </summary>
        /// <typeparam name="T">指定转换的类型</typeparam>
        /// <param name="obj">Json对象</param>
        /// <param name="camelCase">启动属性小驼峰式命名</param>
        /// <param name="indented">是否启用格式化</param>
        /// <returns>返回指定类型的实例对象</returns>
        public static T ToObject<T>(this string obj, bool camelCase = false, bool indented = false)
        {
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            if (camelCase)
            {
                settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }
            if (indented)
            {
                // Formatting only shapes written output, so when reading it has no effect.
                settings.Formatting = Newtonsoft.Json.Formatting.Indented;
            }
            var timeConvert = new IsoDateTimeConverter
            {
                DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
            };

            if (typeof(T) == typeof(DataTable))
            {
                //对dataTable的解析加载 
                var dataTableConvert = new Newtonsoft.Json.Converters.DataTableConverter();
                settings.Converters.Add(dataTableConvert);
            }

            //对datetime的解析加载 
            settings.Converters.Insert(0, timeConvert);

            // Because the date converter sits at index 0, it is consulted before any other, so
            // dates are read in the yyyy-MM-dd HH:mm:ss form, with a space and no zone.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(obj, settings);
        }

        /// <summary>
        /// The runtime type of obj drives serialization; type only decides whether the DataTable
        /// converter is added.
        /// </summary>
        internal static string ToJsonString(this object obj, Type type = null, bool camelCase = false, bool indented = false)
        {
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            if (camelCase)
            {
                settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }
            if (indented)
            {
                settings.Formatting = Newtonsoft.Json.Formatting.Indented;
            }
            var timeConvert = new IsoDateTimeConverter
            {
                DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
            };

            // type defaults to null, so a DataTable gets the converter only when the caller passes
            // typeof(DataTable).
            if (type == typeof(DataTable))
            {
                //对dataTable的解析加载 
                var dataTableConvert = new Newtonsoft.Json.Converters.DataTableConverter();
                settings.Converters.Add(dataTableConvert);
            }

            //对datetime的解析加载 
            settings.Converters.Insert(0, timeConvert);

            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, settings);
        }
    }
}
