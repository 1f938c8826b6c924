/*
 * Data model for an allot bill header and its detail lines. AllotBillEntity holds header fields,
 * audit and posting metadata, reversal and write-off state, the detail list and user-defined data
 * package entries. AllotBillDetailEntity holds one line: quantities in three units with their
 * received, refund and verify counterparts, prices, totals, cargo ids and a link to another allot
 * bill line. Both are property bags with no logic; only Period, ImportType and the two skip flags
 * have explicit defaults.
 */
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    public class AllotBillEntity
    {
        public long BillNumberId { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int EID { get; set; }

        public long AllotAccepterID { get; set; }

        public int KInID { get; set; }

        public int KOutID { get; set; }

        public int DID { get; set; }

        public int SID { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public bool IfCargo { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; } = 0;

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// In the allot-back validator, a nonzero RedWord on an index row marks a reversed bill,
        /// and detail queries keep only rows with RedWord=0.
        /// </summary>
        public int RedWord { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int ModifyAuditBill { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// Details has no default and stays null until it is assigned.
        /// </summary>
        public List<AllotBillDetailEntity> Details { get; set; }

        //数据包信息
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// Neither user-defined property has a default, so both are null unless a caller sets them.
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        public int ImportType { get; set; } = -999;

        public bool SkipVirtualStock { get; set; } = false;//是否跳过虚拟库存限制
        public bool SkipCostPrice { get; set; } = false;//是否跳过自动计算成本

        public string FileIDList { get; set; }//附件ID列表
    }

    public class AllotBillDetailEntity
    {
        /// <summary>
        /// Same name as the row index that the allot-back validator adds 1 to when it names a line
        /// in messages.
        /// </summary>
        public int __RowIndex { get; set; }

        public long BillNumberId { get; set; }

        public string Remarks { get; set; }

        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int ID { get; set; }

        public decimal InputCostPrice { get; set; }

        public int GoodsOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// Qty is the base-unit quantity, alongside MQty and the float-unit FloatQty, each with its
        /// own rate and message fields below.
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// The received, refund, verify and reach quantities are nullable, so null means not
        /// supplied rather than zero, and any code reading them must handle null.
        /// </summary>
        public decimal? ReceiveQty { get; set; }

        public decimal? RefundQty { get; set; }

        public decimal? VerifyQty { get; set; }

        public decimal? ReachAllotQty { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public decimal CostPrice { get; set; }

        public decimal CostTotal { get; set; }

        public bool IsBaseUnitID { get; set; }

        public int UID { get; set; }

        public int MUID { get; set; }

        public decimal MQty { get; set; }

        public decimal? ReceiveMQty { get; set; }

        public decimal? RefundMQty { get; set; }

        public decimal? VerifyMQty { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal MPrice { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }

        public decimal? ReceiveFloatQty { get; set; }

        public decimal? RefundFloatQty { get; set; }

        public decimal? VerifyFloatQty { get; set; }

        public int InCargoID { get; set; }

        public int RedWord { get; set; }

        public int OutCargoID { get; set; }

        public int ItemID { get; set; }

        /// <summary>
        /// AllotBillNumberID and AllotBillID point to a bill and line of another allot bill, in the
        /// same way that the allot-back detail's Move fields point to its source.
        /// </summary>
        public int AllotBillNumberID { get; set; }

        public int AllotBillID { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int KInID { get; set; }

        public int KOutID { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }
    }
}
