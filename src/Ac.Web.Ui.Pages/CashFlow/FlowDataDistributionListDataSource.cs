/*
 * Paged data source for cash flow allocation; it passes the page's query parameters to
 * IFlowDataDistributionListService.GetPageList and returns a DataTable.
 */
using Ac.IBusiness.Report.CashFlow;
using Ac.Model.QueryParams.CashFlow;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.CashFlow
{
    /// <summary>
    /// 现金流量分配列表: the vouchers with their allocation data for the page's query.
    /// </summary>
    [Serializable]
    public class FlowDataDistributionListDataSource : DbPagerDataSource<FlowDataDistributionListQueryParams>
    {
        /// <summary>
        /// This constructor takes no parameters, so DoQuery returns an empty table until
        /// queryParams is assigned.
        /// </summary>
        public FlowDataDistributionListDataSource()
        {
        }

        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }

            return IocManager.Resolve<IFlowDataDistributionListService>().GetPageList(queryParams).ToDataTable();
        }
    }
}
