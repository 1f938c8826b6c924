using JalviTec.ORM;
using System;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 生产任务单主表
    /// </summary>
    [TableMapper("Bill_SelfMadeOrderIndex", "")]
    [Serializable]
    public class Bill_SelfMadeOrderIndex
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberID { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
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
        /// 是否终止
        /// </summary>
        [ColumnMapper(ColumnName = "IsStop", ColumnDataType = "BIT")]
        public bool IsStop { set; get; }
        /// <summary>
        /// 终止原因
        /// </summary>
        [ColumnMapper(ColumnName = "StopReason", ColumnDataType = "NVARCHAR(600)")]
        public string StopReason { set; get; }
        /// <summary>
        /// 是否完工
        /// </summary>
        [ColumnMapper(ColumnName = "IsDone", ColumnDataType = "BIT")]
        public bool IsDone { set; get; }
        /// <summary>
        /// 是否领料
        /// </summary>
        [ColumnMapper(ColumnName = "IsReceive", ColumnDataType = "BIT")]
        public bool IsReceive { set; get; }
        /// <summary>
        /// 是否被下游单据引用 没有单据引用的任务单引用状态设为false
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT")]
        public bool IsBillRefer { set; get; }
        /// <summary>
        /// 总数量
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalQty { set; get; }
        /// <summary>
        /// 是否审核
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT")]
        public int IfAudit { set; get; }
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
        /// 来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "SelfMadeType", ColumnDataType = "TINYINT")]
        public int SelfMadeType { set; get; }
        /// <summary>
        /// 审核时间
        /// </summary>
        [ColumnMapper(ColumnName = "AuditTime", ColumnDataType = "DATETIME")]
        public DateTime AuditTime { set; get; }
        /// <summary>
        /// 审核人
        /// </summary>
        [ColumnMapper(ColumnName = "Auditor", ColumnDataType = "INT")]
        public int Auditor { set; get; }
        /// <summary>
        /// 单别
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT")]
        public int DID { set; get; }
        /// <summary>
        /// 是否被领料单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsReceiveRefer", ColumnDataType = "BIT")]
        public bool IsReceiveRefer { set; get; }
        /// <summary>
        /// 是否被生产备料单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsMaterialRefer", ColumnDataType = "BIT")]
        public bool IsMaterialRefer { set; get; }
        /// <summary>
        /// 是否被生产退料单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsMaterialBackRefer", ColumnDataType = "BIT")]
        public bool IsMaterialBackRefer { set; get; }
        /// <summary>
        /// 是否被生产派工单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsDispatchRefer", ColumnDataType = "BIT")]
        public bool IsDispatchRefer { set; get; }
        /// <summary>
        /// 是否被工票单依赖
        /// </summary>
        [ColumnMapper(ColumnName = "IsTicketRefer", ColumnDataType = "BIT")]
        public bool IsTicketRefer { set; get; }
        /// <summary>
        /// 是否被计划任务单MRP依赖 MRP模型化中用到
        /// </summary>
        [ColumnMapper(ColumnName = "IsMRPRefer", ColumnDataType = "BIT")]
        public bool IsMRPRefer { set; get; }
        /// <summary>
        /// 是否最低层已BOM发料
        /// </summary>
        [ColumnMapper(ColumnName = "IfGetLastMatr", ColumnDataType = "BIT")]
        public bool IfGetLastMatr { set; get; }
        /// <summary>
        /// 是不是主任务单，拆分需要
        /// </summary>
        [ColumnMapper(ColumnName = "IsMain", ColumnDataType = "BIT")]
        public bool IsMain { set; get; }
        /// <summary>
        /// 是否由合并生成,合并生成的单据终止的时候要回写到拆分的源头
        /// </summary>
        [ColumnMapper(ColumnName = "IsCombineGenerated", ColumnDataType = "BIT")]
        public bool IsCombineGenerated { set; get; }
        /// <summary>
        /// 合并类型
        /// </summary>
        [ColumnMapper(ColumnName = "CombineType", ColumnDataType = "NVARCHAR(100)")]
        public string CombineType { set; get; }

        /// <summary>
        /// WithFile
        /// </summary>
        [ColumnMapper(ColumnName = "WithFile", ColumnDataType = "BIT")]
        public bool WithFile { set; get; }
    }
}
