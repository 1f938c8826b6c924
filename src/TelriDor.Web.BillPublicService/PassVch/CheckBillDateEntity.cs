namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// Keys used to check a bill's date; BillDate is kept as a string, so its format is whatever
    /// the caller supplies.
    /// </summary>
    public class CheckBillDateEntity : IEntity
    {
        /// <summary>
        /// 单据号ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 帐套ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 分店ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 检测是否整单修改
        /// </summary>
        public bool IsAllModify { get; set; } = false;

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
    }
}
