namespace TelriDor.Web.Models
{
    /// <summary>
    /// 质检不合格处理方式（质检单不合格明细的 FailType）
    /// </summary>
    public enum QCFailType
    {
        /// <summary>
        /// 不合格，退货（FailType 0）
        /// </summary>
        UnQuanlified = 0,

        /// <summary>
        /// 让步接收（FailType 1）
        /// </summary>
        Concession = 1,

        /// <summary>
        /// 报废（FailType 2）
        /// </summary>
        Scrap = 2,
    }
}
