/*
 * Reads enum Description text and checks whether an int is a defined member.
 */
using System.ComponentModel;
using System.Reflection;

namespace System
{
    /// <summary>
    /// 枚举扩展
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// 成员的 Description 特性文字，没有特性时为成员名
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // For a combined or undefined value, ToString does not name a single field, so
            // GetField returns null.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            // In that case the ToString text, such as "A, B" or "7", is returned.
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// 数值是否为枚举 T 的一个成员
        /// </summary>
        public static bool HasValue<T>(int value) where T : struct, Enum
        {
            // Enum.IsDefined throws when T's underlying type is not int, so T must be int-based.
            return Enum.IsDefined(typeof(T), value);
        }
    }
}
