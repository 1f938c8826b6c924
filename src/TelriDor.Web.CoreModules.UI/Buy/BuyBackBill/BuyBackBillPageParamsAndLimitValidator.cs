/*
 * Gives buy-back bill pages their own parameter type and a permission validator for them.
 * BuyBackBillPageParams adds nothing to BillPageBaseParams; it exists so that Invoke can cast
 * PageParams to it. Invoke first sends pages with Ini == 1 to a single search flag. Otherwise it
 * maps each page operation to a LIMIT_BUY_BACK flag, and page visits go to the inherited IsVisit.
 * DataBind publishes the same flags to the page under LimitSetting_ keys.
 */
namespace TelriDor.Web.CoreModules.UI.Buy.BuyBackBill
{
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Core.Operator;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Config;
    using Galbenia.Dependency;
    using TelriDor.Web.CommonModules;
    using TelriDor.Web.CoreModules;
    using TelriDor.Web.CoreModules.Application;
    using TelriDor.Web.CoreModules.Application.Buy;
    using TelriDor.Web.CoreModules.Application.Common;
    using TelriDor.Web.CoreModules.Application.Domain;
    using TelriDor.Web.CoreModules.Application.Sale;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
    using Galbenia.Web;
    using Galbenia.Web.Script;
    using NPOI.HSSF.Util;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.Models;
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.Common;

    /// <summary>
    /// use for save the params for 退货订单
    /// </summary>
    public class BuyBackBillPageParams : BillPageBaseParams
    {
        public BuyBackBillPageParams() { }
    }

    /// <summary>
    /// Holds no state of its own, so each Invoke result depends only on the ILimitData passed in
    /// and the current LimitSetting values. IsVisit and getBillNumberID come from ValidatorIsVisit.
    /// </summary>
    public class BuyBackBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyBackBillLimitValidator()
        {
           
        }

        /// <summary>
        /// 是否有显示这个数据的权限，如果为false将不会显示（如果当前数据维持不变）
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // PageParams must be a BuyBackBillPageParams. Otherwise the as cast yields null and
            // the Ini read just below throws.
            var pageParams = data.PageParams as BuyBackBillPageParams;
            // This is checked before the operation type. So with Ini == 1, every operation,
            // SeePage and Delete included, is decided by LIMIT_INI_BILL_SEARCH alone.
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            var pagePowerItem = (BuyBackBillPagePowerItem)data.LimitEnum;
            // Page visits use the same IsVisit pattern as the other bill validators, with the
            // buy-back bill, load and view flags and an extra trailing true argument.
            if (pagePowerItem == BuyBackBillPagePowerItem.SeePage)
            {
                //请参考销售单
                return base.IsVisit((int)BillType.BUYBACK_VCHTYPE, pageParams.BillNumberId, "Bill_BuyIndex", LimitSetting.LIMIT_BUY_BACK_BILL, LimitSetting.LIMIT_BUY_BACK_LOAD, LimitSetting.LIMIT_BUY_BACK_VIEW, true);
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.SaveDraft)
            {
                // The id comes from getBillNumberID, not from pageParams.BillNumberId. A positive
                // id marks an existing bill and needs the modify flag; 0 or less needs the create
                // flag.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_BUY_BACK_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_BUY_BACK_BILL;
                }
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.Modify)
            {
                // An explicit Modify request checks the same flag that SaveDraft uses for existing
                // bills.
                return LimitSetting.LIMIT_BUY_BACK_MODIFY;
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_BUY_BACK_PASS;
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_BUY_BACK_LOAD;
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_BUY_BACK_DELETE;
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_BUY_BACK_PRINT;
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.Import)
            {
                return LimitSetting.LIMIT_BUY_BACK_IMPORT;
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_BUY_BACK_EXPORT;
            } 

            // Operation values with no branch above are allowed.
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Unlike the charge-off validator, this list includes IMPORT. It has no entry for the
            // search flag that Invoke uses when Ini == 1.
            BinderLimitList barList = new BinderLimitList();
            barList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_BACK_BILL);
            barList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_BUY_BACK_PASS);
            barList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_BUY_BACK_LOAD);
            barList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_BACK_PRINT);
            barList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_BACK_EXPORT);
            barList.AddItems("LimitSetting_IMPORT", LimitSetting.LIMIT_BUY_BACK_IMPORT);
            barList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_BACK_MODIFY);
            barList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_BACK_VIEW);
            barList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_BACK_DELETE);
            return barList;
        }
    }
}
