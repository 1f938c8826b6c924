/*
 * Serves the purchase inbound bill entry page. Initialize picks the bill to show and fills the
 * page Context with it and with a long list of display flags. The web methods answer client calls
 * while the page is open, and most forward to the shared bill service or the buy bill service,
 * both resolved in the constructor before anything else runs. The opening-balance flag lives on
 * PublicAppService._IsIni. The constructor sets it from the ini query value, and loading a bill or
 * asking for a new one resets it, so it carries into later calls on that service. A few methods
 * run their own SQL: clearing quality-check reports made from a bill line, tracing the bills
 * linked to a line, and the chain of checks that decides whether an audited bill may be fully
 * modified.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyBill
{
    /// <summary>
    /// Every request needs a logged-in user and must pass the SeePage item through
    /// BuyBillLimitValidator. The base controller supplies the parsed page parameters that
    /// Initialize reads as pageParams, and those are null when the page opens with none.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BuyBillLimitValidator), BuyBillPagePowerItem.SeePage)]
    public class BuyBill : BillBaseController<BuyBillPageParams>, IBillPages, IGridConfigColumns
    {
        #region 属性
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes => BillType.BUY_VCHTYPE;

        /// <summary>
        /// 数据库Context
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 应用服务接口
        /// </summary>
        public IBuyBillAppService buyBillAppService { get; }

        /// <summary>
        /// 应用公共服务接口
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public BuyBill()
        {
            // Only the exact query value "1" turns on opening-balance mode. A missing value, "0"
            // or any other text leaves temp false.
            var ini = Request.QueryString["ini"];
            var temp = false;
            if (ini == "1")
            {
                temp = true;
            }
            // The buy bill service is bound to this page's bill type right after it is resolved,
            // before any web method or Initialize uses it.
            buyBillAppService = Resolve<IBuyBillAppService>();
            buyBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            // _IsIni is state kept on the shared service instance. Initialize overwrites it when
            // an existing bill is loaded, and GetNewBillData overwrites it on every call, so its
            // value depends on the last of these steps.
            PublicAppService._IsIni = temp;

        }
        #endregion

        #region 标题

        /// <summary>
        /// Builds the page caption from the ini query value. A null value becomes an empty string,
        /// so only "1" adds the opening prefix. With ini=1 the title is the opening-unsettled
        /// prefix followed by the inbound bill name, and with ini absent or "0" it is the plain
        /// name.
        /// </summary>
        private string getTitle()
        {
            var ini = Request.QueryString["ini"];
            if (ini == null) { ini = ""; }
            var title = "采购入库单";
            if (ini == "1")
            {
                title = "期初未结算" + title;
            }

            return title;
        }
        #endregion

        #region 初始化页面

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The base initialization runs first, so the pageParams it prepares are in place
            // before the branches below read them.
            base.Initialize();
            // The default is false. Only the two branches that build the bill from a quality check
            // or from a purchase order replace it with the user's formula-recalculation setting.
            Context["FirstRefreshFormula"] = false;

            //允许录单时进行采购质检
            var IsVirifyBuyQC = PublicAppService.GetBuyQC();
            // Tells the page whether quality checks may be run while the bill is being entered.
            Context["allowbuyqc"] = IsVirifyBuyQC;

            // The branches are tested in order, and the first match decides Context["Bill"]. With
            // no parameters a new bill is made. An existing bill is loaded only when BillNumberId
            // > 0 and ModifyAuditBill is 0. ModifyAuditBill 1 takes the full-modify path. For
            // example, BillNumberId 0 with ModifyAuditBill 0 and IsQCGenBill true skips the first
            // two tests and builds the bill from the quality check.
            if (pageParams == null) //首次加载新建单据
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0) //加载已存在单据
            {

                var billnumberID = pageParams.BillNumberId;

                // Goes through the page's own LoadBill wrapper. When the bill is missing,
                // Initialize stops with the generic not-found message and never shows an empty
                // bill.
                var billDto = LoadBill(billnumberID);

                //加载应收应付合计
                var yfDto = GetBtypeArapInfo(billDto.BID, billDto.SID, billDto.CID, (int)BillTypes);

                // Copies the receivable, payable, prepaid and balance totals that GetBtypeArapInfo
                // looked up for the bill's BID, SID and CID. The header then shows current
                // balances on first render without a second client call.
                billDto.ARTotal = yfDto.ARTotal;
                billDto.APTotal = yfDto.APTotal;
                billDto.PreARTotal = yfDto.PreARTotal;
                billDto.PreAPTotal = yfDto.PreAPTotal;
                billDto.ArapBalance = yfDto.ArapBalance;


                Context["Bill"] = billDto;

                // The loaded bill's own opening flag replaces the one taken from the query string.
                // The ShowARTotal, ShowAPTotal and ShowARAPTotal flags below therefore follow the
                // bill, not the URL.
                PublicAppService._IsIni = billDto.IsIni;
            }
            else if (pageParams.ModifyAuditBill == 1) //加载全面修改单据
            {

                var billnumberID = pageParams.BillNumberId;

                // The full-modify path calls the service directly instead of the page's LoadBill
                // wrapper, so a failure here is not replaced by the generic not-found message. The
                // receivable and payable totals are also not filled in on this path.
                Context["Bill"] = buyBillAppService.LoadBill(billnumberID, BillTypes);
            }
            else if (pageParams.IsQCGenBill) //从质检生成
            {
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Builds a new inbound bill from the chosen quality-check lines. The source type
                // is fixed to the quality-check bill type, and the page parameters supply the
                // source bill, line ids and any purchase orders behind them.
                Context["Bill"] = buyBillAppService.QCGenBuyBill(new LoadBuyQCBillInputDto()
                {
                    BillNumberId = pageParams.FromBillnumberId,
                    Ids = pageParams.FromIds,
                    FromOrderBillnumberIds = pageParams.FromOrderBillnumberIds,
                    FromBillType = BillType.BUY_QCBILL_VCHTYPE.ToInt()
                });
            }
            else if (pageParams.IsBuyOrderGenBill) //从采购订单生成
            {
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // The inputs name the source purchase order lines, the order bill type and this
                // page's bill type. With them the service can copy order lines into a new inbound
                // bill.
                var dto = new OrderBillInputDto
                {
                    BillNumberId = pageParams.FromBillnumberId,
                    OrderIds = pageParams.FromIds,
                    OrderBillType = (int)BillType.BUYORDER_VCHTYPE,
                    BillType = BillTypes.ToInt()
                };
                Context["Bill"] = buyBillAppService.BuyOrderGenBuyBill(dto);
            }
            else
            {
                // Reached when parameters exist but match none of the cases above. A blank new
                // bill is shown, just as when there are no parameters.
                Context["Bill"] = PublicAppService.NewBill(BillType.BUY_VCHTYPE);
            }

            // IsShow 1 picks the compact style and sets isshow false. Missing parameters or any
            // other IsShow value take the second style with isshow true.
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

            // The title comes from the query string, not from the loaded bill. An opening bill
            // opened without ini=1 therefore keeps the plain title.
            Context["title"] = getTitle();

            Context["historybuyprice"] = LimitSetting.LIMIT_PTYPEHISTORYPURCHASEPRICE_VIEW;
            Context["GridReadOnly"] = true;
            Context["IsMngSerial"] = true;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["Costing"] = UserConfigSetting.Costing;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;

            // The minimum and maximum DateTime values give the page an unbounded date range to
            // start from.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;
            Context["IsPass"] = true;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;

            // Price style and price information are looked up for this bill type's numeric value.
            // Any price column the page shows depends on them.
            Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)BillTypes);
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillTypes);

            // Context entries are overwritten by later assignments, so the page receives the false
            // set here, not the earlier true.
            Context["IsPass"] = false;
            // Gridtype 1 gives tax columns only, 2 gives discount columns only, and 4 gives both.
            // Any other value shows neither. The foreign-currency variants also need
            // IsForeignCurrency. For example, Gridtype 4 with foreign currency on sets all four
            // flags true, and Gridtype 2 with it off sets only HasDiscount.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            // Passes the configured month-processing date to the page.
            Context["MonthProcDate"] = StypeMonthProcSetting.MonthProcDate;

            var priceNameSetUtils = Resolve<PriceNameSetUtils>();
            // Fills the list of selectable purchase price types for the bill grid from the
            // price-name settings helper.
            Context["PrePrices"] = priceNameSetUtils.GetBuyPriceTypeListBill(2);

            // A user may change the employee on the bill only when the setting allows it and the
            // user is not an administrator. Administrators always get false here.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            // Uses the same method the client can call later, so the first render and later
            // refreshes share one source of currency data.
            Context["Currencies"] = GetAccountCurrency();

            Context["ShowAllowBorrowToBuy"] = true;
            Context["ShowBillIsCustom"] = true;

            // Each balance is shown only when the user holds the matching limit and the service is
            // not in opening mode. The combined balance needs both the receivable and the payable
            // limit.
            Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && !PublicAppService._IsIni;
            Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;

            // Users without the cost-price limit get the "****" mask, and users with it get an
            // empty string.
            Context["BillSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";

            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;

            Context["IfUserOM"] = false; //是否包含包装件数量，只显示数量没有单位，目前采购订货录单暂时不显示该按钮
            Context["ShowShareFee"] = false;
            Context["ShowNoCompleteQty"] = false;
            Context["ShowGridComment"] = true;
            Context["IsUserTransport"] = UserConfigSetting.UseTransport;//录单运输按钮
            // The multi-warehouse setting is keyed by the bill type's number written as text. Only
            // a stored value of 1 turns multi-warehouse entry on.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillTypes).ToString()) == 1;
            // Goods number, produce date and valid date each need their own user setting and also
            // the service's permission for date and goods-number costing. That permission is asked
            // once per flag.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem; //录单自由项按钮

            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit;
            // The unit-code column is shown only with double units on and the extended entry code
            // off.
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !(UserConfigSetting.IfUseEntryCodeEXT);
            // Passes the product state list and the serial print choices below as ready-made lists
            // for the page's drop-downs.
            Context["PtypeStates"] = PtypeStatesDto.GetPtypeStates();

            Context["ShowPrintOrder"] = true;
            Context["SerialPrintVisible"] = true;
            Context["AllowLendToSale"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = true;
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            /* 界面高度设置 */
            var initialState = Request.QueryString["ini"];
            // This reads the query string again and ignores _IsIni. Page heights and the separator
            // line follow the URL, while the balance flags above follow the loaded bill. Opening
            // mode uses heights 345 and 245 with no line, and normal mode uses 310 and 290 with
            // the line shown.
            if (!string.IsNullOrEmpty(initialState) && initialState.Equals("1"))
            {
                Context["mminPagehight"] = 345;
                Context["mPagehight"] = 245;
                Context["isShowLine"] = false;
            }
            else
            {
                Context["mminPagehight"] = 310;
                Context["mPagehight"] = 290;
                Context["isShowLine"] = true;
            }

            /* 附件上传权限 */
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            /* 采购订货录单时参照采购订货权限 */
            Context["LIMIT_BUY_ORDER_VIEW"] = LimitSetting.LIMIT_BUY_ORDER_VIEW;
            /* 采购订货录单时参照销售订货权限 */
            Context["LIMIT_SALE_ORDER_VIEW"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
            /* 采购入库录单时参照采购请购单权限 */
            Context["LIMIT_BUY_REQUEST_VIEW"] = VersionInfo.IsS1Version() ? false : LimitSetting.LIMIT_BUY_REQUEST_VIEW;
            /* 采购入库录单时参照采购询价单权限 */
            Context["LIMIT_ASK_PRICE_VIEW"] = VersionInfo.IsS1Version() ? false : LimitSetting.LIMIT_ASK_PRICE_VIEW;
            /* 采购入库录单时参照采购质检权限 */
            Context["LIMIT_BUY_QC_VIEW"] = VersionInfo.IsS1Version() ? false : (LimitSetting.LIMIT_BUY_QC_VIEW && UserConfigSetting.AllowBuyQC);


            // The reference toolbar shows when the user holds any of the five reference limits. On
            // an S1 version the request, ask-price and quality-check limits count as false. Unlike
            // LIMIT_BUY_QC_VIEW above, this test does not also require AllowBuyQC.
            Context["v_loadbar"] = LimitSetting.LIMIT_BUY_ORDER_VIEW || LimitSetting.LIMIT_SALE_ORDER_VIEW || (VersionInfo.IsS1Version() ? false : LimitSetting.LIMIT_BUY_REQUEST_VIEW) || (VersionInfo.IsS1Version() ? false : LimitSetting.LIMIT_ASK_PRICE_VIEW) || (VersionInfo.IsS1Version() ? false : LimitSetting.LIMIT_BUY_QC_VIEW);

            // Turns the barcode print button on or off from the user's barcode print limit.
            Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;
            #region 录单界面栏目设置
            // Loads the stored grid layout under this fixed key. Below it is only used to decide
            // whether the specification and type columns are visible.
            var gridConfigData = ((Galbenia.Web.Script.UI.IGridConfigStoreProvider)new GridCustomConfigStoreProvider()).LoadData("BUY_VCHTYPE_0_gridin_134");
            #endregion

            /* 设置切换自定义和图档切换时所有的标题 */
            #region 表格自定义
            Context["billdiy_ud16"] = "数字自定义1";
            // These are the default captions for the ten numeric custom columns. They stay in
            // place unless the custom column settings below give a display name.
            Context["billdiy_ud17"] = "数字自定义2";
            Context["billdiy_ud18"] = "数字自定义3";
            Context["billdiy_ud19"] = "数字自定义4";
            Context["billdiy_ud20"] = "数字自定义5";
            Context["billdiy_ud21"] = "数字自定义6";
            Context["billdiy_ud22"] = "数字自定义7";
            Context["billdiy_ud23"] = "数字自定义8";
            Context["billdiy_ud24"] = "数字自定义9";
            Context["billdiy_ud25"] = "数字自定义10";

            // Every custom column and the specification and type columns start hidden. Only the
            // loops below can make them visible.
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
            Context["v_Ptype_pid_Standard"] = false;
            Context["v_Ptype_pid_Type"] = false;

            // Each row that has both a column name and a display name overrides the caption stored
            // under that name and the visibility under "v_" plus that name. For example, a row
            // with columnname billdiy_ud16, a display name and isdisplay true replaces the default
            // caption and sets v_billdiy_ud16 true. Rows with an empty name are skipped, and names
            // without a default add new keys.
            var billdiyColumns = PublicAppService.GetBillDiyColumns("134", 3);
            foreach (var billdiy in billdiyColumns)
            {
                if (!string.IsNullOrEmpty(billdiy.GetValue<string>("columnname")) && !string.IsNullOrEmpty(billdiy.GetValue<string>("displayname")))
                {
                    Context[billdiy.GetValue<string>("columnname")] = billdiy.GetValue<string>("displayname");
                    Context["v_" + billdiy.GetValue<string>("columnname")] = billdiy.GetValue<bool>("isdisplay");
                }
            }

            // The layout must hold more than one entry and a ColumnsCaption entry. When a caption
            // entry exists for the specification or type column, that column is turned on. Nothing
            // here turns them off again.
            if (gridConfigData != null && gridConfigData.Count > 1 && gridConfigData.Keys.Contains("ColumnsCaption"))
            {
                var col = gridConfigData["ColumnsCaption"] as HashObject;
                if (col.Keys.Contains("Ptype_pid_Standard"))
                {
                    Context["v_Ptype_pid_Standard"] = true;
                }
                if (col.Keys.Contains("Ptype_pid_Type"))
                {
                    Context["v_Ptype_pid_Type"] = true;
                }
            }
            #endregion

        }

        #endregion

        #region 获取数据
        #region 刷新客户端
        /// <summary>
        /// 刷新客户端
        /// </summary>
        /// <returns>表头Dto</returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            //保存成功之后，会调用NEWBILL方法
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 获取账户对应的币种信息
        /// </summary>
        /// <returns>账户对应的币种信息</returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            // Also called from Initialize to fill Context["Currencies"].
            return PublicAppService.GetAccountCurrency();
        }

        #endregion

        #region 获取收款账户
        /// <summary>
        /// 获取多账户
        /// </summary>
        /// <param name="billNumberID"></param>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            // Returns the account detail rows recorded for the given bill number and bill type, so
            // the client can show a bill settled through several accounts.
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        #endregion

        /// <summary>
        /// 根据科目ID 返回科目编码和修改权限
        /// </summary>
        /// <param name="sid">科目ID</param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // Returns the code and edit permission for the account with the given SID under the
            // given bill type.
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取客户应收余额
        /// </summary>
        /// <param name="sid">科目ID</param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Initialize calls this too, for bills it loads, and copies the receivable and payable
            // totals it returns into the bill header.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 根据前缀 日期 获取编码
        /// </summary>
        /// <param name="bill">单据前缀等信息</param>
        /// <returns>编码</returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Builds the bill code from the prefix, date and other fields the client sends in the
            // BillCodeDto.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 根据供应商ID,业务员ID获取供应商默认业务员信息
        /// </summary>
        /// <param name="bid">供应商id</param>
        /// <param name="eid">业务员Id</param>
        /// <returns>业务员信息</returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            // Returns the supplier's default employee, given the supplier id and the current
            // employee id.
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 根据供应商id获取供应商信息
        /// </summary>
        /// <param name="bid">供应商id</param>
        /// <returns>供应商信息</returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            // Returns the supplier record for the given id. The client uses it to refresh the
            // header after a supplier is chosen.
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 查找商品库存数据(仓位)
        /// </summary>
        /// <param name="pid">货品PID</param>
        /// <param name="kid">仓库KID</param>
        /// <param name="itemid">货品ItemID</param>
        /// <param name="billtype">单据类型</param>
        /// <returns>返回商品库存数据(仓位)</returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // When the client does not send a bill type, NOT_VCHTYPE is passed through to the
            // service.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 批量查询货品库存
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns>返回是否是批次效期，是否有序列号</returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Returns stock and virtual stock quantities for the whole list in one call, so the
            // grid does not query each line.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 单据重新计算
        /// 批量查询货品库存
        /// </summary>
        /// <param name="ptypeList">查询参数</param>
        /// <returns>返回是否是批次效期，是否有序列号</returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Same batch query as the method above, but only for stock quantity. The client uses
            // it when the bill is recalculated.
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 加载批次效期
        /// </summary>
        /// <param name="param">查询参数</param>
        /// <returns>批次效期集合</returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // Returns the goods-number and date batches that match the filter fields set on the
            // query object.
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 判断账户是否被使用
        /// </summary>
        /// <param name="aids">账户ID拼接字符串</param>
        /// <returns>被使用的账户帐套名称拼接字符串</returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            // Takes the account ids and names joined into strings and returns the names of
            // accounts already in use, also as a joined string.
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 元数据表头自定义列数据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns>列数据</returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // Returns the header custom column data for the given bill type.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 根据指定IID获取基础数据
        /// </summary>
        /// <param name="typeid">指定ID</param>
        /// <param name="type">获取类型</param>
        /// <returns>基础数据集合</returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // The type text tells the service which kind of base data to return for the id, and
            // the result comes back untyped as object.
            return PublicAppService.GetBaseData(typeid, type);
        }

        #region 根据货品商品ID ，供应商ID，仓库ID，业务员ID获取商品详细信息
        /// <summary>
        /// 根据货品商品ID ，客户ID，仓库ID，业务员ID获取商品详细信息
        /// DMS的货品详细信息通过此方法获取
        /// </summary>
        /// <param name="queryParam">查询字段集合</param>
        /// <returns>返回货品详细信息</returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            // Returns the product's price and detail for the product, supplier, warehouse and
            // employee set on the query.
            return PublicAppService.GetPtypePrice(queryParam);
        }
        #endregion

        #region 根据货品ID获取单位价格，以及基本数量单位，以及单位
        /// <summary>
        /// 根据货品ID确定货品单位组信息
        /// </summary>
        /// <param name="pid">货品ID</param>
        /// <returns>返回货品单位组信息</returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Passes BUY_VCHTYPE directly, which is the same value BillTypes returns.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.BUY_VCHTYPE);
        }
        #endregion

        /// <summary>
        /// 是否需要打印提示
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">是否草稿</param>
        /// <returns>是否需要提示</returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // The client sends a draft flag and the service takes an audit state. A draft of 1
            // maps to state 0, and any other value maps to 1. For example, draft 0 asks about
            // audited bills.
            var auditState = draft == 1 ? 0 : 1;
            return PublicAppService.IsPrintTipRequired(billtype, auditState);
        }

        /// <summary>
        /// 获取往来单位对应的商品编码
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        /// <param name="pid">商品ID</param>
        /// <returns>商品编码信息</returns>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            // Returns the code this trading partner uses for the product.
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        /// <summary>
        /// 选择商品后获取商品明细
        /// </summary>
        /// <param name="inSearchPType">查询参数</param>
        /// <returns>商品明细</returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Returns the detail rows for products the user has just picked in the selector.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 是否存在促销数据
        /// </summary>
        /// <returns>是否存在</returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            // Tells the client whether any promotion data exists at all, without filtering by
            // product.
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 获取录入商品的库存、仓位及账面数据
        /// </summary>
        /// <param name="dto">商品查询参数</param>
        /// <param name="param">表头信息</param>
        /// <returns>商品数据</returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Combines the product lines with the bill header, so stock, cargo space and book
            // figures come from the header's warehouse and settings.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 校验职员是否已删除
        /// </summary>
        /// <param name="eid">职员ID</param>
        /// <returns>是否已删除</returns>
        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            // Returns true when the employee has been deleted. The client calls it before keeping
            // that employee on the bill.
            return PublicAppService.ValidEtypeIsDelete(eid);
        }

        /// <summary>
        /// 获取序列号信息
        /// </summary>
        /// <param name="serialParam">查询参数</param>
        /// <returns>序列号集合</returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            // Returns the serial numbers that match the query fields.
            return PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// 根据货品ID和单位ID获取货品单位组信息
        /// </summary>
        /// <param name="pid">货品ID</param>
        /// <param name="muid">单位ID</param>
        /// <returns>返回货品单位组信息</returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            // Unlike GetPtypeUnitInfo, this one picks the unit group entry by an explicit unit id.
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        /// <summary>
        /// 根据录入编码获取商品
        /// </summary>
        /// <param name="inputCode">录入编码</param>
        /// <returns>商品编码集合</returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // Returns every product code that matches the entered code. More than one match is
            // possible.
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 检查权限并获取简要显示的表格列数据
        /// </summary>
        /// <param name="configParams">栏目设置参数</param>
        /// <returns>ColumnsConfig</returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var gridColumns = new FxGridColumnsConfigCollection();
            // Grid columns are limited by the current employee's visibility rights under the given
            // config id. Column 0 of each row is the column name and column 1 the right, kept only
            // for columns in the list below. A right of 1 adds the column read-only, 2 adds it
            // editable, and other values add nothing. For example, ("qty","2") becomes editable,
            // ("qty","") is skipped, and a column outside the list is ignored. A null table gives
            // an empty collection.
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            //简要显示权限数组 
            var visiblecontrol = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,remarks,nocompleteqty,afterpreference,accountqty";
            var ContainsData = visiblecontrol.Split(',').ToList<string>();
            if (dt != null)
            {
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    var column = Convert.ToString(dt.Rows[i][0]);
                    var value = Convert.ToString(dt.Rows[i][1]);
                    if (!string.IsNullOrEmpty(value))//表格栏目设置里存在该控件
                    {
                        // The right is parsed only after the empty check. A non-numeric value
                        // makes Convert.ToInt32 throw.
                        var visibleType = Convert.ToInt32(value);
                        if (ContainsData.Contains(column))//该栏目属于需要控制的栏目
                        {
                            if (visibleType == 1)//有查看权限
                            {
                                gridColumns.Add(column, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (visibleType == 2)//有查看，编辑权限
                            {
                                gridColumns.Add(column, DatafieldStatus.Editable, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }
            return gridColumns;
        }

        /// <summary>
        /// 获取商品有效期天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns>返回商品有效期天数</returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }
        #endregion

        #region 新建
        /// <summary>
        /// 新建采购入库单
        /// </summary>
        /// <returns>新建采购入库单</returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The opening flag defaults to false when the client leaves it out. It is stored on
            // the shared service before NewBill runs, so the new bill and the calls that follow
            // use the same mode.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        #endregion

        #region 上一张/下一张单据
        /// <summary>
        /// 获取上一张或下一张单据
        /// </summary>
        /// <param name="param"></param>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Defaults are a bill number of -1, a falg of 0 and opening mode off. All three are
            // passed on with this page's bill type to pick the neighbouring bill.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 0);
            var isIni = param.GetValue<bool>("IsIni", false);

            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }
        /// <summary>
        /// 查询虚拟库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Returns only virtual stock quantities for the list, unlike
            // MultGoodsStocksQTYAndVirtualStockQty, which returns both.
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }
        #endregion

        #region 参照其它单据
        /// <summary>
        /// 加载其他单据明细
        /// </summary>
        /// <param name="dto">加载其它单据参数</param>
        /// <returns>返回其它单据明细</returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // Returns the detail lines of another bill so they can be copied into this one.
            return PublicAppService.LoadOtherBillDetails(dto);
        }
        #endregion

        /// <summary>
        /// 获取调拨汇兑按钮显隐性
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetTranspositionCost()
        {
            // Returns the visibility of the transfer exchange buttons as a hash object.
            return PublicAppService.GetTranspositionCost();
        }

        #region GridLoadUrl的加载

        /// <summary>
        /// 获取参照单据表格的加载地址
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns>加载地址</returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Goes to the selector utility and not to the page services, and returns the load
            // address of the reference grid for the given bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion

        #region 货品录单

        /// <summary>
        /// 校验折扣
        /// </summary>
        /// <param name="discount">折扣</param>
        /// <returns>校验结果</returns>
        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // Checks the discount against this bill type's rules and returns the outcome as a
            // ResultInfo, not an exception.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        /// <summary>
        /// Sends the BillAssist object to the shared service and returns what it gives back.
        /// </summary>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        #endregion

        #region 单据保存/审核

        #region 保存
        /// <summary>
        /// 录单保存
        /// </summary>
        /// <param name="buyBill">采购入库单 客户端实体</param>
        /// <returns>保存结果</returns>
        [WebMethod]
        [MethodAuthority(BuyBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(BuyBillInput buyBill)
        {
            // Needs the SaveDraft item and is logged as a modify operation. A ValidationException
            // becomes a result that holds the errors of every failed object, flattened in order.
            // Any other exception still reaches the caller.
            try
            {
                return buyBillAppService.Save(buyBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        #region 保存并审核
        /// <summary>
        /// 保存并审核
        /// </summary>
        /// <param name="buyBill">客户端实体</param>
        /// <returns>返回BillResultOutput</returns>
        [WebMethod]
        public BillResultOutput Auditing(BuyBillInput buyBill)
        {
            // Saves and audits in one service call. There is no try block here, so a validation
            // exception is not turned into a result list as it is in Save and Pass.
            return buyBillAppService.Auditing(buyBill);
        }
        #endregion

        #region 采购质检单
        /// <summary>
        /// 删除采购入库单生成的质检报告
        /// </summary>
        /// <param name="fromBillNumberID">FromBillNumberID</param>
        /// <param name="fromBillType">FromBillType</param>
        /// <param name="fromBillID">FromBillID</param>
        [WebMethod]
        public void DelQcItemsBill(long fromBillNumberID, int fromBillType, long fromBillID)
        {
            // Step order in this batch matters. The UPDATE first clears the line's quality-check
            // flag, while the join to the report lines can still find them. The logs, attachments,
            // print records and custom data are then removed through an EXISTS on the report
            // headers, which is why the headers are deleted last. Every DELETE also needs the
            // passed source type to be 34. For any other type only the UPDATE can change rows.
            string sql = @"

                UPDATE a
                SET IsExistsQCItems=0
                FROM Bill_BuyBill a
                INNER JOIN Bill_BuyQCItemsBill b
                ON b.FromBillNumberID=a.BillNumberID AND b.FromBillType=a.BillType AND b.FromBillID=a.ID
                WHERE a.BillNumberID=@intFromBillNumberID AND a.BillType=@intFromBillType AND a.ID=@intFromBillID
                
                DELETE Bill_OperateLog
                WHERE BillType=111
                AND @intFromBillType=34
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_BuyPQIndex b
	                WHERE Bill_OperateLog.BillNumberID=b.BillNumberID AND Bill_OperateLog.BillType=b.BillType
	                AND b.BillType=111 AND b.FromBillType=34 AND @intFromBillType=34 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )

                --只有采购入库生成的质检报告才有附件，才需要删除
                DELETE Bill_AttachFiles
                WHERE BillType=111
                AND @intFromBillType=34
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_BuyPQIndex b
	                WHERE Bill_AttachFiles.BillNumberID=b.BillNumberID AND Bill_AttachFiles.BillType=b.BillType
	                AND b.BillType=111 AND b.FromBillType=34 AND @intFromBillType=34 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )



                DELETE Bill_AttachFiles_Log
                WHERE BillType=111
                AND @intFromBillType=34
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_BuyPQIndex b
	                WHERE Bill_AttachFiles_Log.BillNumberID=b.BillNumberID AND Bill_AttachFiles_Log.BillType=b.BillType
	                AND b.BillType=111 AND b.FromBillType=34 AND @intFromBillType=34 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )


                DELETE Bill_PrintRecord
                WHERE BillType=111
                AND @intFromBillType=34
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_BuyPQIndex b
	                WHERE Bill_PrintRecord.BillNumberID=b.BillNumberID AND Bill_PrintRecord.BillType=b.BillType
	                AND b.BillType=111 AND b.FromBillType=34 AND @intFromBillType=34 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                
                --只能删除采购入库单生成的质检报告自定义（因为质检单生成的质检报告没有表头自定义）
                DELETE Bill_BuyPQIndex_UserDefine
                WHERE  BillType=111 
                AND @intFromBillType=34
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_BuyPQIndex b
	                WHERE Bill_BuyPQIndex_UserDefine.BillNumberID=b.BillNumberID AND Bill_BuyPQIndex_UserDefine.BillType=b.BillType
	                AND b.BillType=111 AND b.FromBillType=34 AND @intFromBillType=34 AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                

                --删除采购入库单生成的质检报告明细自定义
                DELETE Bill_BuyQCBill_UserDefine
                WHERE BillType=111
                AND @intFromBillType=34
                AND EXISTS(
	                SELECT b.BillNumberId
	                FROM Bill_BuyPQIndex b
	                WHERE Bill_BuyQCBill_UserDefine.BillNumberID=b.BillNumberID AND Bill_BuyQCBill_UserDefine.BillType=b.BillType
	                AND b.BillType=111 AND b.FromBillType=34 AND b.FromBillType=@intFromBillType AND  b.FromBillNumberID=@intFromBillNumberID AND b.FromBillID=@intFromBillID
                )
                
                



                --删除采购入库单生成的质检报告
                Delete  Bill_BuyQCItemsBill
                WHERE @intFromBillType=34 AND FromBillNumberID=@intFromBillNumberID AND FromBillType=@intFromBillType AND FromBillID=@intFromBillID AND BillType=111

               

                --删除采购入库单生成的质检报告表头
                Delete  Bill_BuyPQIndex
                WHERE  BillType=111 AND FromBillType=34 AND FromBillType=@intFromBillType AND  FromBillNumberID=@intFromBillNumberID AND FromBillID=@intFromBillID

                
                 ";

            // Each call opens and disposes its own database context, so this work does not share
            // the page's connection. The parameter names must match the @int names in the SQL
            // above.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();

                parameter.Add("@intFromBillNumberID", fromBillNumberID);
                parameter.Add("@intFromBillType", fromBillType);
                parameter.Add("@intFromBillID", fromBillID);

                db.Execute(sql, parameter);
            }
        }

        /// <summary>
        /// 获取生成采购入库单的相关单据
        /// </summary>
        /// <param name="billNumberID">采购入库BillNumberID</param>
        /// <param name="billType">采购入库BillType</param>
        /// <param name="billID">采购入库BillID</param>
        /// <returns>返回采购入库关联生成单据数据及相关属性</returns>
        [WebMethod]
        public ResultDto GetRelativeBillInfo(long billNumberID, long billType, long billID)
        {
            // All locals start at 0 or empty. When no row is found the caller gets a fresh
            // ResultDto, with BillNumberID -1 and every other field at its default.
            ResultDto resultdto = new ResultDto();
            long buyQCBillNumberID = 0;
            long buySendBillNumberID = 0;
            long buyOrderBillNumberID = 0;
            long buyQCItemsBillNumberID = 0;
            string buyQCBillCode = string.Empty;
            string buySendBillCode = string.Empty;
            string buyOrderBillCode = string.Empty;

            // Starts from one inbound bill line. When the line's source type is 108, the source
            // bill's header code and the send bill it came from are returned. The order bill comes
            // from OrderBillNumberID when OrderBillType > 0. A quality-check item bill matches if
            // it was made from this line or belongs to the source bill. Missing codes become ''
            // and a missing item bill -1. The filter needs the type to be 34.
            string sql = @"
                    SELECT DISTINCT CASE WHEN a.FromBillType=108 THEN a.FromBillNumberID ELSE 0 END BuyQCBillNumberID,
                    CASE WHEN a.FromBillType=108 THEN cc.BillNumberID ELSE 0 END BuySendBillNumberID,
                    CASE WHEN a.OrderBillType>0 THEN a.OrderBillNumberID ELSE 0 END BuyOrderBillNumberID,
                    ISNULL(bb.BillCode,'') BuyQCBillCode,ISNULL(cc.BillCode,'') BuySendBillCode,
                    ISNULL(dd.BillCode,'') BuyOrderBillCode,
                    ISNULL(qc.BillNumberID,-1) BuyQCItemsBillNumberID,
                    a.FromBillNumberID,a.FromBillType,a.FromBillID
                    FROM Bill_BuyBill a
                    LEFT JOIN Bill_BuyQCBill b
                    ON a.FromBillNumberID=b.BillNumberID AND a.FromBillType=b.BillType AND a.FromBillID=b.ID
                    LEFT JOIN Bill_BuyPQIndex bb
                    ON b.BillNumberId=bb.BillNumberId AND b.BillType=bb.BillType
                    LEFT JOIN Bill_BuyPQSendBill c
                    ON b.FromBillNumberID=c.BillNumberID AND b.FromBillType=c.BillType AND b.FromBillID=c.ID
                    LEFT JOIN Bill_BuyPQIndex cc
                    ON c.BillNumberId=cc.BillNumberId AND c.BillType=cc.BillType
                    LEFT JOIN Bill_OrderBill d
                    ON a.OrderBillNumberID=d.BillNumberID AND a.OrderBillType=d.BillType AND a.OrderBillID=d.ID
                    LEFT JOIN Bill_OrderIndex dd
                    ON d.BillNumberId=dd.BillNumberId AND d.BillType=dd.BillType
                    LEFT JOIN Bill_BuyQCItemsBill qc
                    ON 
                    (
                        (ISNULL(qc.FromBillNumberID,0)=a.BillNumberID AND ISNULL(qc.FromBillType,0)=a.BillType AND ISNULL(qc.FromBillID,0)=a.ID) 
                        OR (ISNULL(qc.BillNumberID,0)=ISNULL(b.BillNumberID,0) AND ISNULL(qc.BillType,0)=ISNULL(b.BillType,0) AND ISNULL(qc.BillID,0)=ISNULL(b.ID,0))
                    )
                    WHERE (@intBillType=34 AND a.BillNumberID=@intBillNumberID AND a.ID=@intBillID)
                    
                 ";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();

                parameter.Add("@intBillNumberID", billNumberID);
                parameter.Add("@intBillType", billType);
                parameter.Add("@intBillID", billID);

                // Only the first row is read. When more than one quality-check item bill matches,
                // the others are dropped.
                var retHash = db.SelectFirstRow(sql, parameter);

                if (retHash != null)
                {
                    // The fallbacks match the SQL's ISNULL defaults. A quality-check item id of -1
                    // means no report exists for this line.
                    buyQCBillNumberID = retHash.GetValue("buyqcbillnumberid", 0L);
                    buySendBillNumberID = retHash.GetValue("buysendbillnumberid", 0L);
                    buyOrderBillNumberID = retHash.GetValue("buyorderbillnumberid", 0L);
                    buyQCBillCode = retHash.GetValue("buyqcbillcode", string.Empty);
                    buySendBillCode = retHash.GetValue("buysendbillcode", string.Empty);
                    buyOrderBillCode = retHash.GetValue("buyorderbillcode", string.Empty);
                    buyQCItemsBillNumberID = retHash.GetValue("buyqcitemsbillnumberid", -1L);
                    // The locals are copied across as they are. In this method BillNumberID and
                    // BillType on the result are never set and keep their defaults.
                    resultdto.BuyQCBillNumberID = buyQCBillNumberID;
                    resultdto.BuySendBillNumberID = buySendBillNumberID;
                    resultdto.BuyOrderBillNumberID = buyOrderBillNumberID;
                    resultdto.BuyQCBillCode = buyQCBillCode;
                    resultdto.BuySendBillCode = buySendBillCode;
                    resultdto.BuyOrderBillCode = buyOrderBillCode;
                    resultdto.BuyQCItemsBillNumberID = buyQCItemsBillNumberID;
                    // Also returns the line's own source bill reference, so the client can reopen
                    // the bill the line was made from.
                    resultdto.FromBillNumberID = retHash.GetValue("frombillnumberid", 0L);
                    resultdto.FromBillType = retHash.GetValue("frombilltype", 0);
                    resultdto.FromBillID = retHash.GetValue("frombillid", 0L);
                }
            }

            return resultdto;
        }

        /// <summary>
        /// 获取往来单位月结日信息
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        /// <returns>月结日信息</returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // Returns the supplier's month-end settlement day settings.
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        #endregion

        #region 审核
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="buyBill">客户端实体</param>
        /// <returns>返回BillResultOutput</returns>
        [WebMethod]
        [MethodAuthority(BuyBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(BuyBillInput buyBill)
        {
            // Needs the Pass item and is logged as a pass operation. Validation errors come back
            // as a result list, the same way as in Save.
            try
            {
                // A bill opened for full modification is passed through PassAudit. Every other
                // bill uses the normal Pass.
                if (buyBill.ModifyAuditBill == 1) //全面修改
                {
                    return buyBillAppService.PassAudit(buyBill);
                }
                return buyBillAppService.Pass(buyBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        #region 获取采购入库单单据的质检报告和采购订单单据的单据编号，事项类型等

        /// <summary>
        /// 获取采购入库单单据的质检报告和采购订单单据的单据编号，事项类型等
        /// </summary>
        /// <param name="billNumberID">质检报告BillNumberID</param>
        /// <param name="billType">质检报告BillType</param>
        /// <param name="billID">质检报告BillID</param>
        /// <returns>返回关联单据属性信息</returns>
        [WebMethod]
        public ResultDto GetRelativeBillInfoFromQCBillNumberID(long billNumberID, long billType, long billID)
        {
            // Uses the same result type as GetRelativeBillInfo but also fills the product, batch,
            // maker and inbound bill fields. With no row everything keeps its default.
            ResultDto resultdto = new ResultDto();

            long buyQCBillNumberID = 0;
            long buySendBillNumberID = 0;
            long buyOrderBillNumberID = 0;
            long buyBillNumberID = 0;
            long buyQCItemsBillNumberID = 0;

            string buyQCBillCode = string.Empty;
            string buySendBillCode = string.Empty;
            string buyOrderBillCode = string.Empty;
            string buyBillCode = string.Empty;

            // Starts from one quality-check item line and joins its quality-check bill and header,
            // both required. The send bill comes from the quality-check bill. The order line
            // behind the send bill gives the product, item, goods number and dates, and the
            // quality-check bill's own order reference gives the order code. A non-red inbound
            // bill made from the quality-check bill gives the inbound number, or -1 when there is
            // none. The filter needs the type to be 108.
            string sql = @"
                    SELECT DISTINCT a.BillNumberID BuyQCBillNumberID,a.FromBillNumberID BuySendBillNumberID,ISNULL(b.OrderBillNumberID,0) BuyOrderBillNumberID,
                    ISNULL(qcindex.BillCode,'') BuyQCBillCode,
                    ISNULL(sendindex.BillCode,'') BuySendBillCode,
                    ISNULL(ordindex.BillCode,'') BuyOrderBillCode,
                    a.BillNumberID BuyQCItemsBillNumberID,
                    a.BillNumberID FromBillNumberID,a.BillType FromBillType,a.BillID FromBillID,
                    ISNULL(d.PID,0) PID,ISNULL(d.ItemID,0) ItemID,
                    ISNULL(d.GoodsNumber,'') GoodsNumber,ISNULL(d.ProduceDate,'') ProduceDate,ISNULL(d.ValidDate,'') ValidDate,
                    ISNULL(pp.FullName,'') PFullName,ISNULL(pp.UserCode,'') PUserCode,
                    ISNULL(ii.FullName,'') IFullName,ISNULL(ii.UserCode,'') IUserCode,
                    a.BillNumberID,a.BillType,ISNULL(pp.PID,0) PID,
                    ISNULL(e.BillNumberId,-1) BuyBillNumberID,ISNULL(buyindex.BillCode,'') BuyBillCode,
                    qcindex.Maker,ISNULL(ee.FullName,'') MakerName,
                    a.BillNumberID,a.BillType
                    FROM Bill_BuyQCItemsBill a
                    INNER JOIN Bill_BuyQCBill b
                    ON b.BillNumberId=a.BillNumberId AND b.BillType=a.BillType AND b.ID=a.BillID
                    INNER JOIN Bill_BuyPQIndex qcindex
                    ON qcindex.BillNumberId=b.BillNumberId AND qcindex.BillType=b.BillType
                    LEFT JOIN Bill_BuyPQSendBill c
                    ON b.FromBillNumberID=c.BillNumberId AND b.FromBillType=c.BillType AND b.FromBillID=c.ID
                    LEFT JOIN Bill_BuyPQIndex sendindex
                    ON sendindex.BillNumberId=c.BillNumberId AND sendindex.BillType=c.BillType
                    LEFT JOIN Bill_OrderBill d
                    ON c.FromBillNumberID=d.BillNumberID AND c.FromBillType=d.BillType AND c.FromBillID=d.ID
                    LEFT JOIN Bas_PType pp
                    ON pp.PID=d.PID
                    LEFT JOIN Bas_PType_Item ii
                    ON ii.ItemID=d.ItemID
                    LEFT JOIN Bill_OrderIndex ordindex
                    ON b.OrderBillNumberID=ordindex.BillNumberId AND b.OrderBillType=ordindex.Billtype
                    LEFT JOIN Bill_BuyBill e
                    ON e.FromBillNumberID=b.BillNumberID AND e.FromBillType=b.BillType AND e.FromBillID=b.ID AND e.RedWord=0
                    LEFT JOIN Bill_BuyIndex buyindex
                    ON buyindex.BillNumberID=e.BillNumberId AND buyindex.BillType=e.BillType AND buyindex.RedWord=0
                    LEFT JOIN Bas_Employee ee
                    ON qcindex.Maker=ee.EID
                    WHERE (@intBillType=108 AND a.BillNumberID=@intBillNumberID AND a.BillID=@intBillID)
                    
                 ";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();

                parameter.Add("@intBillNumberID", billNumberID);
                parameter.Add("@intBillType", billType);
                parameter.Add("@intBillID", billID);

                var retHash = db.SelectFirstRow(sql, parameter);

                if (retHash != null)
                {
                    // From this lookup's point of view, the From fields and the
                    // BuyQCItemsBillNumberID are the quality-check item line itself, not an
                    // upstream source.
                    buyQCBillNumberID = retHash.GetValue("buyqcbillnumberid", 0L);
                    buySendBillNumberID = retHash.GetValue("buysendbillnumberid", 0L);
                    buyOrderBillNumberID = retHash.GetValue("buyorderbillnumberid", 0L);
                    // The SQL returns -1 when no non-red inbound bill was made from this quality
                    // check, so -1 means none has been generated.
                    buyBillNumberID = retHash.GetValue("buybillnumberid", 0L);
                    buyQCBillCode = retHash.GetValue("buyqcbillcode", string.Empty);
                    buySendBillCode = retHash.GetValue("buysendbillcode", string.Empty);
                    buyOrderBillCode = retHash.GetValue("buyorderbillcode", string.Empty);
                    buyBillCode = retHash.GetValue("buybillcode", string.Empty);
                    buyQCItemsBillNumberID = retHash.GetValue("buyqcitemsbillnumberid", -1L);
                    resultdto.BuyQCBillNumberID = buyQCBillNumberID;
                    resultdto.BuySendBillNumberID = buySendBillNumberID;
                    resultdto.BuyOrderBillNumberID = buyOrderBillNumberID;
                    resultdto.BuyBillNumberID = buyBillNumberID;
                    resultdto.BuyQCBillCode = buyQCBillCode;
                    resultdto.BuySendBillCode = buySendBillCode;
                    resultdto.BuyBillCode = buyBillCode;
                    resultdto.BuyOrderBillCode = buyOrderBillCode;
                    resultdto.BuyQCItemsBillNumberID = buyQCItemsBillNumberID;
                    resultdto.FromBillNumberID = retHash.GetValue("frombillnumberid", 0L);
                    resultdto.FromBillType = retHash.GetValue("frombilltype", 0);
                    resultdto.FromBillID = retHash.GetValue("frombillid", 0L);
                    resultdto.PFullName = retHash.GetValue("pfullname", string.Empty);
                    resultdto.PUserCode = retHash.GetValue("pusercode", string.Empty);
                    resultdto.IFullName = retHash.GetValue("ifullname", string.Empty);
                    resultdto.GoodsNumber = retHash.GetValue("goodsnumber", string.Empty);
                    // Produce and valid dates come back as text. The SQL turns a missing order
                    // line into an empty string.
                    resultdto.ProduceDate = retHash.GetValue("producedate", string.Empty);
                    resultdto.ValidDate = retHash.GetValue("validdate", string.Empty);
                    // Maker is the employee id from the quality-check header, and MakerName is
                    // looked up from the employee table. A missing employee gives an empty name.
                    resultdto.Maker = retHash.GetValue("maker", 0);
                    resultdto.MakerName = retHash.GetValue("makername", string.Empty);
                    resultdto.PID = retHash.GetValue("pid", 0);
                    // Only this lookup sets BillNumberID and BillType, which come from the
                    // quality-check item line itself.
                    resultdto.BillNumberID = retHash.GetValue("billnumberid", 0L);
                    resultdto.BillType = retHash.GetValue("billtype", 0);
                }
            }

            return resultdto;

        }
        #endregion

        /// <summary>
        /// Both link lookups return this serializable type with public fields. Strings default to
        /// empty and BillNumberID to -1, so a field a lookup leaves unset reads as empty or zero,
        /// not null.
        /// </summary>
        [Serializable]
        public class ResultDto : IDto, IModel
        {
            public int BillType;

            /// <summary>
            /// This stays -1 after GetRelativeBillInfo, and after the quality-check lookup when no
            /// row matches.
            /// </summary>
            public long BillNumberID = -1;

            /// <summary>
            /// Comes only from the quality-check lookup, where -1 means no inbound bill has been
            /// made yet.
            /// </summary>
            public long BuyBillNumberID;

            /// <summary>
            /// Both lookups return -1 here when no quality-check item bill is linked.
            /// </summary>
            public long BuyQCItemsBillNumberID;

            public string BuyBillCode = string.Empty;

            /// <summary>
            /// Only set when the inbound line came from source type 108. Otherwise it is 0.
            /// </summary>
            public long BuyQCBillNumberID;

            public string BuyQCBillCode = string.Empty;

            /// <summary>
            /// In GetRelativeBillInfo this is the send bill behind the quality-check bill. In the
            /// quality-check lookup it is that bill's direct source.
            /// </summary>
            public long BuySendBillNumberID;

            public string BuySendBillCode = string.Empty;

            /// <summary>
            /// Holds the order bill number, or 0 when no order is linked.
            /// </summary>
            public long BuyOrderBillNumberID;

            public int BuyQCBillType;

            public int BuySendType;

            public string BuyOrderBillCode = string.Empty;

            public int BuyOrderBillType;

            /// <summary>
            /// The product and item names and codes are only filled by the quality-check lookup,
            /// from the order line behind the send bill.
            /// </summary>
            public string PFullName = string.Empty;

            public string PUserCode = string.Empty;

            public string IFullName = string.Empty;

            public int PID;

            public string GoodsNumber = string.Empty;

            public string ProduceDate = string.Empty;

            public string ValidDate = string.Empty;

            public int Maker;

            public string MakerName = string.Empty;

            public string Explain = string.Empty;

            public string Comment = string.Empty;

            /// <summary>
            /// The three From fields mean different things in the two lookups. For an inbound line
            /// they are its source bill, and for a quality-check line they are that line itself.
            /// </summary>
            public long FromBillNumberID;

            public int FromBillType;

            public long FromBillID;
        }
        #endregion

        #region 全面修改
        /// <summary>
        /// 全面修改
        /// </summary>
        /// <param name="BuyBill">客户端实体</param>
        /// <returns>返回BillResultOutput</returns>
        [WebMethod]
        [MethodAuthority(BuyBillPagePowerItem.Pass)]
        public BillResultOutput AllModify(BuyBillInput BuyBill)
        {
            // Needs the same Pass item as an audit. Validation errors become a result list.
            try
            {
                // Goes through the service's normal Pass with the whole bill sent by the client.
                return buyBillAppService.Pass(BuyBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        #region 判断能否全面修改单据
        /// <summary>
        /// 判断能否全面修改单据
        /// </summary>
        /// <param name="billnumberId">单据billnumberId</param>
        /// <returns>修改无错误返回string.empty，反正返回错误信息</returns>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // An empty string means the bill may be fully modified, and any other text is the
            // reason it may not. The checks run in a fixed order, and each later check only runs
            // while errormsg is still empty, so the first failure wins. An exception anywhere
            // comes back as its message, not as a thrown error.
            string errormsg = string.Empty;

            try
            {
                // Refuses bills carried over by the year-end close: non-red rows flagged
                // IfYearBill. Any returned row blocks the change.
                string sql = @"SELECT  BillNumberID
                FROM Bill_BuyIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			    AND RedWord=0 AND IfYearBill=1
                 ";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                {
                    SqlDbParameters parameter = new SqlDbParameters();
                    parameter.Add("@intBillNumberID", billnumberId);
                    parameter.Add("@intBillType", (int)BillType.BUY_VCHTYPE);
                    var retHash = db.SelectFirstRow(sql, parameter);
                    if (retHash != null && retHash.Count > 0)
                    {
                        errormsg = "年结存保留下来的单据，不能全面修改！";
                    }
                }
                if (string.Empty == errormsg)
                {
                    // Reads the bill date for the current-period and frozen-date checks. When the
                    // bill row is missing, reading the null row throws, and the catch returns that
                    // message.
                    sql = @"SELECT billdate FROM Bill_BuyIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    DateTime buybilldate;
                    using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                    {
                        SqlDbParameters parameter = new SqlDbParameters();
                        parameter.Add("@billnumberid", billnumberId);
                        parameter.Add("@billtype", (int)BillType.BUY_VCHTYPE);
                        var retHash = db.SelectFirstRow(sql, parameter);
                        buybilldate = Convert.ToDateTime(retHash["billdate"]);
                    }
                    DateTime monthstartdate;
                    // Looks up the start of the current period for the user's SID. A bill dated
                    // strictly before that start is refused, and a bill on the start date passes.
                    sql = @"SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                    {
                        SqlDbParameters parameter = new SqlDbParameters();
                        parameter.Add("@SID", UserInfoSetting.SID);
                        var retHash = db.SelectFirstRow(sql, parameter);
                        monthstartdate = Convert.ToDateTime(retHash["startdate"]);
                    }
                    if (buybilldate < monthstartdate)
                    {
                        errormsg = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                    if (string.Empty == errormsg)
                    {
                        // HAVING makes the query return no row when no frozen date is set. The
                        // null result is then replaced by an empty HashObject with Count 0, and
                        // the date check is skipped.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        DateTime frozendate;
                        using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                        {
                            var frozenbusiness = db.SelectFirstRow(sql) ?? new HashObject();
                            if (frozenbusiness.Count != 0)
                            {
                                frozendate = Convert.ToDateTime(frozenbusiness["frozendate"]);
                                // The test is strict, so a bill dated exactly on the frozen date
                                // may still be modified.
                                if (buybilldate < frozendate)
                                {
                                    errormsg = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }
                    if (string.Empty == errormsg)
                    {
                        // Joins up to three names of products on this bill whose CostingMethod is
                        // not 0 or 2, separated by tabs and then trimmed. An empty result means
                        // every product passes. For two such products the message lists both names
                        // with a tab between them.
                        sql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)

                                    SELECT @a=''

                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_BuyBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a

                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))

                                   SELECT @a FullName
                                    ";
                        using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                        {
                            SqlDbParameters parameter = new SqlDbParameters();
                            parameter.Add("@billnumberid", billnumberId);
                            parameter.Add("@billtype", (int)BillType.BUY_VCHTYPE);
                            var fullname = db.SelectFirstRow(sql, parameter) ?? new HashObject();
                            if (fullname.Count != 0)
                            {
                                string fullnamemsg = string.Empty;
                                fullnamemsg = Convert.ToString(fullname["fullname"]);
                                if (fullnamemsg != "")
                                {
                                    errormsg = "单据中存在不是移动加权/全月平均的商品【" + fullnamemsg + "】等，不能全面修改!";
                                }
                            }
                        }
                    }
                    if (string.Empty == errormsg)
                    {
                        // Runs only when both settlement modify settings are 1. It then returns
                        // the code of the earliest non-red money bill that settled this bill, by
                        // bill date. Otherwise an empty code is returned and the check passes.
                        sql = @"
                                   IF EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='buybillsettlementmodify' AND Value=1
                                    )
                                    AND EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='buybillsettlementmodifyoption' AND Value=1
                                    )
                                    BEGIN
                                        SELECT Top 1 c.BillCode
                                        FROM Bill_BuyIndex a
                                        INNER JOIN Bill_CompleteTotal b
                                        ON a.BillNumberID=b.GoodsBillNumberID
                                        AND a.BillType=b.BillType
                                        INNER JOIN Bill_ARAPIndex c
                                        ON b.MoneyBillNumberID=c.BillNumberID
                                        WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND c.RedWord=0
	                                    ORDER BY c.BillDate
                                    END
                                    ELSE
                                    BEGIN
                                        SELECT '' BillCode
                                    END
                                    ";
                        using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                        {
                            SqlDbParameters parameter = new SqlDbParameters();
                            parameter.Add("@BillNumberID", billnumberId);
                            parameter.Add("@BillType", (int)BillType.BUY_VCHTYPE);
                            var BillCode = db.SelectFirstRow(sql, parameter) ?? new HashObject();
                            if (BillCode.Count != 0)
                            {
                                string BillCodemsg = string.Empty;
                                BillCodemsg = Convert.ToString(BillCode["billcode"]);
                                if (BillCodemsg != "")
                                {
                                    errormsg = "单据已经被【" + BillCodemsg + "】结算了，请取消结算后再执行全面修改";
                                }
                            }
                        }
                    }

                    if (string.Empty == errormsg)
                    {
                        // Runs only when both invoice modify settings are 1. It takes the earliest
                        // invoice by date from the two invoice line tables for this bill, and
                        // blocks only when the bill's MakeOutMode is not 0. Otherwise an empty
                        // code comes back or no row is returned, and either way the check passes.
                        sql = @"
                            IF EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'buybillinvoicemodify' AND Value = 1
                            )
                            AND EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'buybillinvoicemodifyoption' AND Value = 1
                            )
                            BEGIN
                                SELECT b.BillCode
                                FROM Bill_BuyIndex a
                                INNER JOIN
                                (
	                                SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                                FROM
	                                (
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                                FROM Bill_Invoice_PType b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                                UNION
		                                SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                                FROM Bill_InvoiceBill b
		                                INNER JOIN Bill_InvoiceIndex c
		                                ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                                WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                                ) b
	                                ORDER BY b.BillDate
                                ) b
                                ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                                WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                                AND a.MakeOutMode<> 0
                            END
                            ELSE
                            BEGIN
                                SELECT '' BillCode
                            END 
                            ";
                        using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
                        {
                            SqlDbParameters parameter = new SqlDbParameters();
                            parameter.Add("@billnumberid", billnumberId);
                            parameter.Add("@billtype", (int)BillType.BUY_VCHTYPE);
                            // A missing row becomes an empty HashObject, so when no invoice row is
                            // returned the Count test skips the message.
                            var BillCode = db.SelectFirstRow(sql, parameter) ?? new HashObject();
                            if (BillCode.Count != 0)
                            {
                                string BillCodemsg = string.Empty;
                                BillCodemsg = Convert.ToString(BillCode["billcode"]);
                                if (BillCodemsg != "")
                                {
                                    errormsg = "单据已经被【" + BillCodemsg + "】开票了，请取消开票后再执行全面修改";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Database or conversion failures come back to the client as the refusal text
                // itself, in the same place as the rule messages.
                errormsg = e.Message;
            }
            return errormsg;
        }
        #endregion

        #region 加载单据
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <returns>BillData信息</returns>
        [WebMethod]
        public BuyBill_LoadBillDto LoadBill(long billnumberId)
        {
            // Any failure is logged at Warn level with the original exception, then replaced by a
            // generic not-found message. The real cause is only in the log, and Initialize depends
            // on this wrapper when it loads an existing bill.
            try
            {
                return buyBillAppService.LoadBill(billnumberId, BillTypes);
            }
            catch (Exception e)
            {
                Log.Log(LogLevel.Warn, "LoadBill错误", e);
                throw new Exception("单据不存在或者被删除！");
            }
        }
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            // Returns the supplier's price-tracking setting as a number.
            return PublicAppService.GetPriceTrackEnable(BID);
        }
        #endregion

        #region 参照采购订单
        /// <summary>
        /// 参照采购订单
        /// </summary>
        /// <param name="dto">输入参数Dto</param>
        /// <returns>返回参照采购订单数据Dto</returns>
        [WebMethod]
        public BuyBillWithOrderBillDto LoadOrderBill(OrderBillInputDto dto)
        {
            // Returns purchase order data shaped for copying into an inbound bill.
            return buyBillAppService.LoadOrderBill(dto);
        }
        #endregion

        #region 参照采购请购单
        /// <summary>
        /// 参照采购请购单
        /// </summary>
        /// <param name="dto">输入参数Dto</param>
        /// <returns>返回参照采购请购单数据Dto</returns>
        [WebMethod]
        public BuyBillWithRequestBillDto LoadRequestBill(RequestBillInputDto dto)
        {
            // Returns request bill data shaped for copying into an inbound bill.
            return buyBillAppService.LoadRequestBill(dto);
        }
        #endregion

        #region 参照采购询价单
        /// <summary>
        /// 参照采购询价单
        /// </summary>
        /// <param name="dto">参照采购询价单输入参数Dto</param>
        /// <returns>返回参照采购询价单数据BillData</returns>
        [WebMethod]
        public BuyBillWithAskPriceBillDto LoadAskPriceBill(AskPriceBillInputDto dto)
        {
            // Returns ask-price bill data shaped for copying into an inbound bill.
            return buyBillAppService.LoadAskPriceBill(dto);
        }
        #endregion

        #region 参照采购质检
        /// <summary>
        /// 参照采购质检
        /// </summary>
        /// <param name="dto">参照采购质检Dto</param>
        /// <returns>采购质检输入参数</returns>
        [WebMethod]
        public BuyBill_LoadBillDto LoadQCBill(LoadBuyQCBillInputDto dto)
        {
            // Returns quality-check bill data in the same shape as a loaded inbound bill.
            return buyBillAppService.LoadQCBill(dto);
        }
        #endregion

        #region 撤销
        /// <summary>
        /// 撤销
        /// </summary>
        /// <returns>BillData信息</returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(BuyBillInput buyBill)
        {
            // Sends only the bill number and type from the client bill, together with the current
            // session employee, and resolves the auditing provider on each call. The call is
            // logged as a reverse-audit operation.
            var param = new RevokeAuditParams();
            param.BillnumberID = buyBill.BillNumberId;
            param.BillType = buyBill.BillType;
            param.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(param);
        }
        #endregion

        #region 撤消保留下来的单据
        /// <summary>
        /// 撤消保留下来的单据
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(BuyBillInput buyBill)
        {
            // Builds the same parameters as RevokeAuditBill but leaves out the employee, and asks
            // whether the bill is among the audited ones.
            var param = new RevokeAuditParams();
            param.BillnumberID = buyBill.BillNumberId;
            param.BillType = buyBill.BillType;

            return Resolve<IBillAuditingProvider>().IsContainAudit(param);
        }
        #endregion
        #region 生成其他单据
        /// <summary>
        /// 获取采购质检
        /// </summary>
        /// <returns>BillData信息</returns>
        [WebMethod]
        public BuyBill_LoadBillDto LoadGenQCBill(LoadBuyQCBillInputDto dto)
        {
            // Calls the same service method as the quality-check branch of Initialize, so the
            // client can build the bill without reloading the page.
            return buyBillAppService.QCGenBuyBill(dto);
        }
        /// <summary>
        ///  获取采购订货
        /// </summary>
        /// <returns>BillData信息</returns>
        [WebMethod]
        public BuyBillWithOrderBillDto BuyOrderGenBuyBill(OrderBillInputDto dto)
        {
            // Calls the same service method as the purchase order branch of Initialize, so the
            // client can build the bill without reloading the page.
            return buyBillAppService.BuyOrderGenBuyBill(dto);
        }
        #endregion
    }
}
