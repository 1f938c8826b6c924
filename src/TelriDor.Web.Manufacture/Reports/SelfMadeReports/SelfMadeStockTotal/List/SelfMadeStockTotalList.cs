/*
 * Defines the workshop material summary tree report: a page controller and a data provider that
 * loads the report rows. The controller puts the default date range, permission flags and a
 * provider built from the page parameters into the page context. The provider's Query sends every
 * filter in SelfMadeStockTotalListPageParams to one stored procedure. GetResultTable then rewrites
 * the unit columns of each returned row in place. Summary columns are registered separately, and
 * the four total columns are masked unless the session passes the cost-price check.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script.UI;
using Microsoft.SqlServer.Server;
using System.Data.SqlClient;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeStockTotal.List
{
    /// <summary>
    /// 车间物料汇总树形表
    /// </summary>
    public class SelfMadeStockTotalList : ReportBaseController<SelfMadeStockTotalListPageParams>
    {

        /// <summary>
        /// Calls base first, then sets the context values the page reads: a date range from user
        /// config, search and detail flags, export and print rights from limit settings, and the
        /// double-unit flag. The data source is built from pageParams, so it sees the parameters as
        /// they are at this point.
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
            this.Context["showStype"] = UserConfigSetting.IfSType;
            this.Context["SearchButton"] = true;
            this.Context["SelfMadeStockTotalDataSource"] = new SelfMadeStockTotalListDataProvider(pageParams);
            this.Context["checkdetails"] = true;
            this.Context["isExport"] = LimitSetting.LIMIT_WORKSHOPMATERIAL_INVENTORY_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_WORKSHOPMATERIAL_INVENTORY_PRINT;
            this.Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The result is always the fixed id with "_0" appended, so
            // "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_LIST_0", whatever the base call yields;
            // GetPageInfo uses the same id as its PageID.
            string configId = base.InitConfigId(entity);
            configId = "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_LIST";
            return string.Format("{0}_0", configId);
        }

        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo pageInfo = new ReportPageInfo()
            {
                PageID = "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_LIST",
                PageTitle = "车间物料汇总树形表"
            };
            return pageInfo;
        }
    }
        
    

    #region 页面参数SelfMadeStockTotalListPageParams
    /// <summary>
    /// Filters bound from the page, all as strings. WID, PCID and MaterialBrandid start as "",
    /// while the others stay null until set.
    /// </summary>
    [Serializable]
    public class SelfMadeStockTotalListPageParams : PageBaseParams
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
        public string BrandID { get; set; }
        public string MaterialPid { get; set; }
        public string MaterialPcid { get; set; }
        public string MaterialBrandid { get; set; } = "";
        public string BillType { get; set; }
    }
    #endregion 页面参数SelfMadeStockTotalListPageParams

    #region 数据提供器SelfMadeStockTotalListDataProvider
    [Serializable]
    public class SelfMadeStockTotalListDataProvider : ReportMemoryDataSource<SelfMadeStockTotalListPageParams>
    {
        protected string BillType = "";
        public SelfMadeStockTotalListDataProvider(SelfMadeStockTotalListPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        { }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            parameters.Add("@Parid", queryParams.Parid.AsEmptyIfNull());
            parameters.Add("@SIds", queryParams.SID.AsEmptyIfNull());
            parameters.Add("@WIds", queryParams.WID.AsEmptyIfNull());
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@SaleOrderBillCode", queryParams.SaleOrderBillCode);
            parameters.Add("@SelfMadeTaskBillCode", queryParams.SelfMadeTaskBillCode);
            parameters.Add("@PIDs", queryParams.PID);
            parameters.Add("@PCIDs", queryParams.PCID);
            parameters.Add("@BrandIDs", queryParams.BrandID);
            parameters.Add("@MaterialPids", queryParams.MaterialPid);
            parameters.Add("@MaterialPcids", queryParams.MaterialPcid);
            parameters.Add("@MaterialBrandIDs", queryParams.MaterialBrandid);
            parameters.Add("@BillType", queryParams.BillType);
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dt = context.QueryDataTable("Web_SearchSelfMadeStockTotalList", parameters, null, null, CommandType.StoredProcedure, true);
                // GetResultTable changes dt in place, so the table returned below already holds
                // the rewritten unit columns.
                this.GetResultTable(dt);
                return dt;
            }

        }
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx", typeof(string));
            var OpenDoubleUnit = UserConfigSetting.DoubleUnit;
            foreach (DataRow dr in dt.Rows)
            {
                // With double units off, any row whose sonnum text is not "0" loses bufullname.
                // This runs before dwgx is built, so that text would end with no unit name.
                if (!OpenDoubleUnit)
                {
                    if (dr["sonnum"].ToString() != "0")
                    {
                        dr["bufullname"] = "";
                    }
                }

                if (Convert.ToDouble(dr["rate"]) == 0)
                {
                    dr["dwgx"] = "";
                }
                else
                {
                    // Example: kufullname "box", rate 12 and bufullname "pc" give "1box=12pc". The
                    // rate's decimals follow the TranslateRate digit setting.
                    dr["dwgx"] = "1" + dr["kufullname"] + "=" + DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["rate"]), DigitType.TranslateRate) + dr["bufullname"];
                }

                // Runs last, so every row with a nonzero sonnum ends with dwgx and both unit names
                // empty, whatever the steps above set.
                if (Convert.ToDecimal(dr["sonnum"]) != decimal.Zero)
                {
                    dr["dwgx"] = "";
                    dr["bufullname"] = "";
                    dr["kufullname"] = "";
                }
            }
            return dt;
        }
        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(SelfMadeStockTotalListPageParams argument)
        {
            this.queryParams = argument;
        }
        
        /// <summary>
        /// 给查询和总和数据汇总的自定义字段
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            // These twelve quantity columns are always summed; only the four total columns below
            // depend on rights.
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
            // Unless the session EID is 2 or LIMIT_CHECKCOSTPRICE is on, the four total columns
            // are registered with the text "****" instead of their sums.
            if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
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
            return "车间物料汇总树形表";
        }
    }
    #endregion 数据提供器SelfMadeStockTotalListDataProvider
}
