/*
 * Carries the filters for the stock-check summary query. The constructor stamps the session EID
 * into OperatorId, and StockCheckHzDataProvider.SetQueryParams copies these values onto its own
 * instance before Query reads them.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.StockCheck.StockCheck
{
    [Serializable]
    public class StockCheckHzPageParam : PageBaseParams
    {
        public StockCheckHzPageParam()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public string BillType { get; set; }
        //盘点的日期
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string KFullName { get; set; }
  
        public string Sid { get; set; }
        public string Kid { get; set; }
        /// <summary>
        /// Null is sent as 1 by StockCheckHzDataProvider.Query.
        /// </summary>
        public int? Flag { get; set; }
        //0不包含我的微仓 1包含我的微仓
        public int? ifwx { get; set; }
        //0 不按串号 1按串号
        public int? ifserialcheck { get; set; }

    }

    
}
