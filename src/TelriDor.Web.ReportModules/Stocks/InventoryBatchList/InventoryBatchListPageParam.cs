/*
 * Serializable filter set for the batch-number report, copied onto the provider's queryParams. The
 * constructor seeds OperatorId from the session EID, and QtyZero and IncludeNoGoodsnumber are
 * integer flags passed straight to the stored procedure.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.InventoryBatchList
{
    [Serializable]
    public class InventoryBatchListPageParam: PageBaseParams
    {
        public InventoryBatchListPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string PID { get; set; }
        public string GoodsNumber { get; set; }
        public string KID { get; set; }
        public string SID { get; set; }
        public string CargoID { get; set; }
        public string PcId { get; set; }
        public string BrandId { get; set; }
        public string ItemId { get; set; }
        public int QtyZero { get; set; }
        public int IncludeNoGoodsnumber { get; set; }
    }
}
