/*
 * Decides whether the current operator may take each action on the loss bill page, and hands the
 * page the loss-bill permission settings to bind. Invoke turns the requested action into one
 * LimitSetting flag. Page visits go to the inherited IsVisit check, with the bill type, the bill
 * id and the new, load and view settings. DataBind packs all eight settings under fixed keys, and
 * does not depend on Invoke.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Stocks.LoseBill
{
    /// <summary>
    /// 报损单权限验证
    /// </summary>
    public class LoseBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoseBillLimitValidator()
        {

        }

        /// <summary>
        /// 验证权限
        /// </summary>
        /// <param name="data">页面数据</param>
        /// <returns>权限标识</returns>
        public bool Invoke(ILimitData data)
        {
            // The action to check arrives in LimitEnum and is read as a loss-bill power item.
            LoseBillPagePowerItem item = (LoseBillPagePowerItem)data.LimitEnum;
            if (item == LoseBillPagePowerItem.SeePage)
            {
                // The page params must be LoseBillPageParams here. Any other type makes the
                // as-cast yield null, and the BillNumberId read below then throws.
                LoseBillPageParams pageParams = data.PageParams as LoseBillPageParams;
                return IsVisit((int)BillType.LOSE_VCHTYPE, pageParams.BillNumberId, "Bill_StockIndex",
                    LimitSetting.LIMIT_LOSE_BILL, LimitSetting.LIMIT_LOSE_LOAD, LimitSetting.LIMIT_LOSE_VIEW);
            }
            else
            {
                if (item == LoseBillPagePowerItem.SaveDraft)
                {
                    // Saving a draft counts as an edit once the bill has an id. With id 15 the
                    // modify setting decides, and with id 0 the new-bill setting does.
                    return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_LOSE_MODIFY : LimitSetting.LIMIT_LOSE_BILL;
                }
            }
            // Each remaining action maps straight to its own setting.
            if (item == LoseBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_LOSE_MODIFY;
            }
            else if (item == LoseBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_LOSE_PASS;
            }
            else if (item == LoseBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_LOSE_LOAD;
            }
            else if (item == LoseBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_LOSE_DELETE;
            }
            else if (item == LoseBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_LOSE_PRINT;
            }
            else if (item == LoseBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_LOSE_EXPORT;
            }
            // Any action with no branch above is allowed.
            return true;
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="controller">页面控件对象</param>
        /// <returns>画面绑定里面的集合对象</returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // These key names match the other-in bill validator's, and only the settings behind
            // them differ, so page markup can read LimitSetting_BILL and the rest without knowing
            // the bill type.
            BinderLimitList binderList = new BinderLimitList();
            binderList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_LOSE_BILL);
            binderList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_LOSE_PASS);
            binderList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_LOSE_LOAD);
            binderList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_LOSE_PRINT);
            binderList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_LOSE_EXPORT);
            binderList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_LOSE_MODIFY);
            binderList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_LOSE_VIEW);
            binderList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_LOSE_DELETE);

            return binderList;
        }
    }
}
