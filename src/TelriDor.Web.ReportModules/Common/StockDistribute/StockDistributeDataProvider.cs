/*
 * Loads stock distribution rows for one product by calling the Web_BillStockDistributing stored
 * procedure. The operator comes from the session and the product comes from PID in the page
 * parameters.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Common.StockDistribute
{
    /// <summary>
    /// 库存分布数据加载
    /// </summary>
    [Serializable]
    public class StockDistributeDataProvider : MemoryDataProviderBase<StockDistributePageParams>
    {
        /// <summary>
        /// 数据提供者初始化
        /// </summary>
        /// <param name="param"></param>
        public StockDistributeDataProvider(StockDistributePageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {

        }
        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(StockDistributePageParams argument)
        {
            // Query reads PID from queryParams, so this replacement decides which product the next
            // load uses.
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The operator ID comes from the current session, not from the OperatorID property on
            // the params.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@PID", queryParams.PID);
            DataTable dt;
            // The context is disposed before the table is returned; the filled DataTable stays
            // usable afterwards.
            using (IDbContext ctx = base.DbContextFactory.Create())
            {
                dt = ctx.QueryDataTable("Web_BillStockDistributing", parameters, commandType: CommandType.StoredProcedure);
            }
            return dt;
        }
    }
}
