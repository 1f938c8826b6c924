/*
 * Converts loosely typed values, such as values read from a data source, into a requested type,
 * and prepares parameter names and values for SQL. ToPrimitiveType unwraps Nullable<T> and handles
 * empty strings first. It then passes the value through an enum step, a bool step and a general
 * converter step, in that order. Each step reads and writes a shared isNext flag and does nothing
 * once an earlier step has cleared it. CleanKeyWord and AttKeyWord strip one leading placeholder
 * character, and SanitizeParameterValue maps null to DBNull and enums to their underlying
 * integers.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace JalviTec.ORM.Common
{
    /// <summary>
    /// 类型转换工具类
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// 对象T对象转换工具方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static T ToPrimitiveType<T>(this object value)
        {
            // Null input gives null for reference and nullable targets and the zero value for
            // other value types, e.g. 0 for int.
            if (value == null) return default(T);

            Type typeValue = typeof(T);
            Type returnValue = value.GetType();

            //类型相同，直接返回
            if (returnValue == typeValue) return (T)value;

            // changeType is T with any Nullable<> wrapper removed, e.g. int for int?; every later
            // step converts to changeType, not to T.
            bool isNullable = IsNullableType(typeValue, out Type changeType);

            //解决：可空类型空字符无法转换问题
            if (changeType.IsSubclassOf(typeof(ValueType)) && value.ToString().Length == 0)
            {
                // Example: "" to int? gives null, while "" to int gives 0 from a new default
                // instance instead of a parse failure.
                return isNullable ? default(T) : (T)Activator.CreateInstance(changeType);
            }

            // isNext stays true until some step produces a converted value, so the specific enum
            // and bool rules win over the general converters, e.g. "1" to bool is settled by
            // ValueChangeBool.
            bool isNext = true;
            //这些类型转换必须使用原对象
            value = EnumChangeType(value, returnValue, changeType, ref isNext);
            value = ValueChangeBool(value, returnValue, changeType, ref isNext);
            value = ChangeType(value, returnValue, changeType, ref isNext);

            // Only reached when ChangeType found value already an instance of changeType; it
            // converts value to its own runtime type.
            if (isNext) value = Convert.ChangeType(value, returnValue);

            // For a Nullable target the boxed underlying value unboxes directly into T.
            return (T)value;
        }

        /// <summary>
        /// ChangeType 枚举相对特殊，所以需要提取出来
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <param name="isNext"></param>
        /// <returns></returns>
        private static object EnumChangeType(object value, Type sourceType, Type destinationType, ref bool isNext)
        {
            if (!isNext) return value;

            // Only a non-enum source going to an enum target is converted here; an enum source,
            // including enum to enum, falls through with isNext still true.
            if (destinationType.IsEnum || sourceType.IsEnum)
            {
                if (sourceType == typeof(string))
                {
                    isNext = false;
                    // Matching ignores case, so "active" and "Active" give the same member; a name
                    // that matches no member throws from Enum.Parse.
                    return Enum.Parse(destinationType, value.ToString(), true);
                }
                else if (!sourceType.IsEnum)
                {
                    isNext = false;
                    // Numbers map by value, e.g. 2 becomes the member whose value is 2, or an
                    // unnamed enum value if none has it.
                    return Enum.ToObject(destinationType, value);
                }
            }
            return value;
        }
        /// <summary>
        /// 是否为可空类型
        /// </summary>
        /// <param name="theType"></param>
        /// <param name="targetType"></param>
        /// <returns></returns>
        private static bool IsNullableType(Type theType, out Type targetType)
        {
            targetType = theType;
            // Only a closed Nullable<X> counts; targetType is then X, otherwise the type itself.
            bool isNullableType = theType.IsGenericType && theType.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
            if (isNullableType) targetType = Nullable.GetUnderlyingType(theType);
            return isNullableType;
        }

        /// <summary>
        /// 类型 ChangeType
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <param name="isNext"></param>
        /// <returns></returns>
        private static object ChangeType(object value, Type sourceType, Type destinationType, ref bool isNext)
        {
            if (!isNext) return value;

            CultureInfo culture = CultureInfo.InvariantCulture;

            // Tries, in order, the target's converter reading the source, the source's converter
            // writing the target, int to enum, then Convert.ChangeType, all with the invariant
            // culture so "1.5" means one and a half whatever the thread culture.
            TypeConverter converter = TypeDescriptor.GetConverter(destinationType);

            if (converter != null && converter.CanConvertFrom(value.GetType()))
            {
                isNext = false;
                return converter.ConvertFrom(null, culture, value);
            }

            converter = TypeDescriptor.GetConverter(sourceType);

            if (converter != null && converter.CanConvertTo(destinationType))
            {
                isNext = false;
                return converter.ConvertTo(null, culture, value, destinationType);
            }

            if (destinationType.IsEnum && value is int)
            {
                isNext = false;
                return Enum.ToObject(destinationType, (int)value);
            }

            // A value that already is the target type, or a subtype of it, is returned unchanged
            // with isNext left true.
            if (!destinationType.IsInstanceOfType(value))
            {
                isNext = false;
                return Convert.ChangeType(value, destinationType, culture);
            }
            return value;
        }

        /// <summary>
        /// 转换超常见的Bool字符串与数字
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sourceType"></param>
        /// <param name="destinationType"></param>
        /// <param name="isNext"></param>
        /// <returns></returns>
        private static object ValueChangeBool(object value, Type sourceType, Type destinationType, ref bool isNext)
        {
            if (!isNext) return value;

            // Only string and int sources are handled; long, byte and other types fall through to
            // ChangeType.
            if (destinationType == typeof(bool))
            {
                if (value.GetType() == typeof(string))
                {
                    isNext = false;
                    // "1" and "true" in any letter case give true; every other string, including
                    // "0", "yes" or " true", gives false without throwing.
                    return value.ToString() == "1" || value.ToString().Equals("true", StringComparison.InvariantCultureIgnoreCase);
                }
                else if (value.GetType() == typeof(int))
                {
                    isNext = false;
                    // Only exactly 1 is true; 0, 2 or -1 all give false.
                    return value.ToString() == "1";
                }
            }
            return value;
        }

        internal static string CleanKeyWord(String name)
        {
            // Removes at most one leading ':', '?' or '@', e.g. "@Id" becomes "Id" and "@@Id"
            // becomes "@Id"; null and empty come back unchanged.
            if (!string.IsNullOrEmpty(name))
            {
                switch (name[0])
                {
                    case ':':
                    case '?':
                    case '@':
                        name = name.Substring(1);
                        break;
                }
            }
            return name;
        }
        internal static string AttKeyWord(String name)
        {
            // Same stripping, then '@' is prefixed, so ":Id", "?Id" and "Id" all become "@Id";
            // null or empty gives just "@".
            if (!string.IsNullOrEmpty(name))
            {
                switch (name[0])
                {
                    case ':':
                    case '?':
                    case '@':
                        name = name.Substring(1);
                        break;
                }
            }
            return "@" + name;
        }

        /// <summary>
        /// clear Enum
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object SanitizeParameterValue(object value)
        {
            // DBNull.Value is the ADO.NET marker for a database NULL.
            if (value == null) return DBNull.Value;
            if (value is Enum)
            {
                TypeCode typeCode;
                if (value is IConvertible) // covers byte,sbyte,short,ushort,int,uint,long,ulong
                {
                    // For a boxed enum this is the code of its underlying integer type, so an enum
                    // backed by byte reports Byte.
                    typeCode = ((IConvertible)value).GetTypeCode();
                }
                else
                {
                    // fallback: CLR defaults; may be inadequate for some enums
                    typeCode = Type.GetTypeCode(Enum.GetUnderlyingType(value.GetType()));
                }
                // Each case unboxes the enum to its underlying integer, e.g. an int-backed member
                // with value 3 returns boxed int 3, so the parameter carries a plain number.
                switch (typeCode)
                {
                    case TypeCode.Byte: return (byte)value;
                    case TypeCode.SByte: return (sbyte)value;
                    case TypeCode.Int16: return (short)value;
                    case TypeCode.Int32: return (int)value;
                    case TypeCode.Int64: return (long)value;
                    case TypeCode.UInt16: return (ushort)value;
                    case TypeCode.UInt32: return (uint)value;
                    case TypeCode.UInt64: return (ulong)value;
                }
            }
            // Values that are not enums pass through unchanged.
            return value;
        }
    }
}
