/*
 * Carries the filter values for the line-form query to ArApYsYfQueryLineDataProvider, which copies
 * them in SetQueryParams and turns them into stored procedure parameters. The class is
 * serializable, and its constructor fills OperatorId from the session as soon as an instance is
 * made.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Line
{
    [Serializable]
    public class ArApYsYfQueryLinePageParam : PageBaseParams
    {
        public ArApYsYfQueryLinePageParam()
        {
            // Runs at construction, so the value is the EID of the session that is active at that
            // moment.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }
        public int? Unit { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// When null, the provider sends true.
        /// </summary>
        public bool? IsShowAll { get; set; }
        public int? Includepre { get; set; }
        public int? DtypeIsVisible { get; set; }
    }
}
