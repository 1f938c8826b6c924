/*
 * Supplies the rows for a bill selection report by calling one of three stored procedures and
 * returning the result as a DataTable. The base report source is built from the session connection
 * string, the page parameters and a true flag. Query looks at the pair of SourceBillType and
 * BillType, runs the matching private query method, and falls back to the buy query when the pair
 * does not match. SetQueryParams copies a new parameter set onto the object the provider already
 * holds, so the next Query call uses the new values.
 */
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors.Forms.JoinBillQuery;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System;
using System.Data;
using System.IO;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia;
using ListDictionary = System.Collections.Specialized.ListDictionary;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    [Serializable]
    public class SelectPQSendBillDetailDataProvider : ReportMemoryDataSource<SelectPQBILLPageParam>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="queryParams"></param>
        public SelectPQSendBillDetailDataProvider(SelectPQBILLPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        /// <summary>
        /// 采购请购
        /// </summary>
        /// <returns></returns>
        private DataTable BuyPQQuery()
        {
            // This empty table is only a starting value; the stored procedure result replaces it.
            DataTable table = new DataTable();
            SqlDbParameters p = new SqlDbParameters();
            // Billnumberids is passed as it is, while Status, PIDS and Remarks below are turned
            // from null into an empty value.
            p.Add("@Billnumberid", queryParams.Billnumberids);
            p.Add("@BillType", queryParams.BillType);
            p.Add("@status", queryParams.Status.AsEmptyIfNull());
            p.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            p.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            // The operator comes from the current session, not from the page parameters, so a
            // client cannot choose which operator is sent.
            p.Add("@OperatorId", SessionManager.EID);
            // The sort order is fixed: newest bill date first, then bill code.
            p.Add("@OrderBy", "BillDate DESC, a.BillCode");
            // The context is disposed when the using block ends, and the table it returned is
            // still handed back after that.
            using (IDbContext ctx = this.DbContextFactory.Create())
            {
                table = ctx.QueryDataTable("Web_QueryBill_BuyPQSend", p, null, null, CommandType.StoredProcedure, true);
            }

            return table;
        }

        /// <summary>
        /// 自制件
        /// </summary>
        /// <returns></returns>
        private DataTable SelfMadePQQuery()
        {
            // Builds the same parameters as BuyPQQuery; only the stored procedure name differs.
            DataTable table = new DataTable();
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@Billnumberid", queryParams.Billnumberids);
            p.Add("@BillType", queryParams.BillType);
            p.Add("@status", queryParams.Status.AsEmptyIfNull());
            p.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            p.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (IDbContext ctx = this.DbContextFactory.Create())
            {
                table = ctx.QueryDataTable("Web_QueryBill_SelfMadePQSend", p, null, null, CommandType.StoredProcedure, true);
            }

            return table;
        }

        /// <summary>
        /// 委外
        /// </summary>
        /// <returns></returns>
        private DataTable SubcontractPQQuery()
        {
            // Builds the same parameters again, this time for the subcontract stored procedure.
            DataTable table = new DataTable();
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@Billnumberid", queryParams.Billnumberids);
            p.Add("@BillType", queryParams.BillType);
            p.Add("@status", queryParams.Status.AsEmptyIfNull());
            p.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            p.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (IDbContext ctx = this.DbContextFactory.Create())
            {
                table = ctx.QueryDataTable("Web_QueryBill_SubcontractPQSend", p, null, null, CommandType.StoredProcedure, true);
            }

            return table;
        }

        protected override DataTable Query()
        {
            // Both values must match for a branch to be taken. For example, SourceBillType
            // SelfMadeRequest with BillType SelfMakePlan runs the self-made query, but
            // SelfMadeRequest with any other BillType falls through to BuyPQQuery.
            if (queryParams.SourceBillType == (int)BillType.SelfMadeRequest && queryParams.BillType == (int)BillType.SelfMakePlan)
            {
                return SelfMadePQQuery();
            }
            else if (queryParams.SourceBillType == (int)BillType.SubcontractRequest && queryParams.BillType == (int)BillType.SUBCONTRACT_QCBILL_VCHTYPE)
            {
                return SubcontractPQQuery();
            }
            else
            {
                // Any pair that matches neither branch, including a request bill source, uses the
                // buy query.
                return BuyPQQuery();
            }

        }

        /// <summary>
        /// 变更参数
        /// </summary>
        /// <param name="queryParams">新参数</param>
        public override void SetQueryParams(SelectPQBILLPageParam queryParams)
        {
            // Each value is assigned onto the existing queryParams object rather than replacing
            // the reference, so only the properties set here change.
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.SourceBillType = queryParams.SourceBillType;
            this.queryParams.Cid = queryParams.Cid;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.IsIni = queryParams.IsIni;
            this.queryParams.DealBid = queryParams.DealBid;
            this.queryParams.Did = queryParams.Did;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.Bid = queryParams.Bid;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Status = queryParams.Status;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.PIDS = queryParams.PIDS;
            // Billnumberids is copied last, and it is sent to every stored procedure as
            // @Billnumberid.
            this.queryParams.Billnumberids = queryParams.Billnumberids;
        }

        public override string GetReportType()
        {
            // Gives the base report source the fixed report type "bill".
            return "bill";
        }

        public override int GetType()
        {
            // Gives the base class a fixed integer type code of 2.
            return 2;
        }

        public override string reportName()
        {
            // The report name is the numeric SourceBillType written as text, so a value of 7 gives
            // "7", and it changes whenever SetQueryParams changes the source type.
            return this.queryParams.SourceBillType.ToString();
        }
    }

    /// <summary>
    /// 请购转计划参数
    /// </summary>
    [Serializable]
    public class SelectPQBILLPageParam : SelectDraftBillPageParam
    {
        /// <summary>
        /// 钩选的申请计划ID
        /// </summary>
        public string Billnumberids { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 请购单 SourceBillType == (int)BillType.BUYREQUESTBILL_VCHTYPE
        /// 生产任务 SourceBillType == (int)BillType.SelfMadeRequest
        /// 委外 SourceBillType == (int)BillType.SubcontractRequest
        /// </summary>
        public int SourceBillType { get; set; }
    }
}
