using JalviTec.ORM;
using System;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 生产派工单主表
    /// </summary>
    [TableMapper("Bill_SelfMadeDispatchIndex", "")]
    [Serializable]
    public class Bill_SelfMadeDispatchIndex
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberId { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", IsPrimaryKey = true)]
        public int BillType { set; get; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME")]
        public DateTime BillDate { set; get; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)")]
        public string BillCode { set; get; }
        /// <summary>
        /// 供应商
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { set; get; }
        /// <summary>
        /// 单别
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT")]
        public int DID { set; get; }
        /// <summary>
        /// OtherInOutType
        /// </summary>
        [ColumnMapper(ColumnName = "OtherInOutType", ColumnDataType = "INT")]
        public int OtherInOutType { set; get; }
        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)")]
        public string Explain { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)")]
        public string Comment { set; get; }
        /// <summary>
        /// 是否审核
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT")]
        public int IfAudit { set; get; }
        /// <summary>
        /// 审核人
        /// </summary>
        [ColumnMapper(ColumnName = "Auditor", ColumnDataType = "INT")]
        public int Auditor { set; get; }
        /// <summary>
        /// 审核时间
        /// </summary>
        [ColumnMapper(ColumnName = "AuditTime", ColumnDataType = "DATETIME")]
        public DateTime AuditTime { set; get; }
        /// <summary>
        /// 单据导入方式 1=计划算法、2=安全库存算法、3=无需计算
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT")]
        public int ImportType { set; get; }
        /// <summary>
        /// 单据时间
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME")]
        public DateTime BillTime { set; get; }
        /// <summary>
        /// 制单人
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT")]
        public int Maker { set; get; }
        /// <summary>
        /// 修改人
        /// </summary>
        [ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT")]
        public int Reviser { set; get; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME")]
        public DateTime CreateDate { set; get; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME")]
        public DateTime LastUpdateTime { set; get; }


        /// <summary>
        /// 仓库ID
        /// </summary>
        [ColumnMapper(ColumnName = "WID", ColumnDataType = "INT")]
        public int WID { set; get; }
        /// <summary>
        /// EID
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT")]
        public int EID { set; get; }
        /// <summary>
        /// 会计期
        /// </summary>
        [ColumnMapper(ColumnName = "Period", ColumnDataType = "INT")]
        public int Period { set; get; }
        /// <summary>
        /// 总数量
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalQty { set; get; }
        /// <summary>
        /// 已报废数量
        /// </summary>
        [ColumnMapper(ColumnName = "SumScrapQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumScrapQty { set; get; }
        /// <summary>
        /// 已经完成领料领料数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReceiveQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReceiveQty { set; get; }
        /// <summary>
        /// 已经完成确认数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachQty { set; get; }
        /// <summary>
        /// 已经完成交接数量
        /// </summary>
        [ColumnMapper(ColumnName = "HandOverQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal HandOverQty { set; get; }
        /// <summary>
        /// 撤销审核方式
        /// </summary>
        [ColumnMapper(ColumnName = "CancelAuditType", ColumnDataType = "INT")]
        public int CancelAuditType { set; get; }
        /// <summary>
        /// 是否终止
        /// </summary>
        [ColumnMapper(ColumnName = "IsStop", ColumnDataType = "BIT")]
        public bool IsStop { set; get; }
        /// <summary>
        /// 是否完工
        /// </summary>
        [ColumnMapper(ColumnName = "IsDone", ColumnDataType = "TINYINT")]
        public int IsDone { set; get; }
        /// <summary>
        /// 是否交接完成
        /// </summary>
        [ColumnMapper(ColumnName = "IsHandOver", ColumnDataType = "TINYINT")]
        public int IsHandOver { set; get; }
        /// <summary>
        /// 是否被交接单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsHandOverRefer", ColumnDataType = "TINYINT")]
        public int IsHandOverRefer { set; get; }
        /// <summary>
        /// 是否被领料单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsReceiveRefer", ColumnDataType = "TINYINT")]
        public int IsReceiveRefer { set; get; }
        /// <summary>
        /// 是否被工票单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsTicketRefer", ColumnDataType = "TINYINT")]
        public int IsTicketRefer { set; get; }
        /// <summary>
        /// 交接方式
        /// </summary>
        [ColumnMapper(ColumnName = "HandOverType", ColumnDataType = "TINYINT")]
        public int HandOverType { set; get; }

        /// <summary>
        /// WithFile
        /// </summary>
        [ColumnMapper(ColumnName = "WithFile", ColumnDataType = "BIT")]
        public bool WithFile { set; get; }
    }
}
