/*
 * Fills a bill selector by running one of two stored procedures, picked by the bill type held in
 * queryParams. Query is the entry point. It sends bill type 450 to ChargeOffIndexQuery and every
 * other type to ArApIndexQuery. Each of those builds its own parameter set from queryParams plus
 * the session's EID and returns the procedure's DataTable. SetQueryParams writes new filter values
 * into the held parameter object, so the next Query uses them. reportName, GetReportType and
 * GetType return identifiers to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// Being serializable means any fields added to this class must be serializable as well.
    /// </summary>
    [Serializable]
    public class SelectArApAuditBillDataProvider : ReportMemoryDataSource<SelectArApAuditBillPageParam>
    {
        /// <summary>
        /// Passes ConnectionUtils.GetSessionConnectionString, the initial filter object and a false
        /// flag to the base class, whose DbContextFactory the queries use.
        /// </summary>
        public SelectArApAuditBillDataProvider(SelectArApAuditBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { }

        /// <summary>
        /// Bill type picks the procedure: a BillType of 450 goes to ChargeOffIndexQuery, while 100
        /// or any other value goes to ArApIndexQuery. A type added to the list below moves to the
        /// charge-off path.
        /// </summary>
        protected override DataTable Query()
        {
            // Both branches replace this empty table, so it is only returned if a query returns
            // it.
            DataTable dt = new DataTable();

            if (new List<int> { 450 }.Contains(queryParams.BillType))
            {
                dt = ChargeOffIndexQuery();
            }
            else
            {
                dt = ArApIndexQuery();
            }

            return dt;
        }



        /// <summary>
        /// Runs GP_QueryBillIndex_ArApIndexAudit. Unlike the charge-off query, it sends DealBId and
        /// has no BId or Chargeofftype parameter.
        /// </summary>
        private DataTable ArApIndexQuery()
        {
            DataTable dt = new DataTable();
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@chvBillType", queryParams.BillType);
            parameters.Add("@chvStartDate", queryParams.StartDate);
            parameters.Add("@chvEndDate", queryParams.EndDate);
            // Unset nullable ids are sent as 0. For example, a null Sid becomes @chvSid = 0, so
            // the procedure gets 0 rather than a database null.
            parameters.Add("@chvSid", queryParams.Sid.HasValue?queryParams.Sid: 0);//账套ID
            parameters.Add("@chvEid", queryParams.Eid.HasValue ? queryParams.Eid : 0);
            parameters.Add("@chvDealBId", queryParams.DealBId.HasValue? queryParams.DealBId: 0);
            // The operator comes from the session, not from queryParams, so the same filters can
            // return different rows for different logged-in users.
            parameters.Add("@chvOperatorID", SessionManager.EID);
            parameters.Add("@chvBillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@chvifRedWord", queryParams.IfRedword);
            parameters.Add("@chvCid", queryParams.Cid.HasValue ? queryParams.Cid : 0);
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parameters.Add("@remarks", queryParams.Remarks.AsEmptyIfNull());
            // A null or empty custom condition is sent as an empty string.
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);//自定义字段

            // The context is disposed as soon as the call returns, and the filled DataTable is
            // used after that.
            using (IDbContext conn = this.DbContextFactory.Create())
            {
                dt = conn.QueryDataTable("GP_QueryBillIndex_ArApIndexAudit", parameters);
            }

            return dt;

        }


        /// <summary>
        /// Runs GP_QueryBillIndex_ChargeOffIndexAudit for the charge-off bill type. It shares most
        /// parameters with ArApIndexQuery but uses BId in place of DealBId and adds Chargeofftype.
        /// </summary>
        private DataTable ChargeOffIndexQuery()
        {
            DataTable dt = new DataTable();
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@chvBillType", queryParams.BillType);
            parameters.Add("@chvStartDate", queryParams.StartDate);
            parameters.Add("@chvEndDate", queryParams.EndDate);
            parameters.Add("@chvSid", queryParams.Sid.HasValue ? queryParams.Sid : 0);//账套ID
            parameters.Add("@chvEid", queryParams.Eid.HasValue ? queryParams.Eid : 0);
            parameters.Add("@chvBid", queryParams.BId.HasValue ? queryParams.BId : 0);
            parameters.Add("@chvOperatorID", SessionManager.EID);
            parameters.Add("@chvBillCode", queryParams.BillCode.AsEmptyIfNull());
            // Chargeofftype is read only on this path.
            parameters.Add("@chvChargeofftype", queryParams.Chargeofftype);
            parameters.Add("@chvifRedWord", queryParams.IfRedword);
            parameters.Add("@chvCid", queryParams.Cid.HasValue ? queryParams.Cid : 0);
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parameters.Add("@remarks", queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);//自定义字段

            using (IDbContext conn = this.DbContextFactory.Create())
            {
                dt = conn.QueryDataTable("GP_QueryBillIndex_ChargeOffIndexAudit", parameters);
            }

            return dt;

        }

        /// <summary>
        /// Copies only the fields listed here. KInid and KOutid are stored but not read by either
        /// query shown.
        /// </summary>
        public override void SetQueryParams(SelectArApAuditBillPageParam queryParams)
        {
            // Values are assigned onto the existing queryParams instance rather than replacing it,
            // so the object given to the constructor is updated in place.
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.KInid = queryParams.KInid;
            this.queryParams.KOutid = queryParams.KOutid;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.IfRedword = queryParams.IfRedword;
            this.queryParams.Chargeofftype = queryParams.Chargeofftype;
            this.queryParams.Cid = queryParams.Cid;
            this.queryParams.DealBId = queryParams.DealBId;
            this.queryParams.BId = queryParams.BId;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }

        public override string reportName()
        {
            // The report name is the bill type as text, so a BillType of 450 gives "450".
            return queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            // Fixed value for every bill type.
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
}
