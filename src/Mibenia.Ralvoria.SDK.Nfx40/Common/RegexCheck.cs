/*
 * Validates input strings with regular expressions; it currently has one mobile-number check.
 */
using System.Text.RegularExpressions;

namespace Mibenia.Ralvoria.SDK.Nfx40.Common
{
    /// <summary>
    /// 正则校验
    /// </summary>
    public static class RegexCheck
    {
        /// <summary>
        /// 校验手机号码（11位，以1开头）
        /// </summary>
        /// <param name="mobileNum">手机号码</param>
        /// <returns>合法与否</returns>
        public static bool CheckMobileNum(string mobileNum)
        {
            // The whole string must be 1 followed by exactly ten digits, so a 12-digit string
            // fails.
            return !string.IsNullOrWhiteSpace(mobileNum) && Regex.IsMatch(mobileNum, @"^1\d{10}$");
        }
    }
}
