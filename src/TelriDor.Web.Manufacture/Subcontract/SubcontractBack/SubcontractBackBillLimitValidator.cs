/*
 * Decides whether the current user may carry out a given action on the subcontract-back bill page,
 * and lists the permission flags the page shows. Invoke first checks the Ini mode on the page
 * parameters. It then reads the requested power item and maps it to a LimitSetting flag. SeePage
 * is delegated to the inherited IsVisit, and SaveDraft depends on whether the bill already has a
 * number. DataBind returns eight named flags for the client.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;

using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    /// <summary>
    /// 单据页操作权限验证器
    /// </summary>
    public class SubcontractBackBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {

        #region ILimitValidator 成员
        /// <summary>
        /// 验证器执行方法
        /// </summary>
        /// <param name="data">验证数据</param>
        /// <returns>是否有权限</returns>
        public bool Invoke(ILimitData data)
        {
            // The cast uses "as", and the Ini check below reads PageParam before any other step,
            // so the parameters are expected to be SubcontractBackBillPageParams.
            var PageParam = (data.PageParams as SubcontractBackBillPageParams);

            // When Ini is 1, only the initial-bill search flag counts, whatever action was
            // requested.
            if (PageParam.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            // Only reached when Ini is not 1.
            SubcontractBackBillPagePowerItem powerItem = (SubcontractBackBillPagePowerItem)data.LimitEnum;

            //页面单据列表查看权限
            if (powerItem == SubcontractBackBillPagePowerItem.SeePage)
            {
                // The arguments are the bill type, the bill number, the index page name and the
                // create, load and view flags, followed by true.
                return IsVisit((int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE, PageParam.BillNumberId, "Bill_SubcontractIndex", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL,
                    LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_LOAD, LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_VIEW, true);
            }

            //权限判断
            if (powerItem == SubcontractBackBillPagePowerItem.SaveDraft)
            {
                // An existing bill needs the modify flag, and a new one needs the create flag. For
                // example, a bill numbered 15 saves only if LIMIT_SUBCONTRACTBACK_BILL_MODIFY is
                // set, while 0 checks LIMIT_SUBCONTRACTBACK_BILL.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_MODIFY;
                }
                return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL;
            }
            else if (powerItem == SubcontractBackBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_MODIFY;
            }
            else if (powerItem == SubcontractBackBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_PASS;
            }
            else if (powerItem == SubcontractBackBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_LOAD;
            }
            else if (powerItem == SubcontractBackBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_DELETE;
            }
            else if (powerItem == SubcontractBackBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_PRINT;
            }
            else if (powerItem == SubcontractBackBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_EXPORT;
            }


            // Power items not matched above are allowed.
            return true;
        }

        /// <summary>
        /// 设置权限列表内容
        /// </summary>
        /// <param name="controller">界面控制器</param>
        /// <returns>权限列表</returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // Each key pairs a client-side name with the current value of its flag. Create, pass,
            // load, print, export, modify, view and delete are listed.
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTBACK_BILL_DELETE);
            return list;
        }
        #endregion
    }
}
