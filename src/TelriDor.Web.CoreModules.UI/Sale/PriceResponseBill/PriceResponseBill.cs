/*
 * Backs the price-response bill page: Initialize puts the bill into the page Context, either a new
 * header or a loaded bill. It also adds display and permission flags built from user config, limit
 * settings, bill custom-column rows and the user's saved grid layout. Nearly every web method
 * forwards its arguments to PublicAppService or PriceResponseBillAppService, both resolved once in
 * the constructor. The fixed BillTypes value is the bill type passed to the shared service calls
 * that take one from this class, so those lookups, numbering and navigation apply to this bill
 * kind. Save, Auditing and RevokeAuditBill carry the bill lifecycle, each with its own
 * operation-log attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Galbenia;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

using TelriDor;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CoreModules.Application.Sale;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using Galbenia.Web.Script.UI;
using AutoMapper;

namespace TelriDor.Web.CoreModules.UI.Sale.PriceResponseBill
{
    /// <summary>
    /// 应价响应单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(PriceResponseBillLimitValidator), PriceResponseBillPagePowerItem.SeePage)]
    public class PriceResponseBill : BillBaseController<PriceResponseBillPageParams>, IBillPages, IGridConfigColumns
    {
        #region Fields
        /// <summary>
        /// Always returns PRICERESPONSE_VCHTYPE; NewBill, RefreshUIAfterSave, CheckDiscount,
        /// GetPtypeUnitInfo, GetNewBillData and GetLastOrNextBillInfo pass this value so the shared
        /// service treats calls as coming from this bill kind.
        /// </summary>
        public BillType BillTypes { get { return BillType.PRICERESPONSE_VCHTYPE; } }
        /// <summary>
        /// Not read in this class; it is never assigned here, so it holds the default enum
        /// value rather than BillTypes.
        /// </summary>
        private BillType billType { get; }
        #endregion
        #region Properties

        /// <summary>
        /// Bill-specific service used for loading, saving and auditing; set once in the constructor
        /// and read-only afterwards.
        /// </summary>
        public IPriceResponseBillAppService PriceResponseBillAppService { get; }
        /// <summary>
        /// Shared bill service behind most web methods; it also carries the _IsIni flag that
        /// GetNewBillData writes.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        #endregion

        #region Ctor

        /// <summary>
        /// Both services are resolved here, so every later method, Initialize included, relies on
        /// them being non-null.
        /// </summary>
        public PriceResponseBill()
        {
            PriceResponseBillAppService = Resolve<IPriceResponseBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        #endregion



        #region Methods
        public override void Initialize()
        {

            // Base initialization runs first because the branches below read pageParams.
            base.Initialize();

            // Picks the bill to show: no params or BillNumberId of 0 or less gives a new header;
            // for example BillNumberId 0 gives NewBill(), while 57 loads bill 57 through the
            // two-argument LoadBill.
            if (pageParams == null)
                Context["Bill"] = NewBill();
            else if (pageParams.BillNumberId > 0)
                Context["Bill"] = LoadBill(pageParams.BillNumberId, pageParams.ModifyAuditBill == 1);
            else
                Context["Bill"] = NewBill();

            // IsShow equal to 1 selects the MyFlexBlock style with isshow false; any other value,
            // or no params, selects MyFlexBlock2 with isshow true.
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
            //是否强制预测毛利
            Context["profitev"] = LimitSetting.LIMIT_FORECAST_MAOLI;
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["Costing"] = UserConfigSetting.Costing;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            Context["IFSaleOrderSalePrice"] = UserConfigSetting.IFSaleOrderSalePrice;//销售订单是否可以改价
            // Price settings are fetched for this bill type by casting the enum to its integer
            // value.
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillType.PRICERESPONSE_VCHTYPE);//价格信息          
            // Gridtype codes choose the grid columns: 1 shows tax, 2 shows discount, 4 shows both;
            // for example Gridtype 4 makes HasTax and HasDiscount both true.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            // The foreign-currency tax and discount flags need IsForeignCurrency as well as the
            // matching Gridtype, so with Gridtype 1 and no foreign currency HasCTax is false.
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["LIMIT_SALE_ORDER_VIEW"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
            var pre_PriceMgr = Resolve<PriceNameSetUtils>();
            // Sale price types are fetched with the argument 2 and handed to the page as the
            // preset price list.
            Context["PrePrices"] = pre_PriceMgr.GetSalePriceTypeListRec(2);
            // Calls the web method directly so the currency list is embedded in the initial page
            // rather than fetched later.
            Context["Currencies"] = GetAccountCurrency();
            Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL;//当前欠款-往来单位欠款+本单欠款
            Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;//往来单位欠款-往来单位欠款+本单欠款
            // The combined receivable/payable total shows only when the user holds both limits.
            Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
            // True only for non-admin users when bill employee editing is enabled in user config.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            //应价响应单信息
            Context["priceresponsebillview"] = LimitSetting.LIMIT_PRICE_RESPONSE_VIEW;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // An empty string means the sale price may be shown; without the limit the page
            // receives the literal "****".
            Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";//规格行锁定销售价
            Context["ShowSalePriceAnsys"] = true;//是否允许经营分析
            Context["ShowVkInfo"] = true;//获取会员卡信息
            Context["ShowHisSaleInfo"] = true;//是否查看历史销售价
            Context["ShowHisSaleOrder"] = false;//历史销售订单

            Context["preSettle"] = LimitSetting.LIMIT_PREPAY_BILL;//预结
            Context["ShowBillUpFileVisible"] = true;//显示附件
            Context["ShowCanimport"] = true;//可整单引入
            Context["ShowIsCustom"] = true;//货品是否自由项
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["ShowBillIsCustom"] = true;//单据是否自由项
            // Multi-warehouse use is on only when the multi-stock setting stored under key 185
            // reads 1; any other value, including a missing one read as 0, turns it off.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(185.ToString()) == 1;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Each of the three batch/date flags needs both the user option and the service's
            // costing permission; because of short-circuit evaluation the service is asked only
            // when the user option is on.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfStopDetails"] = false; //是否停用明细行           
            Context["ShowAuditBillProcess"] = false;//显示审核进度
            Context["ShowPrintOrder"] = true;//打印格式
            Context["CloseVisible"] = false;//关闭标记按钮
            //应价响应去掉标准售价
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            Context["IsStopDetails"] = false; //是否停用明细行
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["historyprice"] = LimitSetting.LIMIT_PTYPEHISTORYOFFERPRICE_VIEW;//历史报价
            Context["historysaleprice"] = LimitSetting.LIMIT_PTYPEHISTORYPRICE_VIEW;//历史销价
            //处理当前用户自定义栏目列显示隐藏
            var gridConfig = ((IGridConfigStoreProvider)new GridCustomConfigStoreProvider()).LoadData("PRICERESPONSE_VCHTYPE_0_grid_114");
            // Default captions for the ten numeric custom columns ud16–ud25; the loop below
            // overwrites any column that has a configured display name.
            Context["billdiy_ud16"] = "数字自定义1";
            Context["billdiy_ud17"] = "数字自定义2";
            Context["billdiy_ud18"] = "数字自定义3";
            Context["billdiy_ud19"] = "数字自定义4";
            Context["billdiy_ud20"] = "数字自定义5";
            Context["billdiy_ud21"] = "数字自定义6";
            Context["billdiy_ud22"] = "数字自定义7";
            Context["billdiy_ud23"] = "数字自定义8";
            Context["billdiy_ud24"] = "数字自定义9";
            Context["billdiy_ud25"] = "数字自定义10";
            // All custom columns start hidden; only rows returned by GetBillDiyColumns can make
            // one visible.
            Context["v_billdiy_ud16"] = false;
            Context["v_billdiy_ud17"] = false;
            Context["v_billdiy_ud18"] = false;
            Context["v_billdiy_ud19"] = false;
            Context["v_billdiy_ud20"] = false;
            Context["v_billdiy_ud21"] = false;
            Context["v_billdiy_ud22"] = false;
            Context["v_billdiy_ud23"] = false;
            Context["v_billdiy_ud24"] = false;
            Context["v_billdiy_ud25"] = false;
            // The product spec and type columns stay hidden unless the saved grid layout names
            // them.
            Context["v_Ptype_pid_Standard"] = false;
            Context["v_Ptype_pid_Type"] = false;
            // Fetches the bill custom-column settings for id "114" with mode 3.
            List<IHashObject> fieldlist = PublicAppService.GetBillDiyColumns("114", 3);
            foreach (IHashObject item in fieldlist)
            {
                // Rows lacking a column name or a display name are skipped, so such columns keep
                // their default caption and hidden flag.
                if (!string.IsNullOrEmpty(item.GetValue<string>("columnname")) && !string.IsNullOrEmpty(item.GetValue<string>("displayname")))
                {
                    // Caption goes under the column name and visibility under "v_" plus that name;
                    // a row ("billdiy_ud16", "Length", true) yields
                    // Context["billdiy_ud16"]="Length" and Context["v_billdiy_ud16"]=true.
                    Context[item.GetValue<string>("columnname")] = item.GetValue<string>("displayname");
                    Context["v_" + item.GetValue<string>("columnname")] = item.GetValue<bool>("isdisplay");
                }
            }
            // The saved layout is used only when it has more than one entry and a ColumnsCaption
            // map; otherwise both spec columns stay hidden.
            if (gridConfig != null && gridConfig.Count > 1 && gridConfig.Keys.Contains("ColumnsCaption"))
            {
                var GridCaption = (gridConfig["ColumnsCaption"] as HashObject);
                // A caption entry can only switch a spec column on; no branch sets these flags
                // back to false.
                if (GridCaption.Keys.Contains("Ptype_pid_Standard"))
                {
                    Context["v_Ptype_pid_Standard"] = true;
                }
                if (GridCaption.Keys.Contains("Ptype_pid_Type"))
                {
                    Context["v_Ptype_pid_Type"] = true;
                }
            }
        }

        /// <summary>
        /// Builds a fresh header for this bill type from the values the page sends after a save,
        /// the same call NewBill makes.
        /// </summary>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 业务账户币別
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            // Also called by Initialize to fill Context["Currencies"].
            return PublicAppService.GetAccountCurrency();
        }

        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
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

        /// <summary>
        /// 审核检查折扣
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // The discount is checked against this bill type's rules, not a type chosen by the
            // caller.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // Unlike the fixed-type methods, the bill type here comes from the caller.
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Receivable/payable totals for the given unit; every id and the bill type come from
            // the caller.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // The numbering request is passed through unchanged; any bill type it carries is not
            // replaced with BillTypes.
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

        /// <summary>
        /// 如果当前商品DefualtKID, 和传入的kid在同仓库 获取当前商品在某仓库下的库位信息
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // When the caller omits billtype it stays at enum value 0 rather than BillTypes.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// WEB UI 用来批量获取商品的实时库存批量获取商品的实时库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Forwards to the service's "All" variant, so this name and the service method differ.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQtyAll(ptypeList);
        }
        /// <summary>
        /// WEB UI 用来批量获取商品的本仓实时库存信息
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQty(List<PtypeStockDto> ptypeList)
        {
            // Same pattern as the method above, for the all-warehouse variant.
            return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
        }

        /// <summary>
        /// WEB UI 用来批量获取商品的实时库存批量获取商品的实时库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Despite the name, forwards to the service's all-stocks quantity call.
            return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
        }
        /// <summary>
        /// WEB UI 用来批量获取商品的实时虚拟库存信息
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Forwards to the service's all-warehouse virtual stock call.
            return PublicAppService.MultGoodsVirtualAllStockQty(ptypeList);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // Batch-number lookup; the query object is passed through as received.
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 获取账户是否被使用
        /// </summary>
        /// <param name="aids"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            // Both arguments are strings passed through as-is; the result is also a string.
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // Header custom fields for the caller's bill type.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Returns a loosely typed result whose shape depends on the type string passed in.
            return PublicAppService.GetBaseData(typeid, type);
        }

        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            // All price lookup inputs arrive in one query object, passed unchanged.
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 根据货品Id获取当前单据应该使用的单位、单位ID、单位数量(前台打开也会调用，)
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Passes BillTypes to the unit lookup.
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }

        [WebMethod]
        public List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs)
        {
            // Always loads the referenced bills as sale orders, whatever this page's own bill type
            // is.
            var list = PublicAppService.LoadOrderBill(orderIDs, BillType.SALEORDER_VCHTYPE);
            return list;
        }

        /// <summary>
        /// 检查员工合法性
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            // Passes the employee id through and returns the service's boolean unchanged.
            return PublicAppService.ValidEtypeIsDelete(eid);
        }

        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            // Multi-account details for a given bill number and type.
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // Returns the service's month/day settings for the given unit.
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            // Returns the service's card info for the given id.
            return PublicAppService.GetBillVIPInfo(vipid);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            // Serial query parameters are forwarded whole.
            return PublicAppService.GetSerialInfos(serialParam);
        }
        /// <summary>
        /// Turns per-field rights for the session employee into grid column settings: table column
        /// 0 holds the field name, column 1 the right code.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection columns = new FxGridColumnsConfigCollection();
            // Rights are read for the requested grid config and the logged-in employee from
            // SessionManager.
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            if (dt.Rows.Count > 0)
            {
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    string field = dt.Rows[i][0].ToString();
                    string r = dt.Rows[i][1].ToString();
                    // Rows with an empty right code are skipped and that field gets no entry; a
                    // non-numeric code makes Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(r))
                    {
                        var right = Convert.ToInt32(r);
                        // Code 0 hides the field, 1 makes it editable, 2 keeps it visible but
                        // read-only, for example ("Qty","2") adds Qty as read-only; any other code
                        // adds nothing.
                        switch (right)
                        {
                            case 0://不可見
                                columns.AddVisible(field, false);
                                break;
                            case 1://可見可編輯
                                columns.Add(field, DatafieldStatus.Editable, DatafieldStatus.Editable);
                                break;
                            case 2://只可見
                                columns.Add(field, DatafieldStatus.Editable, DatafieldStatus.ReadOnly);
                                break;
                        }
                    }
                }
            }
            return columns;
        }

        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1, 1 and false; the key "falg" must be sent with that
            // exact spelling.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }


        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // Forwards the load request unchanged.
            return PublicAppService.LoadOtherBillDetails(dto);
        }

        /// <summary>
        /// 新建订单时需要改写
        /// </summary>
        /// <returns></returns>
        private BillHeaderDto NewBill(BillHeaderDto refreshparams = null)
        {
            // Used by Initialize; with no argument the service receives null refresh parameters.
            return PublicAppService.NewBill(BillTypes, refreshparams);//加载单据上的基本信息
        }

        /// <summary>
        /// 载入单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public PriceResponseBillOutput LoadBill(long billNumberID)
        {
            // Any failure in loading is replaced by a new Exception with the fixed message that
            // the bill does not exist or was deleted; the original exception is not attached.
            try
            {
                return PriceResponseBillAppService.LoadBill(billNumberID);
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }
        /// <summary>
        /// Called by Initialize; only billNumberID is forwarded, so both modifyauditbill values
        /// give the same result.
        /// </summary>
        public PriceResponseBillOutput LoadBill(long billNumberID, bool modifyauditbill)
        {
            return LoadBill(billNumberID);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(PriceResponseBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(PriceResponseBillInput PriceResponseBill)
        {
            try
            {
                // SetBillPhysicalMemory runs only after Save returns, and receives the same input
                // object.
                BillResultOutput res = PriceResponseBillAppService.Save(PriceResponseBill);
                PublicAppService.SetBillPhysicalMemory(PriceResponseBill);
                return res;
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // A validation failure comes back as a result holding every error from every
                // failing object, not as an exception; other exception types still propagate.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }


        }


        /// <summary>
        /// 审核单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Auditing(PriceResponseBillInput askPriceBill)
        {
            // Audit passes the input straight to the bill service and returns its result.
            return PriceResponseBillAppService.Auditing(askPriceBill);
        }

        /// <summary>
        /// 取消审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(PriceResponseBillInput saleBill)
        {
            // Revocation uses the bill's own id and type plus the session employee, so no other
            // input fields matter.
            var parms = new RevokeAuditParams
            {
                BillnumberID = saleBill.BillNumberID,
                BillType = saleBill.BillType,
                EID = SessionManager.EID
            };
            // The auditing provider is resolved on each call rather than held in a property.
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(parms);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni value, false when absent, is written onto the shared service instance
            // before the new header is requested.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            // Unlike RefreshUIAfterSave, no refresh parameters are passed here.
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 全局模糊查询返回对象
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // Fuzzy product-code search; the typed text is forwarded unchanged.
            return PublicAppService.GetPTypeCode(inputCode);
        }


        /// <summary>
        /// 查询商品品牌的销售折扣
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="DealBID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            // Returns the service's brand discount for the product and unit pair.
            return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
        }


        /// <summary>
        /// 获取往来单位条码
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            // Customer-specific code for a unit and product pair.
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The assist object is sent and a filled one returned by the service.
            return PublicAppService.GetBillAssist(billAssist);
        }


        [WebMethod]
        public IHashObject GetTranspositionCost()
        {
            // Takes no arguments; the service decides what cost data to return.
            return PublicAppService.GetTranspositionCost();
        }


        #endregion

    }

}
