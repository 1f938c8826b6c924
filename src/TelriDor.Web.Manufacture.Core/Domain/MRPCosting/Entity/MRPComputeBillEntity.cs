/*
 * One source bill row an MRP run starts from, serializable and marked EntityClass(LowerCaseKey =
 * true). It names the bill by four string keys plus a date and type name, then gives the material,
 * unit, required date and quantities.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// 计算依据: a source bill row (sale order, self-made or subcontract plan) the MRP run starts from (Bill_MRPComputeBill)
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MRPComputeBillEntity : IEntity, IDto
    {
        /// <summary>
        /// FromBill keys are strings here and in MRPBuyEntity, so they compare as text.
        /// </summary>
        public string FromBillnumberID { get; set; }
        public string FromBillType { get; set; }
        public string FromBillID { get; set; }
        public string FromBillCode { get; set; }
        public DateTime? FromBillDate { get; set; }
        public string FromBillTypeName { get; set; }
        /// <summary>需求日期</summary>
        public DateTime RequireDate { get; set; }
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        /// <summary>需求量</summary>
        public decimal RequireQty { get; set; }
        public BOMType BOMType { get; set; }
        /// <summary>
        /// A separate non-nullable decimal beside RequireQty; both read as zero when unset.
        /// </summary>
        public decimal Qty { get; set; }
    }
}
