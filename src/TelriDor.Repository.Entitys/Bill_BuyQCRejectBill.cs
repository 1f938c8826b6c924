/*
 * Maps one row of Bill_BuyQCRejectBill, a purchase rejection notice line, with the same
 * TableMapper and ColumnMapper pattern and no logic. A row points to its source through the
 * FromBillNumberID, FromBillID and FromBillType trio, and to a defect-handling grid row through
 * FromFailBillID. Qty and FloatQty hold the handled amount, and the OrderReach pair and
 * IsBillRefer record use by downstream bills.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 实体类 Bill_BuyQCRejectBill 存放所有属性
    /// </summary>
    [Serializable]
    [TableMapper("Bill_BuyQCRejectBill", "采购拒收通知单")]
    public class Bill_BuyQCRejectBill
    {
        /// <summary>
        /// Leaves every property at its default: 0, false or null.
        /// </summary>
        public Bill_BuyQCRejectBill() { }


        /// <summary>
        /// Spelled Id here but ID in Bill_BuyQCBill, and BillNumberID here but BillNumberId there.
        /// Reflection or string lookups must use each spelling as written.
        /// </summary>
        [ColumnMapper(ColumnName = "Id", ColumnDataType = "INT", ColumnDescription = "编号", IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "长整型", ColumnDescription = "父编号")]
        public long BillNumberID { get; set; }

        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }

        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "来源单据主表ID：送检单")]
        public long FromBillNumberID { get; set; }

        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:质检单")]
        public int FromBillID { get; set; }

        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型:质检单")]
        public int FromBillType { get; set; }      

        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks { get; set; }

        /// <summary>
        /// 来源单据明细ID:不良处理Grid的ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromFailBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:不良处理Grid的ID")]
        public int FromFailBillID { get; set; }

        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理数量")]
        public decimal Qty { get; set; }

        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理浮动数量")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// The OrderReach pair holds posted inbound quantities that drew on this line, in the same
        /// NUMERIC(28,8) precision as Qty.
        /// </summary>
        [ColumnMapper(ColumnName = "OrderReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账数量")]
        public decimal OrderReachQty { get; set; }

        [ColumnMapper(ColumnName = "OrderReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账浮动数量")]
        public decimal OrderReachFloatQty { get; set; }

        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT", ColumnDescription = "明细排序值")]
        public int ShowOrder { get; set; }

        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游订单引用")]
        public bool IsBillRefer { get; set; }
    }

}
