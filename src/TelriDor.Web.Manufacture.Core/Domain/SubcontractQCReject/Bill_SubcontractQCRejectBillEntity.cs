/*
 * Defines two ORM-mapped data classes for a subcontract QC reject bill. The header class maps
 * through TableMapper to "Bill_SubcontractPQIndex", and the detail class maps to
 * "Bill_SubcontractQCRejectBill". Header and detail rows link by the header's BillNumberId and the
 * detail's BillNumberID, both BIGINT. Each detail row also points back to its source QC bill
 * through FromBillNumberID, FromBillID, FromBillType and FromFailBillID. The classes hold no
 * logic, only properties plus ColumnMapper metadata (column name, SQL type, key and identity
 * flags, description). Members marked IsIgnored have no column.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCReject
{
    /// <summary>
    /// 不合格品联络单
    /// </summary>
    [TableMapper("Bill_SubcontractPQIndex", "生产检验主表")]
    [Serializable]
    public class Bill_SubcontractQCRejectBillEntity : IEntity, IModel
    {
        /// <summary>
        /// Creates a header with every property at its C# default: zero numbers, false flags, null
        /// strings, a null Details list and DateTime.MinValue for CreateDate and BillTime.
        /// BillNumberId is the primary key and an identity column, so its value comes from the
        /// database. Quantity columns are NUMERIC(28,8), which allows 20 digits before the point
        /// and 8 after; for example, 12.5 is stored as 12.50000000. IfAudit is an int mapped to
        /// TINYINT, so values must stay in 0–255, and its comment gives 0 for not audited and 1 for
        /// audited. BillDate is a string mapped to a DATETIME column.
        /// </summary>
        public Bill_SubcontractQCRejectBillEntity()
        { }
        /// <summary>
        /// 单据主编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "单据主编号")]
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME", ColumnDescription = "单据日期")]
        public String BillDate { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "单据编号")]
        public String BillCode { get; set; }

        /// <summary>
        /// 委外加工单位ID
        /// </summary>
        [ColumnMapper(ColumnName = "DealBID", ColumnDataType = "INT", ColumnDescription = "委外加工单位ID")]
        public int DealBID { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "职员ID")]
        public int EID { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT", ColumnDescription = "部门ID")]
        public int DID { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT", ColumnDescription = "分支机构ID")]
        public int SID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT", ColumnDescription = "制单人")]
        public int Maker { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT", ColumnDescription = "修改人")]
        public int Reviser { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME", ColumnDescription = "创建时间")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后一次修改时间
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME", ColumnDescription = "最后一次修改时间")]
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        [ColumnMapper(ColumnName = "CheckTime", ColumnDataType = "DATETIME", ColumnDescription = "制单时间")]
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 单据总数量
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "单据总数量")]
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 数量表示产品质检数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 数量表示产品质检数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动总数量")]
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 数量表示产品质检数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格总数量")]
        public decimal FailQty { get; set; }

        /// <summary>
        /// 数量表示产品质检数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动总数量")]
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "说明")]
        public String Explain { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public String Comment { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT", ColumnDescription = "草稿")]
        public bool Draft { get; set; }

        /// <summary>
        /// 是否审核，0未审核，1审核
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT", ColumnDescription = "是否审核")]
        public int IfAudit { get; set; }

        /// <summary>
        /// 单据来源
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT", ColumnDescription = "单据来源")]
        public int ImportType { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME", ColumnDescription = "单据时间")]
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [ColumnMapper(ColumnName = "Auditor", ColumnDataType = "INT", ColumnDescription = "审核人")]
        public int Auditor { get; set; }

        /// <summary>
        /// 是否被下游单据引用，质检回写送检，入库回写质检
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，质检回写送检，入库回写质检")]
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 是否被下游单据引用，拒收写质检
        /// </summary>
        [ColumnMapper(ColumnName = "IsRejectBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，拒收写质检")]
        public bool IsRejectBillRefer { get; set; }


        /// <summary>
        /// The detail rows are not a column; the ORM skips them because of IsIgnored, and the list
        /// is null until it is assigned. Each detail links back to this header through its own
        /// BillNumberID. The detail's BillType is a plain int, while the header uses the BillType
        /// enum.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SubcontractQCRejectBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 附件ID
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public String FileIDList { get; set; }


    }

        /// <summary>
        /// 生产拒收通知单明细
        /// </summary>
        [TableMapper("Bill_SubcontractQCRejectBill", "生产拒收通知单")]
        [Serializable]
        public class Bill_SubcontractQCRejectBillDetailEntity
    {
        /// <summary>
        /// Creates a detail row with default values. ID is an INT identity primary key filled by
        /// the database, and BillNumberID must equal the owning header's BillNumberId.
        /// FromBillNumberID and FromBillID name the source QC bill header and detail, FromBillType
        /// gives its type, and FromFailBillID names the row in that bill's fail-handling grid. Qty
        /// and FloatQty hold the handled amounts; TaskReachQty and TaskReachFloatQty hold amounts
        /// posted by a referencing purchase receipt. ShowOrder sets the display order. __RowIndex
        /// is ignored by the ORM and is never stored.
        /// </summary>
        public Bill_SubcontractQCRejectBillDetailEntity()
        { 
        
        }
        #region 主键+外键
        /// <summary>
        /// ID
        /// </summary>
        [ColumnMapper(ColumnName = "Id", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "编号")]
        public int ID { get; set; }
        /// <summary>
        /// 外键
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "父编号")]
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }
        /// <summary>
        /// 来源单据
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "来源单据主表ID：质检单")]
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:质检单")]
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型:质检单")]
        public int FromBillType { get; set; }
        #endregion

        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks { get; set; }
        /// <summary>
        /// 来源单据不良品处理Grid的Id
        /// </summary>
        [ColumnMapper(ColumnName = "FromFailBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:不良处理Grid的ID")]
        public int FromFailBillID { get; set; }
        /// <summary>
        /// 数量表示产品质检数量
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 数量表示产品质检数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理浮动数量")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 被采购入库引用，采购入库的过账数量
        /// </summary>
        [ColumnMapper(ColumnName = "TaskReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账数量")]
        public decimal TaskReachQty { get; set; }

        /// <summary>
        /// 被采购入库引用，采购入库的过账浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "TaskReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "被采购入库引用，采购入库的过账浮动数量")]
        public decimal TaskReachFloatQty { get; set; }

        /// <summary>
        /// 明细排序号
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT", ColumnDescription = "明细排序值")]
        public int ShowOrder { get; set; }
        /// <summary>
        /// 采购送检单是否被下游订单引用
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游订单引用")]
        public bool IsBillRefer { get; set; }

        #region 创建时处理
        /// <summary>
        /// 序号
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }

        #endregion

    }
}
