/*
 * A page for renumbering vouchers. Initialize shows period info and enables the action only when
 * the user holds the permission and the account set is open for the login Sid. Processing passes
 * the request straight to the sort service and returns its result unchanged.
 */
using Ac.Business.Core.Bill;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;

namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 凭证重排
    /// </summary>
    public class VoucherNoSort : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetAcPeriodInfo();

            // 开了总账业务验证才显示此按钮【PeriodService.IsAccountOpening】
            Context["Limit_Voucher_No_Sort"] = UserPermission.Limit_Voucher_No_Sort 
                && PeriodService.IsAccountOpening(LoginUserInfo.Sid);
        }


        /// <summary>
        /// 开启重排
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> Processing(VoucherNoSortDto par)
        {
            return IocManager.Resolve<IVoucherNoSortService>().Sort(par);
        }
    }
}
