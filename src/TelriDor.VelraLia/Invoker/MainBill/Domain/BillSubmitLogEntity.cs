/*
 * Holds two plain data shapes for bill records. Each is made only of settable auto-properties,
 * with no logic or validation, so unset strings stay null and unset ints stay zero.
 */
namespace TelriDor.VelraLia.Invoker.MainBill.Domain
{
    /// <summary>
    /// Each instance describes one App bill's submission. Nothing here keeps SubmitBillStatus
    /// within its documented codes 0 to 3.
    /// </summary>
    public class BillSubmitLogEntity
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public int LoginID { get; set; }

        /// <summary>
        /// App单据ID
        /// </summary>
        public string AppBillID { get; set; }

        /// <summary>
        /// App单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// App单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// App单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 提交服务器的状态,0建单1建单失败(主单)；2建单(明细失败)，3建单成功(主单,明细)
        /// </summary>
        public int SubmitBillStatus { get; set; }

        /// <summary>
        /// 建单时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 注释
        /// </summary>
        public string Comment { get; set; }
    }

    /// <summary>
    /// BillType is an int here but a string in BillSubmitLogEntity, so values cannot be copied
    /// between the two without conversion.
    /// </summary>
    public class SaveOperateLogEntity
    {
        public string OperateType { get; set; }
		public string OperateEID { get; set; }
		public string BillnumberID { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// Dates and NTotalMoney are strings, so any format or numeric check falls to whoever fills
        /// or reads them.
        /// </summary>
        public string BillDate { get; set; }
        public string Draft { get; set; }
        public string RedWord { get; set; }
        public string BID { get; set; }
        public string DealBID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string NTotalMoney { get; set; }
    }
}
