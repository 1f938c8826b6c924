/*
 * Decides whether the current operator may take each action on the other-in stock bill page, and
 * gives the page the other-in permission settings. Invoke reduces the requested action to a single
 * LimitSetting flag. Page visits are passed to the inherited IsVisit check, along with the bill
 * type, the bill id and the new, load and view settings. DataBind needs no page state and returns
 * all eight settings under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.OtherInBill
{
    /// <summary>
    /// 其他入库单权限验证
    /// </summary>
    public class OtherInBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OtherInBillLimitValidator()
        {

        }

        /// <summary>
        /// 验证权限
        /// </summary>
        /// <param name="data">页面数据</param>
        /// <returns>权限标识</returns>
        public bool Invoke(ILimitData data)
        {
            // LimitEnum holds the action being checked and is read as an other-in power item.
            OtherInBillPagePowerItem item = (OtherInBillPagePowerItem)data.LimitEnum;
            if (item == OtherInBillPagePowerItem.SeePage)
            {
                // This path expects OtherInBillPageParams. With any other params type the as-cast
                // gives null, and reading BillNumberId throws.
                OtherInBillPageParams pageParams = data.PageParams as OtherInBillPageParams;
                return IsVisit((int)TelriDor.Web.Models.BillType.OTHERINBILLL_VCHTYPE, pageParams.BillNumberId, "Bill_StockIndex",
                    LimitSetting.LIMIT_OTHERIN_BILL, LimitSetting.LIMIT_OTHERIN_LOAD, LimitSetting.LIMIT_OTHERIN_VIEW);
            }
            else
            {
                if (item == OtherInBillPagePowerItem.SaveDraft)
                {
                    // A draft save on a bill that already has an id, say 42, needs the modify
                    // setting. A new bill with id 0 needs the new-bill setting.
                    return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_OTHERIN_MODIFY : LimitSetting.LIMIT_OTHERIN_BILL;
                }
            }
            // The remaining actions each return their matching setting directly.
            if (item == OtherInBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_OTHERIN_MODIFY;
            }
            else if (item == OtherInBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_OTHERIN_PASS;
            }
            else if (item == OtherInBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_OTHERIN_LOAD;
            }
            else if (item == OtherInBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_OTHERIN_DELETE;
            }
            else if (item == OtherInBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_OTHERIN_PRINT;
            }
            else if (item == OtherInBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_OTHERIN_EXPORT;
            }
            // Any action not matched above passes without a check.
            return true;
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="controller">页面控件对象</param>
        /// <returns>画面绑定里面的集合对象</returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // These are the same keys the loss bill validator uses, so shared page bindings work
            // for either bill type.
            BinderLimitList binderList = new BinderLimitList();
            binderList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_OTHERIN_BILL);
            binderList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_OTHERIN_PASS);
            binderList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_OTHERIN_LOAD);
            binderList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_OTHERIN_PRINT);
            binderList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_OTHERIN_EXPORT);
            binderList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_OTHERIN_MODIFY);
            binderList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_OTHERIN_VIEW);
            binderList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_OTHERIN_DELETE);

            return binderList;
        }
    }
}
