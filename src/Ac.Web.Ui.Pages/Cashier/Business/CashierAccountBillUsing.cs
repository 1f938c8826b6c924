/*
 * Page that fills its date range from the cached cashier period and forwards a processing request
 * to the edit service's CashierJournalUsing.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier;
using Ac.Model.QueryParams.Cashier;
using Ac.Web.Core;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    public class CashierAccountBillUsing : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context.SetSettlementType(false);
            // The date range comes from CacheCashierCurrentPeriod first, then from
            // CacheCashierPeriod, and otherwise is set to empty strings, so DateStart and DateEnd
            // are always in the context.
            var period = CacheCashierCurrentPeriod.GetData(2);
            if (period != null)
            {
                Context["DateStart"] = period.FbeginData.Format("yyyy-MM-dd");
                Context["DateEnd"] = period.FEndData.Format("yyyy-MM-dd");
            }
            else
            {
                var oldperiod = CacheCashierPeriod.GetData(2);
                if (oldperiod != null)
                {
                    Context["DateStart"] = oldperiod.FbeginData.Format("yyyy-MM-dd");
                    Context["DateEnd"] = oldperiod.FEndData.Format("yyyy-MM-dd");
                }
                else
                {
                    Context["DateStart"] = "";
                    Context["DateEnd"] = "";
                }
            }
        }
        [WebMethod]
        public ObjResult<bool> Process(CashierAccountBillListQueryParams par)
        {
            // The client's query parameters are passed on as they are, and the service's result is
            // returned unchanged.
            return IocManager.Resolve<ICashierAccountBillEditService>().CashierJournalUsing(par);
        }
    }
}
