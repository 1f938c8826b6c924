/*
 * Carries the filter values for the plan detail report, which SelfMadePlanDetailDataProvider reads
 * when it builds its stored procedure parameters. Marked serializable with the same attribute as
 * the other page parameter types.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Detail {
    using TelriDor.Web.Core.Pages;
    using System;

    [Serializable]
    public class SelfMadePlanDetailPageParams : PageBaseParams {
        public int QuerySourceType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string BillCode { get; set; }

        public string PlanStartDate { get; set; }

        public string PlanEndDate { get; set; }

        public string WID { get; set; }

        public string EID { get; set; }

        public string PID { get; set; }

        public string PCID { get; set; }

        public string BrandID { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The four state strings are added to the procedure parameters without AsEmptyIfNull.
        /// </summary>
        public string AuditState { get; set; }

        public string AbortState { get; set; }

        public string TaskState { get; set; }

        public string DoneState { get; set; }

        public int ShowType { get; set; }

        public string WFullname { get; set; }

        public string EFullname { get; set; }

        public string PFullname { get; set; }

        public string PCFullname { get; set; }

        public string BrandFullname { get; set; }



    }
}
