/*
 * Maps the Bill_SubcontractQCFailBill table through JalviTec.ORM attributes and holds only data.
 * Each row is one handling scheme for the failed part of a QC detail row. Billid links the row to
 * that detail row's ID, so several rows here can share one Billid, and FailType picks how the
 * quantity is handled.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 委外质检不合格处理方案明细表
    /// 一张质检商品明细可能对应多条不合格的处理方案
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractQCFailBill", "委外质检不合格处理方案明细表 一张质检商品明细可能对应多条不合格的处理方案")]
    public class Bill_SubcontractQCFailBillEntity
    {
        #region Properties
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", ColumnDescription = "单据编号")]
        public long BillNumberId { get; set; }
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }
        [ColumnMapper(ColumnName = "Billid", ColumnDataType = "BIGINT", ColumnDescription = "质检明细ID")]
        public long Billid { get; set; }
        /// <summary>
        /// Here the key is INT and maps to int, while the QC detail table's key is BIGINT and long.
        /// Per its description, the reject table's FromFailBillID refers to this database-generated
        /// value.
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "自增ID")]
        public int ID { get; set; }
        /// <summary>
        /// Qty, FloatUID, FloatQty and FloatUnitRate give the handled amount in base and floating
        /// units, plus the conversion rate between them.
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理数量")]
        public decimal Qty { get; set; }
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT", ColumnDescription = "浮动换算单位")]
        public int FloatUID { get; set; }
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理浮动数量")]
        public decimal FloatQty { get; set; }
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "数量基本单位浮动换算率")]
        public decimal FloatUnitRate { get; set; }
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// Plain int. Per its description, 0 is reject and 1 is concession acceptance, and no other
        /// value is given a meaning.
        /// </summary>
        [ColumnMapper(ColumnName = "FailType", ColumnDataType = "INT", ColumnDescription = "处理方式 0=拒收，1=让步接收")]
        public int FailType { get; set; }
        /// <summary>
        /// Stored with 8 decimal places, so a discount such as 0.95 is kept exactly.
        /// </summary>
        [ColumnMapper(ColumnName = "Discount", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "折扣")]
        public decimal Discount { get; set; }
        [ColumnMapper(ColumnName = "FailResult", ColumnDataType = "NVARCHAR(2000)", ColumnDescription = "不合格原因")]
        public string FailResult { get; set; }
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "备注")]
        public string Remarks { get; set; }
        /// <summary>
        /// The Refer and Reach pairs count the draft and posted quantities of this scheme that the
        /// completion receipt quotes, in base and floating units.
        /// </summary>
        [ColumnMapper(ColumnName = "ReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的的草稿数量")]
        public decimal ReferQty { get; set; }
        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的的过账数量")]
        public decimal ReachQty { get; set; }
        [ColumnMapper(ColumnName = "ReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的的草稿浮动数量")]
        public decimal ReferFloatQty { get; set; }
        [ColumnMapper(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的的过账浮动数量")]
        public decimal ReachFloatQty { get; set; }
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }
        [ColumnMapper(ColumnName = "RelativeRowID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "关联ID")]
        public string RelativeRowID { get; set; }
        /// <summary>
        /// Per its description, this flag covers references from both the completion receipt and
        /// the reject side.
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，完工入库单、拒收")]
        public bool IsBillRefer { get; set; }

        #endregion Properties
    }
}
