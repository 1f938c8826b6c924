/*
 * Fetches vouchers pending audit through one stored procedure, using filters kept in the inherited
 * queryParams field. SetQueryParams writes a caller's filters into that field's object, and a
 * later Query reads them. Query checks the bill type and hands supported types to
 * CredenceIndexQuery, which binds each filter plus the session operator's id and returns the
 * procedure's rows as a DataTable. The remaining overrides give fixed descriptors and a bill-type
 * name to the reporting base.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using Galbenia;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// Lists accounting vouchers awaiting audit; only bill type 159 is queried, and any other type
    /// yields an empty table.
    /// </summary>
    [Serializable]
    public class SelectCredenceAuditBillDataProvider : ReportMemoryDataSource<SelectCredenceAuditBillPageParam>
    {
        public SelectCredenceAuditBillDataProvider(SelectCredenceAuditBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }
        protected override DataTable Query()
        {
            // Starting with a new table means an unsupported bill type returns an empty, non-null
            // result that callers can bind without a null check.
            DataTable returnDT = new DataTable();
            // Bill types served by the voucher index query; a type not in this list returns an
            // empty table rather than an error.
            var virtualLists = new List<int>() { 159 };
            //如果为凭证检索服务提供的方法
            if (virtualLists.Contains(queryParams.BillType))
            {
                returnDT = CredenceIndexQuery();
            }

            return returnDT;
        }
        private DataTable CredenceIndexQuery()
        {
            DataTable returnDT = new DataTable();
            // A null Sid or CId is sent as 0 rather than null. The operator comes from the
            // session, not from the page parameters, so callers cannot query as another operator.
            var dbParams = new SqlDbParameters()
            .Add("@billType", queryParams.BillType).Add("@startDate", queryParams.StartDate)
            .Add("@endDate", queryParams.EndDate)
            .Add("@sid", queryParams.Sid == null ? 0 : queryParams.Sid)
            .Add("@eid", queryParams.Eid.AsEmptyIfNull())
            .Add("@cid", queryParams.CId == null ? 0 : queryParams.CId)
            .Add("@operatorID", SessionManager.EID)
            .Add("@billCode", queryParams.BillCode.AsEmptyIfNull())
            .Add("@ifRedWord", queryParams.IfRedword)
            .Add("@Explain", queryParams.Explain.AsEmptyIfNull())
            .Add("@Comment", queryParams.Comment.AsEmptyIfNull())
            .Add("@DID",queryParams.DID.AsEmptyIfNull())
            .Add("@Maker",queryParams.Maker.AsEmptyIfNull())
            .Add("@Remarks",queryParams.Remarks.AsEmptyIfNull())
            .Add("@DiyConditon",queryParams.DiyConditon.AsEmptyIfNull());
            // The context is disposed as soon as the procedure returns; the DataTable it produced
            // holds its rows in memory and stays usable afterwards.
            using (var db = DbContextFactory.Create())
            {
                returnDT = db.QueryDataTable("GP_QueryBillIndex_CredenceIndexAudit",
                    dbParams, commandType: CommandType.StoredProcedure);
            }
            return returnDT;
        }

        /// <summary>
        /// Copies field by field into the current queryParams object instead of swapping in the
        /// caller's object, so any field not listed here keeps its earlier value.
        /// </summary>
        public override void SetQueryParams(SelectCredenceAuditBillPageParam queryParams)
        {
            // Only these fields are copied; KInid and KOutid are copied but not sent to the
            // procedure.
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.KInid = queryParams.KInid;
            this.queryParams.KOutid = queryParams.KOutid;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.IfRedword = queryParams.IfRedword;
            this.queryParams.CId = queryParams.CId;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }


        #region ReportMemoryDataSource
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Fixed at 1 for this provider, whatever the query parameters hold.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }

        public override string reportName()
        {
            // The report name is the numeric bill type, e.g. "159".
            return queryParams.BillType.ToString();
        }
        #endregion
    }
}
