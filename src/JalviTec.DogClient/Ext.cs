/*
 * Helpers that turn a condition into a ResultInfo or a MessageException. The two throwing helpers
 * do nothing when the condition is false. Otherwise they throw with a code and a message built by
 * string.Format.
 */
using JalviTec.Standard;
using JalviTec.Standard.Exceptions;

using EnumDescriptionAttribute = TelriDor.EnumDescriptionAttribute;

namespace JalviTec.DogClient
{
    internal static class Ext
    {
        public static ResultInfo ToResult(bool condition, string msg)
        {
            // A true condition means failure here: true gives an error result and false a success
            // result, both carrying the same message.
            if (condition)
                return new ResultInfo().ToError(msg);
            return new ResultInfo().ToSuccess(msg);
        }
        /// <summary>
        /// 判断是否成立，如果成立，就抛异常
        /// </summary>
        /// <param name="condition">判断条件</param>
        /// <param name="enumCode">错误枚举</param>
        /// <param name="argsFormat">异常信息中需要填充的信息</param>
        public static void Throw(bool condition, System.Enum enumCode, params string[] argsFormat)
        {
            if (condition)
            {
                // The exception code is the enum field name, or null when the attribute lookup
                // finds no field. The message is the attribute text with argsFormat filled into
                // its placeholders.
                var enumCodeStr = EnumDescriptionAttribute.GetField(enumCode)?.FieldName?.ToString();
                var msgFormat = EnumDescriptionAttribute.GetFieldText(enumCode);
                throw new MessageException(enumCodeStr, string.Format(msgFormat, argsFormat));
            }
        }

        /// <summary>
        /// 判断是否成立，如果成立，就抛异常（自定义）
        /// </summary>
        /// <param name="condition">判断条件</param>
        /// <param name="code">错误码</param>
        /// <param name="msg">错误信息</param>
        /// <param name="argsFormat">异常信息中需要填充的信息</param>
        /// <exception cref="MessageException"/>
        public static void ThrowMsg(bool condition, string code = "ERROR", string msg = "", params string[] argsFormat)
        {
            if (condition)
            {
                // With the defaults the code is "ERROR" and the message is empty. argsFormat fills
                // placeholders in msg, so any braces in msg must be valid format items.
                throw new MessageException(code, string.Format(msg, argsFormat));
            }
        }
    }
}
