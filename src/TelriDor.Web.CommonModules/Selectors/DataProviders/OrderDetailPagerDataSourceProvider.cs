/*
 * Loads order lines for the bill being built by calling Web_LoadOrderBill, and adds a flag for
 * shipping notice bill types. As a ReportMemoryDataSource it also reports a report name chosen by
 * the order bill type, the report type "bill" and the type code 2. SetQueryParams copies bill
 * number, completion flag, both bill types and order state. PID, ReachDate and Remarks keep the
 * values given to the constructor.
 */
using System;
using Galbenia.Web.Script;
using DbParameterSet = TelriDor.DbConnection.SqlDbParameters;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 选择订单结果集数据查询
    /// </summary>
    [Serializable]
    public class OrderDetailPagerDataSourceProvider : ReportMemoryDataSource<LoadOrderDetailQueryParams>
    {
        public OrderDetailPagerDataSourceProvider(LoadOrderDetailQueryParams queryParams) :
            base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true) { }

        protected override DataTable Query()
        {
            DataTable dt = new DataTable();
            // Without a bill number id there is nothing to load, so an empty table is returned and
            // no call is made.
            if (queryParams.BillNumberId.IsNullOrEmpty()) return dt;
            // The operator is taken from the session instead of the page parameters, and Remarks
            // and PID are sent as empty strings when null.
            var queryParam = new DbParameterSet
                {
                    {"@intBillNumberID", queryParams.BillNumberId},
                    {"@pID", queryParams.PID.AsEmptyIfNull()},
                    {"@loadcomplete", queryParams.IsIncludeCompleted},
                    {"@chvOperatorID", SessionManager.EID},
                    {"@orderBilltype", queryParams.OrderBillType},
                    {"@sourceBillType",queryParams.BillType},
                    {"@ReachDate",queryParams.ReachDate},
                    {"@OrderState",queryParams.OrderState}, 
                    {"@Remarks",queryParams.Remarks.AsEmptyIfNull()}
                };

            //出货通知单   
            if (queryParams.BillType == BillType.BILLTYPE_ShippingNotice || queryParams.BillType == BillType.BILLTYPE_ShippingNoticeAuditor ||
                queryParams.BillType == BillType.BILLTYPE_ShippingNoticeOtherAudit ||
                queryParams.BillType == BillType.BILLTYPE_ShippingNoticeQCAudit)
            {
                // Only the four shipping notice bill types send @showServicePtype as "0"; for
                // every other bill type the parameter is left out.
                queryParam.Add("@showServicePtype", "0");
            }

            using (var  db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_LoadOrderBill",
                    queryParam, commandType: CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(LoadOrderDetailQueryParams queryParams)
        {
            this.queryParams.BillNumberId = queryParams.BillNumberId;
            this.queryParams.IsIncludeCompleted = queryParams.IsIncludeCompleted;
            this.queryParams.OrderBillType = queryParams.OrderBillType;
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.OrderState = queryParams.OrderState;
        }

        public override string reportName()
        {
            // A sales order type maps to report "300"; every other order bill type maps to "301".
            return queryParams.OrderBillType == BillType.SALEORDER_VCHTYPE ? "300" : "301";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// This returns the fixed code 2. Because it has the same name and no parameters, calling
        /// GetType() on a reference of this type yields this int rather than a System.Type.
        /// </summary>
        public override int GetType()
        {
            return 2;
        }
    }
}
