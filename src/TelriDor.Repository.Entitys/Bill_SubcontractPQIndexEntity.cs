using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 委外检验主表
    /// </summary>
    [TableMapper("Bill_SubcontractPQIndex", "委外检验主表")]
    [Serializable]
    public class Bill_SubcontractPQIndexEntity : IEntity, IModel
    {
        #region	构造函数
        /// <summary>
        /// 委外检验主表
        /// </summary>
        public Bill_SubcontractPQIndexEntity()
        {
        }

        #endregion
        #region	字段和属性定义
        /// <summary>
        /// 单据主编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "单据主编号")]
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
        public String BillCode { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        [ColumnMapper(ColumnName = "DealBID", ColumnDataType = "INT", ColumnDescription = "往来单位ID")]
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
        public Nullable<DateTime> LastUpdateTime { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        [ColumnMapper(ColumnName = "CheckTime", ColumnDataType = "DATETIME", ColumnDescription = "制单时间")]
        public Nullable<DateTime> CheckTime { get; set; }

        /// <summary>
        /// 送检单总数量
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "送检单总数量")]
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 基本单位质检合格总数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 基本单位质检合格浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动总数量")]
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 基本单位不合格总数量
        /// </summary>
        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格总数量")]
        public decimal FailQty { get; set; }

        /// <summary>
        /// 基本单位不合格浮动总数量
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
        /// 是否审核
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT", ColumnDescription = "是否审核")]
        public byte IfAudit { get; set; }

        /// <summary>
        /// 单据来源 参照系统单据类型 FXDataCore.Model.BillTypeEnum 采购订单导入、采购报价单导入、手工新增
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT", ColumnDescription = "单据来源")]
        public int ImportType { get; set; }

        /// <summary>
        /// 单据时间用来排序用，后台自动的
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME", ColumnDescription = "单据时间")]
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 单据附件
        /// </summary>
        [ColumnMapper(ColumnName = "WithFile", ColumnDataType = "BIT", ColumnDescription = "是否存在附件")]
        public bool WithFile { get; set; }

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
        /// 是否质检完成，质检引用送检的情况（0=未完成未引用、1=已完成）
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone", ColumnDataType = "TINYINT", ColumnDescription = "是否质检完成，质检引用送检的情况（0=未完成未引用、1=已完成）")]
        public byte IsQCDone { get; set; }
        #endregion
    }
}
