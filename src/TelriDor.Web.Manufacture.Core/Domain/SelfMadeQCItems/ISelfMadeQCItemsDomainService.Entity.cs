/*
 * Defines the two ORM-mapped records of a quality-check report: a header row mapped to
 * Bill_SelfMadePQIndex and detail rows mapped to Bill_SelfMadeQCItemsBill. The header holds its
 * detail list and the user-defined index and detail data as unmapped properties, so the mapper
 * persists only the flat columns. The domain service writes the detail rows in a separate step.
 * The details link back to the header through BillNumberId and BillType, which the save path
 * copies from the header onto every row before writing. Which header columns change on an edit is
 * fixed by the service's update column list, not by this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Caches;

using TelriDor.Repository;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems
{
    #region 生产质检报告主表实体
    /// <summary>
    /// Header record of one report. The save path always sets Draft, CreateDate and BillTime before
    /// writing it, and inserts or updates it depending on BillNumberId.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadePQIndex", "生产检验主表")]
    public class Bill_SelfMadeQCItemsBillEntity : IEntity
    {
        /// <summary>
        /// Leaves Details null, but the detail save calls Details.ForEach, so a caller must assign
        /// a list (possibly empty) before saving.
        /// </summary>
        public Bill_SelfMadeQCItemsBillEntity() { }

        #region 属性
        /// <summary>
        /// Identity key. A value of 0 or less means the bill is new: the save inserts it and stores
        /// the returned value here. Otherwise the row is updated where both BillNumberId and
        /// BillType match.
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", ColumnDescription = "单据主编号", IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberId { get; set; }
        /// <summary>
        /// The validator casts this to the BillType enum for the code and date checks. The save
        /// also copies it onto each detail row as part of their link to this header.
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public Int32 BillType { get; set; }
        /// <summary>
        /// The validator passes this date as a ToShortDateString text to the date check. The save
        /// derives BillTime from it.
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME", ColumnDescription = "单据日期")]
        public DateTime BillDate { get; set; }
        /// <summary>
        /// Checked by the common validator before saving. Which of the two code checks runs depends
        /// on UserConfigSetting.IfBillCode.
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "单据编号")]
        public String BillCode { get; set; }
        /// <summary>
        /// WID, EID, DID and SID are all in the update column list, so edits to them persist. SID
        /// is also passed to the validator's date check.
        /// </summary>
        [ColumnMapper(ColumnName = "WID", ColumnDataType = "INT", ColumnDescription = "车间ID")]
        public Int32 WID { get; set; }
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "职员ID")]
        public Int32 EID { get; set; }
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT", ColumnDescription = "部门ID")]
        public Int32 DID { get; set; }
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT", ColumnDescription = "分支机构ID")]
        public Int32 SID { get; set; }
        /// <summary>
        /// Maker is not in the update column list, so only the value written at insert is stored.
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT", ColumnDescription = "制单人")]
        public Int32 Maker { get; set; }
        [ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT", ColumnDescription = "修改人")]
        public Int32 Reviser { get; set; }
        /// <summary>
        /// Set to DateTime.Now on every save, but the update column list excludes it, so it keeps
        /// the value written at insert.
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME", ColumnDescription = "创建时间")]
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Set only on the update path. A newly inserted bill is written with whatever value the
        /// caller supplied.
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME", ColumnDescription = "最后一次修改时间")]
        public Nullable<DateTime> LastUpdateTime { get; set; }
        [ColumnMapper(ColumnName = "CheckTime", ColumnDataType = "DATETIME", ColumnDescription = "制单时间")]
        public Nullable<DateTime> CheckTime { get; set; }
        /// <summary>
        /// TotalQty is updated on edits. The four quantity totals below are not in the update list,
        /// so they are written only at insert.
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "单据总数量")]
        public decimal TotalQty { get; set; }
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal QualifiedQty { get; set; }
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动总数量")]
        public decimal QualifiedFloatQty { get; set; }
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格总数量")]
        public decimal FailQty { get; set; }
        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动总数量")]
        public decimal FailFloatQty { get; set; }
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "说明")]
        public String Explain { get; set; }
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public String Comment { get; set; }
        /// <summary>
        /// Always forced to true by the save before either the insert or the update.
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT", ColumnDescription = "草稿")]
        public Boolean Draft { get; set; }
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT", ColumnDescription = "是否审核")]
        public Int32 IfAudit { get; set; }
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT", ColumnDescription = "单据来源")]
        public Int32 ImportType { get; set; }
        /// <summary>
        /// Recomputed from BillDate through ToDayAppendNowTime on every save, so a value set by the
        /// caller is overwritten.
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME", ColumnDescription = "单据时间")]
        public DateTime BillTime { get; set; }
        [ColumnMapper(ColumnName = "Auditor", ColumnDataType = "INT", ColumnDescription = "审核人")]
        public Int32 Auditor { get; set; }
        /// <summary>
        /// When the header's FromBillID is above zero, these three source fields are copied onto
        /// detail rows whose own FromBillID is zero or less.
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "来源单据编号")]
        public Int64 FromBillNumberID { get; set; }
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型")]
        public Int32 FromBillType { get; set; }
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据ID")]
        public Int64 FromBillID { get; set; }
        #endregion

        /// <summary>
        /// Not a column. The detail save updates rows with ID above 0 and inserts rows with ID 0 or
        /// less. It then deletes any stored row of this bill whose ID is missing from the list, so
        /// an empty list removes all stored details.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SelfMadeQCItemsBillDetailEntity> Details { get; set; }

        /// <summary>
        /// This and UserDefineDetail are marked ignored, so the mapper never reads or writes them
        /// as columns of the header table.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
    #endregion


    #region 生产质检报告明细实体
    /// <summary>
    /// 生产质检报告明细实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeQCItemsBill", "生产质检报告明细")]
    public class Bill_SelfMadeQCItemsBillDetailEntity : IEntity
    {
        /// <summary>
        /// BillNumberId and BillType on each row are overwritten from the header during the save,
        /// so values set here by a caller do not persist.
        /// </summary>
        public Bill_SelfMadeQCItemsBillDetailEntity() { }

        #region 属性
        /// <summary>
        /// ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "BIGINT", ColumnDescription = "编号", IsPrimaryKey = true, IsIdentity = true)]
        public Int64 ID { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", ColumnDescription = "单据编号")]
        public Int64 BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public Int32 BillType { get; set; }

        /// <summary>
        /// 可能是完工验收单的明细，也可能是生产质检单的
        /// </summary>
        [ColumnMapper(ColumnName = "BillId", ColumnDataType = "BIGINT", ColumnDescription = "单据明细ID 可能是完工验收单的明细，也可能是生产质检单的")]
        public Int64 BillId { get; set; }
        /// <summary>
        /// 质检项目ID
        /// </summary>
        [ColumnMapper(ColumnName = "PQID", ColumnDataType = "INT", ColumnDescription = "质检项目ID")]
        public Int32 PQID { get; set; }
        /// <summary>
        /// 质检人
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "BIGINT")]
        public Int32 EID { get; set; }
        /// <summary>
        /// 质检部门
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "BIGINT", ColumnDescription = "质检部门")]
        public Int32 DID { get; set; }
        /// <summary>
        /// 质检合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格数量")]
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 质检合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动数量")]
        public decimal QualifiedFloatQty { get; set; }
        /// <summary>
        /// 不合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格数量")]
        public decimal FailQty { get; set; }
        /// <summary>
        /// 不合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动数量")]
        public decimal FailFloatQty { get; set; }
        /// <summary>
        /// 质检合计数量=质检合格数量+不合格数量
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
        public Int64 FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据明细ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT")]
        public Int64 FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT")]
        public Int32 FromBillType { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public Int32 ShowOrder { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "备注")]
        public String Remarks { get; set; }
        /// <summary>
        /// 不合格原因
        /// </summary>
        [ColumnMapper(ColumnName = "FailResult", ColumnDataType = "NVARCHAR(2000)", ColumnDescription = "不合格原因")]
        public String FailResult { get; set; }
        /// <summary>
        /// 关联ID
        /// </summary>
        [ColumnMapper(ColumnName = "RelativeRowID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "关联ID")]
        public String RelativeRowID { get; set; }
        #endregion
    }
    #endregion
}
