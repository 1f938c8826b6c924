/*
 * A pager data source for the size grid that keeps the query parameters as the raw IHashObject it
 * was given.
 */
using System;

using Galbenia.Web.Script;

namespace Galbenia.Dress
{
    /// <summary>
    /// 对指定数据库的指定SQL语句进行分页获取
    /// </summary>
    [Serializable]
    public class Dress2DbPagerDataSource : Dress2DbPagerDataSourceBase
    {
        protected IHashObject queryParams;

        public Dress2DbPagerDataSource(string connectionString)
            : base(connectionString)
        {

        }
        
        public override object GetQueryParams()
        {
            return this.queryParams;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // Passes the parameters to the base first, then keeps the same object so that
            // GetQueryParams can return it.
            base.SetQueryParams(queryParams);

            this.queryParams = queryParams;
        }
    }
}
