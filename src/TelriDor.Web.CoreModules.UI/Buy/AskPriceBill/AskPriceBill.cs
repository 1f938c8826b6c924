/*
 * Runs the price-inquiry bill page. Initialize either builds a new bill header or loads an
 * existing bill, then fills the view Context with flags taken from user configuration and
 * permission settings. The class also exposes Ajax web methods that the page calls while the bill
 * is being edited. Almost every method forwards to one of two services resolved in the
 * constructor: the ask-price service handles loading, saving, auditing and request-bill lookup,
 * and the shared public service handles lookups common to all bill types. Many of those
 * public-service calls receive this page's fixed bill type. Both services must exist before
 * Initialize runs, because it uses them.
 */
namespace TelriDor.Web.CoreModules.UI.Buy.AskPriceBill
{
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.Web.Config;
    using TelriDor.Web.CommonModules;
    using TelriDor.Web.CoreModules;
    using TelriDor.Web.CoreModules.Application;
    using TelriDor.Web.CoreModules.Application.Buy;
    using TelriDor.Web.CoreModules.Application.Common;
    using TelriDor.Web.CoreModules.Application.Domain;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Sale;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
    using Galbenia.Web;
    using Galbenia.Web.Script;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using NPOI.HSSF.Util;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
    using TelriDor.Web.Models;
    using TelriDor.Web.CommonModules.Selectors;
    using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill;
    using TelriDor.Web.CoreModules.UI.Buy.AskPriceBill;
    using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.Common;

