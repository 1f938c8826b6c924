/*
 * Serializable filter set for the free-item report, copied onto the provider's queryParams. The
 * constructor seeds OperatorId from the session EID. IncludeAllot, QtyZero and IncludeNoItem are
 * integer flags for the stored procedure, and IncludeAllot is passed through only when the allot
 * setting is on.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.InventoryItemList
{
    [Serializable]
    public class InventoryItemListPageParam: PageBaseParams
    {
        public InventoryItemListPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }
            
        public int OperatorId { get; set; }

        public string SID { get; set; }
        public string KID { get; set; }
        public string CargoID { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string ItemID { get; set; }
        public int IncludeAllot { get; set; }
        public int QtyZero { get; set; }
        /// <summary>
        /// 是否查询入库之前无自由项数据
        /// </summary>
        public int IncludeNoItem { get; set; }
    }
}
