/*
 * Formats the text that the description attribute attaches to an enum value with the caller's
 * arguments. When the lookup or the formatting fails, it logs the failure and returns an empty
 * string instead of throwing.
 */
using System;
using JalviTec.Standard.Logs;

using EnumDescriptionAttribute = TelriDor.EnumDescriptionAttribute;

namespace JalviTec.DogClient
{
    /// <summary>
    /// 枚举扩展
    /// </summary>
    internal static class EnumExtensions
    {
        /// <summary>
        /// 填充信息
        /// </summary>
        /// <param name="enumCode"></param>
        /// <returns></returns>
        public static string ToMessage(this Enum enumCode, params string[] argsFormat)
        {
            try
            {
                var msgFormat = EnumDescriptionAttribute.GetFieldText(enumCode);
                return string.Format(msgFormat, argsFormat);
            }
            catch (Exception ex)
            {
                // Any failure ends here, such as a format string with more placeholders than
                // arguments. Callers then get an empty message rather than an exception.
                LogFactory.Instance.Error("执行EnumExtensions.ToMessage()方法时出现异常：" + enumCode.ToString(), ex);
                return string.Empty;
            }
        }
    }
}
