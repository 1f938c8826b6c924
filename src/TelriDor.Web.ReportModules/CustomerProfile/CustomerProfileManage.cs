/*
 * Builds a customer profile report page for one customer. Initialize calls GetData to load the
 * customer's base record, the receivable balance and the session user's saved settings for each
 * page block. It then puts that data, data providers for the credit, recent-sale and top blocks,
 * and flags derived from user settings and permissions into Context. Web methods let the page
 * reload the business-analysis and visit blocks with settings it sends, and save each block's
 * settings, one row per user. GetCustomerBusinessData turns the settings into a date range through
 * SwitchDate and runs separate aggregate queries for offers, orders, sales (with an optional
 * earlier comparison period from SwitchChainDate) and receipts. Web methods that touch the
 * database open their own context and return failures as an ERROR code and message instead of
 * throwing.
 */
using AutoMapper;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;


namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// The attributes require a login and tie the page to CustomerProfileLimitValidator with the
    /// SeePage power item. pageParams supplies the customer id (Bid), full name and bill-open flag
    /// used throughout.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(CustomerProfileLimitValidator), CustomerProfilePagePowerItem.SeePage)]
    public class CustomerProfileManage : ReportBaseController<CustomerProfileManageParams>
    {
        /// <summary>
        /// Assigned once in the constructor. Used for the customer's receivable totals in GetData
        /// and for the date and batch costing check in Initialize.
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        public CustomerProfileManage()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Fills every Context entry the page template reads. If GetData throws because the
        /// customer is missing, none of the entries below are set and the exception leaves this
        /// method.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Data is loaded first because the recent-sale and top providers read the user's saved
            // settings from it.
            var data = GetData();
            // The whole profile object goes to the page, including the business and visit results
            // already computed in GetData.
            Context["Data"] = data;
            // Passed through from the page parameters without change.
            Context["IsBillOpen"] = pageParams.IsBillOpen;
            //客户授信
            Context["CustomerArLimitData"] = new ArLimitDataProvider(new ArLimitDataPageParam
            {
                BID = pageParams.Bid
            });
            //最近销售单据
            Context["CustomerLatelySaleBill"] = new CustomerLatelySaleBillProvider(new CustomerLatelySaleBillPageParam
            {
                BID = pageParams.Bid,
                EID = data.CustomerLatelySaleConfigData.EID,
                IsShowDetail = data.CustomerLatelySaleConfigData.IsShowDetail,
                SearchRule = data.CustomerLatelySaleConfigData.SearchRule,
                SearchType = data.CustomerLatelySaleConfigData.SearchType
            });
            //最近销售商品
            Context["CustomerLatelySaleDetail"] = new CustomerLatelySaleDetailProvider(new CustomerLatelySaleDetailPageParam
            {
                BID = pageParams.Bid,
                EID = data.CustomerLatelySaleConfigData.EID,
                IsShowDetail = data.CustomerLatelySaleConfigData.IsShowDetail,
                SearchRule = data.CustomerLatelySaleConfigData.SearchRule,
                SearchType = data.CustomerLatelySaleConfigData.SearchType
            });
            //客户购销Top
            Context["CustomerSaleTop"] = new CustomerSaleTopProvider(new CustomerSaleTopPageParam
            {
                BID = pageParams.Bid,
                EID = data.CustomerSaleTopConfigData.EID,
                SearchRule = data.CustomerSaleTopConfigData.SearchRule,
                SearchType = data.CustomerSaleTopConfigData.SearchType,
                NotChartSelect = data.CustomerSaleTopConfigData.NotChartSelect,
                ChartStyle = data.CustomerSaleTopConfigData.ChartStyle
            });
            // Multi-code and free-item switches come straight from the user's settings, with no
            // permission check applied to them.
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            // Batch numbers and production or expiry dates are shown only if the user setting is
            // on and the service allows date and batch costing.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // Production and valid dates use the same service check as batch numbers, so when that
            // check is false all three flags are false whatever the user's settings say.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            // Gridtype 2 and 4 show discount columns, 1 and 4 show tax columns, so 4 shows both.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            // Columns the user may not see get the "****" mask; an empty string means the value is
            // shown.
            Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            // Profit is masked unless the user may see both cost and sale prices; a user who may
            // see only one of them still gets the mask.
            Context["ReportSettings_profit"] = LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            // Uses the same permission GetData checks before it fills UseCredit, so the column
            // mask and the value mask agree.
            Context["ReportSettings_receivablebalance"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL ? "" : "****";
            Context["CheckSalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE;
            // The Check flags repeat the mask rules as booleans and add the grid type. Example:
            // with the sale-price right and Gridtype 4, CheckSalePriceAndDiscount and
            // CheckSalePriceAndTax are both true; with Gridtype 2 only the discount flag is true;
            // without the right all three are false.
            Context["CheckSalePriceAndDiscount"] = LimitSetting.LIMIT_CHECKSALEPRICE && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            Context["CheckSalePriceAndTax"] = LimitSetting.LIMIT_CHECKSALEPRICE && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["CheckCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE;
        }

        #region 获取数据
        /// <summary>
        /// Reloads the business-analysis block for customer bid using settings sent by the page,
        /// without saving them. Unlike GetData, it does not check that the customer exists. A null
        /// configData fails inside the try and comes back as an error result.
        /// </summary>
        [WebMethod]
        public ResultOutput<CustomerBusinessData> GetCustomerBusinessData(long bid, CustomerBusinessConfigData configData)
        {
            ResultOutput<CustomerBusinessData> result = new ResultOutput<CustomerBusinessData>();
            // The try also covers resolving and opening the database, so those failures return an
            // error result as well.
            try
            {
                IDbContextFactory dbFactory = IocInstance.Resolve<IDbContextFactory>();
                using (IDbContext db = dbFactory.Create())
                {
                    // SearchType 9999 means the block is switched off, so no data is queried and
                    // ResultData stays null.
                    if (configData.SearchType != 9999)
                    {
                        // The private overload runs all its queries on this one context, which is
                        // disposed when the using block ends.
                        result.ResultData = GetCustomerBusinessData(bid, configData, db);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors come back as data, with Code ERROR and the exception text in Msg. The
                // page has to check Code rather than catch a failure.
                result.Code = "ERROR";
                result.Msg = $"获取客户整体业务分析出错：{ex.Message}";
                return result;
            }
            return result;
        }

        /// <summary>
        /// Stores the business-analysis settings for the session user. GetData reads this row back
        /// on the next page load and applies it to every customer's profile, because the table is
        /// keyed only by user.
        /// </summary>
        [WebMethod]
        public ResultInfo SaveCustomerBusinessConfig(CustomerBusinessConfigData data)
        {
            ResultInfo result = new ResultInfo();
            // A null body is rejected before any database work, so the existing saved row stays.
            if (data == null)
            {
                result.Code = "ERROR";
                result.Msg = "参数不能为NULL";
                return result;
            }
            try
            {
                IDbContextFactory dbFactory = IocInstance.Resolve<IDbContextFactory>();
                using (IDbContext db = dbFactory.Create())
                {
                    // Each user keeps one settings row: the old row is deleted first, then the new
                    // one is inserted. The two statements are not wrapped in a transaction, so a
                    // failed insert leaves no saved row and the defaults come back.
                    string sql = "delete from Report_Cus_Config_CustomerBusinessAnalysis where eid=@eid";
                    db.Execute(sql, new { eid = SessionManager.EID });
                    // The owner is always taken from the session, never from the client data.
                    data.EID = SessionManager.EID;
                    // The insert lists no columns, so the value order must match the table's
                    // column order exactly.
                    sql = @"insert into Report_Cus_Config_CustomerBusinessAnalysis values (@SearchType ,@StartDate ,@EndDate ,@ChainType ,@AmountStatistics ,@SaleRank ,@CostSourceType ,@IsPass ,@IsDraft ,@IsOffer ,@IsOrder ,@IsSale ,@IsRefund ,@ShowChain ,@EID)";
                    // Parameters are filled by name from data's properties. StartDate and EndDate
                    // are stored even for preset search types, and SwitchDate replaces them when
                    // the settings are used.
                    db.Execute(sql, data);
                }
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = $"保存条件出错：{ex.Message}";
                return result;
            }
            return result;
        }

        /// <summary>
        /// Saves the recent-sale settings. The next Initialize passes them to both the recent-bill
        /// and recent-goods providers.
        /// </summary>
        [WebMethod]
        public ResultInfo SaveCustomerLatelySaleConfig(CustomerLatelySaleConfigData data)
        {
            ResultInfo result = new ResultInfo();
            if (data == null)
            {
                result.Code = "ERROR";
                result.Msg = "参数不能为NULL";
                return result;
            }
            try
            {
                IDbContextFactory dbFactory = IocInstance.Resolve<IDbContextFactory>();
                using (IDbContext db = dbFactory.Create())
                {
                    // The delete is keyed on the session user only, so other users' settings are
                    // not touched.
                    string sql = "delete from Report_Cus_Config_CustomerRecentSale where eid=@eid";
                    db.Execute(sql, new { eid = SessionManager.EID });
                    data.EID = SessionManager.EID;
                    // Positional insert; the order must follow the table's columns.
                    sql = @"insert into Report_Cus_Config_CustomerRecentSale values ( @IsShowDetail,@SearchType ,@SearchRule,@EID)";
                    db.Execute(sql, data);
                }
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = $"保存条件出错：{ex.Message}";
                return result;
            }
            return result;
        }

        /// <summary>
        /// Saves the top-ranking block settings, including chart style and NotChartSelect, which
        /// Initialize hands to the CustomerSaleTop provider.
        /// </summary>
        [WebMethod]
        public ResultInfo SaveCustomerSaleTopConfig(CustomerSaleTopConfigData data)
        {
            ResultInfo result = new ResultInfo();
            if (data == null)
            {
                result.Code = "ERROR";
                result.Msg = "参数不能为NULL";
                return result;
            }
            try
            {
                IDbContextFactory dbFactory = IocInstance.Resolve<IDbContextFactory>();
                using (IDbContext db = dbFactory.Create())
                {
                    string sql = "delete from Report_Cus_Config_CustomerSaleTop where eid=@eid";
                    db.Execute(sql, new { eid = SessionManager.EID });
                    data.EID = SessionManager.EID;
                    // This insert names its columns, so the table's column order does not matter
                    // here.
                    sql = @"insert into Report_Cus_Config_CustomerSaleTop ( ChartStyle,SearchType ,SearchRule,EID,NotChartSelect) values ( @ChartStyle,@SearchType ,@SearchRule,@EID,@NotChartSelect)";
                    db.Execute(sql, data);
                }
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = $"保存条件出错：{ex.Message}";
                return result;
            }
            return result;
        }

        /// <summary>
        /// Reloads the visit block with settings from the page. It skips the table check that
        /// GetData does, but the private overload still needs the company UseWLT setting and turns
        /// its own query failures into an empty object. An error result here therefore comes from
        /// elsewhere, for example from opening the database or from a null configData.
        /// </summary>
        [WebMethod]
        public ResultOutput<CustomerVisitData> GetCustomerVisitData(long bid, CustomerVisitConfigData configData)
        {
            ResultOutput<CustomerVisitData> result = new ResultOutput<CustomerVisitData>();
            try
            {
                IDbContextFactory dbFactory = IocInstance.Resolve<IDbContextFactory>();
                using (IDbContext db = dbFactory.Create())
                {
                    // SearchType 9999 skips the query and leaves ResultData null, as in the
                    // business method.
                    if (configData.SearchType != 9999)
                    {
                        result.ResultData = GetCustomerVisitData(bid, configData, db);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = $"获取最近拜访业务分析出错：{ex.Message}";
                return result;
            }
            return result;
        }

        /// <summary>
        /// Saves the visit settings: the search type, the custom start and end dates, and the owner
        /// taken from the session.
        /// </summary>
        [WebMethod]
        public ResultInfo SaveCustomerVisitConfig(CustomerVisitConfigData data)
        {
            ResultInfo result = new ResultInfo();
            if (data == null)
            {
                result.Code = "ERROR";
                result.Msg = "参数不能为NULL";
                return result;
            }
            try
            {
                IDbContextFactory dbFactory = IocInstance.Resolve<IDbContextFactory>();
                using (IDbContext db = dbFactory.Create())
                {
                    string sql = "delete from Report_Cus_Config_CustomerVisit where eid=@eid";
                    db.Execute(sql, new { eid = SessionManager.EID });
                    data.EID = SessionManager.EID;
                    // Positional insert; the order must follow the table's columns.
                    sql = @"insert into Report_Cus_Config_CustomerVisit values (@SearchType ,@StartDate ,@EndDate ,@EID)";
                    db.Execute(sql, data);
                }
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = $"保存条件出错：{ex.Message}";
                return result;
            }
            return result;
        }
        #endregion

        #region open单据弹窗
        /// <summary>
        /// Passes the bill type to the shared selector service and returns its result unchanged; no
        /// database work happens here.
        /// </summary>
        [WebMethod]
        public CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion

        /// <summary>
        /// The title is the customer's full name from pageParams followed by a fixed label; the
        /// page id is a fixed string.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "****",
                PageTitle = pageParams.BFullName + "客户画像"
            };
        }

        /// <summary>
        /// Loads everything Initialize needs on one database context: the customer row, the
        /// receivable balance, and each block's saved settings, using defaults where none exist.
        /// Business and visit results are computed here, while the recent-sale and top blocks only
        /// get their settings, which the providers use later. It also writes IsUseWLT into Context.
        /// </summary>
        private CustomerProfileData GetData()
        {
            // Replaced by baseData before returning. The empty object is never returned, because a
            // missing customer throws first.
            CustomerProfileData result = new CustomerProfileData();
            IDbContextFactory dbFactory = IocInstance.Resolve<IDbContextFactory>();
            using (IDbContext db = dbFactory.Create())
            {
                // Left joins keep the customer when it has no assist row, leaving those fields
                // null. The three last-bill dates are cut to their first 10 characters in style
                // 120, so the page receives plain year-month-day text.
                string sql = $@"select b.BID,b.UserCode busercode,b.FullName bfullname,isnull(c.Credit,-1) Credit,CAST(CONVERT(DATE, CONVERT(NVARCHAR(10), a.ltsaleorderday, 120)) as NVARCHAR) ltsaleorderday,CAST(CONVERT(DATE, CONVERT(NVARCHAR(10), a.ltsaleoutsday, 120)) as NVARCHAR) ltsaleoutsday,CAST(CONVERT(DATE, CONVERT(NVARCHAR(10), a.ltsalertday, 120)) as NVARCHAR) ltsalertday,a.armonth,a.skmonthday,a.armonth,a.ARLimitTime,a.dzdays,a.comment,a.ChkskMonthDay
                            from Bas_BType b
                            left join Bas_Btype_Credit c on b.BID = c.BID
                            left join Bas_BType_Assist a on b.BID = a.BID where b.bid=@bid";
                // A customer id with no Bas_BType row stops the page with an exception. A missing
                // credit row gives Credit -1.
                CustomerProfileData baseData = db.QueryFirstOrDefault<CustomerProfileData>(sql, new { bid = pageParams.Bid });
                if (baseData == null)
                {
                    throw new Exception("未找到正确的客户数据！");
                }
                // Example: ARTotal 1000, APTotal 200, PreARTotal 100 and PreAPTotal 50 give 1000 -
                // 200 - 100 + 50 = 750, which is passed through ToTotal and stored as text.
                YSYFTotalDto ysData = PublicAppService.GetBtypeArapInfo(pageParams.Bid, SessionManager.SID, 0, 0);
                // Receivable balance is receivables minus payables, minus advance receipts, plus
                // advance payments. Without the balance permission, the value is masked as "****".
                baseData.UseCredit = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL ? DigitConfigExtension.ToTotal(ysData.ARTotal - ysData.APTotal - ysData.PreARTotal + ysData.PreAPTotal).ToString() : "****";
                // Saved settings are keyed by the session user, not by customer, so one user's
                // layout applies to every customer profile they open.
                sql = @"select * from Report_Cus_Config_CustomerBusinessAnalysis where eid=@eid";
                CustomerBusinessConfigData customerbusinessconfigdata = db.QueryFirstOrDefault<CustomerBusinessConfigData>(sql, new { eid = SessionManager.EID });
                // With no saved settings, the defaults apply and only the offer block is switched
                // on.
                if (customerbusinessconfigdata == null)
                {
                    customerbusinessconfigdata = new CustomerBusinessConfigData();
                    customerbusinessconfigdata.IsOffer = true;
                }
                // SearchType 9999 is treated as switched off here too, so the business block is
                // queried only for other types.
                if (customerbusinessconfigdata.SearchType != 9999)
                {
                    // Uses pageParams.Bid here, while the web method uses the bid the page sends.
                    baseData.CustomerBusinessData = GetCustomerBusinessData(pageParams.Bid, customerbusinessconfigdata, db);
                }
                // The settings are attached even when the block is off, so the page can show the
                // user's saved choices.
                baseData.CustomerBusinessConfigData = customerbusinessconfigdata;

                sql = @"select * from Report_Cus_Config_CustomerRecentSale where eid=@eid";
                CustomerLatelySaleConfigData customerlatelysaleconfigdata = db.QueryFirstOrDefault<CustomerLatelySaleConfigData>(sql, new { eid = SessionManager.EID });
                // A missing row falls back to the class defaults, which Initialize then copies
                // into the two recent-sale providers.
                if (customerlatelysaleconfigdata == null)
                {
                    customerlatelysaleconfigdata = new CustomerLatelySaleConfigData();
                }
                baseData.CustomerLatelySaleConfigData = customerlatelysaleconfigdata;

                sql = @"select * from Report_Cus_Config_CustomerSaleTop where eid=@eid";
                CustomerSaleTopConfigData customerlategoodsconfigdata = db.QueryFirstOrDefault<CustomerSaleTopConfigData>(sql, new { eid = SessionManager.EID });
                // Same fallback for the top-ranking block, whose settings feed the CustomerSaleTop
                // provider.
                if (customerlategoodsconfigdata == null)
                {
                    customerlategoodsconfigdata = new CustomerSaleTopConfigData();
                }
                baseData.CustomerSaleTopConfigData = customerlategoodsconfigdata;

                // Visit data is shown only when the database holds user tables whose names start
                // with belrator. The flag is also passed to the page.
                sql = @"select * from sysobjects where name like 'belrator%' and xtype = 'u'";
                // Only whether any row comes back matters; the rows themselves are not used.
                bool usewlt = db.Query(sql).Count() > 0;
                // Only GetData sets this flag; the web methods do not.
                Context["IsUseWLT"] = usewlt;
                // When the flag is false, the visit settings and visit data stay unset on the
                // result.
                if (usewlt)
                {
                    sql = @"select * from Report_Cus_Config_CustomerVisit where eid=@eid";
                    CustomerVisitConfigData customervisitconfigdata = db.QueryFirstOrDefault<CustomerVisitConfigData>(sql, new { eid = SessionManager.EID });
                    if (customervisitconfigdata == null)
                    {
                        customervisitconfigdata = new CustomerVisitConfigData();
                    }
                    // 9999 skips the visit query but still attaches the settings.
                    if (customervisitconfigdata.SearchType != 9999)
                    {
                        baseData.CustomerVisitData = GetCustomerVisitData(pageParams.Bid, customervisitconfigdata, db);
                    }
                    baseData.CustomerVisitConfigData = customervisitconfigdata;
                }
                result = baseData;
            }
            return result;
        }

        /// <summary>
        /// Builds the business block from separate queries, each run only when its flag is set;
        /// blocks whose flag is off stay null. The queries share the date range from SwitchDate,
        /// the amount column chosen by AmountStatistics and the caller's database context. Example:
        /// AmountStatistics 2 with SaleRank 3 gives tstype taxtotal, num s.taxtotal and an empty
        /// fee.
        /// </summary>
        private CustomerBusinessData GetCustomerBusinessData(long bid, CustomerBusinessConfigData configData, IDbContext db)
        {
            var result = new CustomerBusinessData();
            string sql = string.Empty;
            DateTime? startDate = configData.StartDate;
            DateTime? endDate = configData.EndDate;
            // Saved custom dates are kept unless SearchType is a preset from 0 to 4, which
            // overwrites both.
            SwitchDate(configData.SearchType, ref startDate, ref endDate);
            //总额统计标准 1:价税合计、2:税额。其他：10.28，金额
            string tstype = string.Empty;
            // tstype names the amount column and is pasted straight into the SQL text. It can only
            // be one of three fixed column names, never user text, and each bill table must have a
            // column of that name as well as its Max, Reach and Back variants.
            switch (configData.AmountStatistics)
            {
                case 1:
                    tstype = "total";
                    break;
                case 2:
                    tstype = "taxtotal";
                    break;
                default:
                    tstype = "discounttotal";
                    break;
            }
            //客户排行 1:购销数量 2:购销毛利 3:购销总额
            string num = string.Empty;
            string fee = string.Empty;
            // num and fee are raw SQL fragments placed into the ranking query. The gross-profit
            // choice adds the fee deduction, but the exchange and return branches use only num, so
            // fees are not subtracted there.
            switch (configData.SaleRank)
            {
                case 1:
                    num = "s.Qty";
                    break;
                case 2:
                    num = "s.discounttotal-s.CostTotal";
                    // fee starts with a minus so it can be pasted right after num, giving
                    // s.discounttotal-s.CostTotal-s.ShareFee-s.totalfee as the ranked value.
                    fee = "-s.ShareFee-s.totalfee";
                    break;
                default:
                    // Any other rank type ranks by the same amount column the totals use; with
                    // AmountStatistics 1 this is s.total.
                    num = $"s.{tstype}";
                    break;
            }
            // Draft values collected here filter every sales query: 0 means an approved bill, 1 a
            // draft.
            List<int> draft = new List<int>();
            //0已审未.1草稿
            if (configData.IsPass)
            {
                draft.Add(0);
            }
            // Example: IsPass and IsDraft both set give the list 0 and 1 and the SQL string 0,1;
            // only IsPass gives the string 0.
            if (configData.IsDraft)
            {
                draft.Add(1);
            }

            // The offer block adds price-response bills of ARType 0 line by line. For ARType 1 it
            // keeps only the highest line within each item and period group, so alternative quotes
            // for the same item are not counted twice.
            if (configData.IsOffer)
            {
                // ResponsePriceCount counts index rows of BillType 184 in range for this customer.
                // GrossProfit takes each line's amount and subtracts the F_GetPtypeCost value
                // times MaxQty, then the TotalFee. ResponsePriceToOrderCount counts distinct
                // BillType 300 order bills linked back to those response lines, filtered by the
                // response's date and customer rather than the order's.
                sql = $@"select (select COUNT(*) from Bill_AskResponsePriceIndex where BillType=184 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and IsStop<>1) ResponsePriceCount,
                    ISNULL((select SUM(ISNULL(d.Max{tstype},0)) from Bill_PriceResponseBill d
                    inner join Bill_AskResponsePriceIndex i on d.BillNumberID=i.BillNumberID and d.BillType=i.BillType
                    where i.BillType=184 and i.ARType=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and i.IsStop<>1 and d.IsStop<>1),0)+ISNULL((select SUM(ISNULL(MaxTotal,0)) from(
                    select MAX(ISNULL(d.Max{tstype},0)) MaxTotal from Bill_PriceResponseBill d
                    inner join Bill_AskResponsePriceIndex i on d.BillNumberID=i.BillNumberID and d.BillType=i.BillType
                    where i.BillType=184 and i.ARType=1 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and i.IsStop<>1 and d.IsStop<>1
                    Group by d.PID,d.ItemID,d.MUID,d.StartDate,d.EndDate,d.BillNumberID,d.BillType) a),0) ResponsePriceTotal,
                    ISNULL((select SUM(ISNULL(d.Max{tstype},0)-ISNULL(dbo.F_GetPtypeCost(d.PID,@costSourceType,1,0,-1,d.MUID,isnull(d.MaxQty,1),-1,i.CID),0)*ISNULL(d.MaxQty,0)-ISNULL(d.TotalFee,0)) from Bill_PriceResponseBill d
                    inner join Bill_AskResponsePriceIndex i on d.BillNumberID=i.BillNumberID and d.BillType=i.BillType
                    where i.BillType=184 and i.ARType=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid  and i.IsStop<>1 and d.IsStop<>1),0)+ISNULL((select SUM(ISNULL(MaxTotal,0)) from(
                    select MAX(ISNULL(d.Max{tstype},0)-ISNULL(dbo.F_GetPtypeCost(d.PID,@costSourceType,1,0,-1,d.MUID,isnull(d.MaxQty,1),-1,i.CID),0)*ISNULL(d.MaxQty,0)-ISNULL(d.TotalFee,0)) MaxTotal from Bill_PriceResponseBill d
                    inner join Bill_AskResponsePriceIndex i on d.BillNumberID=i.BillNumberID and d.BillType=i.BillType
                    where i.BillType=184 and i.ARType=1 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid  and i.IsStop<>1 and d.IsStop<>1
                    Group by d.PID,d.ItemID,d.MUID,d.StartDate,d.EndDate,d.BillNumberID,d.BillType) a),0) GrossProfit,(select COUNT(*) from(
                    select o.BillNumberID,o.BillType from Bill_OrderBill o
                    inner join Bill_OrderIndex i on o.BillNumberID=i.BillNumberId and o.BillType=i.Billtype
                    inner join Bill_PriceResponseBill prb on o.FromBillNumberID=prb.BillNumberID and o.FromBillID=prb.Id AND O.FromBillType=prb.BillType
                    inner join Bill_AskResponsePriceIndex pri on prb.BillNumberID=pri.BillNumberID and prb.BillType=pri.BillType
                    where o.FromBillType=184 and i.BillType=300  and pri.BillDate>=@startDate and pri.BillDate<=@endDate and pri.DealBid=@bid  and pri.IsStop<>1 and prb.IsStop<>1
                    Group by o.BillNumberID,o.BillType)a) ResponsePriceToOrderCount";
                // costSourceType is bound only in this query, where it is passed into
                // F_GetPtypeCost.
                CustomerBusinessOfferData customerbusinessofferdata = db.QueryFirstOrDefault<CustomerBusinessOfferData>(sql, new { startDate = startDate, endDate = endDate, bid = bid, costSourceType= configData.CostSourceType });

                // A null row becomes an empty object, so the next line can set the flag without a
                // null check.
                result.CustomerBusinessOfferData = customerbusinessofferdata ?? new CustomerBusinessOfferData();
                // Cost source type 2 is passed on to the page so it can label the profit as based
                // on the reference cost price.
                result.CustomerBusinessOfferData.IsReferenceCostprice = configData.CostSourceType == 2;
            }
            // Order lines are grouped per bill first, so OrderCount counts bills. Unshipped
            // quantity per line is Qty - ReachQty + BackQty, floored at 0; for example, Qty 10,
            // ReachQty 7 and BackQty 2 give 5. Unshipped money uses the matching Reach and Back
            // amount columns and is 0 on lines whose unshipped quantity would be negative.
            if (configData.IsOrder)
            {
                // The done rate divides summed reached quantity by summed ordered quantity inside
                // SQL. If the ordered total is zero, the query fails and the whole call returns
                // the error result.
                sql = $@"select COUNT(*) OrderCount,SUM(TotalOrderQty) TotalOrderQty,SUM(UnshippedOrderQty) UnshippedOrderQty,SUM(TotalOrderMoney) TotalOrderMoney,SUM(UnshippedOrderMoney) UnshippedOrderMoney
                    ,Sum(TotalReachQty) / Sum(TotalOrderQty) OrderDoneRate from(
                    select SUM(o.Qty) TotalOrderQty,SUM(o.ReachQty-o.BackQty) TotalReachQty,SUM(case when o.Qty - o.ReachQty + o.BackQty <0 then 0 else o.Qty - o.ReachQty + o.BackQty end) UnshippedOrderQty,SUM(o.{tstype}) TotalOrderMoney,SUM(case when o.Qty - o.ReachQty + o.BackQty < 0 then 0 else o.{tstype}-o.Reach{tstype} + o.Back{tstype} end) UnshippedOrderMoney from Bill_OrderBill o
                    inner join Bill_OrderIndex i on o.BillNumberID=i.BillNumberId and o.BillType=i.Billtype
                    where i.Billtype=300 and i.BillDate>=@startDate and i.BillDate<=@endDate and o.IsStop<>1 and i.IsStop<>1 and i.DealBid=@bid
                    Group by i.BillNumberId,i.Billtype) a";
                CustomerBusinessOrderData customerbusinessorderdata = db.QueryFirstOrDefault<CustomerBusinessOrderData>(sql, new { startDate = startDate, endDate = endDate, bid = bid });

                // The fallback gives the page an empty order object instead of null.
                result.CustomerBusinessOrderData = customerbusinessorderdata ?? new CustomerBusinessOrderData();
            }
            // The sale query has five blocks. Block a counts distinct bill keys (number and type
            // joined as text, so equal numbers in different types differ) and goods. Block b
            // counts bills from the back-bill tables and exchange lines with InOrOut 0. Block c
            // sums gross profit and its rate, which is 0 when the amount sum is 0. Block d ranks
            // every customer by summed value with RANK, since it has no customer filter, then
            // picks this customer's rank. Block e sums PreferenceMoney. Example for d: totals 500,
            // 300, 300 and 100 rank 1, 2, 2 and 4 with SaleRankAll 4; a customer with no rows gets
            // SaleRank 0.
            if (configData.IsSale)
            {
                // The five blocks are joined on 1=1 so each contributes exactly one aggregate row.
                // LEFT JOIN keeps the result non-empty even when a block has no matching bills.
                sql = $@"SELECT a.*,b.*,c.*,d.*,e.* FROM
                        (select COUNT(distinct a.billStr) SaleCount,COUNT(distinct a.PID) SalePTypeCount,SUM(a.Qty) TotalSaleQty,SUM(a.Total) TotalSaleMoney from (
                    select a.billStr,a.PID,SUM(a.Qty) qty,SUM(a.Total) total from(
                    select Cast(s.BillNumberId as nvarchar) + '|' +Cast(s.BillType as nvarchar) billStr,s.PID,s.Qty,s.{tstype} Total from Bill_SaleBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=11 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select Cast(s.BillNumberId as nvarchar) + '|' +Cast(s.BillType as nvarchar) billStr,s.PID,s.Qty,s.{tstype} Total from Bill_RetailBill s
                    inner join Bill_RetailIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=305 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select Cast(s.BillNumberId as nvarchar) + '|' +Cast(s.BillType as nvarchar) billStr,s.PID,s.Qty,s.{tstype} Total from Bill_SaleGoodsExchangeBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=160 and s.InOrOut=1 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    ) a Group by a.billStr,a.PID) a) AS a
                    LEFT JOIN
	                    (select COUNT(*) SaleBackCount,SUM(a.Qty) TotalSaleBackQty,SUM(a.Total) TotalSaleBackMoney from (
                    select a.BillNumberId,a.BillType,SUM(a.Qty) qty,SUM(a.Total) total from(
                    select s.BillNumberId,s.BillType,s.Qty,s.{tstype} Total from Bill_RetailBackBill s
                    inner join Bill_RetailIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=215 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select s.BillNumberId,s.BillType,s.Qty,s.{tstype} Total from Bill_SaleBackBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=45 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select s.BillNumberId,s.BillType,s.Qty,s.{tstype} Total from Bill_SaleGoodsExchangeBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=160 and s.InOrOut=0 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    ) a Group by a.BillNumberId,a.BillType) a) AS b on 1=1
                    LEFT JOIN
	                    (select SUM(a.maoli) SalesGrossProfit,case when SUM(a.discounttotal)=0 then 0 else SUM(a.maoli)/SUM(a.discounttotal) end SalesGrossProfitRate from (
                    select ISNULL(SUM(ISNULL(s.discounttotal,0)),0)-ISNULL(SUM(ISNULL(s.CostTotal,0)),0)-ISNULL(SUM(ISNULL(s.sharefee,0)),0)-ISNULL(SUM(ISNULL(s.totalfee,0)),0) maoli,
                    SUM(ISNULL(s.discounttotal,0)) discounttotal
                    from Bill_SaleBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType in (11) and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all 
                    select ISNULL(SUM(-ISNULL(s.discounttotal,0)),0)-ISNULL(SUM(-ISNULL(s.CostTotal,0)),0) maoli,
                    SUM(-ISNULL(s.discounttotal,0)) discounttotal
                    from Bill_SaleBackBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType in (45) and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select ISNULL(SUM(ISNULL(s.discounttotal,0) ),0)-ISNULL(SUM(ISNULL(s.CostTotal,0)),0)-ISNULL(SUM(ISNULL(s.sharefee,0)),0)-ISNULL(SUM(ISNULL(s.totalfee,0)),0) maoli,
                    SUM(ISNULL(s.discounttotal,0)) discounttotal
                    from Bill_RetailBill s
                    inner join Bill_RetailIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType in (305) and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all 
                    select ISNULL(SUM(-ISNULL(s.discounttotal,0)),0)-ISNULL(SUM(-ISNULL(s.CostTotal,0)),0) maoli,
                    SUM(-ISNULL(s.discounttotal,0)) discounttotal
                    from Bill_RetailBackBill s
                    inner join Bill_RetailIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType in (215) and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                    union all 
                    select ISNULL(SUM(case when s.InOrOut=1 then ISNULL(s.discounttotal,0) else -ISNULL(s.discounttotal,0) end),0)-ISNULL(SUM(case when s.InOrOut=1 then ISNULL(s.CostTotal,0) else -ISNULL(s.CostTotal,0) end),0) maoli,
                    SUM(case when s.InOrOut=1 then ISNULL(s.discounttotal,0) else -ISNULL(s.discounttotal,0) end) discounttotal
                    from Bill_SaleGoodsExchangeBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=160 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0) a) AS C on 1=1
                    LEFT JOIN (
	                    select SUM(Case when a.DealBID=@bid then a.SaleRank else 0 end) SaleRank,Max(a.SaleRankAll) SaleRankAll from (
                    select a.DealBID,RANK() OVER (ORDER BY SUM(A.Total) DESC) AS SaleRank,COUNT(*) OVER () AS SaleRankAll from (
                    select i.DealBID,{num}{fee} as Total
                    from Bill_SaleBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=11 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.IfYearBill =0 and i.IsIni=0
                    union all 
                    select i.DealBID,{num}{fee} as Total
                    from Bill_RetailBill s
                    inner join Bill_RetailIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=305 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.IfYearBill =0 and i.IsIni=0
                    union all 
                    select i.DealBID,{num} as Total
                    from Bill_SaleGoodsExchangeBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=160 and s.InOrOut=1 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select i.DealBID,-({num}) as Total from Bill_RetailBackBill s
                    inner join Bill_RetailIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=215 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select i.DealBID,-({num}) as Total from Bill_SaleBackBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=45 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.IfYearBill =0 and i.IsIni=0
                    union all
                    select i.DealBID,-({num}) as Total from Bill_SaleGoodsExchangeBill s
                    inner join Bill_SaleIndex i on s.BillNumberId=i.BillNumberId AND S.BillType=I.BillType
                    where i.BillType=160 and s.InOrOut=0 and i.Draft in (select a from dbo.f_split(@draft,',')) and i.RedWord=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.IfYearBill =0 and i.IsIni=0) a
                    Group by a.DealBID) a ) d on 1=1
                    LEFT JOIN (
	                    select SUM(ISNULL(PreferenceMoney,0)) PreferenceMoney from(
                    select Sum(PreferenceMoney) PreferenceMoney from Bill_RetailIndex where BillType in (305) and Draft in (select a from dbo.f_split(@draft,',')) and RedWord=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and IfYearBill =0 and IsIni=0
                    union all
                    select -Sum(PreferenceMoney) PreferenceMoney  from Bill_RetailIndex where BillType in (215) and Draft in (select a from dbo.f_split(@draft,',')) and RedWord=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and IfYearBill =0 and IsIni=0
                    union all
                    select Sum(PreferenceMoney) PreferenceMoney from Bill_SaleIndex where BillType in (11) and Draft in (select a from dbo.f_split(@draft,',')) and RedWord=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and IfYearBill =0 and IsIni=0
                    union all
                    select -Sum(PreferenceMoney) PreferenceMoney from Bill_SaleIndex where BillType in (45) and Draft in (select a from dbo.f_split(@draft,',')) and RedWord=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and IfYearBill =0 and IsIni=0
                    union all
                    select Sum(PreferenceMoney) PreferenceMoney from Bill_SaleIndex where BillType in (160) and Draft in (select a from dbo.f_split(@draft,',')) and RedWord=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and IfYearBill =0 and IsIni=0
                    union all
                    select Sum(PreferenceMoney) PreferenceMoney from Bill_ARAPIndex where BillType in (4) and Draft in (select a from dbo.f_split(@draft,',')) and RedWord=0 and BillDate>=@startDate and BillDate<=@endDate and DealBid=@bid and IfYearBill =0 and IsIni=0) a) e on 1=1";

                // The draft list becomes a comma-joined string that f_split expands in SQL. With
                // neither IsPass nor IsDraft set, the string is empty and no sales rows match.
                result.CustomerBusinessSaleData = db.QueryFirstOrDefault<CustomerBusinessSaleData>(sql, new { startDate = startDate, endDate = endDate, bid = bid, draft = String.Join(",", draft) }) ?? new CustomerBusinessSaleData();
                // The comparison range is the earlier period from SwitchChainDate. Example:
                // month-to-date SearchType 2 on the 15th (the 1st to the 15th) compares with the
                // 1st to the 15th of the previous month; a preset week compares with the same
                // weekdays seven days earlier.
                if (configData.ShowChain)
                {
                    // Value is read without a null check. It relies on SwitchDate having filled
                    // the dates for preset types, or on the saved custom dates being present.
                    var start = startDate.Value;
                    var end = endDate.Value;
                    // start and end are DateTime copies, so startDate and endDate keep the current
                    // range; only the second query sees the shifted dates.
                    SwitchChainDate(configData.SearchType, ref start, ref end);
                    // Runs the same sales SQL again with only the dates changed, so the comparison
                    // figures come from exactly the same filters, draft states and ranking rules.
                    result.CustomerBusinessSaleChainData = db.QueryFirstOrDefault<CustomerBusinessSaleData>(sql, new { startDate = start, endDate = end, bid = bid, draft = String.Join(",", draft) }) ?? new CustomerBusinessSaleData();
                }
            }
            // Receipts always use approved, non-red bills, whatever IsPass and IsDraft say. Block
            // b sums open amounts due on or after today, grouped by due date (BillDate plus
            // AlertDay), and keeps only the earliest group through TOP 1. Block c sums every
            // sale-side open amount in range whose SettleState is not 2. Rows with AlertDay 9999
            // are left out of b and d.
            if (configData.IsRefund)
            {
                // The first block takes the latest date only from positive receipts, because
                // negative amounts have their date set to null. AID 39 and 34 are excluded from
                // the money lines.
                sql = @"SELECT a.*,b.*,c.*,d.* FROM
                        (select CAST(CONVERT(DATE, CONVERT(NVARCHAR(10), MAX(BillDate), 120)) as NVARCHAR) LastRefundDate,SUM(Total) RefundTotalMoney from (
                        select Case when b.Total<0 then null else i.BillDate end BillDate,b.Total from Bill_PreBill b
                        inner join Bill_ARAPIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                        where i.BillType=189 and i.RedWord=0 and i.Draft=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                        Union all 
                        select Case when b.TotalInMoney<0 then null else i.BillDate end BillDate,b.TotalInMoney Total from Bill_MulAccount b
                        inner join Bill_FundIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                        where i.BillType in(93) and i.RedWord=0 and i.Draft=0 and b.AID not in (39,34) and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                        Union all
                        select Case when b.TotalInMoney<0 then null else i.BillDate end BillDate,b.TotalInMoney Total from Bill_MulAccount b
                        inner join Bill_VIPChargeIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                        where i.BillType in(181,312) and i.RedWord=0 and i.Draft=0 and b.AID not in (39,34) and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                        Union all
                        select Case when (case i.BillType when 305 then b.TotalInMoney else -b.TotalInMoney end)<0 then null else i.BillDate end BillDate,case i.BillType when 305 then b.TotalInMoney else -b.TotalInMoney end Total from Bill_MulAccount b
                        inner join Bill_RetailIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                        where i.BillType in(305,215) and i.RedWord=0 and i.Draft=0 and b.AID not in (39,34) and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                        Union all
                        select Case when (case i.BillType when 45 then -b.TotalInMoney else b.TotalInMoney end)<0 then null else i.BillDate end BillDate,case i.BillType when 45 then -b.TotalInMoney else b.TotalInMoney end Total from Bill_MulAccount b
                        inner join Bill_SaleIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                        where i.BillType in(11,45,160) and i.RedWord=0 and i.Draft=0 and b.AID not in (39,34) and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0
                        Union all
                        select Case when b.Total<0 then null else i.BillDate end BillDate,Total from Bill_GatheringBill b
                        inner join Bill_ARAPIndex i on b.BillNumberID=i.BillNumberId and b.BillType=i.BillType
                        where i.BillType=4 and i.RedWord=0 and i.Draft=0 and b.AID not in (39,34) and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.IsIni=0) a) a
                        left join (select TOP 1 CAST(CONVERT(DATE, CONVERT(NVARCHAR(10), MAX(alertBillDate), 120)) as NVARCHAR) LatelyShouldRefundDate,SUM(ISNULL(a.TotalWjsMoney,0)) LatelyShouldTotalMoney from (
                        select DATEADD(DAY, i.alertday, i.BillDate) alertBillDate,ISNULL(TotalMoney,0) - ISNULL(TotalInMoney,0) - ISNULL(CompleteTotal,0) - ISNULL(preferencemoney,0)-ChargeOffTotal AS TotalWjsMoney 
                        from Bill_FundIndex i where i.BillType in(93) and i.RedWord=0 and i.Draft=0 and i.SettleState<>2 and i.AlertDay<>9999 and DATEADD(DAY, i.alertday, i.BillDate)>=CONVERT(DATE, CONVERT(NVARCHAR(10), GETDATE(), 120))
                        and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0
                        union all
                        select DATEADD(DAY, i.alertday, i.BillDate) alertBillDate,ISNULL(TotalMoney,0) - ISNULL(TotalInMoney,0) - ISNULL(CompleteTotal,0) - ISNULL(preferencemoney,0)-ChargeOffTotal AS TotalWjsMoney 
                        from Bill_VIPChargeIndex i where i.BillType in(181,312) and i.RedWord=0 and i.Draft=0 and i.SettleState<>2 and i.AlertDay<>9999 and DATEADD(DAY, i.alertday, i.BillDate)>=CONVERT(DATE, CONVERT(NVARCHAR(10), GETDATE(), 120))
                        and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0
                        union all
                        select DATEADD(DAY, i.alertday, i.BillDate) alertBillDate,case when i.billtype=45 then -(ISNULL(TotalMoney,0) - ISNULL(TotalInMoney,0) - ISNULL(CompleteTotal,0) - ISNULL(preferencemoney,0)-ChargeOffTotal) else (ISNULL(TotalMoney,0) - ISNULL(TotalInMoney,0) - ISNULL(CompleteTotal,0) - ISNULL(preferencemoney,0)-ChargeOffTotal) end AS TotalWjsMoney 
                        from Bill_SaleIndex i where i.BillType in(11,45,160) and i.RedWord=0 and i.Draft=0 and i.SettleState<>2 and i.AlertDay<>9999 and DATEADD(DAY, i.alertday, i.BillDate)>=CONVERT(DATE, CONVERT(NVARCHAR(10), GETDATE(), 120))
                        and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0) a
                        Group by alertBillDate
                        Order by alertBillDate) b on 1=1
                        left join (select isnull(SUM(TotalWjsMoney),0) SaleNotSettleTotalMoney from(
                        select case i.BillType when 45 then -(ISNULL(TotalMoney,0) - ISNULL(TotalInMoney,0) - ISNULL(CompleteTotal,0) - ISNULL(preferencemoney,0)-ChargeOffTotal) else ISNULL(TotalMoney,0) - ISNULL(TotalInMoney,0) - ISNULL(CompleteTotal,0) - ISNULL(preferencemoney,0)-ChargeOffTotal end AS TotalWjsMoney 
                        from Bill_SaleIndex i where i.BillType in(11,45,160) and i.RedWord=0 and i.Draft=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.SettleState<>2) a ) c  on 1=1
                        left join (select SUM(CASE WHEN (CONVERT(DATE, CONVERT(NVARCHAR(10), GETDATE(), 120))>A.skqx and TotalWjsMoney<>0) or a.BillDate>a.skqx then (case when A.skqx<A.BillDate then a.TotalWjsMoney+a.CompleteTotal else a.TotalWjsMoney end) else 0 end) SaleExpiredTotalMoney,
                        SUM(CASE WHEN (CONVERT(DATE, CONVERT(NVARCHAR(10), GETDATE(), 120))>A.skqx) then cqcount else 0 end) SaleExpiredCount,MAX(cqday) MaxExpiredDay from (
                        select CASE WHEN ROW_NUMBER() OVER (PARTITION BY a.billnumberid,a.billtype ORDER BY a.cqday) = 1 THEN 1 ELSE 0 END cqcount,CASE WHEN ROW_NUMBER() OVER (PARTITION BY a.billnumberid,a.billtype ORDER BY a.cqday) = 1 THEN TotalWjsMoney ELSE 0 END AS TotalWjsMoney,a.AlertDay,a.skqx,a.BillDate,a.CompleteTotal,a.cqday from (
                        select i.BillNumberId,i.BillType,i.alertday,DATEADD(DAY, i.alertday, i.BillDate) skqx,case i.BillType when 45 then -(ISNULL(i.TotalMoney,0) - ISNULL(i.TotalInMoney,0) - ISNULL(i.CompleteTotal,0) - ISNULL(i.preferencemoney,0)-i.ChargeOffTotal) else ISNULL(i.TotalMoney,0) - ISNULL(i.TotalInMoney,0) - ISNULL(i.CompleteTotal,0) - ISNULL(i.preferencemoney,0)-i.ChargeOffTotal end AS TotalWjsMoney,
                        ai.BillDate,ct.CompleteTotal,case when ai.BillDate < DATEADD(DAY, i.alertday, i.BillDate) or ai.BillDate IS null then 0 else DATEDIFF(day, DATEADD(DAY, i.alertday, i.BillDate),ai.BillDate) end cqday
                        from Bill_SaleIndex i 
                        Left join Bill_CompleteTotal ct on i.BillNumberId= ct.GoodsBillNumberID and i.BillType=ct.BillType
                        Left join Bill_ARAPIndex ai on ct.MoneyBillNumberID=ai.BillNumberId
                        where i.BillType in(11,160) and i.RedWord=0 and i.Draft=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.alertday<>9999 and ((ai.BillDate is null and i.SettleState<>2) or (ai.BillDate is not null))
                        union all
                        select i.BillNumberId,i.BillType,i.alertday,DATEADD(DAY, i.alertday, i.BillDate) skqx,ISNULL(i.TotalMoney,0) - ISNULL(i.TotalInMoney,0) - ISNULL(i.CompleteTotal,0) - ISNULL(i.preferencemoney,0)-i.ChargeOffTotal AS TotalWjsMoney,
                        ai.BillDate,ct.CompleteTotal,case when ai.BillDate < DATEADD(DAY, i.alertday, i.BillDate) or ai.BillDate IS null then 0 else DATEDIFF(day, DATEADD(DAY, i.alertday, i.BillDate),ai.BillDate) end cqday
                        from Bill_FundIndex i 
                        Left join Bill_CompleteTotal ct on i.BillNumberId= ct.GoodsBillNumberID and i.BillType=ct.BillType
                        Left join Bill_ARAPIndex ai on ct.MoneyBillNumberID=ai.BillNumberId
                        where i.BillType in(93) and i.RedWord=0 and i.Draft=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.alertday<>9999 and ((ai.BillDate is null and i.SettleState<>2) or (ai.BillDate is not null))
                        union all
                        select i.BillNumberId,i.BillType,i.alertday,DATEADD(DAY, i.alertday, i.BillDate) skqx,ISNULL(i.TotalMoney,0) - ISNULL(i.TotalInMoney,0) - ISNULL(i.CompleteTotal,0) - ISNULL(i.preferencemoney,0)-i.ChargeOffTotal AS TotalWjsMoney,
                        ai.BillDate,ct.CompleteTotal,case when ai.BillDate < DATEADD(DAY, i.alertday, i.BillDate) or ai.BillDate IS null then 0 else DATEDIFF(day, DATEADD(DAY, i.alertday, i.BillDate),ai.BillDate) end cqday
                        from Bill_VIPChargeIndex i 
                        Left join Bill_CompleteTotal ct on i.BillNumberId= ct.GoodsBillNumberID and i.BillType=ct.BillType
                        Left join Bill_ARAPIndex ai on ct.MoneyBillNumberID=ai.BillNumberId
                        where i.BillType in(181,312) and i.RedWord=0 and i.Draft=0 and i.BillDate>=@startDate and i.BillDate<=@endDate and i.DealBid=@bid and i.IfYearBill =0 and i.alertday<>9999 and ((ai.BillDate is null and i.SettleState<>2) or (ai.BillDate is not null))) a) a) d on 1=1";

                // In block d a bill can join several completion rows, so ROW_NUMBER keeps its open
                // amount and its count only on the first row. cqday is the number of days from the
                // due date to the linked money bill's date when that date is later, and 0
                // otherwise. For example, a bill due on the 10th and completed on the 15th gives
                // 5, and MaxExpiredDay takes the largest such value.
                result.CustomerBusinessRefundData = db.QueryFirstOrDefault<CustomerBusinessRefundData>(sql, new { startDate = startDate, endDate = endDate, bid = bid }) ?? new CustomerBusinessRefundData();
            }

            return result;
        }

        /// <summary>
        /// Counts the customer's sign-ins within the range. Separately, it finds the employee with
        /// the latest sign-in for this customer at any time, because the second subquery has no
        /// date filter.
        /// </summary>
        private CustomerVisitData GetCustomerVisitData(long bid, CustomerVisitConfigData configData, IDbContext db)
        {
            // Starts empty so the method returns a non-null object when UseWLT is off.
            CustomerVisitData customervisitdata = new CustomerVisitData();
            // This is a separate company-level switch from the table check in GetData; both must
            // be on for visits to be counted.
            if (CompanyConfigSettings.UseWLT)
            {
                DateTime? startDate = configData.StartDate;
                DateTime? endDate = configData.EndDate;
                // If SearchType is not a preset and the saved dates are null, the date comparisons
                // in SQL match nothing and the count is 0.
                SwitchDate(configData.SearchType, ref startDate, ref endDate);
                // SignTime is compared against the day after endDate, so sign-ins at any time on
                // the end date are counted.
                var sql = $@"select a.*,b.* from (
                         select COUNT(*) AS RecentVisitCount from Belrator_UserSignData where BTypeRecID=@bid and SignTime >= @startDate and SignTime < DATEADD(DAY, 1, @endDate)) a
                         left join (select TOP 1 CAST(CONVERT(DATE, CONVERT(NVARCHAR(10), MAX(SignTime), 120)) as NVARCHAR) AS RecentVisiDate,e.FullName AS RecentVisitEfullname from Belrator_UserSignData W
                         INNER JOIN belrator_user U ON W.LoginID=U.LoginID
                         INNER JOIN employee E ON U.TypeID_ = E.typeId 
                         where BTypeRecID=@bid
                         group by e.FullName
                         order by MAX(SignTime) desc
                         ) b on 1=1";

                // Any query failure is swallowed here and an empty object is returned, so the page
                // shows no visit figures instead of an error.
                try
                {
                    customervisitdata = db.QueryFirstOrDefault<CustomerVisitData>(sql, new { startDate = startDate, endDate = endDate, bid = bid }) ?? new CustomerVisitData();
                }
                catch
                {
                    customervisitdata = new CustomerVisitData();
                }
            }
            return customervisitdata;
        }
       

        /// <summary>
        /// Turns a preset search type into a date range ending today. Any other value (5 for a
        /// custom range, for example) leaves the caller's dates as given, which may be null.
        /// </summary>
        private void SwitchDate(int searchType, ref DateTime? startDate, ref DateTime? endDate)
        {
            switch (searchType)
            {
                // Seven days including today: on the 10th this gives the 4th to the 10th.
                case 0:
                    startDate = DateTime.Today.AddDays(-6);
                    endDate = DateTime.Today;
                    break;
                case 1:
                    // Monday-based week start: with DayOfWeek Sunday=0, (0-1+7)%7 = 6 days back,
                    // so a Sunday maps to the Monday before; a Wednesday (3) gives (3-1+7)%7 = 2
                    // days back.
                    startDate = DateTime.Today.AddDays(-((int)DateTime.Today.DayOfWeek - 1 + 7) % 7);
                    endDate = DateTime.Today;
                    break;
                case 2:
                    // Month to date: on the 17th this gives the 1st to the 17th of the same month.
                    startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    endDate = DateTime.Today;
                    break;
                case 3:
                    // Quarter start month: 3*((m-1)/3)+1 with integer division, so months 1-3 give
                    // 1, 4-6 give 4, 7-9 give 7, 10-12 give 10.
                    startDate = new DateTime(DateTime.Today.Year, 3 * ((DateTime.Today.Month - 1) / 3) + 1, 1);
                    endDate = DateTime.Today;
                    break;
                case 4:
                    // Year to date, starting on the first day of the current year.
                    startDate = new DateTime(DateTime.Today.Year, 1, 1);
                    endDate = DateTime.Today;
                    break;
            }
        }

        /// <summary>
        /// Moves a current period back to the period it is compared against. Types 0 and 1 shift a
        /// week, 2 a month, 3 a quarter, 4 a year, 5 by its own length. Any other type leaves the
        /// dates unchanged, so the comparison repeats the current period.
        /// </summary>
        private void SwitchChainDate(int searchType, ref DateTime startDate, ref DateTime endDate)
        {
            switch (searchType)
            {
                // Both types go back seven days. For type 1, a partial week from Monday to
                // Wednesday becomes Monday to Wednesday of the week before.
                case 0:
                case 1:
                    //最近7天、本周
                    startDate = startDate.AddDays(-7);
                    endDate = endDate.AddDays(-7);
                    break;
                case 2:
                    // When the period ends on the last day of its month, the previous period is
                    // made to run to the last day of the prior month. Shifting endDate by -1 month
                    // alone would give Feb 28 to Mar 30 mismatches, such as Mar 31 becoming Feb 28
                    // but Apr 30 becoming Mar 30.
                    if (endDate.Day == DateTime.DaysInMonth(endDate.Year, endDate.Month))
                    {
                        // Example: the 10th to the 30th of a 30-day month becomes the 10th of the
                        // previous month to the 9th of the current one, so the two periods meet
                        // without a gap.
                        startDate = startDate.AddMonths(-1);
                        endDate = startDate.AddMonths(1).AddDays(-1);
                    }
                    else
                    {
                        // When the end is not a month end, both dates move back one month.
                        // AddMonths clamps to the target month's last day, so a 30th moved into a
                        // 28-day month becomes its 28th.
                        startDate = startDate.AddMonths(-1);
                        endDate = endDate.AddMonths(-1);
                    }
                    break;
                case 3:
                    //假设某段时间为10月10日-12月31日，则前一段时间为7月10日-10月9日；
                    if (endDate.Day == DateTime.DaysInMonth(endDate.Year, endDate.Month))
                    {
                        // Counts how many months of the current quarter the period covers when it
                        // ends on a month's last day, so the previous period also ends on a month
                        // end. For an end in December, (12-1)%3+1 = 3; for an end in November it
                        // is 2.
                        int cntMon = (endDate.Month - 1) % 3 + 1;
                        startDate = startDate.AddMonths(-3);
                        // The end is rebuilt from the shifted start instead of shifted itself,
                        // because AddMonths on a month-end date can land before the true month end
                        // (e.g. Dec 31 minus 3 months gives Sep 30, but Nov 30 minus 3 gives Aug
                        // 30, not Aug 31).
                        endDate = startDate.AddMonths(cntMon).AddDays(-1);
                    }
                    else
                    {
                        // Both dates move back three months; for example, the 10th to the 20th of
                        // month 11 becomes the 10th to the 20th of month 8.
                        startDate = startDate.AddMonths(-3);
                        endDate = endDate.AddMonths(-3);
                    }
                    break;
                case 4:
                    //同比上周期，有抽象年的概念，12个月
                    startDate = startDate.AddYears(-1);
                    endDate = endDate.AddYears(-1);
                    break;
                case 5:
                    //自定义
                    int days = (endDate - startDate).Days + 1;
                    // Example: the 11th to the 20th gives days 10, and the comparison becomes the
                    // 1st to the 10th, directly before it.
                    startDate = startDate.AddDays(-days);
                    endDate = endDate.AddDays(-days);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps search types 0-3 to 5, 10, 15 and 20; any other type gives 0.
        /// </summary>
        private int SwitchSearchCount(int searchType)
        {
            int searchcount = 0;
            switch (searchType)
            {
                case 0:
                    searchcount = 5;
                    break;
                case 1:
                    searchcount = 10;
                    break;
                case 2:
                    searchcount = 15;
                    break;
                case 3:
                    searchcount = 20;
                    break;
                default:
                    break;
            }
            return searchcount;
        }
    }
}
