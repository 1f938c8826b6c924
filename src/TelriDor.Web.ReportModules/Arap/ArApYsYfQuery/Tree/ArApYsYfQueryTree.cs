/*
 * Sets up the tree-form report page for advance receipts and payments under the page ID
 * LIMIT_YSYF_TOTAL_QUERY. Initialize fills the view context with default dates and the export and
 * print limit settings. It also adds an ArApYsYfQueryTreeDataProvider that receives the page
 * parameters and runs the stored procedure behind the grid.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using System.Data.SqlClient;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Line;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Tree
{
    public class ArApYsYfQueryTree : ReportBaseController<ArApYsYfQueryTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // These default dates come from configuration and the application date helper, not
            // from pageParams.
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["isExport"] = LimitSetting.LIMIT_YSYF_TOTAL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_YSYF_TOTAL_PRINT;
            Context["YsYfCxListDataSource"] = new ArApYsYfQueryTreeDataProvider(pageParams);

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_YSYF_TOTAL_QUERY",
                PageTitle = "预收预付树形表"
            };
        }
        [WebMethod]
        public void iniservice()
        { }
    }
}
