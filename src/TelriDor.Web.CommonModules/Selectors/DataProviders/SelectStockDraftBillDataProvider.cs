/*
 * Serves a draft stock bill list: a report data source turns page parameters into parameters for
 * the Gp_QueryBill_StockIndexDraft stored procedure and returns its rows as a DataTable. Query
 * picks one of two parameter builders by bill type. Both run that same procedure through a context
 * opened and disposed on each call, and they differ only in which location filters they send.
 * SetQueryParams copies selected filter values onto queryParams, so the next Query call uses them.
 * reportName, GetReportType and GetType give the base report source its name and type values.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 库存草稿单据查询
    /// </summary>
    [Serializable]
    public class SelectStockDraftBillDataProvider : ReportMemoryDataSource<SelectStockDraftBillPageParam>
    {
        /// <summary>
        /// The session connection string, the parameter object and false go unchanged to the base
        /// report source, so every query runs against the database of the current session.
        /// </summary>
        public SelectStockDraftBillDataProvider(SelectStockDraftBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        /// <summary>
        /// For example, BillType 202 goes to OtherInOrOutBillStockIndexQuery, while BillType 1 or
        /// any other value outside the list goes to StockIndexQuery.
        /// </summary>
        protected override DataTable Query()
        {
            // This empty table is always replaced by the result of one branch.
            DataTable result = new DataTable();
            // Bill types 201 and 202 take the other-in/out query path, which filters by BId and
            // DealBId instead of store id; every other type uses the store query.
            var BillType = new List<int>()
            {
                201,
                202
            };
            if (BillType.Contains(queryParams.BillType))
            {
                result = OtherInOrOutBillStockIndexQuery();
            }
            else
            {
                result = StockIndexQuery();
            }
            return result;
        }

        private DataTable StockIndexQuery()
        {
            var result = new DataTable();
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@BeginDate", queryParams.StartDate);
            sqlDbParameters.Add("@EndDate", queryParams.EndDate);
            // A missing store id is sent as 0 rather than null, so @SId always carries a number.
            sqlDbParameters.Add("@SId", queryParams.Sid == null ? 0 : queryParams.Sid);
            // The product ids travel as a single value; any splitting of that list is left to the
            // procedure.
            sqlDbParameters.Add("@pids", queryParams.pids.AsEmptyIfNull());
            sqlDbParameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            sqlDbParameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            sqlDbParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // The operator always comes from the session, whatever the page parameters hold.
            sqlDbParameters.Add("@OperatorId", SessionManager.EID);
            // IfAudit and BillType are passed as they are, with no null substitution.
            sqlDbParameters.Add("@IfAudit", queryParams.IfAudit);
            sqlDbParameters.Add("@BillType", queryParams.BillType);
            sqlDbParameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            sqlDbParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            sqlDbParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            sqlDbParameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            // Unlike the voucher provider, an empty DiyConditon is passed through AsEmptyIfNull
            // directly.
            sqlDbParameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // Newest bills come first; ties on date fall back to bill code.
            sqlDbParameters.Add("@OrderBy", "BillDate DESC, a.BillCode");

            // The using block disposes the context after the query, and also when the query
            // throws.
            using (var dbContext = DbContextFactory.Create())
            {
                result = dbContext.QueryDataTable("Gp_QueryBill_StockIndexDraft", sqlDbParameters, commandType: CommandType.StoredProcedure);
            }
            return result;
        }

        private DataTable OtherInOrOutBillStockIndexQuery()
        {
            var result = new DataTable();
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@BeginDate", queryParams.StartDate);
            sqlDbParameters.Add("@EndDate", queryParams.EndDate);
            sqlDbParameters.Add("@BId", queryParams.BId.AsEmptyIfNull());
            sqlDbParameters.Add("@DealBId", queryParams.DealBId.AsEmptyIfNull());
            sqlDbParameters.Add("@pids", queryParams.pids.AsEmptyIfNull());
            sqlDbParameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            sqlDbParameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            sqlDbParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // As in the store path, the operator comes from the session.
            sqlDbParameters.Add("@OperatorId", SessionManager.EID);
            sqlDbParameters.Add("@IfAudit", queryParams.IfAudit);
            sqlDbParameters.Add("@BillType", queryParams.BillType);
            sqlDbParameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            sqlDbParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            sqlDbParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            sqlDbParameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            sqlDbParameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            sqlDbParameters.Add("@OrderBy", "BillDate DESC, a.BillCode");

            using (var dbContext = DbContextFactory.Create())
            {
                result = dbContext.QueryDataTable("Gp_QueryBill_StockIndexDraft", sqlDbParameters, commandType: CommandType.StoredProcedure);
            }
            return result;
        }

        /// <summary>
        /// Only these fields are refreshed, pids and the free-text filters among them. Sid is
        /// copied even though the 201/202 path never sends it.
        /// </summary>
        public override void SetQueryParams(SelectStockDraftBillPageParam queryParams)
        {
            // Any field not listed here keeps its earlier value on queryParams, so a filter left
            // out of this list would never refresh between queries.
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.IsIni = queryParams.IsIni;
            this.queryParams.Did = queryParams.Did;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.IfAudit = queryParams.IfAudit;
            this.queryParams.BId = queryParams.BId;
            this.queryParams.DealBId = queryParams.DealBId;
            this.queryParams.pids = queryParams.pids;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }

        public override string GetReportType()
        {
            // Both query paths report the same type, "bill".
            return "bill";
        }

        public override int GetType()
        {
            // This returns 1 whatever the bill type or query path.
            return 1;
        }

        public override string reportName()
        {
            // The bill type number is used as the report name.
            return queryParams.BillType.ToString();
        }

    }
}
