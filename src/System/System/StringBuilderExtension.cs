/*
 * Appends only when the condition holds and returns the same builder either way, so calls keep
 * chaining.
 */
using System.Text;

namespace System
{
    /// <summary>
    /// StringBuilder 扩展
    /// </summary>
    public static class StringBuilderExtension
    {
        /// <summary>
        /// 条件成立时追加
        /// </summary>
        public static StringBuilder AppendIf(this StringBuilder builder, bool condition, string value)
        {
            return condition ? builder.Append(value) : builder;
        }
    }
}
