/*
 * Decides whether the current user may perform a given action on the purchase-shipment bill page,
 * and publishes the matching permission flags to the page. The framework passes an ILimitData that
 * carries the page parameters and the requested action. Invoke maps each action to one
 * LimitSetting flag. Page access is the exception: it goes through the inherited IsVisit check,
 * which receives the bill type and the page's bill number. DataBind exposes the same flags under
 * fixed keys, so the page can show or hide controls to match what Invoke enforces.
 */
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI.Buy.BuyQCItemsBill;
using TelriDor.Web.CoreModules.UI.Buy.BuyQCBill;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyPQSendBill
{
    /// <summary>
    /// 采购发货权限验证
    /// </summary>
    public class BuyPQSendBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyPQSendBillLimitValidator()
        {

        }

        /// <summary>
        /// Returns true when the action is allowed. Each branch returns the value of a single
        /// permission flag.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // The as-cast gives null when the params are of another type. Only the SeePage branch
            // reads them.
            var pagerParams = data.PageParams as BuyPQSendPageParams;
            var limItem = (BuyPQSendBillPagePowerItem)data.LimitEnum;
            if (limItem == BuyPQSendBillPagePowerItem.SeePage)//访问页面
            {
                //当true时，判断提交的单据类型、过账表、单据ID和用户查看修改的单据（1代表查看）是一致且必须具有所属职员权限
                return base.IsVisit((int)BillType.BUY_PQSENDBILL_VCHTYPE, pagerParams.BillNumberId, "Bill_BuyPQIndex",
                    LimitSetting.LIMIT_BUY_PQSEND_BILL, false, LimitSetting.LIMIT_BUY_PQSEND_VIEW, false);
            }
            if (limItem == BuyPQSendBillPagePowerItem.SaveDraft)
            {
                // SaveDraft covers both new and existing bills. A bill number above zero means an
                // existing bill is being saved again, so the modify flag decides. Zero or below
                // means a new bill, so the bill-making flag decides. For example, number 57 checks
                // LIMIT_BUY_PQSEND_MODIFY, and number 0 checks LIMIT_BUY_PQSEND_BILL.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_BUY_PQSEND_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_BUY_PQSEND_BILL;
                }
            }
            if (limItem == BuyPQSendBillPagePowerItem.Modify)//修改
            {
                return LimitSetting.LIMIT_BUY_PQSEND_MODIFY;
            }
            if (limItem == BuyPQSendBillPagePowerItem.Delete)//删除单据
            {
                return LimitSetting.LIMIT_BUY_PQSEND_DELETE;
            }
            if (limItem == BuyPQSendBillPagePowerItem.Print)//打印
            {
                return LimitSetting.LIMIT_BUY_PQSEND_PRINT;
            }
            if (limItem == BuyPQSendBillPagePowerItem.Export)//导出
            {
                return LimitSetting.LIMIT_BUY_PQSEND_EXPORT;
            }
            // Any action value not matched above falls through to here and is allowed without a
            // check.
            return true;
        }

        /// <summary>
        /// The keys are the same in every bill validator shown here, so page scripts read them the
        /// same way for each bill. Only the flag behind each key differs.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_PQSEND_BILL);//制单
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_PQSEND_PRINT);//打印
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_PQSEND_EXPORT);//导出
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_PQSEND_MODIFY);//修改
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_PQSEND_VIEW); //查看
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_PQSEND_DELETE);//删除
            return result;
        }
    }

    /// <summary>
    /// 单位检验（采购发货单）用到的Params
    /// </summary>
    public class BuyPQSendPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否生成订单
        /// </summary>
        public bool IsOrderGenBill { get; set; }
        /// <summary>
        ///供应商ID
        /// </summary>
        public int GenDealBID { get; set; }

        /// <summary>
        /// 经办人ID
        /// </summary>
        public int GenEID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int GenDID { get; set; }

        /// <summary>
        /// 原始单据编号
        /// </summary>
        public long GenFromBillnumberId { get; set; }

        /// <summary>
        /// 原始单据ID列表
        /// </summary>
        public List<int> GenFromIds { get; set; }

    }
}
