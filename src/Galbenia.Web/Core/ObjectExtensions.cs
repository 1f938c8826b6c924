using System;

namespace Galbenia.Web.Core
{
    /// <summary>
    /// A value read from a data row, converted to the type the caller asks for.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// DBNull and null give the type's default; any other value is converted (e.g. a count's int).
        /// </summary>
        public static T GetValue<T>(this object value)
        {
            if (value == null || value == DBNull.Value)
                return default(T);
            if (value is T typed)
                return typed;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type);
        }
    }
}
