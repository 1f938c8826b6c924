/*
 * Supplies System.Text.Json converters for this web layer. DBNull is written as JSON null, and
 * IHashObject values are read into HashObject through JavaScriptSerializer.ToPlainObject.
 * DataTable and DataRow arrays are written as arrays of objects keyed by column name. Cell values
 * are written by calling back into JsonSerializer with the same options, so DBNull cells come out
 * as null when these converters are registered together. The DataTable and DataRow converters and
 * the DBNull converter are write-only, and reading through them throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.Json;
using System.Text.Json.Serialization;
using Galbenia.Web.Script;

namespace Galbenia.Web.Ajax.Serialization
{
    /// <summary>
    /// DBNull转换器
    /// </summary>
    class DBNullConverter : JsonConverter<object>
    {
        /// <summary>
        /// The default check for a JsonConverter&lt;object&gt; matches only the exact type object,
        /// so the override makes this converter apply to DBNull instead.
        /// </summary>
        public override bool CanConvert(Type typeToConvert)
        {
            return typeToConvert == typeof(DBNull);
        }

        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            writer.WriteNullValue();
        }
    }

    /// <summary>
    /// IHashObject 成员和列表项读为 HashObject，值与顶层参数一样为普通对象
    /// </summary>
    class HashObjectConverter : JsonConverter<IHashObject>
    {
        /// <summary>
        /// HashObject members and list items (List&lt;HashObject&gt;) as well
        /// </summary>
        public override bool CanConvert(Type typeToConvert)
        {
            return typeToConvert == typeof(IHashObject) || typeToConvert == typeof(HashObject);
        }

        public override IHashObject Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // ParseValue consumes the whole JSON value and leaves the reader past it, as a
            // converter's Read must; the document is disposed once the plain object has been
            // built.
            using (JsonDocument document = JsonDocument.ParseValue(ref reader))
            {
                // The cast to IDictionary<string, object> throws InvalidCastException if
                // ToPlainObject returns anything else.
                return new HashObject((IDictionary<string, object>)JavaScriptSerializer.ToPlainObject(document.RootElement));
            }
        }

        public override void Write(Utf8JsonWriter writer, IHashObject value, JsonSerializerOptions options)
        {
            // a HashObject is written as the dictionary it is, which this converter doesn't take
            JsonSerializer.Serialize(writer, value, value.GetType() == typeof(HashObject) ? typeof(IDictionary<string, object>) : value.GetType(), options);
        }
    }

    class DataTableConverter : JsonConverter<DataTable>
    {
        public override DataTable Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // 不支持反序列化
            throw new NotSupportedException("Deserializing DataTable is not supported.");
        }

        public override void Write(Utf8JsonWriter writer, DataTable value, JsonSerializerOptions options)
        {
            // Each row becomes one JSON object, with its properties in column order.
            writer.WriteStartArray();
            foreach (DataRow row in value.Rows)
            {
                writer.WriteStartObject();
                foreach (DataColumn col in value.Columns)
                {
                    writer.WritePropertyName(col.ColumnName);
                    // row[col] may be DBNull, which DBNullConverter turns into null when it is in
                    // the same options.
                    JsonSerializer.Serialize(writer, row[col], options);
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }
    }

    class DataRowArrayConverter : JsonConverter<DataRow[]>
    {
        public override DataRow[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // 不支持反序列化
            throw new NotSupportedException("Deserializing DataRow[] is not supported.");
        }

        public override void Write(Utf8JsonWriter writer, DataRow[] value, JsonSerializerOptions options)
        {
            // A null array is also written as [] rather than as JSON null.
            if (value == null || value.Length == 0)
            {
                // 如果是空数组，序列化为空数组 []
                writer.WriteStartArray();
                writer.WriteEndArray();
                return;
            }

            // 获取第一行的表格结构
            DataTable table = value[0].Table;

            writer.WriteStartArray();
            foreach (DataRow row in value)
            {
                writer.WriteStartObject();
                // All rows are read through the first row's columns; a row from a table that lacks
                // one of them makes row[col] throw.
                foreach (DataColumn col in table.Columns)
                {
                    writer.WritePropertyName(col.ColumnName);
                    JsonSerializer.Serialize(writer, row[col], options);
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }
    }
}
