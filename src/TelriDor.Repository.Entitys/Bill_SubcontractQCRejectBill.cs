/*
 * Maps the Bill_SubcontractQCRejectBill table, the detail of a subcontract rejection notice,
 * through JalviTec.ORM attributes; the class only carries data. Its From columns tie each row back
 * to the QC bill header, detail row and bill type. FromFailBillID ties it to the fail-handling row
 * it came from.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 委外完工拒收通知单
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractQCRejectBill", "委外完工拒收通知单")]
    public class Bill_SubcontractQCRejectBill
    {
        #region Properties
        /// <summary>
        /// Identity key generated by the database; BillNumberID and BillType name the header notice
        /// that owns the row.
        /// </summary>
        [ColumnMapper(ColumnName = "Id", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "编号")]
        public int Id { get; set; }
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "INT", ColumnDescription = "单据主编号")]
        public int BillNumberID { get; set; }
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "INT", ColumnDescription = "来源单据主表ID：质检单")]
        public int FromBillNumberID { get; set; }
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:质检单")]
        public int FromBillID { get; set; }
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型:质检单")]
        public int FromBillType { get; set; }
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks { get; set; }
        /// <summary>
        /// Unlike the other From fields, this one points at a row of the fail-handling table, per
        /// its description.
        /// </summary>
        [ColumnMapper(ColumnName = "FromFailBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:不良处理Grid的ID")]
        public int FromFailBillID { get; set; }
        /// <summary>
        /// Qty and FloatQty hold the rejected amount in base and floating units. This table has no
        /// unit id or conversion rate column beside them.
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理数量")]
        public decimal Qty { get; set; }
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理浮动数量")]
        public decimal FloatQty { get; set; }
        /// <summary>
        /// Per their descriptions, this pair records the posted base and floating quantities of a
        /// purchase receipt that quotes this row.
        /// </summary>
        [ColumnMapper(ColumnName = "TaskReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账数量")]
        public decimal TaskReachQty { get; set; }
        [ColumnMapper(ColumnName = "TaskReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账浮动数量")]
        public decimal TaskReachFloatQty { get; set; }
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT", ColumnDescription = "明细排序值")]
        public int ShowOrder { get; set; }
        /// <summary>
        /// BIT flag mapped to bool for whether a downstream bill quotes this row.
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游订单引用")]
        public bool IsBillRefer { get; set; }

        #endregion Properties
    }
}
