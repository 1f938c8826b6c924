using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    /// <summary>
    /// Fee line of a price-response bill, mapped to Bill_PriceResponseFeeBill. It links to its
    /// header through BillNumberID, and TotalFee and NTotalFee hold the bill-currency and
    /// base-currency amounts.
    /// </summary>
    [TableMapper("Bill_PriceResponseFeeBill")]
    public class PriceResponseFeeDetailEntity : IDto, IEntity
    {
        /// <summary>
        /// No key attribute is declared here, unlike the header's identity column, so how this
        /// value is assigned depends on the table and the code that saves it.
        /// </summary>
        public long FeeDetailID { get; set; }

        /// <summary>
        /// 单据流水号ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// Kept apart from BillNumberID; neither value is derived from the other in this class.
        /// </summary>
        public long BillID { get; set; }

        /// <summary>
        /// 收费方式
        /// </summary>
        public int FeeAID { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalFee { get; set; }


        /// <summary>
        /// 本位币总额
        /// </summary>
        public decimal NTotalFee { get; set; }

        /// <summary>
        /// 正式数据/数据中心返还序号
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex { get; set; }
    }
}
