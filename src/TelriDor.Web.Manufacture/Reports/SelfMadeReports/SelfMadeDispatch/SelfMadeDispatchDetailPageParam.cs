using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDispatch
{
    /// <summary>
    /// Filter values shared by the dispatch detail report and the process-flow report; most are
    /// passed to the database as strings.
    /// </summary>
    [Serializable]
    public class SelfMadeDispatchDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate
        {
            get; set;
        }

        /// <summary>
        /// 单号ID
        /// </summary>
        public string BillNumberID
        {
            get; set;
        }

        /// <summary>
        /// 相关明细号
        /// </summary>
        public string RelativeProductRowID
        {
            get; set;
        }
        /// <summary>
        /// 生产订单
        /// </summary>
        public string OrderBillcode
        {
            get; set;
        }

        /// <summary>
        /// 领料任务单
        /// </summary>
        public string TaskBillcode
        {
            get; set;
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get; set;
        }

        /// <summary>
        /// 派工单号
        /// </summary>
        public string BillCode
        {
            get; set;
        }

        /// <summary>
        /// 计划开始日期
        /// </summary>
        public string PlanStartDate
        {
            get; set;
        }

        /// <summary>
        /// 计划结束日期
        /// </summary>
        public string PlanEndDate
        {
            get; set;
        }

        /// <summary>
        /// 车间ID
        /// </summary>
        public string WID
        {
            get; set;
        }

        /// <summary>
        /// 工人ID
        /// </summary>
        public string EID
        {
            get; set;
        }

        /// <summary>
        /// 产品ID
        /// </summary>
        public string PID
        {
            get; set;
        }

        /// <summary>
        /// 产品类别
        /// </summary>
        public string PCID
        {
            get; set;
        }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandID
        {
            get; set;
        }

        /// <summary>
        /// 工序ID
        /// </summary>
        public string ProcedureId
        {
            get; set;
        }

        public string Explain
        {
            get; set;
        }

        public string Comment
        {
            get; set;
        }

        /// <summary>
        /// 完成状态
        /// </summary>
        public string AuditState
        {
            get; set;
        }

        /// <summary>
        /// 中止状态
        /// </summary>
        public string AbortState
        {
            get; set;
        }

        /// <summary>
        /// 完工状态
        /// </summary>
        public string DoneState
        {
            get; set;
        }

        /// <summary>
        /// 1：派工，2：计划工序 3：计划工单
        /// </summary>
        public string ProcedureType
        {
            get; set;
        }

        /// <summary>
        /// 工序状态
        /// </summary>
        public string ProcedureStatus
        {
            get; set;
        }

        /// <summary>
        /// 1：派工，2：计划工序 3：计划工单
        /// </summary>
        public int ShowType
        {
            // 0 also limits the process-flow report to the row given by RelativeProductRowID; 1
            // makes the detail report ignore plan dates.
            get; set;
        } = 0;

        /// <summary>
        /// 领料工序，卡控的工序
        /// </summary>
        public string ProcedureWid
        {
            get; set;
        }

        public string RedoState
        {
            get; set;
        }

        public string Filter
        {
            get; set;
        }

        public string Makers
        {
            get; set;
        }

        /// <summary>
        /// 中止子表是否显示
        /// </summary>
        public string DetailStop
        {
            get; set;
        } = "";


        /// <summary>
        /// 完工子表是否显示
        /// </summary>
        public string DetailDone
        {
            get; set;
        } = "";

        /// <summary>
        /// 用户自定义过滤条件
        /// </summary>
        public string DiyConditon
        {
            get; set;
        } = "";
    }
}
