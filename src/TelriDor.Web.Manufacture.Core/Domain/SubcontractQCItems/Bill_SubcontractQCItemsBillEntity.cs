/*
 * Maps the header of a subcontract production QC bill onto table Bill_SubcontractPQIndex, with
 * BillNumberId as the identity primary key, and carries the bill's item rows and user-defined data
 * alongside it. Each ColumnMapper gives a column's name, SQL type and description. Details,
 * UserDefineIndex and UserDefineDetail are marked IsIgnored and have no column, so the code using
 * this entity has to fill and save them itself. The header totals (TotalQty, QualifiedQty, FailQty
 * and their float counterparts) are separate columns that are not derived from Details here, so
 * they match the rows only if the caller sets them that way.
 */
using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Models;
using AutoMapper;
using TelriDor.Web.BillPublicService.UserDefine.Entity;


using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems
{
    /// <summary>
    /// 生产检验主表
    /// </summary>
    [TableMapper(TableName = "Bill_SubcontractPQIndex", Description = "生产检验主表")]
    [Serializable]
    public class Bill_SubcontractQCItemsBillEntity : IEntity, IModel
    {

        /// <summary>
        /// Leaves Details, UserDefineIndex and UserDefineDetail null, so code that loops over
        /// Details on a fresh instance must assign a list first. The non-nullable dates BillDate,
        /// BillTime and CreateDate start at DateTime.MinValue. LastUpdateTime and CheckTime start
        /// null, so those two are the only dates where an unset value can be told apart from a set
        /// one. Draft starts false, and IfAudit, ImportType, the person and organisation IDs and
        /// all source-bill IDs start at zero. BillCode, Explain and Comment start null.
        /// </summary>
        public Bill_SubcontractQCItemsBillEntity()
        {

        }

        /// <summary>
        /// 单据主编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsIdentity = true, IsPrimaryKey = true, ColumnDescription = "单据主编号")]
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME", ColumnDescription = "单据日期")]
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "单据编号")]
        public string BillCode { get; set; }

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
        /// 部门ID
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT", ColumnDescription = "部门ID")]
        public int DID { get; set; }

        /// <summary>
        /// 机构ID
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
        public long Reviser { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME", ColumnDescription = "创建时间")]
        public DateTime CreateDate { get; set; }


        /// <summary>
        /// 最后时间
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME", ColumnDescription = "最后一次修改时间")]
        public DateTime? LastUpdateTime { get; set; }


        /// <summary>
        /// 制单时间
        /// </summary>
        [ColumnMapper(ColumnName = "CheckTime", ColumnDataType = "DATETIME", ColumnDescription = "制单时间")]
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "单据总数量")]
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动总数量")]
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格总数量")]
        public decimal FailQty { get; set; }

        /// <summary>
        ///  不合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动总数量")]
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "说明")]
        public string Explain { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Comment { get; set; }


        /// <summary>
        /// 草稿
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT", ColumnDescription = "草稿")]
        public bool Draft { get; set; }


        /// <summary>
        /// 是否审核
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
        /// 来源单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "来源单据编号")]
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型")]
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据ID")]
        public long FromBillID { get; set; }


        /// <summary>
        /// 检验项目明细
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<Bill_SubcontractQCItemsBillDetailEntity> Details { get; set; }


        #region UDI

        /// <summary>
        /// UDI-表头(BillNumberId=BillNumberId,SID,BillType,EID)
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// UDI-表体(BillNumberId=BillNumberId,SID,BillType,BillDetailID=DetailId,EID)
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion

    }
}
