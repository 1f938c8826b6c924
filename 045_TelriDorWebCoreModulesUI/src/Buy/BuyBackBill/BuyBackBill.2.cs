namespace TelriDor.Web.CoreModules.UI.Buy.BuyBackBill
{
    using TelriDor.Web.CoreModules.UI.Buy.SaleBill;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Core.Operator;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Config;
    using Galbenia.Dependency;
    using TelriDor.Demo.Library.Templates.Download;
    using TelriDor.FrameWork.Collections;
    using TelriDor.Web.CommonModules;
    using TelriDor.Web.CoreModules;
    using TelriDor.Web.CoreModules.Application;
    using TelriDor.Web.CoreModules.Application.Accounts;
    using TelriDor.Web.CoreModules.Application.ArtificialCost;
    using TelriDor.Web.CoreModules.Application.Basic;
    using TelriDor.Web.CoreModules.Application.Buy;
    using TelriDor.Web.CoreModules.Application.CheckStock;
    using TelriDor.Web.CoreModules.Application.Common;
    using TelriDor.Web.CoreModules.Application.CreditFee;
    using TelriDor.Web.CoreModules.Application.CRM;
    using TelriDor.Web.CoreModules.Application.Domain;
    using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyBackBill;
    using TelriDor.Web.CoreModules.Application.Domain.Finance.ReceivePayment;
    using TelriDor.Web.CoreModules.Application.Domain.SaleStock.SaleStocakBill;
    using TelriDor.Web.CoreModules.Application.General;
    using TelriDor.Web.CoreModules.Application.GuildFee;
    using TelriDor.Web.CoreModules.Application.IDCard;
    using TelriDor.Web.CoreModules.Application.Interfaces;
    using TelriDor.Web.CoreModules.Application.LossException;
    using TelriDor.Web.CoreModules.Application.Members;
    using TelriDor.Web.CoreModules.Application.MoveStorage;
    using TelriDor.Web.CoreModules.Application.NsfreshManage;
    using TelriDor.Web.CoreModules.Application.NsVegManage;
    using TelriDor.Web.CoreModules.Application.OtherInBill;
    using TelriDor.Web.CoreModules.Application.OtherOutBill;
    using TelriDor.Web.CoreModules.Application.Permissions;
    using TelriDor.Web.CoreModules.Application.Permissions.Dtos;
    using TelriDor.Web.CoreModules.Application.PriceAdjust;
    using TelriDor.Web.CoreModules.Application.PtypeCheck;
    using TelriDor.Web.CoreModules.Application.Purchase;
    using TelriDor.Web.CoreModules.Application.PurchaseStock;
    using TelriDor.Web.CoreModules.Application.PurchaseStockOrder;
    using TelriDor.Web.CoreModules.Application.PurchaseStockStock;
    using TelriDor.Web.CoreModules.Application.RecallBill;
    using TelriDor.Web.CoreModules.Application.Sale;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
    using TelriDor.Web.CoreModules.Application.Sale.SaleReFund;
    using TelriDor.Web.CoreModules.Application.Sale.SaleStocakBill;
    using TelriDor.Web.CoreModules.Application.SaleChangeBill;
    using TelriDor.Web.CoreModules.Application.SaleOrderRemind;
    using TelriDor.Web.CoreModules.Application.SalePlan;
    using TelriDor.Web.CoreModules.Application.SalePush;
    using TelriDor.Web.CoreModules.Application.Shoe;
    using TelriDor.Web.CoreModules.Application.StockManagement;
    using TelriDor.Web.CoreModules.Application.StockManagement.Domain;
    using TelriDor.Web.CoreModules.Application.StockTaking.Domain.StockTakingBill;
    using TelriDor.Web.CoreModules.Application.StockTakingBill;
    using TelriDor.Web.CoreModules.Application.TallyStock;
    using TelriDor.Web.CoreModules.Application.TallyStockManage_GG;
    using TelriDor.Web.CoreModules.Application.Templates;
    using TelriDor.Web.CoreModules.Application.TransChangeBill;
    using TelriDor.Web.CoreModules.Application.TransferBill;
    using TelriDor.Web.CoreModules.Application.Validation;
    using TelriDor.Web.CoreModules.Application.VIPFight;
    using TelriDor.Web.CoreModules.Application.Wipe;
    using TelriDor.Web.CoreModules.BasicModules.VIPInfos;
    using TelriDor.Web.CoreModules.Chat;
    using TelriDor.Web.CoreModules.Dto;
    using TelriDor.Web.CoreModules.Dto.Common.Limits;
    using TelriDor.Web.CoreModules.Dto.Common.Custom;
    using TelriDor.Web.CoreModules.Dto.Common.Multiple;
    using TelriDor.Web.CoreModules.Dto.Common.PType;
    using TelriDor.Web.CoreModules.Dto.Common.Queries;
    using TelriDor.Web.CoreModules.Dto.Vip;
    using TelriDor.Web.CoreModules.Managers;
    using TelriDor.Web.CoreModules.Trans;
    using TelriDor.Web.CoreModules.UI.Common.Operator;
    using TelriDor.Web.CoreModules.UI.Common.Member;
    using TelriDor.Web.CoreModules.UI.Components;
    using TelriDor.Web.CoreModules.UI.Controls.Contract;
    using TelriDor.Web.CoreModules.UI.Operator;
    using TelriDor.Web.CoreModules.UI.Shared;
    using TelriDor.Web.CoreModules.UI.Shared.Authorization;
    using TelriDor.Web.CoreModules.UI.Shared.Login;
    using TelriDor.Web.CoreModules.UI.Templates;
    using TelriDor.Web.CoreModules.UI.Trans;
    using TelriDor.Web.CoreModules.UI.Vip;
    using TelriDor.Web.Logger.Logging;
    using TelriDor.Web.PushSDK.Exceptions;
    using Galbenia.Web;
    using Galbenia.Web.Script;
    using NPOI.HSSF.Util;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.Models;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Domain;
    using TelriDor.Demo.Library.Templates.BasicBill;
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Domain.Buy.PurchaseOrder.PurchaseOrderBill.Domain;
    using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.CoreModules.UI.Components.Bill.Buy.BuyRequestBill.Impl;

    /// <summary>
    /// use for save the params for 退货订单
    /// </summary>
    public class BuyBackBillPageParams : BillPageBaseParams
    {
        public BuyBackBillPageParams() { }
    }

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
            var pageParams = data.PageParams as BuyBackBillPageParams;
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            var pagePowerItem = (BuyBackBillPagePowerItem)data.LimitEnum;
            if (pagePowerItem == BuyBackBillPagePowerItem.SeePage)
            {
                //请参考销售单
                return base.IsVisit((int)BillType.DRA01, pageParams.BillNumberId, "Bill_BuyIndex", LimitSetting.LIMIT_BUY_BACK_BILL, LimitSetting.LIMIT_BUY_BACK_LOAD, LimitSetting.LIMIT_BUY_BACK_VIEW, true);
            }
            else if (pagePowerItem == BuyBackBillPagePowerItem.SaveDraft)
            {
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

            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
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
