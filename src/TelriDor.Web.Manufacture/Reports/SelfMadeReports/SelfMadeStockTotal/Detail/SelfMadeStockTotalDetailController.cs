/*
 * Serves the workshop material summary detail report. Initialize puts the data provider, the
 * default date range and permission flags into Context. On query, the provider builds
 * stored-procedure parameters from the page parameters plus the session operator and runs
 * Web_SearchSelfMadeStockTotalDetail. Before returning the table, it adds a dwgx column that holds
 * the unit-conversion text. AddSummaryItems chooses which columns are totalled and masks the money
 * totals unless the user passes the cost-price check.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.IO;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeStockTotal.Detail
{
    /// <summary>
    /// 8.2.车间物料汇总明细表
    /// </summary>
    public class SelfMadeStockTotalDetail : ReportBaseController<SelfMadeStockTotalDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Context keys such as SelfMadeStockTotalDetailDataSource are the names the page
            // reads. The provider takes the current pageParams.
            Context["SelfMadeStockTotalDetailDataSource"] = new SelfMadeStockTotalDetailDataProvider(pageParams);
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = true;
            Context["checkdetails"] = true;
            // Export and print depend on workshop-material inventory permissions, while the search
            // and detail flags are always true.
            Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPMATERIAL_INVENTORY_EXPORT;
            Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPMATERIAL_INVENTORY_PRINT; //第三界面打印权限
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        /// <summary>
        /// Returns the same id whatever the entity holds: the fixed key with "_0" appended, giving
        /// "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_DETAIL_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var configid = base.InitConfigId(entity);
            configid = "LIMIT_SUBCONTRACTMATERIAL_INVENTORY_SEARCH_DETAIL";
            return string.Format("{0}_{1}", configid, 0);
        }
        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo info = new ReportPageInfo()
            {
                PageID = "LIMIT_SUBCONTRACTGOODSCOSTDETAIL_SEARCH_DETAIL",
                PageTitle = "车间物料汇总明细表"
            };
            return info;
        }

        [WebMethod]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return TelriDor.Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
    /// <summary>
    /// Runs the detail query and shapes the result in memory before the base data source uses it.
    /// </summary>
    [Serializable]
    public class SelfMadeStockTotalDetailDataProvider : Web.Core.DataProviderQuery.ReportMemoryDataSource<SelfMadeStockTotalDetailPageParams>
    {
        protected string BillType = "";
        public SelfMadeStockTotalDetailDataProvider(SelfMadeStockTotalDetailPageParams argument)
          : base(ConnectionUtils.GetSessionConnectionString, argument)
        { }
        protected override DataTable Query()
        {
            // String filters pass through AsEmptyIfNull. The int flags and DiyConditon are passed
            // as they are. OperatorId comes from the session rather than the page.
            SqlDbParameters param = new SqlDbParameters
                {
                    { "@StartDate", queryParams.StartDate },
                    { "@EndDate", queryParams.EndDate },
                    { "@Parid", queryParams.Parid.AsEmptyIfNull() },
                    { "@SIds", queryParams.SID.AsEmptyIfNull() },
                    { "@WIds", queryParams.WID.AsEmptyIfNull() },
                    { "@OperatorId",  SessionManager.EID},
                    { "@SaleOrderBillCode", queryParams.SaleOrderBillCode.AsEmptyIfNull() },
                    { "@SelfMadeTaskBillCode", queryParams.SelfMadeTaskBillCode.AsEmptyIfNull() },
                    { "@PIDs", queryParams.PID.AsEmptyIfNull() },
                    { "@PCIDs", queryParams.PCID.AsEmptyIfNull() },
                    { "@BrandIDs", queryParams.BrandID.AsEmptyIfNull() },
                    { "@MaterialPids", queryParams.MaterialPid.AsEmptyIfNull() },
                    { "@MaterialPcids", queryParams.MaterialPcid.AsEmptyIfNull() },
                    { "@MaterialBrandIDs", queryParams.MaterialBrandid.AsEmptyIfNull() },
                    { "@showRedWord", queryParams.ShowRedWord },
                    { "@BillType", queryParams.BillType.AsEmptyIfNull() },
                    { "@BillCode",queryParams.BillCode.AsEmptyIfNull() },
                    { "@EID", queryParams.EID.AsEmptyIfNull() },
                    { "@DID", queryParams.DID.AsEmptyIfNull() },
                    { "@ShowYuLiang", queryParams.ShowYuLiang },
                    { "@OrderField",queryParams.OrderField.AsEmptyIfNull() },
                    { "@Explain",queryParams.Explain.AsEmptyIfNull() },
                    { "@Comment",queryParams.Comment.AsEmptyIfNull() },
                    { "@OrderType",queryParams.OrderType },
                    { "@diyconditon", queryParams.DiyConditon}
                };
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The table is filled inside the using block. It is returned after the context is
                // disposed, so the caller gets a table that no longer depends on the connection.
                var dt = dbcontext.QueryDataTable("Web_SearchSelfMadeStockTotalDetail", param, commandType: System.Data.CommandType.StoredProcedure);
                // GetResultTable changes dt in place, so its return value is not needed here.
                GetResultTable(dt);
                return dt;
            }
        }
        public override void SetQueryParams(SelfMadeStockTotalDetailPageParams argument)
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
            // Adds dwgx to the table it is given. Calling this twice on the same table throws,
            // because DataTable rejects a duplicate column name.
            dt.Columns.Add("dwgx", typeof(string));

            bool IsUseDouble = UserConfigSetting.DoubleUnit;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                if (Convert.ToDouble(dr["rate"]) == 0)
                { dr["dwgx"] = ""; }
                else
                {
                    dr["dwgx"] = "1" + dr["kufullname"] + "=" + DigitConfigSetting.FormaDigit(Convert.ToDecimal(dr["rate"]), DigitType.TranslateRate) + dr["bufullname"];
                }
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Quantity columns are always totalled.
            items.Add("bqaddqty");
            items.Add("bqaddkqty");
            items.Add("bqaddfloatqty");
            items.Add("bqreduceqty");
            items.Add("bqreducekqty");
            items.Add("bqreducefloatqty");
            // Money totals show real sums only for the user with EID 2 or a user granted
            // LIMIT_CHECKCOSTPRICE; anyone else sees "****" in their place.
            if (SessionManager.EID != 2 && !TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                items.Add("bqaddtotal", "****");
                items.Add("bqreducetotal", "****");
            }
            else
            {
                items.Add("bqaddtotal");
                items.Add("bqreducetotal");
            }
            // The item list is filled before the base call, which gets the flags false, true and
            // the user's defined-text-sum setting.
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "车间物料汇总明细表";
        }

        public override int GetType()
        {
            return 3;
        }
    }


    /// <summary>
    /// Filters posted by the page. WID, PCID, BrandID, MaterialBrandid and DiyConditon start as
    /// empty strings, and OrderType starts at 1.
    /// </summary>
    [Serializable]
    public class SelfMadeStockTotalDetailPageParams : PageBaseParams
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
        public int ShowRedWord { get; set; }
        public string BillType { get; set; }
        public string BillCode { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public int ShowYuLiang { get; set; }
        public string OrderField { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public int OrderType { get; set; } = 1;
        /// <summary>
        /// Sent to the procedure directly, without AsEmptyIfNull, so the empty-string default is
        /// what keeps an unset value from being null.
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }

}
