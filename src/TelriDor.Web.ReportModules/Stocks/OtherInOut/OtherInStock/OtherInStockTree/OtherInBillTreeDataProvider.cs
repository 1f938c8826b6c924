/*
 * Runs the other-in-stock bill query. Query turns the held page parameters into named SQL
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

namespace TelriDor.Web.ReportModules.Stocks.OtherInOut.OtherInStock.OtherInStockTree
{
    /// <summary>
    /// 其它入库单对账明细【其它入库查询报表】
    /// </summary>
    [Serializable]
    public class OtherInBillTreeDataProvider : MemoryDataProviderBase<OtherInBillPageParam>
    {
        public OtherInBillTreeDataProvider(OtherInBillPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {

        }

        public override void SetQueryParams(OtherInBillPageParam argument)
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
            parameters.Add("@PIDS", queryParams.PIDs.AsEmptyIfNull());
            parameters.Add("@PCIDs", queryParams.PCIDs.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandIDs.AsEmptyIfNull());
            parameters.Add("@unitconvert", queryParams.UnitConvert);
            // The other-out report calls the same procedure with OUTTYPE, so this fixed literal is
            // what selects the in-stock side.
            parameters.Add("@BillType", "INTYPE");
            parameters.Add("@EId", queryParams.EId);
            // The ?? operator gives PTypeId the same null-to-empty handling that AsEmptyIfNull
            // gives the ID lists.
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
