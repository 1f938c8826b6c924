/*
 * Maps one detail row of the production rejection notice to the Bill_SelfMadeQCRejectBill table
 * through the ColumnMapper attributes, with one instance for each line in a
 * Bill_SelfMadeQCRejectBillEntity's Details. Each row points back to a production QC fail record
 * through FromBillNumberID, FromBillType and FromFailBillID. The reject validator joins these
 * three into one key to find that record, then requires Qty to equal the record's quantity.
 * __RowIndex is marked IsIgnored, so it never becomes a column. The validator adds one to it to
 * name the row in error messages, so index 0 is reported as row 1.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCReject
{
    /// <summary>
    /// Serializable lets these rows be serialized as part of the parent entity's Details list,
    /// which is also marked Serializable.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeQCRejectBill", "生产拒收通知单")]
    public class Bill_SelfMadeQCRejectBillDetailEntity
    {
        #region model
        /// <summary>
        /// Identity primary key, so the database generates the value on insert rather than taking
        /// it from the row.
        /// </summary>
        [ColumnMapper(ColumnName = "Id", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "编号")]
        public int ID
        {
            set;
            get;
        }
        /// <summary>
        /// 父编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "父编号")]
        public long BillNumberID
        {
            set;
            get;
        }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType
        {
            set;
            get;
        }
        /// <summary>
        /// 来源单据主表ID：质检单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "来源单据主表ID：质检单")]
        public long FromBillNumberID
        {
            // First part of the validator's lookup key
            // "{FromBillNumberID}_{FromBillType}_{FromFailBillID}"; a row is rejected unless all
            // three values together match an existing fail record.
            set;
            get;
        }
        /// <summary>
        /// 来源单据明细ID:质检单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:质检单")]
        public int FromBillID
        {
            set;
            get;
        }
        /// <summary>
        /// 来源单据类型:质检单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型:质检单")]
        public int FromBillType
        {
            set;
            get;
        }
        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks
        {
            set;
            get;
        }
        /// <summary>
        /// 来源单据明细ID:不良处理Grid的ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromFailBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:不良处理Grid的ID")]
        public int FromFailBillID
        {
            // Matched against the fail record's own ID; FromBillID plays no part in the rejection
            // validation.
            set;
            get;
        }
        /// <summary>
        /// 处理数量
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理数量")]
        public decimal Qty
        {
            // Must equal the referenced fail record's Qty exactly; decimal equality ignores
            // trailing zeros, so 5 against 5.00000000 passes while 4.99999999 against 5 is
            // rejected.
            set;
            get;
        }
        /// <summary>
        /// 处理浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理浮动数量")]
        public decimal FloatQty
        {
            set;
            get;
        }

        /// <summary>
        /// 被采购入库引用，采购入库的过账数量
        /// </summary>
        [ColumnMapper(ColumnName = "TaskReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账数量")]
        public decimal TaskReachQty
        {
            set;
            get;
        }
        /// <summary>
        /// 被采购入库引用，采购入库的过账浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "TaskReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账浮动数量")]
        public decimal TaskReachFloatQty
        {
            set;
            get;
        }
        /// <summary>
        /// 明细排序值
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT", ColumnDescription = "明细排序值")]
        public int ShowOrder
        {
            set;
            get;
        }
        /// <summary>
        /// 是否被下游订单引用
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游订单引用")]
        public bool IsBillRefer
        {
            set;
            get;
        }
        /// <summary>
        /// 商品索引
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }
        #endregion

    }
}
