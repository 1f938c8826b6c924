/*
 * Serializable filter and paging state for the tree-form report, which
 * ArApYsYfQueryTreeDataProvider copies into its own instance and turns into stored procedure
 * parameters.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Tree
{
    [Serializable]
    public class ArApYsYfQueryTreePageParam : PageBaseParams
    {
        /// <summary>
        /// OperatorId is taken from the session when the object is built, though the provider's
        /// Query sends SessionManager.EID directly.
        /// </summary>
        public ArApYsYfQueryTreePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        /// <summary>
        /// Column paging defaults to the first page of 5 customer columns.
        /// </summary>
        public int ColumnPageSize{ get; set; } = 5;
        public int ColumnPageIndex { get; set; } = 0;
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }
        public string btypeid { get; set; }
        public int? Unit { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? ShowZero { get; set; }
        public int? showbtypezero { get; set; }
    }
}
