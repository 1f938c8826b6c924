/*
 * Holds the header of a production QC rejection bill, mapped to the Bill_SelfMadePQIndex table.
 * Its detail rows are carried in Details and its uploaded file IDs in FileIDList, and both are
 * marked IsIgnored, so the ORM maps neither of them to a column. The reject validator reads
 * BillNumberId, BillType and BillCode for the duplicate-code check, and SID, BillDate and Draft
 * for the opening-date check. It then walks Details to match each row to its QC fail record. All
 * quantity totals are NUMERIC(28,8), which keeps eight decimal places.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCReject
{
    /// <summary>
    /// Serializable covers the whole object graph, so the Details rows are also marked
    /// Serializable.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadePQIndex", "生产检验主表")]
    public class Bill_SelfMadeQCRejectBillEntity : IEntity, IModel
    {

        #region model
        /// <summary>
        /// 单据主编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "单据主编号")]
        public long BillNumberId
        {
            // Identity key generated by the database; the validator passes it together with
            // BillCode to whichever duplicate-code check runs.
            set;
            get;
        }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public BillType BillType
        {
            // Stored in an INT column; the same value goes to the bill-code checks and to the
            // opening-date check.
            set;
            get;
        }
        /// <summary>
        /// 单据日期
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME", ColumnDescription = "单据日期")]
        public string BillDate
        {
            // Held as a string although the column is DATETIME, and handed to the opening-date
            // check in that string form, whereas BillTime and CreateDate are typed DateTime.
            set;
            get;
        }
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "单据编号")]
        public string BillCode
        {
            // Checked for repeats only when UserConfigSetting.BillCodeAllowRepeat is false; the
            // AlertBillCodeRepeat and IfBillCode settings then decide which check runs.
            set;
            get;
        }
        /// <summary>
        /// 车间ID
        /// </summary>
        [ColumnMapper(ColumnName = "WID", ColumnDataType = "INT", ColumnDescription = "车间ID")]
        public int WID
        {
            set;
            get;
        }
        /// <summary>
        /// 职员ID
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "职员ID")]
        public int EID
        {
            set;
            get;
        }
        /// <summary>
        /// 部门ID
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT", ColumnDescription = "部门ID")]
        public int DID
        {
            set;
            get;
        }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT", ColumnDescription = "分支机构ID")]
        public int SID
        {
            // Handed to the opening-date check along with BillDate and Draft.
            set;
            get;
        }
        /// <summary>
        /// 制单人
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT", ColumnDescription = "制单人")]
        public int Maker
        {
            set;
            get;
        }
        /// <summary>
        /// 修改人
        /// </summary>
        [ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT", ColumnDescription = "修改人")]
        public int Reviser
        {
            set;
            get;
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME", ColumnDescription = "创建时间")]
        public DateTime CreateDate
        {
            set;
            get;
        }
        /// <summary>
        /// 最后一次修改时间
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME", ColumnDescription = "最后一次修改时间")]
        public DateTime? LastUpdateTime
        {
            // Nullable so the column can stay empty, unlike CreateDate, which as a plain DateTime
            // always carries a value.
            set;
            get;
        }
        /// <summary>
        /// 制单时间
        /// </summary>
        [ColumnMapper(ColumnName = "CheckTime", ColumnDataType = "DATETIME", ColumnDescription = "制单时间")]
        public DateTime? CheckTime
        {
            set;
            get;
        }
        /// <summary>
        /// 单据总数量
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "单据总数量")]
        public decimal TotalQty
        {
            // NUMERIC(28,8) allows up to 20 digits before the point and 8 after, so 12.5 is stored
            // as 12.50000000.
            set;
            get;
        }
        /// <summary>
        /// 基本单位质检合格总数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal QualifiedQty
        {
            set;
            get;
        }
        /// <summary>
        /// 基本单位质检合格浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动总数量")]
        public decimal QualifiedFloatQty
        {
            set;
            get;
        }
        /// <summary>
        /// 基本单位不合格总数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格总数量")]
        public decimal FailQty
        {
            set;
            get;
        }
        /// <summary>
        /// 基本单位不合格浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动总数量")]
        public decimal FailFloatQty
        {
            set;
            get;
        }
        /// <summary>
        /// 说明
        /// </summary>
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "说明")]
        public string Explain
        {
            set;
            get;
        }
        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Comment
        {
            set;
            get;
        }
        /// <summary>
        /// 草稿
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT", ColumnDescription = "草稿")]
        public bool Draft
        {
            set;
            get;
        }
        /// <summary>
        /// 是否审核
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT", ColumnDescription = "是否审核")]
        public int IfAudit
        {
            // Declared int but stored in a TINYINT column, which holds only 0 to 255.
            set;
            get;
        }
        /// <summary>
        /// 单据来源
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT", ColumnDescription = "单据来源")]
        public int ImportType
        {
            set;
            get;
        }
        /// <summary>
        /// 单据时间
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME", ColumnDescription = "单据时间")]
        public DateTime BillTime
        {
            set;
            get;
        }
        /// <summary>
        /// 审核人
        /// </summary>
        [ColumnMapper(ColumnName = "Auditor", ColumnDataType = "INT", ColumnDescription = "审核人")]
        public int Auditor
        {
            set;
            get;
        }
       
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，质检回写送检，入库回写质检")]
        public bool IsBillRefer
        {
            // Two separate reference flags: per their column descriptions, IsBillRefer covers the
            // QC and inbound write-backs and IsRejectBillRefer covers the rejection write-back.
            get;
            set;
        }

        [ColumnMapper(ColumnName = "IsRejectBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，拒收写质检")]
        public bool IsRejectBillRefer
        {
            get;
            set;
        }
        #endregion

        #region 扩展属性


        /// <summary>
        /// 明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SelfMadeQCRejectBillDetailEntity> Details
        {
            // Not a column; the reject validator calls Select on this list and loops over it, so
            // it has to be set before validation, and an empty list passes the detail check with
            // no rows checked.
            get; set;
        }
        /// <summary>
        /// 文件管理上传返回文件ID，多个以“；”分割，如：A；B
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string FileIDList
        {
            // Not a column; the separator is the full-width semicolon "；" rather than ";", so
            // splitting has to use that character.
            get;
            set;
        }

        #endregion
    }
}
