/*
 * Runs the query behind the receive-bill selection page. The constructor binds the source to the
 * session connection string and the page parameters, and SetQueryParams replaces the parameter
 * object. Query turns that object's filters into parameters for the stored procedure
 * Web_LoadSelfMadeReceiveBill and returns its rows as a DataTable. The other overrides give the
 * base class fixed report identifiers.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeReceive
{
    /// <summary>
    /// 成本加工收货-选择单据数据源
    /// </summary>
    [Serializable]
    public class LoadSelfMadeReceiveDataSource : ReportMemoryDataSource<LoadSelfMadeReceiveBillPageParams>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pageParams"></param>
        public LoadSelfMadeReceiveDataSource(LoadSelfMadeReceiveBillPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        /// <summary>
        /// 设置查询参数，供查询打印数据的时候提供必要参数
        /// </summary>
        public override void SetQueryParams(LoadSelfMadeReceiveBillPageParams argument)
        {
            // Query reads every filter from queryParams, so one call here replaces all the filters
            // at once.
            this.queryParams = argument;
        }

        /// <summary>
        /// 覆盖查询方法，查询可选择的收货单据
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            SqlDbParameters ps = new SqlDbParameters();
            // The operator ID is taken from the session, not from queryParams.
            ps.Add("@OperatorID", SessionManager.EID);
            ps.Add("@BillType", queryParams.BillType);
            ps.Add("@StartDate", queryParams.StartDate);
            ps.Add("@EndDate", queryParams.EndDate);
            // The sale type comes from queryParams.SID, which the selection page sets.
            ps.Add("@SID", queryParams.SID);
            ps.Add("@WID", queryParams.WID);
            ps.Add("@EID", queryParams.EID);
            ps.Add("@KID", queryParams.KID);
            ps.Add("@DID", queryParams.DID);
            ps.Add("@Maker", queryParams.Maker);

            ps.Add("@BillCode", queryParams.BillCode);
            ps.Add("@Explain", queryParams.Explain);
            ps.Add("@Comment", queryParams.Comment);
            ps.Add("@IfRedWord", queryParams.IfRedword);
            // Only Remarks and DiyConditon pass through AsEmptyIfNull; the other filters go to the
            // procedure as they stand, including a null from the nullable SID.
            ps.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            ps.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            // The context is disposed when the block exits, after the procedure's rows are already
            // in the returned table.
            using (var db = base.DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_LoadSelfMadeReceiveBill", ps, null, null, CommandType.StoredProcedure, true);
            }
        }

        public override string reportName()
        {
            // The report name is the bill type number as text; for example, BillType 45 gives
            // "45".
            return this.queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
}
