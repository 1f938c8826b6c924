namespace TelriDor.Web.ReportModules.Common.Dtos
{
    /// <summary>
    /// The members have no explicit values, so they are numbered 0, 1, 2 in the order shown.
    /// </summary>
    public enum BillOutputStatus
    {
        /// <summary>
        /// 概览
        /// </summary>
        Overview,

        /// <summary>
        /// 成功
        /// </summary>
        Success,

        /// <summary>
        /// 失败
        /// </summary>
        Fail
    }
}
