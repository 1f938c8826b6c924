namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// Only Success is non-negative. Every other state is negative, including ValidatorError (-3),
    /// even though its summary describes a success.
    /// </summary>
    public enum BillHandleState
    {
        /// <summary>
        /// 成功，这个是最高级别的成功状态，所有的状态如果出现问题就抛异常。
        /// </summary>
        Success = 0,

        /// <summary>
        /// 异常
        /// </summary>
        Error = -1,

        /// <summary>
        /// 未完成
        /// </summary>
        NotFinished = -2,
        /// <summary>
        /// 异常中断
        /// </summary>
        Exception = -99999,
        /// <summary>
        /// 系统校验错误，主要是那些成功但是不推荐执行其它任务的
        /// </summary>
        ValidatorError = -3
    }
}
