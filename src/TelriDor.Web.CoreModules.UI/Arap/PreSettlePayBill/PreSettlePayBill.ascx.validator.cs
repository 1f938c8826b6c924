/*
 * Decides the rights for the prepayment page. DataBind publishes each prepay limit to the page
 * under a LimitSetting_ key, and Invoke answers one power-item check at a time. Ini bills take a
 * single search limit for every action, while other bills map each power item to its own limit,
 * with page access checked through IsVisit.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using Galbenia.Dependency;
namespace TelriDor.Web.CoreModules.UI.Arap.PreSettlePayBill
{
    /// <summary>
    /// 预付款单权限数据绑定和判断
    /// </summary>
    public class PreSettlePayBillLimitValidator : TelriDor.Web.Core.Operator.ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// The keys are names the page reads from its context, and each value is read from
        /// LimitSetting when DataBind runs.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {   
            BinderLimitList binder = new BinderLimitList();
            binder.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PREPAY_BILL);
            binder.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PREPAY_PASS);
            binder.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PREPAY_LOAD);
            binder.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PREPAY_PRINT);
            binder.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PREPAY_EXPORT);
            binder.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PREPAY_MODIFY);
            binder.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PREPAY_VIEW);
            binder.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PREPAY_DELETE);
            return binder;
        }
        public bool Invoke(ILimitData data)
        {
            PreSettlePayBillPageParams pageParems = data.PageParams as PreSettlePayBillPageParams;
            //期初
            if (pageParems.Ini == 1)
            {//期初单据
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            //非期初
            PreSettlePayBillPagePowerItem item = (PreSettlePayBillPagePowerItem)data.LimitEnum;
            if (item == PreSettlePayBillPagePowerItem.SeePage)
            {
                // Viewing the page passes the bill type, the bill id, "Bill_ARAPIndex" and the
                // bill, load and view limits to IsVisit, which gives the answer.
                return this.IsVisit((int)BillType.PREPAY_VCHTYPE, pageParems.BillNumberId, "Bill_ARAPIndex", LimitSetting.LIMIT_PREPAY_BILL, LimitSetting.LIMIT_PREPAY_LOAD, LimitSetting.LIMIT_PREPAY_VIEW);
            }
            else if (item == PreSettlePayBillPagePowerItem.SaveDraft)
            {
                //保存或修改草稿
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_PREPAY_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_PREPAY_BILL;
                }
            }
            else if (item == PreSettlePayBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_PREPAY_MODIFY;
            }
            else if (item == PreSettlePayBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_PREPAY_PASS;
            }
            else if (item == PreSettlePayBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_PREPAY_LOAD;
            }
            else if (item == PreSettlePayBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_PREPAY_DELETE;
            }
            else if (item == PreSettlePayBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_PREPAY_PRINT;
            }
            else if (item == PreSettlePayBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_PREPAY_EXPORT;
            }
            // Any power item not listed above is allowed.
            return true;
        }
    }
}
