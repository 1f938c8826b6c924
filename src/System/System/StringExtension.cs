/*
 * String helpers for null checks, date parsing, incrementing the trailing part of a code number,
 * and character replacement that follows the web framework's request setting.
 */
using Galbenia.Web.Utils;

namespace System
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 字符串转日期，如 "2022-04-16"；不是日期时抛出 FormatException
        /// </summary>
        public static DateTime ToDateTime(this string value)
        {
            // Parsing uses the current culture, and a null string gives DateTime.MinValue rather
            // than an exception.
            return Convert.ToDateTime(value);
        }

        /// <summary>
        /// 编号末尾加一：末尾的数字按十进制进位并保持位数，如 "1001" 为 "1002"，"1099" 为 "1100"，"99" 为 "100"；
        /// 末尾不是数字时末字符取下一个字符，如 "AB" 为 "AC"。空值原样返回。
        /// </summary>
        public static string EndAddOne(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            int start = value.Length;
            // Walks back over the trailing digits, so start ends at the first digit of that run.
            while (start > 0 && char.IsDigit(value[start - 1]))
                start--;
            // With no trailing digit, only the last character moves to the next code point. For
            // example, "AZ" gives "A[".
            if (start == value.Length)
                return value.Substring(0, value.Length - 1) + (char)(value[value.Length - 1] + 1);
            var digits = value.Substring(start).ToCharArray();
            int i = digits.Length - 1;
            // Trailing nines become zeros as the carry moves left. For "A199" the digits become 1,
            // 0, 0, and i stops at 0.
            while (i >= 0 && digits[i] == '9')
            {
                digits[i] = '0';
                i--;
            }
            var number = new string(digits);
            // If every digit was 9, a leading 1 widens the number, so "A99" gives "A100".
            // Otherwise the digit at i goes up by one, so "A199" gives "A200".
            if (i < 0)
                number = "1" + number;
            else
                number = number.Substring(0, i) + (char)(digits[i] + 1) + number.Substring(i + 1);
            return value.Substring(0, start) + number;
        }

        /// <summary>
        /// 按框架的请求引号设置替换特殊字符（QuoteReplacer.IsGalbenia3RequestQuote 为真时同提交的参数一样替换为全角字符），
        /// 使导入的值与页面提交的值一致
        /// </summary>
        public static string Galbenia3CharsReplace(this string value)
        {
            return QuoteReplacer.IsGalbenia3RequestQuote ? QuoteReplacer.ReplaceStringChars(value) : value;
        }
    }
}
