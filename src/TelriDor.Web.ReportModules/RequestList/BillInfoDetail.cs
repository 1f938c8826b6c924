namespace TelriDor.Web.ReportModules.RequestList
{
    /// <summary>
    /// 单据信息
    /// </summary>
    public class BillInfoDetail
    {
        /// <summary>
        /// 单据序号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
    }
}
