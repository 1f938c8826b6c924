/*
 * Runs the other-out-stock bill query. Query maps the held page parameters onto named SQL
 * parameters, calls Qp_Web_QueryOtherInorOutBill and returns the whole result table.
 * AddSummaryItems names the columns that get totals. queryParams must already be set, through the
 * constructor's base call or through SetQueryParams, before Query reads it.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.OtherInOut.OtherOutStock.OtherOutStockTree
{
    /// <summary>
    /// 其它出库单对账明细【其它出库查询报表】
    /// </summary>
    [Serializable]
    public class OtherOutBillTreeDataProvider : MemoryDataProviderBase<OtherOutBillTreePageParam>
    {
        public OtherOutBillTreeDataProvider(OtherOutBillTreePageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {

        }

        public override void SetQueryParams(OtherOutBillTreePageParam argument)
        {
            // Replaces the held parameter object outright, so every filter comes from the new
            // argument.
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            // The operator value comes from SessionManager.EID, not from the OperatorId property
            // of the parameters.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@SId", queryParams.SId);
            parameters.Add("@DealBId", queryParams.DealBId);
            parameters.Add("@DId", queryParams.DId);
            parameters.Add("@KId", queryParams.KId);
            // The other-in report calls the same procedure with INTYPE, so this fixed literal is
            // what selects the out-stock side.
            parameters.Add("@BillType", "OUTTYPE");
            parameters.Add("@EId", queryParams.EId);
            // AsEmptyIfNull turns a null ID list into an empty string. Dates and the single IDs
            // above are passed without this conversion.
            parameters.Add("@PIDS", queryParams.PIDs.AsEmptyIfNull());
            parameters.Add("@PCIDs", queryParams.PCIDs.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandIDs.AsEmptyIfNull());
            parameters.Add("@unitconvert", queryParams.UnitConvert);
            // The ?? operator gives PTypeId the same null-to-empty handling as the ID lists.
            parameters.Add("@PTypeId", queryParams.PTypeId ?? "");
            parameters.Add("@businessid", queryParams.BusinessId);

            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("Qp_Web_QueryOtherInorOutBill", parameters);
            }
        }

        /// <summary>
        /// Registers qty and total as the columns that are summed for the report footer.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
        }
    }
}
