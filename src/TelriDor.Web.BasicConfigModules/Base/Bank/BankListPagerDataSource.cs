/*
 * Supplies rows to the bank list pager by calling a stored procedure on the session's connection
 * whenever the pager asks for data.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Bank.Dtos;
using System;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.Bank
{
    /// <summary>
    /// 银行档案-列表数据源
    /// </summary>
    [Serializable]
    public class BankListPagerDataSource : DbPagerDataSource
    {
        /// <summary>
        /// 默认初始化
        /// </summary>
        public BankListPagerDataSource()
        {

        }

        /// <summary>
        /// 查询方法
        /// </summary>
        /// <returns>银行档案信息</returns>
        protected override DataTable DoQuery()
        {
            using (var dbHelper = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // The search term is always empty, so this page never gives the procedure a
                // filter.
                dbHelper.AddParameter("@Search", string.Empty);

                return dbHelper.ExecuteProcedure("Web_QueryTe_BankList");
            }
        }
    }
}
