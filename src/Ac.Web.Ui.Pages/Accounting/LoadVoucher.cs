/*
 * Sets up the voucher-loading page and passes the user's voucher-find permission to the client
 * context.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;


namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 加载凭证
    /// </summary>
    [NeedLogin]
    public class LoadVoucher : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["Limit_VoucherFind"] = UserPermission.Limit_VoucherFind;
        }
    }
}
