/*
 * Serves the order search page for sale, purchase and combination-product orders and the batch
 * actions it offers: stopping and unstopping whole orders or single lines, deleting, editing
 * remarks, auditing, printing, and generating purchase receipts or inspection-send bills.
 * Initialize reads the type request parameter, fixes pageParams.BillType to 300, 301 or 313 and
 * fills the Context keys that the page and its data providers read. The client then sends that
 * bill type back to each web method. Stop and unstop methods narrow the caller's ID list through
 * database checks, run a stored procedure on what remains and, for sale orders, can cascade the
 * change to derived purchase and request lines.
 */
using AutoMapper;
using Galbenia.Language;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Versions;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill.Dto;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.UI.Tools;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.BillCenter;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.PushMessageSDK;
using TelriDor.Web.ReportModules.Buy.BuyTransfer.Dto;
using TelriDor.Web.CoreModules.UI.Tools.Print;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Logger;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    /// <summary>
    /// NeedLogin guards the class. Every write method below passes SessionManager.EID as the
    /// operator and GetIP() as the client address to its stored procedures. Most methods open their
    /// own database context per call rather than sharing one.
    /// </summary>
    [NeedLogin]
    public class SearchOrderBill : ReportBaseController<SearchOrderBillPageParam>, IGridConfigColumns
    {
        /// <summary>
        /// Resolved in the constructor. Used to fetch the default cargo space for generated
        /// receipts and to record the generation settings when the caller asks for it.
        /// </summary>
        public IPublicAppService PublicAppService;

        /// <summary>
        /// Only AutoGenBuyPQSendBill uses this service. It delegates the whole inspection-send
        /// generation to it.
        /// </summary>
        protected IBuyOrderBillAppService buyOrderBillAppService;
        /// <summary>
        /// Static, so a single lock is shared by every controller instance in the process.
        /// AutoGenBuyBill holds it for the whole generate-save-audit run, so only one request
        /// generates receipts at a time. Other callers wait at most five seconds and then get a
        /// failure entry instead of blocking.
        /// </summary>
        private static readonly object lockobj = new object();

        /// <summary>
        /// Resolved from the container when the instance is built. It is separate from base.Log:
        /// the reference-lookup methods write their error here before rethrowing, while the batch
        /// methods log through base.Log.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        private List<string> errorMsg { get; set; } = new List<string>();

        public SearchOrderBill()
        {
            // Both services are resolved once per controller instance, before Initialize runs, so
            // every web method on this instance shares them.
            PublicAppService = base.Resolve<IPublicAppService>();
            buyOrderBillAppService = base.Resolve<IBuyOrderBillAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The type parameter must be present, because ToString is called on it directly. Only
            // sale, buy and combin are handled. Any other value leaves BillType as the base class
            // set it and skips all title and permission keys.
            string typeString = Request.Params["type"].ToString();
            // The keys set before the branch act as defaults. The sale and buy branches then
            // overwrite IsSaleOrder, isBuyOrder, bill_loadbar and isBuyPqFloat as needed, and the
            // combin branch keeps them false.
            base.Context["btypelx"] = UserConfigSetting.BtypeAll;
            base.Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify;
            base.Context["IsSaleOrder"] = false;
            base.Context["isBuyOrder"] = false;
            base.Context["bill_loadbar"] = false;
            base.Context["isBuyPqFloat"] = false;
            base.Context["allowBuyQC"] = UserConfigSetting.AllowBuyQC;
            // The inspection-send button needs both the buy-QC configuration flag and the send
            // permission. Either one alone leaves it false.
            base.Context["allowBuyPQSend"] = UserConfigSetting.AllowBuyQC && LimitSetting.LIMIT_BUY_PQSEND_BILL;
            base.Context["allowBuy"] = LimitSetting.LIMIT_BUY_BILL;
            if (typeString.Equals("sale"))
            {
                // Sale orders are type 300. StopBill, FreeStopBill, StopDetails,
                // FreeStopBillDetails and DeleteOrderBill all compare BillType against 300 to
                // decide whether to cascade or to run the sale-order reference checks.
                base.pageParams.BillType = 300;
                base.Context["title"] = "销售订单查询";
                base.Context["PrintTitle"] = "销售订单";
                base.Context["reachdatatitle"] = "交货日期：";
                base.Context["bidtitle"] = "客户名称";
                base.Context["reportname"] = "销售订单查询";
                base.Context["importtitle"] = "销售订单批量导入";
                base.Context["reachdatetitle"] = "交货日期";
                base.Context["dealbcodetitle"] = "客户编号";
                base.Context["dealbnametitle"] = "客户名称";
                base.Context["reachqtytitle"] = "已发货基本数量";
                base.Context["reachtotaltitle"] = "已发货金额";
                base.Context["usercodetitle"] = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称") + "：";
                base.Context["IsShowPTypeID"] = true;
                base.Context["ntotalinmoneytitle"] = "订金实收金额";
                base.Context["SaleOrBuy"] = "销售";
                base.Context["SaleOrBuyQty"] = "发货";
                // Same test as the manufacturing checks in DeleteOrderBill and
                // GetSetBomSaleOrderBillCode: the value is true only when ProdcutClassify is "1"
                // or "999".
                base.Context["IsSale"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
                // Masking marker for totals. It is an empty string when the user may see sale
                // prices, and asterisks otherwise, so the page can print it in place of amounts.
                base.Context["ReplaceTotalmoney"] = LimitSetting.LIMIT_CHECKSALEPRICE == true ? "" : "****";
                // 权限控制
                base.Context["isPrint"] = LimitSetting.LIMIT_SALE_ORDER_SEARCH_PRINT;
                base.Context["isExport"] = LimitSetting.LIMIT_SALE_ORDER_SEARCH_EXPORT;
                base.Context["isDelete"] = LimitSetting.LIMIT_SALE_ORDER_DELETE;
                base.Context["isStop"] = LimitSetting.LIMIT_SALE_ORDER_STOP;
                // Line-level stopping uses the same permission as whole-order stopping, so the two
                // buttons are always shown or hidden together.
                base.Context["isStopDetails"] = LimitSetting.LIMIT_SALE_ORDER_STOP;
                base.Context["import"] = LimitSetting.LIMIT_BILL_BATCH_EXPORT;
                base.Context["BatchCopyVisible"] = LimitSetting.LIMIT_ALLOWCOPY_SALEORDER;
                base.Context["isBacthPrint"] = LimitSetting.LIMIT_SALE_ORDER_PRINT;
                base.Context["isBacthExport"] = LimitSetting.LIMIT_SALE_ORDER_EXPORT;
                // Express printing needs both the sale-order print permission and the
                // electronic-bill print setting.
                base.Context["ExpressPrint"] = LimitSetting.LIMIT_SALE_ORDER_PRINT && UserConfigSetting.UseBillelectronicsPrint;
                base.Context["IsSaleOrder"] = true;
            }
            else if (typeString.Equals("buy"))
            {
                // Purchase orders are type 301. The sale-order cascades also pass this value to
                // the detail stop and unstop procedures.
                base.pageParams.BillType = 301;
                base.Context["title"] = "采购订单查询";
                base.Context["PrintTitle"] = "采购订单";
                base.Context["reachdatatitle"] = "到货日期：";
                base.Context["bidtitle"] = "供货商";
                base.Context["reportname"] = "采购订单查询";
                base.Context["importtitle"] = "采购订单批量导入";
                base.Context["reachdatetitle"] = "到货日期";
                base.Context["dealbcodetitle"] = "供货商编号";
                base.Context["dealbnametitle"] = "供货商名称";
                base.Context["reachqtytitle"] = "已到货基本数量";
                base.Context["reachtotaltitle"] = "已到货金额";
                base.Context["usercodetitle"] = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称") + "：";
                base.Context["IsShowPTypeID"] = true;
                base.Context["ntotalinmoneytitle"] = "订金实付金额";
                base.Context["SaleOrBuy"] = "采购";
                base.Context["SaleOrBuyQty"] = "收货";
                base.Context["IsSale"] = false;
                // Purchase totals are masked by the cost-price permission rather than the
                // sale-price one.
                base.Context["ReplaceTotalmoney"] = LimitSetting.LIMIT_CHECKCOSTPRICE == true ? "" : "****";
                // 权限控制
                base.Context["isPrint"] = LimitSetting.LIMIT_BUY_ORDER_SEARCH_PRINT;
                base.Context["isExport"] = LimitSetting.LIMIT_BUY_ORDER_SEARCH_EXPORT;
                base.Context["isDelete"] = LimitSetting.LIMIT_BUY_ORDER_DELETE;
                base.Context["isStop"] = LimitSetting.LIMIT_BUY_ORDER_STOP;
                base.Context["isStopDetails"] = LimitSetting.LIMIT_BUY_ORDER_STOP;
                base.Context["import"] = LimitSetting.LIMIT_BILL_BATCH_EXPORT;
                base.Context["BatchCopyVisible"] = LimitSetting.LIMIT_ALLOWCOPY_BUYORDER;
                base.Context["isBacthPrint"] = LimitSetting.LIMIT_BUY_ORDER_PRINT;
                base.Context["isBacthExport"] = LimitSetting.LIMIT_BUY_ORDER_EXPORT;
                base.Context["ExpressPrint"] = false;
                // isBuyOrder is true only when buy QC is allowed and VersionInfo.IsS1Version() is
                // false. It then drives isBuyPqFloat, which also needs double units, and
                // bill_loadbar, which is alternatively enabled by the buy-bill permission.
                var isBuyorder = UserConfigSetting.AllowBuyQC && !VersionInfo.IsS1Version();
                base.Context["isBuyOrder"] = isBuyorder;
                base.Context["isBuyPqFloat"] = isBuyorder && UserConfigSetting.DoubleUnit;
                base.Context["bill_loadbar"] = isBuyorder || LimitSetting.LIMIT_BUY_BILL;
            }
            else if (typeString.Equals("combin"))
            {
                // Combination orders are type 313. This branch disables stop and delete outright.
                // It never sets PrintTitle, import, BatchCopyVisible, isBacthPrint or
                // isBacthExport, so those keys are absent for this page type.
                base.pageParams.BillType = 313;
                base.Context["title"] = "组合品销售订单查询";
                base.Context["reachdatatitle"] = "交货日期：";
                base.Context["bidtitle"] = "客户名称";
                base.Context["reportname"] = "组合品销售订单查询";
                base.Context["importtitle"] = "组合品销售订单批量导入";
                base.Context["reachdatetitle"] = "交货日期";
                base.Context["dealbcodetitle"] = "客户编号";
                base.Context["dealbnametitle"] = "客户名称";
                base.Context["reachqtytitle"] = "已发货基本数量";
                base.Context["reachtotaltitle"] = "已发货金额";
                base.Context["usercodetitle"] = "组合品名称：";
                base.Context["IsShowPTypeID"] = false;
                base.Context["ntotalinmoneytitle"] = "订金实收金额";
                // Totals are never masked for combination orders, whatever the price permissions.
                base.Context["ReplaceTotalmoney"] = "";
                base.Context["SaleOrBuy"] = "";
                base.Context["SaleOrBuyQty"] = "";
                // 权限控制
                base.Context["isPrint"] = LimitSetting.LIMIT_COMBINATION_ORDER_PRINT;
                base.Context["isExport"] = LimitSetting.LIMIT_COMBINATION_ORDER_EXPORT;
                base.Context["isDelete"] = false;
                base.Context["isStop"] = false;
                base.Context["isStopDetails"] = false;
                base.Context["ExpressPrint"] = false;
            }
            // The default search range runs from the first day of the current month to today, both
            // taken from user settings rather than the server clock.
            base.Context["billdatestart"] = UserConfigSetting.MothFirstDay;
            base.Context["billdateend"] = UserConfigSetting.NowDate;
            // Both providers get the same pageParams instance. They must be built after the branch
            // above, so they see the BillType chosen there.
            base.Context["SearchOrderDataSource"] = new SearchOrderBillDataProvider(base.pageParams);
            base.Context["SearchOrderDataDetailSource"] = new SearchOrderBillDataDetailProvider(base.pageParams);
            base.Context["isshowtype"] = true;
            // Unlike billdateend, this value comes from the server clock formatted as yyyy-MM-dd.
            base.Context["defaulTtime"] = DateTime.Now.ToString("yyyy-MM-dd");
            base.Context["billtype"] = base.pageParams.BillType;
            base.Context["showStype"] = UserConfigSetting.IfSType;
            // 批量审核  权限控制
            base.Context["BatchAuditVisible"] = LimitSetting.LIMIT_BILLBACTHREVIEW;
            // The currency list and the currency column are shown only when foreign currency is
            // enabled. Otherwise CurrencyList is explicitly null.
            if (UserConfigSetting.IsForeignCurrency)
            {
                base.Context["IsVisibleCID"] = true;
                // GetAC_CURRENCY puts a sentinel row with cid 0 at the top of the list, so the
                // selector starts on the all-currencies choice.
                base.Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                base.Context["IsVisibleCID"] = false;
                base.Context["CurrencyList"] = null;
            }
            base.Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            base.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            base.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            base.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            base.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // Gridtype chooses the price columns: 1 shows tax, 2 shows discount, and 4 shows both.
            // For example, Gridtype 4 sets HasTax and HasDiscount to true. The foreign-currency
            // variants below also require IsForeignCurrency.
            base.Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            base.Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            base.Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            base.Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            base.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            base.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            base.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            base.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            base.Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
        }

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            // This reads the query string only, whereas Initialize and GetPageInfo read
            // Request.Params, which also includes form values, cookies and server variables.
            var res = Request.QueryString;
            IDictionary<string, string> data = base.GetPageConfigID(pageConfigID);
            // The remapping applies only when the query string has a type parameter. Pages without
            // it get the base mapping unchanged.
            if (res.AllKeys.Contains("type"))
            {
                if (res["type"].ToString() == "buy" && data.Keys.Contains("372"))
                {
                    // On the purchase page, the entry keyed 372 is pointed at 380 instead, if the
                    // base mapping contains that key. Sale and combination pages keep the base
                    // value.
                    data["372"] = "380";
                }
            }
            return data;
        }

        /// <summary>
        /// 获得配置id
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base id is kept only for types other than 300 and 301. For example, BillType 301
            // always yields "buy_0", while 313 yields the base id with "_0" appended.
            string pageSubid = base.InitConfigId(entity);
            if (base.pageParams.BillType == 300)
            {
                pageSubid = "sale";
            }
            if (base.pageParams.BillType == 301)
            {
                pageSubid = "buy";
            }
            return $"{pageSubid}_0";
        }
        /// <summary>
        /// 查看/编辑弹出单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {

            // Delegates to the shared selector service, which returns the page address used to
            // open or edit a bill of the given type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Lists non-deleted currencies with the newest sysrow first. The fullname column
                // is aliased to cfullname to match the sentinel row below.
                var list = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");
                // The sentinel row is inserted at index 0 with cid 0 and no rate, so a client that
                // selects it sends 0 as the currency filter.
                list.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                return list;
            }
        }
        /// <summary>
        /// 批量中止订单
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <param name="Reason"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOrderResult StopBill(List<int> BillNumberIDList, string Reason, int BillType)
        {
            // Success stays true unless an exception is thrown. Orders that fail a check are
            // reported through data and ErrorCount, not through Success.
            var res = new BillOrderResult
            {
                Success = true
            };
            // The count is taken before BillNumberIDList is narrowed. The caller's list is changed
            // in place, and ErrorCount is this count minus the survivors. For example, 5 IDs with
            // one linked to payments and one already stopped give Count 3 and ErrorCount 2.
            int count = BillNumberIDList.Count;
            List<string> data = new List<string>();
            using (var conMsg = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // One parameter set is reused for all the checks. @BillNumberIDs is added
                    // again with the narrowed list before each later query. F_split on the server
                    // turns the comma-joined string back into rows.
                    var o = new SqlDbParameters();
                    o.Add("@BillNumberIDs", string.Join(",", BillNumberIDList));
                    o.Add("@BillType",BillType);
                    List<BillOrderDto> list = new List<BillOrderDto>();
                    // When the OrderIntroAllowstop setting is off, any order referenced by a pay,
                    // gathering or pre bill with RedWord 0 is removed and reported. When the
                    // setting is on, this check is skipped entirely.
                    if (!UserConfigSetting.OrderIntroAllowstop)
                    {
                        // The three bill tables are unioned on OrderBillNumberID, joined to the
                        // requested IDs and grouped by code and ID. An order linked to several
                        // bills therefore appears, and is reported, only once.
                        list = conMsg.Query<BillOrderDto>(@"select c.Billcode,c.billnumberid from (SELECT OrderBillNumberID FROM Bill_PayBill WHERE RedWord =0 
                                        UNION ALL SELECT OrderBillNumberID FROM Bill_GatheringBill WHERE RedWord = 0
                                        UNION ALL SELECT OrderBillNumberID FROM Bill_PreBill WHERE RedWord = 0)a
                                    inner join (SELECT a FROM F_split(@BillNumberIDs, ',')) i ON a.OrderBillNumberID = i.a
                                    inner join Bill_OrderIndex c on i.a = c.BillNumberId where c.Billtype = @BillType group by c.Billcode,c.billnumberid ", o).ToList();//关联收付款
                        if (list.Count > 0)
                        {
                            foreach (var l in list)
                            {
                                data.Add("订单【" + l.BillCode + "】已关联收付款单不允许整单中止！");
                                // List.Remove drops only the first matching element. If the caller
                                // sent the same ID twice, one copy stays in the list and counts as
                                // a survivor.
                                BillNumberIDList.Remove(l.BillNumberID);
                            }
                        }

                    }
                    // The parameter is added again so the already-stopped check below only sees
                    // orders that passed the payment check.
                    o.Add("@BillNumberIDs", string.Join(",", BillNumberIDList));
                    list = conMsg.Query<BillOrderDto>(@"SELECT a.Billcode,a.billnumberid FROM Bill_OrderIndex a
                                        inner join (SELECT a FROM F_split(@BillNumberIDs,',')) i ON a.BillNumberID=i.a 
                                         where IsStop=1 and Billtype = @BillType", o).ToList();
                    // Orders whose index row already has IsStop=1 are reported as already stopped
                    // and removed.
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("订单【" + l.BillCode + "】已是中止订单，不用再中止！");
                            BillNumberIDList.Remove(l.BillNumberID);
                        }
                    }
                    // Refreshed again so the completion check skips orders removed above and no
                    // order gets two messages.
                    o.Add("@BillNumberIDs", string.Join(",", BillNumberIDList));
                    list = conMsg.Query<BillOrderDto>(@"SELECT a.Billcode,a.billnumberid FROM Bill_OrderIndex a
                                        inner join (SELECT a FROM F_split(@BillNumberIDs,',')) i ON a.BillNumberID=i.a 
                                         where IsDone=1 and Billtype = @BillType", o).ToList();
                    // Orders marked IsDone=1 are reported as already complete and removed before
                    // the stop procedure runs.
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("订单【" + l.BillCode + "】已完成，不用再中止！");
                            BillNumberIDList.Remove(l.BillNumberID);
                        }
                    }

                    string resultmsg = string.Empty;
                    // The stop procedure runs only if at least one order survived. With an empty
                    // list no call is made and Count ends at 0.
                    if (BillNumberIDList.Count > 0)
                    {
                        var msg = new SqlDbParameters();
                        msg.Add("@BillNumberIDs", string.Join(",", BillNumberIDList));
                        msg.Add("@BillType", BillType);
                        msg.Add("@Reason", Reason);
                        msg.Add("@OperatoreId", SessionManager.EID);
                        msg.Add("@Ip", GetIP());
                        // The procedure's return value is not read. Every survivor is counted as
                        // stopped in res.Count.
                        conMsg.ExecuteReturnValueProcedure("Gp_StopOrderBill", msg);
                    }

                    //销售订单中止成功同步中止采购订单
                    if (UserConfigSetting.saleordersyncbreakbuyorder && BillNumberIDList.Count > 0 && BillType==300)
                    {
                        foreach (int BillNumberID in BillNumberIDList)
                        {
                            // These keys go into the shared parameter set. The inner loop below
                            // replaces @BillNumberID and @BillType with purchase-order values, so
                            // they are set again at the top of each outer iteration.
                            o.Add("@BillNumberID", BillNumberID);
                            o.Add("@BillType", BillType);
                            List<int> OrderBill = conMsg.Query<int>(@"SELECT id FROM Bill_OrderBill 
                                          where BillNumberID=@BillNumberID AND billtype = @billtype", o).ToList();
                            if (OrderBill.Count > 0)
                            {
                                // Finds the purchase orders that have lines whose fromBillNumberID
                                // is this sale order. Grouping gives one entry per purchase order.
                                var blist = conMsg.Query<int>(@"SELECT BillNumberID FROM Bill_OrderBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = @billtype group by BillNumberID", o).ToList();
                                foreach (int frombillnumberid in blist)
                                {
                                    o.Add("@BillNumberID", frombillnumberid);
                                    o.Add("@BillType", 301);
                                    // @ID now holds the sale order's line IDs, so the next query
                                    // can match purchase lines through FromBillID.
                                    o.Add("@ID", string.Join(",", OrderBill));
                                    // Purchase orders that are already stopped or done are
                                    // skipped. Only the existence of an open header matters here.
                                    var b = conMsg.Query<int>(@"SELECT top 1 BillNumberID FROM Bill_OrderIndex 
                                         where BillNumberID = @BillNumberID and billtype = @billtype AND IsStop!=1 and isDone!=1", o).ToList().Count;
                                    if (b > 0)
                                    {
                                        // Collects the open purchase lines that were derived from
                                        // one of this sale order's lines.
                                        var FromBillID = conMsg.Query<int>(@"SELECT id FROM Bill_OrderBill a
                                        inner join (SELECT a FROM F_split(@ID, ',')) i ON a.FromBillID = i.a 
                                         where a.BillNumberID = @BillNumberID and a.billtype = @billtype and a.IsStop!=1 and a.isDone!=1
                                        ", o).ToList();
                                        // The same payment rule is applied to the purchase order.
                                        // If it is linked to a pay, gathering or pre bill, the
                                        // loop moves to the next purchase order without stopping
                                        // any line and without adding a message.
                                        if (!UserConfigSetting.OrderIntroAllowstop)
                                        {
                                            if (conMsg.Query<int>(
                                                @"SELECT 1 FROM Bill_PayBill WHERE RedWord =0 and OrderBillNumberID  = @BillNumberID
				                    UNION ALL SELECT 1 FROM Bill_GatheringBill WHERE RedWord =0 and OrderBillNumberID  = @BillNumberID
				                    UNION ALL SELECT 1 FROM Bill_PreBill WHERE RedWord =0 and OrderBillNumberID = @BillNumberID", o).FirstOrDefault() > 0)
                                            {
                                                continue;//关联收付款
                                            }
                                        }

                                        // @ID is replaced with the purchase line IDs, so the
                                        // already-stopped filter below works on purchase lines,
                                        // not sale lines.
                                        o.Add("@ID", string.Join(",", FromBillID));
                                        var FromBillNoStop = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_OrderBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.IsStop=1", o).ToList();
                                        if (FromBillNoStop.Count > 0)
                                        {
                                            foreach (var l in FromBillNoStop)
                                            {
                                                FromBillID.Remove(l.ID);
                                            }
                                        }
                                        // The detail stop runs only when at least one purchase
                                        // line remains. It reuses the sale order's reason,
                                        // operator and client address.
                                        if (FromBillID.Count > 0)
                                        {
                                            var psubmit = new SqlDbParameters();
                                            psubmit.Add("@BillNumberID", frombillnumberid);
                                            psubmit.Add("@ID", string.Join(",", FromBillID));
                                            psubmit.Add("@BillType", 301);
                                            psubmit.Add("@Reason", Reason);
                                            psubmit.Add("@OperatoreId", SessionManager.EID);
                                            psubmit.Add("@Ip", GetIP());
                                            string resultstr = string.Empty;
                                            conMsg.ExecuteReturnValueProcedure("Gp_StopOrderBillDetails", psubmit);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //中止关联的请购订单
                    if (UserConfigSetting.saleordersyncbreakrequestbill && BillNumberIDList.Count > 0 && BillType == 300)
                    {
                        foreach (int BillNumberID in BillNumberIDList)
                        {
                            o.Add("@BillNumberID", BillNumberID);
                            // @BillType is set back to 300, because the purchase cascade may have
                            // left 301 in the shared set.
                            o.Add("@BillType", 300);
                            var OrderBill = conMsg.Query<int>(@"SELECT id FROM Bill_OrderBill 
                                          where BillNumberID=@BillNumberID AND billtype = @billtype", o).ToList();
                            if (OrderBill.Count > 0)
                            {
                                var blist = conMsg.Query<int>(@"SELECT BillNumberID FROM Bill_BuyRequestBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = @billtype group by BillNumberID", o).ToList();
                                foreach (int frombillnumberid in blist)
                                {
                                    o.Add("@BillNumberID", frombillnumberid);
                                    o.Add("@BillType", 204);
                                    o.Add("@ID", string.Join(",", OrderBill));
                                    // Request bills whose index row is stopped or has Isbuy=1 are
                                    // skipped.
                                    var b = conMsg.Query<int>(@"SELECT top 1 BillNumberID FROM Bill_RequestIndex 
                                          where BillNumberID=@BillNumberID AND Billtype = @billtype and IsStop !=1 and Isbuy !=1", o).ToList().Count;
                                    if (b > 0)
                                    {
                                        // Each request line ID is aliased as BillNumberID but read
                                        // as a plain int, so the alias has no effect on the list.
                                        var frombillids = conMsg.Query<int>(@"SELECT a.id BillNumberID FROM Bill_BuyRequestBill a 
                                            inner join (SELECT a FROM F_split(@ID, ',')) i ON a.FromBillID = i.a
                                          where a.BillNumberID=@BillNumberID AND a.Billtype = @billtype and IsStop !=1 and Isbuy !=1", o).ToList();
                                        if (frombillids.Count > 0)
                                        {
                                            o.Add("@ID", string.Join(",", frombillids));
                                            var fromnobillstop = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_BuyRequestBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.IsStop=1", o).ToList();
                                            if (fromnobillstop.Count > 0)
                                            {
                                                foreach (var l in fromnobillstop)
                                                    frombillids.Remove(l.ID);
                                            }
                                            o.Add("@ID", string.Join(",", frombillids));
                                            // Lines already fully reached are dropped: qty <=
                                            // ReachQty - BackQty. For example, qty 10, ReachQty 12
                                            // and BackQty 2 give 10 <= 10, so the line is excluded
                                            // from the stop.
                                            var fromnobills = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_BuyRequestBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.qty <= a.ReachQty-a.BackQty", o).ToList();
                                            if (fromnobills.Count > 0)
                                            {
                                                foreach (var l in fromnobills)
                                                    frombillids.Remove(l.ID);
                                            }
                                            if (frombillids.Count > 0)
                                            {
                                                var psubmit = new SqlDbParameters();
                                                psubmit.Add("@BillNumberID", frombillnumberid);
                                                psubmit.Add("@ID", string.Join(",", frombillids));
                                                psubmit.Add("@BillType", 204);
                                                psubmit.Add("@Reason", Reason);
                                                psubmit.Add("@OperatoreId", SessionManager.EID);
                                                psubmit.Add("@Ip", GetIP());
                                                string resultstr = string.Empty;
                                                conMsg.ExecuteReturnValueProcedure("Gp_StopRequestBillDetails", psubmit);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Count and ErrorCount describe only the whole-order stop. Cascaded purchase
                    // or request lines are not reflected in either number or in data.
                    res.data = data;
                    res.Count = BillNumberIDList.Count;
                    res.ErrorCount = count - BillNumberIDList.Count;
                    return res;
                }
                catch (Exception ex)
                {
                    // On any exception, Success becomes false and the message is returned. data,
                    // Count and ErrorCount are left unset, even if some procedures had already
                    // run.
                    res.Success = false;
                    res.Message = ex.Message;
                    return res;
                }
            }
        }

        /// <summary>
        /// 批量解除中止订单
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOrderResult FreeStopBill(List<int> BillNumberIDList, int BillType)
        {
            // Mirrors StopBill, but with fewer checks. Only orders that are not currently stopped
            // are rejected, and the payment and completion rules do not apply to releasing.
            var res = new BillOrderResult
            {
                Success = true
            };
            int count = BillNumberIDList.Count;
            List<string> data = new List<string>();
            using (var conMsg = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var o = new SqlDbParameters();
                    o.Add("@BillNumberIDs", string.Join(",", BillNumberIDList));
                    o.Add("@BillType",BillType);
                    // Orders whose index has IsStop=0 are reported as not stopped and removed from
                    // the caller's list before the release procedure runs.
                    var list = conMsg.Query<BillOrderDto>(@"SELECT a.Billcode,a.billnumberid FROM Bill_OrderIndex a
                                    inner join (SELECT a FROM F_split(@BillNumberIDs, ',')) i ON a.BillNumberID = i.a
                                    where a.Billtype = @BillType and IsStop=0", o).ToList();
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("订单【" + l.BillCode + "】已经是非中止订单，无法解除中止！");
                            BillNumberIDList.Remove(l.BillNumberID);
                        }
                    }

                    string resultmsg = string.Empty;
                    // Gp_FreeStopOrderBill runs once for the whole remaining list. When every ID
                    // was rejected, no call is made.
                    if (BillNumberIDList.Count > 0)
                    {
                        var msg = new SqlDbParameters();
                        msg.Add("@BillNumberIDs", string.Join(",", BillNumberIDList));
                        msg.Add("@BillType", BillType);
                        msg.Add("@OperatoreId", SessionManager.EID);
                        msg.Add("@Ip", GetIP());
                        conMsg.ExecuteReturnValueProcedure("Gp_FreeStopOrderBill", msg);
                    }

                    //销售订单解除中止成功同步解除中止采购订单
                    if (UserConfigSetting.saleordersyncbreakbuyorder && BillNumberIDList.Count > 0 && BillType == 300)
                    {
                        foreach (int BillNumberID in BillNumberIDList)
                        {
                            o.Add("@BillNumberID", BillNumberID);
                            o.Add("@BillType", BillType);
                            var OrderBill = conMsg.Query<int>(@"SELECT id FROM Bill_OrderBill 
                                          where BillNumberID=@BillNumberID AND billtype = @billtype", o).ToList();
                            if (OrderBill.Count > 0)
                            {
                                var blist = conMsg.Query<int>(@"SELECT BillNumberID FROM Bill_OrderBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = @billtype group by BillNumberID", o).ToList();
                                foreach (int frombillnumberid in blist)
                                {
                                    o.Add("@BillNumberID", frombillnumberid);
                                    o.Add("@BillType", 301);
                                    o.Add("@ID", string.Join(",", OrderBill));
                                    // This check reads Bill_Orderbill lines, not the order index:
                                    // a purchase order qualifies if any of its lines is stopped,
                                    // even when the header is not.
                                    var b = conMsg.Query<int>(@"SELECT top 1 BillNumberID FROM Bill_Orderbill 
                                         where BillNumberID = @BillNumberID and billtype = @billtype AND IsStop = 1", o).ToList().Count;
                                    if (b > 0)
                                    {
                                        // Selects the stopped purchase lines whose FromBillID is
                                        // one of the released sale order's lines. Only those lines
                                        // are released.
                                        var FromBillID = conMsg.Query<int>(@"SELECT id FROM Bill_OrderBill a
                                        inner join (SELECT a FROM F_split(@ID, ',')) i ON a.FromBillID = i.a 
                                         where a.BillNumberID = @BillNumberID and a.billtype = @billtype and a.IsStop=1 
                                        ", o).ToList();

                                        if (FromBillID.Count > 0)
                                        {
                                            var psubmit = new SqlDbParameters();
                                            psubmit.Add("@BillNumberID", frombillnumberid);
                                            psubmit.Add("@ID", string.Join(",", FromBillID));
                                            psubmit.Add("@BillType", 301);
                                            psubmit.Add("@OperatoreId", SessionManager.EID);
                                            psubmit.Add("@Ip", GetIP());
                                            // Releases the purchase lines as type 301. No reason
                                            // is passed because the release procedures take none.
                                            conMsg.ExecuteReturnValueProcedure("Gp_FreeStopOrderBillDetails", psubmit);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //解除中止关联的请购订单
                    if (UserConfigSetting.saleordersyncbreakrequestbill && BillNumberIDList.Count > 0 && BillType == 300)
                    {
                        foreach (int BillNumberID in BillNumberIDList)
                        {
                            o.Add("@BillNumberID", BillNumberID);
                            o.Add("@BillType", 300);
                            var OrderBill = conMsg.Query<int>(@"SELECT id FROM Bill_OrderBill 
                                          where BillNumberID=@BillNumberID AND billtype = @billtype", o).ToList();
                            if (OrderBill.Count > 0)
                            {
                                var blist = conMsg.Query<int>(@"SELECT BillNumberID FROM Bill_BuyRequestBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = @billtype group by BillNumberID", o).ToList();
                                foreach (int frombillnumberid in blist)
                                {
                                    o.Add("@BillNumberID", frombillnumberid);
                                    o.Add("@BillType", 204);
                                    o.Add("@ID", string.Join(",", OrderBill));
                                    // This checks Bill_BuyRequestBill lines for IsStop=1, whereas
                                    // StopBill checks the Bill_RequestIndex header.
                                    var b = conMsg.Query<int>(@"SELECT top 1 BillNumberID FROM Bill_BuyRequestBill 
                                          where BillNumberID=@BillNumberID AND Billtype = @billtype and IsStop =1", o).ToList().Count;
                                    if (b > 0)
                                    {
                                        var frombillids = conMsg.Query<int>(@"SELECT a.id FROM Bill_BuyRequestBill a 
                                            inner join (SELECT a FROM F_split(@ID, ',')) i ON a.FromBillID = i.a
                                          where a.BillNumberID=@BillNumberID AND a.Billtype = @billtype and IsStop =1 ", o).ToList();
                                        if (frombillids.Count > 0)
                                        {
                                            var psubmit = new SqlDbParameters();
                                            psubmit.Add("@BillNumberID", frombillnumberid);
                                            psubmit.Add("@ID", string.Join(",", frombillids));
                                            psubmit.Add("@BillType", 204);
                                            psubmit.Add("@OperatoreId", SessionManager.EID);
                                            psubmit.Add("@Ip", GetIP());
                                            string resultstr = string.Empty;
                                            conMsg.ExecuteReturnValueProcedure("Gp_FreeStopRequestBillDetails", psubmit);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Count is the number of orders sent to the release procedure, and ErrorCount
                    // is the number rejected as not stopped.
                    res.data = data;
                    res.Count = BillNumberIDList.Count;
                    res.ErrorCount = count - BillNumberIDList.Count;
                    return res;
                }
                catch (Exception ex)
                {
                    res.Success = false;
                    res.Message = ex.Message;
                    return res;
                }
            }
        }

        /// <summary>
        /// 批量中止订单明细
        /// </summary>
        /// <param name="BillType"></param>
        /// <param name="BillNumberID"></param>
        /// <param name="IDList"></param>
        /// <param name="Reason"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOrderResult StopDetails(int BillType,long BillNumberID, List<int> IDList, string Reason)
        {
            // Stops chosen lines of a single order. The whole-order checks return early, while
            // line checks drop individual IDs from IDList, which belongs to the caller.
            var res = new BillOrderResult
            {
                Success = true
            };
            // The line count is taken before filtering. At the end, ErrorCount is this count minus
            // the lines actually sent to the procedure.
            int count = IDList.Count;
            List<string> data = new List<string>();
            using (var conMsg = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var o = new SqlDbParameters();
                    o.Add("@BillNumberID", BillNumberID);
                    o.Add("@ID", string.Join(",", IDList));
                    o.Add("@BillType",BillType);
                    // If the whole order is already stopped, the method returns at once with Count
                    // 0 and ErrorCount 1, however many lines were requested.
                    var list = conMsg.Query<BillOrderDto>(@"SELECT Billcode,billnumberid FROM Bill_OrderIndex 
                                         WHERE BillNumberID = @BillNumberID AND Billtype=@Billtype AND IsStop=1", o).ToList();
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("订单【" + l.BillCode + "】已是中止订单，不用再中止！");
                        }

                        res.data = data;
                        res.Count = 0;
                        res.ErrorCount = 1;
                        return res;
                    }
                    // A completed order is refused the same way, with ErrorCount 1 rather than the
                    // number of lines.
                    list = conMsg.Query<BillOrderDto>(@"SELECT Billcode,billnumberid FROM Bill_OrderIndex 
                                         WHERE BillNumberID = @BillNumberID AND Billtype=@Billtype AND IsDone=1", o).ToList();//该单据已完成
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("订单【" + l.BillCode + "】是已完成订单，不能中止！");
                        }

                        res.data = data;
                        res.Count = 0;
                        res.ErrorCount = 1;
                        return res;
                    }
                    
                    // Lines already stopped are reported by product name and dropped, so they are
                    // not stopped twice.
                    list = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName   FROM Bill_OrderBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.IsStop=1", o).ToList();
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("商品【" + l.FullName + "】已中止明细！");
                            IDList.Remove(l.ID);
                        }
                    }

                    // The parameter is refreshed so the completion check only looks at lines still
                    // in the list.
                    o.Add("@ID", string.Join(",", IDList));
                    // Fully reached lines (qty <= ReachQty - backqty) are reported and dropped.
                    // Only lines with outstanding quantity can be stopped.
                    list = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_OrderBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.qty<=a.ReachQty-a.backqty", o).ToList();
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("商品【" + l.FullName + "】已完成，不能中止！");
                            IDList.Remove(l.ID);
                        }
                    }

                    o.Add("@ID", string.Join(",", IDList));
                    // When OrderIntroAllowstop is off, a payment link on the whole order refuses
                    // every line. This check runs after the line filters, so the returned data
                    // also includes their messages, while Count is still 0 and ErrorCount is 1.
                    if (!UserConfigSetting.OrderIntroAllowstop)
                    {
                        if (conMsg.ExecuteScalar<int>(@"SELECT 1 FROM Bill_PayBill WHERE RedWord =0 and OrderBillNumberID  = @BillNumberID
				UNION ALL SELECT 1 FROM Bill_GatheringBill WHERE RedWord =0 and OrderBillNumberID  = @BillNumberID
				UNION ALL SELECT 1 FROM Bill_PreBill WHERE RedWord =0 and OrderBillNumberID = @BillNumberID", o) > 0)
                        {
                            data.Add("该明细单据的整单已关联收付款单不允许中止！");
                            res.data = data;
                            res.Count = 0;
                            res.ErrorCount = 1;
                            return res;
                        }
                    }
                    // The procedure gets the narrowed line list for this order together with the
                    // reason, operator and client address.
                    if (IDList.Count > 0)
                    {
                        var p = new SqlDbParameters();
                        p.Add("@BillNumberID", BillNumberID);
                        p.Add("@ID", string.Join(",", IDList));
                        p.Add("@BillType",BillType);
                        p.Add("@Reason", Reason);
                        p.Add("@OperatoreId", SessionManager.EID);
                        p.Add("@Ip", GetIP());

                        string resultmsg = string.Empty;
                        conMsg.ExecuteReturnValueProcedure("Gp_StopOrderBillDetails", p);
                    }

                    //销售订单中止成功同步中止采购订单
                    if (UserConfigSetting.saleordersyncbreakbuyorder && IDList.Count > 0 && BillType == 300)
                    {
                        var blist = conMsg.Query<int>(@"SELECT BillNumberID FROM Bill_OrderBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = @billtype group by BillNumberID", o).ToList();//获取对应采购订单
                        foreach (int frombillnumberid in blist)
                        {
                            o.Add("@BillNumberID", frombillnumberid);
                            o.Add("@BillType", 301);
                            // @ID is reset to the stopped sale lines, because inside the loop it
                            // is later replaced with purchase line IDs.
                            o.Add("@ID", string.Join(",", IDList));
                            var b = conMsg.Query<int>(@"SELECT top 1 BillNumberID FROM Bill_OrderIndex 
                                         where BillNumberID = @BillNumberID and billtype = @billtype AND IsStop!=1 and isDone!=1", o).ToList().Count;
                            if (b > 0)
                            {
                                var FromBillID = conMsg.Query<int>(@"SELECT id FROM Bill_OrderBill a
                                        inner join (SELECT a FROM F_split(@ID, ',')) i ON a.FromBillID = i.a 
                                         where a.BillNumberID = @BillNumberID and a.billtype = @billtype and a.IsStop!=1 and a.isDone!=1
                                        ", o).ToList();
                                // A purchase order linked to payments is skipped silently,
                                // matching the rule in StopBill.
                                if (!UserConfigSetting.OrderIntroAllowstop)
                                {
                                    int paidCount = conMsg.Query<int>(
                                        @"SELECT 1 FROM Bill_PayBill WHERE RedWord =0 and OrderBillNumberID  = @BillNumberID
				                    UNION ALL SELECT 1 FROM Bill_GatheringBill WHERE RedWord =0 and OrderBillNumberID  = @BillNumberID
				                    UNION ALL SELECT 1 FROM Bill_PreBill WHERE RedWord =0 and OrderBillNumberID = @BillNumberID", o).FirstOrDefault();
                                    if (paidCount > 0)
                                    {
                                        continue;//关联收付款
                                    }
                                }

                                o.Add("@ID", string.Join(",", FromBillID));
                                var FromBillNoStop = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_OrderBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.IsStop=1", o).ToList();
                                if (FromBillNoStop.Count > 0)
                                {
                                    foreach (var l in FromBillNoStop)
                                    {
                                        FromBillID.Remove(l.ID);
                                    }
                                }
                                if (FromBillID.Count > 0)
                                {
                                    var p = new SqlDbParameters();
                                    p.Add("@BillNumberID", frombillnumberid);
                                    p.Add("@ID", string.Join(",", FromBillID));
                                    p.Add("@BillType", 301);
                                    p.Add("@Reason", Reason);
                                    p.Add("@OperatoreId", SessionManager.EID);
                                    p.Add("@Ip", GetIP());
                                    string resultstr = string.Empty;
                                    // Stops only the purchase lines derived from the stopped sale
                                    // lines, not the whole purchase order.
                                    conMsg.ExecuteReturnValueProcedure("Gp_StopOrderBillDetails", p);
                                }
                            }
                        }
                    }
                    //中止关联的请购订单
                    if (UserConfigSetting.saleordersyncbreakrequestbill && IDList.Count > 0 && BillType == 300)
                    {
                        o.Add("@BillNumberID", BillNumberID);
                        o.Add("@BillType", BillType);
                        var blist = conMsg.Query<int>(@"SELECT BillNumberID FROM Bill_BuyRequestBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = @billtype group by BillNumberID", o).ToList();
                        foreach (int frombillnumberid in blist)
                        {
                            o.Add("@BillNumberID", frombillnumberid);
                            o.Add("@BillType", 204);
                            o.Add("@ID", string.Join(",", IDList));
                            // Only request bills whose header is neither stopped nor marked Isbuy
                            // are processed.
                            var fromblist = conMsg.Query<int>(@"SELECT top 1 BillNumberID FROM Bill_RequestIndex 
                                          where BillNumberID=@BillNumberID AND Billtype = @billtype and IsStop !=1 and Isbuy !=1", o).ToList();
                            if (fromblist.Count > 0)
                            {
                                var frombillids = conMsg.Query<int>(@"SELECT a.id BillNumberID FROM Bill_BuyRequestBill a 
                                            inner join (SELECT a FROM F_split(@ID, ',')) i ON a.FromBillID = i.a
                                          where a.BillNumberID=@BillNumberID AND a.Billtype = @billtype and IsStop !=1 and Isbuy !=1", o).ToList();
                                if (frombillids.Count > 0)
                                {
                                    o.Add("@ID", string.Join(",", frombillids));
                                    var fromnobillstop = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_BuyRequestBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.IsStop=1", o).ToList();
                                    if (fromnobillstop.Count > 0)
                                    {
                                        foreach (var l in fromnobillstop)
                                            frombillids.Remove(l.ID);
                                    }
                                    o.Add("@ID", string.Join(",", frombillids));
                                    // Fully reached request lines are excluded by the same qty <=
                                    // ReachQty - BackQty rule used for order lines.
                                    var fromnobills = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_BuyRequestBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.BillNumberID = @BillNumberID  AND a.qty <= a.ReachQty-a.BackQty", o).ToList();
                                    if (fromnobills.Count > 0)
                                    {
                                        foreach (var l in fromnobills)
                                            frombillids.Remove(l.ID);
                                    }
                                    if (frombillids.Count > 0)
                                    {
                                        var p = new SqlDbParameters();
                                        p.Add("@BillNumberID", frombillnumberid);
                                        p.Add("@ID", string.Join(",", frombillids));
                                        p.Add("@BillType", 204);
                                        p.Add("@Reason", Reason);
                                        p.Add("@OperatoreId", SessionManager.EID);
                                        p.Add("@Ip", GetIP());
                                        string resultstr = string.Empty;
                                        conMsg.ExecuteReturnValueProcedure("Gp_StopRequestBillDetails", p);
                                    }
                                }
                            }
                        }
                    }
                    // Count is the number of lines sent to the stop procedure. Lines stopped by
                    // the cascades are not counted.
                    res.data = data;
                    res.Count = IDList.Count;
                    res.ErrorCount = count - IDList.Count;
                    return res;
                }
                catch (Exception ex)
                {
                    res.Success = false;
                    res.Message = ex.Message;
                    return res;
                }
            }
        }



        /// <summary>
        /// 批量解除中止订单明细
        /// </summary>
        /// <param name="BillType"></param>
        /// <param name="BillNumberID"></param>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOrderResult FreeStopBillDetails(int BillType, long BillNumberID, List<int> IDList)
        {
            // Releases chosen lines of a single order. There are no whole-order checks here: only
            // lines that are not stopped are rejected.
            var res = new BillOrderResult
            {
                Success = true
            };
            int count = IDList.Count;
            List<string> data = new List<string>();
            using (var conMsg = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var o = new SqlDbParameters();
                    o.Add("@BillNumberID", BillNumberID);
                    o.Add("@ID", string.Join(",", IDList));
                    o.Add("@BillType", BillType);
                    // Lines with IsStop=0 are reported by product name and dropped from the
                    // caller's list.
                    var list = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName   FROM Bill_OrderBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE BillNumberID = @BillNumberID  AND IsStop=0", o).ToList();
                    if (list.Count > 0)
                    {
                        foreach (var l in list)
                        {
                            data.Add("商品【" + l.FullName + "】已是非中止的明细，无法解除中止！");
                            IDList.Remove(l.ID);
                        }
                    }

                    // The shared set is passed to the procedure itself, so it carries
                    // BillNumberID, the refreshed ID list, BillType, and the operator and IP added
                    // here.
                    if (IDList.Count > 0)
                    {
                        o.Add("@ID", string.Join(",", IDList));
                        o.Add("@OperatoreId", SessionManager.EID);
                        o.Add("@Ip", GetIP());
                        string resultmsg = string.Empty;
                        conMsg.ExecuteReturnValueProcedure("Gp_FreeStopOrderBillDetails", o);
                    }

                    //销售订单解除中止成功同步解除中止采购订单
                    if (UserConfigSetting.saleordersyncbreakbuyorder && BillType == 300 && IDList.Count > 0)
                    {
                        // Still holding the sale order's ID and type, the shared set finds the
                        // purchase orders derived from it. Each row maps to BillOrderDto, and only
                        // BillNumberID is read.
                        list = conMsg.Query<BillOrderDto>(@"SELECT BillNumberID FROM Bill_OrderBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = @billtype group by BillNumberID", o).ToList();//销售订单关联的采购订单
                        foreach (var blist in list)
                        {
                            o.Add("@BillNumberID", blist.BillNumberID);
                            o.Add("@BillType", 301);
                            o.Add("@ID", string.Join(",", IDList));
                            // Maps the released sale lines to their purchase counterparts through
                            // frombillid, within one purchase order.
                            var frombillids = conMsg.Query<int>(@"SELECT a.ID FROM Bill_OrderBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.frombillid = i.a
                                                                WHERE a.BillNumberID=@BillNumberID and a.billtype=@BillType ", o).ToList();//销售订单和采购订单明细对应关系
                            o.Add("@ID", string.Join(",", frombillids));

                            // Drops the purchase lines that are not stopped. This filter uses only
                            // line IDs and type 301, not the purchase order ID.
                            var FromBillNoStop = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName   FROM Bill_OrderBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.billtype=301 and a.IsStop=0", o).ToList();
                            if (FromBillNoStop.Count > 0)
                            {
                                foreach (var l in FromBillNoStop)
                                {
                                    frombillids.Remove(l.ID);
                                }
                            }
                            if (frombillids.Count > 0)
                            {
                                var p = new SqlDbParameters();
                                p.Add("@BillNumberID", blist.BillNumberID);
                                p.Add("@ID", string.Join(",", frombillids));
                                p.Add("@BillType", 301);
                                p.Add("@OperatoreId", SessionManager.EID);
                                p.Add("@Ip", GetIP());
                                string resultstr = string.Empty;
                                conMsg.ExecuteReturnValueProcedure("Gp_FreeStopOrderBillDetails", p);
                            }

                        }
                    }
                    //解除中止关联的请购订单
                    if (UserConfigSetting.saleordersyncbreakrequestbill && BillType == 300 && IDList.Count > 0)
                    {
                        // The sale order's ID is written back into the shared set, since the
                        // purchase loop may have replaced it.
                        o.Add("@BillNumberID", BillNumberID);
                        var blist = conMsg.Query<int>(@"SELECT BillNumberID FROM Bill_BuyRequestBill 
                                          where fromBillNumberID=@BillNumberID AND frombilltype = 300 group by BillNumberID", o).ToList();
                        foreach (int frombillnumberid in blist)
                        {
                            o.Add("@BillNumberID", frombillnumberid);
                            o.Add("@ID", string.Join(",", IDList));
                            var frombillids = conMsg.Query<int>(@"SELECT a.ID FROM Bill_BuyRequestBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.frombillid = i.a
                                                                WHERE a.billnumberid = @BillNumberID and  a.frombilltype=300 ", o).ToList();
                            o.Add("@ID", string.Join(",", frombillids));
                            // Request lines that are not stopped are removed, so only stopped
                            // lines reach the release procedure.
                            var fromnobillstop = conMsg.Query<BillOrderDto>(@"SELECT a.ID,p.FullName FROM Bill_BuyRequestBill a inner join 
                                                                (SELECT a FROM F_split(@ID, ',')) i ON a.id = i.a
                                                                inner join Bas_PType p on a.PID =p.PID
                                                                WHERE a.billtype=204 and a.IsStop=0", o).ToList();
                            if (fromnobillstop.Count > 0)
                            {
                                foreach (var l in fromnobillstop)
                                    frombillids.Remove(l.ID);
                            }
                            if (frombillids.Count > 0)
                            {
                                var p = new SqlDbParameters();
                                p.Add("@BillNumberID", frombillnumberid);
                                p.Add("@ID", string.Join(",", frombillids));
                                p.Add("@BillType", 204);
                                p.Add("@OperatoreId", SessionManager.EID);
                                p.Add("@Ip", GetIP());
                                string resultstr = string.Empty;
                                conMsg.ExecuteReturnValueProcedure("Gp_FreeStopRequestBillDetails", p);
                            }
                        }
                    }
                    // The counts cover only the lines released on this order. Cascaded lines are
                    // not included.
                    res.data = data;
                    res.Count = IDList.Count;
                    res.ErrorCount = count - IDList.Count;
                    return res;
                }
                catch (Exception ex)
                {
                    res.Success = false;
                    res.Message = ex.Message;
                    return res;
                }
            }
        }

        /// <summary>
        /// 删除订单
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billType"></param>
        /// <param name="billcode"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOutput DeleteOrderBill(long billNumberId, int billType, string billcode)
        {
            // result holds the delete procedure's return code. A code outside the handled values
            // leaves output as constructed.
            int result = 0;
            BillOutput output = new BillOutput();
            //检索单据是否已经被删除
            if (!IsExist(billNumberId, billType))
            {
                // A missing order is reported with Result true, so the client treats an
                // already-deleted bill as done rather than as a failure.
                output.Result = true;
                output.Message = "单据不存在或已被删除，请再次确认！";
                return output;
            }
            // Sale orders go through a chain of reference checks, and the first reference found
            // refuses the delete with a message naming the referencing bill. Nothing has been
            // written at this point.
            if (billType == 300)
            {
                // CheckBillIsRefer counts the purchase lines that take this order as
                // FromBillNumberID. GetBillCode then names one such purchase order for the
                // message.
                if (CheckBillIsRefer(billNumberId, billType) > 0)
                {
                    output.Result = false;
                    output.Message = "单据编号为【" + billcode + "】销售订单已经被单据编号为【" + GetBillCode(billNumberId) + "】采购订单引用，\n不能删除，如需删除请先删除对应的采购订单！";
                    return output;
                }
                // Allot-request references come next. An empty or null code means none exist.
                var allotbillcode = GetAllotBillCode(billNumberId);
                if (!string.IsNullOrEmpty(allotbillcode))
                {
                    output.Result = false;
                    output.Message = "单据编号为【" + billcode + "】的销售订单已经被单据编号为【" + allotbillcode + "】调拨申请单引用，\n不能删除，如需删除请先删除对应的调拨申请单！";
                    return output;
                }

                // MRP and manufacturing references are checked only when ProdcutClassify is "1" or
                // "999"; other editions skip both lookups.
                if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                {
                    var mrpbillcode = GetMrpBillCode(billNumberId);
                    if (!string.IsNullOrEmpty(mrpbillcode))
                    {
                        output.Result = false;
                        output.Message = "单据编号为【" + billcode + "】的销售订单已经被单据编号为【" + mrpbillcode + "】的MRP引用，\n不能删除，如需删除请先删除对应的MRP！";
                        return output;
                    }
                    //生产版多了生产任务单、委外加工任务单的引用判断
                    var manubillcode = GetManufactureBillCode(billNumberId);
                    // GetManufactureBillCode reports a reference through its Code. The returned
                    // Msg fragment is inserted into the refusal text.
                    if (manubillcode.Code == "ERROR")
                    {
                        output.Result = false;
                        output.Message = "单据编号为【" + billcode + "】的销售订单已经" + manubillcode.Msg + "，\n不能删除，如需删除请先删除对应的单据！";
                        return output;
                    }
                }

                // Purchase receipts derived directly, or through the MRP relation table, also
                // block the delete.
                var buybillcode = GetBuyBillCode(billNumberId);
                if (!string.IsNullOrWhiteSpace(buybillcode))
                {
                    output.Result = false;
                    output.Message = "单据编号为【" + billcode + "】销售订单已经被单据编号为【" + buybillcode + "】采购入库单引用，\n不能删除，如需删除请先删除对应的采购入库单！";
                    return output;
                }
            }

            // Purchase orders with write-back rows in Bill_OrderWriteBack are refused, and the
            // message names an inspection-send bill taken from GetPQBillCode.
            if (billType == 301)
            {
                var quacode = CheckBillIsPQRefer(billNumberId, billType);
                if (quacode > 0)
                {
                    output.Result = false;
                    output.Message = "单据编号为【" + billcode + "】采购订单已经被单据编号【" + GetPQBillCode(billNumberId) + "】的采购送检单引用，\n不能删除，如需删除请先删除对应的采购送检单！";
                    return output;
                }
            }

            // From here on, every step uses one connection and passes conn.Transaction, so the
            // write-backs, the capture and the delete run on the same context.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    //订单对应的单据回写
                    DeleteOrderBeforeDataHandle(billNumberId, billType, conn);
                    // This read runs before Gp_DelOrderBill, while the order's lines still carry
                    // their FromBillID links. Those captured rows are what the sale-order state
                    // refresh below needs.
                    var dtFromSaleid = GetDelBeforeFromSaleID(conn, billNumberId.ToString(), billType);
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberID", billNumberId);
                    p.Add("@BillType", billType);
                    p.Add("@OperatoreId", SessionManager.EID);
                    p.Add("@Ip", GetIP());
                    // The procedure's return code decides the outcome: 0 is success, and -1 to -5
                    // are specific refusals mapped to messages below.
                    result = conn.ExecuteReturnValueProcedure("Gp_DelOrderBill", p, conn.Transaction);

                    //更新采购订单反写的销售订单未完成金额
                    if (dtFromSaleid != null && dtFromSaleid.Rows.Count > 0)
                    {
                        // The captured sale rows are sent as the @saleDetails table parameter.
                        // This refresh runs before the return code is inspected, so it happens for
                        // every code.
                        var p2 = new SqlDbParameters();
                        p2.Add("@saleDetails", dtFromSaleid);
                        conn.Execute("Gp_BuyOrderWithUpdateSaleOrderState", p2, conn.Transaction, null, System.Data.CommandType.StoredProcedure);
                    }
                    // Each negative code from the procedure has its own message: -1 payment links,
                    // -2 completed, -3 partly delivered, -4 downstream request bills, -5
                    // downstream purchase receipts.
                    if (result == -1)
                    {
                        output.Result = false;
                        output.Message = "订单已关联收付款单不允许删除！";
                        return output;
                    }
                    if (result == -2)
                    {
                        output.Result = false;
                        output.Message = "已完成订单不允许删除！";
                        return output;
                    }
                    if (result == -3)
                    {
                        output.Result = false;
                        output.Message = "未完成,但是已有发货数量,不允许删除！";
                        return output;
                    }
                    if (result == -4)
                    {
                        output.Result = false;
                        output.Message = "存在下游请购单据，不允许删除！";
                        return output;
                    }
                    if (result == -5)
                    {
                        output.Result = false;
                        output.Message = "存在下游采购入库单，不允许删除！";
                        return output;
                    }
                    // Only 0 is a success. Any unlisted code falls through to the final return
                    // with Result and Message left at their defaults.
                    if (result == 0)
                    {
                        output.Result = true;
                        output.Message = "单据删除成功！";
                        return output;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions become a failed output with the exception text appended to a
                    // fixed prefix.
                    output.Result = false;
                    output.Message = "删除操作失败！" + ex.Message;
                    return output;
                }
            }
            return output;
        }

        /// <summary>
        /// 批量删除订单
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <param name="errorCount"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOutput DeleteBill(List<int> BillNumberIDList, int errorCount, int BillType)
        {
            // Unlike DeleteOrderBill, the batch path runs no reference checks. It relies on
            // Gp_BatchDelOrderBill to decide which bills it deletes.
            int result = 0;
            BillOutput output = new BillOutput();
            // The comma-joined list feeds both the capture query and the procedure. An empty list
            // gives an empty string.
            string Ids = String.Join(",", BillNumberIDList);
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    //订单对应的单据回写
                    foreach (int billNumberId in BillNumberIDList)
                    {
                        // Write-backs run one order at a time on the shared connection before the
                        // batch procedure removes anything.
                        DeleteOrderBeforeDataHandle(billNumberId, BillType, conn);
                    }
                    // The upstream sale lines are captured before the batch delete for the same
                    // reason as in DeleteOrderBill.
                    var dtFromSaleid = GetDelBeforeFromSaleID(conn, Ids, BillType);//获取采购订单反写销售数据
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", Ids);
                    p.Add("@BillType", BillType);
                    p.Add("@OperateEID", SessionManager.EID);
                    p.Add("@IP", GetIP());
                    // Each row the procedure returns is counted as one deleted bill. The rows must
                    // carry BillNumberID and ImportType for the push loop below.
                    DataTable data = conn.QueryDataTable("Gp_BatchDelOrderBill", p, commandType: System.Data.CommandType.StoredProcedure);
                    result = data.Rows.Count;
                    //更新采购订单反写的销售订单未完成金额
                    if (dtFromSaleid != null && dtFromSaleid.Rows.Count > 0)
                    {
                        var p2 = new SqlDbParameters();
                        p2.Add("@saleDetails", dtFromSaleid);
                        conn.Execute("Gp_BuyOrderWithUpdateSaleOrderState", p2, conn.Transaction, null, System.Data.CommandType.StoredProcedure);
                    }
                    
                    if (result > 0)
                    {
                        // Push notices are sent only for sale orders and only when isallchannel is
                        // set. One delete notice goes out per returned row with a positive ID.
                        if (UserConfigSetting.isallchannel && BillType == 300)
                        {
                            var pushmsg = new SendPostMessage();
                            foreach (DataRow dr in data.Rows)
                            {
                                int Id = Convert.ToInt32(dr["BillNumberID"].ToString());
                                // Source is 0 when the row's ImportType equals Append and 1 for
                                // any other import type.
                                int Source = (Convert.ToInt32(dr["ImportType"].ToString()) == (int)ImportTypeEnum.Append) ? 0 : 1;
                                if (Id > 0)
                                {
                                    pushmsg.QQDSendMessage((int)Id, "draft", "delete", BillType, 0, Source);
                                }
                            }
                        }
                        output.Result = true;
                        // The total includes the errorCount the caller passes in. For example, 4
                        // IDs with errorCount 1 and 3 rows returned report 5 total, 3 succeeded
                        // and 2 failed.
                        output.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据,失败{2}张单据！", (BillNumberIDList.Count+errorCount), result, (BillNumberIDList.Count+errorCount) - result);
                    }
                    else
                    {
                        // Zero deleted rows gives the same summary with Result false.
                        output.Result = false;
                        output.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据，失败{2}张单据！", (BillNumberIDList.Count + errorCount), result, (BillNumberIDList.Count + errorCount) - result);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with their stack, and the caller gets only a generic
                    // failure message.
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                    output.Result = false;
                    output.Message = "单据操作失败!";
                }
            }
            return output;
        }
        /// <summary>
        /// 获取反写的上游销售订单信息，用于删除采购订单时更新销售订单未完成金额
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="billnumberids"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private DataTable GetDelBeforeFromSaleID(IDbContext dbconn, string billnumberids, int billtype)
        {
            //反写的上游销售订单信息
            string sql = @"SELECT	buy.FromBillNumberID  as BillNumberID
                        ,buy.FromBillID as BillID
                        ,buy.FromBillType as BillType
                FROM dbo.Bill_OrderBill buy
                        INNER JOIN  dbo.f_split(@billNumberId, ',') bil ON buy.BillNumberID = bil.a
                where FromBillID> 0  AND BillType=@billtype";
            // Reads the lines of the given orders that point to an upstream line (FromBillID > 0).
            // The aliases BillNumberID, BillID and BillType shape the table for the @saleDetails
            // parameter. Orders without upstream links give an empty table, so the caller skips
            // the refresh.
            var param = new SqlDbParameters();
            param.Add("@billNumberId", billnumberids);
            param.Add("@billtype", billtype);
            // The query runs inside dbconn.Transaction, so it sees the same state as the caller's
            // later delete.
            DataTable data = dbconn.QueryDataTable(sql, param, dbconn.Transaction);
            return data;
        }

        /// <summary>
        /// 单据备注
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="Comment"></param>
        /// <param name="Explain"></param>
        /// <returns></returns>
        [WebMethod]
        public BillOutput EditComment(long BillNumberID, int BillType, string Comment, string Explain)
        {
            // Updates the remark fields of one order index row through a procedure. Only a return
            // value of 1 counts as success.
            BillOutput output = new BillOutput();
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var Id = String.Empty;
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberId", BillNumberID);
                    p.Add("@BillType", BillType);
                    p.Add("@Comment", Comment);
                    p.Add("@Explain", Explain);
                    // Comment and Explain are passed as given. Null or empty values are not
                    // checked here.
                    var resultNumer = conn.ExecuteReturnValueProcedure("Gp_UpdateOrderIndexComment", p);

                    if (resultNumer == 1)
                    {
                        output.Result = true;
                        output.Message = "操作成功！";
                    }
                    else
                    {
                        output.Result = false;
                        output.Message = "操作失败！";
                    }
                }
                catch (Exception ex)
                {
                    // On an exception, Result is set to false and the error is logged, but Message
                    // stays unset, so the client gets no text.
                    output.Result = false;
                    base.Log.Log(LogLevel.Error, ex.Message, ex);
                }

            }
            return output;
        }

        //验证单据是否存在审核记录
        [WebMethod, NeedSyncProxy]
        public bool IsContainAudit(long BillnumberID, int BillType)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@BillNumberID", BillnumberID);
                p.Add("@BillType", BillType);
                // True when at least one audit event row exists for the bill number and type. Any
                // positive count gives the same result.
                int result = conn.ExecuteScalar<int>(@"SELECT COUNT(*) FROM Bill_AuditingEvent WHERE BillNumberId = @BillNumberID AND BillType = @BillType", p);
                if (result == 0)
                    return false;
                else
                    return true;
            }
        }

        //判断单据是否存在
        public bool IsExist(long BillnumberID, int BillType)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@BillNumberID", BillnumberID);
                p.Add("@BillType", BillType);
                // Checks the order index by number and type. DeleteOrderBill calls this first and
                // treats a missing row as already deleted.
                int result = conn.ExecuteScalar<int>(@"SELECT COUNT(*) FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType", p);
                if (result == 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// 批量销审订单
        /// </summary>
        /// <param name="BillInfo"></param>
        /// <param name="errorCount"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput BatchReverseAuditingBill(SearchOrderBillPageParam BillInfo, int errorCount = 0)
        {
            // Copies only BillNumberId, BillType and BillCode of each entry into the reverse-audit
            // model. All other fields of the page parameter are dropped.
            var model = new ReverseAuditingParams();
            model.BillInfos = new List<TelriDor.Web.Models.Auditing.BillInfoDetail>();
            foreach (var item in BillInfo.BillInfos)
            {
                model.BillInfos.Add(new TelriDor.Web.Models.Auditing.BillInfoDetail { BillNumberId = item.BillNumberId, BillType = item.BillType, BillCode = item.BillCode });
            }
            // The auditing provider does the actual reverse audit. errorCount is passed through so
            // its totals can include failures counted by the caller.
            return base.Resolve<IBillAuditingProvider>().BatchReverseAuditingBill(model, errorCount);
        }

        /// <summary>
        /// Despite the name, this throws nothing. It wraps a type and message in a BillHandleResult
        /// and returns it in a new output.
        /// </summary>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg)
        {
            BillHandleResult result = new BillHandleResult()
            {
                Type = type,
                Message = msg
            };

            return new BillResultOutput(result);
        }
        /// <summary>
        /// Same as the overload above, but the list of messages is carried in MetaData.
        /// </summary>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg, List<string> msgs)
        {
            BillHandleResult result = new BillHandleResult()
            {
                Type = type,
                Message = msg,
                MetaData = msgs
            };

            return new BillResultOutput(result);
        }

        /// <summary>
        /// 检查订单是否引用
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public int CheckBillIsRefer(long BillNumberID, int BillType)
        {
            int num = 0;
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Counts lines that take this bill as their source. DeleteOrderBill treats any
                    // count above 0 as a reference by a purchase order.
                    var sql = "SELECT COUNT(*) FROM Bill_OrderBill WHERE FromBillNumberID=@BillNumberID AND FromBillType=@BillType";
                    var par = new SqlDbParameters();
                    par.Add("@BillNumberID", BillNumberID);
                    par.Add("@BillType", BillType);
                    num = conn.ExecuteScalar<int>(sql, par);
                }
                catch (Exception ex)
                {
                    // Errors are logged on Logger and then thrown again, so the caller sees the
                    // exception.
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }

            return num;
        }

        /// <summary>
        /// 获取采购订单被采购送检单引用的数量
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public int CheckBillIsPQRefer(long BillNumberID, int BillType)
        {
            int num = 0;
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Counts the write-back rows for this bill's number and type. DeleteOrderBill
                    // uses any count above 0 to refuse deleting a purchase order.
                    var sql = "SELECT COUNT(*) FROM Bill_OrderWriteBack WHERE BillNumberID=@BillNumberID AND BillType=@BillType";
                    var par = new SqlDbParameters();
                    par.Add("@BillNumberID", BillNumberID);
                    par.Add("@BillType", BillType);
                    num = conn.ExecuteScalar<int>(sql, par);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }

            return num;
        }


        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(long BillNumberID)
        {
            string billcode = "";
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Returns the code of one purchase order (type 301) with a line sourced from
                    // this bill. TOP 1 in the subquery means only one is named, even when several
                    // exist.
                    var sql = "SELECT TOP 1 BillCode FROM Bill_OrderIndex WHERE BillNumberId IN(SELECT TOP 1 BillNumberID FROM Bill_OrderBill WHERE FromBillNumberID = @BillNumberID AND BillType = 301)";
                    var par = new SqlDbParameters();
                    par.Add("@BillNumberID", BillNumberID);
                    billcode = conn.ExecuteScalar<string>(sql, par);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }

            return billcode;
        }

        /// <summary>
        /// 获取调拨单单据编号
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAllotBillCode(long BillNumberID)
        {
            string billcode = "";
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Returns the code of one allot-request bill whose line carries this order in
                    // OrderBillNumberID.
                    var sql = "SELECT TOP 1 BillCode FROM Bill_AllotRequestIndex WHERE BillNumberId IN (SELECT TOP 1 BillNumberID FROM Bill_AllotRequestBill WHERE OrderBillNumberID = @BillNumberID)";
                    var par = new SqlDbParameters();
                    par.Add("@BillNumberID", BillNumberID);
                    billcode = conn.ExecuteScalar<string>(sql, par);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }

            return billcode;
        }

        /// <summary>
        /// 获取组装拆卸单据编号
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetSetBomSaleOrderBillCode(List<int> BillNumberIDList, int BillType)
        {
            // Returns "" unless the edition check passes and a BOM index row exists. The caller
            // can test for an empty string.
            string billcode = "";
            string Ids = String.Join(",", BillNumberIDList);
            //标准版没有制造业参数
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                // The IDs are joined with commas for f_split. An empty list gives an empty string.
                var p = new SqlDbParameters();
                p.Add("@BillNumberIDs", Ids);
                p.Add("@BillType", BillType);

                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        // When any of the orders has a BOM index row with OrderBillType 300, the
                        // query returns that order's code. Otherwise it explicitly selects an
                        // empty string.
                        var sql = @"IF EXISTS (SELECT TOP 1 OrderBillNumberID FROM dbo.Bas_OrderBomIndex WHERE OrderBillNumberID IN(SELECT a FROM dbo.f_split(@BillNumberIDs, ',')) AND OrderBillType=300)
                                BEGIN
	                                SELECT Billcode FROM dbo.Bill_OrderIndex WHERE BillNumberId IN(SELECT TOP 1 OrderBillNumberID FROM dbo.Bas_OrderBomIndex WHERE OrderBillNumberID IN (SELECT a FROM dbo.f_split(@BillNumberIDs, ',')) AND OrderBillType=300)
                                END
                                ELSE
                                BEGIN
	                                SELECT ''
                                END";

                        billcode = conn.ExecuteScalar<string>(sql, p);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message);
                        throw ex;
                    }
                }
            }

            return billcode;
        }

        /// <summary>
        /// 获取采购入库单据编号
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBuyBillCode(long BillNumberID)
        {
            string billcode = "";
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Looks in two places for a receipt derived from the sale order: the MRP
                    // relation table (ReachBillType 34) and bill_buybill lines (BillType 34). TOP
                    // 1 applies to each part of the union, and the outer TOP 1 picks one code.
                    var sql = @"SELECT TOP 1 BillCode FROM Bill_BuyIndex WHERE BillNumberId IN (SELECT TOP 1 ReachBillNumberID FROM dbo.Bill_MRPBills_Relation WHERE FromBillNumberID=@BillNumberID AND FromBillType=300 AND ReachBillType=34
                                                                                                   Union all SELECT TOP 1 BillNumberID FROM dbo.bill_buybill WHERE FromBillNumberID=@BillNumberID AND FromBillType=300 AND BillType=34)";
                    var par = new SqlDbParameters();
                    par.Add("@BillNumberID", BillNumberID);
                    billcode = conn.ExecuteScalar<string>(sql, par);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }

            return billcode;
        }

        /// <summary>
        /// 获取采购送检单单据编号
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetPQBillCode(long BillNumberID)
        {
            string billcode = "";
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Returns the code of one inspection-send bill with lines sourced from this
                    // purchase order (FromBillType 301).
                    var sql = @"SELECT TOP 1 BillCode FROM Bill_BuyPQIndex WHERE BillNumberId IN (SELECT TOP 1 BillNumberID FROM dbo.Bill_BuyPQSendBill WHERE FromBillNumberID=@BillNumberID AND FromBillType=301)";
                    var par = new SqlDbParameters();
                    par.Add("@BillNumberID", BillNumberID);
                    billcode = conn.ExecuteScalar<string>(sql, par);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }

            return billcode;
        }

        /// <summary>
        /// 获取生产任务/ 委外加工任务单单据编号
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo GetManufactureBillCode(long BillNumberID)
        {
            // Checks self-made tasks first, then subcontract tasks, and returns on the first hit.
            // The error message fragment names the referencing bill.
            ResultInfo result = new ResultInfo();
            // Finds a self-made task bill (type 701) whose product rows come from this sale
            // order's lines.
            string resultmsg = @"SELECT TOP 1  si.billcode
                                FROM bill_SelfmadeTaskbill_product p
                                     INNER JOIN Bill_SelfMadeOrderIndex si ON p.billnumberid = si.billnumberid AND p.billtype = si.billtype
                                     INNER JOIN  Bill_Orderbill b ON p.frombillnumberid = b.billnumberid AND p.frombilltype = b.billtype
                                WHERE si.billtype = 701 and b.billnumberid = @BillNumberID AND b.billtype = 300";

            // Same lookup against subcontract task bills (type 801).
            string resultmsg2 = @" SELECT TOP 1  si.billcode
                                FROM bill_SubcontractTaskbill_product p
                                     INNER JOIN Bill_SubcontractOrderIndex si ON p.billnumberid = si.billnumberid AND p.billtype = si.billtype
                                     INNER JOIN  Bill_Orderbill b ON p.frombillnumberid = b.billnumberid AND p.frombilltype = b.billtype
                                WHERE si.billtype = 801 and b.billnumberid = @BillNumberID AND b.billtype = 300";

            using (var conn = base.Resolve<IDbContextFactory>().Create())
            {
                var par = new SqlDbParameters();
                par.Add("@BillNumberID", BillNumberID);

                // Both queries share one connection and one parameter set. A whitespace-only code
                // counts as no reference.
                var msg = conn.ExecuteSingle<string>("", resultmsg, par);
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    result.Error("被单据编号为【" + msg + "】的生产任务单引用");
                    return result;
                }

                msg = conn.ExecuteSingle<string>("", resultmsg2, par);
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    result.Error("被单据编号为【" + msg + "】的委外加工任务单引用");
                    return result;
                }
            }

            // With no reference, the result is marked successful with an empty message, so
            // DeleteOrderBill goes on to its next check.
            result.Success("");
            return result;
        }

        /// <summary>
        /// 获取mrp单据编号
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMrpBillCode(long BillNumberID)
        {
            string billcode = "";
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Returns the code of one MRP bill whose compute rows (BillType 702) take this
                    // sale order as their source.
                    var sql = "SELECT TOP 1 BillCode FROM Bill_MRPIndex WHERE BillNumberId IN (SELECT TOP 1 BillNumberID FROM dbo.Bill_MRPComputeBill WHERE FromBillNumberID=@BillNumberID AND FromBillType=300 AND BillType=702)";
                    var par = new SqlDbParameters();
                    par.Add("@BillNumberID", BillNumberID);
                    billcode = conn.ExecuteScalar<string>(sql, par);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    throw ex;
                }
            }

            return billcode;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // The type values match Initialize. Any value other than sale or buy falls to the
            // combination page id, and the type parameter must be present.
            if (Request.Params["type"].ToString() == "sale")
            {
                return new ReportPageInfo { PageID = "LIMIT_SALEORDER_SEARCH", PageTitle = "销售订单查询" };
            }
            else if (Request.Params["type"].ToString() == "buy")
            {
                return new ReportPageInfo { PageID = "LIMIT_BUYORDER_SEARCH", PageTitle = "采购订单查询" };
            }
            else
            {
                return new ReportPageInfo { PageID = "LIMIT_REPORTCOMBSET_ORDERBILL_QUERY", PageTitle = "组合品销售订单查询" };
            }
        }

        private string GetIP()
        {
            // Without a current HTTP context or request, this returns an empty string rather than
            // an address.
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }

            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // The forwarded header is tried first, then REMOTE_ADDR, then UserHostAddress. Each is
            // used only if the one before is empty.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }

            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            // The pattern accepts only a single dotted IPv4 address with every part between 0 and
            // 255.
            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
            {
                return ip;
            }
            else
            {
                // A comma-separated forwarded list, an IPv6 value or an empty result fails the
                // pattern, and the loopback literal is returned instead.
                return "127.0.0.1";
            }
        }

        private void DeleteOrderBeforeDataHandle(long billNumberId, int billType, IDbContext dbContext)
        {
            // msg receives text from the delete service but is never read here, so any message it
            // reports is dropped.
            string msg = string.Empty;
            var deleteService = new BillDeleteService();
            // Passed by reference as 0, so the sign-in handling inside the service is skipped.
            int ifDeleteSignIn = 0; // 暂走不需要考虑签收单影响
            //删除对应的订单时处理对应的请购跟材料需求
            deleteService.RequestAndPriceHandle((BillType)billType, (int)billNumberId, string.Empty, dbContext, ref msg, ref ifDeleteSignIn);
            // Runs after the request and price handling, on the same context, with the bill number
            // and type.
            new BtypeRecordAppService().BtypeRecordByPidDeduction(billNumberId, (BillType)billType, string.Empty, null, false, dbContext);
        }

        /// <summary>
        /// 快递必达打印
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public List<TelriDor.Web.CoreModules.UI.Tools.Print.ExpressBirdHelper.ExpressResultInfo> ExpressPrint(List<TelriDor.Web.CoreModules.UI.Tools.Print.BillElectronicsService.BillTypeInfoDto> dtos)
        {
            // Delegates to the electronic bill service, which returns one result per bill sent for
            // express printing.
            return base.Resolve<IBillElectronicsService>().ExpressPrint(dtos);
        }
		/// <summary>
		/// 单据批量打印
		/// </summary>
		/// <param name="dtos"></param>
		/// <param name="BillType"></param>
		/// <returns></returns>
		[WebMethod]
		public BacthPrintHelper.ResultMsg BacthPrintBill(BillNumberIdDto dtos, int BillType)
		{
			// Delegates to the report container, which packs and prints the given bill numbers for
			// one bill type.
			return ReportServiceContainer.PacketDataPrint(BillType, dtos);
        }

        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public BacthAuditOutput doBacthAduitBill(List<BillTypeIdDto> dtos)
        {
            // All bills are audited on one connection, in input order. The loop stops at the first
            // exception.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                BacthAuditOutput bacthAuduitOutput = new BacthAuditOutput();
                List<AuditOutput> auditOutput = new List<AuditOutput>();
                try
                {
                    ICommonBasInfoManger provider = base.Resolve<ICommonBasInfoManger>();
                    foreach (var teamList in dtos)
                    {
                        // BillNumberId is converted to int. A value outside the int range throws,
                        // and the catch below records it as a generic error.
                        AuditResult result = provider.BacthAduitBill(Convert.ToInt32(teamList.BillNumberId), teamList.BillType, teamList.BillCode, conn);
                       
                        if (result.Issuccess)
                        {
                            // Successful audits are counted only for the NoNeedAudit and WaitAudit
                            // types. Any other success type increments neither counter.
                            if (result.AuditType == "NoNeedAudit")
                            {
                                bacthAuduitOutput.NoNeedAuditCount = bacthAuduitOutput.NoNeedAuditCount + 1;
                            }
                            else if (result.AuditType == "WaitAudit")
                            {
                                bacthAuduitOutput.WaitAuditCount = bacthAuduitOutput.WaitAuditCount + 1;
                            }
                        }
                        else
                        {
                            // Each failure adds one counted error and one message entry, so
                            // ErrorCount equals the number of failure entries.
                            AuditOutput audit = new AuditOutput();
                            bacthAuduitOutput.ErrorCount = bacthAuduitOutput.ErrorCount + 1;
                            audit.data = result.Message;
                            auditOutput.Add(audit);
                        }
                    }
                    bacthAuduitOutput.AuditOutput = auditOutput;
                    return bacthAuduitOutput;
                }
                catch (Exception)
                {
                    // An exception keeps the counts gathered so far and adds a single generic
                    // error entry. Bills after the failing one are not processed.
                    AuditOutput output = new AuditOutput();
                    bacthAuduitOutput.ErrorCount = bacthAuduitOutput.ErrorCount + 1;
                    output.data = "单据数据存在错误，无法提交审核!";
                    auditOutput.Add(output);
                    bacthAuduitOutput.AuditOutput = auditOutput;
                    return bacthAuduitOutput;
                }
                
            }
        }

        /// <summary>
        /// 自动生成采购入库
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenBuyBill(GenBuyBillInput input)
        {
            // output is used only for the early failures: lock timeout, no lines, or an exception.
            // On the normal path, the result comes from GetGenBuyBillResult.
            List<GenBillOutputPro> output = new List<GenBillOutputPro>();
            // Monitor.TryEnter waits up to five seconds for the shared lock. If it fails, the
            // method returns at once without entering the try, so the finally that releases the
            // lock never runs for a lock it does not hold.
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                output.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });
                return output;
            }
            try
            {
                // Loads all open lines of the selected purchase orders and groups them. The
                // grouping key decides which lines share one receipt.
                ILookup<string, BuyOrderBillLoadDto> orderTransferDtoIookup = GetTransferLoadDtoIookup(input);
                var buyBillInputList = new List<BuyBillInput>();
                // Maps each loaded line onto a receipt detail by matching property names. The
                // order links and identity fields are set by hand afterwards.
                var buyconfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyOrderBillLoadDto, BuyBillInputDetail>();
                });
                // Fills buyBillInputList with one or more draft receipts per group, split by the
                // row limit.
                GenBuyBillInput(input, orderTransferDtoIookup, buyBillInputList, buyconfig);
                if (buyBillInputList.Count <= 0)
                {
                    string code = "单据编号：";
                    // The failure message names at most the first three bill codes, each in
                    // brackets, followed by a trailing separator that is removed below.
                    foreach (string l in input.Details.Select(s => s.BillCode).Take(3).ToList())
                    {
                        code += "【" + l + "】，";
                    }
                    code = code.Remove(code.Length - 1);
                    // More than three selected bills adds a suffix after the third code,
                    // signalling that the list is cut short.
                    if (input.Details.Count() > 3)
                        code += "等";
                    output.Add(new GenBillOutputPro()
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = code + "没有单据明细可生成采购入库单，请重新选择后重试"
                    });
                    return output;
                }
                IBuyBillAppService buyBillAppSerivce = IocInstance.Resolve<IBuyBillAppService>();
                // Binds the receipt service to the purchase-receipt type before saving.
                buyBillAppSerivce.Bind(BillType.BUY_VCHTYPE);

                // Saves every draft in one batch call. handleMetaData carries the saved bill
                // numbers and a per-bill message list.
                var handleMetaData = buyBillAppSerivce.BatchBuyBillGenerateSave(buyBillInputList, (BillOperationType)BillOperationDetailType.ShoppingBillFromOrderAdd);
                var auditedBillsBillNumberids = new List<long>();
                var auditErrormsgs = new List<string>();
                //生成的采购入库单自动审核
                if (input.GenBillIsPass == 1)
                {
                    // When GenBillIsPass is 1, the receipts just saved are read back and audited
                    // in one batch. For that step, the check of each bill code is switched on.
                    var auditIputs = new BillBatchPassInfoDto();
                    var autoAuditService = new PassVchBatch();
                    var billBatchPassInfo = GetGenBuyBillSavedData(handleMetaData.BillNumberid, BillType.BUY_VCHTYPE);
                    auditIputs.BillInfos = billBatchPassInfo.ToList();
                    auditIputs.IfCheckBillCode = true;
                    // BatchPass fills auditedBillsBillNumberids. GetGenBuyBillResult later pairs
                    // those IDs with error messages by position.
                    var auditResult = autoAuditService.BatchPass(auditIputs, 0, auditedBillsBillNumberids);
                    // On a successful batch, per-bill messages come from MetaData when present. On
                    // failure, the single top-level message is used.
                    if (auditResult.Result.Type == MsgType.Success)
                    {
                        if (auditResult.Result.MetaData != null)
                            auditErrormsgs = (List<string>)auditResult.Result.MetaData;
                    }
                    else
                    {
                        auditErrormsgs.Add(auditResult.Result.Message);
                    }
                }
                // Builds the per-bill output entries from the save metadata and the audit
                // messages.
                var result = GetGenBuyBillResult((handleMetaData.MetaData), auditedBillsBillNumberids, auditErrormsgs);

                // In one-by-one mode (GenType 0), any selected bill with no lookup group gets its
                // own failure entry. The key format must match the one built in
                // GetTransferLoadDtoIookup.
                if (input.GenType == 0) //单据生成时返回信息处理
                {
                    foreach (var s in input.Details)
                    {
                        // The check hard-codes type 301, so it only matches lines whose BillType
                        // is 301.
                        if (!orderTransferDtoIookup.Contains($"{s.BillNumberID}_301"))
                            result.Add(new GenBillOutputPro() { Result = GenBillOutputStatus.Fail, data = "单据编号【" + s.BillCode + "】没有数据可生成采购入库单，请重新选择后重试" });
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Errors are logged and returned as one failure entry. Receipts saved before the
                // exception are not reported.
                LoggerExtension.Error(base.Log, ex.Message);
                output.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = ex.Message
                });
                return output;
            }
            finally
            {
                try
                {
                    // The generation settings are recorded even after a failure or exception,
                    // whenever Record is set.
                    if (input.Record)
                    {
                        var formData = input.ToHashObject();
                        PublicAppService.SetGenPQBillRecord(formData);
                    }
                }
                finally
                {
                    // The nested finally releases the shared lock even if recording throws.
                    Monitor.Exit(lockobj);
                }
            }
        }

        /// <summary>
        /// 获取入库单结果
        /// </summary>
        /// <param name="metaData"></param>
        /// <param name="errorBillNumberID"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        private List<GenBillOutputPro> GetGenBuyBillResult(object metaData, IList<long> errorBillNumberID, IList<string> errorMsg)
        {
            // Turns each generated-bill metadata entry into one output line, in the same order as
            // the metadata.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            // metaData must be a List of BatchGenerateMetaData. Any other type makes billResult
            // null.
            var billResult = metaData as List<BatchGenerateMetaData>;
            foreach (var b in billResult)
            {
                GenBillOutputPro output = new GenBillOutputPro();
                // A message from the save step means that bill was not generated, so it is
                // reported as Fail.
                if (!string.IsNullOrWhiteSpace(b.Message))
                {
                    output.Result = GenBillOutputStatus.Fail;
                    output.data = b.Message;
                    result.Add(output);
                }
                else
                {
                    // Audit messages are paired by position: the index of this bill number in the
                    // audited-ID list selects the message at the same index. For example, bill 57
                    // at index 1 takes the second message, if there is one.
                    if (errorBillNumberID.Count > 0)
                    {
                        long billNumberid = b.BillNumberID;
                        int index = errorBillNumberID.IndexOf(billNumberid);
                        if (index != -1 && errorMsg.Count > index)
                        {
                            b.Message = errorMsg.ElementAt(index);
                        }
                    }
                    else if (errorMsg.Count > 0)
                    {
                        // With no audited IDs but some messages, the first message is attached to
                        // every generated bill.
                        b.Message = errorMsg.FirstOrDefault();
                    }
                    // Both branches report Success. With an audit message, the entry shows that
                    // message. Without one, it shows the generated receipt code.
                    if (!string.IsNullOrWhiteSpace(b.Message))
                    {
                        output.IsOk = true;
                        output.Result = GenBillOutputStatus.Success;
                        output.data = b.Message;
                    }
                    else
                    {
                        output.IsOk = true;
                        output.data = "生成的采购入库单单据编号为:【" + b.BillCode + "】";
                        output.Result = GenBillOutputStatus.Success;
                    }
                    result.Add(output);
                }
            }
            return result;
        }

        private ILookup<string, BuyOrderBillLoadDto> GetTransferLoadDtoIookup(GenBuyBillInput input)
        {
            IEnumerable<BuyOrderBillLoadDto> BillLoadDtos;
            // Loads the open lines of all selected purchase orders in one procedure call for the
            // current operator.
            using (var conn = CreateDbContext())
            {
                var param = new SqlDbParameters();
                param.Add("@OperatorId", SessionManager.EID);
                // The bill numbers are joined with commas for the procedure. Duplicates in Details
                // are passed through as they are.
                param.Add("@BillNumberIds", string.Join(",", input.Details.Select(s => s.BillNumberID)));
                //做采购单传参时，如果对应到订单明细大于6000时，会导致超时，设置存储过程超时为20分钟
                BillLoadDtos = conn.Query<BuyOrderBillLoadDto>("Web_Buy_buyorder_GenLoad", param, commandTimeout: 1200, commandType: System.Data.CommandType.StoredProcedure);
            }
            // In one-by-one mode, lines are grouped per source bill with key
            // BillNumberID_BillType. For example, bill 1024 of type 301 gives 1024_301.
            if (input.GenType == 0)
            {
                return
                BillLoadDtos.ToLookup(s => string.Format("{0}_{1}", s.BillNumberID, s.BillType));
            }

            // In collect mode, the key joins the chosen fields in a fixed order (DealBID, BID,
            // KID, EID, DID) and always adds CID. For example, GenScope "0,2" with DealBID 5, KID
            // 3 and CID 1 gives 5_3_1.
            var group = GetGroupKey(input.GenScope);
            return BillLoadDtos.ToLookup(s =>
            {
                List<int> keys = new List<int>(group.Length);
                if (group.Contains("dealbid"))
                {
                    keys.Add(s.DealBID);
                }
                if (group.Contains("bid"))
                {
                    keys.Add(s.BID);
                }
                if (group.Contains("kid"))
                {
                    keys.Add(s.KID);
                }
                if (group.Contains("eid"))
                {
                    keys.Add(s.EID);
                }
                if (group.Contains("did"))
                {
                    keys.Add(s.DID);
                }
                // The currency is always part of the key, so lines in different currencies never
                // share a receipt.
                keys.Add(s.CID);
                return string.Join("_", keys);
            });
        }

        private string[] GetGroupKey(string genScope)
        {
            // Maps scope codes to field names: "0" dealbid, "1" bid, "2" kid, "3" eid, and any
            // other value did.
            var group = genScope.Split(',');
            string[] key = new string[group.Length];
            foreach (var g in group)
            {
                string keystring = string.Empty;
                switch (g)
                {
                    case "0": keystring = "dealbid"; break;
                    case "1": keystring = "bid"; break;
                    case "2": keystring = "kid"; break;
                    case "3": keystring = "eid"; break;
                    default: keystring = "did"; break;
                }
                // Each name is stored at the position of its code in the split array, so the
                // result keeps the order of GenScope.
                key[Array.IndexOf(group, g)] = keystring;
            }
            return key;
        }

        private void GenBuyBillInput(GenBuyBillInput input,
            ILookup<string, BuyOrderBillLoadDto> loadDtoLookup,
            List<BuyBillInput> buyBillInputList,
            MapperConfiguration configProvider)
        {
            // GridCount caps the number of lines per receipt. A value of 0 falls back to
            // UserConfigSetting.BillMaxCount.
            int showRecord = input.GridCount;
            if (showRecord == 0)
            {
                showRecord = UserConfigSetting.BillMaxCount;
            }

            // The same scope names as in the lookup decide which header fields come from the group
            // rather than from the caller.
            var group = GetGroupKey(input.GenScope);
            CargoStockDto cargoStockList = null;
            foreach (var orderNum in loadDtoLookup)
            {
                string key = orderNum.Key;
                // All lines in a group share the grouping fields, so the first line supplies the
                // header values for every receipt cut from it.
                IEnumerable<BuyOrderBillLoadDto> dtos = loadDtoLookup[key];
                var dtoinfo = dtos.FirstOrDefault();
                // Number of receipts for the group, rounded up. For example, 25 lines with a limit
                // of 10 give 3 receipts holding 10, 10 and 5 lines.
                decimal total = Math.Ceiling((decimal)dtos.Count() / showRecord);
                for (int i = 0; i < total; i++)
                {
                    BuyBillInput buyBillInput = new BuyBillInput();
                    var buydetail = new List<BuyBillInputDetail>();
                    buyBillInput.DealBID = dtoinfo.DealBID;
                    buyBillInput.DealBName = dtoinfo.DealBName;
                    // In one-by-one mode, every header field comes from the source order's first
                    // line.
                    if (input.GenType == 0)
                    {
                        buyBillInput.BID = dtoinfo.BID;
                        buyBillInput.BFullName = dtoinfo.BFullName;
                        buyBillInput.EID = dtoinfo.EID;
                        buyBillInput.EFullName = dtoinfo.EFullName;
                        buyBillInput.DID = dtoinfo.DID;
                        buyBillInput.DFullName = dtoinfo.DFullName;
                        buyBillInput.KInID = dtoinfo.KID;
                        buyBillInput.KInFullName = dtoinfo.KFullName;
                    }
                    else
                    {
                        // In collect mode, a field in the grouping comes from the group. A field
                        // outside it takes the caller's value when positive or non-empty, and the
                        // group's value otherwise. For example, with grouping by dealbid only,
                        // input EID 7 sets EID 7 on every receipt.
                        buyBillInput.BID = (group.Contains("bid") || (!group.Contains("bid") && input.BID <= 0) ? dtoinfo.BID : input.BID);
                        buyBillInput.BFullName = group.Contains("bid") || (!group.Contains("bid") && string.IsNullOrEmpty(input.BFullName)) ? dtoinfo.BFullName : input.BFullName;
                        buyBillInput.EID = (group.Contains("eid") || (!group.Contains("eid") && input.EID <= 0) ? dtoinfo.EID : input.EID);
                        buyBillInput.EFullName = group.Contains("eid") || (!group.Contains("eid") && string.IsNullOrEmpty(input.EFullName)) ? dtoinfo.EFullName : input.EFullName;
                        buyBillInput.DID = (group.Contains("did") || (!group.Contains("did") && input.DID <= 0) ? dtoinfo.DID : input.DID);
                        buyBillInput.DFullName = group.Contains("did") || (!group.Contains("did") && string.IsNullOrEmpty(input.DFullName)) ? dtoinfo.DFullName : input.DFullName;
                        buyBillInput.KInID = (group.Contains("kid") || (!group.Contains("kid") && input.KID <= 0) ? dtoinfo.KID : input.KID);
                        buyBillInput.KInFullName = group.Contains("kid") || (!group.Contains("kid") && string.IsNullOrEmpty(input.KFullName)) ? dtoinfo.KFullName : input.KFullName;
                    }
                    // Unless the multi-stock setting for the receipt type is 1, the header
                    // warehouse's default cargo space is looked up per receipt. Every line is
                    // later forced onto that warehouse and cargo.
                    if (MulStockSetting.Setting.GetValue<int>(((int)BillType.BUY_VCHTYPE).ToString()) != 1)
                    {
                        cargoStockList = PublicAppService.GetDefaultCargo(buyBillInput.KInID.Value);
                    }
                    // Fixed header values: SID 2, BillNumberId -1, ImportType None and Draft true.
                    // The current user is the maker, and the default discount and tax come from
                    // user settings.
                    buyBillInput.SID = 2;
                    buyBillInput.BillType = BillType.BUY_VCHTYPE;
                    buyBillInput.BillNumberId = -1;
                    buyBillInput.ImportType = (int)ImportTypeEnum.None;
                    buyBillInput.PrePriceNum = dtoinfo.PrePriceNum;
                    buyBillInput.BillDate = DateTime.Now.FormatCN();
                    buyBillInput.SFullName = UserInfoSetting.SFullName;
                    buyBillInput.CID = dtoinfo.CID;
                    buyBillInput.Rate = dtoinfo.Rate;
                    buyBillInput.Maker = SessionManager.EID;
                    buyBillInput.MakerName = SessionManager.UserName;
                    buyBillInput.Discount = UserConfigSetting.ZekouValue;
                    buyBillInput.Tax = UserConfigSetting.Alltaxrate;
                    buyBillInput.Draft = true;
                    // The source order number and type come from the group's first line. In
                    // collect mode that is one order even when the group spans several.
                    buyBillInput.FromBillNumberID = dtoinfo.BillNumberID;
                    buyBillInput.FromBillType = dtoinfo.BillType;
                    buyBillInput.Comment = "";
                    int gridType = 0;
                    // Skip and Take cut the group into consecutive slices of showRecord lines, one
                    // slice per receipt.
                    foreach (var bodyDto in dtos.Skip(i * showRecord).Take(showRecord))
                    {
                        // A new mapper is created from the shared configuration for every line.
                        BuyBillInputDetail buyBody
                             = configProvider.CreateMapper().Map<BuyBillInputDetail>(bodyDto);
                        buyBody.FromBillCode = bodyDto.billcode;
                        buyBody.OrderBillNumberID = bodyDto.OrderBillNumberID;
                        buyBody.OrderBillType = bodyDto.OrderBillType;
                        buyBody.OrderBillID = bodyDto.OrderBillID;
                        buyBody.BillNumberId = 0;
                        ((GridRowDataEntity)buyBody).BillType = BillType.BUY_VCHTYPE;
                        // Line ID 0 and BillNumberId 0 make each line new. The per-line order
                        // links are copied from the source line so the save can write back to the
                        // purchase order.
                        buyBody.ID = 0;
                        // ShowOrder and __RowIndex count from 0 within each receipt, so each new
                        // receipt starts its numbering again.
                        buyBody.ShowOrder = gridType;
                        buyBody.__RowIndex = gridType;
                        buyBody.Draft = true;
                        // With single-stock handling, every line takes the header warehouse and,
                        // when a default exists, its cargo space, overriding what the source line
                        // carried.
                        if (MulStockSetting.Setting.GetValue<int>(((int)BillType.BUY_VCHTYPE).ToString()) != 1)
                        {
                            buyBody.KID = buyBillInput.KInID;
                            buyBody.KFullName = buyBillInput.KInFullName;
                            if (cargoStockList != null)
                            {
                                buyBody.CargoID = cargoStockList.CargoID;
                                buyBody.CargoFullName = cargoStockList.CargoFullName;
                            }
                        }
                        buydetail.Add(buyBody);
                        gridType++;
                    }
                    // Each finished receipt is appended to the caller's list, which is how the
                    // result returns to AutoGenBuyBill.
                    buyBillInput.Details = buydetail;
                    buyBillInputList.Add(buyBillInput);
                }
            }
        }

        /// <summary>
        /// 获取生成的采购入库单信息
        /// </summary>
        /// <param name="BillNumberid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        private IEnumerable<BillBatchPassInfoDetail> GetGenBuyBillSavedData(IList<long> BillNumberid, BillType billType)
        {
            // Reads back the saved receipt index rows so they can be submitted for batch audit.
            using (var conn = CreateDbContext())
            {
                var param = new SqlDbParameters();
                param.Add("@BillType", billType);
                param.Add("@BillNumberIds", string.Join(",", BillNumberid));
                // Selects the index rows by the generated bill numbers and type, mapping every
                // column onto BillBatchPassInfoDetail.
                var auditIputs = conn.Query<BillBatchPassInfoDetail>("select * from Bill_BuyIndex where BillNumberID in(select t.a from dbo.f_split(@BillNumberIds,',') t) and BillType=@BillType", param);
                return auditIputs;
            }

        }

        /// <summary>
        /// 自动生成采购送检单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenBuyPQSendBill(GenBuyBillInput input)
        {
            // Generation is delegated to the buy-order service. This method only converts the
            // scope codes, builds the parameters and records the settings.
            var output = new List<GenBillOutputPro>();
            try
            {
                CollectType collectType = CollectType.None;
                // Each scope code adds one flag to collectType with bitwise OR, so several codes
                // combine into one collection rule. A non-numeric code fails in Convert.ToInt32.
                foreach (var ct in input.GenScope.Split(',').Select(a => Convert.ToInt32(a)))
                {
                    switch (ct)
                    {
                        case (int)BillCollectType.GroupInputBillCollectType: collectType |= CollectType.DealBID; break;
                        case (int)BillCollectType.SupplierDeptCollectType: collectType |= CollectType.EID; break;
                        case (int)BillCollectType.CurrencyCollectType: collectType |= CollectType.Currency; break;
                        default:
                            // An unknown code throws before anything is generated. The catch below
                            // turns it into a single failure entry.
                            throw new ArgumentOutOfRangeException("不存在的汇总规则值");
                    }
                }
                // Distinct removes repeated bill numbers before generation. GenType 0 means one
                // bill per order, any other value means collected bills, and GenBillIsPass 1 turns
                // on auto-audit.
                output = buyOrderBillAppService.GenerateBuyPQSendBill(input.Details.Select(a => a.BillNumberID).Distinct().ToList(), SessionManager.EID, SessionManager.UserName,
                       new BuyOrderToBuyPQSendParams()
                       {
                           EID = input.EID,
                           EFullName = input.EFullName,
                           CollectCount = input.GridCount,
                           CollectType = collectType,
                           DID = input.DID,
                           DFullName = input.DFullName,
                           GenBillType = input.GenType == 0 ? GenBillType.OneByOne : GenBillType.Collect,
                           IsAutoAudit = input.GenBillIsPass == 1
                       });
                //记录下此次操作数据
                if (input.Record)
                {
                    var formData = input.ToHashObject();
                    // Unlike AutoGenBuyBill, the record is made only after successful generation
                    // and is tagged with the inspection-send bill type.
                    formData["billtype"] = BillType.BUY_PQSENDBILL_VCHTYPE;
                    PublicAppService.SetGenPQBillRecord(formData);
                }
                return output;
            }
            catch (Exception ex)
            {
                // Any exception, including a bad scope code, is logged and returned as one failure
                // entry carrying the exception message.
                LoggerExtension.Error(base.Log, ex.Message);
                output.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = ex.Message
                });
                return output;
            }
        }
    }
}
