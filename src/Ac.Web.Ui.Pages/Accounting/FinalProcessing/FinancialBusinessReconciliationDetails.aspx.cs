/*
 * Loads everything in Initialize: it publishes print and export permission flags, stores the
 * detail rows for the page's query parameters as the grid data source, and passes voucher-find
 * permission to the client.
 */
using Ac.IBusiness.Accounting.FinalProcessing;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Web.Core;
using Galbenia;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Accounting.FinalProcessing
{
    /// <summary>
    /// 财务业务往来对账查询
    /// </summary>
    public class FinancialBusinessReconciliationDetails : Page<FinancialBusinessReconciliationDetailsQueryParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            //权限
            Context[nameof(UserPermission.Limit_FinancialBusinessReconciliationdetails_Print)] = UserPermission.Limit_FinancialBusinessReconciliationdetails_Print;
            Context[nameof(UserPermission.Limit_FinancialBusinessReconciliationdetails_Export)] = UserPermission.Limit_FinancialBusinessReconciliationdetails_Export;

            // The rows are fetched during initialization, not through a separate web method, so
            // they are in the context when the page renders.
            var service = IocManager.Resolve<IFinancialBusinessReconciliationDetailsService>();
            var list = service.GetList(pageParams);
            Context["GridDataSource"] = list;
            AddClientContext("ComPar", new ReconciliationDetailsClientParams<bool>(UserPermission.Limit_VoucherFind), true);

        }
    }
}
