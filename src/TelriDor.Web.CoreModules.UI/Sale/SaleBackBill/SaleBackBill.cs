/*
 * Serves the sale return bill page, including an opening-period variant selected by the query
 * string value ini=1. In that mode the constructor sets the public service's _IsIni flag, and
 * getTitle and Initialize change the page title and heights. Initialize loads the bill as a stored
 * bill, as a full-modification copy, or as a new bill, copies the loaded bill's IsIni back onto
 * the service, and then derives balance flags from it. The web methods forward to the sale return
 * service or the public service. CanAllModify runs a series of database checks, each on its own
 * connection, and returns the first failure message or an empty string. GridColumnsConfig maps
 * column rights to read-only or hidden states.
 */
namespace TelriDor.Web.CoreModules.UI.Sale.SaleBackBill
{
    using Application.Sale.SaleBackBill;
    using Application.Sale.SaleBackBill.Dtos;
    using TelriDor.Web.Core.Billings;
    using BillPublicService.Auditing;
    using BillPublicService.Common;
    using BillPublicService.Common.Dto;
    using BillPublicService.Common.Dto.PrePrice;
    using BillPublicService.MultipleAccount;
    using Galbenia;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using CommonModules.CallUpStreamBill;
    using CommonModules.Selectors;
    using Config;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using FrameWorks;
    using FrameWorks.ControlsEx;
    using TelriDor.DbConnection;
    using Logger;
    using Logger.BillOperationLog;
    using Models;
    using Models.Auditing;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using TelriDor.Web.Core.Billings.Validation;

    [NeedLogin]
    [AuthorityProvider(typeof(SaleBackBillLimitValidator), SaleBackBillPagePowerItem.SeePage)]
    public class SaleBackBill : BillBaseController<SaleBackBillPageParams>, IBillPages, IGridConfigColumns
    {
        public BillType BillTypes
        {
            // Each read returns the fixed sale return type that the constructor binds the service
            // to and that several lookups pass on.
            get { return BillType.SALEBACK_VCHTYPE; }
        }

        public ISaleBackBillAppService SaleBackBillAppService { get; private set; }

        public IPublicAppService PublicAppService { get; private set; }

        public SaleBackBill()
        {
            // Only the exact string "1" turns on opening mode; a missing value, "true" or "0"
            // leaves it off. The flag is set on the public service right after it is resolved, so
            // later calls see it.
            string isInit = Request.QueryString["ini"];
            bool isIni = false;
            if (isInit == "1")
            {
                isIni = true;
            }
            SaleBackBillAppService = Resolve<ISaleBackBillAppService>();
            SaleBackBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            PublicAppService._IsIni = isIni;
        }

        /// <summary>
        /// Applies the same ini test as the constructor, with null treated as empty. The base title
        /// gets the opening-period prefix only for ini=1.
        /// </summary>
        private string getTitle()
        {
            string isInit = Request.QueryString["ini"] ?? "";
            var title = "销售退货单";
            if (isInit == "1")
            {
                title = "期初未结算" + title;
            }
            return title;
        }

        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = getTitle();

            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else
            {
                var billnumberId = pageParams.BillNumberId;
                var ModifyAuditBill = pageParams.ModifyAuditBill;

                // A stored bill is loaded only when the id is positive and ModifyAuditBill is 0.
                // Its IsIni then replaces the constructor's flag, and the balance flags further
                // down read the updated value, so this assignment must stay before them.
                if (billnumberId > 0 && ModifyAuditBill == 0)
                {
                    SaleBackBillOutput model = LoadBill(billnumberId);
                    Context["Bill"] = model;
                    PublicAppService._IsIni = model.IsIni;
                }
                //这是判断是否审核修改的单据
                else if (ModifyAuditBill == 1)
                {
                    // ModifyAuditBill 1 takes this branch even when the id is 0. Any other
                    // ModifyAuditBill value, such as 2, with a positive id falls through to a new
                    // bill.
                    billnumberId = pageParams.BillNumberId;
                    Context["Bill"] = LoadAllModifyBill(billnumberId);
                }
                else
                {
                    Context["Bill"] = PublicAppService.NewBill(BillTypes);
                }
            }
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

            // Uses the overload with only argument 2, unlike the retail page, which also passes an
            // empty PriceNameEnum array.
            var priceNameSetUtils = Resolve<PriceNameSetUtils>();
            //预设价格
            Context["PrePrices"] = priceNameSetUtils.GetSalePriceTypeListBill(2);

