using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// String-keyed values; keys ignore case (a column "Value" is read as "value"). A missing key
    /// reads as null through the indexer, and as the default through GetValue.
    /// </summary>
    public class HashObject : Dictionary<string, object>, IHashObject
    {
        public HashObject()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public HashObject(IDictionary<string, object> dictionary)
            : this()
        {
            if (dictionary == null)
                return;
            foreach (var pair in dictionary)
                base[pair.Key] = pair.Value;
        }

        /// <summary>
        /// Takes the public properties of an object (an anonymous object, a model).
        /// </summary>
        public HashObject(object obj)
            : this()
        {
            if (obj == null)
                return;
            if (obj is IDictionary<string, object> dictionary)
            {
                foreach (var pair in dictionary)
                    base[pair.Key] = pair.Value;
                return;
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj))
                base[property.Name] = property.GetValue(obj);
        }

        /// <summary>
        /// Reads back a hash written by binary serialization (Serializable subclasses).
        /// </summary>
        protected HashObject(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Pairs each key with the value at the same index.
        /// </summary>
        public HashObject(string[] keys, object[] values)
            : this()
        {
            for (int i = 0; i < keys.Length; i++)
                base[keys[i]] = i < values.Length ? values[i] : null;
        }

        /// <summary>
        /// These parameters and those of the query string, as a P; a name in both takes the
        /// parameter's value.
        /// </summary>
        public P ConvertToType<P>(NameValueCollection queryString)
        {
            var values = new HashObject(this);
            foreach (string key in queryString.AllKeys)
            {
                if (key != null && !values.ContainsKey(key))
                    values[key] = queryString[key];
            }
            return JavaScriptSerializer.CreateInstance().ConvertToType<P>(values);
        }

        public new object this[string key]
        {
            get
            {
                object value;
                return key != null && TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public object GetValue(string key)
        {
            return this[key];
        }

        public T GetValue<T>(string key)
        {
            return GetValue(key, default(T));
        }

        /// <summary>
        /// A missing key, null, DBNull, and a blank string read as anything but a string give
        /// defaultValue; other values are converted to T, and a value that can't be throws.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            object value = this[key];
            if (value == null || value is DBNull)
                return defaultValue;
            if (value is JValue jvalue)
            {
                value = jvalue.Value;
                if (value == null)
                    return defaultValue;
            }
            if (value is T typed)
                return typed;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string text && text.Trim().Length == 0)
                return defaultValue;
            return (T)ConvertValue(value, type);
        }

        /// <summary>
        /// Several lookups may fill one target at once (each on its own task), so the target is
        /// locked while it is written.
        /// </summary>
        public void CopyTo(IDictionary<string, object> target)
        {
            lock (target)
            {
                foreach (var pair in this)
                    target[pair.Key] = pair.Value;
            }
        }

        internal static object ConvertValue(object value, Type type)
        {
            if (value is JToken token)
            {
                if (type.IsAssignableFrom(typeof(HashObject)) && token is JObject jobject)
                    return ToHashObject(jobject);
                if (type.IsAssignableFrom(typeof(HashObjectList)) && token is JArray jarray)
                    return new HashObjectList(jarray.OfType<JObject>().Select(ToHashObject));
                return token.ToObject(type);
            }
            if (type.IsEnum)
            {
                return value is string name
                    ? Enum.Parse(type, name, true)
                    : Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool) && value is string flag && (flag == "0" || flag == "1"))
                return flag == "1";
            if (type == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
            if (type == typeof(DateTime) && value is DateTimeOffset offset)
                return offset.DateTime;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static IHashObject ToHashObject(JObject jobject)
        {
            var hash = new HashObject();
            foreach (var property in jobject.Properties())
                hash[property.Name] = property.Value is JValue jvalue ? jvalue.Value : property.Value;
            return hash;
        }
    }
}
