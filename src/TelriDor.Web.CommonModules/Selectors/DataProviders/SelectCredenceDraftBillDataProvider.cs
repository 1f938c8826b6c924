/*
 * Fetches the voucher draft bill index for a selector by turning page filters into arguments for
 * the stored procedure Gp_QueryBillIndex_CredenceIndexDraft. Query hands off to
 * CredenceDraftIndexQuery, which reads the filters held in queryParams. SetQueryParams overwrites
 * fields of that same object, so a query run after it uses the new filters. Overrides also supply
 * the report name, report type and type number.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 凭证草稿查询
    /// </summary>
    [Serializable]
    public class SelectCredenceDraftBillDataProvider : ReportMemoryDataSource<SelectCredenceDraftBillPageParam>
    {
        public SelectCredenceDraftBillDataProvider(SelectCredenceDraftBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        /// <summary>
        /// The result comes entirely from CredenceDraftIndexQuery; each call runs the stored
        /// procedure again.
        /// </summary>
        protected override DataTable Query()
        {
            var result = new DataTable();
            result = CredenceDraftIndexQuery();
            return result;
        }
        private DataTable CredenceDraftIndexQuery()
        {
            var result = new DataTable();
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@BeginDate", queryParams.StartDate);
            sqlDbParameters.Add("@EndDate", queryParams.EndDate);
            // A null Sid is sent as 0 rather than as a null value; CId below is handled the same
            // way.
            sqlDbParameters.Add("@SId", queryParams.Sid == null ? 0 : queryParams.Sid);
            sqlDbParameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            sqlDbParameters.Add("@cid", queryParams.CId == null ? 0 : queryParams.CId);
            sqlDbParameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            sqlDbParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // The operator is taken from the session's EID, not from the page parameters, so
            // callers cannot set it.
            sqlDbParameters.Add("@OperatorId", SessionManager.EID);
            sqlDbParameters.Add("@IfAudit", queryParams.IfAudit);
            sqlDbParameters.Add("@BillType", queryParams.BillType);
            sqlDbParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            sqlDbParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            sqlDbParameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            sqlDbParameters.Add("@remarks", queryParams.Remarks.AsEmptyIfNull());
            // A null or empty DiyConditon becomes an empty string.
            sqlDbParameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            // The sort order is fixed here: newest BillDate first, then BillCode within one date.
            sqlDbParameters.Add("@OrderBy", "BillDate DESC, a.BillCode");

            // The context is disposed once the table is filled; the returned DataTable is
            // disconnected and stays usable.
            using (var dbContext = DbContextFactory.Create())
            {
                result = dbContext.QueryDataTable("Gp_QueryBillIndex_CredenceIndexDraft", sqlDbParameters, commandType: CommandType.StoredProcedure);
            }

            return result;
        }

        /// <summary>
        /// Only the listed fields are copied, the text filters Explain, Comment, Maker, Remarks
        /// and DiyConditon among them.
        /// </summary>
        public override void SetQueryParams(SelectCredenceDraftBillPageParam queryParams)
        {
            // Fields are assigned onto the existing queryParams object rather than replacing it.
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.IsIni = queryParams.IsIni;
            this.queryParams.Did = queryParams.Did;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.IfAudit = queryParams.IfAudit;
            this.queryParams.CId = queryParams.CId;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }

        public override string reportName()
        {
            // Each bill type gets its own report name, the text form of BillType.
            return queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Overrides the base class's int-returning GetType, not object.GetType, with the constant
        /// 1.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
}
