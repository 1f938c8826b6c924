using Ac.Business.Core.Bill;
using Galbenia.Web.Exceptions;

namespace System
{
    /// <summary>
    /// 业务校验：条件不满足时抛出提示给用户的异常（MessageException），中止当前操作
    /// </summary>
    public static class CustomError
    {
        /// <summary>
        /// condition 成立时以 message 中止
        /// </summary>
        public static void Check(bool condition, string message)
        {
            if (condition)
                throw new MessageException(message);
        }

        /// <summary>
        /// 校验结果有错误信息（非空）时以该信息中止；BasicVerify 通过时返回 null
        /// </summary>
        public static void Check(string message)
        {
            Check(!string.IsNullOrEmpty(message), message);
        }

        /// <summary>
        /// 当前账套没有设置会计期间时中止，提示先设置期间
        /// </summary>
        public static void NoPeriodInformationPrompt()
        {
            Check(!PeriodService.HasPeriodInfo(), "当前账套未设置会计期间，请先设置会计期间！");
        }
    }
}
