using Galbenia.Utility;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Scripts.ReportParameter;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI.GridView;
using TelriDor.Web.ReportModules.Common.ShowSortCondition;
using TelriDor.Web.Core.SearchConditions;
using TelriDor.Web.ReportModules.Common.StatisticsInvoice;


namespace TelriDor.Web.ReportModules.Common.SearchOrder.SreachOrderNotComplete
{
    /// <summary>
    /// Has no members. A type with the same name exists in the SearchOrderBill namespace, so
    /// references need the namespace.
    /// </summary>
    public class SreachOrderNotCompleteDataProvider
    {

    }
}
