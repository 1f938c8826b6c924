/*
 * Fetches the stock audit bill list for a selector by passing the page's filter values to the
 * stored procedure GP_QueryBillIndex_StockIndexAudit and returning its rows as a DataTable.
 * SetQueryParams copies new filters onto the held parameter object, and the next Query call reads
 * them from there.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders {
    [Serializable]
    public class SelectStockAuditBillDataProvider : ReportMemoryDataSource<SelectStockAuditBillPageParam> {
        /// <summary>
        /// The connection-string getter and the parameter object go straight to the base class.
        /// </summary>
        public SelectStockAuditBillDataProvider(SelectStockAuditBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }
        /// <summary>
        /// The rows returned are exactly those the stored procedure produces, with no filtering or
        /// reshaping here.
        /// </summary>
        protected override DataTable Query()
        {
            var resultDataTable = new DataTable();
            resultDataTable = StockIndexQuery();
            return resultDataTable;
        }
        DataTable StockIndexQuery()
        {
            DataTable queryResult = new DataTable();

            var pars = new SqlDbParameters();
            // Filter values are sent as they are, except the text filters wrapped in
            // AsEmptyIfNull, which become empty instead of null.
            pars.Add("@BillType", queryParams.BillType);
            pars.Add("@StartDate", queryParams.StartDate);
            pars.Add("@EndDate", queryParams.EndDate);
            pars.Add("@KInid", queryParams.KInid.AsEmptyIfNull()); //入库仓库
            pars.Add("@KOutid", queryParams.KOutid.AsEmptyIfNull()); //出库仓库
            // A missing Sid is sent as 0.
            pars.Add("@Sid", queryParams.Sid ?? 0);
            pars.Add("@Eid", queryParams.Eid.AsEmptyIfNull());
            pars.Add("@pids", queryParams.PIDs.AsEmptyIfNull());
            pars.Add("@DealBId", queryParams.DealBId.AsEmptyIfNull());
            // The operator ID comes from the session, not from queryParams, so the signed-in
            // employee is always passed no matter what SetQueryParams received.
            pars.Add("@OperatorID", SessionManager.EID);
            pars.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            pars.Add("@ifRedWord", queryParams.IfRedword);
            pars.Add("@DID", queryParams.DID.AsEmptyIfNull());

            pars.Add("@Maker", queryParams.Maker.AsEmptyIfNull()); //制单人
            pars.Add("@explain", queryParams.Explain);
            pars.Add("@comment", queryParams.Comment);
            pars.Add("@Remarks", queryParams.Remarks);

            pars.Add("@DiyConditon", queryParams.DiyConditon);

            // The database context is created per query and disposed as soon as the procedure
            // returns.
            using (var context = DbContextFactory.Create()) {
                queryResult = context.QueryDataTable("GP_QueryBillIndex_StockIndexAudit", pars, null, null, CommandType.StoredProcedure);
            }
            return queryResult;
        }

        /// <summary>
        /// Fields are copied onto the existing queryParams instance rather than replacing it. A
        /// filter left out here would keep its old value on the next query.
        /// </summary>
        public override void SetQueryParams(SelectStockAuditBillPageParam queryParams)
        {
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.KInid = queryParams.KInid;
            this.queryParams.KOutid = queryParams.KOutid;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
            this.queryParams.IfRedword = queryParams.IfRedword;
            this.queryParams.PIDs = queryParams.PIDs;
            this.queryParams.DealBId = queryParams.DealBId;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// This provider reports type 1 to its callers.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// The report is named after the bill type's string form.
        /// </summary>
        public override string reportName()
        {
            return queryParams.BillType.ToString();
        }
    }
}
