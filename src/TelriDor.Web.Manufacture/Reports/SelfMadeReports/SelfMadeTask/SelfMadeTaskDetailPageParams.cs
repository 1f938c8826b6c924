using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTask
{
    /// <summary>
    /// Filter values for the task detail reports. The material detail provider reads only
    /// BillNumberID, RelativeProductRowID (when ShowType is 0) and OrderBy from here. It is
    /// Serializable because that provider is marked Serializable and stores this object as its
    /// params.
    /// </summary>
    [Serializable]
    public class SelfMadeTaskDetailPageParams : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillNumberID { get; set; }
        /// <summary>
        /// 产品行号
        /// </summary>
        public string RelativeProductRowID { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 计划开始日期
        /// </summary>
        public string PlanStartDate { get; set; }
        /// <summary>
        /// 计划结束日期
        /// </summary>
        public string PlanEndDate { get; set; }
        /// <summary>
        /// 车间
        /// </summary>
        public string WID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 制作人
        /// </summary>
        public string MakerID { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 物料分类
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 审核
        /// </summary>
        public string AuditState { get; set; }
        /// <summary>
        /// 作废
        /// </summary>
        public string AbortState { get; set; }
        /// <summary>
        /// 完结
        /// </summary>
        public string DoneState { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public string SelfMadeType { get; set; }
        /// <summary>
        /// 是否按工序合并
        /// </summary>
        public int ShowType { get; set; } = 0;
        /// <summary>
        /// 是否显示子任务
        /// </summary>
        public int SubTask { get; set; } = 0;
        /// <summary>
        /// 工序
        /// </summary>
        public string Procedureid { get; set; }
        /// <summary>
        /// 返工
        /// </summary>
        public string RedoState { get; set; }
        /// <summary>
        /// 工序状态
        /// </summary>
        public string ProcedureType { get; set; }
        /// <summary>
        /// QC状态
        /// </summary>
        public int BillQcState { get; set; } = 0;
        public int PqSendState { get; set; } = 0;
        /// <summary>
        /// 查询明细 停 完
        /// </summary>
        public string DetailStop { get; set; } = "";
        /// <summary>
        /// 查询明细 停 完
        /// </summary>
        public string DetailDone { get; set; } = "";
        /// <summary>
        /// 自定义筛选
        /// </summary>
        public string DiyConditon { get; set; } = "";

        /// <summary>
        /// Unlike DetailStop, DetailDone and DiyConditon, this has no default and is null until
        /// set.
        /// </summary>
        public string Filter { get; set; }
    }
}
