/*
 * Holds the query parameters for the subcontract QC bill selector and the two in-memory report
 * sources that read them. The master source turns the filter fields into parameters for
 * Web_LoadSubcontractPQBillIndex. The detail source reads lines for the bill numbers in
 * BillnumberIds through Web_LoadSubcontractQCBillDetail. Both sources take the same parameter
 * type, report name 828 and report type bill. They differ in the flag passed to the base
 * constructor and in GetType, which is 1 for the master and 2 for the detail.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractQCBill
{
    /// <summary>
    /// Marked Serializable, as are both sources, which keep a reference to this object as their
    /// queryParams.
    /// </summary>
    [Serializable]
    public class SelectSubcontractQCBillPageParams : SelectBillPageBaseParams
    {

        public int BillType { get; set; }

        public int? Sid { get; set; }

        /// <summary>
        /// 往来户
        /// </summary>
        public string DealBid { get; set; }

        /// <summary>
        /// 往来户
        /// </summary>
        public string DealBFullName { get; set; }

        /// <summary>
        /// 部门类 最末级
        /// </summary>
        public string Did { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int? Cid { get; set; } = null;

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string Eid { get; set; }
        /// <summary>
        /// 审核情况
        /// </summary>
        public string IfAudit { get; set; }

        /// <summary>
        /// 状态 引用 未引用
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 查询委外加工发料单或委外加工退料单（如果没有，查询销售发货单或销售发退货单）
        /// </summary>
        public int SourceBillType { get; set; }

        /// <summary>
        /// 是否期初单据
        /// </summary>
        public int IsIni { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 货品
        /// </summary>
        public string PIDS { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        public string BillnumberIds { get; set; }
        public bool IsIncludeCompleted { get; set; }
        public string Diyconditon { get; set; }

    }

    #region 主层查询
    [Serializable]
    public class SelectSubcontractQCBillDataProvider
        : ReportMemoryDataSource<SelectSubcontractQCBillPageParams>
    {
        /// <summary>
        /// Passes false as the third base argument, where the detail source passes true.
        /// </summary>
        public SelectSubcontractQCBillDataProvider(SelectSubcontractQCBillPageParams queryParams)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams,false)
        {
        }

        #region DbPagerDataSource<SelectSubcontractQCBillPageParams>

        /// <summary>
        /// Each call builds a fresh parameter set from the current queryParams and returns the
        /// procedure's table, so filters changed through SetQueryParams take effect on the next
        /// query.
        /// </summary>
        protected override DataTable Query()
        {
            DataTable data = new DataTable();
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@BeginDate", this.queryParams.StartDate);
            par.Add("@EndDate", this.queryParams.EndDate);
            // A null Sid or Cid is sent as 0, and null text filters go through AsEmptyIfNull, so
            // the procedure gets a value rather than null for these.
            par.Add("@SId", this.queryParams.Sid ?? 0);
            par.Add("@DealBid", this.queryParams.DealBid.AsEmptyIfNull());
            par.Add("@Cid", this.queryParams.Cid ?? 0);
            par.Add("@EId", this.queryParams.Eid.AsEmptyIfNull());
            par.Add("@DId", this.queryParams.Did.AsEmptyIfNull());
            par.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            // The operator is the employee id of the current session, not a page parameter.
            par.Add("@OperatorId", SessionManager.EID);
            // Status, IfAudit, Remarks, Comment, PIDS and Explain are not run through
            // AsEmptyIfNull, unlike the text filters above.
            par.Add("@Status", this.queryParams.Status);
            par.Add("@IfAudit", this.queryParams.IfAudit);
            par.Add("@Isini", this.queryParams.IsIni);
            par.Add("@SourceBillType", this.queryParams.SourceBillType);
            par.Add("@Remarks", this.queryParams.Remarks);
            par.Add("@Comment", this.queryParams.Comment);
            par.Add("@PIDS", this.queryParams.PIDS);
            par.Add("@Explain", this.queryParams.Explain);
            // Fixed sort order sent to the procedure: newest bill date first, with ties broken by
            // bill code.
            par.Add("@OrderBy", "BillDate DESC, a.BillCode");
            par.Add("@BillType", this.queryParams.BillType);
            par.Add("@diyconditon", this.queryParams.Diyconditon.AsEmptyIfNull());
            using (var db = DbContextFactory.Create())
            {
                data = db.QueryDataTable("Web_LoadSubcontractPQBillIndex", par, null, null, CommandType.StoredProcedure);
            }

            return data;
        }

        #endregion

        /// <summary>
        /// Replaces the parameter object that the next Query call reads.
        /// </summary>
        public override void SetQueryParams(SelectSubcontractQCBillPageParams queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            return "828";
        }


        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// Returns 1 for the master-list source; the detail source returns 2.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
    #endregion



    #region 子层查询
    [Serializable]
    public class SelectSubcontractQCBillDetailDataProvider
        : ReportMemoryDataSource<SelectSubcontractQCBillPageParams>
    {
        public SelectSubcontractQCBillDetailDataProvider(SelectSubcontractQCBillPageParams queryParams)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        #region DbPagerDataSource<SelectSubcontractQCBillPageParams>

        /// <summary>
        /// The detail query filters by BillnumberIds, bill type, goods, currency and remarks; it
        /// sends no date range.
        /// </summary>
        protected override DataTable Query()
        {
            DataTable data = new DataTable();
            SqlDbParameters par = new SqlDbParameters();
            par.Add("@Billnumberid", this.queryParams.BillnumberIds);
            par.Add("@BillType", this.queryParams.BillType);
            // @status is always sent as null from here.
            par.Add("@status", null);
            par.Add("@PIDS", this.queryParams.PIDS.AsEmptyIfNull());
            par.Add("@CID", this.queryParams.Cid ?? 0);
            par.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            // Sent as a plain bool, so false when the client leaves it unset.
            par.Add("@IsIncludeCompleted", this.queryParams.IsIncludeCompleted);
            par.Add("@OperatorId", SessionManager.EID);
            par.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (var db = DbContextFactory.Create())
            {
                data = db.QueryDataTable("Web_LoadSubcontractQCBillDetail", par, null, null, CommandType.StoredProcedure);
            }

            return data;
        }

        #endregion

        public override void SetQueryParams(SelectSubcontractQCBillPageParams queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            return "828";
        }


        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 2;
        }
    }
    #endregion
}
