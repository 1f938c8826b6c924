/*
 * Data holder mapped to the Bill_SubcontractTaskBill_Product table. Each row carries its own bill
 * keys and a set of From* identifiers for another bill line. It also holds quantity and unit
 * fields, optional start and end dates, and a block of nullable price and amount fields. The
 * remaining fields are reference flags, price-source settings and task hours. SubcontractType
 * starts at 1 and the reference flags start at false; every other property keeps its type default
 * until set.
 */
using TelriDor;
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractTask
{
    /// <summary>
    /// Serializable and an IEntity. The empty constructor leaves every property at its initializer
    /// or type default.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractTaskBill_Product")]
    public class Bill_SubcontractTaskBill_Product_Entity : IEntity
    {
        public Bill_SubcontractTaskBill_Product_Entity()
        {
        }

        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public long ID { get; set; }

        public int SID { get; set; }

        public int DealBID { get; set; }

        public int PID { get; set; }

        public int ItemID { get; set; }

        public string GoodsNumber { get; set; }

        public decimal Qty { get; set; }

        public int UID { get; set; }

        /// <summary>
        /// 委外类型
        /// </summary>
        public int SubcontractType { get; set; } = 1;

        /// <summary>
        /// StartDate and EndDate are nullable, so a line may carry no dates at all.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// FromBillNumberId, FromBillType and FromBillID are the same three kinds of key this row
        /// has for itself. FromBillID is an int here, while this row's own ID is a long.
        /// </summary>
        public long FromBillNumberId { get; set; }

        public int FromBillType { get; set; }

        public int FromBillID { get; set; }

        /// <summary>
        /// 是否基础单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动单位的换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位的数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 客户标识
        /// </summary>
        public int ClientBID { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 相关生产行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// Every money field from Discount through NMTaxPrice, including Tax above, is a nullable
        /// decimal. An amount that was never supplied therefore stays null instead of 0, and
        /// readers must handle null. Qty, TaskTime and PQRatio are non-nullable and read as 0 when
        /// unset.
        /// </summary>
        public decimal? Discount { get; set; }

        public decimal? DiscountTotal { get; set; }

        public decimal? NDiscountTotal { get; set; }

        public decimal? TaxTotal { get; set; }

        public decimal? NTaxTotal { get; set; }

        public decimal? Total { get; set; }

        public decimal? NTotal { get; set; }

        public decimal? TaxMoney { get; set; }

        public decimal? NTaxMoney { get; set; }

        public decimal? Price { get; set; }

        public decimal? NPrice { get; set; }

        public decimal? MPrice { get; set; }

        public decimal? NMPrice { get; set; }

        public decimal? DiscountPrice { get; set; }

        public decimal? MDiscountPrice { get; set; }

        public decimal? NDiscountPrice { get; set; }

        public decimal? NMDiscountPrice { get; set; }

        public decimal? TaxPrice { get; set; }

        public decimal? MTaxPrice { get; set; }

        public decimal? NTaxPrice { get; set; }

        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// 任务工时
        /// </summary>
        public decimal TaskTime { get; set; }

        /// <summary>
        /// 入库行是否完
        /// </summary>
        public bool IsReceive { get; set; }

        /// <summary>
        /// 入库行是否已被参照
        /// </summary>
        public bool IsReceiveRefer { get; set; } = false;

        /// <summary>
        /// 出库行是否已被出库
        /// </summary>
        public bool IsMaterialRefer { get; set; } = false;

        /// <summary>
        /// 退库行是否已被参照
        /// </summary>
        public bool IsMaterialBackRefer { get; set; } = false;

        /// <summary>
        /// 完工类型
        /// </summary>
        public string FinishType { get; set; }

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 价格取值类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 价格取值比例
        /// </summary>
        public decimal PQRatio { get; set; }
    }
}
