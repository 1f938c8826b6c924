/*
 * Data shapes for invoicing against source bills. PaymentToSourceBillEntity holds a source bill's
 * settlement and trading units, staff and department, its uninvoiced amount and its base-currency
 * uninvoiced amount, along with the bill type, ID, code, date and SID carried over from the
 * invoice.
 */
namespace TelriDor.Web.CoreModules.Application.Entitys.PaymentBill
{
    /// <summary>
    /// 依据源单开票表
    /// </summary>
    public class PaymentToSourceBillEntity : IEntity
    {
        public int CID { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int EID { get; set; }
        /// <summary>
        /// 源单业务员
        /// </summary>
        public int SourceEID { get; set; }
        public int DID { get; set; }
        /// <summary>
        /// 源单未开票金额
        /// </summary>
        public decimal UnTotalMoney { get; set; }
        /// <summary>
        /// 源单本币未开票金额
        /// </summary>
        public decimal UnNTotalMoney { get; set; }
        #region To Source 那边需要从发票带过来的字段
        public int BillType { get; set; }
        public int BillNumberID { get; set; }
        public string BillCode { get; set; }
        public string BillDate { get; set; }
        public int SID { get; set; }
        #endregion
        public decimal Rate { get; set; }
        public int Redword { get; set; }
        public int ID { get; set; }
    }
    /// <summary>
    /// 依据源单开票表 索引表
    /// </summary>
    public struct PaymentToSourceBillIndex
    {
        /// <summary>
        /// As a struct, the index is copied on assignment, and a default instance has CID, BID,
        /// DealBID and ID all set to 0.
        /// </summary>
        public int CID { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int ID { get; set; }
    }
}
