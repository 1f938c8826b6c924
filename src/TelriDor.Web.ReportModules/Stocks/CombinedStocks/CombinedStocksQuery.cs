/*
 * Serves a stock report for combination items. The controller puts a data provider, built from its
 * page parameters, into its context under "DataSource". The provider's Query turns those
 * parameters into arguments for the stored procedure Web_QueryCombinationStockInfo and returns the
 * result table. The parameter class carries the filters and takes its operator ID from the session
 * when it is created.
 */
namespace TelriDor.Web.ReportModules.Stocks.CombinedStocks
{
    using System.Data;
    using Galbenia.Web.Script;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.DbConnection;
    using TelriDor.Web.Core.Pages;
    using System;

    [Serializable]
    public class CombinedStocksQueryDataProvider : MemoryDataProviderBase<CombinedStocksQueryPagaParams>
    {
        public CombinedStocksQueryDataProvider(CombinedStocksQueryPagaParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }

        public override void SetQueryParams(CombinedStocksQueryPagaParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            // With no combination item ID there is nothing to look up, so an empty table is
            // returned and the database is never called.
            if (string.IsNullOrEmpty(this.queryParams.PID)) return new DataTable();

            //第一步：执行查询
            var sqlParamers = new SqlDbParameters();//定义填写参数
            sqlParamers.Add("@OperatorID", this.queryParams.OperatorID);
            sqlParamers.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            sqlParamers.Add("@KID", this.queryParams.KID.AsEmptyIfNull());
            sqlParamers.Add("@IsShowDetail", this.queryParams.IsShowDetail);
            DataTable dt;
            // The connection is disposed as soon as the procedure returns, and the result table is
            // kept in dt.
            using (var conn = this.DbContextFactory.Create())
            {
                dt = conn.QueryDataTable("Web_QueryCombinationStockInfo", sqlParamers, null, null, CommandType.StoredProcedure, true);
            }

            return dt;
        }


    }

    [Serializable]
    public class CombinedStocksQueryPagaParams : PageBaseParams
    {
        public CombinedStocksQueryPagaParams()
        {

        }

        /// <summary>
        /// Read from the session once, when the parameters object is built.
        /// </summary>
        public int OperatorID { get; set; } = SessionManager.EID;//经手人ID

        public string KID { get; set; }//收银机编号

        public string PID { get; set; }//组合品编号

        public int IsShowDetail { get; set; }
    }

    public class CombinedStocksQuery : ReportBaseController<CombinedStocksQueryPagaParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["DataSource"] = new CombinedStocksQueryDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_REPORTCOMBSET_STOCK_QUERY", PageTitle = "组合品库存查询" };
        }
    }
}
