using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages.Common;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Resources.ExportTables;
using TelriDor.Web.Core.Utility.Viewing;
using TelriDor.Web.Core.Utility;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Combo;
using TelriDor.Web.Models.Queries;
using TelriDor.Web.Models.PageParams;
using TelriDor.Web.Core.AProperty;
using Galbenia.Web.Ajax.Script;
using TelriDor.Reporting;
using TelriDor.Reporting.Excel.Export;
using TelriDor.Logging;
using Galbenia.Resources;
using Dapper;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    /// <summary>
    /// This data provider for the statistics page has no members, so it currently runs no queries.
    /// </summary>
    public class SalesBillingStatisticsDataProvider
    {
    }
}
