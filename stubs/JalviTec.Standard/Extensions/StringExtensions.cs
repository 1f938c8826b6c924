// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// text tests and conversions.
using System;

namespace JalviTec.Standard.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsNotNullOrWhiteSpace(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// The given value in place of an empty (null or blank) text.
        /// </summary>
        public static string EmptyToValue(this string value, string emptyValue)
        {
            return string.IsNullOrWhiteSpace(value) ? emptyValue : value;
        }

        public static string ToLowerTrim(this string value)
        {
            return (value ?? string.Empty).Trim().ToLower();
        }

        public static bool ToLowerEquals(this string value, string other)
        {
            return value.ToLowerTrim() == other.ToLowerTrim();
        }

        /// <summary>
        /// True when this version is the given one or older; a missing or unreadable version counts as the oldest.
        /// </summary>
        public static bool VersionEqIsSmall(this string version, string other)
        {
            Version.TryParse(version?.Trim(), out Version current);
            Version.TryParse(other?.Trim(), out Version given);
            return (current ?? new Version(0, 0)) <= (given ?? new Version(0, 0));
        }
    }
}
