/*
 * Serves the purchase-request bill page. Initialize fills Context with the bill header and the
 * display switches the page template reads. The [WebMethod] members answer the page's AJAX calls,
 * nearly all by passing their arguments straight to IPublicAppService or
 * IBuyRequestBillAppService. Both services are resolved once in the constructor and shared by
 * every call on the instance. Rights come from BuyRequestBillLimitValidator, which maps each
 * BuyRequestBillPagePowerItem to a LimitSetting flag; the page and Save are tied to it through
 * their attributes, and DataBind hands the same flags to the page under fixed keys.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.Web.BillPublicService.MultipleAccount;
using AutoMapper;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyRequestBill
{
    /// <summary>
    /// Login is required, and page access is checked by BuyRequestBillLimitValidator with the
    /// SeePage item. BillTypes pins every PublicAppService call that takes a bill type to
    /// BUYREQUESTBILL_VCHTYPE.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BuyRequestBillLimitValidator), BuyRequestBillPagePowerItem.SeePage)]
    /// <summary>
    /// 采购申请单
    /// </summary>
    public class BuyRequestBill : BillBaseController<BuyRequestBillPageParams>, IBillPages
    {
        /// <summary>
        /// 单据类型:采购申请单
        /// </summary>
        public BillType BillTypes => BillType.BUYREQUESTBILL_VCHTYPE;

        public IBuyRequestBillAppService BuyRequestBillAppService { get; }

 
        public IPublicAppService PublicAppService { get; }

        private BillType billType { get; }


        public BuyRequestBill()
        {

            // Both services are resolved at construction, so they exist before Initialize or any
            // web method runs.
            BuyRequestBillAppService = Resolve<IBuyRequestBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();

        }

        public override void Initialize()
        {
            base.Initialize();
            // Only a positive BillNumberId opens an existing bill. A missing params object, or an
            // id of 0 or below, starts a blank bill: BillNumberId 57 loads bill 57, while -1 gives
            // a new one.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else if (pageParams.BillNumberId > 0)
            {
                // Goes through LoadBill, so a failed load surfaces as its fixed-message exception
                // rather than the service's own error.
                Context["Bill"] = LoadBill(pageParams.BillNumberId);
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            // IsShow == 1 picks the MyFlexBlock style with isshow false. Any other value,
            // including a null pageParams, gives MyFlexBlock2 with isshow true.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["GridReadOnly"] = false;
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillType.BUYREQUESTBILL_VCHTYPE);
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            // Gridtype picks the grid columns. HasTax tests 1 or 4 and HasDiscount tests 2 or 4,
            // so 1 shows tax only, 2 shows discount only, 4 shows both, and any other value shows
            // neither.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;

            // 是否显示订货地点及库存分布
            Context["ShowStockDistribute"] = false;
            var priceNameSetUtils = Resolve<PriceNameSetUtils>();
            Context["PrePrices"] = priceNameSetUtils.GetBuyPriceTypeListRec(2);
            // The bill's employee is editable only when the setting allows it and the user is not
            // an admin; an admin always gets false here.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["Currencies"] = PublicAppService.GetAccountCurrency();
            Context["ShowBillIsCustom"] = true;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // The unit-code column shows only when double units are on and the extended entry code
            // is off.
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["CloseVisible"] = true;
            Context["ShowPrintOrder"] = true;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["LIMIT_SALE_ORDER_VIEW"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
        }
        
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
      // Passes the header the client sent, together with this page's bill type, to NewBill.
      return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid)
        {
            // Passes BillType.NOT_VCHTYPE to the cargo lookup rather than this page's BillTypes.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, BillType.NOT_VCHTYPE);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Forwards to MultGoodsAllStocksQTY; virtual stock has its own method below.
            return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualAllStockQty(ptypeList);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }


        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }

        [WebMethod]
        public BuyRequestBillWithOrderBillDto LoadOrderBill(OrderBillInputDto orderIDs)
        {
            // The only lookup served by the bill-specific service rather than PublicAppService; it
            // returns a BuyRequestBillWithOrderBillDto for the given order IDs.
            return BuyRequestBillAppService.LoadOrderBill(orderIDs);
        }

        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return PublicAppService.ValidEtypeIsDelete(eid);
        }

        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// Requires SaveDraft, which the validator resolves to the modify right for an existing
        /// bill and the create right for a new one. The call is logged as a Modify operation.
        /// </summary>
        [WebMethod]
        [MethodAuthority(BuyRequestBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(BuyRequestBillInput BuyRequestBill)
        {

            try
            {
                return BuyRequestBillAppService.Save(BuyRequestBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Validation failures come back as a normal result, not an exception. The Errors
                // of every object in ex.Objects are flattened into one list, so two objects with 2
                // and 3 errors yield a five-item result. Any other exception propagates.
                return (from i in ex.Objects
                        from e in i.Errors
                        select e).ToList().AsResult();
            }


        }

        [WebMethod]
        public BuyRequestBillOutput LoadBill(long billNumberID)
        {
            try
            {
                // Any failure, whatever its cause, is replaced by one exception with a fixed
                // message, and the original is not kept as an inner exception. Callers, Initialize
                // included, therefore cannot tell a missing bill from other errors.
                return BuyRequestBillAppService.LoadBill(billNumberID);
            }
            catch (Exception)
            {
                throw new Exception("单据不存在或者被删除！");

            }
           
        }
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        [WebMethod]
        [BillOperationLog(BillOperationType.Auditing)]
        public BillResultOutput Auditing(BuyRequestBillInput buyRequestBill)
        {
            // Unlike Save, carries no MethodAuthority attribute; the call is logged as an Auditing
            // operation.
            return BuyRequestBillAppService.Auditing(buyRequestBill);
        }
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(BuyRequestBillInput buyRequestBill)
        {
            var revokeAuditing = new RevokeAuditParams();
            revokeAuditing.BillnumberID=buyRequestBill.BillNumberID;
            revokeAuditing.BillType = buyRequestBill.BillType;
            // EID comes from SessionManager, not from the posted bill; only BillNumberID and
            // BillType are read from the input.
            revokeAuditing.EID = SessionManager.EID;
            
            // The auditing provider is resolved on each call rather than held like the other
            // services.
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditing);
        }

        /// <summary>
        /// 获取业务是否正在进行
        /// </summary>
        /// <param name="billnumberid">单据id</param>
        [WebMethod]
        public int Billinsolved(long billnumberid)
        {
            return 0;
        }
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets a field on the shared PublicAppService so it is in place when NewBill runs. The
            // field keeps that value on the instance for later calls. IsIni defaults to false when
            // the key is absent.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1, falg 1 and IsIni false. The key is spelled
            // "falg" and must match what the client sends.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var billType = BillTypes;
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(billType, billNumberID, (int)falg, IsIni);
        }
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
    /// <summary>
    /// Maps each page power item to a LimitSetting flag for this bill type. Invoke answers a single
    /// check, and DataBind returns all six flags at once.
    /// </summary>
    public class BuyRequestBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyRequestBillLimitValidator()
        {
        }

        public bool Invoke(ILimitData data)
        {
            // param is used only in the SeePage branch; the as-cast yields null for any other
            // params type.
            var param = data.PageParams as BuyRequestBillPageParams;
            var powerEnum = (BuyRequestBillPagePowerItem)data.LimitEnum;
            if (powerEnum == BuyRequestBillPagePowerItem.SeePage)
            {
                // Visit check for this bill type and BillNumberId, given the index page key and
                // the create and view rights.
                return IsVisit((int)BillType.BUYREQUESTBILL_VCHTYPE, param.BillNumberId, "Bill_RequestIndex", LimitSetting.LIMIT_BUY_REQUEST_BILL, false, LimitSetting.LIMIT_BUY_REQUEST_VIEW, false);
            }
            else if (powerEnum == BuyRequestBillPagePowerItem.SaveDraft)
            {
                // SaveDraft depends on whether the bill exists already: id 120 needs the modify
                // right, while id 0 needs the create right.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_BUY_REQUEST_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_BUY_REQUEST_BILL;
                }
            }
            else if (powerEnum == BuyRequestBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_BUY_REQUEST_MODIFY;
            }
            else if (powerEnum == BuyRequestBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_BUY_REQUEST_DELETE;
            }
            else if (powerEnum == BuyRequestBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_BUY_REQUEST_PRINT;
            }
            else if (powerEnum == BuyRequestBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_BUY_REQUEST_EXPORT;
            }
            else
            {
                // Power items not matched above are always allowed.
                return true;
            }
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            var list = new BinderLimitList();
            // Each flag is published under a fixed key, so renaming a key means renaming it
            // wherever the page looks it up.
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_REQUEST_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_REQUEST_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_REQUEST_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_REQUEST_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_REQUEST_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_REQUEST_DELETE);
            return list;
        }
    }
    /// <summary>
    /// 采购申请单-BuyRequestBill 页面参数
    /// </summary>
    public class BuyRequestBillPageParams : BillPageBaseParams
    {
    }
}
