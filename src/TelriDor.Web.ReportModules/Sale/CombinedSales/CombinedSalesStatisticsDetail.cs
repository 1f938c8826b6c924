/*
 * Sets up the combined sales detail page. After the base initialization, both dates default to
 * today in the view context and in the page parameters, and the bill type filter gets its default
 * list. A detail data provider is then built over those parameters.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelriDor.Web.ReportModules.Sale.CombinedSales
{
    public class CombinedSalesStatisticsDetail : ParamsPagerController<CombinedSalesStatisticsDetailPagaParams>
    {

        public override void Initialize()
        {
            base.Initialize();
            var strNowDate = DateTime.Now.ToString("yyyy-MM-dd");
            Context["startdate"] = strNowDate;
            Context["enddate"] = strNowDate;
            base.pageParams.StartDate = strNowDate;
            base.pageParams.EndDate = strNowDate;
            base.pageParams.BillType = "11,12,305";


            Context["DataSource"] = new CombinedSalesStatisticsDetailDataProvider(base.pageParams);
        }
    }
}
