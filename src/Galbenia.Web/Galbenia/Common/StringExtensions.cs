/*
 * Extension methods on string; IsEmpty is true for a null reference as well as "".
 */
namespace Galbenia.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null or "".
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
