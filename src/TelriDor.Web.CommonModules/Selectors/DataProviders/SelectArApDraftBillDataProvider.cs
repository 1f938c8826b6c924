/*
 * Loads draft accounts-receivable/payable bills for a selector page by running one of two stored
 * procedures and returning the result as a DataTable. Query chooses the procedure from the bill
 * type: type 450 goes to the charge-off procedure and every other type to the AR/AP procedure.
 * Both builders read the filters in queryParams, send 0 for missing IDs and an empty string for
 * missing text, and add the session's operator and a fixed sort order. SetQueryParams refreshes
 * those filters before a later query, and the remaining overrides give the report name and type.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// Report data source whose filter state lives in the inherited queryParams object.
    /// </summary>
    [Serializable]
    public class SelectArApDraftBillDataProvider : ReportMemoryDataSource<SelectArApDraftBillPageParam>
    {
        /// <summary>
        /// Hands the session connection-string source and the filter object to the base class; the
        /// constructor adds no logic of its own.
        /// </summary>
        public SelectArApDraftBillDataProvider(SelectArApDraftBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            DataTable _dataTable = new DataTable();
            // The list holds a single value, so only bill type 450 takes the charge-off path. For
            // example, type 450 runs Gp_QueryBill_ChargeOffIndexDraft, while type 120 runs
            // Gp_QueryBill_ArApIndexDraft.
            if (new List<int> { 450 }.Contains(this.queryParams.BillType))
            {
                _dataTable = ChargeOffIndexQuery();
            }
            else
            {
                _dataTable = ArApIndexQuery();
            }
            return _dataTable;
        }

        private DataTable ArApIndexQuery()
        {
            DataTable _dataTable = new DataTable();
            var parameters = new SqlDbParameters();
            parameters.Add("@BeginDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            // An ID filter left null is sent as 0. For example, CId = null sends @CId = 0, and CId
            // = 15 sends 15.
            parameters.Add("@CId", this.queryParams.CId == null ? 0 : this.queryParams.CId);
            parameters.Add("@SId", this.queryParams.Sid == null ? 0 : this.queryParams.Sid);
            parameters.Add("@EId", this.queryParams.Eid == null ? 0 : this.queryParams.Eid);
            parameters.Add("@DId", this.queryParams.Did == null ? 0 : this.queryParams.Did);
            parameters.Add("@BId", this.queryParams.BId == null ? 0 : this.queryParams.BId);
            parameters.Add("@DealBId", this.queryParams.DealBId == null ? 0 : this.queryParams.DealBId);
            parameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            // The operator ID comes from the current session, not from the page filters, so
            // results depend on who is logged in.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@IfAudit", this.queryParams.IfAudit);
            parameters.Add("@BillType", this.queryParams.BillType);
            parameters.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Maker", this.queryParams.Maker.AsEmptyIfNull());
            parameters.Add("@remarks", this.queryParams.Remarks.AsEmptyIfNull());
            // A null or empty custom condition is sent as an empty string, the same result
            // AsEmptyIfNull gives the other text filters.
            parameters.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);
            // The sort text is fixed here and cannot be set from the page. It uses column names
            // with an alias prefix, so it must match the SQL inside the procedure.
            parameters.Add("@OrderBy", "BillDate DESC, a.BillCode");
            // The context is disposed as soon as the call returns, so the filled DataTable is the
            // only thing kept from it.
            using (var context = DbContextFactory.Create())
            {
                _dataTable = context.QueryDataTable("Gp_QueryBill_ArApIndexDraft", parameters);
            }
            return _dataTable;
        }

        private DataTable ChargeOffIndexQuery()
        {
            DataTable _dataTable = new DataTable();
            var parameters = new SqlDbParameters();
            parameters.Add("@BeginDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            parameters.Add("@SId", this.queryParams.Sid == null ? 0 : this.queryParams.Sid);
            parameters.Add("@CId", this.queryParams.CId == null ? 0 : this.queryParams.CId);
            parameters.Add("@EId", this.queryParams.Eid == null ? 0 : this.queryParams.Eid);
            parameters.Add("@DId", this.queryParams.Did == null ? 0 : this.queryParams.Did);
            parameters.Add("@BId", this.queryParams.BId == null ? 0 : this.queryParams.BId);
            parameters.Add("@DealBId", this.queryParams.DealBId == null ? 0 : this.queryParams.DealBId);
            // This is the only parameter the charge-off procedure gets that the AR/AP procedure
            // does not; the other filters match.
            parameters.Add("@Chargeofftype", this.queryParams.Chargeofftype);
            parameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@IfAudit", this.queryParams.IfAudit);
            parameters.Add("@BillType", this.queryParams.BillType);
            parameters.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Maker", this.queryParams.Maker.AsEmptyIfNull());
            parameters.Add("@remarks", this.queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);
            parameters.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var context = DbContextFactory.Create())
            {
                _dataTable = context.QueryDataTable("Gp_QueryBill_ChargeOffIndexDraft", parameters);
            }
            return _dataTable;
        }

        /// <summary>
        /// Copies bill type, supplier, isini, department, staff, dates, bill code, audit state,
        /// BId, DealBId, charge-off type, customer, explain, comment, maker, remarks and
        /// DiyConditon.
        /// </summary>
        public override void SetQueryParams(SelectArApDraftBillPageParam queryParams)
        {
            // Writes each value into the existing queryParams object instead of replacing the
            // reference. Any property not assigned here keeps its earlier value.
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
            this.queryParams.Chargeofftype = queryParams.Chargeofftype;
            this.queryParams.CId = queryParams.CId;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }

        public override string reportName()
        {
            // The report name is the bill type number as text; for example, 450 gives "450".
            return this.queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            // The report type is always the literal "bill", whatever the filters are.
            return "bill";
        }

        public override int GetType()
        {
            // Always returns 1, whatever the filters are.
            return 1;
        }
    }
}
