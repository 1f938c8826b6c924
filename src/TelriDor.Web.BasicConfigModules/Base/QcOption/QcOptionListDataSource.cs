/*
 * Supplies the rows for the quality-inspection scheme report by calling the stored procedure
 * Web_QueryQcOptionList. QcOptionList creates it with its page parameters, and SetQueryParams
 * later replaces those filters, so each run of Query uses the latest ones. The stored procedure
 * does all the filtering. This class only maps the filter fields to procedure parameters and adds
 * the current operator's id from the session. reportName and GetReportType identify the report as
 * "100" in the "basics" type, matching the grid id in QcOptionEdit.GetPageConfigID.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption {
    /// <summary>
    /// 商品质检方案查询
    /// </summary>
    [Serializable]
    public class QcOptionListDataSource : ReportMemoryDataSource<QcOptionListPageParam> {
        /// <summary>
        /// The base class gets the session connection-string getter and the parameters. The
        /// constructor also stores the parameters in queryParams so Query works before
        /// SetQueryParams is ever called.
        /// </summary>
        public QcOptionListDataSource(QcOptionListPageParam pageparams) : base(ConnectionUtils.GetSessionConnectionString, pageparams, true) {
            queryParams = pageparams;
        }

        public override void SetQueryParams(QcOptionListPageParam argument) {
            this.queryParams = argument;
        }

        protected override DataTable Query() {
            SqlDbParameters sqlpar = new SqlDbParameters();
            // The operator id comes from the session, not from the page parameters.
            sqlpar.Add("@OperatorID", SessionManager.EID);
            sqlpar.Add("@PId", queryParams.PID.AsEmptyTrimIfNull());
            sqlpar.Add("@PCID", queryParams.PCID.AsEmptyTrimIfNull());
            sqlpar.Add("@brandid", queryParams.BrandID.AsEmptyTrimIfNull());
            // StockTypeID is passed as it is, without the AsEmptyTrimIfNull call applied to every
            // other filter.
            sqlpar.Add("@StockTypeID", queryParams.StockTypeID);
            sqlpar.Add("@PUserCode", queryParams.UserCode.AsEmptyTrimIfNull());
            // The product-name filter comes from SptFullName, not from a field named FullName.
            sqlpar.Add("@PFullName", queryParams.SptFullName.AsEmptyTrimIfNull());
            sqlpar.Add("@PEntryCode", queryParams.EntryCode.AsEmptyTrimIfNull());
            sqlpar.Add("@pycode", queryParams.PyCode.AsEmptyTrimIfNull());
            sqlpar.Add("@Standard", queryParams.Standard.AsEmptyTrimIfNull());
            sqlpar.Add("@Type", queryParams.Type.AsEmptyTrimIfNull());
            sqlpar.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyTrimIfNull());
            DataTable _dt = new DataTable();
            using (var dbContext = DbContextFactory.Create()) {
                // The procedure runs on a fresh context that is disposed right after the call. The
                // resulting DataTable is the whole result set for the report.
                _dt = dbContext.QueryDataTable("Web_QueryQcOptionList", sqlpar, null, 120, CommandType.StoredProcedure);
            }
            return _dt;
        }

        public override string reportName() {
            return "100";
        }

        public override string GetReportType() {
            return "basics";
        }
    }
}
