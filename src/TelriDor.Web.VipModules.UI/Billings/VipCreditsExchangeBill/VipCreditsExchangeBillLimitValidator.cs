/*
 * Decides which actions the current user may take on the QP_CENTCHANGE_VCHTYPE bill page. DataBind
 * hands eight rights to the page under their KeyConst keys so the client can enable its controls.
 * Invoke answers the per-action checks raised by the authority attributes on the page controller.
 * Opening the page goes through IsVisit, inherited from ValidatorIsVisit, with the bill id and the
 * create, load and view rights.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsExchangeBill
{
    public class VipCreditsExchangeBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency
    {
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList limits = new BinderLimitList();
            limits.AddItems(KeyConst.LimitSetting_BILL, LimitSetting.LIMIT_CENTCHANGE_BILL);
            limits.AddItems(KeyConst.LimitSetting_PASS, LimitSetting.LIMIT_CENTCHANGE_PASS);
            limits.AddItems(KeyConst.LimitSetting_LOAD, LimitSetting.LIMIT_CENTCHANGE_LOAD);
            limits.AddItems(KeyConst.LimitSetting_PRINT, LimitSetting.LIMIT_CENTCHANGE_PRINT);
            limits.AddItems(KeyConst.LimitSetting_EXPORT, LimitSetting.LIMIT_CENTCHANGE_EXPORT);
            limits.AddItems(KeyConst.LimitSetting_MODIFY, LimitSetting.LIMIT_CENTCHANGE_MODIFY);
            limits.AddItems(KeyConst.LimitSetting_VIEW, LimitSetting.LIMIT_CENTCHANGE_VIEW);
            limits.AddItems(KeyConst.LimitSetting_DELETE, LimitSetting.LIMIT_CENTCHANGE_DELETE);

            return limits;
        }

        /// <summary>
        /// 单据的权限检查（当数据为draft时，会检查“草稿单据可见”权限）
        /// </summary>
        /// <param name="data">权限数据</param>
        /// <returns>是否可见</returns>
        public bool Invoke(ILimitData data)
        {
            var limit = (VipCreditsExchangeBillPagePowerItem)data.LimitEnum;
            if (limit == VipCreditsExchangeBillPagePowerItem.SeePage)
            {
                var pageParams = data.PageParams as VipCreditsExchangeBillPageParams;
                // Passes the bill type, the requested bill id, a page key and three rights to
                // IsVisit, which decides whether the page may be opened.
                return IsVisit((int)BillType.QP_CENTCHANGE_VCHTYPE, pageParams.BillNumberId, "Bill_VipPointExchangeIndex",
                LimitSetting.LIMIT_CENTCHANGE_BILL,
                LimitSetting.LIMIT_CENTCHANGE_LOAD,
                LimitSetting.LIMIT_CENTCHANGE_VIEW);


            }
            else if (limit == VipCreditsExchangeBillPagePowerItem.SaveDraft)
            {
                // SaveDraft needs the modify right when getBillNumberID returns a positive id,
                // meaning an existing bill, and the create right otherwise. For example, id 0
                // checks LIMIT_CENTCHANGE_BILL.
                return 0 < getBillNumberID(data) ? LimitSetting.LIMIT_CENTCHANGE_MODIFY : LimitSetting.LIMIT_CENTCHANGE_BILL;//ver2.2为复制另存增加方法
            }
            else if (limit == VipCreditsExchangeBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_CENTCHANGE_MODIFY;
            }
            else if (limit == VipCreditsExchangeBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_CENTCHANGE_PASS;
            }
            else if (limit == VipCreditsExchangeBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_CENTCHANGE_LOAD;
            }
            else if (limit == VipCreditsExchangeBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_CENTCHANGE_DELETE;
            }
            else if (limit == VipCreditsExchangeBillPagePowerItem.Print)//打印
            {
                return LimitSetting.LIMIT_CENTCHANGE_PRINT;
            }
            else if (limit == VipCreditsExchangeBillPagePowerItem.Export)//导出
            {
                return LimitSetting.LIMIT_CENTCHANGE_EXPORT;
            }
            // Actions without a branch here are always allowed.
            return true;
        }
    }
}
