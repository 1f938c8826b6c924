/*
 * Serves the screen that brings vouchers into the cash journal. Initialize publishes currency
 * lookups, the cashier start date as yyyy-MM-dd and a grid source with null parameters.
 * UsingVoucher hands its dto to the using-voucher service and returns the result.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Web.Core;
using Ac.Model.Cashier.Report;
using Ac.IBusiness.Cashier.Report;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 现金流水账调用凭证界面
    /// </summary>
    public class CashierJournalUsingVoucher : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetGridColumnDataSource(SourceType.Currency);

            AddClientContext("StartDate", Ac.Business.Core.Bill.PeriodService.CurrentCashierStartDate().Format("yyyy-MM-dd"));

            // Starts with null parameters, so it depends on the client to submit criteria before
            // rows can appear.
            Context["GridDataSource"] = new CashierJournalUsingVoucherDataSource(null);
        }
        [WebMethod]
        public ObjResult<bool> UsingVoucher(CashierJournalUsingVoucherItemDto par)
        {
            return IocManager.Resolve<ICashierJournalUsingVoucherService>().UsingVoucherItem(par);
        }
    }
}
