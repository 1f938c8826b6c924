/*
 * Serves one Ajax method, GetList, which uses ReconciliationType to pick one of three detail
 * queries on the reconciliation details service and wraps the rows in an ObjResult.
 */
using Ac.IBusiness.Accounting.FinalProcessing;
using Ac.Model.QueryParams.Accounting;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using SqlSugar;
using System.Collections.Generic;
using System.Web;

namespace Ac.Web.Ui.Pages.Accounting.FinalProcessing
{
    public class DetailesReport : Page<FinancialBusinessReconciliationDetailsQueryParams>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public ObjResult<List<dynamic>> GetList(FinancialBusinessReconciliationDetailsQueryParams par)
        {
            List<dynamic> data = null;
            // Types 1, 2 and 3 select QueryStockDetail, QueryDealDetail and QueryAccountDetail.
            // The service is resolved from IocManager on every call.
            if (par.ReconciliationType == 1)
            {
                data= IocManager.Resolve<IFinancialBusinessReconciliationDetailsService>().QueryStockDetail(par);
            }else if (par.ReconciliationType == 2)
            {
                data= IocManager.Resolve<IFinancialBusinessReconciliationDetailsService>().QueryDealDetail(par);
            }
            else if (par.ReconciliationType == 3)
            {
                data = IocManager.Resolve<IFinancialBusinessReconciliationDetailsService>().QueryAccountDetail(par);
            }
            // Any other ReconciliationType leaves data null, so the result wraps null rather than
            // an empty list.
            return new ObjResult<List<dynamic>>(data);
        }
    }
}