            Context["historysaleprice"] = LimitSetting.LIMIT_PTYPEHISTORYPRICE_VIEW;
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPosBill"] = false;
            // The widest possible date range is sent to the page as its start and end dates.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;
            Context["IsPass"] = false;
            Context["IfSaleBackSerialIn"] = false;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["Costing"] = UserConfigSetting.Costing;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;

            Context["PriceStyle"] = this.PublicAppService.GetPriceStyle((int)BillType.SALEBACK_VCHTYPE);
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillType.SALEBACK_VCHTYPE);

            //是否启用折扣
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            // VIP cards need VIP management plus Gridtype 2 or 4, the same Gridtype test as
            // HasDiscount. For example, Gridtype 4 with VIP management on gives true.
            Context["HasVipCard"] = UserConfigSetting.UseVipManage &&
                                    (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency &&
                                 (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency &&
                                      (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Employee editing is offered only when the bill edit employee setting is on and the
            // user is not an admin, so admins always get false.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            // Fills the currency list through this controller's GetAccountCurrency web method.
            Context["Currencies"] = GetAccountCurrency();

            //在架截止日期
            Context["ShowStockInDeadline"] = UserConfigSetting.UseOnShelves;

            //往来、应收、应付余额
            Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && !PublicAppService._IsIni;
            // The receivable, payable and combined balance flags each read _IsIni after the bill
            // has loaded. In opening mode all three are false whatever the permissions are.
            Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            // The combined balance needs both the receivable and payable permissions.
            Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL
                                       && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            //条码打印能否查看
            Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;
            Context["IfUseSerial"] = true;
            Context["IfUserOM"] = false;
            Context["ShowShareFee"] = false;
            Context["ShowNoCompleteQty"] = false;
            Context["ShowGridComment"] = true;
            Context["IsUserTransport"] = false;

            // Multi-stock is looked up by the numeric sale return type as a string key. Only a
            // value of 1 enables it.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillType.SALEBACK_VCHTYPE).ToString()) == 1;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Each date or batch flag needs its user setting and AllowDateGoodsnumberCosting,
            // which is called once per flag.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // The unit code is shown only with double units on and the entry code extension off.
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !(UserConfigSetting.IfUseEntryCodeEXT);

            // The goods state list is sent as "value=text" pairs separated by commas, and the
            // serial drop-down below uses the same format with values 0 to 10.
            Context["PtypeStates"] = "0= ,1=赠品";
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["AllowLendToSale"] = false;
            Context["SerialDropDown"] = "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";

            Context["QueryAtypeVisible"] = true;
            Context["QueryAtypeSaleCostVisible"] = false;
            Context["CloseVisible"] = false;
            Context["PerformanceVisible"] = false;
            Context["ShowExpressPrint"] = false;
            Context["ShowPrintOrder"] = true;
            Context["SerialPrintVisible"] = false;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowAfterPreference"] = true;
            Context["ShowInputMoney"] = true;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";

            // Reads ini again. The value "1" selects the opening-mode layout heights 380 and 282
            // and hides the line; anything else gives 360 and 321 and shows it.
            var isInit = Request.QueryString["ini"];
            if (!string.IsNullOrEmpty(isInit) && isInit.Equals("1"))
            {
                Context["mminPagehight"] = 380;
                Context["mPagehight"] = 282;
                Context["isShowLine"] = false;
            }
            else
            {
                Context["mminPagehight"] = 360;
                Context["mPagehight"] = 321;
                Context["isShowLine"] = true;
            }

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds the refreshed header from this bill type and the header the page sends after
            // saving.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 获取多账户账户信息
        /// </summary>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 获取商品的一些价格信息
        /// </summary>
        /// <param name="queryParam"></param>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Passes the sale return type explicitly instead of reading BillTypes; both give the
            // same value.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.SALEBACK_VCHTYPE);
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // draft 1 selects flag 0; every other draft value selects flag 1.
            var flag = 0; // 打印
            if (draft == 1) flag = 0;
            else flag = 1;

            var result = PublicAppService.IsPrintTipRequired(billtype, flag);

            return result;
        }

        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        /// <summary>
        /// 选择完商品随后查询
        /// </summary>
        /// <param name="inSearchPType"></param>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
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

        /// <summary>
        /// 根据客户信息获取客户资金账户
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"> 单据类型</param>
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

        /// <summary>
        /// 获取单位业务员
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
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
        /// 获取商品000货位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // The bill type defaults to NOT_VCHTYPE when the page does not send one.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 批量获取商品库存
        /// </summary>
        /// <param name="ptypeList"></param>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Calls the single-argument overload, while the retail page passes an extra false.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取职员信息
        /// </summary>
        /// <param name="eid"></param>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 批号数据源
        /// </summary>
        /// <param name="param"></param>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// 保修期设置，1日期、2月、3年、4天
        /// </summary>
        /// <param name="bid"></param>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            // Returns the customer's warranty period settings for the given bid, using the unit
            // codes named in the summary.
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取VIP信息
        /// </summary>
        /// <param name="vipid"></param>
        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }

        /// <summary>
        /// 获取满减满赠特价列表
        /// </summary>
        /// <param name="param"></param>
        [WebMethod]
        public IHashObject GetRowPriceFormPriceRule(IHashObject param)
        {
            return PublicAppService.GetRowPriceFormPriceRule(param);
        }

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

        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 获取价格跟踪
        /// </summary>
        /// <param name="BID"></param>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        [WebMethod]
        public BillResultOutput Auditing(SaleBackBillInput saleGoodsExchangeBill)
        {
            // Forwards without catching validation exceptions, unlike Save and Pass.
            return SaleBackBillAppService.Auditing(saleGoodsExchangeBill);
        }

        [WebMethod]
        [MethodAuthority(SaleBackBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(SaleBackBillInput saleBill)
        {
            try
            {
                // Returns the service result directly. This page does not store the bill's
                // physical memory after saving.
                return SaleBackBillAppService.Save(saleBill);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException e)
            {
                // Flattens the errors of every failing object into one result list.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SaleBackBillInput saleBackBill)
        {
            // Reads the id from BillNumberID on the sale return input and adds the session
            // employee id. The auditing provider is resolved for each call.
            var param = new RevokeAuditParams();
            param.BillnumberID = saleBackBill.BillNumberID;
            param.BillType = saleBackBill.BillType;
            param.EID = SessionManager.EID;
            var result = Resolve<IBillAuditingProvider>().RevokeAuditBill(param);
            return result;
        }

        [WebMethod]
        public bool IsContainAudit(SaleBackBillInput saleBackBill)
        {
            // Builds the same request as RevokeAuditBill without EID, to ask only whether audit
            // records exist.
            var param = new RevokeAuditParams();
            param.BillnumberID = saleBackBill.BillNumberID;
            param.BillType = saleBackBill.BillType;
            var result = Resolve<IBillAuditingProvider>().IsContainAudit(param);
            return result;
        }

        [WebMethod]
        [MethodAuthority(SaleBackBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SaleBackBillInput saleBill)
        {
            try
            {
                // Validation failures become error results the same way as in Save; the log
                // attribute records BillOperationType.Pass.
                return SaleBackBillAppService.Pass(saleBill);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // An empty string means the bill may be fully modified; any other value is the first
            // reason found. Each later check runs only while result is still empty, so at most one
            // message is returned.
            string result = "";

            //判断单据是否存在，
            string strSql = @"SELECT  BillNumberID
            FROM Bill_SaleIndex

            WHERE BillNumberID = @intBillNumberId AND BillType = @intBillType

            AND RedWord = 0";

            // This existence check runs outside the try block, so its database exceptions
            // propagate instead of becoming a returned message. Each check opens its own
            // connection and disposes it at the end of its using block.
            using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@intBillNumberID", billnumberId);
                sqlParameters.Add("@intBillType", (int)BillType.SALEBACK_VCHTYPE);
                var statusTable = dbConnection.SelectFirstRow(strSql, sqlParameters);

                // A null row means there is no non-red-word sale return bill with this id.
                if (statusTable == null)
                {
                    result = "单据不存在，不能全面修改！";
                    return result;
                }
            }

            // From here on, any exception is caught at the end and its message is returned as the
            // reason.
            try
            {
                //检测单据是否年结转保留下来的，如果是不能修改
                string strSql2 = @"SELECT  BillNumberID
                FROM Bill_SaleIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			    AND RedWord=0 AND IfYearBill=1
                 ";

                using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@intBillNumberID", billnumberId);
                    parameters.Add("@intBillType", (int)BillType.SALEBACK_VCHTYPE);
                    var table = dbConnection.SelectFirstRow(strSql2, parameters);
                    // A row with IfYearBill 1 marks a bill carried over by the year-end close,
                    // which blocks full modification.
                    if (table != null && table.Count > 0)
                    {
                        result = "年结存保留下来的单据，不能全面修改！";
                    }
                }



                //判断修改单据日期是否小于本期开始日期 ,小于的话不能修改
                if (result == string.Empty)
                {

                    //判断业务冻结日期
                    strSql2 = @"SELECT billdate FROM Bill_SaleIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";

                    DateTime billdate;

                    using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@billnumberid", billnumberId);
                        parameters.Add("@billtype", (int)BillType.SALEBACK_VCHTYPE);
                        // If the bill row is missing, SelectFirstRow gives null and indexing it
                        // throws. The catch below then returns that exception's message.
                        billdate = Convert.ToDateTime(dbConnection.SelectFirstRow(strSql2, parameters)["billdate"]);
                    }

                    // Reads the current period's start date for the user's SID. A missing row also
                    // ends in the catch below.
                    strSql2 = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";

                    DateTime startdate;

                    using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@SID", UserInfoSetting.SID);
                        startdate =
                            Convert.ToDateTime(dbConnection.SelectFirstRow(strSql2, parameters)["startdate"]);
                    }

                    // For example, a bill dated one day before the period start date is rejected;
                    // a bill dated on the start date passes.
                    if (billdate < startdate)   //单据录单日期小于本期开始日期，不能修改
                    {
                        result = "单据录单日期小于本期开始日期，不能全面修改!";
                    }

                    if (result == string.Empty)
                    {
                        // The HAVING clause returns no row when there are no frozen dates. The
                        // null row is replaced by an empty HashObject, so Count 0 skips the
                        // frozen-date check.
                        strSql2 = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";

                        IHashObject frozen;
                        using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            frozen = dbConnection.SelectFirstRow(strSql2) ?? new HashObject();
                        }
                        if (frozen.Count != 0)
                        {
                            DateTime freezendate = Convert.ToDateTime(frozen["frozendate"]);
                            // A bill dated before the latest frozen date is rejected; a bill dated
                            // on that date passes.
                            if (billdate < freezendate)
                            {
                                result = "单据日期小于业务冻结时间，不能全面修改!";
                            }
                        }
                    }

                }

                //是否不是移动加权/全月平均
                if (result == string.Empty)
                {
                    // The SQL joins up to three product full names, separated by tabs, whose
                    // CostingMethod is not 0 or 2, then trims them. An empty name list means every
                    // row uses method 0 or 2.
                    strSql2 = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)

                                    SELECT @a=''

                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_SaleBackBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a

                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))

                                   SELECT @a FullName
                                    ";

                    using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@billnumberid", billnumberId);
                        parameters.Add("@billtype", (int)BillType.SALEBACK_VCHTYPE);
                        IHashObject Data = dbConnection.SelectFirstRow(strSql2, parameters) ?? new HashObject();
                        // The replacement HashObject keeps a missing row from failing; an empty
                        // name string passes this check.
                        if (Data.Count != 0)
                        {
                            string strfullname = string.Empty;
                            strfullname = Convert.ToString(Data["fullname"]);
                            if (strfullname != "")
                            {
                                result = "单据中存在不是移动加权/全月平均的商品【" + strfullname + "】等，不能全面修改!";
                            }
                        }
                    }
                }

