/*
 * Serves the combination sale bill page. The constructor resolves two services: the bill
 * application service, and a public service whose IsPos flag comes from the ini query value.
 * Initialize then creates a blank bill or loads a stored one, and fills Context with the flags and
 * lists the page script reads. The WebMethods let the browser call back for lookups, prices, stock
 * and saving: most forward to PublicAppService, while save, pass, load and promotion work go to
 * CombinationSaleBillAppService. GridColumnsConfig decides from per-configuration rights which
 * detail-grid columns are editable, read-only or hidden.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Logger.BillOperationLog;

using TelriDor.Web.FrameWorks.ControlsEx;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationSaleBill
{
    /// <summary>
    /// Access needs a logged-in user, and viewing the page is decided by
    /// CombinationSaleBillLimitValidator for the SeePage power item; single methods add their own
    /// power items through MethodAuthority.
    /// </summary>
    [NeedLogin()]
    [AuthorityProvider(typeof(CombinationSaleBillLimitValidator), CombinationSaleBillPagePowerItem.SeePage)]
    public class CombinationSaleBill : BillBaseController<CombinationSaleBillPageParams>, IBillPages, IGridConfigColumns
    {
        public BillType BillTypes
        {
            // Fixed to the combination sale bill type. Initialize casts it to int when checking
            // the virtual stock column right, and RefreshUIAfterSave uses it to build the next
            // bill.
            get { return BillType.COMBINATION_SALEBILL_VCHTYPE; }
        }

        /// <summary>
        /// Resolved once in the constructor; every save, pass, load and promotion call on this page
        /// goes through it.
        /// </summary>
        public Application.Sale.CombinationBill.CombinationSaleBill.ICombinationSaleBillAppService CombinationSaleBillAppService { get; }

        /// <summary>
        /// Resolved in the constructor with IsPos taken from the ini query value, so every lookup
        /// on the page runs with that flag.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        #region 构造函数
        public CombinationSaleBill()
        {
            string queryString = Request.QueryString["ini"];
            bool IsIni = false;
            // Only the exact value "1" turns IsIni on; a missing value or any other value leaves
            // it false.
            if (queryString == "1")
            {
                IsIni = true;
            }

            CombinationSaleBillAppService = Resolve<Application.Sale.CombinationBill.CombinationSaleBill.ICombinationSaleBillAppService>();
            // The anonymous object hands IsPos to the resolved service. Initialize reads ini
            // again, but only for layout; this is where the flag reaches the service.
            PublicAppService = base.Resolve<IPublicAppService>(new { IsPos = IsIni });
        }
        #endregion

        #region 行数据
        public override void Initialize()
        {
            // Runs before anything below reads pageParams or writes Context.
            base.Initialize();

            // Stays false unless an existing bill that is not a draft and has RedWord 0 is loaded.
            // When true, it turns off ifPtypeVirtualStock and is published to the page as
            // isloadbill and its negation isNoLoadbill.
            bool isloadbill = false;
            #region 单据初始化
            // Missing page parameters and a BillNumberId of zero or less both give a blank bill of
            // this type; only a positive id loads a stored one.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.COMBINATION_SALEBILL_VCHTYPE);
            }
            else if (pageParams.BillNumberId > 0)
            {
                var billNumberId = pageParams.BillNumberId;
                // Uses this page's own LoadBill WebMethod, so the first render and later script
                // calls load bills the same way.
                var result = this.LoadBill(billNumberId);
                Context["Bill"] = result;
                // Example: a stored bill with Draft false and RedWord 0 sets isloadbill; a draft,
                // or any bill with a non-zero RedWord, leaves it false.
                if (result.Draft == false && result.RedWord == 0)
                {
                    isloadbill = true;
                }
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.COMBINATION_SALEBILL_VCHTYPE);
            }

            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["IsIni"] = 0;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            // The same argument 12 is passed to GetPriceStyle further down, so the two calls
            // should stay matched when either is changed.
            Context["PriceInfo"] = PublicAppService.GetPriceInfo(12);
            // Gridtype 4 turns on both discount and tax columns, 2 only discount and 1 only tax;
            // any other value shows neither. The C-prefixed flags below also require foreign
            // currency: for example, Gridtype 1 with IsForeignCurrency false gives HasTax true but
            // HasCTax false.
            Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4) ? true : false;
            Context["HasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4) ? true : false;
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4) ? true : false;
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4) ? true : false;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // True only when the employee has the accurate column right for virtualstockqty under
            // this bill type and no finished bill was loaded.
            Context["ifPtypeVirtualStock"] = PublicAppService.GetBillGridVisibleControlAccurateRight((int)BillTypes, "virtualstockqty", SessionManager.EID) && !isloadbill;
            Context["isloadbill"] = isloadbill;
            Context["isNoLoadbill"] = !isloadbill;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // Admins never get this flag, even when BillEditEmployee is on.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["Currencies"] = PublicAppService.GetAccountCurrency();
            Context["ShowWarehouseoutday"] = UserConfigSetting.UsePickGoods;
            // Reads the multi-stock setting stored under the key "11" as an int; only the value 1
            // turns the flag on.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(11.ToString()) == 1;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;
            Context["PtypeStates"] = TelriDor.Web.CoreModules.Application.Common.Dtos.PtypeStatesDto.GetPtypeStates();
            // Set on regardless of user settings, unlike IsMngSerial further down, which follows
            // mngSerial.
            Context["IfUseSerial"] = true;
            // Each of these three options needs both its own user setting and
            // AllowDateGoodsnumberCosting to be true; the service is asked again for each one.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["ShowAfterPreference"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["ShowExpressPrint"] = false;
            Context["SerialPrintVisible"] = false;
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["QueryAtypeVisible"] = true;
            Context["QueryAtypeSaleCostVisible"] = false;
            Context["PerformanceVisible"] = false;
            Context["CloseVisible"] = false;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPosBill"] = false;
            Context["IsPass"] = false;
            Context["IsVipVisible"] = true;
            Context["ShowShareFee"] = false;
            Context["ShowNoCompleteQty"] = false;
            Context["ShowGridComment"] = false;
            Context["IsUserTransport"] = UserConfigSetting.UseTransport;
            Context["PriceStyle"] = PublicAppService.GetPriceStyle(12);
            Context["PrePrices"] = PublicAppService.GetPriceTypeList();

            // Read again for layout only: "1" gives heights 195 and 525 and hides the line, while
            // anything else, including a missing value, gives 175 and 550 and shows it.
            string queryString = Request.QueryString["ini"];
            if ((!string.IsNullOrEmpty(queryString)) && (queryString.Equals("1")))
            {
                Context["mminPagehight"] = 195;
                Context["mPagehight"] = 525;
                Context["isShowLine"] = false;
            }
            else
            {
                Context["mminPagehight"] = 175;
                Context["mPagehight"] = 550;
                Context["isShowLine"] = true;
            }
            #endregion

        }
        #endregion

        #region 保存单据前刷新UI
        /// <summary>
        /// 保存单据前刷新UI
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Returns a new bill header of this page's type, built by the service from the header
            // the page sends.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        #endregion

        #region 判断是否通过打印模板打印
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            int br = 0;
            // Draft 1 maps to 0, and every other value, including 0, maps to 1 before the service
            // is asked; for example, draft 0 sends br 1.
            if (draft == 1)
            {
                br = 0;
            }
            else
            {
                br = 1;
            }

            return PublicAppService.IsPrintTipRequired(billtype, br);
        }
        #endregion

        #region 查询供应商Code
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        #endregion

        #region 组合商品子产品
        [WebMethod]
        public List<CombinationDetailDto> QueryCombinationPtypeInfo(int pid)
        {
            return PublicAppService.QueryCombinationPtypeInfo(pid);
        }
        #endregion

        #region 获取科目信息
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }
        #endregion

        #region 获取客户应收应付
        /// <summary>
        /// 获取客户应收应付
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }
        #endregion

        #region 自动生成编码
        /// <summary>
        /// 自动生成编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }
        #endregion

        #region 查询业务员信息
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        #endregion

        #region 查询客户信息
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }
        #endregion

        #region 根据商品和仓库查询货位信息
        /// <summary>
        /// 根据商品和仓库查询货位信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid)
        {
            // Always queries with the plain sale bill type, not BillTypes; itemid is passed
            // through unchanged.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, BillType.SALE_VCHTYPE);
        }
        #endregion

        #region 查询商品库存与虚拟最大可使用量
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Stock and virtual usable quantity come back in one call for the whole list; the
            // second argument is always false here.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        #endregion

        #region 查询商品库存
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }
        #endregion

        #region 查询商品虚拟最大可使用量
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }
        #endregion

        #region 查询业务员
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }
        #endregion

        #region 查询辅助属性
        /// <summary>
        /// 查询辅助属性
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        #endregion

        #region 获取虚科目明细
        /// <summary>
        /// 查询多账户科目是否已做业务（只查询单据）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }
        #endregion

        #region 查询自定义标题
        /// <summary>
        /// 查询自定义标题
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        #endregion

        #region 通用基础数据JS 使用
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        #endregion

        #region 查询商品单位
        /// <summary>
        /// 查询商品单位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Units are requested under the combination sale bill type.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.COMBINATION_SALEBILL_VCHTYPE);
        }
        #endregion

        #region 获取当前销售单的商品数量是否存在销售促销优惠
        /// <summary>
        /// 获取当前销售单的商品数量是否存在销售促销优惠
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        #endregion

        #region 查询条码信息
        /// <summary>
        /// 查询条码信息
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        /// <returns></returns>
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
        #endregion

        #region 获取即时售价
        /// <summary>
        /// 获取即时售价
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {

            return PublicAppService.GetPtypePrice(queryParam);

        }
        #endregion

        #region 通过订货单加载数据
        /// <summary>
        /// 通过订货单加载数据
        /// </summary>
        /// <returns></returns>
        /// 
        [WebMethod]
        public List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs)
        {

            // Fixes the source to combination order bills; the id list from the page is passed on
            // unchanged.
            return PublicAppService.LoadOrderBill(orderIDs, BillType.COMBINATION_ORDERBILL_VCHTYPE);

        }
        #endregion

        #region 查询单据多账户科目
        /// <summary>
        /// 查询单据多账户科目
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        #endregion

        #region 获取业务员是否被审核是否可以删除
        /// <summary>
        /// 获取业务员是否被审核是否可以删除
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return PublicAppService.ValidEtypeIsDelete(eid);
        }
        #endregion

        #region 查询序列号信息
        /// <summary>
        /// 查询序列号信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        #endregion

        #region 获取单位账期
        /// <summary>
        /// 获取单位账期
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }
        #endregion

        #region 获取会员信息
        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }
        #endregion

        #region 获取售价数据
        [WebMethod]
        public IHashObject GetRowPriceFormPriceRule(IHashObject param)
        {
            return PublicAppService.GetRowPriceFormPriceRule(param);
        }
        #endregion

        #region 获取商品单位信息通过单位id
        /// <summary>
        /// 获取商品单位信息通过单位id
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存单据操作
        /// </summary>
        /// <param name="CombinationSaleBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(CombinationSaleBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(CombinationSaleBillInput CombinationSaleBill)
        {
            try
            {
                // Validation failures come back as a result instead of an exception; any other
                // exception reaches the caller.
                return this.CombinationSaleBillAppService.Save(CombinationSaleBill);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // SelectMany flattens the Errors of every failing object into one list; for
                // example, two objects with 2 and 1 errors give a result with three entries.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }

        }
        #endregion

        #region 获取商品品牌销售折扣
        /// <summary>
        /// 获取商品品牌销售折扣
        /// </summary>
        /// <param name="PID">商品ID</param>
        /// <param name="DealBID">往来单位ID</param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
        }
        #endregion

        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        #region 获取商品促销
        /// <summary>
        /// 获取商品促销
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            return PublicAppService.GetPromotionPriceInfo(BillDate, SID, BID, DealBID, VIPID, PID, KID, UID, EID);

        }
        #endregion
        #region 全检生成发货单
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(CombinationSaleBillInput CombinationSaleBill)
        {
            try
            {
                // Validation errors are returned as a result exactly as in Save, and the call is
                // logged under BillOperationType.Pass.
                return CombinationSaleBillAppService.Pass(CombinationSaleBill);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }

        }
        #endregion
        #region 加载单据数据
        /// <summary>
        /// 加载单据数据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public CombinationSaleBillOutput LoadBill(long billnumberId)
        {
            // Also called from Initialize for a positive BillNumberId, where the returned Draft
            // and RedWord decide isloadbill.
            return CombinationSaleBillAppService.LoadBill(billnumberId);
        }
        #endregion

        #region 促销检测(保存)
        /// <summary>
        /// 促销检测(保存)
        /// </summary>
        /// <param name="CombinationSaleBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHandleResult DoPromoCheckFilter(CombinationSaleBillInput CombinationSaleBill)
        {
            // Returns the service result directly; unlike Save, no validation exception is caught
            // here.
            return CombinationSaleBillAppService.DoPromoCheckFilter(CombinationSaleBill);
        }
        #endregion

        #region 保存实销单(继续促销优惠)
        /// <summary>
        /// 保存实销单(继续促销优惠)
        /// </summary>
        /// <param name="CombinationSaleBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(CombinationSaleBillPagePowerItem.SaveDraft)]
        public BillResultOutput SaveBeforePromoteData(CombinationSaleBillInput CombinationSaleBill)
        {
            try
            {
                // Uses the same service Save and the same SaveDraft authority as Save, but carries
                // no BillOperationLog attribute.
                return this.CombinationSaleBillAppService.Save(CombinationSaleBill);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }

        }
        #endregion

        #region 加载促销前单据数据
        /// <summary>
        /// 加载促销前单据数据
        /// </summary>
        /// <param name="beforePromoBillnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public CombinationSaleBillOutput LoadBeforePromoBill(long beforePromoBillnumberID)
        {
            // Loads through the same service LoadBill as ordinary bills; only the id passed
            // differs.
            return CombinationSaleBillAppService.LoadBill(beforePromoBillnumberID);
        }
        #endregion

        #region 删除促销前单据
        /// <summary>
        /// 删除促销前单据
        /// </summary>
        /// <param name="beforePromoBillnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            try
            {
                // Returns false only when the service throws a ValidationException, which is
                // logged at Error level. Other exceptions propagate, and true means the delete
                // call finished without throwing.
                CombinationSaleBillAppService.DoDeletePromoBillHis(beforePromoBillnumberID);

            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {
                this.Log.Log(LogLevel.Error, ex.Message, ex);
                return false;
            }
            return true;
        }
        #endregion

        #region IGridConfigColumns 成员

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection columnsCfg = new FxGridColumnsConfigCollection();
            // Rows are read with the field name in column 0 and a status code in column 1.
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            bool vs = UserConfigSetting.PtypeVirtualStock;
            // Only these field names can be set from the rights table; rows for any other field
            // are skipped.
            List<string> cols = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,remarks,nocompleteqty,afterpreference,accountqty,factqty,virtualstockqty".Split(',').ToList();
            if (dt != null)
            {
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    string fieldName = dt.Rows[r][0].ToString();
                    string val = dt.Rows[r][1].ToString();
                    // Rows with an empty status are skipped before the value is parsed as an int.
                    if (!string.IsNullOrEmpty(val))
                    {
                        int iVal = Convert.ToInt32(val);
                        if (cols.Contains(fieldName))
                        {
                            // Status 1 makes the column editable and visible, and 2 makes it
                            // read-only and visible; other codes add nothing. Example: the row
                            // (qty, 2) gives a read-only qty column, while (qty, 0) adds no entry
                            // for qty.
                            if (iVal == 1) columnsCfg.Add(fieldName, DatafieldStatus.Editable, DatafieldStatus.Visible);
                            else if (iVal == 2) columnsCfg.Add(fieldName, DatafieldStatus.ReadOnly, DatafieldStatus.Visible);
                        }
                    }
                }
            }
            else if (!vs)
            {
                // Reached only when no rights table came back: virtualstockqty is then hidden
                // unless PtypeVirtualStock is on. When a table exists, that setting is not looked
                // at here.
                columnsCfg.AddVisible("virtualstockqty", false);
            }


            return columnsCfg;
        }


        #endregion
    }
}
