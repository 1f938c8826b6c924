/*
 * Sets up the line-form report page for advance receipts and payments. Initialize copies the start
 * and end dates from the page parameters into the view context and exposes the export and print
 * limit settings. It also hands the view a YsYfCxListDataSource built from the same parameters.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Line
{
    public class ArApYsYfQueryLine : ReportBaseController<ArApYsYfQueryLineEntity>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = pageParams.startdate;
            Context["endDate"] = pageParams.enddate;
            Context["isExport"] = LimitSetting.LIMIT_YSYF_TOTAL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_YSYF_TOTAL_PRINT;
            Context["YsYfCxListDataSource"] = new YsYfCxListDataSource(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "预收预付线性表"
            };
        }


    }
}
