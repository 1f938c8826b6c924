/*
 * Holds the filters for the batch tracking query. The operator is taken from the session when an
 * instance is built, and the sort direction defaults to descending.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.BatchTrack
{
    /// <summary>
    /// 商品批次跟踪查询参数
    /// </summary>
    [System.Serializable]
    public class BatchTrackPageParam : PageBaseParams
    {
        public BatchTrackPageParam()
        {
            // The operator is captured once when the object is built, not when the query runs.
            OperatorID = SessionManager.EID;
        }

        public int OperatorID { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Sid { get; set; }

        public string Pid { get; set; }

        public string BatchNumber { get; set; }

        public string PCId { get; set; }

        public string DealBid { get; set; }

        public string Kid { get; set; }

        public string Brandid { get; set; }

        public string Orderby { get; set; } = "desc";
    }

}