    /// <summary>
    /// The attributes require a login for the page and tie page access to the SeePage power item
    /// through AskPriceBillLimitValidator.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AskPriceBillLimitValidator), AskPriceBillPagePowerItem.SeePage)]
    public class AskPriceBill : BillBaseController<AskPriceBillPageParams>, IBillPages
    {
        /// <summary>
        /// Always PRICEQUERY_VCHTYPE. NewBill, CheckDiscount, GetLastOrNextBillInfo,
        /// GetPtypeUnitInfo and RefreshUIAfterSave pass this value to the public service, so those
        /// shared calls act on the price-inquiry bill type.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.PRICEQUERY_VCHTYPE;
            }
        }

         /// <summary>
         /// Resolved once per page instance in the constructor. The private setter means code
         /// outside the class can read the service but cannot replace it.
         /// </summary>
         public IAskPriceBillAppService AskPriceBillAppService
        {
            get;
            private set;
        }

        public IPublicAppService PublicAppService { get; private set; }

        private BillType billType
        {
            get;
        }
        /// <summary>
        /// Both services are resolved here, and every web method and Initialize dereference them
        /// without a null check.
        /// </summary>
        public AskPriceBill()
        {
            AskPriceBillAppService = Resolve<IAskPriceBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Calls base.Initialize before pageParams is read, then stores the bill and all page flags
        /// in Context under fixed keys.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Chooses the bill. If params are missing or BillNumberId is not positive, a fresh
            // header comes from the public service. For example, BillNumberId 0 gives NewBill(),
            // while 1523 gives LoadBill(1523, ...). A failed load throws out of Initialize with
            // the generic message from LoadBill.
            if (pageParams == null)
            {
                this.Context["Bill"] = NewBill();
            }
            else
            {
                if (pageParams.BillNumberId > 0)
                {
                    // ModifyAuditBill is treated as true only when it equals 1.
                    this.Context["Bill"] = LoadBill(pageParams.BillNumberId, pageParams.ModifyAuditBill == 1);
                }
                else
                {
                    this.Context["Bill"] = NewBill();
                }
            }
            // IsShow equal to 1 selects the MyFlexBlock style and sets isshow to false. Any other
            // value, or missing params, gives MyFlexBlock2 and true.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
            this.Context["GridReadOnly"] = false;
            this.Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["Costing"] = UserConfigSetting.Costing;
            this.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            this.Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            this.Context["IFBuyOrderBuyPrice"] = UserConfigSetting.IFBuyOrderBuyPrice;
            // The bill type is passed as its integer value.
            this.Context["PriceInfo"] = this.PublicAppService.GetPriceInfo((int)BillType.PRICEQUERY_VCHTYPE);

            // Gridtype picks the grid columns: 1 shows tax, 2 shows discount, 4 shows both, and
            // any other value shows neither. For example, Gridtype 4 makes HasTax and HasDiscount
            // true, while 3 makes both false. The currency variants below also require
            // IsForeignCurrency.
            this.Context["HasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            this.Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            this.Context["HasCTax"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4));
            this.Context["HasCDiscount"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4));
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["LIMIT_SALE_ORDER_VIEW"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
            var priceNameSetUtils = Resolve<PriceNameSetUtils>();
            this.Context["PrePrices"] = priceNameSetUtils.GetBuyPriceTypeListRec(2);  //无税价一到十
            // Fills the initial currency list from the same web method the page can call again
            // later.
            this.Context["Currencies"] = this.GetAccountCurrency();
            this.Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL;
            this.Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
            // True only when both the receivable-balance and the payable-balance permissions are
            // granted.
            this.Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            this.Context["askpricebillview"] = LimitSetting.LIMIT_ASK_PRICE_VIEW;
            this.Context["LIMIT_BUY_REQUEST_VIEW"] = LimitSetting.LIMIT_BUY_REQUEST_VIEW;
            this.Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            this.Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            this.Context["ShowBuyPriceAnsys"] = true;
            this.Context["ShowVkInfo"] = true;
            this.Context["ShowHisSaleInfo"] = true;
            this.Context["ShowHisSaleOrder"] = false;
            this.Context["preSettle"] = LimitSetting.LIMIT_PREPAY_BILL;
            this.Context["ShowBillUpFileVisible"] = true;
            this.Context["ShowCanimport"] = true;
            this.Context["ShowIsCustom"] = true;
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            this.Context["ShowBillIsCustom"] = true;
            // The multi-stock setting is looked up by the bill type's number written as a string.
            // The flag is true only when the stored value equals 1.
            this.Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<Int32>(((int)BillType.PRICEQUERY_VCHTYPE).ToString()) == 1;
            this.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods number, production date and validity date each need both their own user
            // setting and AllowDateGoodsnumberCosting, which is queried once for each of the three
            // flags.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();

            this.Context["IfStopDetails"] = false;
            this.Context["ShowAuditBillProcess"] = false;
            this.Context["ShowPrintOrder"] = true;
            this.Context["CloseVisible"] = false;
            this.Context["BasicUnitVisible"] = false;
            this.Context["BasicUnitNumVisible"] = false;
            this.Context["IsStopDetails"] = false;
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            this.Context["historyprice"] = LimitSetting.LIMIT_PTYPEHISTORYENQUIRYPRICE_VIEW;
            this.Context["historybuyprice"] = LimitSetting.LIMIT_PTYPEHISTORYPURCHASEPRICE_VIEW;


            // Caption strings for the custom numeric header fields ud16 to ud25. Each key pairs
            // with a v_ key below that controls its visibility.
            this.Context["billdiy_ud16"] = "数字自定义1";
            this.Context["billdiy_ud17"] = "数字自定义2";
            this.Context["billdiy_ud18"] = "数字自定义3";
            this.Context["billdiy_ud19"] = "数字自定义4";
            this.Context["billdiy_ud20"] = "数字自定义5";
            this.Context["billdiy_ud21"] = "数字自定义6";
            this.Context["billdiy_ud22"] = "数字自定义7";
            this.Context["billdiy_ud23"] = "数字自定义8";
            this.Context["billdiy_ud24"] = "数字自定义9";
            this.Context["billdiy_ud25"] = "数字自定义10";

            // All ten custom numeric fields start hidden.
            this.Context["v_billdiy_ud16"] = false;
            this.Context["v_billdiy_ud17"] = false;
            this.Context["v_billdiy_ud18"] = false;
            this.Context["v_billdiy_ud19"] = false;
            this.Context["v_billdiy_ud20"] = false;
            this.Context["v_billdiy_ud21"] = false;
            this.Context["v_billdiy_ud22"] = false;
            this.Context["v_billdiy_ud23"] = false;
            this.Context["v_billdiy_ud24"] = false;
            this.Context["v_billdiy_ud25"] = false;

            // The product standard and type columns also start hidden.
            this.Context["v_Ptype_pid_Standard"] = false;
            this.Context["v_Ptype_pid_Type"] = false;
        }

        /// <summary>
        /// With no refreshparams this yields a blank header. With refreshparams the public service
        /// receives the values to carry over, as RefreshUIAfterSave does.
        /// </summary>
        private BillHeaderDto NewBill(BillHeaderDto refreshparams = null)
        {
            return this.PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// Every exception from the service, of any kind, is replaced by one generic exception
        /// saying the bill does not exist or was deleted. The caller sees only that message, not
        /// the inner exception.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public AskPriceBillOutput LoadBill(long billNumberID)
        {
            try
            {
                return this.AskPriceBillAppService.LoadBill(billNumberID);
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }

        /// <summary>
        /// 审核检查折扣是否合法
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // Discount validity is decided by the public service for this page's bill type.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        /// <summary>
        /// The overload used by Initialize is not exposed as a web method. It forwards only the
        /// bill id to the web-method LoadBill.
        /// </summary>
        public AskPriceBillOutput LoadBill(long billNumberID, bool modifyauditbill)
        {
            return this.LoadBill(billNumberID);
        }

        /// <summary>
        /// 保存 主子表数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        [MethodAuthority(AskPriceBillPagePowerItem.SaveDraft)]
        [TelriDor.Web.Logger.BillOperationLog.BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.Modify)]
        public BillResultOutput Save(AskPriceBillInput AskPriceBill)
        {
            // The bill is saved first, and only then is SetBillPhysicalMemory called with the same
            // input. If Save throws, the memory step does not run.
            try
            {
                var result = AskPriceBillAppService.Save(AskPriceBill);
                PublicAppService.SetBillPhysicalMemory(AskPriceBill);
                return result;
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Validation failures are not thrown to the page. The Errors of every failed
                // object are flattened into one list and turned into a BillResultOutput.
                // Exceptions of any other type still propagate.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 审核
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        [TelriDor.Web.Logger.BillOperationLog.BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.Pass)]
        public BillResultOutput Auditing(AskPriceBillInput askPriceBill)
        {
            // Unlike Save, there is no catch here, so a validation exception from the service
            // reaches the caller as an exception rather than as a result.
            return this.AskPriceBillAppService.Auditing(askPriceBill);
        }

        /// <summary>
        /// 反审
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        [TelriDor.Web.Logger.BillOperationLog.BillOperationLog(TelriDor.Web.Logger.BillOperationLog.BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(AskPriceBillInput saleBill)
        {
            // Revoke parameters come from the input bill's own id and BillType, not from
            // BillTypes. The employee id comes from the session. The auditing provider is resolved
            // anew on each call.
            var para = new TelriDor.Web.Models.Auditing.RevokeAuditParams();
            para.BillnumberID = saleBill.BillNumberID;
            para.BillType = saleBill.BillType;
            para.EID = SessionManager.EID;
            return Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>().RevokeAuditBill(para);
        }

        /// <summary>
        /// 新建单据时调用，只刷新主表的数据，不会刷新子表的数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // IsIni defaults to false when the key is missing. The flag is written onto the shared
            // public service before NewBill runs, and it stays set on that service instance for
            // any later calls.
            this.PublicAppService._IsIni = param.GetValue("IsIni", false);
            return this.PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 获取当前的单据ID
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1, falg 1 and IsIni false. All three values
            // and the bill type are passed unchanged to the public service, which returns the
            // neighbouring bill as a DataTable.
            var billNumberId = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);

            DataTable dt = PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberId, falg, isIni);
            return dt;
        }

      

        [Galbenia.Web.Ajax.WebMethod]
        public BuyRequestQueryEntity LoadRequestBill(BuyRequestQueryInput dto)
        {
            // Looks up buy-request bills through the ask-price service rather than the public
            // service.
            return AskPriceBillAppService.LoadRequestBill(dto);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return this.PublicAppService.LoadOtherBillDetails(dto);
        }

       

        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Same call as NewBill(refreshparams). The page uses it after a save to rebuild the
            // header from the values it sends back.
            return this.PublicAppService.NewBill(BillTypes, refreshparams);
        }
       
        [Galbenia.Web.Ajax.WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        [Galbenia.Web.Ajax.WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// If the client omits billtype, its default value 0 is passed on.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Despite the shorter method name, this calls the All variant of the public service
            // method.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQtyAll(ptypeList);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQty(List<PtypeStockDto> ptypeList)
        {
            return this.PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Maps to MultGoodsAllStocksQTY on the public service.
            return this.PublicAppService.MultGoodsAllStocksQTY(ptypeList);
        }


        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Maps to MultGoodsVirtualAllStockQty on the public service.
            return this.PublicAppService.MultGoodsVirtualAllStockQty(ptypeList);
        }


        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return this.PublicAppService.GetGoodsNumberDataSource(param);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return this.PublicAppService.GetAccounIsUse(aids, afullnames);
        }


        [Galbenia.Web.Ajax.WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取最近价、最低价、最高价、上次价
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        [Galbenia.Web.Ajax.WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return this.PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 获取商品换算单位
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Unit conversion data is requested for this page's bill type along with the product
            // id.
            return this.PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs)
        {
            // Source orders are always loaded as buy-request bills (BUYREQUESTBILL_VCHTYPE),
            // whatever the page's own bill type.
            var dtos = PublicAppService.LoadOrderBill(orderIDs, BillType.BUYREQUESTBILL_VCHTYPE);
            return dtos;
        }

        /// <summary>
        /// 判断人员是否删除
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return PublicAppService.ValidEtypeIsDelete(eid);
        }

        /// <summary>
        /// 获取多账户明细信息
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            // Both the bill id and the bill type come from the caller, so this can read account
            // details for a bill of another type.
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 获取往来单位对应账期数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return this.PublicAppService.GetBtypeMonthDay(bid);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }


        /// <summary>
        /// 根据查询条件查询商品序列号
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return this.PublicAppService.GetSerialInfos(serialParam);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillResultOutput GenerateBuyOrderBill(AskPriceBillInput bill)
        {
            return null;
        }

        /// <summary>
        /// 根据编码，获取编码行
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return this.PublicAppService.GetPTypeCode(inputCode);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The load URL comes from SelectorUtilsService rather than from the public service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The caller's BillAssist object is sent to the public service, and whatever it
            // returns goes back to the page.
            return this.PublicAppService.GetBillAssist(billAssist);
        }

    }
}
