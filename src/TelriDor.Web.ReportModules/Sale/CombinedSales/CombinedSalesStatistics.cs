/*
 * Opens a combined sales statistics page on today's date, filling both the view context and the
 * page parameters before building the data provider from them.
 */
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Sale.CombinedSales
{
    public class CombinedSalesStatistics : ParamsPagerController<CombinedSalesStatisticsPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            
            var now = DateTime.Now.ToString("yyyy-MM-dd");
            Context["startdate"] = now;
            Context["enddate"] = now;
            pageParams.StartDate = now;
            pageParams.EndDate = now;
            // The bill types are passed as one comma-separated string.
            pageParams.BillType = "11,12,305";
            // This is created last so the provider gets parameters that already carry the dates
            // and bill types.
            Context["DataSource"] = new CombinedSalesStatisticsDataProvider(pageParams);
        }
    }
}
