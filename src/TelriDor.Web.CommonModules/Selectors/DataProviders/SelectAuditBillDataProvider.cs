/*
 * Serves the audit bill selector by loading one table of bills from the database, picking the
 * stored procedure from the numeric bill type in the page parameters. Query is the single entry
 * point: it looks the bill type up in a chain of fixed code lists and hands off to one private
 * method per procedure. Each of those methods builds its own named parameter set from the shared
 * queryParams object and the session's EID, opens a fresh context from DbContextFactory, and
 * returns the procedure's result table. SetQueryParams refreshes that shared object field by
 * field, so later Query calls see the new filters. The report type, type number and report name
 * are reported through small overrides.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// Report data source for bill audit selection, built on the page parameter type
    /// SelectAuditBillPageParam; every query reads its filters from the inherited queryParams
    /// field.
    /// </summary>
    [Serializable]
    public class SelectAuditBillDataProvider : ReportMemoryDataSource<SelectAuditBillPageParam>
    {
        /// <summary>
        /// Forwards the connection string from ConnectionUtils, the page parameters and a false
        /// flag to the base source; the query methods below do not use that connection and open
        /// their own context from DbContextFactory instead.
        /// </summary>
        public SelectAuditBillDataProvider(SelectAuditBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Chooses one audit procedure by queryParams.BillType and returns its rows; a bill type
        /// that matches nothing yields an empty table, not null.
        /// </summary>
        protected override DataTable Query()
        {
            // Starting from an empty DataTable is what makes an unmatched bill type return a table
            // with no rows and no columns instead of null.
            DataTable resut = new DataTable();
            // The lists do not share any value, so at most one branch can match and the order of
            // the checks does not change the result; for example BillType 158 misses the buy, sale
            // and ArAp lists, passes the 162/163 test and reaches CashExpenseIndexQuery.
            if (new List<int> { 6, 34, 144, 146, 161 }.Contains(queryParams.BillType))
            {
                // Bill types 6, 34, 144, 146 and 161 all go to the same buy audit procedure, which
                // receives the type itself and so can tell them apart.
                resut = BuyIndexQuery();
            }
            else if (new List<int> { 11, 12, 45, 46, 140, 142, 160 }.Contains(queryParams.BillType))
            {
                resut = SaleIndexQuery();
            }
            else if (new List<int> { 116, 115, 128, 129, 4, 189, 66, 190, 450 }.Contains(queryParams.BillType))
            {
                resut = ArApIndexQuery();
            }
            else if (!new List<int> { 162, 163 }.Contains(queryParams.BillType))
            {
                if (new List<int> { 305, 215 }.Contains(queryParams.BillType))
                {
                    resut = RetailIndexQuery();
                }
                else if (new List<int> { 77, 36, 93 }.Contains(queryParams.BillType))
                {
                    resut = ExpenseIndexQuery();
                }
                else if (new List<int> { 158 }.Contains(queryParams.BillType))
                {
                    resut = CashExpenseIndexQuery();
                }
                else if (new List<int> { 205, 206 }.Contains(queryParams.BillType))
                {
                    resut = ShareFeeIndexQuery();
                }
                else if (new List<int> { 181, 312 }.Contains(queryParams.BillType) )
                {
                    resut = VIPChargeIndexQuery();
                }
                else if (new List<int> { 183 }.Contains(queryParams.BillType))
                {
                    resut = VIPPointExchangeIndexQuery();
                }
            }
            // Returns whichever table the matching branch produced, or the empty one when no
            // branch ran.
            return resut;
        }     

        /// <summary>
        /// Builds the parameter set for GP_QueryBillIndex_BuyIndexAudit, using the chv-prefixed
        /// names that the sale, ArAp, expense and similar queries also use.
        /// </summary>
        private DataTable BuyIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            // The operator comes from SessionManager.EID rather than from the page parameters, so
            // the same filters can give different rows in different sessions.
            parameter.Add("@chvOperatorID", SessionManager.EID);
            parameter.Add("@chvBillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期
            parameter.Add("@chvSid", queryParams.Sid);
            parameter.Add("@chvCid", queryParams.Cid);
            // The text-like filters go through AsEmptyIfNull, while BillType, dates, Sid, Cid,
            // BillCode and IfRedword are passed exactly as they are in queryParams.
            parameter.Add("@chvDealBid", queryParams.DealBid.AsEmptyIfNull()); //业务伙伴ID
            parameter.Add("@chvKid", queryParams.Kid.AsEmptyIfNull()); //部门
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@chvEid", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@chvIfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件
            // A new context is created for every call and disposed by the using block once the
            // table has been returned, so nothing is held open between queries.
            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("GP_QueryBillIndex_BuyIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Retail audit uses different parameter names from the other queries: operator, bill type,
        /// store, company, partner, department, salesman and red-word flag have no chv prefix here,
        /// while dates and bill code keep it, so lines copied from another method need their names
        /// changed.
        /// </summary>
        private DataTable RetailIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@BillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期
            parameter.Add("@SID", queryParams.Sid);
            parameter.Add("@CID", queryParams.Cid);
            parameter.Add("@DealBID", queryParams.DealBid.AsEmptyIfNull()); //业务伙伴ID
            parameter.Add("@KID", queryParams.Kid.AsEmptyIfNull()); //部门
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@EID", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@IfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件
            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("GP_QueryBillIndex_RetailIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Sends the same parameter names and values as BuyIndexQuery; only the stored procedure
        /// name differs.
        /// </summary>
        private DataTable SaleIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@chvOperatorID", SessionManager.EID);
            parameter.Add("@chvBillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期
            parameter.Add("@chvSid", queryParams.Sid);
            parameter.Add("@chvCid", queryParams.Cid);
            parameter.Add("@chvDealBid", queryParams.DealBid.AsEmptyIfNull()); //业务伙伴ID
            parameter.Add("@chvKid", queryParams.Kid.AsEmptyIfNull()); //部门
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@chvEid", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@chvIfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件
            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("GP_QueryBillIndex_SaleIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }
        private DataTable ArApIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@chvOperatorID", SessionManager.EID);
            parameter.Add("@chvBillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期
            parameter.Add("@chvSid", queryParams.Sid);
            parameter.Add("@chvCid", queryParams.Cid);
            parameter.Add("@chvDealBid", queryParams.DealBid.AsEmptyIfNull()); //业务伙伴ID
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@chvEid", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@chvIfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件
            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("GP_QueryBillIndex_ArApIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }

        private DataTable ExpenseIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@chvOperatorID", SessionManager.EID);
            parameter.Add("@chvBillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期
            parameter.Add("@chvSid", queryParams.Sid);
            parameter.Add("@chvCid", queryParams.Cid);
            parameter.Add("@chvDealBid", queryParams.DealBid.AsEmptyIfNull()); //业务伙伴ID
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@chvEid", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@chvIfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            // InAid and OutAid are passed through AsEmptyIfNull like the other optional filters.
            parameter.Add("@InAid", queryParams.InAid.AsEmptyIfNull());
            parameter.Add("@OutAid", queryParams.OutAid.AsEmptyIfNull());
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件

            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("GP_QueryBillIndex_ExpenseIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }

        private DataTable CashExpenseIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@chvOperatorID", SessionManager.EID);
            parameter.Add("@chvBillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期

            parameter.Add("@chvSid", queryParams.Sid);
            parameter.Add("@chvCid", queryParams.Cid);
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@chvEid", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@chvIfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件

            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("GP_QueryBillIndex_CashExpenseIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Uses exactly the same parameter set as CashExpenseIndexQuery; the two methods differ
        /// only in the procedure they call.
        /// </summary>
        private DataTable ShareFeeIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@chvOperatorID", SessionManager.EID);
            parameter.Add("@chvBillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期

            parameter.Add("@chvSid", queryParams.Sid);
            parameter.Add("@chvCid", queryParams.Cid);
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@chvEid", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@chvIfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件

            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("GP_QueryBillIndex_ShareFeeIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }

        private DataTable VIPChargeIndexQuery()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@BeginDate", queryParams.StartDate); //开始日期
            parameter.Add("@EndDate", queryParams.EndDate); //结束日期   
            // A null Sid is sent as 0 here, while every other query passes Sid unchanged, so a
            // missing store filter reaches this procedure as the number 0.
            parameter.Add("@SId", queryParams.Sid == null ? 0 : queryParams.Sid); //门店ID
            parameter.Add("@EId", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@BId", queryParams.DealBid.AsEmptyIfNull()); //业务伙伴ID
            parameter.Add("@DId", queryParams.DID.AsEmptyIfNull()); //部门
            // Unlike the other queries, BillCode is passed through AsEmptyIfNull here.
            parameter.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull()); //单据号
            parameter.Add("@OperatorId", SessionManager.EID);
            parameter.Add("@IfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@BillType", queryParams.BillType); //单据类型
            // The ordering is fixed text rather than a page filter: newest BillDate first, then
            // BillCode, with the bill code qualified by the alias a.
            parameter.Add("@OrderBy", "BillDate DESC, a.BillCode");
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件
            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("Gp_QueryBillIndex_VIPChargeIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// 会员积分兑换审核 
        /// </summary>
        private DataTable VIPPointExchangeIndexQuery()
        {
            // Sends no company filter, so Cid is ignored for bill type 183 even though
            // SetQueryParams copies it.
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@chvOperatorID", SessionManager.EID);
            parameter.Add("@chvBillType", queryParams.BillType); //单据类型
            parameter.Add("@chvStartDate", queryParams.StartDate); //开始日期
            parameter.Add("@chvEndDate", queryParams.EndDate); //结束日期

            parameter.Add("@chvSid", queryParams.Sid);
            parameter.Add("@chvDealBid", queryParams.DealBid.AsEmptyIfNull()); //业务伙伴ID
            parameter.Add("@chvKid", queryParams.Kid.AsEmptyIfNull()); //部门
            parameter.Add("@chvBillCode", queryParams.BillCode); //单据号
            parameter.Add("@chvEid", queryParams.Eid.AsEmptyIfNull()); //业务员
            parameter.Add("@chvIfRedWord", queryParams.IfRedword); //正负单据
            parameter.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            parameter.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameter.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameter.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameter.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull()); //自定义条件
            using (var context = DbContextFactory.Create())
            {
                return context.QueryDataTable("Gp_QueryBillIndex_VIPPointExchangeIndexAudit", parameter, null, null, CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// Only the filters listed here are copied, so a new filter field must be added here too
        /// for it to take effect on refresh.
        /// </summary>
        public override void SetQueryParams(SelectAuditBillPageParam queryParams)
        {
            // The parameter has the same name as the inherited field, so the this. prefix is what
            // writes into the stored object; without it each line would assign the parameter to
            // itself and the refresh would change nothing.
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.Cid = queryParams.Cid;
            this.queryParams.DealBid = queryParams.DealBid;
            this.queryParams.Kid = queryParams.Kid;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.IfRedword = queryParams.IfRedword;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
            // InAid and OutAid are read only by ExpenseIndexQuery, but copying them for every bill
            // type keeps the stored object complete if the type changes.
            this.queryParams.InAid = queryParams.InAid;
            this.queryParams.OutAid = queryParams.OutAid;
        }

        /// <summary>
        /// Always reports the type "bill", whatever the bill type.
        /// </summary>
        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// Returns the constant 1 for every bill type, unlike reportName, which varies.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
        /// <summary>
        /// Names the report after the bill type number as decimal text, so BillType 158 gives
        /// "158".
        /// </summary>
        public override string reportName()
        {
            return this.queryParams.BillType.ToString();
        }
    }
}
