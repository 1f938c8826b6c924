/*
 * Query page controller typed on DraftBillPageParam; Initialize only calls the base, so its
 * behaviour is inherited from ParamsPagerController.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill
{
    public class DraftBillQueryMaker : ParamsPagerController<DraftBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
