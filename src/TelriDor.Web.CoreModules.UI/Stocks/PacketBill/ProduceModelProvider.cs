/*
 * Serves paged rows of production models from the "Web_QueryProduceModeSelector" stored procedure.
 * The selector builds it with filter parameters, and SetQueryParams can replace them. Query sends
 * the session operator id, product id list, model name filter and sort order, plus a page number
 * and size. It then reports the total row count from an output parameter through SetItemCount.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using JalviTec.ORM;
using System.Data;
namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 生产型号数据集
    /// </summary>
    [Serializable]
    public class ProduceModelProvider : SpDataProviderBase<ProduceModelProviderParams>
    {

        public ProduceModelProvider(ProduceModelProviderParams pageParams) :
            base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {
        }

        /// <summary>
        /// 配置数据
        /// </summary>
        /// <param name="arguemnt"></param>
        public override void SetQueryParams(ProduceModelProviderParams arguemnt)
        {
            this.queryParams = arguemnt;
        }

        protected override DataTable Query(int first, int count)
        {
            // A zero page size is raised to 1 so the page number calculation below never divides
            // by zero.
            if (count == 0)
            {
                count = 1;
            }
            // The 1-based page number comes from the 0-based first row. For example, first 40 and
            // count 20 give ceiling(41 / 20) = 3, the page holding rows 40 to 59.
            var paramSql = new SqlDbParameters()
            {
                { "@operatorid",SessionManager.EID},
                { "@pids", this.queryParams.PIDs.AsEmptyIfNull() }  ,               
                { "@modelname", this.queryParams.ProduceModelName.AsEmptyIfNull() }  ,
                { "@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull() }  ,
                { "@intPageNo", Math.Ceiling(((decimal)first + 1) / count) },
                { "@intPageSize", count },
                { "@intRowCount", default(int), DbType.Int32, ParameterDirection.Output },
             };

            DataTable resultDt;
            // A fresh database context is resolved for this call and disposed as soon as the rows
            // are read.
            using (var connection = IocInstance.Resolve<IDbContextFactory>().Create())

            {
                resultDt = connection.QueryDataTable("Web_QueryProduceModeSelector", paramSql);
            }

            // The total for paging comes from the @intRowCount output parameter, not from the
            // number of rows in this page.
            SetItemCount(paramSql.Get<int>("@intRowCount"));
            return resultDt;
        }


    }
}
