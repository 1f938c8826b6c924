/*
 * Serializable page parameters carrying a select-all flag and a single goods caption.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryList
{
    [Serializable]
    public class ShowStockDetailConditionPageParam : PageBaseParams
    {
       public bool IsSelectAll{get;set;}
       /// <summary>
       /// Read by ShowLineCondition, which requires it to be non-null and contain '）'.
       /// </summary>
       public string SinglePtypeCaption { get; set; }
    }
}
