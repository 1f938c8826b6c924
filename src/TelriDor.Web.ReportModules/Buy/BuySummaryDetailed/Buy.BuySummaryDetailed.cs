/*
 * Sets up the detailed purchase summary report page, whose config ids and titles depend on whether
 * InputType is "G" or "J". The constructor resolves the shared public service and loads the grid's
 * visible columns for the current employee. Initialize then fills Context with dates, flags,
 * column visibility switches, a data provider built from the page parameters, and the print,
 * export and QC permissions. InitConfigId, GetPageConfigID and GetPageInfo each branch on
 * InputType on their own, so adding an input type means checking all three. GetLoadUrl is a web
 * method that passes a bill type on to the selector service.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Buy.BuySummaryDetailed
{
    public class BuySummaryDetailed : ReportBaseController<BuySummaryDetailedPagaParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Missing dates fall back to UserConfigSetting's month-start and current dates.
            Context["startdate"] = pageParams.StartDate ?? UserConfigSetting.MothFirstDay;
            Context["enddate"] = pageParams.EndDate ?? UserConfigSetting.NowDate;

            Context["ispass"] = pageParams.IsPass == 1 ? true : false;
            Context["isdraft"] = pageParams.isdraft == 1 ? true : false;

            Context["InputPorJ"] = pageParams.InputType == "G" ? true : false;
            Context["InputPorG"] = pageParams.InputType == "J" ? true : false;

            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // Price total and advantage total columns start hidden, and every other column listed
            // here starts visible.
            Context["pricetotalVisible"] = false;
            Context["advantagetotalVisible"] = false;
            Context["sum_qtyVisible"] = true;
            Context["priceVisible"] = true;
            Context["sum_totalVisible"] = true;
            Context["sum_taxtotalVisible"] = true;
            Context["taxgeVisible"] = true;
            Context["salePriceVisible"] = true;
            Context["taxPriceVisible"] = true;
            Context["saleTotalVisible"] = true;
            Context["discountgeVisible"] = true;
            Context["discountVisible"] = true;
            Context["taxVisible"] = true;


            // The provider gets the same pageParams instance, so it queries with the filters the
            // page was opened with.
            Context["buysummarydetailedlist"] = new BuySummaryDetailedDataProvider(pageParams);
            Context["isPrint"] = LimitSetting.LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH_EXPORT;
            // QC items show only when QC purchasing is on in user settings and the user also holds
            // the QC report view permission.
            Context["showQCItem"] = UserConfigSetting.AllowBuyQC && LimitSetting.LIMIT_BUYQC_REPORT_VIEW;
        }

        /// <summary>
        /// The base id is replaced only for "G" or "J", and "_0" is always appended; for example,
        /// "J" yields "LIMIT_SUPPLY_BUY_STAT_DETAILSUMMARY_0", while any other type turns base id X
        /// into "X_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var result = base.InitConfigId(entity);
            if (pageParams.InputType == "G")
            {
                result = "LIMIT_GOODS_BUY_STAT_DETAILSUMMARY";
            }
            if (pageParams.InputType == "J")
            {
                result = "LIMIT_SUPPLY_BUY_STAT_DETAILSUMMARY";
            }
            return string.Format("{0}_0", result);
        }

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            var result = base.GetPageConfigID(pageConfigID);
            // For "J" the value under key "383" becomes "384"; the Keys check stops the indexer
            // from adding that key when the base dictionary lacks it.
            if (pageParams.InputType == "J" && result.Keys.Contains("383"))
            {
                result["383"] = "384";
            }
            return result;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Runs before Initialize, so DtColumns is loaded without pageParams, using only the
        /// "buyOrder" grid key and the session EID.
        /// </summary>
        public BuySummaryDetailed() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("buyOrder", SessionManager.EID);
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Only "G" gets the goods title; any other value, including null, takes the supplier
            // branch, and both branches share one PageID.
            if (pageParams.InputType == "G")
            {
                return new ReportPageInfo()
                {
                    PageID = "LIMIT_BUY_TOTAL_Details",
                    PageTitle = "商品采购汇总明细表",
                    ReportName = "采购汇总明细表"
                };
            }
            else
            {
                return new ReportPageInfo()
                {
                    PageID = "LIMIT_BUY_TOTAL_Details",
                    PageTitle = "供货商采购汇总明细表",
                    ReportName = "采购汇总明细表"
                };
            }
        }

        private Tuple<string, string> GetUserCodeAndName(string id, string inputType)
        {
            string sql = string.Empty;
            if (inputType == "J")
            {
                sql = "SELECT usercode,fullname FROM dbo.Bas_Btype WHERE BID = @id";
            }
            if (inputType == "G")
            {
                sql = "SELECT usercode,fullname FROM dbo.Bas_Ptype WHERE PID = @id";
            }
            if (!sql.IsNullOrWhiteSpace())
            {
                var db = new SqlDbParameters();
                db.Add("@id", id);
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    dynamic info = context.QueryFirstOrDefault(sql, db);
                    if (info != null)
                    {
                        return new Tuple<string, string>(info.usercode, info.fullname);
                    }
                }
            }
            return new Tuple<string, string>("", "");
        }
    }

}
