/*
 * Converts between JSON text and objects for Ajax calls on top of System.Text.Json. Writing uses
 * one of two shared option sets that differ only in date form, and it fails when the text is too
 * long. Reading first builds plain objects; ConvertToType then handles dictionaries, uploaded
 * files and IHashObjectList as special cases, or else writes the value back to a JsonElement and
 * reads that into the target type. All option sets come from CreateOptions, so a setting added
 * there applies to both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Reflection;
using Galbenia.Web.Ajax.Serialization;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Ajax 调用的 JSON 读写。读出的 JSON 为普通对象：对象为 Dictionary&lt;string, object&gt;，数组为 object[]，
    /// 数字为 int、long 或 decimal；ConvertToType 再把它转换为方法参数的类型。
    /// </summary>
    public class JavaScriptSerializer
    {
        /// <summary>
        /// Chooses only how DateTimeConverter writes dates; reading accepts both forms either way.
        /// </summary>
        public enum SerializationFormat
        {
            /// <summary>
            /// 日期写为 ISO 8601 文本
            /// </summary>
            JSON,

            /// <summary>
            /// 日期写为 "/Date(毫秒)/"
            /// </summary>
            DotNet
        }

        /// <summary>
        /// Built once and reused, since System.Text.Json caches type metadata per options instance
        /// and an instance can't be changed after its first use.
        /// </summary>
        private static readonly JsonSerializerOptions jsonOptions = CreateOptions(SerializationFormat.JSON, false);
        private static readonly JsonSerializerOptions dotNetOptions = CreateOptions(SerializationFormat.DotNet, false);

        /// <summary>
        /// 读入时键名不分大小写
        /// </summary>
        private static readonly JsonSerializerOptions readOptions = CreateOptions(SerializationFormat.JSON, true);

        public static JavaScriptSerializer CreateInstance()
        {
            return new JavaScriptSerializer();
        }

        /// <summary>
        /// 按 JSON 格式序列化
        /// </summary>
        public static string SerializeInternal(object value)
        {
            return new JavaScriptSerializer().Serialize(value, SerializationFormat.JSON);
        }

        /// <summary>
        /// 最多输出的 JSON 字符数，取自 SysConfig.MaxResponseMB(兆)；没设则 5M
        /// </summary>
        public static int DefaultMaxJsonLength { get; private set; } = 5 * 1024 * 1024;

        public static void RefreshDefaultMaxJsonLength()
        {
            int mb = GalbeniaConfig.GetConfig<int>("SysConfig.MaxResponseMB", 0);
            // The product is computed in long and then clamped: 10 gives 10485760, 4096 would
            // overflow int and becomes int.MaxValue, and zero, negative or missing config keeps 5
            // MB. Until this runs, the 5 MB default applies.
            DefaultMaxJsonLength = (mb > 0 ? (int)Math.Min((long)mb * 1024 * 1024, int.MaxValue) : 5 * 1024 * 1024);
        }

        public string Serialize(object value)
        {
            return Serialize(value, SerializationFormat.JSON);
        }

        public string Serialize(object value, SerializationFormat format)
        {
            var options = format == SerializationFormat.DotNet ? dotNetOptions : jsonOptions;
            // Serializing by runtime type also writes members of derived classes; null goes
            // through typeof(object) and gives the text null.
            string json = JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), options);
            // The limit counts UTF-16 characters of finished output, so the whole object is
            // serialized before the check; the message divides down to whole megabytes.
            if (json.Length > DefaultMaxJsonLength)
            {
                throw new InvalidOperationException(string.Format("输出的数据超过 {0}M，请缩小查询条件", DefaultMaxJsonLength / (1024 * 1024)));
            }
            return json;
        }

        public object DeserializeObject(string input)
        {
            // ToPlainObject copies every value into new objects, so nothing returned refers to the
            // document after it is disposed.
            using (JsonDocument document = JsonDocument.Parse(input))
            {
                return ToPlainObject(document.RootElement);
            }
        }

        public T Deserialize<T>(string input)
        {
            return ConvertToType<T>(DeserializeObject(input));
        }

        public T ConvertToType<T>(object value)
        {
            return (T)ConvertToType(value, typeof(T));
        }

        /// <summary>
        /// 把读出的普通对象转换为指定类型
        /// </summary>
        public object ConvertToType(object value, Type type)
        {
            if (value == null)
            {
                // Null becomes the default for non-nullable value types, such as 0 for int, and
                // stays null for reference and Nullable types, so the cast in ConvertToType<T>
                // never fails on null.
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            // A value already of the type is returned as is, without copying, as when object or
            // string is asked for.
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            // A dictionary asked for as HashObject, or as any type HashObject can be assigned to,
            // is wrapped rather than converted member by member.
            if (value is IDictionary<string, object> hash && type.IsAssignableFrom(typeof(HashObject)))
            {
                return new HashObject(hash);
            }
            // A concrete dictionary type gets a new instance filled with a shallow copy of the
            // entries; nested values stay plain objects, and the type needs a parameterless
            // constructor.
            if (value is IDictionary<string, object> dictionary && typeof(IDictionary<string, object>).IsAssignableFrom(type) && !type.IsInterface && !type.IsAbstract)
            {
                var target = (IDictionary<string, object>)Activator.CreateInstance(type);
                foreach (var pair in dictionary)
                {
                    target[pair.Key] = pair.Value;
                }
                return target;
            }
            // Only dictionaries not handled above that hold at least one uploaded file take the
            // form path.
            if (value is IDictionary<string, object> form && form.Values.Any(p => p is IFormFile || p is IFormFile[]))
            {
                return ConvertWithFiles(form, type);
            }
            // System.Text.Json can't create an interface, so the concrete HashObjectList is read
            // instead.
            if (type == typeof(IHashObjectList))
            {
                type = typeof(HashObjectList);
            }
            // Everything else round-trips: the plain object is written to a JsonElement and read
            // back case-insensitively, so a key id holding the text 5 fills an int member Id with
            // 5 because of AllowReadingFromString.
            JsonElement element = JsonSerializer.SerializeToElement(value, value.GetType(), jsonOptions);
            try
            {
                return element.Deserialize(type, readOptions);
            }
            catch (InvalidOperationException ex) when (ex.Source == "System.Text.Json")
            {
                // A class with two members whose names differ only in case (FromBillnumberId and
                // FromBillNumberId) can't be read without case: its keys are matched as written.
                return element.Deserialize(type, jsonOptions);
            }
        }

        /// <summary>
        /// 上传的表单：文件以外的值按 JSON 转换，文件再放进同名（不分大小写）的 IFormFile、IFormFile[] 或
        /// System.Web.HttpPostedFile 字段或属性
        /// </summary>
        private object ConvertWithFiles(IDictionary<string, object> form, Type type)
        {
            // Files are removed first, so the recursive ConvertToType call sees no files and takes
            // the JSON path.
            var values = form.Where(p => !(p.Value is IFormFile || p.Value is IFormFile[])).ToDictionary(p => p.Key, p => p.Value);
            object target = ConvertToType(values, type);
            foreach (var file in form.Where(p => p.Value is IFormFile || p.Value is IFormFile[]))
            {
                // Keys match public instance fields or properties ignoring case, and the first
                // match returned is used.
                MemberInfo member = type.GetMember(file.Key, MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).FirstOrDefault();
                Type memberType = (member as FieldInfo)?.FieldType ?? (member as PropertyInfo)?.PropertyType;
                object fileValue = file.Value;
                // A single IFormFile is wrapped for members typed System.Web.HttpPostedFile.
                if (memberType == typeof(System.Web.HttpPostedFile) && fileValue is IFormFile single)
                    fileValue = new System.Web.HttpPostedFile(single);
                // Files with no matching member or an unfitting type, such as an IFormFile[] for
                // an IFormFile member, are skipped without error.
                if (memberType == null || !memberType.IsInstanceOfType(fileValue))
                    continue;
                if (member is FieldInfo field)
                    field.SetValue(target, fileValue);
                else
                    ((PropertyInfo)member).SetValue(target, fileValue);
            }
            return target;
        }

        internal static object ToPlainObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = ToPlainObject(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToPlainObject(item));
                    }
                    return list.ToArray();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    // A number takes the first type that holds it exactly: 42 gives int,
                    // 3000000000 gives long, 1.5 gives decimal; only values decimal can't hold
                    // fall back to double.
                    if (element.TryGetInt32(out int intValue)) return intValue;
                    if (element.TryGetInt64(out long longValue)) return longValue;
                    if (element.TryGetDecimal(out decimal decimalValue)) return decimalValue;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static JsonSerializerOptions CreateOptions(SerializationFormat format, bool caseInsensitive)
        {
            var resolver = new FieldAttributeTypeInfoResolver();
            // Every option set shares this resolver setup, so lower-case entity keys apply when
            // reading as well as when writing.
            resolver.Modifiers.Add(LowerCaseEntityKeys);
            // Public fields are written and read, numbers may arrive as strings, a repeated
            // reference in a cycle is written as null, and non-ASCII text such as Chinese and
            // characters such as < are left unescaped.
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                PropertyNameCaseInsensitive = caseInsensitive,
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                ReferenceHandler = ReferenceHandler.IgnoreCycles,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                TypeInfoResolver = resolver
            };
            options.Converters.Add(new DBNullConverter());
            options.Converters.Add(new HashObjectConverter());
            options.Converters.Add(new DataTableConverter());
            options.Converters.Add(new DataRowArrayConverter());
            // Only this converter depends on format, so jsonOptions and dotNetOptions differ in
            // date output alone.
            options.Converters.Add(new DateTimeConverter(format));
            return options;
        }

        /// <summary>
        /// Classes marked EntityClass(LowerCaseKey = true) are written with lower-case keys; of members
        /// whose names differ only in case (Billtype and BillType), the first takes the key.
        /// </summary>
        private static void LowerCaseEntityKeys(JsonTypeInfo typeInfo)
        {
            var entity = typeInfo.Type.GetCustomAttribute<EntityClassAttribute>(true);
            if (entity == null || !entity.LowerCaseKey) return;
            var keys = new HashSet<string>();
            // The list is copied first because members are removed from Properties during the
            // loop.
            foreach (JsonPropertyInfo property in typeInfo.Properties.ToList())
            {
                property.Name = property.Name.ToLowerInvariant();
                if (!keys.Add(property.Name))
                {
                    typeInfo.Properties.Remove(property);
                }
            }
        }

        /// <summary>
        /// Reads ISO text and "/Date(ms)/"; writes the form the format asks for.
        /// </summary>
        private class DateTimeConverter : JsonConverter<DateTime>
        {
            private readonly SerializationFormat format;

            public DateTimeConverter(SerializationFormat format)
            {
                this.format = format;
            }

            public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                string text = reader.GetString();
                if (text != null && text.StartsWith("/Date(") && text.EndsWith(")/"))
                {
                    string ms = text.Substring(6, text.Length - 8);
                    // For /Date(1000+0800)/, ms is 1000+0800, the search from index 1 finds the
                    // plus sign, and 1000 is parsed; starting at 1 keeps the minus of a negative
                    // count, and the offset part is ignored.
                    int sign = ms.IndexOfAny(new[] { '+', '-' }, 1);
                    long milliseconds = long.Parse(sign > 0 ? ms.Substring(0, sign) : ms, CultureInfo.InvariantCulture);
                    // The count is taken as milliseconds since the Unix epoch and returned in
                    // server local time.
                    return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
                }
                // Any other text is parsed with RoundtripKind: a trailing Z gives a Utc value, and
                // text with no zone gives Unspecified.
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            {
                if (format == SerializationFormat.DotNet)
                {
                    // DateTimeOffset treats Unspecified and Local values as local time, so the
                    // count is their UTC instant.
                    writer.WriteStringValue("/Date(" + new DateTimeOffset(value).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture) + ")/");
                }
                else
                {
                    // The output has milliseconds and no zone, so Kind is lost and reading it back
                    // yields Unspecified.
                    writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
