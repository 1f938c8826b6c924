/*
 * Serializable page parameters for the stock detail condition header; its controller reads
 * SinglePtypeCaption into the view context.
 */
using Galbenia.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus
{
    [Serializable]
    public class ShowStockDetailConditionPageParam : PageBaseParams
    {
        public bool IsSelectAll { get; set; }

        public string SinglePtypeCaption { get; set; }
    }
}
