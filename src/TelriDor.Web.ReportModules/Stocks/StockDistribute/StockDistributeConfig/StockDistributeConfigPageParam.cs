/*
 * Page parameters adding only ReportType, which picks the settings row Initialize loads.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.StockDistribute.StockDistributeConfig
{
    [Serializable]
    public class StockDistributeConfigPageParam : PageBaseParams
    {
        public int ReportType { get; set; }
    }

}
