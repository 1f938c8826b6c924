/*
 * Builds a paged process execution report by calling the stored procedure Web_SearchDispatchTrack
 * with the user's filters. The controller places a data provider built from the page parameters
 * into the view context, along with export, print and item display flags. Each Query call stores
 * the page's rows, the total row count and the column totals from the procedure's second result
 * table. AddSummaryItems and DoSum later read those stored totals.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.DispatchExec
{
    [Serializable]
    public class DispatchExecuteDataProvider : ReportSpDataSource<DispatchExecuteDataParam>
    {
        public DispatchExecuteDataProvider(DispatchExecuteDataParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true) { }

        public override string reportName()
        {
            return "工序执行情况表";
        }
        /// <summary>
        /// Returns the totals that the last Query stored in sumData. The count comes from
        /// rowCount's intRowCount entry, and is 0 if that entry is absent.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
        /// <summary>
        /// Takes a zero-based row offset and a page size, and converts them to the one-based page
        /// number the procedure expects.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            DataTable[] dt = new DataTable[2];
            SqlDbParameters param = new SqlDbParameters();
            decimal PageIndex = 1;
            if (count != 0)
            {
                // The page number is the offset plus one, divided by the page size and rounded up.
                // For example, first 40 and count 20 give 41/20 rounded up, so page 3. With count
                // 0 the page stays 1 and a page size of 0 is still sent.
                PageIndex = Math.Ceiling(((decimal)first + 1) / (decimal)count);
            }
            param.Add("@OperatorId", SessionManager.EID);
            // Only the dates and the product, category and brand IDs are converted with
            // AsEmptyIfNull. The other text filters are passed as they are.
            param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            param.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            param.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            param.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            param.Add("@orderbillcode", queryParams.OrderBillcode);
            param.Add("@taskbillcode", queryParams.TaskBillcode);
            param.Add("@DispatchBillcode", queryParams.DispatchBillcode);
            param.Add("@HandleBillcode", queryParams.HandleBillcode);
            param.Add("@workgroupids", queryParams.WorkGroupIds);
            param.Add("@Procedureids", queryParams.ProcedureIds);
            param.Add("@HasNoAudit", queryParams.HasNoAudit);
            param.Add("@DiyConditon", queryParams.DiyConditon);
            param.Add("@PageNo", PageIndex);
            param.Add("@PageSize", count);

            using (IDbContext db = DbContextFactory.Create())
            {
                dt = db.ExecuteProcedureEx("Web_SearchDispatchTrack", param);
            }
            // The total is read from the second result table before the page's rows are checked,
            // so that table must hold a row even when no rows match.
            SetItemCount(Convert.ToInt32(dt[1].Rows[0]["count"]));
            // Clearing sumData first means that an empty result leaves no totals from an earlier
            // query.
            sumData.Clear();
            if (dt[0].Rows.Count > 0)
            {
                var dr = dt[1].Rows[0];
                sumData.Add("qty", dr["qty"]);
                sumData.Add("handoverqty", dr["handoverqty"]);
                sumData.Add("qualifiedqty", dr["qualifiedqty"]);
                sumData.Add("stepqty", dr["stepqty"]);
                sumData.Add("materialscrapqty", dr["materialscrapqty"]);
                sumData.Add("selfmadescrapqty", dr["selfmadescrapqty"]);
                sumData.Add("lastqty", dr["lastqty"]);

                // Adds further totals from the same summary row, as selected by the user setting
                // for custom text sums.
                SumDataAdd(sumData, dt[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            return dt[0];
        }
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Adds nothing when the last query returned no rows, because sumData was left empty.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("handoverqty", sumData["handoverqty"]);
                items.Add("qualifiedqty", sumData["qualifiedqty"]);
                items.Add("stepqty", sumData["stepqty"]);
                items.Add("materialscrapqty", sumData["materialscrapqty"]);
                items.Add("selfmadescrapqty", sumData["selfmadescrapqty"]);
                items.Add("lastqty", sumData["lastqty"]);

                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }
        public override void SetQueryParams(DispatchExecuteDataParam argument)
        {
            queryParams = argument;
        }
    }
    public class DispatchExecuteDetail : ReportBaseController<DispatchExecuteDataParam>
    { 
        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new DispatchExecuteDataProvider(this.pageParams);
            
            Context["isExport"] = LimitSetting.LIMIT_SELFMADEHANDOVERSTATUS_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADEHANDOVERSTATUS_PRINT;
            Context["isuseitems"] = UserConfigSetting.IsFreeItem;
            // The goods number column is shown only when that setting is on and the costing mode
            // is not 1.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && !(UserConfigSetting.Costing == 1);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADEHANDOVERSTATUS_SEARCH",
                PageTitle = "工序执行情况表", 
            };
        }
    }
    [Serializable]
    public class DispatchExecuteDataParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string OrderBillcode { get; set; }
        public string TaskBillcode { get; set; }
        public string DispatchBillcode { get; set; }
        public string HandleBillcode { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string ProcedureIds { get; set; }
        public string WorkGroupIds { get; set; }
        public bool HasNoAudit { get; set; }
        public string DiyConditon { get; set; }
    }
}
