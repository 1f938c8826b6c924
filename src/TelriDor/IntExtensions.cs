/*
 * Integer helpers: enum conversion that falls back to default, bitmask and membership tests, and
 * lenient parsing of any object to int.
 */
using Galbenia.Logging;

namespace TelriDor
{
    public static class IntExtensions
    {
        public static T ToEnum<T>(this int value) where T : struct
        {
            // Enum.IsDefined requires an enum T and a value of its underlying type, so an enum
            // based on byte or long throws ArgumentException here. An int value that is not
            // defined, such as 5 when the members are 0 to 2, returns default(T).
            if (System.Enum.IsDefined(typeof(T), value))
            {
                // 如果被定义则以下随便返回, 如果没定义则只会返回毫无意义的数值:
                if (System.Enum.TryParse(value.ToString(), out T enumValue))
                    return enumValue;
            }

            return default(T);
        }

        /// <summary>
        /// i是否包含S
        /// </summary>
        public static bool IsContain(this int i, int s)
        {
            // Bitmask test: with i=6, s=2 gives true, and s=5 gives false because 6&5 is 4; s=0 is
            // always true. A call with a single int argument binds to this overload, not to the
            // params one.
            return (i & s) == s;
        }

        /// <summary>
        /// i是否包含S中的一个
        /// </summary>
        public static bool IsContain(this int i, params int[] s)
        {
            // Membership test that is true when i equals any of the listed values.
            return System.Linq.Enumerable.Contains(s, i);
        }

        public static int ParseToInt(this object obj, int defaultValue = 0)
        {
            try
            {
                if (obj == null)
                    return defaultValue;
                int intValue = defaultValue;
                // Parses the object's text with the default integer rules, so " 42 " gives 42 but
                // "12.5" gives defaultValue.
                bool result = int.TryParse(obj.ToString(), out intValue);
                if (result)
                {
                    return intValue;
                }
                return defaultValue;
            }
            catch (System.Exception ex)
            {
                Galbenia.Logging.Log.Error(ex);
                return defaultValue;
            }
        }
    }
}
