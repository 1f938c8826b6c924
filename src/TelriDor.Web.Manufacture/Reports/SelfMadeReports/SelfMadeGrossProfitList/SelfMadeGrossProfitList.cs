/*
 * Serves the gross-profit report page. Initialize fills Context with permission flags, default
 * dates, currency choices, "****" masks and five data providers that all share the same
 * pageParams. Ajax web methods then act on rows the user selects. Batch audit and reverse audit
 * send a comma-joined id list to stored procedures and return their messages, and on any exception
 * they log it and return null. The two bill-generation methods reject empty input with one Fail
 * entry. Otherwise they stamp the session user onto the input and hand it to
 * ISelfMadeProfitAppService.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Sale.PriceResponseBill.Dtos;
using System.Linq;
using TelriDor.Web.Core;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.BillCenter;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Application.Sale.SaleOrder.Dtos;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeGrossProfitList
{
    public class SelfMadeGrossProfitList : ReportBaseController<SelfMadeGrossProfitListPara>, IGridConfigColumns, ILimitPageID
    {

        public IPublicAppService PublicAppService;

        public SelfMadeGrossProfitList()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            Context["isDelete"] = LimitSetting.LIMIT_SELFMADEPROFIT_DELETE;
            Context["isauditbill"] = LimitSetting.LIMIT_AUDIT_SELFMADEPROFIT;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["PrintButton"] = LimitSetting.LIMIT_SELFMADE_SELFMADEPROFIT_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SELFMADE_SELFMADEPROFIT_EXPORT;
            Context["AllowProcessFunction"] = UserConfigSetting.allowprocessfunction;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Price-response bills need all three conditions: the limit is granted, the install is
            // not the S1 version, and the price-response setting is on.
            Context["isGenerateAskResponsePriceBill"] = LimitSetting.LIMIT_PRICE_RESPONSE_BILL && !VersionInfo.IsS1Version() && UserConfigSetting.IsPriceResponse;
            Context["isGnerateSaleOrderBill"] = LimitSetting.LIMIT_SALE_ORDER_BILL;
            // True when the user may create either kind of bill, so one of the two actions can be
            // offered even if the other is denied.
            Context["isGenerateBill"] = LimitSetting.LIMIT_PRICE_RESPONSE_BILL || LimitSetting.LIMIT_SALE_ORDER_BILL;


            //币种
            Context["Currencies"] = GetCurrencies();
            // This branch decides the final currency values, replacing the Context keys set just
            // above. With foreign currency off, Currencies is cleared to null and cid is forced to
            // 0, the same id as the "all currencies" entry.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsForeignCurrency"] = true;
                Context["cid"] = pageParams.CID;
            }
            else
            {
                Context["IsForeignCurrency"] = false;
                Context["Currencies"] = null;
                Context["cid"] = 0;
            }
            // Each of these keys is an empty string when the user may see the figure, and "****"
            // otherwise.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["ReportSettings_Salary"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
            // Profit needs both the cost-price and the sale-price limit. With only one of them
            // granted, it stays "****".
            Context["ReportSettings_Profit"] = LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";

            // List and detail get two separate provider instances of the same type, built from the
            // same pageParams.
            Context["ListDataSource"] = new SelfMadeGrossProfitListDataProvider(pageParams);
            Context["DetailDataSource"] = new SelfMadeGrossProfitListDataProvider(pageParams);
            Context["ProcedureDataSource"] = new SelfMadeGrossProfitProcedureDataProvider(pageParams);
            Context["MaterialDataSource"] = new SelfMadeGrossProfitMaterialDataProvider(pageParams);
            Context["FeeDataSource"] = new SelfMadeGrossProfitFeeDataProvider(pageParams);
        }

        /// <summary>
        /// The list starts with a fixed CID 0 entry, followed by every currency with Deleted = 0,
        /// sorted by sysrow ascending and then cid descending. For example, rows (sysrow 1, cid 3),
        /// (sysrow 1, cid 5) and (sysrow 0, cid 2) come out as cid 2, 5, 3 after the CID 0 entry.
        /// </summary>
        private List<AcCurrencyDto> GetCurrencies()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                List<AcCurrencyDto> currencyList = new List<AcCurrencyDto>();
                currencyList.Add(new AcCurrencyDto() { CID = 0, FullName = "所有币种" });

                string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by sysrow,cid desc";
                var currencies = dbContext.Query< AcCurrencyDto>(sql);
                currencyList.AddRange(currencies);

                return currencyList;
            }
        }

        //获取页面信息
        public override ReportPageInfo GetPageInfo()
        {
            // PageID is the limit key that controls search access to this page, and PageTitle is
            // the same text the fee provider uses as its report name.
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADE_SELFMADEPROFIT_SEARCH",
                PageTitle = "生产毛利预估查询"
            };
        }

        /// <summary>
        /// Returns the key under which this report's grid column settings are stored.
        /// </summary>
        public string GetLimitPageID()
        {
            return "REPORT.SELFMADE.SelfMadeGrossProfitListColumn";
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Passes the bill type straight to SelectorUtilsService and returns its result, with
            // no check of its own.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            ResultInfo resultInfo = new ResultInfo();

            // For example, ["12", "15"] becomes "12,15", and an empty list becomes an empty string
            // that still goes to the procedure.
            string billNumberIDs = string.Join(",", BillNumberIDList);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string errorMsg = string.Empty;

                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberIDs", billNumberIDs);
                    dbParams.Add("@BillType", BillType);
                    dbParams.Add("@Auditor", SessionManager.EID);
                    dbParams.Add("@Ip", PublicAppService.GetIP());

                    // Each row the procedure returns becomes one string, and the strings keep the
                    // order of the rows. The call runs on the context's current transaction.
                    return dbContext.Query<string>("Gp_BatchReverseAuditeManufactureBill", dbParams, dbContext.Transaction, true, null, System.Data.CommandType.StoredProcedure).ToList();
                }
                catch (Exception ex)
                {
                    // Any failure, including a failure while building the parameters, is logged at
                    // Debug level and yields null. Callers must therefore handle both null and a
                    // list.
                    Log.Log(TelriDor.LogLevel.Debug, ex.Message, ex);
                    return null;
                }
            }
        }

        [WebMethod]
        public List<string> BatchAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            ResultInfo resultInfo = new ResultInfo();

            string billNumberIDs = string.Join(",", BillNumberIDList);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string errorMsg = string.Empty;

                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberIDs", billNumberIDs);
                    // The audit time is sent as text, made from the web server's clock and
                    // formatted by the current culture, not as a typed date.
                    dbParams.Add("@AuditTime", DateTime.Now.ToString());
                    dbParams.Add("@BillType", BillType);
                    dbParams.Add("@Auditor", SessionManager.EID);
                    dbParams.Add("@Ip", PublicAppService.GetIP());


                    var result = dbContext.Query<ResultMessage>("Gp_BatchAuditeManufactureBill", dbParams, dbContext.Transaction, true, null, System.Data.CommandType.StoredProcedure).ToList();

                    // Only the Error field of each ResultMessage row is kept, so the caller gets
                    // one entry per row in row order, and an entry can be null or empty when a row
                    // has no error.
                    var list = result.Select(s => s.Error).ToList();
                    return list;
                }
                catch (Exception ex)
                {
                    Log.Log(TelriDor.LogLevel.Debug, ex.Message, ex);
                    return null;
                }
            }
        }

        [WebMethod]
        public List<GenBillOutputPro> GenerateAskResponsePriceBill(GeneratePriceResponseBillInput generateAskResponsePriceBillInput)
        {
            var result = new List<GenBillOutputPro>();
            // A null input, a null parameter list or an empty one all end here without calling the
            // service. The result then holds one Fail entry with a fixed message.
            if (generateAskResponsePriceBillInput == null || generateAskResponsePriceBillInput.GenPriceResponseBillBillParams == null || !generateAskResponsePriceBillInput.GenPriceResponseBillBillParams.Any())
            {
                result.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "没有可供生成的单据！请重试！"
                });
                return result;
            }
            var iAppService = Resolve<ISelfMadeProfitAppService>();
            // UserId and UserName are always overwritten from the session, so any values the
            // client sent for them are discarded.
            generateAskResponsePriceBillInput.UserId = SessionManager.EID;
            generateAskResponsePriceBillInput.UserName = SessionManager.UserName;
            result = iAppService.GenerateAskResponsePriceBill(generateAskResponsePriceBillInput);

            return result;
        }

        [WebMethod]
        public List<GenBillOutputPro> GenerateSaleOrderBill(GenerateSaleOrderBillInput generateSaleOrderBillInput)
        {
            var result = new List<GenBillOutputPro>();
            // The same guard as the price-response method: null or empty parameters give a single
            // Fail entry, and the service is not called.
            if (generateSaleOrderBillInput == null || generateSaleOrderBillInput.GenSaleOrderBillBillParams == null || !generateSaleOrderBillInput.GenSaleOrderBillBillParams.Any())
            {
                result.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "没有可供生成的单据！请重试！"
                });
                return result;
            }
            var iAppService = Resolve<ISelfMadeProfitAppService>();
            // The session user replaces any user id and name in the client input before the
            // service runs.
            generateSaleOrderBillInput.UserId = SessionManager.EID;
            generateSaleOrderBillInput.UserName = SessionManager.UserName;
            result = iAppService.GenerateSaleOrderBill(generateSaleOrderBillInput);

            return result;
        }
    }
}
