/*
 * Serves the workshop material summary line report, following the same flow as the detail report.
 * Initialize puts the provider, dates and permission flags into Context. The provider runs
 * Web_SearchSelfMadeStockTotalLine with a smaller filter set plus DisplayZero, then post-processes
 * each row's unit columns. Unit text is built per row and then blanked for rows with a nonzero
 * sonnum. AddSummaryItems totals the opening, period and closing quantity columns and masks their
 * money totals for users who fail the cost-price check.
 */
using System;
using System.Data;
using System.IO;
using JalviTec.ORM;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeStockTotal.Line
{
    /// <summary>
    /// 8.1.车间物料汇总线性表
    /// </summary>
    public class SelfMadeStockTotalLine : ReportBaseController<SelfMadeStockTotalLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The provider takes the current pageParams, and the Context keys are the names the
            // page reads.
            Context["SelfMadeStockTotalLineDataSource"] = new SelfMadeStockTotalLineDataProvider(pageParams);
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = true;
            Context["checkdetails"] = true;
            Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPMATERIAL_INVENTORY_EXPORT;
            Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPMATERIAL_INVENTORY_PRINT; //第三界面打印权限
            Context["isusedoubleunit"] =UserConfigSetting.DoubleUnit;

        }
        /// <summary>
        /// Always returns "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_LINE_0", whatever the entity
        /// holds.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var configid = base.InitConfigId(entity);
            configid = "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_LINE";
            return string.Format("{0}_{1}", configid, 0);
        }
        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo info = new ReportPageInfo()
            {
                PageID = "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_LINE",
                PageTitle = "车间物料汇总线性表"
            };
            return info;
        }
    }

    /// <summary>
    /// WID, PCID, BrandID and MaterialBrandid default to empty strings. DisplayZero is an int flag
    /// passed to the procedure unchanged.
    /// </summary>
    [Serializable]
    public class SelfMadeStockTotalLinePageParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Parid { get; set; }
        public string SID { get; set; }
        public string WID { get; set; } = "";
        public string SaleOrderBillCode { get; set; }
        public string SelfMadeTaskBillCode { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; } = "";
        public string BrandID { get; set; } = "";
        public string MaterialPid { get; set; }
        public string MaterialPcid { get; set; }
        public string MaterialBrandid { get; set; } = "";
        public int DisplayZero { get; set; }
        public string BillType { get; set; }

    }

    [Serializable]
    public class SelfMadeStockTotalLineDataProvider : Web.Core.DataProviderQuery.ReportMemoryDataSource<SelfMadeStockTotalLinePageParams>
    {
        protected string BillType = "";
        public SelfMadeStockTotalLineDataProvider(SelfMadeStockTotalLinePageParams argument)
          : base(ConnectionUtils.GetSessionConnectionString, argument)
        { }
        protected override DataTable Query()
        {
            // Only Parid, SID and WID go through AsEmptyIfNull. The remaining filters are handed
            // to SqlDbParameters as they are, so properties without defaults may be null there.
            SqlDbParameters param = new SqlDbParameters
                {
                    { "@StartDate", queryParams.StartDate },
                    { "@EndDate", queryParams.EndDate },
                    { "@Parid", queryParams.Parid.AsEmptyIfNull() },
                    { "@SIds", queryParams.SID.AsEmptyIfNull() },
                    { "@WIds", queryParams.WID.AsEmptyIfNull() },
                    { "@OperatorId",  SessionManager.EID},
                    { "@SaleOrderBillCode", queryParams.SaleOrderBillCode },
                    { "@SelfMadeTaskBillCode", queryParams.SelfMadeTaskBillCode },
                    { "@PIDs", queryParams.PID },
                    { "@PCIDs", queryParams.PCID },
                    { "@BrandIDs", queryParams.BrandID },
                    { "@MaterialPids", queryParams.MaterialPid },
                    { "@MaterialPcids", queryParams.MaterialPcid },
                    { "@MaterialBrandIDs", queryParams.MaterialBrandid },
                    { "@DisplayZero", queryParams.DisplayZero },
                    { "@BillType", queryParams.BillType }
                };
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dt = dbcontext.QueryDataTable("Web_SearchSelfMadeStockTotalLine", param, commandType: System.Data.CommandType.StoredProcedure);
                GetResultTable(dt);
                return dt;
            }
        }
        public override void SetQueryParams(SelfMadeStockTotalLinePageParams argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// 处理双计量单位
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public System.Data.DataTable GetResultTable(System.Data.DataTable dt)
        {
            // Adds dwgx to the table it is given, so calling it twice on one table throws on the
            // duplicate column name.
            dt.Columns.Add("dwgx", typeof(string));

            bool IsUseDouble = UserConfigSetting.DoubleUnit;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                // With double units off, a row whose sonnum text is not "0" loses its auxiliary
                // unit name before dwgx is built. The test compares text, so a sonnum of "0.00" is
                // also cleared here. Such a row then keeps a dwgx like "1box=12" with no trailing
                // unit, because the decimal check below treats "0.00" as zero.
                if (!IsUseDouble)
                {
                    if (dr["sonnum"].ToString() != "0")
                        dr["bufullname"] = "";
                }

                if (Convert.ToDouble(dr["rate"]) == 0)
                { dr["dwgx"] = ""; }
                else
                {
                    // The text follows the pattern "1" + stock unit + "=" + rate + auxiliary unit.
                    // For example, stock unit "box", rate 12 and auxiliary unit "pcs" give
                    // "1box=12pcs", with the rate formatted by the TranslateRate digit setting.
                    dr["dwgx"] = "1" + dr["kufullname"] + "=" + DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["rate"]),DigitType.TranslateRate) + dr["bufullname"];
                }

                // Runs after dwgx is built and overrides it. Any row with a nonzero sonnum ends
                // with all three unit columns empty, whatever the double-unit setting.
                if (Convert.ToDecimal(dr["sonnum"]) != decimal.Zero)
                {
                    dr["dwgx"] = "";
                    dr["bufullname"] = "";
                    dr["kufullname"] = "";
                }
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Quantities are totalled for the opening, added, reduced and closing groups, each as
            // qty, kqty and floatqty.
            items.Add("iniqty");
            items.Add("inikqty");
            items.Add("inifloatqty");
            items.Add("bqaddqty");
            items.Add("bqaddkqty");
            items.Add("bqaddfloatqty");
            items.Add("bqreduceqty");
            items.Add("bqreducekqty");
            items.Add("bqreducefloatqty");
            items.Add("qmqty");
            items.Add("qmkqty");
            items.Add("qmfloatqty");
            // Real money totals are shown only for the user with EID 2 or a user granted
            // LIMIT_CHECKCOSTPRICE. Everyone else sees "****" for all four money totals.
            if (SessionManager.EID != 2 && !TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                items.Add("initotal", "****");
                items.Add("bqaddtotal", "****");
                items.Add("bqreducetotal", "****");
                items.Add("qmtotal", "****");
            }
            else
            {
                items.Add("initotal");
                items.Add("bqaddtotal");
                items.Add("bqreducetotal");
                items.Add("qmtotal");
            }
        }
        public override string reportName()
        {
            return "车间库存汇总线性表";
        }
    }
}
