using System;
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A DbPagerDataSourceBase without typed query parameters (they are kept as given) whose rows
    /// come from DoQuery().
    /// </summary>
    [Serializable]
    public abstract class DbPagerDataSource : DbPagerDataSourceBase
    {
        protected IHashObject queryParams = new HashObject();

        public override object GetQueryParams()
        {
            return this.queryParams;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            if (queryParams != null)
                this.queryParams = queryParams;
        }

        protected sealed override DataTable DoQuery(DbHelper dbHelper)
        {
            return this.DoQuery();
        }

        protected abstract DataTable DoQuery();
    }
}
