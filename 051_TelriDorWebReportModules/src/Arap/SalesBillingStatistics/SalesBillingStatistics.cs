using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Combo;
using TelriDor.Web.Models.PageParams;
using TelriDor.TTGGrid.UI.Export;
using TelriDor.Web.Core.Dtos;
using Galbenia.Web.Ajax.Script;
using TelriDor.Reporting;
using TelriDor.Reporting.Excel.Export;
using TelriDor.Logging;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Utility.Viewing;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Core.Resources.ExportTables;
using Galbenia.Resources;
using TelriDor.Web.Core.Billings;
using Galbenia.Script;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    /// <summary>
    /// This is the sales billing statistics page. It only runs the base page initialization.
    /// </summary>
    public class SalesBillingStatistics:Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
