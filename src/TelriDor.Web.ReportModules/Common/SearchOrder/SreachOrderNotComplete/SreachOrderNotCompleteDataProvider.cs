/*
 * Declares an empty class with no members or behavior, named as the data provider for the
 * SreachOrderNotComplete page in this namespace.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common.ShowSortCondition;
using TelriDor.Web.ReportModules.Common.StatisticsInvoice;


namespace TelriDor.Web.ReportModules.Common.SearchOrder.SreachOrderNotComplete
{
    public class SreachOrderNotCompleteDataProvider
    {

    }
}
