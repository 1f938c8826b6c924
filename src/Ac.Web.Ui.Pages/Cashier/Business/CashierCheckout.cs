/*
 * Runs the cashier period checkout. Initialize reads the current cashier period for the user's Sid
 * from the cache and shows it as year-and-period text, or "无" when there is none. Saving is
 * enabled only when a period exists and the user holds the checkout query permission.
 */
using System;
using Galbenia.Web;
using Ac.Web.Core;
using Ac.Model;
using Galbenia.Web.Script;
using Ac.IBusiness.Cashier;
using Ac.IBusiness.Cashier.Business;
using Galbenia.Web.Ajax;
using Ac.Core;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    public class CashierCheckout : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var period = Ac.Core.Cache.CacheCashierCurrentPeriod.GetData(LoginUserInfo.Sid);
            Context["PeriodInfo"] = period == null ? "无" : string.Format("{0}年{1}期间", period.FYear, period.FMonth);
            // False both when no current period is cached and when the permission is missing.
            Context["Limit_Save"] = period != null && UserPermission.Limit_CashierCheckout_Query;
        }
        [WebMethod]
        public ObjResult<Boolean> Processing()
        {
            // The service receives the logged-in user's Sid, the same one used to read the
            // period above.
            int sid = LoginUserInfo.Sid;
            return IocManager.Resolve<ICashierCheckoutService>().Checkout(sid);
        }
    }
}
