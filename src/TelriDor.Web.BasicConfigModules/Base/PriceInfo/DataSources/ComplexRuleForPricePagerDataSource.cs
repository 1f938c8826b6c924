/*
 * Pages price rules for one bill number. The constructor reads billnumberid from the page's hash
 * object into queryParams. DoQuery then sends that value to the Web_QueryPriceRule stored
 * procedure on the session connection string and returns the resulting table.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSources
{
    /// <summary>
    /// 价格规则分页数据
    /// </summary>
    [Serializable]
    public class ComplexRuleForPricePagerDataSource : DbPagerDataSource<PriceRuleDto>
    {
        /// <summary>
        ///  带自定义查询参数的数据源初始化。
        /// </summary>
        /// <param name="pageParams">查询参数</param>
        /// <param name="connectionString">数据库连接串</param>
        public ComplexRuleForPricePagerDataSource(IHashObject pageParams, string connectionString)
            : base()
        {
            // A missing billnumberid key falls back to -1, which is passed to the procedure like
            // any other value.
            queryParams.billnumberid = pageParams.GetValue<int>("billnumberid", -1);
        }

        /// <summary>
        /// 分页数据具体的获取过程。
        /// </summary>
        /// <returns>请求的数据表</returns>
        protected override System.Data.DataTable DoQuery()
        {            
            // The helper is disposed when the using block ends, after the result has already been
            // copied into a new table.
            using (DbHelper helper = CreateDbHelper(DbConnection.ConnectionUtils.GetSessionConnectionString, true))
            {
                helper.AddParameter("@billnumberid", queryParams.billnumberid);      
                // DefaultView.ToTable() builds a new DataTable from the procedure result, and that
                // copy is what the pager receives.
                DataTable table = helper.ExecuteProcedure("Web_QueryPriceRule").DefaultView.ToTable();              
                return table;
            }
        }

    }
}
