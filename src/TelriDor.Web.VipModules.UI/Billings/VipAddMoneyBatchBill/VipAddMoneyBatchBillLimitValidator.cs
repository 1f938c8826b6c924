/*
 * Decides the batch top-up bill page's rights and exposes them to the view. DataBind publishes the
 * eight batch-top-up limit flags under LimitSetting_ names for the page. Invoke maps each power
 * item to one limit flag. SeePage is delegated to IsVisit, and SaveDraft depends on whether the
 * bill already exists. Any item without a branch, such as Import, is allowed.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System.Web;

namespace TelriDor.Web.VipModules.UI.Billings.VipAddMoneyBatchBill
{
    public class VipAddMoneyBatchBillLimitValidator : ValidatorIsVisit, ILimitValidator,
     IPageContextWithLimitSettings, ITransientDependency
    {
        /// <summary>
        /// 绑定页面
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            var list = new BinderLimitList();
            // Each key pairs a page-side name with the operator's current limit value for that
            // action.
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_VIPCZ_BATCH_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_VIPCZ_BATCH_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_VIPCZ_BATCH_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_VIPCZ_BATCH_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_VIPCZ_BATCH_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_VIPCZ_BATCH_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_VIPCZ_BATCH_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_VIPCZ_BATCH_DELETE);
            return list;
        }
        /// <summary>
        /// 调用权限控制服务
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
        {
            var ctx = (VipAddMoneyBatchBillPagePowerItem)data.LimitEnum;
            if (ctx == VipAddMoneyBatchBillPagePowerItem.SeePage)
            {
                // This branch expects PageParams to be a VipAddMoneyBatchBillPageParams; the bill
                // number id and three limits go to IsVisit for the final decision.
                VipAddMoneyBatchBillPageParams pageParams = data.PageParams as VipAddMoneyBatchBillPageParams;
                return IsVisit((int)BillType.QP_VIP_PLADDMONEY_VCHTYPE, pageParams.BillNumberId, "Bill_VIPChargeIndex"
                    , LimitSetting.LIMIT_VIPCZ_BATCH_BILL, LimitSetting.LIMIT_VIPCZ_BATCH_LOAD, LimitSetting.LIMIT_VIPCZ_BATCH_VIEW);
            }
            else if (ctx == VipAddMoneyBatchBillPagePowerItem.SaveDraft)
            {
                
                // A positive bill number id selects the modify limit, as for a saved bill. Zero or
                // less selects the bill-entry limit used for a new bill.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_VIPCZ_BATCH_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_VIPCZ_BATCH_BILL;
                }
            }
            else if (ctx == VipAddMoneyBatchBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_VIPCZ_BATCH_MODIFY;
            }
            else if (ctx == VipAddMoneyBatchBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_VIPCZ_BATCH_PASS;
            }
            else if (ctx == VipAddMoneyBatchBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_VIPCZ_BATCH_LOAD;
            }
            else if (ctx == VipAddMoneyBatchBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_VIPCZ_BATCH_DELETE;
            }
            else if (ctx == VipAddMoneyBatchBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_VIPCZ_BATCH_PRINT;
            }
            else if (ctx == VipAddMoneyBatchBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_VIPCZ_BATCH_EXPORT;
            }
            else
            {
                // Items without a branch of their own, here only Import, are allowed without any
                // limit check.
                return true;
            }
        }
    }
}
