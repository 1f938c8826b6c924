// Stand-in replacement for the SqlSugar library: turns result rows into the caller's types.
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace SqlSugar
{
    internal static class DataReaderMapper
    {
        /// <summary>
        /// Simple types take the first column; object gives one dynamic row per record; a class
        /// gets each column whose name is a property's mapped column or the property's own name.
        /// </summary>
        internal static List<T> ToList<T>(IDataReader reader, EntityMaintenance mapping)
        {
            var list = new List<T>();
            var type = typeof(T);
            if (IsSimple(type))
            {
                while (reader.Read()) list.Add(ConvertValue<T>(reader.GetValue(0)));
                return list;
            }
            if (type == typeof(object) || type == typeof(ExpandoObject))
            {
                while (reader.Read())
                {
                    IDictionary<string, object> row = new ExpandoObject();
                    for (var i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    list.Add((T)row);
                }
                return list;
            }
            var columns = mapping.GetEntityInfo(type).Columns;
            var setters = new PropertyInfo[reader.FieldCount];
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var name = reader.GetName(i);
                setters[i] = (columns.FirstOrDefault(c => string.Equals(c.DbColumnName, name, StringComparison.OrdinalIgnoreCase))
                    ?? columns.FirstOrDefault(c => string.Equals(c.PropertyName, name, StringComparison.OrdinalIgnoreCase)))?.PropertyInfo;
            }
            // An anonymous type is filled through its constructor, whose parameters are named as its properties.
            var constructor = type.GetConstructor(Type.EmptyTypes) == null ? type.GetConstructors().FirstOrDefault() : null;
            while (reader.Read())
            {
                if (constructor != null)
                {
                    var values = constructor.GetParameters().Select(p =>
                    {
                        var index = Enumerable.Range(0, reader.FieldCount).FirstOrDefault(i => string.Equals(reader.GetName(i), p.Name, StringComparison.OrdinalIgnoreCase), -1);
                        return ConvertValue(index < 0 ? null : reader.GetValue(index), p.ParameterType);
                    }).ToArray();
                    list.Add((T)constructor.Invoke(values));
                    continue;
                }
                var item = Activator.CreateInstance<T>();
                for (var i = 0; i < setters.Length; i++)
                    if (setters[i] != null && setters[i].CanWrite && !reader.IsDBNull(i)) setters[i].SetValue(item, ConvertValue(reader.GetValue(i), setters[i].PropertyType));
                list.Add(item);
            }
            return list;
        }

        internal static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(Guid) || type == typeof(byte[]) || type == typeof(TimeSpan) || type == typeof(DateTimeOffset);
        }

        internal static T ConvertValue<T>(object value) => (T)ConvertValue(value, typeof(T));

        internal static object ConvertValue(object value, Type type)
        {
            if (value == null || value == DBNull.Value) return type.IsValueType ? Activator.CreateInstance(type) : null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            if (target.IsEnum) return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target)));
            if (target == typeof(Guid)) return Guid.Parse(value.ToString());
            if (target == typeof(string)) return value.ToString();
            if (target == typeof(bool) && value is string text) return text == "1" || bool.Parse(text);
            return Convert.ChangeType(value, target);
        }
    }
}
