/*
 * Decides whether the current user may perform a given action on the subcontract stock-check bill
 * page, and lists the flags the page shows. Invoke reads the requested power item and maps it to
 * LimitSetting flags. SeePage is delegated to the inherited IsVisit. Unlike the subcontract-back
 * validator, there is no Ini branch and unmatched items are denied. DataBind returns six named
 * flags.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;

using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractCheck
{
    /// <summary>
    /// 单据页操作权限验证器
    /// </summary>
    public class SubcontractCheckBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        #region ILimitValidator 成员
        /// <summary>
        /// 验证器执行方法
        /// </summary>
        /// <param name="data">验证数据</param>
        /// <returns>是否有权限</returns>
        public bool Invoke(ILimitData data)
        {
            // The power item is read before the page parameters, which are cast only inside the
            // SeePage branch.
            SubcontractCheckBillPagePowerItem powerItem = (SubcontractCheckBillPagePowerItem)data.LimitEnum;

            //页面单据列表查看权限
            if (powerItem == SubcontractCheckBillPagePowerItem.SeePage)
            {
                SubcontractCheckBillPageParams pageParams = data.PageParams as SubcontractCheckBillPageParams;
                // The load argument is the literal true, and the view argument is true if either
                // the view flag or the modify flag is set.
                return IsVisit((int)BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE, pageParams.BillNumberId, "Bill_SubcontractStockCheckIndex", LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL, true,
                    LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_VIEW || LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_MODIFY, true);
            }

            //权限判断
            if (powerItem == SubcontractCheckBillPagePowerItem.SaveDraft)
            {
                // Either the create flag or the modify flag allows saving a draft, without
                // checking whether the bill already has a number.
                return LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL || LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_MODIFY;
            }
            else if (powerItem == SubcontractCheckBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_MODIFY;
            }
            else if (powerItem == SubcontractCheckBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_DELETE;
            }
            else if (powerItem == SubcontractCheckBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_PRINT;
            }
            else if (powerItem == SubcontractCheckBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_EXPORT;
            }

            // Any other power item, including Pass and Load, which have no branch here, is
            // refused.
            return false;
        }

        /// <summary>
        /// 设置权限列表内容
        /// </summary>
        /// <param name="controller">界面控制器</param>
        /// <returns>权限列表</returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // There are no pass or load entries here. Only create, print, export, modify, view and
            // delete are exposed to the client.
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTSTOCKCHECK_BILL_DELETE);
            return list;
        }
        #endregion
    }
}
