/*
 * Loads the detail rows of one bill into a DataTable by calling the stored procedure
 * Web_LoadRequestBill. The procedure gets the bill number, the session operator and the filters
 * held in queryParams. When there is no bill number, it returns an empty table and makes no
 * database call. SetQueryParams replaces only three of the held fields. reportName chooses a
 * report code from OrderBillType.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Models;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    /// <summary>
    /// 加载请购单明细
    /// </summary>
    public class BuyBillLoadRequestDetailPagerDataSourceProvider : ReportMemoryDataSource<BuyBillLoadRequestDetailQueryParams>
    {
        public BuyBillLoadRequestDetailPagerDataSourceProvider(BuyBillLoadRequestDetailQueryParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            var dataTable = new DataTable();

            // With no bill number the procedure is not called, and the caller gets a DataTable
            // that has no columns and no rows.
            if (base.queryParams.BillNumberId.IsNullOrEmpty())
            {
                return dataTable;
            }

            var sqlParameter = new SqlDbParameters();

            sqlParameter.Add("@intBillNumberID", base.queryParams.BillNumberId);
            // PID and Remarks go through AsEmptyIfNull, but the other filter values are passed
            // exactly as they are held.
            sqlParameter.Add("@pID", this.queryParams.PID.AsEmptyIfNull());
            sqlParameter.Add("@chvOperatorID", SessionManager.EID);


            sqlParameter.Add("@sourceBillType", base.queryParams.BillType);
            sqlParameter.Add("@IsIncludeCompleted", base.queryParams.IsIncludeCompleted);
            sqlParameter.Add("@RequestDate", base.queryParams.RequestDate);
            sqlParameter.Add("@PlanState", base.queryParams.PlanState);
            sqlParameter.Add("@DealBID", base.queryParams.DealBID);
            sqlParameter.Add("@SuggestOrderDate", base.queryParams.SuggestOrderDate);
            sqlParameter.Add("@Remarks", base.queryParams.Remarks.AsEmptyIfNull());

            // The context lives only for this one call, and the table it returns is handed
            // straight back to the caller.
            using (var dbContext = DbContextFactory.Create())
            {
                return dbContext.QueryDataTable("Web_LoadRequestBill", sqlParameter);
            }
        }

        /// <summary>
        /// Only the bill number, OrderBillType and BillType are copied. PID, Remarks, the dates,
        /// PlanState and DealBID keep the values supplied to the constructor.
        /// </summary>
        public override void SetQueryParams(BuyBillLoadRequestDetailQueryParams queryParams)
        {
            this.queryParams.BillNumberId = queryParams.BillNumberId;
            this.queryParams.OrderBillType = queryParams.OrderBillType;
            this.queryParams.BillType = queryParams.BillType;
        }

        public override string reportName()
        {
            // Every OrderBillType other than PurchaseOrderBill gives "301". Only PurchaseOrderBill
            // gives "300".
            if (this.queryParams.OrderBillType != BillType.PurchaseOrderBill)
            {
                return "301";
            }
            else
            {
                return "300";
            }
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 2;
        }
    }
}
