/*
 * Declares, in the SearchOrderBill namespace, a page whose Initialize only calls the base, along
 * with two empty classes named as its data provider and page parameters that have no members.
 */
using System.Data.SqlClient;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common.ShowSortCondition;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    public class SreachOrderNotComplete: Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

    public class SreachOrderNotCompleteDataProvider
    {

    }

    public class SreachOrderNotCompletePagaParams
    {

    }
}
