/*
 * Tells scalar-like types apart from complex ones, looking through Nullable<T> first.
 */
using System;

namespace Galbenia.Common
{
    /// <summary>
    /// 反射工具
    /// </summary>
    public static class ReflectionUtils
    {
        /// <summary>
        /// 基元类型、字符串、decimal、日期、Guid、枚举及其可空类型
        /// </summary>
        public static bool IsPrimitiveType(Type type)
        {
            return IsPrimitiveType(type, out Type underlyingType);
        }

        /// <summary>
        /// underlyingType 为去掉可空后的类型
        /// </summary>
        public static bool IsPrimitiveType(Type type, out Type underlyingType)
        {
            // GetUnderlyingType returns null for types that are not nullable, hence the fallback.
            // int? yields int and true, while DateTimeOffset yields itself and false.
            underlyingType = Nullable.GetUnderlyingType(type) ?? type;
            return underlyingType.IsPrimitive || underlyingType.IsEnum || underlyingType == typeof(string) || underlyingType == typeof(decimal)
                || underlyingType == typeof(DateTime) || underlyingType == typeof(Guid) || underlyingType == typeof(TimeSpan);
        }
    }
}
