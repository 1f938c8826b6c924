/*
 * Serves the inquiry and quotation search page. The billtype value in the query string decides
 * which permission flags, page ID and title apply. Initialize fills the page Context with user
 * settings, permission flags and the data providers for the main list and the detail grids. The
 * web methods then act on the selected bills, mostly by passing comma-joined IDs, the operator EID
 * and the caller's IP to stored procedures, or by handing each bill to the auditing services and
 * counting the results. The two data providers each run one stored procedure keyed by bill type
 * and bill number, and list the columns that get totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.ReportModules.Common.Dtos;
using JalviTec.ORM;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI;
using System.Transactions;
using System.Data;
using System.Text.RegularExpressions;

namespace TelriDor.Web.ReportModules.Common.SearchAskResPrice
{
    /// <summary>
    /// Initialize, IdentityID and GetPageInfo each parse billtype from the query string on their
    /// own, so they agree only because they all compare that same integer with PRICEQUERY_VCHTYPE.
    /// </summary>
    public class SearchAskPriceBill : ReportBaseController<SearchPriceDataParam>
    {
        #region 页面初始化
        /// <summary>
        /// 页面控件相关初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Convert.ToInt32 throws FormatException on a non-numeric billtype, so no Context
            // entry is set in that case.
            var billtype = Convert.ToInt32(Request.Query["billtype"].ToString());
            Context["billtype"] = billtype;
            Context["btypelx"] = UserConfigSetting.BtypeAll;//客户供应商合并或者拆分
            // Only PRICEQUERY_VCHTYPE takes the inquiry permissions; every other billtype,
            // quotation included, falls to the else branch and takes the price-response
            // permissions.
            if (billtype == (int)TelriDor.Web.Models.BillType.PRICEQUERY_VCHTYPE)
            {
                Context["isPrint"] = LimitSetting.LIMIT_ASK_PRICE_SEARCH_PRINT;//打印
                Context["isExport"] = LimitSetting.LIMIT_ASK_PRICE_SEARCH_EXPORT;//导出
                Context["isDelete"] = LimitSetting.LIMIT_ASK_PRICE_DELETE;//删除
                Context["isStop"] = LimitSetting.LIMIT_BUY_ASKPRICE_STOP;//中止
                // Stopping a single detail reuses the whole-bill stop permission, so isStop and
                // isStopDetails always hold the same value; the quotation branch does the same.
                Context["isStopDetails"] = LimitSetting.LIMIT_BUY_ASKPRICE_STOP;//明细中止
                Context["ismodify"] = LimitSetting.LIMIT_ASK_PRICE_MODIFY;//修改
                Context["import"] = LimitSetting.LIMIT_ASK_PRICE_IMPORT;//导入
                Context["IsSaleOrder"] = false;//是不是销售报价单
                // A user with the cost-price permission gets an empty string, and any other user
                // gets the "****" mask, which the page uses for price columns.
                Context["ReportSettings_Price"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
             
            }
            else
            {
                // IsSaleOrder is true for every billtype that is not PRICEQUERY_VCHTYPE, not only
                // for the quotation type.
                Context["IsSaleOrder"] = true;//是不是销售报价单
                Context["isPrint"] = LimitSetting.LIMIT_PRICE_RESPONSE_SEARCH_PRINT;//打印
                Context["isExport"] = LimitSetting.LIMIT_PRICE_RESPONSE_SEARCH_EXPORT;//导出
                Context["isDelete"] = LimitSetting.LIMIT_PRICE_RESPONSE_DELETE;//删除
                Context["isStop"] = LimitSetting.LIMIT_PRICE_RESPONSE_STOP;//中止
                Context["isStopDetails"] = LimitSetting.LIMIT_PRICE_RESPONSE_STOP;//明细中止
                Context["ismodify"] = LimitSetting.LIMIT_PRICE_RESPONSE_MODIFY;//修改
                Context["import"] = LimitSetting.LIMIT_PRICE_RESPONSE_IMPORT;//导入
                // Quotations check the sale-price permission, not the cost-price one, for the same
                // mask.
                Context["ReportSettings_Price"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            }
           
          
            Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;//反审核是否影响采购单的完成状态
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["billdatestart"] = UserConfigSetting.MothFirstDay;//日期开始时间
            Context["billdateend"] = UserConfigSetting.NowDate;//日期截止时间

            // Gridtype 1 turns on tax only, 2 turns on discount only, 4 turns on both, and any
            // other value turns on neither. For example, Gridtype 2 gives HasTax false and
            // HasDiscount true.
            Context["HasTax"] =(UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            // The foreign-currency variants also need IsForeignCurrency, so with foreign currency
            // off they are false whatever Gridtype is.
            Context["foreignTax"] = ((UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4) && UserConfigSetting.IsForeignCurrency);
            Context["foreigndiscount"] = ((UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4) && UserConfigSetting.IsForeignCurrency);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;//外币
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;//赠品
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["BatchAuditVisible"] = LimitSetting.LIMIT_BILLBACTHREVIEW;//审核按钮的显示
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;//开启第三方支付

            // The main list provider gets pageParams directly. The three detail providers below
            // share one SearchPriceDetailParam instance that carries only the bill type, so
            // BillNumberId stays 0 until SetQueryParams replaces it.
            Context["AskPriceIndexDataSource"] = new SearchPriceDataProvider(pageParams);//主表Index
            SearchPriceDetailParam param = new SearchPriceDetailParam();
            param.BillType = pageParams.BillType;

            Context["AskPriceDataDetailSource"] = new SearchAskPriceDetailDataProvider(param);//询价明细

            Context["OrderDataDetailSource"] = new SearchPriceOrderDataProvider(param);//销售单查询

            Context["BuyDataDetailSource"] = new SearchPriceBuyDataProvider(param);//采购单查询
            
            // Currencies are read from the database only when foreign currency is on; otherwise
            // CurrencyList is null, and anything reading it has to handle null.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;//显示币种
                Context["CurrencyList"] = GetAC_CURRENCY();//币种汇率
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }

            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;//开启第三方支付

        }

        /// <summary>
        /// 币种下拉框
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            // string.Format has no placeholders here, so the SQL runs as written: non-deleted
            // currencies, highest sysrow first.
            string sql = string.Format(@"SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var list = context.Select(sql);
                // The extra entry with cid 0 and the "all currencies" label goes in at index 0,
                // ahead of every database row, and it has no rate key.
                list.Insert(0, new HashObject()
                {
                    {"cid",0},
                    {"cfullname","所有币种"}
                });
                return list;
            }
        }
        #endregion
        #region
        //批量反审核
        [WebMethod]
        public BillResultOutput BatchReverseAuditingBill(SearchPriceDataParam BillInfo, Int32 errorCount = 0)
        {
            // Each billInfos entry is copied in order into a BillInfoDetail with the same number,
            // type and code; an empty list sends an empty batch to the provider.
            ReverseAuditingParams reverseAuditingParams = new ReverseAuditingParams();
            reverseAuditingParams.BillInfos = new List<BillInfoDetail>();
            foreach (SearchPriceDetailParam par in BillInfo.billInfos)
            {
                reverseAuditingParams.BillInfos.Add(new BillInfoDetail
                {
                    BillNumberId = par.BillNumberId,
                    BillType = par.BillType,
                    BillCode = par.BillCode
                });
            }
            // errorCount is passed on unchanged, and the provider's output is returned as it is.
            return Resolve<IBillAuditingProvider>().BatchReverseAuditingBill(reverseAuditingParams, errorCount);
        }
        #endregion

        #region
        //批量到下级页面获取地址
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The selector service looks up the URL; this method adds no logic of its own.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion

        #region
        //双击打开下级单据
        [WebMethod]
        public string GetDownBill(int billnumberid, int billtype)
        {
            // Looks for bills whose detail rows name the given bill as their source through
            // FromBillNumberID and FromBillType, and returns the first one found as "code,label".
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billnumberid", billnumberid);
                param.Add("@billtype", billtype);
                // Each half of the UNION ALL joins an index table to its detail table on both
                // BillNumberId and BillType, and both halves use the same two parameters.
                string sql = @"select bi.BillCode,bi.billtype from Bill_BuyIndex bi inner join  Bill_BuyBill bb on bi.BillNumberId=bb.BillNumberId 
                        and bi.BillType=bb.BillType where bb.FromBillNumberID=@billnumberid and bb.FromBillType=@billtype union all
                                                    select bi.BillCode,bi.billtype from Bill_OrderIndex bi inner join  Bill_OrderBill bb on bi.BillNumberId=bb.BillNumberId 
                        and bi.BillType=bb.BillType where bb.FromBillNumberID=@billnumberid and bb.FromBillType=@billtype";
                // For billtype 184 a plain text replace swaps the buy index and detail tables for
                // the sale ones, so the first half searches sale bills; the order half does not
                // change.
                if (billtype == 184)
                {
                    sql = sql.Replace("Bill_BuyIndex", "Bill_SaleIndex");
                    sql = sql.Replace("Bill_BuyBill", "Bill_SaleBill");
                }
                // Only the first row is used even when several downstream bills exist, and the SQL
                // has no ORDER BY to fix which one that is.
                var row = context.SelectFirstRow(sql, param);//查询语句
                if (row == null)
                {
                    return "";
                }
                var type = row.GetValue<int>("billtype");
                string str = "";
                // Types other than the four listed leave the label empty, so the result becomes
                // "code," with a trailing comma.
                switch (type)
                {
                    case 300: str = "销售订单"; break;
                    case 301: str = "采购订单"; break;
                    case 34: str = "采购入库单"; break;
                    case 11: str = "销售出库单"; break;
                }
                // A missing billcode becomes an empty string, so a found row always gives at least
                // ",".
                return row.GetValue<string>("billcode", "") + "," + str;
            }
        }
        #endregion
        #region
        //明细中止
        [WebMethod]
        public string StopDetails(List<int> bids, int billnumberid, string reason, int billtype, int isstop)
        {
            // Stops or resumes the chosen detail rows of one bill through
            // Gp_StopAskPriceDetailBill, with isstop 1 meaning stop; the operator EID and the
            // client IP go along with the change.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The detail IDs travel as one comma-joined string, so [5, 9] becomes "5,9" and an
                // empty list becomes an empty string.
                param.Add("@BIDs", string.Join(",", bids));
                param.Add("@billnumberid", billnumberid);
                param.Add("@BillType", billtype);
                param.Add("@Reason", reason);
                param.Add("@IsStop", isstop);
                param.Add("@OperatoreId", SessionManager.EID);
                param.Add("@Ip", GetIP());
                int result = context.ExecuteReturnValueProcedure("Gp_StopAskPriceDetailBill", param);
                var name = (billtype == (int)TelriDor.Web.Models.BillType.PRICEQUERY_VCHTYPE) ? "询价单" : "报价单";
                var str = (isstop == 1) ? String.Format("{0}明细已是中止单，不能再中止！", name) : String.Format("{0}明细不是中止单，不能解除中止！", name);
                // Only a return value of 2 produces a message, chosen by isstop: with 1 it says
                // the detail is already stopped, otherwise that it is not stopped. Every other
                // return value gives an empty string.
                return (result == 2) ? str : "";
            }
        }
        #endregion
        #region
        //中止单据
        [WebMethod]
        public string StopBill(List<int> billnumberids, string reason, int billtype, int isstop)
        {
            // Works like StopDetails but on whole bills through Gp_StopAskPriceBill, sending the
            // bill numbers as one comma-joined string and mapping return value 2 the same way.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberIDs", string.Join(",", billnumberids));
                param.Add("@BillType", billtype);
                param.Add("@Reason", reason);
                param.Add("@IsStop", isstop);
                param.Add("@OperatoreId", SessionManager.EID);
                param.Add("@Ip", GetIP());
                var name = (billtype == (int)TelriDor.Web.Models.BillType.PRICEQUERY_VCHTYPE) ? "询价单" : "报价单";
                int result = context.ExecuteReturnValueProcedure("Gp_StopAskPriceBill", param);
                var str = (isstop == 1) ? String.Format("{0}已是中止单，不能再中止！", name) : String.Format("{0}不是中止单，不能解除中止！", name);
                return (result == 2) ? str : "";
            }
        }
        #endregion
        #region
        //编辑方式进入备注页面
        [WebMethod]
        public string EditComment(long BillNumberID, int BillType, string Comment, string Explain)
        {
            // Overwrites Comment and Explain on the Bill_AskResponsePriceIndex row that matches
            // both bill number and type; a bill with no matching row is not reported, and the
            // method always returns an empty string.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Comment", Comment);
                param.Add("@Explain", Explain);
                param.Add("@BillNumberId", BillNumberID);
                param.Add("@BillType", BillType);
                string sql = @"UPDATE [dbo].[Bill_AskResponsePriceIndex]
            SET
                Comment = @Comment,
                Explain = @Explain


            WHERE BillNumberId = @BillNumberId AND BillType = @BillType ";
                context.Execute(sql, param, context.Transaction);
            }
            return "";
        }

        #endregion
        #region
        //批量删除询价单
        [WebMethod]
        public List<string> DeleteAskPriceBill(List<int> billnumberids,int billtype)
        {
            // Sends the comma-joined bill numbers, the operator EID and the IP to
            // Gp_BatchDelAskBill as a stored procedure, and returns each string it yields as one
            // list item.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billnumberids", string.Join(",", billnumberids));
                param.Add("@billtype", billtype);
                param.Add("@OperateEID", SessionManager.EID);
                param.Add("@IP", GetIP());
                return context.Query<string>("Gp_BatchDelAskBill", param, context.Transaction, true, null, CommandType.StoredProcedure).ToList();
            }
        }
        #endregion
        #region
        /// <summary>
        /// 批量审核单据
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public BacthAuditOutput doBacthAduitBill(List<BillTypeIdDto> dtos)
        {
            // Audits the bills one at a time on one shared context and counts the outcomes.
            // Successes are counted by AuditType, and each failure adds its message to the
            // AuditOutput list.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                BacthAuditOutput backoutput = new BacthAuditOutput();
                List<AuditOutput> auditList = new List<AuditOutput>();
                try
                {
                    var _tempCommon = Resolve<ICommonBasInfoManger>();

                    foreach (var dto in dtos)
                    {
                        var output = _tempCommon.BacthAduitBill((long)Convert.ToInt32(dto.BillNumberId), dto.BillType, dto.BillCode, context);
                        // A successful result whose AuditType is neither NoNeedAudit nor WaitAudit
                        // is counted nowhere.
                        if (output.Issuccess)
                        {
                            if (output.AuditType == "NoNeedAudit")
                            {
                                backoutput.NoNeedAuditCount += 1;
                            }
                            else if (output.AuditType == "WaitAudit")
                            {
                                backoutput.WaitAuditCount += 1;
                            }
                        }
                        else
                        {
                            var backOut = new AuditOutput();
                            backoutput.ErrorCount += 1;
                            backOut.data = output.Message;
                            auditList.Add(backOut);
                        }
                    }
                    backoutput.AuditOutput = auditList;
                    return backoutput;
                }
                catch (Exception)
                {
                    // Any exception ends the loop. Bills already processed keep their counts, one
                    // more error with a generic message is added, and the method still returns
                    // normally instead of throwing.
                    var backOut = new AuditOutput();
                    backoutput.ErrorCount += 1;
                    backOut.data = "单据数据存在错误，无法提交审核!";
                    auditList.Add(backOut);
                    backoutput.AuditOutput = auditList;
                    return backoutput;
                }
            }
        }
        #endregion
        /// <summary>
        /// 获取IP地址
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            //如果使用代理，获取真实IP
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // The sources are tried in order, X-Forwarded-For, then REMOTE_ADDR, then
            // UserHostAddress, and the first non-empty one is kept.
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            //这是验证IP 有效性的正则表达式
            string RegexStr =
                @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip))
            {
                if (Regex.IsMatch(ip, RegexStr))
                {
                    return ip;
                }
            }
            return "127.0.0.1";
        }
        #region 报表ID ,报表标题
        /// <summary>
        /// Has to match the PageID in GetPageInfo; both choose the inquiry ID only for
        /// PRICEQUERY_VCHTYPE, and every other billtype gets the price-response ID.
        /// </summary>
        public override string IdentityID()//报表ID
        {
            if (Convert.ToInt32(Request.Query["billtype"].ToString()) == (int)TelriDor.Web.Models.BillType.PRICEQUERY_VCHTYPE)
            {
                return "LIMIT_AskPrice_SEARCH";
            }
            else
            {
                return "LIMIT_PRICERESPONSE_SEARCH";
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            // The title follows the same billtype test as IdentityID, so the page ID and the title
            // always change together.
            if (Convert.ToInt32(Request.Query["billtype"].ToString()) == (int)TelriDor.Web.Models.BillType.PRICEQUERY_VCHTYPE)
            {
                return new ReportPageInfo
                {
                    PageID = "LIMIT_AskPrice_SEARCH",
                    PageTitle = "询价单查询"
                };
            }
            else
            {
                return new ReportPageInfo
                {
                    PageID = "LIMIT_PRICERESPONSE_SEARCH",
                    PageTitle = "报价单查询"
                };
            }
        }
        #endregion
    }
    /// <summary>
    /// 询价/报价明细查询
    /// </summary>
    [Serializable]
    public class SearchAskPriceDetailDataProvider : ReportMemoryDataSource<SearchPriceDetailParam>
    {
        /// <summary>
        /// Binds to the session's connection string and keeps queryParams, which Query reads each
        /// time it runs.
        /// </summary>
        public SearchAskPriceDetailDataProvider(SearchPriceDetailParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override System.Data.DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@BillType", queryParams.BillType);
            param.Add("@BillNumberID", queryParams.BillNumberId);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Web_SearchPriceDetail returns the rows for one bill, keyed by
                // queryParams.BillType and BillNumberId, and the context is disposed once the
                // table has been returned.
                return context.QueryDataTable("Web_SearchPriceDetail", param, null, null, CommandType.StoredProcedure, true);
            }
        }
        public override void SetQueryParams(SearchPriceDetailParam argument)
        {
            // A null argument keeps the previous parameters instead of clearing them, so the last
            // selected bill stays in effect.
            if (argument == null)
            {
                return;
            }
            queryParams = argument;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("minmqty");
            items.Add("maxmqty");
            items.Add("nmintotal");
            items.Add("nmaxtotal");
            items.Add("nmindiscounttotal");
            items.Add("nmaxdiscounttotal");
            items.Add("nmintaxmoney");
            items.Add("nmaxtaxmoney");
            items.Add("nmaxtaxtotal");
            items.Add("nmintaxtotal");
            items.Add("orderqty");
            items.Add("reachqty");
            items.Add("backqty");
            items.Add("minfloatqty");
            items.Add("maxfloatqty");
            items.Add("mintotal");
            items.Add("maxtotal");
            items.Add("mindiscounttotal");
            items.Add("maxdiscounttotal");
            items.Add("mintaxmoney");
            items.Add("maxtaxmoney");
            items.Add("mintaxtotal");
            items.Add("maxtaxtotal");
            // Logistics fee totals are added only for PRICERESPONSE_VCHTYPE; inquiry bills never
            // add ntotalfee.
            if (this.queryParams.BillType == (int)TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE)
            {
                items.Add("ntotalfee");//物流费用
            }
            // The base overload runs after the fixed columns and also receives the user's
            // IsUseDefineTextSum setting.
            AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            var name = "询价单查询-询价明细";
            // The inquiry name is the default, so any billtype other than PRICERESPONSE_VCHTYPE
            // gets the inquiry label.
            if (queryParams.BillType == (int)TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE)
            {
                name = "报价单查询-报价明细";
            }
            return name;
        }
    }
    #region   采购询价单查询下级的单据源


    /// <summary>
    /// 采购单查询
    /// </summary>
    [Serializable]
    public class SearchPriceBuyDataProvider : ReportMemoryDataSource<SearchPriceDetailParam>
    {

        public SearchPriceBuyDataProvider(SearchPriceDetailParam param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        protected override System.Data.DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@BillType", queryParams.BillType);
            param.Add("@BillNumberID", queryParams.BillNumberId);
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Same pattern as the detail provider, but it reads Web_SeachPriceBuybill for the
                // bills generated from the selected one.
                return context.QueryDataTable("Web_SeachPriceBuybill", param, null, null, CommandType.StoredProcedure, true);
            }
        }
        public override void SetQueryParams(SearchPriceDetailParam argument)
        {
            if (argument == null)
            {
                // As in the detail provider, a null argument leaves the current bill selection as
                // it is.
                return;
            }
            queryParams = argument;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These totals cover quantity, amount and tax columns plus their n-prefixed
            // counterparts, with no bill-type condition, unlike the detail provider.
            items.Add("qty");
            items.Add("floatqty");
            items.Add("total");
            items.Add("discounttotal");
            items.Add("taxmoney");
            items.Add("taxtotal");
            items.Add("backqty");
            items.Add("ntotal");
            items.Add("ndiscounttotal");
            items.Add("ntaxmoney");
            items.Add("ntaxtotal");
            AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            var name = "询价单查询-到货明细";
            if (queryParams.BillType == (int)TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE)
            {
                // Quotations get the delivery-detail title; all other bill types get the
                // arrival-detail title.
                name = "报价单查询-发货明细";
            }
            return name;
        }
    }
    #endregion
}
