/*
 * Drives the web page for a bill of type ALLOT_BACK_VCHTYPE. On page setup the controller puts
 * either a loaded bill or a blank one into the page context, along with display switches taken
 * from user and application settings. Its web methods save, pass and load the bill, and look up
 * stock quantities, bill codes and neighbouring bills, mostly by handing off to
 * IAllotBackBillAppService and IPublicAppService. Save and Pass catch a ValidationException and
 * return its errors as a result. AllotBackBillLimitValidator maps each page power item to a limit
 * setting, and DataBind hands the same limit flags to the page under fixed keys.
 */
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Stocks.AllotBackBill
{
    [NeedLogin]
    [AuthorityProvider(typeof(AllotBackBillLimitValidator), AllotBackBillPagePowerItem.SeePage)]
    public class AllotBackBill : BillBaseController<AllotBackBillPageParams>, IBillPages
    {
        /// <summary>
        /// Fixed bill type for this page. It binds the app service, creates blank bills and selects
        /// which bills previous/next navigation walks through.
        /// </summary>
        public BillType BillTypes { get { return BillType.ALLOT_BACK_VCHTYPE; } }
        public IAllotBackBillAppService AllotBackBillAppService { get; private set; }
        public IPublicAppService PublicAppService { get; private set; }
        public AllotBackBill()
        {
            AllotBackBillAppService = Resolve<IAllotBackBillAppService>();
            // The bill type is bound right after the service is resolved, so it is already in
            // place before any web method on this controller uses the service.
            AllotBackBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Only a positive BillNumberId loads a stored bill. Missing page params, or an id of 0
            // or less, give a fresh bill from NewBill. For example, BillNumberId 0 takes the else
            // branch and produces a blank bill.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else
            {
                if (pageParams.BillNumberId > 0)
                {
                    long _number = pageParams.BillNumberId;
                    var _bill = LoadBill(_number);
                    Context["Bill"] = _bill;
                }
                else
                {
                    Context["Bill"] = PublicAppService.NewBill(BillTypes);
                }
            }
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // Goods number, production date and valid date each need both the user switch and
            // AllowDateGoodsnumberCosting to be true. That service call is made once per flag.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            // Multiple warehouses are always switched off for this bill page, whatever the
            // settings say.
            Context["IfUseMulKtype"] = false;
            // The assistant unit shows only when double units are also enabled. With DoubleUnit
            // false it stays hidden even if IfUsePAssistantUnit is true.
            Context["IfUsePAssistantUnit"] = UserConfigSetting.DoubleUnit && UserConfigSetting.IfUsePAssistantUnit;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfUseSerial"] = ApplicationSetting.CheckCanSerial();
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }

        [WebMethod]
        [MethodAuthority(AllotBackBillPagePowerItem.Modify)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(AllotBackBillInput allotBill)
        {
            try
            {
                // A successful save returns the service's own result unchanged.
                var _result = AllotBackBillAppService.Save(allotBill);
                return _result;
            }
            catch (ValidationException ex)
            {
                // Errors from every validated object are flattened into one list and returned as a
                // result. Exceptions of other types are not caught and propagate to the caller.
                return ex.Objects.SelectMany(i => i.Errors).ToList()
                    .AsResult();
            }
        }

        [WebMethod]
        [MethodAuthority(AllotBackBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(AllotBackBillInput saleBill)
        {
            try
            {
                // Takes the same input type as Save and handles validation errors the same way.
                var _result = AllotBackBillAppService.Pass(saleBill);
                return _result;
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList()
                    .AsResult();
            }
        }

        [WebMethod]
        public AllotBackBillOutput LoadBill(long billnumberId)
        {
            return AllotBackBillAppService.LoadBill(billnumberId);
        }

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a new bill header from the header of the bill just saved, so the page can
            // start the next bill from it.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            var code = PublicAppService.GetBillCode(bill);
            // The `as` cast yields null when the returned code is not a string.
            return code as string;
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the draft flag to the status the service expects. draft 1 gives status 0, and
            // any other value, such as 0 or 2, gives status 1.
            int _status = 0;
            if (draft == 1)
                _status = 0;
            else
                _status = 1;
            return PublicAppService.IsPrintTipRequired(billtype, _status);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag is written onto the shared service before NewBill, so it must be set
            // first. It defaults to false when the key is absent, and the value stays on the
            // service after the call returns.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.NewBill(this.BillTypes);
        }

        /// <summary>
        /// 上一张，下一张单据
        /// </summary>
        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to id -1, falg 1 and IsIni false before the query is passed
            // on unchanged.
            long billnumberid = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool _IsIni = param.GetValue("IsIni", false);
            return this.PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billnumberid, falg, _IsIni);
        }
    }

    public class AllotBackBillLimitValidator :
        ValidatorIsVisit,
        ILimitValidator,
        ITransientDependency,
        IPageContextWithLimitSettings
    {
        public bool Invoke(ILimitData data)
        {
            // LimitEnum is cast to this page's power items, so the switch only recognises values
            // of that enum.
            var item = (AllotBackBillPagePowerItem)data.LimitEnum;
            switch (item)
            {
                case AllotBackBillPagePowerItem.SeePage:
                    {
                        // PageParams is read as AllotBackBillPageParams, and its BillNumberId lets
                        // IsVisit check visibility of the particular bill being opened.
                        var _param = data.PageParams as AllotBackBillPageParams;
                        bool _limitFlag = IsVisit((int)BillType.ALLOT_BACK_VCHTYPE,
                                            _param.BillNumberId,
                                            "Bill_StockIndex",
                                            LimitSetting.LIMIT_ALLOTRETURN_BILL,
                                            LimitSetting.LIMIT_ALLOTRETURN_LOAD,
                                            LimitSetting.LIMIT_ALLOTRETURN_BILL_VIEW,
                                            true);
                        return _limitFlag;
                    }
                case AllotBackBillPagePowerItem.SaveDraft:
                    {
                        // Saving a draft of an existing bill (id above 0) needs the modify limit.
                        // A new bill needs only the basic bill limit.
                        if (getBillNumberID(data) > 0)
                        {
                            return LimitSetting.LIMIT_ALLOTRETURN_BILL_MODIFY;
                        }
                        return LimitSetting.LIMIT_ALLOTRETURN_BILL;
                    }
                case AllotBackBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_ALLOTRETURN_BILL_MODIFY;
                case AllotBackBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_ALLOTRETURN_PASS;
                case AllotBackBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_ALLOTRETURN_LOAD;
                case AllotBackBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_ALLOTRETURN_BILL_PRINT;
                case AllotBackBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_ALLOTRETURNB_BILL_EXPORT;
                // Any power item not listed here is allowed.
                default:
                    return true;
            }
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Exposes to the page the same seven limit settings that Invoke checks, each under a
            // fixed key.
            var _items = new BinderLimitList();
            _items.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_ALLOTRETURN_BILL);
            _items.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_ALLOTRETURN_PASS);
            _items.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_ALLOTRETURN_LOAD);
            _items.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_ALLOTRETURN_BILL_PRINT);
            _items.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_ALLOTRETURNB_BILL_EXPORT);
            _items.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_ALLOTRETURN_BILL_MODIFY);
            _items.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_ALLOTRETURN_BILL_VIEW);
            return _items;
        }
    }

    /// <summary>
    /// Adds no members. It only gives this controller and its validator a parameter type of their
    /// own.
    /// </summary>
    public class AllotBackBillPageParams : BillPageBaseParams
    {

    }
}
