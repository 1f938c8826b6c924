/*
 * Looks up draft bills for a selector page, choosing one stored procedure by the numeric bill type
 * and returning its rows as a DataTable. Query is the entry point: it tests queryParams.BillType
 * against fixed code lists in order and calls one private builder. Each builder fills a fresh
 * SqlDbParameters set from the inherited queryParams plus the session operator, runs its procedure
 * in a context from DbContextFactory, and disposes that context. SetQueryParams copies new filters
 * into the held queryParams, which every builder reads when it runs, so filters must be set before
 * Query is called. GetReportType, GetType and reportName return identifiers to the base report
 * source, the last one derived from BillType.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
   /// <summary>
   /// Marked serializable; the state it carries is the inherited queryParams, which SetQueryParams
   /// updates in place and every query builder reads.
   /// </summary>
   [Serializable]
    public class SelectDraftBillDataProvider : ReportMemoryDataSource<SelectDraftBillPageParam>
    {
        /// <summary>
        /// The connection string comes from the current session, so each user queries the database
        /// bound to their own session.
        /// </summary>
        public SelectDraftBillDataProvider(SelectDraftBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }
       
        /// <summary>
        /// Each call re-reads BillType and runs at most one stored procedure. For example, BillType
        /// 158 fails the purchase, sale, retail, receivable/payable and fund lists, matches the
        /// single-element list and runs FeeIndexQuery. BillType 6 matches the first list and runs
        /// BuyIndexQuery without checking the rest.
        /// </summary>
        protected override DataTable Query()
        {
            // This stays the result when no branch matches, so callers get an empty table with no
            // columns rather than null.
            DataTable result = new DataTable();
            // BillType picks exactly one stored procedure. The lists are checked top to bottom and
            // the first match wins, so a code in two lists only reaches the earlier branch. 709 is
            // in both the semi-finished and the outsourced lists, so it always runs
            // SelfMadePQIndexQuery. Any BillType in no list skips every query and returns the
            // empty, column-less table made above, not null.
            if (new List<int>() { 6, 34, 144, 146 ,161}.Contains(queryParams.BillType))//采购
            {
                // Codes 6, 34, 144, 146 and 161 share one procedure, which receives the exact code
                // through @BillType.
                result = BuyIndexQuery();
            }
            else if (new List<int>() { 11, 45 , 160,140,142,12,46}.Contains(queryParams.BillType))//销售
            {
                // Seven sale codes reach SaleIndexQuery. It sends the same filter set as the
                // purchase builder but runs a different procedure.
                result = SaleIndexQuery();
            }
            else if (new List<int>() { 305 , 215 }.Contains(queryParams.BillType))//零售
            {
                // Only 305 and 215 reach the retail builder.
                result = RetailIndexQuery();
            }
            else if (new List<int>() { 116 , 115 , 128,129,4, 189, 66,190,450 }.Contains(queryParams.BillType))//应收应付（客户单据）
            {
                // Nine codes share the receivable/payable builder, which receives the exact code
                // as @BillType to tell them apart.
                result = ArApIndexQuery();
            }
            else if (new List<int>() { 77 , 36 , 93  }.Contains(queryParams.BillType))//资金
            {
                // The fund builder is the only one that sends the InAid and OutAid filters.
                result = FundIndexQuery();
            }
            else if (new List<int>() { 158 }.Contains(queryParams.BillType))//费用
            {
                // 158 is the only code routed to the fee builder.
                result = FeeIndexQuery();
            }
            else if (new List<int>() { 205 , 206 }.Contains(queryParams.BillType))//分享免单
            {
                // 205 and 206 both reach the share-free builder.
                result = ShareFreeIndexQuery();
            }
            else if (new List<int>() { 107 , 108 , 109}.Contains(queryParams.BillType))//采购配球-直接配球
            {
                // These three codes use the pairing-bill parameter layout, which sends BillType
                // twice.
                result = BuyPQIndexQuery();
            }
            else if (new List<int>() { 727 , 728 ,709 }.Contains(queryParams.BillType))//采购配球-半成品直接配球
            {
                // This list is tested before the outsourced one, so its 709 entry decides where
                // that code goes.
                result = SelfMadePQIndexQuery();
            }
            else if (new List<int>() { 827, 828 ,709 }.Contains(queryParams.BillType))//采购配球-委外直接配球
            {
                // In practice only 827 and 828 reach this builder.
                result = SubcontractPQIndexQuery();
            }else if(new List<int>() { 181, 312 }.Contains(queryParams.BillType))//VIP储值
            {
                // 181 and 312 reach the stored-value builder. Unlike every other builder, it sends
                // no @Isini.
                result = VIPChargeIndexQuery();
            }else if (new List<int>() { 183 }.Contains(queryParams.BillType))
            {
                // 183 is the only point-exchange code and the last list tested.
                result = VIPPointExchangeIndexQuery();
            }
            // This is either the table one builder returned or the empty table created at the top.
            return result;
            
        }
        /// <summary>
        /// Sends the full common filter set, including CId, DealBid, BId and PIDS, to the purchase
        /// draft procedure. SaleIndexQuery and RetailIndexQuery send the same names to their own
        /// procedures.
        /// </summary>
        private DataTable BuyIndexQuery()
        {
            // This placeholder is replaced by the query result. If QueryDataTable throws, the
            // exception leaves the method and this empty table is never returned.
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            // The dates go to the procedure as they are held, with no fallback applied here.
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            // Sid and Cid fall back to 0 when not set, so the procedure receives 0, not DB NULL,
            // for "no store/customer chosen". String filters below likewise go through
            // AsEmptyIfNull so an unset filter reaches the procedure as an empty string.
            dbParams.Add("@SId", queryParams.Sid??0);
            // For example, a null Cid reaches @CId as 0, and a Cid of 12 is sent as 12.
            dbParams.Add("@CId", queryParams.Cid??0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // The operator comes from the session, not from the page parameters, so a caller
            // cannot query as another user by changing the request.
            dbParams.Add("@OperatorId", SessionManager.EID);
            // PIDS is sent by the purchase, sale, retail, three pairing and point-exchange
            // builders. The receivable/payable, fund, fee, share-free and stored-value builders do
            // not send it.
            dbParams.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            // IfAudit and IsIni pass through with no null fallback here.
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            // Several codes share this one procedure, so the procedure has to branch on this
            // value. Codes 6 and 34 both arrive here and differ only in @BillType.
            dbParams.Add("@BillType", queryParams.BillType);
            
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            
            // The procedure receives this custom condition as-is; this method does not build or
            // check it.
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The sort text is fixed here. The "a." prefix means the procedure must expose the
            // bill table under alias a, and BillCode breaks ties between bills on the same date.
            dbParams.Add("@OrderBy" ,"BillDate DESC, a.BillCode");
            // CommandType.StoredProcedure makes the first argument of QueryDataTable a procedure
            // name rather than SQL text. The trailing null, null and true arguments are the same
            // in every builder.
            using (var context = this.DbContextFactory.Create())
            {
                // The using block disposes the context right after the table is filled; the
                // returned DataTable stays usable after that.
                result = context.QueryDataTable("Gp_QueryBill_BuyIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        private DataTable BuyPQIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // As in every builder, the operator comes from SessionManager.EID rather than from
            // queryParams.
            dbParams.Add("@OperatorId", SessionManager.EID);

            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            // The pairing-bill procedures take the same BillType twice, as @SourceBillType and
            // @BillType; both must be kept in step if one is changed.
            dbParams.Add("@SourceBillType", queryParams.BillType);
            dbParams.Add("@BillType", queryParams.BillType);
            // Remarks and Maker go through unchanged here, so a null value reaches the procedure
            // as null instead of an empty string, unlike the other string filters.
            dbParams.Add("@Remarks", queryParams.Remarks);
            // The fixed sort text expects the procedure to expose the bill table as alias a, as in
            // the other builders.
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");

            dbParams.Add("@Maker", queryParams.Maker);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            // Only the pairing-bill procedures take IfAuditStr next to IfAudit.
            dbParams.Add("@IfAuditStr", queryParams.IfAuditStr.AsEmptyIfNull());

            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            using (var context = this.DbContextFactory.Create())
            {
                result = context.QueryDataTable("Gp_QueryBill_BuyPQIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        /// Pairing builder for codes 727 and 728, and for 709 because its branch is tested first.
        /// Apart from the WId filter, its parameters match BuyIndexQuery's pairing sibling,
        /// BuyPQIndexQuery.
        /// </summary>
        private DataTable SelfMadePQIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            // The semi-finished pairing query filters by WId and has no DealBid or BId filter.
            dbParams.Add("@WId", queryParams.Wid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);

            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            // @SourceBillType and @BillType carry the same code here, as in the other pairing
            // builders.
            dbParams.Add("@SourceBillType", queryParams.BillType);
            dbParams.Add("@BillType", queryParams.BillType);
            // As in BuyPQIndexQuery, Remarks and Maker are not passed through AsEmptyIfNull, so
            // unset values reach the procedure as null rather than an empty string.
            dbParams.Add("@Remarks", queryParams.Remarks);
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");

            dbParams.Add("@Maker", queryParams.Maker);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            // IfAuditStr is sent as an empty string when unset, alongside the plain IfAudit value.
            dbParams.Add("@IfAuditStr", queryParams.IfAuditStr.AsEmptyIfNull());

            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            using (var context = this.DbContextFactory.Create())
            {
                result = context.QueryDataTable("Gp_QueryBill_SelfMadePQIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        private DataTable SubcontractPQIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            // The outsourced pairing query filters by DealBid and has no BId filter.
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);

            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@SourceBillType", queryParams.BillType);
            dbParams.Add("@BillType", queryParams.BillType);
            // Remarks and Maker are again sent without the empty-string fallback, so null stays
            // null for this procedure.
            dbParams.Add("@Remarks", queryParams.Remarks);
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");

            dbParams.Add("@Maker", queryParams.Maker);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            dbParams.Add("@IfAuditStr", queryParams.IfAuditStr.AsEmptyIfNull());

            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            using (var context = this.DbContextFactory.Create())
            {
                // Each pairing builder runs its own procedure, so a change to the shared parameter
                // layout must be made in all three methods.
                result = context.QueryDataTable("Gp_QueryBill_SubcontractPQIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        /// Sale builder. It sends the same parameter names as BuyIndexQuery, with PIDS placed among
        /// the trailing text filters, and runs the sale draft procedure.
        /// </summary>
        private DataTable SaleIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@CId", queryParams.Cid ?? 0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The sort text matches every other builder, so results come newest first with
            // BillCode as the tie-break.
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                result = context.QueryDataTable("Gp_QueryBill_SaleIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        /// Retail builder for 305 and 215. It sends the full common filter set including CId,
        /// DealBid, BId and PIDS.
        /// </summary>
        private DataTable RetailIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@CId", queryParams.Cid ?? 0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            dbParams.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");

            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            using (var context = this.DbContextFactory.Create())
            {
                result = context.QueryDataTable("Gp_QueryBill_RetailIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        /// Builds the general bill-index draft query with the shared filter set. No branch of Query
        /// calls it.
        /// </summary>
        private DataTable BillIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@CId", queryParams.Cid ?? 0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                result = context.QueryDataTable("Gp_QueryBill_BillIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        ///应收应付往来单据
        /// </summary>
        private DataTable ArApIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@CId", queryParams.Cid ?? 0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                result = context.QueryDataTable("Gp_QueryBill_ArApIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        ///资金
        /// </summary>
        private DataTable FundIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@CId", queryParams.Cid ?? 0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            // InAid and OutAid become empty strings when unset. Like the other text filters, they
            // reach the procedure unchanged otherwise.
            dbParams.Add("@InAid", queryParams.InAid.AsEmptyIfNull());
            dbParams.Add("@OutAid", queryParams.OutAid.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                // The procedure name says Expense, but this is the fund branch; the fee branch
                // below uses the CashExpense procedure.
                result = context.QueryDataTable("Gp_QueryBill_ExpenseIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        ///费用
        /// </summary>
        private DataTable FeeIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@CId", queryParams.Cid ?? 0);
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                // Fee drafts run the CashExpense procedure, not the Expense one used above for
                // fund drafts.
                result = context.QueryDataTable("Gp_QueryBill_CashExpenseIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        ///分享免单
        /// </summary>
        private DataTable ShareFreeIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@CId", queryParams.Cid ?? 0);
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                result = context.QueryDataTable("Gp_QueryBill_ShareFreeIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        /// VIP储值
        /// </summary>
        private DataTable VIPChargeIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                // Both membership procedures use the Gp_QueryBillIndex_ prefix, not the
                // Gp_QueryBill_ prefix used elsewhere.
                result = context.QueryDataTable("Gp_QueryBillIndex_VIPChargeIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        /// VIP积分兑换
        /// </summary>
        private DataTable VIPPointExchangeIndexQuery()
        {
            DataTable result = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SId", queryParams.Sid ?? 0);
            dbParams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbParams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbParams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbParams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@OperatorId", SessionManager.EID);
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Isini", queryParams.IsIni);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            dbParams.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = this.DbContextFactory.Create())
            {
                // Like the stored-value builder, this one uses the Gp_QueryBillIndex_ procedure
                // prefix.
                result = context.QueryDataTable("Gp_QueryBillIndex_VIPPointExchangeIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return result;
        }
        /// <summary>
        /// Copies the incoming filters field by field into the held params rather than swapping the
        /// object. PIDS, Remarks, DiyConditon, IfAuditStr and Wid are among the copied fields.
        /// </summary>
        public override void SetQueryParams(SelectDraftBillPageParam queryParams)
        {
            // Any field of the held params that is not assigned in this method keeps its earlier
            // value across calls. A new BillType set here changes which builder the next Query
            // call runs.
            this.queryParams.BillType = queryParams.BillType;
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
            this.queryParams.IfAudit = queryParams.IfAudit;
            // InAid and OutAid are copied for every bill type, but only the fund builder sends
            // them.
            this.queryParams.InAid = queryParams.InAid;
            this.queryParams.OutAid = queryParams.OutAid;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.PIDS = queryParams.PIDS;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
            this.queryParams.IfAuditStr = queryParams.IfAuditStr;
            this.queryParams.Wid = queryParams.Wid;
        }
        public override string GetReportType()
        {
            // The constant "bill" tells the base report machinery to treat this source as a bill
            // list.
            return "bill";
        }

        /// <summary>
        /// This override replaces the base class member named GetType and returns a fixed 1.
        /// Through a reference of this type it hides object.GetType, so calls that expect a
        /// System.Type must go through object.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// The report name is the numeric BillType as text, so each bill kind gets its own report
        /// name, for example "158" for fee drafts.
        /// </summary>
        public override string reportName()
        {
            // An unmatched code such as 999 still gives the name "999", even though Query returns
            // an empty table for it.
            return queryParams.BillType.ToString();
        }
    }
}
