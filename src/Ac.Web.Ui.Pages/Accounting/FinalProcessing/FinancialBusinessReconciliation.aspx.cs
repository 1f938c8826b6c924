/*
 * Runs the reconciliation summary page. Initialize registers the query condition and query scheme
 * sources and publishes print, export and detail-query permission flags into the page context. The
 * GetList web method answers client queries by passing the parameters to the resolved
 * reconciliation service and wrapping its page list in an ObjResult.
 */
using Ac.IBusiness.Accounting;
using Ac.Model;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Web.Core;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using System.Collections.Generic;


namespace Ac.Web.Ui.Pages.Accounting.FinalProcessing
{
    /// <summary>
    /// 财务业务往来对账查询
    /// </summary>
    public class FinancialBusinessReconciliation : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.data);
            // The scheme source is keyed by the runtime type name, so a subclass would get its own
            // key instead of this class's.
            Context.SetQuerySchemeDataSource(GetType().Name);
            //权限
            Context[nameof(UserPermission.Limit_FinancialBusinessReconciliation_Print)] = UserPermission.Limit_FinancialBusinessReconciliation_Print;
            Context[nameof(UserPermission.Limit_FinancialBusinessReconciliation_Export)] = UserPermission.Limit_FinancialBusinessReconciliation_Export;
            // The query permission of the details page is published on this summary page, next to
            // the summary page's own print and export flags.
            Context[nameof(UserPermission.Limit_FinancialBusinessReconciliationdetails_Query)] = UserPermission.Limit_FinancialBusinessReconciliationdetails_Query;
        }

        [WebMethod]
        public ObjResult<List<FinancialBusinessReconciliationDto>> GetList(FinancialBusinessReconciliationQueryParams par)
        {
            var service = IocManager.Resolve<IFinancialBusinessReconciliationService>();
            var list = service.GetPageList(par);
            return new ObjResult<List<FinancialBusinessReconciliationDto>>(list);
        }

    }
}