                if (result == string.Empty)
                {
                    // The settlement check applies only when both settlement config values are 1.
                    // It returns the earliest non-red settlement bill code by bill date; otherwise
                    // it selects an empty code, which passes.
                    strSql2 = @"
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
                    using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@BillNumberID", billnumberId);
                        parameters.Add("@BillType", (int)BillType.SALEBACK_VCHTYPE);
                        // A missing row is treated as empty, and only a non-empty bill code blocks
                        // modification.
                        IHashObject Data = dbConnection.SelectFirstRow(strSql2, parameters) ?? new HashObject();
                        if (Data.Count != 0)
                        {
                            string strbillcode2 = string.Empty;
                            strbillcode2 = Convert.ToString(Data["billcode"]);
                            if (strbillcode2 != "")
                            {
                                result = "单据已经被【" + strbillcode2 + "】结算了，请取消结算后再执行全面修改";
                            }
                        }
                    }
                }

                if (result == string.Empty)
                {
                    // The invoice check applies only when both invoice config values are 1 and the
                    // bill's MakeOutMode is not 0. It takes the earliest invoice by date from the
                    // invoice goods rows and the invoice bill rows together.
                    strSql2 = @"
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
                    using (var dbConnection = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@billnumberid", billnumberId);
                        parameters.Add("@billtype", (int)BillType.SALEBACK_VCHTYPE);
                        // A non-empty invoice bill code blocks modification and is named in the
                        // message.
                        IHashObject Data = dbConnection.SelectFirstRow(strSql2, parameters) ?? new HashObject();
                        if (Data.Count != 0)
                        {
                            string strbillcode2 = string.Empty;
                            strbillcode2 = Convert.ToString(Data["billcode"]);
                            if (strbillcode2 != "")
                            {
                                result = "单据已经被【" + strbillcode2 + "】开票了，请取消开票后再执行全面修改";
                            }
                        }
                    }
                }


                // Reaching this point with result still empty means every check passed.
                return result;
            }
            catch (Exception ex)
            {
                // The exception text itself becomes the reason returned to the page.
                result = ex.Message;
                return result;
            }
        }

        [WebMethod]
        public SaleBackBillOutput LoadBill(long billnumberId)
        {
            // Also used by Initialize when a positive id is given and ModifyAuditBill is 0.
            return SaleBackBillAppService.LoadBill(billnumberId);
        }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Only ids in moneyColumns are configured: code 1 adds the column read-only in both
            // states, code 2 hidden then read-only, and other codes add nothing. A null table
            // returns an empty collection, so there is no virtual stock fallback here. For
            // example, ("afterpreference","2") is hidden, while the retail page has no such
            // column.
            var configCollection = new FxGridColumnsConfigCollection();
            var dataTable = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var moneyColumns = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,remarks,afterpreference".Split(',').ToList();

            if (dataTable != null)
            {
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var columnName = dataTable.Rows[i][0].ToString();
                    var controlRightResult = dataTable.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(controlRightResult))
                    {
                        // A non-numeric code makes Convert.ToInt32 throw, which fails the whole
                        // grid configuration.
                        var controlRightInt = Convert.ToInt32(controlRightResult);
                        if (moneyColumns.Contains(columnName))
                        {
                            if (controlRightInt == 1)
                            {
                                configCollection.Add(columnName, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (controlRightInt == 2)
                            {
                                //有数量权限无价格权限的时候就需要隐藏所有价格列
                                configCollection.Add(columnName, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }

            }

            return configCollection;
        }

        /// <summary>
        /// 调入源单据
        /// </summary>
        /// <param name="input"></param>
        [WebMethod]
        public ICallUpStreamDto LoadSourcBill(CallUpSourceBillInput input)
        {
            // Resolves the upstream bill manager with the input passed in an anonymous object
            // under the name input, then returns the result of Execute.
            var result = Resolve<ICallUpStreamBillManager>(new
            {
                input = input,
            }).Execute();
            return result;
        }

        /// <summary>
        /// 加载退货单货批次
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="dealbid"></param>
        /// <param name="pid"></param>
        /// <param name="serial"></param>
        [WebMethod]
        public DataTable LoadBackBillRefer(int billtype, int dealbid, int pid, string serial)
        {
            // Forwards the bill type, customer, goods and serial filter for the return lookup and
            // returns the public service's table unchanged.
            return PublicAppService.LoadBackBillRefer(billtype, dealbid, pid, serial);
        }

        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets IsIni on the shared public service before building the new bill; it stays set
            // for later calls through that instance and defaults to false when missing.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            var result = PublicAppService.NewBill(this.BillTypes);
            return result;
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Defaults to billNumberID -1 and falg 1 when the keys are missing; IsIni is passed
            // for this call only.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, IsIni);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }


        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }


        [WebMethod]
        public SaleBackBillOutput LoadAllModifyBill(long billnumberID)
        {
            // Also used by Initialize when ModifyAuditBill is 1.
            var result = SaleBackBillAppService.LoadAllModifyBill(billnumberID);
            return result;
        }

        /// <summary>
        /// 获取加载单据的url
        /// </summary>
        /// <param name="billtype"></param>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Calls the static selector helper directly rather than a resolved service.
            var result = SelectorUtilsService.GetLoadUrl(billtype);
            return result;
        }


    }
}
