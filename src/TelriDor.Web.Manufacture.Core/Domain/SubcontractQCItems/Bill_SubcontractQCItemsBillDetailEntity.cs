/*
 * Maps one inspection-item row of a subcontract production QC bill onto table
 * Bill_SubcontractQCItemsBill through JalviTec.ORM attributes. TableMapper names the table, and
 * each ColumnMapper gives a column's name, its SQL type and, for most properties, a description.
 * ID is the identity primary key, so the database assigns it on insert. Rows are tied to a header
 * bill through BillNumberId and BillType, and the header entity in this namespace holds them as
 * its Details list. Quantities come as qualified, failed and total values, each with a float
 * counterpart, all stored as NUMERIC(28,8), which keeps eight decimal places; nothing here
 * computes or cross-checks any of them.
 */
using System;
using TelriDor;

using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems
{ 
    /// <summary>
    /// 生产检验项目明细
    /// </summary>
    [TableMapper(TableName = "Bill_SubcontractQCItemsBill", Description = "生产质检报告明细")]
    [Serializable]
    public class Bill_SubcontractQCItemsBillDetailEntity : IEntity, IModel
    {

        /// <summary>
        /// Leaves every property at its default. ID, BillNumberId, PQID, EID, DID and the
        /// source-bill identifiers start at zero, every quantity starts at 0m, and Remarks,
        /// FailResult and RelativeRowID start null. A zero FromBillNumberID or FromBillID therefore
        /// looks the same as one that was never assigned, and the string columns stay null unless
        /// they are set. Because there is no other constructor, a row is built by setting its
        /// properties after construction, for example with an object initializer.
        /// </summary>
        public Bill_SubcontractQCItemsBillDetailEntity()
        {

        }


        /// <summary>
        /// 编号
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "BIGINT", IsIdentity = true, IsPrimaryKey = true, ColumnDescription = "编号")]
        public long ID { get; set; }


        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", ColumnDescription = "单据编号")]
        public long BillNumberId { get; set; }


        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }


        /// <summary>
        /// 单据明细ID 可能是完工验收单的明细，也可能是生产质检单的
        /// </summary>
        [ColumnMapper(ColumnName = "BillId", ColumnDataType = "BIGINT", ColumnDescription = "单据明细ID 可能是完工验收单的明细，也可能是生产质检单的")]
        public long BillId { get; set; }

        /// <summary>
        /// 质检项目ID
        /// </summary>
        [ColumnMapper(ColumnName = "PQID", ColumnDataType = "INT", ColumnDescription = "质检项目ID")]
        public int PQID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "BIGINT")]
        public int EID { get; set; }

        /// <summary>
        /// 质检部门ID
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "BIGINT", ColumnDescription = "质检部门")]
        public int DID { get; set; }

        /// <summary>
        /// 基本单位合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格数量")]
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 基本单位质检合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动数量")]
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 基本单位不合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格数量")]
        public decimal FailQty { get; set; }

        /// <summary>
        /// 基本单位不合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动数量")]
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 质检合计数量
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检合计数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 质检合计浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检合计浮动数量")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT")]
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据分录ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT")]
        public long FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT")]
        public int FromBillType { get; set; }

        /// <summary>
        ///  排序号
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }

        /// <summary>
        ///  备注
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "备注")]
        public string Remarks { get; set; }

        /// <summary>
        /// 不合格原因
        /// </summary>
        [ColumnMapper(ColumnName = "FailResult", ColumnDataType = "NVARCHAR(2000)", ColumnDescription = "不合格原因")]
        public string FailResult { get; set; }

        /// <summary>
        /// 关联ID
        /// </summary>
        [ColumnMapper(ColumnName = "RelativeRowID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "关联ID")]
        public string RelativeRowID { get; set; }
    } 
}
