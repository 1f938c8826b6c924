using Ac.IBusiness.Report.CashFlow;
using Ac.Model.QueryParams.CashFlow;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.CashFlow
{
    /// <summary>
    /// 现金流量表明细: the voucher rows behind one cash flow item, as the flow meter query service gives them.
    /// </summary>
    [Serializable]
    public class FlowMeterVoucherDetailsDataSource : DbPagerDataSource<FlowMeterDetailsQueryParams>
    {
        public FlowMeterVoucherDetailsDataSource(FlowMeterDetailsQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }

            return IocManager.Resolve<IFlowMeterQueryService>().GetDetails(queryParams).data.ToDataTable();
        }
    }
}
