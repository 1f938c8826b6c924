/*
 * Entity that maps a production inspection bill header onto the table "Bill_SelfMadePQIndex"
 * through the TableMapper attribute, with a ColumnMapper attribute on each scalar property naming
 * its column and SQL type. BillNumberId is marked as the identity primary key. Quantity totals are
 * decimals, matching their NUMERIC(28,8) columns, and IfAudit is an int stored as TINYINT.
 * LastUpdateTime and CheckTime are nullable, while BillDate, CreateDate and BillTime are not.
 * Details, UserDefineIndex and UserDefineDetail are marked IsIgnored rather than given a column,
 * so they carry the detail rows and user-defined fields alongside the header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend
{
    /// <summary>
    /// 生产检验主表
    /// </summary>
    [Serializable, TableMapper("Bill_SelfMadePQIndex", "生产检验主表")]
    public class Bill_SelfMadePQSendBillEntity : IEntity, IModel
    {
        /// <summary>
        /// Sets nothing, so a new instance starts with C# defaults: Details, UserDefineIndex,
        /// UserDefineDetail and every string are null, the non-nullable DateTime fields hold
        /// DateTime.MinValue, numeric fields are zero and Draft is false. Callers must assign
        /// Details before iterating it.
        /// </summary>
        public Bill_SelfMadePQSendBillEntity()
        {
        }

        /// <summary>
        /// 单据编号ID
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "单据主编号")]
        public long BillNumberId { set; get; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { set; get; }

        /// <summary>
        /// 单据时间
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME", ColumnDescription = "单据日期")]
        public DateTime BillDate { set; get;}

        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "单据编号")]
        public string BillCode { set; get; }

        /// <summary>
        /// WID
        /// </summary>
        [ColumnMapper(ColumnName = "WID", ColumnDataType = "INT", ColumnDescription = "车间ID")]
        public int WID { set; get; }

        /// <summary>
        /// EID
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "职员ID")]
        public int EID { set; get; }

        /// <summary>
        /// DID
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT", ColumnDescription = "部门ID")]
        public int DID { set; get; }

        /// <summary>
        /// SID
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT", ColumnDescription = "分支机构ID")]
        public int SID { set; get; }

        /// <summary>
        /// Maker
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT", ColumnDescription = "制单人")]
        public int Maker { set; get; }

        /// <summary>
        /// Reviser
        /// </summary>
        [ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT", ColumnDescription = "修改人")]
        public int Reviser { set; get; }

        /// <summary>
        /// CreateDate
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME", ColumnDescription = "创建时间")]
        public DateTime CreateDate { set; get; }

        /// <summary>
        /// LastUpdateTime
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME", ColumnDescription = "最后一次修改时间")]
        public DateTime? LastUpdateTime { set; get; }

        /// <summary>
        /// CheckTime
        /// </summary>
        [ColumnMapper(ColumnName = "CheckTime", ColumnDataType = "DATETIME", ColumnDescription = "制单时间")]
        public DateTime? CheckTime { set; get; }

        /// <summary>
        /// TotalQty
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "单据总数量")]
        public decimal TotalQty { set; get; }

        /// <summary>
        /// QualifiedQty
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal QualifiedQty { set; get; }

        /// <summary>
        /// QualifiedFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动总数量")]
        public decimal QualifiedFloatQty { set; get; }

        /// <summary>
        /// FailQty
        /// </summary>
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格总数量")]
        public decimal FailQty { set; get; }

        /// <summary>
        /// FailFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动总数量")]
        public decimal FailFloatQty { set; get; }

        /// <summary>
        /// Explain
        /// </summary>
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "说明")]
        public string Explain { set; get; }

        /// <summary>
        /// Comment
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Comment { set; get; }

        /// <summary>
        /// Draft
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT", ColumnDescription = "草稿")]
        public bool Draft { set; get; }

        /// <summary>
        /// 是否已审核
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT", ColumnDescription = "是否审核")]
        public int IfAudit { set; get; }

        /// <summary>
        ///  ImportType
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT", ColumnDescription = "单据来源")]
        public int ImportType { set; get; }

        /// <summary>
        /// BillTime
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME", ColumnDescription = "单据时间")]
        public DateTime BillTime { set; get; }

        /// <summary>
        /// 审核人
        /// </summary>
        [ColumnMapper(ColumnName = "Auditor", ColumnDataType = "INT", ColumnDescription = "审核人")]
        public int Auditor { set; get; }



        /// <summary>
        /// 单据明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SelfMadePQSendBillDetailEntity> Details { set; get; }

        /// <summary>
        /// 单据自定义主表
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { set; get; }

        /// <summary>
        /// 单据自定义明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { set; get; }
    }
}
