/*
 * Serializable parameters for the receipt statistics detail report. The controller reads aname and
 * ename for display, and CheckeSkDetailDataProvider sends the dates, Sid, Aid, Eid, Cid,
 * BillTypeID and sort settings to its stored procedure.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApCheckeSkList
{
    /// <summary>
    /// 制单人收款统计明细页面参数
    /// </summary>
    [Serializable]
    public class CheckeSkDetailPageParam : PageBaseParams
    {
        public CheckeSkDetailPageParam()
        {
            // OperatorId is captured from the session at construction.
            this.OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorId { get; set; }
        public string BId { get; set; }


        public string aname { get; set; }


        public string ename { get; set; }

        public int? Option { get; set; }

        public string Eid { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }

        /// <summary>
        /// Cid is a string here, unlike the integer Cid in the summary report's parameters.
        /// </summary>
        public string Cid { get; set; }


        public int? Unit { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public int? EtypeFlag { get; set; }

        public string Bhys { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? ShowZero { get; set; }
        public int? Ntype { get; set; }

        public string Aid { get; set; }

        /// <summary>
        /// A null SortField makes the provider sort by PostTime.
        /// </summary>
        public string SortField { get; set; }
        public string SortType { get; set; }
        public string BillTypeID { get; set; }
    }
}
