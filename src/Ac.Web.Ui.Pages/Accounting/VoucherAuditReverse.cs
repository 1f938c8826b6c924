/*
 * Backs the page that reverses voucher review in one batch. Initialize writes period info into the
 * context, and Processing refuses with an error while the general ledger is not open for the
 * user's Sid.
 */
using Ac.Business.Core.Bill;
using Ac.IBusiness.Bill;
using Ac.Model.Enum.Bill;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 反凭证审核
    /// </summary>
    public class VoucherAuditReverse : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetAcPeriodInfo();
        }


        /// <summary>
        /// 按条件处理
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> Processing()
        {
            // 总账开账才能执行该操作 //v3.2.10.2
            if (!PeriodService.IsAccountOpening(LoginUserInfo.Sid))
            {
                return ObjResult<bool>.Error("总账未开账，不能执行该操作");
            }

            // ReviewedCancel is the only difference from the review page's batch call; voucher
            // selection stays inside the service.
            return IocManager.Resolve<IVoucherBillService>().Batching(VoucherOperation.ReviewedCancel);
        }
    }
}
