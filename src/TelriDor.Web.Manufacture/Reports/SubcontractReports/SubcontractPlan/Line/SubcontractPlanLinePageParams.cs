/*
 * Holds the bound filters for the subcontract plan line report.
 * SubcontractPlanLineDataProvider.Query sends each filter to the stored procedure as a named
 * parameter.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractPlan.Line
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractPlanLinePageParams : PageBaseParams
    {
        /// <summary>
        /// 查询行变化数据来源
        /// </summary>
        public int QuerySourceType { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string BillCode { get; set; }
        public string PlanStartDate { get; set; }//计划时间从
        public string PlanEndDate { get; set; }//计划时间到
        public string DealBId { get; set; }
        public string EId { get; set; }
        public string PId { get; set; }
        public string PcId { get; set; }
        public string BrandId { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// These four state strings are the only filters sent without AsEmptyIfNull.
        /// </summary>
        public string AuditState { get; set; }//审核状态
        public string AbortState { get; set; }//中止状态
        public string TaskState { get; set; }//任务状态
        public string DoneState { get; set; }//完成状态
        public string ParId { get; set; }//上级ID

        public string DealBFullname { get; set; }//经手人
        public string EFullname { get; set; }//制单人
        public string PFullname { get; set; }
        public string PCFullname { get; set; }
        public string BrandFullname { get; set; }
    }

}
