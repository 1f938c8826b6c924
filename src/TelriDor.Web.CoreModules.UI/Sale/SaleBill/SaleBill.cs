/*
 * Serves the sale bill entry page. Initialize loads or creates the bill and fills the page Context
 * with display switches, captions and rights. The WebMethod endpoints answer the page's later
 * calls, most of them by passing their arguments straight to PublicAppService or SaleAppService.
 * The constructor binds SaleAppService to the sale bill type and sets PublicAppService._IsIni from
 * the query string; Initialize and GetNewBillData can overwrite that flag, and Initialize reads it
 * afterwards for the receivable and payable switches, so the order of these writes decides what
 * the page shows. CanAllModify runs its own SQL checks in sequence and returns the first refusal
 * message, or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.UI.Sale.SaleBill.Config;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.SaleModules;
using Newtonsoft.Json;
using JalviTec.ORM;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleBill
{
    /// <summary>
    /// Every request to this page needs a logged-in user and must pass the SeePage check of
    /// SaleBillLimitValidator. Save, Pass and AllModify below add their own MethodAuthority rights
    /// on top of this.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SaleBillLimitValidator), SaleBillPagePowerItem.SeePage)]
    public class SaleBill : BillBaseController<SaleBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// The bill service is bound to BillType.SALE_VCHTYPE in the constructor before any call.
        /// </summary>
        public ISaleBillAppService SaleAppService { get; }
        protected DbConnection.IDbContext IDbContext { get; set; }
        /// <summary>
        /// Shared across this request. Its _IsIni flag is written in the constructor, in Initialize
        /// for a loaded bill and in GetNewBillData. Initialize reads it afterwards when deciding
        /// the receivable, payable and balance columns.
        /// </summary>
        public IPublicAppService PublicAppService { get; } 

        /// <summary>
        /// "ini=1" in the query string marks an opening (期初) bill. The flag is stored on the shared
        /// service so later lookups and the ARAP visibility switches in Initialize use it.
        /// </summary>
        public SaleBill()
        {
            // Only the exact text "1" marks an opening bill. A missing key gives null, which fails
            // the comparison and leaves the flag false, as do values such as "true" or "01".
            string ini = Request.QueryString["ini"];
            bool _IsIni = false; //是否是期初,用来标记期初函数
            if (ini == "1") _IsIni = true;
            SaleAppService = Resolve<ISaleBillAppService>();
            SaleAppService.Bind(this.BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            PublicAppService._IsIni = _IsIni;
        }

        /// <summary>
        /// The value never changes, so every call that passes BillTypes or its int cast targets the
        /// sale bill type. That covers NewBill, the price style lookups and CheckDiscount.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.SALE_VCHTYPE;
            }
        }

        /// <summary>
        /// Reads the query string itself instead of the shared flag. A saved bill whose own IsIni
        /// differs therefore still gets the title chosen by "ini". The ?? turns a missing key into
        /// "", which keeps the plain title; with ini=1 the prefix is put in front.
        /// </summary>
        string getTitle()
        {
            string ini = Request.QueryString["ini"] ?? "";
            string title = "销售出库单";
            if (ini == "1")
                title = "期初未结算" + title;
            return title;
        }

        /// <summary>
        /// Fills Context with everything the page template draws, and reads pageParams only after
        /// base.Initialize has run. Most values are fixed booleans or direct copies of user
        /// settings and rights, and a few are combined from two or more of them.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //单据底部设置单据信息（前台在此基础上进行绘制）
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                //单据已经保留的情况
                var billData = LoadBill(pageParams.BillNumberId);
                // This branch is for a saved bill opened normally, meaning BillNumberId above 0
                // and ModifyAuditBill 0. ModifyAuditBill 1 takes the next branch whatever the id.
                // Every other combination gets a new bill, for example id 0 with 0, or id 5 with
                // ModifyAuditBill 2.
                Context["Bill"] = billData;
                // The receivable and payable figures are fetched for the bill's own BID, SID and
                // CID under the sale bill type. This is the same method the page can call later,
                // and the five totals are copied onto the loaded bill one at a time.
                var _YSYFTotal = GetBtypeArapInfo(billData.BID, billData.SID, billData.CID, (int)BillTypes);    //获取应收应付
                billData.ARTotal = _YSYFTotal.ARTotal;
                billData.APTotal = _YSYFTotal.APTotal;
                billData.PreARTotal = _YSYFTotal.PreARTotal;
                billData.PreAPTotal = _YSYFTotal.PreAPTotal;
                billData.ArapBalance = _YSYFTotal.ArapBalance;
                // Replaces the value taken from the query string, so ShowARTotal, ShowAPTotal and
                // ShowARAPTotal further down follow the saved bill's own IsIni. The modify-audit
                // and new-bill branches keep the constructor's value.
                PublicAppService._IsIni = billData.IsIni;
            }
            else if (pageParams.ModifyAuditBill == 1)
            {
                //单据修改已保留的单据
                Context["Bill"] = SaleAppService.LoadBill(pageParams.BillNumberId);
            }
            else
            {
                //新增输出
                Context["Bill"] = PublicAppService.NewBill(this.BillTypes);
            }

            //后台界面配置
            if (pageParams.IsShow == 1)
            {
                // IsShow 1 picks the first style and sets isshow to false. Any other value,
                // including 0, picks the second style and sets isshow to true.
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["historysaleprice"] = LimitSetting.LIMIT_PTYPEHISTORYPRICE_VIEW;	//显示商品单据价格历史价格
            Context["title"] = getTitle();
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;//开启序列号管理
            Context["IsPosBill"] = false;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;//开启双计量单位
            Context["Costing"] = UserConfigSetting.Costing;//开启移动平均、全月平均

            // The two dates cover the whole range a DateTime can hold, from MinValue to MaxValue.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;

            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;

            // Both price lookups take the sale bill type as an int, the same cast used by the
            // other per-type queries in this method.
            Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)this.BillTypes);  //获取单据列表的价格样式
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)this.BillTypes);   //价格信息


            // The grid type decides which money columns exist. ST or ST_YST gives the discount
            // columns, and YST or ST_YST gives the tax columns. The VIP card also needs
            // UseVipManage, and the C-prefixed columns also need IsForeignCurrency. For example,
            // ST_YST with foreign currency off makes HasDiscount and HasTax true while HasCTax and
            // HasCDiscount stay false.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == (int)Gridtype.ST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            Context["HasVipCard"] = UserConfigSetting.UseVipManage && (UserConfigSetting.Gridtype == (int)Gridtype.ST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST);
            Context["HasTax"] = UserConfigSetting.Gridtype == (int)Gridtype.YST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == (int)Gridtype.YST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == (int)Gridtype.ST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST);

            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["MonthProcDate"] = StypeMonthProcSetting.MonthProcDate;

            var prePriceManager = Resolve<PriceNameSetUtils>();
            Context["PrePrices"] =
                prePriceManager.GetSalePriceTypeListBill(2);
            Context["IsPass"] = false;
            Context["IsVipVisible"] = true;


            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // MultiSelect is the inverse of the same-product multi-barcode setting: when that
            // setting is on, multi-select is off.
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            // Changing the employee needs the BillEditEmployee setting and a user who is not an
            // admin, so an admin gets false even with the setting on.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            // Calls the same WebMethod the page can invoke later, so the currency list is already
            // in the page on first load.
            Context["Currencies"] = GetAccountCurrency();

            //获取应收应付和余额列控制权限
            Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && !PublicAppService._IsIni;
            Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            // Unlike the neighbouring switches, this right is checked per grid field:
            // virtualstockqty under the sale bill type for the session employee EID.
            Context["ifPtypeVirtualStock"] = PublicAppService.GetBillGridVisibleControlAccurateRight((int)BillTypes,"virtualstockqty", SessionManager.EID);

            Context["ShowBalanceProcess"] = true;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // Reads back the Context value stored just above rather than the setting itself, so
            // that assignment has to stay before this one. The result is true only with both
            // double units and account quantity on.
            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit && Convert.ToBoolean(Context["IsAccountQtyVisible"]); ;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["profitev"] = LimitSetting.LIMIT_FORECAST_MAOLI;
            Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;
            // Express printing shows only when the sale print right and the electronic bill print
            // setting are both on.
            Context["ExpressPrint"] = LimitSetting.LIMIT_SALE_PRINT && UserConfigSetting.UseBillelectronicsPrint;
            Context["QueryAtypeVisible"] = true;
            Context["QueryAtypeSaleCostVisible"] = false;
            Context["CloseVisible"] = false;
            Context["PerformanceVisible"] = false;
            Context["ShowExpressPrint"] = false;
            //是否显示审核按钮暂时隐藏
            Context["ShowAuditBillProcess"] = false;
            Context["IfUserOM"] = false;
            Context["ShowShareFee"] = false;
            Context["ShowNoCompleteQty"] = true;
            Context["ShowGridComment"] = true;

            Context["IsUserTransport"] = UserConfigSetting.UseTransport;

            // Multi-warehouse entry is on only when the setting stored under this bill type's
            // number equals 1.
            bool ifMulKtype = MulStockSetting.Setting.GetValue<int>(((int)this.BillTypes).ToString()) == 1;
            Context["IfUseMulKtype"] = ifMulKtype;

            //允许全月平均的情况下才能有效体现序列号
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();   //开启批号管理
            // Each of the three batch and date flags calls AllowDateGoodsnumberCosting separately.
            // Each needs that call to return true along with its own setting; for example,
            // IfUseProduceDate on with the costing check false gives false.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();    //开启生产日期
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();        //开启有效日期
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//开启仓位管理
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Unit codes show in the grid only when double units are on and the entry-code
            // extension is off.
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;//多计量单位显示单据编号
            Context["PtypeStates"] = PtypeStatesDto.GetPtypeStates();
            Context["AllowLendToSale"] = false;       //启用借入转销售
            Context["ShowWarehouseoutday"] = UserConfigSetting.UsePickGoods;//应取日期
            Context["ShowAfterPreference"] = true;      //显示优惠后金额

            #region 序列设置
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            // The same 118 appears as the suffix of the grid code read below and as the id string
            // given to GetBillDiyColumns. Changing one of them alone leaves the other two pointing
            // at 118.
            Context["configId"] = 118;
            #endregion

            #region  录单页面商品列表设置,基本单位编码、基本单位数量
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            #endregion
            Context["PriceChoise"] = LimitSetting.LIMIT_PREPRICE_VIEW;
            // This is a third separate read of "ini". The IsNullOrEmpty test runs first, so Equals
            // is never called on null. An opening bill gets the smaller page height and no line;
            // any other value gets the larger height and the line.
            string ini = Request.QueryString["ini"];
            if (!string.IsNullOrEmpty(ini)&&ini.Equals("1"))
            {
                Context["mPagehight"] = 219;
                Context["isShowLine"] = false;
            }
            else
            {
                Context["mPagehight"] = 258;
                Context["isShowLine"] = true;
            }
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // On the S1 version the price-response right is forced off, whatever LimitSetting
            // says.
            Context["LIMIT_PRICE_RESPONSE_VIEW"] = VersionInfo.IsS1Version() ? false : LimitSetting.LIMIT_PRICE_RESPONSE_VIEW;
            Context["LIMIT_SALE_ORDER_VIEW"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
            // The load bar shows when the sale-order right is on, or when the version is not S1
            // and the price-response right is on. On S1 with only the price-response right the
            // result is false, which matches the forced false just above.
            Context["v_loadbar"] = LimitSetting.LIMIT_SALE_ORDER_VIEW || (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_PRICE_RESPONSE_VIEW);

            // Without the sale-price check right, the page gets "****" instead of an empty string.
            Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";

            //表格数据
            IGridConfigStoreProvider cs = new GridCustomConfigStoreProvider();
            // This grid config is loaded here but used only at the end of the method, where it
            // decides the two product column flags.
            string gridcode = "SALE_VCHTYPE_0_gridout_118";
            var data = cs.LoadData(gridcode);

            //单据表头对应的数字自定义信息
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

            // Both flags stay false unless the stored grid config lists the matching caption key,
            // which is checked at the end of this method.
            Context["v_Ptype_pid_Standard"] = false;
            Context["v_Ptype_pid_Type"] = false;

            // Rows come back for the "118" config, and the loop reads each one as an IHashObject.
            var billDiyColumnsDetail = PublicAppService.GetBillDiyColumns("118", 3);
            // A row sets its caption and visibility only when both columnname and displayname are
            // non-empty. It overwrites the default caption and false flag set above, so the column
            // names returned must match those Context keys for the defaults to be replaced.
            foreach (IHashObject item in billDiyColumnsDetail)
            {
                if (!string.IsNullOrEmpty(item.GetValue<string>("columnname")) && !string.IsNullOrEmpty(item.GetValue<string>("displayname")))
                {
                    Context[item.GetValue<string>("columnname")] = item.GetValue<string>("displayname");
                    Context["v_" + item.GetValue<string>("columnname")] = item.GetValue<bool>("isdisplay");
                }
            }

            // A stored grid config with a single entry is ignored. The "as" cast gives null if
            // ColumnsCaption is not a HashObject, and the Keys call on the next line would then
            // throw.
            if (data != null && data.Count > 1)
            {
                // Only whether the two keys are present under ColumnsCaption is tested; the
                // caption texts themselves are not read.
                if (data.Keys.Contains("ColumnsCaption"))
                {
                    var d = data["ColumnsCaption"] as HashObject;
                    if (d.Keys.Contains("Ptype_pid_Standard"))
                    {
                        Context["v_Ptype_pid_Standard"] = true;
                    }
                    if (d.Keys.Contains("Ptype_pid_Type"))
                    {
                        Context["v_Ptype_pid_Type"] = true;
                    }
                }
            }
        }

        /// <summary>
        /// 获取品牌商品让利
        /// </summary> 
        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
        }

        /// <summary>
        /// 获取账户卡片
        /// </summary>
        /// <returns>账户卡片信息，</returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 获取是否启用变价记录条件
        /// </summary>
        /// <returns>值</returns>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        /// <summary>
        /// 获取促销价格
        /// </summary>
        #region 促销价格
        [WebMethod]
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            // All nine values are passed through unchanged, and BillDate stays a string in this
            // method.
            return PublicAppService.GetPromotionPriceInfo(BillDate, SID, BID, DealBID, VIPID, PID, KID, UID, EID);
        }
        #endregion

        /// <summary>
        /// 单据保存后刷新界面,解决连续两次自动复制时应收应付、客户编码不能刷新的问题
        /// </summary>
        #region 单据保存后刷新界面
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Uses the NewBill overload that takes the client's header, unlike Initialize and
            // GetNewBillData, which call the single-argument form.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }
        #endregion

        /// <summary>
        /// 获取价格规则
        /// </summary>
        #region 获取价格规则
        [WebMethod]
        public IHashObject GetRowPriceFormPriceRule(IHashObject param)
        {
            return PublicAppService.GetRowPriceFormPriceRule(param);
        }
        #endregion

        /// <summary>
        /// 获取商品信息
        /// </summary>
        #region 获取商品信息
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        #endregion

        /// <summary>
        /// 是否存在促销数据
        /// </summary>
        #region 是否存在促销数据
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        #endregion

        /// <summary>
        /// 录单时获取商品数据的接口
        /// </summary>
        #region 录单时获取商品数据的接口
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // The product request list and the current bill header go to the service together in
            // one call.
            return PublicAppService.GetPtypeMainDataEntry(dto,param);
        }
        #endregion

        /// <summary>
        /// 账户使用情况校验
        /// </summary>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取往来单位 未开手工、已开手工、现金、银行科目信息
        /// </summary>
        #region 获取往来单位 未开手工、已开手工、现金、银行科目信息
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }
        #endregion

        /// <summary>
        /// 读取往来单位的应收应付情况
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <returns>应收应付情况</returns>
        #region 读取往来单位的应收应付情况
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Initialize calls this same method for a loaded bill, so whatever it returns also
            // sets the totals shown on first load.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }
        #endregion

        /// <summary>
        /// 单据保存前，获取新增单据号码
        /// </summary>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 读取往来单位的业务员信息
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <returns>往来业务员信息</returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid,int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 读取往来单位的客户信息
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <returns>往来单位信息</returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 读取商品只有一个仓位的编码
        /// </summary>
        /// <returns>仓位信息</returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // When the client omits billtype it defaults to NOT_VCHTYPE, not to this controller's
            // sale bill type.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 批量获取实际库存和虚拟库存数量
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // The three batch stock endpoints below share the same shape, taking a list of
            // PtypeStockDto and returning one.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 批量获取实际库存数量
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 批量获取虚拟库存数量
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 读取业务员信息
        /// </summary>
        /// <param name="eid">EID</param>
        /// <returns>业务员信息</returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        ///<summary>
        /// 从近效期中获取批号
        ///</summary> 
        #region 从近效期中获取批号
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        #endregion

        /// <summary>
        /// 获取单据表头数字自定义信息
        /// </summary> 
        #region 获取单据表头数字自定义信息
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        #endregion

        /// <summary>
        /// 获取基础信息
        /// </summary>
        #region 获取基础信息
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        #endregion

        /// <summary>
        /// 获取商品价格
        /// </summary>
        #region 获取商品价格
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }
        #endregion

        /// <summary>
        /// 获取商品单位基础信息
        /// </summary>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Adds the controller's sale bill type to the call, while GetPtypeUnitInfoByMUID below
            // passes only pid and muid.
            return PublicAppService.GetPtypeUnitInfo(pid,this.BillTypes);
        }

        /// <summary>
        /// 获取商品单位基础数据
        /// </summary>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        /// <summary>
        /// 是否需要打印提示
        /// </summary>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // The draft flag is inverted before being passed on: draft 1 becomes 0, and any other
            // value becomes 1.
            var isDraft = 0;
            if (draft == 1)
                isDraft = 0;
            else
                isDraft = 1;

            return PublicAppService.IsPrintTipRequired(billtype, isDraft);
        }

        /// <summary>
        /// 获取客户商品编码
        /// </summary>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        #region 订单转销售单据

        /// <summary>
        /// 加载订单的销售单流程信息
        /// </summary>
        [WebMethod]
        public SaleBillWithOrderBillDto LoadOrderBill(TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.OrderBillInputDto dto)
        {
            // The input DTO is named by its full namespace from the buy bill module. The call goes
            // to SaleAppService rather than the shared service.
            return SaleAppService.LoadOrderBill(dto);
        }
        #endregion

        #region 响应转销售单据
        [WebMethod]
        public SaleBillWithPriceResponseBillDto LoadPriceResponseBill(PriceResponseBillInputDto dto)
        {
            // Like LoadOrderBill, this loads through SaleAppService, which the constructor bound
            // to the sale bill type.
            return SaleAppService.LoadPriceResponseBill(dto);
        }


        #endregion

        /// <summary>
        /// 验证运保员是否已被删除
        /// </summary>
        [WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return PublicAppService.ValidEtypeIsDelete(eid);
        }

        /// <summary>
        /// 获取单据多账户信息
        /// </summary>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 获取当前往来单位的结算天数、结算日期
        /// </summary>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        /// <summary>
        /// 获取会员卡信息
        /// </summary>
        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }

        /// <summary>
        /// 获取商品的序列号信息
        /// </summary>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // The discount is checked against the fixed sale bill type, and the client cannot
            // choose another type here.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 获取查看员工额度的判断标识的方法
        /// </summary>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 审核
        /// </summary> 
        #region 审核
        [WebMethod]
        public BillResultOutput Auditing(SaleBillInput saleBill)
        {
            // There is no ValidationException handler here, so validation failures reach the
            // caller as exceptions, unlike in Save and Pass.
            return SaleAppService.Auditing(saleBill);
        }
        #endregion

        /// <summary>
        /// 保存
        /// </summary>
        #region 保存
        [WebMethod]
        [MethodAuthority(SaleBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(SaleBillInput saleBill)
        {
            try
            {
                // Validation failures come back as a result listing every object's errors. Any
                // other exception propagates.
                return SaleAppService.Save(saleBill);
            }
            catch (ValidationException ex)//对象验证失败
            {
                // Errors from every failed object are flattened into one list. Two failed objects
                // with two errors and one error give a result holding three errors.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        /// <summary>
        /// 修改
        /// </summary>
        #region 修改
        [WebMethod]
        [MethodAuthority(SaleBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SaleBillInput saleBill)
        {
            try
            {
                // ModifyAuditBill 1 routes to PassAudit; every other value uses the normal Pass.
                if (saleBill.ModifyAuditBill == 1)
                {
                    // The branch uses ModifyAuditBill from the submitted bill, not the pageParams
                    // value that Initialize used.
                    return SaleAppService.PassAudit(saleBill);
                }
                else
                {
                    return SaleAppService.Pass(saleBill);

                }
            }
            catch (ValidationException ex)//对象验证失败 
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        /// <summary>
        /// 全单修改 
        /// </summary> 
        #region 全单修改
        [WebMethod]
        [MethodAuthority(SaleBillPagePowerItem.Pass)]
        public BillResultOutput AllModify(SaleBillInput SaleBill)
        {
            try
            {
                // Full modification reuses Pass but, unlike Pass, has no operation-log attribute
                // and no ModifyAuditBill branch.
                return SaleAppService.Pass(SaleBill);
            }
            catch (ValidationException ex)//对象验证失败 
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        /// <summary>
        /// 当前单据能否全面修改
        /// </summary>
        #region 当前单据能否全面修改
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // msg is both the result and the signal to stop. The checks run in this order:
            // year-end bill, period start date, frozen date, product costing method, settlement,
            // invoice. Any exception, from the database or from a conversion, is caught and its
            // Message returned, so a non-empty result is not always a business refusal.
            string msg = string.Empty;
            try
            {
                // The first check refuses a year-end carried-over bill: a non-red bill of this
                // type with IfYearBill=1. Any row found sets the message.
                string sqlstr = @"SELECT  BillNumberID
                FROM Bill_SaleIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			    AND RedWord=0 AND IfYearBill=1
                 ";
                // Each check creates its own context from IDbContextFactory inside a using block,
                // so the context is disposed when that block ends.
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var dbParams = new SqlDbParameters { };
                    // The name differs in case from @intBillNumberId in the SQL text. SQL Server
                    // parameter names follow the server collation, so this only matches if that
                    // collation is case-insensitive.
                    dbParams.Add("@intBillNumberID", billnumberId);
                    dbParams.Add("@intBillType", (int)BillType.SALE_VCHTYPE);
                    var dtYearBill = db.SelectFirstRow(sqlstr, dbParams);
                    // A null row and an empty row both count as no year-end bill found.
                    if (dtYearBill != null && dtYearBill.Count > 0)
                    {
                        msg = "年结存保留下来的单据，不能全面修改！";
                    }
                }

                // Each later check runs only while msg is still empty, so the caller gets the
                // first reason found. An empty string means the bill may be fully modified.
                if (msg == string.Empty)
                {
                    DateTime dtmStartDate;
                    DateTime dtmBillDate;
                    DateTime? dtFrozenDate;
                    // Two lookups follow, the bill date and the period start date, and both run
                    // only when the year-end check found nothing.
                    sqlstr = "SELECT billdate FROM Bill_SaleIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var dbParams = new SqlDbParameters { };
                        dbParams.Add("@billnumberid", billnumberId);
                        dbParams.Add("@billtype", (int)BillType.SALE_VCHTYPE);
                        // SelectFirstRow's result is indexed with no null check. If the bill row
                        // is missing, the exception lands in the catch below and its message
                        // becomes the return value.
                        dtmBillDate = Convert.ToDateTime(db.SelectFirstRow(sqlstr, dbParams)["billdate"]);
                    }
                    // Takes the start date of the current period ('本期') for the login SID. A bill
                    // dated before it is refused, e.g. billdate 2 Jan against a start of 1 Feb.
                    sqlstr = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var dbParams = new SqlDbParameters { };
                        // The SID comes from the logged-in user, not from the bill, so the start
                        // date belongs to the user's SID.
                        dbParams.Add("@SID", UserInfoSetting.SID);
                        dtmStartDate = Convert.ToDateTime(db.SelectFirstRow(sqlstr, dbParams)["startdate"]);

                    }
                    // The comparison is strict, so a bill dated exactly on the start date passes.
                    // Once this message is set, the frozen-date check below sees a non-empty msg
                    // and is skipped.
                    if (dtmBillDate < dtmStartDate)//单据日期不能小于开账日期
                    {
                        msg = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                    if (msg == string.Empty)
                    {
                        // HAVING drops the single aggregate row when no frozen date exists. That
                        // gives an empty or null row, which the next lines turn into an empty
                        // HashObject so the check is skipped.
                        sqlstr = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            // This query takes no parameters. The latest frozen date in the whole
                            // table is used, with no filter by SID or bill.
                            var dt = db.SelectFirstRow(sqlstr);
                            if (dt == null) dt = new HashObject();
                            if (dt.Count != 0)
                            {
                                dtFrozenDate = Convert.ToDateTime(dt["frozendate"]);//业务冻结时间
                                // Comparing a DateTime with a DateTime? is false when the nullable
                                // has no value. Here it always has one, because Convert.ToDateTime
                                // does not return null.
                                if (dtmBillDate < dtFrozenDate)
                                {
                                    msg = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }

                    if (msg == string.Empty)
                    {
                        // Joins the full names of at most three products whose CostingMethod is
                        // not 0 or 2, tab-separated and trimmed. An empty result means every line
                        // passes.
                        sqlstr = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)

                                    SELECT @a=''

                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_SaleBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a

                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))

                                   SELECT @a FullName
                                    ";
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var dbParams = new SqlDbParameters { };
                            dbParams.Add("@billnumberid", billnumberId);
                            dbParams.Add("@billtype", (int)BillType.SALE_VCHTYPE);
                            var dt = db.SelectFirstRow(sqlstr, dbParams);
                            if (dt == null) dt = new HashObject();
                            if (dt.Count != 0)
                            {
                                string fullname = string.Empty;
                                // The SQL batch ends with a one-row SELECT of the joined names,
                                // and the trailing tab is trimmed away. Two matching products X
                                // and Y give "X", a tab, then "Y", and that text goes straight
                                // into the message.
                                fullname = Convert.ToString(dt["fullname"]);
                                if (fullname != "")
                                {
                                    msg = "单据中存在不是移动加权/全月平均的商品【" + fullname + "】等，不能全面修改!";
                                }
                            }
                        }
                    }
                }

                // This check sits outside the date and costing block but is still guarded by msg,
                // so a refusal from any earlier check skips it.
                if (msg == string.Empty)
                {
                    // The settlement check applies only when both salebillsettlementmodify options
                    // equal 1. Otherwise the SQL returns an empty BillCode and the bill passes.
                    // The earliest non-red settlement bill by date is reported.
                    sqlstr = @"
                                   IF EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='salebillsettlementmodify' AND Value=1
                                    )
                                    AND EXISTS(
                                        SELECT ConfigNo
                                        FROM Sys_Userconfig
                                        WHERE ConfigName='salebillsettlementmodifyoption' AND Value=1
                                    )
                                    BEGIN
                                        SELECT Top 1 c.BillCode
                                        FROM Bill_SaleIndex a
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
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var dbParams = new SqlDbParameters { };
                        dbParams.Add("@BillNumberID", billnumberId);
                        dbParams.Add("@BillType", (int)BillType.SALE_VCHTYPE);
                        // With both options on but no matching non-red settlement, the SELECT
                        // returns no row. The null or empty row then leaves msg empty and the bill
                        // passes.
                        var dt = db.SelectFirstRow(sqlstr, dbParams);
                        if (dt == null) dt = new HashObject();
                        if (dt.Count != 0)
                        {
                            string billCode = string.Empty;
                            billCode = Convert.ToString(dt["billcode"]);
                            if (billCode != "")
                            {
                                msg = "单据已经被【" + billCode + "】结算了，请取消结算后再执行全面修改";
                            }
                        }
                    }
                }

                if (msg == string.Empty)
                {
                    // Same shape for invoices: both salebillinvoicemodify options must be 1, and
                    // only bills with MakeOutMode other than 0 are checked. The earliest invoice
                    // from either invoice-line table is reported.
                    sqlstr = @"
                            IF  EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'salebillinvoicemodify' AND Value = 1
                            )
                            AND EXISTS(
                                SELECT Value

                                FROM SYS_UserConfig

                                WHERE ConfigName = 'salebillinvoicemodifyoption' AND Value = 1
                            )
                            BEGIN
                                SELECT b.BillCode
                                FROM Bill_SaleIndex a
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
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var dbParams = new SqlDbParameters { };
                        dbParams.Add("@billnumberid", billnumberId);
                        dbParams.Add("@billtype", (int)BillType.SALE_VCHTYPE);
                        // With both options on, a bill whose MakeOutMode is 0, or one with no
                        // invoice lines, yields no row through the inner join and passes. UNION
                        // removes duplicate rows from the two line tables before TOP 1 takes the
                        // earliest by date.
                        var dt = db.SelectFirstRow(sqlstr, dbParams);
                        if (dt == null) dt = new HashObject();
                        if (dt.Count != 0)
                        {
                            string billCode = string.Empty;
                            billCode = Convert.ToString(dt["billcode"]);
                            if (billCode != "")
                            {
                                msg = "单据已经被【" + billCode + "】开票了，请取消开票后再执行全面修改";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text replaces any message already collected, and the caller
                // receives it as an ordinary string with nothing to tell it apart from a refusal.
                msg = ex.Message;
            }

            return msg;
        }
        #endregion

        /// <summary>
        /// 获取单据数据
        /// </summary>
        #region 获取单据数据
        [WebMethod]
        public SaleBill_LoadBillDto LoadBill(long billnumberId)
        {
            // Initialize uses this same method for a saved bill. LoadBeforePromoBill calls the
            // service's LoadBill directly with a different id.
            return SaleAppService.LoadBill(billnumberId);
        }
        #endregion

        /// <summary>
        /// 撤销业务员审核
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SaleBillInput saleBill)
        {
            // Revoking records the session employee as the one who revoked the audit.
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = saleBill.BillNumberId;
            revokeAuditParams.BillType = saleBill.BillType;
            revokeAuditParams.EID = SessionManager.EID;
            // The revoke goes through IBillAuditingProvider, resolved on each call, not through
            // SaleAppService. Only the bill id, the bill type and the session EID are sent.
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        [WebMethod]
        public bool IsContainAudit(SaleBillInput saleBill)
        {
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = saleBill.BillNumberId;
            revokeAuditParams.BillType = saleBill.BillType;
            // Builds the same parameter object as RevokeAuditBill but leaves EID unset.
            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);
        }

        /// <summary>
        /// 检查符合促销规则的商品
        /// </summary>
        #region 检查符合促销规则的商品
        [WebMethod]
        public BillHandleResult DoPromoCheckFilter(SaleBillInput saleBill)
        {
            return SaleAppService.DoPromoCheckFilter(saleBill);
        }
        #endregion

        /// <summary>
        /// 保存促销前的单据
        /// </summary>
        #region 保存促销前的单据
        [WebMethod]
        public BillResultOutput SaveBeforePromoteData(SaleBillInput saleBill)
        {
            try
            {
                // Validation failures are converted the same way as in Save, so the page gets an
                // error result instead of an exception.
                return SaleAppService.SaveBeforePromoteData(saleBill);
            }
            catch (ValidationException ex) // 对象验证失败
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        /// <summary>
        /// 获取促销前单据
        /// </summary>
        #region 获取促销前单据
        [WebMethod]
        public SaleBill_LoadBillDto LoadBeforePromoBill(long beforePromoBillnumberID)
        {
            // The pre-promotion bill is loaded by its own id through the same service LoadBill
            // that serves any other bill.
            return SaleAppService.LoadBill(beforePromoBillnumberID);
        }
        #endregion

        [WebMethod]
        public decimal GetCostPrice(int pid ,int kid, int qty)
        {
            return PublicAppService.GetCostPrice(pid,kid,qty);
        }


        /// <summary>
        /// 促销后删除已保存的单据 后端发起的操作
        /// 保证前端有修改单据的情况下，再保存促销前单据；
        /// </summary>
        #region 使用促销后删除已保存的单据 后端发起的操作
        [WebMethod]
        public bool DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            try
            {
                // Only validation failures are logged and reported as false. Other exceptions
                // propagate to the caller.
                SaleAppService.DoDeletePromoBillHis(beforePromoBillnumberID);
            }
            catch (ValidationException ex) //对象验证失败
            {
                // The warning log keeps the full exception, while the page only receives false.
                Log.Log(LogLevel.Warn, ex.Message, ex);
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 配置列表的列;
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();
            // The rights table is looked up by the grid's ConfigID and the session employee EID. A
            // null table takes the else branch below.
            var data = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            //这里exit  这个属性不能去试用快速配置里的；因为快速配置被试用后要得到账上数量；
            bool PtypeVirtualStock = UserConfigSetting.PtypeVirtualStock;
            // The list holds the column keys this method may report; each key is tested against
            // the grid's field name, and fields outside the list are left out of the result. The
            // line breaks and indentation sit inside the literal and are trimmed from each key.
            var noEditFields = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,\r\n                floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,\r\n                total,discounttotal,ntaxmoney,taxmoney,taxtotal,remarks,nocompleteqty,afterpreference,\r\n                accountqty,factqty,virtualstockqty".Split(',').Select(s => s.Trim()).ToList();
            // When rights rows exist, the PtypeVirtualStock setting is not consulted. When the
            // table is null and the setting is off, virtualstockqty is hidden; when the table is
            // null and the setting is on, the collection is returned empty.
            if (data != null)
            {
                // Column 0 of each row is the field name and column 1 its status; an empty status
                // skips the row.
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // Cell values go through ToString, so a DBNull status becomes "" and is
                    // skipped by the emptiness test below.
                    var dataField = data.Rows[i][0].ToString();
                    var status = data.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(status))
                    {
                        // Status 1 shows the column and 2 hides it, both still marked as required.
                        // Any other number adds nothing, and text that is not a number makes
                        // Convert.ToInt32 throw.
                        var visible = Convert.ToInt32(status);
                        // List<string>.Contains compares whole strings against the trimmed keys.
                        if (noEditFields.Contains(dataField) && visible == 1)
                        {
                            result.Add(dataField, DatafieldStatus.Visible, DatafieldStatus.Required);
                        }
                        else if (noEditFields.Contains(dataField) && visible == 2)
                        {
                            result.Add(dataField, DatafieldStatus.Hidden, DatafieldStatus.Required);
                        }
                    }
                }
            }
            //如果现在启用快速索引就暂时不用虚拟库存控权限；为真时 快速不起作用；
             else if (!PtypeVirtualStock)
            {
                // AddVisible with false hides only this one column and adds nothing else to the
                // collection.
                result.AddVisible("virtualstockqty", false);
            }
            return result;
        }

        /// <summary>
        /// 获取新建单据对象
        /// </summary>
        /// <param name="param"></param>
        #region 获取新建单据对象
        [WebMethod]
        public BillHeaderDto GetNewBillData(Galbenia.Web.Script.HashObject param)
        {
            // Sets the shared opening-bill flag from the request before building the new bill. It
            // defaults to false when IsIni is absent.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            // The flag is written on the shared service before NewBill is called, so any read of
            // it during that call sees this request's value.
            return PublicAppService.NewBill(this.BillTypes);
        }
        #endregion


        /// <summary>
        /// 获取上下张iD
        /// </summary>
        #region 获取上下张iD
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(Galbenia.Web.Script.HashObject param)
        {
            // Defaults are -1 for billNumberID and 1 for falg when the keys are absent.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            // The key is read as "falg" exactly as spelled, so a client that sends any other
            // spelling gets the default of 1.
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            // The opening flag is passed as an argument here rather than written to the shared
            // service, so _IsIni stays as it was.
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);

        }
        #endregion

        /// <summary>
        /// 订单录单获取订单明细数据
        /// </summary>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }

        /// <summary>
        /// 删除临时打印的序列号
        /// </summary>
        [WebMethod]
        public int DeletePrintBill(string billguid)
        {
            // Forwards to the service's lower-case deletePrintBill and returns its int result
            // unchanged.
            return PublicAppService.deletePrintBill(billguid);
        }

        /// <summary>
        /// 获取调拨的标准成本、移动平均、全月平均成本
        /// </summary>
        [WebMethod]
        public IHashObject GetTranspositionCost()
        {
            return PublicAppService.GetTranspositionCost();
        }


        /// <summary>
        /// 从注册中获取订单、响应单的单据类型 
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Answered by SelectorUtilsService rather than by either app service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
