/*
 * Serves the page for purchase return bills (always BillType.BUYBACK_VCHTYPE) and the web methods
 * it calls. The constructor resolves two services and sets the shared PublicAppService._IsIni flag
 * from the "ini" query value. Initialize then chooses a new, loaded or fully-modifiable bill for
 * Context["Bill"], and may reset that flag from the loaded bill before filling dozens of Context
 * switches from user settings and rights. Most web methods pass straight through to
 * BuyBackBillAppService or PublicAppService. CanAllModify runs its own chain of database checks,
 * each on a fresh context, and keeps only the first failure message. GridColumnsConfig turns
 * per-employee column rights into hidden or read-only grid columns.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CommonModules.CallUpStreamBill;
using System.Collections.Generic;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.DbConnection;
using System;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using System.Linq;
using System.Data;
using JalviTec.ORM;

using TelriDor.Web.BillPublicService.Auditing;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.Application.Common.Dtos;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyBackBill
{
    /// <summary>
    /// 采购退货单
    /// </summary>
    [NeedLogin()]
    [AuthorityProvider(typeof(BuyBackBillLimitValidator), BuyBackBillPagePowerItem.SeePage)]
    public class BuyBackBill : BillBaseController<BuyBackBillPageParams>, IBillPages,IGridConfigColumns
    {
        /// <summary>
        /// Resolved and bound to BillTypes in the constructor; it handles saving, passing, auditing
        /// and loading, so it must be ready before Initialize or any web method runs.
        /// </summary>
        public IBuyBackBillAppService BuyBackBillAppService { get; }

        /// <summary>
        /// Shared by almost every web method. Its _IsIni flag is written by the constructor,
        /// Initialize and GetNewBillData, and the AR/AP total switches in Initialize read it.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Reads the request while the object is being built. Only the exact value "1" marks an
        /// opening-balance bill; a missing value or any other value leaves isIni false.
        /// </summary>
        public BuyBackBill()
        {
            string ini = Request.QueryString["ini"];
            bool isIni = false;
            if (ini == "1")
            {
                isIni = true;
            }
            BuyBackBillAppService = Resolve<IBuyBackBillAppService>();
            // Bind is given this page's bill type and null before any other call on the service.
            BuyBackBillAppService.Bind(BillTypes, null);
            PublicAppService = Resolve<IPublicAppService>();
            // This value is only a starting point, because Initialize replaces it with the IsIni
            // value of a bill that it loads.
            PublicAppService._IsIni = isIni;
        }

        /// <summary>
        /// A missing "ini" is treated as "". With ini=1 the title becomes "期初未结算采购退货单"; with ini=0
        /// or no ini it stays "采购退货单".
        /// </summary>
        private string getTitle()
        {
            string INI = Request.QueryString["ini"];
            if (INI == null)
            {
                INI = "";
            }
            string title = "采购退货单";
            if (INI == "1")
            {
                title = "期初未结算" + title;
            }
            return title;
        }
        /// <summary>
        /// Context entries set here become the page's initial state. The bill branch must run
        /// before the AR/AP switches further down, because loading a bill can change
        /// PublicAppService._IsIni.
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();
            // Choosing the bill: no page parameters gives a new bill. BillNumberId > 0 with
            // ModifyAuditBill 0 loads the stored bill, and ModifyAuditBill 1 loads it for full
            // modification. Anything else, for example BillNumberId 0 with ModifyAuditBill 0, or
            // ModifyAuditBill 2, also gives a new bill.
            if (pageParams == null)
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            else if (pageParams.BillNumberId > 0 && (pageParams.ModifyAuditBill == 0))
            {
                BuyBackBillOutput bill = this.LoadBill(pageParams.BillNumberId);
                Context["Bill"] = bill;

                // The flag stored on the loaded bill takes precedence over the query string, so
                // reopening an opening-balance bill without ini=1 still hides the AR/AP totals
                // below.
                PublicAppService._IsIni = bill.IsIni;
            }
            // 单据全面修改 审核后修改进入->异常处理
            else if (pageParams.ModifyAuditBill == 1)
            {
                // This branch does not check that BillNumberId is positive; a zero or negative id
                // is passed on as it is.
                long billNumberId = pageParams.BillNumberId;
                Context["Bill"] = this.LoadAllModifyBill(billNumberId);
            }
            else
                Context["Bill"] = PublicAppService.NewBill(BillTypes);


            // IsShow equal to 1 switches to the "MyFlexBlock" style and sets isshow false. A null
            // pageParams or any other value gives the other style with isshow true.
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

            // Reads the query string again rather than using the isIni value from the constructor.
            Context["title"] = getTitle();

            Context["historybuyprice"] = LimitSetting.LIMIT_PTYPEHISTORYPURCHASEPRICE_VIEW;

            Context["GridReadOnly"] = true;
            Context["IsMngSerial"] = true;


            //#region 供应链选项参数      

            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // The UserConfigSetting values from here on are copied into Context unchanged, for the
            // page script to read.
            Context["Costing"] = UserConfigSetting.Costing;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // Inverted setting: MultiSelect is true only when the barcode option is off.
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;

            // Set again to false further down, so the page only ever receives false.
            Context["IsPass"] = true;

            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;

            // The bill type is passed as its int value to look up the price type names.
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillTypes); // 获取价格类型名称

            // Overwrites the true set above; this false is the value the page gets.
            Context["IsPass"] = false;

            // Gridtype 1 turns on tax, 2 turns on discount and 4 turns on both. For example
            // Gridtype 4 makes HasTax and HasDiscount true, while Gridtype 3 makes both false.
            Context["HasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            // The foreign-currency tax and discount switches follow the same Gridtype rule, but
            // only when IsForeignCurrency is also on.
            Context["HasCTax"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4));
            Context["HasCDiscount"] = (UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4)); // 录单界面外币折扣 录单界面外币税额
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            PriceNameSetUtils priceNameSetUtils = Resolve<PriceNameSetUtils>();
            // Passes 2 and an empty PriceNameEnum array; the full price list that comes back feeds
            // the page's price choices.
            Context["PrePrices"] = priceNameSetUtils.GetBuyPriceTypeListBill(2, new PriceNameEnum[] { });//获得所有价格类型
            // Changing the employee is allowed only when the setting is on and the user is not an
            // admin, so an admin always gets false.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            Context["Currencies"] = this.GetAccountCurrency();

            // Balance totals need the matching right and a bill that is not an opening-balance
            // bill. ShowARAPTotal needs both rights, so with only the receivable right it is false
            // while ShowARTotal is true.
            Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && !PublicAppService._IsIni;
            Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;
            Context["ShowARAPTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL && !PublicAppService._IsIni;

            Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;
            //#region 是否启用交易助手
            Context["IfUserOM"] = false;
            Context["ShowShareFee"] = false;
            Context["ShowNoCompleteQty"] = false;
            Context["ShowGridComment"] = false;

            #region 是否启用预制单功能
            Context["IsUserTransport"] = UserConfigSetting.UseTransport;
            #endregion

            #region 是否启用多仓库多货位功能
            // The multi-stock setting is keyed by the bill type number as a string, and only a
            // stored value of 1 turns it on.
            Context["IfUseMulKtype"] = (MulStockSetting.Setting.GetValue<int>(((int)BillTypes).ToString())) == 1 ? true : false;///仓库模块
            #endregion

            #region 是否启用生产商、批号、效期功能
            // Each goods number and date switch needs both its own option and
            // AllowDateGoodsnumberCosting, which is called separately for each of the three lines.
            Context["IfUseGoodsNumber"] = (UserConfigSetting.IfUseGoodsNumber) && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = (UserConfigSetting.IfUseProduceDate) && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = (UserConfigSetting.IfUseValidDate) && PublicAppService.AllowDateGoodsnumberCosting();
            #endregion

            #region 自由项控制
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//仓库模块
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            #endregion
            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit;

            // The auxiliary quantity code column shows only under double units and only when the
            // extended entry code option is off.
            Context["ShowGridMUnitCode"] = (UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT);//是否启用辅助数量编码

            Context["PtypeStates"] = PtypeStatesDto.GetPtypeStates();

            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true; //是否显示打印单顺序
            Context["SerialPrintVisible"] = true;
            Context["AllowLendToSale"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = true;
            Context["ShowAfterPreference"] = true;

            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();

            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            #region 供应链选项参数
            // Opening-balance pages (ini=1) get a height of 190, a minimum height of 450 and no
            // line. Every other page gets 250, 400 and the line.
            string ini = Request.QueryString["ini"];
            if (!string.IsNullOrEmpty(ini) && ini.Equals("1"))
            {
                Context["mPagehight"] = 190;
                Context["mminPagehight"] = 450;
                Context["isShowLine"] = false;
            }
            else
            {
                Context["mPagehight"] = 250;
                Context["mminPagehight"] = 400;
                Context["isShowLine"] = true;
            }
            #endregion
            // The upload permission is sent as a flag for the page to read.
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // 成本价权限
            Context["BillSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }
       
        /// <summary>
        /// A fixed type that drives binding, new bills, price info, the multi-stock key and the
        /// discount check throughout this page.
        /// </summary>
        public BillType BillTypes { get { return BillType.BUYBACK_VCHTYPE; } }


        #region UC方法取值

        /// <summary>
        /// 审核入口
        /// </summary>
        /// <param name="buyBill">界面输入参数Dto</param>
        /// <returns>BillResultOutput，根据输出结果，根据需要对界面，进行一定的处理</returns>
        [WebMethod]
        public BillResultOutput Auditing(BuyBackBillInput buyBill)
        {
            // Unlike Save and Pass, this method does not catch ValidationException, so a
            // validation failure during auditing reaches the caller as an exception.
            return BuyBackBillAppService.Auditing(buyBill);
        }
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            // Passes the partner id straight through; what the returned int means is decided by
            // PublicAppService.
            return PublicAppService.GetPriceTrackEnable(BID);
        }
        /// <summary>
        /// 保存入口
        /// </summary>
        /// <param name="buyOrderBill">界面输入参数Dto</param>
        /// <returns>BillResultOutput，根据输出结果，根据需要对界面，进行一定的处理</returns>
        [WebMethod]
        [MethodAuthority(BuyBackBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(BuyBackBillInput buyOrderBill)
        {
            // A ValidationException is turned into a normal result, and any other exception is
            // left to propagate.
            try
            {
                return BuyBackBillAppService.Save(buyOrderBill);
            }
            catch (ValidationException e)
            {
                // Flattens the errors of every failing object into one list, so the page receives
                // all messages at once rather than only the first.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(BuyBackBillInput buyBackBill)
        {
            // The revoke request records the employee in the current session as the actor, along
            // with the bill id and type taken from the input.
            var model = new RevokeAuditParams();
            model.BillnumberID = buyBackBill.BillNumberID;
            model.BillType = buyBackBill.BillType;
            model.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(model);
        }

        [WebMethod]
        public bool IsContainAudit(BuyBackBillInput buyBackBill)
        {
            // Builds the same request as RevokeAuditBill but without an employee, because it only
            // asks whether audit records exist.
            var model = new RevokeAuditParams();
            model.BillnumberID = buyBackBill.BillNumberID;
            model.BillType = buyBackBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(model);
        }
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }


        /// <summary>
        /// 通过审核
        /// </summary>
        /// <param name="buyOrderBill">采购退货单输入参数Dto</param>
        /// <returns>根据输出结果，根据需要对界面，进行一定的处理</returns>
        [WebMethod]
        [MethodAuthority(BuyBackBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(BuyBackBillInput buyOrderBill)
        {
            // Validation failures are handled the same way as in Save.
            try
            {
                return BuyBackBillAppService.Pass(buyOrderBill);
            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 判断该单据是否可以全面修改  采购退货单没有 关闭 操作 所以不判断
        /// </summary>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // An empty string means the bill may be fully modified; any other return value is the
            // message that blocks it. The checks run in order, and each later check runs only
            // while errMsg is still empty.
            var errMsg = string.Empty;
            var sql = @"SELECT  BillNumberID
            FROM Bill_BuyIndex

            WHERE BillNumberID = @intBillNumberId AND BillType = @intBillType

            AND RedWord = 0";

            // This existence check runs outside the try block, so a database exception here
            // reaches the caller instead of being returned as a message. Bills with RedWord other
            // than 0 count as missing.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var message = new SqlDbParameters();
                message.Add("@intBillNumberID", billnumberId);
                message.Add("@intBillType", (int)BillType.BUYBACK_VCHTYPE);
                if (db.SelectFirstRow(sql, message) == null)
                {
                    errMsg = "单据不存在，不能全面修改！";
                    return errMsg;
                }
            }

            try
            {
                #region 取年结存数据
                // Bills kept from a year-end close (IfYearBill = 1) are blocked. This check does
                // not return early, so the later checks are skipped through the errMsg test.
                sql = @"SELECT  BillNumberID
                FROM Bill_BuyIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			    AND RedWord=0 AND IfYearBill=1
                 ";
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var message = new SqlDbParameters();
                    message.Add("@intBillNumberID", billnumberId);
                    message.Add("@intBillType", (int)BillType.BUYBACK_VCHTYPE);
                    var data = db.SelectFirstRow(sql,message);
                    if (data != null && data.Count > 0)
                    {
                        errMsg = "年结存保留下来的单据，不能全面修改！";
                    }
                }
                #endregion

                if (errMsg == string.Empty)
                {
                    #region 取单据日期
                    // The bill is known to exist from the first check, so the row here is
                    // expected. A conversion error would still be caught and returned as text.
                    sql = @"SELECT billdate FROM Bill_BuyIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    DateTime billDate;
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var message = new SqlDbParameters();
                        message.Add("@billnumberid", billnumberId);
                        message.Add("@billtype", (int)BillType.BUYBACK_VCHTYPE);
                        billDate = Convert.ToDateTime(db.SelectFirstRow(sql, message)["billdate"]);
                    }


                    #endregion


                    #region 取本期开始日期
                    // Reads the current period's start date for the user's account set. If no row
                    // comes back, SelectFirstRow returns null, the indexer throws, and the catch
                    // returns that exception's message.
                    sql = @"SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    DateTime date1;
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var message = new SqlDbParameters();
                        message.Add("@SID", UserInfoSetting.SID);
                        date1 = Convert.ToDateTime(db.SelectFirstRow(sql, message)["startdate"]);
                    }
                    #endregion

                    // Example: a bill dated in a closed month, before a period that started on the
                    // first of the next month, is refused.
                    if (billDate < date1)
                    {
                        errMsg = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                    if (errMsg == string.Empty)
                    {
                        #region 取业务冻结日期
                        // The HAVING clause returns no row when no frozen date exists. The ?? then
                        // supplies an empty HashObject, so Count is 0 and the freeze check is
                        // skipped.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var data = db.SelectFirstRow(sql) ?? new HashObject();
                            var date = data;
                            if (date.Count != 0)
                            {
                                var frozenDate = Convert.ToDateTime(date["frozendate"]);
                                // A bill dated before the latest frozen date is blocked. A bill
                                // dated on the frozen date itself passes.
                                if (billDate < frozenDate)
                                {
                                    errMsg = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                        #endregion
                    }
                    if (errMsg == string.Empty)
                    {
                        #region 单据中存在不是移动加权/全月平均的商品 
                        // Joins up to three item names whose CostingMethod is neither 0 nor 2,
                        // separated by tabs and trimmed. An empty result means every item passed;
                        // otherwise the names appear in the message.
                        sql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)

                                    SELECT @a=''

                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_BuyBackBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a

                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))

                                   SELECT @a FullName
                                    ";
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var message = new SqlDbParameters();
                            message.Add("@billnumberid", billnumberId);
                            message.Add("@billtype", (int)BillType.BUYBACK_VCHTYPE);
                            var data = db.SelectFirstRow(sql, message) ?? new HashObject();
                            if (data.Count != 0)
                            {
                                var fullname = string.Empty;
                                fullname = Convert.ToString(data["fullname"]);
                                if (fullname != "")
                                {
                                    errMsg = "单据中存在不是移动加权/全月平均的商品【" + fullname + "】等，不能全面修改!";
                                }
                            }
                        }
                        #endregion
                    }
                    if (errMsg == string.Empty)
                    {
                        #region 判断单据是否已经被结算了 若被结算了，是否允许结算后单据反审核
                        // The settlement check runs only when both configuration values equal 1;
                        // otherwise the query returns an empty BillCode and the bill passes. When
                        // it runs, it returns the earliest settling bill that is not red-worded.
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
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var message = new SqlDbParameters();
                            message.Add("@BillNumberID", billnumberId);
                            message.Add("@BillType", (int)BillType.BUYBACK_VCHTYPE);
                            var data = db.SelectFirstRow(sql, message) ?? new HashObject();
                            if (data.Count != 0)
                            {
                                var code = string.Empty;

                                code = Convert.ToString(data["billcode"]);
                                if (code != "")
                                {
                                    errMsg = "单据已经被【" + code + "】结算了，请取消结算后再执行全面修改";
                                }
                            }
                        }
                        #endregion
                    }
                    if (errMsg == string.Empty)
                    {
                        #region 判断单据是否已经被开票联动 若被开票联动 是否允许开票后单据修改
                        // The invoice check likewise runs only when both settings are 1. It unions
                        // both invoice detail tables, takes the earliest invoice by date, and
                        // counts only bills whose MakeOutMode is not 0.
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
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var message = new SqlDbParameters();
                            message.Add("@billnumberid", billnumberId);
                            message.Add("@billtype", (int)BillType.BUYBACK_VCHTYPE);
                            var data = db.SelectFirstRow(sql, message) ?? new HashObject();
                            if (data.Count != 0)
                            {
                                var code = string.Empty;
                                code = Convert.ToString(data["billcode"]);
                                // An empty code, or no row at all, lets the bill pass; this is the
                                // last check, so errMsg stays empty.
                                if (code != "")
                                {
                                    errMsg = "单据已经被【" + code + "】开票了，请取消开票后再执行全面修改";
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (Exception error)
            {
                // Any exception after the existence check becomes the returned message, so the
                // caller cannot tell a failed query from a business refusal.
                errMsg = error.Message;
            }


            return errMsg;
        }
        #endregion
        #region IBillPages 成员

        /// <summary>
        /// 载入来源订单单据
        /// </summary>
        /// <param name="orderIDs">来源单号标识列表</param>
        [WebMethod]
        public List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs)
        {
            // Source orders are loaded as BillType.采购单, not as this page's own BillTypes.
            return PublicAppService.LoadOrderBill(orderIDs, BillType.采购单);
        }

        /// <summary>
        /// 载入单据
        /// </summary>
        /// <param name="billnumberId">单据内码</param>
        [WebMethod]
        public BuyBackBillOutput LoadBill(long billnumberId)
        {
            return BuyBackBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        /// 保存成功后，刷新UI并初始化新的单据
        /// </summary>
        /// <param name="refreshparams">参数</param>
        /// <returns>实体。不使用Context的原因是，WEBMETHD 和 页面级别的 Initialize 使用了Context ，没有必要去独立WEBMETHD的 Initialize 方法</returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh header for the next bill, using refreshparams to fill it.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        /// <summary>
        /// 获得账户币别
        /// </summary>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 摘要：应收应付款
        /// </summary>
        /// <param name="bid">商业伙伴标识</param>
        /// <param name="sid">帐套标识</param>
        /// <param name="cid">币别标识</param>
        /// <param name="billType">单据类型</param>
        /// <returns>返回YSYFTotalDto对象</returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }
        /// <summary>
        ///  获取单据编码
        /// </summary>
        /// <param name="bill">查询参数</param>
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

        /// <summary>
        ///  获取商业伙伴相关信息
        /// </summary>
        /// <param name="bid">商业伙伴标识</param>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        ///  获取商品价表、查询优惠后价格
        /// </summary>
        /// <param name="queryParam">价格表数据查询参数</param>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Units are looked up as BillType.采购单, not as this page's return type.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.采购单);
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Reverses the draft flag before passing it on: draft 1 sends 0, and draft 0 or any
            // other value sends 1.
            int isDraft = 0;
            if (draft == 1)
            {
                isDraft = 0;
            }
            else
            {
                isDraft = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, isDraft);
        }

        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {

            return PublicAppService.GetCustomerCode(bid, pid);
        }

        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 获取是否存在有效促销
        /// </summary>
        /// <returns></returns>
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
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {

            // The false argument is passed on to PublicAppService unchanged.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);

        }
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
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
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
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
            // The discount is checked against this page's bill type.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }
        //单据录（采购、采退、销售、销退）--更新序列号打印状态到EXT表
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        //录单界面传给单据认证平台的数据
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion
        #region IGridConfigColumns 成员

        /// <summary>
        /// 通过表头参数，生成表格列的设置
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // 表格列合计控制
            var result = new FxGridColumnsConfigCollection();
            // 根据控制权限获取是否可编辑
            var controlRightData = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            //参数编辑列显示判断
            List<string> ctrlColumnList = new List<string>() { "munit", "mqty", "nmprice", "unit", "qty", "nprice", "conversionrelationship",
                "floatunitrate", "floatunit", "floatqty", "ntotal","discount", "nmdiscountprice", "ndiscounttotal", "tax", "nmtaxprice", "ntaxtotal", "total","discounttotal","ntaxmoney","taxmoney", "taxtotal","remarks", "afterpreference","accountqty" }.ToList();


            // 表格列是否可以编辑控制
            if (controlRightData != null)
            {
                // Column 0 of each row holds the field name and column 1 holds a code: 1 hides the
                // column in both modes, and 2 shows it but hides it in the second mode. Empty
                // codes, other codes and fields missing from ctrlColumnList are skipped, while a
                // code that is not numeric throws in Convert.ToInt32.
                for (int i = 0; i < controlRightData.Rows.Count; i++)
                {
                    string datafield = controlRightData.Rows[i][0].ToString(); //列名称
                    string hf = controlRightData.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(hf))
                    {
                        var hfid = Convert.ToInt32(hf);//1：隐藏；2：只读
                        if (ctrlColumnList.Contains(datafield))
                        {
                            if (hfid == 1)
                                result.Add(datafield, DatafieldStatus.Hidden, DatafieldStatus.Hidden);
                            else if (hfid == 2)
                            {
                                result.Add(datafield, DatafieldStatus.Visible, DatafieldStatus.Hidden);
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region 供调用方单据调用方法

        [WebMethod]
        public ICallUpStreamDto LoadSourcBill(CallUpSourceBillInput input)
        {
            // The input is handed to the resolver inside an anonymous object under the name
            // "input", so the manager receives it when it is built.
            var mgr = Resolve<ICallUpStreamBillManager>(new
            {
                input = input,
            });
            return mgr.Execute();

        }

        #endregion

        /// <summary>
        /// 加载单据完成后 返回一个新的单据用于刷新数据禁用工作流
        /// </summary>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the opening-balance flag from the request (false when missing) before NewBill,
            // so the new header matches the bill just loaded.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 获取上一张或下一张单据表头信息
        /// </summary>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing values default to billNumberID -1, falg 1 and IsIni false before the call is
            // passed on.
            long billNumberID = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool isIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }


        /// <summary>
        /// 合并采购单界面中，选择合格单据后，加载所有的合格单据的明细
        /// </summary>
        /// <param name="dto">参数</param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }

        /// <summary>
        /// 载入单据
        /// </summary>
        /// <returns>采购退货单界面输出参数</returns>
        [WebMethod]
        public BuyBackBillOutput LoadAllModifyBill(long billnumberID)
        {
            // Loads the bill for full modification; Initialize also uses this for ModifyAuditBill
            // 1.
            return BuyBackBillAppService.LoadAllModifyBill(billnumberID);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Returns whatever load URL SelectorUtilsService holds for the given bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
