/*
 * Checks permissions for the purchase quality-inspection bill page that BuyQCBill names in its
 * AuthorityProvider attribute, and exposes the same flags to that page. Invoke maps each requested
 * action to one LimitSetting flag, using the inherited IsVisit for page access, and DataBind
 * publishes those flags under the shared keys. BuyQCPageParams carries the extra data that
 * Initialize uses to generate a bill from shipment lines.
 */
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCBill
{
    /// <summary>
    /// 采购质检单权限验证
    /// </summary>
    public class BuyQCBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyQCBillLimitValidator()
        {

        }

        /// <summary>
        /// Returns true when the action is allowed. The page params are read only for the SeePage
        /// check.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            var pagerParams = data.PageParams as BuyQCPageParams;
            var limItem = (BuyQCBillPagePowerItem)data.LimitEnum;
            if (limItem == BuyQCBillPagePowerItem.SeePage)//访问页面
            {
                //当true时，判断提交的单据类型、过账表、单据ID和用户查看修改的单据（1代表查看）是一致且必须具有所属职员权限
                return base.IsVisit((int)BillType.BUY_QCBILL_VCHTYPE, pagerParams.BillNumberId, "Bill_BuyPQIndex",
                    LimitSetting.LIMIT_BUY_QC_BILL, false, LimitSetting.LIMIT_BUY_QC_VIEW,false);
            }
            if (limItem == BuyQCBillPagePowerItem.SaveDraft)
            {
                // A bill number above zero checks the modify flag, and anything else checks the
                // bill-making flag. BuyQCBill's Save and Audit both name SaveDraft, so both follow
                // this rule.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_BUY_QC_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_BUY_QC_BILL;
                }
            }
            if (limItem == BuyQCBillPagePowerItem.Modify)//修改
            {
                return LimitSetting.LIMIT_BUY_QC_MODIFY;
            }
            if (limItem == BuyQCBillPagePowerItem.Delete)//删除单据
            {
                return LimitSetting.LIMIT_BUY_QC_DELETE;
            }
            if (limItem == BuyQCBillPagePowerItem.Print)//打印
            {
                return LimitSetting.LIMIT_BUY_QC_PRINT;
            }
            if (limItem == BuyQCBillPagePowerItem.Export)//导出
            {
                return LimitSetting.LIMIT_BUY_QC_EXPORT;
            }
            // Any action value not matched above is allowed without a check.
            return true;
        }

        /// <summary>
        /// Publishes the six QC flags under the shared keys, matching the flags Invoke checks for
        /// each action.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_QC_BILL);//制单
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_QC_PRINT);//打印
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_QC_EXPORT);//导出
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_QC_MODIFY);//修改
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_QC_VIEW); //查看
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_QC_DELETE);//删除
            return result;
        }
    }

    /// <summary>
    /// 用到的Params
    /// </summary>
    public class BuyQCPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否生成——采购发货带过来的单据
        /// </summary>
        public bool IsPQSendGenBill { get; set; }

        /// <summary>
        /// 原始单据编号
        /// </summary>
        public long FromBillnumberId { get; set; }

        /// <summary>
        /// 原始单据ID列表
        /// </summary>
        public List<int> FromIds { get; set; }
    }

}
